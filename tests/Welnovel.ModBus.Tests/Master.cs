using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Welnovel.ModBus.Helpers;

namespace Welnovel.ModBus.Tests
{
    /// <summary>
    /// A ModBus master's side of a loopback connection: sends one frame and reads the reply.
    /// </summary>
    internal sealed class Master : IDisposable
    {
        private readonly TcpClient _client;

        public Master(int port)
        {
            _client = new TcpClient();
            _client.Connect(IPAddress.Loopback, port);
            // A read with no reply throws after five seconds instead of hanging the test.
            _client.ReceiveTimeout = 5000;
        }

        /// <summary>
        /// Binding to port 0 makes the OS pick an unused loopback port. The port is then released
        /// so the server under test can listen on it.
        /// </summary>
        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public static byte[] Tcp(ushort transaction, params byte[] pdu)
        {
            // The MBAP header is the big-endian transaction id, protocol id 0 and a length whose
            // high byte is always 0. So pdu, which starts with the unit id, must not exceed 255
            // bytes. For example, Tcp(0x0102, 5, 3, 0, 0x10, 0, 2) starts 01 02 00 00 00 06.
            return new[] { (byte)(transaction >> 8), (byte)transaction, (byte)0, (byte)0, (byte)0, (byte)pdu.Length }.Concat(pdu).ToArray();
        }

        public static byte[] Rtu(params byte[] pdu)
        {
            return pdu.Concat(Crc.GetCrcBytes(Crc.CalcCrc(pdu))).ToArray();
        }

        public void Write(byte[] frame)
        {
            _client.GetStream().Write(frame, 0, frame.Length);
        }

        public byte[] Send(byte[] frame)
        {
            var stream = _client.GetStream();
            stream.Write(frame, 0, frame.Length);
            var buffer = new byte[512];
            // A single Read takes whatever has arrived, up to 512 bytes, so each reply is expected
            // in one piece.
            var count = stream.Read(buffer, 0, buffer.Length);
            return buffer.Take(count).ToArray();
        }

        /// <summary>
        /// Registers come high byte first; a float or double starts with its low word.
        /// </summary>
        public static float Single(byte[] data, int offset)
        {
            // The bytes of each register are swapped and the low word stays first. On a
            // little-endian host, registers 1234 5678 give the bytes 34 12 78 56.
            return BitConverter.ToSingle(new[] { data[offset + 1], data[offset], data[offset + 3], data[offset + 2] }, 0);
        }

        public static double Double(byte[] data, int offset)
        {
            var bytes = new byte[8];
            for (var i = 0; i < 8; i += 2)
            {
                bytes[i] = data[offset + i + 1];
                bytes[i + 1] = data[offset + i];
            }
            return BitConverter.ToDouble(bytes, 0);
        }

        public static byte[] Registers(double value)
        {
            var bytes = BitConverter.GetBytes(value);
            // i ^ 1 takes bytes 1,0,3,2,5,4,7,6. This is the inverse of Double, giving four
            // high-byte-first registers, low word first.
            return Enumerable.Range(0, 8).Select(i => bytes[i ^ 1]).ToArray();
        }

        public void Dispose()
        {
            _client.Close();
        }
    }
}
