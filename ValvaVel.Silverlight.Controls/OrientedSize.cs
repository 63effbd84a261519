/*
 * Holds a size as a length along an orientation (Direct) and across it (Indirect), so layout code
 * can work in those terms while Width and Height map back to screen axes. Horizontal maps Width to
 * Direct and Vertical maps Height to Direct, so a vertical size of width 100 and height 30 has
 * Direct 30 and Indirect 100.
 */
using System.Windows;
using System.Windows.Controls;

namespace ValvaVel.Silverlight.Controls
{
    internal struct OrientedSize
    {
        private Orientation _orientation;
        private double _direct;
        private double _indirect;

        public OrientedSize(Orientation orientation) : this(orientation, 0, 0) {}

        /// <summary>
        /// Fields are zeroed first because a struct constructor must assign every field before it
        /// can call the Width and Height setters.
        /// </summary>
        public OrientedSize(Orientation orientation, double width, double height)
        {
            this._orientation = orientation;
            this._direct = 0.0;
            this._indirect = 0.0;
            this.Width = width;
            this.Height = height;
        }

        public Orientation Orientation
        {
            get { return this._orientation; }
        }

        public double Direct
        {
            get { return this._direct; }
            set { this._direct = value; }
        }

        public double Indirect
        {
            get { return this._indirect; }
            set { this._indirect = value; }
        }

        public double Width
        {
            get { return (Orientation == Orientation.Horizontal ? Direct : Indirect); }
            set
            {
                if (Orientation == Orientation.Horizontal)
                    Direct = value;
                else
                    Indirect = value;
            }
        }

        public double Height
        {
            get { return (Orientation == Orientation.Horizontal ? Indirect : Direct); }
            set
            {
                if (Orientation == Orientation.Horizontal)
                    Indirect = value;
                else
                    Direct = value;
            }
        }
    }
}
