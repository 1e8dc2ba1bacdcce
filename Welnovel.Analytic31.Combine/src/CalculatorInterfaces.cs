namespace Welnovel.Analytic31.Combine.Calculations
{
    using System.Collections.Generic;

    // Interfaces of the distillation, composition and repeatability calculators: the members are
    // those the calculators and report builders use through them.

    public interface IFraction : IEditableSortData
    {
        double AvgAbsConcentration { get; }

        double AvgConcentration { get; }

        double Mass { get; }

        double MolCount { get; }

        double MolarMass { get; }

        /// <summary>
        /// Has the same signature as IEditableSortData.Name, so one public property implements
        /// both. Only an explicit implementation could make them differ.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// This is the read side of IEditableSortData.SetSortData, but the interfaces do not tie
        /// the getter to the value last set.
        /// </summary>
        ISortCTFData SortData { get; }

        double Wmass { get; }

        double XMassAbsoluteError { get; }

        double XMolAbsoluteError { get; }

        double Xmol { get; }
    }

    /// <summary>
    /// Count is a property of its own, and nothing in the interface ties it to the number of values
    /// enumerated.
    /// </summary>
    public interface IAvgFraction : IEnumerable<double>
    {
        string Name { get; }

        int Count { get; }

        double AverageConcentration { get; }
    }

    public interface ISortCTFData
    {
        bool HasSulfur { get; }

        bool IsFraction { get; }

        bool IsHydrocarbon { get; }

        bool IsIndividual { get; }

        bool IsMethane { get; }

        string Name { get; }

        double Temperature { get; }
    }

    /// <summary>
    /// Shares Name and Temperature with ISortCTFData without inheriting from it, so neither
    /// interface converts to the other.
    /// </summary>
    public interface IEditableSortData
    {
        void SetSortData(ISortCTFData sortData);

        string Name { get; }

        double Temperature { get; }
    }

    /// <summary>
    /// Has no members, so code can only test whether a type implements it.
    /// </summary>
    public interface IHasSortData
    {
    }

    public interface IDistillationCalculationConfig
    {
        double BoilingTemperatureStep { get; }

        DistillationCalculationType CalculateK1 { get; }

        DistillationCalculationType CalculateMr { get; }

        DistillationCalibrationUnits CalibrationUnits { get; }

        DistillationCorrelation CorrelationMode { get; }

        double CorrelationStep { get; }

        int CtfFirstFractionBeginTemperature { get; }

        int CtfFirstFractionEndTemperature { get; }

        /// <summary>
        /// These lists and Errors are returned as List objects, so a caller can change the config's
        /// contents through the getter.
        /// </summary>
        List<DistCustomTemperatureFraction> CustomTemperatureFractions { get; }

        List<double> CustomTemperaturePoints { get; }

        int DistillationByComponentBegin { get; }

        int DistillationByComponentEnd { get; }

        double DistillationOffPercentStep { get; }

        double DistillationTemperatureStep { get; }

        List<string> Errors { get; }

        DistillationFlashPoint FlashPointMode { get; }

        /// <summary>
        /// IDistillationReportConfig declares GroupIntoCPlus and GroupIntoCPlusStartFrom as
        /// separate members, and nothing here keeps the two pairs equal.
        /// </summary>
        bool GroupIntoCPlus { get; }

        int GroupIntoCPlusStartFrom { get; }

        string Id { get; }

        DistillationInterpolation InterpolationMode { get; }

        bool IsNeedCorrectionConcentration { get; }

        bool IsUseNameAsGroup { get; }

        bool IsVolumeOutputUnit { get; }

        double NormPercent { get; }

        double QfCoefficient { get; }

        double QfWindowBegin { get; }

        double QfWindowEnd { get; }

        DistillationResponseFactor ResponseFactor { get; }

        double Volatility { get; }

        bool VolatilityByAstm6417 { get; }
    }

    public interface IDistillationReportConfig
    {
        double ChartHeightPx { get; }

        string CommonReportSections { get; }

        DistillationComponentFractionSortingMode ComponentFractionSortingMode { get; }

        bool GroupIntoCPlus { get; }

        int GroupIntoCPlusStartFrom { get; }

        double PdfPageWidthPx { get; }

        string RoundFormat { get; }
    }

    /// <summary>
    /// Has no members and T appears in no signature, so it only distinguishes builder types.
    /// </summary>
    public interface IDistillationReportBuilder<T>
    {
    }

    public interface ICompositionResult
    {
        IEnumerable<IFraction> Fractions { get; }

        IFraction CPlusFraction { get; }

        double Density { get; }

        double MolarMass { get; }
    }

    public interface ICompositionCalculatorFractionData
    {
        double AbsConcentration { get; }

        double Concentration { get; }

        double MolarMass { get; }

        string Name { get; }

        ISortCTFData SortData { get; }
    }

    public interface ICompositionCalculatorConfig
    {
        bool CalculateGdGasFactor { get; }

        DistillationCalibrationUnits CalibrationUnits { get; }

        double GasFactor { get; }

        int GroupIntoCPlusStartFrom { get; }

        bool NeedCPlusGroup { get; }

        DistillationResponseFactor ResponseFactor { get; }

        int UgcCPlusGroupStartingFrom { get; }

        bool UgcNeedCPlusGroup { get; }
    }

    public interface ICompositionReportConfig
    {
        DistillationComponentFractionSortingMode ComponentFractionSortingMode { get; }

        int GroupIntoCPlusStartFrom { get; }

        bool NeedCPlusGroup { get; }

        string RoundFormat { get; }

        bool ShowAbsoluteErrors { get; }
    }

    public interface IAverageCompositionCalculatorConfig
    {
        bool UgcNeedCPlusGroup { get; }
    }

    public interface IAbsoluteErrorCalculator
    {
        double CalcWAbsoluteError(IFraction fraction);

        double CalcXAbsoluteError(IFraction fraction);
    }

    public interface IRepeatabilityLimitCalculator
    {
        double CalcRepeatabilityLimit(IAvgFraction fraction);

        double CalcAcceptability(IAvgFraction fraction);
    }

    /// <summary>
    /// Adds no members, so an implementation supplies both the repeatability and the absolute error
    /// calculations.
    /// </summary>
    public interface IExpandedUncertaintyCalculator : IRepeatabilityLimitCalculator, IAbsoluteErrorCalculator
    {
    }

    /// <summary>
    /// Extends the distillation config, so a repeatability config can be passed wherever
    /// IDistillationCalculationConfig is expected.
    /// </summary>
    public interface IRepeatabilityDistillationConfig : IDistillationCalculationConfig
    {
        CompositionCalculationType CalculationType { get; }
    }

    public interface IRepeatabilityResult
    {
        IEnumerable<AverageTable<DistCommonFraction>> AverageTables { get; }

        IEnumerable<string> ExceptionMessages { get; }

        string NormalizationChannelId { get; }
    }

    public interface IRepeatabilityReportConfig
    {
        CompositionCalculationType CalculationType { get; }

        DistillationComponentFractionSortingMode ComponentFractionSortingMode { get; }

        string RoundFormat { get; }
    }
}
