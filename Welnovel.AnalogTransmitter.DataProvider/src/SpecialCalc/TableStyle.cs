namespace Welnovel.AnalogTransmitter.DataProvider.SpecialCalc
{
    /// <summary>
    /// Layouts for calculation report tables; the summaries sketch row shapes, and NoBorderTable
    /// draws without borders.
    /// </summary>
    public enum TableStyle
    {
        /// <summary>
        /// |a|mV|
        /// </summary>
        KeyValueTable,

        /// <summary>
        /// |2,3|4,3|2,3|
        /// |a1|b1|a3|b3|
        /// </summary>
        MethodTable,

        /// <summary>
        /// |1,2|3,3|4,5|
        /// |a2|b1|a3|b3|c3|d3|
        /// </summary>
        BaseTable,

        NoBorderTable
    }
}
