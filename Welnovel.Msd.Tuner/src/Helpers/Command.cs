/*
 * ICommand built from an execute delegate and an optional can-execute predicate; without the
 * predicate, the command is always enabled. CanExecuteChanged forwards to
 * CommandManager.RequerySuggested, so WPF re-asks CanExecute at its own requery points. Execute
 * checks CanExecute first, so a disabled command does nothing when invoked directly.
 */
namespace Welnovel.Msd.Tuner.Helpers
{
    using System;
    using System.Diagnostics;
    using System.Windows.Input;

    public class Command : ICommand
    {
        private readonly Action<object> _execute;
        private readonly Predicate<object> _canExecute;

        #region ICommand

        event EventHandler ICommand.CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        void ICommand.Execute(object parameter)
        {
            if (((ICommand)this).CanExecute(parameter))
                _execute(parameter);
        }

        [DebuggerStepThrough]
        bool ICommand.CanExecute(object parameter)
        {
            return _canExecute == null || _canExecute(parameter);
        }

        #endregion

        #region .ctor

        public Command(Action<object> execute, Predicate<object> canExecute = null)
        {
            if (execute == null)
                throw new ArgumentNullException("execute");
            _execute = execute;
            _canExecute = canExecute;
        }

        #endregion
    }
}
