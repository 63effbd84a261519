/*
 * Checks that StandAloneDataStrategy gets its manifest by asking the page, which hands the XML
 * back through the StandAloneScriptApi. The loaded manifest gets Content/ slide addresses.
 */
using System;
using System.IO;
using System.Windows.Browser;
using ValvaVel.Torrotec.SilverlightPlayer.Core;
using Xunit;

namespace Torrotec.Tests.Player
{
    public class StandAloneDataStrategyTests : IDisposable
    {
        public void Dispose()
        {
            // HtmlPage.HostPage is static, so it is cleared after each test.
            HtmlPage.HostPage = null;
        }

        [Fact]
        public void LoadManifest_ReadsTheManifestThePageHandsToItsScriptApi()
        {
            var page = new PlayerTestPage();
            page.Functions["LoadMyManifest"] = args => HtmlPage.CallScriptable("StandAloneScriptApi", "LoadManifest", File.ReadAllText(Path.Combine("Data", "Manifest.xml")));
            HtmlPage.HostPage = page;
            var strategy = new StandAloneDataStrategy();
            Manifest loaded = null;

            // The callback has run by the time LoadManifest returns here, since loaded is checked
            // straight after with no clock advance.
            strategy.LoadManifest(null, string.Empty, manifest => loaded = manifest);

            // The manifest is requested with exactly one page call.
            Assert.Equal(new[] { "LoadMyManifest" }, page.Calls);
            Assert.Equal("Quarterly Results", loaded.MetaData.Title);
            Assert.Equal("Content/slide_0001_full.jpg", loaded.Slides[0].ImageUri.OriginalString);
        }
    }
}
