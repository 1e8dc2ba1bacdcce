/*
 * Selects one of three peak-finding modes: Process, Fast or Classic.
 */
namespace Welnovel.Analytic31.CommonClasses
{
    public enum OnlinePeakFindType
    {
        Process,
        Fast,
        Classic
    }
}
