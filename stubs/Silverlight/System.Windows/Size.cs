// Stand-in for Silverlight's Size (System.Windows): width and height that cannot be negative;
// Empty is negative infinity in both, as in Silverlight.
using System.Globalization;

namespace System.Windows
{
    public struct Size
    {
        double width, height;

        public Size(double width, double height)
        {
            if (width < 0 || height < 0)
                throw new ArgumentException("Width and Height cannot be negative.");
            this.width = width;
            this.height = height;
        }

        public static Size Empty => new Size { width = double.NegativeInfinity, height = double.NegativeInfinity };

        public bool IsEmpty => width < 0;

        public double Width
        {
            get => width;
            set
            {
                if (IsEmpty) throw new InvalidOperationException("Cannot modify the Empty size.");
                if (value < 0) throw new ArgumentException("Width cannot be negative.");
                width = value;
            }
        }

        public double Height
        {
            get => height;
            set
            {
                if (IsEmpty) throw new InvalidOperationException("Cannot modify the Empty size.");
                if (value < 0) throw new ArgumentException("Height cannot be negative.");
                height = value;
            }
        }

        public static bool operator ==(Size a, Size b) => a.width == b.width && a.height == b.height;
        public static bool operator !=(Size a, Size b) => !(a == b);
        public override bool Equals(object o) => o is Size s && s == this;
        public override int GetHashCode() => width.GetHashCode() ^ height.GetHashCode();
        public override string ToString() => IsEmpty ? "Empty" : string.Format(CultureInfo.InvariantCulture, "{0},{1}", width, height);
    }
}
