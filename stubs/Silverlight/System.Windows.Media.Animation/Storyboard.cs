// Stand-in for Silverlight's Storyboard (System.Windows.Media.Animation): runs its animations on the
// host's one clock (HostClock). Begin resolves each child's target (SetTarget, else TargetName in the
// name scope of the element that owns the storyboard) and property path, and applies the values at
// once; they move whenever the clock advances. At the end the final values hold and Completed is
// raised (children repeating forever never end). Stop gives the properties back their own values.
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Markup;
using System.Windows.Threading;

namespace System.Windows.Media.Animation
{
    [ContentProperty("Children")]
    public sealed class Storyboard : Timeline
    {
        public static readonly DependencyProperty TargetNameProperty = DependencyProperty.RegisterAttached("TargetName", typeof(string), typeof(Storyboard), null);
        public static readonly DependencyProperty TargetPropertyProperty = DependencyProperty.RegisterAttached("TargetProperty", typeof(PropertyPath), typeof(Storyboard), null);

        static readonly ConditionalWeakTable<Timeline, DependencyObject> targets = new ConditionalWeakTable<Timeline, DependencyObject>();
        static readonly List<Storyboard> running = new List<Storyboard>();

        sealed class Track
        {
            internal Timeline Animation;
            internal DependencyObject Target;
            internal DependencyProperty Property;
            internal object StartValue;
        }

        List<Track> tracks = new List<Track>();
        ClockState state = ClockState.Stopped;
        TimeSpan origin;
        HostClock.Timer endTimer;
        int run;

        public TimelineCollection Children { get; } = new TimelineCollection();

        /// <summary>The element whose name scope resolves TargetName (set by the visual state manager or the XAML reader).</summary>
        internal FrameworkElement NameScopeElement { get; set; }

        public static void SetTarget(Timeline timeline, DependencyObject target)
        {
            targets.AddOrUpdate(timeline, target);
        }

        public static string GetTargetName(Timeline element) => (string)element.GetValue(TargetNameProperty);

        public static void SetTargetName(Timeline element, string name) => element.SetValue(TargetNameProperty, name);

        public static PropertyPath GetTargetProperty(Timeline element) => element.GetValue(TargetPropertyProperty) as PropertyPath;

        public static void SetTargetProperty(Timeline element, PropertyPath path) => element.SetValue(TargetPropertyProperty, path);

        /// <summary>
        /// Begin, Stop and GetCurrentState are this class's only clock controls. Silverlight's
        /// Storyboard also has Pause, Resume, Seek and SkipToFill.
        /// </summary>
        public ClockState GetCurrentState() => state;

        /// <summary>Starts (or restarts) the storyboard at the clock's current time.</summary>
        public void Begin()
        {
            List<Track> resolved = Resolve();
            CancelRun();
            foreach (Track track in resolved)
                AnimatedValues.Hold(track.Target, track.Property, this);
            foreach (Track old in tracks)
                if (!resolved.Any(t => t.Target == old.Target && t.Property == old.Property))
                    AnimatedValues.Release(old.Target, old.Property, this);
            foreach (Track track in resolved)
                track.StartValue = track.Target.GetValue(track.Property);
            tracks = resolved;
            origin = HostClock.Now;
            state = ClockState.Active;
            int thisRun = run;
            Update();

            TimeSpan? begin = BeginTime, active = ActiveDuration;
            if (begin == null || active == null)
            {
                AddRunning();
                return;
            }
            TimeSpan end = origin + begin.Value + active.Value;
            if (end <= HostClock.Now)
                HostClock.Post(() => Finish(thisRun));
            else
            {
                AddRunning();
                endTimer = HostClock.Schedule(end - HostClock.Now, () => Finish(thisRun));
            }
        }

        /// <summary>Stops the storyboard; the animated properties show their own values again.</summary>
        public void Stop()
        {
            CancelRun();
            foreach (Track track in tracks)
                AnimatedValues.Release(track.Target, track.Property, this);
            tracks = new List<Track>();
            state = ClockState.Stopped;
        }

