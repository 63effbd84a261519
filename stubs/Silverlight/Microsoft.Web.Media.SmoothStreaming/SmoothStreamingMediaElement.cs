// Stand-in for the IIS Smooth Streaming client's SmoothStreamingMediaElement
// (Microsoft.Web.Media.SmoothStreaming): a control whose template holds a Panel "RootElement" with a
// MediaElement "MediaElement". Setting SmoothStreamingSource reads the client manifest (.ism/Manifest:
// duration, streams, quality levels); then the state, position (with the host's clock), markers and
// events follow as for MediaElement. Tracks are the quality levels: playback starts on the lowest
// video bitrate and moves to the highest after 2 s of playing, raising PlaybackTrackChanged each time.
// A manifest that cannot be read raises SmoothStreamingErrorOccurred and MediaFailed, and closes;
// leaving the live tree closes too.
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Microsoft.Web.Media.SmoothStreaming
{
    public class SmoothStreamingMediaElement : Control
    {
        public static readonly DependencyProperty SmoothStreamingSourceProperty = DependencyProperty.Register("SmoothStreamingSource", typeof(Uri), typeof(SmoothStreamingMediaElement), new PropertyMetadata(null, (d, e) => ((SmoothStreamingMediaElement)d).OnSourceChanged((Uri)e.NewValue)));
        public static readonly DependencyProperty AutoPlayProperty = DependencyProperty.Register("AutoPlay", typeof(bool), typeof(SmoothStreamingMediaElement), new PropertyMetadata(true, (d, e) => ((SmoothStreamingMediaElement)d).playback.AutoPlay = (bool)e.NewValue));
        public static readonly DependencyProperty VolumeProperty = DependencyProperty.Register("Volume", typeof(double), typeof(SmoothStreamingMediaElement), new PropertyMetadata(0.5));
        public static readonly DependencyProperty IsMutedProperty = DependencyProperty.Register("IsMuted", typeof(bool), typeof(SmoothStreamingMediaElement), new PropertyMetadata(false));

        /// <summary>Playing time after which the heuristic moves to the highest video bitrate.</summary>
        static readonly TimeSpan UpgradeAfter = TimeSpan.FromSeconds(2);

        readonly MediaPlayback playback = new MediaPlayback();
        SmoothManifest manifest;
        TrackInfo videoTrack;

        public SmoothStreamingMediaElement()
        {
            playback.StateChanged += () => CurrentStateChanged?.Invoke(this, new RoutedEventArgs { OriginalSource = this });
            playback.Opened += () => MediaOpened?.Invoke(this, new RoutedEventArgs { OriginalSource = this });
            playback.Ended += () => MediaEnded?.Invoke(this, new RoutedEventArgs { OriginalSource = this });
            playback.BufferingProgressChanged += () => BufferingProgressChanged?.Invoke(this, new RoutedEventArgs { OriginalSource = this });
            playback.MarkerReached += marker => MarkerReached?.Invoke(this, new TimelineMarkerRoutedEventArgs { Marker = marker, OriginalSource = this });
            playback.Failed += (code, error) =>
            {
                SmoothStreamingErrorOccurred?.Invoke(this, new SmoothStreamingErrorEventArgs(code, error.Message, error));
                MediaFailed?.Invoke(this, new ExceptionRoutedEventArgs(error) { OriginalSource = this });
            };
            playback.Played += OnPlayed;
            Template = new ControlTemplate { TargetType = typeof(SmoothStreamingMediaElement), Factory = BuildTemplate };
        }

        public Uri SmoothStreamingSource { get => (Uri)GetValue(SmoothStreamingSourceProperty); set => SetValue(SmoothStreamingSourceProperty, value); }
        public bool AutoPlay { get => (bool)GetValue(AutoPlayProperty); set => SetValue(AutoPlayProperty, value); }

        /// <summary>Between 0 and 1; 0.5 by default.</summary>
        public double Volume { get => (double)GetValue(VolumeProperty); set => SetValue(VolumeProperty, Math.Max(0, Math.Min(1, value))); }
        public bool IsMuted { get => (bool)GetValue(IsMutedProperty); set => SetValue(IsMutedProperty, value); }

        /// <summary>The playback position; setting it seeks, once the manifest is read.</summary>
        public TimeSpan Position { get => playback.Position; set => playback.Position = value; }

        public Duration NaturalDuration => playback.NaturalDuration;
        public MediaElementState CurrentState => playback.State;
        public double BufferingProgress => playback.BufferingProgress;
        public bool CanSeek => playback.IsOpen;
        public TimelineMarkerCollection Markers => playback.Markers;
        public double? PlaybackRate => playback.Rate;

        /// <summary>The current video track's MaxWidth (else the stream's display width).</summary>
        public int NaturalVideoWidth => TrackSize("MaxWidth", "Width") ?? playback.VideoWidth;

        /// <summary>The current video track's MaxHeight (else the stream's display height).</summary>
        public int NaturalVideoHeight => TrackSize("MaxHeight", "Height") ?? playback.VideoHeight;

        public event RoutedEventHandler MediaOpened;
        public event RoutedEventHandler MediaEnded;
        public event EventHandler<ExceptionRoutedEventArgs> MediaFailed;
        public event RoutedEventHandler CurrentStateChanged;
        public event RoutedEventHandler BufferingProgressChanged;
        public event TimelineMarkerRoutedEventHandler MarkerReached;
        public event EventHandler<TrackChangedEventArgs> PlaybackTrackChanged;
        public event EventHandler<SmoothStreamingErrorEventArgs> SmoothStreamingErrorOccurred;

        public void Play() => playback.Play();
        public void Pause() => playback.Pause();
        public void Stop() => playback.Stop();

        /// <summary>Plays at <paramref name="rate"/> (negative rewinds) once the manifest is read.</summary>
        public void SetPlaybackRate(double rate)
        {
            if (rate == 0 || double.IsNaN(rate) || double.IsInfinity(rate))
                throw new ArgumentOutOfRangeException(nameof(rate), "The playback rate must be a finite, non-zero number.");
            playback.SetRate(rate);
        }

        /// <summary>As a MediaElement, the element loses its media when taken out of the live tree.</summary>
        internal override void OnLeftLiveTree()
        {
            playback.Close();
            base.OnLeftLiveTree();
        }

        void OnSourceChanged(Uri source)
        {
            manifest = null;
            videoTrack = null;
            if (source == null)
                playback.Close();
            else
                playback.Open(source, MediaFetch.ReadSmoothManifest, OnManifestRead);
        }

        /// <summary>Starts on the lowest video bitrate.</summary>
        void OnManifestRead(MediaHeader header)
        {
            manifest = (SmoothManifest)header;
            StreamInfo video = manifest.Streams.FirstOrDefault(s => s.Type == MediaStreamType.Video && s.AvailableTracks.Count > 0);
            if (video != null)
                ChangeTrack(video.AvailableTracks.OrderBy(t => t.Bitrate).First());
        }

        /// <summary>The bandwidth heuristic: after some playing time, the highest video bitrate.</summary>
        void OnPlayed()
        {
            if (videoTrack == null || playback.PlayedTime < UpgradeAfter)
                return;
            TrackInfo highest = videoTrack.Stream.AvailableTracks.OrderBy(t => t.Bitrate).Last();
            if (highest != videoTrack)
                ChangeTrack(highest);
        }

        void ChangeTrack(TrackInfo track)
        {
            videoTrack = track;
            var args = new TrackChangedEventArgs(track);
            Dispatcher.BeginInvoke(() => PlaybackTrackChanged?.Invoke(this, args));
        }

        int? TrackSize(string name, string oldName)
        {
            if (videoTrack == null)
                return null;
            if ((videoTrack.Attributes.TryGetValue(name, out string text) || videoTrack.Attributes.TryGetValue(oldName, out text)) && int.TryParse(text, out int size))
                return size;
            return null;
        }

        static UIElement BuildTemplate(FrameworkElement templatedParent)
        {
            var root = new Grid { Name = "RootElement" };
            var media = new MediaElement { Name = "MediaElement", AutoPlay = false };
            root.Children.Add(media);
            root.RegisterScopedName(root.Name, root);
            root.RegisterScopedName(media.Name, media);
            return root;
        }
    }
}
