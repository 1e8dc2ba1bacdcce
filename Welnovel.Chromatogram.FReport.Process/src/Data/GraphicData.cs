/*
 * Cuts a chromatogram's drawable channels into time sections for the report's charts. The
 * constructor filters the channels and sorts them by name. It then either passes them all to Split
 * together, so each section holds every channel, or passes each channel alone, giving each channel
 * its own run of sections. Split takes the time span from the channel that ends latest and yields
 * consecutive windows of the section width, and Parts exposes the collected list.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;

namespace Welnovel.Chromatogram.FReport.Process.Data
{
    /// <summary>
    /// One chart section: the channels drawn, its time window and an m/z label, with Name joining
    /// the channel names by "; ".
    /// </summary>
    [System.Serializable]
    public class GraphicPart
    {
        public string Name { get { return string.Join("; ", Channels.Select(ch => ch.Name)); } }
        public double StartTime { get; set; }
        public double EndTime { get; set; }

        [Browsable(false)] public IEnumerable<Channel> Channels { get; set; }

        public string Mz { get; set; }
    }

    public class GraphicData
    {
        #region Private Data

        private readonly List<GraphicPart> _parts = new List<GraphicPart>();

        #endregion

        #region Constructor

        public GraphicData(Model.Chromatogram chromatogram, bool channelsOnOneChart, double chromatogramSectionWidth, bool diagnosticsVisible)
        {
            var channels = chromatogram.Channels.Where(ch =>
                {
                    var shouldDraw = PluginHelper.Convert(ch);
                    // A channel is kept when it is integrable, or when diagnostics are shown and
                    // the plugin conversion returns null or true.
                    return ch.IsIntegrable | (diagnosticsVisible && (shouldDraw == null || Equals(shouldDraw, true)));
                })
                .OrderBy(ch => ch.Name)
                .ToArray();

            // The length check matters because Split's Aggregate throws on an empty array.
            if(channelsOnOneChart && channels.Length > 0)
            {
                _parts.AddRange(Split(channels, chromatogramSectionWidth));
            }
            else
            {
                foreach(var channel in channels)
                    _parts.AddRange(Split(new[] { channel }, chromatogramSectionWidth));
            }
        }

        private static IEnumerable<GraphicPart> Split(Channel[] channels, double interval)
        {
            // Picks the channel with the largest Samples.EndTime; on a tie the later channel wins.
            var maxChannel = channels.Aggregate((curChannel, channel) => curChannel.Samples.EndTime > channel.Samples.EndTime ? curChannel : channel);

            // A zero, negative or NaN width becomes one section covering the whole span, because
            // the width is clamped to the span below.
            interval = (interval <= 0 || double.IsNaN(interval)) ? double.MaxValue : interval;

            // Holds the mass, with no decimals, of the first identification on the first permanent
            // identified peak, or stays empty.
            var mz = "";
            if (maxChannel.Peaks.Where(p => p.IsPermanent && p.MsdIdentifications.Count > 0).Any())
            {
                var spectra = maxChannel.Peaks.FirstOrDefault(p => p.IsPermanent && p.MsdIdentifications.Count>0);
                if (spectra != null)
                {
                    mz = spectra.MsdIdentifications[0].Mass.ToString("F0");
                }
            }

            var startTime = maxChannel.Samples.StartTime;
            var timeLeng = maxChannel.Samples.IndexToTime(maxChannel.Samples.Data.Count - 1, false) - startTime;

            if (timeLeng < interval)
                interval = timeLeng;

            // Example: a span of 25 and a width of 10 yield windows starting 0, 10 and 20 after
            // the start; the last one ends at 30, beyond the data. A span of zero or less yields
            // nothing.
            while (timeLeng > 0)
            {
                yield return new GraphicPart
                {
                    Channels = channels,
                    StartTime = startTime,
                    EndTime = startTime + interval,
                    Mz = mz
                };

                // Ready to next section
                timeLeng -= interval;
                startTime += interval;
            }
        }

        public IEnumerable<GraphicPart> Parts
        {
            get { return _parts; }
        }

        #endregion
    }
}
