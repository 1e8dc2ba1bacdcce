// Stand-in for the PM3 chromatograph that Welnovel.Panel.SimplePM3 drives. It takes one TCP session of
// C0 ... C1 frames (FrameProcessor: 7D escaping, CRC16) carrying CommonPM3 commands, and answers
// as the driver's code reads them: on N1 ReSendData it reports its identity, clock, activation state
// (C1 Defence = 1 with an EndDate already past), the start channel's stage and method time, then
// N1 CF (configuration applied); it streams the stage time (H1 CST) and the detector signal (D1 S);
// H1 Start puts the start channel into Analysis (H1 Started) until H1 Stop or its analysis time is over, then
// it prepares for a second and is Ready again (H1 Stopped); H1 RunMethod is confirmed;
// values written are kept and reported back as the assigned (set) value. Every activation code (C1 Code) is refused.
// Optionally it answers discovery ("Hello, Mozg!") on a UDP port, and relays the periphery bytes the
// driver tunnels through parameter AS1 C (hex text) to and from a TCP client on an AUX port, where a
// periphery stand-in connects. Each message the AUX client sends goes with its length (two bytes, low first),
// so each one is relayed whole, as one AS1 C; what the driver tunnels reaches the client raw. With a line port,
// it is also the instrument's line for the passive devices: the Panel's passive-device channel connects there,
// and while it is connected the line's bytes reach the AUX client (stubs/Welnovel.Passive.Device) raw and the
// client's messages reach the line without their length prefix, instead of going through AS1 C.
// With a Welratra sampler (WelratraSampler) it also reports that device every second and plays the
// program written to its C on the start: the start channel stays Ready while the sampler moves to the
// vial (2 s), is in Begin while it injects (2 s), then in Analysis; a vial error ends the run at once.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.CommonPM3;
using Welnovel.VirtualChromatograph.Welratra.Autosampler;

namespace Welnovel.Pm3.Device
{
    public class Pm3Device : IDisposable
    {
        // Welnovel.Panel.Common.Primitives.InstrumentStage, which the driver reads as a number:
        // Preparation = 1, Ready = 4, Analysis = 9 (the stage the samplers wait for after their start).
        public const int StagePreparation = 1;
        public const int StageReady = 4;
        public const int StageAnalysis = 9;
        public const int StageBegin = 21;

        private readonly object _writeLock = new object();
        private readonly CommandSerializer _serializer = new CommandSerializer();
        private readonly FrameProcessor _reader = new FrameProcessor();
        private readonly FrameProcessor _writer = new FrameProcessor();
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();
        private TcpListener _listener;
        private UdpClient _udp;
        private TcpClient _client;
        private TcpListener _auxListener;
        private volatile Stream _aux;
        private TcpListener _lineListener;
        private volatile Stream _line;
        private Stream _stream;
        private Timer _timer;
        private volatile bool _disposed;
        private int _stage = StageReady;
        private DateTime _stageStart = DateTime.Now.AddMinutes(-1);
        private bool _running;
        private double _signalPhase;
        private WelratraSampler _sampler;
        private int _samplerPhase;
        private DateTime _samplerStep;
        private int _ticks;

        public string SerialNumber { get; set; } = "PM3-00001";

        public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

        public int AuxPort => _auxListener == null ? 0 : ((IPEndPoint)_auxListener.LocalEndpoint).Port;

        public int LinePort => _lineListener == null ? 0 : ((IPEndPoint)_lineListener.LocalEndpoint).Port;

        public int DiscoveryPort => _udp == null ? 0 : ((IPEndPoint)_udp.Client.LocalEndPoint).Port;

        /// <summary>The Welratra sampler behind the chromatograph (none by default); taking it away reports it lost.</summary>
        public WelratraSampler Sampler
        {
            get { return _sampler; }
            set
            {
                var lost = _sampler != null && value == null;
                _sampler = value;
                if (lost) Send(Measured(Autosampler.ID, 1, "Lost", 1));
            }
        }

        /// <summary> Commands received, for the log. </summary>
        public List<Command> Received { get; } = new List<Command>();

        public void Start(IPAddress address, int port, int discoveryPort = -1, int auxPort = -1, int linePort = -1)
        {
            if (linePort >= 0)
            {
                _lineListener = new TcpListener(address, linePort);
                _lineListener.Start();
                new Thread(LineLoop) { IsBackground = true, Name = "PM3 stand-in line" }.Start();
            }
            if (auxPort >= 0)
            {
                _auxListener = new TcpListener(address, auxPort);
                _auxListener.Start();
                new Thread(AuxLoop) { IsBackground = true, Name = "PM3 stand-in AUX" }.Start();
            }
            _reader.PacketReaded = OnFrame;
            _listener = new TcpListener(address, port);
            _listener.Start();
            new Thread(AcceptLoop) { IsBackground = true, Name = "PM3 stand-in" }.Start();
            if (discoveryPort >= 0)
            {
                _udp = new UdpClient(new IPEndPoint(address, discoveryPort));
                _udp.BeginReceive(OnDiscovery, null);
            }
            _timer = new Timer(_ => Tick(), null, 200, 200);
        }

