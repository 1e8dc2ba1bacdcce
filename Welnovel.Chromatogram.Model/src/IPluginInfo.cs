/*
 * Descriptive plugin metadata: ordering, PluginUse flags, name, icon, group and description.
 */
namespace Welnovel.Chromatogram.Model
{
    public interface IPluginInfo : IPluginMetadata
    {
        int Order { get; }
        PluginUse Use { get; }
        string Name { get; }
        string Icon { get; }
        string Group { get; }
        string Description { get; }
    }
}
