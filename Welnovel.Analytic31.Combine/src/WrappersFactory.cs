/*
 * Builds wrappers from chromatograms. CreateWrappers mirrors each chromatogram's integrable
 * channels and permanent peaks, and gives every peak its parallel peaks from the whole list and
 * its reference component. CreateCalibrationWrappers wraps only calibration chromatograms and adds
 * no channels or peaks.
 */
using System.Collections.Generic;
using System.Linq;
using Welnovel.Chromatogram.Manager;
using Welnovel.Chromatogram.Model;
using Welnovel.Reference;
using Welnovel.Analytic31.Combine.Base;


namespace Welnovel.Analytic31.Combine.Calculations
{
    internal static class WrappersFactory
    {
        public static ChromatogramWrapper1[] CreateWrappers(List<Welnovel.Chromatogram.Model.Chromatogram> chroms, Components components)
        {
            var array = chroms.ToArray();

            var chromatograms = new List<ChromatogramWrapper1>();

            foreach (var chromatogram in array)
            {
                var chromWrapper = new ChromatogramWrapper1 { Chromatogram = chromatogram };

                foreach (var channel in chromatogram.Channels.Where(ch => ch.IsIntegrable))
                {
                    var chanWrapper = new ChannelWrapper1 { Channel = channel };

                    foreach (var peak in channel.Peaks.Where(p => p.IsPermanent))
                    {
                        // Both peak sets search every chromatogram in chroms, this one included,
                        // and keep only entries where a matching peak exists; the component is
                        // found by name, then by group, and may be null.
                        var peakWrapper = new PeakWrapper1
                        {
                            Peak = peak,
                            CalibrationPeaks = PeakCollection.ParallelPeaks(peak, channel, chroms, ChromatogramPurpose.Calibration)
                                .Where(p => p.Peak != null).ToArray(),
                            CalculationPeaks = PeakCollection.ParallelPeaks(peak, channel, chroms, ChromatogramPurpose.Analysis)
                                .Where(p => p.Peak != null).ToArray(),
                            Component = components[peak.Name] ?? components[peak.Group]
                        };

                        // The same wrapper instance goes into both lists, so a change made through
                        // either list shows in both.
                        chanWrapper.Peaks.Add(peakWrapper);
                        chromWrapper.Peaks.Add(peakWrapper);
                    }

                    chromWrapper.Channels.Add(chanWrapper);
                }

                chromatograms.Add(chromWrapper);
            }
            return chromatograms.ToArray();

        }

        public static ChromatogramWrapper1[] CreateCalibrationWrappers(List<Welnovel.Chromatogram.Model.Chromatogram> chroms)
        {
            // An empty input gives null, not an empty array; a non-empty list with no calibration
            // chromatograms gives an empty array.
            return chroms.Count > 0
                ? chroms
                    .Where(ch => ch.Purpose == ChromatogramPurpose.Calibration)
                    .Select(ch => new ChromatogramWrapper1 { Chromatogram = ch })
                    .ToArray()
                : null;

        }
    }
}
