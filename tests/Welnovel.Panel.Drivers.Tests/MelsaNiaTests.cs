using System;
using System.Net;
using Welnovel.MelsaNia.Device;
using Welnovel.Panel.MelsaNia.Communication;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Primitives;
using Xunit;
using static Welnovel.Panel.Drivers.Tests.Pm3Tests;

namespace Welnovel.Panel.Drivers.Tests
{
    public class MelsaNiaTests
    {
        [Fact]
        public void FramesDoubleDleAndCarryTheByteSumCrc()
        {
            var payload = new byte[] { 0x72, 0x10, 0x80, 0x00, 0x03, 0x10, 0x02 };
            var frame = new ProtocolEncoder().EncodePacket(new ArraySegment<byte>(payload));
            var bytes = new byte[frame.Count];
            Array.Copy(frame.Array, frame.Offset, bytes, 0, frame.Count);
            // The frame is 10 02, then the payload with each 10 doubled, then 10 03. The 00 at
            // index 3 goes out as E8: the other six bytes sum to 0x117, and the complement of 0x17
            // is E8, so all seven sum to 0xFF.
            Assert.Equal(new byte[] { 0x10, 0x02, 0x72, 0x10, 0x10, 0x80, 0xE8, 0x03, 0x10, 0x10, 0x02, 0x10, 0x03 }, bytes);

            // Split after a DLE: the escape carries over into the next chunk.
            byte[] received = null;
            var reader = new ProtocolEncoder { PacketReaded = segment => { received = new byte[segment.Count]; Array.Copy(segment.Array, segment.Offset, received, 0, segment.Count); } };
            // The first chunk, 10 02 72 10, stops between the two bytes of an escaped 10.
            reader.AddBytes(new ArraySegment<byte>(bytes, 0, 4));
            reader.AddBytes(new ArraySegment<byte>(bytes, 4, bytes.Length - 4));
            Assert.Equal(payload, received);
            Assert.True(Welnovel.Panel.MelsaNia.Helpers.Crc.CheckCrc(new ArraySegment<byte>(received)));
            // Index 4 is the 03. Making it 04 breaks the byte sum, so the check must fail.
            received[4] = 0x04;
            Assert.False(Welnovel.Panel.MelsaNia.Helpers.Crc.CheckCrc(new ArraySegment<byte>(received)));
        }

        [Fact]
        public void ConnectsTakesTheMethodRunsAndRecordsTheSignal()
        {
            // The factory address 192.168.1.201 is a setting; here it points at the stand-in on loopback.
            Welnovel.Panel.MelsaNia.Plugin.Address = "127.0.0.1";
            using (var device = new MelsaNiaDevice())
            {
                // Port 0 lets the system pick a free port, which device.Port reports.
                device.Start(IPAddress.Loopback, 0);
                var plugin = PluginFactory.Panels["MelsaNia"];
                var connection = ConnectionParameters.Deserialize(plugin.DefaultConnectionParameters);
                Assert.Equal(Loopback, connection.Address);
                connection.Port = device.Port;
                var instrument = (IInstrument2)plugin.GetInstrument();
                // The profile names the GLP journal after the serial when the parameters are loaded.
                string serial = null;
                // Subscribed before Connect so the event cannot fire unseen.
                instrument.AllParametersLoaded += i => serial = i.SerialNumber;
                try
                {
                    instrument.Connect(connection.Serialize());
                    WaitFor(() => instrument.IsConnected && instrument.IsAllParamsLoaded && instrument.SerialNumber == "MN00001", "connected and identified");
                    Assert.Equal("MN00001", serial);
                    Assert.Equal("GC-MN", instrument.Model);
                    Assert.Equal(1, instrument.InletsCount);

                    // The oven's working temperature travels in the method and sets the stand-in's baseline; a method
                    // sent switches the heaters on (command 9), so its heaters are on.
                    var xml = instrument.GetModeXml(ModeType.Method).Replace("\"IsHeatingOn\" Value=\"False\"", "\"IsHeatingOn\" Value=\"True\"");
                    var method = xml.Replace("<Device Id=\"O\" Number=\"1\"><Param Id=\"WPTemperature\" Value=\"0\"", "<Device Id=\"O\" Number=\"1\"><Param Id=\"WPTemperature\" Value=\"150\"");
                    instrument.SetModeXml(ModeType.Method, method);
                    Assert.Equal(150.0, instrument.Params["O", 1, "WPTemperature"].Assigned);
                    Assert.True(instrument.RunMethod(1)[0].WaitOne(10000), "method answered");
                    // The scheduler's method check: nothing for the method sent, the oven's temperature for another.
                    Assert.Null(instrument.CheckMode(ModeType.Method, method, 1));
                    // The mismatch text names the parameter, the method's value, then the other
                    // value.
                    Assert.Contains("WPTemperature 150 != 120", instrument.CheckMode(ModeType.Method, method.Replace("\"WPTemperature\" Value=\"150\"", "\"WPTemperature\" Value=\"120\""), 1));

                    var signal = instrument.Params["FID", 1, "S"];
                    Assert.True(signal.Info.Category.HasFlag(ParamCategory.IsChannel));
                    instrument.Start(1);
                    WaitFor(() => instrument.Stage[0] == InstrumentStage.Analysis, "running");
                    WaitFor(() => (double)signal.Measured > 50, "peak");
                    WaitFor(() => (double)signal.Measured == 2.5, "baseline after the peak");
                    instrument.Stop(1);
                    WaitFor(() => instrument.Stage[0] == InstrumentStage.PostRun, "post run");
                }
                finally
                {
                    ((IDisposable)instrument).Dispose();
                }
            }
        }
    }
}
