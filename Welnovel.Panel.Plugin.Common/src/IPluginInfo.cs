/*
 * Extends plugin metadata with a display name, which sorts listed plugins.
 */
namespace Welnovel.Panel.Plugin.Common
{
    public interface IPluginInfo : IPluginMetadata
    {
        string Name { get; }
    }
}
