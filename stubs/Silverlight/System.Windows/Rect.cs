// Stand-in for Silverlight's Rect (System.Windows): position and size with Left/Top/Right/Bottom;
// Empty has infinite position and negative infinite size, as in Silverlight.
using System.Globalization;

namespace System.Windows
{
    /// <summary>
    /// Unlike Silverlight's Rect, this stub has no Contains, Intersect or Union, so hit tests and
    /// combined bounds have to be worked out from Left, Top, Right and Bottom.
    /// </summary>
    public struct Rect
    {
        double x, y, width, height;

        public Rect(double x, double y, double width, double height)
        {
            if (width < 0 || height < 0)
                throw new ArgumentException("Width and Height cannot be negative.");
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        /// <summary>The smallest rectangle holding both points.</summary>
        public Rect(Point point1, Point point2)
        {
            x = Math.Min(point1.X, point2.X);
            y = Math.Min(point1.Y, point2.Y);
            width = Math.Max(point1.X, point2.X) - x;
            height = Math.Max(point1.Y, point2.Y) - y;
        }

        public Rect(Point location, Size size)
        {
            if (size.IsEmpty)
            {
                this = Empty;
                return;
            }
            x = location.X;
            y = location.Y;
            width = size.Width;
            height = size.Height;
        }

        public static Rect Empty => new Rect { x = double.PositiveInfinity, y = double.PositiveInfinity, width = double.NegativeInfinity, height = double.NegativeInfinity };

        public bool IsEmpty => width < 0;

        public double X { get => x; set { CheckNotEmpty(); x = value; } }
        public double Y { get => y; set { CheckNotEmpty(); y = value; } }

        public double Width
        {
            get => width;
            set
            {
                CheckNotEmpty();
                if (value < 0) throw new ArgumentException("Width cannot be negative.");
                width = value;
            }
        }

        public double Height
        {
            get => height;
            set
            {
                CheckNotEmpty();
                if (value < 0) throw new ArgumentException("Height cannot be negative.");
                height = value;
            }
        }

        public double Left => x;
        public double Top => y;
        public double Right => IsEmpty ? double.NegativeInfinity : x + width;
        public double Bottom => IsEmpty ? double.NegativeInfinity : y + height;

        void CheckNotEmpty()
        {
            if (IsEmpty) throw new InvalidOperationException("Cannot modify the Empty rectangle.");
        }

        public static bool operator ==(Rect a, Rect b) => a.x == b.x && a.y == b.y && a.width == b.width && a.height == b.height;
        public static bool operator !=(Rect a, Rect b) => !(a == b);
        public override bool Equals(object o) => o is Rect r && r == this;
        public override int GetHashCode() => x.GetHashCode() ^ y.GetHashCode() ^ width.GetHashCode() ^ height.GetHashCode();
        public override string ToString() => IsEmpty ? "Empty" : string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3}", x, y, width, height);
    }
}
