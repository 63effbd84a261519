/*
 * Declares access to isolated storage, with a flag saying whether storage is enabled.
 */
using System.IO.IsolatedStorage;

namespace ValvaVel.Torrotec.SilverlightPlayer.Core
{
    public interface IStorageProvider
    {
        bool IsStorageEnabled { get; }
        IsolatedStorageFile GetStorage();
    }
}
