using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using ValvaVel.Torrotec.SilverlightPlayer.Controls;
using TPS = ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService;
using Xunit;

namespace Torrotec.Tests.PlayerControls
{
    /// <summary>
    /// The share form as the player shows it: bound to the view model's invitation commands and
    /// results, its play status, position and duration; the invitations come from and go to the
    /// player's service.
    /// </summary>
    public class ShareControlTests : IDisposable
    {
        private readonly ControlsPlayer player = new ControlsPlayer();
        private readonly TestPlayerService service = new TestPlayerService();

        public void Dispose()
        {
            service.Dispose();
            player.Dispose();
        }

        /// <summary>
        /// The presentation link of a message (or the link with that query).
        /// </summary>
        private static Uri Link(string messageOrQuery)
        {
            const string prefix = "Watch it: ";
            return new Uri(messageOrQuery.StartsWith(prefix) ? messageOrQuery.Substring(prefix.Length) : "http://www.example.com/Play/demo-1?" + messageOrQuery);
        }

        [Fact]
        public void Activate_FillsTheFormFromTheInviteWithALinkFromThePosition_AndSendSendsIt()
        {
            player.UseService(service);
            service.Operations["GetInvite"] = request => new TPS.EmailMessage
            {
                FromAddress = "ada@example.com",
                Subject = "Quarterly Results",
                MessageBody = "Watch it: http://www.example.com/Play/demo-1?id=7",
                UseServerForSMTP = true
            };
            service.Operations["SendInvite"] = request => new TPS.SubmissionResponse { Success = true };
            var share = player.Show(new ShareControl());
            ControlsPlayer.Bind(share, ShareControl.GetInvitationCommandProperty, "GetInvitation");
            ControlsPlayer.Bind(share, ShareControl.GetInvitationResultProperty, "GetInvitationResult");
            ControlsPlayer.Bind(share, ShareControl.SendInvitationCommandProperty, "SendInvitation");
            ControlsPlayer.Bind(share, ShareControl.SendInvitationResultProperty, "SendInvitationResult");
            ControlsPlayer.Bind(share, ShareControl.PlayStatusProperty, "PlayStatus");
            ControlsPlayer.Bind(share, ShareControl.PositionProperty, "Position");
            ControlsPlayer.Bind(share, ShareControl.DurationProperty, "Duration");
            player.ViewModel.Position = 90;

            share.IsActive = true;
            var fromBox = ControlsPlayer.Part<TextBox>(share, "FromBox");
            ControlsPlayer.RunUntil(() => fromBox.Text.Length > 0);

            Assert.Equal("ada@example.com", fromBox.Text);
            Assert.Equal("Quarterly Results", ControlsPlayer.Part<TextBox>(share, "SubjectBox").Text);
            Assert.Equal(Link("id=7&playFrom=90000"), Link(ControlsPlayer.Part<TextBox>(share, "MessageBox").Text));

            ControlsPlayer.Part<TextBox>(share, "ToBox").Text = "bob@example.com; carol@example.com";
            ControlsPlayer.Part<ButtonBase>(share, "SendButton").PerformClick();
            ControlsPlayer.RunUntil(() => ControlsPlayer.Part<FrameworkElement>(share, "SuccessPanel").Visibility == Visibility.Visible);

            var invite = service.LastRequest("SendInvite");
            Assert.Equal("ada@example.com", TestPlayerService.Value(invite, "FromAddress"));
            Assert.Equal(new[] { "bob@example.com", "carol@example.com" },
                invite.Descendants().Single(e => e.Name.LocalName == "ToAddresses").Elements().Select(e => e.Value));
            Assert.Equal(Link("id=7&playFrom=90000"), Link(TestPlayerService.Value(invite, "MessageBody")));
        }
    }
}
