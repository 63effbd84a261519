using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace ValvaVel.Silverlight.Core.Graphics
{
    /// <summary>
    /// Fetches images a few at a time through a fixed number of hidden Image controls. Requests
    /// wait in order until a control is free; each carries a cookie of the caller's choosing, by
    /// which waiting requests can be cancelled. A fetched image is handed to the request's
    /// callback on the UI thread; a failed one is dropped without a callback.
    /// </summary>
    public class ImagePool
    {
        private static readonly Dictionary<string, ImagePool> sharedPools = new Dictionary<string, ImagePool>();

        private readonly Dispatcher dispatcher;
        private readonly List<Image> freeImages = new List<Image>();
        private readonly Dictionary<Image, Request> activeRequests = new Dictionary<Image, Request>();
        private readonly List<Request> pendingRequests = new List<Request>();
        private int batchDepth;
        private int lastCookie;

        private ImagePool(Dispatcher dispatcher, Panel host, int size)
        {
            for (int i = 0; i < Math.Max(size, 1); i++)
            {
                var image = new Image { Opacity = 0, IsHitTestVisible = false };
                image.ImageOpened += image_ImageOpened;
                image.ImageFailed += image_ImageFailed;
                if (host != null)
                    host.Children.Add(image);
                freeImages.Add(image);
            }
            this.dispatcher = dispatcher ?? freeImages[0].Dispatcher;
        }

        /// <summary>
        /// A pool of size Image controls, added invisibly to host (which may be null).
        /// </summary>
        public static ImagePool CreateImageControlBasedImagePool(Panel host, int size)
        {
            return new ImagePool(host != null ? host.Dispatcher : null, host, size);
        }

        /// <summary>
        /// The pool shared by everyone who asks with the same key; size is used when the pool is
        /// made by the first request for the key.
        /// </summary>
        public static ImagePool GetSharedImagePool(Dispatcher dispatcher, int size, string key)
        {
            lock (sharedPools)
            {
                ImagePool pool;
                if (!sharedPools.TryGetValue(key, out pool))
                {
                    pool = new ImagePool(dispatcher, null, size);
                    sharedPools.Add(key, pool);
                }
                return pool;
            }
        }

        /// <summary>
        /// Queues a fetch of uri. When it is fetched, completed gets the image, the uri and the
        /// cookie. May be called from any thread.
        /// </summary>
        public void RetrieveImage(Uri uri, int cookie, Action<BitmapSource, Uri, int> completed)
        {
            if (uri == null)
                throw new ArgumentNullException("uri");

            lock (pendingRequests)
                pendingRequests.Add(new Request { Uri = uri, Cookie = cookie, Completed = completed });

            if (dispatcher.CheckAccess())
                StartRequests();
            else
                dispatcher.BeginInvoke(StartRequests);
        }

        /// <summary>
        /// Drops the waiting requests for which match(uri, cookie) is true. Fetches already under
        /// way still complete.
        /// </summary>
        public void CancelPending(Func<Uri, int, bool> match)
        {
            lock (pendingRequests)
                pendingRequests.RemoveAll(r => match(r.Uri, r.Cookie));
        }

        /// <summary>
        /// Holds requests back until the matching EndRequests, so a batch can be queued (and
        /// partly cancelled) before any of it starts. Batches nest.
        /// </summary>
        public void BeginRequests()
        {
            lock (pendingRequests)
                batchDepth++;
        }

        public void EndRequests()
        {
            lock (pendingRequests)
                batchDepth = Math.Max(batchDepth - 1, 0);

            if (dispatcher.CheckAccess())
                StartRequests();
            else
                dispatcher.BeginInvoke(StartRequests);
        }

        /// <summary>
        /// A new cookie, different from every cookie this method gave before, for a fetch made
        /// outside the queue (see ImageExtensions.BeginFetchAsyncImage).
        /// </summary>
        public int BeginAsyncFetch()
        {
            return System.Threading.Interlocked.Increment(ref lastCookie);
        }

        private void StartRequests()
        {
            while (true)
            {
                Request request;
                Image image;
                lock (pendingRequests)
                {
                    if (batchDepth > 0 || pendingRequests.Count == 0 || freeImages.Count == 0)
                        return;
                    request = pendingRequests[0];
                    pendingRequests.RemoveAt(0);
                    image = freeImages[freeImages.Count - 1];
                    freeImages.RemoveAt(freeImages.Count - 1);
                    activeRequests[image] = request;
                }
                image.Source = new BitmapImage(request.Uri);
            }
        }

        private Request Release(Image image)
        {
            Request request;
            lock (pendingRequests)
            {
                if (!activeRequests.TryGetValue(image, out request))
                    return null;
                activeRequests.Remove(image);
                freeImages.Add(image);
            }
            return request;
        }

        private void image_ImageOpened(object sender, RoutedEventArgs e)
        {
            var image = (Image)sender;
            var bitmap = image.Source as BitmapSource;
            Request request = Release(image);
            // The control lets go of the bitmap so that it can take the next request.
            image.Source = null;

            if (request != null && request.Completed != null)
                request.Completed(bitmap, request.Uri, request.Cookie);
            StartRequests();
        }

        private void image_ImageFailed(object sender, ExceptionRoutedEventArgs e)
        {
            var image = (Image)sender;
            Release(image);
            image.Source = null;
            StartRequests();
        }

        private class Request
        {
            public Uri Uri;
            public int Cookie;
            public Action<BitmapSource, Uri, int> Completed;
        }
    }
}
