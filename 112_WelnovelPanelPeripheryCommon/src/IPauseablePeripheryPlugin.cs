namespace Welnovel.Panel.Periphery.Common
{
    /// <summary>
    /// A plug-in whose running sequence can be suspended and continued.
    /// </summary>
    public interface IPauseablePeripheryPlugin : IPeripheryPlugin
    {
        void Pause();
        void Resume();
    }
}
