/*
 * Reads saved settings for a distillation calculation and falls back to defaults for missing keys.
 * The constructor fills read-only per-composition values (Dg, Dc, Ugc) once and picks the Mr and
 * K1 methods from CalculationType. SwitchComposition then copies either the gas or the liquid
 * values into the base ResponseFactor and CalibrationUnits and into GasFactor, UgcVolume and
 * CheckNormChannel. DefineCPlusGroup does the same for the base GroupIntoCPlusStartFrom and for
 * NeedCPlusGroup. Because both calls write one shared set of values, whatever ran last decides
 * what the next stage sees.
 */
using System;
using System.Collections.Generic;
using Welnovel.Chromatogram.Quantitation.Process;

using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.DataProcess;
using Welnovel.Analytic31.Combine.Base;
using Welnovel.Analytic31.Combine.Properties;
using Welnovel.Chromatogram.Manager;

namespace Welnovel.Analytic31.Combine.Calculations
{
    /// <summary>
    /// Settings for the three compositions: degassing gas (Dg), degassed condensate (Dc) and
    /// unstable condensate (Ugc). Call SwitchComposition and DefineCPlusGroup before each part of
    /// the calculation, because they overwrite shared base state.
    /// </summary>
    public class StoRaldeza55A_Config: DistillationConfigBase, IRepeatabilityDistillationConfig, IDistillationCalculationConfig, ICompositionCalculatorConfig, IAverageCompositionCalculatorConfig
    {
        /// <summary>
        /// This is also the parameter name under which the report keys are stored, so renaming it
        /// breaks saved settings.
        /// </summary>
        public const string PassportKeys = "Gost57851Keys";
        /// <summary>
        /// DefaultParameters creates a parameter under each of these two keys, and the constructor
        /// reads the same keys, so the two lists must keep the same strings or saved values will
        /// fall back to defaults.
        /// </summary>
        private const string StoRaldeza55ADgNormDetectorIdKey = "DistillationDegassingGasNormDetector";
        private const string StoRaldeza55ADcNormDetectorIdKey = "DistillationDegassedCondensateNormDetector";
        /// <summary>
        /// These calibration keys exist only for Dc. The gas branch of SwitchComposition ignores
        /// them and always uses Absolute response with Molar units.
        /// </summary>
        private const string StoRaldeza55ADcCalibrationCoefficientsKey = "DistillationResponseFactorDc";
        private const string StoRaldeza55ADcCalibrationCoefficientsDimensionKey = "DistillationCalibrationUnitsDc";
        /// <summary>
        /// The section list is locked, and by default every section is shown.
        /// </summary>
        private static Parameter ParamReportSectionsSelector()
        {
            // Value holds the show-all choice, while Values lists the ten individual section ids
            // that can be picked instead.
            return new Parameter
            {
                Name = "CommonReportSections",
                Value = "CommonReportShowAll",
                Values = new List<string>
                {
                    "CommonSettings",
                    "CommonChromatograms",
                    "DistillationReportSections_GasFactorCalculation",
                    "DistillationReportSections_DegassingGasRepeatability",
                    "DistillationReportSections_DegassingGasComposition",
                    "DistillationReportSections_PhysicalCharacteristicsShort",
                    "DistillationReportSections_DegassedCondensateRepeatability",
                    "DistillationReportSections_DegassedCondensateComposition",
                    "DistillationReportSections_UnstableGasCondensateComposition",
                    "DistillationReportSections_UnstableGasCondensateDetailedComposition"
                },
                Action = ActionId.ShowReportSections,
                IsLock = true
            };
        }
        /// <summary>
        /// Stored under PassportKeys, so the constructor and any reader of the report keys find it
        /// by that name.
        /// </summary>
        private static Parameter ParamReportKeys()
        {
            return new Parameter
            {
                Name = PassportKeys,
                Value = Gost57851Keys.Empty
            };
        }
        /// <summary>
        /// The normalization-detector and calibration parameters are created once for Dg and once
        /// for Dc, under the separate keys above.
        /// </summary>
        internal static IEnumerable<Parameter> DefaultParameters()
        {
            // The constructor reads each parameter by its key, so the position of an entry in this
            // array does not change the value it reads. The Dg entries come first, then the Dc
            // entries, then the Ugc grouping options.
            return new[]
            {
                DistillationDefaultParameters.ParamCommonReference(),
                DistillationDefaultParameters.ParamNormalizationDetectorId(StoRaldeza55ADgNormDetectorIdKey),
                DistillationDefaultParameters.ParamCombustionTemperature(),
                DistillationDefaultParameters.ParamMeteringTemperature(),
                DistillationDefaultParameters.ParamStandardPressure(),
                DistillationDefaultParameters.ParamCalculateGasFactor(),
                DistillationDefaultParameters.ParamGasFactor(),
                DistillationDefaultParameters.ParamDgVolume(),
                DistillationDefaultParameters.ParamGroupIntoCPlusDg(),
                DistillationDefaultParameters.ParamCPlusGroupStartingFromDg(),
                DistillationDefaultParameters.ParamNormalizationDetectorId(StoRaldeza55ADcNormDetectorIdKey),
                DistillationDefaultParameters.ParamCalibrationUnits(StoRaldeza55ADcCalibrationCoefficientsDimensionKey, DistillationCalibrationUnits.Mass, true),
                DistillationDefaultParameters.ParamResponseFactor(StoRaldeza55ADcCalibrationCoefficientsKey, DistillationResponseFactor.Relative, false),
                DistillationDefaultParameters.ParamNormPercent(),
                DistillationDefaultParameters.ParamGroupIntoCPlusDc(),
                DistillationDefaultParameters.ParamCPlusGroupStartingFromDc(),
                DistillationDefaultParameters.ParamRepeatableCalculationType(),
                DistillationDefaultParameters.ParamBoilingTemperatureStep(),
                DistillationDefaultParameters.ParamDistillationStepOffPercent(),
                DistillationDefaultParameters.ParamCtfFirstFractionBeginTemperature(),
                DistillationDefaultParameters.ParamCtfFirstFractionEndTemperature(),
                DistillationDefaultParameters.ParamComponentFractionSortingMode(),
                DistillationDefaultParameters.ParamGroupIntoCPlusUgc(),
                DistillationDefaultParameters.ParamCPlusGroupStartingFromUgc(),
                DistillationDefaultParameters.ParamFormulaCorrection(),
                DistillationDefaultParameters.ParamRoundFormat(),
                DistillationDefaultParameters.ParamShowError(),
                ParamReportSectionsSelector(),
                DistillationDefaultParameters.ParamCommonNewPdfPage(),
                ParamReportKeys()
            };
        }

