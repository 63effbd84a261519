namespace ValvaVel.Silverlight.Core
{
    /// <summary>
    /// A one-shot Timer: it stops itself before raising its first Tick, so each Start gives one
    /// Tick after Interval. A Tick handler may Start it again.
    /// </summary>
    public class AutoStopTimer : Timer
    {
        protected override void OnTick()
        {
            Stop();
            base.OnTick();
        }
    }
}
