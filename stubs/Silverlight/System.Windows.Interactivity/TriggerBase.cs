// Stand-in for the Blend SDK's TriggerBase and TriggerBase<T> (System.Windows.Interactivity): a trigger
// attached to an element attaches its Actions to the same element, and InvokeActions invokes them.
using System.Linq;

namespace System.Windows.Interactivity
{
    public abstract class TriggerBase : DependencyObject, IAttachedObject
    {
        readonly Type associatedType;
        DependencyObject associatedObject;

        internal TriggerBase(Type associatedType)
        {
            this.associatedType = associatedType;
            Actions = new TriggerActionCollection();
        }

        public TriggerActionCollection Actions { get; private set; }

        protected Type AssociatedObjectTypeConstraint => associatedType;

        protected DependencyObject AssociatedObject => associatedObject;

        DependencyObject IAttachedObject.AssociatedObject => associatedObject;

        /// <summary>
        /// This stub runs the actions at once and has no PreviewInvoke event; the Blend SDK's
        /// TriggerBase raises PreviewInvoke first, and its handlers can cancel the call.
        /// </summary>
        protected void InvokeActions(object parameter)
        {
            foreach (TriggerAction action in Actions.ToList())
                action.CallInvoke(parameter);
        }

        protected virtual void OnAttached() { }

        protected virtual void OnDetaching() { }

        public void Attach(DependencyObject dependencyObject)
        {
            if (dependencyObject == associatedObject)
                return;
            associatedObject = Attachment.Check(this, associatedObject, dependencyObject, associatedType);
            Actions.Attach(dependencyObject);
            OnAttached();
        }

        public void Detach()
        {
            if (associatedObject == null)
                return;
            OnDetaching();
            associatedObject = null;
            Actions.Detach();
        }
    }

    public abstract class TriggerBase<T> : TriggerBase where T : DependencyObject
    {
        protected TriggerBase() : base(typeof(T)) { }

        protected new T AssociatedObject => (T)base.AssociatedObject;
    }
}
