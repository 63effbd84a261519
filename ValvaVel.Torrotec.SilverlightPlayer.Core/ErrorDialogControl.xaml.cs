/*
 * Shows an error title and message and raises DialogClosed when the close button is clicked;
 * LoadError fills in the text, and hiding the dialog is left to the event's handlers.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace ValvaVel.Torrotec.SilverlightPlayer.Core
{
    public partial class ErrorDialogControl : UserControl
    {
        public event EventHandler DialogClosed;

        public ErrorDialogControl()
        {
            InitializeComponent();

            CloseButton.Click += new RoutedEventHandler(CloseButton_Click);
        }

        public void LoadError(string title, string message)
        {
            ErrorTitle.Text = title;
            ErrorMessage.Text = message;
        }

        void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            // Skips raising the event when no handler is attached, since invoking a null delegate
            // throws.
            if (DialogClosed != null)
            {
                DialogClosed(this, EventArgs.Empty);
            }
        }
    }
}
