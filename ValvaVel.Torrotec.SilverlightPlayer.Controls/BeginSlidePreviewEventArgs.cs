using System;

namespace ValvaVel.Torrotec.SilverlightPlayer.Controls
{
    /// <summary>
    /// The filmstrip thumbnail whose slide is to be previewed.
    /// </summary>
    public class BeginSlidePreviewEventArgs : EventArgs
    {
        public BeginSlidePreviewEventArgs(CustomImageControl image)
        {
            Image = image;
        }

        public CustomImageControl Image { get; private set; }
    }
}
