namespace LiquidAutosampler.Helpers
{
    /// <summary>
    /// Current stage on calibration
    /// </summary>
    internal enum CalibrationStages
    {
        /// <summary>
        ///  Calibration process was ended completely.
        /// </summary>
        CompleteCalibration = 1,

        /// <summary>
        ///  Calibration process was ended because of some problems.
        /// </summary>
        CancelCalibration = 2,

        /// <summary>
        ///  Setting calibration Vial #1 position is active.
        /// </summary>
        Vial1CalibrationPosition = 3,

        /// <summary>
        ///  Setting calibration Vial #61 position is active.
        /// </summary>
        Vial61CalibrationPosition = 4,

        /// <summary>
        ///  Setting solvetn A position is active.
        /// </summary>
        SolventACalibrationPosition = 5,

        /// <summary>
        ///  Setting solvetn C position is active.
        /// </summary>
        SolventCCalibrationPosition = 6,

        /// <summary>
        ///  Setting washing port position is active.
        /// </summary>
        WashingPortCalibrationPosition = 7,

        /// <summary>
        ///  Setting tap position is active.
        /// </summary>
        TapCalibrationPosition = 8
    }
}
