/*
 * Reads the calibration options for one named calculation from the combine settings into typed
 * properties. Three XML strings are deserialized into control and convergence objects, each in its
 * own try block, so a string that fails to deserialize leaves only that property null while the
 * rest still load. The control flag is derived from the deserialized control object, so it must be
 * set after those steps, and the display flags and rounding formats are read last, each with its
 * own fallback value.
 */
using Welnovel.Analytic31.Combine.Base;
using Welnovel.Reference.Helpers;

namespace Welnovel.Analytic31.Combine.Calculations
{
    public class CalibrationSettings
    {
        public CalibrationControlParams RsdR2ControlParams { get; set; } 
        public ConvergenceDocument AccuracyParams { get; set; }
        public ConvergenceDocument RsdR2LevelParams { get; set; }

        public bool IsShowChart { get; set; }
        public bool IsShowDate { get; set; }

        public bool IsNeedControl { get; set; }

        public string RoundAmount { get; set; }
        public string RoundArea { get; set; }
        public string RoundAccuracy { get; set; }

     

        public CalibrationSettings(CombineSettings settings, string calcName)
        {
            string controlStr =      settings.Calculations.GetValue<string>(calcName, "MainCalibrationControlRsdR2", "notset");
            string accuracyStr =     settings.Calculations.GetValue<string>(calcName, "MainCalibrationControlAccuracy", "notset");
            string rsdByLevelsStr =  settings.Calculations.GetValue<string>(calcName, "MainCalibrationRsdByLevelsSettingsFile", "notset");
            try
            {
                RsdR2ControlParams = Serializer.DeserializeFromXml<CalibrationControlParams>(controlStr);
            } catch { }
            try
            {
                AccuracyParams = Serializer.DeserializeFromXml<ConvergenceDocument>(accuracyStr);
            } catch { }
            try
            {
                RsdR2LevelParams = Serializer.DeserializeFromXml<ConvergenceDocument>(rsdByLevelsStr);
            } catch { }

            IsShowChart =           settings.Calculations.GetValue<bool>(calcName, "MainCalibrationShowChart", true);
            IsShowDate =            settings.Calculations.GetValue<bool>(calcName, "MainCalibrationDisplayDate", true);
            // True only when the control parameters deserialized and hold at least one peak; a
            // null object or null list makes the lifted comparison false, so a failed parse above
            // turns control off.
            IsNeedControl = RsdR2ControlParams?.CalibrationControlPeaks?.Count > 0;
            // All three rounding values fall back to "F3", the standard numeric format for three
            // decimals, e.g. 1.23456 shown as 1.235.
            RoundAmount =           settings.Calculations.GetValue<string>(calcName, "MainCalibrationRoundAmount",    "F3");
            RoundArea =             settings.Calculations.GetValue<string>(calcName, "MainCalibrationRoundArea",      "F3");
            RoundAccuracy =         settings.Calculations.GetValue<string>(calcName, "MainCalibrationRoundAccuracy",  "F3");
        }
    }

}
