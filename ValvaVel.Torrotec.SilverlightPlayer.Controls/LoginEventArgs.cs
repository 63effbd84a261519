/*
 * Carries the user name, password and remember-me choice to LogIn subscribers, with a callback
 * that takes a success flag and a message.
 */
using System;


namespace ValvaVel.Torrotec.SilverlightPlayer.Controls
{
    public class LoginEventArgs : EventArgs
    {
        public readonly string UserName;
        public readonly string Password;
        public readonly bool RememberMe;
        public Action<bool,string> LoginCompleted;

        public LoginEventArgs(string user, string password, bool rememberMe, Action<bool, string> loginCompleted)
        {
            UserName = user;
            Password = password;
            RememberMe = rememberMe;
            LoginCompleted = loginCompleted;
        }
    }
}
