// Stand-in for the AVR bootloader that Welnovel.Periphery.FirmwareLoader programs over TCP (a Moxa
// NPort in front of the device's COM port): one session per connection. It waits for the password
// (or the reset command), names itself in a CRLF line, asks for data with 'C', takes blocks
// 01 n ~n data CRC16 (high byte first), answering ACK or NAK, and after EOT (04) checks that the
// CRC16 of the whole flash comes to zero: "update success." or "application fail.".
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Welnovel.Periphery.FirmwareLoader.Helpers;

namespace Welnovel.Periphery.Bootloader
{
    public class Bootloader : IDisposable
    {
        private readonly TcpListener _listener;
        private readonly string _name;
        private readonly byte[] _password;
        private readonly int _frameLen;

        public Bootloader(string name, byte[] password, int frameLen, int flashSize, int port = 0)
        {
            _name = name;
            _password = password;
            _frameLen = frameLen;
            Flash = Enumerable.Repeat((byte)0xFF, flashSize).ToArray();
            _listener = new TcpListener(IPAddress.Loopback, port);
            _listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

        public byte[] Flash { get; }

        public bool Updated { get; private set; }

        private void Serve()
        {
            try
            {
                while (true)
                    using (var client = _listener.AcceptTcpClient())
                    using (var stream = client.GetStream())
                        Session(stream);
            }
            catch (Exception)
            {
                // the listener was stopped
            }
        }

        private void Session(Stream stream)
        {
            var reader = new BinaryReader(stream);
            if (!reader.ReadBytes(_password.Length).SequenceEqual(_password))
                return;
            Write(stream, _name + "\r\n");
            Write(stream, "C");
            var position = 0;
            byte block = 1;
            while (true)
            {
                var first = reader.ReadByte();
                if (first == 0x04)
                {
                    ushort crc = 0xFFFF;
                    foreach (var b in Flash)
                        crc = CrcHelper.AddToCrc(crc, b);
                    Updated = crc == 0;
                    Write(stream, Updated ? "update success.\r\n" : "application fail.\r\n");
                    return;
                }
                var frame = new[] { first }.Concat(reader.ReadBytes(_frameLen + 4)).ToArray();
                var crc16 = CrcHelper.MaskCrc16(frame, frame.Length - 2, 0x1021, 0);
                var valid = frame[0] == 0x01 && frame[1] == block && frame[2] == (byte)(255 ^ block)
                            && frame[frame.Length - 2] == crc16 / 256 && frame[frame.Length - 1] == crc16 % 256;
                if (valid && position + _frameLen <= Flash.Length)
                {
                    Array.Copy(frame, 3, Flash, position, _frameLen);
                    position += _frameLen;
                    stream.WriteByte(0x06);
                    // The loader moves to the next block number only on ACK; a resend repeats it.
                    block++;
                }
                else
                {
                    stream.WriteByte(0x15);
                }
            }
        }

        private static void Write(Stream stream, string text)
        {
            var bytes = Encoding.ASCII.GetBytes(text);
            stream.Write(bytes, 0, bytes.Length);
        }

        public void Dispose()
        {
            _listener.Stop();
        }
    }
}
