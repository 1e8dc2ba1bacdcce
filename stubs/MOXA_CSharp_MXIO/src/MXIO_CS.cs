// Stand-in for the Moxa MXIO .NET wrapper (MXIO_CS): only the calls Welnovel makes, each one a
// Modbus/TCP request to the ioLogik module. Register map used (module stand-in: stubs/IoLogikE1200):
//   DI status           discrete inputs 0x0000 + channel          (FC 2)
//   DO status           coils           0x0000 + channel          (FC 1 / FC 15)
//   DO power-on value   coils           0x0100 + channel          (FC 1 / FC 15)
//   AI value            input registers 0x0000 + 2 * channel      (FC 4, IEEE float, high word first)
//   AO raw value        holding         0x0000 + channel          (FC 3 / FC 16)
//   AO range / AI range holding         0x0100 / 0x0110 + channel
//   AO / AI status      holding         0x0120 / 0x0130 + channel
// Return codes are MXIO's: 0 ok, 1001.. Modbus exceptions, 2001 time-out, 2003 socket error,
// 2004 bad response, 2005 disconnected, 4002 bad handle.
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Text;

namespace MOXA_CSharp_MXIO
{
    public class MXIO_CS
    {
        private const int MXIO_OK = 0;
        private const int EIO_TIME_OUT = 2001;
        private const int EIO_CREATING_SOCKET_ERROR = 2003;
        private const int EIO_RESPONSE_BAD = 2004;
        private const int EIO_SOCKET_DISCONNECT = 2005;
        private const int HANDLE_ERROR = 4002;

        private static readonly Dictionary<int, TcpClient> Connections = new Dictionary<int, TcpClient>();
        private static int _nextHandle;
        private static ushort _transaction;

        public static int MXEIO_Init()
        {
            // Nothing is set up here, unlike the real MXEIO_Init, which initialises the library
            // before any connect.
            return MXIO_OK;
        }

        public static void MXEIO_Exit()
        {
            lock (Connections)
            {
                foreach (var client in Connections.Values) client.Close();
                Connections.Clear();
            }
        }

        public static int MXEIO_E1K_Connect(byte[] szIP, ushort wPort, uint dwTimeOut, int[] hConnection, byte[] Password)
        {
            var client = new TcpClient();
            try
            {
                // Password is ignored here, so any password connects. The real call uses it to log
                // in to a password-protected module.
                var connect = client.BeginConnect(Encoding.UTF8.GetString(szIP).TrimEnd('\0'), wPort, null, null);
                if (!connect.AsyncWaitHandle.WaitOne((int)dwTimeOut))
                {
                    client.Close();
                    return EIO_TIME_OUT;
                }
                client.EndConnect(connect);
            }
            catch (SocketException)
            {
                client.Close();
                return EIO_CREATING_SOCKET_ERROR;
            }
            client.ReceiveTimeout = client.SendTimeout = (int)dwTimeOut;
            lock (Connections)
            {
                hConnection[0] = ++_nextHandle;
                Connections[hConnection[0]] = client;
            }
            return MXIO_OK;
        }

        public static int MXEIO_Disconnect(int hConnection)
        {
            TcpClient client;
            lock (Connections)
            {
                if (!Connections.TryGetValue(hConnection, out client)) return HANDLE_ERROR;
                Connections.Remove(hConnection);
            }
            client.Close();
            return MXIO_OK;
        }

        public static int E1K_DI_Reads(int hConnection, byte bytStartChannel, byte bytCount, uint[] dwValue)
        {
            return ReadBits(hConnection, 2, bytStartChannel, bytCount, dwValue);
        }

        public static int E1K_DO_Reads(int hConnection, byte bytStartChannel, byte bytCount, uint[] dwValue)
        {
            return ReadBits(hConnection, 1, bytStartChannel, bytCount, dwValue);
        }

        public static int E1K_DO_Writes(int hConnection, byte bytStartChannel, byte bytCount, uint dwValue)
        {
            return WriteBits(hConnection, bytStartChannel, bytCount, dwValue);
        }

        public static int E1K_DO_GetPowerOnValues(int hConnection, byte bytStartChannel, byte bytCount, uint[] dwValue)
        {
            return ReadBits(hConnection, 1, (ushort)(0x0100 + bytStartChannel), bytCount, dwValue);
        }

        public static int E1K_DO_SetPowerOnValues(int hConnection, byte bytStartChannel, byte bytCount, uint dwValue)
        {
            return WriteBits(hConnection, (ushort)(0x0100 + bytStartChannel), bytCount, dwValue);
        }

        public static int E1K_AI_Reads(int hConnection, byte bytStartChannel, byte bytCount, double[] dValue)
        {
            var registers = new ushort[bytCount * 2];
            var result = ReadRegisters(hConnection, 4, (ushort)(2 * bytStartChannel), registers);
            if (result != MXIO_OK) return result;
            for (int i = 0; i < bytCount; i++)
            {
                var bytes = new[] { (byte)registers[2 * i + 1], (byte)(registers[2 * i + 1] >> 8), (byte)registers[2 * i], (byte)(registers[2 * i] >> 8) };
                dValue[i] = BitConverter.ToSingle(bytes, 0);
            }
            return MXIO_OK;
        }

        public static int E1K_AO_ReadRaws(int hConnection, byte bytStartChannel, byte bytCount, ushort[] wValue)
        {
            return ReadRegisters(hConnection, 3, bytStartChannel, wValue, bytCount);
        }

        public static int E1K_AO_WriteRaws(int hConnection, byte bytStartChannel, byte bytCount, ushort[] wValue)
        {
            return WriteRegisters(hConnection, bytStartChannel, wValue, bytCount);
        }

