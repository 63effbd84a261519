using System;
using System.Windows.Threading;

namespace ValvaVel.Silverlight.Core
{
    /// <summary>
    /// An ITimer on a DispatcherTimer, so Tick runs on the UI thread. Tick is raised with the
    /// Timer itself as sender.
    /// </summary>
    public class Timer : ITimer
    {
        private readonly DispatcherTimer timer = new DispatcherTimer();

        public Timer()
        {
            timer.Tick += timer_Tick;
        }

        public TimeSpan Interval
        {
            get { return timer.Interval; }
            set { timer.Interval = value; }
        }

        public event EventHandler Tick;

        /// <summary>
        /// Starting a running timer leaves it running on its current schedule.
        /// </summary>
        public void Start()
        {
            timer.Start();
        }

        public void Stop()
        {
            timer.Stop();
        }

        protected virtual void OnTick()
        {
            EventHandler handler = Tick;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            OnTick();
        }
    }
}
