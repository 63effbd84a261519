namespace ValvaVel.Torrotec.SilverlightPlayer.Controls
{
    using System;
    using System.Windows.Controls;

    public partial class LoginRedirectControl : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LoginRedirectControl"/> class.
        /// </summary>
        public LoginRedirectControl()
        {
            // Must run before any property is set, because the properties write straight into the
            // named elements that this call creates from the markup.
            InitializeComponent();
        }

        /// <summary>
        /// Gets or sets the redirect URL.
        /// </summary>
        /// <value>The redirect URL.</value>
        public Uri RedirectUrl
        {
            // The address is kept only on the hyperlink button, so there is no separate copy that
            // can drift from what the link opens.
            get { return this.RedirectLink.NavigateUri; }
            set { this.RedirectLink.NavigateUri = value; }
        }

        /// <summary>
        /// Gets or sets the name of the target.
        /// </summary>
        /// <value>The name of the target.</value>
        public string TargetName
        {
            get
            {
                return this.RedirectLink.TargetName; 
            }
            set
            {
                this.RedirectLink.TargetName = value;
            }
        }

        /// <summary>
        /// Gets or sets the status to display to the user.
        /// </summary>
        /// <value>The status.</value>
        public string Status
        {
            get { return this.TextBlockStatus.Text; }
            // The text block wraps, so a long status grows downward and pushes the link row below
            // it.
            set { this.TextBlockStatus.Text = value; }
        }
    }
}
