/*
 * Declares the player the rest of the application drives: playback control and position, slides,
 * chapters, transcript and captions, presentation metadata and feature flags, volume, playback
 * rate and an inactivity timeout, with events for state, position, slide, play status, rate and
 * inactivity changes. Initialize hands the player a manifest, a clip and delegates for polling
 * status, reporting errors, state and media views, and fetching live events.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;

namespace ValvaVel.Torrotec.SilverlightPlayer.Core
{
    public interface ITorrotecPlayer
    {
        MediaElementState CurrentState { get; }
        TimeSpan Duration { get; }
        TimeSpan CurrentPosition { get; set; }
        TimeSpan PlayPosition { get; }
        double? LastStartPosition { get; }
        Uri CurrentSlide { get; }
        int CurrentSlideIndex { get; }
        string CurrentClosedCaption { get; }
        bool HasClosedCaption { get; }
        bool CanSearchPresentationText { get; }
        bool HasSlideContent { get; }
        List<ISlide> Slides { get; }
        List<Chapter> Chapters { get; }
        List<TranscriptEvent> Transcript { get; }
        PresentationMetaData MetaData { get; }
        double Volume { get; set; }
        bool IsMuted { get; set; }
        PresentationPlayStatus PlayStatus { get; }
        bool PollingEnabled { get; }
        bool ForumEnabled { get; }
        bool SharingEnabled { get; }
        bool WasMediaOpened { get; }
        bool IsAudioOnly { get; }
        PresentationClip Clip { get; }
        SmoothStreamingTrackSummary SmoothStreamingTrackSummary { get; }
        TimeSpan InactivityTimeout { get; set; }
        Type MediaElementType { get; }
        double PlaybackRate { get; set; }
        bool MayAdjustPlaybackRate { get; }

        event EventHandler<MediaElementEventArgs> MediaElementCreated;
        event EventHandler Loaded;
        event EventHandler CurrentStateChanged;
        event EventHandler CurrentPositionChanged;
        event EventHandler MediaOpened;
        event EventHandler PlayStatusChanged;
        event EventHandler SlidesUpdated;
        event EventHandler CurrentSlideChanged;
        event EventHandler ClipEnded;
        event EventHandler SmoothStreamingTrackSummaryChanged;
        event EventHandler InactivityExceeded;
        event EventHandler PlaybackRateChanged;
        event EventHandler MayAdjustPlaybackRateChanged;

        void Play();
        void Pause();
        void Stop();
        void Unload();

        /// <summary>
        /// The delegate shapes resemble the IReportingStrategy and IPlayerDataStrategy calls with
        /// the playback ticket and other leading arguments left out, so the player needs no service
        /// reference; pollPlayStatus, for instance, takes the callback that receives a
        /// PresentationStatus.
        /// </summary>
        void Initialize(Manifest manifest, PresentationClip clip, bool interactivityEnabled, Action<Action<PresentationStatus>> pollPlayStatus, Action<string> reportErrorMessage, Action<Action> reportState, Action<int, int, Action> reportMediaView, Action<int, int, Action<List<TimelineEvent>>> getLiveEvents);
    }
}
