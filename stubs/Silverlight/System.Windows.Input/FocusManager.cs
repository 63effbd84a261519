// Stand-in for Silverlight's FocusManager (System.Windows.Input): the one focused control. Moving the
// focus raises LostFocus on the old control and GotFocus on the new one, each bubbling up the tree.
using System.Windows.Controls;

namespace System.Windows.Input
{
    public static class FocusManager
    {
        static Control focused;

        public static object GetFocusedElement() => focused;

        /// <summary>Called by Control.Focus.</summary>
        internal static void SetFocus(Control control)
        {
            if (control == focused)
                return;
            Control old = focused;
            focused = control;
            if (old != null)
                Bubble(old, false);
            if (control != null && focused == control)
                Bubble(control, true);
        }

        static void Bubble(UIElement source, bool got)
        {
            var e = new RoutedEventArgs { OriginalSource = source };
            for (UIElement element = source; element != null; element = element.parent as UIElement)
            {
                if (element is Control c)
                {
                    if (got) c.RaiseGotFocusCore(e); else c.RaiseLostFocusCore(e);
                }
                else if (got)
                    element.RaiseGotFocus(e);
                else
                    element.RaiseLostFocus(e);
            }
        }
    }
}