        /// <summary>
        /// Every property that has no setter is filled here from CalculationSettings.Parameters.
        /// The values that depend on composition stay at their type defaults until
        /// SwitchComposition and DefineCPlusGroup run.
        /// </summary>
        public StoRaldeza55A_Config(CombineSettings combineSettings, string id, string calcName) : base(combineSettings, id, calcName)
        {
            // IsUseNameAsGroup is set on the base before any parameter is read.
            IsUseNameAsGroup = true;
            // Each value falls back to its default when the saved parameters lack the key.
            DgNormDetectorId = DistillationDefaultParameters.GetValueOrDefault(CalculationSettings.Parameters, StoRaldeza55ADgNormDetectorIdKey, Welnovel.Analytic31.Combine.Properties.Resources.DistillationNormDetectorDefault);
            DcNormDetectorId = DistillationDefaultParameters.GetValueOrDefault(CalculationSettings.Parameters, StoRaldeza55ADcNormDetectorIdKey, Welnovel.Analytic31.Combine.Properties.Resources.DistillationNormDetectorDefault);
            // The fallback Relative matches the default that DefaultParameters creates for this
            // key.
            DcResponseFactor = DistillationDefaultParameters.GetValueOrDefault(CalculationSettings.Parameters, StoRaldeza55ADcCalibrationCoefficientsKey, DistillationResponseFactor.Relative);
            // The fallback here is Molar, while DefaultParameters creates this parameter as Mass.
            DcCalibrationUnits = DistillationDefaultParameters.GetValueOrDefault(CalculationSettings.Parameters, StoRaldeza55ADcCalibrationCoefficientsDimensionKey, DistillationCalibrationUnits.Molar);
            // The gas factor defaults to 0.2 and the volume to 0.0. They reach GasFactor and
            // UgcVolume only when SwitchComposition takes the gas branch.
            CalculateGdGasFactor = DistillationDefaultParameters.GetValueOrDefault(CalculationSettings.Parameters, "DistillationCalculateGasFactor", false);
            GdGasFactor = DistillationDefaultParameters.GetValueOrDefault(CalculationSettings.Parameters, "DistillationGasFactor", 0.2);
            UgcVolumeSettings = DistillationDefaultParameters.GetValueOrDefault(CalculationSettings.Parameters, "DistillationDgVolume", 0.0);
            // The enum is read by its name, so GetTemperature must keep matching those names.
            CombustionTemperature = GetTemperature(DistillationDefaultParameters.GetValueOrDefault(CalculationSettings.Parameters, "CommonCombustionTemperature", Gost31369CombustionTemperature.C25).ToString());
            // The stored enum is turned into its name and mapped to degrees, so the default C20
            // becomes 20.0 and the default C25 above becomes 25.0.
            MeteringTemperature = GetTemperature(DistillationDefaultParameters.GetValueOrDefault(CalculationSettings.Parameters, "Gost31369MeasurementTemperature", Gost31369MeasurementTemperature.C20).ToString());
            // Standard pressure falls back to 101.325 when it is not stored.
            StandardPressure = DistillationDefaultParameters.GetValueOrDefault(CalculationSettings.Parameters, "Gost31369StandardPressure", 101.325);
            ShowAbsoluteErrors = DistillationDefaultParameters.GetValueOrDefault(CalculationSettings.Parameters, "Distillation_Composition_ShowAbsoluteErrors", true);
            // CalculationType also feeds the three NeedCPlusGroup properties, so a mode other than
            // ByGroups turns off C+ grouping for every composition.
            CalculationType = DistillationDefaultParameters.GetValueOrDefault(CalculationSettings.Parameters, "DistillationCalculate", CompositionCalculationType.ByGroups);
            DgGroupIntoCPlus = DistillationDefaultParameters.GetValueOrDefault(CalculationSettings.Parameters, "DistillationGroupIntoCPlusDg", false);
            // Each composition has its own starting number, defaulting to 36. DefineCPlusGroup
            // picks one of the three.
            DgCPlusGroupStartingFrom = DistillationDefaultParameters.GetValueOrDefault(CalculationSettings.Parameters, "DistillationGroupIntoCPlusStartingFromDg", 36);
            DcGroupIntoCPlus = DistillationDefaultParameters.GetValueOrDefault(CalculationSettings.Parameters, "DistillationGroupIntoCPlusDc", false);
            DcCPlusGroupStartingFrom = DistillationDefaultParameters.GetValueOrDefault(CalculationSettings.Parameters, "DistillationGroupIntoCPlusStartingFromDc", 36);
            UgcGroupIntoCPlus = DistillationDefaultParameters.GetValueOrDefault(CalculationSettings.Parameters, "DistillationGroupIntoCPlusUgc", false);
            UgcCPlusGroupStartingFrom = DistillationDefaultParameters.GetValueOrDefault(CalculationSettings.Parameters, "DistillationGroupIntoCPlusStartingFromUgc", 36);

            // CalculationType decides which methods are used for Mr and K1. Any value other than
            // the two handled throws, so a new enum member needs its own case here.
            switch (CalculationType)
            {
                case CompositionCalculationType.ByComponentTemperatureFractions:
                    // In this mode Mr and K1 use the same ByFractions method.
                    var method = DistillationCalculationType.ByFractions;
                    CalculateMr = method;
                    CalculateK1 = method;
                    break;
                case CompositionCalculationType.ByGroups:
                    // Here the two differ: K1 is calculated ByGroups, while Mr uses
                    // ByGroupsByParaffin.
                    CalculateK1 = DistillationCalculationType.ByGroups;
                    CalculateMr = DistillationCalculationType.ByGroupsByParaffin;
                    break;
                default:
                    // Throwing here means no config object is created for an unhandled calculation
                    // type.
                    throw new ArgumentOutOfRangeException();
            }
        }

