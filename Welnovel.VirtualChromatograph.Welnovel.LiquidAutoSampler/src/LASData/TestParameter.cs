/*
 * Per-sensor state that LASService's SensorChangesHandler uses to derive each sensor test result.
 */
namespace Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.LASData
{
    internal class TestParameter
    {
        internal byte Parameter { get; set; }

        /// <summary>
        /// Starts counting on a change from a nonzero value; two or more gives true.
        /// </summary>
        internal int Counter { get; set; }
    }
}
