using System.Linq;
using Welnovel.Analytic3.ProcessCommand;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.TimeShiftControl.Process;
using Xunit;

namespace Welnovel.Chromatogram.Processes.Tests
{
    public class TimeShiftControlTests
    {
        /// <summary>A component peak found at 'found' minutes, expected at 'expected', with the limit in Doubles[1].</summary>
        private static Peak Peak(string name, double expected, double found, double limit)
        {
            var peak = new Peak { Name = name };
            peak.Retention.Time.Value = expected;
            peak.Points = new PeakPoints();
            peak.Points.Top.Time = found;
            peak.Doubles[1] = limit;
            return peak;
        }

        [Fact]
        public void AsksThePlannerToStopWhenAPeakLeavesItsWindow()
        {
            var fid = new Channel { Name = "FID", IsIntegrable = true };
            // Methane is 0.1 off with a 0.25 limit, so it stays inside its window. Ethane is 0.3
            // off with the same limit, so it is outside.
            fid.Peaks.Add(Peak("Methane", 2.0, 2.1, 0.25));
            fid.Peaks.Add(Peak("Ethane", 4.0, 4.3, 0.25));
            // Propane is a whole minute off, but its limit is 0, and the test expects it not to be
            // named.
            fid.Peaks.Add(Peak("Propane", 6.0, 7.0, 0));
            var control = new Process(TimeShiftControlProcess.Id);
            var data = Signals.Data(Signals.Chromatogram(fid), control);
            new TimeShiftControlProcessSettings(TimeShiftControlProcess.Id, data, control.Extras) { SelectedNumber = 1 };

            Signals.Run(data);

            // Single: the one peak out of its window yields exactly one command.
            var command = Analytic3ProcessCommand.GetCommandsList(data).Single();
            Assert.StartsWith("StopPlanner", command);
            Assert.Contains("Ethane", command);
            Assert.DoesNotContain("Methane", command);
            Assert.DoesNotContain("Propane", command);
        }
    }
}
