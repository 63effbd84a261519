using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace ValvaVel.Torrotec.SilverlightPlayer.Core
{
    /// <summary>
    /// Shows the player log over the player, one entry a line, oldest first. It starts hidden and
    /// is shown and hidden by ToggleVisibility; while hidden it does not follow the log.
    /// </summary>
    public partial class DiagnosticsOverlayControl : UserControl
    {
        private PlayerLog log;

        public DiagnosticsOverlayControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Gets or sets the log whose entries are listed.
        /// </summary>
        public PlayerLog Log
        {
            get
            {
                return this.log;
            }
            set
            {
                if (this.log != null)
                {
                    this.log.EntryAppended -= this.log_EntryAppended;
                }

                this.log = value;
                if (this.log != null)
                {
                    this.log.EntryAppended += this.log_EntryAppended;
                }

                this.ShowEntries();
            }
        }

        /// <summary>
        /// Shows the overlay when it is hidden, and hides it when it is shown.
        /// </summary>
        public void ToggleVisibility()
        {
            this.Visibility = this.Visibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
            this.ShowEntries();
        }

        private void log_EntryAppended(object sender, PlayerLogEventArgs e)
        {
            if (this.Dispatcher.CheckAccess())
            {
                this.ShowEntries();
            }
            else
            {
                this.Dispatcher.BeginInvoke(() => this.ShowEntries());
            }
        }

        private void ShowEntries()
        {
            if (this.Visibility != Visibility.Visible)
            {
                return;
            }

            this.LogText.Text = this.log == null
                ? string.Empty
                : string.Join(Environment.NewLine, this.log.Entries.Select(entry => entry.ToString()));
        }
    }
}
