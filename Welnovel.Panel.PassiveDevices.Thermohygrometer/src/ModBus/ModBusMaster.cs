/*
 * Runs blocking Modbus master exchanges over a passive-device channel. Each public read or write
 * checks the connection, builds a request frame with ConstructData, and hands it to GetResponse.
 * GetResponse holds _sync for the whole exchange and passes the frame through the overridable
 * BuildPacket and ParseResponse hooks around Request. Request resets _responseEvent, writes the
 * frame and waits for OnDataReceived, which the channel's DataRecveived event drives, to copy the
 * reply into _recBuffer and set the event. The caller then checks the reply's device id and
 * function code and reports the outcome as a ModBusFuncResult rather than an exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Welnovel.ModBus.Helpers;
using Welnovel.Panel.PassiveDevices.Common;

namespace Welnovel.Panel.PassiveDevices.Thermohygrometer.ModBus
{
    public abstract class ModBusMaster
    {
        #region Fields

        /// <summary>
        /// Синхронизация передачи запроса
        /// </summary>
        private readonly object _sync = new object();
        /// <summary>
        /// Синхронизация данных приемника
        /// </summary>
        private readonly object _syncReceive = new object();

        /// <summary>
        /// Приемный буфер
        /// </summary>
        private readonly byte[] _recBuffer = new byte[1024];

        /// <summary>
        /// Событие--Дождались ответ.
        /// </summary>
        private readonly ManualResetEvent _responseEvent = new ManualResetEvent(false);

        /// <summary>
        /// Буфер который принимаем
        /// </summary>
        private readonly List<byte> _receivedBuffer = new List<byte>();

        /// <summary>
        /// Канал общения с прибором.
        /// </summary>
        private readonly IPassiveDeviceChannel _connection;

        /// <summary>
        /// Время таймаута ответа.
        /// </summary>
        private const int ResponseTimeOut = 2000;

        /// <summary>
        /// Адрес устройства
        /// </summary>
        private readonly byte _targetDeviceId;

        /// <summary>
        /// Данные из буфера приемника.
        /// </summary>
        private ArraySegment<byte> _recSegment;

        #endregion
        #region ctor

        /// <summary>
        /// The target id is stored before the null check, and a null channel throws before any
        /// handler is attached to it.
        /// </summary>
        protected ModBusMaster(IPassiveDeviceChannel connection, byte targetDeviceId)
        {
            _targetDeviceId = targetDeviceId;

            if (connection == null)
            {
                throw new Exception("Connection can not be null");
            }

            _connection = connection;
            _connection.DataRecveived += OnDataReceived;
        }
        #endregion

        /// <summary>
        /// Runs on whatever thread the channel raises its event from. Each call overwrites
        /// _recBuffer from index 0 and sets _recSegment to the new length, so only the latest chunk
        /// is kept. The segment is assigned before the event is set, so Request sees the new length
        /// when it wakes.
        /// </summary>
        private void OnDataReceived(ArraySegment<byte> data)
        {
            lock (_syncReceive)
            {
                Array.Copy(data.Array, _recBuffer, data.Count);
                _recSegment = new ArraySegment<byte>(_recBuffer, 0, data.Count);

                _responseEvent.Set();
            }
        }


        public virtual byte[] BuildPacket(byte[] data)
        {
            return data;
        }

        /// <summary>
        /// By default the reply is returned as is and the checksum is always reported correct, so
        /// GetResponse yields ErrorIncorrectCheckSum only when a subclass overrides this.
        /// </summary>
        protected virtual byte[] ParseResponse(byte[] data, out bool isCheckSummCorrect)
        {
            isCheckSummCorrect = true;
            return data;
        }

        protected abstract bool PacketFull(object sender, byte[] data);

        /// <summary>
        /// Packet layout: device id, function, address and count high byte first, then the CRC of
        /// those bytes in BitConverter (low-first) order. For example, address 0x0218 becomes 0x02 0x18.
        /// </summary>
        protected static byte[] ConstructData(byte deviceId, byte funcId, ushort address, ushort count)
        {
            var packet = new List<byte> { deviceId, funcId };
            packet.AddRange(BitConverter.GetBytes(address).Reverse());
            packet.AddRange(BitConverter.GetBytes(count).Reverse());

            return packet.Concat(BitConverter.GetBytes(Crc.CalcCrc(packet))).ToArray();
        }

        /// <summary>
        /// Reuses the first six bytes of the plain frame (id, function, address, register count)
        /// without their CRC. It then appends the data length as a byte and the data, and a fresh
        /// CRC over all of it. With four data bytes the frame is 6 + 1 + 4 bytes followed by the
        /// CRC.
        /// </summary>
        protected static byte[] ConstructData(byte deviceId, byte funcId, ushort address, ushort noOfRegistars, byte[] data)
        {
            var head = new List<byte>(ConstructData(deviceId, funcId, address, noOfRegistars).Take(6)) { (byte)data.Length };
            head.AddRange(data);

            return head.Concat(BitConverter.GetBytes(Crc.CalcCrc(head))).ToArray();
        }

        /// <summary>
        /// Returns a copy of the first _recSegment.Count bytes of _recBuffer whether the wait ended
        /// by the event or by the 2000 ms timeout; GetResponse treats an empty copy as a timeout.
        /// </summary>
        protected byte[] Request(byte[] packet)
        {
            // Clearing the event before the write keeps an earlier Set from ending this wait
            // early, while a reply arriving right after the write still sets it.
            _responseEvent.Reset();
            _connection.WriteData(new ArraySegment<byte>(packet, 0, packet.Length));
            _responseEvent.WaitOne(ResponseTimeOut);

            return _recBuffer.Take(_recSegment.Count).ToArray();
        }

        /// <summary>
        /// Holding _sync across build, send and parse means concurrent callers run one exchange at
        /// a time and cannot take each other's replies. funcResult starts as Ok and changes only
        /// for an empty reply or a failed checksum; after a checksum failure the parsed bytes are
        /// still returned.
        /// </summary>
        private byte[] GetResponse(byte[] requestData, out ModBusFuncResult funcResult)
        {
            lock (_sync)
            {
                funcResult = ModBusFuncResult.Ok;
                var packet = BuildPacket(requestData);
                var response = Request(packet);

                if (response.Length == 0)
                {
                    funcResult = ModBusFuncResult.ErrorResoponseIsTimedOut;
                    return response.ToArray();
                }

                bool isChecksummCorrect;

                var parsed = ParseResponse(response.ToArray(), out isChecksummCorrect);
                if (!isChecksummCorrect)
                {
                    funcResult = ModBusFuncResult.ErrorIncorrectCheckSum;
                }
                return parsed;
            }
        }

        /// <summary>
        /// Function 1. The reply counts only if BytesReceivedPacket reports the same device id and
        /// function 1; coils stays null on any failure.
        /// </summary>
        public ModBusFuncResult ReadCoils(ushort startingAdress, ushort noOfPoints, out byte[] coils)
        {
            coils = null;
            if (!_connection.IsConnected)
            {
                return ModBusFuncResult.ErrorNotConnected;
            }
            var packet = ConstructData(_targetDeviceId, 1, startingAdress, noOfPoints);

            ModBusFuncResult result;
            var actual = GetResponse(packet, out result);

            if (result != ModBusFuncResult.Ok)
            {
                return result;
            }

            var responce = new BytesReceivedPacket(actual);

            if (responce.DeviceId != _targetDeviceId || responce.FuncId != 1)
            {
                return ModBusFuncResult.ErrorNotExpectedResponse;
            }
            coils = responce.Data;
            return ModBusFuncResult.Ok;
        }

        /// <summary>
        /// 0x03 Read Holding Registers
        /// </summary>
        public ModBusFuncResult ReadHoldingRegisters(ushort startingAdress, ushort noOfPoints, out byte[] registers)
        {
            registers = null;
            if (!_connection.IsConnected)
            {
                return ModBusFuncResult.ErrorNotConnected;
            }
            var packet = ConstructData(_targetDeviceId, 3, startingAdress, noOfPoints);

            ModBusFuncResult result;
            var actual = GetResponse(packet, out result);

            if (result != ModBusFuncResult.Ok)
            {
                return result;
            }

            var responce = new BytesReceivedPacket(actual);

            // A function code of 0x81 or more is a Modbus exception reply, the request's code with
            // the high bit set. Its third byte, the exception code, is returned as a one-element
            // array. This test runs before the device-id check, so an exception reply from any
            // device gives ErrorResponse.
            if (responce.FuncId >= 0x81)
            {
                registers = new[] { actual[2] };
                return ModBusFuncResult.ErrorResponse;
            }

            if (responce.DeviceId != _targetDeviceId || responce.FuncId != 3)
            {
                return ModBusFuncResult.ErrorNotExpectedResponse;
            }
            registers = responce.Data;

            return ModBusFuncResult.Ok;
        }

        /// <summary>
        /// Sends function code 0x19 and requires 0x19 back. No exception-reply test is made here,
        /// so an exception reply ends as ErrorNotExpectedResponse.
        /// </summary>
        public ModBusFuncResult ReadInputRegisters(ushort startingAdress, ushort noOfPoints, out byte[] registers)
        {
            registers = null;
            if (!_connection.IsConnected)
            {
                return ModBusFuncResult.ErrorNotConnected;
            }
            var packet = ConstructData(_targetDeviceId, 0x19, startingAdress, noOfPoints);

            ModBusFuncResult result;
            var actual = GetResponse(packet, out result);

            if (result != ModBusFuncResult.Ok)
            {
                return result;
            }

            var responce = new BytesReceivedPacket(actual);

            if (responce.DeviceId != _targetDeviceId || responce.FuncId != 0x19)
            {
                return ModBusFuncResult.ErrorNotExpectedResponse;
            }
            registers = responce.Data;
            return ModBusFuncResult.Ok;
        }

        /// <summary>
        /// 0x06 Write Single Register
        /// </summary>
        public ModBusFuncResult WriteSingleRegister(ushort adress, ushort data)
        {
            if (!_connection.IsConnected)
            {
                return ModBusFuncResult.ErrorNotConnected;
            }
            // The register value fills the count slot, giving id, 6, address, value and CRC.
            // Success needs the parsed reply to equal this whole frame byte for byte.
            var packet = ConstructData(_targetDeviceId, 6, adress, data);

            ModBusFuncResult result;
            var actual = GetResponse(packet, out result);

            if (result != ModBusFuncResult.Ok)
            {
                return result;
            }

            if (!packet.SequenceEqual(actual))
            {
                return ModBusFuncResult.ErrorNotExpectedResponse;
            }

            return ModBusFuncResult.Ok;
        }

        /// <summary>
        /// 0x10 Write Multiple registers
        /// </summary>
        public ModBusFuncResult WriteMultipleRegister(ushort adress, ushort noOfPoints, byte[] data)
        {
            if (!_connection.IsConnected)
            {
                return ModBusFuncResult.ErrorNotConnected;
            }
            var packet = ConstructData(_targetDeviceId, 16, adress, noOfPoints, data);

            ModBusFuncResult result;
            var actual = GetResponse(packet, out result);

            if (result != ModBusFuncResult.Ok)
            {
                return result;
            }

            // Only the first 6 bytes of the request are compared with those of the reply.
            if (!packet.Take(6).SequenceEqual(actual.Take(6)))
            {
                return ModBusFuncResult.ErrorNotExpectedResponse;
            }
            return ModBusFuncResult.Ok;
        }
    }
}
