/*
 * Shows one Poll for answering and turns the viewer's picks into a submission. Poll may be set
 * before or after the template is applied: ShowPoll does nothing until OnApplyTemplate has fetched
 * the four required parts, and OnApplyTemplate then calls it, so a poll already held appears.
 * Submit raises SubmitClick with the poll's Id and the picked answer Ids; Cancel raises
 * CancelClick with no data.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace ValvaVel.Torrotec.SilverlightPlayer.Controls
{
    /// <summary>
    /// The page on which a viewer answers a poll: its question, its answers to pick from, and
    /// Submit and Cancel. Submit with no answer picked does nothing.
    /// </summary>
    [TemplatePart(Name = "QuestionText", Type = typeof(TextBlock))]
    [TemplatePart(Name = "AnswersList", Type = typeof(ListBox))]
    [TemplatePart(Name = "SubmitButton", Type = typeof(ButtonBase))]
    [TemplatePart(Name = "CancelButton", Type = typeof(ButtonBase))]
    public class PollsControlFormPage : Control
    {
        /// <summary>
        /// Null shows an empty question and no answers, and makes Submit do nothing.
        /// </summary>
        private Poll poll;
        private TextBlock QuestionText;
        private ListBox AnswersList;
        private ButtonBase SubmitButton;
        private ButtonBase CancelButton;

        public PollsControlFormPage()
        {
            // Picks up the default style keyed on this type, whose template supplies the parts
            // OnApplyTemplate looks up.
            DefaultStyleKey = typeof(PollsControlFormPage);
        }

        public event EventHandler<PollSubmissionEventArgs> SubmitClick;

        public event EventHandler CancelClick;

        /// <summary>
        /// The poll to answer; setting it clears the previous picks.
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
            AnswersList = GetRequiredChild<ListBox>("AnswersList");
            SubmitButton = GetRequiredChild<ButtonBase>("SubmitButton");
            CancelButton = GetRequiredChild<ButtonBase>("CancelButton");

            SubmitButton.Click += SubmitButton_Click;
            CancelButton.Click += CancelButton_Click;

            ShowPoll();
        }

        /// <summary>
        /// Fetches a named template part as T. A part that is missing or of another type throws
        /// InvalidOperationException naming both, so a broken template fails here rather than later
        /// at a null field.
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
            // A null here means the template is not applied yet; OnApplyTemplate calls ShowPoll
            // again once the parts exist.
            if (QuestionText == null)
            {
                return;
            }

            QuestionText.Text = poll == null ? string.Empty : poll.Question;
            AnswersList.ItemsSource = poll == null ? null : poll.Answers;
        }

        void SubmitButton_Click(object sender, RoutedEventArgs e)
        {
            // Ids of every selected PollAnswer: picking the answers with Id 3 and 5 gives a list
            // holding 3 and 5. ToList copies them into a new list, so the event does not hold a
            // query over the live selection.
            var answerIds = AnswersList.SelectedItems.OfType<PollAnswer>().Select(a => a.Id).ToList();
            if (poll == null || answerIds.Count == 0)
            {
                return;
            }

            var submitClick = SubmitClick;
            if (submitClick != null)
            {
                submitClick(this, new PollSubmissionEventArgs(poll.Id, answerIds));
            }
        }

        void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            var cancelClick = CancelClick;
            if (cancelClick != null)
            {
                cancelClick(this, EventArgs.Empty);
            }
        }
    }
}
