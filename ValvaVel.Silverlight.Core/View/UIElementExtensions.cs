using System.Windows;
using System.Windows.Media;

namespace ValvaVel.Silverlight.Core.View
{
  public static class UIElementExtensions
  {
    /// <summary>
    /// Determines whether the element and all of its visual ancestors are visible.
    /// </summary>
    /// <param name="includeOpacityInTest">When true, an element that is fully transparent counts as not visible.</param>
    public static bool IsVisible(this UIElement element, bool includeOpacityInTest)
    {
      // 1/255 is the smallest step of an 8-bit alpha value. Any opacity below it renders fully
      // transparent.
      if (element.Visibility == Visibility.Collapsed || (includeOpacityInTest && element.Opacity < 1.0 / 255))
      {
        return false;
      }

      // The walk stops at the first ancestor that is not a FrameworkElement, and that case counts
      // as visible.
      var parent = VisualTreeHelper.GetParent(element) as FrameworkElement;
      return parent == null || IsVisible(parent, includeOpacityInTest);
    }
  }
}
