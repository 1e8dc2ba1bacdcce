/*
 * Builds the typed option set for one distillation calculation from the combined settings, along
 * with page and chart options for its report. The constructor finds the calculation entry whose
 * Name matches, then fills each property from that entry's parameters, giving a default for every
 * key. Properties with a protected setter can be replaced by derived constructors after this one
 * has run. Warnings from loading the custom fraction and temperature lists are gathered in Errors
 * and do not stop construction. Chart size, page width and the rounding format are worked out
 * again each time they are read.
 */
using Welnovel.Analytic31.Combine.Base;
using Welnovel.ReportHelper;

namespace Welnovel.Analytic31.Combine.Calculations
{
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// One object serves both interfaces, so the calculation and its report read the same values.
    /// </summary>
    public abstract class DistillationConfigBase : IDistillationCalculationConfig, IDistillationReportConfig
    {
        #region Shared parameters

        public string Id { get; }

        public string CalculationName { get; }

        /// <summary>
        /// The protected setter lets a derived constructor overwrite the value read in the base
        /// constructor.
        /// </summary>
        public DistillationCalculationType CalculateK1 { get; protected set; }

        public DistillationCalculationType CalculateMr { get; protected set; }

        public DistillationResponseFactor ResponseFactor { get; protected set; }

        public DistillationCalibrationUnits CalibrationUnits { get; protected set; }

        public double NormPercent { get; protected set; }

        public double BoilingTemperatureStep { get; }

        public List<DistCustomTemperatureFraction> CustomTemperatureFractions { get; protected set; }

        /// <summary>
        /// Holds warnings from the custom fraction and custom temperature file loads, in load
        /// order, and stays empty when neither load reports one.
        /// </summary>
        public List<string> Errors { get; protected set; }

        /// <summary>
        /// Set to 371.0 whenever VolatilityByAstm6417 is true; the configured temperature is read
        /// only when that flag is false.
        /// </summary>
        public double Volatility { get; }

        public bool VolatilityByAstm6417 { get; }

        public DistillationFlashPoint FlashPointMode { get; }

        public double DistillationOffPercentStep { get; }

        public double DistillationTemperatureStep { get; }

        public List<double> CustomTemperaturePoints { get; protected set; }

        public DistillationCorrelation CorrelationMode { get; }

        public DistillationInterpolation InterpolationMode { get; }

        public double CorrelationStep { get; }

        public double QfWindowBegin { get; }

        public double QfWindowEnd { get; }

        public double QfCoefficient { get; }

        public int CtfFirstFractionBeginTemperature { get; }

        public int CtfFirstFractionEndTemperature { get; }

        public bool GroupIntoCPlus { get; protected set; }

        public int GroupIntoCPlusStartFrom { get; protected set; }

        public int DistillationByComponentBegin { get; }

        public int DistillationByComponentEnd { get; }

        public bool IsNeedCorrectionConcentration { get; }

        public bool IsUseNameAsGroup { get; protected set; }

        /// <summary>
        /// Exact, case-sensitive match against one calculation id; every other id gives false.
        /// </summary>
        public bool IsVolumeOutputUnit => this.Id == "Astm7096_19";

        public DistillationComponentFractionSortingMode ComponentFractionSortingMode { get; }
        
        #endregion

        #region IDistillationReportConfig

        public bool CommonNewPdfPage { get; }

        public string CommonReportSections { get; }

        public double ChartHeightCm { get; }

        public bool IsPortrait { get; }

        public string Margins { get; }

        /// <summary>
        /// Passes 96 as the resolution, so the pixel height follows ChartHeightCm, which defaults
        /// to 8.0 cm.
        /// </summary>
        public double ChartHeightPx => ReportExt.ConvertCm2Px(this.ChartHeightCm, 96);
        
        /// <summary>
        /// Depends on Margins and IsPortrait, which are both set at the end of the constructor.
        /// </summary>
        public double PdfPageWidthPx => Html2PdfConverter.GetPdfPageWidthWithoutMargins(this.Margins, this.IsPortrait);

        public int RoundFormatDigits { get; }

        /// <summary>
        /// Builds a standard fixed-point format string; the default of 2 digits gives "F2", so
        /// 3.14159 prints as "3.14".
        /// </summary>
        public string RoundFormat => $"F{RoundFormatDigits}";

