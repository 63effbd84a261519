/*
 * Carries a service exception to event handlers; Handled starts false and a handler may set it,
 * while Dismissible is fixed at construction and defaults to false.
 */
using System;

namespace ValvaVel.Silverlight.Core.WebServices
{
    public class ServiceExceptionEventArgs : EventArgs
    {
        public ServiceExceptionEventArgs(Exception exception)
            : this(exception, false)
        {
        }

        public ServiceExceptionEventArgs(Exception exception, bool dismissible)
        {
            Exception = exception;
            Handled = false;
            Dismissible = dismissible;
        }

        public Exception Exception { get; private set; }
        public bool Handled { get; set; }
        public bool Dismissible { get; private set; }
    }
}
