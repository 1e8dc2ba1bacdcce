// Stand-in for the passive devices on the chromatograph's line, one at a time as a switch chooses: the Vympel
// thermo-hygrometer (Welnovel.Panel.PassiveDevices.ThermoHygrometerVympel, ModBus function 04), the thermo-hygrometer (Welnovel.Panel.PassiveDevices.Thermohygrometer, function 19h), the filter
// regenerator (Welnovel.Panel.PassiveDevices.FilerRegenerationDevice, "St=.. Time=.." lines), the pyrolytic evaporator (Welnovel.Panel.PassiveDevices.PyrolyticEvaporator, C0 ... C1 packets), the DM5002M
// pressure gauge (Welnovel.Panel.PassiveDevices.DigitalPressureGaugeDM5002M), the AquaTrace transmitter (Welnovel.Panel.PassiveDevices.AquaTraceTransmitter, "X?" requests), the nitrogen generators (Welnovel.Panel.PassiveDevices.NitrogenGenerator, text
// lines; "nitrogenhplc" for the HPLC model), the NAMUR module (Welnovel.Panel.PassiveDevices.Namur, ModBus with its config and tax
// functions) and the hydrogen generator (Welnovel.Panel.PassiveDevices.HydrogenGenerator, text lines; "set disp_mode 2" switches to tab-separated
// fields). It connects to the AUX port of the PM3 stand-in (stubs/Welnovel.Pm3.Device), which relays the
// line of the Panel's passive-device channel to it; each message it sends goes with its length (two bytes, low
// first), as the AUX port takes them. It answers from the readings it keeps (Values, set by
// switches) and from what it was sent: ModBus requests with a wrong CRC or address go unanswered, unknown
// functions get an exception reply, and the settings written to it are kept and reported back.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Welnovel.Panel.Common.Helpers;
using FrameCrc = Welnovel.Panel.Common.Helpers.Crc;
using ModBusCrc = Welnovel.ModBus.Helpers.Crc;

namespace Welnovel.Passive.Device
{
    public class PassiveDevice : IDisposable
    {
        public static readonly string[] Kinds = { "vympel", "thermohygrometer", "filer", "pyrolytic", "gauge", "aquatrace", "nitrogen", "nitrogenhplc", "namur", "hydrogen" };

        private readonly object _lock = new object();
        private readonly List<byte> _pending = new List<byte>();
        private readonly FrameProcessor _frames = new FrameProcessor();
        private readonly DateTime _started = DateTime.Now;
        private TcpClient _client;
        private Stream _stream;
        private Timer _timer;
        private bool _setup;
        private int _displayMode = 1;
        private byte _stateFlag;
        private byte[] _method;

        public PassiveDevice(string kind)
        {
            if (!Kinds.Contains(kind)) throw new ArgumentException("Unknown device " + kind + "; one of " + string.Join(", ", Kinds));
            Kind = kind;
            _frames.PacketReaded = OnFrame;
        }

        public string Kind { get; }

        /// <summary> The readings and settings the device keeps, by name. </summary>
        public Dictionary<string, double> Values { get; } = new Dictionary<string, double>
        {
            // thermo-hygrometers, gauge
            ["T"] = 23.45, ["T2"] = 24.5, ["RH"] = 41.2, ["RH2"] = 40.5, ["Tdp"] = -12.5, ["Gpm"] = 1.234, ["P"] = 101.3,
            // filter regenerator
            ["St"] = 2, ["Pr1"] = 150, ["Pr2"] = 148.5, ["ADC1"] = 512, ["ADC2"] = 498,
            // pyrolytic evaporator: the ambient its heaters start from
            ["Ambient"] = 25,
            // AquaTrace, nitrogen and hydrogen generators
            ["M"] = 0.85, ["O"] = 2.5, ["ConcO"] = 12.5, ["TReact"] = 450, ["Fcompr"] = 7, ["P1"] = 6.5, ["P2"] = 5.9, ["Q"] = 1.2,
            ["Current"] = 12.5, ["Voltage"] = 4.1, ["Pressure"] = 300,
            // NAMUR: coils (bit 0 is coil 0) and holding registers 0..5
            ["Coils"] = 0x0105, ["R0"] = 1500, ["R1"] = 25, ["R2"] = 0, ["R3"] = 1480, ["R4"] = 24, ["R5"] = 1,
        };

        /// <summary> NAMUR configuration (LEDs, relays, response delays) and tax block, as it holds them. </summary>
        public byte[] Config { get; private set; } = { 0, 0, 0, 0, 0, 5, 5 };

        public byte[] Tax { get; private set; } = { 1, 0, 0, 0, 1, 0, 0, 0 };

