/*
 * Declares the media element surface that player code works against: source, transport calls,
 * position, volume, video size, state and buffering, plus routed and Smooth Streaming events, so
 * callers need no concrete element type.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using Microsoft.Web.Media.SmoothStreaming;

namespace ValvaVel.Torrotec.SilverlightPlayer.Core
{
    public interface IMediaElementAdapter
    {
        string LoggingUrl { get; set; }
        Uri Source { get; set; }
        MediaElementState CurrentState { get; }
        Duration NaturalDuration { get; }
        TimeSpan Position { get; set; }
        double Volume { get; set; }
        bool IsMuted { get; set; }
        int NaturalVideoWidth { get; }
        int NaturalVideoHeight { get; }
        bool CanSeek { get; }
        bool MayAdjustPlaybackRate { get; }
        /// <summary>
        /// The element's Dispatcher, for marshalling calls onto the thread that owns the element.
        /// </summary>
        Dispatcher Dispatcher { get; }
        VideoBrush VideoBrush { get; }
        UIElement Element { get; }
        bool IsAtEnd { get; }
        DateTime? LiveStartTimeUtc { get; set; }
        /// <summary>
        /// Read-only and nullable here; rate changes go through SetPlaybackRate, which sits
        /// alongside MayAdjustPlaybackRate.
        /// </summary>
        double? PlaybackRate { get; }
        double BufferingProgress { get; }
        event RoutedEventHandler MediaOpened;
        event RoutedEventHandler CurrentStateChanged;
        event TimelineMarkerRoutedEventHandler MarkerReached;
        event EventHandler<ExceptionRoutedEventArgs> MediaFailed;
        event EventHandler<TrackChangedEventArgs> PlaybackTrackChanged;
        event EventHandler<SmoothStreamingErrorEventArgs> SmoothStreamingErrorOccurred;
        event RoutedEventHandler BufferingProgressChanged;
        void Play();
        void Pause();
        void Stop();
        void SetPlaybackRate(double playbackRate);
    }
}
