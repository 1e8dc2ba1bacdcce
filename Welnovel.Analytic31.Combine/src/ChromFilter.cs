namespace Welnovel.Analytic31.Combine.Calculations
{
    /// <summary>
    /// Отбор хроматограмм пакета для расчета.
    /// </summary>
    public enum ChromFilter
    {
        /// <summary>
        /// Values are implicit and follow declaration order, so inserting or reordering a member
        /// renumbers every member after it. Non and None are separate members with different
        /// values.
        /// </summary>
        All,
        AllX,
        CalibAndIndef,
        Calibration,
        CalibrationAndAnalytic,
        CalibrationConc,
        CalibrationsAndSamples,
        DataPackageRemover,
        FromAnalysis,
        Index,
        Individual,
        Non,
        None,
        NotFit,
        OnlyAutoGroup,
        OnlyBest,
        Own,
        Positive,
        Quant,
        Result,
        Sample,
        SampleAndMix,
        Sampling,
        SelectedAll,
        Unknown,
        Verification,
    }
}
