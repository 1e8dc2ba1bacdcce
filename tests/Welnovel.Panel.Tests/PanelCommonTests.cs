using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Xml;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Communication;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.ParamsModelPresenter;
using Xunit;

namespace Welnovel.Panel.Tests
{
    public class PanelCommonTests
    {
        [Fact]
        public void TcpClientAndServerExchangeBytesOnLoopback()
        {
            // Port 0 lets the OS pick a free port. The listener is stopped at once so Server can
            // bind that port itself.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            var server = new Server { Ip = IPAddress.Loopback, Port = port };
            var client = new ClientTcp(c => { }) { Ip = IPAddress.Loopback, Port = port };
            try
            {
                var atServer = new ManualResetEventSlim();
                var atClient = new ManualResetEventSlim();
                byte[] serverGot = null, clientGot = null;
                // Handlers go on before Open, so no data can arrive without one.
                server.DataReceived += (data, stream) => { serverGot = data.ToArray(); atServer.Set(); };
                client.DataReceived2 += (sender, data) => { clientGot = data.ToArray(); atClient.Set(); };
                server.Open();

                Assert.True(client.OpenSync());
                client.Write(new byte[] { 1, 2, 3 });
                Assert.True(atServer.Wait(5000));
                Assert.Equal(new byte[] { 1, 2, 3 }, serverGot);

                server.Write(new ArraySegment<byte>(new byte[] { 4, 5 }));
                Assert.True(atClient.Wait(5000));
                Assert.Equal(new byte[] { 4, 5 }, clientGot);

                // A client that hangs up is dropped by the server.
                client.Close();
                // Polled, since the server sees the hang-up on its own thread.
                Assert.True(SpinWait.SpinUntil(() => server.Clients.Count == 0, 5000));
            }
            finally
            {
                // Close runs again here after the earlier call, so closing a closed client must
                // not throw.
                client.Close();
                server.Close();
            }
        }

        [Fact]
        public void ServerKeepsAcceptingAfterAConnectHandlerThrows()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            var server = new Server { Ip = IPAddress.Loopback, Port = port };
            var first = true;
            // Only the first connect handler throws. The second connection must still be accepted.
            server.OnClientConnected += (sender, stream) =>
            {
                if (first) { first = false; throw new InvalidOperationException(); }
            };
            using (var one = new TcpClient())
            using (var two = new TcpClient())
            {
                try
                {
                    server.Open();
                    one.Connect(IPAddress.Loopback, port);
                    Assert.True(SpinWait.SpinUntil(() => !first, 5000));
                    two.Connect(IPAddress.Loopback, port);
                    // The client whose handler threw still counts, so Count reaches 2.
                    Assert.True(SpinWait.SpinUntil(() => server.Clients.Count == 2, 5000));
                }
                finally
                {
                    server.Close();
                }
            }
        }

        [Fact]
        public void FrameKeepsEscapedBytesAndEndsWithItsCrc()
        {
            // The payload contains FrameBof and FrameEscape themselves, so both must be escaped in
            // the frame and restored on reading.
            var payload = new byte[] { 0x10, FrameProcessor.FrameBof, FrameProcessor.FrameEscape, 0x20 };
            var sender = new FrameProcessor();
            var frame = sender.CreatePacket(payload).ToArray();

            byte[] received = null;
            var receiver = new FrameProcessor { PacketReaded = data => received = data.ToArray() };
            receiver.Read(new ArraySegment<byte>(frame));

            // The received packet is the payload followed by its CRC, and CheckCrc runs over the
            // whole array.
            Assert.Equal(payload, received.Take(payload.Length));
            Assert.True(Crc.CheckCrc(received));
            // Flipping one bit must make the CRC check fail.
            received[0] ^= 1;
            Assert.False(Crc.CheckCrc(received));

            // The periphery probe the scheduler sends (DirectPeripheralManager).
            Assert.Equal(new byte[] { 0xC0, 0x01, 0xF1, 0xE1, 0xC1 }, sender.CreatePacket(new byte[] { 1 }).ToArray());
        }

