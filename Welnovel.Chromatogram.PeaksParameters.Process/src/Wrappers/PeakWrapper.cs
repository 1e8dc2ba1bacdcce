/*
 * Wrappers that pair model peaks with their channel and copy each peak's sample range into an
 * array. ChannelWrapper keeps only peaks that have points and sit on integrable channels, ordered
 * by apex time. ChromatogramWrapper offers those peaks per channel and also as one time-ordered
 * list across channels. All sequences are deferred LINQ queries, so each enumeration builds new
 * wrappers with fresh copies of the samples.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Chromatogram.PeaksParameters.Process.Wrappers
{
    public class ChannelWrapper
    {
        public Channel Channel { get; private set; }
        
        public ChannelWrapper(Channel channel)
        {
            Channel = channel;
            // A channel that is not integrable yields no peaks at all.
            Peaks = channel.Peaks.
                Where(peak=> channel.IsIntegrable && peak.Points!=null).
                OrderBy(peak => peak.Points.Top.Time).
                Select(peak => new PeakWrapper(peak, channel));
        }

        public IEnumerable<PeakWrapper> Peaks { get; private set; }
    }

    public class PeakWrapper
    {
        public Peak Peak { get; private set; }
        public Channel Channel { get; private set; }
        
        public Double[] Samples { get; private set; }
        
        public PeakWrapper(Peak peak, Channel channel)
        {
            Peak = peak;
            Channel = channel;

            // Both indices are clamped to the channel's data and both are inclusive. A begin index
            // of −3 and an end of 12 over 10 samples give the range 0..9. If end is below begin,
            // the array is empty.
            var beginSamples = Math.Max(channel.Samples.TimeToIndex(peak.Points.Begin.Time, false), 0);
            var endSamples = Math.Min(channel.Samples.TimeToIndex(peak.Points.End.Time, false), channel.Samples.Data.Count - 1);

            var samples = new List<double>();

            for (var i = beginSamples; i <= endSamples; i++)
            {
                samples.Add(channel.Samples.Data[i]);
            }

            // Samples is a copy, so edits such as those made by CutRiders leave the channel data
            // unchanged.
            Samples = samples.ToArray();
        }
    }

    public class ChromatogramWrapper
    {
        public Welnovel.Chromatogram.Model.Chromatogram Chromatogram { get; private set; }

        public ChromatogramWrapper(Welnovel.Chromatogram.Model.Chromatogram chromatogram)
        {
            Chromatogram = chromatogram;
            Channels = chromatogram.Channels.Select(ch => new ChannelWrapper(ch));
            // Pairs each peak with its channel before filtering, so the single cross-channel list
            // can be sorted by apex time.
            Peaks = chromatogram.Channels.SelectMany(channel => channel.Peaks, (channel, peak) => new {channel, peak}).
                Where(c=>c.channel.IsIntegrable && c.peak.Points!=null).
                OrderBy(c => c.peak.Points.Top.Time).
                Select(c => new PeakWrapper(c.peak, c.channel));
        }

        public IEnumerable<PeakWrapper> Peaks { get; private set; }
        public IEnumerable<ChannelWrapper> Channels { get; private set; }

    }
}
