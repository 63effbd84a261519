// Stand-in for Silverlight's text elements (System.Windows.Documents): runs of text with their own
// brush and weight, the InlineCollection a TextBlock holds, and FontSource. Stored only.
using System.IO;
using System.Linq;
using System.Windows.Markup;
using System.Windows.Media;

namespace System.Windows.Documents
{
    public abstract class TextElement : DependencyObject
    {
        public static readonly DependencyProperty ForegroundProperty = DependencyProperty.Register("Foreground", typeof(Brush), typeof(TextElement), null);
        public static readonly DependencyProperty FontWeightProperty = DependencyProperty.Register("FontWeight", typeof(FontWeight), typeof(TextElement), null);
        public static readonly DependencyProperty FontSizeProperty = DependencyProperty.Register("FontSize", typeof(double), typeof(TextElement), new PropertyMetadata(11.0));

        public Brush Foreground { get => (Brush)GetValue(ForegroundProperty); set => SetValue(ForegroundProperty, value); }
        public FontWeight FontWeight { get => (FontWeight)GetValue(FontWeightProperty); set => SetValue(FontWeightProperty, value); }
        public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
    }

    public abstract class Inline : TextElement
    {
        /// <summary>The text this inline shows (stand-in hook for TextBlock.Text).</summary>
        internal abstract string PlainText { get; }
    }

    [ContentProperty("Text")]
    public sealed class Run : Inline
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(Run), new PropertyMetadata(string.Empty));

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }

        internal override string PlainText => Text;
    }

    public sealed class InlineCollection : PresentationFrameworkCollection<Inline>
    {
        internal InlineCollection() { }

        /// <summary>The inlines' text joined, as TextBlock.Text reads it.</summary>
        internal string PlainText => string.Concat(this.Select(i => i.PlainText));
    }

    public class FontSource
    {
        /// <summary>
        /// The stream is only kept and is never read as a font, whereas in Silverlight a TextBlock
        /// given this FontSource can draw its text with the fonts in that stream.
        /// </summary>
        public FontSource(Stream stream) { Stream = stream; }

        internal Stream Stream { get; }
    }
}
