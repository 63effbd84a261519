namespace ValvaVel.Torrotec.SilverlightPlayer.Core
{
	public partial class ErrorOverlayControl
    {
        /// <summary>
        /// Public field rather than an event, so any holder can replace or raise it.
        /// </summary>
        public System.EventHandler OverlayClosed;

        /// <summary>
        /// Initializes a new instance of the <see cref="ErrorOverlayControl"/> class.
        /// </summary>
		public ErrorOverlayControl()
		{
			InitializeComponent();

            // NaN size lets the control size to its content or its container instead of a fixed
            // size.
            this.Height = double.NaN;
            this.Width = double.NaN;
            MouseLeftButtonUp += new System.Windows.Input.MouseButtonEventHandler(ErrorOverlayControl_MouseLeftButtonUp);
		}

        /// <summary>
        /// Handles the MouseLeftButtonUp event of the ErrorOverlayControl control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.MouseButtonEventArgs"/> instance containing the event data.</param>
        void ErrorOverlayControl_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (OverlayClosed != null)
            {
                OverlayClosed(this, System.EventArgs.Empty);
            }
        }

        /// <summary>
        /// Loads the exception.
        /// </summary>
        /// <param name="exception">The exception.</param>
        public void LoadException(System.Exception exception)
        {
            this.ExceptionMessageText.Text = this.MakeDetailsMessage(exception);
        }

        /// <summary>
        /// Makes the details message.
        /// </summary>
        /// <param name="exception">The exception.</param>
        /// <returns></returns>
        string MakeDetailsMessage(System.Exception exception)
        {
            // Message, a blank line, then the exception type in parentheses, for example
            // "Timeout{nl}{nl}(System.TimeoutException)".
            return string.Format("{0}{1}{1}({2})", exception.Message, System.Environment.NewLine, exception.GetType().ToString());
        }
    }
}
