/*
 * Builds the settings object for a distillation-based composition calculation. A static list
 * describes the parameters the calculation exposes, and the constructor reads each value back from
 * the base's CalculationSettings.Parameters through
 * DistillationDefaultParameters.GetValueOrDefault, using a fixed literal when a setting is absent.
 * Temperatures stored as enums are mapped to degrees by their names, and the calculation type
 * decides which K1 and Mr methods are used. Almost every value is get-only and fixed at
 * construction; GasFactor stays publicly writable so a later step can replace the working value.
 */
using System.Collections.Generic;
using Welnovel.Analytic31.Combine.Properties;
using Welnovel.Analytic31.Combine.Base;
using Welnovel.Reference;

namespace Welnovel.Analytic31.Combine.Calculations
{
    /// <summary>
    /// One instance serves as the config for the repeatability, distillation, composition and
    /// average composition calculators through the four interfaces it implements.
    /// </summary>
    public class Gost57851_1_2017_Config : DistillationConfigBase,
        IRepeatabilityDistillationConfig, IDistillationCalculationConfig,
        ICompositionCalculatorConfig, IAverageCompositionCalculatorConfig
    {
        /// <summary>
        /// Lists the report sections that can be chosen; the default Value is CommonReportShowAll,
        /// IsLock is set to true and the Action is SetCommonReportSections.
        /// </summary>
        private static Parameter ParamReportSectionsSelector()
        {
            return new Parameter
            {
                Name = "CommonReportSections",
                Value = "CommonReportShowAll",
                Values = new List<string>
                {
                    "CommonSettings",
                    "CommonChromatograms",
                    "CommonRepeatability",
                    "DistillationComposition",
                    "DistillationReportSections_GS_PhysicalCharacteristicsShort"
                },
                Action = ActionId.SetCommonReportSections,
                IsLock = true
            };
        }

        /// <summary>
        /// Returns a new array in the order shown on each call; the report-section selector is the
        /// only entry built in this class, and the rest come from the shared distillation defaults.
        /// </summary>
        internal static IEnumerable<Parameter> DefaultParameters()
        {
            return new[]
            {
                DistillationDefaultParameters.ParamCommonReference(),
                DistillationDefaultParameters.ParamNormalizationDetectorId("DistillationNormDetector"),
                DistillationDefaultParameters.ParamCombustionTemperature(),
                DistillationDefaultParameters.ParamMeteringTemperature(),
                DistillationDefaultParameters.ParamStandardPressure(),
                DistillationDefaultParameters.ParamMethaneType(),
                DistillationDefaultParameters.ParamMethanolType(),
                DistillationDefaultParameters.ParamRepeatableCalculationType(),
                DistillationDefaultParameters.ParamGroupIntoCPlus(),
                DistillationDefaultParameters.ParamCPlusGroupStartingFrom(),
                DistillationDefaultParameters.ParamBoilingTemperatureStep(),
                DistillationDefaultParameters.ParamDistillationStepOffPercent(),
                DistillationDefaultParameters.ParamCtfFirstFractionBeginTemperature(),
                DistillationDefaultParameters.ParamCtfFirstFractionEndTemperature(),
                DistillationDefaultParameters.ParamComponentFractionSortingMode(),
                DistillationDefaultParameters.ParamFormulaCorrection(),
                DistillationDefaultParameters.ParamRoundFormat(),
                DistillationDefaultParameters.ParamShowError(),
                ParamReportSectionsSelector(),
                DistillationDefaultParameters.ParamCommonNewPdfPage(),
            };
        }

        /// <summary>
        /// Reads every setting from CalculationSettings.Parameters and falls back to the literal
        /// default when a setting is missing.
        /// </summary>
        public Gost57851_1_2017_Config(CombineSettings combineSettings, string id, string calcName)
            : base(combineSettings, id, calcName)
        {
            // Sets inherited switches that this calculation relies on.
            IsUseNameAsGroup = true;

            // The key read here is the same string passed to ParamNormalizationDetectorId in
            // DefaultParameters; with no stored value the DistillationNormDetectorDefault resource
            // string is used.
            DgNormDetectorId = DistillationDefaultParameters.GetValueOrDefault<string>(CalculationSettings.Parameters,
                "DistillationNormDetector", Resources.DistillationNormDetectorDefault);

            CalculateGdGasFactor = DistillationDefaultParameters.GetValueOrDefault<bool>(CalculationSettings.Parameters,
                "DistillationCalculateGasFactor", false);
            // Falls back to 0.2 when DistillationGasFactor is missing, while CalculateGdGasFactor
            // falls back to false.
            GdGasFactor = DistillationDefaultParameters.GetValueOrDefault<double>(CalculationSettings.Parameters,
                "DistillationGasFactor", 0.2);
            // A missing DistillationDgVolume gives 0, which then also becomes the starting working
            // UgcVolume.
            UgcVolumeSettings = DistillationDefaultParameters.GetValueOrDefault<double>(CalculationSettings.Parameters,
                "DistillationDgVolume", 0);
            // The enum is read, turned into its name and passed to GetTemperature; with no stored
            // setting, C25 gives 25 degrees.
            CombustionTemperature = GetTemperature(DistillationDefaultParameters
                .GetValueOrDefault<Gost31369CombustionTemperature>(CalculationSettings.Parameters,
                    "CommonCombustionTemperature", Gost31369CombustionTemperature.C25).ToString());
            // With no stored setting, C20 gives 20 degrees by the same mapping.
            MeteringTemperature = GetTemperature(DistillationDefaultParameters
                .GetValueOrDefault<Gost31369MeasurementTemperature>(CalculationSettings.Parameters,
                    "Gost31369MeasurementTemperature", Gost31369MeasurementTemperature.C20).ToString());
            // The default 101.325 is the standard atmosphere expressed in kilopascals.
            StandardPressure = DistillationDefaultParameters.GetValueOrDefault<double>(CalculationSettings.Parameters,
                "Gost31369StandardPressure", 101.325);
            // Defaults are ByAnalysis for methane and Direct for methanol.
            MethaneType = DistillationDefaultParameters.GetValueOrDefault<DistillationMethane>(
                CalculationSettings.Parameters, "DistillationMethane", DistillationMethane.ByAnalysis);
            MethanolType = DistillationDefaultParameters.GetValueOrDefault<DistillationMethanol>(
                CalculationSettings.Parameters, "DistillationMethanol", DistillationMethanol.Direct);

            ShowAbsoluteErrors =
                DistillationDefaultParameters.GetValueOrDefault<bool>(CalculationSettings.Parameters,
                    "Distillation_Composition_ShowAbsoluteErrors", true);
            // ByGroups is used when no type is stored, so the switch at the end of the constructor
            // takes the ByGroups branch by default.
            CalculationType = DistillationDefaultParameters.GetValueOrDefault<CompositionCalculationType>(
                CalculationSettings.Parameters, "DistillationCalculate", CompositionCalculationType.ByGroups);
            // Must be assigned, together with CalculationType, before NeedCPlusGroup, because
            // DgNeedCPlusGroup reads both get-only properties.
            DgGroupIntoCPlus = DistillationDefaultParameters.GetValueOrDefault<bool>(CalculationSettings.Parameters,
                "DistillationGroupIntoCPlus", false);
            // Evaluated once here. C+ grouping applies only when it is requested and the
            // calculation runs by groups.
            NeedCPlusGroup = DgNeedCPlusGroup;
            DgCPlusGroupStartingFrom = DistillationDefaultParameters.GetValueOrDefault<int>(
                CalculationSettings.Parameters, "DistillationGroupIntoCPlusStartingFrom", 36);
            // The configured start, 36 when nothing is stored, is copied into the inherited
            // GroupIntoCPlusStartFrom.
            GroupIntoCPlusStartFrom = DgCPlusGroupStartingFrom;
            // These two are fixed instead of read from settings, so stored parameters cannot
            // change the response factor or the calibration units.
            ResponseFactor = DistillationResponseFactor.Absolute;
            CalibrationUnits = DistillationCalibrationUnits.Molar;

            // Copies the settings value into the mutable working value. GasFactor may later be
            // changed through its public setter, while GdGasFactor keeps the configured value.
            GasFactor = GdGasFactor;
            // UgcVolume has a private setter, so after this copy only this class could change it.
            UgcVolume = UgcVolumeSettings;

            // Normalization channel checking is switched off, and no outside code can turn it back
            // on because the setter is private.
            CheckNormChannel = false;
            // Picks the K1 and Mr methods from the calculation type. Any type other than the two
            // handled ones makes construction fail.
            switch (CalculationType)
            {
                // ByComponentTemperatureFractions uses ByFractions for both K1 and Mr.
                case CompositionCalculationType.ByComponentTemperatureFractions:
                    CalculateMr = CalculateK1 = DistillationCalculationType.ByFractions;
                    break;
                // ByGroups uses ByGroups for K1 but ByGroupsByParaffin for Mr.
                case CompositionCalculationType.ByGroups:
                    CalculateK1 = DistillationCalculationType.ByGroups;
                    CalculateMr = DistillationCalculationType.ByGroupsByParaffin;
                    break;
                default:
                    // Thrown for an unsupported CompositionCalculationType read from the settings.
                    throw new System.ArgumentOutOfRangeException();
            }
        }

        public string DgNormDetectorId { get; }

        public CompositionCalculationType CalculationType { get; }
        public bool CalculateGdGasFactor { get; }
        public double GdGasFactor { get; }
        public double GasFactor { get; set; }
        public double UgcVolumeSettings { get; }
        public double UgcVolume { get; private set; }
        public double CombustionTemperature { get; }
        public double MeteringTemperature { get; }
        public double StandardPressure { get; }
        public DistillationMethane MethaneType { get; }
        public DistillationMethanol MethanolType { get; }
        public bool NeedCPlusGroup { get; private set; }
        public bool DgGroupIntoCPlus { get; }
        public int DgCPlusGroupStartingFrom { get; }
        /// <summary>
        /// Computed on every read. For example, DgGroupIntoCPlus true with CalculationType
        /// ByComponentTemperatureFractions gives false, which leaves NeedCPlusGroup false.
        /// </summary>
        public bool DgNeedCPlusGroup => DgGroupIntoCPlus && CalculationType == CompositionCalculationType.ByGroups;
        public bool ShowAbsoluteErrors { get; }
        public bool CheckNormChannel { get; private set; }
        /// <summary>
        /// Never assigned in this class, so it stays false unless the base sets it.
        /// </summary>
        public bool UgcNeedCPlusGroup { get; }
        /// <summary>
        /// A get-only auto-property that nothing assigns, so it always reads 0.
        /// </summary>
        public int UgcCPlusGroupStartingFrom { get; }

        /// <summary>
        /// Converts a temperature enum name to degrees Celsius. F60 is taken as 15.55. An unknown
        /// id yields 0, the same as C0.
        /// </summary>
        private static double GetTemperature(string temperatureId)
        {
            // Matches the exact enum name as a case-sensitive string. For example, C15 returns 15
            // and F60 returns 15.55.
            switch (temperatureId)
            {
                case "C0":
                    return 0;
                case "C15":
                    return 15;
                case "F60":
                    return 15.55;
                case "C20":
                    return 20;
                case "C25":
                    return 25;
            }
            return 0;
        }
    }
}
