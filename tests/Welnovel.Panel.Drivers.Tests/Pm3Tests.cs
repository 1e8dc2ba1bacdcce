using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.Primitives;
using Welnovel.Panel.CommonPM3;
using Welnovel.Panel.CommonPM3.Helpers;
using Welnovel.Pm3.Device;
using Xunit;

namespace Welnovel.Panel.Drivers.Tests
{
    public class Pm3Tests
    {
        internal static uint Loopback => BitConverter.ToUInt32(IPAddress.Loopback.GetAddressBytes(), 0);

        /// <summary>
        /// Polls every 50 ms until the deadline, then evaluates the condition once more, so a
        /// failure reports what. The condition runs several times and must have no side effects.
        /// </summary>
        internal static void WaitFor(Func<bool> condition, string what, int milliseconds = 15000)
        {
            var end = DateTime.Now.AddMilliseconds(milliseconds);
            while (!condition() && DateTime.Now < end) Thread.Sleep(50);
            Assert.True(condition(), what);
        }

        /// <summary>Connects the PM3 driver the Panel finds by id to a stand-in on a free loopback port.</summary>
        private static IInstrument2 Connect(Pm3Device device, int auxPort = -1)
        {
            // Port 0 picks a free port. An auxPort of 0 does the same for the periphery port,
            // which is then read back as AuxPort.
            device.Start(IPAddress.Loopback, 0, -1, auxPort);
            var instrument = (IInstrument2)PluginFactory.Panels["PM3"].GetInstrument();
            // Connect returns before the link is up, so callers wait for what they need.
            instrument.Connect(new ConnectionParameters { ConnectionType = ConnectionType.Tcp, Address = Loopback, Port = device.Port, PluginId = "PM3" }.Serialize());
            return instrument;
        }

        [Fact]
        public void CommandsSurviveFramingWithEscapedBytes()
        {
            var command = new Command { Device = { Id = "D", Number = 1 }, Param = { Id = "S", Type = ParamType.Measured }, Data = { Item = new[] { 1.5, -2.0 } } };
            // The text contains the characters U+00C0, U+00C1 and '}', so the framer receives data
            // that looks like its own marker bytes.
            var text = new Command { Device = { Id = "C", Number = 1 }, Param = { Id = "Code", Type = ParamType.NonEmptyParam }, Data = { Item = "\u00C0\u00C1}" } };
            var payload = new MemoryStream();
            var writer = new ParamWriter();
            writer.WriteCommand(command, payload);
            writer.WriteCommand(text, payload);

            var sender = new FrameProcessor();
            var packet = sender.CreatePacket(payload.ToArray());
            var frame = packet.Array.Skip(packet.Offset).Take(packet.Count).ToArray();
            Assert.Equal(0xC0, frame[0]);
            Assert.Equal(0xC1, frame[frame.Length - 1]);
            // The end marker may appear only as the last byte. Any copy inside the frame must have
            // been escaped.
            Assert.DoesNotContain((byte)0xC1, frame.Skip(1).Take(frame.Length - 2));

            byte[] received = null;
            // The last two bytes of each decoded packet are left out before the commands are
            // parsed.
            var reader = new FrameProcessor { PacketReaded = segment => received = segment.Array.Skip(segment.Offset).Take(segment.Count - 2).ToArray() };
            reader.Read(new ArraySegment<byte>(frame));
            var commands = new CommandSerializer().ReadCommands(received).ToList();

            Assert.Equal(2, commands.Count);
            Assert.Equal(new object[] { 1.5, -2.0 }, commands[0].Data.Items);
            Assert.Equal(DataType.DoubleArray, commands[0].Data.Type);
            Assert.Equal("\u00C0\u00C1}", commands[1].Data.Item);
            Assert.Equal(ParamType.NonEmptyParam, commands[1].Param.Type);
        }

        [Fact]
        public void WriterSendsTheValueTheTypeNames()
        {
            var param = new Welnovel.Panel.Common.Param("H", 2, "Start", new ParamInfos(), null) { Measured = 5, Assigned = 7, Controlled = 9 };
            var writer = new ParamWriter();
            Assert.Equal(5, writer.ToCommand(param, ParamType.Measured).Data.Item);
            Assert.Equal(9, writer.ToCommand(param, ParamType.Controlled).Data.Item);
            // UncachedFlashChange sends the assigned value, like Assigned.
            Assert.Equal(7, writer.ToCommand(param, ParamType.UncachedFlashChange).Data.Item);
            // With nothing assigned, an Assigned command carries the measured value instead: 5.
            var command = writer.ToCommand(new Welnovel.Panel.Common.Param("H", 2, "Start", new ParamInfos(), null) { Measured = 5 }, ParamType.Assigned);
            Assert.Equal(5, command.Data.Item);
            Assert.Equal("H", command.Device.Id);
            Assert.Equal(2, command.Device.Number);
        }