        [Fact]
        public void FrameEndAfterAResetIsSkippedAndTheNextFrameIsRead()
        {
            var frame = new FrameProcessor().CreatePacket(new byte[] { 1, 2 }).ToArray();
            var packets = new List<byte[]>();
            var receiver = new FrameProcessor { PacketReaded = data => packets.Add(data.ToArray()) };

            // After Reset, a FrameEof with no frame open is skipped. The frame after it is read
            // exactly once.
            receiver.Reset();
            receiver.Read(new ArraySegment<byte>(new[] { FrameProcessor.FrameEof }.Concat(frame).ToArray()));

            Assert.Single(packets);
            // Only the first two bytes are payload; the rest is the CRC.
            Assert.Equal(new byte[] { 1, 2 }, packets[0].Take(2));
        }

        /// <summary>
        /// One length byte followed by one id byte.
        /// </summary>
        private class Header : HeaderPacket<byte>
        {
            public override void Serialize(Wrapper wrapper)
            {
                wrapper.AsByte<byte>(() => Length, b => Length = b);
                wrapper.AsByte<byte>(() => Id, b => Id = b);
            }
        }

        private class TemperaturePacket : NotifyPropertyChanged, IPacket<byte>
        {
            public byte Id => 0x5A;
            public byte MaxLength => this.Length();
            public event EventHandler Updated;
            public double Temperature { get; set; }
            public short Flow { get; set; }

            public void Serialize(Wrapper wrapper)
            {
                // The temperature is sent in tenths as an unsigned 16-bit value: 65.5 × 10 = 655 =
                // 0x02 0x8F.
                wrapper.AsUInt16(() => Temperature * 10, v => Temperature = v / 10.0);
                // As a signed 16-bit value, −2 is 0xFF 0xFE.
                wrapper.AsInt16(() => Flow, v => Flow = v);
            }
        }

        [Fact]
        public void SerializerWritesHeaderAndBodyAndFillsTheRegisteredPacket()
        {
            var received = new TemperaturePacket();
            // Deserialize fills and returns this same registered instance rather than a new one.
            var serializer = new PacketSerializer<byte>(() => new Header(), received);
            var stream = new MemoryStream();

            // The body is four bytes, so the length byte is 4 + 1 = 5.
            serializer.Serialize(stream, new TemperaturePacket { Temperature = 65.5, Flow = -2 });
            // Length byte (body + 1), id, then the big-endian body.
            Assert.Equal(new byte[] { 5, 0x5A, 0x02, 0x8F, 0xFF, 0xFE }, stream.ToArray());

            stream.Position = 0;
            Assert.Same(received, serializer.Deserialize(stream));
            Assert.Equal(65.5, received.Temperature);
            Assert.Equal(-2, received.Flow);

            // An id nobody registered gives null.
            Assert.Null(serializer.Deserialize(new MemoryStream(new byte[] { 1, 0x11 })));
        }

        [Fact]
        public void MethodHoldsTheModeParamsAndLoadsBack()
        {
            // One Mode-category and one Config-category param.
            var infos = new ParamInfos();
            infos.Deserialize(XmlReader.Create(new StringReader(
                "<Devices><Device Id='H' Name='Channel' Category='Channel'>" +
                "<Param Id='AnalysisTime' Name='Time' Category='Mode' Type='Double' />" +
                "<Param Id='Address' Name='Address' Category='Config' Type='Int32' />" +
                "</Device></Devices>")));
            var instrumentParams = new Params
            {
                new Param("H", 1, "AnalysisTime", infos) { Assigned = 12.5 },
                new Param("H", 1, "Address", infos) { Assigned = 7 },
            };

            // Only Mode-category params go into the mode XML. Address is a Config param, so it
            // reads back as null.
            var xml = ModeHelper.GetModeXml(ModeType.Mode, type => ModeHelper.GetParamsForMode(instrumentParams, type, false), "PM2", "1.0");

            var loaded = new Params();
            // Loading resolves each param through the same ParamInfos.
            loaded.Deserialize(XmlReader.Create(new StringReader(xml)), infos);
            Assert.Equal("PM2", loaded.PluginId);
            Assert.Equal(12.5, loaded["H", 1, "AnalysisTime"].Assigned);
            Assert.Null(loaded["H", 1, "Address"]);
        }

