/*
 * Collects the parts of a DHA result as settable properties, with no logic of its own. These are
 * the averaged chromatogram, settings, a message, grouped peaks from one or several chromatograms,
 * repeatability data with the two compared chromatogram numbers, hydrocarbon content and ratios,
 * passports, and counts of repeated peaks.
 */
using Welnovel.Chromatogram.Model;
using System.Collections.Generic;

namespace Welnovel.Analytic31.Combine.Calculations {
    public class DhaResults {
        /// <summary>
        /// A const is compiled into the assemblies that use it, so changing this value means
        /// rebuilding them.
        /// </summary>
        public const string DhaKey = "DHA";

        public DhaAverageChromatogramWrapper Chromatogram { get; set; }

        public DhaSettings Settings { get; set; }

        public string Message { get; set; }

        public IEnumerable<DhaPeakWrapper> GroupedPeaks { get; set; }

        public IEnumerable<DhaPeakWrapper> GroupedPeaksSeveralChroms { get; set; }

        public IEnumerable<DhaAveragePeakWrapper> RepeatabilityGroupPeaks { get; set; }

        public Repeatability Repeatability { get; set; }

        public string Chromatogram1Number { get; set; }

        public string Chromatogram2Number { get; set; }

        public HydrocarbonContentInGasolineFraction HydrocarbonContentInGasolineFraction { get; set; }

        public HydrocarbonRatios HydrocarbonRatios { get; set; }

        public IEnumerable<ChromatogramPassport> Passports { get; set; }

        public int RepeatedGroupedPeaksCount { get; set; }

        public int RepeatedRepeatabilityGroupPeaksCount { get; set; }
    }
}
