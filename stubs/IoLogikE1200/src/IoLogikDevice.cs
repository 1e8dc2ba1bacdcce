// Stand-in for a Moxa ioLogik E1200 module: a Modbus/TCP slave on 127.0.0.1 (free port) holding
// coils, discrete inputs, input and holding registers (0x0000..0x01FF); functions 1, 2, 3, 4, 15, 16.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace IoLogikE1200
{
    public class IoLogikDevice : IDisposable
    {
        public readonly bool[] Coils = new bool[0x200];
        public readonly bool[] DiscreteInputs = new bool[0x200];
        public readonly ushort[] InputRegisters = new ushort[0x200];
        public readonly ushort[] HoldingRegisters = new ushort[0x200];

        private readonly TcpListener _listener;
        private readonly List<TcpClient> _clients = new List<TcpClient>();

        public IoLogikDevice()
        {
            _listener = new TcpListener(IPAddress.Loopback, 0);
            _listener.Start();
            new Thread(Accept) { IsBackground = true }.Start();
        }

        public int Port { get { return ((IPEndPoint)_listener.LocalEndpoint).Port; } }

        /// <summary>
        /// Sets the AI value of a channel (IEEE float, high word first at input register 2 * channel).
        /// </summary>
        public void SetAnalogInput(int channel, float value)
        {
            var bytes = BitConverter.GetBytes(value);
            InputRegisters[2 * channel] = (ushort)(bytes[3] << 8 | bytes[2]);
            InputRegisters[2 * channel + 1] = (ushort)(bytes[1] << 8 | bytes[0]);
        }

        private void Accept()
        {
            try
            {
                while (true)
                {
                    var client = _listener.AcceptTcpClient();
                    lock (_clients) _clients.Add(client);
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }
            catch (SocketException) { }
            catch (ObjectDisposedException) { }
        }

        private void Serve(TcpClient client)
        {
            try
            {
                var stream = client.GetStream();
                while (true)
                {
                    var header = Read(stream, 7);
                    if (header == null) return;
                    var pdu = Read(stream, ((header[4] << 8) | header[5]) - 1);
                    if (pdu == null) return;
                    var answer = Process(pdu);
                    var frame = new byte[7 + answer.Count];
                    Array.Copy(header, frame, 4);
                    frame[4] = (byte)((answer.Count + 1) >> 8);
                    frame[5] = (byte)(answer.Count + 1);
                    frame[6] = header[6];
                    answer.CopyTo(frame, 7);
                    stream.Write(frame, 0, frame.Length);
                }
            }
            catch (Exception) { }
        }

        private List<byte> Process(byte[] pdu)
        {
            var function = pdu[0];
            var address = (pdu[1] << 8) | pdu[2];
            var count = (pdu[3] << 8) | pdu[4];
            var answer = new List<byte> { function };
            lock (this)
            {
                // Only the address range is checked here. A Modbus slave also answers exception 3
                // for a zero or oversized count, which this stub accepts.
                if (address + count > 0x200) return new List<byte> { (byte)(function | 0x80), 2 };
                switch (function)
                {
                    case 1:
                    case 2:
                        var bits = function == 1 ? Coils : DiscreteInputs;
                        var data = new byte[(count + 7) / 8];
                        for (int i = 0; i < count; i++)
                            if (bits[address + i]) data[i / 8] |= (byte)(1 << (i % 8));
                        answer.Add((byte)data.Length);
                        answer.AddRange(data);
                        break;
                    case 3:
                    case 4:
                        var registers = function == 3 ? HoldingRegisters : InputRegisters;
                        answer.Add((byte)(2 * count));
                        for (int i = 0; i < count; i++)
                        {
                            answer.Add((byte)(registers[address + i] >> 8));
                            answer.Add((byte)registers[address + i]);
                        }
                        break;
                    case 15:
                        for (int i = 0; i < count; i++)
                            Coils[address + i] = (pdu[6 + i / 8] >> (i % 8) & 1) == 1;
                        answer.AddRange(new[] { pdu[1], pdu[2], pdu[3], pdu[4] });
                        break;
                    case 16:
                        for (int i = 0; i < count; i++)
                            HoldingRegisters[address + i] = (ushort)((pdu[6 + 2 * i] << 8) | pdu[7 + 2 * i]);
                        answer.AddRange(new[] { pdu[1], pdu[2], pdu[3], pdu[4] });
                        break;
                    // Functions 5 and 6 (single coil and single register writes) get exception 1
                    // here, though the real module serves them.
                    default:
                        return new List<byte> { (byte)(function | 0x80), 1 };
                }
            }
            return answer;
        }

        private static byte[] Read(NetworkStream stream, int count)
        {
            var buffer = new byte[count];
            var offset = 0;
            while (offset < count)
            {
                var read = stream.Read(buffer, offset, count - offset);
                if (read == 0) return null;
                offset += read;
            }
            return buffer;
        }

        public void Dispose()
        {
            _listener.Stop();
            lock (_clients) foreach (var client in _clients) client.Close();
        }
    }
}
