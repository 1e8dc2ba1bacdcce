namespace Welnovel.Analytic31.Calculation.Classes
{
    public enum ReportType
    {
        /// <summary>
        /// полностью встроенный в окно
        /// </summary>
        InlineReport,
        /// <summary>
        /// внешний, отдельным документом
        /// </summary>
        ExternalReport
    }
}
