/*
 * Runs its actions when a bound value changes and the new value meets the chosen Condition. A
 * PropertyChangeDetector watches Binding on the associated element; UpdateBinding replaces it when
 * the trigger attaches or Binding is set, and OnDetaching disposes it. Each notification passes up
 * to three steps: it may be skipped as an unchanged value, skipped as the initial value, and then
 * tested against Condition before the change args go to InvokeActions.
 */
using System;
using System.Windows;
using System.Windows.Interactivity;
using System.Windows.Data;

namespace ValvaVel.Silverlight.Core.Interactivity
{
    public class PropertyChangeTrigger : TriggerBase<FrameworkElement>
    {
        #region Nested Types
        public enum TriggerCondition
        {
            Always,
            WhenTrue,
            WhenFalse,
            WhenNull,
            WhenNotNull
        }
        #endregion


        /// <summary>
        /// Defaults to Always, so every notification that is not skipped runs the actions.
        /// </summary>
        public static readonly DependencyProperty ConditionProperty = DependencyProperty.Register("Condition", typeof(TriggerCondition), typeof(PropertyChangeTrigger), new PropertyMetadata(TriggerCondition.Always, null));
        /// <summary>
        /// Defaults to true, so the first value reported by each new detector is swallowed.
        /// </summary>
        public static readonly DependencyProperty IgnoreInitialChangeProperty =
            DependencyProperty.Register("IgnoreInitialChange", typeof(bool), typeof(PropertyChangeTrigger), new PropertyMetadata(true));
        public static readonly DependencyProperty IgnoreDataContextChangesProperty =
            DependencyProperty.Register("IgnoreDataContextChanges", typeof(bool),
                                        typeof (PropertyChangeTrigger), new PropertyMetadata(false));

        private Binding binding;
        private PropertyChangeDetector detector;
        private bool initialValueSet;

        /// <summary>
        /// A plain field rather than a dependency property. Setting it while attached rebuilds the
        /// detector at once; a value set before attaching is picked up by OnAttached.
        /// </summary>
        public Binding Binding
        {
            get { return binding; }
            set { binding = value; UpdateBinding(); }
        }

        public TriggerCondition Condition
        {
            get { return (TriggerCondition)GetValue(ConditionProperty); }
            set { SetValue(ConditionProperty, value); }
        }

        public bool IgnoreInitialChange
        {
            get { return (bool) GetValue(IgnoreInitialChangeProperty); }
            set { SetValue(IgnoreInitialChangeProperty, value); }
        }

        public bool IgnoreDataContextChanges
        {
            get { return (bool) GetValue(IgnoreDataContextChangesProperty); }
            set { SetValue(IgnoreDataContextChangesProperty, value); }
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            UpdateBinding();
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            if (detector != null)
            {
                detector.Dispose();
                detector = null;
            }
        }

        private void UpdateBinding()
        {
            // The previous detector is disposed first, so at most one callback is ever live for
            // this trigger.
            if (detector != null)
            {
                detector.Dispose();
                detector = null;
            }

            // Without a Binding there is nothing to watch until one is set.
            if (AssociatedObject != null && Binding != null)
            {
                // Each new detector reports its own initial value.
                initialValueSet = false;
                detector = new PropertyChangeDetector(AssociatedObject, Binding, (sender, e) =>
                {
                    // don't act if it's just the DataContext changed, e.g. user switched video pages
                    if (IgnoreDataContextChanges && e.NewValue != null && e.OldValue != null && e.NewValue.Equals(e.OldValue))
                    {
                        // Reached only when both values are non-null and equal: old 5 and new 5 is
                        // skipped, while old null and new 5, or old 5 and new null, passes
                        // through.
                        return;
                    }

                    // Only the first notification of this detector that gets past the check above
                    // counts as the initial one.
                    if (!initialValueSet)
                    {
                        initialValueSet = true;
                        // With IgnoreInitialChange false, the first value falls through and is
                        // tested like any later one.
                        if (IgnoreInitialChange)
                            return;
                    }

                    bool isConditionSatisifed = false;
                    switch (Condition)
                    {
                        case TriggerCondition.WhenFalse:
                            // Only a boxed bool can satisfy WhenTrue or WhenFalse; a null or a
                            // string such as "true" never does.
                            isConditionSatisifed = (e.NewValue is bool) && !((bool) e.NewValue);
                            break;
                        case TriggerCondition.WhenTrue:
                            isConditionSatisifed = (e.NewValue is bool) && ((bool) e.NewValue);
                            break;
                        case TriggerCondition.WhenNull:
                            isConditionSatisifed = e.NewValue == null;
                            break;
                        case TriggerCondition.WhenNotNull:
                            isConditionSatisifed = e.NewValue != null;
                            break;
                        case TriggerCondition.Always:
                            isConditionSatisifed = true;
                            break;
                        default:
                            // Reachable only when an integer outside the five named values is cast
                            // to TriggerCondition.
                            throw new NotImplementedException("PropertyChangeTrigger: Unimplemented condition");
                    }

                    if (isConditionSatisifed)
                    {
                        // The detector's change args become the parameter passed to each action.
                        InvokeActions(e);
                    }
                });
            }
        }
    }
}
