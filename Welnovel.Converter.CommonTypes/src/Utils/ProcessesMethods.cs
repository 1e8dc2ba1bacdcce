namespace Welnovel.Converter.CommonTypes.Utils
{
    /// <summary>
    /// Quantitation method stored as an integer in the "Method" parameter of the quantitation
    /// process.
    /// </summary>
    public enum ProcessesCalculationMethod
    {
        ABS,
        AREA,
        INTERNAL_STANDART,
        BKP,
        PRESS_ZERO,
        HEIGHT_ZERO
    }

    /// <summary>
    /// Calibration method stored as an integer in the "Method" parameter of the calibration
    /// process.
    /// </summary>
    public enum ProcessesCalibrationMethod
    {
    }
}
