/*
 * Answers Modbus requests that arrive from a Server. Each received packet is classified as Modbus
 * TCP by its 6-byte header or as RTU by its CRC, then cut down to device id, function code and
 * body and dispatched by function code. Read and write codes become events whose handlers supply
 * or accept the data and may set an exception code, and the other listed codes get an
 * illegal-function error. The reply is prefixed with device id and function code, wrapped in the
 * saved TCP header or a fresh CRC, and written back to the client's stream. _savedPrefix carries
 * the TCP header from the check to the reply, which is why each packet is handled under one lock.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Resources;
using Welnovel.ModBus.Helpers;

namespace Welnovel.ModBus
{
    /// <summary>
    /// DeviceId is the addressed device; a handler that sets ModBusException to a nonzero value
    /// makes ModBus answer with that error code instead of data.
    /// </summary>
    public class ModBusEventArgs : EventArgs
    {
        public byte DeviceId { get; set; }

        public byte ModBusException { get; set; }

        public ModBusEventArgs(byte exception)
        {
            ModBusException = exception;
        }
    }

    /// <summary>
    /// For reads the handler fills DataBytes; for writes DataBytes holds the request's value bytes.
    /// Address and Quantity come from the big-endian request fields.
    /// </summary>
    public class ModBusReadWriteEventArgs : ModBusEventArgs
    {
        public ushort Address { get; set; }
        public ushort Quantity { get; set; }
        public byte[] DataBytes { get; set; } = new byte[0];

        public ModBusReadWriteEventArgs(byte exception, ushort address, ushort quantity, byte[] bits)
            : base(exception)
        {
            Address = address;
            Quantity = quantity;
            DataBytes = bits;
        }

        /// <summary>
        /// Starts with exception 0, meaning no error, and an empty DataBytes.
        /// </summary>
        public ModBusReadWriteEventArgs()
            : base(0)
        {
        }
    }

    public class ModBus
    {
        /// <summary>
        /// Finalizer disposes the connection when the ModBus object is collected.
        /// </summary>
        ~ModBus()
        {
            if(_connection != null)
            {
                _connection.Dispose();
            }
        }

        /// <summary>
        /// Byte offsets into the request body after device id and function code. ValueHi and
        /// ValueLo share offsets 2 and 3 with PointsHi and PointsLo because single writes carry the
        /// value where other requests carry the quantity; ByteCount is the count byte of
        /// multi-writes.
        /// </summary>
        private const short StartHi = 0;
        private const short StartLo = 1;
        private const short PointsHi = 2;
        private const short PointsLo = 3;
        private const short ValueHi = 2;
        private const short ValueLo = 3;
        private const short ByteCount = 4;

        /// <summary>
        /// Offsets into the 6-byte Modbus TCP header: bytes 2 and 3 hold the protocol id, bytes 4
        /// and 5 the length of what follows.
        /// </summary>
        private const int ModbusProtocolIdHiIndex = 2;
        private const int ModbusProtocolIdLoIndex = 3;
        private const int ModbusMessageLengthHiIndex = 4;
        private const int ModbusMessageLengthLoIndex = 5;
        private const int ModbusTcpPrefixLength = 6;

        private readonly Server _connection;
        /// <summary>
        /// Header of the last packet examined by CheckModBusTcp, reused by BuildResponse for a TCP
        /// reply.
        /// </summary>
        private byte[] _savedPrefix;

        /// <summary>
        /// Subscribing before Open puts the handler in place before the connection starts.
        /// </summary>
        public ModBus(Server connection)
        {
            _connection = connection;
            _connection.DataReceivedEx += OnReceivePacket;
            _connection.Open();
        }

        public void Close()
        {
            if (_connection != null)
            {
                _connection.Close();
            }
        }

        /// <summary>
        /// Treats a packet as Modbus TCP only if it is longer than 8 bytes, the protocol id is 0,
        /// the length high byte is 0 and the declared length matches the bytes after the header,
        /// so declared lengths above 255 are rejected.
        /// </summary>
        private bool CheckModBusTcp(ICollection<byte> receivedData)
        {
            // Command too short to be a ModBusTcp-command.
            if (receivedData.Count <= 8)
            {
                // Example: a TCP read request of 6 header bytes plus 01 03 00 10 00 02 is 12
                // bytes, so it passes this check.
                return false;
            }
            // we have to read the first 6 Bytes for proper tcp-checks
            _savedPrefix = receivedData.Take(ModbusTcpPrefixLength).ToArray();
            // The protocol-id should be always 0 for modbus tcp, otherwise we don't have a modbus tcp command.
            if (_savedPrefix[ModbusProtocolIdHiIndex] != 0 || _savedPrefix[ModbusProtocolIdLoIndex] != 0)
            {
                // _savedPrefix is set even when a later check fails, but BuildResponse only uses
                // it for packets that passed every check.
                return false;
            }
            if (_savedPrefix[ModbusMessageLengthHiIndex] != 0)
            {
                return false;
            }
            // For that 12-byte packet, header byte 5 is 6, equal to 12 − 6.
            if (_savedPrefix[ModbusMessageLengthLoIndex] != receivedData.Count - ModbusTcpPrefixLength)
            {
                return false;
            }

            // All our modbus-tcp-checks passed, so it should be a ModBusTcp-message.
            return true;
        }

        /// <summary>
        /// An RTU frame is accepted when Crc.CheckCrc accepts the whole packet, its trailing CRC
        /// bytes included; those bytes stay in the data passed on.
        /// </summary>
        private bool CheckModBusRtu(ICollection<byte> receivedData)
        {
            // Check the crc of the message, to see if we have a ModBusRtu-command.
            return Crc.CheckCrc(receivedData.ToList());
        }

        /// <summary>
        /// TCP is tried first, so a packet that passes the header checks is never CRC-checked; one
        /// that passes neither gets Unknown and no reply.
        /// </summary>
        private ModBusType CheckModBus(ICollection<byte> receivedData)
        {
            // if the packet was not a ModBusTcp-command, maybe it was a ModBusRtu-command.
            if(!CheckModBusTcp(receivedData))
            {
                if (!CheckModBusRtu(receivedData))
                {
                    return ModBusType.Unknown;
                }

                return ModBusType.Rtu;
            }

            return ModBusType.Tcp;
        }

        /// <summary>
        /// TCP example: a 7-byte reply gets length byte 7 in the saved header, so 13 bytes are
        /// sent. Only the low length byte is written; the high byte is already 0 from the check.
        /// </summary>
        private byte[] BuildResponse(byte[] responseData, ModBusType modBusType)
        {
            // return crc for ModBusRtu
            if (modBusType == ModBusType.Rtu)
            {
                // The CRC is computed over device id, function code and body, and its bytes are
                // appended.
                var crcData = Crc.CalcCrc(responseData);
                return responseData.Concat(Crc.GetCrcBytes(crcData)).ToArray();
            }
            // return without crc for ModBusTcp
            // We return the saved prefix and the data.
            // We have to set the correct length.
            _savedPrefix[ModbusMessageLengthLoIndex] = (byte) responseData.Length;
            return _savedPrefix.Concat(responseData).ToArray();
        }

        private void OnReceivePacket(Server server, ArraySegment<byte> arraySegment, ClientStream arg3)
        {
            // Locking on this instance handles one packet at a time, so _savedPrefix cannot be
            // replaced between CheckModBus and BuildResponse.
            lock (this)
            {
                // Copies only the segment's window of the shared buffer.
                byte[] data = arraySegment.Array.Skip(arraySegment.Offset).Take(arraySegment.Count).ToArray();

                var modBusType = CheckModBus(data);

                if (modBusType == ModBusType.Unknown)
                {
                    return;
                }

                if (modBusType == ModBusType.Tcp)
                {
                    // Remove the ModBusTcp-prefix
                    data = data.Skip(ModbusTcpPrefixLength).ToArray();
                }

                // Parse reads bytes 0 and 1, so frames shorter than 2 bytes are dropped without a
                // reply.
                if (data.Length < ModBusParser.MODBUS_PREFIX_LENGTH)
                {
                    return;
                }

                var parserResult = ModBusParser.Parse(data, data.Length);
                var responseData = new byte[0];

                // messageData is the body after device id and function code; for RTU it still ends
                // with the request's CRC bytes.
                var messageData = data.Skip(ModBusParser.MODBUS_PREFIX_LENGTH).ToArray();

                // A function code with no case leaves responseData empty, so the reply carries
                // only device id and function code. Any handler path may change
                // parserResult.FunctionCode to FUNC_ERROR.
                switch (parserResult.FunctionCode)
                {
                    case ModBusParser.FUNC_READ_COILS:
                        responseData = ReadCoilsResponse(parserResult, messageData);
                        break;
                    case ModBusParser.FUNC_READ_INPUT_STATUS:
                        responseData = ReadInputStatusResponse(parserResult, messageData);
                        break;
                    case ModBusParser.FUNC_READ_HOLDING_REGISTERS:
                        responseData = ReadHoldingRegistersResponse(parserResult, messageData);
                        break;
                    case ModBusParser.FUNC_READ_INPUT_REGISTERS:
                        responseData = ReadInputRegistersResponse(parserResult, messageData);
                        break;
                    case ModBusParser.FUNC_WRITE_SINGLE_COIL:
                        responseData = WriteSingleCoilResponse(parserResult, messageData);
                        break;
                    case ModBusParser.FUNC_WRITE_SINGLE_REGISTER:
                        responseData = WriteSingleRegisterResponse(parserResult, messageData);
                        break;
                    case ModBusParser.FUNC_READ_EXCEPTION_STATUS:
                        responseData = ReadExceptionStatusResponse(parserResult, messageData);
                        break;
                    case ModBusParser.FUNC_FETCH_COMM_EVENT_CTR:
                        responseData = FetchCommEventCtrResponse(parserResult, messageData);
                        break;
                    case ModBusParser.FUNC_FETCH_COMM_EVENT_LOG:
                        responseData = FetchCommEventLogResponse(parserResult, messageData);
                        break;
                    case ModBusParser.FUNC_WRITE_MULTIPLE_COIL:
                        responseData = WriteMultipleCoilsResponse(parserResult, messageData);
                        break;
                    case ModBusParser.FUNC_WRITE_MULTIPLE_REGISTER:
                        responseData = WriteMultipleRegisterResponse(parserResult, messageData);
                        break;
                    case ModBusParser.FUNC_REPORT_SLAVE_ID:
                        responseData = ReportSlaveIdResponse(parserResult, messageData);
                        break;
                    case ModBusParser.FUNC_READ_GENERAL_REFERENCE:
                        responseData = ReadGeneralReferenceResponse(parserResult, messageData);
                        break;
                    case ModBusParser.FUNC_WRITE_GENERAL_REFERENCE:
                        responseData = WriteGeneralReferenceResponse(parserResult, messageData);
                        break;
                    case ModBusParser.FUNC_MASK_WRITE_4X_REGISTER:
                        responseData = MaskWrite4XRegisterResponse(parserResult, messageData);
                        break;
                    case ModBusParser.FUNC_READ_WRITE_4X_REGISTERS:
                        responseData = ReadWrite4XRegistersResponse(parserResult, messageData);
                        break;
                    case ModBusParser.FUNC_READ_FIFO_QUEUE:
                        responseData = ReadFifoQueueResponse(parserResult, messageData);
                        break;
                }

                // A request to device id 0 is still processed, events included, but gets no reply.
                if (parserResult.DeviceId == 0)
                {
                    return;
                }

                // Built after dispatch, so an ErrorResponse's FUNC_ERROR replaces the request's
                // function code.
                var head = new byte[] { parserResult.DeviceId, parserResult.FunctionCode };

                responseData = BuildResponse(head.Concat(responseData).ToArray(), modBusType);

                // Writes the reply on the stream of the client that sent the request.
                arg3.Stream.Write(responseData, 0, responseData.Length);

            }
        }

        /// <summary>
        /// Shared path for the four read functions. The body is start address then quantity; the
        /// reply is one byte count followed by the bytes the handler put in DataBytes.
        /// </summary>
        private byte[] ProceedReadResponse(
            ModBusParserResult parserResult,
            byte[] data,            
            ModBusReadWriteEventHandler eventHandler)
        {
            // No subscriber means the function is answered as unsupported.
            if (eventHandler == null)
            {
                return ErrorResponse(parserResult, data, ModBusParser.ERROR_ILLEGAL_FUNCTION);
            }

            // Needs at least the 4 bytes of address and quantity.
            if (data.Length <= PointsLo)
            {
                return ErrorResponse(parserResult, data, ModBusParser.ERROR_ILLEGAL_DATA_VALUE);
            }

            // Each pair is reversed so BitConverter, on a little-endian host, decodes the
            // big-endian field: bytes 00 10 give address 16.
            var address = BitConverter.ToUInt16(new[] {data[StartLo], data[StartHi]}, 0);
            var quantity = BitConverter.ToUInt16(new[] {data[PointsLo], data[PointsHi]}, 0);

            var bits = new List<byte>();

            // The handler starts with an empty DataBytes and replaces it with the data to return.
            var evt = new ModBusReadWriteEventArgs(0, address, quantity, bits.ToArray()) {DeviceId = parserResult.DeviceId};            
            eventHandler(this, evt);

            if (evt.ModBusException != 0)
            {
                return ErrorResponse(parserResult, data, evt.ModBusException);
            }

            bits = new List<byte>(evt.DataBytes);
            // Example: 4 returned bytes give the body 04 followed by those bytes. The (byte) cast
            // keeps only the low 8 bits, so 256 bytes would be counted as 0.
            bits.Insert(0, (byte)evt.DataBytes.Length);

            return bits.ToArray();

        }       

        /// <summary>
        /// Shared path for multi-write: the request is address, quantity, byte count, values; the
        /// reply echoes address and quantity.
        /// </summary>
        private byte[] ProceedWriteResponse(
            ModBusParserResult parserResult,
            byte[] data,            
            ModBusReadWriteEventHandler eventHandler)
        {
            if (eventHandler == null)
            {
                return ErrorResponse(parserResult, data, ModBusParser.ERROR_ILLEGAL_FUNCTION);
            }

            // Needs the count byte and that many value bytes after it: 00 01 00 02 04 plus four
            // value bytes is 9 bytes, and 9 ≥ 4 + 1 + 4.
            if (data.Length <= ByteCount || data.Length < ByteCount + 1 + data[ByteCount])
            {
                return ErrorResponse(parserResult, data, ModBusParser.ERROR_ILLEGAL_DATA_VALUE);
            }

            var address = BitConverter.ToUInt16(new[] {data[StartLo], data[StartHi]}, 0);
            var quantity = BitConverter.ToUInt16(new[] {data[PointsLo], data[PointsHi]}, 0);

            // Takes the declared count of value bytes from index 5 on.
            var bits = new List<byte>(data.Skip(5).Take(data[ByteCount]));

            var evt = new ModBusReadWriteEventArgs(0, address, quantity, bits.ToArray()) {DeviceId = parserResult.DeviceId};            
            eventHandler(this, evt);

            if (evt.ModBusException != 0)
            {
                return ErrorResponse(parserResult, data, evt.ModBusException);
            }

            // Take(4) also leaves out any RTU CRC bytes; BuildResponse adds a new CRC.
            return data.Take(PointsLo + 1).ToArray();

        }

        /// <summary>
        /// Shared path for single writes: address plus a raw 2-byte value; Quantity is 0 and the
        /// reply echoes address and value.
        /// </summary>
        private byte[] ProceedWriteSingleResponse(
            ModBusParserResult parserResult,
            byte[] data,            
            ModBusWriteSingleEventHandler eventHandler)
        {
            if (eventHandler == null)
            {
                return ErrorResponse(parserResult, data, ModBusParser.ERROR_ILLEGAL_FUNCTION);
            }

            // Needs the address and the value, 4 bytes in all.
            if (data.Length <= ValueLo)
            {
                return ErrorResponse(parserResult, data, ModBusParser.ERROR_ILLEGAL_DATA_VALUE);
            }

            var address = BitConverter.ToUInt16(new[] { data[StartLo], data[StartHi] }, 0);
            var bits = new[] {data[ValueHi], data[ValueLo]};

            var evt = new ModBusReadWriteEventArgs(0, address, 0, bits)
            {
                DeviceId = parserResult.DeviceId
            };
            eventHandler(this, evt);

            if (evt.ModBusException != 0)
            {
                return ErrorResponse(parserResult, data, evt.ModBusException);
            }

            // Taking the first 4 body bytes drops any RTU CRC, which BuildResponse computes anew.
            return data.Take(ValueLo + 1).ToArray();

        }

        /// <summary>
        /// Handlers of these events see Address, Quantity and DeviceId from the request and report
        /// failure by setting ModBusException to a nonzero code.
        /// </summary>
        public event ModBusReadWriteEventHandler OnReadCoils;
        
        public event ModBusReadWriteEventHandler OnReadInputStatus;
        
        public event ModBusReadWriteEventHandler OnReadHoldingRegisters;
        
        public event ModBusReadWriteEventHandler OnReadInputRegisters;
        
        /// <summary>
        /// Single-write handlers get Quantity 0 and the two value bytes, high byte first.
        /// </summary>
        public event ModBusWriteSingleEventHandler OnWriteSingleCoil;
        
        public event ModBusWriteSingleEventHandler OnWriteSingleRegister;

        public event ModBusReadWriteEventHandler OnWriteMultipleCoils;
        
        public event ModBusReadWriteEventHandler OnWriteMultipleRegisters;

        private byte[] ReadCoilsResponse(ModBusParserResult parserResult, byte[] data)
        {
            return ProceedReadResponse(parserResult, data, OnReadCoils);
        }

        private byte[] ReadInputStatusResponse(ModBusParserResult parserResult, byte[] data)
        {
            return ProceedReadResponse(parserResult, data, OnReadInputStatus);
        }

        private byte[] ReadHoldingRegistersResponse(ModBusParserResult parserResult, byte[] data)
        {
            return ProceedReadResponse(parserResult, data, OnReadHoldingRegisters);
        }

        private byte[] ReadInputRegistersResponse(ModBusParserResult parserResult, byte[] data)
        {
            return ProceedReadResponse(parserResult, data, OnReadInputRegisters);
        }

        private byte[] WriteSingleCoilResponse(ModBusParserResult parserResult, byte[] data)
        {
            return ProceedWriteSingleResponse(parserResult, data, OnWriteSingleCoil);
        }

        private byte[] WriteSingleRegisterResponse(ModBusParserResult parserResult, byte[] data)
        {
            return ProceedWriteSingleResponse(parserResult, data, OnWriteSingleRegister);
        }

        /// <summary>
        /// Has no event, so it is always answered with ERROR_ILLEGAL_FUNCTION.
        /// </summary>
        private byte[] ReadExceptionStatusResponse(ModBusParserResult parserResult, byte[] data)
        {
            return ErrorResponse(parserResult, data, ModBusParser.ERROR_ILLEGAL_FUNCTION);
        }

        /// <summary>
        /// Every error reply uses FUNC_ERROR as its function byte, whatever was requested, and the
        /// error code as its only body byte; data is not read.
        /// </summary>
        private static byte[] ErrorResponse(ModBusParserResult parserResult, byte[] data, byte errorCode)
        {
            parserResult.FunctionCode = ModBusParser.FUNC_ERROR;
            return new[] {errorCode};
        }

        private byte[] FetchCommEventCtrResponse(ModBusParserResult parserResult, byte[] data)
        {
            return ErrorResponse(parserResult, data, ModBusParser.ERROR_ILLEGAL_FUNCTION);
        }

        private byte[] FetchCommEventLogResponse(ModBusParserResult parserResult, byte[] data)
        {
            return ErrorResponse(parserResult, data, ModBusParser.ERROR_ILLEGAL_FUNCTION);
        }

        /// <summary>
        /// DataBytes holds the value bytes as sent, and Quantity says how many coils or registers
        /// they encode.
        /// </summary>
        private byte[] WriteMultipleCoilsResponse(ModBusParserResult parserResult, byte[] data)
        {
            return ProceedWriteResponse(parserResult, data, OnWriteMultipleCoils);
        }

        private byte[] WriteMultipleRegisterResponse(ModBusParserResult parserResult, byte[] data)
        {
            return ProceedWriteResponse(parserResult, data, OnWriteMultipleRegisters);
        }

        /// <summary>
        /// This code and those below have no event and are answered with ERROR_ILLEGAL_FUNCTION.
        /// </summary>
        private byte[] ReportSlaveIdResponse(ModBusParserResult parserResult, byte[] data)
        {
            return ErrorResponse(parserResult, data, ModBusParser.ERROR_ILLEGAL_FUNCTION);
        }

        private byte[] ReadGeneralReferenceResponse(ModBusParserResult parserResult, byte[] data)
        {
            return ErrorResponse(parserResult, data, ModBusParser.ERROR_ILLEGAL_FUNCTION);
        }

        private byte[] WriteGeneralReferenceResponse(ModBusParserResult parserResult, byte[] data)
        {
            return ErrorResponse(parserResult, data, ModBusParser.ERROR_ILLEGAL_FUNCTION);
        }

        private byte[] MaskWrite4XRegisterResponse(ModBusParserResult parserResult, byte[] data)
        {
            return ErrorResponse(parserResult, data, ModBusParser.ERROR_ILLEGAL_FUNCTION);
        }

        private byte[] ReadWrite4XRegistersResponse(ModBusParserResult parserResult, byte[] data)
        {
            return ErrorResponse(parserResult, data, ModBusParser.ERROR_ILLEGAL_FUNCTION);
        }

        private byte[] ReadFifoQueueResponse(ModBusParserResult parserResult, byte[] data)
        {
            return ErrorResponse(parserResult, data, ModBusParser.ERROR_ILLEGAL_FUNCTION);
        }
    }
}
