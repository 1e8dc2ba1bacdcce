using Welnovel.Chromatogram.Model;

namespace Welnovel.Analytic31.Combine.Calculations
{
    /// <summary>
    /// Канал хроматограммы для расчета дистилляционных кривых.
    /// </summary>
    public class DistillationChannel: System.IComparable<DistillationChannel>
    {
        /// <summary>
        /// Конструктор с целыми параметрами.
        /// </summary>
        /// <param name="channel">Канал хроматограммы</param>
        /// <param name="chromatogramNumber">Номер хроматограммы для дальнейшего использования в различении времени удержания нф</param>
        /// <param name="hasNormChannelName">Имеет ли лит. ст. это имя в продукте</param>
        /// <param name="isExistNormChannelFlag">Флаг, что канал нф внесен в список сущ. ли вообще какие-либо каналы нф</param>
        /// <param name="isForHydrocarbonComposition">Канал с углеводородами в принципе</param>
        public DistillationChannel(Channel channel, int chromatogramNumber, bool hasNormChannelName = true, bool isExistNormChannelFlag = true, bool isForHydrocarbonComposition = false)
        {
            // Input channel data for the distillation curve calculation.
            Channel = channel;
            HasNormalizationChannelName = hasNormChannelName;
            // A channel is normalization only when it both has the name and the flag is set;
            // either alone gives false.
            IsNormalization = isExistNormChannelFlag & hasNormChannelName;
            ChromatogramNumber = chromatogramNumber;
            IsForHydrocarbonComposition = isForHydrocarbonComposition;
        }

        /// <summary>
        /// Получить или задать канал.
        /// </summary>
        public Channel Channel { get; private set; }

        /// <summary>
        /// Получить или задать имеет ли это вещество НФ.
        /// </summary>
        public bool HasNormalizationChannelName { get; private set; }

        /// <summary>
        /// Получить или задать является или нет НФ.
        /// </summary>
        public bool IsNormalization { get; private set; }

        /// <summary>
        /// Получить или задать используется ли в расчете углеводородного состава.
        /// </summary>
        public bool IsForHydrocarbonComposition { get; private set; }

        /// <summary>
        /// Distinguishes channels that come from different chromatograms.
        /// </summary>
        public int ChromatogramNumber { get; private set; }

        /// <summary>
        /// Сравнение для сортировки по имени.
        /// </summary>
        public int CompareTo(DistillationChannel channel)
        {
            // Culture-sensitive name order. A null argument or a channel without a name throws
            // here.
            return Channel.Name.CompareTo(channel.Channel.Name);
        }
    }
}
