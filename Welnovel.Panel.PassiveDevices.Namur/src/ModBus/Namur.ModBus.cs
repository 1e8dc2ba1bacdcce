/*
 * Implements a ModBus master that sends request frames over an IPassiveDeviceChannel and waits for
 * the matching reply. Bytes from the channel's DataRecveived event go to ModBusFrameProcessor,
 * which cuts them into frames using the function byte and the length byte. Each whole frame goes
 * back to ModBusMaster, which copies it into its own buffer and signals a wait handle. Each public
 * read or write method checks the connection, builds a frame with CRC and sends it through
 * GetResponse and Request under a lock. It then checks the reply's address and function bytes
 * before unpacking it with the received-packet classes. Requests through GetResponse are
 * serialized, and a reply that is not complete within 2000 ms is reported as a timeout.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using Welnovel.ModBus.Helpers;
using Welnovel.Panel.PassiveDevices.Common;

namespace Welnovel.Panel.PassiveDevices.Namur.ModBus
{
	#region Protocol

	public enum ModBusMode
	{
		Rtu,
		Ascii,
		Tcp 
	}
	/// <summary>
	/// Result codes returned by the ModBusMaster calls: ErrorNotConnected comes before any bytes
	/// are sent, ErrorResoponseIsTimedOut when no whole frame arrives in time, and ErrorResponse
	/// when a reply's function byte is 0x81 or higher.
	/// </summary>
	public enum ModBusFuncResult
	{
		Ok,
		ErrorNotConnected,
		ErrorNotExpectedResponse,
		ErrorIncorrectCheckSum,
		ErrorResoponseIsTimedOut,
		ErrorResponse
	}

	/// <summary>
	/// Function codes placed in the second byte of a frame; the readers treat any reply function
	/// byte at or above FuncError (0x81) as an exception reply.
	/// </summary>
	public enum ModBusFuncs 
	{
		FuncReadCoils = 0x01,
		FuncReadInputStatus = 0x02,
		FuncReadHoldingRegisters = 0x03,
		FuncReadInputRegisters = 0x04,
		FuncWriteSingleCoil = 0x05,
		FuncWriteSingleRegister = 0x06,
		FuncReadExceptionStatus = 0x07,
		FuncFetchCommEventCtr = 0x0B,
		FuncFetchCommEventLog = 0x0C,
		FuncWriteMultipleCoil = 0x0F,
		FuncWriteMultipleRegister = 0x10,
		FuncReportSlaveId = 0x11,
		FuncReadGeneralReference = 0x14,
		FuncWriteGeneralReference = 0x15,
		FuncMaskWrite_4XRegister = 0x16,
		FuncReadWrite_4XRegisters = 0x17,
		FuncReadFifoQueue = 0x18,
		FuncError = 0x81,
		FuncDiagnostics = 0x08,
		FuncReadRegistersEx = 0x19
	}
	#endregion
	internal class ModBusConsts
	{
		public const string ASCII_BEGIN_SYMBOL = ":";
		public const string ASKII_R = "\r";
		public const string ASKII_N = "\n";
		public const string ASCII_END_SYMBOL = "\r\n";
	}

	/// <summary>
	/// Gathers bytes from successive reads, which may split a frame across many calls, into one
	/// buffer and raises PacketReaded when a frame is complete. The segment it passes starts at
	/// offset 0 of this shared buffer, which the next frame overwrites once the callback returns.
	/// </summary>
	internal class ModBusFrameProcessor
    {
        /// <summary>
        /// Count of bytes buffered for the current frame, which is also the index where the next
        /// byte is written.
        /// </summary>
        private int _position;
        /// <summary>
        /// Set once three bytes are in, from which point the length byte at index 2 can be read.
        /// </summary>
        private bool _started;
        private readonly byte[] _receiveBuffer = new byte[0x19000];

        public void Read(ArraySegment<byte> data)
        {
            if (data.Array == null) return;
            // A frame can end partway through a segment; the loop goes on with the remaining
            // bytes, which begin the next frame.
            for (var i = data.Offset; i < data.Offset + data.Count; i++)
            {
                var item = data.Array[i];

                _receiveBuffer[_position++] = item;
                // The first two bytes only fill the buffer; from the third byte on, every byte is
                // checked against the computed frame end.
                if (!_started && (_position < 3)) continue;
                _started = true;

                const int minFrameLength = 4;
                // A frame ends after 5 bytes plus the length byte: address, function, length,
                // data, then two CRC bytes. For example, a length byte of 4 gives a 9-byte frame.
                // Exception replies have no length byte and are 5 bytes long. Write echoes are 8 bytes.
                var funcId = _receiveBuffer[1];
                var frameEnd = (funcId & 0x80) != 0 ? minFrameLength
                    : (funcId == (byte)ModBusFuncs.FuncWriteSingleCoil || funcId == (byte)ModBusFuncs.FuncWriteSingleRegister ||
                       funcId == (byte)ModBusFuncs.FuncWriteMultipleCoil || funcId == (byte)ModBusFuncs.FuncWriteMultipleRegister)
                        ? minFrameLength + 3
                        : _receiveBuffer[2] + minFrameLength;
                // _position is compared after the increment, so a frame is emitted when it holds
                // frameEnd + 1 bytes; since the length byte is at most 255, a data frame is never
                // longer than 260 bytes and fits the 1024-byte master buffer.
                if (_position <= frameEnd) continue;
                PacketReaded(new ArraySegment<byte>(_receiveBuffer, 0, _position));
                // After this reset, the next byte, in this segment or a later one, is stored at
                // index 0 as the address byte of a new frame.
                _position = 0;
                _started = false;
            }
        }

        /// <summary>
        /// Assigned by ModBusMaster in its constructor; Read invokes it directly, so it has to be
        /// set before any data arrives.
        /// </summary>
        public Action<ArraySegment<byte>> PacketReaded { get; set; }

        /// <summary>
        /// Called by ModBusMaster when the channel connects, so bytes left from a partial frame are
        /// overwritten by the next ones.
        /// </summary>
        public void Reset()
        {
            _position = 0;
        }
        
    }
	/// <summary>
	/// Reads the fixed header of a reply: address, function and, at index 2, the byte count; a
	/// source shorter than three bytes leaves all three at zero.
	/// </summary>
	public class ReceivedPacket
	{
		public ReceivedPacket(byte[] source)
		{
			const int minSourceLength = 3;
			const int deviceIdIndex = 0;
			const int funcIdIndex = 1;
			const int byteCountIndex = 2;
			if (source.Length < minSourceLength) return;

			DeviceId = source[deviceIdIndex];
			FuncId = source[funcIdIndex];
			ByteCount = source[byteCountIndex];
		}
		public byte DeviceId { get; private set; }
		public byte FuncId { get; private set; }

		public byte ByteCount { get; private set; }
	}

	/// <summary>
	/// Data starts at the byte-count byte and keeps everything after it, including the trailing
	/// CRC, while Payload drops that first byte and takes ByteCount bytes. For the reply 01 01 02
	/// AA BB c1 c2, Data is 02 AA BB c1 c2 and Payload is AA BB.
	/// </summary>
	public class BytesReceivedPacket : ReceivedPacket
	{
		public BytesReceivedPacket(byte[] source) : base(source)
		{
			const int minSourceLength = 4;
			const int dataIndex = 2;
			// With fewer than four bytes, Data stays null.
			if (source.Length < minSourceLength) return;
			Data = source.Skip(dataIndex).ToArray();
		}

		public byte[] Data { get; private set; }

		public byte[] Payload
		{
			get
			{
				// Take stops at the end of Data, so a ByteCount larger than what arrived yields
				// fewer bytes rather than an error.
				return Data.Skip(1).Take(ByteCount).ToArray();
			}
		}
	}

	public enum RegistersType
	{
		Holding,
		Input
	}
	/// <summary>
	/// Decodes the data bytes after the three-byte header as 16-bit registers, high byte first.
	/// </summary>
	public class RegistersReceivedPacket : ReceivedPacket
	{
		public RegistersReceivedPacket(byte[] source) : base(source)
		{
			const int minSourceLength = 4;
			const int dataIndex = 3;
			if (source.Length < minSourceLength) return;

			var res = new List<ushort>();
			// Both bounds keep each pair inside the declared byte count and the received array.
			// ByteCount 4 gives i = 3 and 5, so two registers; ByteCount 3 gives only i = 3, and
			// the odd byte is dropped.
			for (var i = dataIndex; i + 1 < dataIndex + ByteCount && i + 1 < source.Length; i += 2)
			{
				res.Add((ushort)((source[i] << 8) | source[i + 1]));
			}
			Data = res.ToArray();
		}

        public ushort[] Data { get; private set; }
	}

	/// <summary>
	/// Subclasses may override BuildPacket and ParseResponse to wrap outgoing frames and to unwrap
	/// or verify incoming ones; the base versions pass bytes through unchanged and report the
	/// checksum as correct.
	/// </summary>
	public abstract class ModBusMaster
	{
	    /// <summary>
	    /// Held across a whole request-reply exchange in GetResponse, so concurrent callers cannot
	    /// interleave frames or read each other's replies.
	    /// </summary>
	    private readonly object _sync = new object();
		const int ResponseTimeOut = 2000;//ms
		private readonly byte _targetDeviceId;
		private readonly IPassiveDeviceChannel _connection;
	    /// <summary>
	    /// Guards the copy of a finished frame into _recBuffer together with the update of
	    /// _recSegment.
	    /// </summary>
	    private readonly object _syncReceive = new object();
	    private ArraySegment<byte> _recSegment;
		/// <summary>
		/// Holds the latest complete reply; Request reads its first _recSegment.Count bytes after
		/// the event fires.
		/// </summary>
		private readonly byte[] _recBuffer = new byte[1024];
		private readonly ModBusFrameProcessor _frameProcessor = new ModBusFrameProcessor();
		/// <summary>
		/// Reset before each send and set by PacketReaded when a frame completes; Request blocks on
		/// it.
		/// </summary>
		private readonly ManualResetEvent _responseEvent = new ManualResetEvent(false);
		private readonly List<byte> _receivedBuffer = new List<byte>();

		protected abstract bool PacketFull(object sender, byte[] data);

		protected ModBusMaster(IPassiveDeviceChannel connection, byte targetDeviceId)
		{
			_targetDeviceId = targetDeviceId;
			// A null channel is rejected before any event subscription is made.
			if (connection == null)
			{
				throw new Exception("Connection can not be null");
			}
			_connection = connection;
			// These subscriptions tie the master to the channel: received bytes flow into the
			// frame processor, a new connection rewinds its buffer, and finished frames come back
			// to PacketReaded.
			_connection.DataRecveived += OnDataReceived;
			_connection.Connected += ConnectionConnected;
			_frameProcessor.PacketReaded += PacketReaded;
		}

		void ConnectionConnected()
		{
			_frameProcessor.Reset();
		}

		/// <summary>
		/// Runs on the channel's receive path. It copies the frame out of the processor's buffer
		/// because that buffer is reused for the next frame right after this returns. A frame that
		/// arrives while no request is waiting still overwrites _recBuffer and sets the event.
		/// </summary>
		void PacketReaded(ArraySegment<byte> data)
		{
			lock (_syncReceive)
			{
                Array.Copy(data.Array, _recBuffer, data.Count);
			    _recSegment = new ArraySegment<byte>(_recBuffer, 0, data.Count);
                _responseEvent.Set();
			}
		}

		private void OnDataReceived(ArraySegment<byte> data)
		{
            _frameProcessor.Read(data);
		}

		public virtual byte[] BuildPacket(byte[] data)
		{
			return data;
		}

		protected virtual byte[] ParseResponse(byte[] data, out bool isCheckSummCorrect)
		{
			isCheckSummCorrect = true;
			return data;
		}

		/// <summary>
		/// Writes the 16-bit address and count high byte first: on a little-endian host GetBytes
		/// gives the low byte first, and Reverse swaps the pair. Device 1, function 3, address
		/// 0x0010 and count 2 give 01 03 00 10 00 02, followed by the CRC bytes computed over those
		/// six.
		/// </summary>
		protected static byte[] ConstructData(byte deviceId, byte funcId, ushort address, ushort count)
		{
		    var buffer = new List<byte>
		        {
		            deviceId,
		            funcId
		        };
            buffer.AddRange(BitConverter.GetBytes(address).Reverse());
            buffer.AddRange(BitConverter.GetBytes(count).Reverse());

            return buffer.Concat(BitConverter.GetBytes(Crc.CalcCrc(buffer))).ToArray();
		}

        protected static byte[] ConstructData(byte deviceId, byte funcId)
		{
            return ConstructData(deviceId, funcId, new byte[] { });
		}

		/// <summary>
		/// Builds a frame with any body after the address and function bytes; the CRC covers every
		/// byte before it.
		/// </summary>
		protected static byte[] ConstructData(byte deviceId, byte funcId, byte[] data)
		{
            var buffer = new List<byte>
		        {
		            deviceId,
		            funcId,
		        };
            buffer.AddRange(data);
		    return buffer.Concat(BitConverter.GetBytes(Crc.CalcCrc(buffer))).ToArray();
		}
        /// <summary>
        /// Создание пакета ModBus
        /// </summary>
        /// <param name="deviceId">ИД устройства</param>
        /// <param name="funcId">ИД функции</param>
		/// <param name="address">Регистр</param>
		/// <param name="noOfRegistars">Количество регистров</param>
        /// <param name="data">Данные для записи</param>
		protected static byte[] ConstructData(byte deviceId, byte funcId, ushort address, ushort noOfRegistars, byte[] data)
		{
            // Reuses the address/count frame but keeps only its first six bytes, which drops that
            // CRC. It then appends the data length as one byte, the data and a new CRC over
            // everything. Writing four bytes to two registers from address 0x0010 on device 1
            // gives 01 10 00 10 00 02 04, then the data and the CRC.
            var buffer = new List<byte>(ConstructData(deviceId, funcId, address, noOfRegistars).Take(6))
                {
                    (byte)data.Length
                };
            buffer.AddRange(data);
		    return buffer.Concat(BitConverter.GetBytes(Crc.CalcCrc(buffer))).ToArray();
		}

        private static byte[] ConstructData(byte deviceId, byte funcId, ushort adress, IEnumerable<byte> data)
		{
            var buffer = new List<byte>
		        {
		            deviceId,
		            funcId
		        };
            buffer.AddRange(BitConverter.GetBytes(adress).Reverse());
            buffer.AddRange(data);
            return buffer.ToArray();
		}

		protected byte[] Request(byte[] packet)
		{
            // The event is reset before writing, so a frame completed before this call does not
            // release the wait; an empty array returned below stands for a timeout.
            _responseEvent.Reset();
            _connection.WriteData(new ArraySegment<byte>(packet, 0, packet.Length));
            if (!_responseEvent.WaitOne(ResponseTimeOut)) return new byte[0];

            return _recBuffer.Take(_recSegment.Count).ToArray();
		}

		/// <summary>
		/// Runs BuildPacket, Request and ParseResponse in that order under _sync. An empty reply
		/// maps to the timeout result. A bad checksum still returns the parsed bytes, but with
		/// ErrorIncorrectCheckSum, which each public caller treats as failure.
		/// </summary>
		private byte[] GetResponse(byte[] requestData, out ModBusFuncResult funcResult)
		{
			lock (_sync)
			{
			    funcResult = ModBusFuncResult.Ok;
                var request = BuildPacket(requestData);
                var response = Request(request);
                if (response.Length == 0)
                {
                    funcResult = ModBusFuncResult.ErrorResoponseIsTimedOut;
                    return response.ToArray();
                }

			    bool isCheckSummCorrect;
                var parsedResponse = ParseResponse(response.ToArray(), out isCheckSummCorrect);
                if (!isCheckSummCorrect)
                {
                    funcResult = ModBusFuncResult.ErrorIncorrectCheckSum;
                }
			    return parsedResponse;
			}
		}

		public ModBusFuncResult ReadCoils(ushort startingAdress, ushort noOfPoints, out byte[] coils)
		{
			coils = null;
			if (!_connection.IsConnected)
			{
				return ModBusFuncResult.ErrorNotConnected;
			}

            var data = ConstructData(_targetDeviceId, (byte)ModBusFuncs.FuncReadCoils, startingAdress, noOfPoints);
            ModBusFuncResult funcResult;
            var response = GetResponse(data, out funcResult);
            if (funcResult != ModBusFuncResult.Ok)
		    {
		        return funcResult;
		    }
            var responsePacket = new BytesReceivedPacket(response);
		    // Replies from another device or with another function code, exception replies
		    // included, are reported as ErrorNotExpectedResponse.
		    if (responsePacket.DeviceId != _targetDeviceId || responsePacket.FuncId != (byte) ModBusFuncs.FuncReadCoils)
            {
                return ModBusFuncResult.ErrorNotExpectedResponse;
            }
			coils = responsePacket.Payload;
			return ModBusFuncResult.Ok;
		}

	    public ModBusFuncResult GetConfig(out byte[] registers)
	    {
            registers = null;
            if (!_connection.IsConnected)
            {
                return ModBusFuncResult.ErrorNotConnected;
            }

            // Function code 68 is sent with no body, so the request is only the address, the
            // function byte and the CRC.
            var data = ConstructData(_targetDeviceId, 68);
            ModBusFuncResult funcResult;
            var response = GetResponse(data, out funcResult);
            if (funcResult != ModBusFuncResult.Ok)
            {
                return funcResult;
            }
            var responsePacket = new BytesReceivedPacket(response);
            // Checked before the address and function match, so any exception reply gives
            // ErrorResponse, with the reply's third byte, the exception code, as the only element.
            if (responsePacket.FuncId >= (byte)ModBusFuncs.FuncError)
            {
                registers = new[] { response[2] };
                return ModBusFuncResult.ErrorResponse;
            }

            if (responsePacket.DeviceId != _targetDeviceId || responsePacket.FuncId != 68)
            {
                return ModBusFuncResult.ErrorNotExpectedResponse;
            }
            registers = responsePacket.Payload;
            return ModBusFuncResult.Ok;
	    }

        /// <summary>
        /// Same exchange as GetConfig, using function code 78.
        /// </summary>
        public ModBusFuncResult GetTax(out byte[] registers)
        {
            registers = null;
            if (!_connection.IsConnected)
            {
                return ModBusFuncResult.ErrorNotConnected;
            }

            var data = ConstructData(_targetDeviceId, 78);
            ModBusFuncResult funcResult;
            var response = GetResponse(data, out funcResult);
            if (funcResult != ModBusFuncResult.Ok)
            {
                return funcResult;
            }
            var responsePacket = new BytesReceivedPacket(response);
            if (responsePacket.FuncId >= (byte)ModBusFuncs.FuncError)
            {
                registers = new[] { response[2] };
                return ModBusFuncResult.ErrorResponse;
            }

            if (responsePacket.DeviceId != _targetDeviceId || responsePacket.FuncId != 78)
            {
                return ModBusFuncResult.ErrorNotExpectedResponse;
            }
            registers = responsePacket.Payload;
            return ModBusFuncResult.Ok;
        }

        public ModBusFuncResult SetTax(byte[] config, out byte[] registers)
        {
            registers = null;
            if (!_connection.IsConnected)
            {
                return ModBusFuncResult.ErrorNotConnected;
            }

            // Sends config as the body of function 79.
            var data = ConstructData(_targetDeviceId, 79, config);
            ModBusFuncResult funcResult;
            var response = GetResponse(data, out funcResult);
            if (funcResult != ModBusFuncResult.Ok)
            {
                return funcResult;
            }
            var responsePacket = new BytesReceivedPacket(response);
            // registers is filled before the check below, so it holds the reply payload even when
            // the result is ErrorNotExpectedResponse.
            registers = responsePacket.Payload;
            // Only the address and function bytes are compared; an exception reply carries a
            // different function byte and so fails here.
            if (data[0] != response[0] || data[1] != response[1])
            {
                return ModBusFuncResult.ErrorNotExpectedResponse;
            }
            return ModBusFuncResult.Ok;
        }

        /// <summary>
        /// Same exchange as SetTax, using function code 69.
        /// </summary>
        public ModBusFuncResult SetConfig(byte[] config, out byte[] registers)
	    {
	        registers = null;
            if (!_connection.IsConnected)
            {
                return ModBusFuncResult.ErrorNotConnected;
            }

            var data = ConstructData(_targetDeviceId, 69, config);
            ModBusFuncResult funcResult;
            var response = GetResponse(data, out funcResult);
            if (funcResult != ModBusFuncResult.Ok)
            {
                return funcResult;
            }
            var responsePacket = new BytesReceivedPacket(response);
	        registers = responsePacket.Payload;
            if (data[0] != response[0] || data[1] != response[1])
            {
                return ModBusFuncResult.ErrorNotExpectedResponse;
            }
            return ModBusFuncResult.Ok;
	    }

        public ModBusFuncResult ReadHoldingRegisters(ushort startingAdress, ushort noOfPoints, out byte[] registers)
        {
            registers = null;
            if (!_connection.IsConnected)
            {
                return ModBusFuncResult.ErrorNotConnected;
            }

            var data = ConstructData(_targetDeviceId, (byte)ModBusFuncs.FuncReadHoldingRegisters, startingAdress, noOfPoints);
            ModBusFuncResult funcResult;
            var response = GetResponse(data, out funcResult);
            if (funcResult != ModBusFuncResult.Ok)
            {
                return funcResult;
            }
            var responsePacket = new BytesReceivedPacket(response);
            if (responsePacket.FuncId >= (byte)ModBusFuncs.FuncError)
            {
                registers = new[] { response[2] };
                return ModBusFuncResult.ErrorResponse;
            }

            if (responsePacket.DeviceId != _targetDeviceId || responsePacket.FuncId != (byte)ModBusFuncs.FuncReadHoldingRegisters)
            {
                return ModBusFuncResult.ErrorNotExpectedResponse;
            }
            // Returns the raw payload bytes, two per register with the high byte first, without
            // decoding them into ushort values.
            registers = responsePacket.Payload;
            return ModBusFuncResult.Ok;
        }

        public ModBusFuncResult ReadInputRegisters(ushort startingAdress, ushort noOfPoints,out byte[] registers)
		{
            registers = null;
            if (!_connection.IsConnected)
            {
                return ModBusFuncResult.ErrorNotConnected;
            }

            // The request uses FuncReadRegistersEx (0x19), and the reply must carry the same code;
            // there is no separate exception check, so an exception reply gives
            // ErrorNotExpectedResponse.
            var data = ConstructData(_targetDeviceId, (byte)ModBusFuncs.FuncReadRegistersEx, startingAdress, noOfPoints);
            ModBusFuncResult funcResult;
            var response = GetResponse(data, out funcResult);
            if (funcResult != ModBusFuncResult.Ok)
            {
                return funcResult;
            }
            var responsePacket = new BytesReceivedPacket(response);

            if (responsePacket.DeviceId != _targetDeviceId || responsePacket.FuncId != (byte)ModBusFuncs.FuncReadRegistersEx)
            {
                return ModBusFuncResult.ErrorNotExpectedResponse;
            }
            // Data is returned rather than Payload, so the array starts with the byte-count byte
            // and ends with the reply's trailing CRC bytes.
            registers = responsePacket.Data;
	        return ModBusFuncResult.Ok;
		}

		public ModBusFuncResult WriteSingleRegister(ushort adress, ushort data)
		{
            if (!_connection.IsConnected)
            {
                return ModBusFuncResult.ErrorNotConnected;
            }

            // The value fills the count field, so the frame is address, function, register
            // address, value and CRC.
            var requestData = ConstructData(_targetDeviceId, (byte)ModBusFuncs.FuncWriteSingleRegister, adress, data);
            ModBusFuncResult funcResult;
            var response = GetResponse(requestData, out funcResult);
            if (funcResult != ModBusFuncResult.Ok)
            {
                return funcResult;
            }
            // A successful reply has to echo the request byte for byte, CRC included; an exception
            // reply or any changed byte fails.
            if (!requestData.SequenceEqual(response))
            {
                return ModBusFuncResult.ErrorNotExpectedResponse;
            }
            return ModBusFuncResult.Ok;
		}

		public ModBusFuncResult WriteMultipleRegister(ushort adress, ushort noOfPoints, byte[] data)
		{
            if (!_connection.IsConnected)
            {
                return ModBusFuncResult.ErrorNotConnected;
            }

            // noOfPoints fills the count field, while the byte-count field comes from data.Length.
            var requestData = ConstructData(_targetDeviceId, (byte)ModBusFuncs.FuncWriteMultipleRegister, adress, noOfPoints, data);
            ModBusFuncResult funcResult;
            var response = GetResponse(requestData, out funcResult);
            if (funcResult != ModBusFuncResult.Ok)
            {
                return funcResult;
            }
            // The comparison covers only the first six bytes of the request and of the reply.
            if (!requestData.Take(6).SequenceEqual(response.Take(6)))
            {
                return ModBusFuncResult.ErrorNotExpectedResponse;
            }
            return ModBusFuncResult.Ok;
		}
	}

	/// <summary>
	/// Concrete master with no framing changes: requests go out exactly as ConstructData builds
	/// them, and replies are accepted with the checksum reported correct.
	/// </summary>
	public class SimplyModBus : ModBusMaster
	{
		public SimplyModBus(IPassiveDeviceChannel connection, byte targetDeviceId) : base(connection, targetDeviceId)
		{
		}

		protected override bool PacketFull(object sender, byte[] data)
		{
			return true;
		}
	}
}
