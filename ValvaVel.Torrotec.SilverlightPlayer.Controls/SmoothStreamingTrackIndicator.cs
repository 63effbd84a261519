/*
 * Draws a bar chart of smooth-streaming tracks inside a templated StackPanel, one bar per track up
 * to MaxBars. Bars up to the current track use the active brush and the rest the inactive brush.
 * Every dependency property change and the template application call Update, which clamps the bar
 * counts, rebuilds the rectangles and refreshes a tooltip showing the current bitrate. Bar heights
 * rise from MinBarHeight toward the control's Height, and the spacing shrinks until the row fits
 * its Width.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Animation;
using ValvaVel.Torrotec.SilverlightPlayer.Core;
using System.Windows.Shapes;

namespace ValvaVel.Torrotec.SilverlightPlayer.Controls
{
    /// <summary>
    /// OnApplyTemplate throws if the template lacks this StackPanel, since every bar is added to
    /// it.
    /// </summary>
    [TemplatePart(Name = "SegmentContainer", Type = typeof(StackPanel))]

    public class SmoothStreamingTrackIndicator : Control
    {
        public SmoothStreamingTrackIndicator()
        {
            DefaultStyleKey = typeof(SmoothStreamingTrackIndicator);
        }

        /// <summary>
        /// Assigning a new summary redraws the chart, but changing fields inside the same summary
        /// object does not, because no change callback fires for that.
        /// </summary>
        public static readonly DependencyProperty TrackSummaryProperty =
            DependencyProperty.Register("TrackSummary", typeof(SmoothStreamingTrackSummary), typeof(SmoothStreamingTrackIndicator),
                                        new PropertyMetadata(OnChartPropertyChanged));

        public SmoothStreamingTrackSummary TrackSummary
        {
            get { return (SmoothStreamingTrackSummary)GetValue(TrackSummaryProperty); }
            set { SetValue(TrackSummaryProperty, value); }
        }

        /// <summary>
        /// Upper limit on drawn bars; both the track count and the lit count are clipped to it.
        /// </summary>
        public static readonly DependencyProperty MaxBarsProperty =
            DependencyProperty.Register("MaxBars", typeof(int), typeof(SmoothStreamingTrackIndicator),
                                        new PropertyMetadata(OnChartPropertyChanged));

        public int MaxBars
        {
            get { return (int)GetValue(MaxBarsProperty); }
            set { SetValue(MaxBarsProperty, value); }
        }

        /// <summary>
        /// Height of the leftmost bar before the smoothing pass; defaults to 4.
        /// </summary>
        public static readonly DependencyProperty MinBarHeightProperty =
            DependencyProperty.Register("MinBarHeight", typeof(int), typeof(SmoothStreamingTrackIndicator),
                                        new PropertyMetadata(4, OnChartPropertyChanged));

        public int MinBarHeight
        {
            get { return (int)GetValue(MinBarHeightProperty); }
            set { SetValue(MinBarHeightProperty, value); }
        }

        public static readonly DependencyProperty ActiveBarFillProperty =
            DependencyProperty.Register("ActiveBarFill", typeof(Brush), typeof(SmoothStreamingTrackIndicator),
                                        new PropertyMetadata(OnChartPropertyChanged));

        public Brush ActiveBarFill
        {
            get { return (Brush)GetValue(ActiveBarFillProperty); }
            set { SetValue(ActiveBarFillProperty, value); }
        }

        public static readonly DependencyProperty InactiveBarFillProperty =
            DependencyProperty.Register("InactiveBarFill", typeof(Brush), typeof(SmoothStreamingTrackIndicator),
                                        new PropertyMetadata(OnChartPropertyChanged));

        public Brush InactiveBarFill
        {
            get { return (Brush)GetValue(InactiveBarFillProperty); }
            set { SetValue(InactiveBarFillProperty, value); }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Template children are available only from here on, so any earlier Update skipped
            // drawing, and it is repeated below.
            segmentContainer = GetRequiredChild<StackPanel>("SegmentContainer");

            Update();
        }

        private T GetRequiredChild<T>(string childName) where T : DependencyObject
        {
            T child = GetTemplateChild(childName) as T;
            if (child == null)
            {
                throw new InvalidOperationException(
                    string.Format("The control template for this control must contain a child named '{0}' of type {1}", childName, typeof(T)));
            }
            return child;
        }

        private static void OnChartPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((SmoothStreamingTrackIndicator) d).Update();
        }

        private void Update()
        {
            if(TrackSummary == null)
            {
                return;
            }

            // Example: with 8 tracks, MaxBars 5 and current index 2, five bars are drawn and the
            // first three are lit.
            int totalBars = EnforceBarCountBounds(TrackSummary.TrackCount);
            int litBars = EnforceBarCountBounds(TrackSummary.CurrentPlayTrackIndex + 1);

            UpdateChart(totalBars, litBars);
            UpdateToolTip(TrackSummary.CurrentPlayTrackBitrate);
        }

        private int EnforceBarCountBounds(int bars)
        {
            return Math.Max(0, Math.Min(bars, MaxBars));
        }

        private void UpdateToolTip(ulong bitrate)
        {
            if(segmentContainer == null)
            {
                return;
            }

            ToolTipService.SetToolTip(this, string.Format(strings.SmoothStreamingTrackIndicator.VideoQualityToolTipFormat,
                FormatBitrate(bitrate)));
        }

        private void UpdateChart(int totalBars, int litBars)
        {
            // Update can run from a property change before the template is applied; in that case
            // drawing waits for OnApplyTemplate.
            if(segmentContainer == null)
            {
                return;
            }

            // Bars are widened only for charts with one or two bars, and padding is then chosen so
            // that this width fits.
            int barWidth = totalBars < 3 ? 3 : 2;
            int padding = CalculatePadding(totalBars, barWidth);
            IList<int> barHeights = CalculateBarHeights(totalBars, MinBarHeight);

            // The chart is rebuilt from scratch on every update instead of adjusting the existing
            // rectangles.
            segmentContainer.Children.Clear();

            int lastLitBarIndex = litBars - 1;
            for (int i = 0; i < barHeights.Count; ++i)
            {
                // Only the gaps between bars get padding, so n bars take n widths plus n-1 gaps,
                // the same sum BarsWillFit checks.
                Thickness barMargin = i == 0 ? new Thickness(0) : new Thickness(padding, 0, 0, 0);
                Brush barFill = i <= lastLitBarIndex ? ActiveBarFill : InactiveBarFill;
                segmentContainer.Children.Add(
                    new Rectangle { Width = barWidth, Height = barHeights[i], HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Bottom, Margin = barMargin, Fill = barFill });
            }
        }

        private int CalculatePadding(int totalBars, int barWidth)
        {
            int padding = 2;
            // Tries padding 2, then 1, then 0, and accepts 0 even if the bars still overflow.
            // Example: 5 bars of width 2 in Width 16 need 18 at padding 2 and 14 at padding 1, so
            // the padding is 1.
            while (padding > 0 && !BarsWillFit(totalBars, barWidth, padding))
            {
                --padding;
            }

            BarsWillFit(totalBars, barWidth, padding);

            return padding;
        }

        private IList<int> CalculateBarHeights(int totalBars, int smallestBarHeight)
        {
            // Heights are built left to right, each step sharing the remaining rise to Height
            // evenly over the bars still to come. A backward pass then lifts any bar below half
            // the next bar's height.
            List<int> barHeights = new List<int>();

            if(totalBars > 0)
            {
                barHeights.Add(smallestBarHeight);
            }

            for(int i = 1; i < totalBars; ++i)
            {
                int lastBarHeight = barHeights[i - 1];
                // Example: 3 bars, smallest 4, Height 20: the steps are floor(16/2)=8 and
                // floor(8/1)=8, giving 4, 12, 20.
                int step = CalculateStep(lastBarHeight, totalBars - barHeights.Count, Height);
                barHeights.Add(lastBarHeight + step);
            }

            // Continuing the example, 12 is at least half of 20, but 4 is below half of 12 and
            // becomes 6, giving 6, 12, 20. Going right to left lets a raised bar count when the
            // bar before it is checked.
            for(int i = totalBars - 2; i >= 0; --i)
            {
                int halfNextHeight = (int) Math.Ceiling(barHeights[i + 1] / 2.0);
                barHeights[i] = barHeights[i] < halfNextHeight ? halfNextHeight : barHeights[i];
            }

            return barHeights;
        }

        private int CalculateStep(int lastBarHeight, int barsRemaining, double maxHeight)
        {
            double totalStep = maxHeight - lastBarHeight;
            // barsRemaining is at least 1 here, because the caller subtracts only the bars already
            // added while at least one is still to come.
            double fractionalStep = totalStep / barsRemaining;
            return (int)Math.Floor(fractionalStep);
        }

        private bool BarsWillFit(int numBars, int barWidth, int padding)
        {
            // Compares the row's pixel width, bars plus gaps, with the control's own Width.
            return numBars * (barWidth + padding) - padding <= Width;
        }

        private int ReverseIndex(int index, int trackCount)
        {
            return Math.Abs(index - (trackCount - 1));
        }

        private string FormatBitrate(ulong rate)
        {
            double kb = 1000;
            double mb = kb * 1000;

            // Uses decimal units: 1,500,000 is passed as 1.5 to the Mbps format and 800,000 as 800
            // to the Kbps format.
            if(rate >= mb)
            {
                return string.Format(strings.SmoothStreamingTrackIndicator.MbpsFormat, rate / mb);
            }
            else
            {
                return string.Format(strings.SmoothStreamingTrackIndicator.KbpsFormat, rate / kb);
            }
        }

        /// <summary>
        /// Set by OnApplyTemplate; it is null until then, which turns chart and tooltip updates
        /// into no-ops.
        /// </summary>
        private StackPanel segmentContainer;
        private Strings strings = new Strings();
    }
}
