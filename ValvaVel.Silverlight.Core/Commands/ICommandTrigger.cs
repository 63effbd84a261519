using System.Windows;

namespace ValvaVel.Silverlight.Core.Commands
{
    /// <summary>
    /// An element that can trigger a command: it raises Click, and IsEnabled lets the command's
    /// CanExecute enable or disable it.
    /// </summary>
    public interface ICommandTrigger
    {
        bool IsEnabled { get; set; }

        event RoutedEventHandler Click;
    }
}
