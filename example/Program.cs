using System;
using Melraria.Compression;
using Melraria.Compression.Enums;
using Melraria.Events.Helpers;
using Melraria.Events.Metadata;
using Melraria.Utils.Constants;

namespace Melraria.Example
{
    /// <summary>
    /// A typed usage event: its public properties join the install details in the posted Data.
    /// </summary>
    public class ExampleRunEvent : MetaData
    {
        public string Text { get; set; }
    }

    static class Program
    {
        // Read by MelrariaUrlProvider from the entry assembly: the web UI addresses are the pre-production ones.
        [ConstInit(typeof(bool), "IsPreProd")]
        static bool IsPreProd = true;

        static void Main(string[] args)
        {
            var text = string.Join(" ", args);

            foreach (var type in new[] { CompressorType.Lz4, CompressorType.MozLz4 })
            {
                var compressor = CompressorFactory.GetCompressor(type);
                var compressed = compressor.Compress(text);
                if (!compressed.HasSucceeded)
                {
                    Console.WriteLine("{0}: failed: {1}", type, compressed.ExceptionThrown.Message);
                    continue;
                }
                Console.WriteLine("{0}: {1} bytes, decompressed: {2}", type, compressed.Content.Length,
                    compressor.Decompress(compressed.Content).Content);
            }

            var urls = MelrariaUrlProvider.Instance;
            Console.WriteLine("Web UI: {0}", urls.MainWebUIUrl);
            Console.WriteLine("Search settings: {0}", urls.SearchEngineSetting);
            Console.WriteLine("Homepage settings: {0}", urls.HomepageSetting);
            Console.WriteLine("All settings: {0}", urls.ViewAllSetting);

            // Without the events service the event is kept, and sent again here.
            new ExampleRunEvent { Text = text }.SendReport("ExampleRun");
            new EventSafeguard().ResendEvents();
            Console.WriteLine("Sent the ExampleRun event and the kept events again.");
        }
    }
}
