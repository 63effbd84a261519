/*
 * Supplies the current user's site-wide isolated storage and reports whether it can be opened.
 */
using System.IO.IsolatedStorage;

namespace ValvaVel.Torrotec.SilverlightPlayer.Core
{
    public class SiteIsolatedStorageProvider : IStorageProvider
    {
        public bool IsStorageEnabled
        {
            get
            {
                try
                {
                    // Probe by opening and disposing the store; only IsolatedStorageException
                    // means disabled, and other exceptions propagate.
                    GetStorage().Dispose();
                    return true;
                }
                catch (IsolatedStorageException)
                {
                    return false;
                }
            }
        }

        public IsolatedStorageFile GetStorage()
        {
            // Each call returns a new store that the caller must dispose.
            return IsolatedStorageFile.GetUserStoreForSite();
        }
    }
}
