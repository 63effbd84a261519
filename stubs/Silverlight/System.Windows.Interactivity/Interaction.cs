// Stand-in for the Blend SDK's Interaction and its collections (System.Windows.Interactivity): the
// Behaviors and Triggers of an element, made on first request and attached to it, so that what is added
// to them (from XAML's <i:Interaction.Behaviors> or from code) is attached, and what is removed detached.
namespace System.Windows.Interactivity
{
    public static class Interaction
    {
        static readonly DependencyProperty BehaviorsProperty = DependencyProperty.RegisterAttached("ShadowBehaviors", typeof(BehaviorCollection), typeof(Interaction), null);
        static readonly DependencyProperty TriggersProperty = DependencyProperty.RegisterAttached("ShadowTriggers", typeof(TriggerCollection), typeof(Interaction), null);

        public static BehaviorCollection GetBehaviors(DependencyObject obj) => Get(obj, BehaviorsProperty, () => new BehaviorCollection());

        public static TriggerCollection GetTriggers(DependencyObject obj) => Get(obj, TriggersProperty, () => new TriggerCollection());

        static T Get<T>(DependencyObject obj, DependencyProperty property, Func<T> create) where T : DependencyObject, IAttachedObject
        {
            if (obj == null)
                throw new ArgumentNullException(nameof(obj));
            var collection = (T)obj.GetValue(property);
            if (collection == null)
            {
                collection = create();
                obj.SetValue(property, collection);
                collection.Attach(obj);
            }
            return collection;
        }
    }

    /// <summary>A collection whose items are attached to the collection's associated object.</summary>
    public abstract class AttachableCollection<T> : PresentationFrameworkCollection<T>, IAttachedObject where T : DependencyObject, IAttachedObject
    {
        DependencyObject associatedObject;

        internal AttachableCollection() { }

        protected DependencyObject AssociatedObject => associatedObject;

        DependencyObject IAttachedObject.AssociatedObject => associatedObject;

        public void Attach(DependencyObject dependencyObject)
        {
            if (dependencyObject == associatedObject)
                return;
            if (associatedObject != null)
                throw new InvalidOperationException("The collection is already attached to another element.");
            associatedObject = dependencyObject;
            foreach (T item in this)
                item.Attach(dependencyObject);
        }

        public void Detach()
        {
            foreach (T item in this)
                item.Detach();
            associatedObject = null;
        }

        /// <summary>
        /// Adding an item already in the collection is not refused here, unlike the Blend SDK's
        /// AttachableCollection, which throws.
        /// </summary>
        internal override void OnAdded(T item)
        {
            if (associatedObject != null)
                item.Attach(associatedObject);
        }

        internal override void OnRemoved(T item)
        {
            if (item.AssociatedObject != null)
                item.Detach();
        }
    }

    public sealed class BehaviorCollection : AttachableCollection<Behavior> { }

    public sealed class TriggerCollection : AttachableCollection<TriggerBase> { }

    public sealed class TriggerActionCollection : AttachableCollection<TriggerAction> { }
}
