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
            // The found peak near 4.0 min must take this very object, as Assert.Same checks below,
            // and not get a new one.
            named.Retention.Time.Value = 4.02;
            named.Retention.Time.Percent = 5;
            channel.Peaks.Add(named);
            var data = Signals.Data(Signals.Chromatogram(channel), new Process("Rennodex.Chromatogram.Recognition.Process"));

            Signals.Run(data);

            var found = channel.Peaks.Where(p => p.Points != null).OrderBy(p => p.Points.Top.Time).ToArray();
            // Each generated peak is found once, with its top within two decimals and its area
            // within 3 percent.
            Assert.Equal(Signals.Peaks.Length, found.Length);
            for (var i = 0; i < found.Length; i++)
            {
                Assert.Equal(Signals.Peaks[i].Item1, found[i].Points.Top.Time, 2);
                Assert.InRange(found[i].Calculation.Area / Signals.Area(Signals.Peaks[i]), 0.97, 1.03);
            }
            Assert.Same(named, found[1]);
        }

        [Fact]
        public void IntegrationSettingsInTheProcessExtrasOverrideTheChromatogramOnes()
        {
            // The editor's "suggest" run passes its own integration settings this way.
            var channel = Signals.Channel("FID");
            var process = new Process("Rennodex.Chromatogram.Recognition.Process");
            // The key is the type's full name. With a minimum area of 1.5 times the first peak's
            // area, only the peak at 6.0 min is left.
            process.Extras.Item(new Extra { Key = typeof(ProcessIntegration).ToString() }).Value =
                new ProcessIntegration { MinArea = 1.5 * Signals.Area(Signals.Peaks[0]) };

            Signals.Run(Signals.Data(Signals.Chromatogram(channel), process));

            var found = channel.Peaks.Where(p => p.Points != null).ToArray();
            Assert.Equal(6.0, found.Single().Points.Top.Time, 2);
        }
    }
}
