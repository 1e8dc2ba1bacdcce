using Welnovel.Chromatogram.Air.Process;
using Welnovel.Chromatogram.Model;
using Xunit;

namespace Welnovel.Chromatogram.Processes.Tests
{
    public class AirTests
    {
        [Fact]
        public void SetsTheDilutionOfAnAirSampleAtNormalConditions()
        {
            var chromatogram = Signals.Chromatogram(new Channel { Name = "FID", IsIntegrable = true });
            // 1 ml of extract from 2 l of air sampled at 20 °C and 101.325 kPa (the editor's units by default).
            chromatogram.Extras.Add(new Extra { Key = "ExtractVolume", Value = 1.0 });
            chromatogram.Extras.Add(new Extra { Key = "SampleVolume", Value = 2.0 });
            chromatogram.Extras.Add(new Extra { Key = "SamplingTemperature", Value = 20.0 });
            chromatogram.Extras.Add(new Extra { Key = "SamplingPressure", Value = 101.325 });

            Signals.Run(Signals.Data(chromatogram, new Process(AirProcess.Id)));

            // 1000 µl / 2 m³ = 500, to 0 °C: × 293.15 / 273.15; µg of the calibration in mg/m³: × 1.
            Assert.Equal(500 * 293.15 / 273.15, chromatogram.Sample.Dilution, 1);
        }
    }
}
