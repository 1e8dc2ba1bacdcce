/*
 * Holds a fixed table of mode parameters. Each entry has a name, an allowed minimum and maximum,
 * and a regular expression for the value's text form.
 */
namespace Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.Helpers
{
    /// <summary>
    /// Параметры режимов
    /// </summary>
    public class ModeParametersInfo
    {
        /// <summary>
        /// Bounds box as Int32 for whole-number literals and as Single for EndVolume,
        /// DerivatizationVolume and SampleVolume. The whole-number patterns only cap the digit
        /// count: WashingVolume accepts 999 by pattern, so the range check must still reject it.
        /// The volume patterns allow up to three digits with one decimal, such as 975.0.
        /// </summary>
        public ParameterInfoStruct[] modeParametersInfoList =
        {
            new ParameterInfoStruct("WashingVolume", 0, 100, "^\\d{1,3}$"),
            new ParameterInfoStruct("VialANumber", 1, 120, "^\\d{1,3}$"),
            new ParameterInfoStruct("EndVolume", 0.5f, 1.5f, "^\\d{1}[\\.\\,]??\\d??$"),
            new ParameterInfoStruct("DilutionCoefficient", 1, 1000, "^\\d{1,4}$"),
            new ParameterInfoStruct("DerivatizationVolume", 0.1f, 975f, "^\\d{1,3}[\\.\\,]??\\d??$"),
            new ParameterInfoStruct("SampleVolume", 0.1f, 975f, "^\\d{1,3}[\\.\\,]??\\d??$"),
            new ParameterInfoStruct("ReagentVialNumber", 1, 4, "^\\d{1}$"),
            new ParameterInfoStruct("WashingPortBeforeDose", 0, 10, "^\\d{1,2}$"),
            new ParameterInfoStruct("SolventWashingInVialBeforeDose", 0, 10, "^\\d{1,2}$"),
            new ParameterInfoStruct("WashingInjectionPortBeforeDose", 0, 10, "^\\d{1,2}$"),
            new ParameterInfoStruct("WashingPortAfterDose", 0, 10, "^\\d{1,2}$"),
            new ParameterInfoStruct("WashingInjectionPortAfterDose", 0, 10, "^\\d{1,2}$"),
            new ParameterInfoStruct("SolventWashingInVialAfterDose", 0, 10, "^\\d{1,2}$")
        };
    }
}
