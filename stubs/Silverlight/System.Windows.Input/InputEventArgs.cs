// Stand-in for Silverlight's mouse and key event arguments and their delegates
// (System.Windows.Input). The host fills them in (internal setters) and raises them through the
// element tree; GetPosition gives the point the host gave, since there is no layout to map it.
namespace System.Windows.Input
{
    public delegate void MouseEventHandler(object sender, MouseEventArgs e);
    public delegate void MouseButtonEventHandler(object sender, MouseButtonEventArgs e);
    public delegate void MouseWheelEventHandler(object sender, MouseWheelEventArgs e);
    public delegate void KeyEventHandler(object sender, KeyEventArgs e);

    public class MouseEventArgs : RoutedEventArgs
    {
        public bool Handled { get; set; }

        /// <summary>The pointer's position, as the host gave it.</summary>
        internal Point Position { get; set; }

        /// <summary>The position relative to <paramref name="relativeTo"/>: without layout, the host's point.</summary>
        public Point GetPosition(UIElement relativeTo) => Position;
    }

    public sealed class MouseButtonEventArgs : MouseEventArgs { }

    public sealed class MouseWheelEventArgs : MouseEventArgs
    {
        /// <summary>Positive when the wheel turns away from the user; 120 a notch.</summary>
        public int Delta { get; internal set; }
    }

    public sealed class KeyEventArgs : RoutedEventArgs
    {
        public bool Handled { get; set; }
        public Key Key { get; internal set; }
        public int PlatformKeyCode { get; internal set; }
    }
}
