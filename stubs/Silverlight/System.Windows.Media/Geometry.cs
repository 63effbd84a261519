// Stand-in for Silverlight's geometries (System.Windows.Media): rectangles and path figures made of
// line and arc segments, stored as dependency properties (used as clips); nothing is drawn.
using System.Windows.Markup;

namespace System.Windows.Media
{
    /// <summary>
    /// Figures and Segments create and store an empty collection the first time they are read, so
    /// XAML content and code can add to them without setting the property first. Other values keep
    /// their type's default until set.
    /// </summary>
    public enum SweepDirection { Counterclockwise = 0, Clockwise = 1 }

    public abstract class Geometry : DependencyObject { }

    public sealed class RectangleGeometry : Geometry
    {
        public static readonly DependencyProperty RectProperty = DependencyProperty.Register("Rect", typeof(Rect), typeof(RectangleGeometry), null);
        public static readonly DependencyProperty RadiusXProperty = DependencyProperty.Register("RadiusX", typeof(double), typeof(RectangleGeometry), null);
        public static readonly DependencyProperty RadiusYProperty = DependencyProperty.Register("RadiusY", typeof(double), typeof(RectangleGeometry), null);

        public Rect Rect { get => (Rect)GetValue(RectProperty); set => SetValue(RectProperty, value); }
        public double RadiusX { get => (double)GetValue(RadiusXProperty); set => SetValue(RadiusXProperty, value); }
        public double RadiusY { get => (double)GetValue(RadiusYProperty); set => SetValue(RadiusYProperty, value); }
    }

    [ContentProperty("Figures")]
    public sealed class PathGeometry : Geometry
    {
        public static readonly DependencyProperty FiguresProperty = DependencyProperty.Register("Figures", typeof(PathFigureCollection), typeof(PathGeometry), null);

        public PathFigureCollection Figures
        {
            get
            {
                var figures = (PathFigureCollection)GetValue(FiguresProperty);
                if (figures == null)
                    SetValue(FiguresProperty, figures = new PathFigureCollection());
                return figures;
            }
            set => SetValue(FiguresProperty, value);
        }
    }

    [ContentProperty("Segments")]
    public sealed class PathFigure : DependencyObject
    {
        public static readonly DependencyProperty SegmentsProperty = DependencyProperty.Register("Segments", typeof(PathSegmentCollection), typeof(PathFigure), null);
        public static readonly DependencyProperty StartPointProperty = DependencyProperty.Register("StartPoint", typeof(Point), typeof(PathFigure), null);
        public static readonly DependencyProperty IsClosedProperty = DependencyProperty.Register("IsClosed", typeof(bool), typeof(PathFigure), null);

        public PathSegmentCollection Segments
        {
            get
            {
                var segments = (PathSegmentCollection)GetValue(SegmentsProperty);
                if (segments == null)
                    SetValue(SegmentsProperty, segments = new PathSegmentCollection());
                return segments;
            }
            set => SetValue(SegmentsProperty, value);
        }

        public Point StartPoint { get => (Point)GetValue(StartPointProperty); set => SetValue(StartPointProperty, value); }
        public bool IsClosed { get => (bool)GetValue(IsClosedProperty); set => SetValue(IsClosedProperty, value); }
    }

    public sealed class PathFigureCollection : PresentationFrameworkCollection<PathFigure> { }

    public abstract class PathSegment : DependencyObject { }

    public sealed class PathSegmentCollection : PresentationFrameworkCollection<PathSegment> { }

    public sealed class LineSegment : PathSegment
    {
        public static readonly DependencyProperty PointProperty = DependencyProperty.Register("Point", typeof(Point), typeof(LineSegment), null);

        public Point Point { get => (Point)GetValue(PointProperty); set => SetValue(PointProperty, value); }
    }

    public sealed class ArcSegment : PathSegment
    {
        public static readonly DependencyProperty PointProperty = DependencyProperty.Register("Point", typeof(Point), typeof(ArcSegment), null);
        public static readonly DependencyProperty SizeProperty = DependencyProperty.Register("Size", typeof(Size), typeof(ArcSegment), null);
        public static readonly DependencyProperty RotationAngleProperty = DependencyProperty.Register("RotationAngle", typeof(double), typeof(ArcSegment), null);
        public static readonly DependencyProperty IsLargeArcProperty = DependencyProperty.Register("IsLargeArc", typeof(bool), typeof(ArcSegment), null);
        public static readonly DependencyProperty SweepDirectionProperty = DependencyProperty.Register("SweepDirection", typeof(SweepDirection), typeof(ArcSegment), null);

        public Point Point { get => (Point)GetValue(PointProperty); set => SetValue(PointProperty, value); }
        public Size Size { get => (Size)GetValue(SizeProperty); set => SetValue(SizeProperty, value); }
        public double RotationAngle { get => (double)GetValue(RotationAngleProperty); set => SetValue(RotationAngleProperty, value); }
        public bool IsLargeArc { get => (bool)GetValue(IsLargeArcProperty); set => SetValue(IsLargeArcProperty, value); }
        public SweepDirection SweepDirection { get => (SweepDirection)GetValue(SweepDirectionProperty); set => SetValue(SweepDirectionProperty, value); }
    }
}
