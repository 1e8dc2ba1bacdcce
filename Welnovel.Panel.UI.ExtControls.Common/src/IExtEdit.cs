using Welnovel.Panel.Common;
using Welnovel.Panel.Plugin.Common;

namespace Welnovel.Panel.UI.ExtControls.Common
{
    /// <summary>
    /// Интерфейс для заполнения значения параметра.
    /// Плагин может найти такие плагины с помощью <see cref="PluginSet{TPlugin,TMetadata}"/>
    /// </summary>
    public interface IExtEdit:IPluginMetadata
    {
        /// <summary>
        /// Returns an editor object for the parameter. The same object is later handed back to
        /// StoreParam.
        /// </summary>
        object GetEditor(Param contextParam, string version);

        /// <summary>
        /// Writes the editor's current value into the parameter.
        /// </summary>
        void StoreParam(object editor, Param param);

        /// <summary>
        /// Text shown for the parameter's value when no editor is open.
        /// </summary>
        string GetVisualValue(Param param);
    }
}
