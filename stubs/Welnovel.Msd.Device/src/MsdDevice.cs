// Stand-in for the mass spectrometer (MSD) hardware that Welnovel.Msd.Communication drives: it
// answers discovery ("Hello, Mozg!") on UDP 2011 and one TCP session of C0 ... C1 frames (7D
// escaping, CRC16) as the driver's frame classes describe them: diagnostic about once a second,
// identify, flash pages, vacuum sub-commands, digital I/O, configuration, DAC and sweeps, and the
// scans of a method followed by EndScanSpec. Values are plain simulated readings on loopback; the
// calibration gas lines are in the scans while a calibration-gas valve (vacuum sub-command 03) is open
// or a running method asks for the gas (its CalGas flags), stronger at high flow.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Welnovel.Msd.Communication.Frames;
using Welnovel.Msd.Communication.Helpers;

namespace Welnovel.Msd.Device
{
    public class MsdDevice : IDisposable
    {
        public const int DiscoveryPort = 2011;
        private const int PagesPerSector = 256;
        private const ushort PartitionsPage = ushort.MaxValue;
        private const int SamplesPerFrame = 1000;
        private const double HighFlowGas = 1.25; // the high flow brings a quarter more gas than the low flow

        private static readonly Encoding Latin1 = Encoding.GetEncoding("iso-8859-1");
        private static readonly byte[] DiscoveryRequest = Latin1.GetBytes("Hello, Mozg!");
        private static readonly byte[] DiscoveryReset = { 0xA0, 0x25, 0xEB, 0x20, 0x6C, 0x7C, 0xEE, 0x3C };

        /// <summary>
        /// Air and water peaks (mass, ADC counts) seen while the cathode is on.
        /// </summary>
        private static readonly double[][] AirPeaks = { new[] { 18.0, 300 }, new[] { 28.0, 800 }, new[] { 32.0, 40 } };

        /// <summary>
        /// Calibration gas peaks at low flow, seen while the cathode is on and a calibration-gas valve is open
        /// or a running method asks for the gas.
        /// </summary>
        private static readonly double[][] CalibrationGasPeaks =
        {
            new[] { 31.0, 2000 }, new[] { 69.0, 3000 }, new[] { 70.0, 33 }, new[] { 100.0, 300 }, new[] { 131.0, 1300 }, new[] { 219.0, 1500 },
            new[] { 220.0, 66 }, new[] { 264.0, 300 }, new[] { 414.0, 100 }, new[] { 502.0, 250 }, new[] { 503.0, 25 },
        };

        private readonly object _sync = new object();
        private readonly object _writeLock = new object();
        private readonly Stopwatch _uptime = Stopwatch.StartNew();
        private readonly Random _random = new Random(1);
        private readonly Dictionary<int, byte[]> _flash = new Dictionary<int, byte[]>();

        private TcpListener _listener;
        private UdpClient _udp;
        private Timer _diagnosticTimer;
        private TcpClient _client;
        private NetworkStream _stream;
        private volatile bool _disposed;

        private DigitalState _digital = DigitalState.FilOk;
        private AlarmsState _alarms;
        private VacuumValves _valves;
        private double _sourceTemperature = 150;
        private double _lineTemperature = 150;
        private double _multiplierVolts;
        private double _benderVolts;
        private readonly byte[] _configuration = new byte[8];

        private Thread _runner;
        private int _methodGeneration;
        private readonly ManualResetEvent _softStart = new ManualResetEvent(false);

        public string SerialId { get; set; } = "MSD00001";

        public int DiagnosticInterval { get; set; } = 1000;

        public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

        /// <summary>
        /// Frame ids received, in order (for watching the session).
        /// </summary>
        public List<byte> Received { get; } = new List<byte>();

