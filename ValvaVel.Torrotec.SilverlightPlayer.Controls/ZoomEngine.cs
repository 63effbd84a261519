/*
 * Works out where content of a native size is drawn inside a viewport as the user zooms and pans.
 * It keeps an ascending list of zoom levels, whose first entry is the factor that fits the whole
 * content into the viewport, plus an index into that list. ZoomIn and ZoomOut move the index and
 * rebuild the content rectangle around the zoom point, Pan shifts the rectangle, and both clamp
 * the result with EnforceContainment. Setting NativeSize or ViewportSize rebuilds the levels and
 * re-zooms around the viewport centre. Results are reported through ContentRectChanged,
 * CapabilitiesChanged and ZoomFactorChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace ValvaVel.Torrotec.SilverlightPlayer.Controls
{
    public class ZoomEngine
    {
        /// <summary>
        /// Never empty, since CalculateZoomLevels always returns at least one level, which keeps
        /// CurrentLevel's index valid.
        /// </summary>
        private List<ZoomLevel> levels;

        private Size nativeSize;
        private Size viewportSize;

        /// <summary>
        /// Offsets are in viewport coordinates: positive centring margins when the content is
        /// smaller than the viewport, and between viewport minus content size and 0 when it is
        /// larger.
        /// </summary>
        private Rect contentRect;

        /// <summary>
        /// Candidates only; CalculateZoomLevels keeps those above the fit level in this ascending
        /// order, so the built list ascends too.
        /// </summary>
        private readonly List<ZoomLevel> standardZoomLevels = new List<ZoomLevel>
                                                                  {
                                                                      new ZoomLevel(0.05),
                                                                      new ZoomLevel(0.10),
                                                                      new ZoomLevel(0.15),
                                                                      new ZoomLevel(0.25),
                                                                      new ZoomLevel(0.50),
                                                                      new ZoomLevel(0.75),
                                                                      new ZoomLevel(1.00), // 100% --- this is the first one that makes sense
                                                                      new ZoomLevel(1.50),
                                                                      new ZoomLevel(2.00)
                                                                  };

        private readonly Size zeroSize = new Size(0, 0);

        private readonly Rect zeroRect = new Rect(0, 0, 0, 0);

        /// <summary>
        /// The fields are set before CalculateZoomLevels because it checks SizesAreValid and reads
        /// viewportSize from the fields; contentRect stays 0,0,0,0 until the first zoom, pan or
        /// size change.
        /// </summary>
        public ZoomEngine(Size nativeSize, Size viewportSize)
        {
            this.nativeSize = nativeSize;
            this.viewportSize = viewportSize;

            levels = CalculateZoomLevels(this.nativeSize, this.viewportSize);
        }

        #region actions
        public event EventHandler<ContentRectChangedEventArgs> ContentRectChanged;

        private void OnContentRectChanged(bool mayAnimate)
        {
            EventHandler<ContentRectChangedEventArgs> evt = ContentRectChanged;
            if (evt != null)
            {
                evt(this, new ContentRectChangedEventArgs(this.contentRect,mayAnimate));
            }
        }

        /// <summary>
        /// Raised after every SetContentRect, changed or not, so listeners can re-read CanZoomIn
        /// and CanZoomOut.
        /// </summary>
        public event EventHandler CapabilitiesChanged;

        private void OnCapabilitiesChanged()
        {
            EventHandler evt = CapabilitiesChanged;
            if (evt != null)
            {
                evt(this, EventArgs.Empty);
            }
        }

        public event EventHandler ZoomFactorChanged;

        private void OnZoomFactorChanged()
        {
            EventHandler evt = ZoomFactorChanged;
            if (evt != null)
            {
                evt(this, EventArgs.Empty);
            }
        }
        #endregion

        #region properties

        public double ZoomFactor { get { return CurrentLevel.Factor; } }

        /// <summary>
        /// Order matters: the levels are rebuilt for the new size before the rectangle is
        /// recomputed around the viewport centre at the resulting level.
        /// </summary>
        public Size NativeSize { get { return this.nativeSize; } set { this.nativeSize = value; this.UpdateZoomLevels(); this.RespondToZoom(this.ViewportCenter); } }

        public Size ViewportSize { get { return this.viewportSize; } set { this.viewportSize = value; this.UpdateZoomLevels(); this.RespondToZoom(this.ViewportCenter); } }

        public Rect ContentRect { get { return this.contentRect; } }

        public bool CanZoomIn
        {
            // With invalid sizes, or a fit factor such as 2.0 that leaves no standard level above
            // 1.2 times it, the list holds one level and both CanZoomIn and CanZoomOut are false.
            get { return (this.currentLevelIndex < this.levels.Count - 1); }
        }

        public bool CanZoomOut
        {
            get { return (this.currentLevelIndex > 0); }
        }

        private ZoomLevel CurrentLevel
        {
            get { return levels[currentLevelIndex]; }
        }

        private int currentLevelIndex;

        private int CurrentLevelIndex
        {
            get { return this.currentLevelIndex; }
            // Clamps into 0 to Count-1, so ZoomIn at the top or ZoomOut at the bottom keeps the
            // index but still recomputes the rectangle and raises the events.
            set { this.currentLevelIndex = Math.Max(Math.Min(value, this.levels.Count - 1), 0); }
        }
        #endregion

        #region from the outside
        public void ZoomOut()
        {
            ZoomOut(ViewportCenter);
        }

        public void ZoomOut(Point zoomPoint)
        {
            CurrentLevelIndex--;
            RespondToZoom(zoomPoint);
        }

        private Point ViewportCenter
        {
            get { return new Point(this.viewportSize.Width / 2, this.viewportSize.Height / 2); }
        }


        public void ZoomIn()
        {
            ZoomIn(ViewportCenter);
        }

        public void ZoomIn(Point zoomPoint)
        {
            CurrentLevelIndex++;
            RespondToZoom(zoomPoint);
        }

        /// <summary>
        /// Positive amounts move the content right and down; the size is kept and the offsets
        /// clamped, so content smaller than the viewport stays centred, and no animation is
        /// requested.
        /// </summary>
        public void Pan(double xAmount, double yAmount)
        {
            var size = new Size(this.contentRect.Width, this.contentRect.Height);
            var point = new Point(this.contentRect.Left + xAmount, this.contentRect.Top + yAmount);
            var rect = new Rect(point, size);

            rect = this.EnforceContainment(rect);

            SetContentRect(rect, false);
        }
        #endregion

        #region logic
        private bool SizesAreValid
        {
            get { return this.NativeSize != Size.Empty && this.nativeSize != zeroSize && this.ViewportSize != Size.Empty && this.ViewportSize != zeroSize; }
        }

        private void SetContentRect(Rect rect, bool mayAnimateChanges)
        {
           if (this.contentRect != rect)
            {
                // only do the update and propagate related events, if there is a change:
                this.contentRect = rect;
                OnContentRectChanged(mayAnimateChanges);
            }
            OnCapabilitiesChanged();
        }

        private Rect EnforceContainment(Rect wish)
        {
            var left = FixOffset(wish.Left, wish.Width, viewportSize.Width);
            var top = FixOffset(wish.Top, wish.Height, viewportSize.Height);

            return new Rect(left, top, wish.Width, wish.Height);
        }

        /// this adds whitespace in the middle if it's too big
        /// but rounds to keep the edges aligned to the pixel
        private double FixOffset(double offset, double contentDimension, double viewportDimension)
        {
            // Example: viewport 800 and content 600 give an offset of 100, whatever offset was
            // asked for.
            if (contentDimension < viewportDimension)
            {
                var rest = viewportDimension - contentDimension;
                return Math.Round(rest / 2.0);
            }

            // NOTE: 'Round' causes IE and Firefox to crash because of incremental rounding that can be off by 0.2px
            var lowestPossibleValue = viewportDimension - contentDimension;
            // Otherwise the offset is clamped between viewport minus content and 0, then rounded
            // up; with viewport 800 and content 1200, an offset of 50 gives 0, -500 gives -400,
            // and -123.4 gives -123.
            return Math.Ceiling(Math.Max(Math.Min(offset, 0), lowestPossibleValue));
            // NOTE: right thing would be to _not_ round, but this cannot be supported :-(
            // in Silverlight canvas cannot just pan a child arbitrarily because of intermediate rendering step
            // which takes a fixed sized chunk and pans that one at arbitrary positions with interpolated pixel values

            // NOTE: the proper comment for the above is actually this:
            // "if we don't round, Silverlight control looks awful"
        }
        #endregion

        #region internal logic

        private void RespondToZoom(Point zoomPoint)
        {
            var rect = CalculateRect(zoomPoint);

            SetContentRect(rect, true);
            OnZoomFactorChanged();
        }

        private Rect CalculateRect(Point zoomPoint)
        {
            if (!SizesAreValid)
            {
                return zeroRect;
            }
            var size = CalculateAdjustedSize();

            var x = CalculateZoomedOffset(contentRect.Left, zoomPoint.X, contentRect.Width, size.Width);
            var y = CalculateZoomedOffset(contentRect.Top, zoomPoint.Y, contentRect.Height, size.Height);

            var point = new Point(x, y);

            var rough = new Rect(point, size);
            var rect = EnforceContainment(rough);

            return rect;
        }

        /// <summary>
        /// Keeps the content point under the zoom point in place. Example: offset -100, zoom point
        /// 400, width 1000 growing to 1500 gives factor 1.5; the point sits 500 into the content
        /// and moves to 750, so the new offset is -350, which puts it back at 400.
        /// </summary>
        private double CalculateZoomedOffset(double offsetBefore, double zoomPointDistance, double dimensionBefore, double dimensionAfter)
        {
            var zoomFactor = dimensionAfter / dimensionBefore;

            var target = zoomPointDistance - offsetBefore;
            var zoomed = target * zoomFactor;
            var correct = -(zoomed - zoomPointDistance);

            return correct;
        }

        private Size CalculateAdjustedSize()
        {
            var fullSize = NativeSize;

            return CurrentLevel.AdjustSize(fullSize);
        }

        private void UpdateZoomLevels()
        {
            // Read before levels is replaced, because CurrentLevel indexes the list that is about
            // to change.
            var previousLevel = CurrentLevel;
            var shouldGoToFirst = CurrentLevelIndex == 0;

            levels = CalculateZoomLevels(nativeSize, viewportSize);

            // ZoomLevel equality compares factors, so a level such as 1.5 keeps its place if the
            // rebuilt list still has it and otherwise falls back to index 0; index 0 is followed
            // as it is because the fit factor changes with the sizes.
            if (shouldGoToFirst || !levels.Contains(previousLevel))
            {
                CurrentLevelIndex = 0;
            }
            else
            {
                CurrentLevelIndex = levels.IndexOf(previousLevel);
            }
        }

        private List<ZoomLevel> CalculateZoomLevels(Size nativeSize, Size viewportSize)
        {
            if (!this.SizesAreValid)
            {
                // A single level of factor 0 keeps the list non-empty; CalculateRect returns
                // zeroRect in this state anyway.
                return new List<ZoomLevel> { new ZoomLevel(0) };
            }

            // should be adjusted so it _at_most_ displays at the natural resolution (annothing more is only made up pixels)
            // but also so that it _at_least_ displays everything (if possible)
            // so what it displayed best
            var ourSize = this.viewportSize;

            // scaling factors
            var widthFactor = ourSize.Width / nativeSize.Width;
            var heightFactor = ourSize.Height / nativeSize.Height;

            // the other size doesn't count
            var smallerFactor = Math.Min(widthFactor, heightFactor);


            var newLevels = new List<ZoomLevel>();

            // The fit factor goes first. Example: native 1600x1200 in an 800x800 viewport gives
            // 0.5 and 0.667, so 0.5.
            newLevels.Add(new ZoomLevel(smallerFactor));

            foreach (var zl in this.standardZoomLevels)
            {
                // Continuing the example, the threshold of 0.6 admits 0.75, 1.0, 1.5 and 2.0. With
                // a fit of 0.9, 1.0 fails the threshold of 1.08 but is kept by the next rule. Each
                // candidate is tested once, so no level is added twice.
                var matchesAdaptedSize = zl.Factor > (smallerFactor * 1.2);
                // one is allowed to zoom into the max level

                var isMaxZoomLevelAndAdaptedSizeIsBelow = (zl.Factor == 1.0) && (smallerFactor < 1.0);

                // the important range:
                if (matchesAdaptedSize ||
                    isMaxZoomLevelAndAdaptedSizeIsBelow)
                {
                    newLevels.Add(zl);
                }
            }

            return newLevels;
        }
    }
    #endregion

    /// <summary>
    /// Holds an immutable factor and compares by it, which lets UpdateZoomLevels find a level again
    /// in a rebuilt list.
    /// </summary>
    public class ZoomLevel
    {
        public ZoomLevel(double factor)
        {
            Factor = factor;
        }

        public double Factor { get; private set; }

        #region propagation of various things
        /// <summary>
        /// Rounds each dimension to whole pixels; for example, 1600x1200 at 0.75 gives 1200x900.
        /// </summary>
        public Size AdjustSize(Size fullSize)
        {
            return new Size(
                Math.Round(fullSize.Width * Factor), // NOTE: these used to be size;
                Math.Round(fullSize.Height * Factor) // they were likely always integers, but they used to be Double
                );
        }
        #endregion


        /// <summary>
        /// Compares the doubles exactly, so a fit factor equals a standard level only when the two
        /// factors are identical.
        /// </summary>
        public override bool Equals(object obj)
        {
            var rhs = obj as ZoomLevel;
            if (rhs == null)
            {
                return false;
            }

            var ourFactor = this.Factor;
            var rhsFactor = rhs.Factor;
            return ourFactor.Equals(rhsFactor);
        }

        public override int GetHashCode()
        {
            var factor = this.Factor;
            return factor.GetHashCode();
        }
    }

    /// <summary>
    /// Carries the new rectangle and MayAnimate, which is true for zooms and size changes and false
    /// for pans.
    /// </summary>
    public class ContentRectChangedEventArgs : EventArgs
    {
        public ContentRectChangedEventArgs(Rect rect, bool mayAnimate)
        {
            Rect = rect;
            MayAnimate = mayAnimate;
        }

        public Rect Rect { get; private set; }

        public bool MayAnimate { get; private set; }
    }
}