        [Fact]
        public void FullParamInfosKeepGroupCommentFlagsAndFactorOnARoundTrip()
        {
            var infos = new ParamInfos();
            infos.Deserialize(XmlReader.Create(new StringReader(
                "<Devices><Device Id='H' Name='Channel' Category='Channel'><Group Name='Oven' />" +
                "<Param Id='T' Name='Temp' Category='Mode' Type='Double' Comment='Column' Flags='4' " +
                "Factor='0.1' Integrable='True' />" +
                "</Device></Devices>")));
            // Each attribute checked below must be written by Serialize, or it comes back as its
            // default.
            var xml = new StringWriter();
            using (var writer = XmlWriter.Create(xml))
                infos.Serialize(writer);

            var loaded = new ParamInfos();
            loaded.Deserialize(XmlReader.Create(new StringReader(xml.ToString())));
            var info = loaded["H", "T"];
            Assert.Equal("Oven", info.Group);
            Assert.Equal("Column", info.Comment);
            Assert.Equal(4, info.Flags);
            Assert.Equal(0.1, info.Factor);
            Assert.True(info.Integrable);
        }

        /// <summary>
        /// A new assigned value is raised with the one it replaces: Welnovel.Panel.Profile's AuditManager journals a
        /// method parameter's change only from these.
        /// </summary>
        [Fact]
        public void AssignedChangeCarriesTheOldAndTheNewValue()
        {
            var infos = new ParamInfos();
            infos.Deserialize(XmlReader.Create(new StringReader(
                "<Devices><Device Id='H' Name='Channel' Category='Channel'>" +
                "<Param Id='AnalysisTime' Name='Time' Category='Mode' Type='Double' />" +
                "</Device></Devices>")));
            var param = new Param("H", 1, "AnalysisTime", infos) { Assigned = 71.5 };
            PropertyChangedEventArgsEx change = null;
            // Only Assigned changes are kept, so another property's change does not overwrite the
            // captured one.
            param.PropertyChanged += (sender, e) => change = e.PropertyName == "Assigned" ? e as PropertyChangedEventArgsEx : change;

            param.Assigned = 88.25;

            Assert.Equal(71.5, change.OldValue);
            Assert.Equal(88.25, change.NewValue);
        }

        /// <summary>
        /// Public so PluginFactory can find it in the program folder. The trailing '*' makes the Id
        /// a mask.
        /// </summary>
        public class TestsPlugin : IPlugin
        {
            public string Id => "PanelTests*";
            public string Name => "Tests";
            public string Description => null;
            public IEnumerable<ConnectionType> SupportedConnectionTypes => new[] { ConnectionType.Tcp };
            public DeviceType DeviceType => DeviceType.Chromatograph;
            public InstrumentCategory InstrumentCategory => InstrumentCategory.Gc;
            public string PluginIcon => null;
            public string PluginSvg => null;
            public string DefaultConnectionParameters => new ConnectionParameters { Port = 4001 }.Serialize();
            public IInstrument GetInstrument() => null;
        }

        [Fact]
        public void PluginFactoryFindsPluginsInTheProgramFolderByIdOrMask()
        {
            Assert.IsType<TestsPlugin>(PluginFactory.Panels["PanelTests*"]);
            // "PanelTests7" is found through the mask "PanelTests*".
            Assert.IsType<TestsPlugin>(PluginFactory.Panels["PanelTests7"]);
            Assert.Null(PluginFactory.Panels["Other"]);

            var connection = ConnectionParameters.Deserialize(PluginFactory.Panels["PanelTests*"].DefaultConnectionParameters);
            Assert.Equal(4001, connection.Port);
            // DefaultConnectionParameters sets only the port, so Tcp comes from
            // ConnectionParameters itself.
            Assert.Equal(ConnectionType.Tcp, connection.ConnectionType);
        }
    }
}
