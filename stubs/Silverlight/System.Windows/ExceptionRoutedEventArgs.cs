// Stand-in for Silverlight's ExceptionRoutedEventArgs (System.Windows): the arguments of MediaFailed and
// ImageFailed, carrying the error.
namespace System.Windows
{
    public class ExceptionRoutedEventArgs : RoutedEventArgs
    {
        internal ExceptionRoutedEventArgs(Exception errorException) { ErrorException = errorException; }

        public Exception ErrorException { get; private set; }
    }
}
