/*
 * Edit plugins build a UI object from plugin data and settings; the single form returns an
 * ISingleEdit.
 */
namespace Welnovel.Chromatogram.Model
{
    public interface IEditPlugin : IPluginMetadata
    {
        object GetUserControl(PluginData data, Extras settings);
    }

    public interface IEditPluginSingle : IEditPlugin, IPluginMetadata
    {
        ISingleEdit GetSingleUserControl(PluginData data, Extras settings);
    }
}
