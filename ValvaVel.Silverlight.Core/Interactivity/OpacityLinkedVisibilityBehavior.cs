using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Interactivity;
using System.Windows.Threading;
using System.Windows.Controls;
using System.Windows.Input;

namespace ValvaVel.Silverlight.Core.Interactivity
{
    /// <summary>
    /// Collapses an element once its opacity is effectively zero and makes it Visible again when
    /// opacity rises. Opacity is polled on a timer because nothing here listens for its changes.
    /// </summary>
    public class OpacityLinkedVisibilityBehavior : Behavior<UIElement>
    {
        /// <summary>
        /// A single timer is shared by all instances. The first attach creates it, and it is
        /// stopped when the last element detaches.
        /// </summary>
        private static DispatcherTimer DispatcherTimer;
        /// <summary>
        /// Weak references keep this list from holding elements alive. Entries whose element has
        /// been collected are dropped on each tick, and the timer stops when none are left.
        /// </summary>
        private static List<WeakReference> AutoVisibleElements = new List<WeakReference>();

        protected override void OnAttached()
        {
            base.OnAttached();

            if (AssociatedObject != null)
            {
                lock (AutoVisibleElements)
                {
                    if (DispatcherTimer == null)
                    {
                        DispatcherTimer = new DispatcherTimer();
                        // every 50 milliseconds = 20 times a second, so the UI changes should
                        // be very smooth
                        DispatcherTimer.Interval = new TimeSpan(0, 0, 0, 0, 50);
                        DispatcherTimer.Tick += DispatcherTimer_Tick;
                        DispatcherTimer.Start();
                    }

                    AutoVisibleElements.Add(new WeakReference(AssociatedObject));
                }
            }
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            if (AssociatedObject != null)
            {
                lock (AutoVisibleElements)
                {
                    for (int i = 0; i < AutoVisibleElements.Count; i++)
                    {
                        if (AutoVisibleElements[i].Target as UIElement == AssociatedObject)
                        {
                            AutoVisibleElements.RemoveAt(i);
                            break;
                        }
                    }

                    if (AutoVisibleElements.Count == 0 && DispatcherTimer != null)
                    {
                        DispatcherTimer.Stop();
                        DispatcherTimer = null;
                    }
                }
            }
        }

	private static void DispatcherTimer_Tick(object sender, EventArgs e)
        {
            lock (AutoVisibleElements)
            {
                AutoVisibleElements.RemoveAll(weakReference => !weakReference.IsAlive);
                if (AutoVisibleElements.Count == 0 && DispatcherTimer != null)
                {
                    DispatcherTimer.Stop();
                    DispatcherTimer = null;
                }

                foreach (WeakReference weakReference in AutoVisibleElements)
                {
                    UIElement element = weakReference.Target as UIElement;

                    if (element != null)
                    {
                        // A threshold is used instead of comparing with zero, so values that are
                        // almost zero after an animation still count as transparent.
                        if (element.Opacity < 0.00001)
                        {
                            if (element.Visibility != Visibility.Collapsed)
                            {
                                // Focus is moved away before collapsing so it does not stay on an
                                // element that is being hidden.
                                var focusedDependencyObject = FocusManager.GetFocusedElement() as DependencyObject; // using 'as' because it is typically 'null' but if somehow it is not null, it should be a dependency object
                                if (focusedDependencyObject != null)
                                {
                                    // Look if view being made invisible was or contained focused item. If it was, make parent IView have focus
                                    if ((focusedDependencyObject == element) || (VisualTreeUtil.GetAncestorBy(focusedDependencyObject, elementT => elementT == element) != null))
                                    {
                                        var parentIView = VisualTreeUtil.GetAncestorBy(element, elementT => elementT is IView) as IView; // using 'as' because there may not be a parent IView and its okay if there isn't
                                        if (parentIView != null) parentIView.Focus();
                                    }
                                }
                                element.Visibility = Visibility.Collapsed;
                            }
                        }
                        else
                        {
                            // Any non-transparent opacity forces Visible, so setting Visibility to
                            // Collapsed directly on a tracked element is undone on the next tick.
                            if (element.Visibility != Visibility.Visible)
                            {
                                element.Visibility = Visibility.Visible;
                            }
                        }
                    }
                }
            }
        }
    }
}
