/*
 * Wraps the outcome of a command as a success flag and a message, and the generic subclass adds a
 * return value. Its two-argument constructor infers success from whether the value is non-null.
 */
using System;

namespace ValvaVel.Torrotec.SilverlightPlayer.Core
{
    public class CommandResult
    {
        public CommandResult(bool success, string message)
        {
            Success = success;
            Message = message;
        }

        public bool Success { get; protected set; }

        public string Message { get; protected set; }
    }

    public class CommandResult<TReturn> : CommandResult
    {
        /// <summary>
        /// object.Equals boxes the value, so a value type such as int 0 counts as success; only a
        /// null reference or an empty nullable counts as failure.
        /// </summary>
        public CommandResult(TReturn returnValue, string message)
            : this(returnValue, !object.Equals(returnValue, null), message)
        {
        }

        public CommandResult(TReturn returnValue, bool success, string message)
            : base(success, message)
        {
            ReturnValue = returnValue;
        }

        public TReturn ReturnValue { get; protected set; }
    }
}
