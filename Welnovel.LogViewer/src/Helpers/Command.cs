using System;
using System.Windows.Input;

namespace Welnovel.LogViewer.Helpers
{
    /// <summary>
    /// ICommand built from delegates; a missing canExecute means always enabled.
    /// </summary>
    public class Command : ICommand
    {
        /// <summary>
        /// Event that is raised when the value of CanExecute method changed
        /// </summary>
        event EventHandler ICommand.CanExecuteChanged
        {
            // Thread safe RequerySuggested wrapper
            add { CommandManager.RequerySuggested += value; }
            // Delegating to RequerySuggested lets WPF recheck CanExecute on input without explicit
            // notifications; the handlers are held weakly by CommandManager.
            remove { CommandManager.RequerySuggested -= value; }
        }

        #region Constructors
        /// <summary>
        /// Constructor with delegates and CanExecuteChanged shortcut
        /// </summary>
        /// <param name="execute">lambda for 'execute'</param>
        /// <param name="canExecute">lambda for 'canExecute'</param>
        public Command(Action<object> execute,
            Predicate<object> canExecute = null)
        {
            if (execute == null)
                throw new ArgumentNullException("execute");

            _execute = execute;
            _canExecute = canExecute;
        }
        #endregion

        #region ICommand Members
        /// <summary>
        /// Executes command logic if command is enabled
        /// </summary>
        /// <param name="parameter">command argument</param>
        void ICommand.Execute(object parameter)
        {
            // CanExecute is checked again here, so calling Execute directly on a disabled command
            // does nothing.
            if (((ICommand)this).CanExecute(parameter))
                _execute(parameter);
        }

        /// <summary>
        /// Returns 'true' if command is enabled
        /// </summary>
        /// <param name="parameter">command argument</param>
        /// <returns>'true' if command is enabled</returns>
        [System.Diagnostics.DebuggerStepThrough]
        bool ICommand.CanExecute(object parameter)
        {
            return _canExecute == null || _canExecute(parameter);
        }
        #endregion

        #region Private Members
        /// <summary>
        /// Command logic
        /// </summary>
        private readonly Action<object> _execute;

        /// <summary>
        /// Command availability
        /// </summary>
        private readonly Predicate<object> _canExecute;
        #endregion
    }
}
