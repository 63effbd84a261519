/*
 * A full-screen video player control that connects its view options, view model, user input and an
 * IdleStateManager so the player chrome fades away when the user is idle and returns on activity.
 * The constructor subscribes every handler and starts in the pre-layout visual state.
 * OptionsLoaded then applies the initial layout and switches on animated stage changes. Mouse, key
 * and resize events report activity, and mouse leave reports idleness. The manager answers with
 * EnterIdle and ExitIdle, which swap visual states, slide the filmstrip and change the stage
 * margin, using the shared stageMargin field as the margin for the active state.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ValvaVel.Torrotec.SilverlightPlayer.Controls;
using ValvaVel.Torrotec.SilverlightPlayer.Core;
using ValvaVel.Silverlight.Core.Animation;
using ValvaVel.Silverlight.Controls;
using SM = ValvaVel.Torrotec;
using ViewOptions = ValvaVel.Silverlight.Core.ViewOptions;
using Core = ValvaVel.Torrotec.SilverlightPlayer.Core;
using ValvaVel.Silverlight.Core;
using System.Windows.Media;
using System.Windows.Browser;

namespace ValvaVel.Torrotec.SilverlightPlayer.FullScreenPlayer
{
    public partial class FullScreenPlayerControl : BasePlayer
    {
        #region Constructor

        public FullScreenPlayerControl()
            : base()
        {
            InitializeComponent();
            FullScreenPlayer = this.GetType();
            this.AutoSizeToFit = true;
            // InitializeComponent must run first so the "Options" resource exists for this lookup
            // and for the subscription below.
            this.Options = Resources["Options"] as PlayerViewOptions;
            this.Options.PropertyChanged += Options_PropertyChanged;
            this.VideoBrushChanged += FullScreenPlayerControl_VideoBrushChanged;
            this.IsReadyForInteractionChanged += FullScreenPlayerControl_ReadyForInteractionChanged;
            this.ViewModelChanged += Page_ViewModelChanged;
            // Stage layout changes are applied without animation until OptionsLoaded turns
            // animation on, so the initial setup snaps into place.
            this.Stage.AnimateLayoutPropertyChanges = false;
            this.smoothImageSwap.ImageOpened += new EventHandler(smoothImageSwap_ImageOpened);

            idleStateManager.EnterIdle += idleStateManager_EnterIdle;
            idleStateManager.ExitIdle += idleStateManager_ExitIdle;

            this.MouseMove += FullScreenPlayerControl_MouseMove;
            this.MouseLeftButtonDown += FullScreenPlayerControl_MouseLeftButtonDown;
            this.MouseEnter += FullScreenPlayerControl_MouseEnter;
            this.MouseLeave += FullScreenPlayerControl_MouseLeave;
            this.KeyDown += FullScreenPlayerControl_KeyDown;
            this.SizeChanged += Content_Resized;
            Application.Current.Host.Content.FullScreenChanged += Content_ShowAndResize;
            shareControl.UsingEmailClient += shareControl_UsingEmailClient;
            // Keeps the XAML stage margin as the active-state margin. ExitIdle restores it, and
            // EnterIdle swaps in a fixed idle margin.
            stageMargin = Stage.InnerMargin;
            // Runs the show routine once at startup: MainGrid is hidden, a fade-in is queued and
            // the control is marked active.
            Content_ShowAndResize(this, EventArgs.Empty);
            // Interaction stays off in the idle manager until IsReadyForInteractionChanged reports
            // true.
            idleStateManager.IsReadyForInteraction = false;

            // PreLayout is entered without a transition; OptionsLoaded later moves to the main
            // layout state.
            VisualStateManager.GoToState(this, PreLayoutState.Name, false);
        }

        void Options_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "FullScreenBannerUri")
            {
                // A null or empty banner URI collapses the link, and any other value shows it.
                this.BannerLink.Visibility = string.IsNullOrEmpty(((FullScreenPlayerOptions)this.Options).FullScreenBannerUri) ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        void FullScreenPlayerControl_VideoBrushChanged(VideoBrush videoBrush)
        {
            this.Stage.VideoBrush = videoBrush;
        }

        void FullScreenPlayerControl_ReadyForInteractionChanged(bool ready)
        {
            idleStateManager.IsReadyForInteraction = ready;
        }

        /// <summary>
        /// The base runs first. FullInitialLayout is pushed to the view model only when both the
        /// options and the DataContext are full-screen types, but the state switch and the
        /// animation flag are applied in every case.
        /// </summary>
        public override void OptionsLoaded()
        {
            base.OptionsLoaded();
            FullScreenPlayerOptions options = this.Options as FullScreenPlayerOptions;;
            if (options != null)
            {
                FullScreenPlayerViewModel viewModel = this.DataContext as FullScreenPlayerViewModel;
                if (viewModel != null)
                {
                    viewModel.Layout = options.FullInitialLayout;
                }
            }
            VisualStateManager.GoToState(this, MainLayoutState.Name, true);
            this.Stage.AnimateLayoutPropertyChanges = true;
        }


        #endregion
        /// <summary>
        /// Typed views of Options and DataContext; each returns null when the object is another
        /// type.
        /// </summary>
        FullScreenPlayerOptions MyOptions
        {
            get
            {
                return this.Options as FullScreenPlayerOptions;
            }
        }

        FullScreenPlayerViewModel MyViewModel
        {
            get
            {
                return this.DataContext as FullScreenPlayerViewModel;
            }
        }

        void GoActiveWithDelay()
        {
            // The arrow cursor comes back at once in both helpers because EnterIdle may have
            // hidden it.
            this.Cursor = Cursors.Arrow;
            idleStateManager.GoActiveDelayed();
        }

        void GoActive()
        {
            this.Cursor = Cursors.Arrow;
            idleStateManager.GoActive();
        }

        /// <summary>
        /// Every non-null view model gets a PropertyChanged subscription and an immediate preview
        /// check. Only full-screen view models get the shortcuts and the layout changes.
        /// </summary>
        private void Page_ViewModelChanged(IViewModel viewModel)
        {
            if (viewModel != null)
            {
                viewModel.PropertyChanged += new PropertyChangedEventHandler(viewModel_PropertyChanged);
                this.DisableIdleStateDuringSlidePreview();
            }
            var playerViewModel = viewModel as FullScreenPlayerViewModel;
            if (playerViewModel == null)
            {
                return;
            }
            Shortcuts.SetShortcut(Key.P, KeyEvent.KeyDown, playerViewModel.ShowPolls);
            Shortcuts.SetShortcut(Key.A, KeyEvent.KeyDown, playerViewModel.ToggleAsk);
            Shortcuts.SetShortcut(Key.E, playerViewModel.ToggleShare);
            Shortcuts.SetShortcut(Key.I, new DelegateCommand(ToggleInformationIfEnabled));
            Shortcuts.SetShortcut(Key.C, playerViewModel.ToggleChapters);
            Shortcuts.SetShortcut(Key.L, playerViewModel.ToggleLinks);
            Shortcuts.SetShortcut(Key.F, playerViewModel.ToggleSearch);
            // Shift+C toggles captions, while plain C toggles chapters.
            Shortcuts.SetShortcut(ModifierKeys.Shift, Key.C, playerViewModel.ToggleClosedCaptions);
            Shortcuts.SetShortcut(Key.Up, playerViewModel.IncreasePlaybackRate);
            Shortcuts.SetShortcut(Key.Down, playerViewModel.DecreasePlaybackRate);
            this.SmoothStreamingTrackIndicatorBorder.Visibility = Visibility.Visible;

            if (this.MyOptions.ShowSlideNavigation == false)
            {
                // Without slide navigation the bottom margin becomes 90 in both the stage and
                // stageMargin, so ExitIdle restores 90 too. For example, 10,20,10,150 becomes
                // 10,20,10,90.
                this.Stage.InnerMargin = stageMargin = new Thickness(stageMargin.Left,stageMargin.Top,stageMargin.Right,90);
                this.Filmstrip.Visibility = Visibility.Collapsed;
            }
            // A NaN width lets the playback rate control size itself to its content.
            this.PlaybackRateControl.Width = double.NaN;
        }

        private void ToggleInformationIfEnabled()
        {
            var playerOptions = this.Options as FullScreenPlayerOptions;
            if (playerOptions != null && playerOptions.EnablePresentationInfo)
            {
                var playerModel = this.DataContext as FullScreenPlayerViewModel;
                if (playerModel != null)
                {
                    playerModel.ToggleInformation.Execute(null);
                }
            }
        }

        private void viewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "PreviewSlide")
            {
                DisableIdleStateDuringSlidePreview();
            }
            else if (e.PropertyName == "ShowSearchPanel")
            {
                // Focus moves only when the panel opens. Whether it opens or closes, a timer
                // resets the search control 0.1 seconds later.
                if ((sender as FullScreenPlayerViewModel).ShowSearchPanel)
                {
                    this.searchControl.FocusSearch();
                }
                var timer = new AutoStopTimer {Interval = TimeSpan.FromSeconds(0.1)};
                timer.Tick += (s, eArgs) => { 
                    searchControl.Reset(); 
                };
                timer.Start();
            }
            else if (e.PropertyName == "InteractivityPanelState")
            {
                // Only the Ask and Share states move focus; any other panel state leaves focus
                // where it is.
                switch ((sender as FullScreenPlayerViewModel).InteractivityPanelState)
                {
                    case InteractivityPanelState.Ask:
                        this.askControl.FocusFirstInput();
                        break;
                    case InteractivityPanelState.Share:
                        this.shareControl.FocusFirstInput();
                        break;    
                }
            }
            else if (e.PropertyName == "IsFullScreen")
            {
                // The idle manager gets the current full-screen flag so it can take it into
                // account.
                idleStateManager.IsFullScreen = (sender as PlayerViewModel).IsFullScreen;
            }
        }

        void smoothImageSwap_ImageOpened(object sender, EventArgs e)
        {
            // Each opened slide image becomes the stage's slide brush; Uniform stretch keeps its
            // aspect ratio.
            this.Stage.SlideBrush = new ImageBrush() { ImageSource = smoothImageSwap.LastLoadedImageSource, Stretch = Stretch.Uniform };
        }

        void DisableIdleStateDuringSlidePreview()
        {
            var playerViewModel = this.DataContext as FullScreenPlayerViewModel;
            // The preview flag is true exactly while PreviewSlide is set.
            idleStateManager.IsPreviewActive = (playerViewModel.PreviewSlide != null);
        }

        void idleStateManager_ExitIdle(object sender, EventArgs e)
        {
            VisualStateManager.GoToState(this, "Active", true);
            // The filmstrip's horizontal margin slides back to 12, and the saved active margin is
            // put back on the stage.
            DoubleAnimationHelper.Animate(Filmstrip,SlideNavigationControl.HorizontalMarginProperty,12.0, 2.0, DoubleAnimationHelper.SlidingInterpolation, null);
            this.Stage.InnerMargin = stageMargin;
        }

        void idleStateManager_EnterIdle(object sender, EventArgs e)
        {
            // Without an enabled HTML page the idle visuals are skipped, and a status text is
            // written instead.
            if (!HtmlPage.IsEnabled)
            {
                this.DebugOut("Design Mode");
                return;
            }

            VisualStateManager.GoToState(this, "Idle", true);
            // In idle the filmstrip slides out to a margin of 80, and the stage takes the fixed
            // margin 32,76,32,72.
            DoubleAnimationHelper.Animate(Filmstrip, SlideNavigationControl.HorizontalMarginProperty, 80.0, 2.0, DoubleAnimationHelper.SlidingInterpolation, null);
            this.Stage.InnerMargin = new Thickness(32,76,32,72);

            // The cursor is hidden only in full-screen view; GoActive and GoActiveWithDelay set
            // the arrow again.
            if (PlayerApplication.InstanceFor(this).UseFullScreenView)
            {
                this.Cursor = Cursors.None;
            }
        }

        private void Content_Resized(object sender, EventArgs e)
        {
            // Any resize counts as activity and brings the chrome back.
            this.GoActive();
        }

        void Content_ShowAndResize(object sender, EventArgs e)
        {
            // MainGrid is made transparent now, and the fade-in is queued on the dispatcher so it
            // starts after this handler returns.
            this.MainGrid.Opacity = 0;
            this.Dispatcher.BeginInvoke(() => BeginInitialShowAnimation());
            this.GoActive();
        }
        void shareControl_UsingEmailClient(object sender, EventArgs e)
        {
            var viewModel = this.DataContext as FullScreenPlayerViewModel;
            if (viewModel != null)
            {
                // The interactivity panel is closed when the share control hands off to an email
                // client.
                viewModel.InteractivityPanelState = InteractivityPanelState.Closed;
            }
        }


        #region Idle State Management

        private void FullScreenPlayerControl_MouseLeave(object sender, MouseEventArgs e)
        {
            // Leaving sends the control idle at once, whereas entering activates it only after the
            // manager's delay.
            idleStateManager.GoIdle();
        }

        private void FullScreenPlayerControl_MouseEnter(object sender, MouseEventArgs e)
        {
            this.GoActiveWithDelay();
        }

        void BeginInitialShowAnimation()
        {
            // Idle is set without a transition and then Active with one, so the active visuals
            // animate in from the idle look while MainGrid fades from 0 to 1.
            VisualStateManager.GoToState(this, "Idle", false);
            VisualStateManager.GoToState(this, "Active", true);
            DoubleAnimationHelper.Animate(MainGrid,UIElement.OpacityProperty, 1.0, 1.0, DoubleAnimationHelper.LinearInterpolation, null);
        }
        /// <summary>
        /// Holds the active-state stage margin. It is set in the constructor, can be changed in
        /// Page_ViewModelChanged and is restored in ExitIdle.
        /// </summary>
        private Thickness stageMargin;

        private void FullScreenPlayerControl_KeyDown(object sender, KeyEventArgs e)
        {
            this.GoActive();
        }
        private void FullScreenPlayerControl_MouseMove(object sender, MouseEventArgs e)
        {
            this.GoActive();
        }

        private void FullScreenPlayerControl_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.GoActive();
        }
        /// <summary>
        /// A single idle manager lives as long as the control; its events are wired in the
        /// constructor.
        /// </summary>
        private IdleStateManager idleStateManager = new IdleStateManager();
        #endregion

        private void DebugOut(string message)
        {
            // The text is written only when a TextBlockDebugStatus element exists; otherwise the
            // message is dropped.
            TextBlock debugOut = this.FindName("TextBlockDebugStatus") as TextBlock;
            if (debugOut != null)
            {
                debugOut.Text = message;
            }
        }
    }
}
