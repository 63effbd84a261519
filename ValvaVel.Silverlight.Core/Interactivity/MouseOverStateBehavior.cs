/*
 * Moves an element into one set of visual states while the pointer is over it and into another set
 * when it leaves, with an optional timer that applies the leave states if no MouseLeave arrives.
 * MouseMove and left button down call EnterStates, while MouseLeave and the timer's Tick call
 * ResetStates, and every one of these handlers does nothing while IsEnabled is false. The
 * inMouseOverState flag makes the two methods alternate, so each set of states is applied once per
 * hover rather than on every mouse move. State names come from a single string that
 * VisualStateHelper splits into names.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Expression.Interactivity.Core;
using System.Windows.Threading;
using System.Windows.Interactivity;

namespace ValvaVel.Silverlight.Core.Interactivity
{
    public class MouseOverStateBehavior : Behavior<FrameworkElement>
    {
        public static readonly DependencyProperty MouseOverStatesProperty =
            DependencyProperty.Register("MouseOverStates", typeof(string), typeof(MouseOverStateBehavior), null);

        public static readonly DependencyProperty MouseLeaveStatesProperty =
            DependencyProperty.Register("MouseLeaveStates", typeof(string), typeof(MouseOverStateBehavior), null);


        public string MouseOverStates
        {
            get { return (string)GetValue(MouseOverStatesProperty); }
            set { SetValue(MouseOverStatesProperty, value); }
        }

        public string MouseLeaveStates
        {
            get { return (string)GetValue(MouseLeaveStatesProperty); }
            set { SetValue(MouseLeaveStatesProperty, value); }
        }

        public static readonly DependencyProperty StateScopeProperty =
            DependencyProperty.Register("StateScope", typeof(string), typeof(MouseOverStateBehavior), null);


        public string StateScope
        {
            get { return (string)GetValue(StateScopeProperty); }
            set { SetValue(StateScopeProperty, value); }
        }

        public static readonly DependencyProperty TimeoutProperty =
            DependencyProperty.Register("Timeout", typeof(TimeSpan), typeof(MouseOverStateBehavior), null);


        public TimeSpan Timeout
        {
            get { return (TimeSpan)GetValue(TimeoutProperty); }
            set { SetValue(TimeoutProperty, value); }
        }

        public static readonly DependencyProperty UseTransitionsProperty =
            DependencyProperty.Register("UseTransitions", typeof(bool), typeof(MouseOverStateBehavior), new PropertyMetadata(true));


        public bool UseTransitions
        {
            get { return (bool)GetValue(UseTransitionsProperty); }
            set { SetValue(UseTransitionsProperty, value); }
        }

        /// <summary>
        /// A plain CLR property rather than a dependency property; when false, the handlers leave
        /// both the states and the timer alone.
        /// </summary>
        private bool isEnabled = true;

        public bool IsEnabled
        {
            get { return isEnabled; }
            set { isEnabled = value; }
        }

        /// <summary>
        /// Shared by EnterStates and ResetStates so that each one acts only when the other ran
        /// last.
        /// </summary>
        private bool inMouseOverState = false;

        /// <summary>
        /// This timer is used to auto exit the mouse over state if a mouse leave event is
        /// never recieved.
        /// </summary>
        DispatcherTimer timer;

        protected override void OnAttached()
        {
            base.OnAttached();
            if (AssociatedObject != null)
            {
                AssociatedObject.MouseMove += AssociatedObject_MouseMove;
                AssociatedObject.MouseLeave += AssociatedObject_MouseLeave;
                // Registered with handledEventsToo set to true, so a click that a child control
                // has already handled still enters the over states.
                AssociatedObject.AddHandler(UIElement.MouseLeftButtonDownEvent, new MouseButtonEventHandler(AssociatedObject_MouseLeftButtonDown), true);

                // The timer is created only here, from the Timeout value at attach time; a Timeout
                // of TimeSpan.Zero leaves timer null, and then the leave states come only from
                // MouseLeave.
                if (Timeout != TimeSpan.Zero)
                {
                    timer = new DispatcherTimer();
                    timer.Tick += timer_Tick;
                    timer.Interval = Timeout;
                }
            }
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            if (AssociatedObject != null)
            {
                AssociatedObject.MouseMove -= AssociatedObject_MouseMove;
                AssociatedObject.MouseLeave -= AssociatedObject_MouseLeave;
                AssociatedObject.MouseLeftButtonDown -= AssociatedObject_MouseLeftButtonDown;
                if (timer != null)
                {
                    timer.Stop();
                    timer.Tick -= timer_Tick;
                    timer = null;
                }
            }
        }

        /// <summary>
        /// The timer is started on every call, even when the element is already in the over state;
        /// the states themselves are applied only on the first call after a reset.
        /// </summary>
        private void EnterStates()
        {
            if (timer != null)
            {
                timer.Start();
            }
            if (inMouseOverState == false)
            {
                IEnumerable<string> splitStates = VisualStateHelper.SplitStateNames(MouseOverStates);
                foreach (string state in splitStates)
                {
                    // The helper first tries to resolve an element for this state name. If it
                    // finds none, the state goes to the StateScope target through
                    // VisualStateManager instead, and if that target is null as well, the name is
                    // skipped silently.
                    FrameworkElement element = VisualStateHelper.GetStateTargetFrameworkElement(AssociatedObject, state);
                    if (element != null)
                    {
                        ExtendedVisualStateManager.GoToElementState(element, state, UseTransitions);
                    }
                    else
                    {
                        var stateTargetElement = VisualStateHelper.GetStateTargetElement(AssociatedObject, StateScope);
                        if (stateTargetElement != null)
                        {
                            VisualStateManager.GoToState(stateTargetElement, state, UseTransitions);
                        }
                    }
                }

                // Set after the loop whether or not any state was applied, so further mouse moves
                // do not reapply the states.
                inMouseOverState = true;
            }

        }

        /// <summary>
        /// Stops the timer first, so a pending Tick cannot reset again after a MouseLeave.
        /// </summary>
        private void ResetStates()
        {
            if (timer != null)
            {
                timer.Stop();
            }
            // A MouseLeave or Tick without an earlier enter does nothing, so the leave states are
            // never applied twice in a row.
            if (inMouseOverState == true)
            {
                IEnumerable<string> splitStates = VisualStateHelper.SplitStateNames(MouseLeaveStates);
                foreach (string state in splitStates)
                {
                    FrameworkElement element = VisualStateHelper.GetStateTargetFrameworkElement(AssociatedObject, state);
                    if (element != null)
                    {
                        ExtendedVisualStateManager.GoToElementState(element, state, UseTransitions);
                    }
                    else
                    {
                        var stateTargetElement = VisualStateHelper.GetStateTargetElement(AssociatedObject, StateScope);
                        if (stateTargetElement != null)
                        {
                            VisualStateManager.GoToState(stateTargetElement, state, UseTransitions);
                        }
                    }
                }
                inMouseOverState = false;
            }
        }

        void AssociatedObject_MouseMove(object sender, MouseEventArgs e)
        {
            if (IsEnabled)
                EnterStates();
        }

        void AssociatedObject_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (IsEnabled)
                EnterStates();
        }

        void AssociatedObject_MouseLeave(object sender, MouseEventArgs e)
        {
            if (IsEnabled)
                ResetStates();
        }

        /// <summary>
        /// ResetStates stops the timer, so an enabled behavior gets at most one Tick per hover.
        /// </summary>
        void timer_Tick(object sender, EventArgs e)
        {
            if (IsEnabled)
                ResetStates();
        }
    }
}
