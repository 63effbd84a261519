/*
 * Checks what the slider adds over a plain slider, on a live ControlHost page. Clicking a track
 * moves the thumb to the point, and the tracks collapse while that is off. Snapping rounds the
 * value to SmallChange steps before ValueChanged fires. Arrow keys pass on to the page unless
 * HandleKeyEvents is set. Each test builds and disposes its own host, so the clock and page start
 * fresh.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ValvaVel.Silverlight.Controls;
using Xunit;

namespace Torrotec.Tests.Controls
{
    public class BetterSliderTests
    {
        [Fact]
        public void TrackClick_WithMoveToPoint_CentresTheThumbOnThePoint()
        {
            using (var host = new ControlHost())
            {
                var horizontal = host.Add(new BetterSlider { Width = 211, Maximum = 10, IsMoveToPointEnabled = true });
                var vertical = host.Add(new BetterSlider { Orientation = Orientation.Vertical, Height = 111, Maximum = 1, IsMoveToPointEnabled = true });

                // 105.5 is half of the width 211, so a thumb centred on that point sits halfway
                // and reads half of Maximum 10.
                ControlHost.Click(ControlHost.Part<FrameworkElement>(horizontal, "RightTrack"), 105.5, 0);
                ControlHost.Click(ControlHost.Part<FrameworkElement>(vertical, "BottomTrack"), 0, 80.5);

                Assert.Equal(5, horizontal.Value, 9);
                Assert.Equal(0.25, vertical.Value, 9);
            }
        }

        [Fact]
        public void Tracks_TakeClicksOnlyWhileMoveToPointIsEnabled()
        {
            using (var host = new ControlHost())
            {
                var slider = host.Add(new BetterSlider());
                var track = ControlHost.Part<FrameworkElement>(slider, "LeftTrack");
                Assert.Equal(Visibility.Collapsed, track.Visibility);

                slider.IsMoveToPointEnabled = true;
                Assert.Equal(Visibility.Visible, track.Visibility);
            }
        }

        [Fact]
        public void SnapToTick_RoundsTheValueToSmallChangeSteps()
        {
            using (var host = new ControlHost())
            {
                var slider = host.Add(new BetterSlider { Maximum = 1, SmallChange = 0.25, IsSnapToTickEnabled = true });
                var reported = new List<double>();
                slider.ValueChanged += (s, e) => reported.Add(e.NewValue);

                // 0.6 is 2.4 steps of 0.25, which rounds to 2 steps, or 0.5. ValueChanged reports
                // only that snapped value and never the 0.6 that was set.
                slider.Value = 0.6;

                Assert.Equal(0.5, slider.Value);
                Assert.Equal(new[] { 0.5 }, reported);
            }
        }

        [Fact]
        public void ArrowKeys_WithoutHandleKeyEvents_LeaveTheValueAndReachThePage()
        {
            using (var host = new ControlHost())
            {
                var slider = host.Add(new BetterSlider { Value = 5, HandleKeyEvents = false });
                bool pageGotKey = false;
                host.Root.KeyDown += (s, e) => pageGotKey = true;

                KeyEventArgs args = ControlHost.KeyDown(slider, Key.Right);
                Assert.Equal(5, slider.Value);
                Assert.False(args.Handled);
                Assert.True(pageGotKey);

                // With the flag on, Right adds one SmallChange (0.1 by default), so 5 becomes 5.1
                // and the event is marked handled.
                slider.HandleKeyEvents = true;
                args = ControlHost.KeyDown(slider, Key.Right);
                Assert.Equal(5.1, slider.Value, 9);
                Assert.True(args.Handled);
            }
        }
    }
}
