// Stand-in for the TDS2 thermal desorber that Welnovel.Periphery.TDS2 drives over a direct TCP
// connection (port 2019). The Panel's DirectPeripheralManager sends its identification request on
// connect (after the other plugins' requests, which the TDS2 does not answer); until it comes, or a PM3
// frame, the TDS2 sends nothing. It answers with the bare CommonPM3 command of its TDSA device (TDSA 1
// Version), which TdsPlugin.CheckSupport recognises. From then on it speaks PM3 (C0 ... C1 frames of FrameProcessor
// carrying CommonPM3 commands) to the SimplePM3 driver that Welnovel.Periphery.TDS2's InstrumentWrapper runs on the channel:
// - N1 ReSendData: its TDSA (serial number, version "TDA ..."), PM and ARM modules, state (Stage, CST,
//   Idle - sent as 1 while busy, as TdsState reads it inverted -, ArmOper, ArmState, Error, ArmError),
//   the mode values it holds, H1 Trigger and Injected, then N1 CF;
// - TDSA values written (a mode sent with SetModeXml, Mode...) are kept and reported back as assigned;
// - H1 RunMethod is confirmed and prepares the loaded mode (Preparing for PreparingMinutes, then Ready with H1 Trigger = 1);
//   H1 Start runs it from Ready: Analysis = Tightness (the mode's Leak below the measured leak raises
//   Error NoTightness), Desorbtion (TimeED), Analysis (TimeEA, H1 Injected counts up), Cleaning (TimeEC);
//   Conditioning (TimeEC), TrapCleaning (CleaningTrap, TimeEC), TrapTest (TimeEA, then Analysis) and
//   Annealing (TimeA, then Analysis); then Waiting. H1 Stop aborts. Times are minutes of MinuteSeconds;
// - a journal file per day gets a line for each event: JournalFileList lists them (JournalFileList 1,
//   then JournalFile each), JournalContent/JournalBinContent name sends one (JournalContent 1, Journal
//   lines, JournalContent 2), JournalFileDelete and SdClr delete;
// - firmware (PM31 style, as the driver's UploadPm31/PRGS serve it): X1 PRGPC starts, the module tells
//   its sector size (PRG) and asks sector after sector (PRGS n), the Panel answers PRGS with the 2-byte
//   sector number and the bytes; a short sector ends it: the module then reports the first text line of
//   the image as its Version and X1 PRGFN.
// The layouts and values (stage plan, journal, firmware sectors) are this project's own choosing.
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

namespace Welnovel.Tds2.Device
{
    public class Tds2Device : IDisposable
    {
        // Welnovel.Periphery.TDS2.TdsInstrumentStage
        private const int Waiting = 1, Preparing = 2, Tightness = 3, Desorbtion = 4, Analysis = 5, Cleaning = 6, Ready = 7,
            Conditioning = 9, CleaningTrap = 17, TrapTest = 18, Annealing = 21;
        // Welnovel.Periphery.TDS2.TdsErrorAlarms.NoTightness, ArmOper.MoveTubeToThermostat
        private const int NoTightness = 12, MoveTubeToThermostat = 3;
        private const int SectorSize = 256;
        private static readonly byte[] Probe = { 0xC0, 0x01, 0xF1, 0xE1, 0xC1 };

        private readonly object _sync = new object();
        private readonly CommandSerializer _serializer = new CommandSerializer();
        private readonly FrameProcessor _reader = new FrameProcessor();
        private readonly FrameProcessor _writer = new FrameProcessor();
        private readonly Dictionary<string, string> _versions = new Dictionary<string, string> { { "TDSA", "TDA 2.0" }, { "PM", "TDA power module 1.0" }, { "ARM", "TDA handler module 1.0" } };
        private readonly Queue<KeyValuePair<int, double>> _plan = new Queue<KeyValuePair<int, double>>();
        private TcpListener _listener;
        private TcpClient _client;
        private Stream _stream;
        private Timer _timer;
        private volatile bool _disposed;
        private volatile bool _talking;
        private int _stage = Waiting;
        private DateTime _stageStart = DateTime.Now;
        private double _stageMinutes;
        private bool _busy;
        private int _armOper, _armState, _error, _injected;
        private string _uploadModule;
        private MemoryStream _image;

