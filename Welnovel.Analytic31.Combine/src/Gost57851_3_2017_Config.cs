/*
 * Builds the calculation settings for the unstable gas condensate composition. DefaultParameters
 * supplies the parameter list with its defaults, including a locked selector of report sections.
 * The constructor reads the chosen values from CalculationSettings.Parameters by key and falls
 * back to fixed defaults when a key is missing. It also sets several values that do not depend on
 * the settings, then derives the K1 and Mr calculation modes from the composition calculation
 * type. After construction the read-only properties expose these values to code that uses the
 * config.
 */
namespace Welnovel.Analytic31.Combine.Calculations
{
    using System;
    using System.Collections.Generic;

    using Welnovel.Analytic31.Combine.Base;
    using Welnovel.Analytic31.Combine.Properties;

    /// <summary>
    /// gost57851_3-2017
    /// 
    /// 10.3 Расширенная неопределенность
    /// </summary>
    public class Gost57851_3_2017_Config : DistillationConfigBase, IRepeatabilityDistillationConfig, IDistillationCalculationConfig, ICompositionCalculatorConfig, IAverageCompositionCalculatorConfig
    {
        /// <summary>
        /// Выбор детектора ПИД
        /// </summary>
        private const string Gost57851NormDetectorIdKey = "DistillationNormDetector";

        /// <summary>
        /// Выбор расчёта коэффициентов Dc (калибровка)
        /// </summary>
        private const string Gost57851DcCalibrationCoefficientsKey = "DistillationResponseFactorDc";

        /// <summary>
        /// Выбор расчёта коэффициентов Dc (калибровка) (мольная доля или массовая)
        /// </summary>
        private const string Gost57851DcCalibrationCoefficientsDimensionKey = "DistillationCalibrationUnitsDc";

        /// <summary>
        /// Показывать абсолютные погрешности (для стадии 10.3 для состава даже в повторяемости надо уже их считать)
        /// </summary>
        private const string Gost57851ShowAbsoluteErrorsKey = "Distillation_Composition_ShowAbsoluteErrors";

        /// <summary>
        /// Returns a new Parameter on each call, so callers never share or change one instance. Its
        /// Values list offers the settings, chromatograms and the three unstable gas condensate
        /// sections (repeatability, composition and detailed composition), and IsLock is set to
        /// true.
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

