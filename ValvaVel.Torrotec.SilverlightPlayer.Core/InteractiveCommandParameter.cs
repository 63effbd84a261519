/*
 * Carries one input to an asynchronous operation and receives its outcome. The state starts as
 * Unknown, and ReportSuccess or ReportFailure stores the output or error message, sets the final
 * state and then raises Completed.
 */
using System;

namespace ValvaVel.Torrotec.SilverlightPlayer.Core
{
    public class InteractiveCommandParameter<TInput, TOutput>
    {
        public InteractiveCommandParameter(TInput input)
        {
            Input = input;
            CurrentState = CommandState.Unknown;
        }

        public TInput Input { get; private set; }

        public TOutput Output { get; set; }

        public string ErrorMessage { get; set; }

        public CommandState CurrentState { get; private set; }

        public event EventHandler Completed;

        protected void OnCompleted()
        {
            // The handler is copied to a local first, so that a subscriber removed between the
            // null check and the call cannot cause a null invocation.
            var handler = Completed;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        public void ReportSuccess(TOutput returnValue)
        {
            Output = returnValue;
            // The state is set before Completed fires, so that handlers reading CurrentState see
            // the final outcome.
            CurrentState = CommandState.Successful;
            OnCompleted();
        }

        public void ReportFailure(string errorMessage)
        {
            ErrorMessage = errorMessage;
            CurrentState = CommandState.Failed;
            OnCompleted();
        }
    }
}
