using System.Windows;

namespace ValvaVel.Silverlight.Core
{
    /// <summary>
    /// An element that reacts to clicks of its own. Behaviours that turn a press into something
    /// else, such as MouseDragScrollBehavior starting a drag, leave presses on it alone.
    /// </summary>
    public interface IClickable
    {
        event RoutedEventHandler Click;
    }
}
