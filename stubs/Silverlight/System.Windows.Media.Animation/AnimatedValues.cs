// Stand-in helper (no Silverlight counterpart) for System.Windows.Media.Animation: the animated
// value of a property over its own value, so that stopping a storyboard gives the property back the
// value it had (or was given meanwhile), and the property path that names an animated property.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.CompilerServices;

namespace System.Windows.Media.Animation
{
    internal static class AnimatedValues
    {
        static readonly object NotWritten = new object();

        /// <summary>One animated property: its own value and the storyboards animating it, the last begun on top.</summary>
        sealed class Layer
        {
            internal object BaseValue;
            internal object Written = NotWritten;
            internal readonly List<KeyValuePair<object, object>> Owners = new List<KeyValuePair<object, object>>();

            internal int IndexOf(object owner) => Owners.FindIndex(p => p.Key == owner);
        }

        static readonly ConditionalWeakTable<DependencyObject, Dictionary<DependencyProperty, Layer>> layers = new ConditionalWeakTable<DependencyObject, Dictionary<DependencyProperty, Layer>>();

        /// <summary>Puts <paramref name="owner"/> on top of the property's animations.</summary>
        internal static void Hold(DependencyObject target, DependencyProperty dp, object owner)
        {
            var byProperty = layers.GetOrCreateValue(target);
            if (!byProperty.TryGetValue(dp, out Layer layer))
                byProperty[dp] = layer = new Layer { BaseValue = target.ReadLocalValue(dp) };
            int index = layer.IndexOf(owner);
            object value = NotWritten;
            if (index >= 0)
            {
                value = layer.Owners[index].Value;
                layer.Owners.RemoveAt(index);
            }
            layer.Owners.Add(new KeyValuePair<object, object>(owner, value));
        }

        /// <summary>Sets the value <paramref name="owner"/> animates to; it shows while the owner is on top.</summary>
        internal static void Write(DependencyObject target, DependencyProperty dp, object owner, object value)
        {
            if (!layers.TryGetValue(target, out var byProperty) || !byProperty.TryGetValue(dp, out Layer layer))
                return;
            int index = layer.IndexOf(owner);
            if (index < 0)
                return;
            layer.Owners[index] = new KeyValuePair<object, object>(owner, value);
            if (index == layer.Owners.Count - 1)
                Apply(target, dp, layer, value);
        }

        /// <summary>Takes <paramref name="owner"/>'s animation off; the last one shows the property's own value again.</summary>
        internal static void Release(DependencyObject target, DependencyProperty dp, object owner)
        {
            if (!layers.TryGetValue(target, out var byProperty) || !byProperty.TryGetValue(dp, out Layer layer))
                return;
            int index = layer.IndexOf(owner);
            if (index < 0)
                return;
            bool wasTop = index == layer.Owners.Count - 1;
            layer.Owners.RemoveAt(index);
            if (layer.Owners.Count > 0)
            {
                object below = layer.Owners[layer.Owners.Count - 1].Value;
                if (wasTop && below != NotWritten)
                    Apply(target, dp, layer, below);
                return;
            }
            byProperty.Remove(dp);
            if (layer.Written == NotWritten)
                return;
            if (!Equals(target.ReadLocalValue(dp), layer.Written))
                return; // given a value of its own meanwhile: that one stays
            if (layer.BaseValue != DependencyProperty.UnsetValue)
                target.SetValueCore(dp, layer.BaseValue);
            else if (target.GetBindingExpression(dp) == null)
                target.ClearValue(dp);
            else
                target.SetValueCore(dp, dp.DefaultValue);
        }

        static void Apply(DependencyObject target, DependencyProperty dp, Layer layer, object value)
        {
            // A value set on the property during the animation shows here until the next Write
            // overwrites it. In Silverlight, an active animation ranks above the local value, so a
            // new local value stays hidden while the animation runs.
            object local = target.ReadLocalValue(dp);
            if (layer.Written != NotWritten && !Equals(local, layer.Written))
                layer.BaseValue = local; // given a value of its own meanwhile: Stop goes back to it
            // The animated value is stored as the property's local value, so ReadLocalValue
            // returns it while the animation runs. Silverlight keeps animated values in a layer
            // above the local value, and ReadLocalValue goes on returning the local value there.
            target.SetValueCore(dp, value);
            layer.Written = target.ReadLocalValue(dp);
        }

