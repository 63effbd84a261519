// Stand-in for Silverlight's text property types (System.Windows): FontWeight(s), TextWrapping,
// TextAlignment, LineStackingStrategy and TextDecorations. Stored only; nothing is drawn.
namespace System.Windows
{
    public struct FontWeight
    {
        // Kept as the offset from Normal (400), so that default(FontWeight) is Normal as in Silverlight.
        readonly int offset;

        internal FontWeight(int weight) { offset = weight - 400; }

        internal int Weight => offset + 400;

        public static bool operator ==(FontWeight a, FontWeight b) => a.offset == b.offset;
        public static bool operator !=(FontWeight a, FontWeight b) => !(a == b);
        public override bool Equals(object o) => o is FontWeight w && w == this;
        public override int GetHashCode() => offset;
        public override string ToString() => Weight == 700 ? "Bold" : Weight == 400 ? "Normal" : Weight.ToString();
    }

    public static class FontWeights
    {
        public static FontWeight Normal => new FontWeight(400);
        public static FontWeight Bold => new FontWeight(700);
    }

    public enum TextWrapping { NoWrap = 1, Wrap = 2 }

    public enum TextAlignment { Center = 0, Left = 1, Right = 2, Justify = 3 }

    public enum LineStackingStrategy { MaxHeight = 0, BlockLineHeight = 1 }

    public sealed class TextDecorationCollection
    {
        internal TextDecorationCollection(string name) { Name = name; }

        internal string Name { get; }

        public override string ToString() => Name;
    }

    public static class TextDecorations
    {
        public static TextDecorationCollection Underline { get; } = new TextDecorationCollection("Underline");
    }
}
