using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;
using GasCalculator2;
using GasCalculator2.Model;
using Xunit;

namespace Welnovel.Exports.Tests
{
    /// <summary>The calculations behind GasCalculator2's window, through its view model (no WPF type is loaded).</summary>
    public class GasCalculatorTests
    {
        private static void WaitFor(Func<bool> condition)
        {
            var watch = Stopwatch.StartNew();
            while (!condition() && watch.ElapsedMilliseconds < 30000)
                Thread.Sleep(10);
        }

        [Fact]
        public void StartValuesGiveColumnFlowVelocityDeadTimeAndSplitFlow()
        {
            var calculator = new GasCalculatorViewModel().SimpleGasCalculator;

            // Nitrogen through 30 m x 0.32 mm at 50 °C with 50 kPa gauge inlet and atmospheric outlet:
            // Poiseuille flow of a compressible gas, 1.537 ml/min at 25 °C and 101.3 kPa. The window's
            // calculations run in the background, each reading what the others write, so the results
            // agree to the rounding of the values they read.
            Func<bool> done = () => Math.Abs(calculator.GasFlow - 1.537) < 0.001
                && Math.Abs(calculator.DischargeFlow - 10 * calculator.GasFlow) < 1e-3
                && Math.Abs(calculator.DeadTime - 3000 / (60 * calculator.SpeedGas)) < 1e-3;
            WaitFor(done);
            Assert.Equal(1.537, calculator.GasFlow, 3);
            Assert.Equal(10 * calculator.GasFlow, calculator.DischargeFlow, 1e-3);
            Assert.Equal(3000 / (60 * calculator.SpeedGas), calculator.DeadTime, 1e-3);
        }

        [Fact]
        public void ShippedListsFeedTheVaporVolumeAndItsLinerOverflowMark()
        {
            var model = new GasCalculatorViewModel();
            Assert.Equal(4, model.Liners.Count);
            var methanol = model.Solvents.Single(s => s.Name == "Метанол");
            var vapor = model.VaporVolumeCalculator;
            Assert.Same(model.Liners[0], vapor.Liner);

            vapor.Solvent = methanol;

            // 1 µl of methanol at 200 °C and 100 kPa gauge: n·R·T/p.
            var expected = 1e6 * (1 * 0.792 / 1000 / 32.04) * 8.31445980 * 473.15 / 201.325;
            WaitFor(() => Math.Abs(vapor.VaporVolume - expected) < 1e-6 && vapor.IsVaporVolumeColor == true);
            Assert.Equal(expected, vapor.VaporVolume, 6);
            // 483 µl of vapour overflow the 250 µl liner.
            Assert.True(vapor.IsVaporVolumeColor);
        }

        [Fact]
        public void RawDataReadsBackOnlyTheTypeAskedFor()
        {
            using (var stream = new MemoryStream())
            {
                Serializer.SerializeToRaw(new Liner { Name = "Split", Volume = 250 }, stream);
                Serializer.SerializeToRaw(new Version(1, 2), stream);
                stream.Position = 0;
                Assert.Equal(250, Serializer.DeserializeFromRaw<Liner>(stream).Volume);
                Assert.Throws<SerializationException>(() => Serializer.DeserializeFromRaw<object>(stream));
            }
        }
    }
}
