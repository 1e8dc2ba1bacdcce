namespace Welnovel.Analytic31.Combine.Calculations
{
    /// <summary>
    /// Граница концентраций компонента Name [Min; Max], в пределах которой погрешность не выходит из табл. 1
    /// (ГОСТ 31371.7-2020, методики А, Б, В).
    /// </summary>
    public class Gost31371_7_2020_1ComponentRange
    {
        public string Name { get; set; }

        public double Min { get; set; }

        public double Max { get; set; }
    }

    /// <summary>
    /// Строка таблицы неопределенности методики В с видом диапазона для отчёта:
    /// string.Format(RangeViewTemplate, MinView, MaxView).
    /// </summary>
    public class Gost31371_1_2020_1UncertaintyData : UncertaintyData
    {
        public string MinView { get; set; }

        public string MaxView { get; set; }

        public string RangeViewTemplate { get; set; }
    }
}

namespace Welnovel.Analytic31.Combine.Calculations
{
    /// <summary>
    /// Код ошибки хроматограммы в истории природного газа (Gost31371ChromatogramForNatGasHistory.ErrorType,
    /// столбец ErrorType таблицы TBL_Injections): 0 - без ошибки.
    /// </summary>
    public static class ErrorType
    {
        public const int Calibration = 1;
    }

    /// <summary>
    /// Код ошибки хроматограммы результата (то же поле ErrorType, ГОСТ 31371.7-2020 с изменением 1).
    /// </summary>
    public static class ResultErrorType
    {
        public const int Error = ErrorType.Calibration;
    }
}
