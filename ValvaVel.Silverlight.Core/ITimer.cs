using System;

namespace ValvaVel.Silverlight.Core
{
    /// <summary>
    /// A timer on the UI thread that raises Tick every Interval while started.
    /// </summary>
    public interface ITimer
    {
        TimeSpan Interval { get; set; }

        event EventHandler Tick;

        void Start();

        void Stop();
    }
}
