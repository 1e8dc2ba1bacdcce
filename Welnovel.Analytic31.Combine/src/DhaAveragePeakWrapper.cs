/*
 * Combines one peak as found in several parallel chromatograms into a single wrapper carrying
 * averaged percentages. The constructor builds one per-chromatogram wrapper for each entry of
 * parallelChromatograms, in that order, then averages the mass, molar and volume percentages and
 * the ASTM mass and molar percentages across them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.Chromatogram.Model;
using Welnovel.Reference;

namespace Welnovel.Analytic31.Combine.Calculations
{
    public class DhaAveragePeakWrapper : DhaPeakWrapper
    {
        public DhaPeakWrapper[] ParallelPeaks { get; private set; }

          public DhaAveragePeakWrapper(Peak peak, Channel channel, Chromatogram.Model.Chromatogram chromatogram, Component component, DhaSettings settings, DhaPeakWrapper[] parallelPeaks, DhaChromatogramWrapper[] parallelChromatograms)
            : base(peak, channel, chromatogram, component, settings)
        {
            var parallelPeaksList = new List<DhaPeakWrapper>();
            foreach (var chrom in parallelChromatograms)
            {
                // A chromatogram with no matching peak gets a fresh wrapper over the given peak,
                // whose calculated percentages start at 0, so it pulls the average down: mass
                // percents 1.2 and none average to 0.6.
                var p = parallelPeaks.FirstOrDefault(p1 => p1.Peak.FindOwner<Chromatogram.Model.Chromatogram>() == chrom.Chromatogram) ?? new DhaPeakWrapper(peak, channel, chrom.Chromatogram, component, settings);
                parallelPeaksList.Add(p);
            }
            while (parallelPeaksList.Count < parallelChromatograms.Length)
            {
                var p = new DhaPeakWrapper(peak, channel, chromatogram, component, settings) {Area = 0};
                parallelPeaksList.Add(p);
            }

            ParallelPeaks = parallelPeaksList.ToArray();

            // Average throws on an empty sequence, so at least one parallel chromatogram is
            // required.
            MassPerc = parallelPeaksList.Average(p => p.MassPerc);
            MolarPerc = parallelPeaksList.Average(p => p.MolarPerc);
            VolumePerc = parallelPeaksList.Average(p => p.VolumePerc);
            MassPercASTM = parallelPeaksList.Average(p => p.MassPercASTM);
            MolarPercASTM = parallelPeaksList.Average(p => p.MolarPercASTM);
        }


        /// <summary>
        /// ParallelPeak1 needs at least one entry; ParallelPeak2 gives null when there is only one.
        /// </summary>
        public DhaPeakWrapper ParallelPeak1
        {
            get { return ParallelPeaks[0]; }
        }
        public DhaPeakWrapper ParallelPeak2
        {
            get { return ParallelPeaks.Length >= 2 ? ParallelPeaks[1] : null; }
        }
    }
}
