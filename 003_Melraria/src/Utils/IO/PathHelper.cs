using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Melraria.Utils.IO
{
  public static class PathHelper
  {
    private static readonly Regex Delimeter = new Regex(@"[\\]+", RegexOptions.Compiled);

    public static string ToFile(this IEnumerable<string> args)
    {
      // Duplicate backslashes collapse, so "C:\a\" plus "b" gives "C:\a\b".
      var path = String.Join("\\", args.ToArray());
      return Delimeter.Replace(path, @"\");
    }

    public static string ToFile(params string[] args)
    {
      return args.ToFile();
    }

    /// <summary>
    /// Converts "string part file path" to "full file path"
    /// </summary>
    public static string ToFile(this string value, params string[] args)
    {
      // Same as the params overload with value placed first.
      return new[] { value }.Concat(args).ToFile();
    }

    /// <summary>
    /// Converts "string part file path" to "full file path"
    /// </summary>
    public static string Join(this string value, params string[] args)
    {
      return ToFile(value, args);
    }
  }
}
