using System;
using System.Windows;

namespace ValvaVel.Torrotec.SilverlightPlayer.Controls
{
    /// <summary>
    /// A point in the viewport, such as where the mouse wheel was turned.
    /// </summary>
    public class PositionEventArgs : EventArgs
    {
        public PositionEventArgs(Point position)
        {
            Position = position;
        }

        public Point Position { get; private set; }
    }
}
