using System;
using System.Windows.Media;
using System.Windows.Input;
using Welnovel.Panel.Periphery.Common;

namespace PassivePeripheryCommon
{
    /// <summary>
    /// Команда плагина
    /// </summary>
    public class PluginCommand : IPluginCommand
    {
        /// <summary>
        /// Выполнение команды
        /// </summary>
        public void Execute(object parameter)
        {
            // With no handler assigned, execution does nothing.
            if (ExecuteHandler != null)
                ExecuteHandler(parameter);
        }

        /// <summary>
        /// Возвращает true, если команда может быть выполнена
        /// </summary>
        public bool CanExecute(object parameter)
        {
            // With no handler assigned, the command is always reported as unavailable.
            return CanExecuteHandler != null && CanExecuteHandler(parameter);
        }

        /// <summary>
        /// Возникает, если изменилась доступность команды
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            // Availability is re-queried whenever WPF suggests it rather than on explicit
            // notification, so handlers must be cheap and side-effect free.
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        /// <summary>
        /// Текст
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// Подсказка
        /// </summary>
        public string Hint { get; set; }

        /// <summary>
        /// Иконка
        /// </summary>
        public Brush Icon { get; set; }

        /// <summary>
        /// Иконка недоступности команды
        /// </summary>
        public Brush DisabledIcon { get; set; }

        /// <summary>
        /// Метод проверки доступности команды
        /// </summary>
        public Predicate<object> CanExecuteHandler { private get; set; }

        /// <summary>
        /// Метод выполнения команды
        /// </summary>
        public Action<object> ExecuteHandler { private get; set; }
    }
}
