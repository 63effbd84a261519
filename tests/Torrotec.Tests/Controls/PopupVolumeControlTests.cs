/*
 * Checks the popup volume control's two-way links on a live page. Volume is linked to the
 * SliderVolume slider, and IsMuted to the checked state and tooltip of the ButtonVolume button.
 * The popup grid is shown only between MouseEnter and MouseLeave.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ValvaVel.Silverlight.Controls;
using Xunit;

namespace Torrotec.Tests.Controls
{
    /// <summary>
    /// The player's volume control: Volume and IsMuted are bound to the view model; the user moves
    /// the popup slider and toggles the mute button.
    /// </summary>
    public class PopupVolumeControlTests
    {
        [Fact]
        public void Volume_AndTheSliderFollowEachOther()
        {
            using (var host = new ControlHost())
            {
                var control = host.Add(new PopupVolumeControl { Volume = 0.3 });
                var slider = ControlHost.Part<BetterSlider>(control, "SliderVolume");
                Assert.Equal(0.3, slider.Value);

                // Up on the slider adds one SmallChange, 0.1, and the new value of 0.4 reaches
                // Volume.
                ControlHost.KeyDown(slider, Key.Up);
                Assert.Equal(0.4, control.Volume, 9);

                control.Volume = 0.8;
                Assert.Equal(0.8, slider.Value);
            }
        }

        [Fact]
        public void MuteButton_TogglesIsMutedAndFollowsIt()
        {
            using (var host = new ControlHost())
            {
                var control = host.Add(new PopupVolumeControl());
                var button = ControlHost.Part<ImageButton>(control, "ButtonVolume");

                // One click on the mute button sets IsMuted and switches the tooltip to Unmute.
                // Clearing IsMuted in code unchecks the button and restores the Mute tooltip.
                ControlHost.Click(button, 5, 5);
                Assert.True(control.IsMuted);
                Assert.Equal("Unmute", ((ToolTip)ToolTipService.GetToolTip(button)).Content);

                control.IsMuted = false;
                Assert.False(button.IsChecked);
                Assert.Equal("Mute", ((ToolTip)ToolTipService.GetToolTip(button)).Content);
            }
        }

        [Fact]
        public void Popup_IsShownAndHitTestableOnlyWhileThePointerIsOverTheControl()
        {
            using (var host = new ControlHost())
            {
                var control = host.Add(new PopupVolumeControl());
                var popup = ControlHost.Part<Grid>(control, "GridPopup");

                ControlHost.Mouse(control, "MouseEnter");
                Assert.Equal(Visibility.Visible, popup.Visibility);
                Assert.True(popup.IsHitTestVisible);

                // Leaving collapses the popup and also turns off its hit testing, and both are
                // checked.
                ControlHost.Mouse(control, "MouseLeave");
                Assert.Equal(Visibility.Collapsed, popup.Visibility);
                Assert.False(popup.IsHitTestVisible);
            }
        }
    }
}
