namespace Welnovel.Converter.Analytic3Plugin.DataClasses
{
    /// <summary>
    /// Calibration function codes of a component as the converter's common form carries them
    /// (CalcFuncType).
    /// </summary>
    public enum CalFuncType
    {
        StraightWithZeroInterception,
        Straight,
        Parabolic,
        Exponentiation,
        Logariphmic,
        Adding,
        Broken3RdDegree,
        Polynomial3Degree,
        Polynomial3DegreeNonZero,
        Average
    }

    /// <summary>
    /// Identification codes of a component as the converter's common form carries them
    /// (IdentifyType). The first three have the numbers of the model's PeakIdentification
    /// members they are read as (Usual, Reper, Undetected), which is what a save writes back.
    /// </summary>
    public enum Value
    {
        Unidentified = 0,
        ByStandard = 1,
        NotFount = 2,
        Undef = 3,
        Main = 4
    }
}
