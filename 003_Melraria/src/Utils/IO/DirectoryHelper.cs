using System.Security.AccessControl;
using System.Security.Principal;

namespace Melraria.Utils.IO
{
  public static class DirectoryHelper
  {
    public static string GetDirectory(this string path)
    {
      // "C:\a\b.txt" gives "C:\a\", keeping the trailing separator.
      return path.Substring(0, path.Length - FileHelper.GetName(path).Length);
    }
  }
}
