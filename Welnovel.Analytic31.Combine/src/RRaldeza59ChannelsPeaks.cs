using System.Collections.Generic;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Analytic31.Combine.Calculations
{
    /// <summary>
    /// Пики каналов
    /// </summary>
    public class RRaldeza59ChannelsPeaks
    {
        /// <summary>
        /// Канал
        /// </summary>
        public string Channel { get; set; }
        /// <summary>
        /// Пики канала
        /// </summary>
        public List<string> Peaks { get; set; }
        /// <summary>
        /// Данные по пробе
        /// </summary>
        public Samples SamplesData { get; set; }
    }
}
