/*
 * Holds the bindable state of the full-screen player and seeds its layout from
 * FullScreenPlayerOptions once Initialized runs. Each property carries a Dependencies attribute
 * that names the fields or properties its value is built from. It listens to its own
 * PropertyChanged events to close the panels when entering full screen and to force a
 * presenter-only layout in audio-only and video-only modes. The search panel and the info panel
 * shut each other, and each interactivity panel gets a toggle command that is built on first use
 * and then reused.
 */
using System;
using System.ComponentModel;
using ValvaVel.Torrotec.SilverlightPlayer.Controls.StageControl;
using ValvaVel.Torrotec.SilverlightPlayer.Core;
using ValvaVel.Silverlight.Core;

namespace ValvaVel.Torrotec.SilverlightPlayer.FullScreenPlayer
{
    public enum InteractivityPanelState
    {
        /// <summary>
        /// Closed is the first member, so a new view model starts with no interactivity panel open.
        /// </summary>
        Closed, 
        Chapters,
        Polls,
        Ask,
        Share,
        Links
    }

    public partial class FullScreenPlayerViewModel : PlayerViewModel
    {
        private ViewLayout layout;
        private bool flipLayout;
        private RightOrLeft secondaryContentPosition;
        private InteractivityPanelState interactivityPanelState;
        private bool showSearchPanel;
        /// <summary>
        /// Starts true, so layout controls are on unless the options or the media mode turn them
        /// off.
        /// </summary>
        private bool layoutControlsEnabled = true;
        private ISlide previewSlide;
        private DelegateCommand toggleSearchCmd;
        private DelegateCommand toggleAskCmd;
        private DelegateCommand togglePollsCmd;
        private DelegateCommand toggleShareCmd;
        private DelegateCommand toggleLinksCmd;
        private DelegateCommand toggleChaptersCmd;

        /// <summary>
        /// Supplies the playback-rate format string used by PlaybackRateDisplayText.
        /// </summary>
        private Strings strings = new Strings();

        public FullScreenPlayerViewModel() 
        {
            // The view model handles its own PropertyChanged events, so changes made here or in
            // the base class reach FullScreenPlayerViewModel_PropertyChanged.
            PropertyChanged += FullScreenPlayerViewModel_PropertyChanged;
        }

        protected override void Initialized()
        {
            base.Initialized();
            // If ViewOptions is not a FullScreenPlayerOptions the cast yields null, and layout,
            // flip, position and layout-control state keep their defaults.
            var options = ViewOptions as FullScreenPlayerOptions;
            if (options != null)
            {
                Layout = options.FullInitialLayout;
                // FlipLayout is true when the media is primary, so the view swaps the two content
                // areas.
                FlipLayout = options.PrimaryContent == ContentArea.Media;
                LayoutControlsEnabled = options.AllowLayoutAdjustment;

                // This applies the same side rule as FullScreenPlayerOptions.PipPosition: the
                // configured VideoPosition is used directly when media is primary and mirrored
                // otherwise. For example, Right with non-media primary content gives Left.
                if (options.PrimaryContent == ContentArea.Media)
                {
                    SecondaryContentPosition = options.VideoPosition;
                }
                else
                {
                    SecondaryContentPosition = options.VideoPosition == RightOrLeft.Right ? RightOrLeft.Left : RightOrLeft.Right;
                }
            }
        }

        [Dependencies("layout")]
        public ViewLayout Layout
        {
            get { return layout; }
            set
            {
                if (layout != value)
                {
                    layout = value;
                    NotifyChange("Layout");
                }
            }
        }

        [Dependencies("flipLayout")]
        public bool FlipLayout
        {
            get { return flipLayout; }
            set
            {
                if (flipLayout != value)
                {
                    flipLayout = value;
                    NotifyChange("FlipLayout");
                }
            }
        }

        [Dependencies("secondaryContentPosition")]
        public RightOrLeft SecondaryContentPosition
        {
            get { return secondaryContentPosition; }
            set
            {
                if (secondaryContentPosition != value)
                {
                    secondaryContentPosition = value;
                    NotifyChange("SecondaryContentPosition");
                }
            }
        }

        [Dependencies("interactivityPanelState")]
        public InteractivityPanelState InteractivityPanelState
        {
            get { return interactivityPanelState; }
            set
            {
                if (interactivityPanelState != value)
                {
                    interactivityPanelState = value;
                    NotifyChange("InteractivityPanelState");
                }
            }
        }

        [Dependencies("PollingEnabled,ForumEnabled,SharingEnabled,HasLinks")]
        public bool InteractivityEnabled
        {
            // True if any of polling, forum, sharing or links is available; chapters do not count
            // here.
            get { return PollingEnabled || ForumEnabled || SharingEnabled || HasLinks; }
        }

        [Dependencies("layoutControlsEnabled,IsAudioOnly,IsVideoOnly")]
        public bool LayoutControlsEnabled
        {
            // The getter combines the stored flag with the media mode, so setting it true still
            // reads false in audio-only or video-only mode. The setter compares against the stored
            // field, not against this combined value.
            get { return layoutControlsEnabled && !IsAudioOnly && !IsVideoOnly; }
            set
            {
                if (layoutControlsEnabled != value)
                {
                    layoutControlsEnabled = value;
                    NotifyChange("LayoutControlsEnabled");
                }
            }
        }

