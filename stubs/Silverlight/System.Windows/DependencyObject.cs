// Stand-in for Silverlight's dependency-property system (System.Windows): values with defaults,
// local values, inherited values (DataContext), bindings, and change callbacks raised only when the
// effective value changes.
using System.Collections.Generic;
using System.Windows.Data;
using System.Windows.Threading;

namespace System.Windows
{
    public delegate void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e);

    public delegate void DependencyPropertyChangedEventHandler(object sender, DependencyPropertyChangedEventArgs e);

    public class PropertyMetadata
    {
        public PropertyMetadata(object defaultValue) : this(defaultValue, null) { }

        public PropertyMetadata(PropertyChangedCallback propertyChangedCallback) : this(DependencyProperty.UnsetValue, propertyChangedCallback) { }

        public PropertyMetadata(object defaultValue, PropertyChangedCallback propertyChangedCallback)
        {
            DefaultValue = defaultValue;
            PropertyChangedCallback = propertyChangedCallback;
        }

        public object DefaultValue { get; private set; }

        public PropertyChangedCallback PropertyChangedCallback { get; private set; }
    }

    public sealed class DependencyPropertyChangedEventArgs : EventArgs
    {
        public DependencyPropertyChangedEventArgs() { }

        internal DependencyPropertyChangedEventArgs(DependencyProperty property, object oldValue, object newValue)
        {
            Property = property;
            OldValue = oldValue;
            NewValue = newValue;
        }

        public DependencyProperty Property { get; private set; }
        public object OldValue { get; private set; }
        public object NewValue { get; private set; }
    }

    public class DependencyProperty
    {
        public static readonly object UnsetValue = new object();

        static readonly Dictionary<Type, Dictionary<string, DependencyProperty>> registry = new Dictionary<Type, Dictionary<string, DependencyProperty>>();

        readonly PropertyMetadata metadata;
        readonly object defaultValue;

        DependencyProperty(string name, Type propertyType, Type ownerType, PropertyMetadata metadata, bool attached)
        {
            Name = name;
            PropertyType = propertyType;
            OwnerType = ownerType;
            IsAttached = attached;
            this.metadata = metadata;
            object value = metadata == null ? UnsetValue : metadata.DefaultValue;
            if (value == UnsetValue)
                value = propertyType.IsValueType ? Activator.CreateInstance(propertyType) : null;
            defaultValue = value;
            lock (registry)
            {
                if (!registry.TryGetValue(ownerType, out var byName))
                    registry[ownerType] = byName = new Dictionary<string, DependencyProperty>();
                byName[name] = this;
            }
        }

        public string Name { get; private set; }
        public Type PropertyType { get; private set; }
        public Type OwnerType { get; private set; }
        public bool IsAttached { get; private set; }

        /// <summary>Inherited by descendants that hold no value of their own (DataContext).</summary>
        internal bool Inherits { get; set; }

        internal object DefaultValue => defaultValue;

        internal PropertyChangedCallback Callback => metadata?.PropertyChangedCallback;

        public static DependencyProperty Register(string name, Type propertyType, Type ownerType, PropertyMetadata typeMetadata)
        {
            return new DependencyProperty(name, propertyType, ownerType, typeMetadata, false);
        }

        public static DependencyProperty RegisterAttached(string name, Type propertyType, Type ownerType, PropertyMetadata defaultMetadata)
        {
            return new DependencyProperty(name, propertyType, ownerType, defaultMetadata, true);
        }

        /// <summary>Finds a property registered by <paramref name="ownerType"/> or one of its bases.</summary>
        internal static DependencyProperty Find(Type ownerType, string name)
        {
            for (Type type = ownerType; type != null; type = type.BaseType)
            {
                System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(type.TypeHandle);
                lock (registry)
                    if (registry.TryGetValue(type, out var byName) && byName.TryGetValue(name, out var property))
                        return property;
            }
            return null;
        }

        public override string ToString() => OwnerType.Name + "." + Name;
    }

    public abstract class DependencyObject
    {
        readonly Dictionary<DependencyProperty, object> localValues = new Dictionary<DependencyProperty, object>();
        readonly Dictionary<DependencyProperty, BindingExpression> bindings = new Dictionary<DependencyProperty, BindingExpression>();

        public Dispatcher Dispatcher => Dispatcher.Main;

        /// <summary>
        /// In this stub CheckAccess always returns true, because the dispatcher's CheckAccess is
        /// fixed to true; Silverlight returns false when called off the UI thread.
        /// </summary>
        public bool CheckAccess() => Dispatcher.CheckAccess();

        /// <summary>The parent used for inherited values and the tree walk.</summary>
        internal virtual DependencyObject InheritanceParent => null;

        /// <summary>
        /// This stub does no thread check in GetValue or SetValue, so they work from any thread;
        /// Silverlight throws UnauthorizedAccessException on cross-thread access.
        /// </summary>
        public object GetValue(DependencyProperty dp)
        {
            if (dp == null) throw new ArgumentNullException(nameof(dp));
            if (localValues.TryGetValue(dp, out object value))
                return value;
            if (dp.Inherits)
                for (DependencyObject parent = InheritanceParent; parent != null; parent = parent.InheritanceParent)
                    if (parent.localValues.TryGetValue(dp, out value))
                        return value;
            return dp.DefaultValue;
        }

        /// <summary>
        /// For a bound property, this stub returns the value the binding stored; Silverlight
        /// returns the BindingExpression.
        /// </summary>
        public object ReadLocalValue(DependencyProperty dp)
        {
            return localValues.TryGetValue(dp, out object value) ? value : DependencyProperty.UnsetValue;
        }

        public void SetValue(DependencyProperty dp, object value)
        {
            if (dp == null) throw new ArgumentNullException(nameof(dp));
            if (bindings.TryGetValue(dp, out var binding) && !binding.IsUpdatingTarget)
            {
                if (binding.Mode == BindingMode.TwoWay)
                    binding.UpdateSource(value);
                else
                {
                    bindings.Remove(dp);
                    binding.Detach();
                }
            }
            SetValueCore(dp, value);
        }

        internal void SetValueCore(DependencyProperty dp, object value)
        {
            value = Coerce(dp, value);
            object oldValue = GetValue(dp);
            localValues[dp] = value;
            RaiseIfChanged(dp, oldValue);
        }

        public void ClearValue(DependencyProperty dp)
        {
            if (bindings.TryGetValue(dp, out var binding))
            {
                bindings.Remove(dp);
                binding.Detach();
            }
            object oldValue = GetValue(dp);
            if (localValues.Remove(dp))
                RaiseIfChanged(dp, oldValue);
        }

        internal void SetBindingExpression(DependencyProperty dp, BindingExpression expression)
        {
            if (bindings.TryGetValue(dp, out var old))
            {
                bindings.Remove(dp);
                old.Detach();
            }
            bindings[dp] = expression;
        }

        internal BindingExpression GetBindingExpression(DependencyProperty dp) => bindings.TryGetValue(dp, out var b) ? b : null;

        /// <summary>
        /// This stub converts a value of the wrong type through the XAML value converter;
        /// Silverlight's SetValue throws an ArgumentException instead.
        /// </summary>
        static object Coerce(DependencyProperty dp, object value)
        {
            if (value == null || value == DependencyProperty.UnsetValue || dp.PropertyType.IsInstanceOfType(value))
                return value;
            return Markup.ValueConverter.ConvertTo(value, dp.PropertyType);
        }

        void RaiseIfChanged(DependencyProperty dp, object oldValue)
        {
            object newValue = GetValue(dp);
            if (Equals(oldValue, newValue))
                return;
            OnPropertyChangedCore(new DependencyPropertyChangedEventArgs(dp, oldValue, newValue));
        }

        /// <summary>Runs the property's callback, then lets the element react (inheritance, bindings).</summary>
        internal virtual void OnPropertyChangedCore(DependencyPropertyChangedEventArgs e)
        {
            e.Property.Callback?.Invoke(this, e);
            if (e.Property.Inherits)
                foreach (DependencyObject child in InheritanceChildren())
                    child.OnInheritedValueChanged(e.Property, e.OldValue);
            PropertyValueChanged?.Invoke(this, e);
        }

        /// <summary>Raised after every effective change, for bindings and detectors in the stand-in.</summary>
        internal event EventHandler<DependencyPropertyChangedEventArgs> PropertyValueChanged;

        internal virtual IEnumerable<DependencyObject> InheritanceChildren() { yield break; }

        /// <summary>An ancestor's inherited value, or the element's place in the tree, changed.</summary>
        internal void OnInheritedValueChanged(DependencyProperty dp, object oldValue)
        {
            if (localValues.ContainsKey(dp))
                return;
            RaiseIfChanged(dp, oldValue);
        }
    }
}
