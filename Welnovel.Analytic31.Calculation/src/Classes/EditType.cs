/*
 * Two edit modes; Default is the zero value, so an unset field holds Default.
 */
namespace Welnovel.Analytic31.Calculation.Classes
{
    public enum EditType
    {
        Default,
        Single
    }
}