        public static int E1K_AO_GetRanges(int hConnection, byte bytStartChannel, byte bytCount, ushort[] wRange)
        {
            return ReadRegisters(hConnection, 3, (ushort)(0x0100 + bytStartChannel), wRange, bytCount);
        }

        public static int E1K_AO_SetRanges(int hConnection, byte bytStartChannel, byte bytCount, ushort[] wRange)
        {
            return WriteRegisters(hConnection, (ushort)(0x0100 + bytStartChannel), wRange, bytCount);
        }

        public static int E1K_AI_GetRanges(int hConnection, byte bytStartChannel, byte bytCount, ushort[] wRange)
        {
            return ReadRegisters(hConnection, 3, (ushort)(0x0110 + bytStartChannel), wRange, bytCount);
        }

        public static int E1K_AO_GetChannelStatuses(int hConnection, byte bytStartChannel, byte bytCount, ushort[] wStatus)
        {
            return ReadRegisters(hConnection, 3, (ushort)(0x0120 + bytStartChannel), wStatus, bytCount);
        }

        public static int E1K_AO_SetChannelStatuses(int hConnection, byte bytStartChannel, byte bytCount, ushort[] wStatus)
        {
            return WriteRegisters(hConnection, (ushort)(0x0120 + bytStartChannel), wStatus, bytCount);
        }

        public static int E1K_AI_GetChannelStatuses(int hConnection, byte bytStartChannel, byte bytCount, ushort[] wStatus)
        {
            return ReadRegisters(hConnection, 3, (ushort)(0x0130 + bytStartChannel), wStatus, bytCount);
        }

        public static int E1K_AI_SetChannelStatuses(int hConnection, byte bytStartChannel, byte bytCount, ushort[] wStatus)
        {
            return WriteRegisters(hConnection, (ushort)(0x0130 + bytStartChannel), wStatus, bytCount);
        }

        private static int ReadBits(int handle, byte function, ushort address, byte count, uint[] values)
        {
            byte[] reply;
            var result = Request(handle, function, new[] { (byte)(address >> 8), (byte)address, (byte)0, count }, out reply);
            if (result != MXIO_OK) return result;
            // The states come packed into the first word, one bit per channel from the start channel.
            values[0] = 0;
            for (int i = 0; i < count; i++)
                values[0] |= (uint)((reply[1 + i / 8] >> (i % 8)) & 1) << i;
            return MXIO_OK;
        }

        private static int WriteBits(int handle, ushort address, byte count, uint bits)
        {
            var byteCount = (count + 7) / 8;
            var pdu = new List<byte> { (byte)(address >> 8), (byte)address, 0, count, (byte)byteCount };
            for (int i = 0; i < byteCount; i++) pdu.Add((byte)(bits >> (8 * i)));
            byte[] reply;
            return Request(handle, 15, pdu.ToArray(), out reply);
        }

        private static int ReadRegisters(int handle, byte function, ushort address, ushort[] values, int count = -1)
        {
            if (count < 0) count = values.Length;
            byte[] reply;
            var result = Request(handle, function, new[] { (byte)(address >> 8), (byte)address, (byte)0, (byte)count }, out reply);
            if (result != MXIO_OK) return result;
            for (int i = 0; i < count; i++)
                values[i] = (ushort)((reply[1 + 2 * i] << 8) | reply[2 + 2 * i]);
            return MXIO_OK;
        }

        private static int WriteRegisters(int handle, ushort address, ushort[] values, int count)
        {
            var pdu = new List<byte> { (byte)(address >> 8), (byte)address, 0, (byte)count, (byte)(2 * count) };
            for (int i = 0; i < count; i++)
            {
                pdu.Add((byte)(values[i] >> 8));
                pdu.Add((byte)values[i]);
            }
            byte[] reply;
            return Request(handle, 16, pdu.ToArray(), out reply);
        }

        /// <summary>
        /// One Modbus/TCP transaction (unit 1); reply is the response PDU after the function code.
        /// </summary>
        private static int Request(int handle, byte function, byte[] data, out byte[] reply)
        {
            reply = null;
            TcpClient client;
            lock (Connections)
            {
                if (!Connections.TryGetValue(handle, out client)) return HANDLE_ERROR;
            }
            lock (client)
            {
                try
                {
                    var stream = client.GetStream();
                    var transaction = ++_transaction;
                    var length = data.Length + 2;
                    var frame = new List<byte> { (byte)(transaction >> 8), (byte)transaction, 0, 0, (byte)(length >> 8), (byte)length, 1, function };
                    frame.AddRange(data);
                    stream.Write(frame.ToArray(), 0, frame.Count);
                    var header = ReadExactly(stream, 7);
                    if (header == null) return EIO_SOCKET_DISCONNECT;
                    var body = ReadExactly(stream, ((header[4] << 8) | header[5]) - 1);
                    if (body == null) return EIO_SOCKET_DISCONNECT;
                    if (body[0] == (function | 0x80)) return 1000 + body[1];
                    if (body[0] != function) return EIO_RESPONSE_BAD;
                    reply = new byte[body.Length - 1];
                    Array.Copy(body, 1, reply, 0, reply.Length);
                    return MXIO_OK;
                }
                catch (System.IO.IOException)
                {
                    return EIO_TIME_OUT;
                }
                catch (InvalidOperationException)
                {
                    return EIO_SOCKET_DISCONNECT;
                }
            }
        }

        private static byte[] ReadExactly(NetworkStream stream, int count)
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
    }
}
