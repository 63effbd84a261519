using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace ValvaVel.Silverlight.Controls
{
    /// <summary>
    /// Event arguments for double click
    /// </summary>
    public class DoubleClickEventArgs : EventArgs
    {
        /// <summary>
        /// Gets the sender of the event
        /// </summary>
        public object Sender { get; private set; }

        /// <summary>
        /// Gets the mouse event that triggered this double click
        /// </summary>
        public MouseButtonEventArgs MouseButtonEvent { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="DoubleClickEventArgs"/> class.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.Input.MouseButtonEventArgs"/> instance containing the event data.</param>
        public DoubleClickEventArgs(object sender, MouseButtonEventArgs e)
        {
            this.Sender = sender;
            this.MouseButtonEvent = e;
        }
    }

    /// <summary>
    /// Class that fires a Double Click event 
    /// </summary>
    public class DoubleClickNotifier
    {
        private DispatcherTimer timer;
        private Point lastDownLocation;
        //Capture last down's sender
        private object sender;

        /// <summary>
        /// Occurs when the mouse is left mouse button is pressed twice with a (default) 500 ms timeframe.
        /// </summary>
        public event EventHandler<DoubleClickEventArgs> DoubleClick;

        /// <summary>
        /// Gets a value indicating whether this instance is currently inside the double click timeout
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is in double click; otherwise, <c>false</c>.
        /// </value>
        public bool IsInDoubleClick
        {
            get
            {
                // The timer runs only during the window after a first click. Its Tick just stops
                // it, so this flag is the whole double-click state.
                return this.timer.IsEnabled;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DoubleClickNotifier"/> class.
        /// </summary>
        public DoubleClickNotifier() : this(500)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DoubleClickNotifier"/> class.
        /// </summary>
        /// <param name="milliseconds">The timeout frame in milliseconds</param>
        public DoubleClickNotifier(int milliseconds)
        {
            this.timer = new DispatcherTimer();
            this.timer.Interval = new TimeSpan(0, 0, 0, 0, milliseconds);
            this.timer.Tick += new EventHandler(timer_Tick);
        }

        /// <summary>
        /// Clicks the specified sender.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.Input.MouseButtonEventArgs"/> instance containing the event data.</param>
        public void Click(object sender, MouseButtonEventArgs e)
        {
            bool isInDoubleClick = this.IsInDoubleClick;
            // Stopping here means a double click ends the window. A third click then starts a new
            // window instead of firing again.
            this.timer.Stop();

            //Two clicks with the same sender and offset locations == double click
            if (isInDoubleClick && e.GetPosition(null) == this.lastDownLocation && this.sender == sender)
            {
                this.NotifyDoubleClick(sender, e);
            }
            //No double click - starting the timer again
            else
            {
                this.lastDownLocation = e.GetPosition(null);
                this.sender = sender;
                this.timer.Start();
            }
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            this.timer.Stop();
        }

        private void NotifyDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (this.DoubleClick != null)
            {
                // The sender passed to handlers is this notifier. The clicked element is in
                // DoubleClickEventArgs.Sender.
                this.DoubleClick(this, new DoubleClickEventArgs(sender, e));
            }
        }
    }
}
