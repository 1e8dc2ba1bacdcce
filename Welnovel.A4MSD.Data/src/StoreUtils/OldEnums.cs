namespace Welnovel.A4MSD.Data.StoreUtils
{
    /// <summary>
    /// Тип скана
    /// </summary>
    public enum OldScanType
    {
        /// <summary>
        /// Обычный
        /// </summary>
        Normal = 1,
        /// <summary>
        /// SIM-скан
        /// </summary>
        tSim,
        /// <summary>
        /// Выборочное детектирование
        /// </summary>
        China,
    }

    /// <summary>
    /// Тип элементарного скана
    /// </summary>
    public enum OldElementaryScanType
    {
        /// <summary>
        /// Не определён
        /// </summary>
        Unknown = 0,
        /// <summary>
        /// SIM-скан
        /// </summary>
        Sim = 1,
        /// <summary>
        /// Скан с разверткой по массе
        /// </summary>
        Range,
    }

    /// <summary>
    /// Тип параметра-диапазона
    /// </summary>
    public enum OldTypeRangeParameter
    {
        /// <summary>
        /// Игнорируется (не задействован)
        /// </summary>
        Ignore = 0,
        /// <summary>
        /// Единичное целое значение
        /// </summary>
        SingleValue,
        /// <summary>
        /// Целое значение из указанного диапазона
        /// </summary>
        RangeValue,
        /// <summary>
        /// Целое значение из списка
        /// </summary>
        ListValue,
        /// <summary>
        /// Единичное вещественное значение
        /// </summary>
        SingleDoubleValue,
        /// <summary>
        /// Вещественное значение из указанного диапазона
        /// </summary>
        RangeDoubleValue,
        /// <summary>
        /// Вещественное значение из списка
        /// </summary>
        ListDoubleValue,
    }
}
