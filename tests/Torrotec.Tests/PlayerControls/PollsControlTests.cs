/*
 * Drives the polls panel in a ControlHost from its list page through the answer form to the thanks
 * page. Plain delegate commands stand in for the submit and refresh. The submit command reports
 * success and the refresh command replaces the whole collection with a poll whose question has
 * changed. The test checks that the thanks page shows the poll as the refresh delivered it, not
 * the one the form was opened with.
 */
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Torrotec.Tests.Controls;
using ValvaVel.Silverlight.Core;
using ValvaVel.Torrotec.SilverlightPlayer.Controls;
using ValvaVel.Torrotec.SilverlightPlayer.Core;
using Xunit;

namespace Torrotec.Tests.PlayerControls
{
    /// <summary>
    /// The polls panel on its own, with commands standing in for the view model's submit and
    /// refresh.
    /// </summary>
    public class PollsControlTests
    {
        /// <summary>
        /// Builds a one-poll collection whose poll has Id 7 and a single answer. The Id matches the
        /// value passed to the take-poll command below.
        /// </summary>
        private static ObservableCollection<Poll> Polls(string question)
        {
            var poll = new Poll { Id = 7, Question = question };
            poll.Answers.Add(new PollAnswer { Id = 1, Text = "Yes" });
            return new ObservableCollection<Poll> { poll };
        }

        [Fact]
        public void Submit_ShowsTheThanksPageWithThePollAsTheRefreshBroughtIt()
        {
            using (var host = new ControlHost())
            {
                var control = host.Add(new PollsControl { Polls = Polls("Ship it?") });
                // Submit does no work of its own; it only sets a successful CommandResult on the
                // control.
                control.SubmitPollAnswers = new DelegateCommand<PollSubmissionParameters>(p => control.SubmitPollAnswersResult = new CommandResult(true, null));
                // Refresh swaps in a new collection, with the same Id 7 but a different question
                // text.
                control.RefreshPolls = new DelegateCommand<object>(p => control.Polls = Polls("Ship it? (closed)"));

                var list = ControlHost.Part<PollsControlListPage>(control, "PollListPage");
                ((ICommand)ControlHost.Part<BindingProxy>(list, "TakePollCommandProxy").Value).Execute(7);
                var form = ControlHost.Part<PollsControlFormPage>(control, "PollFormPage");
                // Index 0 is the only answer, so one answer is selected before submitting.
                ControlHost.Part<ListBox>(form, "AnswersList").SelectedIndex = 0;
                ControlHost.Part<ButtonBase>(form, "SubmitButton").PerformClick();

                var thanks = ControlHost.Part<PollsControlThanksPage>(control, "PollThanksPage");
                // The expected text is the refreshed question, "Ship it? (closed)", rather than
                // "Ship it?".
                Assert.Equal("Ship it? (closed)", ControlHost.Part<TextBlock>(thanks, "QuestionText").Text);
            }
        }
    }
}
