using System;

namespace ValvaVel.Silverlight.Core
{
    /// <summary>
    /// A command that runs an action, optionally guarded by a can-execute function. The parameter
    /// is ignored.
    /// </summary>
    public class DelegateCommand : IDelegateCommand
    {
        private readonly Action execute;
        private readonly Func<bool> canExecute;

        public DelegateCommand(Action execute)
            : this(execute, null)
        {
        }

        /// <summary>
        /// A null canExecute means the command can always execute.
        /// </summary>
        public DelegateCommand(Action execute, Func<bool> canExecute)
        {
            if (execute == null)
                throw new ArgumentNullException("execute");
            this.execute = execute;
            this.canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return canExecute == null || canExecute();
        }

        /// <summary>
        /// Runs the action without consulting CanExecute, as callers that check it do so first.
        /// </summary>
        public void Execute(object parameter)
        {
            execute();
        }

        public void RaiseCanExecuteChanged()
        {
            EventHandler handler = CanExecuteChanged;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }
    }
}
