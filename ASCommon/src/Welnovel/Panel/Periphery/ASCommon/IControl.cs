using Welnovel.Panel.Periphery.Common;

namespace Welnovel.Panel.Periphery.ASCommon {
    /// <summary>
    /// Интерфейс контрола плагина.
    /// </summary>
    public interface IControl : IPluginControl {
        /// <summary>
        /// Информация о событии.
        /// </summary>
        /// <param name="ev">Событие.</param>
        void Inform(ControlEvent ev);

        /// <summary>
        /// Установить модель данных.
        /// </summary>
        /// <param name="model">Модель данных.</param>
        void SetModel<T>(ASBaseModel<T> model) where T: ASStage;

        /// <summary>
        /// Показывает, что последовательность была запущена.
        /// </summary>
        bool IsExecuted { get; set; }
        
        /// <summary>
        /// Конфиг колонки был изменён.
        /// </summary>
        void ChromConfigChanged();
    }
}
