/*
 * Passive plug-in that also supplies a mode-part string.
 */
namespace Welnovel.Panel.Periphery.Common
{
    public interface ITotallyPassivePeripheryPlugin : IPassivePeripheryPlugin
    {
        string GetModePart();
    }
}
