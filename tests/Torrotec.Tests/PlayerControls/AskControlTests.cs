/*
 * Checks the question form inside a running player against the in-process player service. Its
 * command, play status, position and duration are bound to the view model the way the player's
 * view binds them. One test sends an incomplete form and expects every error at once and nothing
 * sent. The other fills the form, waits for the service reply, and checks the stored question.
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
    /// The ask form as the player shows it: bound to the view model's SendQuestion, its play status,
    /// position and duration; the questions go to the player's service.
    /// </summary>
    public class AskControlTests : IDisposable
    {
        private readonly ControlsPlayer player = new ControlsPlayer();
        private readonly AskControl ask;

        /// <summary>
        /// Position is set to 30 before the form is made active, which is what the prefilled "0:30"
        /// in the time box comes from.
        /// </summary>
        public AskControlTests()
        {
            ask = player.Show(new AskControl());
            ControlsPlayer.Bind(ask, AskControl.SendQuestionCommandProperty, "SendQuestion");
            ControlsPlayer.Bind(ask, AskControl.PlayStatusProperty, "PlayStatus");
            ControlsPlayer.Bind(ask, AskControl.PositionProperty, "Position");
            ControlsPlayer.Bind(ask, AskControl.DurationProperty, "Duration");
            player.ViewModel.Position = 30;
            ask.IsActive = true;
        }

        public void Dispose()
        {
            player.Dispose();
        }

        /// <summary>
        /// Types into a text box found by name in the control's template.
        /// </summary>
        private void Type(string box, string text)
        {
            ControlsPlayer.Part<TextBox>(ask, box).Text = text;
        }

        [Fact]
        public void Send_WithoutNameSubjectOrValidTime_ShowsEachErrorAndSendsNothing()
        {
            Type("QuestionBox", "Which regions grew?");
            // Name, subject and a valid time are all missing here: 99 is not a valid minutes
            // field.
            Type("TimeBox", "5:99:00");

            ControlsPlayer.Part<ButtonBase>(ask, "SendButton").PerformClick();

            // The message is split on Environment.NewLine, dropping empty lines, so each error is
            // one entry.
            string[] lines = ControlsPlayer.Part<TextBlock>(ask, "ErrorText").Text.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
            Assert.Equal(new[]
            {
                "Your question could not be sent:",
                "- Please enter your name.",
                "- Please enter a subject.",
                "- Please enter a time within the presentation, such as 1:05:30 or 5:10."
            }, lines);
            Assert.Equal(Visibility.Visible, ControlsPlayer.Part<FrameworkElement>(ask, "ErrorPanel").Visibility);
            // A form with errors sends nothing to the service.
            Assert.Empty(player.Service.Operations.Questions);
        }

        [Fact]
        public void Send_ValidForm_ReachesTheServiceThroughTheViewModelAndShowsSuccess()
        {
            // The time box starts at the bound position, written as minutes:seconds.
            Assert.Equal("0:30", ControlsPlayer.Part<TextBox>(ask, "TimeBox").Text);
            Type("NameBox", "Grace");
            Type("EmailBox", "grace@example.com");
            Type("SubjectBox", "Regions");
            Type("QuestionBox", "Which regions grew?");

            ControlsPlayer.Part<ButtonBase>(ask, "SendButton").PerformClick();
            // Sending goes through the service asynchronously, so the clock is run until the
            // success panel shows.
            ControlsPlayer.RunUntil(() => ControlsPlayer.Part<FrameworkElement>(ask, "SuccessPanel").Visibility == Visibility.Visible);

            var question = player.Service.Operations.Questions.Single();
            Assert.Equal(new[] { "Grace", "grace@example.com", "Regions", "Which regions grew?" },
                new[] { question.Submitter, question.SubmitterEmail, question.Subject, question.QuestionText });
            // The time in the presentation is stored in milliseconds: 30 s becomes 30000.
            Assert.Equal(30000, question.TimeInPresentation);
        }
    }
}
