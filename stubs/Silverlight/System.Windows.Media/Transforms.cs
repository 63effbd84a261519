// Stand-in for Silverlight's transforms and projections (System.Windows.Media): their values are
// dependency properties (so storyboards can animate them) and Transform(Point) really maps a point
// through translation, scale, rotation, groups and matrices. Nothing is rendered.
using System.Windows.Markup;

namespace System.Windows.Media
{
    public abstract class GeneralTransform : DependencyObject
    {
        public Point Transform(Point point) => Apply(point);

        internal abstract Point Apply(Point point);
    }

    public abstract class Transform : GeneralTransform { }

    public sealed class TransformCollection : PresentationFrameworkCollection<Transform> { }

    public sealed class TranslateTransform : Transform
    {
        public static readonly DependencyProperty XProperty = DependencyProperty.Register("X", typeof(double), typeof(TranslateTransform), null);
        public static readonly DependencyProperty YProperty = DependencyProperty.Register("Y", typeof(double), typeof(TranslateTransform), null);

        public double X { get => (double)GetValue(XProperty); set => SetValue(XProperty, value); }
        public double Y { get => (double)GetValue(YProperty); set => SetValue(YProperty, value); }

        internal override Point Apply(Point point) => new Point(point.X + X, point.Y + Y);
    }

    public sealed class ScaleTransform : Transform
    {
        public static readonly DependencyProperty ScaleXProperty = DependencyProperty.Register("ScaleX", typeof(double), typeof(ScaleTransform), new PropertyMetadata(1.0));
        public static readonly DependencyProperty ScaleYProperty = DependencyProperty.Register("ScaleY", typeof(double), typeof(ScaleTransform), new PropertyMetadata(1.0));

        public double ScaleX { get => (double)GetValue(ScaleXProperty); set => SetValue(ScaleXProperty, value); }
        public double ScaleY { get => (double)GetValue(ScaleYProperty); set => SetValue(ScaleYProperty, value); }

        /// <summary>
        /// Scales about the origin only: unlike Silverlight's ScaleTransform, this stub has no
        /// CenterX or CenterY.
        /// </summary>
        internal override Point Apply(Point point) => new Point(point.X * ScaleX, point.Y * ScaleY);
    }

    public sealed class RotateTransform : Transform
    {
        public static readonly DependencyProperty AngleProperty = DependencyProperty.Register("Angle", typeof(double), typeof(RotateTransform), null);

        /// <summary>Clockwise, in degrees.</summary>
        public double Angle { get => (double)GetValue(AngleProperty); set => SetValue(AngleProperty, value); }

        /// <summary>
        /// Rotates about the origin only: unlike Silverlight's RotateTransform, this stub has no
        /// CenterX or CenterY to move the pivot.
        /// </summary>
        internal override Point Apply(Point point)
        {
            double radians = Angle * Math.PI / 180, cos = Math.Cos(radians), sin = Math.Sin(radians);
            return new Point(point.X * cos - point.Y * sin, point.X * sin + point.Y * cos);
        }
    }

    [ContentProperty("Children")]
    public sealed class TransformGroup : Transform
    {
        public static readonly DependencyProperty ChildrenProperty = DependencyProperty.Register("Children", typeof(TransformCollection), typeof(TransformGroup), null);

        public TransformCollection Children
        {
            get
            {
                var children = (TransformCollection)GetValue(ChildrenProperty);
                if (children == null)
                    SetValue(ChildrenProperty, children = new TransformCollection());
                return children;
            }
            set => SetValue(ChildrenProperty, value);
        }

        /// <summary>Applies the children in order, the first one first.</summary>
        internal override Point Apply(Point point)
        {
            foreach (Transform child in Children)
                point = child.Apply(point);
            return point;
        }
    }

    /// <summary>An affine matrix, the identity unless the stand-in sets it (no layout gives offsets).</summary>
    public sealed class MatrixTransform : Transform
    {
        /// <summary>
        /// Unlike Silverlight, which sets the matrix through a public Matrix property, this stub
        /// keeps it in internal fields only.
        /// </summary>
        internal double M11 = 1, M12, M21, M22 = 1, OffsetX, OffsetY;

        internal override Point Apply(Point point) =>
            new Point(point.X * M11 + point.Y * M21 + OffsetX, point.X * M12 + point.Y * M22 + OffsetY);
    }

    public abstract class Projection : DependencyObject { }

    /// <summary>
    /// Only three of Silverlight's PlaneProjection properties exist here; RotationZ,
    /// CenterOfRotationX and the offsets are absent.
    /// </summary>
    public sealed class PlaneProjection : Projection
    {
        public static readonly DependencyProperty RotationXProperty = DependencyProperty.Register("RotationX", typeof(double), typeof(PlaneProjection), null);
        public static readonly DependencyProperty RotationYProperty = DependencyProperty.Register("RotationY", typeof(double), typeof(PlaneProjection), null);
        public static readonly DependencyProperty CenterOfRotationYProperty = DependencyProperty.Register("CenterOfRotationY", typeof(double), typeof(PlaneProjection), new PropertyMetadata(0.5));

        public double RotationX { get => (double)GetValue(RotationXProperty); set => SetValue(RotationXProperty, value); }
        public double RotationY { get => (double)GetValue(RotationYProperty); set => SetValue(RotationYProperty, value); }
        public double CenterOfRotationY { get => (double)GetValue(CenterOfRotationYProperty); set => SetValue(CenterOfRotationYProperty, value); }
    }
}
