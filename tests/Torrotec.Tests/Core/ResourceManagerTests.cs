/*
 * Checks how SfResourceManager picks strings from per-culture XML files. It uses the culture's own
 * file when one exists, falls back to the en-US file when the culture has none, and returns a
 * missing-string text when the culture's file lacks the key. The constructor writes an en-US file
 * with three items and a fr-FR file without Farewell. Dispose resets the application culture and
 * deletes the files. One test fills a LocalizableResourcesBase subclass, and another uses a named
 * pipe to hold one thread's load open while a second thread asks for the same culture.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using ValvaVel.Silverlight.Core.Localization;
using Xunit;

namespace Torrotec.Tests.Core
{
    /// <summary>
    /// SfResourceManager reads Localization/&lt;culture&gt;/&lt;module&gt;.resource.xml relative to
    /// the current directory (the package root in Silverlight), so the tests write their files
    /// there, under a module name of their own.
    /// </summary>
    public class ResourceManagerTests : IDisposable
    {
        /// <summary>
        /// A fresh GUID for each test instance gives each test its own file names, so tests never
        /// read one another's resource files.
        /// </summary>
        private readonly string module = "CoreTests" + Guid.NewGuid().ToString("N");

        public ResourceManagerTests()
        {
            WriteResources("en-US", "<item name=\"Title\">Welcome</item><item name=\"Login.Title\">Sign in</item><item name=\"Farewell\">Bye</item>");
            WriteResources("fr-FR", "<item name=\"Title\">Bienvenue</item><item name=\"Login.Title\">Connexion</item>");
        }

        public void Dispose()
        {
            SfResourceManager.SetApplicationCulture((System.Globalization.CultureInfo)null);
            foreach (string culture in new[] { "en-US", "fr-FR", "de-DE" })
                File.Delete(ResourcePath(culture));
        }

        private class LoginStrings : LocalizableResourcesBase
        {
            /// <summary>
            /// The "Login" category makes Title load from the key Login.Title, which is why the
            /// test expects Connexion rather than Bienvenue.
            /// </summary>
            public LoginStrings(Func<string, string> load)
                : base(load, "Login")
            {
            }

            [LocalizableString]
            public string Title { get; set; }
        }

        [Fact]
        public void LoadResourceString_UsesTheCulturesFileAndFallsBackToEnglishWhenTheCultureHasNone()
        {
            SfResourceManager manager = SfResourceManager.GetInstance(module);

            Assert.Equal("Bienvenue", manager.LoadResourceString("fr-FR", "Title"));
            // de-DE has no file here, so the en-US value is returned.
            Assert.Equal("Welcome", manager.LoadResourceString("de-DE", "Title"));
        }

        [Fact]
        public void LoadResourceString_FallsBackPerFileNotPerString()
        {
            SfResourceManager manager = SfResourceManager.GetInstance(module);

            // fr-FR has a file, so there is no fallback to the en-US Bye even though that file
            // defines Farewell; the key, culture and "resource missing" come back instead.
            Assert.False(manager.IsLoadResourceStringDefined("fr-FR", "Farewell"));
            Assert.Equal("Farewell fr-FR resource missing", manager.LoadResourceString("fr-FR", "Farewell"));
        }

        [Fact]
        public void LocalizableStrings_AreFilledUnderTheirCategoryInTheApplicationCulture()
        {
            SfResourceManager.SetApplicationCulture("fr-FR");

            // The method group binds to the single-argument overload, which answers in the
            // application culture set just above.
            var strings = new LoginStrings(SfResourceManager.GetInstance(module).LoadResourceString);

            Assert.Equal("Connexion", strings.Title);
        }

        [DllImport("libc", SetLastError = true)]
        private static extern int mkfifo(string path, int mode);

        [Fact]
        public void LoadResourceString_WaitsForACultureThatAnotherThreadIsStillLoading()
        {
            SfResourceManager manager = SfResourceManager.GetInstance(module);
            Directory.CreateDirectory(Path.Combine("Localization", "de-DE"));
            // A named pipe: the first thread's load waits inside the read until the test writes.
            Assert.Equal(0, mkfifo(ResourcePath("de-DE"), Convert.ToInt32("600", 8)));
            string first = null, second = null;
            // Both are background threads, so a load that never returns cannot keep the test
            // process alive.
            var loading = new Thread(() => first = manager.LoadResourceString("de-DE", "Title")) { IsBackground = true };
            var asking = new Thread(() => second = manager.LoadResourceString("de-DE", "Title")) { IsBackground = true };

            loading.Start();
            // Opening a pipe for writing completes only once a reader has it open, so the first
            // load is already under way before the second thread starts.
            using (var file = new StreamWriter(new FileStream(ResourcePath("de-DE"), FileMode.Open, FileAccess.Write)))
            {
                asking.Start();
                // Gives the second thread up to 500 ms to reach its own request while the first is
                // still blocked in the read.
                asking.Join(500);
                file.Write("<?xml version=\"1.0\" encoding=\"utf-8\"?><resources><item name=\"Title\">Willkommen</item></resources>");
            }
            // Disposing the writer closed the pipe and ended the read, so both threads finish and
            // must report the same loaded string.
            loading.Join();
            asking.Join();

            Assert.Equal("Willkommen", first);
            Assert.Equal("Willkommen", second);
        }

        private string ResourcePath(string culture)
        {
            return Path.Combine("Localization", culture, module + ".resource.xml");
        }

        private void WriteResources(string culture, string items)
        {
            Directory.CreateDirectory(Path.Combine("Localization", culture));
            File.WriteAllText(ResourcePath(culture), "<?xml version=\"1.0\" encoding=\"utf-8\"?><resources>" + items + "</resources>");
        }
    }
}
