using Melraria.Events.Metadata;
using log4net;
using Newtonsoft.Json;
using System;
using System.IO;

namespace Melraria.Events.Helpers
{
    /// <summary>
    /// Keeps each event that failed to post in a file of its own under the product's common data
    /// folder, until ResendEvents sends them again.
    /// </summary>
    public class EventSafeguard
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(EventSafeguard));
        private static readonly object Synch = new object();

        static string EventsFolder
        {
            get { return Path.Combine(MetaData.AppCommonDataFolder, "Events\\"); }
        }

        public void BackupEvent(string url, string body)
        {
            try
            {
                lock (Synch)
                {
                    Directory.CreateDirectory(EventsFolder);
                    File.WriteAllText(EventsFolder + Guid.NewGuid() + ".json",
                        JsonConvert.SerializeObject(new { Url = url, Body = body }));
                }
            }
            catch (Exception ex)
            {
                Log.Error("failed in keeping event. " + ex, ex);
            }
        }

        /// <summary>
        /// Sends every kept event again and forgets it, whether or not the send succeeds.
        /// </summary>
        public void ResendEvents()
        {
            lock (Synch)
            {
                if (!Directory.Exists(EventsFolder))
                    return;

                foreach (var file in Directory.GetFiles(EventsFolder))
                {
                    var kept = JsonConvert.DeserializeAnonymousType(File.ReadAllText(file), new { Url = "", Body = "" });
                    MetaData.ResendReport(kept.Url, kept.Body);
                    File.Delete(file);
                }
            }
        }
    }
}
