using System;
using System.Globalization;

namespace ValvaVel.Silverlight.Core
{
    /// <summary>
    /// A command whose action takes a typed parameter. A parameter of another type (for example
    /// the text of a XAML CommandParameter) is converted to T; null becomes default(T).
    /// </summary>
    public class DelegateCommand<T> : IDelegateCommand
    {
        private readonly Action<T> execute;
        private readonly Func<T, bool> canExecute;

        public DelegateCommand(Action<T> execute)
            : this(execute, null)
        {
        }

        /// <summary>
        /// A null canExecute means the command can always execute.
        /// </summary>
        public DelegateCommand(Action<T> execute, Func<T, bool> canExecute)
        {
            if (execute == null)
                throw new ArgumentNullException("execute");
            this.execute = execute;
            this.canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return canExecute == null || canExecute(ToParameter(parameter));
        }

        /// <summary>
        /// Runs the action without consulting CanExecute, as callers that check it do so first.
        /// </summary>
        public void Execute(object parameter)
        {
            execute(ToParameter(parameter));
        }

        public void RaiseCanExecuteChanged()
        {
            EventHandler handler = CanExecuteChanged;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        private static T ToParameter(object parameter)
        {
            if (parameter == null)
                return default(T);
            if (parameter is T)
                return (T)parameter;

            Type type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            if (type.IsEnum && parameter is string)
                return (T)Enum.Parse(type, (string)parameter, true);
            return (T)Convert.ChangeType(parameter, type, CultureInfo.InvariantCulture);
        }
    }
}
