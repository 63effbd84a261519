/*
 * Implements a login form whose user name and password boxes start out holding placeholder text
 * that clears on focus. When the sign-in button is clicked, it raises LogIn with the entered
 * credentials and a callback. The handler reports its outcome through that callback, and the
 * control displays the returned message in its status text block. The placeholders are read from
 * the boxes' markup-set contents in the constructor, so the focus handlers compare against
 * whatever InitializeComponent put there.
 */
using System;
using System.Windows;
using System.Windows.Controls;


namespace ValvaVel.Torrotec.SilverlightPlayer.Controls
{
	public partial class LoginControl : UserControl
    {
        Strings strings = new Strings();

        public LoginControl()
        {
            // Required to initialize variables
            InitializeComponent();
            // Captured after InitializeComponent so the markup values serve as placeholders;
            // typing text equal to a placeholder makes it vanish on the next focus.
            userBoxDescription = TextBoxUserName.Text;
            passwordBoxDescription = PasswordBox.Password;
            TextBoxUserName.GotFocus += new RoutedEventHandler(TextBoxUserName_GotFocus);
            TextBoxUserName.LostFocus += new RoutedEventHandler(TextBoxUserName_LostFocus);
            PasswordBox.GotFocus += new RoutedEventHandler(PasswordBox_GotFocus);
            PasswordBox.LostFocus += new RoutedEventHandler(PasswordBox_LostFocus);
        }

        void PasswordBox_GotFocus(object sender, RoutedEventArgs e)
        {
            // Only the placeholder is cleared; a password the user typed stays on refocus.
            if (PasswordBox.Password == passwordBoxDescription)
            {
                PasswordBox.Password = string.Empty;
            }
        }

        void PasswordBox_LostFocus(object sender, RoutedEventArgs e)
        {
        }

        void TextBoxUserName_GotFocus(object sender, RoutedEventArgs e)
        {
            if (TextBoxUserName.Text == userBoxDescription)
            {
                TextBoxUserName.Text = string.Empty;
            }
        }
        void TextBoxUserName_LostFocus(object sender, RoutedEventArgs e)
        {
            // Putting the placeholder back on an empty box lets the next GotFocus clear it again.
            if (TextBoxUserName.Text == string.Empty)
            {
                TextBoxUserName.Text = userBoxDescription;
            }
        }

        public delegate void LogInHandler(object sender, LoginEventArgs args);
        LogInHandler logInHandlers;
        public event LogInHandler LogIn
        {
            add
            {
                LogInHandler logInHandler;
                LogInHandler currentHandlers = logInHandlers;
                // Rereads the field and recombines until CompareExchange finds it unchanged since
                // the read, so a concurrent add or remove is not lost.
                do
                {
                    logInHandler = currentHandlers;
                    LogInHandler newHandlers = (LogInHandler)Delegate.Combine(logInHandler, value);
                    currentHandlers = System.Threading.Interlocked.CompareExchange(ref logInHandlers, newHandlers, logInHandler);
                }
                while (currentHandlers != logInHandler);
            }
            remove
            {
                LogInHandler logInHandler;
                LogInHandler currentHandlers = logInHandlers;
                do
                {
                    logInHandler = currentHandlers;
                    LogInHandler newHandlers = (LogInHandler)Delegate.Remove(logInHandler, value);
                    currentHandlers = System.Threading.Interlocked.CompareExchange(ref logInHandlers, newHandlers, logInHandler);
                }
                while (currentHandlers != logInHandler);
            }
        }

        private string status;
        public string Status
        {
            get { return status; }
            // Keeps the field and the displayed text in step when set from outside.
            set { status = value; TextBlockStatus.Text = value; }
        }

        private void ButtonSignIn_Click(object sender, RoutedEventArgs e)
        {
            // With no subscriber the click has no effect, not even on the status text.
            if (logInHandlers != null)
            {
                // Reset the status
                TextBlockStatus.Text = strings.LoginControl.StatusSigningIn;
                // The subscriber calls the callback when the attempt ends; only the message is
                // displayed, and it is written straight to the text block, bypassing Status.
                logInHandlers(this, new LoginEventArgs(TextBoxUserName.Text, PasswordBox.Password, CheckBoxRememberMe.IsChecked.Value,
                    delegate(bool success, string message)
                    {
                        TextBlockStatus.Text = message;
                    }));
            }
        }

        string userBoxDescription;
        string passwordBoxDescription;
    }
}