        private void AcceptLoop()
        {
            while (!_disposed)
            {
                TcpClient client;
                try { client = _listener.AcceptTcpClient(); }
                catch { return; }
                lock (_writeLock)
                {
                    _client?.Close();
                    _client = client;
                    _stream = client.GetStream();
                }
                var buffer = new byte[4096];
                try
                {
                    int read;
                    while ((read = client.GetStream().Read(buffer, 0, buffer.Length)) > 0)
                        _reader.Read(new ArraySegment<byte>(buffer, 0, read));
                }
                catch (Exception)
                {
                }
            }
        }

        private void AuxLoop()
        {
            while (!_disposed)
            {
                TcpClient client;
                try { client = _auxListener.AcceptTcpClient(); }
                catch { return; }
                _aux = client.GetStream();
                try
                {
                    byte[] message;
                    while ((message = ReadAux(_aux, 2)) != null && (message = ReadAux(_aux, message[0] | message[1] << 8)) != null)
                    {
                        var line = _line;
                        if (line != null)
                        {
                            try { line.Write(message, 0, message.Length); }
                            catch (Exception) { }
                            continue;
                        }
                        var hex = string.Concat(message.Select(b => b.ToString("X2")));
                        Send(Make("AS", 1, "C", ParamType.Binary, hex));
                    }
                }
                catch (Exception)
                {
                }
                client.Close();
            }
        }

        private void LineLoop()
        {
            while (!_disposed)
            {
                TcpClient client;
                try { client = _lineListener.AcceptTcpClient(); }
                catch { return; }
                var stream = client.GetStream();
                _line = stream;
                var buffer = new byte[4096];
                try
                {
                    int read;
                    while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
                        _aux?.Write(buffer, 0, read);
                }
                catch (Exception)
                {
                }
                if (_line == stream) _line = null;
                client.Close();
            }
        }

        private static byte[] ReadAux(Stream stream, int count)
        {
            var bytes = new byte[count];
            for (int read, done = 0; done < count; done += read)
                if ((read = stream.Read(bytes, done, count - done)) <= 0) return null;
            return bytes;
        }

        private void OnDiscovery(IAsyncResult ar)
        {
            try
            {
                var remote = new IPEndPoint(IPAddress.Any, 0);
                var data = _udp.EndReceive(ar, ref remote);
                if (Encoding.ASCII.GetString(data) == "Hello, Mozg!")
                {
                    // The searcher drops the leading C0 and the last three bytes (CRC and C1).
                    var payload = Serialize(Measured("C", 1, "SerialNumber", SerialNumber), Measured("C", 1, "IPAddr", "127.0.0.1"));
                    var frame = payload.Length == 0 ? payload : new byte[] { 0xC0 }.Concat(payload).Concat(new byte[] { 0, 0, 0xC1 }).ToArray();
                    _udp.Send(frame, frame.Length, remote);
                }
                _udp.BeginReceive(OnDiscovery, null);
            }
            catch (Exception)
            {
            }
        }

        private void OnFrame(ArraySegment<byte> frame)
        {
            var commands = _serializer.ReadCommands(frame.Array.Skip(frame.Offset).Take(frame.Count - 2)).ToList();
            lock (Received) Received.AddRange(commands);
            foreach (var command in commands)
                Process(command);
        }

        private void Process(Command command)
        {
            var key = command.Device.Id + command.Device.Number + command.Param.Id;
            switch (key)
            {
                case "N1ReSendData":
                    SendAll();
                    return;
                case "C1Code":
                    // The stand-in accepts no activation code: the write is answered as wrong and
                    // the activation state stays as it was.
                    Send(new Command { Device = command.Device, Param = new Param { Id = "Code", Type = ParamType.Write }, Data = new Data { Item = 1 } });
                    return;
                case "H1Start":
                    if (_sampler != null && _sampler.Start())
                    {
                        _samplerPhase = 1;
                        _samplerStep = DateTime.Now.AddSeconds(2);
                        Send(Measured("H", 1, "Started", 1));
                        ReportSampler();
                        return;
                    }
                    _running = true;
                    SetStage(StageAnalysis);
                    Send(Measured("H", 1, "Started", 1));
                    return;
                case "H1Stop":
                    EndRun();
                    return;
                case "AS1C":
                    var text = command.Data.Item as string ?? string.Empty;
                    var bytes = Enumerable.Range(0, text.Length / 2).Select(i => Convert.ToByte(text.Substring(i * 2, 2), 16)).ToArray();
                    bytes = new[] { (byte)bytes.Length, (byte)(bytes.Length >> 8) }.Concat(bytes).ToArray();
                    try { _aux?.Write(bytes, 0, bytes.Length); }
                    catch (Exception) { }
                    return;
                case Autosampler.ID + "1C":
                    if (_sampler == null) break;
                    lock (_sampler) _sampler.TakeProgram(command.Data.Item as string);
                    ReportSampler();
                    return;
                case "H1RunMethod":
                    Send(Measured("H", 1, "RunMethod", command.Data.Item ?? 1));
                    return;
            }
            if (command.Data.Item == null || command.Param.Type == ParamType.Measured) return;
            _values[key] = command.Data.Item;
            Send(new Command { Device = command.Device, Param = new Param { Id = command.Param.Id, Type = ParamType.Description }, Data = new Data { Item = command.Data.Item } });
        }