        internal override TimeSpan? AutomaticDuration
        {
            get
            {
                TimeSpan longest = TimeSpan.Zero;
                foreach (Timeline child in Children)
                {
                    TimeSpan? begin = child.BeginTime, active = child.ActiveDuration;
                    if (begin == null)
                        continue;
                    if (active == null)
                        return null;
                    if (begin.Value + active.Value > longest)
                        longest = begin.Value + active.Value;
                }
                return longest;
            }
        }

        void CancelRun()
        {
            run++;
            if (endTimer != null)
                HostClock.Cancel(endTimer);
            endTimer = null;
            RemoveRunning();
        }

        void Finish(int finishedRun)
        {
            if (finishedRun != run || state != ClockState.Active)
                return;
            endTimer = null;
            RemoveRunning();
            Update();
            // The final values always hold here, because FillBehavior is never read. In
            // Silverlight, a timeline whose FillBehavior is Stop gives the properties back their
            // own values when it ends.
            state = ClockState.Filling;
            RaiseCompleted();
        }

        /// <summary>Applies each animation's value at the clock's current time.</summary>
        void Update()
        {
            if (!TryGetLocalTime(HostClock.Now - origin, out TimeSpan local))
                return;
            foreach (Track track in tracks.ToList())
                if (track.Animation.TryGetLocalTime(local, out TimeSpan childLocal))
                    AnimatedValues.Write(track.Target, track.Property, this, track.Animation.GetAnimatedValue(track.StartValue, childLocal));
        }

        List<Track> Resolve()
        {
            var resolved = new List<Track>();
            foreach (Timeline child in Children)
            {
                // Silverlight accepts a storyboard among another storyboard's children; this stub
                // throws instead.
                if (child is Storyboard)
                    throw new InvalidOperationException("Storyboards inside storyboards are not supported by the stand-in.");
                DependencyObject target = FindTarget(child) ?? FindTarget(this);
                if (target == null)
                    throw new InvalidOperationException("Cannot resolve TargetName " + (GetTargetName(child) ?? GetTargetName(this)) + ".");
                object path = child.ReadLocalValue(TargetPropertyProperty);
                if (path == DependencyProperty.UnsetValue || path == null)
                    path = ReadLocalValue(TargetPropertyProperty);
                if (!TryResolvePath(target, path, out DependencyObject owner, out DependencyProperty property))
                    throw new InvalidOperationException("Cannot resolve TargetProperty " + PathText(path) + " on " + target.GetType().Name + ".");
                resolved.Add(new Track { Animation = child, Target = owner, Property = property });
            }
            return resolved;
        }

        DependencyObject FindTarget(Timeline timeline)
        {
            if (targets.TryGetValue(timeline, out DependencyObject target))
                return target;
            string name = GetTargetName(timeline);
            return string.IsNullOrEmpty(name) ? null : NameScopeElement?.FindName(name) as DependencyObject;
        }

        static bool TryResolvePath(DependencyObject target, object path, out DependencyObject owner, out DependencyProperty property)
        {
            if (path is PropertyPath propertyPath && propertyPath.Property != null)
            {
                owner = target;
                property = propertyPath.Property;
                return true;
            }
            string text = PathText(path);
            owner = null;
            property = null;
            return !string.IsNullOrEmpty(text) && AnimatedValues.TryResolve(target, text, out owner, out property);
        }

        static string PathText(object path) => path is PropertyPath p ? p.Path : path as string;

        void AddRunning()
        {
            if (running.Contains(this))
                return;
            running.Add(this);
            if (running.Count == 1)
                HostClock.Advanced += OnClockAdvanced;
        }

        void RemoveRunning()
        {
            if (running.Remove(this) && running.Count == 0)
                HostClock.Advanced -= OnClockAdvanced;
        }

        static void OnClockAdvanced(object sender, EventArgs e)
        {
            foreach (Storyboard storyboard in running.ToArray())
                if (storyboard.state == ClockState.Active)
                    storyboard.Update();
        }
    }
}
