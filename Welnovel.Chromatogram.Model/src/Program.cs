/*
 * Lists the programs that can start a processing run; PluginData.Program holds one of them.
 */
namespace Welnovel.Chromatogram.Model
{
    public enum Program
    {
        /// <summary>
        /// Being first, this member is zero, so an unset PluginData.Program reads as Unknown.
        /// </summary>
        Unknown, // No program
        Analytic30, // v 3.0
        Analytic31, // v 3.1
        Extension31,
        OldCalculation, // v2.8, 2.5
        Analytic3,
        Analytic,
        Management,
        Consol,
        Expert,
        CalculationMiddle,
        CalculationReporter,
        Composition,
    }
}