        public MsdDevice()
        {
            // Partition table: one data partition of 512 pages at page 256 (tunes, then counters).
            var table = new MemoryStream();
            var writer = new BinaryWriter(table);
            writer.Write((ushort)1);
            writer.Write((ushort)0x0100);
            writer.Write((ushort)0x0200);
            writer.Write(Crc16.Calc(table.ToArray()));
            var page = Enumerable.Repeat((byte)0xFF, 256).ToArray();
            Array.Copy(table.ToArray(), page, table.Length);
            _flash[PartitionsPage] = page;
            // Configuration: 1100 kHz (the RF resonance), bender 0, DC/RF ratio 1.0, no parameters.
            BitConverter.GetBytes(1100000u).CopyTo(_configuration, 0);
            _configuration[6] = 128;
        }

        public void Start(IPAddress address, int port = 5300, bool discovery = true)
        {
            _listener = new TcpListener(address, port);
            _listener.Start();
            new Thread(AcceptLoop) { IsBackground = true, Name = "MSD accept" }.Start();
            if (discovery)
            {
                _udp = new UdpClient(new IPEndPoint(address, DiscoveryPort));
                new Thread(DiscoveryLoop) { IsBackground = true, Name = "MSD discovery" }.Start();
            }
            _diagnosticTimer = new Timer(_ => SendDiagnostic(), null, DiagnosticInterval, DiagnosticInterval);
        }

        public void Dispose()
        {
            _disposed = true;
            Interlocked.Increment(ref _methodGeneration);
            _softStart.Set();
            _diagnosticTimer?.Dispose();
            _listener?.Stop();
            _udp?.Close();
            DropClient();
        }

        #region transport

        private void DiscoveryLoop()
        {
            try
            {
                while (!_disposed)
                {
                    var remote = new IPEndPoint(IPAddress.Any, 0);
                    var datagram = _udp.Receive(ref remote);
                    if (datagram.SequenceEqual(DiscoveryRequest))
                    {
                        var reply = Compose(Latin1.GetBytes("MSD1SerialNumber1s" + SerialId.PadRight(8).Substring(0, 8)));
                        _udp.Send(reply, reply.Length, remote);
                    }
                    else if (datagram.SequenceEqual(DiscoveryReset))
                    {
                        DropClient();
                    }
                }
            }
            catch (Exception)
            {
                // closed
            }
        }

        private void AcceptLoop()
        {
            try
            {
                while (!_disposed)
                {
                    var client = _listener.AcceptTcpClient();
                    // One session at a time: a new connection replaces the old one.
                    DropClient();
                    lock (_writeLock)
                    {
                        _client = client;
                        _stream = client.GetStream();
                    }
                    new Thread(() => ReadLoop(client)) { IsBackground = true, Name = "MSD session" }.Start();
                }
            }
            catch (Exception)
            {
                // stopped
            }
        }

        private void DropClient()
        {
            lock (_writeLock)
            {
                _client?.Close();
                _client = null;
                _stream = null;
            }
        }

