/*
 * Turns clicks on the cover overlay's two buttons into its Play and PlayFullScreen events, raising
 * each with this control as sender and empty arguments; nothing is raised when an event has no
 * subscribers.
 */
using System.Windows.Controls;
using System.Windows;


namespace ValvaVel.Torrotec.SilverlightPlayer.Controls
{
    public partial class PlayCoverControl : UserControl
    {
        public PlayCoverControl()
        {
            InitializeComponent();
            // Handlers are attached after InitializeComponent because the button fields exist only
            // once the XAML is loaded.
            ButtonPlay.Click += ButtonPlay_Click;
            ButtonPlayFullScreen.Click += ButtonPlayFullScreen_Click;
        }

        public event System.EventHandler Play;
        public event System.EventHandler PlayFullScreen;

        void ButtonPlayFullScreen_Click(object sender, RoutedEventArgs e)
        {
            RaiseEvent(PlayFullScreen);
        }

        void ButtonPlay_Click(object sender, RoutedEventArgs e)
        {
            RaiseEvent(Play);
        }

        void RaiseEvent(System.EventHandler handler)
        {
            if(handler != null)
            {
                handler(this, System.EventArgs.Empty);
            }
        }
    }
}
