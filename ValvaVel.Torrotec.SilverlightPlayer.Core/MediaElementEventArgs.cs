/*
 * Event data pairing a UI element with a video brush; only this assembly can construct it, and
 * both properties are read-only outside the class.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace ValvaVel.Torrotec.SilverlightPlayer.Core
{
    public class MediaElementEventArgs : EventArgs
    {
        internal MediaElementEventArgs(UIElement element, VideoBrush brush)
        {
            VideoBrush = brush;
            Element = element;
        }

        public VideoBrush VideoBrush { get; private set; }
        public UIElement Element { get; private set; }

    }
}
