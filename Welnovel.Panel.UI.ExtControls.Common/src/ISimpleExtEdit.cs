using Welnovel.Panel.Common;
using Welnovel.Panel.Plugin.Common;

namespace Welnovel.Panel.UI.ExtControls.Common
{
    /// <summary>
    /// Интерфейс для заполнения списка значений..
    /// Плагин может найти такие плагины с помощью <see cref="PluginSet{TPlugin,TMetadata}"/>
    /// </summary>
    public interface ISimpleExtEdit:IPluginMetadata
    {
        /// <summary>
        /// Simpler form that builds an editor from the parameter alone, with no version argument.
        /// </summary>
        object GetEditor(Param param);
    }
}
