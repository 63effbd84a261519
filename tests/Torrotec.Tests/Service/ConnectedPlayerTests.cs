/*
 * Runs the whole player against the in-process service through ConnectedPlayer. Each test starts
 * it with init parameters for the demo or the live presentation. The tests drive it with host text
 * commands such as click, type, advance and key. They assert on the lines the service printed, the
 * records in its Operations and the host's rendered tree. Some tests write files into the copied
 * data folder before Start so that the service reads them on load. Failure messages carry the
 * output or the tree at that moment.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using ValvaVel.Torrotec.SilverlightPlayer.Core;
using ValvaVel.Torrotec.SilverlightPlayer.FullScreenPlayer;
using Xunit;

namespace Torrotec.Tests.Service
{
    /// <summary>
    /// The jobs that cross the player's web service, run as the README runs them: the service
    /// stand-in on its sample data (copied) and the player started by the host on the page's init
    /// parameters, acted on through the host's commands; what the service received is read back.
    /// </summary>
    public class ConnectedPlayerTests : IDisposable
    {
        /// <summary>
        /// Comma-separated key=value init parameters: the presentation id, the manifest and service
        /// paths, and the identity ticket viewer-1.
        /// </summary>
        private const string Demo = "id=demo,manifest=/demo/manifest.xml,playerservice=/PlayerService.svc,identityticket=viewer-1";

        /// <summary>
        /// A new player for each test, with its own copy of the sample data, removed in Dispose.
        /// </summary>
        private readonly ConnectedPlayer player = new ConnectedPlayer();

        public void Dispose()
        {
            player.Dispose();
        }

        [Fact]
        public void Options_TheBannerOfTheServicesOptionsIsShown()
        {
            // The options file is written before Start so that the service serves it when the
            // player loads.
            File.WriteAllText(Path.Combine(player.Data, "demo", "options.xml"),
                "<Options><Option Key=\"FullScreenBanner\">Sponsored by Example</Option>"
                + "<Option Key=\"FullScreenBannerUri\">/Help/Torrotec/OverviewFullVersion.htm</Option></Options>");

            player.Start(Demo);

            Assert.True(player.RunUntil(() => player.Host.Find("BannerLink").Visibility == Visibility.Visible), player.Output.ToString());
            Assert.Contains("text=\"Sponsored by Example\"", player.Host.Tree("BannerLink"));
            // EndsWith accepts the banner path whether or not something is put in front of it.
            Assert.EndsWith("/Help/Torrotec/OverviewFullVersion.htm", ((FullScreenPlayerOptions)player.View.Options).FullScreenBannerUri);
        }

        [Fact]
        public void PlaybackTicket_IssuedForTheIdentityTicketAndUsedForTheSlides()
        {
            player.Start(Demo);

            Assert.True(player.ServicePrinted("ticket: demo "), player.ServiceOutput);
            // The line reads "ticket: demo <ticket> for viewer-1", so the third space-separated
            // field is the ticket.
            string ticket = player.Service.Operations.Output.First(l => l.StartsWith("ticket: demo ")).Split(' ')[2];
            Assert.Contains("ticket: demo " + ticket + " for viewer-1", player.ServiceOutput);
            // The slide image URL must carry the issued ticket as its playbackTicket query value.
            Assert.True(player.RunUntil(() => player.Host.Tree("smoothImageSwap").Contains("playbackTicket=" + ticket)), player.Host.Tree("MainGrid"));
        }

        [Fact]
        public void PlaybackTicket_RefusedWithoutAKnownIdentity_TheLoginPageIsShown()
        {
            // An empty file written before Start. With the unknown identity "stranger", the
            // service then faults on GeneratePlaybackTicket, as asserted below.
            File.WriteAllText(Path.Combine(player.Data, "demo", "requires-signin"), "");
            player.Start("id=demo,manifest=/demo/manifest.xml,playerservice=/PlayerService.svc,identityticket=stranger,loginurl=http://127.0.0.1/Login?id=demo");
            Assert.True(player.ServicePrinted("fault: GeneratePlaybackTicket: ValvaVel.Torrotec.Security.TorrotecAuthenticationException"), player.ServiceOutput);
            Assert.True(player.RunUntil(() => player.Host.Tree().Contains("LoginRedirectControl")), player.Host.Tree());
            player.Host.Execute("click RedirectLink");
            // Clicking the redirect link makes the page make a call that contains the login URL
            // from the init parameters.
            Assert.Contains(player.Host.Page.Calls, call => call.Contains("http://127.0.0.1/Login?id=demo"));
            // Because the ticket was refused, no ticket line was printed.
            Assert.DoesNotContain("ticket: demo", player.ServiceOutput);
        }

        [Fact]
        public void Question_TypedIntoTheAskFormReachesTheService()
        {
            player.Start(Demo);
            // The open report shows the player has loaded; "advance 2" then moves its clock two
            // seconds before the question is asked.
            player.ServicePrinted("report: demo open");
            player.Host.Execute("advance 2");

            player.Host.Execute("click AskButton");
            player.Host.Execute("type NameBox Ada");
            player.Host.Execute("type EmailBox ada@example.com");
            player.Host.Execute("type SubjectBox Revenue");
            player.Host.Execute("type QuestionBox Why ten percent?");
            player.Host.Execute("click SendButton");

            Assert.True(player.ServicePrinted("question: "), player.ServiceOutput + player.Host.Tree("AskPanel"));
            // The expected format is "question: demo from Name <email> at N s: Subject |
            // Question".
            Assert.Matches(@"^question: demo from Ada <ada@example.com> at \d+ s: Revenue \| Why ten percent\?$", player.Service.Operations.Output.First(l => l.StartsWith("question: ")));
            // The ask control reaches its Success state only after the service's reply returns.
            Assert.True(player.RunUntil(() => player.Host.Tree("askControl").Contains("states=Success")), player.Host.Tree("AskPanel"));
        }

        [Fact]
        public void Invite_FetchedIntoTheShareFormAndSentThroughTheService()
        {
            player.Start(Demo);
            player.ServicePrinted("report: demo open");

            player.Host.Execute("click ShareButton");
            // The invitation is fetched when the share panel opens, so the test waits for its
            // subject.
            Assert.True(player.RunUntil(() => player.Host.Tree("SharePanel").Contains("Invitation: Quarterly Results")), player.Host.Tree("SharePanel"));
            Assert.Contains("FromBox\" text=\"viewer@example.com\"", player.Host.Tree("SharePanel"));
            player.Host.Execute("type ToBox friend@example.com");
            player.Host.Execute("click SendButton");

            Assert.True(player.ServicePrinted("invite: "), player.ServiceOutput);
            Assert.Contains("invite: demo from viewer@example.com to friend@example.com: Invitation: Quarterly Results", player.ServiceOutput);
            // The message body carries the presentation link, which contains /Play/demo.
            Assert.Contains("/Play/demo", player.Service.Operations.Invites.Single().MessageBody);
        }

        [Fact]
        public void UsageReports_ViewOpenStatePingsAndMediaViews()
        {
            player.Start(Demo);
            // The open report has to arrive before anything else is done.
            Assert.True(player.ServicePrinted("report: demo open Silverlight Silverlight"), player.ServiceOutput);

            player.Host.Execute("advance 30");
            // After 30 s of clock time a state report with OnDemand is expected.
            Assert.True(player.ServicePrinted("report: demo state OnDemand"), player.ServiceOutput);
            player.Host.Execute("click PauseButton");

            Assert.True(player.RunUntil(() => player.Service.Operations.Reports.Any(r => r.Contains(" for "))), player.ServiceOutput);
            // The view starts at 0 s and ends at the pause. "3\d" allows the 30 advanced seconds
            // plus the time spent loading.
            Assert.Matches(@"^demo view from 0 s for 3\d s$", player.Service.Operations.Reports.First(r => r.Contains(" for ")));
        }

        [Fact]
        public void Search_SlideTextResultsComeFromTheService()
        {
            player.Start(Demo);
            player.ServicePrinted("report: demo open");

            player.Host.Execute("click SearchButton");
            // The query is upper-case, so the lower-case slide text must still match.
            player.Host.Execute("type QueryTextBox REVENUE");
            player.Host.Execute("key Enter");

            // slides.xml has "revenue" on the slides at 0:20 and 0:40; the manifest's captions are searched by the player.
            Assert.True(player.RunUntil(() => Regex.Matches(player.Host.Tree("SearchPanel"), "TypeText\" text=\"Slide\"").Count == 2), player.Host.Tree("SearchPanel"));
            string results = player.Host.Tree("SearchPanel");
            // Each time text must be followed directly by a "Slide" type text, so both hits are
            // slide results.
            Assert.Matches("TimeText\" text=\"0:20\"\\s+TextBlock \"TypeText\" text=\"Slide\"", results);
            Assert.Matches("TimeText\" text=\"0:40\"\\s+TextBlock \"TypeText\" text=\"Slide\"", results);
        }

        [Fact]
        public void ServiceUnreachable_EachCallStillAnswersItsCallback()
        {
            player.Start(Demo);
            // Port 1 on loopback, so every call fails. The strategy is built directly, apart from
            // the player's own.
            var strategy = new ConnectedDataStrategy(() => new Uri("http://127.0.0.1:1/PlayerService.svc"));
            PresentationStatus status = null;
            List<TimelineEvent> events = null;
            SendQuestionResponse sent = null;
            SearchPresentationTextResponse found = null;

            // Each callback stores its result in a local. The player was started so that RunUntil
            // has a host whose clock it can advance.
            strategy.GetLiveStatus("ticket-1", "live", result => status = result);
            strategy.GetLiveEvents("ticket-1", 0, 60000, result => events = result);
            strategy.SendQuestion("ticket-1", new Question { QuestionText = "Why?" }, result => sent = result);
            strategy.SearchPresentationText("ticket-1", "revenue", null, result => found = result);

            Assert.True(player.RunUntil(() => status != null && events != null && sent != null && found != null), player.Output.ToString());
            // On failure each call answers with an empty or negative result instead of leaving its
            // callback uncalled.
            Assert.Equal(PresentationPlayStatus.NotAvailable, status.PlayStatus);
            Assert.Empty(events);
            Assert.False(sent.Success);
            Assert.Empty(found.Results);
        }

        [Fact]
        public void Live_ASlideAndAPauseFromTheTimeline()
        {
            // Started 10 s ago, so the player's live position starts near 0 (it counts from 10 s
            // behind the start); every event has come, and the pause is over: the status is Live.
            string started = DateTime.UtcNow.AddSeconds(-10).ToString("o", CultureInfo.InvariantCulture);
            // Times are in milliseconds: slides at 1 s and 3 s, and a pause from 5 s to 8 s.
            File.WriteAllText(Path.Combine(player.Data, "live", "live.xml"),
                "<Live Started=\"" + started + "\"><Event Time=\"1000\" Type=\"Slide\" Sequence=\"1\" />"
                + "<Event Time=\"3000\" Type=\"Slide\" Sequence=\"2\" /><Event Time=\"5000\" Type=\"PauseStart\" />"
                + "<Event Time=\"8000\" Type=\"PauseEnd\" /></Live>");

            player.Start("id=live,manifest=/live/manifest.xml,playerservice=/PlayerService.svc,identityticket=viewer-1");
            // Reads PlayStatus from the view's DataContext. It stays null until a PlayerViewModel
            // is set there.
            Func<PresentationPlayStatus?> status = () => (((FrameworkElement)player.View).DataContext as PlayerViewModel)?.PlayStatus;
            Assert.True(player.RunUntil(() => status() == PresentationPlayStatus.Live), status() + player.Output.ToString());

            // The live position reaches the second slide's event, so its image is shown.
            Assert.True(player.RunUntil(() => player.Host.Tree("smoothImageSwap").Contains("/Presentation/live/slide_0002_full.png")), player.Host.Tree("MainGrid"));
            Assert.True(player.RunUntil(() => status() == PresentationPlayStatus.LivePaused), status() + player.ServiceOutput);
            // Passing 5 s and then 8 s takes the status to LivePaused and back to Live, in that
            // order.
            Assert.True(player.RunUntil(() => status() == PresentationPlayStatus.Live), status() + player.ServiceOutput);
        }
    }
}