        public void Connect(string host, int port)
        {
            _client = new TcpClient(host, port);
            _stream = _client.GetStream();
            new Thread(ReadLoop) { IsBackground = true, Name = "Passive device " + Kind }.Start();
            if (Kind == "filer" || Kind.StartsWith("nitrogen") || Kind == "hydrogen" || Kind == "pyrolytic")
                _timer = new Timer(_ => Report(), null, 200, 1000);
        }

        private double V(string name) => Values[name];

        private void ReadLoop()
        {
            var buffer = new byte[4096];
            try
            {
                int read;
                while ((read = _stream.Read(buffer, 0, buffer.Length)) > 0)
                    lock (_lock)
                    {
                        if (Kind == "pyrolytic")
                        {
                            _frames.Read(new ArraySegment<byte>(buffer, 0, read));
                            continue;
                        }
                        _pending.AddRange(buffer.Take(read));
                        Process();
                    }
            }
            catch (Exception)
            {
                // the line was closed
            }
        }

        private void Send(byte[] data)
        {
            lock (_lock)
            {
                try { _stream.Write(new[] { (byte)data.Length, (byte)(data.Length >> 8) }.Concat(data).ToArray(), 0, data.Length + 2); }
                catch (Exception) { }
            }
        }

        private void SendText(string text) => Send(Encoding.GetEncoding(1251).GetBytes(text));

        private static string F(double value) => value.ToString("0.0##", CultureInfo.InvariantCulture);

        /// <summary> Takes the complete requests from the bytes received. </summary>
        private void Process()
        {
            while (_pending.Count > 0)
            {
                if (Kind == "gauge")
                {
                    var start = _pending.IndexOf(0x82);
                    if (start < 0) return;
                    if (start < 3) { _pending.RemoveAt(0); continue; }
                    if (_pending.Count < start - 3 + 12) return;
                    var request = Take(start - 3, 12);
                    if (request.Take(4).SequenceEqual(new byte[] { 0xFF, 0xFF, 0xFF, 0x82 }) && request[11] == 0x82)
                        AnswerGauge(request);
                    continue;
                }
                if (Kind == "vympel" || Kind == "thermohygrometer" || Kind == "namur")
                {
                    if (_pending.Count < 2) return;
                    var length = _pending[1] == 68 || _pending[1] == 78 ? 4 : _pending[1] == 69 || _pending[1] == 79 ? 12 : 8;
                    if (_pending.Count < length) return;
                    AnswerModBus(Take(0, length));
                    continue;
                }
                // text requests end with CR (AquaTrace) or LF (hydrogen generator)
                var end = _pending.FindIndex(b => b == '\r' || b == '\n');
                if (end < 0) return;
                var line = Encoding.ASCII.GetString(Take(0, end + 1)).Trim();
                if (Kind == "aquatrace") AnswerAquaTrace(line);
                if (Kind == "hydrogen") Setup(line);
            }
        }

        private byte[] Take(int skip, int count)
        {
            var result = _pending.Skip(skip).Take(count).ToArray();
            _pending.RemoveRange(0, skip + count);
            return result;
        }

        private void AnswerGauge(byte[] request)
        {
            var answer = new List<byte> { 0xFF, 0xFF, 0xFF, 0x86 };
            answer.AddRange(request.Skip(4).Take(8));
            answer.AddRange(new byte[] { 0x00, 0x04 });
            answer.AddRange(BitConverter.GetBytes((float)V("P")).Reverse());
            answer.Add((byte)answer.Skip(3).Sum(b => b));
            Send(answer.ToArray());
        }

