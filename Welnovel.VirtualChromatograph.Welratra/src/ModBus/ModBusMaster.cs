/*
 * Modbus master that builds requests from device id, function code and big-endian address and
 * count fields, and wraps them with the overridable BuildPacket. It sends each request over the
 * connection and blocks up to five seconds for the connection's DataReceived. The reply is
 * unwrapped with ParseResponse, decoded through the ReceivedPacket classes and checked against
 * what was asked. The constructor installs this master's PacketFull rule on the connection, so the
 * connection delivers whole frames in this master's format. A lock around each request and reply
 * keeps one transaction at a time in flight.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Welnovel.VirtualChromatograph.Welratra.ModBus
{
    /// <summary>
    /// Reads the three header bytes of a reply: device id, function code and byte count.
    /// </summary>
    public class ReceivedPacket
    {
        public ReceivedPacket(byte[] source)
        {
            // A reply shorter than three bytes leaves all three properties at 0. Callers then see
            // it as a wrong device or function, and never as an exception reply.
            if (source.Length < 3) { return; }
            DeviceId = source[0];
            FuncId = source[1];
            ByteCount = source[2];
        }

        public byte DeviceId { get; private set; }
        public byte FuncId { get; private set; }
        public byte ByteCount { get; private set; }
    }

    public class BytesReceivedPacket : ReceivedPacket
    {
        public BytesReceivedPacket(byte[] source) : base(source)
        {
            // Data stays null when there is no payload. Otherwise it holds every byte after the
            // header, not only ByteCount of them.
            if (source.Length < 4) { return; }
            Data = source.Skip(3).ToArray();
        }

        public byte[] Data { get; private set; }
    }

    public class RegistersReceivedPacket : ReceivedPacket
    {
        public RegistersReceivedPacket(byte[] source) : base(source)
        {
            if (source.Length < 4) { return; }
            // For example, {01,03,04,00,0A,01,02} has ByteCount 4 and gives registers 0x000A and
            // 0x0102; an odd trailing byte is ignored.
            var list = new List<ushort>();
            // Consecutive big-endian pairs over ByteCount payload bytes, one register per two bytes.
            for (var i = 3; i + 1 < 3 + ByteCount && i + 1 < source.Length; i += 2)
                list.Add((ushort)((source[i] << 8) | source[i + 1]));
            Data = list.ToArray();
        }

        public ushort[] Data { get; private set; }
    }


    public abstract class ModBusMaster
    {
        /// <summary>
        /// This id goes into every request and is the id each reply must carry.
        /// </summary>
        private readonly byte _targetDeviceId;
        private readonly ModBusConnection _connection;
        protected abstract bool PacketFull(object sender, byte[] data);
        /// <summary>
        /// Serializes whole transactions in GetResponse, so two threads cannot interleave requests
        /// and share one reply buffer.
        /// </summary>
        private readonly object _sync = new object();
        /// <summary>
        /// WaitOne counts this in milliseconds, so the master waits five seconds.
        /// </summary>
        const int ResponseTimeOut = 5000;

        /// <summary>
        /// Signalled when any data is delivered and reset before each request. With ModBusAscii
        /// that happens once a complete CR LF frame is in.
        /// </summary>
        readonly ManualResetEvent _responseEvent = new ManualResetEvent(false);
        /// <summary>
        /// Guarded by locking on the list itself, because it is filled on the connection's receive
        /// thread and read by Request.
        /// </summary>
        readonly List<byte> _receivedBuffer = new List<byte>();


        protected ModBusMaster(ModBusConnection connection, byte targetDeviceId)
        {
            _targetDeviceId = targetDeviceId;
            if (connection == null)
                throw new Exception("Connection can not be null");
            _connection = connection;
            // Assigning the property replaces any PacketFull rule set earlier on the same
            // connection.
            _connection.PacketFull = PacketFull;
            _connection.DataReceived += OnDataReceived;
        }

        private void OnDataReceived(object sender, byte[] data)
        {
            lock (_receivedBuffer)
            {
                ReceivedBuffer.AddRange(data);
                _responseEvent.Set();
            }
        }

        protected List<byte> ReceivedBuffer { get { return _receivedBuffer; } }
        /// <summary>
        /// The default sends the request bytes unchanged; ModBusAscii adds its own framing.
        /// </summary>
        public virtual byte[] BuildPacket(byte[] data)
        {
            return data;
        }

        /// <summary>
        /// The default treats every reply as having a correct checksum.
        /// </summary>
        protected virtual byte[] ParseResponse(byte[] data, out bool isCheckSummCorrect)
        {
            isCheckSummCorrect = true;
            return data;
        }
        /// <summary>
        /// Builds the big-endian request on a little-endian host: id 1, function 3, address 0x0010
        /// and count 2 give {01,03,00,10,00,02}.
        /// </summary>
        protected static byte[] ConstructData(byte deviceId, byte funcId, ushort address, ushort count)
        {
            var message = new List<byte> { deviceId, funcId };
            message.AddRange(BitConverter.GetBytes(address).Reverse());
            message.AddRange(BitConverter.GetBytes(count).Reverse());
            return message.ToArray();
        }

        protected static byte[] ConstructData(byte deviceId, byte funcId, ushort address, ushort noOfRegistars, byte[] data)
        {
            // Appends the payload length as one byte, then the payload. WriteHoldingUInt32 at
            // 0x0010 sends {id,10,00,10,00,02,04} followed by its four bytes.
            var message = new List<byte>(ConstructData(deviceId, funcId, address, noOfRegistars)) { (byte)data.Length };
            message.AddRange(data);
            return message.ToArray();
        }

        protected byte[] Request(byte[] packet)
        {
            lock (_receivedBuffer)
            {
                // The buffer is cleared and the event reset before sending, so leftover bytes from
                // an earlier reply are not mistaken for this one. Resetting after WriteData could
                // lose a fast reply.
                ReceivedBuffer.Clear();
                _responseEvent.Reset();
            }
            _connection.WriteData(packet);

            // The result of WaitOne is not checked. After a timeout the buffer is usually empty,
            // and GetResponse reports that as ErrorResoponseIsTimedOut.
            _responseEvent.WaitOne(ResponseTimeOut);
            lock (_receivedBuffer)
            {
                return ReceivedBuffer.ToArray();
            }
        }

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

                bool isCheckSummCorrect;

                // data may be null when ModBusAscii cannot decode the reply; in that case the
                // checksum flag is false.
                var data = ParseResponse(response.ToArray(), out isCheckSummCorrect);

                // With a bad checksum the data is still returned, but every caller checks
                // funcResult first and stops there.
                if (!isCheckSummCorrect)
                {
                    funcResult = ModBusFuncResult.ErrorIncorrectCheckSum;
                }

                return data;
            }
        }

        /// <summary>
        /// Функция 01 (0x01) Чтение состояния выходов (обычно применяется для чтения состояния релейных выходов)
        /// </summary>
        /// <param name="startingAdress">Начальный адрес ячейки памяти для чтения состояния.</param>
        /// <param name="noOfPoints">Количество запрашиваемых битов</param>
        /// <returns>Получнный ответ от контроллера</returns>
        public ModBusFuncResult ReadCoils(ushort startingAdress, ushort noOfPoints, out byte[] coils)
        {
            coils = null;
            if (!_connection.IsConnected) { return ModBusFuncResult.ErrorNotConnected; }

            var requestPacket = ConstructData(_targetDeviceId, 0x01, startingAdress, noOfPoints);
            ModBusFuncResult funcResult;
            var response = GetResponse(requestPacket, out funcResult);

            if (funcResult != ModBusFuncResult.Ok) { return funcResult; }

            // The coil states are returned as the raw payload bytes, still packed as bits.
            var receivedpacket = new BytesReceivedPacket(response);
            if (receivedpacket.DeviceId != _targetDeviceId || receivedpacket.FuncId != 0x01)
            {
                return ModBusFuncResult.ErrorNotExpectedResponse;
            }
            coils = receivedpacket.Data;
            return ModBusFuncResult.Ok;
        }

        /// <summary>
        /// Функция 03 (0x03) Чтение значений из нескольких регистров хранения
        /// Данную функцию часто используют для чтения данных, вводимых оператором через пульт управления
        /// </summary>
        /// <param name="startingAdress">Начальный адрес ячейки памяти для чтения состояния.</param>
        /// <param name="noOfPoints">Количество запрашиваемых битов</param>
        /// <returns>Получнный ответ от контроллера</returns>
        public ModBusFuncResult ReadHoldingRegisters(ushort startingAdress, ushort noOfPoints, out byte[] registers)
        {
            registers = null;
            if (!_connection.IsConnected) { return ModBusFuncResult.ErrorNotConnected; }

            var requestPacket = ConstructData(_targetDeviceId, 0x03, startingAdress, noOfPoints);
            ModBusFuncResult funcResult;
            var response = GetResponse(requestPacket, out funcResult);

            if (funcResult != ModBusFuncResult.Ok) { return funcResult; }

            var receivedpacket = new BytesReceivedPacket(response);
            // The function code is nonzero only when the reply has at least three bytes, so
            // response[2] exists here. It is the exception code, and the caller receives it as the
            // single byte in registers.
            if (receivedpacket.FuncId >= 0x81)
            {
                registers = new[] { response[2] };
                return ModBusFuncResult.ErrorResponse;
            }

            if (receivedpacket.DeviceId != _targetDeviceId || receivedpacket.FuncId != 0x03)
            {
                return ModBusFuncResult.ErrorNotExpectedResponse;
            }
            // Raw payload bytes, two per register and big-endian, which the ModBusHelper decoders
            // expect.
            registers = receivedpacket.Data;

            return ModBusFuncResult.Ok;
        }

        /// <summary>
        /// Функция 04 (0x04) Чтение значений из нескольких регистров ввода
        /// </summary>
        /// <param name="startingAdress">Начальный адрес ячейки памяти для чтения состояния.</param>
        /// <param name="noOfPoints">Количество запрашиваемых битов</param>
        /// <returns>Получнный ответ от контроллера</returns>
        public ModBusFuncResult ReadInputRegisters(ushort startingAdress, ushort noOfPoints, out byte[] registers)
        {
            registers = null;
            if (!_connection.IsConnected) { return ModBusFuncResult.ErrorNotConnected; }

            var requestPacket = ConstructData(_targetDeviceId, 0x04, startingAdress, noOfPoints);
            ModBusFuncResult funcResult;
            var response = GetResponse(requestPacket, out funcResult);

            if (funcResult != ModBusFuncResult.Ok) { return funcResult; }

            var receivedpacket = new BytesReceivedPacket(response);
            // There is no exception-code branch here, so an exception reply ends up as
            // ErrorNotExpectedResponse.
            if (receivedpacket.DeviceId != _targetDeviceId || receivedpacket.FuncId != 0x04)
            {
                return ModBusFuncResult.ErrorNotExpectedResponse;
            }
            registers = receivedpacket.Data;

            return ModBusFuncResult.Ok;
        }

        /// <summary>
        /// Функция 06 (0x06) Запись значения в один регистр хранения
        /// </summary>
        /// <param name="adress">Начальный адрес ячейки памяти</param>
        /// <param name="data">Данные</param>
        /// <returns>Получнный ответ от контроллера</returns>
        public ModBusFuncResult WriteSingleRegister(ushort adress, ushort data)
        {
            if (!_connection.IsConnected) { return ModBusFuncResult.ErrorNotConnected; }

            // For function 6 the value goes where the count would be: writing 0x0102 to 0x0010 on
            // device 1 sends {01,06,00,10,01,02}.
            var requestPacket = ConstructData(_targetDeviceId, 0x06, adress, data);
            ModBusFuncResult funcResult;
            var response = GetResponse(requestPacket, out funcResult);

            if (funcResult != ModBusFuncResult.Ok) { return funcResult; }

            // A successful write must echo the request byte for byte. A reply of any other length
            // or content is rejected.
            if (!requestPacket.SequenceEqual(response))
            {
                return ModBusFuncResult.ErrorNotExpectedResponse;
            }
            return ModBusFuncResult.Ok;
        }

        /// <summary>
        /// Функция 16 (0x10) Запись значения в один или несколько последовательных регистров хранения
        /// </summary>
        /// <param name="adress">Начальный адрес ячейки памяти</param>
        /// <param name="noOfPoints">Кол-во ячеек для записи</param>
        /// <param name="data">Данные</param>
        /// <returns>Получнный ответ от контроллера</returns>
        public ModBusFuncResult WriteMultipleRegister(ushort adress, ushort noOfPoints, byte[] data)
        {
            if (!_connection.IsConnected) { return ModBusFuncResult.ErrorNotConnected; }

            var requestPacket = ConstructData(_targetDeviceId, 0x10, adress, noOfPoints, data);
            ModBusFuncResult funcResult;
            var response = GetResponse(requestPacket, out funcResult);

            if (funcResult != ModBusFuncResult.Ok) { return funcResult; }

            // The reply to function 16 echoes only the first six request bytes (id, function,
            // address and register count) and must consist of exactly those bytes.
            if (!requestPacket.Take(6).SequenceEqual(response))
            {
                return ModBusFuncResult.ErrorNotExpectedResponse;
            }
            return ModBusFuncResult.Ok;
        }
    }
}
