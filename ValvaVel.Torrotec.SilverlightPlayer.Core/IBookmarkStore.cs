/*
 * Declares a store of a double position per presentation id, with counting and trimming of
 * entries.
 */
namespace ValvaVel.Torrotec.SilverlightPlayer.Core
{
    public interface IBookmarkStore
    {
        void Save(string presentationId, double position);
        double Retrieve(string presentationId);
        bool Exists(string presentationId);
        int CountAll();
        void TruncateTo(int numToKeep);
    }
}
