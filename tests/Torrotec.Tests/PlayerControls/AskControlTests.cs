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
    /// The ask form as the player shows it: bound to the view model's SendQuestion, its play status,
    /// position and duration; the questions go to the player's service.
    /// </summary>
    public class AskControlTests : IDisposable
    {
        private readonly ControlsPlayer player = new ControlsPlayer();
        private readonly TestPlayerService service = new TestPlayerService();
        private readonly AskControl ask;

        public AskControlTests()
        {
            player.UseService(service);
            service.Operations["SendQuestion"] = request => new TPS.SubmissionResponse { Success = true, Message = "Thank you." };
            ask = player.Show(new AskControl());
            ControlsPlayer.Bind(ask, AskControl.SendQuestionCommandProperty, "SendQuestion");
            ControlsPlayer.Bind(ask, AskControl.PlayStatusProperty, "PlayStatus");
            ControlsPlayer.Bind(ask, AskControl.PositionProperty, "Position");
            ControlsPlayer.Bind(ask, AskControl.DurationProperty, "Duration");
            player.ViewModel.Position = 75;
            ask.IsActive = true;
        }

        public void Dispose()
        {
            service.Dispose();
            player.Dispose();
        }

        private void Type(string box, string text)
        {
            ControlsPlayer.Part<TextBox>(ask, box).Text = text;
        }

        [Fact]
        public void Send_WithoutNameSubjectOrValidTime_ShowsEachErrorAndSendsNothing()
        {
            Type("QuestionBox", "Which regions grew?");
            Type("TimeBox", "5:99:00");

            ControlsPlayer.Part<ButtonBase>(ask, "SendButton").PerformClick();

            string[] lines = ControlsPlayer.Part<TextBlock>(ask, "ErrorText").Text.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
            Assert.Equal(new[]
            {
                "Your question could not be sent:",
                "- Please enter your name.",
                "- Please enter a subject.",
                "- Please enter a time within the presentation, such as 1:05:30 or 5:10."
            }, lines);
            Assert.Equal(Visibility.Visible, ControlsPlayer.Part<FrameworkElement>(ask, "ErrorPanel").Visibility);
            Assert.Empty(service.Requests);
        }

        [Fact]
        public void Send_ValidForm_ReachesTheServiceThroughTheViewModelAndShowsSuccess()
        {
            Assert.Equal("1:15", ControlsPlayer.Part<TextBox>(ask, "TimeBox").Text);
            Type("NameBox", "Grace");
            Type("EmailBox", "grace@example.com");
            Type("SubjectBox", "Regions");
            Type("QuestionBox", "Which regions grew?");

            ControlsPlayer.Part<ButtonBase>(ask, "SendButton").PerformClick();
            ControlsPlayer.RunUntil(() => ControlsPlayer.Part<FrameworkElement>(ask, "SuccessPanel").Visibility == Visibility.Visible);

            var request = service.LastRequest("SendQuestion");
            Assert.Equal("ticket-1", TestPlayerService.Value(request, "playbackTicketId"));
            Assert.Equal("Grace", TestPlayerService.Value(request, "Submitter"));
            Assert.Equal("grace@example.com", TestPlayerService.Value(request, "SubmitterEmail"));
            Assert.Equal("Regions", TestPlayerService.Value(request, "Subject"));
            Assert.Equal("Which regions grew?", TestPlayerService.Value(request, "QuestionText"));
            Assert.Equal("75000", TestPlayerService.Value(request, "TimeInPresentation"));
        }
    }
}
