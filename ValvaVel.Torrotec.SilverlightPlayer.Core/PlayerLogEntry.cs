using System;
using System.Globalization;

namespace ValvaVel.Torrotec.SilverlightPlayer.Core
{
    /// <summary>
    /// One line of the player log: when it was written, its level, its text and the error that
    /// came with it, if any.
    /// </summary>
    public class PlayerLogEntry
    {
        public PlayerLogEntry(DateTime time, LogLevel level, string message, Exception exception)
        {
            this.Time = time;
            this.Level = level;
            this.Message = message;
            this.Exception = exception;
        }

        public DateTime Time { get; private set; }

        public LogLevel Level { get; private set; }

        public string Message { get; private set; }

        public Exception Exception { get; private set; }

        /// <summary>
        /// For example "10:15:02.250 Error The manifest failed to load. (System.Net.WebException: Not found)".
        /// </summary>
        public override string ToString()
        {
            var text = string.Format(CultureInfo.InvariantCulture, "{0:HH:mm:ss.fff} {1} {2}", this.Time, this.Level, this.Message);
            if (this.Exception != null)
            {
                text += string.Format(" ({0}: {1})", this.Exception.GetType().FullName, this.Exception.Message);
            }

            return text;
        }
    }
}
