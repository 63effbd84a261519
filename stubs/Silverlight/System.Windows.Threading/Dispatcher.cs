// Stand-in for Silverlight's dispatcher (System.Windows.Threading) on one virtual clock. Nothing runs
// by itself: the host, or a test, pumps the queue and advances the clock (HostClock), so work queued
// with BeginInvoke, timer ticks, storyboards and media positions all follow the same time.
using System.Collections.Generic;
using System.Threading;

namespace System.Windows.Threading
{
    public sealed class Dispatcher
    {
        internal static readonly Dispatcher Main = new Dispatcher();

        Dispatcher() { }

        public bool CheckAccess() => true;

        public DispatcherOperation BeginInvoke(Action a)
        {
            HostClock.Post(a);
            return new DispatcherOperation();
        }

        public DispatcherOperation BeginInvoke(Delegate d, params object[] args)
        {
            HostClock.Post(() => d.DynamicInvoke(args));
            return new DispatcherOperation();
        }
    }

    public sealed class DispatcherOperation { }

    public class DispatcherTimer
    {
        HostClock.Timer scheduled;

        public TimeSpan Interval { get; set; }

        public bool IsEnabled => scheduled != null && HostClock.IsScheduled(scheduled);

        public event EventHandler Tick;

        public void Start()
        {
            if (IsEnabled)
                return;
            Schedule();
        }

        public void Stop()
        {
            if (scheduled != null)
                HostClock.Cancel(scheduled);
            scheduled = null;
        }

        void Schedule()
        {
            // A zero interval still waits for the next frame, as a DispatcherTimer does.
            TimeSpan interval = Interval > TimeSpan.Zero ? Interval : HostClock.Frame;
            scheduled = HostClock.Schedule(interval, OnTick);
        }

        void OnTick()
        {
            scheduled = null;
            Schedule();
            Tick?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// The stand-in's one clock and work queue (no Silverlight counterpart): the host and the tests
    /// advance it. Work posted from other threads (web service completions) waits in the queue.
    /// </summary>
    public static class HostClock
    {
        internal sealed class Timer
        {
            internal TimeSpan Due;
            internal long Order;
            internal Action Action;
        }

        /// <summary>The length of one frame, the step of per-frame work.</summary>
        public static readonly TimeSpan Frame = TimeSpan.FromMilliseconds(1000.0 / 60);

        static readonly object gate = new object();
        static readonly Queue<Action> queue = new Queue<Action>();
        static readonly List<Timer> timers = new List<Timer>();
        static readonly AutoResetEvent posted = new AutoResetEvent(false);
        static long order;

        /// <summary>Time since the clock started.</summary>
        public static TimeSpan Now { get; private set; }

        /// <summary>Raised on the clock's thread whenever the clock moves, with the new time.</summary>
        public static event EventHandler Advanced;

        /// <summary>An error thrown by queued work or a timer; the application's handler sees it.</summary>
        public static event EventHandler<UnhandledExceptionEventArgs> Unhandled;

        internal static void Post(Action action)
        {
            lock (gate)
                queue.Enqueue(action);
            posted.Set();
        }

        internal static Timer Schedule(TimeSpan delay, Action action)
        {
            var timer = new Timer { Due = Now + delay, Action = action };
            lock (gate)
            {
                timer.Order = order++;
                timers.Add(timer);
            }
            return timer;
        }

        internal static bool IsScheduled(Timer timer)
        {
            lock (gate)
                return timers.Contains(timer);
        }

        internal static void Cancel(Timer timer)
        {
            lock (gate)
                timers.Remove(timer);
        }

        /// <summary>Runs the queued work, including work that it queues, at the current time.</summary>
        public static void RunPending()
        {
            UseQueueContext();
            for (int guard = 0; guard < 100000; guard++)
            {
                Action next;
                lock (gate)
                {
                    if (queue.Count == 0)
                        return;
                    next = queue.Dequeue();
                }
                Run(next);
            }
        }

        /// <summary>Moves the clock on, firing each timer at its due time in order.</summary>
        public static void Advance(TimeSpan span)
        {
            TimeSpan end = Now + span;
            RunPending();
            while (true)
            {
                Timer next = null;
                lock (gate)
                    foreach (Timer t in timers)
                        if (t.Due <= end && (next == null || t.Due < next.Due || (t.Due == next.Due && t.Order < next.Order)))
                            next = t;
                if (next == null)
                    break;
                Cancel(next);
                if (next.Due > Now)
                    SetNow(next.Due);
                Run(next.Action);
                RunPending();
            }
            if (end > Now)
                SetNow(end);
            RunPending();
        }

        /// <summary>
        /// Runs queued work until <paramref name="done"/> holds, waiting (in real time, at most
        /// <paramref name="timeout"/>) for work that other threads post, such as web replies.
        /// </summary>
        public static bool RunUntil(Func<bool> done, TimeSpan timeout)
        {
            DateTime giveUp = DateTime.UtcNow + timeout;
            while (true)
            {
                RunPending();
                if (done())
                    return true;
                TimeSpan left = giveUp - DateTime.UtcNow;
                if (left <= TimeSpan.Zero)
                    return false;
                posted.WaitOne(left < TimeSpan.FromMilliseconds(200) ? left : TimeSpan.FromMilliseconds(200));
            }
        }

        /// <summary>Makes completions of other threads (WCF, downloads) come back through the queue.</summary>
        public static void InstallSynchronizationContext()
        {
            installed ??= new QueueContext();
            SynchronizationContext.SetSynchronizationContext(installed);
        }

        static QueueContext installed;

        /// <summary>
        /// Work started on the clock's thread (queued work, input) hands its completions back to
        /// the queue, as on Silverlight's UI thread, even where a test framework has put a context
        /// of its own in place since the context was installed.
        /// </summary>
        internal static void UseQueueContext()
        {
            if (installed != null && SynchronizationContext.Current != installed)
                SynchronizationContext.SetSynchronizationContext(installed);
        }

        /// <summary>Drops all work and timers and sets the clock back to zero (between tests).</summary>
        public static void Reset()
        {
            lock (gate)
            {
                queue.Clear();
                timers.Clear();
            }
            Now = TimeSpan.Zero;
            // Replies to work started before the reset come back to the old context, which drops them.
            if (installed != null)
            {
                bool current = SynchronizationContext.Current == installed;
                installed = new QueueContext();
                if (current)
                    SynchronizationContext.SetSynchronizationContext(installed);
            }
        }

        static void SetNow(TimeSpan now)
        {
            Now = now;
            Advanced?.Invoke(null, EventArgs.Empty);
        }

        static void Run(Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                var handler = Unhandled;
                if (handler == null)
                    throw;
                handler(null, new UnhandledExceptionEventArgs(ex is Reflection.TargetInvocationException tie && tie.InnerException != null ? tie.InnerException : ex, false));
            }
        }

        sealed class QueueContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state)
            {
                if (this == installed)
                    HostClock.Post(() => d(state));
            }

            public override void Send(SendOrPostCallback d, object state) => d(state);

            public override SynchronizationContext CreateCopy() => this;
        }
    }
}
