/*
 * Chromatogram types handed to MDLSettings.Init; Calc is the only value.
 */
namespace Welnovel.Analytic31.MDL
{
    public enum MDLChromatogramType
    {
        Calc
    }
}
