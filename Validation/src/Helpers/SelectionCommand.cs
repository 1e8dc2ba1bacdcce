using System;
using System.Windows.Input;

namespace Validation.Helpers
{
    /// <summary>Command of the document's hyperlinks and menus: hands its parameter to the model's handler; always enabled.</summary>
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
