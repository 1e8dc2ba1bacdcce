/*
 * Wraps a bool function and an action as an ICommand. Both ignore the command parameter.
 */
using System;
using System.Windows.Input;

namespace Welnovel.Chromatogram.Checkup.Process.UI.Helpers
{
    class RemoteCommand : ICommand
    {
        private readonly Func<bool> _canExecute;
        private readonly Action _executed;

        public RemoteCommand(Func<bool> canExecute, Action executed)
        {
            _canExecute = canExecute;
            _executed = executed;
        }

        public void Execute(object parameter)
        {
            if (_executed != null)
                _executed();
        }

        /// <summary>
        /// A command built without a function is always disabled.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            return ((_canExecute != null) && _canExecute());
        }

        /// <summary>
        /// Forwards handlers to CommandManager.RequerySuggested, so WPF asks CanExecute again
        /// whenever it re-queries commands.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }
    }
}
