/*
 * Gathers install and machine details from files under the common application data folder, the
 * registry, WMI and the current UI culture, and posts them as one JSON event to a fixed endpoint.
 * Every public property getter recomputes its value on each read, then logs and swallows its own
 * failures, returning null, an empty string, "NA" or "Unknown" instead. SendReport serializes the
 * whole object with Json.NET, so each public property, including any added by subclasses, becomes
 * a field under "Data". A failed post is handed to EventSafeguard, and the static ResendReport
 * posts a stored URL and body again.
 */
using Melraria.Events.Helpers;
using Melraria.Utils.IO;
using Melraria.Utils.Services;
using log4net;
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Melraria.Events.Metadata
{
    /// <summary>
    /// Subclasses can set EventVersion before calling SendReport to change the EventVersion query
    /// parameter.
    /// </summary>
    public abstract class MetaData : IMetaData
    {
        /// <summary>
        /// This field is protected, so Json.NET leaves it out of the serialized Data and it reaches
        /// the server only through the query string.
        /// </summary>
        protected int EventVersion = 1;
        protected static readonly ILog Log = LogManager.GetLogger(typeof(MetaData));
        const string WebCompanionRegistryKey = @"SOFTWARE\Melraria\Web Companion";
        const string MachineIdKey = "MachineID";
        const string EventUrl = "https://events-service.example/v1/event-stat";
        /// <summary>
        /// Each instance has its own safeguard, which receives the URL and body of any event whose
        /// send failed.
        /// </summary>
        private EventSafeguard _safeguard = new EventSafeguard();
        public const string ApplicationTitle = "Web Companion";
        /// <summary>
        /// "sss" is not a seconds-with-milliseconds pattern; seconds never take more than two
        /// digits, so it writes what "ss" does. Because InstallDate is cut to midnight, the result
        /// is always like "2020-03-05T00:00:00".
        /// </summary>
        const string InstallDateFormat = "yyyy-MM-ddTHH:mm:sss";
        public const string DefaultLanguageCode = "en-US";
        /// <summary>
        /// Keyed by two-letter ISO language name and mapped to one full culture name per language,
        /// so every French variant is reported as "fr-CA".
        /// </summary>
        private readonly Dictionary<string, string> _uiCultureCode = new Dictionary<string, string>
        {
            { "fr", "fr-CA" },
            { "en", "en-US" },
            { "de", "de-DE" },
            { "es", "es-ES" },
            { "it", "it-IT" },
            { "ru", "ru-RU" },
            { "ja", "ja-JP" },
            { "pt", "pt-BR" },
            { "tr", "tr-TR" },
            { "zh", "zh-Hans" }
        };

        #region Properties

        public string InstallDate
        {
            get
            {
                var installDate = AppInstallInfo.GetInstallDate(ApplicationTitle);
                // Dropping the time of day makes the reported value identical for every event sent
                // from one install.
                installDate = installDate.Date;
                return installDate.ToString(InstallDateFormat, CultureInfo.InvariantCulture);
            }
        }

        public string InstallId
        {
            get
            {

                // A missing file gives null. Malformed JSON or a literal "null" (which makes the
                // dereference throw) is logged and also gives null.
                if (File.Exists(StatisticsOptionsFile))
                {
                    try
                    {
                        var statisticsInfoStr = File.ReadAllText(StatisticsOptionsFile);
                        var statisticsInfo = JsonConvert.DeserializeObject<StatisticsInfo>(statisticsInfoStr);
                        return statisticsInfo.InstallId;
                    }
                    catch (Exception ex)
                    {

                        Log.Error(ex.Message, ex);
                    }
                }

                return null;
            }
        }

        public string Language
        {
            get
            {
                return DetectWindowsCulture();
            }
        }

        public string MachineId
        {
            get
            {
                var id = string.Empty;
                try
                {
                    // Opened read-only. A missing key leaves the id as an empty string.
                    using (var key = Registry.LocalMachine.OpenSubKey(WebCompanionRegistryKey, false))
                    {
                        if (key != null)
                        {
                            // GetValue returns null when the value is absent, so ToString throws.
                            // The exception is logged and MachineId stays empty.
                            id = key.GetValue(MachineIdKey).ToString();
                        }
                    }
                }
                catch (Exception ex)
                {

                    Log.Error(ex.Message, ex);
                }

                return id;
            }
        }

        internal static string AppCommonDataFolder
        {
            get
            {
                return Path.Combine(
                    Environment.GetFolderPath(
                    Environment.SpecialFolder.CommonApplicationData),
                    @"Melraria\Web Companion\");
            }
        }

        static string AppCommonOptionsFolder
        {
            // The trailing backslash is required, because PartnerOptionsFile and
            // StatisticsOptionsFile append file names by plain string concatenation rather than
            // Path.Combine.
            get { return Path.Combine(AppCommonDataFolder, "Options\\"); }
        }

        static string PartnerOptionsFile
        {
            get { return AppCommonOptionsFolder + "Partner.txt"; }
        }

        static string StatisticsOptionsFile
        {
            get { return AppCommonOptionsFolder + "Statistics.txt"; }
        }

        public string OsVersion
        {
            get
            {
                return GetOSVersion();
            }
        }

        public string PartnerId
        {
            get
            {
                var partnerId = string.Empty;

                try
                {
                    // GetInstallPartnerInfo already logs and returns null for a missing or
                    // unreadable file, so this gives an empty string. A file without a Partner
                    // value can make this null instead.
                    var info = GetInstallPartnerInfo();

                    if (info != null)
                        partnerId = info.Partner;

                }
                catch (Exception ex)
                {
                    Log.Error(ex.Message, ex);
                }

                return partnerId;
            }
        }

        public string ProductVersion
        {
            get
            {
                // Null when the FileVersion is missing or can't be parsed, or when there is no entry
                // assembly.
                return GetCurrentVersion(Assembly.GetEntryAssembly())?.ToString();

            }
        }

        #endregion Properties

        #region IMetaData Implementation

        public void SendReport(string type)
        {
            var url = string.Empty;
            var body = string.Empty;

            try
            {
                var productId = "wc";
                // Serializing this reads every public property, so one report triggers the
                // registry, file and WMI lookups.
                var data = JsonConvert.SerializeObject(this);

                url = string.Format("{0}?Type={1}&ProductID={2}&EventVersion={3}",
                    EventUrl, type, productId, EventVersion);

                // The doubled braces are format escapes, producing {"Data": {...}} with the
                // serialized object nested inside.
                body = string.Format("{{\"Data\": {0}}}", data);

                RestHelper.SendPostRequest(url, body);
            }
            catch (Exception ex)
            {
                Log.Error("failed in sending event. " + ex, ex);
                // If serialization threw, url and body are still empty strings when they reach the
                // backup.
                _safeguard.BackupEvent(url, body);
            }
        }

        #endregion IMetaData Implementation

        #region Internal Methods

        /// <summary>
        /// Unlike SendReport, a failure here is only logged and not backed up again.
        /// </summary>
        internal static void ResendReport(string url, string body)
        {
            try
            {
                RestHelper.SendPostRequest(url, body);
            }
            catch (Exception ex)
            {
                Log.Error("failed in sending event. " + ex, ex);
            }
        }

        #endregion Internal Methods

        #region Private Methods

        private string DetectWindowsCulture()
        {
            var defaultValue = "NA";

            try
            {
                // CurrentUICulture reflects the calling thread, so a thread with a changed UI
                // culture reports that language.
                var culture = CultureInfo.CurrentUICulture;
                // Looks up the language of the UI culture, so "fr-FR" becomes "fr" and is reported
                // as "fr-CA", and "zh-CN" becomes "zh". The invariant culture's language, "iv",
                // falls through to en-US.
                var code = GetUiCulture(culture.TwoLetterISOLanguageName);

                if (code != null)
                    return code;
            }
            catch (Exception ex)
            {
                Log.Error(ex.ToString(), ex);
            }

            return defaultValue;
        }

        private Version GetCurrentVersion(Assembly assembly)
        {
            Version ver = null;

            try
            {
                // A null entry assembly throws here, and the exception is logged. FileVersionInfo
                // reads the version resource of the file at the assembly's path.
                var versionInfo = FileVersionInfo.GetVersionInfo(assembly.Location);
                var fileVersion = versionInfo.FileVersion;

                ver = new Version(fileVersion);
            }
            catch (Exception ex)
            {
                Log.Error(ex.ToString(), ex);
            }

            return ver;
        }

        private PartnerInfo GetInstallPartnerInfo()
        {
            if (File.Exists(PartnerOptionsFile))
            {
                try
                {
                    string partnerInfoStr = File.ReadAllText(PartnerOptionsFile);
                    return JsonConvert.DeserializeObject<PartnerInfo>(partnerInfoStr);
                }
                catch (Exception ex)
                {
                    Log.Error(ex.ToString(), ex);
                }
            }

            return null;
        }

        private string GetOSVersion()
        {
            try
            {
                // The service pack string is appended straight after the caption with no
                // separator. When it is empty, only the caption is reported.
                var servicePack = Environment.OSVersion.ServicePack;
                // Only the Caption of the first Win32_OperatingSystem instance is used. A WMI
                // failure is caught below and reported as "Unknown".
                var version = new System.Management.ManagementObjectSearcher("SELECT * FROM Win32_OperatingSystem")
                                            .Get()
                                            .OfType<System.Management.ManagementObject>()
                                            .Select(x => x.GetPropertyValue("Caption"))
                                            .FirstOrDefault();

                return version != null ? version.ToString() + servicePack : "Unknown";
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message, ex);
            }
            return "Unknown";
        }

        private string GetUiCulture(string cultureCode)
        {
            // The lookup uses the default case-sensitive comparer, which matches because
            // TwoLetterISOLanguageName is lowercase.
            if (_uiCultureCode.ContainsKey(cultureCode))
            {
                string ret;
                if (_uiCultureCode.TryGetValue(cultureCode, out ret))
                {
                    return ret;
                }
            }
            // Any language not in the table maps to en-US, so GetUiCulture never returns
            // null and the "NA" default in DetectWindowsCulture is reached only when an exception
            // is thrown.
            return DefaultLanguageCode;
        }

        #endregion Private Methods
    }
    /// <summary>
    /// Lists the values each event reports. With no access modifier the interface is internal to
    /// the assembly.
    /// </summary>
    interface IMetaData
    {
        string MachineId { get; }
        string InstallId { get; }
        string ProductVersion { get; }
        string PartnerId { get; }
        string InstallDate { get; }
        string Language { get; }
        string OsVersion { get; }
    }
}
