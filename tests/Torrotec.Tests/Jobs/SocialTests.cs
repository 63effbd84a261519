/*
 * Runs the player against the test service and checks what it hands to the web page for sharing by
 * mail, polls, pop-out, help and the screen-reader view. The host records each page call as a line
 * of text. Calls joins those lines for failure messages and substring checks, and Root is the
 * service's base address, which the expected page addresses begin with. Most tests start the demo
 * and wait for the service's open report before pressing keys or buttons, so the manifest has
 * loaded when the command arrives.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using Torrotec.Tests.Service;
using ValvaVel.Torrotec.SilverlightPlayer.Core;
using Xunit;

namespace Torrotec.Tests.Jobs
{
    /// <summary>
    /// The jobs that reach out of the player (mail, polls, pop-out, help, the screen-reader view), run
    /// in connected mode with the service stand-in; what the player hands to the page is read back
    /// from the page calls that the host prints.
    /// </summary>
    public class SocialTests : IDisposable
    {
        private const string Demo = "id=demo,manifest=/demo/manifest.xml,playerservice=/PlayerService.svc,identityticket=viewer-1";
        private const string Live = "id=live,manifest=/live/manifest.xml,playerservice=/PlayerService.svc,identityticket=viewer-1";

        private readonly ConnectedPlayer player = new ConnectedPlayer();

        public void Dispose()
        {
            player.Dispose();
        }

        private string Calls => string.Join("\n", player.Host.Page.Calls);

        private string Root => player.Service.BaseUri.AbsoluteUri;

        [Fact]
        public void Share_WhenTheServerSendsNoMail_TheInvitationGoesToTheMailProgram()
        {
            // The empty marker file in the demo's folder makes the service send no mail, so the
            // player has to fall back to the mail program.
            File.WriteAllText(Path.Combine(player.Data, "demo", "use-email-client"), "");
            player.Start(Demo);
            player.ServicePrinted("report: demo open");
            player.Host.Execute("advance 2");

            player.Host.Execute("click ShareButton");

            // The mailto navigation can come some time after the click, so the host runs until it
            // appears.
            Assert.True(player.RunUntil(() => player.Host.Page.Calls.Any(c => c.StartsWith("Navigate mailto:"))), Calls);
            string mail = player.Host.Page.Calls.Single(c => c.StartsWith("Navigate mailto:"));
            Assert.StartsWith("Navigate mailto:?subject=Invitation%3a Quarterly Results&body=I would like you to watch", mail);
            // The comparison is in lower case because the hex digits in escapes such as %3a can
            // differ in case between the two escapers.
            Assert.Contains(Uri.EscapeDataString(Root + "Play/demo?playFrom=").ToLowerInvariant(), mail.ToLowerInvariant());
            // _self opens the mail address in the same window.
            Assert.EndsWith(" _self", mail);
            Assert.Equal(Visibility.Collapsed, player.Host.Find("SharePanel").Visibility);
            // No invite line in the service output means the server sent nothing.
            Assert.DoesNotContain("invite: ", player.ServiceOutput);
        }

        [Fact]
        public void Polls_PKeyOpensTheManifestsPollingAddressInAPopup()
        {
            player.Start(Live);
            // Waits on the view model's flag, which is set once the live manifest with polling
            // enabled has loaded.
            Assert.True(player.RunUntil(() => (((FrameworkElement)player.View).DataContext as PlayerViewModel)?.PollingEnabled == true), player.Output.ToString());
            Assert.Equal(Visibility.Visible, player.Host.Find("PollsButton").Visibility);

            player.Host.Execute("key P");

            // The popup opens the manifest's polling page under Root, named Polls, at 600x450.
            Assert.Contains("PopupWindow " + Root + "live/polls.htm Polls 600x450", Calls);
        }

        [Fact]
        public void Polls_TurnedOffInTheManifest_PKeyOpensNothing()
        {
            string manifest = Path.Combine(player.Data, "demo", "manifest.xml");
            // Adds a polling address while PollingEnabled stays false, so only the flag can keep
            // the popup from opening.
            File.WriteAllText(manifest, File.ReadAllText(manifest).Replace("<PollingEnabled>false</PollingEnabled>",
                "<PollingEnabled>false</PollingEnabled><PollingLocation>/demo/polls.htm</PollingLocation>"));
            player.Start(Demo);
            player.ServicePrinted("report: demo open");

            player.Host.Execute("key P");
            player.Host.Execute("key H");

            Assert.Equal(Visibility.Collapsed, player.Host.Find("PollsButton").Visibility);
            Assert.Contains("torrotechelp", Calls); // the keys reached the player's shortcuts
            Assert.DoesNotContain("polls.htm", Calls);
        }

        [Fact]
        public void PopOut_OpensThePageAtThePositionAndLeavesTheBookmarkThere()
        {
            player.Start(Demo);
            player.ServicePrinted("report: demo open");
            player.Host.Execute("advance 5");

            player.Host.Execute("click PopOutButton");

            string popup = player.Host.Page.Calls.Single(c => c.StartsWith("PopupWindow "));
            Match match = Regex.Match(popup, @"^PopupWindow " + Regex.Escape(Root) + @"ClientBin/Player\.html\?PlayFrom=(\d+)&Duration=-1&AutoStart=True&ShowCover=False&PopOut=True \w+ 800x600$");
            Assert.True(match.Success, popup);
            // The player pauses where it popped out; PlayFrom is that position in whole milliseconds.
            Assert.Contains("state=Paused", player.Host.Tree("mediaElement_xyz123"));
            int position = Convert.ToInt32(player.Host.Call("PlayerScriptApi.GetCurrentPosition"));
            Assert.InRange(position, 5000, 60000);
            // The range allows PlayFrom to be one millisecond below the position that the script
            // API reports.
            Assert.InRange(int.Parse(match.Groups[1].Value), position - 1, position);
            // Finds the demo's bookmark file wherever the store nests it; Single fails if there is
            // none or more than one.
            string bookmark = Directory.GetFiles(Path.Combine(player.Data, "store"), "demo.xml", SearchOption.AllDirectories).Single();
            double saved = double.Parse(Regex.Match(File.ReadAllText(bookmark), "<Position>([^<]+)</Position>").Groups[1].Value, CultureInfo.InvariantCulture);
            // The bookmark keeps the position in seconds in invariant culture; multiplied by 1000
            // and rounded, it must equal the position, e.g. 5.237 gives 5237.
            Assert.Equal(position, (int)Math.Round(saved * 1000));
        }

        [Fact]
        public void Help_CtrlF1OpensTheHelpPageAndLeavesFullScreen()
        {
            player.Start(Demo);
            player.ServicePrinted("report: demo open");
            player.Host.Execute("fullscreen on");
            Assert.True(player.Host.Application.Host.Content.IsFullScreen);

            player.Host.Execute("key F1 ctrl");
            // The short advance lets the steps queued by the help command run.
            player.Host.Execute("advance 0.2");

            Assert.Contains("PopupWindow " + Root + "Help/Torrotec/OverviewFullVersion.htm torrotechelp 800x600", Calls);
            Assert.False(player.Host.Application.Host.Content.IsFullScreen);
        }

        [Fact]
        public void ScreenReader_CtrlZCallsThePagesLoadScreenReader()
        {
            player.Start(Demo);
            player.ServicePrinted("report: demo open");

            player.Host.Execute("key Z ctrl");

            // Last reads the newest page call, so no other call may follow the invoke.
            Assert.Equal("Invoke loadScreenReader()", player.Host.Page.Calls.Last());
        }
    }
}
