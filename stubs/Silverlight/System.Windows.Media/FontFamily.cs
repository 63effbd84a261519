// Stand-in for Silverlight's FontFamily (System.Windows.Media): the family name, stored only.
namespace System.Windows.Media
{
    public class FontFamily
    {
        public FontFamily(string familyName) { Source = familyName; }

        public string Source { get; }

        public override string ToString() => Source;
        public override bool Equals(object o) => o is FontFamily f && f.Source == Source;
        public override int GetHashCode() => Source?.GetHashCode() ?? 0;
    }
}
