/*
 * Starts the whole player through PlayerApplicationHelper, as a page would. The page's
 * LoadMyPlayerOptions and LoadMyManifest functions answer by calling back into the player's
 * StandAloneScriptApi. The tests check init parameters, the script API, a failed media load, the
 * not-available path, a live adapter and reporting. Each test instance gets its own temporary
 * folder, holding an isolated-storage root and the two-minute MP4 header written by Mp4Header. The
 * example manifest is rewritten so its media points at that file. Time only passes when a test
 * calls HostClock.Advance, so loading and playback move forward only at those calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Text;
using System.Windows;
using System.Windows.Browser;
using System.Windows.Controls;
using System.Windows.Threading;
using ValvaVel.Torrotec.SilverlightPlayer.Core;
using Xunit;

namespace Torrotec.Tests.Player
{
    /// <summary>
    /// The player as the page starts it (PlayerApplicationHelper), stand-alone: the page answers
    /// LoadMyPlayerOptions and LoadMyManifest through the player's script API, the media is an MP4
    /// header of two minutes in a temporary folder, and the clock is advanced by the test.
    /// </summary>
    public class PlayerApplicationTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so the GUID gives each test a folder of its
        /// own.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "Torrotec.Tests.Player." + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// StoreRoot is static, so its earlier value is kept here and restored in Dispose.
        /// </summary>
        private readonly string previousStoreRoot = IsolatedStorageFile.StoreRoot;
        private readonly PlayerTestPage page = new PlayerTestPage();
        private readonly string manifest;

        /// <summary>
        /// Order matters. The store root, clock and application host source are set before anything
        /// starts. The host source is the address that relative player addresses, such as the help
        /// page and service endpoint, resolve against. The host page is installed last, once the
        /// functions it answers with exist.
        /// </summary>
        public PlayerApplicationTests()
        {
            Directory.CreateDirectory(folder);
            IsolatedStorageFile.StoreRoot = Path.Combine(folder, "store");
            HostClock.Reset();
            new Application().Host.Source = new Uri("http://localhost/ClientBin/Player.xap");

            string media = Path.Combine(folder, "presentation.mp4");
            File.WriteAllBytes(media, Mp4Header(TimeSpan.FromMinutes(2)));
            // Only the media address is swapped for the temporary file's file URI; the rest of the
            // example manifest stays as it is.
            manifest = File.ReadAllText(Path.Combine("Data", "Manifest.xml"))
                .Replace("http://media.example.com/demo-1/presentation.mp4", new Uri(media).AbsoluteUri);
            // The page answers the options request with an empty option list. It does so by
            // calling the player's own script object, as a real page's script would.
            page.Functions["LoadMyPlayerOptions"] = args => HtmlPage.CallScriptable("StandAloneScriptApi", "LoadOptions", "<ArrayOfOptionEntry />");
            page.Functions["LoadMyManifest"] = args => HtmlPage.CallScriptable("StandAloneScriptApi", "LoadManifest", manifest);
            HtmlPage.HostPage = page;
        }

        /// <summary>
        /// Undoes the constructor's static changes so the next test starts clean. The recursive
        /// delete also removes the isolated-storage files the player wrote.
        /// </summary>
        public void Dispose()
        {
            HtmlPage.HostPage = null;
            HostClock.Reset();
            IsolatedStorageFile.StoreRoot = previousStoreRoot;
            Directory.Delete(folder, true);
        }

        /// <summary>
        /// Turns "key=value,key=value" into the dictionary a page passes as init parameters. Each
        /// pair needs exactly one '=', and a repeated key makes Add throw.
        /// </summary>
        private static PlayerApplication Start(string initParams)
        {
            var parameters = new Dictionary<string, string>();
            foreach (string pair in initParams.Split(','))
                parameters.Add(pair.Split('=')[0], pair.Split('=')[1]);
            PlayerApplicationHelper.StartupPlayerAsRootVisual<PlayerTestView, PlayerViewModel>(parameters);
            // The helper sets the PlayerApplication as the application's root visual, which is how
            // a test gets hold of it.
            return (PlayerApplication)Application.Current.RootVisual;
        }

        [Fact]
        public void InitParams_EmbeddedStandAlonePage_WaitsForPlayAndResumesFromTheBookmark()
        {
            // isembedded=true is the flag that separates this case from the plain stand-alone
            // start used elsewhere.
            PlayerApplication player = Start("id=demo-1,manifest=Manifest.xml,playerservice=PlayerService.svc,playbackticket=ticket-1,isstandalone=true,isembedded=true");

            Assert.False(player.AutoPlay.Value);
            Assert.Equal(-1, player.PlayFrom);
            Assert.IsType<StandAloneDataStrategy>(player.DataStrategy);
            Assert.IsType<NoReportingStrategy>(player.ReportingStrategy);
            Assert.False(player.CanPopOut);
            Assert.False(player.InteractivityEnabled);
            // The help address is built under the folder of the .xap set as the host source in the
            // constructor.
            Assert.Equal(new Uri("http://localhost/ClientBin/Help/Torrotec/OverviewFullVersion.htm"), player.HelpUri);
        }

        [Fact]
        public void ScriptApi_GetLastMediaView_GivesTheSpanPlayedSinceTheLastStart()
        {
            PlayerApplication player = Start("id=demo-1,manifest=Manifest.xml,playerservice=PlayerService.svc,playbackticket=ticket-1,isstandalone=true");
            // One second of clock lets the manifest load and media open, so the view reaches
            // Ready.
            HostClock.Advance(TimeSpan.FromSeconds(1));
            var playerView = (PlayerTestView)((Grid)player.FindName("GridPlayerContainer")).Children[0];
            Assert.Equal(ApplicationState.Ready, playerView.State);

            // Trace: 20 s of play, pause, 5 s paused, play again, then 45 s. The last view started
            // at 20 s of media, since the paused time does not move the position, and it lasted 45
            // s.
            HostClock.Advance(TimeSpan.FromSeconds(20));
            HtmlPage.CallScriptable("PlayerScriptApi", "Pause");
            HostClock.Advance(TimeSpan.FromSeconds(5));
            HtmlPage.CallScriptable("PlayerScriptApi", "Play");
            HostClock.Advance(TimeSpan.FromSeconds(45));
            var view = (IDictionary<string, object>)HtmlPage.CallScriptable("PlayerScriptApi", "GetLastMediaView");

            Assert.Equal("ticket-1", view["PlaybackTicket"]);
            // The relative playerservice value comes back as a rooted path.
            Assert.Equal("/PlayerService.svc", view["ServiceEndpoint"]);
            Assert.Equal(20, view["StartTime"]);
            Assert.Equal(45, view["Duration"]);
        }

        [Fact]
        public void Manifest_WithoutAPlayableStream_ShowsTheMediaError()
        {
            // With the only stream relabelled as FLV, the manifest has no stream the player can
            // play.
            string flvOnly = manifest.Replace("video/mp4", "video/x-flv");
            page.Functions["LoadMyManifest"] = args => HtmlPage.CallScriptable("StandAloneScriptApi", "LoadManifest", flvOnly);

            PlayerApplication player = Start("id=demo-1,manifest=Manifest.xml,playerservice=PlayerService.svc,playbackticket=ticket-1,isstandalone=true");
            HostClock.Advance(TimeSpan.FromSeconds(1));

            Assert.Equal(Visibility.Visible, ((Grid)player.FindName("GridErrorDialogContainer")).Visibility);
        }

        [Fact]
        public void ViewModel_OnAModelWhoseMediaIsOpen_TakesItsSlides()
        {
            var model = new TorrotecPlayer();
            Manifest opened = Manifest.Deserialize(new MemoryStream(Encoding.UTF8.GetBytes(manifest)), "ticket-1", new StandAloneSlideUriStrategy());
            // The load callback (start, duration, done) calls done at once, so initialization does
            // not wait on anything outside the model.
            model.Initialize(opened, PresentationClip.EntirePresentation(), false, null, null, null, (start, duration, done) => done(), null);
            HostClock.Advance(TimeSpan.FromSeconds(1));
            // The view model is attached only after the media has opened, to show it still picks
            // up the slides of a model that is already open.
            Assert.True(model.WasMediaOpened);

            var viewModel = new PlayerViewModel();
            viewModel.Initialize(new PlayerTestView(), model, new PlayerApplication());

            // Three is the slide count of the example manifest.
            Assert.Equal(3, viewModel.SlideCount);
            Assert.False(viewModel.IsVideoOnly);
        }

        [Fact]
        public void LiveMediaAdapter_APositionReadAndWrittenBack_StaysWhereItWas()
        {
            // A live start 40 s in the past means Position is measured relative to that start. The
            // test only needs reading and writing back to be exact inverses of each other.
            var adapter = new StandardMediaElementAdapter { LiveStartTimeUtc = DateTime.UtcNow.AddSeconds(-40) };
            adapter.Source = new Uri(Path.Combine(folder, "presentation.mp4"));
            adapter.Play();
            HostClock.Advance(TimeSpan.FromSeconds(1));
            TimeSpan position = adapter.Position;

            adapter.Position = position;

            Assert.Equal(position, adapter.Position);
        }

        [Fact]
        public void NotAvailable_EndsTheLoad_SoTheHostCanReload()
        {
            // notavailable=true makes the load end in PresentationNotAvailable instead of Ready.
            PlayerApplication player = Start("id=demo-1,manifest=Manifest.xml,playerservice=PlayerService.svc,playbackticket=ticket-1,isstandalone=true,notavailable=true");
            HostClock.Advance(TimeSpan.FromSeconds(1));
            var playerView = (PlayerTestView)((Grid)player.FindName("GridPlayerContainer")).Children[0];
            Assert.Equal(ApplicationState.PresentationNotAvailable, playerView.State);

            Assert.True(player.CanReload);
            // Reload runs the load again and lands in the same state, which shows a reload is
            // possible after this outcome.
            player.Reload();
            HostClock.Advance(TimeSpan.FromSeconds(1));
            Assert.Equal(ApplicationState.PresentationNotAvailable, playerView.State);
        }

        [Fact]
        public void JavascriptReporting_NamesTheOpenedViewToThePage()
        {
            // The report reaches the page as a script CreateInstance call. PlayerTestPage records
            // that call as "new" + type + the arguments joined by commas.
            new JavascriptReportingStrategy().ReportViewOpen("ticket-1", typeof(PlayerTestView), PresentationPlayStatus.OnDemand, false);

            // The arguments are the ticket, the view's full type name, the enum name and the bool
            // as "False".
            Assert.Contains("new ReportOpen(ticket-1, Torrotec.Tests.Player.PlayerTestView, OnDemand, False)", page.Calls);
        }

        /// <summary>
        /// The header of an MP4 file (ftyp, then moov holding mvhd) of the given duration.
        /// </summary>
        private static byte[] Mp4Header(TimeSpan duration)
        {
            // Layout: an ftyp box holding the "isom" brand and a four-byte minor version, then a
            // moov box wrapping one mvhd box.
            var stream = new MemoryStream();
            WriteBox(stream, "ftyp", new byte[] { (byte)'i', (byte)'s', (byte)'o', (byte)'m', 0, 0, 2, 0 });
            // 100 bytes is the size of a version-0 mvhd body: version and flags, two 4-byte times,
            // timescale at offset 12 and duration at offset 16.
            var mvhd = new byte[100];
            WriteBigEndian(mvhd, 12, 1000);
            // With a timescale of 1000, the duration is in milliseconds: two minutes is 120000
            // units.
            WriteBigEndian(mvhd, 16, (uint)duration.TotalMilliseconds);
            var moov = new MemoryStream();
            WriteBox(moov, "mvhd", mvhd);
            WriteBox(stream, "moov", moov.ToArray());
            return stream.ToArray();
        }

        private static void WriteBox(Stream stream, string type, byte[] content)
        {
            var header = new byte[8];
            // A box size includes its own 8-byte header. The mvhd box is 108 bytes, so moov is 116
            // and ftyp is 16.
            WriteBigEndian(header, 0, (uint)(content.Length + 8));
            // The type must be exactly four single-byte characters.
            for (int i = 0; i < 4; i++)
                header[4 + i] = (byte)type[i];
            stream.Write(header, 0, 8);
            stream.Write(content, 0, content.Length);
        }

        private static void WriteBigEndian(byte[] buffer, int offset, uint value)
        {
            // Writes the most significant byte first. For example, 1000 (0x000003E8) becomes 00 00
            // 03 E8.
            for (int i = 0; i < 4; i++)
                buffer[offset + i] = (byte)(value >> (24 - 8 * i));
        }
    }
}
