/*
 * Gives each plugin the identifier that managers register and look it up under.
 */
namespace Welnovel.Panel.Plugin.Common
{
    public interface IPluginMetadata
    {
        string Id { get; }
    }
}
