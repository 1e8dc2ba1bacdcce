/*
 * Configures the unstable gas condensate distillation calculation by reading the normalization
 * detector, calibration, composition type and C+ grouping settings from the calculation's
 * parameter list, each with a fallback default, and fixing the remaining options to constants.
 * DefaultParameters supplies the parameter set that such a list can be built from. The constructor
 * then maps the composition type to the calculation modes for K1 and Mr, and the C+ properties
 * combine the grouping flag with that type.
 */
using System;
using System.Collections.Generic;

using Welnovel.Analytic31.Combine.Base;
using Welnovel.Analytic31.Combine.Properties;

using static Welnovel.Analytic31.Combine.Calculations.DistillationDefaultParameters;
namespace Welnovel.Analytic31.Combine.Calculations
{
    /// <summary>
    /// Конфигурация расчета разгонки нестабильного газоконденсата
    /// </summary>
    public class StoRaldeza55B_Config : DistillationConfigBase, IRepeatabilityDistillationConfig, ICompositionCalculatorConfig
    {
        /// <summary>
        /// Lookup keys into CalculationSettings.Parameters; the first three are also handed to the
        /// parameter builders in DefaultParameters, so one key both names a parameter and reads it
        /// back.
        /// </summary>
        private const string StoRaldeza55BNormDetectorIdKey = "DistillationNormDetector";
        private const string StoRaldeza55BDcCalibrationCoefficientsKey = "DistillationResponseFactorDc";
        private const string StoRaldeza55BDcCalibrationCoefficientsDimensionKey = "DistillationCalibrationUnitsDc";
        private const string StoRaldeza55BShowAbsoluteErrorsKey = "Distillation_Composition_ShowAbsoluteErrors";

        /// <summary>
        /// Builds a new locked Parameter on each call, whose current value is the show-all option
        /// and whose Values list the selectable report sections.
        /// </summary>
        private static Parameter ParamReportSectionsSelector() => new Parameter
        {
            Name = "CommonReportSections",
            Value = "CommonReportShowAll",
            Values = new List<string> { "CommonSettings", "CommonChromatograms", "DistillationReportSections_UnstableGasCondensateRepeatability", "DistillationReportSections_UnstableGasCondensateComposition", "DistillationReportSections_UnstableGasCondensateDetailedComposition" },
            Action = ActionId.ReportSectionSelector,
            IsLock = true,
        };

        /// <summary>
        /// Returns a fresh array on every call, so callers can change the parameters without
        /// affecting later calls.
        /// </summary>
        internal static IEnumerable<Parameter> DefaultParameters() => new[]
        {
            ParamCommonReference(),
            ParamNormalizationDetectorId(StoRaldeza55BNormDetectorIdKey),
            ParamRepeatableCalculationType(),
            ParamCalibrationUnits(StoRaldeza55BDcCalibrationCoefficientsDimensionKey, DistillationCalibrationUnits.Mass, true),
            ParamResponseFactor(StoRaldeza55BDcCalibrationCoefficientsKey, DistillationResponseFactor.Relative, true),
            ParamNormPercent(),
            ParamCtfFirstFractionBeginTemperature(),
            ParamCtfFirstFractionEndTemperature(),
            ParamGroupIntoCPlusUgc(),
            ParamCPlusGroupStartingFromUgc(),
            ParamComponentFractionSortingMode(),
            ParamBoilingTemperatureStep(),
            ParamDistillationStepOffPercent(),
            ParamRoundFormat(),
            ParamShowError(),
            ParamReportSectionsSelector(),
            ParamCommonNewPdfPage(),
        };

        public StoRaldeza55B_Config(CombineSettings combineSettings, string id, string calcName)
            : base(combineSettings, id, calcName)
        {
            IsUseNameAsGroup = true;

            // Each GetValueOrDefault call takes its third argument as the fallback value.
            NormDetectorId = DistillationDefaultParameters.GetValueOrDefault(CalculationSettings.Parameters, StoRaldeza55BNormDetectorIdKey, Resources.DistillationNormDetectorDefault);

            ResponseFactor = DistillationDefaultParameters.GetValueOrDefault(CalculationSettings.Parameters, StoRaldeza55BDcCalibrationCoefficientsKey, DistillationResponseFactor.Relative);
            CalibrationUnits = DistillationDefaultParameters.GetValueOrDefault(CalculationSettings.Parameters, StoRaldeza55BDcCalibrationCoefficientsDimensionKey, DistillationCalibrationUnits.Mass);

            // These options are fixed here rather than read from parameters: the gas factor stays
            // 1 and the volume stays 0.
            CheckNormChannel = true;             
            CalculateGdGasFactor = false;
            GasFactor = 1;
            UgcVolume = 0;
            ShowAbsoluteErrors = DistillationDefaultParameters.GetValueOrDefault(CalculationSettings.Parameters, StoRaldeza55BShowAbsoluteErrorsKey, true);

            CalculationType = DistillationDefaultParameters.GetValueOrDefault(CalculationSettings.Parameters, "DistillationCalculate", CompositionCalculationType.ByGroups);
            // The chained assignment gives the base GroupIntoCPlus and UgcGroupIntoCPlus the same
            // value, false by default; the start-from value likewise defaults to 36 for both.
            GroupIntoCPlus = UgcGroupIntoCPlus = DistillationDefaultParameters.GetValueOrDefault(CalculationSettings.Parameters, "DistillationGroupIntoCPlusUgc", false);
            GroupIntoCPlusStartFrom = UgcCPlusGroupStartingFrom = DistillationDefaultParameters.GetValueOrDefault(CalculationSettings.Parameters, "DistillationGroupIntoCPlusStartingFromUgc", 36);
            // ByComponentTemperatureFractions sets both K1 and Mr to ByFractions, while ByGroups
            // splits them into ByGroups and ByGroupsByParaffin.
            switch (CalculationType)
            {
                case CompositionCalculationType.ByComponentTemperatureFractions:
                    CalculateMr = CalculateK1 = DistillationCalculationType.ByFractions;
                    break;
                case CompositionCalculationType.ByGroups:
                    CalculateK1 = DistillationCalculationType.ByGroups;
                    CalculateMr = DistillationCalculationType.ByGroupsByParaffin;
                    break;
                default:
                    // Any other composition type makes the constructor throw, so the config cannot
                    // be created.
                    throw new ArgumentOutOfRangeException();
            }
        }

        public string NormDetectorId { get; }

        public CompositionCalculationType CalculationType { get; }

        public bool CalculateGdGasFactor { get; }

        /// <summary>
        /// Коэффициент газа
        /// </summary>
        public double GasFactor { get; private set; }

        /// <summary>
        /// Объем УГК
        /// </summary>
        public double UgcVolume { get; private set; }

        /// <summary>
        /// Grouping only applies to by-group composition; for example, grouping enabled with
        /// ByComponentTemperatureFractions gives false.
        /// </summary>
        public bool NeedCPlusGroup => UgcNeedCPlusGroup;

        /// <summary>
        /// Параметры по УГК.
        /// </summary>
        public bool UgcNeedCPlusGroup => UgcGroupIntoCPlus && CalculationType == CompositionCalculationType.ByGroups;
       
        public bool UgcGroupIntoCPlus { get; }

        public int UgcCPlusGroupStartingFrom { get; }

        public bool ShowAbsoluteErrors { get; }

        /// <summary>
        /// Has a private setter, but the constructor is the only place in this class that assigns
        /// it, and it sets it to true.
        /// </summary>
        public bool CheckNormChannel { get; private set; }
    }
}
