using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.StdVolume.Process;
using Xunit;

namespace Welnovel.Chromatogram.Processes.Tests
{
    public class StdVolumeTests
    {
        [Fact]
        public void TurnsTheSampleVolumeToStandardConditionsWithTheRegulatorPressure()
        {
            // The gas regulator's pressure channel, recorded beside the detector signal.
            var pressure = new Channel { Name = "Gas regulator pressure", IsIntegrable = false };
            pressure.Samples.Frequency = Signals.Frequency;
            // The pressure is the same in every sample, so the result does not depend on which
            // sample DpcChannelTime 0.5 lands on.
            pressure.Samples.Data = new double[600];
            for (var i = 0; i < 600; i++)
                pressure.Samples.Data[i] = 1.325;
            var chromatogram = Signals.Chromatogram(new Channel { Name = "FID", IsIntegrable = true }, pressure);
            var process = new Process(StdVolumeProcess.ID);
            new StdVolumeSettings(process.Extras, chromatogram)
            {
                // 100 kPa plus the regulator's 1.325 gives 101.325, so the pressure ratio cancels
                // and only the temperatures remain: 1000 · 273.15 / 293.15 ≈ 931.78.
                Volume = 1000,
                AmbientPressureFromDetector = false,
                AtmospherePressure = 100,
                Dpc = true,
                DpcChannelId = pressure.Name,
                DpcChannelTime = 0.5,
                AddDpcPressureToAtmospherePressure = true,
                AmbientTemperatureFromDetector = false,
                ValveTemperature = 20,
            };

            Signals.Run(Signals.Data(chromatogram, process));

            // 1000 · 101.325 · 273.15 / (293.15 · 101.325)
            Assert.Equal(1000 * 273.15 / 293.15, chromatogram.Sample.Volume.Value, 3);
        }
    }
}
