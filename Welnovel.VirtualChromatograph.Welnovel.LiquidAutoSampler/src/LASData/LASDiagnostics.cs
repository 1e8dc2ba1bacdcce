namespace Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.LASData
{
    /// <summary>
    /// Диагностика автосемплера: кадр <see cref="AutoSamplerStartDiagnostics"/>
    /// </summary>
    public class LASDiagnostics : AutoSamplerStartDiagnostics
    {
    }
}
