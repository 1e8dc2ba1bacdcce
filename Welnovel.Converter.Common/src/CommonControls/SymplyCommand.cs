using System;
using System.Windows.Input;

namespace Welnovel.Converter.Common.CommonControls
{
    /// <summary>
    /// Command made of two methods; WPF asks CanExecute again whenever it re-queries commands.
    /// </summary>
    public class SymplyCommand : ICommand
    {
        private readonly Func<object, bool> _canExecute;
        private readonly Action<object> _execute;

        public SymplyCommand(Func<object, bool> canExecute, Action<object> execute)
        {
            _canExecute = canExecute;
            _execute = execute;
        }

        public bool CanExecute(object parameter)
        {
            // A null canExecute means the command is always enabled.
            return _canExecute == null || _canExecute(parameter);
        }

        public void Execute(object parameter)
        {
            // execute is not checked, so a null one throws here.
            _execute(parameter);
        }

        public event EventHandler CanExecuteChanged
        {
            // CommandManager.RequerySuggested holds handlers weakly, so a subscriber must keep its
            // own delegate alive.
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }
    }
}
