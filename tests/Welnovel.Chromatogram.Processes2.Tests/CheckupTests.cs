using System;
using Welnovel.Chromatogram.Checkup.Process;
using Welnovel.Chromatogram.Model;
using Xunit;

namespace Welnovel.Chromatogram.Processes.Tests
{
    public class CheckupTests
    {
        [Fact]
        public void NoiseProcessMeasuresTheDetectorNoiseAndDriftAgainstItsAllowedValues()
        {
            // A baseline run of the flame ionisation detector: a slope of 0.5 mV/min and a ±0.1 mV ripple.
            var fid = new Channel { Name = "FID", IsIntegrable = true };
            fid.Samples.Frequency = Signals.Frequency;
            var data = new double[600 * 20];
            for (var i = 0; i < data.Length; i++)
                data[i] = (Signals.Baseline(fid.Samples.IndexToTime(i)) + (i % 2 == 0 ? 0.1 : -0.1)) / 1000;
            fid.Samples.Data = data;
            var chromatogram = Signals.Chromatogram(fid);
            var noise = new Process(NoiseProcess.ID);

            Signals.Run(Signals.Data(chromatogram, noise));

            var channel = new ChannelWrapper(fid);
            Assert.False(double.IsNaN(channel.NoiseInVolts));
            Assert.True(channel.IsNoiseNormal);
            Assert.Equal(0.5, channel.NoiseNormative);
            Assert.Equal(5, channel.DriftNormative);
        }
    }
}
