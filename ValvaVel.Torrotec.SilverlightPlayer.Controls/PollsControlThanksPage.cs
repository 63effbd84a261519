/*
 * Confirms that a poll was answered by showing its question, with buttons to its results and back
 * to the poll list. It has no list part, so ShowPoll only fills the question text, and only once
 * OnApplyTemplate has fetched the required parts. ViewResultsClick carries the poll's Id in a
 * PollEventArgs; BackToPollsClick carries no data.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace ValvaVel.Torrotec.SilverlightPlayer.Controls
{
    /// <summary>
    /// The page shown after a poll was answered: the poll's question, a button to its results and a
    /// button back to the poll list.
    /// </summary>
    [TemplatePart(Name = "QuestionText", Type = typeof(TextBlock))]
    [TemplatePart(Name = "ViewResultsButton", Type = typeof(ButtonBase))]
    [TemplatePart(Name = "BackToPollsButton", Type = typeof(ButtonBase))]
    public class PollsControlThanksPage : Control
    {
        /// <summary>
        /// Also supplies the Id for ViewResultsClick; while it is null, the results button raises
        /// nothing.
        /// </summary>
        private Poll poll;
        private TextBlock QuestionText;
        private ButtonBase ViewResultsButton;
        private ButtonBase BackToPollsButton;

        public PollsControlThanksPage()
        {
            DefaultStyleKey = typeof(PollsControlThanksPage);
        }

        public event EventHandler BackToPollsClick;

        public event EventHandler<PollEventArgs> ViewResultsClick;

        /// <summary>
        /// The poll just answered.
        /// </summary>
        public Poll Poll
        {
            get { return poll; }
            set
            {
                poll = value;
                ShowPoll();
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            QuestionText = GetRequiredChild<TextBlock>("QuestionText");
            ViewResultsButton = GetRequiredChild<ButtonBase>("ViewResultsButton");
            BackToPollsButton = GetRequiredChild<ButtonBase>("BackToPollsButton");

            ViewResultsButton.Click += ViewResultsButton_Click;
            BackToPollsButton.Click += BackToPollsButton_Click;

            ShowPoll();
        }

        /// <summary>
        /// Throws InvalidOperationException when the template lacks the named part or the part is
        /// of another type.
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
            // Before the template is applied the poll is only stored; OnApplyTemplate calls this
            // again to show it.
            if (QuestionText != null)
            {
                QuestionText.Text = poll == null ? string.Empty : poll.Question;
            }
        }

        void ViewResultsButton_Click(object sender, RoutedEventArgs e)
        {
            var viewResultsClick = ViewResultsClick;
            // Both conditions are needed: without a poll there is no Id to send, and without a
            // listener there is no one to tell.
            if (poll != null && viewResultsClick != null)
            {
                viewResultsClick(this, new PollEventArgs(poll.Id));
            }
        }

        void BackToPollsButton_Click(object sender, RoutedEventArgs e)
        {
            var backToPollsClick = BackToPollsClick;
            // Raised whether or not a poll is set.
            if (backToPollsClick != null)
            {
                backToPollsClick(this, EventArgs.Empty);
            }
        }
    }
}
