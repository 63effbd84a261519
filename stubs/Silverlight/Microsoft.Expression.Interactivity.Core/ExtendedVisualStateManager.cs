// Stand-in for the Blend SDK's ExtendedVisualStateManager (Microsoft.Expression.Interactivity.Core):
// goes to a state of the groups defined on any element, not only on a control's template.
using System.Windows;

namespace Microsoft.Expression.Interactivity.Core
{
    public class ExtendedVisualStateManager : VisualStateManager
    {
        /// <summary>Goes to the named state of the groups on <paramref name="stateGroupsRoot"/> itself.</summary>
        public static bool GoToElementState(FrameworkElement stateGroupsRoot, string stateName, bool useTransitions)
        {
            if (stateGroupsRoot == null) throw new System.ArgumentNullException(nameof(stateGroupsRoot));
            return GoToStateOn(stateGroupsRoot, stateGroupsRoot, stateName);
        }
    }
}
