using Welnovel.Panel.Plugin.Common;

namespace Welnovel.Panel.UI.ToolbarControls
{

    /// <summary>
    /// Интерфейс для элемента Toolbar
    /// </summary>
    public interface IToolbarControl : IPluginMetadata
    {
        /// <summary>
        /// Имя элемента
        /// </summary>
        string ControlName { get; }

        /// <summary>
        /// Новый экземпляр IToolbarControl
        /// </summary>
        /// <returns>IToolbarControl object with extended types.</returns>
        IToolbarControl GetControl();

        /// <summary>
        /// Видимость элемента по умолчанию
        /// </summary>
        bool DefaultVisibility { get; }

        /// <summary>
        /// Индекс в коллекции кнопок toolbar
        /// </summary>
        int Index { get; }
    }
}
