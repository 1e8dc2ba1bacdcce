/*
 * Numeric stage codes. The values skip 0, 1, 6, 8 and 9, so casting those numbers yields unnamed
 * enum values.
 */
using Welnovel.Analytic31.CommonClasses;

namespace Welnovel.Periphery.AS3D
{
    /// <summary>
    /// Состояния прибора.
    /// </summary>
    public enum AS3DState
    {
        SolventWashing = 2,
        SampleWashing = 3,
        Sampling = 4,
        Injection = 5,
        CycleComplite = 7,
        StartTimer = 10,
        StopTimer = 11
    }
}
