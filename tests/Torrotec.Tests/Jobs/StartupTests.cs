/*
 * Covers how the player starts and what it shows when a start goes wrong, running it through
 * ConnectedPlayer against the test service. Results are checked on the printed tree, the service's
 * output lines and the page calls. Several tests change files in the player's data folder
 * (options, manifest, media address) before Start, so the service serves the changed presentation.
 * The last two tests skip ConnectedPlayer.Start and set up the host themselves: they save the
 * static sync context and store root, install the host clock's context, and restore all of it in
 * finally so that later tests see the earlier state.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Browser;
using System.Windows.Threading;
using SilverlightHost;
using ValvaVel.Torrotec.SilverlightPlayer.Controls.StageControl;
using ValvaVel.Torrotec.SilverlightPlayer.Core;
using ValvaVel.Torrotec.SilverlightPlayer.Interop;
using Torrotec.Tests.Service;
using Xunit;

namespace Torrotec.Tests.Jobs
{
    /// <summary>
    /// The player's start as a page runs it (connected, with the service stand-in): its blocked,
    /// error and diagnostics screens, the player options, the identity ticket kept for the next
    /// start, the inactivity reload, and the package loaded by a hosting application.
    /// </summary>
    public class StartupTests : IDisposable
    {
        private const string Demo = "id=demo,manifest=/demo/manifest.xml,playerservice=/PlayerService.svc,identityticket=viewer-1";

        private readonly ConnectedPlayer player = new ConnectedPlayer();

        public void Dispose()
        {
            player.Dispose();
        }

        [Fact]
        public void NotAvailable_ShowsItsTextAndAsksForNoTicket()
        {
            // notavailable=true makes the player show its text without asking the service for a
            // playback ticket.
            player.Start(Demo + ",notavailable=true");

            Assert.True(player.RunUntil(() => player.Host.Tree("LayoutRoot").Contains("text=\"This presentation is not available.\"")), player.Host.Tree());
            Assert.DoesNotContain("ticket:", player.ServiceOutput);
            // With nothing loaded, the duration reads 0.
            Assert.Equal(0, Convert.ToInt32(player.Host.Call("PlayerScriptApi.GetDuration")));
        }

        [Fact]
        public void Options_SearchOffAndThePictureInPictureReachTheView()
        {
            // Each option has an assertion below: search off, the two aspect ratios, media as the
            // primary content, and the picture in the upper left.
            File.WriteAllText(Path.Combine(player.Data, "demo", "options.xml"),
                "<Options><Option Key=\"EnableSearch\">false</Option><Option Key=\"SlideAspect\">16:9</Option>"
                + "<Option Key=\"VideoAspect\">4:3</Option><Option Key=\"PrimaryContent\">Media</Option>"
                + "<Option Key=\"PipPosition\">UpperLeft</Option></Options>");

            player.Start(Demo);
            Assert.True(player.ServicePrinted("report: demo open"), player.ServiceOutput);

            var stage = (Stage)player.Host.Find("Stage");
            // With media as the primary content, the stage uses the dual layout and the video area
            // is wider than the slide area.
            Assert.Equal(ViewLayout.Dual, stage.Layout);
            Assert.True(player.Host.Find("Stage/VideoArea").Width > player.Host.Find("Stage/SlideArea").Width, player.Host.Tree("Stage"));
            // The upper-left picture-in-picture position puts the secondary content on the left.
            Assert.Equal(RightOrLeft.Left, stage.SecondaryContentPosition);
            // The precision of 6 compares the ratios to six decimal places, because 16/9 has no
            // exact double.
            Assert.Equal(16 / 9.0, stage.SlideAspectRatio, 6);
            Assert.Equal(4 / 3.0, stage.VideoAspectRatio, 6);
            Assert.Equal(Visibility.Collapsed, player.Host.Find("ControlBar/SearchButton").Visibility);
            player.Host.Execute("key F");
            // Once search is off, F opens no search panel.
            Assert.Contains("StackPanel \"SearchPanel\" [Collapsed]", player.Host.Tree("SidePanels"));
        }

        [Fact]
        public void UnhandledErrors_FromThePageOrAHandler_ShowTheErrorOverlayUnlessTheCodeIsIgnored_AClickClosesIt()
        {
            player.Start(Demo);

            player.Host.Execute("call PlayerScriptApi.ReportError ImageError \"A slide did not load\" 4001");
            // The ImageError report with code 4001 leaves the overlay collapsed.
            Assert.Contains("GridErrorOverlayContainer\" [Collapsed]", player.Host.Tree("GridErrorOverlayContainer"));
            player.Host.Execute("call PlayerScriptApi.ReportError MediaError \"Load failed\" 3001");
            // The MediaError report shows its message, followed by its code and type in brackets.
            Assert.Contains("text=\"Load failed [3001 MediaError]", player.Host.Tree("GridErrorOverlayContainer"));
            player.Host.Execute("click GridErrorOverlayContainer/ErrorOverlayControl");
            Assert.Contains("GridErrorOverlayContainer\" [Collapsed]", player.Host.Tree("GridErrorOverlayContainer"));

            // An exception thrown in a dispatcher callback reaches the error overlay, which shows
            // the message and the exception type.
            player.Host.Application.RootVisual.Dispatcher.BeginInvoke(() => { throw new InvalidOperationException("A handler failed"); });
            // Advancing lets the dispatcher run the queued callback.
            player.Host.Execute("advance 0.1");
            Assert.Contains("text=\"A handler failed\\n\\n(System.InvalidOperationException)\"", player.Host.Tree("GridErrorOverlayContainer"));
        }

        [Fact]
        public void MediaThatFails_ShowsTheErrorDialog_CloseHidesIt()
        {
            string manifest = Path.Combine(player.Data, "demo", "manifest.xml");
            // Pointing the manifest at a media file the service does not have makes playback fail.
            File.WriteAllText(manifest, File.ReadAllText(manifest).Replace("media.mp4", "missing.mp4"));

            player.Start(Demo);

            Assert.True(player.RunUntil(() => !player.Host.Tree("GridErrorDialogContainer").Contains("[Collapsed]")), player.Output.ToString());
            string dialog = player.Host.Tree("GridErrorDialogContainer");
            Assert.Contains("ErrorTitle\" text=\"Error\"", dialog);
            Assert.Contains("The presentation's media could not be played.", dialog);
            player.Host.Execute("click CloseButton");
            Assert.Contains("GridErrorDialogContainer\" [Collapsed]", player.Host.Tree("GridErrorDialogContainer"));
        }

        [Fact]
        public void ManifestThatFailsToLoad_ShowsNotAvailable_AndTheHostCanReload()
        {
            File.Delete(Path.Combine(player.Data, "demo", "manifest.xml"));

            player.Start(Demo);

            Assert.True(player.RunUntil(() => player.Host.Tree("LayoutRoot").Contains("text=\"This presentation is not available.\"")), player.Output.ToString());
            // The application reports that the host may reload it.
            Assert.True(((PlayerApplication)player.Host.Application.RootVisual).CanReload);
        }

        [Fact]
        public void IdentityTicket_KeptByTheFirstStart_GetsTheSecondStartItsPlaybackTicket()
        {
            player.Start(Demo);
            Assert.True(player.ServicePrinted("report: demo open"), player.ServiceOutput);

            // The second start passes no identity ticket.
            player.Start("id=demo,manifest=/demo/manifest.xml,playerservice=/PlayerService.svc");

            // Two ticket lines are expected, one for each start.
            Assert.True(player.RunUntil(() => player.Service.Operations.Output.Count(l => l.StartsWith("ticket: demo ")) == 2), player.ServiceOutput);
            // The newest ticket was issued for viewer-1, the identity kept by the first start.
            Assert.EndsWith(" for viewer-1", player.Service.Operations.Output.Last(l => l.StartsWith("ticket: demo ")));
            Assert.True(player.RunUntil(() => player.Host.Tree("TitleText").Contains("Quarterly Results")), player.Host.Tree());
        }

        [Fact]
        public void Diagnostics_CtrlAltShiftL_ShowsThePlayersLogAndHidesIt()
        {
            player.Start(Demo);
            Assert.True(player.ServicePrinted("report: demo open"), player.ServiceOutput);

            // Ctrl+Alt+Shift+L toggles the overlay, and the log holds the message that the
            // manifest loaded.
            player.Host.Execute("key L ctrl alt shift");
            Assert.Contains("Manifest loaded.", player.Host.Tree("GridDiagnosticsOverlayContainer"));
            player.Host.Execute("key L ctrl alt shift");
            Assert.Contains("DiagnosticsOverlayControl [Collapsed]", player.Host.Tree("GridDiagnosticsOverlayContainer"));
        }

        [Fact]
        public void Inactivity_PlayAfterTheSetMinutesPaused_ReloadsThePage()
        {
            // inactivitytimeout=1 sets the allowed pause to one minute.
            player.Start(Demo + ",inactivitytimeout=1");
            Assert.True(player.ServicePrinted("report: demo open"), player.ServiceOutput);
            player.Host.Execute("click PauseButton");

            // 61 s paused is past that minute.
            player.Host.Execute("advance 61");
            player.Host.Execute("click PlayButton");

            Assert.Contains("Eval window.location.reload(true);", player.Host.Page.Calls);
            Assert.Contains("state=Paused", player.Host.Tree("GridMediaContainer"));
        }

        [Fact]
        public void XapLoader_AHostingApplicationLoadsThePackageAndStartsThePlayerThroughItsControlInterface()
        {
            // Only the service is started here; the shell's XapLoader loads the player below.
            player.StartService();
            SynchronizationContext previousContext = SynchronizationContext.Current;
            string previousStore = IsolatedStorageFile.StoreRoot;
            // Resets the host clock and installs its synchronization context, so the loader's
            // callbacks run when the test advances the clock.
            HostClock.Reset();
            HostClock.InstallSynchronizationContext();
            IsolatedStorageFile.StoreRoot = Path.Combine(player.Data, "store");
            // Relative addresses below resolve against the shell's Source, so /demo/manifest.xml
            // lands on the service root.
            HtmlPage.HostPage = new HostPage(new Uri(player.Service.BaseUri, "Shell.html"), player.Output.WriteLine);
            var shell = new Application();
            shell.Host.Source = new Uri(player.Service.BaseUri, "ClientBin/Shell.xap");
            try
            {
                // The shell application's start, as the README shows it.
                IPlayerApplicationControl control = null;
                var loader = new XapLoader();
                // Runs once the package has downloaded: it creates the PlayerApplication from the
                // core assembly, makes it the root visual, sets its properties, and only then
                // calls Startup with the view and view model types from the application assembly.
                loader.XapLoaded += (sender, e) =>
                {
                    const string core = "ValvaVel.Torrotec.SilverlightPlayer.Core.dll", app = "ValvaVel.Torrotec.SilverlightPlayer.FullScreenPlayer.dll";
                    control = (IPlayerApplicationControl)e.Loader.CreateInstance(core, "ValvaVel.Torrotec.SilverlightPlayer.Core.PlayerApplication");
                    Application.Current.RootVisual = (UIElement)control;
                    control.PresentationId = "demo";
                    control.ManifestUri = new Uri(Application.Current.Host.Source, "/demo/manifest.xml");
                    control.PlayerServiceUri = new Uri(Application.Current.Host.Source, "/PlayerService.svc");
                    control.IdentityTicket = "viewer-1";
                    control.AutoPlay = true;
                    control.Startup(e.Loader.GetType(app, "ValvaVel.Torrotec.SilverlightPlayer.FullScreenPlayer.FullScreenPlayerControl"),
                                    e.Loader.GetType(app, "ValvaVel.Torrotec.SilverlightPlayer.FullScreenPlayer.FullScreenPlayerViewModel"));
                };
                loader.Load(new Uri(Application.Current.Host.Source, "/ClientBin/" + ConnectedPlayer.PackageName));

                Func<bool> playing = () => player.Service.Operations.Output.Any(line => line.StartsWith("report: demo open", StringComparison.Ordinal));
                // Up to 80 rounds, each running up to 100 ms of work and then advancing the clock
                // 250 ms, give the player at most 20 s of host time to open the demo.
                for (int step = 0; step < 80 && !playing(); step++)
                {
                    HostClock.RunUntil(playing, TimeSpan.FromMilliseconds(100));
                    HostClock.Advance(TimeSpan.FromMilliseconds(250));
                }
                Assert.True(playing(), player.ServiceOutput + player.Output);
                // The ticket that the service issued matches the one that the control holds.
                Assert.Contains("ticket: demo " + control.PlaybackTicket + " for viewer-1", player.ServiceOutput);
            }
            finally
            {
                // Restores the static state in every case, so a failure here does not leak into
                // other tests.
                HtmlPage.HostPage = null;
                IsolatedStorageFile.StoreRoot = previousStore;
                SynchronizationContext.SetSynchronizationContext(previousContext);
                HostClock.Reset();
            }
        }

        [Fact]
        public void XapLoader_AFailedDownloadStillRaisesXapLoadedWithItsError()
        {
            player.StartService();
            SynchronizationContext previousContext = SynchronizationContext.Current;
            HostClock.Reset();
            HostClock.InstallSynchronizationContext();
            try
            {
                XapLoaderEventArgs loaded = null;
                var loader = new XapLoader();
                // The handler only records the event arguments.
                loader.XapLoaded += (sender, e) => loaded = e;
                loader.Load(new Uri(player.Service.BaseUri, "/ClientBin/Missing.xap"));

                // Runs the host clock for up to 10 s until the event arrives.
                Assert.True(HostClock.RunUntil(() => loaded != null, TimeSpan.FromSeconds(10)));
                Assert.NotNull(loaded.Error);
                // A failed download loads no assemblies.
                Assert.Empty(loaded.Loader.AssemblyDictionary);
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(previousContext);
                HostClock.Reset();
            }
        }
    }
}
