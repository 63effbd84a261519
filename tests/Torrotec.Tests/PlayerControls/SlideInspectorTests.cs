/*
 * Tests the slide zoom control inside ControlsPlayer, laid out in a 32×24 area that matches a 4:3
 * slide. At fit, the slide fills the area and the label reads 50%. One wheel notch zooms to 75%
 * and keeps the point under the pointer still, and the opposite notch restores the fit exactly. A
 * second test checks that the canvas opacity follows TransparentWhenZoomedOut while the control is
 * zoomed out.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ValvaVel.Torrotec.SilverlightPlayer.Controls;
using Xunit;

namespace Torrotec.Tests.PlayerControls
{
    /// <summary>
    /// The slide zoom as the player shows it, on the view model's current slide; the mouse wheel
    /// zooms in and out at the pointer.
    /// </summary>
    public class SlideInspectorTests : IDisposable
    {
        private readonly ControlsPlayer player = new ControlsPlayer();

        public void Dispose()
        {
            player.Dispose();
        }

        /// <summary>
        /// Raises a synthetic MouseWheel event. A delta of 120 is one notch forward and -120 one
        /// notch back, with the position relative to the element.
        /// </summary>
        private static void Wheel(UIElement element, int delta, Point at)
        {
            element.RaiseMouse("MouseWheel", new MouseWheelEventArgs { Delta = delta, Position = at });
        }

        [Fact]
        public void Wheel_ZoomsTheSlideInAtThePointerAndBackOutToFit()
        {
            var inspector = player.Show(new SlideInspector { SlideAspectRatio = 4.0 / 3.0 });
            ControlsPlayer.Bind(inspector, SlideInspector.SlideProperty, "CurrentSlideModel");
            // 32×24 is exactly 4:3, so the fitted slide fills the area with no margin.
            inspector.Arrange(new Rect(0, 0, 32, 24));
            var canvas = ControlsPlayer.Part<Canvas>(inspector, "SlideCanvas");
            var slide = canvas.Children.OfType<Image>().First();
            var percentage = ControlsPlayer.Part<TextBlock>(inspector, "PercentageText");
            // The slide's size is set only after its source arrives, so the test waits until Width
            // is no longer NaN.
            ControlsPlayer.RunUntil(() => !double.IsNaN(slide.Width));

            Assert.Equal(new Rect(0, 0, 32, 24), new Rect(Canvas.GetLeft(slide), Canvas.GetTop(slide), slide.Width, slide.Height));
            Assert.Equal("50%", percentage.Text);

            Wheel(canvas, 120, new Point(8, 8));
            Assert.Equal("75%", percentage.Text);
            // From 50% to 75% the scale grows by 1.5, so 32×24 becomes 48×36. The pointer at (8,8)
            // stays fixed: left = 8 − 8×1.5 = −4, and likewise top = −4.
            Assert.Equal(new Rect(-4, -4, 48, 36), new Rect(Canvas.GetLeft(slide), Canvas.GetTop(slide), slide.Width, slide.Height));

            Wheel(canvas, -120, new Point(8, 8));
            Assert.Equal("50%", percentage.Text);
            // The reverse step divides by 1.5 around the same point and returns exactly to the
            // fitted rect.
            Assert.Equal(new Rect(0, 0, 32, 24), new Rect(Canvas.GetLeft(slide), Canvas.GetTop(slide), slide.Width, slide.Height));
        }

        [Fact]
        public void TransparentWhenZoomedOut_HidesTheFittedSlide_AndTurnedOffShowsItAgain()
        {
            var inspector = player.Show(new SlideInspector { SlideAspectRatio = 4.0 / 3.0, TransparentWhenZoomedOut = true });
            // No slide is bound here. Only the fitted, zoomed-out state and its opacity are
            // checked.
            inspector.Arrange(new Rect(0, 0, 32, 24));
            var canvas = ControlsPlayer.Part<Canvas>(inspector, "SlideCanvas");
            Assert.Equal(0, canvas.Opacity);

            inspector.TransparentWhenZoomedOut = false;
            // Clearing the flag restores full opacity at once, without another Arrange.
            Assert.Equal(1, canvas.Opacity);
        }
    }
}
