/*
 * Two extrapolation modes: Line at 0, which is the default value, and Const at 1.
 */
namespace Welnovel.Msd.Communication.Helpers
{
    public enum Extrapolation
    {
        Line = 0,
        Const,
    }
}
