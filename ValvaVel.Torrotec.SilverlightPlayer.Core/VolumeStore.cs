/*
 * Persists a single volume level in a fixed file at the root of site-level isolated storage. When
 * storage is disabled, Retrieve returns 0.5 and Save does nothing.
 */
using System.IO.IsolatedStorage;
using ValvaVel.Silverlight.Core;

namespace ValvaVel.Torrotec.SilverlightPlayer.Core
{
    public class VolumeStore : IVolumeStore
    {
        private const string FileName = "SilverlightPlayer_Volume.xml";
        private const double DefaultVolume = 0.5;

        private IStorageProvider storageProvider;

        public VolumeStore()
        {
            storageProvider = new SiteIsolatedStorageProvider();
        }

        public double Retrieve()
        {
            if (!storageProvider.IsStorageEnabled)
                return DefaultVolume;

            // DefaultVolume is passed to XmlDeserialize along with the file name.
            return storageProvider.GetStorage().XmlDeserialize<double>(FileName, DefaultVolume);
        }

        public void Save(double volume)
        {
            if (!storageProvider.IsStorageEnabled)
                return;

            storageProvider.GetStorage().XmlSerialize(FileName, volume);
        }
    }
}
