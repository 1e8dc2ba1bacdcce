namespace Welnovel.Panel.Utils
{
    /// <summary>
    /// Start channels the Panel's commands address: the whole analysis block (0, every start channel)
    /// and the main start channel (1).
    /// </summary>
    public enum Processes
    {
        AnalysisBlock = 0,
        ModeScanMain = 1
    }
}
