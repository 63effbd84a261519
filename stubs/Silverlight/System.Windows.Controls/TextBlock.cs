// Stand-in for Silverlight's TextBlock (System.Windows.Controls): Text and Inlines kept in step (Text
// is the inlines' text; setting Text makes one Run), font and wrapping properties as dependency
// properties. Nothing is drawn; the size is estimated from the text (an average glyph of half the
// font size, lines of 4/3 the font size, words wrapped at the available width) so that ActualWidth
// and measuring work even on a TextBlock outside the tree, as in Silverlight.
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Media;

namespace System.Windows.Controls
{
    [ContentProperty("Inlines")]
    public sealed class TextBlock : FrameworkElement
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(TextBlock), new PropertyMetadata(string.Empty, (d, e) => ((TextBlock)d).OnTextChanged()));
        public static readonly DependencyProperty FontSizeProperty = DependencyProperty.Register("FontSize", typeof(double), typeof(TextBlock), new PropertyMetadata(11.0, OnLayoutPropertyChanged));
        public static readonly DependencyProperty FontFamilyProperty = DependencyProperty.Register("FontFamily", typeof(FontFamily), typeof(TextBlock), new PropertyMetadata(new FontFamily("Portable User Interface")));
        public static readonly DependencyProperty FontWeightProperty = DependencyProperty.Register("FontWeight", typeof(FontWeight), typeof(TextBlock), new PropertyMetadata(OnLayoutPropertyChanged));
        public static readonly DependencyProperty ForegroundProperty = DependencyProperty.Register("Foreground", typeof(Brush), typeof(TextBlock), new PropertyMetadata(new SolidColorBrush(Colors.Black)));
        public static readonly DependencyProperty TextWrappingProperty = DependencyProperty.Register("TextWrapping", typeof(TextWrapping), typeof(TextBlock), new PropertyMetadata(TextWrapping.NoWrap, OnLayoutPropertyChanged));
        public static readonly DependencyProperty TextAlignmentProperty = DependencyProperty.Register("TextAlignment", typeof(TextAlignment), typeof(TextBlock), new PropertyMetadata(TextAlignment.Left));
        public static readonly DependencyProperty LineHeightProperty = DependencyProperty.Register("LineHeight", typeof(double), typeof(TextBlock), new PropertyMetadata(0.0, OnLayoutPropertyChanged));
        public static readonly DependencyProperty LineStackingStrategyProperty = DependencyProperty.Register("LineStackingStrategy", typeof(LineStackingStrategy), typeof(TextBlock), new PropertyMetadata(LineStackingStrategy.MaxHeight));
        public static readonly DependencyProperty TextDecorationsProperty = DependencyProperty.Register("TextDecorations", typeof(TextDecorationCollection), typeof(TextBlock), null);

        readonly InlineCollection inlines = new InlineCollection();
        bool syncing;

        public TextBlock()
        {
            inlines.CollectionChanged += OnInlinesChanged;
            UpdateNaturalSize();
        }

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public InlineCollection Inlines => inlines;
        public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
        public FontFamily FontFamily { get => (FontFamily)GetValue(FontFamilyProperty); set => SetValue(FontFamilyProperty, value); }
        public FontWeight FontWeight { get => (FontWeight)GetValue(FontWeightProperty); set => SetValue(FontWeightProperty, value); }
        public Brush Foreground { get => (Brush)GetValue(ForegroundProperty); set => SetValue(ForegroundProperty, value); }
        public TextWrapping TextWrapping { get => (TextWrapping)GetValue(TextWrappingProperty); set => SetValue(TextWrappingProperty, value); }
        public TextAlignment TextAlignment { get => (TextAlignment)GetValue(TextAlignmentProperty); set => SetValue(TextAlignmentProperty, value); }
        public double LineHeight { get => (double)GetValue(LineHeightProperty); set => SetValue(LineHeightProperty, value); }
        public LineStackingStrategy LineStackingStrategy { get => (LineStackingStrategy)GetValue(LineStackingStrategyProperty); set => SetValue(LineStackingStrategyProperty, value); }
        public TextDecorationCollection TextDecorations { get => (TextDecorationCollection)GetValue(TextDecorationsProperty); set => SetValue(TextDecorationsProperty, value); }

        /// <summary>A font embedded in the application (stored only).</summary>
        public FontSource FontSource { get; set; }

        static void OnLayoutPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) => ((TextBlock)d).UpdateNaturalSize();

        void OnTextChanged()
        {
            if (!syncing)
            {
                syncing = true;
                try
                {
                    inlines.Clear();
                    if (!string.IsNullOrEmpty(Text))
                        inlines.Add(new Run { Text = Text });
                }
                finally
                {
                    syncing = false;
                }
            }
            UpdateNaturalSize();
        }

        void OnInlinesChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
                foreach (Inline inline in e.OldItems)
                    inline.PropertyValueChanged -= OnInlinePropertyChanged;
            if (e.NewItems != null)
                foreach (Inline inline in e.NewItems)
                    inline.PropertyValueChanged += OnInlinePropertyChanged;
            if (e.Action == NotifyCollectionChangedAction.Reset)
                foreach (Inline inline in inlines)
                    inline.PropertyValueChanged += OnInlinePropertyChanged;
            TextFromInlines();
        }

        void OnInlinePropertyChanged(object sender, DependencyPropertyChangedEventArgs e) => TextFromInlines();

        void TextFromInlines()
        {
            if (syncing)
                return;
            syncing = true;
            try
            {
                SetValueCore(TextProperty, inlines.PlainText);
            }
            finally
            {
                syncing = false;
            }
        }

        /// <summary>The size the text takes, as ActualWidth/ActualHeight report it before any layout pass.</summary>
        void UpdateNaturalSize()
        {
            RenderSize = TextMetrics.Measure(Text, FontSize, LineHeight, FontWeight == FontWeights.Bold, TextWrapping == TextWrapping.Wrap && !double.IsNaN(Width) ? Width : double.PositiveInfinity);
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            double wrapWidth = TextWrapping != TextWrapping.Wrap ? double.PositiveInfinity : !double.IsNaN(Width) ? Width : availableSize.Width;
            Size size = TextMetrics.Measure(Text, FontSize, LineHeight, FontWeight == FontWeights.Bold, wrapWidth);
            return new Size(double.IsNaN(Width) ? size.Width : Width, double.IsNaN(Height) ? size.Height : Height);
        }
    }

    /// <summary>The stand-in's text size estimate (no Silverlight counterpart).</summary>
    internal static class TextMetrics
    {
        /// <summary>
        /// Silverlight measures real glyph widths. Here every character, spaces included, counts as
        /// half the font size (0.55 of it when bold), so "Hello" at the default size 11 is 5 × 5.5
        /// = 27.5 wide.
        /// </summary>
        internal static double CharWidth(double fontSize, bool bold) => fontSize * (bold ? 0.55 : 0.5);

        internal static Size Measure(string text, double fontSize, double lineHeight, bool bold, double wrapWidth)
        {
            double charWidth = CharWidth(fontSize, bold);
            // With LineHeight left at 0, Silverlight takes the line height from the font. Here it
            // is the font size times 4/3, rounded to two places, which gives 14.67 for size 11.
            // Every line adds one step, so empty text still measures one line high.
            double lineStep = lineHeight > 0 ? lineHeight : Math.Round(fontSize * 4 / 3, 2);
            var lines = new List<double>();
            foreach (string paragraph in (text ?? string.Empty).Replace("\r\n", "\n").Split('\n', '\r'))
                WrapParagraph(paragraph, charWidth, wrapWidth, lines);
            double width = 0;
            foreach (double w in lines)
                width = Math.Max(width, w);
            return new Size(width, lines.Count * lineStep);
        }

        static void WrapParagraph(string paragraph, double charWidth, double wrapWidth, List<double> lines)
        {
            // Silverlight wraps by real glyph widths. Here, at size 11 with a wrap width of 30, a
            // line holds 5 characters. "Hello world" (60.5 wide) splits into two lines each 27.5
            // wide, for a total height of 2 × 14.67 = 29.34.
            if (double.IsInfinity(wrapWidth) || double.IsNaN(wrapWidth) || paragraph.Length * charWidth <= wrapWidth)
            {
                lines.Add(paragraph.Length * charWidth);
                return;
            }
            int perLine = Math.Max(1, (int)(wrapWidth / charWidth));
            double current = 0;
            bool any = false;
            foreach (string word in paragraph.Split(' '))
            {
                double w = word.Length * charWidth;
                double withSpace = any ? current + charWidth + w : w;
                if (any && withSpace > wrapWidth)
                {
                    lines.Add(current);
                    current = 0;
                    any = false;
                    withSpace = w;
                }
                // A word longer than the line is broken where the line ends.
                int rest = word.Length;
                while (!any && rest > perLine)
                {
                    lines.Add(perLine * charWidth);
                    rest -= perLine;
                    withSpace = rest * charWidth;
                }
                current = withSpace;
                any = true;
            }
            lines.Add(current);
        }
    }
}
