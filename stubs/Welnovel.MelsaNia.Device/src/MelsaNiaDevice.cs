// Stand-in for the MelsaNia chromatograph that Welnovel.Panel.MelsaNia drives. It takes TCP sessions of
// DLE STX ... DLE ETX frames (the driver's ProtocolEncoder; header M P C and the byte-sum CRC in the fourth
// byte, the driver's Crc) and answers as the driver's packets read them: the instrument information
// request (72 00 82) with its configuration (front FID, capillary column on inlet 1), each identity
// request (72 00 86, code + 11 ASCII bytes) with its text, and every 500 ms it sends the system status
// (72 00 80: status, three detector states, two words). Other packets are kept in Received.
using System;
using System.Collections.Generic;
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
        public byte Status { get; set; } = 2;

        public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

        /// <summary> Packets received (M P C and body), for the log. </summary>
        public List<byte[]> Received { get; } = new List<byte[]>();

        public void Start(IPAddress address, int port)
        {
            _listener = new TcpListener(address, port);
            _listener.Start();
            new Thread(Accept) { IsBackground = true, Name = "MelsaNia stand-in" }.Start();
            _timer = new Timer(state => Send(0x80, new byte[] { Status, 1, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0 }), null, 500, 500);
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
            if (bytes.Length < 4 || bytes[0] != 0x72 || bytes[1] != 0x00)
                return;
            switch (bytes[2])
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

        private void Send(byte c, byte[] body)
        {
            var stream = _stream;
            if (stream == null)
                return;
            var payload = new byte[4 + body.Length];
            payload[0] = 0x72;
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
