/*
 * Names three text trimming modes, numbered zero through two.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace ValvaVel.Silverlight.Controls
{
    public enum TextTrimming
    {
        None = 0,
        CharacterEllipsis = 1,
        WordEllipsis = 2

    }
}
