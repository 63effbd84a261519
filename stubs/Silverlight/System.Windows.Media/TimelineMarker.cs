// Stand-in for Silverlight's TimelineMarker, TimelineMarkerCollection and the MarkerReached event's
// arguments (System.Windows.Media): the media stand-ins raise MarkerReached for each marker whose
// time their position crosses while playing.
namespace System.Windows.Media
{
    public sealed class TimelineMarker : DependencyObject
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(TimelineMarker), null);
        public static readonly DependencyProperty TypeProperty = DependencyProperty.Register("Type", typeof(string), typeof(TimelineMarker), null);
        public static readonly DependencyProperty TimeProperty = DependencyProperty.Register("Time", typeof(TimeSpan), typeof(TimelineMarker), null);

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public string Type { get => (string)GetValue(TypeProperty); set => SetValue(TypeProperty, value); }
        public TimeSpan Time { get => (TimeSpan)GetValue(TimeProperty); set => SetValue(TimeProperty, value); }
    }

    public sealed class TimelineMarkerCollection : PresentationFrameworkCollection<TimelineMarker> { }

    public delegate void TimelineMarkerRoutedEventHandler(object sender, TimelineMarkerRoutedEventArgs e);

    public sealed class TimelineMarkerRoutedEventArgs : RoutedEventArgs
    {
        public TimelineMarker Marker { get; internal set; }
    }
}
