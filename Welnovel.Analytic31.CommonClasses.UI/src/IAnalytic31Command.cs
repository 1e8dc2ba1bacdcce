using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Welnovel.Analytic31.CommonClasses.UI;

namespace Welnovel.Analytic31.CommonClasses.UI
{
    /// <summary>
    /// Расширенная команда из АНАЛИТИК.
    /// </summary>
    public interface IAnalytic31Command : ICommand
    {
        /// <summary>
        /// Текст отображения.
        /// </summary>
        string Text { get; set; }
        /// <summary>
        /// Подсказка.
        /// </summary>
        string Hint { get; }
        /// <summary>
        /// Имя команды.
        /// </summary>
        string Name { get; }
        /// <summary>
        /// Иконка.
        /// </summary>
        Brush Icon { get; set; }
        /// <summary>
        /// Иконка для выключенного состояния.
        /// </summary>
        Brush DisabledIcon { get; set; }
        /// <summary>
        /// Горячие клавиши.
        /// </summary>
        KeyGesture Gesture { get; set; }
        /// <summary>
        /// Overlay - Await animation
        /// </summary>
        object Overlay { get; set; }
        /// <summary>
        /// Обновить данные.
        /// </summary>
        void Refresh();
        /// <summary>
        /// Отображать текст подписи.
        /// </summary>
        bool ShowText { get; set; }
        /// <summary>
        /// Отображать иконку.
        /// </summary>
        bool ShowIcon { get; set; }
        /// <summary>
        /// Настроить внешний вид кнопки триггера.
        /// </summary>
        /// <param name="showIcon">Отображать иконку.</param>
        /// <param name="showText">Отображать ее подпись.</param>
        /// <returns>Текущий экземпляр.</returns>
        IAnalytic31Command SetupView(bool showIcon = true, bool showText = true);

        /// <summary>
        /// Undefined is handled apart from the other command types.
        /// </summary>
        Analytic31CommandType Type { get; set; }
    }
}
