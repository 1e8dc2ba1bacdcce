/*
 * Holds the configuration for ASTM 7169-type distillation calculations and the default parameter
 * list used to create their settings. The constructor reads named values from the calculation's
 * parameters, falling back to defaults when a value is absent. DefaultParameters assembles the
 * full parameter set, including a locked report-section selector and an empty report-keys
 * parameter built by the private helpers. The names read in the constructor must match the
 * parameter names produced for the settings, or only the fallbacks are ever used.
 */
using System.Collections.Generic;
using Welnovel.Analytic31.Combine.Base;
using Welnovel.Analytic31.Combine.Properties;
using Welnovel.Reference;

namespace Welnovel.Analytic31.Combine.Calculations
{
    public class Astm7169_18Config : DistillationConfigBase
    {
        /// <summary>
        /// Parameter name under which ParamReportKeys stores the report keys.
        /// </summary>
        public const string PassportKeys = "Astm7169Keys";
        /// <summary>
        /// Read once in the constructor; the fallback comes from resources.
        /// </summary>
        public string NormDetectorId
        {
            get;
        }
        /// <summary>
        /// Settable, unlike most options, so callers can change it after construction.
        /// </summary>
        public bool CalculateStandardResidue
        {
            get;
            set;
        }
        public bool ConnectWithDha
        {
            get;
            set;
        }
        /// <summary>
        /// Defaults to 151 when the parameter is missing.
        /// </summary>
        public double ConnectWithDhaTemperature
        {
            get;
        }
        /// <summary>
        /// Lets code that shares this config tell whether the calculation is a 7169 one.
        /// </summary>
        public bool IsAstm7169
        {
            get;
        }
        public Astm7169_18Config(CombineSettings combineSettings, string id, string calcName) : base(combineSettings, id, calcName)
        {
            // This is a case-sensitive substring test on the calculation name.
            IsAstm7169 = calcName.Contains("7169");
            // The key "DistillationNormDetector" matches the name passed to
            // ParamNormalizationDetectorId in DefaultParameters.
            NormDetectorId = DistillationDefaultParameters.GetValueOrDefault<string>(CalculationSettings.Parameters, "DistillationNormDetector", Resources.DistillationNormDetectorDefault);
            ConnectWithDha = DistillationDefaultParameters.GetValueOrDefault<bool>(CalculationSettings.Parameters, "Astm7169ConnectWithDha", false);
            ConnectWithDhaTemperature = DistillationDefaultParameters.GetValueOrDefault<double>(CalculationSettings.Parameters, "Astm7169ConnectWithDhaTemperature", 151);
            CalculateStandardResidue = DistillationDefaultParameters.GetValueOrDefault<bool>(CalculationSettings.Parameters, "DistillationCalcStandardResidue", false);
        }

        /// <summary>
        /// The array order is the order of parameters in the settings collection that
        /// Astm7169_23.DefaultSettings wraps in an ObservableCollection.
        /// </summary>
        internal static IEnumerable<Parameter> DefaultParameters()
        {
            return new[]
            {
                DistillationDefaultParameters.ParamCommonReference(),
                DistillationDefaultParameters.ParamNormalizationDetectorId("DistillationNormDetector"),
                DistillationDefaultParameters.ParamNormPercent(),
                DistillationDefaultParameters.ParamQfWindowBegin(),
                DistillationDefaultParameters.ParamQfWindowEnd(),
                DistillationDefaultParameters.ParamQfCoefficient(),
                DistillationDefaultParameters.ParamStandardChromatograms(),

                DistillationDefaultParameters.ParamCalculateStandardResidue(),
                DistillationDefaultParameters.ParamConnectWithDha(),
                DistillationDefaultParameters.ParamConnectWithDhaTemperature(),
                DistillationDefaultParameters.ParamBoilingTemperatureStep(),
                DistillationDefaultParameters.ParamFractionsFromXlsx(),
                DistillationDefaultParameters.ParamDistillationStepOffPercent(), DistillationDefaultParameters.ParamTemperatureStep(),
                DistillationDefaultParameters.ParamPointsFromXlsx(),
                DistillationDefaultParameters.ParamComponentFractionSortingMode(),
                DistillationDefaultParameters.ParamCtfFirstFractionBeginTemperature(),
                DistillationDefaultParameters.ParamCtfFirstFractionEndTemperature(),

                DistillationDefaultParameters.ParamGroupIntoCPlus(),
                DistillationDefaultParameters.ParamCPlusGroupStartingFrom(),

                DistillationDefaultParameters.ParamDistillationByComponentBegin(),
                DistillationDefaultParameters.ParamDistillationByComponentEnd(),

                DistillationDefaultParameters.ParamRoundFormat(),
                DistillationDefaultParameters.ParamChartHeight(),

                ParamReportSectionsSelector(),
                DistillationDefaultParameters.ParamCommonNewPdfPage(),
                ParamReportKeys()
            };
        }
        
        /// <summary>
        /// The section ids in Values are the names that report builders test with
        /// IsIncludeSubSection, as Astm7213_15 does for "CommonSettings" and
        /// "DistillationReportSections_StandardControl". The default value selects every section,
        /// and IsLock marks the parameter as locked.
        /// </summary>
        static Parameter ParamReportSectionsSelector()
        {
            return new Parameter
            {
                Name = "CommonReportSections",
                Value = "CommonReportShowAll",
                Values = new List<string> {
                    "CommonSettings",
                    "CommonChromatograms",

                    "Astm5307CalculationData",
                    
                    "DistillationChartTemperatureFromTime",
                    "DistillationReportSections_StandardControl",
                    "DistillationChartDistOffPercent2Temperature",
                    
                    "DistillationFractionalCompositionByDistillatePercentage",
                    "DistillationFractionalCompositionByDistillationTemperature",
                    "DistillationCustomCompositionFractionsByTemperatureShort",
                    "DistillationCompositionFractions",
                    "DistillationCustomCompositionFractions",
                    "DistillationCompositionComponentsFractions",
                    "DistillationCompositionGroupLight",
                    "DistillationCompositionGroupHeavy",

                    "DistillationCompositionComponents",
                    "DistillationGroupProfiles",

                    "DistillationDistillateByComponent",

                    "CommonRepeatability",
                    "DistillationChartRepeatability",
                    "DistillationPeaks",
                    "DistillationReportSlices"
                },
                Action = ActionId.Show,
                IsLock = true,
            };
        }

        /// <summary>
        /// Starts with an empty Astm7169Keys value stored under PassportKeys.
        /// </summary>
        static Parameter ParamReportKeys()
        {
            return new Parameter()
            {
                Name = PassportKeys,
                Value = Astm7169Keys.Empty,
            };
        }
    }
}
