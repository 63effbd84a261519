/*
 * Shows text in an inner TextBlock hosted as content and shortens it with an ellipsis when it
 * overflows the space it is measured in. The change callback of each formatting property copies
 * the new value onto the inner TextBlock, and every property change here invalidates measure.
 * MeasureOverride re-applies Text; when trimming is on, it repeatedly cuts the string with
 * TrimText, appends "..." and re-measures until the result fits or cannot get shorter. Content
 * given only through Inlines is shown but never trimmed, since trimming works from Text.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace ValvaVel.Silverlight.Controls
{
    /// <summary>
    /// Control that can automatically trim the TextBlock word by word.  Supports text
    /// alignment and inlines.
    /// </summary>
    public class TrimmableTextBlock : ContentControl
    {
        /// <summary>
        /// Created once in the constructor and never replaced; all mirrored properties and every
        /// trimmed string are written to it.
        /// </summary>
        private TextBlock textBlock;

        public TrimmableTextBlock()
        {
            textBlock = new TextBlock();
            Content = textBlock;
        }

        /// <summary>
        /// Only read during measure; its callback just invalidates measure so the next pass trims
        /// again.
        /// </summary>
        public static readonly DependencyProperty TextTrimmingProperty =
            DependencyProperty.Register(
            "TextTrimming",
            typeof(TextTrimming),
            typeof(TrimmableTextBlock),
            new PropertyMetadata(TextTrimming.None, OnTextTrimmingChanged));

        public TextTrimming TextTrimming
        {
            get { return (TextTrimming)GetValue(TextTrimmingProperty); }
            set { SetValue(TextTrimmingProperty, value); }
        }
        static void OnTextTrimmingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((TrimmableTextBlock)d).OnTextTrimmingChanged(e);
        }

        private void OnTextTrimmingChanged(DependencyPropertyChangedEventArgs e)
        {
            InvalidateMeasure();
        }

        /// <summary>
        /// Not pushed to the inner TextBlock by its callback; MeasureOverride copies it on each
        /// pass once it has a local value.
        /// </summary>
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register(
            "Text",
            typeof(string),
            typeof(TrimmableTextBlock),
            new PropertyMetadata(null, OnTextChanged));

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }
        static void OnTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((TrimmableTextBlock)d).OnTextChanged(e);
        }

        private void OnTextChanged(DependencyPropertyChangedEventArgs e)
        {
            InvalidateMeasure();
        }

        /// <summary>
        /// Each mirrored property copies its value to the inner TextBlock only when it changes, so
        /// while one stays at its default here the inner TextBlock keeps its own default, which may
        /// differ from the one registered here.
        /// </summary>
        public static readonly DependencyProperty LineHeightProperty =
            DependencyProperty.Register(
            "LineHeight",
            typeof(double),
            typeof(TrimmableTextBlock),
            new PropertyMetadata(0.0, OnLineHeightChanged));

        public double LineHeight
        {
            get { return (double)GetValue(LineHeightProperty); }
            set { SetValue(LineHeightProperty, value); }
        }

        static void OnLineHeightChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((TrimmableTextBlock)d).OnLineHeightChanged(e);
        }

        private void OnLineHeightChanged(DependencyPropertyChangedEventArgs e)
        {
            textBlock.LineHeight = (double)e.NewValue;
            InvalidateMeasure();
        }

        public static readonly DependencyProperty LineStackingStrategyProperty =
            DependencyProperty.Register(
            "LineStackingStrategy",
            typeof(LineStackingStrategy),
            typeof(TrimmableTextBlock),
            new PropertyMetadata(LineStackingStrategy.BlockLineHeight, OnLineStackingStrategyChanged));

        public LineStackingStrategy LineStackingStrategy
        {
            get { return (LineStackingStrategy)GetValue(LineStackingStrategyProperty); }
            set { SetValue(LineStackingStrategyProperty, value); }
        }

        static void OnLineStackingStrategyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((TrimmableTextBlock)d).OnLineStackingStrategyChanged(e);
        }

        private void OnLineStackingStrategyChanged(DependencyPropertyChangedEventArgs e)
        {
            textBlock.LineStackingStrategy = (LineStackingStrategy)e.NewValue;
            InvalidateMeasure();
        }

        public static readonly DependencyProperty TextWrappingProperty =
            DependencyProperty.Register(
            "TextWrapping",
            typeof(TextWrapping),
            typeof(TrimmableTextBlock),
            new PropertyMetadata(TextWrapping.NoWrap, OnTextWrappingChanged));

        public TextWrapping TextWrapping
        {
            get { return (TextWrapping)GetValue(TextWrappingProperty); }
            set { SetValue(TextWrappingProperty, value); }
        }

        static void OnTextWrappingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((TrimmableTextBlock)d).OnTextWrappingChanged(e);
        }

        private void OnTextWrappingChanged(DependencyPropertyChangedEventArgs e)
        {
            textBlock.TextWrapping = (TextWrapping)e.NewValue;
            InvalidateMeasure();
        }

        public static readonly DependencyProperty TextAlignmentProperty =
            DependencyProperty.Register(
            "TextAlignment",
            typeof(TextAlignment),
            typeof(TrimmableTextBlock),
            new PropertyMetadata(TextAlignment.Left, OnTextAlignmentChanged));

        public TextAlignment TextAlignment
        {
            get { return (TextAlignment)GetValue(TextAlignmentProperty); }
            set { SetValue(TextAlignmentProperty, value); }
        }

        static void OnTextAlignmentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((TrimmableTextBlock)d).OnTextAlignmentChanged(e);
        }

        private void OnTextAlignmentChanged(DependencyPropertyChangedEventArgs e)
        {
            textBlock.TextAlignment = (TextAlignment)e.NewValue;
            InvalidateMeasure();
        }

        public static readonly DependencyProperty TextDecorationsProperty =
            DependencyProperty.Register(
            "TextDecorations",
            typeof(TextDecorationCollection),
            typeof(TrimmableTextBlock),
            new PropertyMetadata(null, OnTextDecorationsChanged));

        public TextDecorationCollection TextDecorations
        {
            get { return (TextDecorationCollection)GetValue(TextDecorationsProperty); }
            set { SetValue(TextDecorationsProperty, value); }
        }

        static void OnTextDecorationsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((TrimmableTextBlock)d).OnTextDecorationsChanged(e);
        }

        private void OnTextDecorationsChanged(DependencyPropertyChangedEventArgs e)
        {
            textBlock.TextDecorations = (TextDecorationCollection)e.NewValue;
            InvalidateMeasure();
        }

        /// <summary>
        /// No default is given, so FontSource starts null and reaches the inner TextBlock only once
        /// assigned.
        /// </summary>
        public static readonly DependencyProperty FontSourceProperty =
            DependencyProperty.Register(
            "FontSource",
            typeof(FontSource),
            typeof(TrimmableTextBlock),
            new PropertyMetadata(OnFontSourceChanged));

        public FontSource FontSource
        {
            get { return (FontSource)GetValue(FontSourceProperty); }
            set { SetValue(FontSourceProperty, value); }
        }

        static void OnFontSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((TrimmableTextBlock)d).OnFontSourceChanged(e);
        }

        private void OnFontSourceChanged(DependencyPropertyChangedEventArgs e)
        {
            textBlock.FontSource = (FontSource)e.NewValue;
            InvalidateMeasure();
        }

        /// <summary>
        /// Returns the InlineCollection inside the underlying TextBlock.
        /// </summary>
        public InlineCollection Inlines { get { return textBlock.Inlines; } }

        /// <summary>
        /// Measures the trimmable text block.  There are a couple cases where we
        /// bring in and out layout parts from the TextBlock based on (a) if Text
        /// is changed or (b) the TextTrimming property is set.  If <code>Text</code>
        /// is changed, we set the TextBlock.Text.  We do the same if the TextTrimming
        /// is set.  In addition, TextTrimming can trim the Text to fit the available size,
        /// if the text doesn't fit.
        /// </summary>
        /// <param name="availableSize"></param>
        /// <returns></returns>
        protected override Size MeasureOverride(Size availableSize)
        {
            // Restores the full text on every measure, so an ellipsis from an earlier, smaller
            // size does not persist. While Text was never set, the Inlines filled by the caller
            // are kept.
            if (ReadLocalValue(TextProperty) != DependencyProperty.UnsetValue)
                textBlock.Text = Text;

            // With trimming off, the text is measured once at the available size and may overflow
            // it.
            if (TextTrimming != TextTrimming.None)
            {
                // The trimmed axis is left unbounded so the measured size shows the full overflow:
                // height when wrapping, width otherwise.
                Size extentSize = TextWrapping == TextWrapping.Wrap ? new Size(availableSize.Width, double.PositiveInfinity)
                    : new Size(double.PositiveInfinity, availableSize.Height);

                Size size = base.MeasureOverride(extentSize);

                // A null Text is trimmed as empty, so the loop stops at once and Inlines content
                // is left as is.
                string text = Text ?? string.Empty;
                // Every pass either shortens the string or breaks, so the loop ends. Once trimming
                // reaches the empty string, the inner TextBlock keeps showing only "..." even if
                // that still does not fit.
                while (TextWrapping == TextWrapping.Wrap ? (size.Height > availableSize.Height) : (size.Width > availableSize.Width))
                {
                    var length = text.Length;
                    // WordEllipsis drops the last word; any other non-None value drops one
                    // character per pass.
                    text = TrimText(text, TextTrimming == TextTrimming.WordEllipsis);
                    if (text.Length == length)
                        break;

                    // Only the inner TextBlock gets the ellipsis; text stays without it, so the
                    // next trim never cuts into "...".
                    textBlock.Text = text + "...";
                    size = base.MeasureOverride(extentSize);
                }
            }

            // Final measure at the real available size, which gives the size the control reports.
            return base.MeasureOverride(availableSize);
        }

        /// <summary>
        /// In word mode cuts at the last space, otherwise drops the last character; in both modes a
        /// space just before the cut goes too. Examples: "Hello big world" in word mode gives
        /// "Hello big", "ab c" in character mode gives "ab", and a single word in word mode gives
        /// "".
        /// </summary>
        private string TrimText(string text, bool entireWord)
        {
            if (text.Length > 0)
            {
                // Find the last space within the text
                int index = entireWord ? text.LastIndexOf(' ') : text.Length - 1; ;

                // No space found, so the whole string is dropped.
                if (index < 0)
                    index = 0;

                // Move past the space, if needed
                if (index > 0 && text[index - 1] == ' ')
                    index--;

                // Return the result substring
                return text.Substring(0, index);
            }
            // Empty input stays empty, which MeasureOverride reads as no further trimming
            // possible.
            return string.Empty;
        }
    }
}
