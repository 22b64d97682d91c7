/*
 * Exercises MetaData events against a fixture. The fixture writes the Options files, the MachineID
 * registry value and an installed-program entry, then empties the Events folder. The tests check
 * the body kept when a send fails and that EventSafeguard posts kept events and deletes them. They
 * also check the Language mapping for a Chinese culture and a missing InstallId. xUnit builds a
 * fresh instance per test, and Dispose removes the whole data folder and the program key, so no
 * test sees another's files.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Melraria.Events.Helpers;
using Melraria.Events.Metadata;
using Melraria.Utils.Constants;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Melraria.Tests
{
    /// <summary>
    /// Page is public, so it is posted in Data next to the install details.
    /// </summary>
    public class PageViewEvent : MetaData
    {
        public string Page { get { return "settings"; } }
    }

    public class EventTests : IDisposable
    {
        /// <summary>
        /// These tests rely on MetaData reading its Options and Events folders from this path under
        /// CommonApplicationData.
        /// </summary>
        static readonly string DataFolder = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Melraria", "Web Companion");
        static readonly string OptionsFolder = Path.Combine(DataFolder, "Options");
        static readonly string EventsFolder = Path.Combine(DataFolder, "Events");

        public EventTests()
        {
            Directory.CreateDirectory(OptionsFolder);
            File.WriteAllText(Path.Combine(OptionsFolder, "Statistics.txt"), "{\"InstallId\": \"install-7\"}");
            File.WriteAllText(Path.Combine(OptionsFolder, "Partner.txt"), "{\"Partner\": \"partner-3\"}");
            using (var key = Registry.LocalMachine.CreateSubKey(MelrariaRegKeyProvider.ApplicationMainDataKey))
                key.SetValue("MachineID", "machine-42");
            // DisplayName equals MetaData.ApplicationTitle so that the install-date lookup finds
            // this entry; the yyyyMMdd value is expected back in the kept body.
            using (var key = Registry.LocalMachine.CreateSubKey(MelrariaRegKeyProvider.InstalledProgramsKeyx64 + @"\MelrariaTests"))
            {
                key.SetValue("DisplayName", MetaData.ApplicationTitle);
                key.SetValue("InstallDate", "20200305");
            }
            // Leftover kept events would break the Single() in AFailedSendKeepsTheEvent.
            if (Directory.Exists(EventsFolder))
                Directory.Delete(EventsFolder, true);
        }

        public void Dispose()
        {
            Directory.Delete(DataFolder, true);
            Registry.LocalMachine.DeleteSubKeyTree(MelrariaRegKeyProvider.InstalledProgramsKeyx64 + @"\MelrariaTests");
        }

        [Fact]
        public void AFailedSendKeepsTheEvent()
        {
            var culture = Thread.CurrentThread.CurrentUICulture;
            // The assertions expect "fr-CA" for this culture, so Language is mapped rather than
            // copied from the culture name.
            Thread.CurrentThread.CurrentUICulture = new CultureInfo("fr-FR");
            try
            {
                // The events service can't be reached here, so the event is kept.
                new PageViewEvent().SendReport("PageView");
            }
            finally
            {
                // Restored in finally so that a throwing send can't leave later tests on the
                // French culture.
                Thread.CurrentThread.CurrentUICulture = culture;
            }

            // Single() also asserts that exactly one event file was written.
            var kept = JObject.Parse(File.ReadAllText(Directory.GetFiles(EventsFolder).Single()));
            Assert.Equal("https://events-service.example/v1/event-stat?Type=PageView&ProductID=wc&EventVersion=1", (string)kept["Url"]);
            var body = (string)kept["Body"];
            var data = JObject.Parse(body)["Data"];
            Assert.Equal("machine-42", (string)data["MachineId"]);
            Assert.Equal("install-7", (string)data["InstallId"]);
            Assert.Equal("partner-3", (string)data["PartnerId"]);
            // Read from the body itself: the JSON reader would turn the value into a date. "sss"
            // writes seconds in two digits, as "ss" does.
            Assert.Contains("\"InstallDate\":\"2020-03-05T00:00:00\"", body);
            Assert.Equal("fr-CA", (string)data["Language"]);
            Assert.Equal("settings", (string)data["Page"]);
            // Version normalises the file version string, and the entry assembly here is the test
            // runner, so the expected ProductVersion is the runner's.
            var entry = FileVersionInfo.GetVersionInfo(Assembly.GetEntryAssembly().Location);
            Assert.Equal(new Version(entry.FileVersion).ToString(), (string)data["ProductVersion"]);
        }

        [Fact]
        public void ResendPostsKeptEventsAndForgetsThem()
        {
            var safeguard = new EventSafeguard();
            // LocalServer answers one request, and only one event is backed up before the resend.
            using (var server = new LocalServer())
            {
                safeguard.BackupEvent(server.Url + "?Type=PageView", "{\"Data\": {\"Page\": \"home\"}}");

                safeguard.ResendEvents();

                // Method, Query and Body are what LocalServer recorded from the request it
                // received.
                Assert.Equal("POST", server.Method);
                Assert.Equal("?Type=PageView", server.Query);
                Assert.Equal("{\"Data\": {\"Page\": \"home\"}}", server.Body);
            }
            // Checked after the server's Dispose, which waits for the request to be handled.
            Assert.Empty(Directory.GetFiles(EventsFolder));
        }

        [Fact]
        public void AChineseRegionCultureReportsChinese()
        {
            var culture = Thread.CurrentThread.CurrentUICulture;
            Thread.CurrentThread.CurrentUICulture = new CultureInfo("zh-CN");
            try
            {
                // Language is read from a new event without sending it.
                Assert.Equal("zh-Hans", new PageViewEvent().Language);
            }
            finally
            {
                Thread.CurrentThread.CurrentUICulture = culture;
            }
        }

        [Fact]
        public void MissingStatisticsGivesNoInstallId()
        {
            // With Statistics.txt gone, InstallId reads as null instead of throwing.
            File.Delete(Path.Combine(OptionsFolder, "Statistics.txt"));

            Assert.Null(new PageViewEvent().InstallId);
        }
    }
}
