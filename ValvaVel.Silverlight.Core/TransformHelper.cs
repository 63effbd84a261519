/*
 * Finds or installs a transform of type T on an element's RenderTransform, so callers can adjust,
 * for example, a scale without dropping transforms already applied.
 */
using System.Windows;
using System.Windows.Media;

namespace ValvaVel.Silverlight.Core
{
    public static class TransformHelper
    {
        public static T GetTransform<T>(FrameworkElement element) where T : Transform, new()
        {
            if (element.RenderTransform is T)
                return (T) element.RenderTransform;

            if (element.RenderTransform == null)
            {
                var t = new T();
                element.RenderTransform = t;
                return t;
            }

            var group = element.RenderTransform as TransformGroup;
            if (group != null)
            {
                // Only the first T child is returned; a group holding two of them is left as it
                // is.
                foreach (var t in group.Children)
                {
                    if (t is T)
                        return (T) t;
                }

                var childT = new T();
                group.Children.Add(childT);
                return childT;
            }

            // A lone transform of another type is wrapped in a new group and kept first, with the
            // new T appended after it.
            var current = element.RenderTransform;
            var newTransform = new TransformGroup();
            newTransform.Children.Add(current);

            var newChild = new T();
            newTransform.Children.Add(newChild);

            element.RenderTransform = newTransform;
            return newChild;
        }
    }
}