        private void AnswerModBus(byte[] request)
        {
            // A slave takes only frames with its address and a good CRC, and says nothing otherwise.
            if (request[0] != 1 || !ModBusCrc.CheckCrc(request)) return;
            var function = request[1];
            var address = request.Length == 8 ? (request[2] << 8) | request[3] : 0;
            var count = request.Length == 8 ? (request[4] << 8) | request[5] : 0;
            var answer = new List<byte> { 1, function };
            if (Kind == "vympel" && function == 4 && count <= 60)
            {
                answer.Add((byte)(2 * count));
                answer.AddRange(VympelRegisters().Skip(2 * address).Concat(new byte[120]).Take(2 * count));
            }
            else if (Kind == "thermohygrometer" && function == 0x19)
            {
                // the values are the registers, high byte first, with no byte count
                for (var i = 0; i < count; i++)
                    answer.AddRange(Word(ThermohygrometerRegister(address + i)));
            }
            else if (Kind == "namur" && function == 1)
            {
                var coils = (int)V("Coils") & ((1 << Math.Min(count, 16)) - 1);
                answer.AddRange(new byte[] { 2, (byte)coils, (byte)(coils >> 8) });
            }
            else if (Kind == "namur" && function == 3 && address + count <= 6)
            {
                answer.Add((byte)(2 * count));
                for (var i = address; i < address + count; i++) answer.AddRange(Word((int)V("R" + i)));
            }
            else if (Kind == "namur" && (function == 68 || function == 78))
            {
                var block = function == 68 ? Config : Tax;
                answer.Add((byte)block.Length);
                answer.AddRange(block);
            }
            else if (Kind == "namur" && function == 69 && request[2] == 0xCF)
            {
                Config = request.Skip(3).Take(7).ToArray();
                answer.Add(7);
                answer.AddRange(Config);
            }
            else if (Kind == "namur" && function == 79)
            {
                Tax = request.Skip(2).Take(8).ToArray();
                answer.Add(8);
                answer.AddRange(Tax);
            }
            else
            {
                // exception 01: illegal function (or a request this device does not serve)
                answer = new List<byte> { 1, (byte)(function | 0x80), 1 };
            }
            answer.AddRange(ModBusCrc.GetCrcBytes(ModBusCrc.CalcCrc(answer)));
            Send(answer.ToArray());
        }

        private static byte[] Word(int value) => new[] { (byte)(value >> 8), (byte)value };

        private int ThermohygrometerRegister(int address)
        {
            switch (address)
            {
                case 0x0216: return (int)Math.Round(V("RH") * 100);
                case 0x0217: return (int)Math.Round(V("RH2") * 100);
                case 0x0218: return (int)Math.Round(V("T") * 100);
                case 0x0219: return (int)Math.Round(V("T2") * 100);
                case 0x021A: return (int)Math.Round(V("Tdp") * 100);
                case 0x021B: return (int)Math.Round(V("Tdp") * 100);
                case 0x021E: return (int)Math.Round(V("Gpm") * 1000);
                case 0x021F: return (int)Math.Round(V("Gpm") * 1000);
                default: return 0;
            }
        }

        /// <summary>
        /// The Vympel's input registers from 0: system time, status, errors, state and the mode 1 time stamp
        /// (32-bit, high word first); mode 1 data (current, pressure, temperature, flow, moisture, dew points
        /// in bar and working conditions); mode 2 time stamp (low byte first), flow and its deviation; a
        /// reserved word; the instant data (voltage, currents, pressure, temperature, moisture, flow), the
        /// start-up and zero currents and the cell state. Floats are sent high byte first.
        /// </summary>
        private byte[] VympelRegisters()
        {
            var now = (uint)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
            var data = new MemoryStream();
            void Word32(uint v) => data.Write(BitConverter.GetBytes(v).Reverse().ToArray(), 0, 4);
            void Float(double v) => data.Write(BitConverter.GetBytes((float)v).Reverse().ToArray(), 0, 4);
            Word32(now); Word32(1); Word32(0); Word32(2); Word32(now);
            foreach (var v in new[] { 0.1, V("P"), V("T"), 0.5, V("RH"), V("Tdp"), V("Tdp") }) Float(v);
            data.Write(BitConverter.GetBytes(now), 0, 4);
            Float(0.5); Float(0.01); Word32(0);
            foreach (var v in new[] { 24.0, 0.1, 0.1, V("P"), V("T"), V("RH"), 0.5, 0.2, 0.01 }) Float(v);
            Word32(1);
            return data.ToArray();
        }

        private void AnswerAquaTrace(string line)
        {
            if (!line.EndsWith("?")) return;
            var id = line.TrimEnd('?');
            var texts = new Dictionary<string, string> { ["V"] = "1.2", ["W1"] = "-100", ["W2"] = "20", ["W3"] = "0", ["X"] = "0", ["U"] = "ppmV", ["S"] = "OK" };
            if (texts.TryGetValue(id, out var text)) SendText(id + " " + text + "\r\n");
            else if (id == "M" || id == "O") SendText(id + " " + F(V(id)) + " ppmV\r\n");
            else SendText("ERR " + id + "\r\n");
        }

        /// <summary> The hydrogen generator's setup session: start, set disp_mode N, exit. </summary>
        private void Setup(string line)
        {
            if (line == "start") _setup = true;
            else if (line == "exit") _setup = false;
            else if (_setup && line.StartsWith("set disp_mode ") && int.TryParse(line.Substring(14), out var mode) && (mode == 1 || mode == 2)) _displayMode = mode;
        }

