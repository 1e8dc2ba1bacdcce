/*
 * Holds the settings for the gas phase, the liquid phase and the combined result. The constructor
 * reads its values once from the stored parameters, using a fallback for each, and picks the K1
 * and Mr methods from the composition type. The mutable part is shared between phases.
 * SwitchComposition writes the inherited ResponseFactor and CalibrationUnits along with GasFactor,
 * UgcVolume and CheckNormChannel. DefineCPlusGroup writes NeedCPlusGroup and the inherited
 * GroupIntoCPlusStartFrom. Callers must run both before each phase, because otherwise the values
 * left by the previous phase stay in place.
 */
using System;
using System.Collections.Generic;
using Welnovel.Analytic31.Combine.Base;
using Welnovel.Analytic31.Combine.Properties;

namespace Welnovel.Analytic31.Combine.Calculations
{
    /// <summary>
    /// Settings for the degassing-gas and degassed-condensate calculation, read once from the
    /// stored parameters. SwitchComposition then re-targets the shared settings to one phase at a
    /// time.
    /// </summary>
    public class Gost57851_2_2017_Config : DistillationConfigBase, IRepeatabilityDistillationConfig, IDistillationCalculationConfig, ICompositionCalculatorConfig, IAverageCompositionCalculatorConfig
    {
        /// <summary>
        /// This name is also used as the parameter name for the report keys.
        /// </summary>
        public const string PassportKeys = "Gost57851Keys";

        /// <summary>
        /// These four keys are used both to build the default parameter list and to read values
        /// back in the constructor, so changing one changes both sides together.
        /// </summary>
        private const string DgNormDetectorIdKey = "DistillationDegassingGasNormDetector";
        private const string DcNormDetectorIdKey = "DistillationDegassedCondensateNormDetector";
        private const string DcCalibrationCoefficientsKey = "DistillationResponseFactorDc";
        private const string DcCalibrationCoefficientsDimensionKey = "DistillationCalibrationUnitsDc";