        private void ReadLoop(TcpClient client)
        {
            var frame = new MemoryStream();
            var started = false;
            var escaped = false;
            var buffer = new byte[8192];
            try
            {
                var stream = client.GetStream();
                int count;
                while ((count = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    for (var i = 0; i < count; i++)
                    {
                        var item = buffer[i];
                        if (started && escaped)
                        {
                            frame.WriteByte((byte)(item ^ 0x20));
                            escaped = false;
                        }
                        else if (item == 0xC0)
                        {
                            frame.SetLength(0);
                            started = true;
                        }
                        else if (item == 0x7D)
                        {
                            escaped = started;
                        }
                        else if (item == 0xC1)
                        {
                            if (started && frame.Length >= 3)
                            {
                                var data = frame.ToArray();
                                var length = data.Length - 2;
                                if (Crc16.Calc(data.Take(length)) == BitConverter.ToUInt16(data, length))
                                    OnFrame(data.Take(length).ToArray());
                                else
                                    Nack(0, 1);
                            }
                            started = false;
                        }
                        else if (started)
                        {
                            frame.WriteByte(item);
                        }
                    }
                }
            }
            catch (Exception)
            {
                // connection closed
            }
        }

        private static byte[] Compose(byte[] data)
        {
            var stream = new MemoryStream();
            stream.WriteByte(0xC0);
            foreach (var item in data.Concat(BitConverter.GetBytes(Crc16.Calc(data))))
            {
                if (item == 0xC0 || item == 0xC1 || item == 0x7D)
                {
                    stream.WriteByte(0x7D);
                    stream.WriteByte((byte)(item ^ 0x20));
                }
                else
                    stream.WriteByte(item);
            }
            stream.WriteByte(0xC1);
            if (stream.Length % 2 != 0)
                stream.WriteByte(0);
            return stream.ToArray();
        }

        private void Send(byte id, Action<BinaryWriter> body = null)
        {
            var data = new MemoryStream();
            var writer = new BinaryWriter(data, Latin1);
            writer.Write(id);
            body?.Invoke(writer);
            writer.Flush();
            var frame = Compose(data.ToArray());
            lock (_writeLock)
            {
                try
                {
                    _stream?.Write(frame, 0, frame.Length);
                }
                catch (Exception)
                {
                    // the session is gone; the next connection starts afresh
                }
            }
        }

        private void Ack(byte packetId) => Send(0, w => w.Write(packetId));

        private void Nack(byte packetId, ushort error) => Send(1, w => { w.Write(packetId); w.Write(error); });

        #endregion

        #region frames

        private void OnFrame(byte[] data)
        {
            var id = data[0];
            lock (Received)
                Received.Add(id);
            var reader = new BinaryReader(new MemoryStream(data, 1, data.Length - 1), Latin1);
            lock (_sync)
                switch (id)
                {
                    case 0x02: SendIdentify(); break;
                    case 0x03: SendDiagnostic(); break;
                    case 0x04:
                        _alarms &= ~(AlarmsState)reader.ReadUInt16();
                        Ack(id);
                        break;
                    case 0x05: OnVacuum(reader); break;
                    case 0x06: Ack(id); break; // no direct input probe fitted
                    case 0x10: OnMethod(reader); break;
                    case 17: // stop: ends a method and always answers with EndScanSpec
                        Interlocked.Increment(ref _methodGeneration);
                        _softStart.Set();
                        _digital &= ~DigitalState.MsReadyOut;
                        Send(17);
                        break;
                    case 18: // soft start
                        _softStart.Set();
                        Ack(id);
                        break;
                    case 0x22: OnLens(reader); break;
                    case 0x23: OnFreq(reader); break;
                    case 36: OnGain(reader); break;
                    case 0x38:
                    {
                        var page = reader.ReadUInt16();
                        Send(0x38, w => { w.Write(page); w.Write(GetPage(page)); });
                        break;
                    }
                    case 0x39:
                    {
                        var page = reader.ReadUInt16();
                        ProgramPage(page, reader.ReadBytes(256));
                        Ack(id);
                        break;
                    }
                    case 41:
                    {
                        reader.ReadInt32();
                        var set = (DigitalState)reader.ReadUInt16();
                        var clear = (DigitalState)reader.ReadUInt16();
                        _digital = (_digital | set) & ~clear;
                        Ack(id);
                        break;
                    }
                    case 42: Send(42, w => w.Write((ushort)_digital)); break;
                    case 48:
                        reader.ReadBytes(8).CopyTo(_configuration, 0);
                        Ack(id);
                        break;
                    case 49: Send(49, w => w.Write(_configuration)); break;
                    case 245:
                    {
                        var oldSerialId = Latin1.GetString(reader.ReadBytes(8)).TrimEnd();
                        var serialId = Latin1.GetString(reader.ReadBytes(8)).TrimEnd();
                        if (oldSerialId != SerialId)
                        {
                            Nack(id, 2);
                            break;
                        }
                        SerialId = serialId;
                        Ack(id);
                        break;
                    }
                    case 40:
                    {
                        reader.ReadUInt32();
                        var channel = (DacChannel)reader.ReadByte();
                        var value = reader.ReadInt16();
                        // Multiplier: (value / 2500 V) of 0x10000 * 38.1 / 38; bender: value / 500 V * 32768 * 1.02
                        if (channel == DacChannel.Multiplier)
                            _multiplierVolts = (ushort)value / 65536.0 * 38 / 38.1 * 2500;
                        else if (channel == DacChannel.Bender)
                            _benderVolts = value / 32768.0 / 1.02 * 500;
                        Ack(id);
                        break;
                    }
                    case 19: case 20: case 50: case 51: case 160: case 0xF2: case 0xF6: case 0xFC:
                        Ack(id);
                        break;
                    default:
                        Nack(id, 1);
                        break;
                }
        }

        private void SendIdentify()
        {
            Send(0x02, w =>
            {
                w.Write(Enumerable.Range(1, 16).Select(i => (byte)i).ToArray());
                w.Write(Latin1.GetBytes(SerialId.PadRight(8).Substring(0, 8)));
                w.Write((ushort)0x0001);
                w.Write((ushort)2);
                WriteShortString(w, "MSD");
                WriteShortString(w, "1.0");
            });
        }

        private static void WriteShortString(BinaryWriter writer, string text)
        {
            writer.Write((byte)text.Length);
            writer.Write(Latin1.GetBytes(text));
        }

        private static void WriteVolts(BinaryWriter writer, params double[] volts)
        {
            foreach (var volt in volts)
                writer.Write((short)Math.Round(volt * 3276.8));
        }

        private void SendDiagnostic()
        {
            DigitalState digital;
            double multiplier, bender, rod;
            lock (_sync)
            {
                digital = _digital;
                multiplier = digital.HasFlag(DigitalState.MultEn) ? _multiplierVolts : 0;
                bender = _benderVolts;
                // rods at +50 / -50 V, the other way round with reversed rod polarity
                rod = (((ConfigurationParams)_configuration[7]).HasFlag(ConfigurationParams.RodInv) ? -50 : 50) / 60.39393939393939;
            }
            var filament = digital.HasFlag(DigitalState.FilOn);
            if (filament)
                digital |= DigitalState.FilReg;
            var dynode = digital.HasFlag(DigitalState.DynOn) ? (digital.HasFlag(DigitalState.DynPol) ? -5000 : 5000) : 0;
            var seconds = (ushort)Math.Min(ushort.MaxValue, 1000 + _uptime.Elapsed.TotalSeconds);
            Send(0x03, w =>
            {
                // six groups of eight readbacks, channel 7 being the 2.5 V reference
                // (readbacks as the driver scales them: old electronics, no 10 kV supply, no CI)
                WriteVolts(w, rod, -rod, bender / 60.39393939393939, 0, 0, 0, 0, 2.5);
                WriteVolts(w, 0.5, -1.6, -0.5, -1.6, 0, 68.5 / 30, filament ? -0.6665 : 0, 2.5);
                WriteVolts(w, -multiplier / 250, 0, 0, -dynode / 1019.2307692307692, 5, 1, 0, 2.5);
                WriteVolts(w, 4.9, -4.9, 5, 5.77, 8.15, -8.15, 1, 2.5);
                WriteVolts(w, 5.5, 7.0, -4.7, 3.7, -3.7, -9.1, 9.1, 2.5);
                WriteVolts(w, 3.3, 2.5, 1.8, 1.4, 0.3, 2.0, 0, 2.5);
                w.Write((short)0);
                w.Write((short)0);
                // temperatures
                w.Write((ushort)19605);
                w.Write((ushort)19605);
                w.Write((ushort)19605);
                w.Write((ushort)Math.Round(_sourceTemperature * 100));
                w.Write((ushort)Math.Round(_lineTemperature * 100));
                w.Write((ushort)39868);
                w.Write((ushort)46677);
                w.Write((ushort)digital);
                // vacuum: state, config, valves, +12 V, fan, reserved
                w.Write((byte)(DiagnosticReadableVacuumState.VacOk | DiagnosticReadableVacuumState.FpOk | DiagnosticReadableVacuumState.PumpOk | DiagnosticReadableVacuumState.PumpEn | DiagnosticReadableVacuumState.PumpRdy | DiagnosticReadableVacuumState.PumpOn));
                w.Write((byte)0);
                w.Write((byte)_valves);
                w.Write((byte)240);
                w.Write((byte)128);
                w.Write((byte)0);
                // turbo pump (none fitted)
                w.Write(new byte[14]);
                // operating time of controller and generator
                w.Write(seconds);
                w.Write(seconds);
            });
        }

        private void OnVacuum(BinaryReader reader)
        {
            var command = reader.ReadByte();
            switch (command)
            {
                case 0x02:
                    Send(0x05, w => { w.Write((byte)0x02); w.Write(Latin1.GetBytes("VAC 1.0")); });
                    break;
                case 0x03:
                    _valves = (VacuumValves)reader.ReadByte();
                    Send(0x05, w => { w.Write((byte)0); w.Write(command); });
                    break;
                case 0x09:
                    Send(0x05, w =>
                    {
                        w.Write((byte)0x09);
                        // power count, then minutes: all, pump, multiplier, cathode 1, 2, oil and ion marks
                        foreach (var value in new[] { 12, 60000, 50000, 20000, 10000, 500, 40000, 55000 })
                            w.Write(BitConverter.GetBytes(value).Take(3).ToArray());
                    });
                    break;
                default:
                    Send(0x05, w => { w.Write((byte)0); w.Write(command); });
                    break;
            }
        }

        /// <summary>
        /// DAC code to volts (hardware version 2), as the driver's DacWritable converts them.
        /// </summary>
        private static double LensVolts(LensChannel channel, short code)
        {
            switch (channel)
            {
                case LensChannel.ElecLens:
                    return (32768 - (ushort)code) * 130 / 32768.0;
                case LensChannel.ElEnergy:
                    return -(((ushort)code * 10.0 / 65536 / 75 + 0.0005) * 2000 - 1.5);
                default:
                    return -code * 130 / 32768.0;
            }
        }

        /// <summary>
        /// Steps the lens from the start code to the end code and answers the readbacks (10 V
        /// full scale of 32768, through the gain of 15.5, or 30 and 1.5 V for the electron energy).
        /// </summary>
        private void OnLens(BinaryReader reader)
        {
            var channel = (LensChannel)reader.ReadByte();
            var start = reader.ReadInt16();
            var end = reader.ReadInt16();
            var steps = reader.ReadUInt16();
            Send(0x22, w =>
            {
                for (var i = 0; i < steps; i++)
                {
                    var code = (short)Math.Round(start + (end - start) * (steps > 1 ? i / (steps - 1.0) : 0));
                    var volts = LensVolts(channel, code);
                    var readback = channel == LensChannel.ElEnergy ? (volts - 1.5) / 30 : volts / 15.5;
                    w.Write((short)Math.Round(readback * 3276.8));
                }
            });
        }

        /// <summary>
        /// The generator's response dips at its resonance, 1100 kHz (frequencies are sent in Hz).
        /// </summary>
        private void OnFreq(BinaryReader reader)
        {
            var seed = reader.ReadUInt32();
            var step = reader.ReadUInt16();
            var count = reader.ReadUInt16();
            Send(0x23, w =>
            {
                for (var i = 0; i < count; i++)
                {
                    var kHz = (seed + (double)step * i) / 1000;
                    w.Write((short)((int)Math.Round(20000 - 18000 * Math.Exp(-Math.Pow((kHz - 1100) / 5, 2))) & ~1));
                }
            });
        }

        private void OnGain(BinaryReader reader)
        {
            reader.ReadUInt16();
            var count = reader.ReadUInt16();
            Send(36, w =>
            {
                for (var i = 0; i < count; i++)
                {
                    w.Write((short)(i * 100));
                    w.Write((short)(i * 50));
                }
            });
        }

        #endregion

        #region flash

        private byte[] GetPage(int page)
        {
            byte[] bytes;
            return _flash.TryGetValue(page, out bytes) ? bytes : Enumerable.Repeat((byte)0xFF, 256).ToArray();
        }

        /// <summary>
        /// Programming only clears bits (NOR flash); writing the first page of a sector erases the
        /// sector first.
        /// </summary>
        private void ProgramPage(int page, byte[] bytes)
        {
            if (page % PagesPerSector == 0)
                foreach (var key in _flash.Keys.Where(key => key / PagesPerSector == page / PagesPerSector && key != PartitionsPage).ToList())
                    _flash.Remove(key);
            var current = GetPage(page);
            for (var i = 0; i < current.Length; i++)
                current[i] &= bytes[i];
            _flash[page] = current;
        }

        #endregion

        #region method

        private class ScanSpec
        {
            public uint NumSteps;
            public double DownSamplingRatio;
            public ushort StartRf;
            public ushort EndRf;
        }

        private class SegmentSpec
        {
            public bool Cathode;
            public double MultiplierVolts;
            public uint NumRepeats;
            public readonly List<ScanSpec> Scans = new List<ScanSpec>();
        }

        private void OnMethod(BinaryReader reader)
        {
            var parameters = (MethodWritableParams)reader.ReadUInt16();
            var sourceTemperature = reader.ReadUInt16() / 100.0;
            var lineTemperature = reader.ReadUInt16() / 100.0;
            reader.ReadInt16(); // min signal
            reader.ReadInt16(); // CI gas flow
            var segments = new List<SegmentSpec>();
            for (int s = 0, segmentCount = reader.ReadUInt16(); s < segmentCount; s++)
            {
                var segment = new SegmentSpec { Cathode = reader.ReadUInt16() != 0 };
                segment.MultiplierVolts = (ushort)reader.ReadInt16() / 65536.0 * 38 / 38.1 * 2500;
                reader.ReadInt16(); // emission current
                segment.NumRepeats = reader.ReadUInt32();
                for (int i = 0, scanCount = reader.ReadUInt16(); i < scanCount; i++)
                {
                    reader.ReadBytes(10); // lenses and electron energy
                    var scan = new ScanSpec
                    {
                        DownSamplingRatio = reader.ReadUInt32() / 65536.0,
                        NumSteps = reader.ReadUInt32(),
                        StartRf = reader.ReadUInt16(),
                        EndRf = reader.ReadUInt16(),
                    };
                    reader.ReadBytes(12); // DC, rod and prefilter ramps
                    segment.Scans.Add(scan);
                }
                segments.Add(segment);
            }
            // 655.35 keeps the heater setpoint as it is.
            if (sourceTemperature < 655)
                _sourceTemperature = sourceTemperature;
            if (lineTemperature < 655)
                _lineTemperature = lineTemperature;

            var generation = Interlocked.Increment(ref _methodGeneration);
            var waitStart = parameters.HasFlag(MethodWritableParams.WaitGcStart);
            _softStart.Reset();
            if (waitStart)
                _digital |= DigitalState.MsReadyOut;
            // the method's calibration gas flows while it runs, as through the valve of that flow
            var gas = parameters.HasFlag(MethodWritableParams.CalGasHighFlow) ? VacuumValves.CalGas2
                : parameters.HasFlag(MethodWritableParams.CalGasLowFlow) ? VacuumValves.CalGas1 : 0;
            _runner = new Thread(() => Run(segments, waitStart, generation, gas)) { IsBackground = true, Name = "MSD method" };
            _runner.Start();
        }

        private bool IsCurrent(int generation) => !_disposed && generation == Volatile.Read(ref _methodGeneration);

        private void Run(List<SegmentSpec> segments, bool waitStart, int generation, VacuumValves gas)
        {
            if (waitStart)
            {
                _softStart.WaitOne();
                lock (_sync)
                    _digital &= ~DigitalState.MsReadyOut;
            }
            uint analyseFrameCounter = 0;
            ushort scanCounter = 0;
            double time = 0; // seconds from the start
            const double scanPause = 2 * 200 * 30e-6;
            var clock = Stopwatch.StartNew();
            for (var segmentIndex = 0; segmentIndex < segments.Count; segmentIndex++)
            {
                var segment = segments[segmentIndex];
                for (uint repeat = 0; repeat < segment.NumRepeats; repeat++)
                    for (var scanIndex = 0; scanIndex < segment.Scans.Count; scanIndex++)
                    {
                        if (!IsCurrent(generation))
                            return;
                        var scan = segment.Scans[scanIndex];
                        var duration = scan.NumSteps * 30e-6;
                        if (scan.NumSteps > 0 && scan.DownSamplingRatio > 0)
                        {
                            bool filament;
                            lock (_sync)
                                filament = _digital.HasFlag(DigitalState.FilOn);
                            var values = Simulate(scan, segment.Cathode || filament, segment.MultiplierVolts, gas);
                            for (var offset = 0; offset < values.Length || offset == 0; offset += SamplesPerFrame)
                            {
                                var count = Math.Min(SamplesPerFrame, values.Length - offset);
                                var isLast = offset + SamplesPerFrame >= values.Length;
                                var frameNumber = (ushort)(offset / SamplesPerFrame | (isLast ? 0x8000 : 0));
                                var counter = analyseFrameCounter++;
                                var s = segmentIndex;
                                var k = scanIndex;
                                var r = repeat;
                                var c = scanCounter;
                                var t = time;
                                var from = offset;
                                Send(0x10, w =>
                                {
                                    w.Write(counter);
                                    w.Write(frameNumber);
                                    w.Write(c);
                                    w.Write((ushort)s);
                                    w.Write(r);
                                    w.Write((ushort)k);
                                    w.Write((uint)Math.Round(t / 30e-6));
                                    for (var i = from; i < from + count; i++)
                                        w.Write(values[i]);
                                });
                                if (values.Length == 0)
                                    break;
                            }
                            scanCounter++;
                        }
                        time += duration + scanPause;
                        var ahead = time - clock.Elapsed.TotalSeconds;
                        if (ahead > 0.001)
                            Thread.Sleep(TimeSpan.FromSeconds(ahead));
                    }
            }
            if (IsCurrent(generation))
                Send(17);
        }

        /// <summary>
        /// The instrument's own mass scale is that of a default tune (1 amu at an RF offset that
        /// goes from 24 at 100 amu/s to 60 at 3000 amu/s, 1200 amu at 90 % of full range); peaks
        /// grow with the multiplier voltage, as they are at 1107 V. The calibration gas lines follow its
        /// valves and the running method's gas, the high flow stronger than the low one.
        /// </summary>
        private ushort[] Simulate(ScanSpec scan, bool cathode, double multiplierVolts, VacuumValves gas)
        {
            var count = (int)Math.Round(scan.NumSteps * 30e-6 / 5.12e-6 / scan.DownSamplingRatio);
            var values = new ushort[Math.Max(count, 0)];
            const double rfPerMass = 0.9 * ushort.MaxValue / 1199;
            var rate = Math.Abs(scan.EndRf - scan.StartRf) / rfPerMass / Math.Max(scan.NumSteps * 30e-6, 1e-6);
            var offset = 24 + (60 - 24) * (rate - 100) / (3000 - 100);
            var gain = Math.Exp((multiplierVolts - 1107) / 200);
            gas |= _valves;
            var flow = gas.HasFlag(VacuumValves.CalGas2) ? HighFlowGas : gas.HasFlag(VacuumValves.CalGas1) ? 1 : 0;
            var peaks = flow > 0 ? AirPeaks.Concat(CalibrationGasPeaks.Select(peak => new[] { peak[0], peak[1] * flow })).ToArray() : AirPeaks;
            lock (_random)
                for (var i = 0; i < values.Length; i++)
                {
                    var rf = scan.StartRf + (scan.EndRf - scan.StartRf) * (values.Length > 1 ? i / (values.Length - 1.0) : 0);
                    var mass = 1 + (rf - offset) / rfPerMass;
                    var value = (double)_random.Next(3);
                    if (cathode)
                        value += gain * peaks.Sum(peak => peak[1] * Math.Exp(-Math.Pow((mass - peak[0]) / 0.25, 2) / 2));
                    values[i] = (ushort)Math.Min(4096, Math.Round(value));
                }
            return values;
        }

        #endregion
    }
}
