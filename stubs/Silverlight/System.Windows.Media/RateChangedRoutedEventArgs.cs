// Stand-in for Silverlight 5's RateChangedRoutedEventArgs (System.Windows.Media): the arguments of
// MediaElement.RateChanged, raised when the playback rate changes.
namespace System.Windows.Media
{
    public delegate void RateChangedRoutedEventHandler(object sender, RateChangedRoutedEventArgs e);

    public sealed class RateChangedRoutedEventArgs : RoutedEventArgs
    {
        internal RateChangedRoutedEventArgs(double newRate) { NewRate = newRate; }

        public double NewRate { get; private set; }
    }
}
