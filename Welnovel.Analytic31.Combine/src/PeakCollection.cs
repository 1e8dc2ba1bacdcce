/*
 * For one peak and channel, gathers the matching peak in each non-rejected chromatogram, keeping
 * that chromatogram and channel so Response and CalibrationQuantity can be read per run.
 */
using System.Collections.Generic;
using System.Linq;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Analytic31.Combine.Calculations
{
    public class PeakCollection
    {
        public Peak Peak { get; set; }

        public Channel Channel { get; private set; }

        public Welnovel.Chromatogram.Model.Chromatogram Chromatogram { get; private set; }

        public double Response
        {
            get { return Peak.Response(); }
        }

        public DeltaValue CalibrationQuantity
        {
            get { return Peak.CalibrationQuantity(Chromatogram.Sample); }

        }

        /// <summary>
        /// Returns a lazily evaluated sequence with one entry per non-rejected chromatogram; Peak
        /// is null where the channel or peak is not found, so callers filter and materialize it, as
        /// WrappersFactory does. Null chroms, a null peak or a non-permanent peak give an empty
        /// sequence.
        /// </summary>
        public static IEnumerable<PeakCollection> ParallelPeaks(Peak peak, Channel channel, List<Welnovel.Chromatogram.Model.Chromatogram> chroms,
            ChromatogramPurpose purpose)
        {
            if (chroms == null || peak == null || peak.IsPermanent == false)
            {
                return Enumerable.Empty<PeakCollection>();
            }

            return
                chroms.Where(chromatogram => chromatogram.IsReject == false)
                    .Select(chromatogram => new { chromatogram, c = chromatogram.Channels[channel] })
                    .Select(a => new { a, p = a.c != null ? a.c.Peaks[peak] : null })
                    .Select(a => new PeakCollection(a.p, a.a.c, a.a.chromatogram));

        }

        /// <summary>
        /// Private, so instances come only from ParallelPeaks.
        /// </summary>
        private PeakCollection(Peak peak, Channel channel, Welnovel.Chromatogram.Model.Chromatogram chromatogram)
        {
            Peak = peak;
            Channel = channel;
            Chromatogram = chromatogram;
        }
    }

}
