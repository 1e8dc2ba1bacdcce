using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Welnovel.Chromatogram.Quantitation.Process;
using Welnovel.Chromatogram.Recognition.Process;
using Welnovel.Analytic.ModBus;
using Welnovel.Analytic.ModBus.ModBusParams.ComponentParam;
using Welnovel.Analytic.ModBus.ModBusParams.PropertyParam;
using Welnovel.Analytic.ModBus.ModBusParams.PropertyParam.Wrappers;
using Welnovel.Chromatogram.Model;
using Welnovel.Converter.Logger;
using Welnovel.ModBus.Helpers;
using Welnovel.ModBus.Slave;
using Welnovel.ModBusWcfServer;
using Xunit;

namespace Welnovel.ModBus.Tests
{
    public class SlaveServerTests
    {
        static SlaveServerTests()
        {
            // Set before any logging in this class.
            EventsLogger.CreateFile = false;
        }

        /// <summary>
        /// A run of two peaks, integrated and identified (Recognition) and calculated
        /// (Quantitation) against its method's components CH4 and C2H6.
        /// </summary>
        internal static Chromatogram.Model.Chromatogram ProcessedChromatogram()
        {
            var chromatogram = new Chromatogram.Model.Chromatogram { Name = "Gas" };
            var channel = new Channel { Name = "FID" };
            // At 10 samples per second the two Gaussians peak at 15 s and 40 s. That is 0.25 and
            // 0.67 minutes, the retention times set below.
            channel.Samples.Frequency = 10;
            channel.Samples.Data = Enumerable.Range(0, 600)
                .Select(i => 100 * Math.Exp(-Math.Pow((i - 150) / 8.0, 2)) + 60 * Math.Exp(-Math.Pow((i - 400) / 10.0, 2)))
                .ToArray();
            // Each tuple holds name, retention time and calibration K. K = 2 makes CH4's
            // concentration twice its area, as asserted below.
            foreach (var component in new[] { Tuple.Create("CH4", 0.25, 2.0), Tuple.Create("C2H6", 0.67, 3.0) })
            {
                var peak = new Peak { Name = component.Item1 };
                peak.Retention.Time.Value = component.Item2;
                peak.Retention.Time.Percent = 5;
                peak.Calculation.Time = component.Item2;
                peak.CalibrationFunc = new TabularCalibrationFunction { K = component.Item3 };
                channel.Peaks.Add(peak);
            }
            chromatogram.Channels.Add(channel);

            // Recognition runs first so Quantitation calculates peaks that are already identified.
            var data = new PluginData { Package = new ChromatogramPackage { Chromatogram = chromatogram } };
            ((IProcessPlugin)new RecognitionProcess()).Run(data, new Extras(), new Messages(), new ParallelOptions());
            ((IProcessPlugin)new QuantitationProcess()).Run(data, new Extras(), new Messages(), new ParallelOptions());
            return chromatogram;
        }

        [Fact]
        public void MasterReadsAndWritesRegistersMappedFromProcessedChromatogram()
        {
            var port = Master.FreePort();
            var analytic = new AnalyticModBusProcessor();
            // Without a category the value read back is the concentration. As a Float it takes
            // registers 0 and 1, and the Double ethane takes 2 to 5.
            var methane = new ModBusChromatogramComponentParam { ComponentName = "CH4", ValueType = ComponentParamValueType.Float };
            var ethane = new ModBusChromatogramComponentParam { ComponentName = "C2H6", Category = ComponentParamValueCategory.Area, ValueType = ComponentParamValueType.Double };
            var pressure = new ModBusChromatogramPropertyParam
            {
                ValuePath = "Chromatogram" + WrapperBase.PropertySplitter + "AmbientPressure",
                ValueType = AnalyticParamValueType.Double
            };
            analytic.ModBus.Cache.InputRegisters.AddNew(methane);
            analytic.ModBus.Cache.InputRegisters.AddNew(ethane);
            // Holding registers are addressed apart from input registers, so pressure starts at 0.
            analytic.ModBus.Cache.HoldingRegisters.AddNew(pressure);

            var chromatogram = ProcessedChromatogram();
            var methanePeak = chromatogram.Channels.Single().Peaks.Single(p => p.Name == "CH4");
            var ethaneArea = chromatogram.Channels.Single().Peaks.Single(p => p.Name == "C2H6").Calculation.Area;
            Assert.True(ethaneArea > 0);
            Assert.Equal(2 * methanePeak.Calculation.Area, methanePeak.Calculation.Concentration.Value, 9);
            analytic.Chromatogram = chromatogram;

            using (var server = new ModBusServiceManager(new Server { Ip = IPAddress.Loopback, Port = port }))
            using (var master = new Master(port))
            {
                Assert.True(server.RegisterDevice(7, "analytic", analytic.ModBus.Cache));
                // A second registration of device 7 is refused.
                Assert.False(server.RegisterDevice(7, "panel", new Cache()));

                // Six registers: two for methane and four for ethane. The length 15 counts unit,
                // function, byte count and 12 data bytes. Data starts at byte 9, so ethane starts
                // at 13.
                var reply = master.Send(Master.Tcp(1, 7, ModBusParser.FUNC_READ_INPUT_REGISTERS, 0, 0, 0, 6));
                Assert.Equal(new byte[] { 0, 1, 0, 0, 0, 15, 7, 4, 12 }, reply.Take(9));
                Assert.Equal((float)methanePeak.Calculation.Concentration.Value, Master.Single(reply, 9));
                Assert.Equal(ethaneArea, Master.Double(reply, 13));

                // Device 8 is not registered, so it is answered with slave device failure.
                Assert.Equal(new byte[] { 0, 2, 0, 0, 0, 3, 8, ModBusParser.FUNC_ERROR, ModBusParser.ERROR_SLAVE_DEVICE_FAILURE },
                    master.Send(Master.Tcp(2, 8, ModBusParser.FUNC_READ_INPUT_REGISTERS, 0, 0, 0, 6)));

                // The master writes the ambient pressure into the chromatogram and reads it back.
                var registers = Master.Registers(101.325);
                // Four registers at address 0 with byte count 8, holding the double low word
                // first.
                var written = master.Send(Master.Tcp(3, new byte[] { 7, ModBusParser.FUNC_WRITE_MULTIPLE_REGISTER, 0, 0, 0, 4, 8 }.Concat(registers).ToArray()));
                // Skipping the 6-byte header, the reply echoes unit, function, address and
                // quantity.
                Assert.Equal(new byte[] { 7, ModBusParser.FUNC_WRITE_MULTIPLE_REGISTER, 0, 0, 0, 4 }, written.Skip(6).Take(6));
                Assert.Equal(101.325, chromatogram.AmbientPressure);
                Assert.Equal(new byte[] { 0, 4, 0, 0, 0, 11, 7, 3, 8 }.Concat(registers),
                    master.Send(Master.Tcp(4, 7, ModBusParser.FUNC_READ_HOLDING_REGISTERS, 0, 0, 0, 4)));

                // Unregistering the only device leaves none.
                server.UnRegisterDevice(7, "analytic");
                Assert.Empty(server.GetRegisteredDevices());
            }
        }
    }
}