        public string DgNormDetectorId { get; }
        public string DcNormDetectorId { get; }
        public DistillationResponseFactor DcResponseFactor { get; }
        public DistillationCalibrationUnits DcCalibrationUnits { get; }
        public CompositionCalculationType CalculationType { get; }
        public bool CalculateGdGasFactor { get; }
        public double GdGasFactor { get; }
        /// <summary>
        /// This stays at 0 until SwitchComposition or SetGasFactor assigns it.
        /// </summary>
        public double GasFactor { get; private set; }
        public double UgcVolumeSettings { get; }
        /// <summary>
        /// This stays at 0 until SwitchComposition copies in UgcVolumeSettings for gas or sets 0
        /// for liquid.
        /// </summary>
        public double UgcVolume { get; private set; }
        public double CombustionTemperature { get; }
        public double MeteringTemperature { get; }
        public double StandardPressure { get; }
        /// <summary>
        /// This is false until DefineCPlusGroup runs, and it then holds the value for the last
        /// composition passed.
        /// </summary>
        public bool NeedCPlusGroup { get; private set; }
        public bool DgGroupIntoCPlus { get; }
        public int DgCPlusGroupStartingFrom { get; }
        public bool DcGroupIntoCPlus { get; }
        public int DcCPlusGroupStartingFrom { get; }
        public bool UgcGroupIntoCPlus { get; }
        public int UgcCPlusGroupStartingFrom { get; }
        /// <summary>
        /// C+ grouping applies only in by-groups mode, even when the group option is switched on.
        /// </summary>
        public bool DgNeedCPlusGroup => DgGroupIntoCPlus && CalculationType == CompositionCalculationType.ByGroups;
        public bool DcNeedCPlusGroup => DcGroupIntoCPlus && CalculationType == CompositionCalculationType.ByGroups;
        public bool UgcNeedCPlusGroup => UgcGroupIntoCPlus && CalculationType == CompositionCalculationType.ByGroups;
        public bool ShowAbsoluteErrors { get; }

