/*
 * Saves the player's volume on exit, but only if playback started or the volume changed since the
 * last media open. Create binds the saver to a PlayerViewModel. MediaOpened resets the flag, while
 * a Volume property change or MediaState becoming Playing sets it. Exit then writes the current
 * volume to the store when the flag is set.
 */
using System;
using System.Windows.Media;

namespace ValvaVel.Torrotec.SilverlightPlayer.Core
{
    public class VolumeSaver
    {
        Func<double> getCurrentVolume;
        IVolumeStore volumeStore;
        /// <summary>
        /// Starts false, so if none of these events has fired, Exit saves nothing.
        /// </summary>
        bool willSaveOnExit;

        public static VolumeSaver Create(PlayerViewModel viewModel, IVolumeStore volumeStore)
        {
            var saver = new VolumeSaver(
                () => viewModel.Volume,
                volumeStore);

            // Reset on each open, so a volume change made before a media opens is forgotten.
            viewModel.MediaOpened += (s, e) => saver.Reset();
            viewModel.PropertyChanged += (s, e) =>
                                             {
                                                 if (e.PropertyName == "Volume")
                                                 {
                                                     saver.VolumeChanged();
                                                 }

                                                 if (e.PropertyName == "MediaState" && viewModel.MediaState == MediaElementState.Playing)
                                                 {
                                                     saver.WasPlayed();
                                                 }
                                             };
            return saver;
        }

        public VolumeSaver(Func<double> getCurrentVolume, IVolumeStore volumeStore)
        {
            this.getCurrentVolume = getCurrentVolume;
            this.volumeStore = volumeStore;
        }

        public bool WillSaveOnExit 
        {
            get
            {
                return willSaveOnExit;
            }
            private set
            {
                // Logs only real transitions, so repeated Volume notifications add no log lines.
                if (value != willSaveOnExit)
                {
                    willSaveOnExit = value;
                    PlayerLog.Instance.Append(LogLevel.Informational, string.Format("VolumeSaver.WillSaveOnExit == {0}", WillSaveOnExit));
                }
            }
        }

        public void WasPlayed()
        {
            WillSaveOnExit = true;
        }

        public void VolumeChanged()
        {
            WillSaveOnExit = true;
        }

        public void Exit()
        {
            if (WillSaveOnExit)
            {
                // Reads the volume at exit time, not when the flag was set.
                volumeStore.Save(getCurrentVolume());
            }
        }

        public void Reset()
        {
            WillSaveOnExit = false;
        }
    }
}
