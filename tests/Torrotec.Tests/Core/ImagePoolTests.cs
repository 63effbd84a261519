/*
 * Checks that an image pool batch, opened with BeginRequests and closed with EndRequests, delivers
 * its callbacks in request order. Requests cancelled before the batch ends are left out, and so
 * are requests whose file cannot be read. Each test gets its own temporary folder, made in the
 * constructor and deleted with its contents in Dispose. HostClock is reset so that RunPending only
 * runs work queued by this test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Threading;
using ValvaVel.Silverlight.Core.Graphics;
using Xunit;

namespace Torrotec.Tests.Core
{
    public class ImagePoolTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "ImagePoolTests" + Guid.NewGuid().ToString("N"));

        public ImagePoolTests()
        {
            HostClock.Reset();
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        [Fact]
        public void RetrieveImage_FetchesOneBatchInOrderSkippingCancelledAndFailedRequests()
        {
            ImagePool pool = ImagePool.CreateImageControlBasedImagePool(null, 1);
            var delivered = new List<string>();

            pool.BeginRequests();
            // Each tuple holds the file name, the cookie and the width; a width of 0 writes no
            // file, so that request points at a file that does not exist.
            foreach (var request in new[] { Tuple.Create("a", 1, 40), Tuple.Create("b", 2, 50), Tuple.Create("missing", 3, 0), Tuple.Create("c", 4, 60) })
            {
                Uri uri = request.Item3 > 0 ? WritePng(request.Item1, request.Item3) : new Uri(Path.Combine(folder, "missing.png"));
                pool.RetrieveImage(uri, request.Item2, (bitmap, uriFetched, cookie) =>
                    delivered.Add(Path.GetFileNameWithoutExtension(uriFetched.LocalPath) + cookie + ":" + bitmap.PixelWidth));
            }
            // Removes the request with cookie 2 (file b) before EndRequests, so it is never
            // delivered.
            pool.CancelPending((uri, cookie) => cookie == 2);
            pool.EndRequests();
            HostClock.RunPending();

            Assert.Equal(new[] { "a1:40", "c4:60" }, delivered);
        }

        /// <summary>
        /// Writes the header of a PNG width pixels wide, which is all the stand-in reads.
        /// </summary>
        private Uri WritePng(string name, int width)
        {
            var png = new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10, 0, 0, 0, 13, (byte)'I', (byte)'H', (byte)'D', (byte)'R',
                                   0, 0, 0, (byte)width, 0, 0, 0, 30, 8, 6, 0, 0, 0 };
            // The file is named after the request and returned as a file Uri, so the callback's
            // LocalPath gives the name back.
            string path = Path.Combine(folder, name + ".png");
            File.WriteAllBytes(path, png);
            return new Uri(path);
        }
    }
}
