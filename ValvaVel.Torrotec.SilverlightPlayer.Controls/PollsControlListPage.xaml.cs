/*
 * Shows the list of polls and turns clicks on list items into TakePollClick and ViewResultsClick
 * events carrying the poll id. The template must hold two BindingProxy parts. Each receives a
 * DelegateCommand<int> that the item templates can bind to, and running it with an id raises the
 * matching event. MassageLayout picks one of three visual states from Polls (null, empty or
 * non-empty). It runs both when the template is applied and whenever Polls is replaced.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ValvaVel.Torrotec.SilverlightPlayer.Core;
using ValvaVel.Silverlight.Core;
using ValvaVel.Silverlight.Controls;

namespace ValvaVel.Torrotec.SilverlightPlayer.Controls
{
    [TemplatePart(Name = "ViewResultsCommandProxy", Type = typeof(BindingProxy))]
    [TemplatePart(Name = "TakePollCommandProxy", Type = typeof(BindingProxy))]
    [TemplateVisualState(Name = "NullPolls", GroupName = "PollCountStates")]
    [TemplateVisualState(Name = "ZeroPolls", GroupName = "PollCountStates")]
    [TemplateVisualState(Name = "SomePolls", GroupName = "PollCountStates")]
    public class PollsControlListPage : Control
    {
        /// <summary>
        /// Replacing the collection re-picks the count state, but items added to or removed from
        /// the same collection do not, so an empty collection that later fills keeps the ZeroPolls
        /// state.
        /// </summary>
        public static readonly DependencyProperty PollsProperty =
            DependencyProperty.Register("Polls", typeof(ObservableCollection<Poll>), typeof(PollsControlListPage), new PropertyMetadata(OnPollsPropertyChanged));

        public static readonly DependencyProperty PollItemForegroundProperty =
            DependencyProperty.Register("PollItemForeground", typeof(Brush), typeof(PollsControlListPage), null);

        public static readonly DependencyProperty PollItemBackgroundProperty =
            DependencyProperty.Register("PollItemBackground", typeof(Brush), typeof(PollsControlListPage), null);

        public static readonly DependencyProperty PollItemBorderBrushProperty =
            DependencyProperty.Register("PollItemBorderBrush", typeof(Brush), typeof(PollsControlListPage), null);

        public static readonly DependencyProperty ScrollViewerStyleProperty =
            DependencyProperty.Register("ScrollViewerStyle", typeof(Style), typeof(PollsControlListPage), null);

        public PollsControlListPage()
        {
            DefaultStyleKey = typeof(PollsControlListPage);
        }

        private BindingProxy ViewResultsCommandProxy;
        private BindingProxy TakePollCommandProxy;


        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            this.ViewResultsCommandProxy = GetRequiredChild<BindingProxy>("ViewResultsCommandProxy");
            this.TakePollCommandProxy = GetRequiredChild<BindingProxy>("TakePollCommandProxy");

            // New command objects are created on each template application and bound to the new
            // proxies.
            this.ViewResultsCommandProxy.Value = new DelegateCommand<int>(OnViewResultsClick);
            this.TakePollCommandProxy.Value = new DelegateCommand<int>(OnTakePollClick);

            // Polls may have been set before the template existed, so the count state is applied
            // again here to match whatever Polls holds now.
            MassageLayout();
        }

        T GetRequiredChild<T>(string childName) where T : DependencyObject
        {
            // A wrong type and a missing child both give null and end in the same exception.
            var child = GetTemplateChild(childName) as T;

            if (child == null)
            {
                throw new InvalidOperationException(string.Format("The control template for this control must contain a child named '{0}' of type {1}", childName, typeof(T)));
            }

            return child;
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

        public Brush PollItemForeground
        {
            get { return (Brush)GetValue(PollItemForegroundProperty); }
            set { SetValue(PollItemForegroundProperty, value); }
        }

        public Brush PollItemBackground
        {
            get { return (Brush)GetValue(PollItemBackgroundProperty); }
            set { SetValue(PollItemBackgroundProperty, value); }
        }

        public Brush PollItemBorderBrush
        {
            get { return (Brush)GetValue(PollItemBorderBrushProperty); }
            set { SetValue(PollItemBorderBrushProperty, value); }
        }

        public Style ScrollViewerStyle
        {
            get { return (Style)GetValue(ScrollViewerStyleProperty); }
            set { SetValue(ScrollViewerStyleProperty, value); }
        }

        public event EventHandler<PollEventArgs> TakePollClick;
        public event EventHandler<PollEventArgs> ViewResultsClick;

        void OnTakePollClick(int pollId)
        {
            // Copying the delegate to a local means a handler removed between the null check and
            // the call cannot cause a null invocation.
            var takePollClick = this.TakePollClick;
            if (takePollClick != null)
            {
                takePollClick(this, new PollEventArgs(pollId));
            }
        }

        void OnViewResultsClick(int pollId)
        {
            var viewResultsClick = this.ViewResultsClick;
            if (viewResultsClick != null)
            {
                viewResultsClick(this, new PollEventArgs(pollId));
            }
        }

        static void OnPollsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var page = d as PollsControlListPage;
            // Called on every replacement of Polls, including a replacement with null.
            page.MassageLayout();
        }

        /// <summary>
        /// Maps Polls to exactly one state. For example, null gives NullPolls, a collection with
        /// Count 0 gives ZeroPolls, and a collection with 3 polls gives SomePolls.
        /// </summary>
        void MassageLayout()
        {
            if (Polls == null)
            {
                VisualStateManager.GoToState(this, "NullPolls", true);
            }
            else if (Polls.Count < 1)
            {
                VisualStateManager.GoToState(this, "ZeroPolls", true);
            }
            else
            {
                VisualStateManager.GoToState(this, "SomePolls", true);
            }
        }
    }
}