        public string SerialNumber { get; set; } = "TDS2-00001";

        /// <summary> Seconds one minute of a mode's times lasts. </summary>
        public double MinuteSeconds { get; set; } = 60;

        /// <summary> Minutes the preparation (heating, gases) lasts before the TDS2 is ready. </summary>
        public double PreparingMinutes { get; set; } = 1;

        /// <summary> Leak the tightness check measures, ml/min. </summary>
        public double MeasuredLeak { get; set; } = 0.2;

        /// <summary> Values of the TDSA device (the mode loaded and the configuration). </summary>
        public Dictionary<string, object> Values { get; } = new Dictionary<string, object>
        {
            { "Mode", 0 }, { "TubeN", 1 }, { "RsrTubeN", 1 }, { "RsrTube", 0 }, { "GnE", 50.0 }, { "GnType", 0 }, { "TrapE", 30.0 },
            { "TubeEP", 50.0 }, { "PurgeEP", 50.0 }, { "TimeEP", 1.0 }, { "TubeED", 280.0 }, { "PurgeED", 50.0 }, { "TimeED", 5.0 },
            { "TrapEA", 300.0 }, { "SpeedEA", 40.0 }, { "TimeEA", 3.0 }, { "DivEA", 10.0 }, { "TubeEC", 300.0 }, { "PurgeEC", 50.0 },
            { "TimeEC", 2.0 }, { "TimeA", 10.0 }, { "AuxE", 200.0 }, { "GcTime", 30.0 }, { "PurgeType", 0 }, { "Leak", 1.0 },
            { "TapE", 200.0 }, { "LineE", 200.0 }
        };

        /// <summary> Tubes desorbed, in order. </summary>
        public List<int> Tubes { get; } = new List<int>();

        /// <summary> Journal files by name, with their lines. </summary>
        public Dictionary<string, List<string>> Journal { get; } = new Dictionary<string, List<string>>();

        public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

        public void Start(IPAddress address, int port)
        {
            Log("Включение");
            _reader.PacketReaded = OnFrame;
            _listener = new TcpListener(address, port);
            _listener.Start();
            new Thread(AcceptLoop) { IsBackground = true, Name = "TDS2 stand-in" }.Start();
            _timer = new Timer(_ => Tick(), null, 100, 100);
        }

