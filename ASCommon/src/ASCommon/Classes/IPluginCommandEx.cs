using System.Windows.Media;
using Welnovel.Panel.Periphery.Common;

namespace ASCommon.Classes {
    /// <summary>
    /// Расширенный интерфейс команды плагина.
    /// </summary>
    public interface IPluginCommandEx : IPluginCommand {
        /// <summary>
        /// Является ли команда привилегированной.
        /// </summary>
        bool AdminCommand { get; }

        /// <summary>
        /// Создать иконку.
        /// </summary>
        /// <param name="text">Текст.</param>
        /// <param name="brush">Кисть фона.</param>
        void CreateIcon(string text = null, Brush brush = null);
    }
}
