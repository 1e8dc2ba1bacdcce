/*
 * Wraps a model channel for the checkup, with peak wrappers built on demand and a Clear that
 * cascades from the channel to each wrapped peak. The normative properties are plain settable
 * values that nothing here reads from the channel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Chromatogram.Checkup.Process
{
    /// <summary>
    /// A channel of a checkup chromatogram with its peaks, its noise reference channel (the matching
    /// channel of the baseline chromatogram) and the detector's allowed values for the checkup.
    /// </summary>
    [Serializable]
    public class ChannelWrapper : ChannelWrapperBase
    {
        public ChromatogramWrapper Chromatogram { get; private set; }

        public ChannelWrapperBase NoiseChannel { get; private set; }

        public ChannelWrapper(Channel channel)
            : base(channel)
        {
        }

        public ChannelWrapper(Channel channel, Channel noiseChannel, ChromatogramWrapper chromatogram)
            : base(channel)
        {
            // A null noise channel leaves NoiseChannel null, so readers must check it.
            NoiseChannel = noiseChannel == null ? null : new ChannelWrapperBase(noiseChannel);
            Chromatogram = chromatogram;
        }

        private IEnumerable<PeakWrapper> _peaks;

        public IEnumerable<PeakWrapper> Peaks
        {
            // Built on first read and cached as an array, so peaks added to the channel later do
            // not appear; Chromatogram is null after the one-argument constructor.
            get { return _peaks ?? (_peaks = Channel.Peaks.Select(peak => new PeakWrapper(peak, this, null, Chromatogram)).ToArray()); }
        }

        public override void Clear(Type clearableAttributeType)
        {
            base.Clear(clearableAttributeType);
            // Reading Peaks here creates the wrappers if none existed yet.
            foreach (var peak in Peaks)
            {
                peak.Clear(clearableAttributeType);
            }
        }

        public double RSDAutosamplerTimeNormative { get; set; }
        public double RSDAutosamplerAreaNormative { get; set; }
        public double RSDAutosamplerHeightNormative { get; set; }
        public double RSDCapillaryNormative { get; set; }
        public double RSDManualTimeNormative { get; set; }
        public double RSDManualAreaNormative { get; set; }
        public double RSDManualHeightNormative { get; set; }
        public double DetectingLimitNormative { get; set; }
    }
}
