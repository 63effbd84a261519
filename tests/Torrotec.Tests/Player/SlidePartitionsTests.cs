/*
 * Checks how SlidePartitions stacks slides that are close in time, pages its items, and how
 * SlideSearchComparer matches slide times. Slides are built with only a time set.
 */
using System.Collections.Generic;
using System.Linq;
using ValvaVel.Torrotec.SilverlightPlayer.Core;
using Xunit;

namespace Torrotec.Tests.Player
{
    public class SlidePartitionsTests
    {
        /// <summary>
        /// Builds slides with only Time set, in the given order, typed as ISlide for the lists the
        /// code under test takes.
        /// </summary>
        private static List<ISlide> SlidesAt(params double[] times)
        {
            return times.Select(t => (ISlide)new Slide { Time = t }).ToList();
        }

        [Fact]
        public void SlidesCloseInTime_StackIntoOneItemThatExpands()
        {
            var slides = SlidesAt(0, 2, 4, 30, 60);
            // int.MaxValue items per page keeps every item on one page, so only the stacking
            // shapes the result.
            var partitions = new SlidePartitions(slides, int.MaxValue, new SlidePartitions.StackingParams(5, 3, 10));

            // Slides at 0, 2 and 4 s stack into one item of three; 30 and 60 stand alone.
            Assert.Equal(new[] { 3, 1, 1 }, partitions.CurrentPage.Select(item => item.Count));

            partitions.CurrentPage[0].Expanded = true;

            // Expanding the stack replaces it on the page with its slides, one item per slide
            // index.
            Assert.Equal(new[] { 0, 1, 2, 3, 4 }, partitions.CurrentPage.Select(item => item.Index));
        }

        [Fact]
        public void Items_AreSplitIntoPagesOfItemsPerPage()
        {
            // A null stacking argument leaves one item per slide, so five items at two per page
            // make three pages.
            var partitions = new SlidePartitions(SlidesAt(0, 10, 20, 30, 40), 2, null);

            // PageIndex is zero-based, so 2 is the third page, holding only the fifth slide.
            partitions.PageIndex = 2;

            Assert.Equal(3, partitions.PageCount);
            Assert.Equal(new[] { 4 }, partitions.CurrentPage.Select(item => item.Index));
        }

        [Fact]
        public void SearchComparer_FindsTheSlideWhoseTimeMatchesToTheMillisecond()
        {
            var slides = SlidesAt(0, 12.345, 30);

            // 12.3449 is within a millisecond of 12.345 and finds index 1, while 12.35 is 5 ms off
            // and gives a negative result.
            Assert.Equal(1, slides.BinarySearch(new Slide { Time = 12.3449 }, new SlideSearchComparer()));
            Assert.True(slides.BinarySearch(new Slide { Time = 12.35 }, new SlideSearchComparer()) < 0);
        }
    }
}
