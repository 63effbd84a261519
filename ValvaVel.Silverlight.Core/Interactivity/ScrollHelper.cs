/*
 * Finds a scroll automation provider for an element: from the element's own automation peer if it
 * has one, otherwise from the first ScrollViewer in its visual descendants.
 */
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Interactivity;

namespace ValvaVel.Silverlight.Core.Interactivity
{
    public static class ScrollHelper
    {
        public static IScrollProvider GetScrollProvider(UIElement element)
        {
            AutomationPeer peer = FrameworkElementAutomationPeer.CreatePeerForElement(element);
            // When the element has a peer, its Scroll pattern is returned even if that is null, so
            // the ScrollViewer search runs only for elements without a peer.
            if (peer != null) return (IScrollProvider)peer.GetPattern(PatternInterface.Scroll);
            ScrollViewer scrollViewer = GetScrollViewer(element);
            if (scrollViewer != null)
            {
                peer = FrameworkElementAutomationPeer.CreatePeerForElement(scrollViewer);
                if (peer != null) return (IScrollProvider)peer.GetPattern(PatternInterface.Scroll);
            }
            return null;
        }

        public static ScrollViewer GetScrollViewer(DependencyObject parentObject)
        {
            int children = VisualTreeHelper.GetChildrenCount(parentObject);
            // Depth-first search: each child's whole subtree is searched before its next sibling,
            // and the first ScrollViewer found wins.
            for (int index = 0; index < children; ++index)
            {
                var childObject = VisualTreeHelper.GetChild(parentObject, index);
                var scrollViewer = childObject as ScrollViewer;
                if (scrollViewer == null) scrollViewer = GetScrollViewer(childObject);
                if (scrollViewer != null) return scrollViewer;
            }
            return null;
        }
    }
}
