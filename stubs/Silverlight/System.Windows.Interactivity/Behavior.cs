// Stand-in for the Blend SDK's IAttachedObject, Behavior and Behavior<T> (System.Windows.Interactivity):
// Attach sets AssociatedObject and calls OnAttached; Detach calls OnDetaching and clears it.
namespace System.Windows.Interactivity
{
    public interface IAttachedObject
    {
        DependencyObject AssociatedObject { get; }
        void Attach(DependencyObject dependencyObject);
        void Detach();
    }

    public abstract class Behavior : DependencyObject, IAttachedObject
    {
        readonly Type associatedType;
        DependencyObject associatedObject;

        internal Behavior(Type associatedType) { this.associatedType = associatedType; }

        protected Type AssociatedType => associatedType;

        protected DependencyObject AssociatedObject => associatedObject;

        DependencyObject IAttachedObject.AssociatedObject => associatedObject;

        protected virtual void OnAttached() { }

        protected virtual void OnDetaching() { }

        public void Attach(DependencyObject dependencyObject)
        {
            if (dependencyObject == associatedObject)
                return;
            associatedObject = Attachment.Check(this, associatedObject, dependencyObject, associatedType);
            OnAttached();
        }

        public void Detach()
        {
            // When nothing is attached, Detach returns without calling OnDetaching, whereas the
            // Blend SDK's Behavior calls OnDetaching on every Detach, attached or not.
            if (associatedObject == null)
                return;
            OnDetaching();
            associatedObject = null;
        }
    }

    public abstract class Behavior<T> : Behavior where T : DependencyObject
    {
        protected Behavior() : base(typeof(T)) { }

        protected new T AssociatedObject => (T)base.AssociatedObject;
    }

    /// <summary>The checks that Attach makes on every attached object.</summary>
    static class Attachment
    {
        internal static DependencyObject Check(object attached, DependencyObject current, DependencyObject target, Type constraint)
        {
            if (current != null)
                throw new InvalidOperationException(attached.GetType().Name + " is already attached to another element.");
            if (target != null && !constraint.IsInstanceOfType(target))
                throw new InvalidOperationException(attached.GetType().Name + " can only be attached to a " + constraint.Name + ", not to a " + target.GetType().Name + ".");
            return target;
        }
    }
}
