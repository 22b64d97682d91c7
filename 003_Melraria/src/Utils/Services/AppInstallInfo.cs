/*
 * Finds when a program was installed by scanning the two installed-programs registry keys under
 * HKLM named by MelrariaRegKeyProvider for a subkey whose DisplayName is the given title, and
 * parsing that subkey's InstallDate.
 */
using System;
using System.Globalization;
using Melraria.Utils.Constants;
using Microsoft.Win32;

namespace Melraria.Utils.Services
{
  public static class AppInstallInfo
  {
    /// <summary>
    /// Returns the InstallDate (yyyyMMdd) of the installed program whose DisplayName is title, or
    /// DateTime.MinValue when none is found.
    /// </summary>
    public static DateTime GetInstallDate(string title)
    {
      // The x86 key is searched first, so a match there wins over one under the x64 key.
      foreach (var keyPath in new[] { MelrariaRegKeyProvider.InstalledProgramsKeyx86, MelrariaRegKeyProvider.InstalledProgramsKeyx64 })
      {
        using (var programs = Registry.LocalMachine.OpenSubKey(keyPath, false))
        {
          // A key absent on this machine is skipped instead of ending the lookup.
          if (programs == null)
            continue;

          foreach (var name in programs.GetSubKeyNames())
          {
            using (var program = programs.OpenSubKey(name, false))
            {
              // string.Equals(object) matches only a string value with the same characters, so the
              // comparison is exact and case-sensitive. The first matching subkey ends the search;
              // for example, an InstallDate of "20200305" parses to midnight on that day.
              if (program != null && title.Equals(program.GetValue("DisplayName")))
                return DateTime.ParseExact(program.GetValue("InstallDate").ToString(), "yyyyMMdd", CultureInfo.InvariantCulture);
            }
          }
        }
      }

      // Reached only when neither key holds a matching program.
      return DateTime.MinValue;
    }
  }
}
