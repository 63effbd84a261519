/*
 * Checks that caption lines appear in the caption control as the presentation plays. Each new
 * caption enters as the bottom line, and earlier ones move up.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using ValvaVel.Torrotec.SilverlightPlayer.Controls;
using Xunit;

namespace Torrotec.Tests.PlayerControls
{
    /// <summary>
    /// The caption lines as the player shows them, bound to the view model's CurrentClosedCaption
    /// while the presentation plays.
    /// </summary>
    public class CaptioningControlTests : IDisposable
    {
        private readonly ControlsPlayer player = new ControlsPlayer();

        public void Dispose()
        {
            player.Dispose();
        }

        /// <summary>
        /// The visible lines from top to bottom.
        /// </summary>
        private static string[] Lines(CaptioningControl captions)
        {
            return Enumerable.Range(0, 4)
                .Select(i => ControlsPlayer.Part<TextBlock>(captions, "Caption" + i))
                .Where(line => line.Opacity == 1)
                .OrderBy(line => Canvas.GetTop(line))
                .Select(line => line.Text)
                .ToArray();
        }

        [Fact]
        public void Playing_EachCaptionSlidesInAsTheBottomLineAtItsTime()
        {
            var captions = player.Show(new CaptioningControl { Width = 400 });
            ControlsPlayer.Bind(captions, CaptioningControl.CurrentClosedCaptionProperty, "CurrentClosedCaption");
            // Playback starts at 1 s, before the first caption.
            player.ViewModel.Position = 1;

            ControlsPlayer.RunUntil(() => Lines(captions).Last() != "");
            // The bottom line fills only once the position is between 3 and 3.5 s, after the first
            // caption's time.
            Assert.InRange(player.ViewModel.Position, 3, 3.5);
            Assert.Equal(new[] { "", "", "Good afternoon, and welcome." }, Lines(captions));

            // Jumping to 21 s puts playback just before the next caption, which should push the
            // first one up a line.
            player.ViewModel.Position = 21;
            ControlsPlayer.RunUntil(() => Lines(captions).Last() != "Good afternoon, and welcome.");
            Assert.InRange(player.ViewModel.Position, 23, 23.5);
            // The earlier caption has moved up one line and the new one is now at the bottom.
            Assert.Equal(new[] { "", "Good afternoon, and welcome.", "Revenue rose by ten percent in every region." }, Lines(captions));
        }
    }
}
