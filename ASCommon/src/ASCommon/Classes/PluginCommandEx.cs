using System;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Media;
using Welnovel.Panel.Periphery.Common;

namespace ASCommon.Classes {
    /// <summary>
    /// Расширенный класс конкретной реализации интерфейса <see cref="IPluginCommand"/>.
    /// </summary>
    public class PluginCommandEx : PluginCommand, IPluginCommandEx {
        /// <summary>
        /// Конструктор расширенного класса конкретной реализации интерфейса <see cref="IPluginCommand"/>.
        /// </summary>
        /// <param name="text">Текст.</param>
        /// <param name="executed">Обработчик <see cref="IPluginCommand.ExecuteStatic"/>.</param>
        /// <param name="canExecute">Обработчик <see cref="IPluginCommand.CanExecuteStatic"/>.</param>
        /// <param name="hint">Всплывающая подсказка.</param>
        public PluginCommandEx([Localizable(false)] string text, Action<object> executed, Predicate<object> canExecute, string hint = null)
            : base(text, executed, canExecute, hint) {
        }

        /// <summary>
        /// Создать иконку.
        /// </summary>
        /// <param name="text">Текст.</param>
        /// <param name="brush">Кисть фона.</param>
        public void CreateIcon(string text = null, Brush brush = null) {
            // Both null and an empty string fall back to the command's own Text, so the icon
            // always shows a caption. The brush parameter is accepted but not applied to the
            // TextBlock.
            string iconText = string.IsNullOrEmpty(text) ? Text : text;

            // The icon is the command's caption drawn through a VisualBrush over a TextBlock, with
            // no image resource involved.
            var tb = new TextBlock { Text = iconText };
            Icon = new VisualBrush(tb);
        }

        /// <summary>
        /// Создать иконку.
        /// </summary>
        /// <param name="backGround">Цвет контрола.</param>
        /// <param name="foreground">Цвет текста.</param>
        public void CreateIcon(Color backGround, Color foreground = new Color()) {
            // The default Color value (all channels zero, fully transparent) stands for "not
            // given", so the text is drawn in black. A deliberately transparent black foreground
            // cannot be requested.
            var foregroundColor = foreground == new Color() ? Colors.Black : foreground;

            var tb = new TextBlock { Text = Text, Background = new SolidColorBrush(backGround), Foreground = new SolidColorBrush(foregroundColor) };
            Icon = new VisualBrush(tb);
        }
        
        /// <summary>
        /// Является ли команда привилегированной (для выполнения её должен быть включён режим "Я - бог!").
        /// </summary>
        public bool AdminCommand { get; set; }
    }
}
