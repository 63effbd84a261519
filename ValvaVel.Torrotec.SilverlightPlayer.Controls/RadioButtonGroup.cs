/*
 * Keeps ToggleButtons that share the same attached Name mutually exclusive: when one member of a
 * group is checked, every other live member whose IsChecked is true is set to false. Setting Name
 * runs OnNamePropertyChanged, which moves the button from its old group to its new one and hooks
 * or unhooks OnChecked. Groups live in one static dictionary shared by the whole application, and
 * the dictionary holds weak references so that membership alone does not keep a button alive.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls.Primitives;

namespace ValvaVel.Torrotec.SilverlightPlayer.Controls
{
    public static class RadioButtonGroup
    {
        /// <summary>
        /// Maps each group name to its members; WeakReference.Target turns null once a button is
        /// collected, and those entries are purged lazily on register, unregister and update.
        /// </summary>
        private static Dictionary<string, List<WeakReference>> nameElementsLookup = new Dictionary<string, List<WeakReference>>();

        public static readonly DependencyProperty NameProperty =
            DependencyProperty.RegisterAttached("Name", typeof(string), typeof(RadioButtonGroup),
                new PropertyMetadata(new PropertyChangedCallback(RadioButtonGroup.OnNamePropertyChanged)));

        public static string GetName(DependencyObject obj)
        {
            return (string)obj.GetValue(NameProperty);
        }

        public static void SetName(DependencyObject obj, string value)
        {
            obj.SetValue(NameProperty, value);
        }

        private static void OnNamePropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            // Throws InvalidOperationException for any other element type, because the grouping
            // relies on ToggleButton's Checked event and IsChecked property.
            if (obj as ToggleButton == null)
            {
                throw new InvalidOperationException(string.Format("The target element should be an instance of ToggleButton, but is an instance of {0}.", obj.GetType().ToString()));
            }

            var button = obj as ToggleButton;
            string name = e.NewValue as string;
            string oldName = e.OldValue as string;

            // A null or empty name means no group, so changing Name from a group name to null only
            // unregisters, and changing it from null to a name only registers.
            if (!string.IsNullOrEmpty(oldName))
            {
                Unregister(oldName, button);
            }
            if (!string.IsNullOrEmpty(name))
            {
                Register(name, button);
            }
        }
        
        private static void OnChecked(object sender, RoutedEventArgs e)
        {
            UpdateGroup((ToggleButton)sender, GetName((ToggleButton)sender));
        }

        private static void Register(string name, ToggleButton button)
        {
            List<WeakReference> elements = null;
            var isKey = nameElementsLookup.TryGetValue(name, out elements);
            if (!isKey || elements == null)
            {
                elements = nameElementsLookup[name] = new List<WeakReference>();
            }
            else
            {
                PurgeDeadReferences(elements);
            }

            button.Checked += OnChecked;
            elements.Add(new WeakReference(button));
        }

        private static void Unregister(string name, ToggleButton button)
        {
            button.Checked -= OnChecked;

            var elements = nameElementsLookup[name];
            if (elements == null)
            {
                return;
            }

            RemoveThisTarget(elements, button);

            PurgeDeadReferences(elements);

            // Empty groups are removed so that the dictionary keeps only names that still have
            // members.
            if (elements.Count == 0)
            {
                nameElementsLookup.Remove(name);
            }
        }

        private static void RemoveThisTarget(List<WeakReference> elements, ToggleButton targetValue)
        {
            // The index advances only when nothing is removed, so adjacent matches are not
            // skipped: with [A, dead, dead, B] and null as the target, i stays at 1 twice and the
            // list ends as [A, B].
            for (int i = 0; i < elements.Count; )
            {
                if (elements[i].Target == targetValue)
                    elements.RemoveAt(i);
                else
                    i++;
            }
        }

        private static void PurgeDeadReferences(List<WeakReference> elements)
        {
            // A collected button's WeakReference.Target is null, so removing the null target drops
            // every dead entry.
            RemoveThisTarget(elements, null);
        }

        private static void UpdateGroup(ToggleButton button, string name)
        {
            var elements = nameElementsLookup[name];
            // Dead entries are removed in the same pass. Setting IsChecked to false raises
            // Unchecked rather than Checked, so OnChecked does not run again for the buttons it
            // clears.
            for (int i = 0; i < elements.Count; )
            {
                ToggleButton btn = elements[i].Target as ToggleButton;
                if (btn == null)
                {
                    elements.RemoveAt(i);
                }
                else 
                { 
                    if(btn != button)
                    {
                        if (btn.IsChecked == true)
                        {
                            // All but for the button we've changed, uncheck the button
                            btn.IsChecked = false;
                        }
                    }
                    i++;
                }
            }
        }
    }
}
