namespace Welnovel.Analytic31.CommonClasses
{
    /// <summary>
    /// Результат очистки каналов
    /// </summary>
    public class CleanChannelResult
    {
        /// <summary>
        /// Количество каналов
        /// </summary>
        public int CountChannels { get; set; }

        /// <summary>
        /// Количество пиков
        /// </summary>
        public int CountPeaks { get; set; }

        /// <summary>
        /// Пуст ли результат
        /// </summary>
        public bool IsEmpty => CountChannels == 0 && CountPeaks == 0;
    }
}
