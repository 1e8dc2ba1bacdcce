using System;
using System.IO;
using Welnovel.Chromatogram.Clean.Process;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.VF.Process;
using Xunit;

namespace Welnovel.Chromatogram.Processes.Tests
{
    public class HousekeepingTests
    {
        [Fact]
        public void CleanMovesOldAnalysesOfTheProjectToTheStore()
        {
            using (var files = new Files().AsDataRoot())
            {
                var old = files.Chromatogram(files.Path("P", ".chromatograms", "old.chrx"), ChromatogramPurpose.Analysis, DateTime.Now.AddDays(-90), 90);
                var calibration = files.Chromatogram(files.Path("P", ".chromatograms", "calibration.chrx"), ChromatogramPurpose.Calibration, DateTime.Now.AddDays(-90), 90);
                var recent = files.Chromatogram(files.Path("P", ".chromatograms", "recent.chrx"), ChromatogramPurpose.Analysis, DateTime.Now, 1);
                var chromatogram = Signals.Chromatogram(new Channel { Name = "FID", IsIntegrable = true });
                chromatogram.Provider = files.Path("P", "current.chrx");
                var clean = new Process(CleanProcess.Id);
                var data = Signals.Data(chromatogram, clean);
                // The old analysis and the calibration are 90 days old against a limit of 60, and
                // recent is new. Only the old analysis is moved; the calibration stays despite its
                // age.
                new CleanProcessSettings(CleanProcess.Id, data, clean.Extras) { Action = ActionType.Move, StoreFolder = files.Path("Store"), DayToDelete = 60 };

                Signals.Run(data);

                // The moved file lands directly in the store folder under its own name.
                Assert.True(File.Exists(files.Path("Store", "old.chrx")));
                Assert.False(File.Exists(old));
                Assert.True(File.Exists(calibration));
                Assert.True(File.Exists(recent));
            }
        }

        [Fact]
        public void VFArchivesOldChromatogramsOfATrueProjectByDay()
        {
            using (var files = new Files().AsDataRoot())
            {
                // 40 days old against a limit of 30 days.
                var day = DateTime.Now.AddDays(-40);
                var old = files.Chromatogram(files.Path("Projects", "P", ".chromatograms", "old.chrx"), ChromatogramPurpose.Analysis, day, 40);
                var calibration = files.Chromatogram(files.Path("Projects", "P", ".chromatograms", "calibration.chrx"), ChromatogramPurpose.Calibration, day, 40);
                var recent = files.Chromatogram(files.Path("Projects", "P", ".chromatograms", "recent.chrx"), ChromatogramPurpose.Analysis, DateTime.Now, 1);
                var chromatogram = Signals.Chromatogram(new Channel { Name = "FID", IsIntegrable = true });
                chromatogram.AnalyseDate = DateTime.Now;
                chromatogram.Provider = files.Path("Projects", "P", "current.chrx");
                var vf = new Process(VFProcess.Id);
                var data = Signals.Data(chromatogram, vf);
                new VFProcessSettings(VFProcess.Id, data, vf.Extras) { ProcessBehavior = ProcessBehavior.Streaming, StoreFolder = files.Path("Store"), DayToDelete = 30 };

                Signals.Run(data);

                // The store is sorted into year, then "MM" plus the month name in the current
                // culture, then day. "x" is a last segment that GetDirectoryName strips again,
                // leaving the day folder.
                var folder = files.Path("Store", day.ToString("yyyy"), day.ToString("MM") + " " + day.ToString("MMMM"), day.ToString("dd"), "x");
                folder = Path.GetDirectoryName(folder);
                Assert.True(File.Exists(Path.Combine(folder, "old.chrx")));
                Assert.False(File.Exists(old));
                // Other purposes are copied and stay in the project.
                Assert.True(File.Exists(Path.Combine(folder, "calibration.chrx")));
                Assert.True(File.Exists(calibration));
                Assert.True(File.Exists(recent));
            }
        }
    }
}
