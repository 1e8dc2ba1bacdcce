// Stand-in for the PM2 chromatograph that Welnovel.Panel.PM2 drives. It takes TCP sessions of
// 0x55 [len][id][body][xor] frames with 0xAA escaping (the driver's PacketEncoder) and answers as the
// driver's packets read them: it opens the session with its state packet (0x40) and sends it, with
// one measured-sample packet of its FID, every 250 ms; the first data request (command 0x40 GetData,
// index 0) is answered with the versions (0x59: centre, serial, loader, temperature and gas modules),
// configuration (0x44), the method it keeps (0x42, as last received), detectors (0x4C), amplifier recognition (0x58: one FID at
// address 0x0C), heaters (0x5A), protection (0x5B) and last the identification (0x53, device type
// code), with, when asked to, the periphery configuration (0x80) and the state of a taps block on
// channel 0 (0x88); a packet request (command 26) is answered with that packet, and every packet received is
// confirmed (0x5E). Start/stop analysis commands are answered with the chromatograph commands
// Start1/Stop1 (0x54) and change the reported stage. The FID sample is its zero (Signal) plus ten per unit
// of the gas values of the kept method, plus, during an analysis, a peak two seconds after the start. The stand-in refuses every activation code: it
// answers ChromatographNotActive and keeps its protection.
// Which data request index brings which packets, and the byte layouts of the taps/stream-taps/HSS
// state packets, are this project's own (the first commit does not give them).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Welnovel.Panel.Common.ParamsModelPresenter;
using Welnovel.Panel.PM2;
using Welnovel.Panel.PM2.Helpers;

namespace Welnovel.Pm2.Device
{
    public class Pm2Device : IDisposable
    {
        public const byte DetectorAddress = 0x0C;
        private readonly object _writeLock = new object();
        private readonly PacketSerializer<byte> _serializer = new PacketSerializer<byte>(() => new Pm2HeaderPacket());
        private TcpListener _listener;
        private NetworkStream _stream;
        private Timer _timer;
        private byte _counter;
        private readonly MethodPacket _method = new MethodPacket();
        private DateTime _analysisStart;
        private volatile bool _disposed;

        public string SerialNumber { get; set; } = "20001";
        public string Version { get; set; } = "v2.15";

        /// <summary> The identification code (Pm2DeviceType) the device reports. </summary>
        public Pm2DeviceType DeviceType { get; set; } = Pm2DeviceType.ModK2000M;

        /// <summary> The instrument stage code the state packet reports (Pm2Stage: 3 Ready, 5 Analysis...). </summary>
        public byte Stage { get; set; } = 3;

        /// <summary> The FID's zero: the sample with no gas and outside a run. </summary>
        public int Signal { get; set; } = 1234;

        /// <summary> True while the protection (trial period) is set; no code the device gets removes it. </summary>
        public bool Protected { get; set; }

        /// <summary> True to report a taps block (heated sampling valve and methanizer) on periphery channel 0. </summary>
        public bool Taps { get; set; }

        public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

        /// <summary> Frames received ([len][id][body]), for the log and the tests. </summary>
        public List<byte[]> Received { get; } = new List<byte[]>();

        public void Start(IPAddress address, int port)
        {
            _serializer.AddPackets(_method);
            _listener = new TcpListener(address, port);
            _listener.Start();
            new Thread(Accept) { IsBackground = true, Name = "PM2 stand-in" }.Start();
            _timer = new Timer(state => SendState(), null, 250, 250);
        }

