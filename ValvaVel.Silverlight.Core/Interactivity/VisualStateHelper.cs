using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace ValvaVel.Silverlight.Core.Interactivity
{
    /// <summary>
    /// Finds where visual states named in behaviour properties live.
    /// </summary>
    public static class VisualStateHelper
    {
        /// <summary>
        /// Splits a list such as "Open, Highlighted" into its trimmed names; commas or semicolons
        /// separate them, empty entries are dropped and null gives none.
        /// </summary>
        public static IEnumerable<string> SplitStateNames(string stateNames)
        {
            var names = new List<string>();
            if (stateNames == null)
                return names;

            foreach (string name in stateNames.Split(',', ';'))
            {
                string trimmed = name.Trim();
                if (trimmed.Length > 0)
                    names.Add(trimmed);
            }
            return names;
        }

        /// <summary>
        /// The nearest of element and its ancestors that declares a visual state named stateName
        /// in its own VisualStateGroups (as a UserControl's root does), or null. Such an element
        /// is moved to the state with ExtendedVisualStateManager.GoToElementState.
        /// </summary>
        public static FrameworkElement GetStateTargetFrameworkElement(FrameworkElement element, string stateName)
        {
            for (DependencyObject current = element; current != null; current = VisualTreeUtil.GetAncestorBy(current, d => d is FrameworkElement))
            {
                var frameworkElement = (FrameworkElement)current;
                if (DeclaresState(frameworkElement, stateName))
                    return frameworkElement;
            }
            return null;
        }

        /// <summary>
        /// The control that VisualStateManager.GoToState should be called on: the control named
        /// scopeName in element's name scope if a name is given, otherwise the nearest control
        /// among element and its ancestors. Null if there is none.
        /// </summary>
        public static Control GetStateTargetElement(FrameworkElement element, string scopeName)
        {
            if (!string.IsNullOrEmpty(scopeName))
                return element.FindName(scopeName) as Control;

            if (element is Control)
                return (Control)element;
            return VisualTreeUtil.GetAncestorBy(element, d => d is Control) as Control;
        }

        private static bool DeclaresState(FrameworkElement element, string stateName)
        {
            IList groups = VisualStateManager.GetVisualStateGroups(element);
            if (groups == null)
                return false;

            foreach (VisualStateGroup group in groups)
            {
                foreach (VisualState state in group.States)
                {
                    if (state.Name == stateName)
                        return true;
                }
            }
            return false;
        }
    }
}
