/*
 * Tests how MelrariaUrlProvider chooses between production and pre-production addresses, and how
 * UrlHelper compares and trims URLs. The provider follows a ConstInit-marked IsPreProd field of
 * the entry assembly. To test the pre-production case, this assembly runs as the entry assembly of
 * a new AppDomain. Its Main stores the resulting addresses with SetData, and the test reads them
 * back with GetData.
 */
using System;
using System.IO;
using Melraria.Utils;
using Melraria.Utils.Constants;
using Xunit;

namespace Melraria.Tests
{
    public class UrlTests
    {
        /// <summary>
        /// Takes effect only in the second AppDomain, where this assembly is the entry assembly.
        /// </summary>
        [ConstInit(typeof(bool), "IsPreProd")]
        static bool IsPreProd = true;

        /// <summary>
        /// Runs in the domain that PreProdFieldOfTheEntryAssemblySwitchesAddresses starts, where this
        /// assembly is the entry assembly.
        /// </summary>
        static void Main()
        {
            // The provider instance lives in the new domain, so its addresses travel back to the
            // test as strings stored in the domain's data.
            AppDomain.CurrentDomain.SetData("MainWebUIUrl", MelrariaUrlProvider.Instance.MainWebUIUrl);
            AppDomain.CurrentDomain.SetData("WebBrowserURL", MelrariaUrlProvider.Instance.WebBrowserURL);
        }

        [Fact]
        public void ProductionAddressesWithoutTheField()
        {
            // The test runner is the entry assembly here, and it declares no ConstInit field.
            Assert.False(MelrariaUrlProvider.Instance.IsPreProd);
            Assert.Equal("http://browserhelper.example/wc_ui/webui.php", MelrariaUrlProvider.Instance.MainWebUIUrl);
            Assert.Equal("http://browserhelper.example/wc_ui/index.php?option=searchSettings", MelrariaUrlProvider.Instance.SearchEngineSetting);
            Assert.Equal("https://rt.browserhelper.example/notifications/download/rt/chbrowser.exe", MelrariaUrlProvider.Instance.ChWebBrowserURL);
        }

        [Fact]
        public void PreProdFieldOfTheEntryAssemblySwitchesAddresses()
        {
            var location = typeof(UrlTests).Assembly.Location;
            // ApplicationBase is the test assembly's folder so the new domain can load it and its
            // dependencies.
            var domain = AppDomain.CreateDomain("PreProd", null,
                new AppDomainSetup { ApplicationBase = Path.GetDirectoryName(location) });
            try
            {
                // ExecuteAssembly runs the Main above and returns when it ends.
                domain.ExecuteAssembly(location);

                Assert.Equal("http://pp.browserhelper.example/wc_ui/webui.php", domain.GetData("MainWebUIUrl"));
                Assert.Equal("https://pp.browserhelper.example/notifications/download/rt/aabrowser.zip", domain.GetData("WebBrowserURL"));
            }
            finally
            {
                // Unloaded in finally so the domain and its provider instance don't outlive the
                // test.
                AppDomain.Unload(domain);
            }
        }

        [Fact]
        public void FuzzyEqualIgnoresMissingProtocolAndCase()
        {
            // A missing scheme and differing letter case still count as equal.
            Assert.True(UrlHelper.FuzzyEqual("Example.com/Path", "http://example.com/path"));
            Assert.False(UrlHelper.FuzzyEqual("example.com/a", "example.com/b"));
            // about:blank matches only itself, and a null first argument gives false.
            Assert.True(UrlHelper.FuzzyEqual("about:blank", "about:blank"));
            Assert.False(UrlHelper.FuzzyEqual("about:blank", "example.com"));
            Assert.False(UrlHelper.FuzzyEqual(null, "example.com"));
        }

        [Fact]
        public void TrimmingKeepsTheHost()
        {
            Assert.Equal("https://example.com", UrlHelper.EnsureProtocol(" HTTPS://Example.com "));
            Assert.Equal("example.com", UrlHelper.UrlTrimmer("http://www.Example.com/path?q=1"));
            Assert.Equal("example", UrlHelper.GetOnlyDomain("www.example.com"));
            Assert.Equal("example", UrlHelper.GetOnlyDomain("http://example.com"));
            Assert.Equal("localhost", UrlHelper.GetOnlyDomain("localhost/path"));
        }
    }
}
