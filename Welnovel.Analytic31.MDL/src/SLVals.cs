/*
 * Result of a limit check in Calc: not applicable, passed, or failed.
 */
namespace Welnovel.Analytic31.MDL
{
    public enum SLVals
    {
        NA,
        Pass,
        Fail
    }
}
