using System;
using System.Windows;
using System.Windows.Browser;
using System.Windows.Controls;
using ValvaVel.Torrotec.SilverlightPlayer.Core;
using ValvaVel.Silverlight.Core;

namespace ValvaVel.Torrotec.SilverlightPlayer.FullScreenPlayer
{
    /// <summary>
    /// Represents a Silverlight application.
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Creates a new instance.
        /// </summary>
        public App()
        {
            // Handlers are attached before InitializeComponent so that Startup is already
            // subscribed when the application begins raising lifecycle events.
            Startup += Application_Startup;
            Exit += Application_Exit;
            InitializeComponent();
        }

        /// <summary>
        /// Actions to perform when the application starts.
        /// </summary>
        /// <param name="sender">The event call object.</param>
        /// <param name="e">Event arguements</param>
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // The player control and view model types passed here decide what becomes the root
            // visual. The page's init parameters are forwarded unchanged.
            PlayerApplicationHelper.StartupPlayerAsRootVisual<FullScreenPlayerControl, FullScreenPlayerViewModel>(e.InitParams);
        }

        /// <summary>
        /// Actions to perform when the application closes.
        /// </summary>
        /// <param name="sender">The event call object.</param>
        /// <param name="e">Event arguements</param>
        private void Application_Exit(object sender, EventArgs e)
        {
        }
    }
}
