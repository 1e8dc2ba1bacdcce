using Welnovel.Chromatogram.Model;

namespace Welnovel.Analytic31.CommonClasses
{
    /// <summary>
    /// Хранит пик и соответсвующий канал хроматограммы
    /// </summary>
    public class PeakChannel
    {
        /// <summary>
        /// Both values are stored as given; the constructor checks neither for null and does not
        /// tie the peak to the channel.
        /// </summary>
        public PeakChannel(Peak peak, Channel channel)
        {
            Peak = peak;
            Channel = channel;
        }

        /// <summary>
        /// Пик
        /// </summary>
        public Peak Peak { get; set; }

        /// <summary>
        /// Канал
        /// </summary>
        public Channel Channel { get; set; }
    }
}
