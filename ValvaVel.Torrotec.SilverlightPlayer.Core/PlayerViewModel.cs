/*
 * Wraps an ITorrotecPlayer model and a PlayerApplication in bindable properties and ICommand
 * objects for an IPlayerView. Initialize subscribes to the model's events and to the application's
 * full-screen event. From then on, each handler turns a model change into NotifyChange calls,
 * using names that match the Dependencies attributes on the derived properties. The slide list,
 * its paging partitions, the resolved slide URI and the caption are copied into this class and
 * refreshed on slide, position and play-status events. Commands are built lazily and mostly
 * forward to the model or the application, and asynchronous requests deliver their results into
 * result properties or onto the caller's parameter objects.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using System.Windows.Browser;
using System.Diagnostics;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using System.Windows.Input;
using ValvaVel.Silverlight.Core;
using System.Security.Cryptography;
using System.Windows.Resources;


namespace ValvaVel.Torrotec.SilverlightPlayer.Core
{
    /// <summary>
    /// Initialize must run before any property is read, since nearly all of them read the model.
    /// Subclasses hook in through Initialized, HandlePropertyChanged and the protected Model,
    /// ViewOptions and SlidePartitions accessors.
    /// </summary>
    public class PlayerViewModel : ViewModel
    {
        /// <summary>
        /// Supplies the display text for the media-state and live-status descriptions and the title
        /// given to special slides.
        /// </summary>
        Strings strings = new Strings();

        /// <summary>
        /// SkipForward uses skipAmount and SkipBack uses skipBackAmount, so the two directions
        /// differ: from 100 seconds, forward goes to 110 and back goes to 97.
        /// </summary>
        const double skipAmount = 10; //In seconds
        const double skipBackAmount = 3; //In seconds
        /// <summary>
        /// The step used by all four volume nudge commands. From 0.95, a nudge up is capped at 1.0.
        /// </summary>
        const double volumeNudgeAmount = 0.1;
        /// <summary>
        /// Used only by model_CurrentStateChanged, so that a state change landing just short of the
        /// end keeps the end marker.
        /// </summary>
        const double endOfPresentationWiggleTime = 0.2; //In seconds

        PlayerApplication playerApp;
        /// <summary>
        /// Holds the resolved slide URI string, not the model's raw one. setCurrentSlide is the
        /// only method that writes it.
        /// </summary>
        string currentSlide;
        /// <summary>
        /// A zero width or height turns off thumbnail substitution in resolveCurrentSlideUri, which
        /// is the case until PreferredSlideSize is set.
        /// </summary>
        Size preferredSlideSize = new Size(0, 0);

        /// <summary>
        /// Replaced by SwitchView. The video brush and the AutoResolveCurrentSlide flag are always
        /// taken from the current view.
        /// </summary>
        IPlayerView view;
        /// <summary>
        /// The as cast leaves this null when the view's options are another type. In that case the
        /// special-slide rules in CurrentSlideModel and resolveCurrentSlideUri are skipped.
        /// </summary>
        PlayerViewOptions viewOptions;
        ITorrotecPlayer model;
        /// <summary>
        /// A copy of the model's slide list, rebuilt as a new collection on every slide update. It
        /// is null until model_Loaded or model_SlidesUpdated first runs.
        /// </summary>
        ObservableCollection<ISlide> slides;
        SlidePartitions slidePartitions;
        /// <summary>
        /// Kept from model_MediaElementCreated so that the video brush can be handed to a view
        /// later, including a view set by SwitchView.
        /// </summary>
        MediaElementEventArgs mediaElementEventArgs;
        /// <summary>
        /// mediaStatePrevious is updated only by the MediaState setter, and only when the state
        /// really changes.
        /// </summary>
        MediaElementState mediaState;
        MediaElementState mediaStatePrevious;
        /// <summary>
        /// Set by model_ClipEnded and cleared by model_CurrentStateChanged once the media leaves
        /// the Paused state.
        /// </summary>
        bool isPausedForClipEnd;
        /// <summary>
        /// The rate helpers walk this list by index and assume it is sorted in ascending order.
        /// </summary>
        List<double> playbackRates = new List<double>() { 0.5, 1, 1.5, 2 };
        /// <summary>
        /// int.MaxValue until MaxItemsPerPage is assigned. Each new SlidePartitions is given the
        /// current value.
        /// </summary>
        int itemsPerPage = int.MaxValue;
        /// <summary>
        /// One name is generated per instance in the "N" format (32 hex digits, no hyphens), and
        /// every pop-out launched by this view model passes that same name.
        /// </summary>
        string popoutFrameName = Guid.NewGuid().ToString("N");

        /// <summary>
        /// Command objects are created on first access of their properties and cached here, so each
        /// property returns the same instance every time.
        /// </summary>
        DelegateCommand togglePlayCmd;
        DelegateCommand goToVisualState;
        DelegateCommand<SearchPresentationTextParameters> getSearchableText;
        DelegateCommand<SendQuestionParameters> sendQuestion;
        DelegateCommand getInvitation;
        DelegateCommand<EmailMessage> sendInvitation;
        DelegateCommand helpCmd;
        DelegateCommand showPollsCmd;
        DelegateCommand popOutCmd;
        DelegateCommand toggleMuteCmd;
        DelegateCommand nudgeVolumeUpCmd;
        DelegateCommand nudgeVolumeDownCmd;
        DelegateCommand nudgeEffectiveVolumeUpCmd;
        DelegateCommand nudgeEffectiveVolumeDownCmd;

        public void Initialize(IPlayerView view, ITorrotecPlayer model, PlayerApplication playerApp)
        {
            this.view = view;
            this.viewOptions = view.Options as PlayerViewOptions;
            this.playerApp = playerApp;
            // Full-screen changes made through the application are mirrored into IsFullScreen by
            // this handler.
            playerApp.UseFullScreenViewChanged += playerApp_FullScreenViewChanged;
            this.model = model;
            // Each model event below goes to a handler that turns the change into property
            // notifications for this view model.
            this.model.CurrentPositionChanged += model_CurrentPositionChanged;
            this.model.MediaElementCreated += model_MediaElementCreated;
            this.model.Loaded += model_Loaded;
            this.model.MediaOpened += model_MediaOpened;
            this.model.PlayStatusChanged += model_PlayStatusChanged;
            this.model.SlidesUpdated += model_SlidesUpdated;
            this.model.CurrentStateChanged += model_CurrentStateChanged;
            this.model.CurrentSlideChanged += model_CurrentSlideChanged;
            this.model.ClipEnded += model_ClipEnded;
            this.model.SmoothStreamingTrackSummaryChanged += new EventHandler(model_SmoothStreamingTrackSummaryChanged);
            this.model.PlaybackRateChanged += model_PlaybackRateChanged;
            this.model.MayAdjustPlaybackRateChanged += model_MayAdjustPlaybackRateChanged;

            // Every property notification raised by this view model is passed to
            // HandlePropertyChanged by name, so subclasses can react without subscribing
            // themselves.
            PropertyChanged += delegate(
                object sender,
                PropertyChangedEventArgs e)
            {
                HandlePropertyChanged(e.PropertyName);
            };

            // This starts with empty partitions so that PageIndex and PageCount work before the
            // slides load.
            this.slidePartitions = new SlidePartitions(null);
            // The model may have raised MediaOpened before this view model subscribed, so in that
            // case the load and media-opened handling run directly here.
            if (this.model.WasMediaOpened)
            {
                // The model has loaded already, so its slides are taken now.
                model_Loaded(this, EventArgs.Empty);
                // HandleModelMediaOpened reads slides.Count, so model_Loaded must run first to
                // build the slide collection.
                HandleModelMediaOpened();
            }

            // The initial invitation fetch only learns whether the server sends mail. An
            // InvalidOperationException leaves that off so startup continues.
            if (this.model.SharingEnabled)
            {
                try
                {
                    // GetInitialInvitationCompleted keeps only the UseServerForSMTP setting from
                    // the result; the invitation itself is discarded.
                    this.playerApp.GetInvite(GetInitialInvitationCompleted);
                }
                catch (System.InvalidOperationException)
                {
                    // Continue on if this exception is thrown when calling out of process.
                    this.useServerForSMTP = false;
                }
            }

            // A forced update pushes the slide and caption notifications even when the values
            // match.
            updateCurrentProperties(true);

            // Called last, so subclass overrides see the handlers attached and the first slide and
            // caption values in place.
            Initialized();
        }

        /// <summary>
        /// An empty hook for subclasses, run once at the end of Initialize.
        /// </summary>
        protected virtual void Initialized() { }

        /// <summary>
        /// The summary is copied into this class rather than read through. The setter's inequality
        /// check suppresses the notification when the same value arrives again.
        /// </summary>
        void model_SmoothStreamingTrackSummaryChanged(object sender, EventArgs e)
        {
            SmoothStreamingTrackSummary = model.SmoothStreamingTrackSummary;
        }

        #region Public Properties

        /// <summary>
        /// The value is read live from the model. model_PlayStatusChanged raises the matching
        /// notification.
        /// </summary>
        public PresentationPlayStatus PlayStatus { [Dependencies("model.PlayStatus")] get { return model.PlayStatus; } }

        /// <summary>
        /// True for on-demand media and for live media that is playing or paused at the source. Any
        /// other status, such as ScheduledForLive or LiveEnded, gives false.
        /// </summary>
        public bool IsMediaAvailableNow { [Dependencies("PlayStatus, IsReceivingLiveBroadcast")] get { return IsReceivingLiveBroadcast || PlayStatus == PresentationPlayStatus.OnDemand; } }

        public bool IsReceivingLiveBroadcast
        {
            [Dependencies("PlayStatus")]
            get
            {
                return PlayStatus == PresentationPlayStatus.Live ||
                    PlayStatus == PresentationPlayStatus.LivePaused;
            }
        }

        public double NormalizedPosition
        {
            [Dependencies("model.Duration, model.CurrentPosition")]
            get
            {
                // A zero or negative duration skips the division entirely.
                if (model.Duration.TotalSeconds > 0)
                {
                    // This is clamped to 1 so that a position reported past the duration does not
                    // push a slider beyond its end. A zero duration gives 0 and avoids dividing by
                    // zero.
                    return Math.Min(model.CurrentPosition.TotalSeconds / model.Duration.TotalSeconds, 1);
                }
                else
                {
                    return 0;
                }
            }

            [Dependencies("model.CurrentPosition")]
            set
            {
                // The value is a 0 to 1 fraction: 0.25 of a 600 second duration seeks to 150
                // seconds.
                model.CurrentPosition = TimeSpan.FromSeconds((value * model.Duration.TotalSeconds));
                // This is raised under the property's own name, in addition to the notifications
                // from model_CurrentPositionChanged when the model reports the move.
                NotifyChange("NormalizedPosition");
            }
        }

        /// <summary>
        /// Seconds as a double. Assigning seeks the model directly with no clamping; SkipBack and
        /// SkipForward do their own range limits before writing the model.
        /// </summary>
        [Dependencies("model.CurrentPosition")]
        public double Position
        {
            get { return model.CurrentPosition.TotalSeconds; }
            set
            {
                model.CurrentPosition = TimeSpan.FromSeconds(value);
                NotifyChange("Position");
            }
        }

        /// <summary>
        /// A separate model position from CurrentPosition. It is refreshed by the same
        /// position-changed notification.
        /// </summary>
        [Dependencies("model.PlayPosition")]
        public double PlayPosition { get { return model.PlayPosition.TotalSeconds; } }

        public double Duration { [Dependencies("model.Duration")] get { return model.Duration.TotalSeconds; } }

        /// <summary>
        /// Converts the seconds back so that bindings can format a time span. For example, 125.5
        /// seconds becomes 00:02:05.5.
        /// </summary>
        public TimeSpan DurationTimeSpan { [Dependencies("Duration")] get { return TimeSpan.FromSeconds(Duration); } }

        public bool IsAudioOnly { [Dependencies("model.IsAudioOnly")] get { return model.IsAudioOnly; } }

        /// <summary>
        /// Within this class, only HandleModelMediaOpened sets this flag.
        /// </summary>
        bool isVideoOnly;
        [Dependencies("isVideoOnly")]
        public bool IsVideoOnly
        {
            get { return isVideoOnly; }
            protected set
            {
                if (isVideoOnly != value)
                {
                    isVideoOnly = value;
                    NotifyChange("IsVideoOnly");
                }
            }
        }

        /// <summary>
        /// Raised by model_ClipEnded. The position and state handlers clear it once the position
        /// moves back from the end.
        /// </summary>
        bool isPresentationAtEnd;
        [Dependencies("isPresentationAtEnd")]
        public bool IsPresentationAtEnd
        {
            get { return isPresentationAtEnd; }
            protected set
            {
                if (isPresentationAtEnd != value)
                {
                    isPresentationAtEnd = value;
                    NotifyChange("IsPresentationAtEnd");
                }
            }
        }

        /// <summary>
        /// Toggled by ToggleClosedCaptions. It only gates display; the caption text keeps updating
        /// from the model either way.
        /// </summary>
        bool closedCaptionEnabled;
        [Dependencies("closedCaptionEnabled")]
        public bool ClosedCaptionEnabled
        {
            get { return closedCaptionEnabled; }
            set
            {
                if (closedCaptionEnabled != value)
                {
                    closedCaptionEnabled = value;
                    NotifyChange("ClosedCaptionEnabled");
                }
            }
        }

        /// <summary>
        /// Starts empty rather than null, so bound text shows nothing before the first caption
        /// arrives.
        /// </summary>
        string closedCaption = String.Empty;
        [Dependencies("closedCaption")]
        public string CurrentClosedCaption
        {
            get { return closedCaption; }
            set
            {
                // This check and the one in setCurrentClosedCaption both compare, so assigning the
                // same text never raises a notification.
                if (closedCaption != value)
                    setCurrentClosedCaption(value, false);
            }
        }

        [Dependencies("model.HasClosedCaption")]
        public bool HasClosedCaption { get { return model.HasClosedCaption; } }

        [Dependencies("model.Transcript")]
        public List<TranscriptEvent> Transcript { get { return model.Transcript; } }

        [Dependencies("model.CanSearchPresentationText")]
        public bool CanSearchPresentationText
        {
            get
            {
                // The model must support search and the view options must enable it. viewOptions
                // is read here without a null check.
                return model.CanSearchPresentationText && viewOptions.EnableSearch;
            }
        }

        /// <summary>
        /// The setter runs the value through resolveCurrentSlideUri, so the stored string can
        /// differ from what was assigned, for example a thumbnail URI or a special slide.
        /// </summary>
        [Dependencies("currentSlide, PlayStatus")]
        public string CurrentSlide
        {
            get { return currentSlide; }
            protected set
            {
                // The comparison uses the raw value before resolving, so assigning a value equal
                // to the stored, already resolved string skips the resolution.
                if (currentSlide != value)
                    setCurrentSlide(resolveCurrentSlideUri(value), false);
            }
        }

        /// <summary>
        /// CurrentSlideNumber is one-based, hence the minus one when indexing. A number of 0, or
        /// one above SlideCount, leaves the result null before the special-slide rules run.
        /// </summary>
        [Dependencies("model.CurrentSlideIndex, slides, currentSlide, PlayStatus")]
        public ISlide CurrentSlideModel
        {
            get
            {
                ISlide result = null;

                if (slides != null && CurrentSlideNumber > 0 && CurrentSlideNumber <= slides.Count)
                    result = slides[CurrentSlideNumber - 1];

                // This mirrors resolveCurrentSlideUri. With auto-resolve on, the waiting and ended
                // states replace the slide, and the default slide fills in when there is neither a
                // slide nor a special one.
                if (view.AutoResolveCurrentSlide && viewOptions != null)
                {
                    switch (PlayStatus)
                    {
                        case PresentationPlayStatus.OpenForLive:
                        case PresentationPlayStatus.ScheduledForLive:
                            result = MakeSpecialSlideFromOptionUrl(viewOptions.WaitingForPresentationSlide);
                            break;
                        case PresentationPlayStatus.LiveEnded:
                            result = MakeSpecialSlideFromOptionUrl(viewOptions.PresentationEndedSlide);
                            break;
                    }

                    // Only the default slide fills the gap here. When no default slide is
                    // configured either, the result stays null.
                    if (result == null)
                        result = MakeSpecialSlideFromOptionUrl(viewOptions.DefaultSlide);
                }

                return result;
            }
        }

        /// <summary>
        /// An empty or null option URL yields null, so the caller falls through to the next choice.
        /// </summary>
        ISlide MakeSpecialSlideFromOptionUrl(string url)
        {
            if (string.IsNullOrEmpty(url))
                return null;

            // A new Slide is built on each call, so every read of CurrentSlideModel that needs a
            // special slide returns a fresh object.
            return new Slide()
            {
                ImageUri = new Uri(url, UriKind.RelativeOrAbsolute),
                Title = strings.DefaultSlideTitle
            };
        }

        /// <summary>
        /// The thumbnail choice in resolveCurrentSlideUri depends on this size, so assigning it
        /// re-resolves the stored slide URI.
        /// </summary>
        [Dependencies("preferredSize")]
        public Size PreferredSlideSize
        {
            get { return preferredSlideSize; }
            set
            {
                // The new size must be stored before resolving, because resolveCurrentSlideUri
                // reads the field.
                preferredSlideSize = value;
                setCurrentSlide(resolveCurrentSlideUri(currentSlide), false);

                NotifyChange("PreferredSlideSize");
            }
        }

        /// <summary>
        /// One-based: a model index of 0 is slide 1, and a model index of -1 gives 0, which
        /// CurrentSlideModel and the slide commands treat as no slide.
        /// </summary>
        [Dependencies("model.CurrentSlideIndex, Position")]
        public int CurrentSlideNumber
        {
            get
            {
                return model.CurrentSlideIndex + 1;
            }
        }

        [Dependencies("CurrentSlideModel")]
        public string CurrentSlideTitle
        {
            get
            {
                return CurrentSlideModel != null ? CurrentSlideModel.Title : null;
            }
        }

        [Dependencies("CurrentSlideModel")]
        public string CurrentSlideContent
        {
            get
            {
                return CurrentSlideModel != null ? CurrentSlideModel.Content : null;
            }
        }

        /// <summary>
        /// A title of "Intro" with content "Agenda" gives "Intro - Agenda". Empty content gives
        /// just "Intro", and no current slide gives null.
        /// </summary>
        [Dependencies("CurrentSlideContent,CurrentSlideTitle")]
        public string CurrentSlideDescription
        {
            get
            {
                return string.IsNullOrEmpty(CurrentSlideContent) ? CurrentSlideTitle
                                                                 : string.Format("{0} - {1}", CurrentSlideTitle, CurrentSlideContent);
            }
        }


        /// <summary>
        /// Zero until the first slide update creates the collection.
        /// </summary>
        [Dependencies("slides")]
        public int SlideCount { get { return (slides == null) ? 0 : slides.Count; } }

        /// <summary>
        /// model_SlidesUpdated assigns a new collection each time. The setter notifies only when
        /// the instance differs.
        /// </summary>
        [Dependencies("slides")]
        public ObservableCollection<ISlide> Slides
        {
            get { return slides; }
            set
            {
                if (slides != value)
                {
                    slides = value;
                    NotifyChange("Slides");
                }
            }
        }

        [Dependencies("model.Chapters")]
        public bool HasChapters { get { return model.Chapters != null && model.Chapters.Count > 0; } }

        [Dependencies("model.Chapters")]
        public List<Chapter> Chapters { get { return model.Chapters; } }

        /// <summary>
        /// ToggleInformation flips this flag.
        /// </summary>
        bool showInfoPanel;
        [Dependencies("showInfoPanel")]
        public bool ShowInfoPanel
        {
            get { return showInfoPanel; }
            set
            {
                if (showInfoPanel != value)
                {
                    showInfoPanel = value;
                    NotifyChange("ShowInfoPanel");
                }
            }
        }

        /// <summary>
        /// The panel flags are independent of each other; nothing in this class closes one panel
        /// when another opens.
        /// </summary>
        bool showSlidesPanel;
        [Dependencies("showSlidesPanel")]
        public bool ShowSlidesPanel
        {
            get { return showSlidesPanel; }
            set
            {
                if (value != showSlidesPanel)
                {
                    showSlidesPanel = value;
                    NotifyChange("ShowSlidesPanel");
                }
            }
        }

        bool showChaptersPanel;
        [Dependencies("showChaptersPanel")]
        public bool ShowChaptersPanel
        {
            get { return showChaptersPanel; }
            set
            {
                if (value != showChaptersPanel)
                {
                    showChaptersPanel = value;
                    NotifyChange("ShowChaptersPanel");
                }
            }
        }

        bool showLinksPanel;
        [Dependencies("showLinksPanel")]
        public bool ShowLinksPanel
        {
            get { return showLinksPanel; }
            set
            {
                if (value != showLinksPanel)
                {
                    showLinksPanel = value;
                    NotifyChange("ShowLinksPanel");
                }
            }
        }

        InfoPanelTab currentInfoPanelTab;
        [Dependencies("currentInfoPanelTab")]
        public InfoPanelTab CurrentInfoPanelTab
        {
            get { return currentInfoPanelTab; }
            set
            {

                if (currentInfoPanelTab != value)
                {
                    currentInfoPanelTab = value;
                    NotifyChange("CurrentInfoPanelTab");
                }
            }
        }

        [Dependencies("mediaState, mediaStatePrevious")]
        public bool IsPlaying
        {
            // A buffering state counts as playing only when it follows playing, so a stall
            // mid-playback does not flip the play/pause toggle.
            get { return mediaState == MediaElementState.Playing || (mediaState == MediaElementState.Buffering && mediaStatePrevious == MediaElementState.Playing); }

            // TogglePlay assigns the negation of IsPlaying. So in a Buffering state that followed
            // Playing, the toggle pauses or stops rather than plays.
            set
            {
                // A live broadcast is stopped instead of paused when turned off.
                if (value)
                    model.Play();
                else if (IsReceivingLiveBroadcast)
                    model.Stop();
                else
                    model.Pause();
            }
        }

        /// <summary>
        /// Enables the button for the action it would perform next: pausing while playing, playing
        /// otherwise.
        /// </summary>
        public bool PlayPauseEnabled
        {
            [Dependencies("IsPlaying, CanPause, CanPlay")]
            get
            {
                return IsPlaying ? CanPause : CanPlay;
            }
        }

        /// <summary>
        /// Same pattern as PlayPauseEnabled, but stopping is the action while playing, which
        /// CanStop allows for live playback too.
        /// </summary>
        public bool PlayStopEnabled
        {
            [Dependencies("IsPlaying, CanStop, CanPlay")]
            get
            {
                return IsPlaying ? CanStop : CanPlay;
            }
        }

        /// <summary>
        /// These metadata properties read model.MetaData without a null check, so the model must
        /// have metadata before they are bound.
        /// </summary>
        [Dependencies("model.MetaData")]
        public string PresentationTitle { get { return model.MetaData.Title; } }

        [Dependencies("model.MetaData")]
        public string PresentationDescription { get { return model.MetaData.Description; } }

        [Dependencies("model.MetaData")]
        public List<Presenter> Presenters { get { return model.MetaData.Presenters; } }

        [Dependencies("model.MetaData")]
        public bool HasLinks { get { return model.MetaData.ExternalLinks != null && model.MetaData.ExternalLinks.Count > 0; } }

        [Dependencies("model.MetaData")]
        public List<ExternalLink> Links { get { return model.MetaData.ExternalLinks; } }

        [Dependencies("model.MetaData")]
        public DateTime RecordDateTime { get { return model.MetaData.RecordDateTime; } }

        [Dependencies("model.MetaData")]
        public string TimeZoneAbbreviation { get { return model.MetaData.TimeZoneAbbreviation; } }

        /// <summary>
        /// Passed to the model without clamping. The nudge commands keep it within 0 to 1.
        /// </summary>
        [Dependencies("model.Volume")]
        public double Volume
        {
            get { return model.Volume; }
            set
            {
                model.Volume = value;
                NotifyChange("Volume");
            }
        }

        /// <summary>
        /// ToggleMute changes only IsMuted and leaves model.Volume as it was, so unmuting brings
        /// back the previous level while this property reads 0 in between.
        /// </summary>
        [Dependencies("model.Volume, model.IsMuted")]
        public double EffectiveVolume
        {
            get { return IsMuted ? 0 : model.Volume; }

            // Values at or below 0.01 mute and zero the volume. Anything above unmutes, so nudging
            // up from mute starts at 0.1.
            set
            {
                const double epsilon = 0.01;
                if (value <= epsilon)
                {
                    IsMuted = true;
                    Volume = 0;
                }
                else
                {
                    IsMuted = false;
                    Volume = value;
                }

                // The name is raised even when the value did not change, because the setter always
                // writes both IsMuted and Volume.
                NotifyChange("EffectiveVolume");
            }
        }

        /// <summary>
        /// Forwarded straight to the model. The notification here covers bindings that do not
        /// listen to the model.
        /// </summary>
        [Dependencies("model.IsMuted")]
        public bool IsMuted
        {
            get { return model.IsMuted; }
            set
            {
                model.IsMuted = value;
                NotifyChange("IsMuted");
            }
        }

        [Dependencies("mediaState, PlayStatus")]
        public string MediaStateDescription
        {
            get
            {
                // A live stream paused at the source still plays locally, so it is described as
                // paused. A pause caused by a clip end gets its own text.
                if (this.mediaState == MediaElementState.Playing && this.PlayStatus == PresentationPlayStatus.LivePaused)
                    return strings.MediaStatePaused;
                else if (this.mediaState == MediaElementState.Paused && this.isPausedForClipEnd)
                    return strings.MediaStateClipEnded;

                // Any state not listed here yields an empty string, which
                // ShowMediaStateDescription treats as nothing to show.
                switch (this.mediaState)
                {
                    case MediaElementState.Opening:
                        return this.strings.MediaStateOpening;
                    case MediaElementState.Buffering:
                        return this.strings.MediaStateBuffering;
                    case MediaElementState.Playing:
                        return this.strings.MediaStatePlaying;
                    case MediaElementState.Stopped:
                        return this.strings.MediaStateStopped;
                    case MediaElementState.Paused:
                        return this.strings.MediaStatePaused;
                    case MediaElementState.Closed:
                        return this.strings.MediaStateClosed;
                }
                return string.Empty;
            }
        }

        [Dependencies("mediaState, MediaStateDescription")]
        public bool ShowMediaStateDescription
        {
            get
            {
                // treat paused at clip end and closed with an position of 0 as non-blocking
                if ((mediaState == MediaElementState.Paused || mediaState == MediaElementState.Closed) && Position == TimeSpan.Zero.Seconds)
                {
                    return false;
                }

                // Otherwise the text shows in every non-playing state that has a description. For
                // example, Buffering shows it and Playing never does.
                return mediaState != MediaElementState.Playing && MediaStateDescription != string.Empty;
            }
        }

        /// <summary>
        /// OnDemand and OpenForLive have no live text and give an empty string, as does any status
        /// not listed.
        /// </summary>
        [Dependencies("PlayStatus")]
        public string LivePlayStatusDescription
        {
            get
            {
                switch (this.PlayStatus)
                {
                    case PresentationPlayStatus.Live:
                        return this.strings.LivePlayStatusLive;
                    case PresentationPlayStatus.LiveEnded:
                        return this.strings.LivePlayStatusEnded;
                    case PresentationPlayStatus.LivePaused:
                        return this.strings.LivePlayStatusPaused;
                    case PresentationPlayStatus.ScheduledForLive:
                        return this.strings.LivePlayStatusWaiting;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Written by model_CurrentStateChanged from model.CurrentState.
        /// </summary>
        [Dependencies("mediaState")]
        public MediaElementState MediaState
        {
            get { return mediaState; }
            [Dependencies("mediaState, mediaStatePrevious")]
            protected set
            {
                if (mediaState != value)
                {
                    // The previous state is recorded only on a real change, which IsPlaying uses
                    // to read a Buffering state.
                    mediaStatePrevious = mediaState;
                    mediaState = value;
                    NotifyChange("MediaState");
                }
            }
        }

        /// <summary>
        /// The getter reads the application rather than a field, so the value reflects the
        /// application even when the command could not run.
        /// </summary>
        [Dependencies("FullScreen")]
        public bool IsFullScreen
        {
            get { return playerApp.UseFullScreenView; }
            set
            {
                // The command is chosen by the target value, and it runs only when full screen is
                // allowed.
                ICommand fullscreenCommand = (value) ? EnterFullScreen : ExitFullScreen;

                if (fullscreenCommand.CanExecute(null))
                    fullscreenCommand.Execute(null);

                // Raised even when the command did not execute, so bindings re-read the unchanged
                // application value. When playerApp_FullScreenViewChanged sets this, the command
                // runs with the value the application already has.
                NotifyChange("IsFullScreen");
            }
        }

        /// <summary>
        /// Re-read whenever IsFullScreen changes. ForumEnabled and SharingEnabled are both gated by
        /// it.
        /// </summary>
        [Dependencies("IsFullScreen")]
        public bool IsKeyboardInputAllowed { get { return playerApp.IsKeyboardInputAllowed; } }

        [Dependencies("model.PollingEnabled")]
        public bool PollingEnabled { get { return model.PollingEnabled; } }

        [Dependencies("model.ForumEnabled, IsKeyboardInputAllowed")]
        public bool ForumEnabled { get { return model.ForumEnabled && IsKeyboardInputAllowed; } }

        [Dependencies("model.SharingEnabled, IsKeyboardInputAllowed")]
        public bool SharingEnabled { get { return model.SharingEnabled && IsKeyboardInputAllowed; } }

        /// <summary>
        /// Help is offered only when the application has a help URI. OpenHelp checks the same
        /// condition again.
        /// </summary>
        [Dependencies("playerApp.HelpUri")]
        public bool HelpEnabled { get { return playerApp.HelpUri != null; } }

        /// <summary>
        /// Only Live and OnDemand allow a pop-out. LivePaused and the waiting and ended states turn
        /// it off.
        /// </summary>
        [Dependencies("strategy.CanPopOut, PlayStatus")]
        public bool PopOutEnabled
        {
            get
            {
                return playerApp.CanPopOut &&
                   (PlayStatus == PresentationPlayStatus.Live || PlayStatus == PresentationPlayStatus.OnDemand);
            }
        }

        #region Command State
        [Dependencies("mediaState, PlayStatus")]
        public bool CanSeek
        {
            // Seeking is on demand only, in a media state where the element accepts a position.
            get { return (mediaState == MediaElementState.Buffering || mediaState == MediaElementState.Paused || mediaState == MediaElementState.Playing) && PlayStatus == PresentationPlayStatus.OnDemand; }
        }

        /// <summary>
        /// At a NormalizedPosition of 0, skipping back is off; at 1, skipping forward is off.
        /// Because NormalizedPosition is clamped at 1, a position reported past the duration still
        /// turns forward off.
        /// </summary>
        [Dependencies("CanSeek, NormalizedPosition")]
        public bool CanSkipBack { get { return CanSeek && NormalizedPosition > 0; } }

        [Dependencies("CanSeek, NormalizedPosition")]
        public bool CanSkipForward { get { return CanSeek && NormalizedPosition < 1; } }

        /// <summary>
        /// With 12 slides, next is allowed up to slide 11 and previous from slide 2 on. A
        /// CurrentSlideNumber of 0 allows next but not previous.
        /// </summary>
        [Dependencies("CanSeek, CurrentSlideNumber, SlideCount")]
        public bool CanGoToNextSlide { get { return CanSeek && (CurrentSlideNumber < SlideCount); } }

        [Dependencies("CanSeek, CurrentSlideNumber, SlideCount")]
        public bool CanGoToPreviousSlide { get { return CanSeek && (CurrentSlideNumber > 1); } }

        /// <summary>
        /// Live playback cannot be paused here, only stopped, so pausing requires on-demand media.
        /// </summary>
        [Dependencies("mediaState, PlayStatus")]
        public bool CanPause { get { return mediaState == MediaElementState.Playing && PlayStatus == PresentationPlayStatus.OnDemand; } }

        /// <summary>
        /// Opening, buffering or already playing media cannot be started. Play needs Paused or
        /// Stopped media that IsMediaAvailableNow reports.
        /// </summary>
        [Dependencies("mediaState, IsMediaAvailableNow")]
        public bool CanPlay { get { return IsMediaAvailableNow && (mediaState == MediaElementState.Paused || mediaState == MediaElementState.Stopped); } }

        /// <summary>
        /// There is no play-status check, so stopping is allowed for live and on-demand playback
        /// alike.
        /// </summary>
        [Dependencies("mediaState")]
        public bool CanStop { get { return mediaState == MediaElementState.Playing; } }

        #endregion

        CommandResult submitPollAnswersResult;
        [Dependencies("submitPollAnswersResult")]
        public CommandResult SubmitPollAnswersResult
        {
            get { return submitPollAnswersResult; }
            set
            {
                if (value != submitPollAnswersResult)
                {
                    submitPollAnswersResult = value;
                    NotifyChange("SubmitPollAnswersResult");
                }
            }
        }

        /// <summary>
        /// Assigned by GetInvitationCompleted when a GetInvitation request finishes, whether it
        /// succeeded or failed.
        /// </summary>
        CommandResult<EmailMessage> getInvitationResult;
        [Dependencies("getInvitationResult")]
        public CommandResult<EmailMessage> GetInvitationResult
        {
            get { return getInvitationResult; }
            set
            {
                if (value != getInvitationResult)
                {
                    getInvitationResult = value;
                    NotifyChange("GetInvitationResult");
                }
            }
        }

        /// <summary>
        /// Assigned by SendInvitationCompleted with the outcome of each SendInvitation request.
        /// </summary>
        CommandResult sendInvitationResult;
        [Dependencies("sendInvitationResult")]
        public CommandResult SendInvitationResult
        {
            get { return sendInvitationResult; }
            set
            {
                if (value != sendInvitationResult)
                {
                    sendInvitationResult = value;
                    NotifyChange("SendInvitationResult");
                }
            }
        }

        /// <summary>
        /// Set by GetInitialInvitationCompleted, or forced to false when the initial invitation
        /// request throws InvalidOperationException. It stays false when sharing is disabled.
        /// </summary>
        bool useServerForSMTP;
        [Dependencies("useServerForSMTP")]
        public bool UseServerForSMTP { get { return useServerForSMTP; } }

        [Dependencies("playerApp.AllowFullScreen")]
        public bool FullScreenButtonEnabled { get { return playerApp.AllowFullScreen; } }

        /// <summary>
        /// Starts as SmoothStreamingTrackSummary.Empty, so readers see a value before the model
        /// reports one.
        /// </summary>
        SmoothStreamingTrackSummary smoothStreamingTrackSummary = SmoothStreamingTrackSummary.Empty;
        public SmoothStreamingTrackSummary SmoothStreamingTrackSummary
        {
            get { return smoothStreamingTrackSummary; }
            private set
            {
                if (value != smoothStreamingTrackSummary)
                {
                    smoothStreamingTrackSummary = value;
                    NotifyChange("SmoothStreamingTrackSummary");
                }
            }
        }

        /// <summary>
        /// The indicator shows only when there is more than one track; a single track gives false.
        /// </summary>
        [Dependencies("SmoothStreamingTrackSummary")]
        public bool ShowSmoothStreamingTrackIndicator { get { return smoothStreamingTrackSummary != null && SmoothStreamingTrackSummary.TrackCount > 1; } }

        #region Interactivity
        /// <summary>
        /// The page index belongs to the current partitions, which model_SlidesUpdated replaces
        /// with a new instance on each slide update.
        /// </summary>
        [Dependencies("slidePartitions")]
        public int PageIndex
        {
            get { return slidePartitions.PageIndex; }
            set
            {
                slidePartitions.PageIndex = value;
                NotifyChange("PageIndex");
            }
        }

        /// <summary>
        /// The stored value is read back from the partitions, so any adjustment they make to the
        /// requested count is kept here too.
        /// </summary>
        [Dependencies("slidePartitions, itemsPerPage")]
        public int MaxItemsPerPage
        {
            get { return itemsPerPage; }
            set
            {
                // The else branch is taken only before Initialize creates the first, empty
                // partitions.
                if (slidePartitions != null)
                {
                    slidePartitions.ItemsPerPage = value;
                    itemsPerPage = slidePartitions.ItemsPerPage;
                }
                else
                {
                    itemsPerPage = value;
                }

                NotifyChange("MaxItemsPerPage");
            }
        }

        [Dependencies("slidePartitions")]
        public int PageCount
        {
            get { return slidePartitions.PageCount; }
        }

        [Dependencies("slidePartitions")]
        public ObservableCollection<SlideItem> CurrentPage { get { return slidePartitions.CurrentPage; } }

        /// <summary>
        /// This property has no Dependencies attribute; model_PlaybackRateChanged raises its
        /// notification.
        /// </summary>
        public double PlaybackRate { get { return model.PlaybackRate; } set { model.PlaybackRate = value; } }

        /// <summary>
        /// Gates the three rate commands. Any status other than OnDemand forbids rate changes,
        /// whatever the model allows.
        /// </summary>
        [Dependencies("model.PlayStatus")]
        public bool MayAdjustPlaybackRate { get { return model.MayAdjustPlaybackRate && model.PlayStatus == PresentationPlayStatus.OnDemand; } }

        protected ITorrotecPlayer Model { get { return model; } }

        [Dependencies("slidePartitions")]
        protected SlidePartitions SlidePartitions
        {
            get { return slidePartitions; }
            set
            {
                slidePartitions = value;
                NotifyChange("SlidePartitions");
            }
        }
        #endregion
        #endregion

        #region Commands

        /// <summary>
        /// Built without a can-execute delegate. The IsPlaying setter decides whether the toggle
        /// plays, pauses or stops.
        /// </summary>
        public ICommand TogglePlay { get { return togglePlayCmd ?? (togglePlayCmd = new DelegateCommand(() => IsPlaying = !IsPlaying)); } }

        /// <summary>
        /// Seeks to the start time of the slide at the given index. Out-of-range indexes are
        /// clamped: with 5 slides, -1 becomes 0 and 7 becomes 4.
        /// </summary>
        protected void GoToSlideByIndex(int index)
        {
            // A null or empty slide list makes the call do nothing.
            if (Slides == null || Slides.Count < 1)
            {
                return;
            }

            int maxIndex = Slides.Count - 1;
            // The index is clamped to the slide range, so the next and previous commands cannot
            // step outside it.
            int safeIndex = Math.Min(Math.Max(index, 0), maxIndex);

            // Seeking happens only when the slide differs, which avoids a jump back to the start
            // of the current slide.
            if (safeIndex != Model.CurrentSlideIndex)
            {
                // The slide's Time is assigned as seconds, the unit Position uses.
                this.Position = Slides[safeIndex].Time;
            }
        }

        public ICommand GoToVisualState
        {
            get
            {
                return goToVisualState ??
                    (goToVisualState = new DelegateCommand(() => PlayerLog.Instance.Append(LogLevel.Debug, "Todo: implement Goto VisualState")));
            }
        }

        /// <summary>
        /// The command parameter carries the search term in and receives the response on
        /// completion.
        /// </summary>
        public ICommand GetSearchableText
        {
            get
            {
                return getSearchableText ?? (getSearchableText = new DelegateCommand<SearchPresentationTextParameters>(BeginGetSearchableText));
            }
        }

        /// <summary>
        /// The parameter object carries the question; BeginSendingQuestion writes the server's
        /// response back onto it.
        /// </summary>
        public ICommand SendQuestion
        {
            get
            {
                return sendQuestion ?? (sendQuestion = new DelegateCommand<SendQuestionParameters>(BeginSendingQuestion));
            }
        }

        /// <summary>
        /// The result arrives later in GetInvitationResult, not as a return value of the command.
        /// </summary>
        public ICommand GetInvitation
        {
            get
            {
                return getInvitation ?? (getInvitation = new DelegateCommand(BeginGettingInvitation));
            }
        }

        /// <summary>
        /// The message to send is the command parameter. The outcome lands in SendInvitationResult.
        /// </summary>
        public ICommand SendInvitation
        {
            get
            {
                return sendInvitation ?? (sendInvitation = new DelegateCommand<EmailMessage>(BeginSendingInvitation));
            }
        }

        /// <summary>
        /// Help and ShowPolls have no can-execute delegate. The methods they call check their URIs
        /// and do nothing when one is missing.
        /// </summary>
        public ICommand Help { get { return helpCmd ?? (helpCmd = new DelegateCommand(() => OpenHelp())); } }

        public ICommand ShowPolls { get { return showPollsCmd ?? (showPollsCmd = new DelegateCommand(() => OpenPolls())); } }

        /// <summary>
        /// Execution does nothing when the application cannot pop out. PopOutEnabled is the
        /// property that adds the play-status condition.
        /// </summary>
        public ICommand PopOut { get { return popOutCmd ?? (popOutCmd = new DelegateCommand(() => OpenPopOut())); } }

        public ICommand ToggleMute { get { return toggleMuteCmd ?? (toggleMuteCmd = new DelegateCommand(() => IsMuted = !IsMuted)); } }

        /// <summary>
        /// These nudges change the raw volume and leave the mute flag alone, so nudging while muted
        /// stays silent.
        /// </summary>
        public ICommand NudgeVolumeUp { get { return nudgeVolumeUpCmd ?? (nudgeVolumeUpCmd = new DelegateCommand(() => Volume = Math.Min(1.0, Volume + volumeNudgeAmount))); } }

        public ICommand NudgeVolumeDown { get { return nudgeVolumeDownCmd ?? (nudgeVolumeDownCmd = new DelegateCommand(() => Volume = Math.Max(0.0, Volume - volumeNudgeAmount))); } }

        public ICommand NudgeEffectiveVolumeUp
        {
            get
            {
                return nudgeEffectiveVolumeUpCmd ??
                    (nudgeEffectiveVolumeUpCmd = new DelegateCommand(() => EffectiveVolume = Math.Min(1.0, EffectiveVolume + volumeNudgeAmount)));
            }
        }

        /// <summary>
        /// From 0.1, a nudge down gives 0, which mutes and zeroes the volume. From 0.15 it gives
        /// about 0.05, which stays unmuted.
        /// </summary>
        public ICommand NudgeEffectiveVolumeDown
        {
            get
            {
                return nudgeEffectiveVolumeDownCmd ??
                    (nudgeEffectiveVolumeDownCmd = new DelegateCommand(() => EffectiveVolume = Math.Max(0.0, EffectiveVolume - volumeNudgeAmount)));
            }
        }

        DelegateCommand cyclePlaybackRateCmd;
        /// <summary>
        /// A rate outside the list moves to the next listed rate, so 1.25 becomes 1.5, while 2.5
        /// wraps to 0.5.
        /// </summary>
        public ICommand CyclePlaybackRate
        {
            get
            {
                return cyclePlaybackRateCmd ??
                    (cyclePlaybackRateCmd = new DelegateCommand(() => model.PlaybackRate = GetNextPlaybackRateInCycle(model.PlaybackRate),
                        () => MayAdjustPlaybackRate));
            }
        }

        DelegateCommand increasePlaybackRateCmd;
        /// <summary>
        /// From 2, or any higher rate, the rate stays where it is, since nothing in the list is
        /// greater.
        /// </summary>
        public ICommand IncreasePlaybackRate
        {
            get
            {
                return increasePlaybackRateCmd ??
                    (increasePlaybackRateCmd = new DelegateCommand(() => model.PlaybackRate = GetGreaterPlaybackRate(model.PlaybackRate),
                        () => MayAdjustPlaybackRate));
            }
        }

        DelegateCommand decreasePlaybackRateCmd;
        /// <summary>
        /// From 0.5 or lower the rate stays where it is. From 0.75 it drops to 0.5.
        /// </summary>
        public ICommand DecreasePlaybackRate
        {
            get
            {
                return decreasePlaybackRateCmd ??
                    (decreasePlaybackRateCmd = new DelegateCommand(() => model.PlaybackRate = GetLesserPlaybackRate(model.PlaybackRate),
                        () => MayAdjustPlaybackRate));
            }
        }

        DelegateCommand enterFullScreenCmd;
        /// <summary>
        /// Both full-screen commands are gated only by AllowFullScreen, not by the current state,
        /// so entering while already full screen sets the same value again.
        /// </summary>
        public ICommand EnterFullScreen
        {
            get
            {
                return enterFullScreenCmd ??
                    (enterFullScreenCmd = new DelegateCommand(() => playerApp.UseFullScreenView = true,
                        () => FullScreenButtonEnabled));
            }
        }

        DelegateCommand exitFullScreenCmd;
        public ICommand ExitFullScreen
        {
            get
            {
                return exitFullScreenCmd ??
                    (exitFullScreenCmd = new DelegateCommand(() => playerApp.UseFullScreenView = false,
                        () => FullScreenButtonEnabled));
            }
        }

        DelegateCommand playCmd;
        public ICommand Play { get { return playCmd ?? (playCmd = new DelegateCommand(() => model.Play(), () => CanPlay)); } }

        DelegateCommand playFullScreenCmd;
        /// <summary>
        /// Sets IsFullScreen first, then plays. If full screen is not allowed, the IsFullScreen
        /// setter skips its command and playback still starts.
        /// </summary>
        public ICommand PlayFullScreen
        {
            get
            {
                return playFullScreenCmd ??
                    (playFullScreenCmd = new DelegateCommand(() => { IsFullScreen = true; model.Play(); }, () => CanPlay && !IsFullScreen));
            }
        }

        DelegateCommand pauseCmd;
        public ICommand Pause { get { return pauseCmd ?? (pauseCmd = new DelegateCommand(() => model.Pause(), () => CanPause)); } }

        DelegateCommand stopCmd;
        public ICommand Stop { get { return stopCmd ?? (stopCmd = new DelegateCommand(() => model.Stop(), () => CanStop)); } }

        DelegateCommand skipBackCmd;
        /// <summary>
        /// Clamped at 0, so from 2 seconds the position goes to 0, not -1.
        /// </summary>
        public ICommand SkipBack
        {
            get
            {
                return skipBackCmd ??
                    (skipBackCmd = new DelegateCommand(() => model.CurrentPosition = TimeSpan.FromSeconds(Math.Max(0, model.CurrentPosition.TotalSeconds - skipBackAmount)), () => CanSkipBack));
            }
        }

        DelegateCommand skipForwardCmd;
        /// <summary>
        /// Clamped at the duration, so with 600 seconds the position goes from 595 to 600, not 605.
        /// </summary>
        public ICommand SkipForward
        {
            get
            {
                return skipForwardCmd ??
                    (skipForwardCmd = new DelegateCommand(() => model.CurrentPosition = TimeSpan.FromSeconds(Math.Min(model.Duration.TotalSeconds, model.CurrentPosition.TotalSeconds + skipAmount)), () => CanSkipForward));
            }
        }

        DelegateCommand goToNextSlide;
        /// <summary>
        /// The step starts from the model's zero-based index rather than CurrentSlideNumber, and
        /// GoToSlideByIndex clamps the target.
        /// </summary>
        public ICommand GoToNextSlide { get { return goToNextSlide ?? (goToNextSlide = new DelegateCommand(() => GoToSlideByIndex(Model.CurrentSlideIndex + 1), () => CanGoToNextSlide)); } }

        DelegateCommand goToPreviousSlide;
        public ICommand GoToPreviousSlide { get { return goToPreviousSlide ?? (goToPreviousSlide = new DelegateCommand(() => GoToSlideByIndex(Model.CurrentSlideIndex - 1), () => CanGoToPreviousSlide)); } }

        DelegateCommand<double> seek;
        /// <summary>
        /// The parameter is an absolute position in seconds, not a fraction like
        /// NormalizedPosition.
        /// </summary>
        public ICommand Seek { get { return seek ?? (seek = new DelegateCommand<double>(position => Position = position, position => CanSeek)); } }

        DelegateCommand viewLinks;
        public ICommand ViewLinks
        {
            get
            {
                return viewLinks ?? (viewLinks = new DelegateCommand(() => PlayerLog.Instance.Append(LogLevel.Debug, "Todo: implement View Links"),
                    () => model.MetaData.ExternalLinks != null && model.MetaData.ExternalLinks.Count > 0));
            }
        }

        DelegateCommand toggleClosedCaptionsCmd;
        /// <summary>
        /// Available only when the model reports captions.
        /// </summary>
        public ICommand ToggleClosedCaptions { get { return toggleClosedCaptionsCmd ?? (toggleClosedCaptionsCmd = new DelegateCommand(() => ClosedCaptionEnabled = !ClosedCaptionEnabled, () => HasClosedCaption)); } }

        DelegateCommand toggleInformationCmd;
        public ICommand ToggleInformation { get { return toggleInformationCmd ?? (toggleInformationCmd = new DelegateCommand(() => ShowInfoPanel = !ShowInfoPanel)); } }

        DelegateCommand useScreenReaderView;
        public ICommand UseScreenReaderView { get { return useScreenReaderView ?? (useScreenReaderView = new DelegateCommand(() => playerApp.OnUseScreenReaderViewChanged())); } }
        #endregion

        void OpenPopOut()
        {
            if (playerApp.CanPopOut)
            {
                var autoStartMedia = false;
                // Playback here is halted before the pop-out opens. When it was playing, the
                // pop-out is asked to auto-start, so playback carries on in the new window instead
                // of in both.
                if (MediaState == MediaElementState.Playing)
                {
                    // On demand the media is paused. Live media is stopped instead, since CanPause
                    // is false for live playback.
                    if (PlayStatus == PresentationPlayStatus.OnDemand && CanPause)
                        Pause.Execute(null);
                    else if (IsReceivingLiveBroadcast && CanStop)
                        Stop.Execute(null);
                    // autoStartMedia is set even if neither command was able to run.
                    autoStartMedia = true;
                }

                // Determine the URI we will base our pop out client on
                var isPopOutUriAvailable = playerApp.PopOutUri != null;
                // Without a configured pop-out URI, the current page's address and its query
                // string serve as the base.
                var baseUri = (isPopOutUriAvailable)
                                  ? playerApp.PopOutUri
                                  : HtmlPage.Document.DocumentUri;

                // Get the querystring from that URI
                var webQueryStringDictionary = (isPopOutUriAvailable)
                                  ? HttpExtensions.ParseQueryString(playerApp.PopOutUri.Query)
                                  : HtmlPage.Document.QueryString;

                // Get the querystring into the SilverlightUrlRequest object
                var silverlightUrlRequest = new SilverlightUrlRequest();
                // Fields assigned after this call replace whatever the query string supplied for
                // them.
                WebArgumentFactory.GetValues(webQueryStringDictionary, silverlightUrlRequest);

                // Set some reasonable player defaults
                silverlightUrlRequest.AutoStart = autoStartMedia;
                // PlayFrom is in milliseconds: a position of 12.345 seconds becomes 12345.
                silverlightUrlRequest.PlayFrom = (int)(Position * 1000);
                silverlightUrlRequest.PopOut = true;
                // The duration is -1 unless a clip limits playback (see CalculatePopoutDuration).
                silverlightUrlRequest.Duration = CalculatePopoutDuration();

                // Let's reconstruct the querystring
                var queryStringArgument = WebArgumentFactory.GenerateWebRequestArgumentList(silverlightUrlRequest);

                // Reconstruct the uri for the pop out player
                var queryStartIndex = baseUri.OriginalString.IndexOf(baseUri.Query) == 0
                                          ? baseUri.OriginalString.Length
                                          : baseUri.OriginalString.IndexOf(baseUri.Query);
                // queryStartIndex is where the old query begins. For an address ending in "?a=1",
                // everything from the question mark is dropped and the new arguments follow a
                // fresh "?". An empty Query gives IndexOf 0, so the whole string is kept.
                var popOutPlayerUri = new Uri(string.Format("{0}?{1}",
                                                              baseUri.OriginalString.Substring(0, queryStartIndex),
                                                              queryStringArgument));

                // popoutFrameName stays the same for every launch from this instance.
                PopupHelper.LaunchPopUp(popOutPlayerUri, popoutFrameName, 800, 600);
                // Raised only on the path where the application allows a pop-out.
                RaiseEvent(PopOutLaunched);
            }
        }

        /// <summary>
        /// Returns the milliseconds left until the enabled clip's end, or -1 when there is no
        /// enabled clip, the position is at or past the clip end, or the value does not fit in an
        /// int. For example, a clip end of 90 seconds at position 30.5 gives 59500.
        /// </summary>
        int CalculatePopoutDuration()
        {
            int popoutTimeMs = -1;

            if (this.model != null
                && this.model.Clip != null
                && this.model.Clip.IsEnabled)
            {
                double remainderSeconds = this.model.Clip.EndPosition.TotalSeconds - this.Position;
                if (remainderSeconds > 0)
                {
                    try
                    {
                        // Convert.ToInt32 rounds to the nearest integer, and overflow leaves the
                        // -1 result in place.
                        popoutTimeMs = Convert.ToInt32(remainderSeconds * 1000);
                    }
                    catch (OverflowException)
                    {
                    }
                }
            }

            return popoutTimeMs;
        }

        /// <summary>
        /// The fixed window name "torrotechelp" is passed for every help launch.
        /// </summary>
        void OpenHelp()
        {
            if (playerApp.HelpUri != null)
            {
                PopupHelper.LaunchPopUp(playerApp.HelpUri, "torrotechelp", 800, 600);
            }
        }

        /// <summary>
        /// Both conditions must hold: polling enabled on the model and a polls URI on the
        /// application.
        /// </summary>
        void OpenPolls()
        {
            if (PollingEnabled && playerApp.PollsUri != null)
            {
                PopupHelper.LaunchPopUp(playerApp.PollsUri, "Polls", 600, 450, true, false);
            }
        }

        void BeginGettingInvitation()
        {
            // Unlike the call in Initialize, this one is not wrapped in a try, so an
            // InvalidOperationException propagates to whoever executed the command.
            playerApp.GetInvite(GetInvitationCompleted);
        }

        /// <summary>
        /// Stores the whole result, success or failure, for the view to inspect.
        /// </summary>
        void GetInvitationCompleted(CommandResult<EmailMessage> result)
        {
            GetInvitationResult = result;
        }

        void GetInitialInvitationCompleted(CommandResult<EmailMessage> result)
        {
            // A failed or missing result leaves UseServerForSMTP false.
            if (result != null && result.Success)
            {
                // ReturnValue is read only after Success is confirmed.
                useServerForSMTP = result.ReturnValue.UseServerForSMTP;
                // The lower-case field name is what the Dependencies attribute on UseServerForSMTP
                // lists.
                NotifyChange("useServerForSMTP");
            }
        }

        void BeginSendingInvitation(EmailMessage invitation)
        {
            // SendInvitationCompleted receives the outcome once the application finishes the
            // request.
            playerApp.SendInvite(invitation, SendInvitationCompleted);
        }

        void SendInvitationCompleted(CommandResult result)
        {
            SendInvitationResult = result;
        }

        void BeginSendingQuestion(SendQuestionParameters param)
        {
            // The response is written back onto the parameter object that the caller passed in.
            playerApp.SendQuestion(param.Question, response => SendQuestionCompleted(response, param));
        }

        void SendQuestionCompleted(SendQuestionResponse response, SendQuestionParameters param)
        {
            param.Response = response;
        }

        void BeginGetSearchableText(SearchPresentationTextParameters param)
        {
            // As with questions, the response is stored on the caller's parameter object rather
            // than on this view model.
            playerApp.GetSearchableText(param.SearchTerm, response => GetSearchableTextCompleted(response, param));
        }

        void GetSearchableTextCompleted(SearchPresentationTextResponse response, SearchPresentationTextParameters param)
        {
            param.Response = response;
        }

        /// <summary>
        /// Switch view after the model has been initialized.
        /// </summary>
        public void SwitchView(IPlayerView view)
        {
            // The old view is replaced; no handlers are detached from it here.
            this.view = view;

            // The new view gets the video only when media has already opened; otherwise
            // HandleModelMediaOpened supplies it later.
            if (mediaElementEventArgs != null && modelMediaOpenedHandled)
            {
                this.view.SetVideo(mediaElementEventArgs.VideoBrush);
                // Forcing the update re-sends the slide and caption, so the new view's bindings
                // receive them even when the values did not change.
                updateCurrentProperties(true);
            }
        }

        #region Events
        /// <summary>
        /// Raised from model_MediaElementCreated with the model's own event args.
        /// </summary>
        public event EventHandler<MediaElementEventArgs> MediaAttached;

        /// <summary>
        /// Raised from HandleModelMediaOpened, which guards against running twice.
        /// </summary>
        public event EventHandler MediaOpened;

        public event EventHandler PopOutLaunched;

        #endregion

        #region Implementation

        protected PlayerViewOptions ViewOptions { get { return viewOptions; } }

        /// <summary>
        /// Called for every PropertyChanged on this view model, through the delegate attached in
        /// Initialize.
        /// </summary>
        protected virtual void HandlePropertyChanged(string propertyName) { }

        /// <summary>
        /// Get the playback rate from the requested list of rates which represents the next greater rate than the current rate.  
        /// Will return the current rate if its the greatest on the list.
        /// </summary>
        double GetGreaterPlaybackRate(double currentRate)
        {
            for (int i = 0; i < playbackRates.Count - 1; i++)//skip last as there is nothing greater than it
            {
                double playbackRate = playbackRates[i];
                if (playbackRate > currentRate)
                {
                    return playbackRate;
                }
            }
            // Reached when no earlier entry is greater. 1 gives 1.5 from the loop, 1.5 falls
            // through and Max gives 2, and 3 stays 3.
            return Math.Max(currentRate, playbackRates[playbackRates.Count - 1]);
        }

        /// <summary>
        /// Get the playback rate from the requested list of rates which represents the next lesser rate than the current rate.  
        /// Will return the current rate if its the lower on the list.
        /// </summary>
        double GetLesserPlaybackRate(double currentRate)
        {
            for (int i = playbackRates.Count - 1; i > 0; i--)//skip first as there is nothing lesser than it
            {
                double playbackRate = playbackRates[i];
                if (playbackRate < currentRate)
                {
                    return playbackRate;
                }
            }
            // Reached when no later entry is smaller. 1.5 gives 1 from the loop, 0.75 falls
            // through and Min gives 0.5, and 0.25 stays 0.25.
            return Math.Min(currentRate, playbackRates[0]);
        }

        /// <summary>
        /// This wraps around to the lowest rate once no greater rate exists: 0.5 to 1 to 1.5 to 2,
        /// then back to 0.5.
        /// </summary>
        double GetNextPlaybackRateInCycle(double currentRate)
        {
            // For a rate at or above the top entry, GetGreaterPlaybackRate returns the rate
            // itself, which the check below catches.
            double nextRate = GetGreaterPlaybackRate(currentRate);
            if (nextRate <= currentRate)//Next rate was the same as current rate or was lesser  return the lowest playback rate.
            {
                nextRate = playbackRates[0];
            }
            return nextRate;
        }

        void model_ClipEnded(object sender, EventArgs e)
        {
            // This marks the end so that MediaStateDescription reports the clip end while paused.
            isPausedForClipEnd = true;
            // This handler does not refresh the slide itself, so resolveCurrentSlideUri shows the
            // ended slide at the next slide refresh from a position or play-status event.
            IsPresentationAtEnd = true;
        }

        string resolveCurrentSlideUri(string slideUri)
        {
            // An empty or null string becomes a null Uri, which starts resolution from an empty
            // string.
            return resolveCurrentSlideUri(String.IsNullOrEmpty(slideUri) ? null : new Uri(slideUri, UriKind.RelativeOrAbsolute));
        }

        /// <summary>
        /// The slide URI is resolved in three steps. First, with a positive preferred size and a
        /// current slide, a sized thumbnail URI is substituted. Then, when the view auto-resolves,
        /// live waiting and ended states and the end of an on-demand presentation override it with
        /// the configured special slides. Finally, the default slide fills any empty result. The
        /// method never returns null.
        /// </summary>
        string resolveCurrentSlideUri(Uri uri)
        {
            string resolvedSlideUri = uri == null ? string.Empty : uri.ToString();
            if (!string.IsNullOrEmpty(resolvedSlideUri) && preferredSlideSize.Width > 0 && preferredSlideSize.Height > 0 && model.CurrentSlideIndex >= 0)
            {
                // This indexes slides by the model's current slide index without checking the
                // upper bound, so slides must be in step with the model.
                resolvedSlideUri = slides[model.CurrentSlideIndex].CacheFriendlyThumbnailUri(preferredSlideSize.Height, viewOptions.SlideAspect).ToString();
            }

            // Without auto-resolve, the method returns the URI or thumbnail as it is, or an empty
            // string.
            if (view.AutoResolveCurrentSlide && viewOptions != null)
            {
                switch (PlayStatus)
                {
                    case PresentationPlayStatus.OpenForLive:
                    case PresentationPlayStatus.ScheduledForLive:
                        resolvedSlideUri = viewOptions.WaitingForPresentationSlide;
                        break;
                    case PresentationPlayStatus.LiveEnded:
                        resolvedSlideUri = viewOptions.PresentationEndedSlide;
                        break;
                    case PresentationPlayStatus.OnDemand:
                        // On demand, the ended slide replaces the current one only while
                        // IsPresentationAtEnd holds; otherwise the slide URI is kept.
                        if (IsPresentationAtEnd)
                            resolvedSlideUri = viewOptions.PresentationEndedSlide;
                        break;
                }
                if (string.IsNullOrEmpty(resolvedSlideUri))
                    resolvedSlideUri = viewOptions.DefaultSlide;
            }

            // An unset ended or default slide can leave null at this point, hence the final
            // fallback to an empty string.
            return resolvedSlideUri ?? string.Empty;
        }

        /// <summary>
        /// Guards modelMediaOpenedHandled in HandleModelMediaOpened.
        /// </summary>
        object syncHandle = new Object();
        /// <summary>
        /// Also read by SwitchView to decide whether a new view can receive the video yet.
        /// </summary>
        bool modelMediaOpenedHandled = false;

        void setCurrentClosedCaption(string caption, bool forceUpdate)
        {
            if (closedCaption != caption || forceUpdate)
            {
                closedCaption = caption;
                NotifyChange("CurrentClosedCaption");
            }
        }

        /// <summary>
        /// The parameter shadows the field, so this.currentSlide is the stored value and
        /// currentSlide is the new one.
        /// </summary>
        void setCurrentSlide(string currentSlide, bool forceUpdate)
        {
            if (this.currentSlide != currentSlide || forceUpdate)
            {
                this.currentSlide = currentSlide;
                NotifyChange("CurrentSlide");
            }
        }

        /// <summary>
        /// Refreshes both values from the model, resolving the slide URI on the way. Called on
        /// position, play-status and slide updates, and with forceUpdate from Initialize and
        /// SwitchView.
        /// </summary>
        void updateCurrentProperties(bool forceUpdate)
        {
            setCurrentSlide(resolveCurrentSlideUri(model.CurrentSlide), forceUpdate);
            setCurrentClosedCaption(model.CurrentClosedCaption, forceUpdate);
        }

        void model_CurrentStateChanged(object sender, EventArgs e)
        {
            if (model != null)
            {
                // Setting MediaState records the previous state before the flags below are
                // checked.
                MediaState = model.CurrentState;
                PlayerLog.Instance.Append(LogLevel.Informational, "Media State Changed: " + model.CurrentState.ToString());
                // The clip-end flag lasts only while the media stays paused; any other state
                // clears it.
                if (isPausedForClipEnd && mediaState != MediaElementState.Paused)
                {
                    isPausedForClipEnd = false;
                }

                // update whether the presentation is at the end
                if (IsPresentationAtEnd && Position > 0)
                {
                    // Inside the final 0.2 seconds the end marker is kept, so a state change that
                    // settles a little short of the duration does not clear it. With a 600 second
                    // duration, a position of 599.9 keeps IsPresentationAtEnd true, while 599.7
                    // clears it.
                    var resetEndOfMediaMarker = Position < (model.Duration.TotalSeconds - endOfPresentationWiggleTime);
                    // The end marker is only ever cleared here, never set; model_ClipEnded is what
                    // sets it.
                    if (resetEndOfMediaMarker)
                        IsPresentationAtEnd = false;
                }
            }
        }

        void playerApp_FullScreenViewChanged(object sender, EventArgs e)
        {
            // This keeps IsFullScreen in step with changes made outside this view model.
            if (playerApp != null)
            {
                // Assigning IsFullScreen runs the matching full-screen command again with the
                // application's current value.
                IsFullScreen = playerApp.UseFullScreenView;
            }
        }

        void model_CurrentPositionChanged(object sender, EventArgs e)
        {
            // Handle when the position is reverted for the player
            if (IsPresentationAtEnd && Position > 0)
            {
                // A position change has no wiggle margin: any position below the full duration
                // clears the end marker, so a seek back by even a fraction of a second makes the
                // player leave its "at end" state.
                var resetEndOfMediaMarker = Position < model.Duration.TotalSeconds;
                // A position of 0 skips this check entirely, so the marker survives a reset to the
                // start until another change moves the position.
                if (resetEndOfMediaMarker)
                    IsPresentationAtEnd = false;
            }

            // The slide and caption follow the position, so they are refreshed on every position
            // change.
            updateCurrentProperties(false);
            // These are the source names that NormalizedPosition, Position, PlayPosition and
            // Duration list in their Dependencies attributes.
            NotifyChange("model.Duration, model.CurrentPosition, model.PlayPosition");
        }

        void model_MediaOpened(object sender, EventArgs e)
        {
            HandleModelMediaOpened();
        }

        void HandleModelMediaOpened()
        {
            // Media-opened handling runs once only. It can be reached both from Initialize (when
            // the model already opened its media) and from the MediaOpened event, and the flag
            // makes the second arrival a no-op.
            lock (syncHandle)
            {
                if (!modelMediaOpenedHandled)
                {
                    modelMediaOpenedHandled = true;
                    // The video brush comes from the event args that model_MediaElementCreated
                    // stored; a model that created its element before this view model has none.
                    if (mediaElementEventArgs != null)
                        view.SetVideo(mediaElementEventArgs.VideoBrush);
                    // On demand, a presentation counts as video-only when it has no slides. Live,
                    // it is video-only when the model reports no slide content. The flag is only
                    // ever raised here, never cleared.
                    if (slides.Count == 0 && PlayStatus == PresentationPlayStatus.OnDemand
                        || !model.HasSlideContent && PlayStatus != PresentationPlayStatus.OnDemand)
                        IsVideoOnly = true;
                    // Position and Duration are announced again together with IsAudioOnly now that
                    // the media is open.
                    NotifyChange("Duration, Position, IsAudioOnly");
                    // Raised inside the lock, so MediaOpened handlers run while syncHandle is
                    // held.
                    RaiseEvent(MediaOpened);
                }
            }
        }

        void model_PlayStatusChanged(object sender, EventArgs e)
        {
            PlayerLog.Instance.Append(LogLevel.Informational, "Play State Changed: " + PlayStatus.ToString());
            // Play status drives the special slides, so the slide URI is resolved again before
            // PlayStatus is announced.
            updateCurrentProperties(false);
            NotifyChange("PlayStatus");
        }

        void model_MediaElementCreated(object sender, MediaElementEventArgs e)
        {
            // The args are stored before the event is raised, so SwitchView and
            // HandleModelMediaOpened can use the brush later.
            mediaElementEventArgs = e;
            RaiseEvent(MediaAttached, e);
        }

        void model_Loaded(object sender, EventArgs e)
        {
            // Loading is treated as a slide update so that the slide collections exist before the
            // media opens.
            model_SlidesUpdated(this, EventArgs.Empty);
        }

        void model_SlidesUpdated(object sender, EventArgs e)
        {
            // A fresh collection is built and assigned so that bindings see a new Slides instance.
            // A null model list gives an empty collection.
            var observableCollection = new ObservableCollection<ISlide>();
            // A null list from the model gives an empty collection rather than a null one.
            var modelSlides = model.Slides;
            if (modelSlides != null)
            {
                foreach (var slide in modelSlides)
                {
                    observableCollection.Add(slide);
                }
            }

            // Slides must be assigned before updateCurrentProperties, because
            // resolveCurrentSlideUri indexes the slides for thumbnails.
            this.Slides = observableCollection;
            updateCurrentProperties(false);
            NotifyChange("slides, model.Duration");

            // The partitions are rebuilt each time the slides update. The handler is attached to
            // the new instance, and the old one keeps its own subscription.
            this.SlidePartitions = new SlidePartitions(
                model.Slides,
                MaxItemsPerPage,
                new SlidePartitions.StackingParams(2, 25, 10));
            // model.Slides, not the copied collection, was given to the partitions. This handler
            // forwards their page changes as a CurrentPage notification.
            this.SlidePartitions.CurrentPageChanged += slidePartitions_CurrentPageChanged;
        }

        void slidePartitions_CurrentPageChanged(object sender, EventArgs e)
        {
            NotifyChange("CurrentPage");
        }

        void model_CurrentSlideChanged(object sender, EventArgs e)
        {
            // Only the slide number is announced here. The resolved slide URI changes through the
            // position and play-status handlers instead.
            NotifyChange("CurrentSlideNumber");
        }

        void model_PlaybackRateChanged(object sender, EventArgs e)
        {
            NotifyChange("PlaybackRate");
        }

        void model_MayAdjustPlaybackRateChanged(object sender, EventArgs e)
        {
            // MayAdjustPlaybackRate also depends on PlayStatus, which its Dependencies attribute
            // covers; this handler covers the model's own flag.
            NotifyChange("MayAdjustPlaybackRate");
        }
        #endregion
    }
}
