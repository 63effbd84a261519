// Stand-in for Silverlight's bitmaps (System.Windows.Media.Imaging): BitmapImage fetches its UriSource
// (a file, a web address, a package resource or an address relative to the package) and reads the
// PNG's or JPEG's header for its pixel size, then raises DownloadProgress and ImageOpened, or
// ImageFailed (SetSource reads a stream's header at once); WriteableBitmap holds a real Pixels
// array. Nothing is decoded or drawn: Render leaves the pixels as they are, since there is no renderer.
using System.Windows.Media;

namespace System.Windows.Media.Imaging
{
    public abstract class BitmapSource : ImageSource
    {
        internal BitmapSource() { }

        public int PixelWidth { get; internal set; }
        public int PixelHeight { get; internal set; }
    }

    public sealed class BitmapImage : BitmapSource
    {
        public static readonly DependencyProperty UriSourceProperty = DependencyProperty.Register("UriSource", typeof(Uri), typeof(BitmapImage), new PropertyMetadata(null, (d, e) => ((BitmapImage)d).Load((Uri)e.NewValue)));

        int generation;

        public BitmapImage() { }

        public BitmapImage(Uri uriSource) { UriSource = uriSource; }

        public Uri UriSource { get => (Uri)GetValue(UriSourceProperty); set => SetValue(UriSourceProperty, value); }

        /// <summary>True once the image has opened (stand-in hook: an Image shown later still learns it).</summary>
        internal bool IsOpened { get; private set; }

        /// <summary>The error of a failed load, else null (stand-in hook, as IsOpened).</summary>
        internal Exception Failure { get; private set; }

        public event EventHandler<DownloadProgressEventArgs> DownloadProgress;
        public event EventHandler<RoutedEventArgs> ImageOpened;
        public event EventHandler<ExceptionRoutedEventArgs> ImageFailed;

        /// <summary>Takes the image from a stream (its header gives the pixel size); a pending load is dropped.</summary>
        public void SetSource(IO.Stream streamSource)
        {
            generation++;
            (PixelWidth, PixelHeight) = MediaFetch.ReadImageSize(streamSource);
            Failure = null;
            IsOpened = true;
        }

        void Load(Uri uri)
        {
            int current = ++generation;
            IsOpened = false;
            Failure = null;
            PixelWidth = PixelHeight = 0;
            if (uri == null)
                return;
            MediaFetch.Read(uri, MediaFetch.ReadImageSize,
                size =>
                {
                    if (current != generation)
                        return;
                    PixelWidth = size.Width;
                    PixelHeight = size.Height;
                    IsOpened = true;
                    DownloadProgress?.Invoke(this, new DownloadProgressEventArgs(100));
                    ImageOpened?.Invoke(this, new RoutedEventArgs { OriginalSource = this });
                },
                error =>
                {
                    if (current != generation)
                        return;
                    Failure = new Exception("AG_E_NETWORK_ERROR: " + error.Message, error);
                    ImageFailed?.Invoke(this, new ExceptionRoutedEventArgs(Failure) { OriginalSource = this });
                });
        }
    }

    public sealed class DownloadProgressEventArgs : EventArgs
    {
        internal DownloadProgressEventArgs(int progress) { Progress = progress; }

        /// <summary>Percent downloaded, 0 to 100.</summary>
        public int Progress { get; private set; }
    }

    public sealed class WriteableBitmap : BitmapSource
    {
        public WriteableBitmap(int pixelWidth, int pixelHeight)
        {
            if (pixelWidth < 0 || pixelHeight < 0)
                throw new ArgumentOutOfRangeException(pixelWidth < 0 ? nameof(pixelWidth) : nameof(pixelHeight));
            PixelWidth = pixelWidth;
            PixelHeight = pixelHeight;
            Pixels = new int[pixelWidth * pixelHeight];
        }

        /// <summary>The premultiplied ARGB pixels, row by row.</summary>
        public int[] Pixels { get; private set; }

        /// <summary>Would draw <paramref name="element"/>; there is no renderer, so the pixels stay as they are.</summary>
        public void Render(UIElement element, Transform transform)
        {
            if (element == null)
                throw new ArgumentNullException(nameof(element));
        }

        /// <summary>Marks the pixels changed; nothing is redrawn in the stand-in.</summary>
        public void Invalidate() { }
    }
}
