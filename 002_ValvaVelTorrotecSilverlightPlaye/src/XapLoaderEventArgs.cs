using System;

namespace ValvaVel.Torrotec.SilverlightPlayer.Interop
{
    /// <summary>
    /// Carries the loader that raised XapLoaded so handlers can reach its assemblies.
    /// </summary>
    public class XapLoaderEventArgs : EventArgs
    {
        public XapLoader Loader { get; set; }

        public XapLoaderEventArgs(XapLoader instance)
        {
            Loader = instance;
        }
    }
}
