using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;

namespace ValvaVel.Torrotec.SilverlightPlayer.Core
{
    /// <summary>
    /// The player's one log. Entries are kept in memory, newest last, for the diagnostics overlay
    /// (Ctrl+Alt+Shift+L); only the most recent MaxEntries are kept.
    /// </summary>
    public class PlayerLog
    {
        /// <summary>
        /// The most entries kept; older ones are dropped as new ones arrive.
        /// </summary>
        public const int MaxEntries = 1000;

        private static readonly PlayerLog instance = new PlayerLog();

        private readonly object syncHandle = new object();
        private readonly List<PlayerLogEntry> entries = new List<PlayerLogEntry>();

        private PlayerLog()
        {
        }

        /// <summary>
        /// Gets the log that the whole player writes to.
        /// </summary>
        public static PlayerLog Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Raised after an entry was added, on the thread that added it.
        /// </summary>
        public event EventHandler<PlayerLogEventArgs> EntryAppended;

        /// <summary>
        /// Gets a copy of the entries kept, oldest first.
        /// </summary>
        public ReadOnlyCollection<PlayerLogEntry> Entries
        {
            get
            {
                lock (this.syncHandle)
                {
                    return new List<PlayerLogEntry>(this.entries).AsReadOnly();
                }
            }
        }

        public void Append(LogLevel level, string message)
        {
            this.Append(level, message, null);
        }

        public void Append(LogLevel level, string message, Exception exception)
        {
            var entry = new PlayerLogEntry(DateTime.Now, level, message, exception);
            lock (this.syncHandle)
            {
                this.entries.Add(entry);
                if (this.entries.Count > MaxEntries)
                {
                    this.entries.RemoveAt(0);
                }
            }

            Debug.WriteLine(entry.ToString());

            var handler = this.EntryAppended;
            if (handler != null)
            {
                handler(this, new PlayerLogEventArgs(entry));
            }
        }
    }
}
