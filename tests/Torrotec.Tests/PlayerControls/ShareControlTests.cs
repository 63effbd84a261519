/*
 * Tests the share form inside ControlsPlayer, bound to view model properties by name. Activating
 * the form fetches an invitation from the player's service into the From, Subject and Message
 * boxes. Sending passes the recipients and the message back to the service, where the test reads
 * them from Operations.Invites. A start time far beyond the duration is rejected with an error
 * message. Each test gets its own player, which is disposed after it.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using ValvaVel.Torrotec.SilverlightPlayer.Controls;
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
        /// <summary>
        /// xUnit builds a new instance for each test, so no player state carries over between
        /// tests.
        /// </summary>
        private readonly ControlsPlayer player = new ControlsPlayer();

        public void Dispose()
        {
            player.Dispose();
        }

        /// <summary>
        /// The presentation link at the end of a message.
        /// </summary>
        private static Uri Link(string message)
        {
            const string marker = "Watch it here: ";
            return new Uri(message.Substring(message.IndexOf(marker) + marker.Length));
        }

        [Fact]
        public void Activate_FillsTheFormFromTheInviteWithALinkFromThePosition_AndSendSendsIt()
        {
            var share = player.Show(new ShareControl());
            // Each dependency property is bound to the view model property of the given name. The
            // send command and its result are bound too, so the click below reaches the service.
            ControlsPlayer.Bind(share, ShareControl.GetInvitationCommandProperty, "GetInvitation");
            ControlsPlayer.Bind(share, ShareControl.GetInvitationResultProperty, "GetInvitationResult");
            ControlsPlayer.Bind(share, ShareControl.SendInvitationCommandProperty, "SendInvitation");
            ControlsPlayer.Bind(share, ShareControl.SendInvitationResultProperty, "SendInvitationResult");
            ControlsPlayer.Bind(share, ShareControl.PlayStatusProperty, "PlayStatus");
            ControlsPlayer.Bind(share, ShareControl.PositionProperty, "Position");
            ControlsPlayer.Bind(share, ShareControl.DurationProperty, "Duration");
            // A position of 30 appears in the link as playFrom=30000, which is 30 × 1000.
            player.ViewModel.Position = 30;

            share.IsActive = true;
            var fromBox = ControlsPlayer.Part<TextBox>(share, "FromBox");
            var messageBox = ControlsPlayer.Part<TextBox>(share, "MessageBox");
            // The invitation arrives asynchronously, so the player runs until the From box has
            // text.
            ControlsPlayer.RunUntil(() => fromBox.Text.Length > 0);

            Assert.Equal("viewer@example.com", fromBox.Text);
            Assert.Equal("Invitation: Quarterly Results", ControlsPlayer.Part<TextBox>(share, "SubjectBox").Text);
            // The link is compared as a Uri against the service's base URI plus
            // Play/demo?playFrom=30000.
            Assert.Equal(new Uri(player.Service.BaseUri, "Play/demo?playFrom=30000"), Link(messageBox.Text));

            // Two addresses separated by "; ". The service receives them as two separate entries.
            ControlsPlayer.Part<TextBox>(share, "ToBox").Text = "bob@example.com; carol@example.com";
            ControlsPlayer.Part<ButtonBase>(share, "SendButton").PerformClick();
            // Sending is asynchronous; the success panel becomes visible once the result comes
            // back.
            ControlsPlayer.RunUntil(() => ControlsPlayer.Part<FrameworkElement>(share, "SuccessPanel").Visibility == Visibility.Visible);

            // Single also asserts that exactly one invite reached the service.
            var invite = player.Service.Operations.Invites.Single();
            Assert.Equal("viewer@example.com", invite.FromAddress);
            Assert.Equal(new[] { "bob@example.com", "carol@example.com" }, invite.ToAddresses);
            Assert.Equal(messageBox.Text, invite.MessageBody);
        }

        /// <summary>
        /// This test binds neither Position nor the send command. The error is asserted straight
        /// after the click, with no run of the player.
        /// </summary>
        [Fact]
        public void AStartTimeWithManyHourDigits_IsReportedPastTheEnd()
        {
            var share = player.Show(new ShareControl());
            ControlsPlayer.Bind(share, ShareControl.GetInvitationCommandProperty, "GetInvitation");
            ControlsPlayer.Bind(share, ShareControl.GetInvitationResultProperty, "GetInvitationResult");
            ControlsPlayer.Bind(share, ShareControl.PlayStatusProperty, "PlayStatus");
            ControlsPlayer.Bind(share, ShareControl.DurationProperty, "Duration");
            share.IsActive = true;
            var fromBox = ControlsPlayer.Part<TextBox>(share, "FromBox");
            ControlsPlayer.RunUntil(() => fromBox.Text.Length > 0);

            ControlsPlayer.Part<TextBox>(share, "ToBox").Text = "bob@example.com";
            // An hours field with eleven digits. The assertion expects the past-the-end message
            // for it.
            ControlsPlayer.Part<TextBox>(share, "TimeBox").Text = "99999999999:00:00";
            ControlsPlayer.Part<ButtonBase>(share, "SendButton").PerformClick();

            Assert.Contains("The start time is past the end of the presentation.", ControlsPlayer.Part<TextBlock>(share, "ErrorText").Text);
        }
    }
}
