// Stand-in for Silverlight's BindingExpression (System.Windows.Data): keeps a dependency property of an
// element in step with a path on the binding's source (Binding.Source, else the element named by
// ElementName, else the element's DataContext). Every step of a dotted path is watched
// (INotifyPropertyChanged, or a dependency property's change on a DependencyObject); TwoWay writes the
// target's new value back to the last step's property.
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Windows.Markup;

namespace System.Windows.Data
{
    /// <summary>
    /// Silverlight's BindingExpression exposes public ParentBinding, DataItem and a parameterless
    /// UpdateSource. This class offers none of them and is driven only through its internal
    /// members.
    /// </summary>
    public class BindingExpression
    {
        static readonly object Unresolved = new object();

        readonly FrameworkElement target;
        readonly DependencyProperty property;
        readonly Binding binding;
        readonly string[] steps;
        readonly List<Action> unhooks = new List<Action>();
        FrameworkElement watchedParent;
        object leaf;
        bool attached;
        bool updatingSource;

        internal BindingExpression(FrameworkElement target, DependencyProperty dp, Binding binding)
        {
            this.target = target;
            property = dp;
            this.binding = binding;
            string path = binding.Path?.Path?.Trim() ?? string.Empty;
            // Silverlight paths can hold attached properties in parentheses, such as "(Grid.Row)",
            // and indexers. Here the path is only split at each dot, and a step is read as a plain
            // property name.
            steps = path.Length == 0 || path == "." ? new string[0] : path.Split('.');
        }

        internal BindingMode Mode => binding.Mode;

        /// <summary>True while the expression itself sets the target (so the set keeps the binding).</summary>
        internal bool IsUpdatingTarget { get; private set; }

        bool UsesDataContext => binding.Source == null && string.IsNullOrEmpty(binding.ElementName);

        internal void Attach()
        {
            attached = true;
            if (binding.Source == null)
            {
                // The DataContext follows the parent; an element name or the parent's DataContext
                // (for a bound DataContext) is found again when the parent changes.
                if (UsesDataContext && property != FrameworkElement.DataContextProperty)
                    target.DataContextChangedInternal += OnContextChanged;
                else
                    target.ParentChangedInternal += OnContextChanged;
                // An element name is looked up again when the target joins the live tree, as Silverlight does on Loaded.
                if (!string.IsNullOrEmpty(binding.ElementName))
                    target.Loaded += OnContextChanged;
            }
            Refresh();
        }

        internal void Detach()
        {
            attached = false;
            target.DataContextChangedInternal -= OnContextChanged;
            target.ParentChangedInternal -= OnContextChanged;
            target.Loaded -= OnContextChanged;
            Unhook();
        }

        void OnContextChanged(object sender, EventArgs e)
        {
            if (attached)
                Refresh();
        }

        /// <summary>Writes the target's new value to the source (TwoWay).</summary>
        internal void UpdateSource(object value)
        {
            if (!attached || leaf == null || steps.Length == 0)
                return;
            string name = steps[steps.Length - 1];
            Type sourceType = StepType(leaf, name);
            if (sourceType == null)
                return;
            if (binding.Converter != null)
                value = binding.Converter.ConvertBack(value, sourceType, binding.ConverterParameter, CultureInfo.CurrentCulture);
            updatingSource = true;
            try
            {
                if (leaf is DependencyObject d && DependencyProperty.Find(leaf.GetType(), name) is DependencyProperty dp)
                    d.SetValue(dp, value);
                else
                {
                    PropertyInfo info = FindProperty(leaf.GetType(), name);
                    if (info == null || info.GetSetMethod() == null)
                        return;
                    if (value != null && !sourceType.IsInstanceOfType(value))
                        value = ValueConverter.ConvertTo(value, sourceType);
                    info.SetValue(leaf, value);
                }
            }
            finally
            {
                updatingSource = false;
            }
        }

