/*
 * Wraps a chromatogram with channel wrappers and one combined list of the peak wrappers from those
 * channels, both filled by WrappersFactory. Number and Date read through the wrapped Chromatogram
 * and fail if it is unset; calibration wrappers leave both lists empty.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Welnovel.Chromatogram.Model;
using DateTime = System.DateTime;

namespace Welnovel.Analytic31.Combine.Calculations
{
    public class ChromatogramWrapper1
    {
        readonly List<ChannelWrapper1> _channels = new List<ChannelWrapper1>();
        readonly ICollection<PeakWrapper1> _peaks = new List<PeakWrapper1>();

        [Browsable(false)]
        public ICollection<ChannelWrapper1> Channels
        {
            get { return _channels; }
        }

        public ICollection<PeakWrapper1> Peaks
        {
            get { return _peaks; }
        }

        [Browsable(false)]
        internal Welnovel.Chromatogram.Model.Chromatogram Chromatogram { get; set; }

        public int Number
        {
            get { return Chromatogram.Number; }
        }

        public DateTime Date
        {
            get { return Chromatogram.AnalyseDate; }
        }
    }
}
