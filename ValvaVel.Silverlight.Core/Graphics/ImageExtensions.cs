using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace ValvaVel.Silverlight.Core.Graphics
{
    /// <summary>
    /// Fetching through an Image control outside an ImagePool queue.
    /// </summary>
    public static class ImageExtensions
    {
        /// <summary>
        /// Sets image to show uri (absolute or relative) and, once the image has opened, calls
        /// completed with the bitmap and cookie (take one from ImagePool.BeginAsyncFetch). A fetch
        /// that fails, or that a later fetch or Source on the same control replaces, calls nothing.
        /// </summary>
        public static void BeginFetchAsyncImage(this Image image, string uri, int cookie, Action<BitmapSource, int> completed)
        {
            var bitmap = new BitmapImage(new Uri(uri, UriKind.RelativeOrAbsolute));

            EventHandler<RoutedEventArgs> opened = null;
            EventHandler<ExceptionRoutedEventArgs> failed = null;
            opened = (s, e) =>
            {
                image.ImageOpened -= opened;
                image.ImageFailed -= failed;
                // Nothing is called back if a later fetch has replaced this one.
                if (image.Source == bitmap && completed != null)
                    completed(bitmap, cookie);
            };
            failed = (s, e) =>
            {
                image.ImageOpened -= opened;
                image.ImageFailed -= failed;
            };

            image.ImageOpened += opened;
            image.ImageFailed += failed;
            image.Source = bitmap;
        }
    }
}
