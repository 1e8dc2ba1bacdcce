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

    /// <summary>
    /// A plug-in that runs no sequence of its own: the instrument starts the analyses.
    /// </summary>
    public interface IPassivePeripheryPlugin : IPeripheryPlugin
    {
    }
}
