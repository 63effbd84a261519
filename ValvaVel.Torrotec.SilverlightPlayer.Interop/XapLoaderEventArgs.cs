using System;

namespace ValvaVel.Torrotec.SilverlightPlayer.Interop
{
    /// <summary>
    /// Carries the loader that raised XapLoaded so handlers can reach its assemblies, or the
    /// download's error.
    /// </summary>
    public class XapLoaderEventArgs : EventArgs
    {
        public XapLoader Loader { get; set; }

        /// <summary>
        /// The download's error when the package could not be had; its assemblies are then not loaded.
        /// </summary>
        public Exception Error { get; set; }

        public XapLoaderEventArgs(XapLoader instance)
        {
            Loader = instance;
        }
    }
}