        private void SendAll()
        {
            Send(Description("C", 1, "SerialNumber", SerialNumber),
                 Description("C", 1, "Model", 0),
                 Measured("C", 1, "ChanCount", 1),
                 Description("C", 1, "CurrentDate", DateTime.Now.ToString("dd/MM/yy").Replace('.', '/').Replace('-', '/')),
                 Description("C", 1, "CurrentTime", DateTime.Now.ToString("HH:mm")),
                 Description("C", 1, "Defence", 1),
                 Description("C", 1, "EndDate", DateTime.Now.AddDays(-30).ToString("dd/MM/yy").Replace('.', '/').Replace('-', '/')),
                 Measured("H", 1, "Stage", _stage),
                 Measured("H", 1, "CST", (DateTime.Now - _stageStart).TotalMinutes),
                 Description("H", 1, "AnalysisTime", _values.TryGetValue("H1AnalysisTime", out var time) ? time : 10.0),
                 Description("T", 1, "Temp", _values.TryGetValue("T1Temp", out var temp) ? temp : 40.0),
                 Measured("D", 1, "S", new[] { 0.0 }),
                 Measured("N", 1, "CF", 1));
            ReportSampler();
        }

        private void ReportSampler()
        {
            var sampler = _sampler;
            if (sampler == null) return;
            string model;
            lock (sampler) model = sampler.Model.Serialize();
            Send(Measured(Autosampler.ID, 1, "PeripheryID", Autosampler.PeripheryId), Measured(Autosampler.ID, 1, "C", model));
        }

        private void StepSampler()
        {
            var sampler = _sampler;
            if (sampler == null || _samplerPhase == 0 || DateTime.Now < _samplerStep) return;
            _samplerStep = DateTime.Now.AddSeconds(2);
            bool vialFound;
            lock (sampler)
            {
                if (_samplerPhase == 2) sampler.Inject();
                vialFound = _samplerPhase == 2 || sampler.CheckVial();
            }
            if (_samplerPhase == 2)
            {
                _samplerPhase = 0;
                _running = true;
                SetStage(StageAnalysis);
            }
            else if (vialFound)
            {
                _samplerPhase = 2;
                SetStage(StageBegin);
            }
            else
            {
                _samplerPhase = 0;
                EndRun();
            }
            ReportSampler();
        }

        private void SetStage(int stage)
        {
            _stage = stage;
            _stageStart = DateTime.Now;
            Send(Measured("H", 1, "Stage", stage), Measured("H", 1, "CST", 0.0));
        }

        private void EndRun()
        {
            _running = false;
            SetStage(StagePreparation);
            Send(Measured("H", 1, "Stopped", 1));
        }

        private void Tick()
        {
            if (_stream == null) return;
            StepSampler();
            if (++_ticks % 5 == 0) ReportSampler();
            var minutes = (DateTime.Now - _stageStart).TotalMinutes;
            if (_running && minutes >= Convert.ToDouble(_values.TryGetValue("H1AnalysisTime", out var time) ? time : 10.0))
                EndRun();
            else if (_stage == StagePreparation && minutes > 1 / 60.0)
                SetStage(StageReady);
            var samples = Enumerable.Range(0, 2).Select(i => Math.Sin(_signalPhase += 0.1) * 10.0 + (_running ? 100.0 : 0.0)).ToArray();
            Send(Measured("H", 1, "CST", (DateTime.Now - _stageStart).TotalMinutes), Measured("D", 1, "S", samples));
        }

        private static Command Measured(string deviceId, int number, string paramId, object value) => Make(deviceId, number, paramId, ParamType.Measured, value);

        private static Command Description(string deviceId, int number, string paramId, object value) => Make(deviceId, number, paramId, ParamType.Description, value);

        private static Command Make(string deviceId, int number, string paramId, ParamType type, object value)
        {
            return new Command { Device = new Welnovel.Panel.CommonPM3.Device { Id = deviceId, Number = number }, Param = new Param { Id = paramId, Type = type }, Data = new Data { Item = value } };
        }

        private byte[] Serialize(params Command[] commands)
        {
            var payload = new MemoryStream();
            foreach (var command in commands) _serializer.WriteCommand(command, payload);
            return payload.ToArray();
        }

        private void Send(params Command[] commands)
        {
            lock (_writeLock)
            {
                if (_stream == null) return;
                var packet = _writer.CreatePacket(Serialize(commands));
                try
                {
                    _stream.Write(packet.Array, packet.Offset, packet.Count);
                }
                catch (Exception)
                {
                    _stream = null;
                }
            }
        }

        public void Dispose()
        {
            _disposed = true;
            _timer?.Dispose();
            _listener?.Stop();
            _auxListener?.Stop();
            _aux?.Close();
            _lineListener?.Stop();
            _line?.Close();
            _udp?.Close();
            lock (_writeLock)
            {
                _client?.Close();
                _stream = null;
            }
        }
    }
}
