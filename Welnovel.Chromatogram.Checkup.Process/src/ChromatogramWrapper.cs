/*
 * Wraps a chromatogram model for checkup processing, optionally paired with a second noise
 * chromatogram. Channels are built lazily from the integrable channels, each matched to its noise
 * counterpart, and peaks are flattened from those channels; both lists are cached after first
 * access. Graph X limits are read back from a buffer published to the plot through the message
 * aggregator, while Y limits and message texts are kept in the chromatogram's Extras.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Welnovel.Chromatogram.Checkup.Process.Helpers;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;
using Welnovel.Chromatogram.Checkup.Process.Properties;

namespace Welnovel.Chromatogram.Checkup.Process
{
    [Serializable]
    public class ChromatogramWrapper : WrapperBase
    {
        public Welnovel.Chromatogram.Model.Chromatogram Chromatogram { get; private set; }

        /// <summary>
        /// Stays null with the one-argument constructor or a null noise chromatogram; then every
        /// channel wrapper gets a null noise channel.
        /// </summary>
        internal ChromatogramWrapper NoiseChromatogram { get; private set; }

        public ChromatogramWrapper(Welnovel.Chromatogram.Model.Chromatogram chromatogram)
        {
            Chromatogram = chromatogram;
        }

        public ChromatogramWrapper(Welnovel.Chromatogram.Model.Chromatogram chromatogram, Welnovel.Chromatogram.Model.Chromatogram noiseChromatogram)
        {
            Chromatogram = chromatogram;
            NoiseChromatogram = noiseChromatogram == null ? null : new ChromatogramWrapper(noiseChromatogram);
        }

        private List<ChannelWrapper> _channels;

        public List<ChannelWrapper> Channels
        {
            get
            {
                // Built once and cached, so model channels added later are not seen. Only
                // integrable channels are wrapped, and each gets the first noise channel with the
                // same Name or the same non-empty OriginalId.
                return _channels ?? (_channels = Chromatogram.Channels.Where(channel => channel.IsIntegrable)
                                        .Select(channel => new ChannelWrapper(channel,
                                                                              NoiseChromatogram == null ? null : NoiseChromatogram.Chromatogram.Channels.FirstOrDefault(
                                                                                  ch =>
                                                                                  ch.Name == channel.Name ||
                                                                                  (!string.IsNullOrEmpty(ch.OriginalId) && ch.OriginalId == channel.OriginalId)), this)).ToList());
            }
        }

        private IEnumerable<PeakWrapper> _peaks;

        public IEnumerable<PeakWrapper> Peaks
        {
            // Cached as an array on first read, which also builds Channels.
            get { return _peaks ?? (_peaks = Channels.SelectMany(channelWrapper => channelWrapper.Peaks, (channelWrapper, peakWrapper) => peakWrapper).ToArray()); }
        }

        public override void Clear(Type clearableAttributeType)
        {
            // Base state is cleared first, then each channel wrapper.
            base.Clear(clearableAttributeType);
            foreach (var channelWrapper in Channels)
            {
                channelWrapper.Clear(clearableAttributeType);
            }
        }

        public PeakWrapper GetSamePeak(PeakWrapper peak)
        {
            // Matches on channel name and peak name, so a peak from another chromatogram can find
            // its counterpart here; returns null if none matches.
            return Peaks.FirstOrDefault(p => p.Channel.Name == peak.Channel.Name && p.Name == peak.Name);
        }

        public double GraphMinX
        {
            get
            {
                // Whatever handles the ChromatogramPlot message fills slot 0 with min X and slot 1
                // with max X during Publish; if nothing fills it, 0 is returned.
                var xes = new double[2];
                MessageAggregator.Publish(xes, "ChromatogramPlot");
                return xes[0];
            }
        }

        public double GraphMaxX
        {
            get
            {
                var xes = new double[2];
                MessageAggregator.Publish(xes, "ChromatogramPlot");
                return xes[1];
            }
        }

        public double GraphMinY
        {
            // Stored in the chromatogram's Extras, keyed from the executing accessor, defaulting
            // to 0.
            get { return ExtraValue.GetValue<double>(MethodBase.GetCurrentMethod(), Chromatogram.Extras, 0d, false); }
            set { ExtraValue.Setvalue<double>(MethodBase.GetCurrentMethod(), Chromatogram.Extras, value, "", false, ""); }
        }

        public double GraphMaxY
        {
            get { return ExtraValue.GetValue<double>(MethodBase.GetCurrentMethod(), Chromatogram.Extras, 0d, false); }
            set { ExtraValue.Setvalue<double>(MethodBase.GetCurrentMethod(), Chromatogram.Extras, value, "", false, ""); }
        }

        public ChromatogramSample Sample
        {
            get { return Chromatogram.Sample; }
        }

        public string SensitivityMessages
        {
            // These go through the base class helpers, with a resource text passed on writes.
            get { return GetValue<string>(MethodBase.GetCurrentMethod(), Chromatogram.Extras, string.Empty, true); }
            set { Setvalue<string>(MethodBase.GetCurrentMethod(), Chromatogram.Extras, value, Resources.ChromatogramWrapper_SensitivityMessages, true, ""); }
        }
        public string CheckupMessages
        {
            get { return GetValue<string>(MethodBase.GetCurrentMethod(), Chromatogram.Extras, string.Empty, true); }
            set { Setvalue<string>(MethodBase.GetCurrentMethod(), Chromatogram.Extras, value, Resources.ChromatogramWrapper_CheckupMessages, true, ""); }
        }
    }
}
