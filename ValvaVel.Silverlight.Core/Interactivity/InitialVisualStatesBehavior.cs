/*
 * Puts a templated control into one or more visual states when it loads. The InitialStates string
 * is split into state names by VisualStateHelper.SplitStateNames. Each name is then passed in turn
 * to VisualStateManager.GoToState, every time the control raises Loaded.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace ValvaVel.Silverlight.Core.Interactivity
{
    public class InitialVisualStatesBehavior : Behavior<Control>
    {
        public static readonly DependencyProperty InitialStatesProperty =
                DependencyProperty.Register("InitialStates",
                                           typeof(string),
                                           typeof(InitialVisualStatesBehavior),
                                           null
                );

        public string InitialStates
        {
            get { return (string)GetValue(InitialStatesProperty); }
            set { SetValue(InitialStatesProperty, value); }
        }

        /// <summary>
        /// The states are applied in the Loaded handler rather than here.
        /// </summary>
        protected override void OnAttached()
        {
            base.OnAttached();
            if (AssociatedObject != null)
                AssociatedObject.Loaded += AssociatedObject_Loaded;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            if (AssociatedObject != null)
                AssociatedObject.Loaded -= AssociatedObject_Loaded;
        }

        private void AssociatedObject_Loaded(object sender, RoutedEventArgs e)
        {
            foreach (var initialState in VisualStateHelper.SplitStateNames(InitialStates))
            {
                // Passing false applies each state at once instead of animating into it. When two
                // names fall in the same state group, the later one is the one left active.
                VisualStateManager.GoToState(AssociatedObject, initialState, false);
            }
        }
    }
}
