using System;
using System.Windows.Input;

namespace UPSMonitor.Commands
{
    /// <summary>
    /// Command that runs the given action when the given check allows it.
    /// </summary>
    public class DelegateCommand : ICommand
    {
        private readonly Action _execute;
        private readonly Func<bool> _canExecute;

        public DelegateCommand(Action execute, Func<bool> canExecute)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public bool CanExecute(object parameter)
        {
            // With no check given, the command is always enabled.
            return _canExecute == null || _canExecute();
        }

        public void Execute(object parameter)
        {
            // The parameter is ignored.
            _execute();
        }

        public event EventHandler CanExecuteChanged
        {
            // WPF re-queries CanExecute on input and focus changes. CommandManager keeps handlers
            // only weakly, so a subscriber has to keep its handler alive.
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }
    }

    /// <summary>
    /// Command whose action and check are set as properties.
    /// </summary>
    public class SimpleDelegateCommand : ICommand
    {
        public Action CommandAction { get; set; }

        public Func<bool> CanExecuteFunc { get; set; }

        public bool CanExecute(object parameter)
        {
            return CanExecuteFunc == null || CanExecuteFunc();
        }

        public void Execute(object parameter)
        {
            // CommandAction has to be set before the command runs.
            CommandAction();
        }

        public event EventHandler CanExecuteChanged
        {
            // CommandManager.InvalidateRequerySuggested forces a re-check.
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }
    }
}
