/*
 * Adapts a pair of delegates to the WPF ICommand interface, so a predicate and an action can be
 * bound as a command.
 */
namespace Welnovel.Chromatogram.DriftCompensation.Process.UI.Helpers
{
    using System;
    using System.Windows.Input;

    internal class RemoteCommand : System.Windows.Input.ICommand
    {
        private readonly Func<bool> _canExecute;
        private readonly Action _executed;

        public RemoteCommand(Func<bool> canExecute, Action executed)
        {
            this._canExecute = canExecute;
            this._executed = executed;
        }

        public void Execute(object parameter)
        {
            if (this._executed == null)
            {
                return;
            }

            this._executed();
        }

        public bool CanExecute(object parameter)
        {
            // A missing predicate disables the command, while a missing action makes Execute do
            // nothing.
            return this._canExecute != null && this._canExecute();
        }

        /// <summary>
        /// Handlers are forwarded to CommandManager.RequerySuggested, so WPF re-checks CanExecute
        /// on its own requery triggers and this class never raises the event itself.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add
            {
                CommandManager.RequerySuggested += value;
            }

            remove
            {
                CommandManager.RequerySuggested -= value;
            }
        }
    }
}
