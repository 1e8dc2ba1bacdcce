/*
 * An ICommand built from an execute delegate and an optional predicate. CanExecuteChanged is tied
 * to CommandManager.RequerySuggested, so WPF requeries on its own schedule or after
 * InvalidateRequerySuggested.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;

namespace Welnovel.Account.Helpers
{
    public class Command : ICommand
    {
        readonly Action<object> _execute;
        readonly Predicate<object> _canExecute;

        event EventHandler ICommand.CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        void ICommand.Execute(object parameter)
        {
            // Checks the predicate again, so an enabled button with a stale state cannot run the
            // action.
            if (((ICommand)this).CanExecute(parameter)) _execute(parameter);
        }

        [DebuggerStepThrough]
        bool ICommand.CanExecute(object parameter)
        {
            // Without a predicate, the command can always run.
            return _canExecute == null || _canExecute(parameter);
        }

        public Command(Action<object> execute, Predicate<object> canExecute = null)
        {
            if (execute == null) throw new ArgumentNullException("execute");
            _execute = execute;
            _canExecute = canExecute;
        }
    }
}
