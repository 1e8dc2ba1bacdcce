namespace Welnovel.Analytic31.CommonClasses.Connection
{
    /// <summary>
    /// Capacity is the potential size and Count the part in use, so Count should not exceed
    /// Capacity.
    /// </summary>
    public interface IRecordData
    {
        /// <summary>
        /// Потенциальная емкость
        /// </summary>
        int Capacity { get; }

        /// <summary>
        /// Актуальная емкость
        /// </summary>
        int Count { get; }

        /// <summary>
        /// Создает копию объекта
        /// </summary>
        IRecordData Clone();
    }
}
