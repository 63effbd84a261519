/*
 * Starts the packaged player in a PluginHost on the host sample in stand-alone mode, and checks
 * startup, the script API, keyboard and full-screen handling, and the cover screen. Each test
 * calls Start, which copies the sample manifest into a fresh temporary folder and builds the host
 * with that manifest, the sample options and a storage folder. Start then parses the init
 * parameters, starts the host and advances it one second. The tests drive the host through Execute
 * and Call, then read positions and controls back. Host output and errors go to one StringWriter,
 * which several asserts show on failure. Dispose disposes the host and deletes the folder.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using SilverlightHost;
using ValvaVel.Torrotec.SilverlightPlayer.Core;
using Xunit;

namespace Torrotec.Tests.Host
{
    /// <summary>
    /// The full-screen player as the plug-in runs it: the host loads the .xap that the application's build makes,
    /// in stand-alone mode on the host's sample presentation (90 s of MP4 header, two slides), and the
    /// tests act as the user and the page through the host's commands.
    /// </summary>
    public class PlayerHostTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "Torrotec.Tests.Host." + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Collects both the host's output and its ErrorOutput, so the startup test can search it
        /// for unhandled errors.
        /// </summary>
        private readonly StringWriter output = new StringWriter();
        private PluginHost host;

        public void Dispose()
        {
            if (host != null)
                host.Dispose();
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
        }

        /// <summary>Starts the player on the sample, as the README's command does, and lets it load.</summary>
        private PluginHost Start(string extraInitParams = "")
        {
            Directory.CreateDirectory(folder);
            string sample = Path.Combine(AppContext.BaseDirectory, "HostSample");
            string manifest = Path.Combine(folder, "Manifest.xml");
            File.WriteAllText(manifest, File.ReadAllText(Path.Combine(sample, "Manifest.xml"))
                .Replace("file:///SAMPLE", new Uri(sample).AbsoluteUri.TrimEnd('/')));

            host = new PluginHost(output)
            {
                Package = Torrotec.Tests.Service.ConnectedPlayer.FindPackage(),
                StorageFolder = Path.Combine(folder, "store"),
                ManifestFile = manifest,
                OptionsFile = Path.Combine(sample, "Options.xml"),
                ErrorOutput = output
            };
            // Init parameters are comma-separated key=value pairs; extraInitParams is appended as
            // it is, so it must begin with a comma, as in ",showcover=true,autostart=false".
            PluginHost.ParseInitParams("id=sample-1,manifest=Manifest.xml,playerservice=PlayerService.svc,playbackticket=sample-ticket,isstandalone=true" + extraInitParams, host.InitParams);
            host.Start();
            host.Advance(TimeSpan.FromSeconds(1));
            return host;
        }

        private int Position()
        {
            // The position is in milliseconds, as the duration check reading 90000 for the 90 s
            // sample shows.
            return Convert.ToInt32(host.Call("PlayerScriptApi.GetCurrentPosition"));
        }

        [Fact]
        public void Startup_StandAlone_ReachesTheReadyStateOnThePagesManifest()
        {
            Start();

            var player = (PlayerApplication)host.Application.RootVisual;
            Assert.True(player.CanReload);
            Assert.Contains("Invoke LoadMyPlayerOptions()", host.Page.Calls);
            Assert.Contains("Invoke LoadMyManifest()", host.Page.Calls);
            Assert.Equal(90000, Convert.ToInt32(host.Call("PlayerScriptApi.GetDuration")));
            Assert.DoesNotContain("unhandled error", output.ToString());
        }

        [Fact]
        public void ScriptApi_PlaysPausesAndSeeks()
        {
            Start();
            var media = (MediaElement)host.Find("mediaElement_xyz123");

            host.Execute("call PlayerScriptApi.Play");
            host.Execute("advance 3");
            host.Execute("call PlayerScriptApi.Pause");
            int paused = Position();
            host.Execute("advance 2");
            Assert.Equal(MediaElementState.Paused, media.CurrentState);
            // Three seconds of play give about 3000 ms, and the range allows for start-up slack;
            // two more seconds while paused must leave the position unchanged.
            Assert.InRange(paused, 2000, 4000);
            Assert.Equal(paused, Position());

            host.Execute("call PlayerScriptApi.SetCurrentPosition 30000");
            Assert.Equal(30000, Position());
            host.Execute("call PlayerScriptApi.Play");
            host.Execute("advance 2");
            Assert.Equal(MediaElementState.Playing, media.CurrentState);
            // Starting from 30000 ms, two seconds of play put the media near 32 s.
            Assert.InRange(media.Position.TotalSeconds, 31.5, 32.5);
        }

        [Fact]
        public void KeyboardShortcut_RightSkipsForwardFromTheFocusedButton()
        {
            Start();
            // The click gives the button focus, so the Right key below goes through the focused
            // control.
            host.Execute("click PauseButton");
            int before = Position();

            host.Execute("key Right");

            Assert.True(Position() > before, output.ToString());
        }

        [Fact]
        public void FullScreen_TheButtonEntersAndEscapeLeaves()
        {
            Start();
            var player = (PlayerApplication)host.Application.RootVisual;

            host.Execute("click EnterFullScreenButton");
            Assert.True(host.Application.Host.Content.IsFullScreen);
            Assert.True(player.UseFullScreenView);
            // The content is 1920 wide in full screen and 1280 wide in the window, which the check
            // after Escape confirms.
            Assert.Equal(1920, host.Application.Host.Content.ActualWidth);

            host.Execute("key Escape");
            Assert.False(host.Application.Host.Content.IsFullScreen);
            Assert.False(player.UseFullScreenView);
            Assert.Equal(1280, host.Application.Host.Content.ActualWidth);
        }

        [Fact]
        public void Cover_PlayStartsThePresentation()
        {
            Start(",showcover=true,autostart=false");
            Assert.NotNull(host.Find("ButtonPlay"));
            // With showcover=true and autostart=false, the cover's play button is shown and
            // nothing has played yet.
            Assert.Equal(0, Position());

            host.Execute("click ButtonPlay");
            host.Execute("advance 2");

            Assert.Null(host.Find("ButtonPlay"));
            // The cover button is gone and playback has run for about two seconds.
            Assert.InRange(Position(), 1500, 2500);
        }
    }
}
