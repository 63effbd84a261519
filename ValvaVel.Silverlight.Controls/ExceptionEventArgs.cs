/*
 * Carries a caught exception to event handlers; setting Handled to true tells the raiser not to
 * rethrow it.
 */
using System;

namespace ValvaVel.Silverlight.Controls
{
    public class ExceptionEventArgs : EventArgs
    {
        internal ExceptionEventArgs(Exception exception)
        {
            Exception = exception;
            Handled = false;
        }

        public Exception Exception { get; private set; }

        public bool Handled { get; set; }
    }
}
