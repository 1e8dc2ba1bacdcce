// Stand-in for the AUX autosamplers of the AS2 family (ДАЖ-14 of Welnovel.Periphery.AS2M = 1, ДАЖ-3Д of Welnovel.Periphery.AS3D = 4,
// ДАЖ-18 of Welnovel.Periphery.AS2M18 = 5, ДАЖ-3ДУ of Welnovel.Periphery.AS3DU = 11), which the chromatograph relays through its parameter "C". It connects to the AUX
// port of the chromatograph stand-in (stubs/Welnovel.Pm3.Device), where each message goes with its length
// (two bytes, low first), and answers as the plugins read it:
// every 2 s it reports its identification and configuration [1, type, vials, depth, waste vials,
// PP3 x 10000 low, high] (ДАЖ-18 also its state [1, 5, flags], bit 0x80 busy); it collects the method
// packets [0, n, ...] (PeriperyUtils.SplitPeripheryMethod: numbered from 0, the method followed by its
// CRC-16, a short packet last) and, on the last one, confirms the method with [3, 0] when every packet came
// in order and the CRC is right, or refuses it with [3, 1]; a start [5, 3] makes it busy for a few
// seconds, a stop [5, 1] frees it.
// Start: Welnovel.Periphery.AS2.Device.exe [/host=127.0.0.1] [/aux=2012] [/type=1] [/vials=14] [/depth=30]
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using Welnovel.Panel.Common.Helpers;

namespace Welnovel.Periphery.AS2.Device
{
    public class As2Sampler : IDisposable
    {
        private const int PacketLength = 64;
        private readonly object _lock = new object();
        private readonly byte _type;
        private readonly byte _vials;
        private readonly byte _depth;
        private readonly List<byte> _method = new List<byte>();
        private TcpClient _client;
        private NetworkStream _stream;
        private Timer _timer;
        private int _nextPacket;
        private DateTime _busyUntil = DateTime.MinValue;

        public As2Sampler(byte type, byte vials, byte depth = 30)
        {
            _type = type;
            _vials = vials;
            _depth = depth;
        }

        /// <summary>Methods accepted (their bytes without the CRC), in order.</summary>
        public List<byte[]> Methods { get; } = new List<byte[]>();

        public bool Busy => DateTime.Now < _busyUntil;

        public static int Main(string[] args)
        {
            var host = GetValue(args, "host", "127.0.0.1");
            var port = int.Parse(GetValue(args, "aux", "2012"));
            var type = byte.Parse(GetValue(args, "type", "1"));
            var vials = byte.Parse(GetValue(args, "vials", type == 5 ? "18" : type == 4 ? "78" : "14"));
            using (var sampler = new As2Sampler(type, vials, byte.Parse(GetValue(args, "depth", "30"))))
            {
                sampler.Connect(host, port);
                Console.WriteLine("AS2 sampler stand-in (type {0}, {1} vials) on AUX {2}:{3}. Press Enter to stop.", type, vials, host, port);
                Console.ReadLine();
            }
            return 0;
        }

        public void Connect(string host, int port)
        {
            _client = new TcpClient(host, port);
            _stream = _client.GetStream();
            new Thread(Read) { IsBackground = true }.Start();
            _timer = new Timer(_ => Report(), null, 0, 2000);
        }

        private void Report()
        {
            // PP3 0.274 (the 2M default) as ten-thousandths, low byte first.
            Send(new byte[] { 1, _type, _vials, _depth, 3, 0xB4, 0x0A });
            if (_type == 5)
                Send(new byte[] { 1, 5, (byte)(Busy ? 0x80 : 0) });
        }

        private void Read()
        {
            try
            {
                byte[] length;
                while ((length = ReadFully(2)) != null)
                {
                    var message = ReadFully(length[0] | length[1] << 8);
                    if (message == null) break;
                    if (message.Length > 0) Process(message);
                }
            }
            catch (Exception)
            {
                // The connection was closed.
            }
        }

        private byte[] ReadFully(int count)
        {
            var bytes = new byte[count];
            for (int read, done = 0; done < count; done += read)
                if ((read = _stream.Read(bytes, done, count - done)) <= 0) return null;
            return bytes;
        }

        private void Process(byte[] packet)
        {
            if (packet[0] == 0 && packet.Length >= 2)
            {
                // A packet numbered 0 starts a method; one out of order spoils the method it belongs to.
                if (packet[1] == 0)
                {
                    _method.Clear();
                    _nextPacket = 0;
                }
                if (_nextPacket >= 0 && packet[1] == (byte)_nextPacket)
                {
                    _method.AddRange(packet.Skip(2));
                    _nextPacket++;
                }
                else
                    _nextPacket = -1;
                if (packet.Length == PacketLength)
                    return;
                var good = _nextPacket > 0 && Crc.CheckCrc(_method);
                if (good)
                    lock (Methods) Methods.Add(_method.Take(_method.Count - 2).ToArray());
                _method.Clear();
                _nextPacket = -1;
                Send(new byte[] { 3, (byte)(good ? 0 : 1) });
            }
            else if (packet[0] == 5 && packet.Length == 2)
            {
                _busyUntil = packet[1] == 3 ? DateTime.Now.AddSeconds(5) : DateTime.MinValue;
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

        private static string GetValue(string[] args, string name, string defaultValue)
        {
            var prefix = "/" + name + "=";
            var arg = args.FirstOrDefault(a => a.StartsWith(prefix, StringComparison.OrdinalIgnoreCase));
            return arg == null ? defaultValue : arg.Substring(prefix.Length);
        }

        public void Dispose()
        {
            _timer?.Dispose();
            _client?.Close();
        }
    }
}