        /// <summary>
        /// The report-section selector is locked, and its default shows every section.
        /// </summary>
        private static Parameter ParamReportSectionsSelector()
        {
            // Values lists ten individual sections; the default Value is a separate show-all entry
            // rather than one of them.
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
                            "DistillationReportSections_UnstableGasCondensateDetailedComposition",
                        },
                    Action = ActionId.DgParams,
                    IsLock = true
                };
        }

        /// <summary>
        /// The parameter name is the public PassportKeys constant, so other code can find this
        /// entry by that name; it starts out as Gost57851Keys.Empty.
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
        /// The list is grouped gas, condensate, then result settings. The condensate defaults are
        /// molar units and relative response factors, matching the constructor's fallbacks.
        /// </summary>
        internal static IEnumerable<Parameter> DefaultParameters()
        {
            // ParamNormalizationDetectorId is called twice with different keys, which gives
            // separate detector entries for gas and condensate. The calibration-units and
            // response-factor entries take their keys from the constants the constructor reads
            // back. ParamReportSectionsSelector and ParamReportKeys are built in this class; the
            // others come from DistillationDefaultParameters.
            return new[]
                {
                    DistillationDefaultParameters.ParamCommonReference(),
                    //Dg                                                  
                    DistillationDefaultParameters.ParamNormalizationDetectorId(DgNormDetectorIdKey),
                    DistillationDefaultParameters.ParamCombustionTemperature(),
                    DistillationDefaultParameters.ParamMeteringTemperature(),
                    DistillationDefaultParameters.ParamStandardPressure(),
                    DistillationDefaultParameters.ParamCalculateGasFactor(),
                    DistillationDefaultParameters.ParamGasFactor(),
                    DistillationDefaultParameters.ParamDgVolume(),
                    DistillationDefaultParameters.ParamGroupIntoCPlusDg(),
                    DistillationDefaultParameters.ParamCPlusGroupStartingFromDg(),
                    //Dc                                                  
                    DistillationDefaultParameters.ParamNormalizationDetectorId(DcNormDetectorIdKey),
                    DistillationDefaultParameters.ParamCalibrationUnits(DcCalibrationCoefficientsDimensionKey, 
                        DistillationCalibrationUnits.Molar, false),
                    DistillationDefaultParameters.ParamResponseFactor(DcCalibrationCoefficientsKey,
                        DistillationResponseFactor.Relative, false),
                    DistillationDefaultParameters.ParamNormPercent(),
                    DistillationDefaultParameters.ParamGroupIntoCPlusDc(),
                    DistillationDefaultParameters.ParamCPlusGroupStartingFromDc(),
                    //Result                                              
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
        /// The base constructor runs first, and every read below uses the inherited
        /// CalculationSettings.Parameters. Each read passes its own fallback for a missing key.
        /// </summary>
        public Gost57851_2_2017_Config(CombineSettings combineSettings, string id, string calcName) : base(combineSettings, id, calcName)
        {
            // Each fraction name also serves as its group name.
            IsUseNameAsGroup = true;
            // Both phases fall back to the same default detector id from the resources.
            DgNormDetectorId = DistillationDefaultParameters.GetValueOrDefault<string>(CalculationSettings.Parameters, DgNormDetectorIdKey, Resources.DistillationNormDetectorDefault);
            DcNormDetectorId = DistillationDefaultParameters.GetValueOrDefault<string>(CalculationSettings.Parameters, DcNormDetectorIdKey, Resources.DistillationNormDetectorDefault);
            // These fallbacks, Relative and Molar, match the defaults declared in
            // DefaultParameters, so a missing key and an untouched default give the same setting.
            DcResponseFactor = DistillationDefaultParameters.GetValueOrDefault<DistillationResponseFactor>(CalculationSettings.Parameters, DcCalibrationCoefficientsKey, DistillationResponseFactor.Relative);
            DcCalibrationUnits = DistillationDefaultParameters.GetValueOrDefault<DistillationCalibrationUnits>(CalculationSettings.Parameters, DcCalibrationCoefficientsDimensionKey, DistillationCalibrationUnits.Molar);
            CalculateGdGasFactor = DistillationDefaultParameters.GetValueOrDefault<bool>(CalculationSettings.Parameters, "DistillationCalculateGasFactor", false);
            // Default gas factor 0.2 when the parameter is absent.
            GdGasFactor = DistillationDefaultParameters.GetValueOrDefault<double>(CalculationSettings.Parameters, "DistillationGasFactor", 0.2);
            // UgcVolumeSettings is the configured value. The active UgcVolume is copied from it
            // only when SwitchComposition selects the gas phase.
            UgcVolumeSettings = DistillationDefaultParameters.GetValueOrDefault<double>(CalculationSettings.Parameters, "DistillationDgVolume", 0.0);
            // The enum is matched by its name through ToString. An unmatched name yields 0
            // degrees.
            CombustionTemperature = GetTemperature(DistillationDefaultParameters.GetValueOrDefault<Gost31369CombustionTemperature>(CalculationSettings.Parameters, "CommonCombustionTemperature", Gost31369CombustionTemperature.C25).ToString());
            // With the C20 fallback the result is 20.0, and an F60 setting maps to 15.55.
            MeteringTemperature = GetTemperature(DistillationDefaultParameters.GetValueOrDefault<Gost31369MeasurementTemperature>(CalculationSettings.Parameters, "Gost31369MeasurementTemperature", Gost31369MeasurementTemperature.C20).ToString());
            StandardPressure = DistillationDefaultParameters.GetValueOrDefault<double>(CalculationSettings.Parameters, "Gost31369StandardPressure", 101.325);
            ShowAbsoluteErrors = DistillationDefaultParameters.GetValueOrDefault<bool>(CalculationSettings.Parameters, "Distillation_Composition_ShowAbsoluteErrors", true);
            // The ByGroups fallback also drives the K1 and Mr choice below and the C+ grouping
            // rules.
            CalculationType = DistillationDefaultParameters.GetValueOrDefault<CompositionCalculationType>(CalculationSettings.Parameters, "DistillationCalculate", CompositionCalculationType.ByGroups);
            DgGroupIntoCPlus = DistillationDefaultParameters.GetValueOrDefault<bool>(CalculationSettings.Parameters, "DistillationGroupIntoCPlusDg", false);
            // Each of the three phases has its own grouping flag and start number. Every start
            // number falls back to 36 and every flag to false.
            DgCPlusGroupStartingFrom = DistillationDefaultParameters.GetValueOrDefault<int>(CalculationSettings.Parameters, "DistillationGroupIntoCPlusStartingFromDg", 36);
            DcGroupIntoCPlus = DistillationDefaultParameters.GetValueOrDefault<bool>(CalculationSettings.Parameters, "DistillationGroupIntoCPlusDc", false);
            DcCPlusGroupStartingFrom = DistillationDefaultParameters.GetValueOrDefault<int>(CalculationSettings.Parameters, "DistillationGroupIntoCPlusStartingFromDc", 36);
            UgcGroupIntoCPlus = DistillationDefaultParameters.GetValueOrDefault<bool>(CalculationSettings.Parameters, "DistillationGroupIntoCPlusUgc", false);
            UgcCPlusGroupStartingFrom = DistillationDefaultParameters.GetValueOrDefault<int>(CalculationSettings.Parameters, "DistillationGroupIntoCPlusStartingFromUgc", 36);

            // The K1 and Mr methods follow the composition type. Any other type throws at
            // construction.
            switch (CalculationType)
            {
                // Fraction mode uses the fraction method for both K1 and Mr.
                case CompositionCalculationType.ByComponentTemperatureFractions:
                    CalculateK1 = CalculateMr = DistillationCalculationType.ByFractions;
                    break;
                case CompositionCalculationType.ByGroups:
                    // Group mode splits the methods: K1 by groups, and Mr by groups by paraffin.
                    CalculateK1 = DistillationCalculationType.ByGroups;
                    CalculateMr = DistillationCalculationType.ByGroupsByParaffin;
                    break;
                default:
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
        /// Zero until SwitchComposition or SetGasFactor runs, as the default for a double.
        /// </summary>
        public double GasFactor { get; private set; }

        public double UgcVolumeSettings { get; }

        /// <summary>
        /// Zero until SwitchComposition runs; selecting the liquid phase sets it back to 0.
        /// </summary>
        public double UgcVolume { get; private set; }

        public double CombustionTemperature { get; }

        public double MeteringTemperature { get; }

        public double StandardPressure { get; }

        /// <summary>
        /// False until DefineCPlusGroup is called with a listed type.
        /// </summary>
        public bool NeedCPlusGroup { get; private set; }

        public bool DgGroupIntoCPlus { get; }

        public int DgCPlusGroupStartingFrom { get; }

        public bool DcGroupIntoCPlus { get; }

        public int DcCPlusGroupStartingFrom { get; }

        public bool UgcGroupIntoCPlus { get; }

        public int UgcCPlusGroupStartingFrom { get; }

        /// <summary>
        /// C+ grouping is applied only when calculating by groups, whatever the per-phase flag
        /// says.
        /// </summary>
        public bool DgNeedCPlusGroup => DgGroupIntoCPlus && CalculationType == CompositionCalculationType.ByGroups;

        /// <summary>
        /// The same rule holds for the condensate and combined phases, so in fraction mode all
        /// three are false whatever the flags say.
        /// </summary>
        public bool DcNeedCPlusGroup => DcGroupIntoCPlus && CalculationType == CompositionCalculationType.ByGroups;

        public bool UgcNeedCPlusGroup => UgcGroupIntoCPlus && CalculationType == CompositionCalculationType.ByGroups;

        public bool ShowAbsoluteErrors { get; }

        /// <summary>
        /// True only after SwitchComposition selects the stabilized liquid; selecting the gas phase
        /// sets it back to false.
        /// </summary>
        public bool CheckNormChannel { get; private set; }

        /// <summary>
        /// Writes the inherited ResponseFactor; only SwitchComposition calls this.
        /// </summary>
        private void SetResponseFactor(DistillationResponseFactor factor)
        {
            ResponseFactor = factor;
        }

        private void SetCalibrationUnits(DistillationCalibrationUnits calibrationUnits)
        {
            CalibrationUnits = calibrationUnits;
        }

        /// <summary>
        /// Unlike the other setters this one is public, so outside code can replace the active gas
        /// factor after SwitchComposition. The next SwitchComposition call overwrites it again.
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
        /// Sets the grouping for the given phase. An unlisted type leaves the previous values in
        /// place.
        /// </summary>
        public void DefineCPlusGroup(Gost57851GasType type)
        {
            // The checks are separate ifs, but a value can equal at most one of them, so at most
            // one block runs.
            if (type == Gost57851GasType.Dg)
            {
                NeedCPlusGroup = DgNeedCPlusGroup;
                GroupIntoCPlusStartFrom = DgCPlusGroupStartingFrom;
            }

            if (type == Gost57851GasType.Dc)
            {
                NeedCPlusGroup = DcNeedCPlusGroup;
                GroupIntoCPlusStartFrom = DcCPlusGroupStartingFrom;
            }

            if (type == Gost57851GasType.Ugc)
            {
                NeedCPlusGroup = UgcNeedCPlusGroup;
                GroupIntoCPlusStartFrom = UgcCPlusGroupStartingFrom;
            }
        }

        /// <summary>
        /// Call this before computing each phase. The gas phase always uses absolute molar
        /// calibration with the configured gas factor and volume. The liquid phase uses the user's
        /// calibration, a gas factor of 1, zero volume and the normalization-channel check.
        /// </summary>
        public void SwitchComposition(string calcTypeId)
        {
            // The locals collect the whole phase first. Nothing is written until the switch has
            // finished, so all five values change together.
            DistillationResponseFactor responseFactor;
            DistillationCalibrationUnits calibrationUnits;
            double gasFactor, ugcVolume;
            bool checkNormChannel;
            
            switch (calcTypeId)
            {
                case "SimDisSeparatedGas":
                    // The gas phase ignores DcResponseFactor and DcCalibrationUnits.
                    responseFactor = DistillationResponseFactor.Absolute;
                    calibrationUnits = DistillationCalibrationUnits.Molar;
                    gasFactor = GdGasFactor;
                    ugcVolume = UgcVolumeSettings;
                    checkNormChannel = false;
                    break;
                case "SimDisStabilizedLiquid":
                    responseFactor = DcResponseFactor;
                    calibrationUnits = DcCalibrationUnits;
                    // For example, after this call GasFactor reads 1.0 whatever GdGasFactor holds.
                    gasFactor = 1.0;
                    ugcVolume = 0.0;
                    checkNormChannel = true;
                    break;
                default:
                    // Any other identifier throws, leaving the current settings unchanged.
                    throw new InvalidOperationException("calcTypeId must be one SimDisSeparatedGas or SimDisStabilizedLiquid");
            }
            SetResponseFactor(responseFactor);
            SetCalibrationUnits(calibrationUnits);
            SetGasFactor(gasFactor);
            SetUgcVolume(ugcVolume);
            CheckNormChannel = checkNormChannel;
        }

        /// <summary>
        /// Only the five listed names are recognised, and the match is exact and case-sensitive, as
        /// with any string switch.
        /// </summary>
        private static double GetTemperature(string temperatureId)
        {
            switch (temperatureId)
            {
                // C0 and the default branch both return 0.0, so the result cannot tell an
                // unrecognised name apart from C0.
                case "C0": return 0.0;
                case "C15": return 15.0;
                // 60 degrees Fahrenheit, rounded to 15.55 Celsius.
                case "F60": return 15.55;
                case "C20": return 20.0;
                case "C25": return 25.0;
                default: return 0.0;
            }
        }
    }
}
