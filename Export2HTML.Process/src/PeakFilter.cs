namespace Export2HTML
{
    /// <summary>
    ///     Режим фильтрации пиков.
    /// </summary>
    [System.ComponentModel.TypeConverter(typeof(ResourceEnumConverter))]
    public enum PeakFilter
    {
        /// <summary>
        ///     Экспортировать все результаты интегрирования, вид графика и ошибки в расчетах.
        /// </summary>
        All,

        /// <summary>
        ///     Экспортировать все встроенные пики.
        /// </summary>
        Permanent,

        /// <summary>
        ///     Экспортировать все встроенные пики, где концентрация больше 0.
        /// </summary>
        PermanentConcNotZero,

        /// <summary>
        ///     Экспортировать все пики в хроматограмме.
        /// </summary>
        AllPeaks,

        /// <summary>
        ///     Экспортировать все пики в хроматограмме, где концентрация больше 0.
        /// </summary>
        PeaksConcNotZero
    }
}
