// Stand-in for the MelsaNia chromatograph that Welnovel.Panel.MelsaNia drives. It takes TCP sessions of
// DLE STX ... DLE ETX frames (the driver's ProtocolEncoder; header M P C and the byte-sum CRC in the fourth
// byte, the driver's Crc) and answers as the driver's packets read them: the instrument information
// request (72 00 82) with its configuration (front FID, capillary column on inlet 1), each identity
// request (72 00 86, code + 11 ASCII bytes) with its text, and every 500 ms it sends the system status
// (72 00 80: status, three detector states, two words). Every method or configuration packet is kept and
// answered with the values taken (sent back as received); the oven's working temperature (72 01 20, heater
// 1) sets the detector's baseline. The detector action (72 60 81) 33 switches measuring on and starts the
// run (status Running), 34 ends it (PostRun for a second, then Ready). While measuring, the front FID
// sends its sample (72 18 A0, thousandths; words in the driver's machine order) every 500 ms: the
// baseline, plus a peak two seconds into the run. All packets are kept in Received.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Welnovel.Panel.MelsaNia.Communication;

namespace Welnovel.MelsaNia.Device
{
    public class MelsaNiaDevice : IDisposable
    {
        private readonly object _writeLock = new object();
        private readonly ProtocolEncoder _writer = new ProtocolEncoder();
        private TcpListener _listener;
        private NetworkStream _stream;
        private Timer _timer;
        private volatile bool _disposed;

        public string Model { get; set; } = "GC-MN";
        public string Manufacturer { get; set; } = "MelsaNia";
        public string FirmwareVersion { get; set; } = "1.00";
        public string SerialNumber { get; set; } = "MN00001";

        /// <summary> The run status the status packet reports (0 Stop, 2 Ready, 3 Running, 4 PostRun...). </summary>
        public byte Status { get; private set; } = 2;

        /// <summary> Method and configuration packets taken, by M P C and their first two bytes. </summary>
        private readonly Dictionary<string, byte[]> _kept = new Dictionary<string, byte[]>();
        private bool _measuring;
        private DateTime _runStart, _postRunEnd;

        public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

        /// <summary> Packets received (M P C and body), for the log. </summary>
        public List<byte[]> Received { get; } = new List<byte[]>();

        public void Start(IPAddress address, int port)
        {
            _listener = new TcpListener(address, port);
            _listener.Start();
            new Thread(Accept) { IsBackground = true, Name = "MelsaNia stand-in" }.Start();
            _timer = new Timer(state => Tick(), null, 500, 500);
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
                        var reader = new ProtocolEncoder { PacketReaded = Process };
                        var buffer = new byte[1024];
                        int count;
                        while ((count = _stream.Read(buffer, 0, buffer.Length)) > 0)
                            reader.AddBytes(new ArraySegment<byte>(buffer, 0, count));
                    }
                }
                catch (Exception)
                {
                    // The session ended (or the listener stopped); wait for the next one.
                }
                _stream = null;
            }
        }

        private void Process(ArraySegment<byte> packet)
        {
            var bytes = new byte[packet.Count];
            Array.Copy(packet.Array, packet.Offset, bytes, 0, packet.Count);
            lock (Received) Received.Add(bytes);
            if (bytes.Length < 4 || bytes[0] != 0x72)
                return;
            if (bytes[2] == 0x81 && bytes.Length > 4)
            {
                Act(bytes[4]);
                return;
            }
            if (bytes[2] != 0x82 && bytes[2] != 0x86 && bytes[2] != 0x80)
            {
                lock (_kept) _kept[BitConverter.ToString(bytes.Take(3).Concat(bytes.Skip(4).Take(2)).ToArray())] = bytes;
                Send(bytes[1], bytes[2], bytes.Skip(4).ToArray());
                return;
            }
            switch (bytes[1] == 0x00 ? bytes[2] : 0)
            {
                case 0x82:
                    // Front FID, no back/aux detector, capillary column on inlet 1, no valves, aux EPCs or autosamplers.
                    Send(0x82, new byte[] { 0x01, 0x00, 0x00, 0x11, 0x00, 0, 0, 0x00, 0x00, 0, 0, 0x00 });
                    break;
                case 0x86:
                    var code = bytes.Length > 4 ? bytes[4] : (byte)0;
                    var text = code == 1 ? Model : code == 2 ? Manufacturer : code == 3 ? FirmwareVersion : code == 4 ? SerialNumber : null;
                    if (text == null)
                        return;
                    var body = new byte[12];
                    body[0] = code;
                    Encoding.ASCII.GetBytes(text, 0, Math.Min(text.Length, 11), body, 1);
                    Send(0x86, body);
                    break;
            }
        }

        private void Act(byte command)
        {
            lock (_kept)
            {
                if (command == 33)
                {
                    _measuring = true;
                    _runStart = DateTime.Now;
                    Status = 3;
                }
                else if (command == 34 && _measuring)
                {
                    _measuring = false;
                    _postRunEnd = DateTime.Now.AddSeconds(1);
                    Status = 4;
                }
            }
        }

        /// <summary> The oven's working temperature as the last working-pattern packet for heater 1 set it. </summary>
        private double OvenTemperature()
        {
            var oven = _kept.Values.FirstOrDefault(b => b.Length >= 12 && b[1] == 0x01 && b[2] == 0x20 && b[4] == 0x09 && b[5] == 1);
            return oven == null ? 0 : BitConverter.ToUInt32(oven, 8) / 1000.0;
        }

        private void Tick()
        {
            double sample;
            lock (_kept)
            {
                if (Status == 4 && DateTime.Now >= _postRunEnd)
                    Status = 2;
                var t = (DateTime.Now - _runStart).TotalSeconds - 2;
                sample = 1 + OvenTemperature() / 100 + (Status == 3 ? 100 * Math.Exp(-t * t) : 0);
            }
            Send(0x80, new byte[] { Status, 1, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0 });
            if (!_measuring)
                return;
            Send(0x18, 0xA0, BitConverter.GetBytes((uint)(sample * 1000)).Concat(new byte[8]).ToArray());
        }

        private void Send(byte c, byte[] body)
        {
            Send(0x00, c, body);
        }

        private void Send(byte p, byte c, byte[] body)
        {
            var stream = _stream;
            if (stream == null)
                return;
            var payload = new byte[4 + body.Length];
            payload[0] = 0x72;
            payload[1] = p;
            payload[2] = c;
            Array.Copy(body, 0, payload, 4, body.Length);
            try
            {
                lock (_writeLock)
                {
                    var frame = _writer.EncodePacket(new ArraySegment<byte>(payload));
                    stream.Write(frame.Array, frame.Offset, frame.Count);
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
    }
}