        private void OnFrame(ArraySegment<byte> frame)
        {
            var bytes = frame.Array.Skip(frame.Offset).Take(frame.Count).ToArray();
            if (bytes.Length < 3 || !FrameCrc.CheckCrc(bytes)) return;
            var packet = bytes.Take(bytes.Length - 2).ToArray();
            switch (packet[0])
            {
                case 0x02 when packet.Length == 3:
                    // the chromatograph's stage, which the evaporator only follows
                    break;
                case 0x03 when packet.Length == 2 && packet[1] <= 3:
                    // start/stop of a sequence or an analysis
                    if (packet[1] == 0 || packet[1] == 2) _stateFlag = 1;
                    if (packet[1] == 1 || packet[1] == 3) _stateFlag = 0;
                    break;
                case 0x04 when packet.Length == 70:
                    _method = packet.Skip(1).ToArray();
                    SendFrame(packet);
                    break;
            }
        }

        private void SendFrame(byte[] packet)
        {
            ArraySegment<byte> frame;
            lock (_frames) frame = _frames.CreatePacket(packet);
            Send(frame.ToArray());
        }

        private short MethodValue(int offset) => _method == null ? (short)0 : BitConverter.ToInt16(_method, offset);

        private readonly double[] _heated = new double[3];

        /// <summary> What the reporting devices send by themselves, every second. </summary>
        private void Report()
        {
            var now = DateTime.Now;
            var seconds = (int)(now - _started).TotalSeconds;
            switch (Kind)
            {
                case "filer":
                    SendText($"St={(int)V("St")} Time={seconds} Pr1={(int)V("Pr1")} Pr2={F(V("Pr2"))} ADC1={(int)V("ADC1")} ADC2={(int)V("ADC2")}\r");
                    break;
                case "nitrogen":
                case "nitrogenhplc":
                    if (seconds % 10 == 0) SendText(V("P1") > 0 ? "Compressor On\r\n" : "Compressor Off\r\n");
                    var reactor = Kind == "nitrogen" ? "Tреакт= " + F(V("TReact")) : "TR 1= " + F(V("TReact")) + " Fcompr= " + F(V("Fcompr"));
                    SendText($"{now:dd-MM-yyyy HH:mm} 3 Conc O= {F(V("ConcO"))} {reactor} P1= {F(V("P1"))} P2= {F(V("P2"))} Q= {F(V("Q"))}\r\n");
                    break;
                case "hydrogen":
                    var fields = new[] { F(V("Current")) + "A", F(V("Voltage")) + "V", "12.0V", "230.0V", F(V("Pressure")) + "kPa", (seconds * 1000) + "ms", "35.0C", F(V("T")) + "C", F(V("RH")) + "%", "18.2K" };
                    SendText((_displayMode == 2 ? string.Join("\t", fields) : "H2 " + string.Join(" ", fields)) + "\r\n");
                    break;
                case "pyrolytic":
                    ReportEvaporator(seconds);
                    break;
            }
        }

        /// <summary>
        /// The evaporator's parameters (03), periphery and alarm (02) and, once, its command and version (01).
        /// The set temperatures come from the method received (TD first stage, transfer line, cooling device
        /// first stage); the heaters move towards them by up to 10 degrees a second while the state flag is set.
        /// </summary>
        private void ReportEvaporator(int seconds)
        {
            if (seconds == 0) SendFrame(new byte[] { 0x01, 0, 1, 0, 2, 0 });
            var set = new[] { MethodValue(22) / 10.0, MethodValue(18) / 10.0, MethodValue(0) / 10.0 };
            for (var i = 0; i < 3; i++)
            {
                var target = _stateFlag == 1 ? set[i] : V("Ambient");
                if (_heated[i] == 0) _heated[i] = V("Ambient");
                _heated[i] += Math.Max(-10, Math.Min(10, target - _heated[i]));
            }
            var data = new MemoryStream();
            void Int16(double v) => data.Write(BitConverter.GetBytes((short)Math.Round(v)), 0, 2);
            data.WriteByte(0x03);
            data.WriteByte(1);
            data.WriteByte(_stateFlag);
            Int16(_heated[0] * 10); Int16(_heated[1] * 10); Int16(V("Ambient") * 10); Int16(_heated[2] * 10);
            Int16(0); Int16(0);
            data.WriteByte(_stateFlag);
            Int16(set[0] * 10); Int16(set[1] * 10); Int16(set[2] * 10);
            SendFrame(data.ToArray());
            SendFrame(new byte[] { 0x02, _stateFlag, 0 });
        }

        public void Dispose()
        {
            _timer?.Dispose();
            _client?.Close();
        }
    }
}
