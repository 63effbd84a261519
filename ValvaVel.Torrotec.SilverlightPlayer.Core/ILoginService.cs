/*
 * Declares an asynchronous login whose callback receives a bool and a string.
 */
using System;

namespace ValvaVel.Torrotec.SilverlightPlayer.Core
{
    public interface ILoginService
    {
        void LoginAsync(string user, string password, bool rememberMe, Action<bool, string> loginCompleted);
    }
}
