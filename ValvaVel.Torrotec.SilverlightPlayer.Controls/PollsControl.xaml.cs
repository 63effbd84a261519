/*
 * Runs the poll workflow as a templated control that moves between four page states: list, form,
 * thanks and results. The list, form, results and thanks pages are taken from the template and
 * raise click events carrying a poll id. The handlers look that id up in Polls, hand the poll to
 * the target page and switch the visual state. A submit runs the SubmitPollAnswers command.
 * Success shows up as a new SubmitPollAnswersResult, which triggers RefreshPolls, and the thanks
 * page appears only once Polls is replaced. While IsActive is true, a timer re-runs RefreshPolls
 * every 15 seconds, and page events flow only after OnApplyTemplate has wired them.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Collections.ObjectModel;
using System.Linq;
using ValvaVel.Torrotec.SilverlightPlayer.Core;
using ValvaVel.Silverlight.Core;
using ValvaVel.Silverlight.Controls;

using Timer = ValvaVel.Silverlight.Core.Timer;

namespace ValvaVel.Torrotec.SilverlightPlayer.Controls
{
    [TemplatePart(Name = "PollThanksPage", Type = typeof(PollsControlThanksPage))]
    [TemplatePart(Name = "PollListPage", Type = typeof(PollsControlListPage))]
    [TemplatePart(Name = "PollFormPage", Type = typeof(PollsControlFormPage))]
    [TemplatePart(Name = "PollResultsPage", Type = typeof(PollsControlResultsPage))]
    [TemplateVisualState(Name = "PollResults", GroupName = "PageStates")]
    [TemplateVisualState(Name = "PollForm", GroupName = "PageStates")]
    [TemplateVisualState(Name = "PollThanks", GroupName = "PageStates")]
    [TemplateVisualState(Name = "PollList", GroupName = "PageStates")]
    public class PollsControl : Control
    {
        public static readonly DependencyProperty PollListItemBackgroundProperty =
        DependencyProperty.Register("PollListItemBackground", typeof(Brush), typeof(PollsControl), null);

        public static readonly DependencyProperty PollListItemBorderBrushProperty =
            DependencyProperty.Register("PollListItemBorderBrush", typeof(Brush), typeof(PollsControl), null);

        public static readonly DependencyProperty PollListItemForegroundProperty =
            DependencyProperty.Register("PollListItemForeground", typeof(Brush), typeof(PollsControl), null);

        public static readonly DependencyProperty ButtonStyleProperty =
            DependencyProperty.Register("ButtonStyle", typeof(Style), typeof(PollsControl), null);

        public static readonly DependencyProperty ModalMaskFillBrushProperty =
            DependencyProperty.Register("ModalMaskFillBrush", typeof(Brush), typeof(PollsControl), null);

        public static readonly DependencyProperty ErrorBoxBackgroundProperty =
            DependencyProperty.Register("ErrorBoxBackground", typeof(Brush), typeof(PollsControl), null);

        public static readonly DependencyProperty ErrorBoxForegroundProperty =
            DependencyProperty.Register("ErrorBoxForeground", typeof(Brush), typeof(PollsControl), null);

        public static readonly DependencyProperty ErrorBoxBorderBrushProperty =
            DependencyProperty.Register("ErrorBoxBorderBrush", typeof(Brush), typeof(PollsControl), null);

        public static readonly DependencyProperty ScrollViewerStyleProperty =
            DependencyProperty.Register("ScrollViewerStyle", typeof(Style), typeof(PollsControl), null);

        /// <summary>
        /// Turning this on or off starts or stops the refresh timer through
        /// OnIsActivePropertyChanged.
        /// </summary>
        public static readonly DependencyProperty IsActiveProperty =
            DependencyProperty.Register("IsActive", typeof(bool), typeof(PollsControl), new PropertyMetadata(OnIsActivePropertyChanged));

        /// <summary>
        /// The callback runs only when the collection object is replaced, not when items are added
        /// to or removed from the same collection, and that replacement is what completes a pending
        /// submission.
        /// </summary>
        public static readonly DependencyProperty PollsProperty =
            DependencyProperty.Register("Polls", typeof(ObservableCollection<Poll>), typeof(PollsControl), new PropertyMetadata(OnPollsPropertyChanged));

        public static readonly DependencyProperty SubmitPollAnswersProperty =
            DependencyProperty.Register("SubmitPollAnswers", typeof(ICommand), typeof(PollsControl), null);

        /// <summary>
        /// The callback runs only when a different value is assigned, so the control learns the
        /// outcome of a submit when the bound result changes.
        /// </summary>
        public static readonly DependencyProperty SubmitPollAnswersResultProperty =
            DependencyProperty.Register("SubmitPollAnswersResult", typeof(CommandResult), typeof(PollsControl), new PropertyMetadata(OnSubmitPollAnswersResultPropertyChanged));

        public static readonly DependencyProperty RefreshPollsProperty =
            DependencyProperty.Register("RefreshPolls", typeof(ICommand), typeof(PollsControl), null);

        public static readonly DependencyProperty ShowResultChartsIn3DProperty =
            DependencyProperty.Register("ShowResultChartsIn3D", typeof(bool), typeof(PollsControl), null);

        public PollsControl()
        {
            DefaultStyleKey = typeof(PollsControl);
            // The timer is hooked up here but not started; only IsActive becoming true starts it.
            refreshPollsTimer.Tick += refreshPollsTimer_Tick;
        }

        private PollsControlListPage PollListPage;
        private PollsControlThanksPage PollThanksPage;
        private PollsControlFormPage PollFormPage;
        private PollsControlResultsPage PollResultsPage;
        /// <summary>
        /// Guards the post-submit path in OnPollsPropertyChanged, which touches PollThanksPage and
        /// would fail before the template parts exist.
        /// </summary>
        private bool wasTemplateApplied;
        /// <summary>
        /// Set after a successful submit and cleared by the first Polls replacement that follows,
        /// which then shows the thanks page.
        /// </summary>
        private bool isWaitingForPostSubmitDataRefresh;
        /// <summary>
        /// Set only by a submit from the form page, so result changes that this control did not
        /// trigger are ignored.
        /// </summary>
        private bool listenToSubmissionResultChanges;

        private Timer refreshPollsTimer = new Timer { Interval = TimeSpan.FromSeconds(15) };

        public override void OnApplyTemplate()
        {
            // If any of the four parts is missing or of the wrong type, GetRequiredChild throws
            // and none of the event handlers below are attached.
            base.OnApplyTemplate();

            // get parts
            PollListPage = GetRequiredChild<PollsControlListPage>("PollListPage");
            PollThanksPage = GetRequiredChild<PollsControlThanksPage>("PollThanksPage");
            PollFormPage = GetRequiredChild<PollsControlFormPage>("PollFormPage");
            PollResultsPage = GetRequiredChild<PollsControlResultsPage>("PollResultsPage");

            // Reached only after all four parts were found.
            wasTemplateApplied = true;

            // wire up events
            PollListPage.TakePollClick += PollListPage_TakePollClick;
            // The list page and the thanks page share one results handler, and the form, results
            // and thanks pages share one back-to-list handler.
            PollListPage.ViewResultsClick += Page_ViewResultsClick;

            PollFormPage.SubmitClick += PollFormPage_SubmitClick;
            PollFormPage.CancelClick += Page_BackToPollsClick;

            PollResultsPage.BackToPollsClick += Page_BackToPollsClick;

            PollThanksPage.BackToPollsClick += Page_BackToPollsClick;
            PollThanksPage.ViewResultsClick += Page_ViewResultsClick;

            // set initial pages states
            VisualStateManager.GoToState(this, "PollList", false);
        }

        /// <summary>
        /// Helper method to get required template parts. If a required part is not found, then 
        /// an exception will be thrown.
        /// </summary>
        /// <typeparam name="T">The type of the template part</typeparam>
        /// <param name="childName">The name of the template part</param>
        /// <returns>The found template part</returns>
        T GetRequiredChild<T>(string childName) where T : DependencyObject
        {
            // The "as" cast yields null both when no child has that name and when the child has
            // another type, so both cases throw below.
            var child = GetTemplateChild(childName) as T;

            if (child == null)
            {
                throw new InvalidOperationException(string.Format("The control template for this control must contain a child named '{0}' of type {1}", childName, typeof(T)));
            }

            return child;
        }

        public Brush PollListItemBackground
        {
            get { return (Brush)GetValue(PollListItemBackgroundProperty); }
            set { SetValue(PollListItemBackgroundProperty, value); }
        }

        public Brush PollListItemBorderBrush
        {
            get { return (Brush)GetValue(PollListItemBorderBrushProperty); }
            set { SetValue(PollListItemBorderBrushProperty, value); }
        }

        public Brush PollListItemForeground
        {
            get { return (Brush)GetValue(PollListItemForegroundProperty); }
            set { SetValue(PollListItemForegroundProperty, value); }
        }

        public Style ButtonStyle
        {
            get { return (Style)GetValue(ButtonStyleProperty); }
            set { SetValue(ButtonStyleProperty, value); }
        }

        public Brush ModalMaskFillBrush
        {
            get { return (Brush)GetValue(ModalMaskFillBrushProperty); }
            set { SetValue(ModalMaskFillBrushProperty, value); }
        }

        public Brush ErrorBoxBackground
        {
            get { return (Brush)GetValue(ErrorBoxBackgroundProperty); }
            set { SetValue(ErrorBoxBackgroundProperty, value); }
        }

        public Brush ErrorBoxForeground
        {
            get { return (Brush)GetValue(ErrorBoxForegroundProperty); }
            set { SetValue(ErrorBoxForegroundProperty, value); }
        }

        public Brush ErrorBoxBorderBrush
        {
            get { return (Brush)GetValue(ErrorBoxBorderBrushProperty); }
            set { SetValue(ErrorBoxBorderBrushProperty, value); }
        }

        public Style ScrollViewerStyle
        {
            get { return (Style)GetValue(ScrollViewerStyleProperty); }
            set { SetValue(ScrollViewerStyleProperty, value); }
        }

        public bool IsActive
        {
            get
            {
                return (bool)GetValue(IsActiveProperty);
            }
            set
            {
                SetValue(IsActiveProperty, value);
            }
        }

        public ObservableCollection<Poll> Polls
        {
            get
            {
                return (ObservableCollection<Poll>)GetValue(PollsProperty);
            }
            set
            {
                SetValue(PollsProperty, value);
            }
        }

        public ICommand SubmitPollAnswers
        {
            get
            {
                return (ICommand)GetValue(SubmitPollAnswersProperty);
            }
            set
            {
                SetValue(SubmitPollAnswersProperty, value);
            }
        }

        public CommandResult SubmitPollAnswersResult
        {
            get
            {
                return (CommandResult)GetValue(SubmitPollAnswersResultProperty);
            }
            set
            {
                SetValue(SubmitPollAnswersResultProperty, value);
            }
        }

        public ICommand RefreshPolls
        {
            get
            {
                return (ICommand)GetValue(RefreshPollsProperty);
            }
            set
            {
                SetValue(RefreshPollsProperty, value);
            }
        }
        
        public bool ShowResultChartsIn3D
        {
            get
            {
                return (bool)GetValue(ShowResultChartsIn3DProperty);
            }
            set
            {
                SetValue(ShowResultChartsIn3DProperty, value);
            }
        }

        /// <summary>
        /// Set by the take-poll and view-results handlers and replaced by the refreshed copy after
        /// a submit, so it names the poll the user last opened.
        /// </summary>
        public Poll CurrentPoll { get; set; }

        /* === event handlers === */

        void Refresh()
        {
            // With no command bound, a refresh is skipped without error, and this applies to both
            // timer ticks and post-submit refreshes.
            if (RefreshPolls != null)
            {
                RefreshPolls.Execute(null);
            }
        }

        Poll FindPoll(int pollId)
        {
            try
            {
                // First throws InvalidOperationException when no poll matches, and only that case
                // is caught. For example, with polls of Id 3 and 7, asking for 5 returns null,
                // which each caller treats as nothing to do or falls back from.
                return Polls.First(p => p.Id == pollId);
            }
            catch (InvalidOperationException)
            {
                return null;
            }
        }

        void refreshPollsTimer_Tick(object sender, EventArgs e)
        {
            Refresh();
        }

        static void OnIsActivePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The guarded cast makes the callback do nothing for any other kind of owner.
            var pc = d as PollsControl;
            if (pc != null)
            {
                pc.OnIsActivePropertyChanged(e);
            }
        }

        void OnIsActivePropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            // On activation, data is fetched at once rather than after the first 15-second tick,
            // and the page jumps to the list without a transition. On deactivation, only the timer
            // stops and the current page stays shown.
            if (this.IsActive)
            {
                Refresh();
                refreshPollsTimer.Start();
                VisualStateManager.GoToState(this, "PollList", false);
            }
            else
            {
                refreshPollsTimer.Stop();
            }
        }

        static void OnPollsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var pc = d as PollsControl;
            // Forwards to the instance handler below.
            pc.OnPollsPropertyChanged();
        }

        void OnPollsPropertyChanged()
        {
            // Be sure to check so see if isWaitingForPostSubmitDataRefresh is true before
            // showing the thanks page
            if (isWaitingForPostSubmitDataRefresh && wasTemplateApplied)
            {
                // Cleared first so that later timer refreshes, which also replace Polls, do not
                // show the thanks page again.
                isWaitingForPostSubmitDataRefresh = false;
                // Polls now holds new objects, so the poll just answered is taken from them; the
                // one from the form stays when the refresh brought no such poll.
                this.CurrentPoll = (this.Polls == null ? null : FindPoll(this.CurrentPoll.Id)) ?? this.CurrentPoll;
                PollThanksPage.Poll = this.CurrentPoll;
                VisualStateManager.GoToState(this, "PollThanks", true);
            }
        }

        static void OnSubmitPollAnswersResultPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var pc = d as PollsControl;
            pc.OnSubmitPollAnswerResultPropertyChanged();
        }

        void OnSubmitPollAnswerResultPropertyChanged()
        {
            // Check to see if this change should be listened to
            if (listenToSubmissionResultChanges)
            {
                // Cleared before checking Success, so a failed result also ends listening. No
                // state change happens on failure, so the form page stays shown.
                listenToSubmissionResultChanges = false;
                if (SubmitPollAnswersResult.Success)
                {
                    // Set before Refresh because the refresh command may replace Polls during
                    // Execute. If the flag were set afterwards, that replacement would be missed
                    // and the thanks page would never appear.
                    isWaitingForPostSubmitDataRefresh = true;
                    this.Refresh();
                }
            }
                        
        }
      

        /// <summary>
        /// Clicks for an id no longer in Polls, for example after a timer refresh dropped that
        /// poll, are ignored and the list stays shown.
        /// </summary>
        void PollListPage_TakePollClick(object sender, PollEventArgs e)
        {
            var poll = FindPoll(e.PollId);
            if (poll == null)
            {
                return;
            }

            CurrentPoll = poll;
            PollFormPage.Poll = poll;
            VisualStateManager.GoToState(this, "PollForm", true);
        }

        void Page_ViewResultsClick(object sender, PollEventArgs e)
        {
            var poll = FindPoll(e.PollId);
            if (poll == null)
            {
                return;
            }

            CurrentPoll = poll;
            // The 3D setting is read at the moment the results are opened, so changing it later
            // does not redraw a page already shown.
            PollResultsPage.LoadPoll(poll, ShowResultChartsIn3D);
            VisualStateManager.GoToState(this, "PollResults", true);
        }

        void PollFormPage_SubmitClick(object sender, PollSubmissionEventArgs e)
        {
            // Set before Execute because the command may assign SubmitPollAnswersResult
            // synchronously. If the flag were set afterwards, that result would be ignored.
            this.listenToSubmissionResultChanges = true;
            // ToList copies the selected ids into a new list for the submission parameters.
            SubmitPollAnswers.Execute(new PollSubmissionParameters(e.PollId,e.SelectedAnswerIds.ToList()));

        }

        void Page_BackToPollsClick(object sender, EventArgs e)
        {
            // Only the visual state changes; the pages keep the poll they were last given.
            VisualStateManager.GoToState(this, "PollList", true);
        }
    }
}
