// Stand-in for the UPS power service (a device): a websocket server on loopback that answers every message of
// UPSMonitor's poll ("hello") with one binary BatteryInfo message (PowerInfo.proto: 1 line, 2 flag,
// 3 life_percent, 4 name, 5 manufacture, 6 serial), as UPSMonitor's PowerInfo reads it. Mono's HttpListener
// has no websockets, so the handshake and frames (RFC 6455) are written here.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Google.Protobuf;

namespace SystemPowerService
{
    public class UpsDevice : IDisposable
    {
        // BatteryInfo.ACLineStatus values.
        public const int LineOnline = 1;
        public const int LineOffline = 2;
        // SYSTEM_POWER_STATUS battery flag: no system battery.
        public const uint FlagNoSystemBattery = 0x80;

        private TcpListener _listener;

        public int Line { get; set; } = LineOnline;
        // The UPS is not a battery Windows sees, so UPSMonitor follows the line state this service reports.
        public uint Flag { get; set; } = FlagNoSystemBattery;
        public uint LifePercent { get; set; } = 100;
        public string Name { get; set; } = "UPS stand-in";
        public string Manufacture { get; set; } = "Welnovel";
        public string Serial { get; set; } = "000001";

        public void SetMains(bool online)
        {
            Line = online ? LineOnline : LineOffline;
        }

        public void Start(int port)
        {
            _listener = new TcpListener(IPAddress.Loopback, port);
            _listener.Start();
            Task.Run(AcceptAsync);
        }

        private async Task AcceptAsync()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = await _listener.AcceptTcpClientAsync();
                }
                catch (Exception)
                {
                    return;
                }
                var _ = Task.Run(() => Serve(client));
            }
        }

        private void Serve(TcpClient client)
        {
            using (client)
            using (var stream = client.GetStream())
            {
                try
                {
                    string key = null;
                    string header;
                    while (!string.IsNullOrEmpty(header = ReadLine(stream)))
                        if (header.StartsWith("Sec-WebSocket-Key:", StringComparison.OrdinalIgnoreCase))
                            key = header.Substring(18).Trim();
                    string accept;
                    using (var sha1 = SHA1.Create())
                        accept = Convert.ToBase64String(sha1.ComputeHash(Encoding.ASCII.GetBytes(key + "258EAFA5-E914-47DA-95CA-C5AB0DC85B11")));
                    var response = Encoding.ASCII.GetBytes("HTTP/1.1 101 Switching Protocols\r\nUpgrade: websocket\r\nConnection: Upgrade\r\nSec-WebSocket-Accept: " + accept + "\r\n\r\n");
                    stream.Write(response, 0, response.Length);

                    while (true)
                    {
                        var head = ReadExactly(stream, 2);
                        var opcode = head[0] & 0x0F;
                        long length = head[1] & 0x7F;
                        if (length == 126)
                        {
                            var extended = ReadExactly(stream, 2);
                            length = (extended[0] << 8) | extended[1];
                        }
                        else if (length == 127)
                        {
                            var extended = ReadExactly(stream, 8);
                            length = 0;
                            foreach (var b in extended)
                                length = (length << 8) | b;
                        }
                        if ((head[1] & 0x80) != 0)
                            ReadExactly(stream, 4);
                        ReadExactly(stream, (int)length);
                        if (opcode == 8)
                        {
                            stream.Write(new byte[] { 0x88, 0 }, 0, 2);
                            return;
                        }
                        if ((head[0] & 0x80) == 0 || opcode == 9 || opcode == 10)
                            continue;
                        var reply = Encode();
                        var frame = new byte[2 + reply.Length];
                        frame[0] = 0x82;
                        frame[1] = (byte)reply.Length;
                        reply.CopyTo(frame, 2);
                        stream.Write(frame, 0, frame.Length);
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        private static string ReadLine(Stream stream)
        {
            var line = new StringBuilder();
            int b;
            while ((b = stream.ReadByte()) >= 0 && b != '\n')
                if (b != '\r')
                    line.Append((char)b);
            if (b < 0)
                throw new EndOfStreamException();
            return line.ToString();
        }

        private static byte[] ReadExactly(Stream stream, int count)
        {
            var buffer = new byte[count];
            for (int read = 0, n; read < count; read += n)
                if ((n = stream.Read(buffer, read, count - read)) == 0)
                    throw new EndOfStreamException();
            return buffer;
        }

        private byte[] Encode()
        {
            using (var stream = new MemoryStream())
            {
                var output = new CodedOutputStream(stream);
                output.WriteTag(1, WireFormat.WireType.Varint);
                output.WriteEnum(Line);
                output.WriteTag(2, WireFormat.WireType.Varint);
                output.WriteUInt32(Flag);
                output.WriteTag(3, WireFormat.WireType.Varint);
                output.WriteUInt32(LifePercent);
                output.WriteTag(4, WireFormat.WireType.LengthDelimited);
                output.WriteString(Name);
                output.WriteTag(5, WireFormat.WireType.LengthDelimited);
                output.WriteString(Manufacture);
                output.WriteTag(6, WireFormat.WireType.LengthDelimited);
                output.WriteString(Serial);
                output.Flush();
                return stream.ToArray();
            }
        }

        public void Dispose()
        {
            _listener?.Stop();
        }
    }
}
