// Stand-in for Silverlight's Image (System.Windows.Controls): Source and Stretch as dependency
// properties; ImageOpened or ImageFailed is raised (on the dispatcher, as Silverlight does) when the
// source has loaded or failed: a BitmapImage reports it after reading its file's header (or already
// has), any other source counts as opened. An opened image takes its bitmap's pixel size (scaled to
// an explicit Width or Height, keeping the aspect unless Stretch is Fill) as ActualWidth/ActualHeight.
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace System.Windows.Controls
{
    public sealed class Image : FrameworkElement
    {
        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register("Source", typeof(ImageSource), typeof(Image), new PropertyMetadata(null, (d, e) => ((Image)d).OnSourceChanged((ImageSource)e.OldValue, (ImageSource)e.NewValue)));
        public static readonly DependencyProperty StretchProperty = DependencyProperty.Register("Stretch", typeof(Stretch), typeof(Image), new PropertyMetadata(Stretch.Uniform));

        int generation;

        public ImageSource Source { get => (ImageSource)GetValue(SourceProperty); set => SetValue(SourceProperty, value); }
        public Stretch Stretch { get => (Stretch)GetValue(StretchProperty); set => SetValue(StretchProperty, value); }

        public event EventHandler<RoutedEventArgs> ImageOpened;
        public event EventHandler<ExceptionRoutedEventArgs> ImageFailed;

        void OnSourceChanged(ImageSource oldSource, ImageSource newSource)
        {
            int current = ++generation;
            if (oldSource is BitmapImage oldBitmap)
            {
                oldBitmap.ImageOpened -= OnBitmapOpened;
                oldBitmap.ImageFailed -= OnBitmapFailed;
            }
            RenderSize = new Size(0, 0);
            if (newSource == null)
                return;
            if (newSource is BitmapImage bitmap && !bitmap.IsOpened && bitmap.Failure == null)
            {
                bitmap.ImageOpened += OnBitmapOpened;
                bitmap.ImageFailed += OnBitmapFailed;
                return;
            }
            Dispatcher.BeginInvoke(() =>
            {
                if (current != generation)
                    return;
                if (newSource is BitmapImage failed && failed.Failure != null)
                    RaiseFailed(failed.Failure);
                else
                    RaiseOpened();
            });
        }

        void OnBitmapOpened(object sender, RoutedEventArgs e)
        {
            Detach((BitmapImage)sender);
            if (sender == Source)
                RaiseOpened();
        }

        void OnBitmapFailed(object sender, ExceptionRoutedEventArgs e)
        {
            Detach((BitmapImage)sender);
            if (sender == Source)
                RaiseFailed(e.ErrorException);
        }

        void Detach(BitmapImage bitmap)
        {
            bitmap.ImageOpened -= OnBitmapOpened;
            bitmap.ImageFailed -= OnBitmapFailed;
        }

        void RaiseOpened()
        {
            RenderSize = Natural(new Size(double.PositiveInfinity, double.PositiveInfinity));
            ImageOpened?.Invoke(this, new RoutedEventArgs { OriginalSource = this });
        }

        void RaiseFailed(Exception error) => ImageFailed?.Invoke(this, new ExceptionRoutedEventArgs(error) { OriginalSource = this });

        protected override Size MeasureOverride(Size availableSize) => Natural(availableSize);

        /// <summary>The bitmap's pixel size fitted into the explicit size or <paramref name="constraint"/>.</summary>
        Size Natural(Size constraint)
        {
            var bitmap = Source as BitmapSource;
            double pixelWidth = bitmap?.PixelWidth ?? 0, pixelHeight = bitmap?.PixelHeight ?? 0;
            double width = double.IsNaN(Width) ? constraint.Width : Width;
            double height = double.IsNaN(Height) ? constraint.Height : Height;
            if (pixelWidth <= 0 || pixelHeight <= 0)
                return new Size(double.IsNaN(Width) ? 0 : Width, double.IsNaN(Height) ? 0 : Height);
            if (Stretch == Stretch.None)
                return new Size(pixelWidth, pixelHeight);
            if (Stretch == Stretch.Fill && !double.IsInfinity(width) && !double.IsInfinity(height))
                return new Size(width, height);
            // UniformToFill falls through to this line and is sized like Uniform, with the smaller
            // of the two scales. Silverlight instead scales UniformToFill by the larger factor and
            // clips the overflow.
            double scale = Math.Min(double.IsInfinity(width) ? double.PositiveInfinity : width / pixelWidth, double.IsInfinity(height) ? double.PositiveInfinity : height / pixelHeight);
            if (double.IsInfinity(scale))
                scale = 1;
            return new Size(pixelWidth * scale, pixelHeight * scale);
        }
    }
}
