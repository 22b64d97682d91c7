/*
 * Collects registry subkey paths as compile-time string constants, so other code can open browser,
 * startup, uninstall and OS-version keys without repeating literals. None of the paths names a
 * hive, so the caller picks the root, such as HKEY_CURRENT_USER or HKEY_LOCAL_MACHINE, when
 * opening them. Because each value is const, it is copied into referencing assemblies at compile
 * time, so changing one here means rebuilding those assemblies.
 */
namespace Melraria.Utils.Constants
{
    public class MelrariaRegKeyProvider
    {

        public const string ApplicationMainDataKey = @"SOFTWARE\Melraria\Web Companion";
        /// <summary>
        /// ApplicationStartupKey is the standard Run key, whose values Windows launches at logon.
        /// </summary>
        public const string ApplicationStartupKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Run";

        /// <summary>
        /// The x86-named constant holds the native Uninstall path and the x64-named one holds the
        /// Wow6432Node path, where 64-bit Windows keeps the uninstall entries of 32-bit programs.
        /// The other Wow6432Node constants below follow the same pairing by path.
        /// </summary>
        public const string InstalledProgramsKeyx86 =
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";
        public const string InstalledProgramsKeyx64 =
                @"SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall";
        public const string DefaultBrowserKey =
              @"Software\Microsoft\Windows\Shell\Associations\UrlAssociations\http\UserChoice";
        /// <summary>
        /// Unlike the other paths this one has no Software prefix, matching the layout of the
        /// classes root, where the http protocol's open command is kept.
        /// </summary>
        public const string DefaultBrowserKeyWinXp = @"HTTP\shell\open\command";
        /// <summary>
        /// The leading backslash here, and the trailing ones on the IE root, policy, settings and
        /// CLSID paths, matter when strings are joined: IERootRegistryPath + "Main" gives
        /// Software\Microsoft\Internet Explorer\Main with no extra separator.
        /// </summary>
        public const string InternetExplorerPathKey = @"\Software\Microsoft\Internet Explorer\";

        public const string BrowserHelperObjectKey = @"Software\Microsoft\Windows\CurrentVersion\Explorer\Browser Helper Objects";
        public const string BroweserToolbarKey = @"Software\Microsoft\Internet Explorer\Toolbar";
        public const string BrowserHookKey = @"Software\Microsoft\Internet Explorer\URLSearchHooks";
        public const string BrowserBarKey = @"Software\Microsoft\Internet Explorer\Explorer Bars";
        public const string BrowserMenuKey = @"Software\Microsoft\Internet Explorer\MenuExt";

        public const string BrowserExtensionsKey = @"Software\Microsoft\Internet Explorer\Extensions";
        public const string BrowserExtensionsKeyx64 = @"Software\Wow6432Node\Microsoft\Internet Explorer\Extensions";
        public const string BrowserSearchEngineKey = @"Software\Microsoft\Internet Explorer\SearchScopes";

        public const string IERootRegistryPath = @"Software\Microsoft\Internet Explorer\";
        public const string IEPolicyRegistryPath = @"Software\Policies\Microsoft\Internet Explorer\";
        public const string IESettinngRegistryPath =@"Software\Policies\Microsoft\Windows\CurrentVersion\Internet Settings\";
        public const string IECLSIDKey = @"Software\Classes\CLSID\";
        public const string MozillPluginKey =@"SOFTWARE\MozillaPlugins";

        public const string ReminderIEDefaultBrowserRegistryPath = @"Software\Microsoft\Internet Explorer\Main";

        public const string InternetExplorer64bit = @"SOFTWARE\WOW6432Node\Clients\StartMenuInternet";
        public const string InternetExplorer32Bit = @"SOFTWARE\Clients\StartMenuInternet";
        public const string InstalledIERegistryKey64Bit = @"SOFTWARE\WOW6432Node\Clients\StartMenuInternet\IEXPLORE.EXE\shell";
        public const string InstalledIERegistryKey32Bit = @"SOFTWARE\Clients\StartMenuInternet\IEXPLORE.EXE\shell";

        /// <summary>
        /// Registry key names are case-insensitive, so the SOFTWARE versus Software spelling across
        /// these constants does not change which key opens.
        /// </summary>
        public const string IEDefaultHttp = @"SOFTWARE\Microsoft\Windows\shell\Associations\UrlAssociations\http\UserChoice";
        public const string IEDefaultHttps= @"SOFTWARE\Microsoft\Windows\shell\Associations\UrlAssociations\https\UserChoice";
        public const string IEDefaultFtp = @"SOFTWARE\Microsoft\Windows\shell\Associations\UrlAssociations\ftp\UserChoice";
        public const string IESmartScreenProtection = @"Software\Microsoft\Internet Explorer\PhishingFilter";

        public const string IEInstallationPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\IEXPLORE.EXE";
        public const string ChromeInstallationPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\chrome.exe";
        public const string FirefoxInstallationPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\firefox.exe";
        public const string OSVersionRegistryPath = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion";
        
    }
}
