using System.Linq;
using Welnovel.Chromatogram.DriftCompensation.Process;
using Welnovel.Chromatogram.Model;
using Xunit;

namespace Welnovel.Chromatogram.Processes.Tests
{
    public class DriftCompensationTests
    {
        [Fact]
        public void RemovesTheDriftOfTheChromatogramUnderItsPeaks()
        {
            var fid = Signals.Channel("FID");
            var chromatogram = Signals.Chromatogram(fid);
            var drift = new Process(DriftCompensationProcess.ID);
            // The editor chooses the compensation by the chromatogram itself.
            new DriftCompensationSettings(drift.Extras, chromatogram) { CompensationType = DriftCompensationType.CurrentChromatogram };

            // Recognition runs first so that there are peaks for the compensation to work under.
            Signals.Run(Signals.Data(chromatogram, new Process("Rennodex.Chromatogram.Recognition.Process"), drift));

            // With the drift removed, the signal at 1.0 and 7.5 min is back to the baseline value
            // at time 0. The peak top at 4.0 min keeps its height of 50.
            Assert.Equal(Signals.Baseline(0), fid.Samples.Data[fid.Samples.TimeToIndex(1.0)], 1);
            Assert.Equal(Signals.Baseline(0), fid.Samples.Data[fid.Samples.TimeToIndex(7.5)], 1);
            Assert.Equal(Signals.Baseline(0) + 50, fid.Samples.Data[fid.Samples.TimeToIndex(4.0)], 0);
            // The backup keeps the signal with its drift still in it.
            Assert.Equal(Signals.Baseline(7.5), fid.Samples.BackupData[fid.Samples.TimeToIndex(7.5)], 6);
        }

        [Fact]
        public void APeakRunningToTheEndOfTheChromatogramIsCutToItsLastSample()
        {
            var fid = Signals.Channel("FID");
            // A peak marked from 7.5 to 8.0 min runs up to the end of the signal. The compensation
            // must still flatten the signal up to 7.9 min.
            var peak = new Peak { Name = "Tail", Points = new PeakPoints() };
            peak.Points.Begin.Time = 7.5;
            peak.Points.End.Time = 8.0;
            fid.Peaks.Add(peak);
            var chromatogram = Signals.Chromatogram(fid);
            var drift = new Process(DriftCompensationProcess.ID);
            new DriftCompensationSettings(drift.Extras, chromatogram) { CompensationType = DriftCompensationType.CurrentChromatogram };

            Signals.Run(Signals.Data(chromatogram, drift));

            Assert.Equal(Signals.Baseline(0), fid.Samples.Data[fid.Samples.TimeToIndex(7.0)], 1);
            Assert.Equal(Signals.Baseline(0), fid.Samples.Data[fid.Samples.TimeToIndex(7.9)], 1);
        }
    }
}
