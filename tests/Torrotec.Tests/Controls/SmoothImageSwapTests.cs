/*
 * Checks the double-buffered slide image. Each new ImageSource loads into whichever of Image0 and
 * Image1 is not in front. It fires ImageOpened once loaded, then fades in over the old image on
 * the test clock. Sources set while a load is running are reduced to the newest.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using ValvaVel.Silverlight.Controls;
using Xunit;

namespace Torrotec.Tests.Controls
{
    /// <summary>
    /// The slide image of the full-screen player: a new slide opens in the hidden image, is
    /// reported with ImageOpened (the player then paints the stage with LastLoadedImageSource) and
    /// fades in over the previous one.
    /// </summary>
    public class SmoothImageSwapTests
    {
        [Fact]
        public void ImageSource_OpensInTheOtherImageAndFadesItInOverThePreviousOne()
        {
            using (var host = new ControlHost())
            {
                var swap = host.Add(new SmoothImageSwap());
                var image0 = ControlHost.Part<Image>(swap, "Image0");
                var image1 = ControlHost.Part<Image>(swap, "Image1");
                int opened = 0;
                swap.ImageOpened += (s, e) => opened++;

                swap.ImageSource = host.WritePng("slide1", 40);
                // The load completes only when the clock's pending work runs, so ImageOpened is
                // counted after RunPending rather than when the setter runs.
                HostClock.RunPending();
                Assert.Equal(1, opened);
                Assert.Same(image0.Source, swap.LastLoadedImageSource);
                HostClock.Advance(TimeSpan.FromSeconds(0.3));

                swap.ImageSource = host.WritePng("slide2", 50);
                HostClock.RunPending();
                Assert.Equal(2, opened);
                Assert.Same(image1.Source, swap.LastLoadedImageSource);
                Assert.Equal(50, ((BitmapSource)swap.LastLoadedImageSource).PixelWidth);
                // Right after opening, the new image is raised to ZIndex 1 while the old one still
                // shows at full opacity. 0.3 s later the fade has finished.
                Assert.Equal(1, image1.GetValue(Canvas.ZIndexProperty));
                Assert.Equal(1, image0.Opacity);

                HostClock.Advance(TimeSpan.FromSeconds(0.3));
                Assert.Equal(1, image1.Opacity);
                Assert.Equal(0, image0.Opacity);
            }
        }

        [Fact]
        public void ImageSource_ChangedDuringALoad_LoadsOnlyTheLatestOnceThatLoadIsDone()
        {
            using (var host = new ControlHost())
            {
                var swap = host.Add(new SmoothImageSwap());
                var shown = new List<string>();
                swap.ImageOpened += (s, e) => shown.Add(((BitmapImage)swap.LastLoadedImageSource).UriSource.Segments[^1]);

                swap.ImageSource = host.WritePng("a", 10);
                swap.ImageSource = host.WritePng("b", 20);
                swap.ImageSource = host.WritePng("c", 30);
                HostClock.Advance(TimeSpan.FromSeconds(1));

                // a starts loading at once, and b and c arrive during that load. Only c, the
                // latest, is loaded once a is done, so b never opens.
                Assert.Equal(new[] { "a.png", "c.png" }, shown);
            }
        }
    }
}
