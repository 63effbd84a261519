// Stand-in for Silverlight's VisualTreeHelper (System.Windows.Media): parents and children of the
// stand-in's element tree. There is no layout, so FindElementsInHostCoordinates cannot test the point:
// it gives every element of the subtree that can be hit (visible and hit-test visible, as are its
// ancestors in the subtree), topmost first, as Silverlight orders its hits.
using System.Collections.Generic;
using System.Linq;

namespace System.Windows.Media
{
    public static class VisualTreeHelper
    {
        public static DependencyObject GetParent(DependencyObject reference) => (reference as UIElement)?.parent;

        public static int GetChildrenCount(DependencyObject reference) => (reference as UIElement)?.TreeChildren().Count() ?? 0;

        public static DependencyObject GetChild(DependencyObject reference, int childIndex)
        {
            var children = (reference as UIElement)?.TreeChildren().ToList() ?? new List<UIElement>();
            if (childIndex < 0 || childIndex >= children.Count)
                throw new ArgumentOutOfRangeException(nameof(childIndex));
            return children[childIndex];
        }

        public static IEnumerable<UIElement> FindElementsInHostCoordinates(Point intersectingPoint, UIElement subtree)
        {
            var hits = new List<UIElement>();
            if (subtree != null)
                CollectHits(subtree, hits);
            return hits;
        }

        static void CollectHits(UIElement element, List<UIElement> hits)
        {
            if (element.Visibility != Visibility.Visible || !element.IsHitTestVisible)
                return;
            // Later children are drawn over earlier ones, and children over their parent.
            foreach (UIElement child in element.TreeChildren().Reverse().ToList())
                CollectHits(child, hits);
            hits.Add(element);
        }
    }
}
