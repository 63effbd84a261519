/*
 * Exposes a single media element to browser script. It is a scriptable object whose members
 * forward to an IMediaElementAdapter and whose events re-raise the adapter's events as scriptable
 * events. Setting Source discards the current adapter and picks a smooth-streaming or standard
 * adapter from the URI. It then wires handlers, gives the adapter's UI element to the host through
 * assignMediaElement, and reapplies the stored background. Most members dereference the adapter
 * directly, so Source must first be set to a URI that parses. Video track changes are turned into
 * a new SmoothStreamingTrackSummary, which script reads after SmoothStreamingTrackSummaryChanged
 * fires.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Browser;
using System.Windows.Media;
using Microsoft.Web.Media.SmoothStreaming;

namespace ValvaVel.Torrotec.Player.SilverlightMediaPlayerView
{
    [ScriptableType()]
    public class MediaElementLogic
    {
        /// <summary>
        /// Host callback that receives the adapter's element after creation, and null when the
        /// adapter is discarded.
        /// </summary>
        private Action<UIElement> assignMediaElement;

        /// <summary>
        /// Host callback that receives the action built in the OnFocus setter.
        /// </summary>
        private Action<Action> setElementOnFocusAction;

        /// <summary>
        /// Current adapter. It is null until Source is set, and stays null after Source is set to
        /// text that does not parse as a URI.
        /// </summary>
        private IMediaElementAdapter mediaElement;

        /// <summary>
        /// Kept here so the brush can be reapplied to each adapter that CreateMediaElement builds
        /// later.
        /// </summary>
        private Brush background;

        private ScriptObject onFocus;

        public MediaElementLogic(Action<UIElement> assignMediaElement, Action<Action> setElementOnFocusAction)
        {
            this.assignMediaElement = assignMediaElement;
            this.setElementOnFocusAction = setElementOnFocusAction;
            // Starts from the shared empty summary, so script sees TrackCount 0 before any track
            // change.
            SmoothStreamingTrackSummary = ScriptableSmoothStreamingTrackSummary.Empty;
        }

        [ScriptableMember()]
        public bool IsSmoothStreaming
        {
            get
            {
                // This returns false when no adapter exists, because an is-test on null fails.
                return mediaElement is SmoothMediaElementAdapter;
            }
        }

        [ScriptableMember()]
        public string LoggingUrl
        {
            get
            {
                return mediaElement.LoggingUrl;
            }

            set
            {
                mediaElement.LoggingUrl = value;
            }
        }

        [ScriptableMember()]
        public string Source
        {
            get
            {
                if (mediaElement == null)
                {
                    return null;
                }
                else
                {
                    return mediaElement.Source.ToString();
                }
            }

            set
            {
                // The old adapter is always discarded first, so a value that fails Uri.TryCreate
                // leaves no adapter at all. Every member that dereferences the adapter then throws
                // until Source is set again.
                DestroyMediaElement();
                Uri sourceUri;
                if (Uri.TryCreate(value, UriKind.RelativeOrAbsolute, out sourceUri))
                {
                    // Handlers are wired and the element is given to the host before the adapter's
                    // Source is assigned.
                    CreateMediaElement(MediaElementHelper.IsSmoothStreamingSource(sourceUri));
                    mediaElement.Source = sourceUri;
                }
            }
        }

        [ScriptableMember()]
        public string CurrentState
        {
            get
            {
                return mediaElement.CurrentState.ToString();
            }
        }

        [ScriptableMember()]
        public double NaturalDuration
        {
            get
            {
                // The result is in milliseconds, and is 0 whenever the duration carries no
                // TimeSpan.
                return mediaElement.NaturalDuration.HasTimeSpan ? mediaElement.NaturalDuration.TimeSpan.TotalMilliseconds : 0;
            }
        }

        [ScriptableMember()]
        public double Position
        {
            get
            {
                return mediaElement.Position.TotalMilliseconds;
            }

            set
            {
                // Script works in milliseconds; for example 1500 seeks to 1.5 seconds.
                mediaElement.Position = TimeSpan.FromMilliseconds(value);
            }
        }

        [ScriptableMember()]
        public double Volume
        {
            get
            {
                return mediaElement.Volume;
            }

            set
            {
                mediaElement.Volume = value;
            }
        }

        [ScriptableMember()]
        public bool IsMuted
        {
            get
            {
                return mediaElement.IsMuted;
            }

            set
            {
                mediaElement.IsMuted = value;
            }
        }

        [ScriptableMember()]
        public int NaturalVideoWidth
        {
            get
            {
                return mediaElement.NaturalVideoWidth;
            }
        }

        [ScriptableMember()]
        public int NaturalVideoHeight
        {
            get
            {
                return mediaElement.NaturalVideoHeight;
            }
        }

        [ScriptableMember()]
        public bool CanSeek
        {
            get
            {
                return mediaElement.CanSeek;
            }
        }

        [ScriptableMember()]
        public bool IsAtEnd
        {
            get
            {
                return mediaElement.IsAtEnd;
            }
        }

        [ScriptableMember()]
        public double BufferingProgress
        {
            get
            {
                return mediaElement.BufferingProgress;
            }
        }

        [ScriptableMember()]
        public double PlaybackRate
        {
            get
            {
                // Script gets 1 both when no adapter exists and when the adapter reports no rate.
                return mediaElement == null ? 1 : mediaElement.PlaybackRate ?? 1;
            }

            set
            {
                mediaElement.SetPlaybackRate(value);
            }
        }

        [ScriptableMember()]
        public ScriptableSmoothStreamingTrackSummary SmoothStreamingTrackSummary { get; set; }

        [ScriptableMember()]
        public int AudioStreamCount
        {
            get
            {
                return mediaElement.AudioStreamCount;
            }
        }

        [ScriptableMember()]
        public int AudioStreamIndex
        {
            get
            {
                // A null stream index from the adapter is reported to script as -1.
                return mediaElement.AudioStreamIndex ?? -1;
            }

            set
            {
                mediaElement.AudioStreamIndex = value;
            }
        }

        /// <summary>
        /// These events are raised through RaiseEvent with a ScriptableEventArgs, except
        /// MarkerReached and MediaFailed, which carry their own argument types.
        /// </summary>
        [ScriptableMember()]
        public event EventHandler MediaOpened;

        [ScriptableMember()]
        public event EventHandler MediaEnded;

        [ScriptableMember()]
        public event EventHandler CurrentStateChanged;

        [ScriptableMember()]
        public event EventHandler<ScriptableMarkerReachedEventArgs> MarkerReached;

        [ScriptableMember()]
        public event EventHandler<ScriptableErrorEventArgs> MediaFailed;

        [ScriptableMember()]
        public event EventHandler SmoothStreamingTrackSummaryChanged;

        [ScriptableMember()]
        public event EventHandler RateChanged;

        [ScriptableMember()]
        public void Play()
        {
            mediaElement.Play();
        }

        [ScriptableMember()]
        public void Pause()
        {
            mediaElement.Pause();
        }

        [ScriptableMember()]
        public void Stop()
        {
            mediaElement.Stop();
        }

        [ScriptableMember()]
        public ScriptObject OnFocus
        {
            get
            {
                return onFocus;
            }
            set
            {
                // Null is rejected. The lambda reads the field at call time, so each later
                // assignment changes what runs, and each assignment re-registers the action with
                // the host.
                if (value == null)
                {
                    throw new ArgumentNullException();
                }
                onFocus = value;
                setElementOnFocusAction(() =>
                {
                    if (onFocus != null)
                    {
                        onFocus.InvokeSelf();
                    }
                });
            }
        }

        public void SetBackground(Brush background)
        {
            this.background = background;
            applyBackgroundToMediaElement();
        }

        private void applyBackgroundToMediaElement()
        {
            // This runs both from SetBackground and after an adapter is created, so the background
            // can be set before or after Source.
            if ((background != null) && (mediaElement != null))
            {
                mediaElement.SetBackground(background);
            }
        }

        protected void OnMarkerReached(TimelineMarker marker)
        {
            // The marker's text, time and type are copied into a scriptable object for script
            // handlers.
            var e = new ScriptableMarkerReachedEventArgs()
            {
                Marker = new ScriptableTimelineMarker()
                {
                    Text = marker.Text,
                    Time = marker.Time,
                    Type = marker.Type
                }
            };
            // Copying the delegate to a local means the null check and the call use the same
            // subscriber list.
            var handler = MarkerReached;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        protected void OnMediaFailed(int code, string type, string message)
        {
            var e = new ScriptableErrorEventArgs()
            {
                ErrorCode = code,
                ErrorMessage = message,
                ErrorType = type
            };
            var handler = MediaFailed;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        private void DestroyMediaElement()
        {
            // This removes every handler that CreateMediaElement attached, so the old adapter's
            // events no longer reach script. The host is told to drop the element even when no
            // adapter existed.
            if (mediaElement != null)
            {
                mediaElement.MediaOpened -= mediaElement_MediaOpened;
                mediaElement.MediaEnded -= mediaElement_MediaEnded;
                mediaElement.CurrentStateChanged -= mediaElement_CurrentStateChanged;
                mediaElement.MarkerReached -= mediaElement_MarkerReached;
                mediaElement.MediaFailed -= mediaElement_MediaFailed;
                mediaElement.PlaybackTrackChanged -= mediaElement_PlaybackTrackChanged;
                mediaElement.SmoothStreamingErrorOccurred -= mediaElement_SmoothStreamingErrorOccurred;
                mediaElement.BufferingProgressChanged -= mediaElement_BufferingProgressChanged;
                mediaElement.RateChanged -= mediaElement_RateChanged;
                mediaElement = null;
            }
            assignMediaElement(null);
        }

        private void CreateMediaElement(bool isSmoothStreaming)
        {
            if (isSmoothStreaming)
            {
                mediaElement = new SmoothMediaElementAdapter();
            }
            else
            {
                mediaElement = new StandardMediaElementAdapter();
            }
            mediaElement.MediaOpened += mediaElement_MediaOpened;
            mediaElement.MediaEnded += mediaElement_MediaEnded;
            mediaElement.CurrentStateChanged += mediaElement_CurrentStateChanged;
            mediaElement.MarkerReached += mediaElement_MarkerReached;
            mediaElement.MediaFailed += mediaElement_MediaFailed;
            mediaElement.PlaybackTrackChanged += mediaElement_PlaybackTrackChanged;
            mediaElement.SmoothStreamingErrorOccurred += mediaElement_SmoothStreamingErrorOccurred;
            mediaElement.BufferingProgressChanged += mediaElement_BufferingProgressChanged;
            mediaElement.RateChanged += mediaElement_RateChanged;
            // The element reaches the host only after all handlers are attached.
            assignMediaElement(mediaElement.Element);
            applyBackgroundToMediaElement();
        }

        private void CreateMediaElementIfNecessary(Uri sourceUri)
        {
            var isSmoothStreaming = MediaElementHelper.IsSmoothStreamingSource(sourceUri);
            // The adapter is rebuilt only when none exists or its kind does not match the URI. For
            // example, a standard adapter given a smooth-streaming URI is destroyed and replaced.
            if (mediaElement == null || (isSmoothStreaming && !(mediaElement is SmoothMediaElementAdapter)) || (!isSmoothStreaming && !(mediaElement is StandardMediaElementAdapter)))
            {
                DestroyMediaElement();
                CreateMediaElement(isSmoothStreaming);
            }
        }

        void mediaElement_CurrentStateChanged(object sender, RoutedEventArgs e)
        {
            RaiseEvent(CurrentStateChanged);
        }

        void mediaElement_BufferingProgressChanged(object sender, RoutedEventArgs e)
        {
        }

        void mediaElement_MediaOpened(object sender, RoutedEventArgs e)
        {
            RaiseEvent(MediaOpened);
        }

        void mediaElement_MediaEnded(object sender, RoutedEventArgs e)
        {
            RaiseEvent(MediaEnded);
        }

        void mediaElement_PlaybackTrackChanged(object sender, TrackChangedEventArgs e)
        {
            if (e.StreamType != MediaStreamType.Video)
            {
                //Ignore audio track changed notifications.
                return;
            }

            SmoothStreamingTrackLevel currentTrack = null;
            List<SmoothStreamingTrackLevel> tracks = new List<SmoothStreamingTrackLevel>();
            // Width and height come from the MaxWidth and MaxHeight track attributes, and
            // UInt64.Parse throws out of this handler if they are not unsigned integers. The
            // current level is found by comparing bitrates with the new track's bitrate.
            foreach(var track in e.NewTrack.Stream.AvailableTracks)
            {
                SmoothStreamingTrackLevel level = new SmoothStreamingTrackLevel();
                level.Bitrate = track.Bitrate;
                level.Width = UInt64.Parse(track.Attributes["MaxWidth"]);
                level.Height = UInt64.Parse(track.Attributes["MaxHeight"]);

                if(level.Bitrate == e.NewTrack.Bitrate)
                    currentTrack = level;

                tracks.Add(level);
            }

            // Levels are handed to script in bitrate order, and currentIndex refers to that order.
            tracks = tracks.OrderBy(a => a.Bitrate).ToList();
            // For example, bitrates 3000, 1000 and 2000 with the current track at 2000 sort to
            // 1000, 2000, 3000, giving currentIndex 1. If no level matched, currentTrack stays
            // null and IndexOf returns -1.
            var currentIndex = tracks.IndexOf(currentTrack);

            // The summary is replaced before the event is raised, so handlers read the new levels.
            SmoothStreamingTrackSummary = new ScriptableSmoothStreamingTrackSummary(tracks, currentIndex);
            RaiseEvent(SmoothStreamingTrackSummaryChanged);
        }

        void mediaElement_MarkerReached(object sender, TimelineMarkerRoutedEventArgs e)
        {
            OnMarkerReached(e.Marker);
        }

        void mediaElement_MediaFailed(object sender, ExceptionRoutedEventArgs e)
        {
            var message = e.ErrorException == null ? string.Empty : e.ErrorException.Message;
            var type = e.ErrorException == null ? string.Empty : e.ErrorException.GetType().ToString();

            // The error code passed is 0. The type is the exception's full type name, and both
            // strings are empty when no exception is attached.
            OnMediaFailed(0, type, message);
        }

        void mediaElement_SmoothStreamingErrorOccurred(object sender, SmoothStreamingErrorEventArgs e)
        {
        }

        void mediaElement_RateChanged(object sender, RoutedEventArgs e)
        {
            RaiseEvent(RateChanged);
        }

        private void RaiseEvent(EventHandler handler)
        {
            RaiseEvent(handler, new ScriptableEventArgs());
        }

        /// <summary>
        /// Each handler receives this object as the sender.
        /// </summary>
        private void RaiseEvent(EventHandler handler, EventArgs args)
        {
            if (handler != null)
            {
                handler(this, args);
            }
        }
    }
}
