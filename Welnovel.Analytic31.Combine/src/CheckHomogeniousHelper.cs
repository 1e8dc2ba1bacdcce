/*
 * Checks that a set of chromatograms is homogeneous: each permanent peak that has points or is
 * marked undetected must turn up, by peak and channel name, in every chromatogram. Fewer than two
 * chromatograms always pass.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.Chromatogram.Manager;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Analytic31.Combine.Calculations
{
    public static class CheckHomogeniousHelper
    {
        public static bool CheckHomogeneous(this ICollection<Welnovel.Chromatogram.Model.Chromatogram> chromatograms)
        {
            if (chromatograms.Count < 2)
            {
                return true;
            }

            // Keys join the peak name and the channel name; with three chromatograms, a key found
            // only twice forms a group of 2, not 3, so the check returns false.
            if (
                  (from analysis in chromatograms
                   from channel in analysis.Channels
                   from peak in channel.Peaks
                   where peak.IsPermanent &&
                       (peak.Points != null ||
                         peak.Identification == PeakIdentification.Undetected)
                   select peak.Name + channel.Name)
                     .GroupBy(p => p)
                    .ToList()
                .Where(gr => gr.Count() != chromatograms.Count)
                .Any())

            {
                return false;
            }

            return true;
        }

    }
}
