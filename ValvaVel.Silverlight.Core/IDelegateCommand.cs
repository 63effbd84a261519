using System.Windows.Input;

namespace ValvaVel.Silverlight.Core
{
    /// <summary>
    /// A command whose owner can tell its users that CanExecute may have changed.
    /// </summary>
    public interface IDelegateCommand : ICommand
    {
        void RaiseCanExecuteChanged();
    }
}
