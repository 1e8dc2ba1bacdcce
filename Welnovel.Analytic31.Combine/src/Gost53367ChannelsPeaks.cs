/*
 * Pairs a channel with its list of shared peak names and the sample data those peaks belong to.
 */
using Welnovel.Chromatogram.Model;
using System.Collections.Generic;

namespace Welnovel.Analytic31.Combine.Calculations
{

    /// <summary>
    /// 通道号 : 共用峰
    /// </summary>
    public class Gost53367ChannelsPeaks
    {
        public string Channel { get; set; }
        public List<string> Peaks { get; set; }

        public Samples SamplesData { get; set; }
    }
}
