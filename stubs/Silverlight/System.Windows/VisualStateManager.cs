// Stand-in for Silverlight's VisualStateManager, VisualStateGroup and VisualState (System.Windows):
// the groups are an attached collection on the root of a control's template (or of a user control's
// content); GoToState stops the group's previous state storyboard and begins the new one, whose
// TargetNames resolve in that root's name scope. Each control's requested states are also recorded
// (those no group holds as well) so the host can print them.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media.Animation;

namespace System.Windows
{
    public class VisualStateManager : DependencyObject
    {
        static readonly ConditionalWeakTable<FrameworkElement, VisualStateGroupCollection> groupsOf = new ConditionalWeakTable<FrameworkElement, VisualStateGroupCollection>();
        static readonly ConditionalWeakTable<FrameworkElement, List<KeyValuePair<object, string>>> requested = new ConditionalWeakTable<FrameworkElement, List<KeyValuePair<object, string>>>();

        protected VisualStateManager() { }

        /// <summary>The element's state groups, made on first use (XAML adds to it).</summary>
        public static IList GetVisualStateGroups(FrameworkElement obj)
        {
            if (obj == null) throw new ArgumentNullException(nameof(obj));
            return groupsOf.GetValue(obj, _ => new VisualStateGroupCollection());
        }

        /// <summary>Goes to the named state of the groups on the control's template root (or user control's content).</summary>
        public static bool GoToState(Control control, string stateName, bool useTransitions)
        {
            if (control == null) throw new ArgumentNullException(nameof(control));
            if (stateName == null) throw new ArgumentNullException(nameof(stateName));
            FrameworkElement root = control.TemplateRoot as FrameworkElement ?? (control as UserControl)?.Content as FrameworkElement;
            return GoToStateOn(control, root, stateName);
        }

        /// <summary>Goes to <paramref name="stateName"/> in the groups on <paramref name="root"/>; records it for <paramref name="owner"/>.</summary>
        internal static bool GoToStateOn(FrameworkElement owner, FrameworkElement root, string stateName)
        {
            VisualStateGroup group = null;
            VisualState state = null;
            if (root != null && groupsOf.TryGetValue(root, out VisualStateGroupCollection groups))
                foreach (VisualStateGroup candidate in groups)
                {
                    state = candidate.States.OfType<VisualState>().FirstOrDefault(s => s.Name == stateName);
                    if (state != null)
                    {
                        group = candidate;
                        break;
                    }
                }
            Record(owner, group == null ? GroupKey(owner, stateName) : string.IsNullOrEmpty(group.Name) ? group : "group:" + group.Name, stateName);
            if (group == null)
                return false;
            if (group.CurrentState != state)
            {
                group.CurrentState?.Storyboard?.Stop();
                group.CurrentState = state;
                if (state.Storyboard != null)
                {
                    state.Storyboard.NameScopeElement = root;
                    state.Storyboard.Begin();
                }
            }
            return true;
        }

        /// <summary>The state names last requested for the element, one per group, in the order first asked for.</summary>
        internal static IEnumerable<string> GetCurrentStateNames(FrameworkElement element)
        {
            lock (requested)
                return requested.TryGetValue(element, out var list) ? list.Select(p => p.Value).ToList() : new List<string>();
        }

        /// <summary>
        /// For a state that no group holds: the group that the control's [TemplateVisualState]
        /// declares for it, else the name itself.
        /// </summary>
        static object GroupKey(FrameworkElement owner, string stateName)
        {
            foreach (TemplateVisualStateAttribute declared in owner.GetType().GetCustomAttributes<TemplateVisualStateAttribute>(true))
                if (declared.Name == stateName && !string.IsNullOrEmpty(declared.GroupName))
                    return "group:" + declared.GroupName;
            return "state:" + stateName;
        }

        static void Record(FrameworkElement owner, object key, string stateName)
        {
            lock (requested)
            {
                var list = requested.GetOrCreateValue(owner);
                int index = list.FindIndex(p => Equals(p.Key, key));
                if (index >= 0)
                    list[index] = new KeyValuePair<object, string>(key, stateName);
                else
                    list.Add(new KeyValuePair<object, string>(key, stateName));
            }
        }
    }

    [ContentProperty("States")]
    public sealed class VisualStateGroup : DependencyObject
    {
        readonly VisualStateCollection states = new VisualStateCollection();

        /// <summary>The group's x:Name.</summary>
        public string Name { get; internal set; }

        public IList States => states;

        public VisualState CurrentState { get; internal set; }
    }

    [ContentProperty("Storyboard")]
    public sealed class VisualState : DependencyObject
    {
        /// <summary>The state's x:Name.</summary>
        public string Name { get; internal set; }

        public Storyboard Storyboard { get; set; }
    }

    internal sealed class VisualStateGroupCollection : PresentationFrameworkCollection<VisualStateGroup> { }

    internal sealed class VisualStateCollection : PresentationFrameworkCollection<VisualState> { }
}