        [Fact]
        public void ConnectsLoadsParamsRunsAnalysisAndReadsTheDetector()
        {
            using (var device = new Pm3Device())
            {
                var instrument = Connect(device);
                try
                {
                    var loaded = new ManualResetEvent(false);
                    instrument.AllParametersLoaded += i => loaded.Set();
                    // The event may have fired before the handler was added, so the property is
                    // checked as well.
                    WaitFor(() => instrument.IsAllParamsLoaded || loaded.WaitOne(0), "all params loaded");
                    Assert.True(instrument.IsConnected);
                    Assert.Equal("PM3-00001", instrument.SerialNumber);

                    var signal = instrument.Params["D", 1, "S"];
                    Assert.NotNull(signal);
                    Assert.True(signal.Info.Integrable);

                    int started = 0, stopped = 0;
                    instrument.Started += (sender, args) => started = args.StartChannel;
                    instrument.Stopped += (sender, args) => stopped = args.StartChannel;
                    instrument.Start(1);
                    WaitFor(() => started == 1 && instrument.IsOnAnalysis(1), "started");
                    // The samplers wait for Analysis after their start; the driver's own stage check keeps the run.
                    Assert.Equal(InstrumentStage.Analysis, instrument.Stage[0]);
                    Thread.Sleep(1500);
                    Assert.True(instrument.IsOnAnalysis(1));
                    WaitFor(() => ParamValueHelper.GetValues<double>(instrument.Params["D", 1, "S"], p => p.Measured).Any(v => v > 50), "detector signal");

                    var events = instrument.RunMethod(1);
                    // Only the second event is awaited.
                    Assert.True(events[1].WaitOne(10000));

                    instrument.Stop(1);
                    WaitFor(() => stopped == 1 && !instrument.IsOnAnalysis(1), "stopped");
                    Assert.Contains(device.Received.ToArray(), c => c.Device.Id == "H" && c.Param.Id == "Start");
                }
                finally
                {
                    instrument.Disconnect();
                }
            }
        }

        [Fact]
        public void MethodIsReadAndWrittenAsXml()
        {
            using (var device = new Pm3Device())
            {
                var instrument = Connect(device);
                try
                {
                    WaitFor(() => instrument.IsAllParamsLoaded, "all params loaded");
                    var xml = instrument.GetModeXml(ModeType.Method);
                    Assert.Contains("<Param Id=\"Temp\" Value=\"40\" />", xml);

                    instrument.SetModeXml(ModeType.Method, xml.Replace("Value=\"40\"", "Value=\"55\""));
                    // Equals needs a boxed double, so a boxed int 55 would not match.
                    WaitFor(() => device.Received.ToArray().Any(c => c.Device.Id == "T" && c.Param.Id == "Temp" && Equals(c.Data.Item, 55.0)), "method sent");
                    WaitFor(() => Equals(instrument.Params["T", 1, "Temp"].Assigned, 55.0), "method applied");
                    Assert.Contains("<Param Id=\"Temp\" Value=\"55\" />", instrument.GetModeXml(ModeType.Method));
                }
                finally
                {
                    instrument.Disconnect();
                }
            }
        }

        [Fact]
        public void PeripheryBytesAreTunnelledThroughTheInstrument()
        {
            using (var device = new Pm3Device())
            {
                var instrument = (IPeripheralSupport)Connect(device, 0);
                using (var periphery = new TcpClient())
                {
                    try
                    {
                        WaitFor(() => instrument.IsAllParamsLoaded, "all params loaded");
                        var received = new List<byte[]>();
                        Welnovel.Panel.Common.Param port = null;
                        instrument.PeripheralDataReceived += (sender, param, data) => { port = param; lock (received) received.Add(data); };
                        periphery.Connect(IPAddress.Loopback, device.AuxPort);
                        // Two messages of the line in one write (a configuration and a state) arrive one by one.
                        periphery.GetStream().Write(new byte[] { 3, 0, 0x02, 0x7D, 0xC0, 3, 0, 1, 5, 0x80 }, 0, 10);
                        WaitFor(() => { lock (received) return received.Count == 2; }, "periphery data received");
                        Assert.Equal(new byte[] { 0x02, 0x7D, 0xC0 }, received[0]);
                        Assert.Equal(new byte[] { 1, 5, 0x80 }, received[1]);
                        Assert.Equal("AS", port.Id.DeviceId);

                        instrument.SendDataToPeripheral(port, new byte[] { 0x05, 0xC1 });
                        var buffer = new byte[4];
                        periphery.ReceiveTimeout = 10000;
                        // A single Read may return fewer bytes than were sent. Here all four are
                        // expected in one Read.
                        Assert.Equal(4, periphery.GetStream().Read(buffer, 0, 4));
                        Assert.Equal(new byte[] { 2, 0, 0x05, 0xC1 }, buffer);
                    }
                    finally
                    {
                        instrument.Disconnect();
                    }
                }
            }
        }

        [Fact]
        public void ExpiredActivationAsksForAPasswordAndTheInstrumentRefusesIt()
        {
            using (var device = new Pm3Device())
            {
                var instrument = Connect(device);
                try
                {
                    var trial = (ITrialSupport)instrument;
                    var required = 0;
                    trial.PasswordRequired += support => Interlocked.Increment(ref required);
                    WaitFor(() => required == 1, "password asked");

                    trial.SendPassword("12345678");
                    WaitFor(() => device.Received.ToArray().Any(c => c.Param.Id == "Code"), "code sent");
                    // ?. is needed because the Code parameter may not exist yet while the test
                    // waits.
                    WaitFor(() => instrument.Params["C", 1, "Code"]?.Wrong == true, "code refused");
                    Assert.Equal(1, instrument.Params["C", 1, "Defence"].Assigned);
                }
                finally
                {
                    instrument.Disconnect();
                }
            }
        }
    }
}
