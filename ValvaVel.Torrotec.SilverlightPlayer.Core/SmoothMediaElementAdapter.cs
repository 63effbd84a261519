/*
 * Wraps the Smooth Streaming media element so it can serve as an IMediaElementAdapter, forwarding
 * most interface members to the base element's own properties and events. The element itself is
 * kept invisible, and its picture is exposed through a VideoBrush that OnApplyTemplate binds to
 * the templated inner MediaElement. An advanced logging plugin is attached at construction and
 * reports to the URL set through LoggingUrl.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Web.Media.Diagnostics;
using Microsoft.Web.Media.SmoothStreaming;

namespace ValvaVel.Torrotec.SilverlightPlayer.Core
{
    public class SmoothMediaElementAdapter : SmoothStreamingMediaElement, IMediaElementAdapter
    {
        /// <summary>
        /// Backs VideoBrush as a dependency property with no default metadata; only this class sets
        /// it.
        /// </summary>
        public static readonly DependencyProperty VideoBrushProperty =
            DependencyProperty.Register("VideoBrush", typeof(VideoBrush), typeof(SmoothMediaElementAdapter), null);

        public SmoothMediaElementAdapter()
        {
            VideoBrush = new VideoBrush {Stretch = Stretch.Uniform};


            // The element is transparent, ignores input and does not start on its own, so it is
            // seen only through VideoBrush and plays only on request.
            Name = "mediaElement_xyz123";
            AutoPlay = false;
            Opacity = 0;
            IsHitTestVisible = false;

            // AdvancedLogTimerInterval is set by a field initializer, so it already holds 30
            // seconds when the plugin is configured here.
            advancedLoggingPlugin = new AdvancedLoggingPlugin();
            advancedLoggingPlugin.TimerInterval = AdvancedLogTimerInterval;
            advancedLoggingPlugin.SmoothStreamingMediaElement = this;
        }

        public string LoggingUrl
        {
            get { return smoothStreamingLogUrl; }
            set
            {
                smoothStreamingLogUrl = value;
                // Each set replaces the plugin's log list with just this one URL.
                advancedLoggingPlugin.ApplicationLogUrls = new List<string> { value };
            }
        }

        public VideoBrush VideoBrush
        {
            get { return GetValue(VideoBrushProperty) as VideoBrush; }
            private set { SetValue(VideoBrushProperty, value); }
        }


        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Both template parts are looked up by name; the brush is registered in the root
            // panel's resources under a fixed key so template elements can paint with it, then
            // pointed at the inner MediaElement.
            MediaElement smoothMediaElement = GetTemplateChild("MediaElement") as MediaElement;
            Panel root = GetTemplateChild("RootElement") as Panel;
            root.Resources.Add("xyzabc_videoBrush", VideoBrush);

            VideoBrush.SetSource(smoothMediaElement);
        }

        #region IMediaElementAdapter Members

        public UIElement Element
        {
            get { return this; }
        }


        public bool IsAtEnd
        {
            get
            {
                // True only when the duration is known and the position is within endedWindow of
                // it; with a 60s duration, 59.2s plus 1s reaches 60s and counts as the end.
                return (NaturalDuration.HasTimeSpan) && (Position.Add(endedWindow) >= NaturalDuration.TimeSpan);
            }
        }


        /// <summary>
        /// This adapter reports no live start time, and assignments are ignored.
        /// </summary>
        public DateTime? LiveStartTimeUtc
        {
            get
            {
                return null;
            }
            set
            {
                return; /* Do nothing. */
            }
        }


        Uri IMediaElementAdapter.Source
        {
            get
            {
                return SmoothStreamingSource;
            }
            set
            {
                // Null clears the source; anything else must look like a manifest URI per
                // MediaElementHelper, so a plain .mp4 address throws ArgumentException.
                if ((value == null) || MediaElementHelper.IsSmoothStreamingSource(value))
                    SmoothStreamingSource = value;
                else
                    throw new ArgumentException("A smooth streaming source URI was expected.");
            }
        }
        
        MediaElementState IMediaElementAdapter.CurrentState
        {
            get { return CurrentState; }
        }

        /// <summary>
        /// Smooth streaming does not support mutating the playback rate at runtime.
        /// </summary>
        public bool MayAdjustPlaybackRate
        {
            get { return false; }
        }

        Duration IMediaElementAdapter.NaturalDuration
        {
            get { return NaturalDuration; }
        }

        TimeSpan IMediaElementAdapter.Position
        {
            get
            {
                return Position;
            }
            set
            {
                Position = value;
            }
        }

        double IMediaElementAdapter.Volume
        {
            get { return Volume; }
            set { Volume = value; }
        }

        bool IMediaElementAdapter.IsMuted
        {
            get { return IsMuted; }
            set { IsMuted = value; }
        }

        int IMediaElementAdapter.NaturalVideoWidth
        {
            get { return NaturalVideoWidth; }
        }

        int IMediaElementAdapter.NaturalVideoHeight
        {
            get { return NaturalVideoHeight; }
        }

        bool IMediaElementAdapter.CanSeek
        {
            get { return CanSeek; }
        }
        System.Windows.Threading.Dispatcher IMediaElementAdapter.Dispatcher
        {
            get { return Dispatcher; }
        }

        double IMediaElementAdapter.BufferingProgress
        {
            get { return BufferingProgress; }
        }

        double? IMediaElementAdapter.PlaybackRate
        {
            get { return PlaybackRate; }
        }

        /// <summary>
        /// The interface events add and remove handlers directly on the base element's events, so
        /// subscribing through the interface or the class reaches the same handler list.
        /// </summary>
        event RoutedEventHandler IMediaElementAdapter.MediaOpened
        {
            add { MediaOpened += value; }
            remove { MediaOpened -= value; }
        }

        event RoutedEventHandler IMediaElementAdapter.CurrentStateChanged
        {
            add { CurrentStateChanged += value; }
            remove { CurrentStateChanged -= value; }
        }

        event TimelineMarkerRoutedEventHandler IMediaElementAdapter.MarkerReached
        {
            add { MarkerReached += value; }
            remove { MarkerReached -= value; }
        }

        event EventHandler<ExceptionRoutedEventArgs> IMediaElementAdapter.MediaFailed
        {
            add { MediaFailed += value; }
            remove { MediaFailed -= value; }
        }
        
        event EventHandler<TrackChangedEventArgs> IMediaElementAdapter.PlaybackTrackChanged
        {
            add { PlaybackTrackChanged += value; }
            remove { PlaybackTrackChanged -= value; }
        }

        event EventHandler<SmoothStreamingErrorEventArgs> IMediaElementAdapter.SmoothStreamingErrorOccurred
        {
            add { SmoothStreamingErrorOccurred += value; }
            remove { SmoothStreamingErrorOccurred -= value; }
        }

        event RoutedEventHandler IMediaElementAdapter.BufferingProgressChanged
        {
            add { BufferingProgressChanged += value; }
            remove { BufferingProgressChanged -= value; }
        }

        /// <summary>
        /// Forwards the requested rate to the base element unchanged.
        /// </summary>
        void IMediaElementAdapter.SetPlaybackRate(double value)
        {
            SetPlaybackRate(value);
        }
        #endregion

        #region private members

        private AdvancedLoggingPlugin advancedLoggingPlugin;
        private string smoothStreamingLogUrl;
        /// <summary>
        /// Tolerance used by IsAtEnd: positions within this span of the natural duration count as
        /// ended.
        /// </summary>
        private TimeSpan endedWindow = TimeSpan.FromSeconds(1);
        private readonly TimeSpan AdvancedLogTimerInterval = TimeSpan.FromSeconds(30);

        #endregion private members
    }
}
