/*
 * Two process modes; Default is the zero value, so new fields start as Default.
 */
namespace Welnovel.Analytic31.Calculation.Classes
{
    public enum ProcessType
    {
        Default,
        Init
    }
}
