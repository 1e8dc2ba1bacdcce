/*
 * Internal to the assembly: four explicitly numbered stage codes, 0 to 3.
 */
namespace Welnovel.Periphery.TDS2
{
    internal enum TdsStageType
    {
        WaitIdle = 0,
        SendMethod = 1,
        SamplePreparing = 2,
        Sampling = 3,
    }
}
