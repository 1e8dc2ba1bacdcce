/*
 * Runs the recognition process on the synthetic three-peak FID trace and checks what it finds,
 * integrates and names. Named peaks enter with an expected retention time and a 5 % window. Found
 * areas are compared with the Gaussian area that Signals.Area gives.
 */
using System.Linq;
using Welnovel.Chromatogram.Model;
using Xunit;

namespace Welnovel.Chromatogram.Processes.Tests
{
    public class RecognitionTests
    {
        [Fact]
        public void FindsIntegratesAndIdentifiesThePeaks()
        {
            var channel = Signals.Channel("FID");
            var named = new Peak { Name = "Benzene" };
            // 5 % of 4.02 is 0.201, so the window 3.819–4.221 min holds only peak B at 4.0.
            named.Retention.Time.Value = 4.02;
            named.Retention.Time.Percent = 5;
            channel.Peaks.Add(named);
            var data = Signals.Data(Signals.Chromatogram(channel), new Process("Rennodex.Chromatogram.Recognition.Process"));

            Signals.Run(data);

            var found = channel.Peaks.Where(p => p.Points != null).OrderBy(p => p.Points.Top.Time).ToArray();
            Assert.Equal(Signals.Peaks.Length, found.Length);
            for (var i = 0; i < found.Length; i++)
            {
                Assert.Equal(Signals.Peaks[i].Item1, found[i].Points.Top.Time, 2);
                // The reference area for peak A, for example, is 100 × 0.05 × √(2π) × 60 ≈ 752.
                Assert.InRange(found[i].Calculation.Area / Signals.Area(Signals.Peaks[i]), 0.97, 1.03);
            }
            // The named Peak object itself, not a new one, must take the middle peak's points.
            Assert.Same(named, found[1]);
        }

        [Fact]
        public void IntegrationSettingsInTheProcessExtrasOverrideTheChromatogramOnes()
        {
            // The editor's "suggest" run passes its own integration settings this way.
            var channel = Signals.Channel("FID");
            var process = new Process("Rennodex.Chromatogram.Recognition.Process");
            // The key is the type's full name. MinArea 1.5 × 752 ≈ 1128 rejects A (752) and B
            // (376) and keeps only C (≈ 1504).
            process.Extras.Item(new Extra { Key = typeof(ProcessIntegration).ToString() }).Value =
                new ProcessIntegration { MinArea = 1.5 * Signals.Area(Signals.Peaks[0]) };

            Signals.Run(Signals.Data(Signals.Chromatogram(channel), process));

            var found = channel.Peaks.Where(p => p.Points != null).ToArray();
            Assert.Equal(6.0, found.Single().Points.Top.Time, 2);
        }

        [Fact]
        public void APeakInTheWindowsOfTwoNamedPeaksGoesToTheNearerOnly()
        {
            var channel = Signals.Channel("FID");
            var benzene = new Peak { Name = "Benzene" };
            benzene.Retention.Time.Value = 4.02;
            benzene.Retention.Time.Percent = 5;
            var toluene = new Peak { Name = "Toluene" };
            // Toluene's window, 3.95 ± 0.1975, also holds the peak at 4.0, but Benzene's expected
            // time is 0.02 min away against Toluene's 0.05.
            toluene.Retention.Time.Value = 3.95;
            toluene.Retention.Time.Percent = 5;
            channel.Peaks.Add(benzene);
            channel.Peaks.Add(toluene);

            var chromatogram = Signals.Chromatogram(channel);
            // A dead time is set so that the retention factor of the unmatched peak can be
            // checked.
            chromatogram.ProcessIdentification.DeadTime = 1;

            Signals.Run(Signals.Data(chromatogram, new Process("Rennodex.Chromatogram.Recognition.Process")));

            Assert.Equal(4.0, benzene.Points.Top.Time, 2);
            // The single peak in both windows went to Benzene, so Toluene is left with no points.
            Assert.Null(toluene.Points);
            // The unmatched peak keeps the retention factor of its expected time: 3.95 / 1 - 1.
            Assert.Equal(2.95, toluene.Calculation.RetentionFactor, 6);
        }
    }
}
