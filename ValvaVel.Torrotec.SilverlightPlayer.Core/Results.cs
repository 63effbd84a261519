using System;
using ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService;

namespace ValvaVel.Torrotec.SilverlightPlayer.Core
{
    /// <summary>
    /// Parent class for asyncronous results
    /// </summary>
    public class AsyncronousResult
    {
        /// <summary>
        /// Constructor for AsyncronousResult
        /// </summary>
        /// <param name="error">The error.</param>
        /// <param name="cancelled">if set to <c>true</c> [was cancelled].</param>
        public AsyncronousResult(Exception error, bool cancelled)
        {
            // Error and Cancelled mirror the fields of a WCF async completion event.
            this.Cancelled = cancelled;
            this.Error = error;
        }


        public bool Cancelled { get; set; }

        public Exception Error { get; set; }
    }

    /// <summary>
    /// Type-specific result templating
    /// </summary>
    /// <typeparam name="T">Type to template</typeparam>
    public class AsyncronousResult<T> : AsyncronousResult
    {
        /// <summary>
        /// Default constructor for SilverlightPlayer.Core.AsyncronousResult
        /// </summary>
        public AsyncronousResult(T value, Exception error, bool cancelled)
            : base(error, cancelled)
        { 
            this.Value = value; 
        }


        public T Value { get; set; }
    }

    /// <summary>
    /// GeneratePlaybackTicketResult adds specific attributes relating to the actions of an 
    /// associated service
    /// </summary>
    public class GeneratePlaybackTicketResult : AsyncronousResult<PlayBackTicketResult>
    {
        /// <summary>
        /// Constructor for SilverlightPlayer.Core.GeneratePlaybackTicketResult
        /// </summary>
        public GeneratePlaybackTicketResult(PlayBackTicketResult value, Exception error, bool cancelled)
            : base(value, error, cancelled)
        {
            // Reads value without a null check, so a null result throws here even when an error is
            // passed.
            this.NotAuthorized = value.ErrorCode == TicketGenerationError.NotAuthorized;
            this.ConnectionLimitExceeded = value.ErrorCode == TicketGenerationError.ConnectionLimitExceeded;
        }

        /// <summary>
        /// Both flags are false for any error code other than these two.
        /// </summary>
        public bool NotAuthorized { get; set; }
        public bool ConnectionLimitExceeded { get; set; }
    }
}
