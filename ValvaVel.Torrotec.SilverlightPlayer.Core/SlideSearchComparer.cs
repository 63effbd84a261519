/*
 * Orders slides by Time rounded to three decimals, so times that differ only beyond that, like
 * 1.2341 and 1.2344, compare equal.
 */
using System;
using System.Collections.Generic;

namespace ValvaVel.Torrotec.SilverlightPlayer.Core
{
    public class SlideSearchComparer : IComparer<ISlide>
    {
        #region Implementation of IComparer<ISlide>

        public int Compare(ISlide x, ISlide y)
        {
            return Math.Round(x.Time, 3).CompareTo(Math.Round(y.Time, 3));
        }
        #endregion
    }
}
