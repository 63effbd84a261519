using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Threading;
using ValvaVel.Silverlight.Core;
using ValvaVel.Torrotec.SilverlightPlayer.Controls;
using ValvaVel.Torrotec.SilverlightPlayer.Core;
using Xunit;

namespace Torrotec.Tests.PlayerControls
{
    public class TempThemeCheck : IDisposable
    {
        private readonly ControlsPlayer player = new ControlsPlayer();
        public void Dispose() { player.Dispose(); }

        [Fact]
        public void AllTemplatesBuild()
        {
            var grid = new Grid();
            var info = new InfoPanel();
            var chapters = new ChaptersControl();
            var track = new SmoothStreamingTrackIndicator();
            var polls = new PollsControl();
            foreach (var c in new Control[] { info, chapters, track, polls }) grid.Children.Add(c);
            player.View.Content = grid;
            Assert.NotNull(info.TemplateRoot);
            Assert.NotNull(chapters.TemplateRoot);
            Assert.NotNull(track.TemplateRoot);
            var presenterList = (InfoPanelPresenterList)VisualTreeHelper.GetChild(info.TemplateRoot, 2);
            Assert.NotNull(presenterList.TemplateRoot);
            Assert.Equal(player.ViewModel.Presenters?.Count ?? 0, presenterList.PresenterItems?.Count ?? 0);

            // polls flow
            var submitted = new List<PollSubmissionParameters>();
            polls.SubmitPollAnswers = new DelegateCommand<PollSubmissionParameters>(p => { submitted.Add(p); polls.SubmitPollAnswersResult = new CommandResult(true, null); });
            polls.RefreshPolls = new DelegateCommand(() => polls.Polls = new ObservableCollection<Poll>(polls.Polls ?? new ObservableCollection<Poll>()));
            var poll = new Poll { Id = 7, Question = "Q?", Answers = { new PollAnswer { Id = 1, Text = "A" }, new PollAnswer { Id = 2, Text = "B" } } };
            polls.Polls = new ObservableCollection<Poll> { poll };
            var listPage = (PollsControlListPage)((FrameworkElement)polls.TemplateRoot).FindName("PollListPage");
            var ic = (ItemsControl)VisualTreeHelper.GetChild(listPage.TemplateRoot, 2);
            var item = (Panel)VisualTreeHelper.GetChild(ic.ItemContainerGenerator.ContainerFromIndex(0), 0);
            ((ButtonBase)item.Children[1]).PerformClick();
            Assert.Contains("PollForm", VisualStateManager.GetCurrentStateNames(polls));
            var form = ControlsPlayer.Part<PollsControlFormPage>(polls, "PollFormPage");
            var answers = ControlsPlayer.Part<ListBox>(form, "AnswersList");
            answers.SelectedIndex = 1;
            ControlsPlayer.Part<ButtonBase>(form, "SubmitButton").PerformClick();
            Assert.Equal(7, submitted.Single().PollId);
            Assert.Equal(new[] { 2 }, submitted.Single().AnswerIds);
            Assert.Contains("PollThanks", VisualStateManager.GetCurrentStateNames(polls));
            var thanks = ControlsPlayer.Part<PollsControlThanksPage>(polls, "PollThanksPage");
            ControlsPlayer.Part<ButtonBase>(thanks, "ViewResultsButton").PerformClick();
            Assert.Contains("PollResults", VisualStateManager.GetCurrentStateNames(polls));
            Assert.Equal(Visibility.Visible, ControlsPlayer.Part<PollsControlResultsPage>(polls, "PollResultsPage").Visibility);
        }
    }
}
