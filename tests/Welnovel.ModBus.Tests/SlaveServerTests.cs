using System;
using System.Linq;
using System.Net;
using Welnovel.Analytic.ModBus.ModBusParams.ComponentParam;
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
            EventsLogger.CreateFile = false;
        }

        internal static Chromatogram.Model.Chromatogram ProcessedChromatogram()
        {
            var chromatogram = new Chromatogram.Model.Chromatogram { Name = "Gas" };
            var channel = new Channel { Name = "FID" };
            channel.Samples.Data = new[] { 0.0, 1.5, 4.0, 1.5, 0.0, 2.0, 5.0, 2.0, 0.0 };
            var methane = new Peak { Name = "CH4" };
            methane.Calculation.Concentration.Value = 2.5;
            var ethane = new Peak { Name = "C2H6" };
            ethane.Calculation.Concentration.Value = 0.75;
            channel.Peaks.Add(methane);
            channel.Peaks.Add(ethane);
            chromatogram.Channels.Add(channel);
            return chromatogram;
        }

        [Fact]
        public void MasterReadsRegistersMappedFromProcessedChromatogram()
        {
            var port = Master.FreePort();
            var slave = new SlaveClient();
            var methane = new ModBusChromatogramComponentParam { ComponentName = "CH4", ValueType = ComponentParamValueType.Float };
            var ethane = new ModBusChromatogramComponentParam { ComponentName = "C2H6", ValueType = ComponentParamValueType.Double };
            slave.Cache.InputRegisters.AddNew(methane);
            slave.Cache.InputRegisters.AddNew(ethane);
            var chromatogram = ProcessedChromatogram();
            methane.Update(chromatogram);
            ethane.Update(chromatogram);

            using (var server = new ModBusServiceManager(new Server { Ip = IPAddress.Loopback, Port = port }))
            using (var master = new Master(port))
            {
                Assert.True(server.RegisterDevice(7, "analytic", slave.Cache));
                Assert.False(server.RegisterDevice(7, "panel", new Cache()));

                var reply = master.Send(Master.Tcp(1, 7, ModBusParser.FUNC_READ_INPUT_REGISTERS, 0, 0, 0, 6));

                Assert.Equal(new byte[] { 0, 1, 0, 0, 0, 15, 7, 4, 12 }, reply.Take(9));
                Assert.Equal(2.5f, Master.Single(reply, 9));
                Assert.Equal(0.75, Master.Double(reply, 13));

                Assert.Equal(new byte[] { 0, 2, 0, 0, 0, 3, 8, ModBusParser.FUNC_ERROR, ModBusParser.ERROR_SLAVE_DEVICE_FAILURE },
                    master.Send(Master.Tcp(2, 8, ModBusParser.FUNC_READ_INPUT_REGISTERS, 0, 0, 0, 6)));

                server.UnRegisterDevice(7, "analytic");
                Assert.Empty(server.GetRegisteredDevices());
            }
        }
    }
}
