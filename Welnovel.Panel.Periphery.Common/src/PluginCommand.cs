/*
 * Wraps a pair of delegates as a command with display text, hint and icons. Execute does nothing
 * and CanExecute returns false when the matching handler is absent. CanExecuteChanged hooks
 * straight onto WPF's CommandManager.RequerySuggested, so availability is re-queried whenever WPF
 * requeries rather than on a signal from this object.
 */
using System;
using System.Windows.Input;
using System.Windows.Media;

namespace Welnovel.Panel.Periphery.Common
{
    public class PluginCommand : IPluginCommand
    {
        public PluginCommand(string text, Action<object> executed, Predicate<object> canExecute, string hint = null)
        {
            Text = text;
            Hint = hint;
            ExecuteHandler = executed;
            CanExecuteHandler = canExecute;
        }

        public void Execute(object parameter)
        {
            if (ExecuteHandler != null)
                ExecuteHandler(parameter);
        }

        public bool CanExecute(object parameter)
        {
            return CanExecuteHandler != null && CanExecuteHandler(parameter);
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        /// <summary>
        /// Handlers are write-only from outside and may be swapped after construction; the new one
        /// is used on the next call.
        /// </summary>
        public Predicate<object> CanExecuteHandler { private get; set; }
        public Action<object> ExecuteHandler { private get; set; }
        public string Text { get; private set; }
        public string Hint { get; set; }
        public Brush Icon { get; set; }
        public Brush DisabledIcon { get; set; }
    }
}
