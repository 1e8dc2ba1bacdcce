/*
 * Builds the settings for the EN 15199-2:2020 distillation calculation. The constructor reads the
 * normalization detector id and the standard-residue flag from the supplied calculation
 * parameters, each with a fallback value. The static DefaultParameters method returns the full
 * parameter list for this calculation. Most entries come from DistillationDefaultParameters; the
 * report-section selector and the report-keys parameter are built locally.
 */
using Welnovel.Analytic31.Combine.Base;
using Welnovel.Analytic31.Combine.Properties;
using Welnovel.Chromatogram.Model.Helpers;
using System.Collections.Generic;

namespace Welnovel.Analytic31.Combine.Calculations
{
    /// <summary>
    /// Adds two settings to the base distillation configuration. Both are resolved once in the
    /// constructor from CalculationSettings.Parameters.
    /// </summary>
    internal class En15199_2_2020Config : DistillationConfigBase
    {
        public string NormDetectorId { get; }
        public bool CalculateStandardResidue { get; set; }

        /// <summary>
        /// Used as the Name of the parameter built in ParamReportKeys, so other code can find that
        /// parameter through this constant.
        /// </summary>
        public const string PassportKeys = "Astm7169Keys";

        public En15199_2_2020Config(CombineSettings combineSettings, string id, string calcName)
            : base(combineSettings, id, calcName)
        {
            // The key here must match the name passed to ParamNormalizationDetectorId in
            // DefaultParameters, or the lookup will not see the configured detector.
            // Resources.DistillationNormDetectorDefault is supplied as the fallback value.
            NormDetectorId = DistillationDefaultParameters.GetValueOrDefault(CalculationSettings.Parameters,
                "DistillationNormDetector", Resources.DistillationNormDetectorDefault);
            // The fallback is false, so standard residue is calculated only when the parameter is
            // set to true.
            CalculateStandardResidue = DistillationDefaultParameters.GetValueOrDefault(CalculationSettings.Parameters,
                "DistillationCalcStandardResidue", false);
        }

        /// <summary>
        /// Only two entries come from this class; every other entry comes from
        /// DistillationDefaultParameters. The array order is the order in which the parameters are
        /// returned.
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
                
                DistillationDefaultParameters.ParamBoilingTemperatureStep(),
                DistillationDefaultParameters.ParamFractionsFromXlsx(),
                DistillationDefaultParameters.ParamDistillationStepOffPercent(),
                DistillationDefaultParameters.ParamTemperatureStep(),
                DistillationDefaultParameters.ParamPointsFromXlsx(),

                //distillation by components
                DistillationDefaultParameters.ParamComponentFractionSortingMode(),
                DistillationDefaultParameters.ParamCtfFirstFractionBeginTemperature(),
                DistillationDefaultParameters.ParamCtfFirstFractionEndTemperature(),

                //distillation by carbon
                DistillationDefaultParameters.ParamGroupIntoCPlus(),
                DistillationDefaultParameters.ParamCPlusGroupStartingFrom(),

                DistillationDefaultParameters.ParamDistillationByComponentBegin(),
                DistillationDefaultParameters.ParamDistillationByComponentEnd(),
                
                DistillationDefaultParameters.ParamRoundFormat(),
                DistillationDefaultParameters.ParamChartHeight(),
                
                ParamReportSectionsSelector(),
                DistillationDefaultParameters.ParamCommonNewPdfPage(),                
                ParamReportKeys(),
            };
        }

        /// <summary>
        /// Value preselects "CommonReportShowAll", and Values lists the section keys that can be
        /// chosen. The Action is HideElements and IsLock is set.
        /// </summary>
        static Parameter ParamReportSectionsSelector()
        {
            return new Parameter
            {
                Name = "CommonReportSections",
                Value = "CommonReportShowAll",
                Values = new List<string>
                {
                    "CommonSettings",
                    "CommonChromatograms",
                    "Astm5307CalculationData",
                    "DistillationReportSections_StandardControl",

                    "DistillationChartDistOffPercent2Temperature",
                    "DistillationChartTemperatureFromTime",
                    "DistillationFractionalCompositionByDistillatePercentage",
                    "DistillationFractionalCompositionByDistillationTemperature",

                    "DistillationCustomCompositionFractionsByTemperatureShort",

                    "DistillationCompositionFractions",
                    "DistillationCustomCompositionFractions",
                    "DistillationCompositionComponentsFractions",
                    "DistillationCompositionGroup",
                    "DistillationCompositionComponents",

                    "DistillationGroupProfiles",
                    "DistillationDistillateByComponent",

                    "CommonRepeatability",
                    "DistillationChartRepeatability",
                    "DistillationPeaks",
                    "DistillationReportSlices"
                },
                Action = ActionId.HideElements,
                IsLock = true
            };
        }

        /// <summary>
        /// The parameter is named by PassportKeys and its initial value is Astm7169Keys.Empty.
        /// </summary>
        static Parameter ParamReportKeys()
        {
            return new Parameter
            {
                Name = PassportKeys,
                Value = Astm7169Keys.Empty
            };
        }
    }
}
