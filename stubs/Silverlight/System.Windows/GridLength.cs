// Stand-in for Silverlight's GridLength and GridUnitType (System.Windows): a row or column size in
// pixels, Auto or star; stored only, since there is no layout.
using System.Globalization;

namespace System.Windows
{
    public enum GridUnitType { Auto = 0, Pixel = 1, Star = 2 }

    public struct GridLength
    {
        readonly double value;
        readonly GridUnitType unitType;

        public GridLength(double pixels) : this(pixels, GridUnitType.Pixel) { }

        public GridLength(double value, GridUnitType type)
        {
            if (double.IsNaN(value) || double.IsInfinity(value) || value < 0)
                throw new ArgumentException("The value must be a finite, non-negative number.");
            this.value = type == GridUnitType.Auto ? 1.0 : value;
            unitType = type;
        }

        public static GridLength Auto => new GridLength(1.0, GridUnitType.Auto);

        public double Value => value;
        public GridUnitType GridUnitType => unitType;
        public bool IsAbsolute => unitType == GridUnitType.Pixel;
        public bool IsAuto => unitType == GridUnitType.Auto;
        public bool IsStar => unitType == GridUnitType.Star;

        public static bool operator ==(GridLength a, GridLength b) => a.unitType == b.unitType && a.value == b.value;
        public static bool operator !=(GridLength a, GridLength b) => !(a == b);
        public override bool Equals(object o) => o is GridLength g && g == this;
        public override int GetHashCode() => value.GetHashCode() ^ (int)unitType;

        public override string ToString()
        {
            switch (unitType)
            {
                case GridUnitType.Auto: return "Auto";
                case GridUnitType.Star: return value == 1.0 ? "*" : value.ToString(CultureInfo.InvariantCulture) + "*";
                default: return value.ToString(CultureInfo.InvariantCulture);
            }
        }
    }
}
