/*
 * Runs the player through a ConnectedPlayer, one per test instance, in live, skin-preview,
 * stand-alone and Smooth Streaming modes. Each scenario moves on by changing the data files under
 * player.Data between steps. The tests wait with RunUntil, which returns whether a condition came
 * true, and pass the player or service output as the assertion message so that a failure shows
 * what happened. PlayStatus reads the view model's status. WriteLive rewrites the live.xml that
 * the live tests step through its scheduled, live and ended states.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Torrotec.Tests.Service;
using ValvaVel.Torrotec.SilverlightPlayer.Core;
using Xunit;

namespace Torrotec.Tests.Jobs
{
    /// <summary>
    /// The player's modes as their users run them: a live broadcast from its scheduled start to its end
    /// (the service stand-in's live.xml, changed as the broadcast goes on), skin preview, stand-alone
    /// and Smooth Streaming.
    /// </summary>
    public class ModesTests : IDisposable
    {
        /// <summary>
        /// The init parameters shared by both live tests, which differ only in their data files.
        /// </summary>
        private const string Live = "id=live,manifest=/live/manifest.xml,playerservice=/PlayerService.svc,identityticket=viewer-1";

        private readonly ConnectedPlayer player = new ConnectedPlayer();

        public void Dispose()
        {
            player.Dispose();
        }

        private PresentationPlayStatus? PlayStatus()
        {
            // Null while the view's DataContext is not a PlayerViewModel, so RunUntil conditions
            // that compare against it simply stay false.
            return (((FrameworkElement)player.View).DataContext as PlayerViewModel)?.PlayStatus;
        }

        private void WriteLive(string attributes, string events)
        {
            // Replaces the whole file on each call; the attributes go on the Live element and the
            // events go inside it.
            File.WriteAllText(Path.Combine(player.Data, "live", "live.xml"), "<Live " + attributes + ">" + events + "</Live>");
        }

        private static string Utc(DateTime time)
        {
            // Uses the round-trip "o" format in the invariant culture, so a UTC time is written in
            // full precision with a trailing Z.
            return time.ToString("o", CultureInfo.InvariantCulture);
        }

        [Fact]
        public void Live_WaitsForTheScheduledStartGoesLiveAndEndsWithTheBroadcast()
        {
            // Only a Scheduled attribute and no events, so the player should settle in
            // ScheduledForLive with no media source.
            WriteLive("Scheduled=\"+01:00:00\"", "");
            player.Start(Live);
            Assert.True(player.RunUntil(() => PlayStatus() == PresentationPlayStatus.ScheduledForLive), player.Output.ToString());
            Assert.Contains("text=\"The live broadcast has not started yet.\"", player.Host.Tree("LiveStatusText"));
            Assert.Null(((MediaElement)player.Host.Find("mediaElement_xyz123")).Source);

            // The broadcast starts (10 s ago, so the live position starts near 0); the player polls the
            // status every 15 s and sets the source when it says Live.
            DateTime started = DateTime.UtcNow.AddSeconds(-10);
            // The Slide event at 1000 ms lies before the live position of about 10 s, so slide 1
            // is expected on screen soon after playback starts.
            WriteLive("Started=\"" + Utc(started) + "\"", "<Event Time=\"0\" Type=\"PresentationStart\" /><Event Time=\"1000\" Type=\"Slide\" Sequence=\"1\" />");
            player.Host.Execute("advance 15");
            Assert.True(player.RunUntil(() => PlayStatus() == PresentationPlayStatus.Live), PlayStatus() + player.Output.ToString());
            var media = (MediaElement)player.Host.Find("mediaElement_xyz123");
            Assert.True(player.RunUntil(() => media.CurrentState == MediaElementState.Playing), player.Host.Tree("mediaElement_xyz123"));
            // The source is set only after the status reads Live, as the earlier null Source check
            // shows.
            Assert.EndsWith("/live/media.mp4", media.Source.AbsoluteUri);
            Assert.Contains("text=\"Live\"", player.Host.Tree("LiveStatusText"));
            Assert.True(player.RunUntil(() => player.Host.Tree("smoothImageSwap").Contains("/Presentation/live/slide_0001_full.png")), player.Host.Tree("MainGrid"));

            // The presenter ends the broadcast: its PresentationEnd event has come by now.
            int end = (int)(DateTime.UtcNow - started).TotalMilliseconds;
            // end is the number of milliseconds elapsed since the start, so the PresentationEnd
            // event already lies in the past when the next poll reads it.
            WriteLive("Started=\"" + Utc(started) + "\"", "<Event Time=\"0\" Type=\"PresentationStart\" /><Event Time=\"1000\" Type=\"Slide\" Sequence=\"1\" />"
                + "<Event Time=\"" + end + "\" Type=\"PresentationEnd\" />");
            player.Host.Execute("advance 10");
            Assert.True(player.RunUntil(() => PlayStatus() == PresentationPlayStatus.LiveEnded), PlayStatus() + player.ServiceOutput);
            Assert.Contains("text=\"The live broadcast has ended.\"", player.Host.Tree("LiveStatusText"));
            // Ending the broadcast stops the media element as well as changing the status text.
            Assert.Equal(MediaElementState.Stopped, media.CurrentState);
        }

        [Fact]
        public void Live_WithoutAPlayableStream_ShowsTheMediaErrorWhenItGoesLive()
        {
            string manifest = Path.Combine(player.Data, "live", "manifest.xml");
            // Changing the MIME type to video/x-flv leaves the manifest with no stream the player
            // can play.
            File.WriteAllText(manifest, File.ReadAllText(manifest).Replace("video/mp4", "video/x-flv"));
            WriteLive("Scheduled=\"+01:00:00\"", "");
            player.Start(Live);
            Assert.True(player.RunUntil(() => PlayStatus() == PresentationPlayStatus.ScheduledForLive), player.Output.ToString());

            WriteLive("Started=\"" + Utc(DateTime.UtcNow.AddSeconds(-10)) + "\"", "<Event Time=\"0\" Type=\"PresentationStart\" />");
            player.Host.Execute("advance 15");

            Assert.True(player.RunUntil(() => player.Host.Find("GridErrorDialogContainer").Visibility == Visibility.Visible), PlayStatus() + player.Output.ToString());
            // The status still reads Live: the failure appears as the error dialog, not as a
            // change of status.
            Assert.Equal(PresentationPlayStatus.Live, PlayStatus());
        }

        [Fact]
        public void SkinPreview_ShowsPreviewDataWithTheServicesOptionsAndReportsNothing()
        {
            // The demo options switch on the full-screen banner with its text and link, which the
            // preview is expected to show.
            File.WriteAllText(Path.Combine(player.Data, "demo", "options.xml"),
                "<Options><Option Key=\"FullScreenBanner\">Sponsored by Example</Option>"
                + "<Option Key=\"FullScreenBannerUri\">/Help/Torrotec/OverviewFullVersion.htm</Option></Options>");

            // With isskinpreview=true and no manifest, the title and live status text come from
            // preview data, not from a presentation.
            player.Start("id=demo,playerservice=/PlayerService.svc,isskinpreview=true");

            Assert.True(player.RunUntil(() => player.Host.Find("BannerLink").Visibility == Visibility.Visible), player.Output.ToString());
            Assert.Contains("text=\"Sponsored by Example\"", player.Host.Tree("BannerLink"));
            Assert.Contains("text=\"Presentation Title\"", player.Host.Tree("TitleText"));
            Assert.Contains("text=\"The live broadcast has not started yet.\"", player.Host.Tree("LiveStatusText"));
            // The 35 s advance lets any timed work run, so an empty operations log shows that none
            // of it reached the service.
            player.Host.Execute("advance 35");
            Assert.IsType<NoReportingStrategy>(((PlayerApplication)player.Host.Application.RootVisual).ReportingStrategy);
            Assert.Empty(player.Service.Operations.Output);
            Assert.DoesNotContain("unhandled error", player.Output.ToString());
        }

        [Fact]
        public void StandAlone_SearchFindsTheTranscriptAndAsksTheServiceNothing()
        {
            // The page hands over the host sample's manifest and options; the service that serves the
            // package also has slides with "revenue" on them for id "demo", which only a connected
            // player would find.
            string sample = Path.Combine(AppContext.BaseDirectory, "HostSample");
            string manifest = Path.Combine(player.Data, "page-manifest.xml");
            File.WriteAllText(manifest, File.ReadAllText(Path.Combine(sample, "Manifest.xml"))
                .Replace("file:///SAMPLE", new Uri(sample).AbsoluteUri.TrimEnd('/')));
            // The callback points the host at the rewritten sample manifest and options, so the
            // page, not the service, supplies the presentation.
            player.Start("id=demo,manifest=Manifest.xml,playerservice=/PlayerService.svc,playbackticket=page-ticket,isstandalone=true", host =>
            {
                host.ManifestFile = manifest;
                host.OptionsFile = Path.Combine(sample, "Options.xml");
            });

            // Opens the search panel, lets a second pass, types the query into QueryTextBox and
            // presses Enter to run it.
            player.Host.Execute("click SearchButton");
            player.Host.Execute("advance 1");
            player.Host.Execute("type QueryTextBox revenue");
            player.Host.Execute("key Enter");

            string results = player.Host.Tree("SearchPanel");
            Assert.Contains("text=\"1 result for revenue\"", results);
            // A single caption match at 0:46 in the sample transcript; the service's own "revenue"
            // slides for id demo must not appear.
            Assert.Matches("TimeText\" text=\"0:46\"\\s+TextBlock \"TypeText\" text=\"Caption\"", results);
            player.Host.Execute("advance 35");
            Assert.Empty(player.Service.Operations.Output);
        }

        [Fact]
        public void SmoothStreaming_TheIsmSourcePlaysAndTheIndicatorShowsItsBitrate()
        {
            player.Start("id=smooth,manifest=/smooth/manifest.xml,playerservice=/PlayerService.svc,identityticket=viewer-1");

            // The control named mediaElement_xyz123 must be a SmoothMediaElementAdapter here;
            // until it is, the as cast yields null and the condition stays false.
            Assert.True(player.RunUntil(() => (player.Host.Find("mediaElement_xyz123") as SmoothMediaElementAdapter)?.CurrentState == MediaElementState.Playing), player.Output.ToString());
            // The adapter's source is the .ism address followed by /Manifest.
            Assert.EndsWith("/smooth/media.ism/Manifest", ((SmoothMediaElementAdapter)player.Host.Find("mediaElement_xyz123")).SmoothStreamingSource.AbsoluteUri);

            // It starts on the lowest of the three video bitrates and moves to the highest after 2 s of playing.
            Assert.True(player.RunUntil(() => player.Host.Tree("TrackIndicator").Contains("tooltip=\"Video quality: 600 Kbps\"")), player.Host.Tree("ControlBar"));
            player.Host.Execute("advance 3");
            string indicator = player.Host.Tree("TrackIndicator");
            Assert.Contains("tooltip=\"Video quality: 2.5 Mbps\"", indicator);
            // The indicator's tree holds three Rectangle entries, the same count as the video
            // bitrates noted above.
            Assert.Equal(3, Regex.Matches(indicator, "Rectangle").Count);
            // The service output must contain this exact report line for the smooth presentation.
            Assert.True(player.ServicePrinted("report: smooth open Silverlight AdaptiveSilverlight"), player.ServiceOutput);
        }
    }
}
