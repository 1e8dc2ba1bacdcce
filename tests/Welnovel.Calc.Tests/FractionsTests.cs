using System.Linq;
using Fractions;
using Welnovel.Chromatogram.Model;
using Xunit;

namespace Welnovel.Calc.Tests
{
    public class FractionsTests
    {
        [Fact]
        public void MarksUpTheBoilingPointFractionsBetweenTheReferencePeaks()
        {
            var channel = Signals.Integrated("FID");
            var area = channel.Peaks.Sum(p => p.Calculation.Area);
            // Boiling point (Value4) and the end of each reference peak's fraction (Value5), °C.
            foreach (var (name, bp, end) in new[] { ("A", 100.0, 110.0), ("B", 150.0, 160.0), ("C", 200.0, 210.0) })
            {
                channel.Peaks[name].Doubles.Value4 = bp;
                channel.Peaks[name].Doubles.Value5 = end;
            }
            var process = new Process("Rennodex.Chromatogram.Fractions.Id");
            var data = Signals.Data(Signals.Chromatogram(channel), process);
            new FractionsSettings("Rennodex.Chromatogram.Fractions.Id", data, process.Extras)
            {
                ChannelName = "FID",
                FractionsBegin = 1,
                FractionsEnd = 7,
                ProhibitMarkupLeft = 0.5,
                ProhibitMarkupRight = 7.5
            };

            Signals.Run(data);

            // A's fraction ends where 110 °C falls between A (100 °C, 2 min) and B (150 °C, 4 min);
            // B's fraction begins there, and the re-integrated fractions keep the
            // channel's whole area.
            var a = channel.Peaks["A"].Points;
            Assert.Equal(2.4, a.End.Time, 2);
            Assert.Equal(a.End.Time, channel.Peaks["B"].Points.Begin.Time);
            Assert.InRange(channel.Peaks.Where(p => p.Points != null).Sum(p => p.Calculation.Area) / area, 0.999, 1.001);
        }

        [Fact]
        public void ResponseOutsideTheRunIsItsNearestSample()
        {
            // One minute at 10 samples per second; each sample's response is its index.
            var channel = new Channel();
            channel.Samples.Frequency = 10;
            channel.Samples.Data = Enumerable.Range(0, 600).Select(i => (double)i).ToArray();

            Assert.Equal(599, Fractions.Fractions.GetResponce(channel, 2.0, 2.1));
            Assert.Equal(0, Fractions.Fractions.GetResponce(channel, -0.5, -0.4));
        }
    }
}
