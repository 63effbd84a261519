using System;
using System.Windows;
using System.Windows.Media;

namespace ValvaVel.Silverlight.Core.Interactivity
{
    /// <summary>
    /// Searches up the visual tree.
    /// </summary>
    public static class VisualTreeUtil
    {
        /// <summary>
        /// The nearest ancestor of start (start itself excluded) for which predicate is true, or
        /// null. Where an element has no visual parent, as a popup's child, its logical Parent
        /// is followed.
        /// </summary>
        public static DependencyObject GetAncestorBy(DependencyObject start, Func<DependencyObject, bool> predicate)
        {
            DependencyObject current = start;
            while (current != null)
            {
                DependencyObject parent = VisualTreeHelper.GetParent(current);
                if (parent == null && current is FrameworkElement)
                    parent = ((FrameworkElement)current).Parent;

                current = parent;
                if (current != null && predicate(current))
                    return current;
            }
            return null;
        }
    }
}