                                            "DistillationReportSections_UnstableGasCondensateRepeatability",
                                            "DistillationReportSections_UnstableGasCondensateComposition",
                                            "DistillationReportSections_UnstableGasCondensateDetailedComposition"
                                        },
                           Action = ActionId.Update,
                           IsLock = true
                       };
        }

        /// <summary>
        /// Builds a new array on each call, with entries in the order shown. The calibration units
        /// default to Molar and the response factor to Relative, the same fallbacks the constructor
        /// uses when those keys are missing.
        /// </summary>
        internal static IEnumerable<Parameter> DefaultParameters()
        {
            return new Parameter[]
                       {
                           DistillationDefaultParameters.ParamCommonReference(),
                           DistillationDefaultParameters.ParamNormalizationDetectorId(Gost57851NormDetectorIdKey),
                           DistillationDefaultParameters.ParamRepeatableCalculationType(),

                           // Расчёт коэффициентов Dc
                           DistillationDefaultParameters.ParamCalibrationUnits(Gost57851DcCalibrationCoefficientsDimensionKey, DistillationCalibrationUnits.Molar, false),
                           DistillationDefaultParameters.ParamResponseFactor(Gost57851DcCalibrationCoefficientsKey, DistillationResponseFactor.Relative, false),

                           // Нормирование
                           DistillationDefaultParameters.ParamNormPercent(),

                           // Разделение по начальной и конечной температурам
                           DistillationDefaultParameters.ParamCtfFirstFractionBeginTemperature(),
                           DistillationDefaultParameters.ParamCtfFirstFractionEndTemperature(),

                           // Объединение в С+ из УГС
                           DistillationDefaultParameters.ParamGroupIntoCPlusUgc(),
                           DistillationDefaultParameters.ParamCPlusGroupStartingFromUgc(),

                           DistillationDefaultParameters.ParamComponentFractionSortingMode(),

                           // Шаг расчёта температуры кипения
                           DistillationDefaultParameters.ParamBoilingTemperatureStep(),

                           DistillationDefaultParameters.ParamDistillationStepOffPercent(),

                           // 18. Сторонние параметры
                           DistillationDefaultParameters.ParamRoundFormat(),
                           DistillationDefaultParameters.ParamShowError(),

                           ParamReportSectionsSelector(),

                           DistillationDefaultParameters.ParamCommonNewPdfPage(),
                       };
        }

        /// <summary>
        /// The order of steps matters here: CalculationType has to be read before the switch at the
        /// end, because that switch derives CalculateK1 and CalculateMr from it.
        /// </summary>
        public Gost57851_3_2017_Config(CombineSettings combineSettings, string id, string calcName)
            : base(combineSettings, id, calcName)
        {
            IsUseNameAsGroup = true;

            // нормируемый детектор
            NormDetectorId = DistillationDefaultParameters.GetValueOrDefault(CalculationSettings.Parameters, Gost57851NormDetectorIdKey,
                Resources.DistillationNormDetectorDefault);

            // расчёт относительно мольной или массовой конц
            ResponseFactor = DistillationDefaultParameters.GetValueOrDefault(CalculationSettings.Parameters, Gost57851DcCalibrationCoefficientsKey, DistillationResponseFactor.Relative);
            // Both Dc settings fall back to the values DefaultParameters declares (Relative and
            // Molar), so settings that lack these keys behave like the defaults.
            CalibrationUnits = DistillationDefaultParameters.GetValueOrDefault(CalculationSettings.Parameters, Gost57851DcCalibrationCoefficientsDimensionKey, DistillationCalibrationUnits.Molar);

            // These four values are fixed for this calculation and are not read from the settings,
            // so no parameter in the list can change them.
            CheckNormChannel = true;

            CalculateGdGasFactor = false;

            GasFactor = 1;

            UgcVolume = 0;

            // расчёт состава
            ShowAbsoluteErrors = DistillationDefaultParameters.GetValueOrDefault(CalculationSettings.Parameters, Gost57851ShowAbsoluteErrorsKey, true);
            // Falls back to ByGroups when the "DistillationCalculate" key is absent. The switch
            // below accepts only ByComponentTemperatureFractions and ByGroups.
            CalculationType = DistillationDefaultParameters.GetValueOrDefault(CalculationSettings.Parameters, "DistillationCalculate", CompositionCalculationType.ByGroups);
            // One setting feeds both the inherited GroupIntoCPlus and UgcGroupIntoCPlus, so the
            // two start with the same value; it defaults to false.
            GroupIntoCPlus = UgcGroupIntoCPlus = DistillationDefaultParameters.GetValueOrDefault(CalculationSettings.Parameters, "DistillationGroupIntoCPlusUgc", false);
            // The starting point of the C+ group is paired the same way and defaults to 36 when
            // the key is missing.
            GroupIntoCPlusStartFrom = UgcCPlusGroupStartingFrom = DistillationDefaultParameters.GetValueOrDefault(
                CalculationSettings.Parameters,
                "DistillationGroupIntoCPlusStartingFromUgc",
                36);

            // For example, ByGroups gives K1 by groups and Mr by groups by paraffin, while
            // ByComponentTemperatureFractions computes both by fractions.
            switch (CalculationType)
            {
                case CompositionCalculationType.ByComponentTemperatureFractions:
                    CalculateK1 = DistillationCalculationType.ByFractions;
                    CalculateMr = DistillationCalculationType.ByFractions;
                    break;
                case CompositionCalculationType.ByGroups:
                    CalculateK1 = DistillationCalculationType.ByGroups;
                    CalculateMr = DistillationCalculationType.ByGroupsByParaffin;
                    break;
                default:
                    // Any other stored value stops construction with ArgumentOutOfRangeException,
                    // so no config is ever built with K1 and Mr left unset.
                    throw new ArgumentOutOfRangeException();
            }
        }

        #region Fields

        public string NormDetectorId { get; private set; }

        public CompositionCalculationType CalculationType { get; private set; }

        public bool CalculateGdGasFactor { get; private set; }

        public double GasFactor { get; private set; }

        public double UgcVolume { get; private set; }

        /// <summary>
        /// Mirrors UgcNeedCPlusGroup, so both properties report the same condition.
        /// </summary>
        public bool NeedCPlusGroup
        {
            get
            {
                return UgcNeedCPlusGroup;
            }
        }

        public bool UgcGroupIntoCPlus { get; private set; }

        public int UgcCPlusGroupStartingFrom { get; private set; }

        /// <summary>
        /// True only when C+ grouping is switched on and the calculation is ByGroups. With
        /// ByComponentTemperatureFractions it stays false even if grouping is enabled.
        /// </summary>
        public bool UgcNeedCPlusGroup { get { return UgcGroupIntoCPlus && CalculationType == CompositionCalculationType.ByGroups; } }

        public bool ShowAbsoluteErrors { get; private set; }

        public bool CheckNormChannel { get; private set; }
        #endregion
    }
}
