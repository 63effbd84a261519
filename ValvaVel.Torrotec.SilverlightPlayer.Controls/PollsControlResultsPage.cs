/*
 * Displays the tallies of one Poll, which LoadPoll sets together with whether the chart is drawn
 * in 3D. LoadPoll may come before the template: ShowPoll waits until OnApplyTemplate has fetched
 * the three required parts and then runs again from there, so the stored poll and chart mode are
 * applied at that point. Every ShowPoll also moves the control to Chart3D or Chart2D. The only
 * event, BackToPollsClick, carries no data.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace ValvaVel.Torrotec.SilverlightPlayer.Controls
{
    /// <summary>
    /// The page showing a poll's results: its question and the votes of each answer, charted flat
    /// or in 3D (the ChartStates Chart2D and Chart3D), and a button back to the poll list.
    /// </summary>
    [TemplatePart(Name = "QuestionText", Type = typeof(TextBlock))]
    [TemplatePart(Name = "ResultsList", Type = typeof(ItemsControl))]
    [TemplatePart(Name = "BackToPollsButton", Type = typeof(ButtonBase))]
    [TemplateVisualState(Name = "Chart2D", GroupName = "ChartStates")]
    [TemplateVisualState(Name = "Chart3D", GroupName = "ChartStates")]
    public class PollsControlResultsPage : Control
    {
        private Poll poll;
        /// <summary>
        /// Chooses between the Chart3D and Chart2D states; it is false until LoadPoll sets it.
        /// </summary>
        private bool showChartsIn3D;
        private TextBlock QuestionText;
        private ItemsControl ResultsList;
        private ButtonBase BackToPollsButton;

        public PollsControlResultsPage()
        {
            DefaultStyleKey = typeof(PollsControlResultsPage);
        }

        public event EventHandler BackToPollsClick;

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            QuestionText = GetRequiredChild<TextBlock>("QuestionText");
            ResultsList = GetRequiredChild<ItemsControl>("ResultsList");
            BackToPollsButton = GetRequiredChild<ButtonBase>("BackToPollsButton");

            BackToPollsButton.Click += BackToPollsButton_Click;

            ShowPoll();
        }

        /// <summary>
        /// Shows the results of a poll.
        /// </summary>
        public void LoadPoll(Poll poll, bool showChartsIn3D)
        {
            // Both values are stored first, so that a call made before the template is applied
            // still takes effect when OnApplyTemplate runs ShowPoll.
            this.poll = poll;
            this.showChartsIn3D = showChartsIn3D;
            ShowPoll();
        }

        /// <summary>
        /// Same check as on the other poll pages: a part that is missing or mistyped throws at
        /// template time.
        /// </summary>
        T GetRequiredChild<T>(string childName) where T : DependencyObject
        {
            var child = GetTemplateChild(childName) as T;

            if (child == null)
            {
                throw new InvalidOperationException(string.Format("The control template for this control must contain a child named '{0}' of type {1}", childName, typeof(T)));
            }

            return child;
        }

        void ShowPoll()
        {
            if (QuestionText == null)
            {
                return;
            }

            QuestionText.Text = poll == null ? string.Empty : poll.Question;
            ResultsList.ItemsSource = poll == null ? null : poll.Answers;
            // This runs even when poll is null. useTransitions false jumps straight to the state,
            // so loading a poll never animates from the other chart mode.
            VisualStateManager.GoToState(this, showChartsIn3D ? "Chart3D" : "Chart2D", false);
        }

        void BackToPollsButton_Click(object sender, RoutedEventArgs e)
        {
            var backToPollsClick = BackToPollsClick;
            if (backToPollsClick != null)
            {
                backToPollsClick(this, EventArgs.Empty);
            }
        }
    }
}
