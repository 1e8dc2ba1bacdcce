/*
 * Declares the chromatogram kind enumeration, which has the single value Dest.
 */
namespace Welnovel.Analytic31.MSDNoise
{
    public enum MSDNoiseChromatogramType
    {
        Dest
    }
}