        internal static double ToDouble(object value)
        {
            if (value == null || value == DependencyProperty.UnsetValue)
                return 0.0;
            return value is double d ? d : Convert.ToDouble(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Walks a property path such as "Opacity", "(UIElement.Opacity)" or
        /// "(UIElement.RenderTransform).(TransformGroup.Children)[0].(TranslateTransform.X)" from
        /// <paramref name="root"/> to the object and property it names.
        /// </summary>
        internal static bool TryResolve(DependencyObject root, string path, out DependencyObject target, out DependencyProperty dp)
        {
            target = null;
            dp = null;
            DependencyObject current = root;
            List<string> steps = Split(path);
            for (int i = 0; i < steps.Count; i++)
            {
                string step = steps[i];
                var indices = new List<int>();
                int bracket;
                while ((bracket = step.LastIndexOf('[')) > 0 && step.EndsWith("]", StringComparison.Ordinal))
                {
                    indices.Insert(0, int.Parse(step.Substring(bracket + 1, step.Length - bracket - 2).Trim(), CultureInfo.InvariantCulture));
                    step = step.Substring(0, bracket).Trim();
                }
                DependencyProperty property = FindProperty(current, step);
                if (property == null)
                    return false;
                if (i == steps.Count - 1 && indices.Count == 0)
                {
                    target = current;
                    dp = property;
                    return true;
                }
                object value = current.GetValue(property);
                foreach (int index in indices)
                    value = value is IList list && index >= 0 && index < list.Count ? list[index] : null;
                current = value as DependencyObject;
                if (current == null)
                    return false;
            }
            return false;
        }

        static List<string> Split(string path)
        {
            var steps = new List<string>();
            int depth = 0, start = 0;
            for (int i = 0; i <= path.Length; i++)
            {
                if (i == path.Length || (path[i] == '.' && depth == 0))
                {
                    string step = path.Substring(start, i - start).Trim();
                    if (step.Length > 0)
                        steps.Add(step);
                    start = i + 1;
                }
                else if (path[i] == '(')
                    depth++;
                else if (path[i] == ')')
                    depth--;
            }
            return steps;
        }

        /// <summary>Finds "Name", "(Name)" or "(Owner.Name)" (the owner may carry an XML prefix) for <paramref name="obj"/>.</summary>
        static DependencyProperty FindProperty(DependencyObject obj, string step)
        {
            string owner = null, name = step;
            if (step.StartsWith("(", StringComparison.Ordinal) && step.EndsWith(")", StringComparison.Ordinal))
            {
                name = step.Substring(1, step.Length - 2).Trim();
                int dot = name.LastIndexOf('.');
                if (dot >= 0)
                {
                    owner = name.Substring(0, dot).Trim();
                    name = name.Substring(dot + 1).Trim();
                    int colon = owner.IndexOf(':');
                    if (colon >= 0)
                        owner = owner.Substring(colon + 1);
                }
            }
            Type ownerType = owner == null ? null : FindType(owner);
            DependencyProperty dp = ownerType == null ? null : DependencyProperty.Find(ownerType, name);
            return dp ?? DependencyProperty.Find(obj.GetType(), name);
        }

        static readonly Dictionary<string, Type> typesByName = new Dictionary<string, Type>();

        static Type FindType(string name)
        {
            lock (typesByName)
            {
                if (typesByName.TryGetValue(name, out Type found))
                    return found;
                foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    Type[] types;
                    try { types = assembly.GetTypes(); }
                    catch (Reflection.ReflectionTypeLoadException ex) { types = ex.Types; }
                    foreach (Type type in types)
                        if (type != null && type.Name == name && typeof(DependencyObject).IsAssignableFrom(type))
                        {
                            // The stand-in's own types come first, as the XAML default namespace does.
                            if (found == null || type.Assembly == typeof(DependencyObject).Assembly)
                                found = type;
                        }
                }
                if (found != null)
                    typesByName[name] = found;
                return found;
            }
        }
    }
}
