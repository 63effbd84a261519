namespace ValvaVel.Torrotec.SilverlightPlayer.Core
{
    using System.Windows;
    using System.Windows.Media;

    public partial class PlayerApplication
    {
        /// <summary>
        /// Gets the player application whose element tree holds the element: the nearest
        /// PlayerApplication above it, else the application's root visual when that is one (for
        /// elements not, or not yet, in a tree).
        /// </summary>
        /// <param name="element">An element of the player's views.</param>
        /// <returns>The player application, or null when there is none.</returns>
        public static PlayerApplication InstanceFor(DependencyObject element)
        {
            for (DependencyObject current = element; current != null; current = GetParentOf(current))
            {
                var playerApplication = current as PlayerApplication;
                if (playerApplication != null)
                {
                    return playerApplication;
                }
            }

            return Application.Current == null ? null : Application.Current.RootVisual as PlayerApplication;
        }

        /// <summary>
        /// The visual parent, or the logical one for elements outside the visual tree.
        /// </summary>
        private static DependencyObject GetParentOf(DependencyObject element)
        {
            var parent = element is UIElement ? VisualTreeHelper.GetParent(element) : null;
            if (parent == null && element is FrameworkElement)
            {
                parent = ((FrameworkElement)element).Parent;
            }

            return parent;
        }
    }
}
