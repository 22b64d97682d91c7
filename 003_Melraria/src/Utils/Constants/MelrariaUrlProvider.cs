/*
 * Supplies the endpoint URLs the application uses through one singleton. Fixed addresses are
 * constants or static fields, while the instance properties choose a preproduction "pp." host or a
 * production host according to IsPreProd. The private constructor fills the properties tagged
 * ConstInitProperty by scanning the entry assembly's static fields for a ConstInit attribute with
 * the same name. Those setters are private and only the constructor assigns them, so the flags are
 * fixed once Instance exists.
 */
using System;
using System.Linq;
using System.Reflection;
using Melraria.Utils.Constants;

namespace Melraria.Utils.Constants
{
    public class MelrariaUrlProvider
    {
        /// <summary>
        /// Static readonly, so the constructor and its reflection scan run once, before Instance is
        /// first read.
        /// </summary>
        public static readonly MelrariaUrlProvider Instance = new MelrariaUrlProvider();

        /// <summary>
        /// These two are static readonly rather than const, so assemblies that read them get the
        /// value at run time instead of a copy baked in at compile time.
        /// </summary>
        public readonly static string UrlDefinitionsSyncUrl = "https://downloads.vendor.example/malsync";
        public readonly static string NotificationUrl = "http://browserhelper.example/check";

        public const string MaliciousUrlRedirectUrl = "http://browserhelper.example/unsafe";

        public const string WebCompanionDefaultAuthority = "browserhelper.example";
        public const string WebCompanionDefaultAbsoluteUri = "http://browserhelper.example/notifications/includes/wl.php";
        /// <summary>
        /// Here and in SearchCompanionOnboarding, {0} is a composite-format placeholder that must
        /// be filled through string.Format or similar; for example, a version of 2.1 gives
        /// ...version_logs?json=true&amp;version=2.1.
        /// </summary>
        public const string ReleaseNoteURL = "http://browserhelper.example/version_logs?json=true&version={0}";
        public const string ChromeBrowserIncompatibilityURL = "http://browserhelper.example/google_chrome_incompatibility";
        public const string CertUtilsURL = "https://rt.browserhelper.example/notifications/download/rt/CertUtils.zip";
        public const string HomepageFilterURL = "https://rt.browserhelper.example/notifications/download/rt/HomepageFilter.zip";
        public const string LeaveFeedbackUrl = "http://browserhelper.example/feedback?utm_source=wc&utm_medium=wc&utm_campaign=wc";
        public const string InstallAdAwareAntivirusUrl = "http://vendor.example?utm_source=wc&utm_medium=wc&utm_campaign=wc";
        public const string UrlEasyList = "https://easylist-downloads.adblockplus.org/easylist.txt";
        public const string SwitchToIEFailed = "http://browserhelper.example/switch_to_ie_failed";
        public const string SwitchToIECompleted = "http://browserhelper.example/switch_to_IE_complete";
        public const string ChromeBrowserIncompatibilityURLNew =
                "www.browserhelper.example/google_chrome_incompatibility2";
        public const string SwitchToIEInProcess = "http://browserhelper.example/switch_to_IE_in_progress";
        public const string OlderIEVersionDetected = "http://browserhelper.example/google_chrome_incompatibility_old_IE";
        public const string SearchCompanionOnboarding = "http://browserhelper.example/webbar_onboarding/index.php?lang={0}";

        /// <summary>
        /// When true, every host-switching property below returns its pp address instead of the
        /// production one.
        /// </summary>
        [ConstInitProperty]
        public bool IsPreProd { get; private set; }

        /// <summary>
        /// Filled the same way as IsPreProd; it stays false when no entry-assembly field targets
        /// it.
        /// </summary>
        [ConstInitProperty]
        public bool IsWithoutKomodia { get; private set; }

        public string ActiveFeaturesURL
        {
            get
            {
                return IsPreProd
                               ? "https://pp.browserhelper.example/notifications/download/rt/ActiveFeatures.zip"
                               : "https://rt.browserhelper.example/notifications/download/rt/ActiveFeatures.zip";
            }
        }

        public string WebBrowserURL
        {
            get
            {
                return IsPreProd
                               ? "https://pp.browserhelper.example/notifications/download/rt/aabrowser.zip"
                               : "https://rt.browserhelper.example/notifications/download/rt/aabrowser.zip";
            }
        }

        public string SilverlightURL
        {
            get
            {
                return IsPreProd
                               ?
                                       "https://pp.browserhelper.example/notifications/download/rt/Silverlight_x64.exe"
                               :
                                       "https://rt.browserhelper.example/notifications/download/rt/Silverlight_x64.exe";
            }
        }

        public string ChWebBrowserURL
        {
            get
            {
                return IsPreProd
                               ?
                                       "https://pp.browserhelper.example/notifications/download/rt/chbrowser.exe"
                               :
                                       "https://rt.browserhelper.example/notifications/download/rt/chbrowser.exe";
            }
        }

        private string WebUIBase
        {
            get
            {
                return
                        IsPreProd
                                ? "http://pp.browserhelper.example/wc_ui/"
                                : @"http://browserhelper.example/wc_ui/";
            }
        }

        public string SearchEngineSetting
        {
            get { return WebUIBase + "index.php?option=searchSettings"; }
        }

        public string HomepageSetting
        {
            get { return WebUIBase + "index.php?option=homepageSettings"; }
        }

        public string ViewAllSetting
        {
            get { return WebUIBase + "index.php?option=webCSettings"; }
        }

        public string MainWebUIUrl
        {
            get
            {
                return WebUIBase + "webui.php";
            }
        }

        private MelrariaUrlProvider()
        {
            // GetProperties returns only public properties, so only public ones carrying the
            // marker are candidates, which here means IsPreProd and IsWithoutKomodia.
            var constInitProperties = GetType().GetProperties().Where(pr => pr.GetCustomAttributes(typeof(ConstInitPropertyAttribute), true).Any());
            
            if (constInitProperties.Any())
            {
                // Keyed by property name, so an attribute's name string selects the target; the
                // default comparer is case-sensitive, so a name such as "isPreProd" matches
                // nothing and is skipped.
                var propertiesByName = constInitProperties.ToDictionary(p => p.Name, info => info);

                var entryAssembly = Assembly.GetEntryAssembly();

                // Every type in the entry assembly and every static field in it, public or not, is
                // scanned, and one field may carry several ConstInit attributes; if two fields
                // target the same name, the one processed last wins.
                foreach (var type in entryAssembly.GetTypes())
                    foreach (var field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                        foreach (var att in field.GetCustomAttributes(typeof(ConstInitAttribute), true).Cast<ConstInitAttribute>().Where(myAttr => propertiesByName.ContainsKey(myAttr.name)))
                        {
                            // The field's current static value is assigned to the property, so it
                            // must have the property's type, which is bool for both tagged
                            // properties. For example, a field marked ConstInit(typeof(bool),
                            // "IsPreProd") that holds true makes ActiveFeaturesURL return the pp
                            // address.
                            propertiesByName[att.name].SetValue(this, field.GetValue(null), null);

                            Console.WriteLine("Value of ConfigConstant {0} is {1}", att.name, field.GetValue(null));
                        }
            }

        }
    }
}
