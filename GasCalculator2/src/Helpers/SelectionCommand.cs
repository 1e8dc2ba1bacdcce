using System;
using System.Windows.Input;

namespace GasCalculator2.Helpers
{
    /// <summary>
    /// Command bound to a text box event: hands the command parameter (the sender) to the view model's
    /// handler; always enabled.
    /// </summary>
    public class SelectionCommand : ICommand
    {
        private readonly Action<object> _execute;

        public SelectionCommand(Action<object> execute)
        {
            _execute = execute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            _execute(parameter);
        }
    }
}
