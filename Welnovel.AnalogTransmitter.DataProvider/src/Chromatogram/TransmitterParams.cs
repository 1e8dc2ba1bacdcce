/*
 * Static read-only access to command-line options: whether the anl option is present, and the
 * values of the project and chromatogram options.
 */
using Welnovel.AnalogTransmitter.DataProvider.Helpers;

namespace Welnovel.AnalogTransmitter.DataProvider.Chromatogram
{
    internal static class TransmitterParams
    {
        private static readonly CommandLineHelper Helper = new CommandLineHelper();

        /// <summary>
        /// True for any non-empty value of the anl option.
        /// </summary>
        public static bool IsAnalysisStart => !string.IsNullOrEmpty(Helper["anl"]);
        public static string Project => Helper["project"];
        public static string Chromatogram => Helper["chromatogram"];
    }
}
