/*
 * Checks the loading spinner's ring: its parts and size, its pulse on the test clock, its stop
 * while the page is collapsed, and how a custom element style sizes the ring.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Threading;
using ValvaVel.Silverlight.Controls;
using Xunit;

namespace Torrotec.Tests.Controls
{
    /// <summary>
    /// The player's loading screen: a spinner with the loading message, hidden (collapsed) once
    /// the presentation is ready.
    /// </summary>
    public class LoadingSpinnerTests
    {
        [Fact]
        public void Spinner_PulsesItsRingOnTheClockAndStopsWhileCollapsed()
        {
            using (var host = new ControlHost())
            {
                // The spinner's content is the loading message, and the ring is the
                // SpinnerContainer part of its template.
                var spinner = host.Add(new LoadingSpinner { Content = new TextBlock { Text = "Loading" } });
                var ring = ControlHost.Part<Grid>(spinner, "SpinnerContainer");
                Assert.Equal(9, ring.Children.Count);
                Assert.Equal(30, ring.Width);

                HostClock.Advance(TimeSpan.FromSeconds(0.1));
                Assert.Contains(ring.Children, element => element.Opacity > 0);

                // Collapsing the page root and arranging the spinner again must zero every
                // element's opacity. Making the root visible and arranging again restarts the
                // pulse within 0.1 s.
                host.Root.Visibility = Visibility.Collapsed;
                spinner.Arrange(new Rect(0, 0, 100, 30));
                Assert.All(ring.Children, element => Assert.Equal(0, element.Opacity));

                host.Root.Visibility = Visibility.Visible;
                spinner.Arrange(new Rect(0, 0, 100, 30));
                HostClock.Advance(TimeSpan.FromSeconds(0.1));
                Assert.Contains(ring.Children, element => element.Opacity > 0);
            }
        }

        [Fact]
        public void ElementStyle_WithoutAHeight_SizesTheRingByItsRadius()
        {
            using (var host = new ControlHost())
            {
                var style = new Style(typeof(Rectangle));
                style.Setters.Add(new Setter(FrameworkElement.WidthProperty, 4.0));
                var spinner = host.Add(new LoadingSpinner { ElementStyle = style });

                // With only a width of 4 in the style and no height, the ring comes out 20 wide
                // instead of the default 30.
                Assert.Equal(20, ControlHost.Part<Grid>(spinner, "SpinnerContainer").Width);
            }
        }
    }
}
