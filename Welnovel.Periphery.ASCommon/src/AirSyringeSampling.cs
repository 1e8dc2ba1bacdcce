using Welnovel.PeripheryPlugin.Common;

namespace Welnovel.Periphery.ASCommon
{
    /// <summary>
    /// Этап револьверный воздушный шприц
    /// </summary>
    public class AirSyringeSampling : SamplingBase
    {
    }
}
