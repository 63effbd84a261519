/*
 * Represents a run of consecutive slides in a shared list, starting at Index and spanning Range
 * slides; Count equals Range while the run is stacked and is 1 once expanded. Setting Expanded
 * only raises ExpandItem or CollapseItem, and the subscriber, SlidePartitions, inserts or removes
 * the single-slide items and updates Count.
 */
using System;
using System.Collections.Generic;

namespace ValvaVel.Torrotec.SilverlightPlayer.Core
{

    public class SlideItem
    {
        private readonly List<ISlide> slides;

        public delegate void ExpandItemHandler(SlideItem item);

        public delegate void CollapseItemHandler(SlideItem item);

        public SlideItem(List<ISlide> slides, int index)
        {
            this.slides = slides;
            Index = index;
            Range = 1;
            Count = 1;
        }

        /// <summary>
        /// Reads the shared list live, so an Index past its end throws.
        /// </summary>
        public ISlide FirstSlide { get { return slides[Index]; } }
        public int Index { get; set; }
        public int Count { get; set; }
        public int Range { get; set; }
        /// <summary>
        /// Example: a stack of three slides has Range 3 and Count 3 and is expandable; once
        /// expanded, Count is 1 and it is collapsible instead, while a single slide is neither.
        /// </summary>
        public bool Expandable { get { return Range > 1 && Count > 1; } }
        public bool Expanded
        {
            get
            {
                return Collapsible && Count == 1;
            }
            set
            {
                if (value)
                {
                    if (Expandable && Count > 1)
                    {
                        // Copied to a local so the null check and the call see the same delegate.
                        var handler = ExpandItem;
                        if (handler != null) handler(this);
                    }
                }
                else if (Collapsible && Count == 1)
                {
                    var handler = CollapseItem;
                    if (handler != null) handler(this);
                }
            }
        }

        public bool Collapsible { get { return Range > 1 && Count == 1; } }

        public event ExpandItemHandler ExpandItem;

        public event CollapseItemHandler CollapseItem;

    }
}
