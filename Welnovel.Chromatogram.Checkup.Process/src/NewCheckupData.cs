/*
 * Plain result containers for a checkup report: common settings, comments and one entry per
 * detector holding its settings, the chromatogram sets used for calculation and the leading peaks
 * with their channel and noise channel. Properties are set only within the assembly.
 */
using System.Collections.Generic;

namespace Welnovel.Chromatogram.Checkup.Process
{
    public class NewCheckupReportData
    {
        public CommonSettings CommonSettings { get; internal set; }

        /// <summary>
        /// The list instance is fixed; callers fill it through the getter.
        /// </summary>
        private readonly List<ReportDetector> _detectors = new List<ReportDetector>();
        public List<ReportDetector> Detectors
        {
            get { return _detectors; }
        }

        public string Comments { get; internal set; }
    }

    public class LeadingPeakChannel
    {
        public PeakWrapper Peak { get; internal set; }
        public ChannelWrapper Channel { get; internal set; }
        public ChannelWrapperBase NoiseChannel { get; internal set; }
    }

    public class ReportDetector
    {
        public DetectorSettings DetectorSettings { get; internal set; }
        public ChromatogramWrapper[] CalculationChromatograms { get; internal set; }
        public ChromatogramWrapper[] Calc48HoursChromatograms { get; internal set; }
        public LeadingPeakChannel[] LeadingPeaks { get; internal set; }
        public LeadingPeakChannel[] LeadingPeaks48 { get; internal set; }
    }
}
