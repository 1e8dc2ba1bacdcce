/*
 * Sends Modbus RTU-style requests over a passive device channel and waits for the reply. Each
 * public read and write call checks the connection, builds a frame with ConstructData and hands it
 * to GetResponse. GetResponse holds a per-instance lock, clears the receive window, sends through
 * Request and blocks for up to two seconds. Meanwhile the channel's DataRecveived callback appends
 * incoming chunks to a shared 1024-byte buffer. It signals an event once the length implied by the
 * reply header has arrived. The caller then checks the reply's address and function code against
 * what it asked for.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Welnovel.ModBus.Helpers;
using Welnovel.Converter.Logger;
using Welnovel.Panel.Common.Primitives.Helpers;
using Welnovel.Panel.PassiveDevices.Common;

namespace Welnovel.Panel.PassiveDevices.ThermoHygrometerVympel.ModBus
{
    public abstract class ModBusMaster
    {
        /// <summary>
        /// Milliseconds Request waits on _responseEvent before it takes whatever bytes have
        /// arrived.
        /// </summary>
        private const int ResponseTimeOut = 2000;

        private readonly byte _targetDeviceId;

        private readonly IPassiveDeviceChannel _connection;

        /// <summary>
        /// Window over _recBuffer holding the bytes of the current reply gathered so far; the
        /// default value, with a null Array, means nothing has arrived, and both GetResponse and
        /// Request reset it to that.
        /// </summary>
        private ArraySegment<byte> _recSegment;

        protected abstract bool PacketFull(object sender, byte[] data);

        /// <summary>
        /// Held by GetResponse for a whole send-and-wait cycle, so concurrent calls on one instance
        /// run one after another instead of mixing their replies in _recBuffer.
        /// </summary>
        private readonly object _sync = new object();

        /// <summary>
        /// Held by OnDataReceived while it appends a chunk and decides whether the reply is
        /// complete.
        /// </summary>
        private readonly object _syncReceive = new object();

        /// <summary>
        /// Backing store for received bytes; anything beyond 1024 bytes of one reply is dropped.
        /// </summary>
        private readonly byte[] _recBuffer = new byte[1024];

        /// <summary>
        /// Manual-reset event: once set it stays set until Request resets it before the next write.
        /// </summary>
        private readonly ManualResetEvent _responseEvent = new ManualResetEvent(false);

        private readonly List<byte> _receivedBuffer = new List<byte>();

        protected ModBusMaster(IPassiveDeviceChannel connection, byte targetDeviceId)
        {
            _targetDeviceId = targetDeviceId;
            if (connection == null)
            {
                throw new Exception("Connection can not be null");
            }
            _connection = connection;
            // The handler stays attached for the object's lifetime, so every chunk the channel
            // delivers lands in this instance's buffer, including chunks that arrive between
            // requests.
            _connection.DataRecveived += OnDataReceived;
        }

        /// <summary>
        /// Replies may arrive split over several calls; for example, with 3 bytes and then 6 bytes
        /// of a 9-byte reply, the first call stops at the length check and the second brings the
        /// count to 9 and sets the event.
        /// </summary>
        private void OnDataReceived(ArraySegment<byte> data)
        {
            lock (_syncReceive)
            {
                if (CommandLine.ForceLog)
                {
                    string str = string.Join(" ", data.Array.Skip(data.Offset).Take(data.Count).Select(b => b.ToString("X2")));
                    EventsLogger.Debug(this, "<-- " + str);
                }
                // A null Array marks the first chunk of a reply, which is copied to offset 0;
                // later chunks go after the bytes already held.
                if (_recSegment.Array == null)
                {
                    int count = Math.Min(data.Count, _recBuffer.Length);
                    Array.Copy(data.Array, data.Offset, _recBuffer, 0, count);
                    _recSegment = new ArraySegment<byte>(_recBuffer, 0, count);
                }
                else
                {
                    // Only as much as still fits in the 1024-byte buffer is copied, so a longer
                    // reply is cut off instead of overrunning the array.
                    int count = Math.Min(data.Count, _recBuffer.Length - _recSegment.Count);
                    Array.Copy(data.Array,data.Offset,_recBuffer,_recSegment.Count,count);
                    _recSegment=new ArraySegment<byte>(_recBuffer,0,count + _recSegment.Count );
                }
                // Fewer than three bytes cannot yet show the byte-count field, so the event stays
                // unset.
                if (_recSegment.Count<3)
                {
                    return;
                }
                // Byte 2 is the reply's byte count; a complete reply is address, function, count,
                // data and a 2-byte CRC, for example count 4 gives 4+5=9 bytes. An exception reply,
                // marked by the high bit of the function code, is 5 bytes.
                int expectedLength = (_recSegment.Array[1] & 0x80) != 0 ? 5 : _recSegment.Array[2] + 5;
                if (_recSegment.Count < expectedLength)
                {
                    return;
                }
                _responseEvent.Set();
            }
            
            
        }

        /// <summary>
        /// Hook for subclasses to wrap the frame before sending; the default sends the
        /// ConstructData output unchanged.
        /// </summary>
        public virtual byte[] BuildPacket(byte[] data)
        {
            return data;
        }

        /// <summary>
        /// Hook for subclasses to unwrap or verify a reply; the default passes the bytes through
        /// and reports the checksum as correct, so no CRC check happens unless a subclass overrides
        /// it.
        /// </summary>
        protected virtual byte[] ParseResponse(byte[] data, out bool isCheckSummCorrect)
        {
            isCheckSummCorrect = true;
            return data;
        }

        /// <summary>
        /// Creates common packet with function code, register address, count and CRC
        /// </summary>
        /// <param name="deviceId">Adress of device</param>
        /// <param name="funcId">Function code</param>
        /// <param name="address">Adress of register</param>
        /// <param name="count">Count of data</param>
        protected static byte[] ConstructData(byte deviceId, byte funcId, ushort address, ushort count)
        {
            // Address and count are reversed from BitConverter, which on a little-endian host
            // gives big-endian words, and the Crc.CalcCrc value of these six bytes follows in
            // BitConverter order; device 1, function 3, address 0x0010 and count 2 give 01 03 00
            // 10 00 02 and two CRC bytes.
            var result = new List<byte>
            {
                deviceId,
                funcId
            };
            result.AddRange(BitConverter.GetBytes(address).Reverse());
            result.AddRange(BitConverter.GetBytes(count).Reverse());
            return result.Concat(BitConverter.GetBytes(Crc.CalcCrc(result))).ToArray();
        }

        /// <summary>
        /// Builds a write frame, where two registers with 4 data bytes give 6 + 1 + 4 + 2 = 13
        /// bytes.
        /// </summary>
        protected static byte[] ConstructData(byte deviceId, byte funcId, ushort address, ushort noOfRegistars,byte[] data)
        {
            // The header is taken without its CRC; byte count and payload follow, then the CRC of the whole frame.
            var result=new List<byte>(ConstructData(deviceId,funcId,address,noOfRegistars).Take(6)) {(byte) data.Length};
            result.AddRange(data);
            return result.Concat(BitConverter.GetBytes(Crc.CalcCrc(result))).ToArray();
        }

        protected byte[] Request(byte[] packet)
        {
            // Resetting before the write keeps a signal left over from an earlier reply from
            // releasing the wait at once.
            _responseEvent.Reset();
            if (CommandLine.ForceLog)
            {
                string str = string.Join(" ", packet.Select(b => b.ToString("X2")));
                EventsLogger.Debug(this, "--> " + str);
            }
            _connection.WriteData(new ArraySegment<byte>(packet, 0, packet.Length));
            // The wait result is not checked: after a signal or after 2000 ms alike, the bytes in
            // the buffer are taken, so an empty array means no reply and a late reply comes back
            // partial.
            _responseEvent.WaitOne(ResponseTimeOut);
            var resArr = _recBuffer.Take(_recSegment.Count).ToArray();
            // Clearing the window makes the next chunk start again at offset 0 of the buffer.
            _recSegment = new ArraySegment<byte>();
            return resArr;
        }

        /// <summary>
        /// Maps the raw outcome: no bytes becomes ErrorResoponseIsTimedOut, a failed checksum from
        /// ParseResponse becomes ErrorIncorrectCheckSum while the parsed bytes are still returned,
        /// and anything else is Ok.
        /// </summary>
        private byte[] GetResponse(byte[] requestData, out ModBusFuncResult funcResult)
        {
            lock (_sync)
            {
                // Drops bytes that arrived since the last request so they are not taken as the
                // start of this reply.
                _recSegment = new ArraySegment<byte>();
                    
                funcResult = ModBusFuncResult.Ok;
                var requestPacket = BuildPacket(requestData);
                var responsePacket = Request(requestPacket);

                if (responsePacket.Length == 0)
                {
                    funcResult = ModBusFuncResult.ErrorResoponseIsTimedOut;
                    return responsePacket.ToArray();
                }
                bool isCheckSummCorrect;
                var result = ParseResponse(responsePacket.ToArray(), out isCheckSummCorrect);
                if (!isCheckSummCorrect)
                {
                    funcResult = ModBusFuncResult.ErrorIncorrectCheckSum;
                }

                return result;
            }
        }

        /// <summary>
        /// Read Discrete Outputs (Coils)
        /// </summary>
        /// <param name="startingAdress">Strart adress of coils</param>
        /// <param name="noOfPoints">Number of requested coils</param>
        /// <param name="coils"></param>
        /// <returns>Result of the operation</returns>
        public ModBusFuncResult ReadCoils(ushort startingAdress, ushort noOfPoints, out byte[] coils)
        {
            coils = null;
            if (!_connection.IsConnected)
            {
                return ModBusFuncResult.ErrorNotConnected;
            }
            var packet = ConstructData(_targetDeviceId, (byte) ModBusFuncs.FuncReadCoils, startingAdress, noOfPoints);

            ModBusFuncResult funcResult;
            byte[] res = GetResponse(packet, out funcResult);
            if (funcResult != ModBusFuncResult.Ok)
            {
                return funcResult;
            }
            // Data starts at the byte-count field, so coils holds the count byte, the coil bytes
            // and any trailing bytes of the reply, or null when the reply has fewer than 4 bytes.
            var result = new BytesReceivedPacket(res);
            // A reply under 3 bytes leaves DeviceId and FuncId at 0 and fails here; an exception
            // reply, with function code 0x81, fails here too.
            if (result.DeviceId != _targetDeviceId || result.FuncId != (byte)ModBusFuncs.FuncReadCoils)
            {
                return ModBusFuncResult.ErrorNotExpectedResponse;
            }
            coils = result.Data;
            return ModBusFuncResult.Ok;
        }

        /// <summary>
        /// Read Holding Registers
        /// </summary>
        /// <param name="startingAdress">Strart adress of registers</param>
        /// <param name="noOfPoints">Number of requested registers</param>
        /// <returns>Result of the operation</returns>
        public ModBusFuncResult ReadHoldingRegisters(ushort startingAdress, ushort noOfPoints, out byte[] registers)
        {
            registers = null;
            if (!_connection.IsConnected)
            {
                return ModBusFuncResult.ErrorNotConnected;
            }
            var packet = ConstructData(_targetDeviceId, (byte)ModBusFuncs.FuncReadHoldingRegisters, startingAdress, noOfPoints);

            ModBusFuncResult funcResult;
            byte[] res = GetResponse(packet, out funcResult);
            if (funcResult != ModBusFuncResult.Ok)
            {
                return funcResult;
            }
            var result = new BytesReceivedPacket(res);

            // An exception reply has the high bit of the function code set, 0x83 for this read,
            // and byte 2 holds the exception code, passed out as a one-byte array; only this read
            // separates exception replies from unexpected ones.
            if (result.FuncId >= (byte)ModBusFuncs.FuncError)
            {
                registers = new[] {res[2]};
                return ModBusFuncResult.ErrorResponse;
            }

            if (result.DeviceId != _targetDeviceId || result.FuncId != (byte) ModBusFuncs.FuncReadHoldingRegisters)
            {
                return ModBusFuncResult.ErrorNotExpectedResponse;
            }
            // With the default ParseResponse, reply 01 03 04 00 0A 01 F4 plus CRC yields 04 00 0A
            // 01 F4 followed by the two CRC bytes.
            registers = result.Data;
            return ModBusFuncResult.Ok;
        }


        /// <summary>
        /// Read Input Registes
        /// </summary>
        /// <param name="startingAdress">Strart adress of registers</param>
        /// <param name="noOfPoints">Number of requested registers</param>
        /// <returns>Result of the operation</returns>
        public ModBusFuncResult ReadInputRegisters(ushort startingAdress, ushort noOfPoints,out byte[] registers)
        {
            registers = null;

            if (!_connection.IsConnected)
            {
                return ModBusFuncResult.ErrorNotConnected;
            }
            var packet = ConstructData(_targetDeviceId, (byte)ModBusFuncs.FuncReadInputRegisters,startingAdress,noOfPoints);

            ModBusFuncResult funcResult;
            byte[] res = GetResponse(packet, out funcResult);
            if (funcResult != ModBusFuncResult.Ok)
            {
                return funcResult;
            }
            var result = new BytesReceivedPacket(res);
            // An exception reply, with function code 0x84, ends here as ErrorNotExpectedResponse.
            if (result.DeviceId != _targetDeviceId || result.FuncId != (byte)ModBusFuncs.FuncReadInputRegisters)
            {
                return ModBusFuncResult.ErrorNotExpectedResponse;
            }
            registers = result.Data;
            return ModBusFuncResult.Ok;

            
        }

        /// <summary>
        /// Funcion for writing single holding register
        /// </summary>
        /// <param name="adress">Adress of register</param>
        /// <param name="data">Register value</param>
        /// <returns>Result of the operation</returns>
        public ModBusFuncResult WriteSingleRegister(ushort adress, ushort data)
        {
            if (!_connection.IsConnected)
            {
                return ModBusFuncResult.ErrorNotConnected;
            }
            // The register value fills the second word that ConstructData calls count; writing
            // 0x00FF to register 1 of device 1 gives 01 06 00 01 00 FF and a CRC.
            var packet = ConstructData(_targetDeviceId, (byte) ModBusFuncs.FuncWriteSingleRegister, adress, data);

            ModBusFuncResult funcResult;
            byte[] res = GetResponse(packet, out funcResult);
            if (funcResult != ModBusFuncResult.Ok)
            {
                return funcResult;
            }
            // A successful reply echoes the request, so the whole frame, CRC included, must match
            // byte for byte.
            if (!packet.SequenceEqual(res))
            {
                return ModBusFuncResult.ErrorNotExpectedResponse;
            }
            return ModBusFuncResult.Ok; 
            
        }

        /// <summary>
        /// The quantity field comes from noOfPoints and the count byte from data.Length, so callers
        /// pass two data bytes per register to keep them consistent.
        /// </summary>
        public ModBusFuncResult WriteMultipleRegister(ushort adress, ushort noOfPoints, byte[] data)
        {
            if (!_connection.IsConnected)
            {
                return ModBusFuncResult.ErrorNotConnected;
            }
            var packet = ConstructData(_targetDeviceId, (byte) ModBusFuncs.FuncWriteMultipleRegister, adress, noOfPoints,
                data);

            ModBusFuncResult funcResult;
            byte[] res = GetResponse(packet, out funcResult);
            if (funcResult != ModBusFuncResult.Ok)
            {
                return funcResult;
            }
            // The reply echoes only the address, function, start address and quantity of the
            // request, which are its first 6 bytes. Only those 6 bytes of res are compared, so a
            // trailing CRC does not matter.
            if (!packet.Take(6).SequenceEqual(res.Take(6)))
            {
                return ModBusFuncResult.ErrorNotExpectedResponse;
            }
            return ModBusFuncResult.Ok;
        }
    }
}
