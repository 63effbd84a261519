// Stand-in for the Blend SDK's TriggerAction, TriggerAction<T>, TargetedTriggerAction and
// TargetedTriggerAction<T> (System.Windows.Interactivity): actions that triggers invoke. A targeted
// action's Target is the element named TargetName in the associated element's name scope (looked up
// again when the element loads), or the associated element itself.
namespace System.Windows.Interactivity
{
    public abstract class TriggerAction : DependencyObject, IAttachedObject
    {
        readonly Type associatedType;
        DependencyObject associatedObject;

        internal TriggerAction(Type associatedType) { this.associatedType = associatedType; }

        protected Type AssociatedObjectTypeConstraint => associatedType;

        protected DependencyObject AssociatedObject => associatedObject;

        DependencyObject IAttachedObject.AssociatedObject => associatedObject;

        protected abstract void Invoke(object parameter);

        /// <summary>
        /// This stub invokes the action on every call and has no IsEnabled property; the Blend
        /// SDK's TriggerAction has one, true by default, and skips Invoke while it is false.
        /// </summary>
        internal void CallInvoke(object parameter) => Invoke(parameter);

        protected virtual void OnAttached() { }

        protected virtual void OnDetaching() { }

        /// <summary>Runs between setting and announcing the associated object (targeted actions resolve their target).</summary>
        internal virtual void OnAssociatedObjectChanged() { }

        public void Attach(DependencyObject dependencyObject)
        {
            if (dependencyObject == associatedObject)
                return;
            associatedObject = Attachment.Check(this, associatedObject, dependencyObject, associatedType);
            OnAssociatedObjectChanged();
            OnAttached();
        }

        public void Detach()
        {
            if (associatedObject == null)
                return;
            OnDetaching();
            associatedObject = null;
            OnAssociatedObjectChanged();
        }
    }

    public abstract class TriggerAction<T> : TriggerAction where T : DependencyObject
    {
        protected TriggerAction() : base(typeof(T)) { }

        protected new T AssociatedObject => (T)base.AssociatedObject;
    }

    public abstract class TargetedTriggerAction : TriggerAction
    {
        /// <summary>
        /// Only TargetName picks the target in this stub. The Blend SDK's TargetedTriggerAction
        /// also has a TargetObject property, which is used instead of TargetName when it is set.
        /// </summary>
        public static readonly DependencyProperty TargetNameProperty = DependencyProperty.Register("TargetName", typeof(string), typeof(TargetedTriggerAction), new PropertyMetadata(null, (d, e) => ((TargetedTriggerAction)d).UpdateTarget()));

        readonly Type targetType;
        object target;
        FrameworkElement watched;

        internal TargetedTriggerAction(Type targetType) : base(typeof(DependencyObject)) { this.targetType = targetType; }

        public string TargetName { get => (string)GetValue(TargetNameProperty); set => SetValue(TargetNameProperty, value); }

        protected Type TargetTypeConstraint => targetType;

        protected object Target
        {
            get
            {
                if (target != null && !targetType.IsInstanceOfType(target))
                    throw new InvalidOperationException("The target " + target.GetType().Name + " is not a " + targetType.Name + ".");
                return target;
            }
        }

        internal override void OnAssociatedObjectChanged()
        {
            if (watched != null)
                watched.Loaded -= OnAssociatedLoaded;
            watched = AssociatedObject as FrameworkElement;
            if (watched != null)
                watched.Loaded += OnAssociatedLoaded;
            UpdateTarget();
        }

        void OnAssociatedLoaded(object sender, RoutedEventArgs e) => UpdateTarget();

        void UpdateTarget()
        {
            object newTarget = null;
            if (AssociatedObject != null)
                newTarget = string.IsNullOrEmpty(TargetName) ? AssociatedObject : (AssociatedObject as FrameworkElement)?.FindName(TargetName);
            if (ReferenceEquals(newTarget, target))
                return;
            object oldTarget = target;
            target = newTarget;
            OnTargetChangedCore(oldTarget, newTarget);
        }

        internal virtual void OnTargetChangedCore(object oldTarget, object newTarget) { }
    }

    public abstract class TargetedTriggerAction<T> : TargetedTriggerAction where T : class
    {
        protected TargetedTriggerAction() : base(typeof(T)) { }

        protected new T Target => (T)base.Target;

        protected virtual void OnTargetChanged(T oldTarget, T newTarget) { }

        internal override void OnTargetChangedCore(object oldTarget, object newTarget) => OnTargetChanged(oldTarget as T, newTarget as T);
    }
}
