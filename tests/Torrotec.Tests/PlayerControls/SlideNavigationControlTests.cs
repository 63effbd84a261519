/*
 * Tests the filmstrip inside ControlsPlayer, bound to the view model's current page of slides,
 * Duration and NormalizedPosition. The first test checks titles and selection, and that a
 * thumbnail click moves the view model's Position. The second test sets twenty slides directly and
 * scrolls forward then back. It checks that the thumbnails added in front each show their own
 * slide.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Data;
using System.Windows.Threading;
using ValvaVel.Torrotec.SilverlightPlayer.Controls;
using ValvaVel.Torrotec.SilverlightPlayer.Core;
using Xunit;

namespace Torrotec.Tests.PlayerControls
{
    /// <summary>
    /// The filmstrip as the player shows it: bound to the view model's current page of slides,
    /// NormalizedPosition (both ways) and Duration.
    /// </summary>
    public class SlideNavigationControlTests : IDisposable
    {
        private readonly ControlsPlayer player = new ControlsPlayer();

        public void Dispose()
        {
            player.Dispose();
        }

        [Fact]
        public void Filmstrip_ShowsThePageWithTheCurrentSlideSelected_AndAThumbnailClickSeeksToItsSlide()
        {
            var filmstrip = player.Show(new SlideNavigationControl { Width = 600, Height = 60 });
            ControlsPlayer.Bind(filmstrip, SlideNavigationControl.SlidesProperty, "CurrentPage");
            ControlsPlayer.Bind(filmstrip, SlideNavigationControl.DurationProperty, "Duration");
            // Two-way, so a thumbnail click that writes NormalizedPosition reaches the view
            // model's Position.
            ControlsPlayer.Bind(filmstrip, SlideNavigationControl.NormalizedPositionProperty, "NormalizedPosition", BindingMode.TwoWay);
            var thumbnails = filmstrip.Children.OfType<CustomImageControl>().ToList();
            // Thumbnails load their images asynchronously; the test waits until every one has a
            // Source.
            ControlsPlayer.RunUntil(() => thumbnails.All(t => t.Source != null));

            Assert.Equal(new[] { "Welcome", "Revenue", "Outlook" }, thumbnails.Select(t => t.SlideTooltip));
            Assert.Equal(new[] { true, false, false }, thumbnails.Select(t => t.HasSelection));

            ControlsPlayer.Click(thumbnails[2]);
            // The click changes Position at once, to 40 within two decimal places.
            Assert.Equal(40, player.ViewModel.Position, 2);
            // The current slide title and the selection follow only after the host clock moves on,
            // so the clock is advanced half a second.
            HostClock.Advance(TimeSpan.FromSeconds(0.5));

            Assert.Equal("Outlook", player.ViewModel.CurrentSlideTitle);
            Assert.Equal(new[] { false, false, true }, thumbnails.Select(t => t.HasSelection));
        }

        [Fact]
        public void ScrollingBack_PrependsThumbnails_AndKeepsEachShownOneOnItsOwnSlide()
        {
            var filmstrip = player.Show(new SlideNavigationControl { Width = 600, Height = 60 });
            // Reuses an image from the sample page so that all twenty slides have a source that
            // can load.
            var image = player.ViewModel.CurrentPage[0].FirstSlide.ImageUri;
            // Slide i has time i and title "Slide i", so each tooltip identifies its slide.
            var slides = Enumerable.Range(0, 20).Select(i => (ISlide)new Slide { Title = "Slide " + i, Time = i, ImageUri = image }).ToList();
            // Each SlideItem is given the whole list and its own index in it.
            filmstrip.Slides = new ObservableCollection<SlideItem>(slides.Select((slide, i) => new SlideItem(slides, i)));

            filmstrip.LogicalScrollPosition = 12;
            // Moving back from 12 to 6 needs thumbnails in front of those already built, so they
            // are prepended.
            filmstrip.LogicalScrollPosition = 6;

            var thumbnails = filmstrip.Children.OfType<CustomImageControl>().ToList();
            // Range(4, 13) is slides 4 through 16: thirteen thumbnails around position 6, in slide
            // order.
            Assert.Equal(Enumerable.Range(4, 13).Select(i => "Slide " + i), thumbnails.Select(t => t.SlideTooltip));
        }
    }
}
