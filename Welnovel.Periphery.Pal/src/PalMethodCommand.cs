using System;
using System.Windows.Input;

namespace Welnovel.Periphery.Pal
{
    /// <summary>
    /// Общая реализация команд по работе с методами PAL.
    /// </summary>
    public class PalMethodCommand : ICommand
    {
        /// <summary>
        /// This event is never raised here, so a bound control asks CanExecute again only when it
        /// re-queries on its own.
        /// </summary>
        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// Cоздаёт команду в соответствии с делегатом выполнения и передвёнными параметрами.
        /// </summary>
        /// <param name="execute"> Делегат выполнения. </param>
        /// <param name="canExecute"> Требуемые параметры </param>
        public PalMethodCommand(Action<object> execute, Func<object, bool> canExecute = null)
        {
            this.execute = execute;
            this.canExecute = canExecute;
        }

        /// <summary>
        /// Свойство, указывающее готовы ли переданные параметры.
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        public bool CanExecute(object parameter)
            => canExecute == null || canExecute(parameter);

        /// <summary>
        /// Выполнение делегата с переданными параметрами.
        /// </summary>
        /// <param name="parameter"></param>
        public void Execute(object parameter)
            => execute(parameter);

        #region Internal

        private Action<object> execute;
        private Func<object, bool> canExecute;

        #endregion
    }
}
