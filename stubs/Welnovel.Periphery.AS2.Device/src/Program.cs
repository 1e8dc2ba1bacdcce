// Stand-in for the AUX autosamplers of the AS2 family (073 ДАЖ-14 = 1, 179 ДАЖ-3Д = 4, 194 ДАЖ-18 = 5,
// 300 ДАЖ-3ДУ = 11), which the chromatograph relays through its parameter "C". It connects to the AUX
// port of the chromatograph stand-in (stubs/Welnovel.Pm3.Device) and answers as the plugins read it:
// every 2 s it reports its identification and configuration [1, type, vials, depth, waste vials,
// PP3 x 10000 low, high] (ДАЖ-18 also its state [1, 5, flags], bit 0x80 busy); it collects the method
// packets [0, n, ...] and confirms the method with [3, 0] when the last (short) packet arrives; a
// start [5, 3] makes it busy for a few seconds, a stop [5, 1] frees it.
// Start: Welnovel.Periphery.AS2.Device.exe [/host=127.0.0.1] [/aux=2012] [/type=1] [/vials=14] [/depth=30]
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Threading;

namespace Welnovel.Periphery.AS2.Device
{
    public static class Program
    {
        private static readonly object Lock = new object();
        private static NetworkStream _stream;
        private static byte _type;
        private static byte _vials;
        private static byte _depth;
        private static DateTime _busyUntil = DateTime.MinValue;

        public static int Main(string[] args)
        {
            var host = GetValue(args, "host", "127.0.0.1");
            var port = int.Parse(GetValue(args, "aux", "2012"));
            _type = byte.Parse(GetValue(args, "type", "1"));
            _vials = byte.Parse(GetValue(args, "vials", _type == 5 ? "18" : _type == 4 ? "78" : "14"));
            _depth = byte.Parse(GetValue(args, "depth", "30"));
            using (var client = new TcpClient(host, port))
            {
                _stream = client.GetStream();
                Console.WriteLine("AS2 sampler stand-in (type {0}, {1} vials) on AUX {2}:{3}. Press Enter to stop.", _type, _vials, host, port);
                new Thread(Report) { IsBackground = true }.Start();
                new Thread(Read) { IsBackground = true }.Start();
                Console.ReadLine();
            }
            return 0;
        }

        private static void Report()
        {
            while (true)
            {
                // PP3 0.274 (the 2M default) as ten-thousandths, low byte first.
                Send(new byte[] { 1, _type, _vials, _depth, 3, 0xB4, 0x0A });
                if (_type == 5)
                    Send(new byte[] { 1, 5, (byte)(DateTime.Now < _busyUntil ? 0x80 : 0) });
                Thread.Sleep(2000);
            }
        }

        private static void Read()
        {
            var buffer = new byte[4096];
            var pending = new List<byte>();
            int read;
            try
            {
                while ((read = _stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    pending.AddRange(buffer.Take(read));
                    while (pending.Count > 0)
                    {
                        // Method packets are 64 bytes but the last; commands are two bytes.
                        var length = pending[0] == 0 ? Math.Min(64, pending.Count) : Math.Min(2, pending.Count);
                        var packet = pending.Take(length).ToArray();
                        pending.RemoveRange(0, length);
                        Process(packet);
                    }
                }
            }
            catch (Exception)
            {
                // The connection was closed.
            }
        }

        private static void Process(byte[] packet)
        {
            if (packet[0] == 0 && packet.Length < 64)
            {
                Send(new byte[] { 3, 0 });
            }
            else if (packet[0] == 5 && packet.Length == 2)
            {
                _busyUntil = packet[1] == 3 ? DateTime.Now.AddSeconds(5) : DateTime.MinValue;
            }
        }

        private static void Send(byte[] data)
        {
            lock (Lock)
            {
                try { _stream.Write(data, 0, data.Length); }
                catch (Exception) { }
            }
        }

        private static string GetValue(string[] args, string name, string defaultValue)
        {
            var prefix = "/" + name + "=";
            var arg = args.FirstOrDefault(a => a.StartsWith(prefix, StringComparison.OrdinalIgnoreCase));
            return arg == null ? defaultValue : arg.Substring(prefix.Length);
        }
    }
}