        [Dependencies("previewSlide")]
        public ISlide PreviewSlide
        {
            get { return previewSlide; }
            set
            {
                if (previewSlide != value)
                {
                    previewSlide = value;
                    NotifyChange("PreviewSlide");
                }
            }
        }

        [Dependencies("showSearchPanel, IsFullScreen")]
        public bool ShowSearchPanel
        {
            get
            {
                // Full screen hides the panel without clearing the stored flag, so the panel would
                // come back on leaving full screen unless something else set the flag false.
                return this.showSearchPanel && !IsFullScreen;
            }
            set
            {
                if (this.showSearchPanel != value)
                {
                    this.showSearchPanel = value;

                    // Opening search closes the info panel, and HandlePropertyChanged does the
                    // reverse, so at most one of the two stays open.
                    if (showSearchPanel)
                    {
                        ShowInfoPanel = false;
                    }

                    NotifyChange("ShowSearchPanel");
                }
            }
        }

        [Dependencies("model.CanSearchPresentationText, IsFullScreen")]
        public bool SearchEnabled
        {
            // Search is offered only when the presentation text can be searched and the player is
            // not in full screen.
            get { return CanSearchPresentationText && !IsFullScreen; }
        }

        [Dependencies("PlaybackRate")]
        public string PlaybackRateDisplayText
        {
            get
            {
                // String.Format without a provider formats PlaybackRate with the current culture;
                // the Dependencies attribute ties this text to PlaybackRate.
                return String.Format(strings.PlaybackRateIndicatorFormat, PlaybackRate);
            }
        }

        [Dependencies("ForumEnabled")]
        public System.Windows.Input.ICommand ToggleAsk
        {
            get
            {
                // The command is built on first access and cached, so every later read returns the
                // same instance. It receives the panel state it controls and a predicate that
                // reads ForumEnabled.
                return toggleAskCmd ??
                       (toggleAskCmd = MakeInteractivityToggleCommand(InteractivityPanelState.Ask, () => ForumEnabled));
            }
        }

        [Dependencies("PollingEnabled")]
        public System.Windows.Input.ICommand TogglePolls
        {
            get
            {
                // This is built and cached the same way as ToggleAsk, with the predicate reading
                // PollingEnabled.
                return togglePollsCmd ??
                       (togglePollsCmd =
                        MakeInteractivityToggleCommand(InteractivityPanelState.Polls, () => PollingEnabled));
            }
        }

        [Dependencies("SharingEnabled")]
        public System.Windows.Input.ICommand ToggleShare
        {
            get
            {
                // This is built and cached the same way as ToggleAsk, with the predicate reading
                // SharingEnabled.
                return toggleShareCmd ??
                       (toggleShareCmd =
                        MakeInteractivityToggleCommand(InteractivityPanelState.Share, () => SharingEnabled));
            }
        }

        [Dependencies("HasLinks")]
        public System.Windows.Input.ICommand ToggleLinks
        {
            get
            {
                // This is built and cached the same way as ToggleAsk, with the predicate reading
                // HasLinks.
                return toggleLinksCmd ??
                       (toggleLinksCmd =
                        MakeInteractivityToggleCommand(InteractivityPanelState.Links, () => HasLinks));
            }
        }

        [Dependencies("HasChapters")]
        public System.Windows.Input.ICommand ToggleChapters
        {
            get
            {
                // This is built and cached the same way as ToggleAsk, with the predicate reading
                // HasChapters.
                return toggleChaptersCmd ??
                       (toggleChaptersCmd =
                        MakeInteractivityToggleCommand(InteractivityPanelState.Chapters, () => HasChapters));
            }
        }

        private void FullScreenPlayerViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only entering full screen acts here; leaving full screen reopens nothing.
            if (e.PropertyName == "IsFullScreen" && IsFullScreen)
            {
                InteractivityPanelState = InteractivityPanelState.Closed;
                // Clearing the stored flag, not just relying on the getter's full-screen check,
                // keeps search closed after full screen ends.
                ShowSearchPanel = false;
            }
            if (e.PropertyName == "IsAudioOnly" && IsAudioOnly)
            {
                // Audio-only mode forces the presenter-only layout without the flip; this change
                // does not pass through the LayoutControlsEnabled check.
                Layout = ViewLayout.PresenterOnly;
                FlipLayout = false;
            }
            if (e.PropertyName == "IsVideoOnly" && IsVideoOnly)
            {
                Layout = ViewLayout.PresenterOnly;
                // Video-only mode also uses presenter-only, but with FlipLayout true, which
                // Initialized uses to mark media as the primary content.
                FlipLayout = true;
            }
        }

        protected override void HandlePropertyChanged(string propertyName)
        {
            // The base handling runs first, then the info panel opening closes the search panel.
            base.HandlePropertyChanged(propertyName);
            if (propertyName == "ShowInfoPanel" && ShowInfoPanel)
            {
                ShowSearchPanel = false;
            }
        }
    }
}