        /// <summary>Finds the source again, re-hooks every step of the path and sets the target.</summary>
        void Refresh()
        {
            Unhook();
            bool watch = binding.Mode != BindingMode.OneTime;
            object current = ResolveSource(watch);
            leaf = null;
            for (int i = 0; i < steps.Length && current != Unresolved; i++)
            {
                if (current == null)
                {
                    current = Unresolved;
                    break;
                }
                if (watch)
                    Hook(current, steps[i]);
                leaf = current;
                current = Read(current, steps[i]);
            }
            SetTarget(current);
        }

        object ResolveSource(bool watch)
        {
            if (binding.Source != null)
                return binding.Source;
            if (!string.IsNullOrEmpty(binding.ElementName))
                return target.FindName(binding.ElementName) ?? Unresolved;
            if (property == FrameworkElement.DataContextProperty)
            {
                // The element's own DataContext is the target: the path starts from its parent's.
                var parent = target.Parent as FrameworkElement;
                if (watch && parent != null)
                {
                    parent.DataContextChangedInternal += OnContextChanged;
                    watchedParent = parent;
                }
                return parent == null ? Unresolved : parent.DataContext;
            }
            return target.DataContext;
        }

        void SetTarget(object value)
        {
            if (value == Unresolved)
                value = property.DefaultValue;
            else
            {
                if (binding.Converter != null)
                    value = binding.Converter.Convert(value, property.PropertyType, binding.ConverterParameter, CultureInfo.CurrentCulture);
                if (value == null ? property.PropertyType.IsValueType && Nullable.GetUnderlyingType(property.PropertyType) == null
                                  : !property.PropertyType.IsInstanceOfType(value) && !TryConvert(ref value))
                    value = property.DefaultValue;
            }
            IsUpdatingTarget = true;
            try
            {
                target.SetValue(property, value);
            }
            finally
            {
                IsUpdatingTarget = false;
            }
        }

        bool TryConvert(ref object value)
        {
            try
            {
                value = ValueConverter.ConvertTo(value, property.PropertyType);
                return true;
            }
            catch (Exception e) when (e is FormatException || e is ArgumentException || e is InvalidCastException || e is NotSupportedException || e is OverflowException)
            {
                return false;
            }
        }

        void Hook(object source, string name)
        {
            if (source is INotifyPropertyChanged notifying)
            {
                PropertyChangedEventHandler handler = (s, e) =>
                {
                    if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == name)
                        OnSourceChanged();
                };
                notifying.PropertyChanged += handler;
                unhooks.Add(() => notifying.PropertyChanged -= handler);
            }
            if (source is DependencyObject d)
            {
                EventHandler<DependencyPropertyChangedEventArgs> handler = (s, e) =>
                {
                    if (e.Property.Name == name)
                        OnSourceChanged();
                };
                d.PropertyValueChanged += handler;
                unhooks.Add(() => d.PropertyValueChanged -= handler);
            }
        }

        void OnSourceChanged()
        {
            if (attached && !updatingSource)
                Refresh();
        }

        void Unhook()
        {
            foreach (Action unhook in unhooks)
                unhook();
            unhooks.Clear();
            if (watchedParent != null)
            {
                watchedParent.DataContextChangedInternal -= OnContextChanged;
                watchedParent = null;
            }
        }

        static object Read(object source, string name)
        {
            if (source is DependencyObject d && DependencyProperty.Find(source.GetType(), name) is DependencyProperty dp)
                return d.GetValue(dp);
            PropertyInfo info = FindProperty(source.GetType(), name);
            return info == null || info.GetGetMethod() == null ? Unresolved : info.GetValue(source);
        }

        static Type StepType(object source, string name)
        {
            if (source is DependencyObject && DependencyProperty.Find(source.GetType(), name) is DependencyProperty dp)
                return dp.PropertyType;
            return FindProperty(source.GetType(), name)?.PropertyType;
        }

        /// <summary>The most derived public instance property of that name (a "new" property hides the base one).</summary>
        static PropertyInfo FindProperty(Type type, string name)
        {
            for (; type != null; type = type.BaseType)
            {
                PropertyInfo info = type.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (info != null && info.GetIndexParameters().Length == 0)
                    return info;
            }
            return null;
        }
    }
}