        #endregion

        /// <summary>
        /// The entry matched by name in the constructor, kept so derived classes can read further
        /// parameters from it.
        /// </summary>
        protected CalculationSettings CalculationSettings { get; }

        protected DistillationConfigBase(CombineSettings combineSettings, string calculationId, string calculationName)
        {
            // The list must exist before the two file loads below, because either load may add a
            // warning to it.
            this.Errors = new List<string>();
            // First throws when no entry has this name, so an unknown calculation name fails
            // construction; when names repeat, the earliest entry wins.
            this.CalculationSettings = combineSettings.Calculations.First(cs => cs.Name == calculationName);

            this.Id = calculationId;
            this.CalculationName = calculationName;
            // Response factor and calibration units are not read from parameters; a derived class
            // changes them through their protected setters.
            this.ResponseFactor = DistillationResponseFactor.Relative;
            this.CalibrationUnits = DistillationCalibrationUnits.Molar;
            this.CalculateK1 = DistillationDefaultParameters.GetValueOrDefault(this.CalculationSettings.Parameters, "DistillationCalculateK1", DistillationCalculationType.Standard);
            this.CalculateMr = DistillationDefaultParameters.GetValueOrDefault(this.CalculationSettings.Parameters, "DistillationCalculateMr", DistillationCalculationType.Standard);
            this.NormPercent = DistillationDefaultParameters.GetValueOrDefault(this.CalculationSettings.Parameters, "DistillationNormPercent", 100.0);
            this.BoilingTemperatureStep = DistillationDefaultParameters.GetValueOrDefault(this.CalculationSettings.Parameters, "DistillationStepBoilingTemperature", 10.0);
            // When the key is absent, the default empty string is passed on as the file path.
            string distillationFractionsFromXlsx = DistillationDefaultParameters.GetValueOrDefault(this.CalculationSettings.Parameters, "DistillationFractionsFromXlsx", "");
            string warning;
            // The loader reports problems through warning rather than throwing, and any non-empty
            // text is kept in Errors while construction goes on.
            this.CustomTemperatureFractions = DistCustomTemperatureFraction.GetCustomTemperatureFractionsFromFile(distillationFractionsFromXlsx, out warning);
            if(!string.IsNullOrEmpty(warning)) this.Errors.Add(warning);

            // This flag must be read before Volatility, because the next line branches on it.
            this.VolatilityByAstm6417 = DistillationDefaultParameters.GetValueOrDefault(this.CalculationSettings.Parameters, "DistillationParamVolatilityByAstm", true);
            // With the flag set, the configured temperature is ignored; with it cleared and no key
            // present, the value is still 371.0.
            this.Volatility = this.VolatilityByAstm6417 ? 371.0 : DistillationDefaultParameters.GetValueOrDefault(this.CalculationSettings.Parameters, "DistillationParamVolatilityByTemperature", 371.0);
            this.FlashPointMode = DistillationDefaultParameters.GetValueOrDefault(this.CalculationSettings.Parameters, "DistillationFlashPoint", DistillationFlashPoint.AstmD56);
            this.DistillationOffPercentStep = DistillationDefaultParameters.GetValueOrDefault(this.CalculationSettings.Parameters, "DistillationStepOffPercent", 5.0);
            this.DistillationTemperatureStep = DistillationDefaultParameters.GetValueOrDefault(this.CalculationSettings.Parameters, "DistillationTemperatureStep", 10.0);
            string distillationTemperaturesFromXlsx = DistillationDefaultParameters.GetValueOrDefault(this.CalculationSettings.Parameters, "DistillationTemperaturesFromXlsx", "");
            string warning2;
            // Follows the same pattern as the fraction file: an empty default path, with any
            // warning kept in Errors.
            this.CustomTemperaturePoints = DistillationCommonFunctions.GetCustomTemperaturePointsFromFile(distillationTemperaturesFromXlsx, out warning2);
            if (!string.IsNullOrEmpty(warning2)) this.Errors.Add(warning2);
            this.CorrelationMode = DistillationDefaultParameters.GetValueOrDefault(this.CalculationSettings.Parameters, "DistillationCorrelation", DistillationCorrelation.AstmD2887);
            this.InterpolationMode = DistillationDefaultParameters.GetValueOrDefault(this.CalculationSettings.Parameters, "DistillationInterpolation", DistillationInterpolation.Linear);
            this.CorrelationStep = DistillationDefaultParameters.GetValueOrDefault(this.CalculationSettings.Parameters, "DistillationCorrelationStep", 5.0);
            // The window start and end are read separately, and their defaults of 0.15 and 0.17
            // give a start below the end.
            this.QfWindowBegin = DistillationDefaultParameters.GetValueOrDefault(this.CalculationSettings.Parameters, "DistillationQfWindowStart", 0.15);
            this.QfWindowEnd = DistillationDefaultParameters.GetValueOrDefault(this.CalculationSettings.Parameters, "DistillationQfWindowEnd", 0.17);
            this.QfCoefficient = DistillationDefaultParameters.GetValueOrDefault(this.CalculationSettings.Parameters, "DistillationQfCoefficient", 1.93);
            this.CtfFirstFractionBeginTemperature = DistillationDefaultParameters.GetValueOrDefault(this.CalculationSettings.Parameters, "DistillationFirstFractionBeginTemperature", 36);
            this.CtfFirstFractionEndTemperature = DistillationDefaultParameters.GetValueOrDefault(this.CalculationSettings.Parameters, "DistillationFirstFractionEndTemperature", 60);
            // GroupIntoCPlus and its starting point have protected setters, so a derived class can
            // replace both.
            this.GroupIntoCPlus = DistillationDefaultParameters.GetValueOrDefault(this.CalculationSettings.Parameters, "DistillationGroupIntoCPlus", false);
            this.GroupIntoCPlusStartFrom = DistillationDefaultParameters.GetValueOrDefault(this.CalculationSettings.Parameters, "DistillationGroupIntoCPlusStartingFrom", 36);
            // The component range defaults to 6 through 40, and the two ends are read as
            // independent keys.
            this.DistillationByComponentBegin = DistillationDefaultParameters.GetValueOrDefault(this.CalculationSettings.Parameters, "DistillationDistillateByComponentBegin", 6);
            this.DistillationByComponentEnd = DistillationDefaultParameters.GetValueOrDefault(this.CalculationSettings.Parameters, "DistillationDistillateByComponentEnd", 40);
            this.IsNeedCorrectionConcentration = DistillationDefaultParameters.GetValueOrDefault(this.CalculationSettings.Parameters, "DistillationAirCorrection", false);
            // This value is fixed here rather than read from parameters; only a derived class can
            // switch it on.
            this.IsUseNameAsGroup = false;
            this.ComponentFractionSortingMode = DistillationDefaultParameters.GetValueOrDefault(this.CalculationSettings.Parameters, "DistillationComponentFractionSorting", DistillationComponentFractionSortingMode.First);

            // These report options come from the same calculation entry as the calculation options
            // above.
            this.CommonReportSections = DistillationDefaultParameters.GetValueOrDefault(this.CalculationSettings.Parameters, "CommonReportSections", "CommonReportShowAll");
            this.ChartHeightCm = DistillationDefaultParameters.GetValueOrDefault(this.CalculationSettings.Parameters, "DistillationChartHeight", 8.0);
            this.CommonNewPdfPage = DistillationDefaultParameters.GetValueOrDefault(this.CalculationSettings.Parameters, "CommonNewPdfPage", false);
            this.RoundFormatDigits = DistillationDefaultParameters.GetValueOrDefault(this.CalculationSettings.Parameters, "DistillationReportRoundFormat", 2);
            // Margins and orientation are looked up under the "ReportEngine" entry among all
            // calculations, not in this calculation's own parameters, so every calculation shares
            // them.
            this.Margins = CombineBase.GetValue(combineSettings.Calculations, "ReportEngine", "ReportPfdMargins", "1");
            // Any orientation other than Portrait makes IsPortrait false, and the Portrait default
            // makes it true when the setting is absent.
            this.IsPortrait = CombineBase.GetValue(combineSettings.Calculations, "ReportEngine", "ReportPageOrientation", PageOrientation.Portrait) == PageOrientation.Portrait;
        }
    }
}