        private void AcceptLoop()
        {
            while (!_disposed)
            {
                TcpClient client;
                try { client = _listener.AcceptTcpClient(); }
                catch { return; }
                lock (_sync)
                {
                    _client?.Close();
                    _client = client;
                    _stream = client.GetStream();
                    _reader.Reset();
                    _talking = false;
                }
                var buffer = new byte[4096];
                try
                {
                    int read;
                    while ((read = client.GetStream().Read(buffer, 0, buffer.Length)) > 0)
                    {
                        var data = buffer.Take(read).ToArray();
                        // The Panel's identification request gets the bare TDSA command.
                        if (data.Take(Probe.Length).SequenceEqual(Probe))
                        {
                            var answer = Serialize(Measured("TDSA", "Version", _versions["TDSA"]));
                            lock (_sync) _stream.Write(answer, 0, answer.Length);
                            _talking = true;
                            data = data.Skip(Probe.Length).ToArray();
                        }
                        lock (_sync) _reader.Read(new ArraySegment<byte>(data));
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        private void OnFrame(ArraySegment<byte> frame)
        {
            _talking = true;
            foreach (var command in _serializer.ReadCommands(frame.Array.Skip(frame.Offset).Take(frame.Count - 2)).ToList())
                Process(command);
        }

        private void Process(Command command)
        {
            var module = command.Device.Id;
            var item = command.Data.Item;
            switch (module + command.Device.Number + command.Param.Id)
            {
                case "N1ReSendData":
                    SendAll();
                    return;
                case "H1RunMethod":
                case "H1ApplyMethod":
                    Send(Measured("H", command.Param.Id, item ?? 1));
                    if (command.Param.Id == "RunMethod") RunMethod();
                    return;
                case "H1Start":
                    if (_stage == Ready) StartCycle();
                    return;
                case "H1Stop":
                    if (_busy) Log("Стоп");
                    _plan.Clear();
                    Finish();
                    return;
                case "TDSA1JournalFileList":
                    Send(new[] { Measured("TDSA", "JournalFileList", 1) }.Concat(Journal.Keys.Select(f => Measured("TDSA", "JournalFile", f))).ToArray());
                    return;
                case "TDSA1JournalContent":
                case "TDSA1JournalBinContent":
                    var lines = Journal.TryGetValue(item as string ?? "", out var file) ? file.ToArray() : new string[0];
                    Send(new[] { Measured("TDSA", "JournalContent", 1) }.Concat(lines.Select(l => Measured("TDSA", "Journal", l)))
                        .Concat(new[] { Measured("TDSA", "JournalContent", 2) }).ToArray());
                    return;
                case "TDSA1JournalFileDelete":
                    Journal.Remove(item as string ?? "");
                    return;
                case "TDSA1SdClr":
                    Journal.Clear();
                    return;
            }
            switch (command.Param.Id)
            {
                case "PRGPC":
                    _uploadModule = module;
                    _image = new MemoryStream();
                    Send(Measured(module, "PRG", SectorSize), Measured(module, "PRGS", 0));
                    return;
                case "PRGS":
                    if (module != _uploadModule || !(item is byte[] sector)) return;
                    _image.Write(sector, 2, sector.Length - 2);
                    if (sector.Length - 2 == SectorSize)
                    {
                        Send(Measured(module, "PRGS", BitConverter.ToUInt16(sector, 0) + 1));
                        return;
                    }
                    _versions[module] = Encoding.ASCII.GetString(_image.ToArray()).Split('\n')[0].Trim();
                    _uploadModule = null;
                    Log("Прошивка " + module + " " + _versions[module]);
                    Send(Measured(module, "Version", _versions[module]), Measured(module, "PRGFN", 1));
                    return;
            }
            if (module != "TDSA" || item == null || !Values.ContainsKey(command.Param.Id) || command.Param.Type == ParamType.Measured) return;
            Values[command.Param.Id] = item;
            Send(Make("TDSA", command.Param.Id, ParamType.Description, item));
        }

        private double Minutes(string id) => Convert.ToDouble(Values[id]);

        private void RunMethod()
        {
            _plan.Clear();
            _busy = true;
            _error = 0;
            Send(Measured("TDSA", "Error", 0));
            Log("Режим " + Values["Mode"] + ", трубка " + Values["TubeN"]);
            SetStage(Preparing, PreparingMinutes);
        }

        private void StartCycle()
        {
            Send(Measured("H", "Trigger", 0));
            switch (Convert.ToInt32(Values["Mode"]))
            {
                case 0:
                    Tubes.Add(Convert.ToInt32(Values["TubeN"]));
                    _armOper = MoveTubeToThermostat;
                    _armState = 1;
                    _plan.Enqueue(new KeyValuePair<int, double>(Desorbtion, Minutes("TimeED")));
                    _plan.Enqueue(new KeyValuePair<int, double>(Analysis, Minutes("TimeEA")));
                    _plan.Enqueue(new KeyValuePair<int, double>(Cleaning, Minutes("TimeEC")));
                    SetStage(Tightness, 0.1);
                    break;
                case 1:
                    SetStage(Conditioning, Minutes("TimeEC"));
                    break;
                case 2:
                    SetStage(CleaningTrap, Minutes("TimeEC"));
                    break;
                case 3:
                    _plan.Enqueue(new KeyValuePair<int, double>(Analysis, Minutes("TimeEA")));
                    SetStage(TrapTest, Minutes("TimeEA"));
                    break;
                default:
                    _plan.Enqueue(new KeyValuePair<int, double>(Analysis, Minutes("TimeEA")));
                    SetStage(Annealing, Minutes("TimeA"));
                    break;
            }
        }

        private void Tick()
        {
            lock (_sync)
            {
                if (_stream == null || !_talking) return;
                var minutes = (DateTime.Now - _stageStart).TotalSeconds / MinuteSeconds;
                Send(Measured("TDSA", "CST", minutes));
                if (!_busy || minutes < _stageMinutes || _stage == Ready) return;
                switch (_stage)
                {
                    case Preparing:
                        SetStage(Ready, 0);
                        Send(Measured("H", "Trigger", 1));
                        return;
                    case Tightness:
                        _armOper = _armState = 0;
                        if (Convert.ToDouble(Values["Leak"]) < MeasuredLeak)
                        {
                            _error = NoTightness;
                            Log("Нет герметичности");
                            // The measured code, then the alarm itself (an Int8 command raises it in the driver).
                            Send(Measured("TDSA", "Error", _error), Make("TDSA", "Error", ParamType.Int8, _error));
                            _plan.Clear();
                        }
                        break;
                }
                if (_plan.Count == 0)
                {
                    Finish();
                    return;
                }
                var next = _plan.Dequeue();
                SetStage(next.Key, next.Value);
                if (next.Key == Analysis) Send(Measured("H", "Injected", ++_injected));
            }
        }

        private void Finish()
        {
            _busy = false;
            _armOper = _armState = 0;
            SetStage(Waiting, 0);
            Send(Measured("H", "Trigger", 0));
        }

        private void SetStage(int stage, double minutes)
        {
            _stage = stage;
            _stageMinutes = minutes;
            _stageStart = DateTime.Now;
            Log("Этап " + stage);
            Send(Measured("TDSA", "Stage", stage), Measured("TDSA", "CST", 0.0), Measured("TDSA", "Idle", _busy ? 1 : 0),
                 Measured("TDSA", "ArmOper", _armOper), Measured("TDSA", "ArmState", _armState));
        }

        private void SendAll()
        {
            var commands = new List<Command>();
            foreach (var module in _versions)
            {
                commands.Add(Make(module.Key, "SerialNumber", ParamType.Description, module.Key == "TDSA" ? SerialNumber : SerialNumber + "-" + module.Key));
                commands.Add(Measured(module.Key, "Version", module.Value));
            }
            commands.AddRange(Values.Select(v => Make("TDSA", v.Key, ParamType.Description, v.Value)));
            commands.Add(Measured("TDSA", "PRGP", 0));
            commands.Add(Measured("TDSA", "Error", _error));
            commands.Add(Measured("TDSA", "ArmError", 0));
            commands.Add(Measured("H", "Trigger", _stage == Ready ? 1 : 0));
            commands.Add(Measured("H", "Injected", _injected));
            Send(commands.ToArray());
            SetStage(_stage, _stageMinutes);
            Send(Measured("N", "CF", 1));
        }

        private void Log(string text)
        {
            var name = DateTime.Now.ToString("yyyyMMdd") + ".log";
            if (!Journal.TryGetValue(name, out var lines)) Journal[name] = lines = new List<string>();
            lines.Add(DateTime.Now.ToString("HH:mm:ss ") + text);
        }

        private static Command Measured(string deviceId, string paramId, object value) => Make(deviceId, paramId, ParamType.Measured, value);

        private static Command Make(string deviceId, string paramId, ParamType type, object value)
        {
            return new Command { Device = new Welnovel.Panel.CommonPM3.Device { Id = deviceId, Number = 1 }, Param = new Param { Id = paramId, Type = type }, Data = new Data { Item = value } };
        }

        private byte[] Serialize(params Command[] commands)
        {
            var payload = new MemoryStream();
            foreach (var command in commands) _serializer.WriteCommand(command, payload);
            return payload.ToArray();
        }

        private void Send(params Command[] commands)
        {
            lock (_sync)
            {
                if (_stream == null || !_talking) return;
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
            lock (_sync)
            {
                _client?.Close();
                _stream = null;
            }
        }
    }
}
