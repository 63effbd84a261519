/*
 * Turns a slide list into SlideItems, optionally stacking runs of slides close in time, and pages
 * the resulting list. Initialize builds the stacked list once and subscribes to each stack's
 * ExpandItem and CollapseItem, so toggling SlideItem.Expanded splices that stack's single-slide
 * items in or out of the list. Every change, whether page index, page size, expand or collapse,
 * ends in UpdateCurrentPage, which recomputes the page count, clamps the index and publishes a new
 * collection through CurrentPage, raising CurrentPageChanged.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace ValvaVel.Torrotec.SilverlightPlayer.Core
{
    public class SlidePartitions
    {
        /// <summary>
        /// Threshold is the largest gap to the previous slide's time that still joins a stack,
        /// stacking only happens with more than MinimumToTrigger slides, and MaxItems caps how many
        /// slides one stack spans.
        /// </summary>
        public class StackingParams
        {
            public readonly double Threshold;
            public readonly int MinimumToTrigger;
            public readonly int MaxItems;

            public StackingParams(double threshold, int minimumToTrigger, int maxItems)
            {
                Threshold = threshold;
                MinimumToTrigger = minimumToTrigger;
                MaxItems = maxItems;
            }
        }

        public event EventHandler CurrentPageChanged;
        /// <summary>
        /// int.MaxValue keeps everything on one page.
        /// </summary>
        private int itemsPerPage = int.MaxValue;
        private int pageIndex;
        private int pages = 1;
        private List<ISlide> slides;
        private List<SlideItem> stackedSlides;
        private ObservableCollection<SlideItem> currentItems;

        public SlidePartitions(List<ISlide> slides, int itemsPerPage, StackingParams stackingParams)
        {
            Initialize(slides, itemsPerPage, stackingParams);
        }
        public SlidePartitions(List<ISlide> slides)
            : this(slides, int.MaxValue, null)
        {
        }

        public int PageIndex
        {
            get { return pageIndex; }
            set
            {
                // With no slides PageCount is 0 and the index sits at -1, so every value is
                // rejected.
                if (value < 0 || value >= PageCount)
                    throw new ArgumentOutOfRangeException("PageIndex");

                UpdateCurrentPage(value);
            }
        }
        public int ItemsPerPage
        {
            get { return itemsPerPage; }
            set
            {
                itemsPerPage = value;
                // Keeps the current page index, clamped to the new page count.
                UpdateCurrentPage(pageIndex);
            }
        }

        public int PageCount
        {
            get { return pages; }
        }

        public ObservableCollection<SlideItem> CurrentPage
        {
            get { return currentItems; }
            protected set
            {
                currentItems = value;
                var handler = CurrentPageChanged;
                if (handler != null)
                {
                    handler(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Example: a stack at slide index 4 with Count 3 gets new items for slides 5 and 6
        /// inserted right after it; these have Range 1 and no handlers, and the stack's Count drops
        /// to 1.
        /// </summary>
        private void ExpandItem(SlideItem item)
        {
            if (item.Expandable)
            {
                var startIndex = stackedSlides.IndexOf(item);
                for (int index = 1; index < item.Count; index++)
                {
                    var slideItem = new SlideItem(slides, item.Index + index);
                    stackedSlides.Insert(startIndex + index, slideItem);
                }
                item.Count = 1;

                UpdateCurrentPage(pageIndex);
            }

        }

        private void CollapseItem(SlideItem item)
        {
            if (item.Expanded)
            {
                var startIndex = stackedSlides.IndexOf(item);
                // Removes the Range - 1 items that ExpandItem placed right after the stack,
                // working from the back so earlier positions do not shift; this depends on those
                // items still being contiguous.
                for (int index = startIndex + item.Range - 1; index > startIndex; index--)
                {
                    stackedSlides.RemoveAt(index);
                }
                item.Count = item.Range;

                UpdateCurrentPage(pageIndex);
            }

        }

        private void UpdateCurrentPage(int pageIndex)
        {
            int countItems = itemsPerPage > stackedSlides.Count ? stackedSlides.Count : itemsPerPage;
            // Example: 10 items at 4 per page give 3 pages, and page 2 runs from 8 to min(12, 10),
            // showing 2 items; an index past the last page is pulled back to it.
            pages = (int)Math.Ceiling((double)stackedSlides.Count / itemsPerPage);
            this.pageIndex = Math.Min(pageIndex, pages - 1);

            var startIndex = countItems * this.pageIndex;
            var endIndex = Math.Min(startIndex + countItems, stackedSlides.Count);
            var items = new ObservableCollection<SlideItem>();
            for (int i = startIndex; i < endIndex; i++)
            {
                items.Add(stackedSlides[i]);
            }

            // A new collection is published each time rather than the old one changed, so
            // listeners pick up the new page through CurrentPageChanged.
            CurrentPage = items;
        }

        private void Initialize(List<ISlide> slides, int itemsPerPage, StackingParams stackingParams)
        {
            this.slides = slides;
            this.itemsPerPage = itemsPerPage;
            stackedSlides = new List<SlideItem>();
            if (slides != null && slides.Count > 0)
            {
                // Short lists, or a null StackingParams, get one item per slide instead.
                if (stackingParams != null && slides.Count > stackingParams.MinimumToTrigger)
                {
                    var current = new SlideItem(slides, 0);
                    double previousSlideTime = current.FirstSlide.Time;
                    stackedSlides.Add(current);
                    for (int index = 1; index < slides.Count; index++)
                    {
                        // The gap is measured from the previous slide, not from the stack's first,
                        // so with Threshold 5 the times 0, 3 and 6 form one stack although 6 - 0
                        // exceeds 5; a following time of 20 starts a new item.
                        if (slides[index].Time - previousSlideTime > stackingParams.Threshold || current.Range >= stackingParams.MaxItems)
                        {
                            current = new SlideItem(slides, index);
                            stackedSlides.Add(current);
                        }
                        else
                        {
                            // Subscribes only on the first merge, while Range is still 1 and the
                            // item is not yet expandable, so handlers are never attached twice.
                            if (!current.Expandable)
                            {
                                current.ExpandItem += ExpandItem;
                                current.CollapseItem += CollapseItem;
                            }
                            current.Range++;
                            current.Count++;
                        }
                        previousSlideTime = slides[index].Time;
                    }
                }
                else
                {
                    for (int index = 0; index < slides.Count; index++)
                    {
                        stackedSlides.Add(new SlideItem(slides, index));
                    }
                }
            }

            // Runs even for a null or empty list, leaving an empty page.
            UpdateCurrentPage(0);
        }

    }
}
