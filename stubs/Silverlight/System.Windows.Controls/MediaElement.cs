// Stand-in for Silverlight's MediaElement (System.Windows.Controls): setting Source opens the media by
// reading its MP4 header (duration, video size); then the state, position (with the host's clock),
// rate, markers and the events follow as in Silverlight. A source that cannot be read or parsed
// raises MediaFailed and closes, as does leaving the live tree. Nothing is decoded or drawn.
using System.Windows.Media;

namespace System.Windows.Controls
{
    public sealed class MediaElement : FrameworkElement
    {
        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register("Source", typeof(Uri), typeof(MediaElement), new PropertyMetadata(null, (d, e) => ((MediaElement)d).OnSourceChanged((Uri)e.NewValue)));
        public static readonly DependencyProperty AutoPlayProperty = DependencyProperty.Register("AutoPlay", typeof(bool), typeof(MediaElement), new PropertyMetadata(true, (d, e) => ((MediaElement)d).playback.AutoPlay = (bool)e.NewValue));
        public static readonly DependencyProperty VolumeProperty = DependencyProperty.Register("Volume", typeof(double), typeof(MediaElement), new PropertyMetadata(0.5));
        public static readonly DependencyProperty IsMutedProperty = DependencyProperty.Register("IsMuted", typeof(bool), typeof(MediaElement), new PropertyMetadata(false));

        readonly MediaPlayback playback = new MediaPlayback();

        public MediaElement()
        {
            playback.StateChanged += () => CurrentStateChanged?.Invoke(this, new RoutedEventArgs { OriginalSource = this });
            playback.Opened += () => MediaOpened?.Invoke(this, new RoutedEventArgs { OriginalSource = this });
            playback.Ended += () => MediaEnded?.Invoke(this, new RoutedEventArgs { OriginalSource = this });
            playback.BufferingProgressChanged += () => BufferingProgressChanged?.Invoke(this, new RoutedEventArgs { OriginalSource = this });
            playback.Failed += (code, error) => MediaFailed?.Invoke(this, new ExceptionRoutedEventArgs(error) { OriginalSource = this });
            playback.MarkerReached += marker => MarkerReached?.Invoke(this, new TimelineMarkerRoutedEventArgs { Marker = marker, OriginalSource = this });
        }

        public Uri Source { get => (Uri)GetValue(SourceProperty); set => SetValue(SourceProperty, value); }
        public bool AutoPlay { get => (bool)GetValue(AutoPlayProperty); set => SetValue(AutoPlayProperty, value); }

        /// <summary>Between 0 and 1; 0.5 by default.</summary>
        public double Volume { get => (double)GetValue(VolumeProperty); set => SetValue(VolumeProperty, Math.Max(0, Math.Min(1, value))); }
        public bool IsMuted { get => (bool)GetValue(IsMutedProperty); set => SetValue(IsMutedProperty, value); }

        /// <summary>The playback position; setting it seeks, once the media is open.</summary>
        public TimeSpan Position { get => playback.Position; set => playback.Position = value; }

        public Duration NaturalDuration => playback.NaturalDuration;
        public int NaturalVideoWidth => playback.VideoWidth;
        public int NaturalVideoHeight => playback.VideoHeight;
        public MediaElementState CurrentState => playback.State;
        public double BufferingProgress => playback.BufferingProgress;
        public bool CanSeek => playback.IsOpen;
        public bool CanPause => playback.IsOpen;
        public TimelineMarkerCollection Markers => playback.Markers;

        /// <summary>The playback rate (Silverlight 5); a change raises RateChanged.</summary>
        public double PlaybackRate
        {
            get => playback.Rate;
            set
            {
                if (value == playback.Rate)
                    return;
                playback.SetRate(value);
                Dispatcher.BeginInvoke(() => RateChanged?.Invoke(this, new RateChangedRoutedEventArgs(playback.Rate) { OriginalSource = this }));
            }
        }

        public event RoutedEventHandler MediaOpened;
        public event RoutedEventHandler MediaEnded;
        public event EventHandler<ExceptionRoutedEventArgs> MediaFailed;
        public event RoutedEventHandler CurrentStateChanged;
        public event RoutedEventHandler BufferingProgressChanged;
        public event TimelineMarkerRoutedEventHandler MarkerReached;
        public event RateChangedRoutedEventHandler RateChanged;

        public void Play() => playback.Play();
        public void Pause() => playback.Pause();
        public void Stop() => playback.Stop();

        /// <summary>As in Silverlight, a media element taken out of the live tree loses its media.</summary>
        internal override void OnLeftLiveTree()
        {
            playback.Close();
            base.OnLeftLiveTree();
        }

        void OnSourceChanged(Uri source)
        {
            if (source == null)
                playback.Close();
            else
                playback.Open(source, MediaFetch.ReadMp4, null);
        }
    }
}
