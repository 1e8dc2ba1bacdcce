/*
 * Serializable records naming a peak, channel or graphic part, which ChromatogramGraphic stores in
 * the report and later matches against loaded data.
 */
using System;

namespace Welnovel.Chromatogram.FReport.Process.Controls
{
    [Serializable]
    internal class PeakId
    {
        public string Name { get; set; }
        public string Channel { get; set; }
        /// <summary>
        /// NaN means the peak had no points and matches any apex time.
        /// </summary>
        public double Time { get; set; }
    }

    [Serializable]
    internal class ChannelId
    {
        public string Name { get; set; }
    }

    [Serializable]
    internal class PartId
    {
        public string Name { get; set; }
        public double Start { get; set; }
        public double End { get; set; }
    }
}
