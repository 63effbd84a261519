/*
 * Plays one presentation described by a Manifest through a media element adapter, either on demand
 * or live, and exposes its position, duration, slides, captions and play status. Initialize picks
 * the playable streams and creates the adapter. It then sets the source and starts the timers in
 * AsyncLoad, or polls the live status until a broadcast begins. A 100 ms timer tracks position,
 * updates slides and captions, detects live pauses and the live end, and enforces the clip end,
 * while a 200 ms timer applies seeks queued through MediaElementPosition. Adapter events drive
 * failure handling, reconnection, view reporting and the ping and inactivity timers, and
 * syncHandle is locked around changes to the queued seek and the tick count since the last seek.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using Microsoft.Web.Media.SmoothStreaming;
using ValvaVel.Silverlight.Core;
using Timer = ValvaVel.Silverlight.Core.Timer;
using ITimer = ValvaVel.Silverlight.Core.ITimer;

namespace ValvaVel.Torrotec.SilverlightPlayer.Core
{
    /// <summary>
    /// Provides general playback control, a standard Position and Duration interface, and Catalog Metadata.
    /// The implementation of this class (TorrotecPlayer) is NOT specific to Torrotec. The core SilverlightPlayer should not 
    /// need to change to support alternate REST API endpoints. Any Torrotec-specific REST functionality
    /// should be encapsulated in the appropriate Manifest class (see Factory/ItemLoader.LoadManifest*, Factory/TorrotecPlayerContext.CreateManifestReader)
    /// </summary>
    public class TorrotecPlayer : ITorrotecPlayer
    {
        /// <summary>
        /// Poll interval in seconds while a live presentation is only scheduled; Initialize uses it
        /// for ScheduledForLive and the 5 s value below for any other waiting status.
        /// </summary>
        private const double ScheduledPlayStatusCheckInterval = 15;
        private const double OpenedPlayStatusCheckInterval = 5;
        /// <summary>
        /// Seconds between state reports to the server during on-demand playback; live playback
        /// uses the shorter live event interval below instead.
        /// </summary>
        private const double PingServerInterval = 30;
        private const double PollLiveEventInterval = 10;
        /// <summary>
        /// Upper limits on retries when a live stream fails before it ever opened; smooth streaming
        /// sources get 15 attempts and other sources 5, each spaced by liveMediaOpenReconnectDelay.
        /// </summary>
        private const int maxLiveSSReconnects = 15;
        private const int maxLiveReconnects = 5;

        private Strings strings = new Strings();
        private object syncHandle = new object();
        private IMediaElementAdapter mediaElement;
        private Manifest manifest;
        private ITimer timer;
        private ITimer seekTimer;
        private ITimer pingServerTimer;
        private ITimer inactivityTimer;
        private Timer pollLiveStartTimer;
        private List<ISlide> slides;
        private Uri currentSlide;
        private TimeSpan currentPosition = TimeSpan.Zero;
        /// <summary>
        /// MaxValue differs from any real position, so the first timer tick always sees a change
        /// and refreshes slides, captions and listeners.
        /// </summary>
        private TimeSpan lastPosition = TimeSpan.MaxValue;
        /// <summary>
        /// MaxValue marks "no seek queued"; QueuedSeek stores a real position here and
        /// PerformPendingQueuedSeek puts it back to MaxValue after applying it.
        /// </summary>
        private TimeSpan queuedSeekPosition = TimeSpan.MaxValue;
        private TimeSpan lastSeekPosition = TimeSpan.Zero;
        /// <summary>
        /// Counts position-timer ticks since the last seek; starting at int.MaxValue makes the
        /// on-demand tick treat playback as long past any seek.
        /// </summary>
        private long ticksSinceLastSeek = int.MaxValue;
        private bool connected;
        private bool wasMediaOpened;
        private bool isAudioOnly;
        private bool currentlyPaused;
        private bool inactivityExceeded;
        /// <summary>
        /// Position in milliseconds at which the current viewing span began, or null when no span
        /// is open; LogPlaybackStart opens a span and LogMediaPlayback closes it.
        /// </summary>
        private double? lastStartTime;
        private int videoStreamIndex;
        private LivePlayStalledDetector livePlayStalledDetector;
        private Action<Action<PresentationStatus>> getLiveStatus;
        private Action<int, int, Action<List<TimelineEvent>>> getLiveEvents;
        private Action<string> reportErrorMessage;
        private Action<Action> reportState;
        private Action<int, int, Action> reportMediaView;
        /// <summary>
        /// Highest live event time seen so far, in milliseconds; each getLiveEvents request starts
        /// from it, so events already received are not requested again from an earlier point.
        /// </summary>
        private int lastLiveEventTime;
        /// <summary>
        /// Live end time from a PresentationEnd event; TimeSpan.Zero means no end has been
        /// announced, which IsPresentationEndPending and the timer tick rely on.
        /// </summary>
        private TimeSpan liveEndTime;
        private bool hasPerformedEndPresentation;
        private List<string> compatibleStreams;
        private int mediaFailCount;
        private bool willAttemptLiveMediaOpenReconnect;
        private int liveMediaOpenReconnectionAttempts;
        private readonly TimeSpan liveMediaOpenReconnectDelay = TimeSpan.FromSeconds(2);
        private TimeSpan maxMediaElementPosition = TimeSpan.Zero;
        private int currentSlideIndex = -1;
        private string currentClosedCaption = string.Empty;
        private bool interactivityEnabled = true;
        /// <summary>
        /// Live slide events wait here until playback reaches their time, and UpdateSlides then
        /// moves them into the manifest.
        /// </summary>
        private Queue<TimelineEvent> LiveSlideQueue = new Queue<TimelineEvent>();
        /// <summary>
        /// PauseStart and PauseEnd events in the order received; IsLivePaused binary searches this
        /// list, so it assumes they arrive in ascending time order.
        /// </summary>
        private List<TimelineEvent> LivePauseEvents = new List<TimelineEvent>();
        /// <summary>
        /// Only manifest streams with one of these MIME types become candidates in
        /// compatibleStreams; streams of any other type are never handed to the adapter.
        /// </summary>
        private static readonly List<string> compatibleMediaMimeTypes = new List<string>()
                    {
                        "video/x-ms-wmv",
                        "video/mp4",
                        "video/x-mp4-fragmented",
                        "audio/mpeg"
                    };

        private SlideSearchComparer slideSearchComparer = new SlideSearchComparer();
        /// <summary>
        /// A media element position less than this far before the last seek target is reported as
        /// the target itself, which absorbs small drift right after a seek.
        /// </summary>
        private TimeSpan seekPositionFixWindow = TimeSpan.FromSeconds(1);
        /// <summary>
        /// Last playback rate raised to listeners; the timer tick compares the adapter's rate
        /// against it to raise PlaybackRateChanged only when the rate actually moves.
        /// </summary>
        private double playbackRate = 1;

        private bool mayChangePlaybackRate;

        /// <summary>
        /// Sets safe defaults so Clip and SmoothStreamingTrackSummary are never null before
        /// Initialize replaces the clip.
        /// </summary>
        public TorrotecPlayer()
        {
            Clip = PresentationClip.EntirePresentation();
            SmoothStreamingTrackSummary = SmoothStreamingTrackSummary.Empty;
        }

        /// <summary>
        /// Stores the callbacks and manifest, builds the list of playable stream locations and
        /// creates the matching adapter, then branches on the play status. On-demand and live
        /// presentations get their source set and timers started at once. NotAvailable does nothing
        /// further. Any other status starts the poll that waits for the broadcast to go live.
        /// </summary>
        public void Initialize(Manifest manifest, PresentationClip clip, bool interactivityEnabled, Action<Action<PresentationStatus>> getLiveStatus, Action<string> reportErrorMessage, Action<Action> reportState, Action<int, int, Action> reportMediaView, Action<int, int, Action<List<TimelineEvent>>> getLiveEvents)
        {
            this.reportErrorMessage = reportErrorMessage;
            this.interactivityEnabled = interactivityEnabled;
            this.getLiveStatus = getLiveStatus;
            this.getLiveEvents = getLiveEvents;
            this.Clip = clip;
            this.reportState = reportState;
            this.reportMediaView = reportMediaView;
            this.manifest = manifest;

            compatibleStreams = new List<string>();
            // Keeps manifest order, so videoStreamIndex 0 is the first compatible stream and later
            // indexes are the fallbacks tried by mediaElement_MediaFailed.
            manifest.VideoStreams.ForEach(vs =>
            {
                if (compatibleMediaMimeTypes.Contains(vs.MimeType))
                {
                    var location = vs.Location;

                    if (vs.CanChangeScheme)
                    {
                        var uri = new Uri(vs.Location);

                        if (uri.IsAbsoluteUri && uri.Scheme != Application.Current.Host.Source.Scheme)
                        {
                            var builder = new UriBuilder(vs.Location)
                                              {
                                                  Scheme = Application.Current.Host.Source.Scheme,
                                                  Port = Application.Current.Host.Source.Port
                                              };

                            location = builder.ToString();
                        }
                    }

                    compatibleStreams.Add(location);
                }
            });

            // With no compatible stream the source is null, and SetMediaElementSource later
            // reports a media failure instead of playing.
            var mediaElementSource = compatibleStreams.Any() ? new Uri(compatibleStreams[videoStreamIndex]) : null;
            // The adapter must exist before the switch below, because the live branch writes
            // LiveStartTimeUtc on it and every branch reads it later.
            CreateMediaElementIfNecessary(mediaElementSource);
            
            // The stall detector is fed once per position tick; its two events either force the
            // live end or route a stall through HandleMediaError without a reconnect.
            livePlayStalledDetector = new LivePlayStalledDetector();
            livePlayStalledDetector.LiveStreamEnded += livePlayStalledDetector_LiveStreamEnded;
            livePlayStalledDetector.LiveStreamStalledError += livePlayStalledDetector_LiveStreamStalledError;

            switch (manifest.PlayStatus)
            {
                case PresentationPlayStatus.OnDemand:
                    SetMediaElementSource(mediaElementSource);
                    AsyncLoad();
                    break;

                case PresentationPlayStatus.Live:
                case PresentationPlayStatus.LivePaused:
                    if (manifest.Slides.Count > 0)
                    {
                        // Slide times are in seconds and live event times in milliseconds, so
                        // 12.7 s becomes 12700 ms.
                        lastLiveEventTime = (int)(manifest.Slides[manifest.Slides.Count - 1].Time * 1000);
                    }

                    // The server's clock skew is added so the adapter's live start time lines up
                    // with the local clock.
                    if (manifest.MetaData.LiveStartTimeUtc != null)
                    {
                        mediaElement.LiveStartTimeUtc = manifest.MetaData.LiveStartTimeUtc.Value.Add(manifest.ServerClockSkew);
                    }

                    SetMediaElementSource(mediaElementSource);
                    AsyncLoad();
                    break;

                case PresentationPlayStatus.NotAvailable:
                    break;

                default:
                    // Any status not handled above waits for a live start: ScheduledForLive is
                    // checked every 15 seconds, every other status every 5 seconds.
                    var pollInterval = (manifest.PlayStatus == PresentationPlayStatus.ScheduledForLive) ?
                        TimeSpan.FromSeconds(ScheduledPlayStatusCheckInterval) :
                        TimeSpan.FromSeconds(OpenedPlayStatusCheckInterval);
                    StartPollForLiveStart(pollInterval);

                    break;
            }
        }

        /// <summary>
        /// Creates a fresh timer on each call; pollLiveStartTimer_Tick stops it and clears the
        /// field once the presentation goes live or ends.
        /// </summary>
        void StartPollForLiveStart(TimeSpan interval)
        {
            pollLiveStartTimer = new Timer();
            pollLiveStartTimer.Interval = interval;
            pollLiveStartTimer.Tick += pollLiveStartTimer_Tick;
            pollLiveStartTimer.Start();
        }

        /// <summary>
        /// Validates a source before handing it over. A null source or an http stream on an https
        /// page is reported through reportErrorMessage and leaves the current source in place.
        /// Otherwise the adapter is swapped if the stream kind changed, and the source is set and
        /// logged.
        /// </summary>
        private void SetMediaElementSource(Uri sourceUri)
        {
            // With no compatible stream there is no source: the media cannot be played.
            if (sourceUri == null)
            {
                reportErrorMessage(strings.ErrorMediaFailure);
                return;
            }

            if (IsCrossSchemeMediaRequest(sourceUri))
            {
                reportErrorMessage(strings.ErrorMediaElementUriSchemeMismatch);
                return;
            }

            CreateMediaElementIfNecessary(sourceUri);
            mediaElement.Source = sourceUri;
            PlayerLog.Instance.Append(LogLevel.Informational, "Set MediaElement Source = " + sourceUri);
        }

        /// <summary>
        /// Reuses the current adapter only when its kind matches the source: smooth streaming with
        /// SmoothMediaElementAdapter, or anything else with StandardMediaElementAdapter. On a
        /// mismatch the old adapter's handlers are detached before it is dropped, so a discarded
        /// element cannot raise events into this player. The new adapter is wired to the same
        /// handlers, and MediaElementCreated is raised on its dispatcher so the UI can host its
        /// element and brush.
        /// </summary>
        private void CreateMediaElementIfNecessary(Uri sourceUri)
        {
            var isSmoothStreaming = MediaElementHelper.IsSmoothStreamingSource(sourceUri);
            var createNewMediaElement = !(mediaElement != null && ((isSmoothStreaming && mediaElement is SmoothMediaElementAdapter) || (!isSmoothStreaming && mediaElement is StandardMediaElementAdapter)));

            if (createNewMediaElement)
            {
                if (mediaElement != null)
                {
                    mediaElement.MediaOpened -= mediaElement_MediaOpened;
                    mediaElement.CurrentStateChanged -= mediaElement_CurrentStateChanged;
                    mediaElement.MarkerReached -= mediaElement_MarkerReached;
                    mediaElement.MediaFailed -= mediaElement_MediaFailed;
                    mediaElement.PlaybackTrackChanged -= mediaElement_PlaybackTrackChanged;
                    mediaElement.SmoothStreamingErrorOccurred -= mediaElement_SmoothStreamingErrorOccurred;
                    mediaElement.BufferingProgressChanged -= mediaElement_BufferingProgressChanged;
                    mediaElement = null;
                }
                
                if (isSmoothStreaming)
                {
                    mediaElement = new SmoothMediaElementAdapter();
                }
                else
                {
                    mediaElement = new StandardMediaElementAdapter();
                }

                mediaElement.MediaOpened += mediaElement_MediaOpened;
                mediaElement.CurrentStateChanged += mediaElement_CurrentStateChanged;
                mediaElement.MarkerReached += mediaElement_MarkerReached;
                mediaElement.MediaFailed += mediaElement_MediaFailed;
                mediaElement.PlaybackTrackChanged += mediaElement_PlaybackTrackChanged;
                mediaElement.SmoothStreamingErrorOccurred += mediaElement_SmoothStreamingErrorOccurred;
                mediaElement.BufferingProgressChanged += mediaElement_BufferingProgressChanged;
                mediaElement.Dispatcher.BeginInvoke(() => RaiseEvent(MediaElementCreated, new MediaElementEventArgs(mediaElement.Element, mediaElement.VideoBrush)));
            }
        }

        /// <summary>
        /// Relative URIs are never treated as cross-scheme. Only an https page loading a non-https
        /// absolute URI counts; an http page loading https media passes.
        /// </summary>
        private bool IsCrossSchemeMediaRequest(Uri sourceUri)
        {
            if (!sourceUri.IsAbsoluteUri)
            {
                return false;
            }
            return Application.Current.Host.Source.Scheme == Uri.UriSchemeHttps && sourceUri.Scheme != Uri.UriSchemeHttps;
        }

        /// <summary>
        /// Clearing and then setting the same source makes the adapter reopen the media, which
        /// raises MediaOpened again. That reopen is how reconnects and live restarts work.
        /// </summary>
        private void ResetMediaElementSource()
        {
            var source = mediaElement.Source;
            mediaElement.Source = null;
            SetMediaElementSource(source);
        }

        /// <summary>
        /// When waiting for a live event to start, we'll use a dedicated timer for
        /// re-checking the status. This timer/code will go away once we're live.
        /// </summary>
        void pollLiveStartTimer_Tick(object sender, EventArgs e)
        {
            // Only a change in status is acted on. OpenForLive shortens the poll interval, and
            // LiveEnded stops and clears the poll timer. Live or LivePaused sets the first
            // compatible stream as the source, stops the poll, fetches missed events and starts
            // the position timers. Any change, including others, raises PlayStatusChanged.
            getLiveStatus(status =>
            {
                if (status.PlayStatus != manifest.PlayStatus)
                {
                    manifest.PlayStatus = status.PlayStatus;

                    if (status.PlayStatus == PresentationPlayStatus.OpenForLive)
                    {
                        // The poller will call us back after this when the status actually changes
                        pollLiveStartTimer.Interval = TimeSpan.FromSeconds(OpenedPlayStatusCheckInterval);
                    }
                    else if (status.PlayStatus == PresentationPlayStatus.LiveEnded)
                    {
                        pollLiveStartTimer.Stop();
                        pollLiveStartTimer = null;
                    }
                    else if (status.PlayStatus == PresentationPlayStatus.Live || status.PlayStatus == PresentationPlayStatus.LivePaused)
                    {
                        if (status.LiveStartTime != null)
                        {
                            manifest.MetaData.LiveStartTimeUtc = status.LiveStartTime;
                            mediaElement.LiveStartTimeUtc = manifest.MetaData.LiveStartTimeUtc.Value.Add(manifest.ServerClockSkew);
                        }

                        SetMediaElementSource(compatibleStreams.Any() ? new Uri(compatibleStreams.First()) : null);

                        pollLiveStartTimer.Stop();
                        pollLiveStartTimer = null;

                        checkLiveEvents(delegate { }); // grab any events we may have missed while we were loading
                        AsyncLoad();
                    }

                    RaiseEvent(PlayStatusChanged);
                }
            });
        }

        /// <summary>
        /// A software device needs to be able to check the current state of the player
        /// and read information from it.
        /// </summary>
        public Type MediaElementType
        {
            // These pass-through members read the adapter directly, so they must not be used
            // before Initialize creates it.
            get { return mediaElement.GetType(); }
        }

        public MediaElementState CurrentState
        {
            get { return mediaElement.CurrentState; }
        }

        public TimeSpan Duration
        {
            get
            {
                // On demand, the media's natural duration is used, or zero until the media reports
                // one.
                if (PlayStatus == PresentationPlayStatus.OnDemand)
                {
                    var duration = mediaElement.NaturalDuration;
                    if (!duration.HasTimeSpan)
                    {
                        return TimeSpan.Zero;
                    }
                    return mediaElement.NaturalDuration.TimeSpan;
                }

                // For live, the duration grows with playback: a manifest duration of 600 s and a
                // position of 615.3 s give 615.3 s.
                var seconds = Math.Max(manifest.Duration, MediaElementPosition.TotalSeconds);
                return TimeSpan.FromSeconds(seconds);
            }
        }

        public TimeSpan PlayPosition
        {
            get { return currentPosition; }
        }

        public TimeSpan CurrentPosition
        {
            get { return currentPosition; }
            // Setting the position from outside is a user seek, so it also disables any active
            // clip.
            set { Seek(value, true); }
        }

        /// <summary>
        /// For analytics purposes, we need to know the last time that playback began (in seconds).
        /// </summary>
        public double? LastStartPosition
        {
            // lastStartTime is in milliseconds, so 12300 becomes 12.3 seconds; a null start stays
            // null.
            get { return lastStartTime / 1000.0; }
        }

        public Uri CurrentSlide
        {
            get { return currentSlide; }
        }

        public int CurrentSlideIndex
        {
            get { return currentSlideIndex; }
        }

        public string CurrentClosedCaption
        {
            get { return currentClosedCaption; }
        }

        public bool HasClosedCaption
        {
            // Captions are available only when the manifest carries at least one transcript event.
            get { return manifest.Transcript != null && manifest.Transcript.Count > 0; }
        }

        public bool CanSearchPresentationText
        {
            get { return SearchPresentationTextOnServer || HasClosedCaption; }
        }

        public bool SearchPresentationTextOnServer
        {
            get { return manifest.SearchPresentationTextOnServer; }
        }

        public List<TranscriptEvent> Transcript
        {
            get { return manifest.Transcript; }
        }

        public bool HasSlideContent
        {
            get { return manifest.HasSlideContent; }
        }

        public List<ISlide> Slides
        {
            get { return slides; }
        }

        public List<Chapter> Chapters
        {
            get { return manifest.Chapters; }
        }

        public PresentationMetaData MetaData
        {
            get { return manifest.MetaData; }
        }

        public double Volume
        {
            get { return mediaElement.Volume; }
            set { mediaElement.Volume = value; }
        }

        public bool IsMuted
        {
            get { return mediaElement.IsMuted; }
            set { mediaElement.IsMuted = value; }
        }

        public PresentationPlayStatus PlayStatus
        {
            get { return manifest.PlayStatus; }
        }

        public bool PollingEnabled
        {
            // Polling, forum and sharing are enabled only when the manifest enables them and
            // interactivity was allowed in Initialize.
            get { return manifest.PollingEnabled && interactivityEnabled; }
        }

        public bool ForumEnabled
        {
            get { return manifest.ForumEnabled && interactivityEnabled; }
        }

        public bool SharingEnabled
        {
            get { return manifest.SharingEnabled && interactivityEnabled; }
        }

        public bool WasMediaOpened
        {
            get { return wasMediaOpened; }
        }

        public bool IsAudioOnly
        {
            get { return isAudioOnly; }
        }

        public string SmoothStreamingLogUrl
        {
            get { return mediaElement.LoggingUrl; }
            set { mediaElement.LoggingUrl = value; }
        }

        public PresentationClip Clip { get; private set; }

        public SmoothStreamingTrackSummary SmoothStreamingTrackSummary { get; private set; }

        public TimeSpan InactivityTimeout { get; set; }

        public double PlaybackRate
        {
            // A null rate from the adapter is read as normal speed, 1.
            get { return (mediaElement.PlaybackRate ?? 1); }
            set { mediaElement.SetPlaybackRate(value); }
        }

        public bool MayAdjustPlaybackRate
        {
            get { return mediaElement.MayAdjustPlaybackRate; }
        }

        public event EventHandler<MediaElementEventArgs> MediaElementCreated;
        public event EventHandler Loaded;
        public event EventHandler CurrentStateChanged;
        public event EventHandler CurrentPositionChanged;
        public event EventHandler MediaOpened;
        public event EventHandler SlidesUpdated;
        public event EventHandler CurrentSlideChanged;
        public event EventHandler PlayStatusChanged;
        public event EventHandler ClipEnded;
        public event EventHandler SmoothStreamingTrackSummaryChanged;
        public event EventHandler InactivityExceeded;
        public event EventHandler PlaybackRateChanged;
        public event EventHandler MayAdjustPlaybackRateChanged;

        /// <summary>
        /// The player should also provide basic methods for controlling playback.
        /// </summary>
        public void Play()
        {
            // Once the inactivity timer has fired, Play refuses to start and only raises
            // InactivityExceeded. Nothing in this class clears that flag.
            if (inactivityExceeded)
            {
                RaiseEvent(InactivityExceeded);
                return;
            }

            // Setting MediaElementPosition only queues the seek, so the pending seek is applied
            // here at once rather than on the next seek timer tick.
            if (PlayStatus == PresentationPlayStatus.OnDemand && currentPosition == Duration)
            {
                // Avoids getting stuck at the end of the video when pressing play after pausing at the end.
                lock (syncHandle)
                {
                    currentPosition = MediaElementPosition = TimeSpan.Zero;
                    PerformPendingQueuedSeek();
                }
            }

            // Force a restart of the player position when starting a live presentation back up (attempts to catch up after a pause/failure/seek).
            if ((PlayStatus == PresentationPlayStatus.Live || PlayStatus == PresentationPlayStatus.LivePaused) && currentPosition != TimeSpan.Zero)
            {
                // For a live presentation with a nonzero position, play reopens the stream instead
                // of resuming. mediaElement_MediaOpened then calls Play because liveMediaWasReset
                // is set.
                RestartLivePlay();
            }
            else
            {
                mediaElement.Play();
            }
        }

        public void Pause()
        {
            mediaElement.Pause();
        }

        public void Stop()
        {
            PlayerLog.Instance.Append(LogLevel.Debug, "TorrotecPlayer.Stop()");
            mediaElement.Stop();
        }

        public void Unload()
        {
            // Clearing the source releases the media; the timers created by AsyncLoad are not
            // stopped here.
            mediaElement.Source = null;
        }

        protected void RaiseEvent(EventHandler handler)
        {
            if (handler != null)
            {
                handler.Invoke(this, EventArgs.Empty);
            }
        }

        protected void RaiseEvent<T>(EventHandler<T> handler, T args) where T : EventArgs
        {
            if (handler != null)
            {
                handler.Invoke(this, args);
            }
        }

        /// <summary>
        /// A seek to the current position does nothing. Otherwise the target is clamped to zero
        /// through Duration and the viewing span up to the old position is reported. The seek is
        /// then queued through MediaElementPosition. lastPosition takes the old value so the next
        /// tick sees a change and refreshes slides and captions. When playing, a new span is opened
        /// at the target. User seeks disable the clip, and clip-start seeks keep it.
        /// </summary>
        private void Seek(TimeSpan time, bool disableClip)
        {
            if (currentPosition != time)
            {
                var fixedPosition = FixPosition(time);
                LogMediaPlayback(currentPosition);
                lastSeekPosition = fixedPosition;
                lastPosition = currentPosition;
                currentPosition = MediaElementPosition = fixedPosition;

                if (CurrentState == MediaElementState.Playing)
                {
                    LogPlaybackStart(fixedPosition);
                }

                if (disableClip)
                {
                    Clip.Disable();
                }
            }
        }

        /// <summary>
        /// Clamps a seek target into the playable range: with a 300 s duration, -5 s becomes 0 and
        /// 310 s becomes 300 s.
        /// </summary>
        private TimeSpan FixPosition(TimeSpan proposedPosition)
        {
            if (proposedPosition < TimeSpan.Zero)
            {
                return TimeSpan.Zero;
            }

            if (proposedPosition > Duration)
            {
                return Duration;
            }

            return proposedPosition;
        }

        /// <summary>
        /// Requests live events from lastLiveEventTime up to a minute past the current position; a
        /// position of 125.4 s asks for times up to 185400 ms. When the status is already
        /// LiveEnded, nothing is requested and completedCallback never runs, so a caller that
        /// restarts itself from the callback stays stopped.
        /// </summary>
        private void checkLiveEvents(Action completedCallback)
        {
            if (manifest.PlayStatus != PresentationPlayStatus.LiveEnded)
            {
                getLiveEvents(lastLiveEventTime, (int)currentPosition.TotalMilliseconds + 60000, (events) =>
                {
                    foreach (TimelineEvent evt in events)
                    {
                        lastLiveEventTime = Math.Max(lastLiveEventTime, evt.Time);
                        switch (evt.EventType)
                        {
                            case TimelineEventType.PresentationEnd:
                                // If the end is announced while playing, the end is delayed until
                                // playback should reach it. An end at 3600000 ms with the position
                                // at 3590500 ms waits 9500 ms, and an end already passed waits 0.
                                liveEndTime = TimeSpan.FromMilliseconds(evt.Time);

                                if (CurrentState == MediaElementState.Playing)
                                {
                                    // Give the player a chance to play its way up to the endtime - all players should then end
                                    var msToEnd = Math.Max(0, liveEndTime.TotalMilliseconds - currentPosition.TotalMilliseconds);
                                    var timer = new AutoStopTimer
                                                    {
                                                        Interval = TimeSpan.FromMilliseconds(msToEnd)
                                                    };
                                    timer.Tick += (s, args) => PerformEndPresentation();
                                    timer.Start();
                                }
                                else
                                {
                                    PerformEndPresentation();
                                }
                                break;

                            case TimelineEventType.Slide:
                                // Slides are not inserted yet; UpdateSlides adds each one when the
                                // position reaches its time, so a slide never appears ahead of the
                                // video.
                                LiveSlideQueue.Enqueue(evt);
                                break;

                            case TimelineEventType.PauseStart:
                            case TimelineEventType.PauseEnd:
                                LivePauseEvents.Add(evt);

                                // Don't think there's any way to force an update - it will happen on the next timer tick
                                break;
                        }
                    }

                    completedCallback();
                });
            }
        }

        /// <summary>
        /// Runs at most once per player, whether it is triggered by the end timer, the position
        /// tick or the stall detector. It switches to LiveEnded, which also makes IsBroadcasting
        /// false, so later ticks take the on-demand branch. A playing or stopped element is then
        /// stopped.
        /// </summary>
        private void PerformEndPresentation()
        {
            if (hasPerformedEndPresentation)
            {
                return;
            }

            hasPerformedEndPresentation = true;

            manifest.PlayStatus = PresentationPlayStatus.LiveEnded;
            if (CurrentState == MediaElementState.Stopped || CurrentState == MediaElementState.Playing)
            {
                Stop();
            }
            PlayerLog.Instance.Append(LogLevel.Debug, "Live presentation playback has been ended.");
            RaiseEvent(PlayStatusChanged);
        }

        /// <summary>
        /// Fetches any missed events, then reopens the stream only while still broadcasting; if the
        /// fetch or status shows the end, no reopen happens.
        /// </summary>
        private void RestartLivePlay()
        {
            checkLiveEvents(() => { });
            if (IsBroadcasting(PlayStatus))
            {
                ResetMediaForLive();
            }
        }

        /// <summary>
        /// On demand, a stop rewinds to the start and applies the rewind at once. Because it goes
        /// through CurrentPosition, it counts as a seek and disables any clip.
        /// </summary>
        private void RespondToStop()
        {
            if (PlayStatus == PresentationPlayStatus.OnDemand)
            {
                lock (syncHandle)
                {
                    CurrentPosition = TimeSpan.Zero;
                    PerformPendingQueuedSeek();
                }
                RaiseEvent(CurrentPositionChanged);
            }
        }

        /// <summary>
        /// Special case for live media - we can't just resume playback and expect anything to happen.
        /// </summary>
        void ResetMediaForLive()
        {
            ResetMediaElementSource();
            liveMediaWasReset = true;
        }
        private bool liveMediaWasReset;

        /// <summary>
        /// RespondToStop runs before anything else, so an on-demand stop rewinds first. After the
        /// live end, a buffering or playing element is stopped at once, and CurrentStateChanged is
        /// not raised for that state. Playing opens a viewing span, clears both failure counters
        /// and starts the ping timer. Paused and Stopped close the span and switch to the
        /// inactivity timer.
        /// </summary>
        private void mediaElement_CurrentStateChanged(object sender, RoutedEventArgs e)
        {
            if (CurrentState == MediaElementState.Stopped)
            {
                RespondToStop();
            }

            if (hasPerformedEndPresentation)
            {
                // Recorded streams can end up in a weird place and not fire off events correctly - figure out what happened
                // and try to handle it automatically.
                if (CurrentState == MediaElementState.Buffering || CurrentState == MediaElementState.Playing)
                {
                    PlayerLog.Instance.Append(LogLevel.Debug, string.Format("Presentation has already ended, but media element is still {0}. Attempting to stop media.", CurrentState.ToString().ToLower()));
                    Stop();
                    return;
                }
            }

            switch (CurrentState)
            {
                case MediaElementState.Playing:
                    LogPlaybackStart(currentPosition);
                    mediaFailCount = 0;
                    liveMediaOpenReconnectionAttempts = 0;
                    if (IsBroadcasting(PlayStatus))
                    {
                        checkLiveEvents(() => { });
                    }
                    StartServerPing();
                    break;

                case MediaElementState.Paused:
                case MediaElementState.Stopped:
                    LogMediaPlayback(currentPosition);
                    StopServerPing();
                    // An on-demand element that pauses at its end is stopped, which rewinds it
                    // through RespondToStop, and ClipEnded tells listeners playback finished.
                    if (PlayStatus == PresentationPlayStatus.OnDemand && mediaElement.IsAtEnd)
                    {
                        Stop();
                        RaiseEvent(ClipEnded);
                    }
                    else if (IsBroadcasting(PlayStatus))
                    {
                        checkLiveEvents(() => { });
                    }
                    break;
            }

            RaiseEvent(CurrentStateChanged);
        }

        private void mediaElement_BufferingProgressChanged(object sender, RoutedEventArgs e)
        {
            PlayerLog.Instance.Append(LogLevel.Debug, string.Format("Buffering Progress: {0}", mediaElement.BufferingProgress));
        }

        /// <summary>
        /// A reopen made by ResetMediaForLive only resumes playback. The first real open records
        /// the media facts, raises MediaOpened and starts the clip. Any later open is a reconnect,
        /// and the element is moved back to currentPosition so playback continues where it was.
        /// </summary>
        private void mediaElement_MediaOpened(object sender, RoutedEventArgs e)
        {
            if (liveMediaWasReset)
            {
                mediaElement.Play();
                liveMediaWasReset = false;
                return;
            }

            if (!connected)
            {
                wasMediaOpened = true;
                // A natural video height of zero is treated as audio-only media.
                isAudioOnly = mediaElement.NaturalVideoHeight == 0;
                RaiseEvent(MediaOpened);

                connected = true;

                PrepareClip();
                MaybeStartClip();
            }
            else
            {
                mediaElement.Position = currentPosition;
                PlayerLog.Instance.Append(LogLevel.Informational, "Media reconnected.");
            }
        }

        private void mediaElement_PlaybackTrackChanged(object sender, TrackChangedEventArgs e)
        {
            // We only care about video tracks
            if (e.StreamType != MediaStreamType.Video)
            {
                return;
            }

            // Sort the track bitrates so they appear in ascending order - this is how our timeline is organized.
            var bitrates = new List<ulong>();
            // Bitrates are listed from the new track's stream and sorted ascending, and the
            // summary holds the index of the active bitrate. For example, 3000000, 350000 and
            // 1500000 sort to 350000, 1500000, 3000000, and an active 1500000 gives index 1. With
            // duplicate bitrates, IndexOf returns the first match.
            foreach (TrackInfo track in e.NewTrack.Stream.AvailableTracks)
            {
                bitrates.Add(track.Bitrate);
            }
            bitrates.Sort();

            // Find the index of the new bitrate in our sorted list and use that as the position in our timeline
            var currentIndex = bitrates.IndexOf(e.NewTrack.Bitrate);
            SmoothStreamingTrackSummary = new SmoothStreamingTrackSummary(bitrates, currentIndex);
            RaiseEvent(SmoothStreamingTrackSummaryChanged);
        }

        private void PrepareClip()
        {
            // Clips apply only to on-demand playback, so any live status turns the clip off before
            // MaybeStartClip checks it.
            if (PlayStatus != PresentationPlayStatus.OnDemand)
            {
                Clip.Disable();
            }

            PlayerLog.Instance.Append(LogLevel.Informational, string.Format("Clip Details: {0}", Clip));
        }

        private void MaybeStartClip()
        {
            if (Clip.IsEnabled)
            {
                PlayerLog.Instance.Append(LogLevel.Informational, string.Format("Seeking to clip start: {0}", Clip.StartPosition));
                // Passing false keeps the clip enabled so EnforceClipEnd can still stop at its
                // end.
                Seek(Clip.StartPosition, false);
            }
        }

        /// <summary>
        /// Called from the position tick whenever the position changes. The clip is disabled before
        /// ClipEnded and Pause, so reaching the end is handled only once and later playback past it
        /// is not interrupted again.
        /// </summary>
        private void EnforceClipEnd()
        {
            if (!Clip.IsEnabled)
            {
                return;
            }

            if (CurrentPosition >= Clip.EndPosition)
            {
                PlayerLog.Instance.Append(LogLevel.Informational, string.Format("Pausing at clip end: {0}", Clip.EndPosition));
                Clip.Disable();
                RaiseEvent(ClipEnded);
                Pause();
            }
        }

        private void mediaElement_MarkerReached(object sender, TimelineMarkerRoutedEventArgs e)
        {
            // A marker with this exact type and text, received while broadcasting, ends the
            // presentation at once.
            if (e.Marker.Type == "MS5" && e.Marker.Text == "HE('E')" && IsBroadcasting(manifest.PlayStatus))
            {
                manifest.PlayStatus = PresentationPlayStatus.LiveEnded;
                RaiseEvent(PlayStatusChanged);
                Stop();
            }
        }

        /// <summary>
        /// Failures are routed by what has happened so far. A live stream that never opened is
        /// retried up to the smooth streaming or standard limit. An on-demand stream that never
        /// opened falls through to the next compatible stream: with three streams, index 0 fails to
        /// 1, then 2, then to the general handler. Everything else, including LivePaused before
        /// opening, goes to HandleMediaError with reconnects allowed.
        /// </summary>
        private void mediaElement_MediaFailed(object sender, ExceptionRoutedEventArgs e)
        {
            if (!wasMediaOpened && manifest.PlayStatus == PresentationPlayStatus.Live)
            {
                var allowedReconnectAttempts = MediaElementHelper.IsSmoothStreamingSource(mediaElement.Source) ? maxLiveSSReconnects : maxLiveReconnects;
                HandleLiveMediaOpenFailure(e.ErrorException, allowedReconnectAttempts);
            }
            else if (!wasMediaOpened && manifest.PlayStatus == PresentationPlayStatus.OnDemand && videoStreamIndex < compatibleStreams.Count - 1)
            {
                SetMediaElementSource(new Uri(compatibleStreams[++videoStreamIndex]));
            }
            else
            {
                HandleMediaError(e.ErrorException, true);
            }
        }

        /// <summary>
        /// Only one retry can be pending: further failures before the delayed reset runs are
        /// ignored. The count grows with each scheduled retry and is cleared when playback starts.
        /// With a limit of 5, five retries are made and the next failure is reported with
        /// reconnects disabled, resetting the count for later attempts.
        /// </summary>
        private void HandleLiveMediaOpenFailure(Exception ex, int allowedReconnectAttempts)
        {
            if (willAttemptLiveMediaOpenReconnect)
            {
                return;
            }

            if (liveMediaOpenReconnectionAttempts >= allowedReconnectAttempts)
            {
                PlayerLog.Instance.Append(LogLevel.Informational, "The live media reconnection attempts has been exceeded the allowed maximum of " + allowedReconnectAttempts);
                liveMediaOpenReconnectionAttempts = 0;
                HandleMediaError(ex, false);
                return;
            }

            var timer = new AutoStopTimer
                            {
                                Interval = liveMediaOpenReconnectDelay
                            };
            timer.Tick += (s, args) =>
                                {
                                    PlayerLog.Instance.Append(LogLevel.Informational, "Attempting live media reconnection " + liveMediaOpenReconnectionAttempts);
                                    ResetMediaElementSource();
                                    willAttemptLiveMediaOpenReconnect = false;
                                };

            timer.Start();

            liveMediaOpenReconnectionAttempts++;
            willAttemptLiveMediaOpenReconnect = true;
        }

        private void mediaElement_SmoothStreamingErrorOccurred(object sender, SmoothStreamingErrorEventArgs e)
        {
            PlayerLog.Instance.Append(LogLevel.Warning,
                string.Format("The media element threw a Smooth Streaming exception: [{0}] {1}", e.ErrorCode, e.ErrorMessage), e.ErrorException);
        }

        /// <summary>
        /// Errors after the presentation ended or became unavailable only log and settle the status
        /// on LiveEnded. Otherwise the status is refetched after a delay. A live presentation whose
        /// new status is ended, unavailable or on demand is treated as a normal end. When allowed
        /// and the media had opened, one reconnect is tried. Anything else shows the failure
        /// message followed by the exception message on a new line.
        /// </summary>
        private void HandleMediaError(Exception ex, bool allowReconnect)
        {
            // The playback stream has ended - report the exception as expected/normal - and don't reconnect
            if (manifest.PlayStatus == PresentationPlayStatus.LiveEnded || manifest.PlayStatus == PresentationPlayStatus.NotAvailable)
            {
                PlayerLog.Instance.Append(LogLevel.Debug, string.Format("The media element raised an exception ({0}) after a transition to LiveEnded or NotAvailable: {1}", ex.GetType(), ex.Message));
                manifest.PlayStatus = PresentationPlayStatus.LiveEnded;
                RaiseEvent(PlayStatusChanged);
                return;
            }

            // Both flags are captured when the error arrives, so the delayed callback compares
            // against the status at failure time.
            bool isLiveOrLivePaused = manifest.PlayStatus == PresentationPlayStatus.Live || manifest.PlayStatus == PresentationPlayStatus.LivePaused;
            bool isLiveSmoothStreaming = MediaElementHelper.IsSmoothStreamingSource(mediaElement.Source);
            var timer = new AutoStopTimer();

            timer.Tick += delegate
                              {
                                  // call out for an updated presentation status - if the presentation has ended
                                  // this exception should get swallowed.
                                  getLiveStatus(status =>
                                                    {
                                                        if (manifest.PlayStatus != status.PlayStatus)
                                                        {
                                                            var wasLiveOrLivePaused = isLiveOrLivePaused;
                                                            var isLiveEnded = status.PlayStatus == PresentationPlayStatus.LiveEnded || status.PlayStatus == PresentationPlayStatus.NotAvailable ||
                                                                status.PlayStatus == PresentationPlayStatus.OnDemand;
                                                            if (wasLiveOrLivePaused && isLiveEnded)
                                                            {
                                                                PlayerLog.Instance.Append(LogLevel.Notice, "The media element raised an exception at the end of a live presentation.", ex);
                                                                manifest.PlayStatus = PresentationPlayStatus.LiveEnded;
                                                                RaiseEvent(PlayStatusChanged);
                                                                return;
                                                            }

                                                            manifest.PlayStatus = status.PlayStatus;
                                                            RaiseEvent(PlayStatusChanged);
                                                        }

                                                        if (allowReconnect && wasMediaOpened)
                                                        {
                                                            // Post-increment allows exactly one reconnect: the
                                                            // count is 0 only for the first failure after
                                                            // playback last reached Playing.
                                                            if (mediaFailCount++ < 1)
                                                            {
                                                                PlayerLog.Instance.Append(LogLevel.Informational, "Media reconnecting...");
                                                                ResetMediaElementSource();
                                                                return;
                                                            }
                                                        }

                                                        var error =
                                                            string.Format("{0}{1}{2}", strings.ErrorMediaFailure, Environment.NewLine, string.Format("({0})", ex.Message));
                                                        reportErrorMessage(error);
                                                    });
                              };

            if (isLiveSmoothStreaming && isLiveOrLivePaused)
            {
                timer.Interval = TimeSpan.FromSeconds(5.1); // Sufficient to allow the status change to propagate when appropriate
                PlayerLog.Instance.Append(LogLevel.Informational, "A media error was encountered during a live Smooth Streaming presentation. Handling of the error will be delayed to allow the presentation's live status to update.");
            }
            else
            {
                // Zero delay still handles the error through the timer, not inside the failing
                // event handler.
                timer.Interval = TimeSpan.Zero;
            }

            timer.Start();
        }

        /// <summary>
        /// Runs every 100 ms once AsyncLoad starts it. Live playback takes the element position
        /// directly while playing or stopped, records it for later use once stopped, and checks the
        /// announced end and pause events. On-demand playback adopts the element position only once
        /// the seek has settled and only when it moves forward. Every tick then feeds the stall
        /// detector, refreshes slides, captions and clip end on any position change, and reports
        /// rate changes.
        /// </summary>
        private void timer_Tick(object sender, EventArgs e)
        {
            if (IsBroadcasting(PlayStatus))
            {
                // live
                if (CurrentState == MediaElementState.Stopped || CurrentState == MediaElementState.Playing)
                {
                    currentPosition = MediaElementPosition;
                    if (CurrentState == MediaElementState.Playing)
                    {
                        // The last position seen while playing is what the MediaElementPosition
                        // getter returns after a live stop.
                        maxMediaElementPosition = currentPosition;
                    }

                    if (liveEndTime.Ticks > 0 && liveEndTime <= currentPosition)
                    {
                        PerformEndPresentation();
                    }

                    // The current state is passed in so that, with no pause event at or before the
                    // position, the status stays as it was.
                    bool isPaused = IsLivePaused(currentlyPaused);
                    if (isPaused != currentlyPaused)
                    {
                        currentlyPaused = isPaused;
                        manifest.PlayStatus = currentlyPaused ? PresentationPlayStatus.LivePaused : PresentationPlayStatus.Live;
                        RaiseEvent(PlayStatusChanged);
                    }
                }
            }
            else
            {
                // OnDemand
                long ticksSinceSeek;
                lock (syncHandle)
                {
                    // ticksSinceLastSeek starts very large, so before any seek the element
                    // position is adopted straight away.
                    ticksSinceSeek = ++ticksSinceLastSeek;
                }
                // Counted in this timer's ticks, on the clock the timer runs on: by the n-th tick
                // after a seek, at least n - 1 intervals have passed.
                var millisecondsSinceLastSeek = (ticksSinceSeek - 1) * timer.Interval.TotalMilliseconds;
                // With a 100 ms interval, the count after a seek reads 1, 2, 3 on the next ticks,
                // giving 0, 100 and 200 ms. Only 200 ms exceeds 150 ms, so the element position is
                // first adopted on the third tick, which gives the queued seek time to apply.
                if (millisecondsSinceLastSeek > timer.Interval.TotalMilliseconds * 1.5)
                {
                    var actualPosition = MediaElementPosition;
                    if (currentPosition.TotalMilliseconds < actualPosition.TotalMilliseconds)
                    {
                        currentPosition = actualPosition;
                    }
                }
            }

            // Feeds the stall detector the raw element position, not the adjusted one, together
            // with whether an end time is already known.
            livePlayStalledDetector.Tick(IsBroadcasting(PlayStatus), CurrentState, mediaElement.Position, IsPresentationEndPending());

            if (lastPosition.TotalMilliseconds != currentPosition.TotalMilliseconds)
            {
                UpdateSlides();
                UpdateClosedCaption();
                RaiseEvent(CurrentPositionChanged);
                lastPosition = currentPosition;
                EnforceClipEnd();
            }

            // The adapter is polled because no rate or capability change event is handled here;
            // each change is raised once.
            var mediaPlaybackRate = mediaElement.PlaybackRate ?? 1;
            if (mediaPlaybackRate != playbackRate)
            {
                playbackRate = mediaPlaybackRate;
                RaiseEvent(PlaybackRateChanged);
            }

            if (mediaElement.MayAdjustPlaybackRate != mayChangePlaybackRate)
            {
                mayChangePlaybackRate = mediaElement.MayAdjustPlaybackRate;
                RaiseEvent(MayAdjustPlaybackRateChanged);
            }
        }

        private void livePlayStalledDetector_LiveStreamStalledError(object sender, EventArgs e)
        {
            // A stall is reported without a reconnect, so after the status refresh it is shown as
            // a failure unless the presentation has ended.
            HandleMediaError(new InvalidOperationException("The MediaElement is playing, but the current position is not changing."), false);
        }

        private void livePlayStalledDetector_LiveStreamEnded(object sender, EventArgs e)
        {
            PlayerLog.Instance.Append(LogLevel.Debug, "The presentation's end is imminent. Let's end it now.");
            PerformEndPresentation();
        }

        private bool IsPresentationEndPending()
        {
            return liveEndTime > TimeSpan.Zero;
        }

        /// <summary>
        /// Reads and writes the element position with corrections. While broadcasting and stopped,
        /// the last playing position is returned. On demand, a position within one second short of
        /// the last seek target returns the target: after a seek to 42.0 s, an element at 41.6 s
        /// reads 42.0, but 40.9 s reads 40.9. Writes are ignored for live and ended presentations;
        /// otherwise a real change is queued for the seek timer.
        /// </summary>
        private TimeSpan MediaElementPosition
        {
            // The mediaElement can be reset with an out-of-date position when smooth streaming recovers from an unplanned reconnect, and other times during a seek.
            // For live, a tracked position is used once playback has stopped.
            // For ondemand, a position just short of the last seek position is treated as the seek position.
            get
            {
                if (IsBroadcasting(manifest.PlayStatus))
                {
                    if (CurrentState == MediaElementState.Stopped)
                    {
                        return maxMediaElementPosition;
                    }

                    return mediaElement.Position;
                }

                if (
                    mediaElement.Position < lastSeekPosition &&
                    mediaElement.Position > lastSeekPosition.Subtract(seekPositionFixWindow))
                {
                    return lastSeekPosition;
                }

                return mediaElement.Position;
            }
            set
            {
                if (IsBroadcasting(PlayStatus) || PlayStatus == PresentationPlayStatus.LiveEnded)
                {
                    return;
                }

                // Only a real change restarts the count of ticks since the seek, which the
                // on-demand tick uses to hold off adopting the element position.
                if (MediaElementPosition != value)
                {
                    lastSeekPosition = value;
                    lock (syncHandle)
                    {
                        ticksSinceLastSeek = 0;
                    }
                    QueuedSeek(value);
                }
            }
        }

        /// <summary>
        /// Only the latest queued target is kept; an earlier one that has not been applied is
        /// replaced.
        /// </summary>
        private void QueuedSeek(TimeSpan position)
        {
            lock (syncHandle)
            {
                queuedSeekPosition = position;
            }
        }

        private void seekTimer_Tick(object sender, EventArgs e)
        {
            PerformPendingQueuedSeek();
        }

        private bool IsQueuedSeekPending
        {
            // A seek waits while the element cannot seek, so targets set before the media opens
            // are applied later by the seek timer.
            get { return mediaElement != null && mediaElement.CanSeek && queuedSeekPosition != TimeSpan.MaxValue; }
        }

        /// <summary>
        /// The pending check is repeated under the lock so the seek timer and a direct call cannot
        /// both apply the same target.
        /// </summary>
        private void PerformPendingQueuedSeek()
        {
            if (IsQueuedSeekPending)
            {
                lock (syncHandle)
                {
                    if (IsQueuedSeekPending)
                    {
                        mediaElement.Position = queuedSeekPosition;
                        queuedSeekPosition = TimeSpan.MaxValue;
                    }
                }
            }
        }

        /// <summary>
        /// Raises Loaded on the dispatcher and kicks off the position and seek timers,
        /// then brings slides and closed captions up to date.
        /// </summary>
        private void AsyncLoad()
        {
            // Runs on the element's dispatcher. Each call creates new position and seek timers,
            // and the slide and caption state is filled in before SlidesUpdated is raised.
            mediaElement.Dispatcher.BeginInvoke(() =>
            {
                RaiseEvent(Loaded);

                timer = new Timer();
                timer.Interval = TimeSpan.FromMilliseconds(100);
                timer.Tick += timer_Tick;
                timer.Start();

                seekTimer = new Timer();
                seekTimer.Interval = TimeSpan.FromMilliseconds(200);
                seekTimer.Tick += seekTimer_Tick;
                seekTimer.Start();

                UpdateSlides();
                UpdateClosedCaption();
                RaiseEvent(SlidesUpdated);
            });
        }

        /// <summary>
        /// Inserts due live slides, then picks the active slide for the position and raises
        /// CurrentSlideChanged on a change. Event times are in milliseconds and sequences start at
        /// 1, so sequence 4 at 95250 ms is inserted at index 3 with time 95.25 s. Before the first
        /// slide the index is -1, and the failed list lookup leaves currentSlide null.
        /// </summary>
        private void UpdateSlides()
        {
            // Check for newly arrived slides - these need to be pushed into the manifest AND inserted into the slides list
            while (LiveSlideQueue.Count > 0 && LiveSlideQueue.Peek().Time <= currentPosition.TotalMilliseconds)
            {
                var slideEvent = LiveSlideQueue.Dequeue();
                manifest.InsertSlide(slideEvent.Sequence - 1, slideEvent.Time / 1000.0);
                RaiseEvent(SlidesUpdated);
            }
            slides = manifest.Slides;
            var newSlideIndex = GetActiveSlideIndexForTime(currentPosition.TotalSeconds);
            if (currentSlideIndex != newSlideIndex)
            {
                currentSlideIndex = newSlideIndex;
                RaiseEvent(CurrentSlideChanged);
            }

            // update current slide uri
            try
            {
                ISlide slide = Slides[newSlideIndex];
                currentSlide = slide.ImageUri;
            }
            catch
            {
                currentSlide = null;
            }
        }

        private void UpdateClosedCaption()
        {
            // An index of -1 means the position is before the first caption, which clears the
            // caption text.
            int transcriptEventIndex = GetActiveTranscriptEventForTime(currentPosition.TotalSeconds);
            if (transcriptEventIndex >= 0)
            {
                currentClosedCaption = manifest.Transcript[transcriptEventIndex].Text;
            }
            else
            {
                currentClosedCaption = string.Empty;
            }
        }

        /// <summary>
        /// If the pause start and pause end tags are being incorrectly constructed - this logic will have problems.
        /// </summary>
        private bool IsLivePaused(bool currentState)
        {
            // An exact match uses that event, and otherwise the nearest earlier event decides.
            // With PauseStart at 60000 and PauseEnd at 90000, a position of 75000 finds
            // PauseStart, so the presentation is paused. A position of 30000 has no earlier event
            // and keeps the passed-in state.
            int searchResult = LivePauseEvents.BinarySearch(new TimelineEvent { Time = (int)currentPosition.TotalMilliseconds });
            if (searchResult > -1)
            {
                return LivePauseEvents[searchResult].EventType == TimelineEventType.PauseStart;
            }
            else
            {
                if (~searchResult > 0)
                {
                    return LivePauseEvents[~searchResult - 1].EventType == TimelineEventType.PauseStart;
                }
            }

            return currentState;
        }

        /// <summary>
        /// Returns the slide whose time is the latest not after the position. With slide times 0,
        /// 30 and 75, a position of 50 gives a complement of 2, so index 1, and exactly 75 gives
        /// index 2. A position before the first slide gives -1.
        /// </summary>
        private int GetActiveSlideIndexForTime(double currentPosition)
        {
            int binarySearchResult = Slides.BinarySearch(new Slide { Time = currentPosition }, slideSearchComparer);
            if (binarySearchResult > -1)
            {
                return binarySearchResult;
            }

            return ~binarySearchResult - 1;
        }

        /// <summary>
        /// Keep in mind that there could be huge gaps between closed caption segments, so if you're in the middle of a gap, 
        /// the current closed caption should be empty
        /// </summary>
        private int GetActiveTranscriptEventForTime(double currentPosition)
        {
            int binarySearchResult = manifest.Transcript.BinarySearch(new TranscriptEvent { Time = currentPosition });
            if (binarySearchResult > -1)
            {
                return binarySearchResult;
            }

            return ~binarySearchResult - 1;
        }

        private bool IsWithinBounds(int slideIndex)
        {
            return (slideIndex >= 0) && (slideIndex < Slides.Count);
        }

        /// <summary>
        /// Only Live and LivePaused count; scheduled, open, ended and on-demand statuses do not.
        /// </summary>
        private static bool IsBroadcasting(PresentationPlayStatus status)
        {
            return status == PresentationPlayStatus.Live ||
                   status == PresentationPlayStatus.LivePaused;
        }

        /// <summary>
        /// Called when playback starts: the inactivity countdown stops and the ping timer runs. The
        /// ping timer is created once, and its interval is chosen then (10 s live, 30 s otherwise),
        /// so a later status change keeps the first interval.
        /// </summary>
        private void StartServerPing()
        {
            if (inactivityTimer != null)
            {
                inactivityTimer.Stop();
            }

            if (pingServerTimer == null)
            {
                pingServerTimer = new Timer();
                pingServerTimer.Interval = IsBroadcasting(PlayStatus) ? TimeSpan.FromSeconds(PollLiveEventInterval) : TimeSpan.FromSeconds(PingServerInterval);
                pingServerTimer.Tick += pingServerTimer_Tick;
            }
            pingServerTimer.Start();
        }

        /// <summary>
        /// Called on pause or stop. The ping stops and the inactivity countdown starts.
        /// InactivityTimeout is read only when the inactivity timer is first created. A zero
        /// timeout never starts it.
        /// </summary>
        private void StopServerPing()
        {
            if (pingServerTimer != null)
            {
                pingServerTimer.Stop();
            }

            if (inactivityTimer == null)
            {
                inactivityTimer = new Timer();
                inactivityTimer.Interval = InactivityTimeout;
                inactivityTimer.Tick += inactivityTimer_Tick;
            }
            if (inactivityTimer.Interval.Ticks > 0)
            {
                inactivityTimer.Start();
            }
        }

        /// <summary>
        /// The timer stays stopped while the request is out and is restarted from its completion
        /// callback, so requests never overlap. Live playback fetches events, and anything else
        /// reports state.
        /// </summary>
        private void pingServerTimer_Tick(object sender, EventArgs e)
        {
            pingServerTimer.Stop();

            if (IsBroadcasting(PlayStatus))
            {
                checkLiveEvents(() => pingServerTimer.Start());
            }
            else
            {
                reportState(() => pingServerTimer.Start());
            }
        }

        private void inactivityTimer_Tick(object sender, EventArgs e)
        {
            inactivityExceeded = true;
        }

        /// <summary>
        /// Closes the open viewing span at the given position, reporting whole seconds. A span
        /// started at 12300 ms and closed at 47900 ms reports a start of 12 and 35 seconds played.
        /// Spans shorter than 100 ms stay open, and spans under one full second are closed without
        /// a report.
        /// </summary>
        private void LogMediaPlayback(TimeSpan position)
        {
            const double MillisecondReportingThreshold = 100.0;
            if (lastStartTime != null && position.TotalMilliseconds > (double)lastStartTime + MillisecondReportingThreshold)
            {
                var startSeconds = (int)Math.Floor((double)lastStartTime / 1000.0);
                var secondsPlayed = (int)Math.Floor((position.TotalMilliseconds - (double)lastStartTime) / 1000.0);

                if (secondsPlayed > 0)
                {
                    reportMediaView(startSeconds, secondsPlayed, () => { });
                }

                lastStartTime = null;
            }
        }

        /// <summary>
        /// Opens a span only when none is open, reporting the start second with -1 as the length. A
        /// position of 12.3 s reports 12. Live smooth streaming at position zero defers instead and
        /// is checked again after 200 ms.
        /// </summary>
        private void LogPlaybackStart(TimeSpan position)
        {
            if (lastStartTime == null)
            {
                if (IsBroadcasting(PlayStatus) 
                    && MediaElementHelper.IsSmoothStreamingSource(mediaElement.Source) 
                    && position <= TimeSpan.Zero)
                {
                    HandleLiveSmoothZeroPlaybackStartReporting();
                    return;
                }

                var startSeconds = (int)Math.Floor(position.TotalMilliseconds / 1000.0);
                reportMediaView(startSeconds, -1, () => { });
                lastStartTime = position.TotalMilliseconds;
            }
        }

        /// <summary>
        /// WORKAROUND for a bug in MediaElement. During reconnect status change to Playing, player position and format throws 
        /// exception. WORKAROUND is to check back shortly after state changes and log media playback with updated position. Only effects 
        /// live Smooth Streaming playback (mediaElent with state Playing and zero position).
        /// </summary>
        private void HandleLiveSmoothZeroPlaybackStartReporting()
        {
            // Retries LogPlaybackStart with the current position after 200 ms, and keeps retrying
            // while the live smooth streaming position stays at zero.
            int delay = 200;
            var timer = new AutoStopTimer
                            {
                                Interval = TimeSpan.FromMilliseconds(delay)
                            };
            
            timer.Tick += (s, args) =>
                                {
                                    LogPlaybackStart(currentPosition);
                                };

            timer.Start();
        }
    }
}