        /// <summary>
        /// This is false until SwitchComposition runs, and it becomes true only for the
        /// stabilized-liquid branch.
        /// </summary>
        public bool CheckNormChannel { get; private set; }


        /// <summary>
        /// This writes the base-class ResponseFactor that the other calculation code reads.
        /// </summary>
        private void SetResponseFactor(DistillationResponseFactor factor)
        {
            ResponseFactor = factor;
        }

        /// <summary>
        /// This writes the base-class CalibrationUnits that is shared with the other calculation
        /// code.
        /// </summary>
        private void SetCalibrationUnits(DistillationCalibrationUnits calibrationUnits)
        {
            CalibrationUnits = calibrationUnits;
        }

        /// <summary>
        /// Unlike the other setters this one is public, so a caller can replace the gas factor that
        /// SwitchComposition chose. For example, a gas factor computed after switching to gas would
        /// overwrite the default 0.2.
        /// </summary>
        public void SetGasFactor(double gasFactor)
        {
            GasFactor = gasFactor;
        }

        private void SetUgcVolume(double ugcVolume)
        {
            UgcVolume = ugcVolume;
        }

        /// <summary>
        /// Sets the shared NeedCPlusGroup and GroupIntoCPlusStartFrom. An unknown type leaves the
        /// previous values in place.
        /// </summary>
        public void DefineCPlusGroup(StoRaldeza55AGasType type)
        {
            // The three checks are independent ifs, but each type matches at most one of them, so
            // at most one pair of values is written.
            if (type == StoRaldeza55AGasType.Dg)
            {
                NeedCPlusGroup = DgNeedCPlusGroup;
                // Example: Dg with the group option on in ByGroups mode gives NeedCPlusGroup true
                // and start 36. In ByComponentTemperatureFractions mode NeedCPlusGroup becomes
                // false, but the start number is still copied.
                GroupIntoCPlusStartFrom = DgCPlusGroupStartingFrom;
            }
            if (type == StoRaldeza55AGasType.Dc)
            {
                NeedCPlusGroup = DcNeedCPlusGroup;
                GroupIntoCPlusStartFrom = DcCPlusGroupStartingFrom;
            }
            if (type == StoRaldeza55AGasType.Ugc)
            {
                NeedCPlusGroup = UgcNeedCPlusGroup;
                GroupIntoCPlusStartFrom = UgcCPlusGroupStartingFrom;
            }
        }
        /// <summary>
        /// The gas branch uses absolute molar response and the configured gas factor and volume.
        /// The liquid branch uses the Dc settings, a gas factor of 1 and a volume of 0, and checks
        /// the norm channel. Any other id throws before any state changes.
        /// </summary>
        public void SwitchComposition(string calcTypeId)
        {
            DistillationResponseFactor resp;
            DistillationCalibrationUnits calibUnits;
            double gasFactor;
            double ugcVolume;
            bool checkNormChannel;

            switch (calcTypeId)
            {
                // For the separated gas with default settings this gives Absolute response, Molar
                // units, gas factor 0.2, volume 0.0, and no norm-channel check.
                case "SimDisSeparatedGas":
                    resp = DistillationResponseFactor.Absolute;
                    calibUnits = DistillationCalibrationUnits.Molar;
                    gasFactor = GdGasFactor;
                    ugcVolume = UgcVolumeSettings;
                    checkNormChannel = false;
                    break;
                case "SimDisStabilizedLiquid":
                    resp = DcResponseFactor;
                    calibUnits = DcCalibrationUnits;
                    // The liquid stage always uses a gas factor of 1.0 and a volume of 0.0,
                    // whatever the saved gas settings are.
                    gasFactor = 1.0;
                    ugcVolume = 0.0;
                    checkNormChannel = true;
                    break;
                default:
                    throw new InvalidOperationException("calcTypeId must be one SimDisSeparatedGas or SimDisStabilizedLiquid");
            }

            // All values are gathered in locals first, so the throw in the default case leaves the
            // previous state unchanged.
            SetResponseFactor(resp);
            SetCalibrationUnits(calibUnits);
            SetGasFactor(gasFactor);
            SetUgcVolume(ugcVolume);
            CheckNormChannel = checkNormChannel;
        }
        /// <summary>
        /// F60 maps to 15.55. Any unknown id silently becomes 0.
        /// </summary>
        private static double GetTemperature(string temperatureId)
        {
            // The id is an enum name produced by ToString, so the cases must spell the member
            // names exactly, including their case.
            switch (temperatureId)
            {
                case "C0":
                    return 0.0;
                case "C15":
                    return 15.0;
                case "F60":
                    return 15.55;
                case "C20":
                    return 20.0;
                case "C25":
                    return 25.0;
            }
            return 0.0;
        }
    }
}
