/*
 * Declares loading and saving of a single volume value.
 */
namespace ValvaVel.Torrotec.SilverlightPlayer.Core
{
    public interface IVolumeStore
    {
        double Retrieve();
        void Save(double volume);
    }
}
