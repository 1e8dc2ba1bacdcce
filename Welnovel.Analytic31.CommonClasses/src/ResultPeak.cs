using Welnovel.Chromatogram.Model;

namespace Welnovel.Analytic31.CommonClasses
{
    /// <summary>
    /// Groups a peak with its channel and its calculation results for condition evaluation.
    /// </summary>
    public class ResultPeak
    {
        public ResultPeak(Peak peak, Channel channel, PeakCalculation calculation)
        {
            Peak = peak;
            Channel = channel;
            Calculation = calculation;
        }

        /// <summary>
        /// Пик
        /// </summary>
        public Peak Peak { get; private set; }
        /// <summary>
        /// Канал, которому принадлежит пик
        /// </summary>
        public Channel Channel { get; private set; }
        /// <summary>
        /// Результаты пика
        /// </summary>
        public PeakCalculation Calculation { get; private set; }
        /// <summary>
        /// Данные, связанные с пиком
        /// </summary>
        public object Settings { get; set; }
    }
}
