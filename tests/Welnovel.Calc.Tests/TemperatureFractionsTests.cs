using System;
using System.IO;
using System.Linq;
using TemperatureFractions;
using Welnovel.Chromatogram.Model;
using Welnovel.Reference;
using Xunit;

namespace Welnovel.Calc.Tests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so every test gets its own folder. The folder is
    /// created here and deleted with its contents in Dispose.
    /// </summary>
    public class TemperatureFractionsTests : IDisposable
    {
        /// <summary>
        /// A fresh Guid in the name keeps parallel or repeated runs from sharing a folder.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "calc-fractions-" + Guid.NewGuid().ToString("N"));

        public TemperatureFractionsTests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void SplitsTheChromatogramIntoBoilingTemperatureFractionsOfTheReference()
        {
            // The user's reference: three n-alkanes with their boiling temperatures.
            var reference = new ReferencePackage();
            foreach (var (name, formula, boiling) in new[] { ("n-C6H14", "C6H14", 68.7), ("n-C8H18", "C8H18", 125.6), ("n-C10H22", "C10H22", 174.1) })
            {
                var component = new Component { Formula = formula, BoilingTemperature = boiling };
                component.Names.Add(name);
                reference.Components.Add(component);
            }
            var path = Path.Combine(_folder, "alkanes.refx");
            // The process reads the reference from a file, by the path given as RefName.
            reference.Serialize(path);

            var channel = Signals.Integrated("FID");
            // This is the total area before the run. Splitting into fractions must keep it to 3
            // decimal places.
            var area = channel.Peaks.Sum(p => p.Calculation.Area);
            channel.Peaks["A"].Name = "n-C6H14";
            channel.Peaks["B"].Name = "n-C8H18";
            channel.Peaks["C"].Name = "n-C10H22";
            var process = new Process(global::TemperatureFractions.TemperatureFractions.id);
            var data = Signals.Data(Signals.Chromatogram(channel), process);
            // With a 10 °C step the fraction boundaries include 120 °C, which the next test puts
            // on a reference boiling temperature.
            new TemperatureFractionsSettings(global::TemperatureFractions.TemperatureFractions.id, data, process.Extras)
            {
                RefName = path,
                FirstFractionEnd = 100,
                FirstFractionBegin = 80,
                TemperatureStep = 10
            };

            Signals.Run(data);

            // After the run the peak carries its reference boiling temperature in Doubles.Value1
            // and its fraction label in Strings.Value0.
            Assert.Equal(125.6, channel.Peaks["n-C8H18"].Doubles.Value1);
            var fractions = channel.Peaks.Where(p => !string.IsNullOrEmpty(p.Strings.Value0)).Select(p => p.Strings.Value0).Distinct().ToArray();
            Assert.True(fractions.Length > 1, string.Join(", ", fractions));
            Assert.Equal(area, channel.Peaks.Sum(p => p.Calculation.Area), 3);
        }

        [Fact]
        public void ABoundaryAtAReferenceBoilingTemperatureSplitsTheFractions()
        {
            var reference = new ReferencePackage();
            foreach (var (name, formula, boiling) in new[] { ("n-C6H14", "C6H14", 70.0), ("n-C8H18", "C8H18", 120.0), ("n-C10H22", "C10H22", 170.0) })
            {
                var component = new Component { Formula = formula, BoilingTemperature = boiling };
                component.Names.Add(name);
                reference.Components.Add(component);
            }
            var path = Path.Combine(_folder, "exact.refx");
            reference.Serialize(path);
            var channel = Signals.Integrated("FID");
            channel.Peaks["A"].Name = "n-C6H14";
            channel.Peaks["B"].Name = "n-C8H18";
            channel.Peaks["C"].Name = "n-C10H22";
            var process = new Process(global::TemperatureFractions.TemperatureFractions.id);
            var data = Signals.Data(Signals.Chromatogram(channel), process);
            new TemperatureFractionsSettings(global::TemperatureFractions.TemperatureFractions.id, data, process.Extras)
            {
                RefName = path,
                FirstFractionEnd = 100,
                FirstFractionBegin = 80,
                TemperatureStep = 10
            };

            Signals.Run(data);

            // The boundary at 120 °C falls on n-C8H18's own boiling temperature and is kept, so
            // 110-120 and 120-130 stay two fractions.
            Assert.Equal("120-130", channel.Peaks["n-C8H18"].Strings.Value0);
        }

        [Fact]
        public void OnItsDefaultSettingsTheBuiltInReferenceGivesTheFractions()
        {
            var channel = Signals.Integrated("FID");
            channel.Peaks["A"].Name = "n-C6H14";
            channel.Peaks["B"].Name = "n-C8H18";
            channel.Peaks["C"].Name = "n-C10H22";
            var process = new Process(global::TemperatureFractions.TemperatureFractions.id);
            var data = Signals.Data(Signals.Chromatogram(channel), process);

            Signals.Run(data);

            // 125.7 differs from the 125.6 written to the user file in the first test. This shows
            // the built-in reference is used when no RefName is set.
            Assert.Equal(125.7, channel.Peaks["n-C8H18"].Doubles.Value1);
            Assert.True(channel.Peaks.Select(p => p.Strings.Value0).Where(a => !string.IsNullOrEmpty(a)).Distinct().Count() > 1);
        }
    }
}
