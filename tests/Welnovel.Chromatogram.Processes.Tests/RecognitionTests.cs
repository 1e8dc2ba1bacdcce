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
                Assert.InRange(found[i].Calculation.Area / Signals.Area(Signals.Peaks[i]), 0.97, 1.03);
            }
            Assert.Same(named, found[1]);
        }
    }
}
