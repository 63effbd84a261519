/*
 * Clips the attached element to a rectangle inset by Margin, with rounded corners taken from
 * CornerRadius. The behavior subscribes to SizeChanged on attach and unsubscribes on detach. On
 * each size change it rebuilds the clip from the element's actual size. A uniform radius yields a
 * RectangleGeometry, and differing corner radii yield a closed PathGeometry of four lines and four
 * arcs traced clockwise.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Interactivity;

namespace ValvaVel.Silverlight.Core.Interactivity
{
  public class ClipBehavior : Behavior<FrameworkElement>
  {
    #region Dependency Properties

    public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.Register(
        "CornerRadius",
        typeof(CornerRadius),
        typeof(ClipBehavior),
        new PropertyMetadata(default(CornerRadius)));

    public static readonly DependencyProperty MarginProperty = DependencyProperty.Register(
        "Margin",
        typeof(Thickness),
        typeof(ClipBehavior),
        new PropertyMetadata(default(Thickness)));

    #endregion Dependency Properties

    #region Properties

    public CornerRadius CornerRadius
    {
      get { return (CornerRadius)GetValue(CornerRadiusProperty); }
      set { SetValue(CornerRadiusProperty, value); }
    }

    public Thickness Margin
    {
      get { return (Thickness)GetValue(MarginProperty); }
      set { SetValue(MarginProperty, value); }
    }

    #endregion Properties

    protected override void OnAttached()
    {
      base.OnAttached();
      this.AssociatedObject.SizeChanged += AssociatedObject_SizeChanged;
    }

    protected override void OnDetaching()
    {
      base.OnDetaching();
      this.AssociatedObject.SizeChanged -= AssociatedObject_SizeChanged;
    }

    /// <summary>
    /// The clip is recomputed only from this handler, and the current CornerRadius and Margin are
    /// read at that moment.
    /// </summary>
    void AssociatedObject_SizeChanged(object sender, SizeChangedEventArgs e)
    {
      this.UpdateClipRegion();
    }

    void UpdateClipRegion()
    {
      var radius = this.CornerRadius;
      // Width is the actual width minus the left and right margins, floored at zero. An element
      // 100 wide with margins 5 and 5 gives 90, and margins wider than the element give 0 rather
      // than a negative size.
      var width = Math.Max(0, this.AssociatedObject.ActualWidth - (Margin.Left + Margin.Right));
      var height = Math.Max(0, this.AssociatedObject.ActualHeight - (Margin.Top + Margin.Bottom));
      // The rectangle is offset by the left and top margins, so in the example above it spans x
      // from 5 to 95.
      var bounds = new Rect(Margin.Left, Margin.Top, width, height);
      this.AssociatedObject.Clip = this.GenerateClipRegion(bounds, radius);
    }

    Geometry GenerateClipRegion(Rect bounds, CornerRadius radius)
    {
      // When all four corners match, one of them (BottomLeft) serves as both RadiusX and RadiusY
      // of the rectangle geometry.
      if (this.UniformCornerRadius(radius))
      {
        return new RectangleGeometry()
        {
          Rect = bounds,
          RadiusX = radius.BottomLeft, /* take advantage of rectangle's support for uniform radius */
          RadiusY = radius.BottomLeft  /* take advantage of rectangle's support for uniform radius */
        };
      }
      else
      {
        // NOTE: this cannot be dynamically updated.  Would need to cache figure and seg and update properties
        var figure = new PathFigure();
        // The path begins on the top edge just right of the top-left corner, so bounds at 0,0 of
        // 100 by 50 with TopLeft 10 start it at (10,0). Each following line runs along an edge to
        // where the next corner's radius begins, and each arc turns that corner clockwise onto the
        // adjacent edge.
        figure.StartPoint = new Point(bounds.Left + radius.TopLeft, bounds.Top);
        figure.Segments.Add(new LineSegment() { Point = new Point(bounds.Right - radius.TopRight, bounds.Top) });
        figure.Segments.Add(new ArcSegment()
        {
          Point = new Point(bounds.Right, bounds.Top + radius.TopRight),
          RotationAngle = 90,
          IsLargeArc = false,
          Size = new Size(radius.TopRight, radius.TopRight),
          SweepDirection = SweepDirection.Clockwise
        });
        figure.Segments.Add(new LineSegment() { Point = new Point(bounds.Right, bounds.Bottom - radius.BottomRight) });
        figure.Segments.Add(new ArcSegment()
        {
          Point = new Point(bounds.Right - radius.BottomRight, bounds.Bottom),
          RotationAngle = 90,
          IsLargeArc = false,
          Size = new Size(radius.BottomRight, radius.BottomRight),
          SweepDirection = SweepDirection.Clockwise
        });
        figure.Segments.Add(new LineSegment() { Point = new Point(bounds.Left + radius.BottomLeft, bounds.Bottom) });
        figure.Segments.Add(new ArcSegment()
        {
          Point = new Point(bounds.Left, bounds.Bottom - radius.BottomLeft),
          RotationAngle = 90,
          IsLargeArc = false,
          Size = new Size(radius.BottomLeft, radius.BottomLeft),
          SweepDirection = SweepDirection.Clockwise
        });
        figure.Segments.Add(new LineSegment() { Point = new Point(bounds.Left, bounds.Top + radius.TopLeft) });
        // This last arc returns to the start point, closing the top-left corner.
        figure.Segments.Add(new ArcSegment()
        {
          Point = new Point(bounds.Left + radius.TopLeft, bounds.Top),
          RotationAngle = 90,
          IsLargeArc = false,
          Size = new Size(radius.TopLeft, radius.TopLeft),
          SweepDirection = SweepDirection.Clockwise
        });
        figure.IsClosed = true;

        return new PathGeometry() { Figures = new PathFigureCollection() { figure } };
      }
    }

    /// <summary>
    /// Exact equality is used, so corner values that differ at all take the path branch.
    /// </summary>
    bool UniformCornerRadius(CornerRadius radius)
    {
      return radius.BottomLeft == radius.BottomRight
          && radius.BottomLeft == radius.TopLeft
          && radius.BottomLeft == radius.TopRight;
    }
  }
}
