/*
 * An ICommand built from delegates. Execute and CanExecute pass the command itself and the
 * parameter to the supplied callbacks. A missing executed callback makes Execute do nothing, and a
 * missing canExecute makes the command always enabled. Text carries a caption.
 */
using System;
using System.Windows.Input;

namespace Welnovel.Panel.UI.Helpers
{
    public class SimpleCommand : ICommand
    {
        private readonly Func<ICommand, object, bool> _canExecute;
		private readonly bool _isPassive;
        private readonly Action<ICommand, object> _executed;

        public SimpleCommand(string text, Action<ICommand, object> executed, Func<ICommand, object, bool> canExecute = null, bool isPassive = false)
        {
            _canExecute = canExecute;
            _isPassive = isPassive;
            _executed = executed;

            Text = text;
        }

        public void Execute(object parameter)
        {
            if (_executed != null) _executed(this, parameter);
        }

        public bool CanExecute(object parameter)
        {
            bool result = true;

            if (_canExecute != null)
            {
                result = _canExecute(this, parameter);
            }

            return result;
        }

        /// <summary>
        /// Handlers attach to CommandManager.RequerySuggested, so WPF re-checks CanExecute whenever
        /// it suggests a requery. A passive command drops every subscription, so its enabled state
        /// is never re-queried through this event.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add
            {
                if (_isPassive) return;
                CommandManager.RequerySuggested += value;
            }
            remove
            {
                if (_isPassive) return;
                CommandManager.RequerySuggested -= value;
            }
        }

        public string Text { get; set; }
    }
}
