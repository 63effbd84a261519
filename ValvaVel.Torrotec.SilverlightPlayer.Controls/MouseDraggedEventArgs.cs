using System;

namespace ValvaVel.Torrotec.SilverlightPlayer.Controls
{
    /// <summary>
    /// How far the mouse moved, in pixels, since the previous drag event; positive is right and
    /// down.
    /// </summary>
    public class MouseDraggedEventArgs : EventArgs
    {
        public MouseDraggedEventArgs(double xDistance, double yDistance)
        {
            XDistance = xDistance;
            YDistance = yDistance;
        }

        public double XDistance { get; private set; }

        public double YDistance { get; private set; }
    }
}
