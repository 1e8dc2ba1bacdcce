using System.ComponentModel;
using Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.Helpers;

namespace LiquidAutosampler.Helpers
{
    /// <summary>Texts of the sequence log lines (SamplerWork.LogMessage).</summary>
    internal static class ConverterHelper
    {
        /// <summary>The localized text of an autosampler error code, or the code itself when it has none.</summary>
        public static string ErrorIdToStringConverter(int errorId)
        {
            var description = ((AsError)errorId).GetDescription();
            return (description == null ? null : Properties.Resources.ResourceManager.GetString(description)) ?? errorId.ToString();
        }

        /// <summary>The localized text of an analysis status (resource "AnalysisStatus_" + its name, as the sequence shows it).</summary>
        public static string AnalysisStatusConverter(AnalysisStatus status)
        {
            var name = TypeDescriptor.GetConverter(typeof(AnalysisStatus)).ConvertToString(status);
            return Properties.Resources.ResourceManager.GetString("AnalysisStatus_" + name) ?? name;
        }
    }
}