        private void Accept()
        {
            while (!_disposed)
            {
                try
                {
                    using (var client = _listener.AcceptTcpClient())
                    {
                        _stream = client.GetStream();
                        SendState();
                        var pending = new MemoryStream();
                        var buffer = new byte[4096];
                        int count;
                        while ((count = _stream.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            pending.Write(buffer, 0, count);
                            byte[] tale;
                            var frames = pending.Decode(out tale);
                            pending = new MemoryStream();
                            if (tale != null)
                                pending.Write(tale, 0, tale.Length);
                            foreach (var frame in frames)
                                Process(frame);
                        }
                    }
                }
                catch (Exception)
                {
                    // The session ended (or the listener stopped); wait for the next one.
                }
                _stream = null;
            }
        }

        private void Process(byte[] frame)
        {
            lock (Received) Received.Add(frame);
            // Every packet is confirmed (0x5E: packet id and index pairs, ended by id 0); from the
            // first confirmation on the driver waits for them.
            if (frame.Length > 1 && frame[1] != 0)
                SendRaw(0x5E, w => w.AsBytes(4, () => new byte[] { frame[1], 0, 0, 0 }, b => { }));
            if (frame.Length > 1 && frame[1] == 0x42)
                _serializer.Deserialize(new MemoryStream(frame));
            // [len][id][command][data...]; the panel's 0x40 is its command packet.
            if (frame.Length < 3 || frame[1] != 0x40)
                return;
            var data = frame.Skip(3).ToArray();
            switch ((Command)frame[2])
            {
                case Command.GetData:
                    if (data.Length > 0 && data[0] == 0)
                        SendAll();
                    break;
                case Command.PacketRequest:
                    if (data.Length > 0 && data[0] == 0x5A)
                        Send(new HeatersPacket());
                    break;
                case Command.StartAnalysis:
                    Stage = 5;
                    _analysisStart = DateTime.Now;
                    SendCommand(data.Length > 0 && data[0] == 1 ? ChromatographCommands.Start2 : ChromatographCommands.Start1);
                    break;
                case Command.StopAnalysis:
                    Stage = 3;
                    SendCommand(data.Length > 0 && data[0] == 1 ? ChromatographCommands.Stop2 : ChromatographCommands.Stop1);
                    break;
                case Command.Activation:
                    // Every activation code is refused.
                    SendCommand(ChromatographCommands.ChromatographNotActive);
                    break;
                case Command.SaveConfig:
                    SendCommand(ChromatographCommands.SaveConfigurationProcessStart);
                    SendCommand(ChromatographCommands.SaveConfigurationProcessStop);
                    SendProtection();
                    break;
            }
        }

        private void SendAll()
        {
            foreach (var version in new[] { new { Index = (byte)0x00, Text = "PM2 " + Version }, new { Index = (byte)0x03, Text = "#" + SerialNumber },
                                            new { Index = (byte)0x02, Text = "Loader v1.02" }, new { Index = (byte)0x20, Text = "Temp v1.10" }, new { Index = (byte)0x10, Text = "Gas v1.20" } })
                Send(new VersionsPacket1 { Index = version.Index, Version = version.Text.PadRight(20, '\0') });
            Send(new ConfigPacket());
            Send(_method);
            Send(new DetectorsPacket());
            var recognition = new AmplifierRecognitionPacket();
            foreach (var detector in recognition.Detectorrs)
                detector.PhysicalAddress = 255;
            recognition.Detectorrs[0].PhysicalAddress = DetectorAddress;
            recognition.Detectorrs[0].Type = AmplifierDetectors.FID;
            recognition.Detectorrs[0].Number = 0;
            Send(recognition);
            Send(new HeatersPacket());
            SendProtection();
            if (Taps)
            {
                var periphery = new PeripheryConfigPacket();
                for (var i = 0; i < periphery.Channels.Length; i++)
                    periphery.Channels[i] = i == 0 ? PeripheryId.Taps : PeripheryId.None;
                Send(periphery);
                Send(new TapsStatePacket { Channel = 0, TapsConfig = TapsConfig.IsSamplingValveHeated | TapsConfig.MethanizerPresent, SamplingValveTemperature = 120.5, MethanizerTemperature = 350 });
            }
            Send(new IdentifyPacket { Codes = new byte[] { (byte)DeviceType, 0, 0, 0, 0, 0, 0, 0 } });
        }

        /// <summary>
        /// The protection packet as the driver reads it (ProtectionPacket writes only the end date):
        /// end date, the device's date, then the active flag.
        /// </summary>
        private void SendProtection()
        {
            var today = DateTime.Today;
            SendRaw(0x5B, w =>
            {
                foreach (var b in new[] { 31, 12, 99, today.Day, today.Month, today.Year - 2000, Protected ? 1 : 0 })
                    w.AsByte(() => (byte)b, v => { });
            });
        }

        private void SendCommand(ChromatographCommands command)
        {
            Send(new ChromatographCommandPacket { Command = command, Data = new byte[0] });
        }

        /// <summary>
        /// The state packet of an instrument that is not a transmitter (StatePacket is the driver's
        /// own, internal: its fields are written here in its order), then one FID sample packet.
        /// </summary>
        private void SendState()
        {
            SendRaw(0x40, w =>
            {
                w.AsByte(() => Stage, b => { });
                for (var i = 0; i < 5; i++)
                    w.AsByte(() => (byte)0, b => { });
                w.AsUInt16(() => (ushort)0, b => { });
                w.AsByte(() => (byte)0, b => { });
                w.AsUInt16(() => (ushort)0, b => { });
                w.AsUInt16(() => (ushort)0, b => { });
                // Temperatures: oven, inlet 1 and detector 1.
                w.AsUInt16(() => (ushort)0xE000, b => { });
                w.AsUInt16(() => (ushort)0, b => { });
                for (var i = 0; i < 4; i++)
                    w.AsByte(() => (byte)0, b => { });
                w.AsUInt16(() => (ushort)0, b => { });
                w.AsUInt32(() => 0u, b => { });
                w.AsByte(() => (byte)0, b => { });
            });
            // Counter, then four samples: service byte (ttt = 1), 24-bit value << 4 with bit 0 = analysis.
            SendRaw(DetectorAddress, w =>
            {
                w.AsByte(() => _counter++, b => { });
                var t = (DateTime.Now - _analysisStart).TotalSeconds - 2;
                var sample = Signal + (int)(_method.Gases.Sum(g => double.IsNaN(g.Value) ? 0 : g.Value) * 10) + (Stage == 5 ? (int)(5000 * Math.Exp(-t * t)) : 0);
                var value = (sample << 4) | (Stage == 5 ? 1 : 0);
                for (var i = 0; i < 4; i++)
                    w.AsBytes(4, () => new byte[] { 1, (byte)(value >> 16), (byte)(value >> 8), (byte)value }, b => { });
            });
        }

        private void SendRaw(byte id, Action<Wrapper> body)
        {
            var stream = new MemoryStream();
            body(new WriterWrapper(stream, null));
            Send(new RawPacket(id, stream.ToArray()));
        }

        private void Send(IPacket<byte> packet)
        {
            var stream = _stream;
            if (stream == null)
                return;
            try
            {
                lock (_writeLock)
                {
                    var frame = new MemoryStream();
                    _serializer.Serialize(frame, packet);
                    frame.Encode();
                    stream.Write(frame.GetBuffer(), 0, (int)frame.Position);
                }
            }
            catch (Exception)
            {
                // The driver closed the session.
            }
        }

        public void Dispose()
        {
            _disposed = true;
            _timer?.Dispose();
            _listener?.Stop();
            try { _stream?.Close(); } catch (Exception) { }
        }

        /// <summary> A packet whose body is given as bytes. </summary>
        private class RawPacket : Welnovel.Panel.Common.Helpers.NotifyPropertyChanged, IPacket<byte>
        {
            private readonly byte[] _body;

            public RawPacket(byte id, byte[] body)
            {
                Id = id;
                _body = body;
            }

            public byte Id { get; }
            public byte MaxLength => (byte)_body.Length;
            public event EventHandler Updated;

            public void Serialize(Wrapper wrapper)
            {
                wrapper.AsBytes(_body.Length, () => _body, b => { });
            }
        }
    }
}
