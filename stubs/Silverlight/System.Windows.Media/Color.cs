// Stand-in for Silverlight's Color and Colors (System.Windows.Media): an ARGB value with equality and
// the "#AARRGGBB" text form; Colors holds Silverlight's 15 named colours as static properties.
namespace System.Windows.Media
{
    /// <summary>
    /// Equality compares all four channels, and the hash packs them into one ARGB int, so equal
    /// colours hash alike. ToString gives eight uppercase hex digits: for example, Colors.Orange
    /// gives "#FFFFA500".
    /// </summary>
    public struct Color
    {
        public byte A { get; set; }
        public byte R { get; set; }
        public byte G { get; set; }
        public byte B { get; set; }

        public static Color FromArgb(byte a, byte r, byte g, byte b) => new Color { A = a, R = r, G = g, B = b };

        public static bool operator ==(Color c1, Color c2) => c1.A == c2.A && c1.R == c2.R && c1.G == c2.G && c1.B == c2.B;
        public static bool operator !=(Color c1, Color c2) => !(c1 == c2);
        public override bool Equals(object o) => o is Color c && c == this;
        public override int GetHashCode() => (A << 24) | (R << 16) | (G << 8) | B;
        public override string ToString() => "#" + A.ToString("X2") + R.ToString("X2") + G.ToString("X2") + B.ToString("X2");
    }

    public sealed class Colors
    {
        Colors() { }

        public static Color Black => Color.FromArgb(0xFF, 0x00, 0x00, 0x00);
        public static Color Blue => Color.FromArgb(0xFF, 0x00, 0x00, 0xFF);
        public static Color Brown => Color.FromArgb(0xFF, 0xA5, 0x2A, 0x2A);
        public static Color Cyan => Color.FromArgb(0xFF, 0x00, 0xFF, 0xFF);
        public static Color DarkGray => Color.FromArgb(0xFF, 0xA9, 0xA9, 0xA9);
        public static Color Gray => Color.FromArgb(0xFF, 0x80, 0x80, 0x80);
        public static Color Green => Color.FromArgb(0xFF, 0x00, 0x80, 0x00);
        public static Color LightGray => Color.FromArgb(0xFF, 0xD3, 0xD3, 0xD3);
        public static Color Magenta => Color.FromArgb(0xFF, 0xFF, 0x00, 0xFF);
        public static Color Orange => Color.FromArgb(0xFF, 0xFF, 0xA5, 0x00);
        public static Color Purple => Color.FromArgb(0xFF, 0x80, 0x00, 0x80);
        public static Color Red => Color.FromArgb(0xFF, 0xFF, 0x00, 0x00);
        public static Color Transparent => Color.FromArgb(0x00, 0xFF, 0xFF, 0xFF);
        public static Color White => Color.FromArgb(0xFF, 0xFF, 0xFF, 0xFF);
        public static Color Yellow => Color.FromArgb(0xFF, 0xFF, 0xFF, 0x00);
    }
}
