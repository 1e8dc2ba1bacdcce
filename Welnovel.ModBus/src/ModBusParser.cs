/*
 * Reads the device id and function code from the first two bytes of a Modbus frame whose TCP
 * header, if any, has been removed, and names the protocol's function, diagnostic sub-function and
 * exception codes. ModBus calls Parse once per packet after checking that the frame has at least
 * two bytes. It then dispatches on the returned FunctionCode and may overwrite it with FUNC_ERROR
 * before building its reply.
 */
namespace Welnovel.ModBus
{
    /// <summary>
    /// FunctionCode is settable because ModBus's ErrorResponse overwrites it and the reply head
    /// reads it back; Parse sets only DeviceId and FunctionCode.
    /// </summary>
    public class ModBusParserResult
    {
        public byte DeviceId
        {
            get;
            set;
        }

        public byte FunctionCode
        {
            get;
            set;
        }

        public bool IsCrcValid
        {
            get;
            set;
        }
    }

    public static class ModBusParser
    {
        /// <summary>
        /// Byte offsets in the frame; MODBUS_PREFIX_LENGTH counts these two bytes and is how many
        /// bytes ModBus skips to reach the body.
        /// </summary>
        public const int MB_DEVICE_ID = 0x00;
        public const int MB_FUNCTION_CODE = 0x01;
        public const int MODBUS_PREFIX_LENGTH = 2;

        /// <summary>
        /// Codes 0x01 to 0x06, 0x0F and 0x10 are routed to ModBus events; the other codes listed
        /// here get an illegal-function reply.
        /// </summary>
        public const byte FUNC_READ_COILS = 0x01;
        public const byte FUNC_READ_INPUT_STATUS = 0x02;
        public const byte FUNC_READ_HOLDING_REGISTERS = 0x03;
        public const byte FUNC_READ_INPUT_REGISTERS = 0x04;
        public const byte FUNC_WRITE_SINGLE_COIL = 0x05;
        public const byte FUNC_WRITE_SINGLE_REGISTER = 0x06;
        public const byte FUNC_READ_EXCEPTION_STATUS = 0x07;
        public const byte FUNC_FETCH_COMM_EVENT_CTR = 0x0B;
        public const byte FUNC_FETCH_COMM_EVENT_LOG = 0x0C;
        public const byte FUNC_WRITE_MULTIPLE_COIL = 0x0F;
        public const byte FUNC_WRITE_MULTIPLE_REGISTER = 0x10;
        public const byte FUNC_REPORT_SLAVE_ID = 0x11;
        public const byte FUNC_READ_GENERAL_REFERENCE = 0x14;
        public const byte FUNC_WRITE_GENERAL_REFERENCE = 0x15;
        public const byte FUNC_MASK_WRITE_4X_REGISTER = 0x16;
        public const byte FUNC_READ_WRITE_4X_REGISTERS = 0x17;
        public const byte FUNC_READ_FIFO_QUEUE = 0x18;

        /// <summary>
        /// ErrorResponse puts this in place of the request's function code in every error reply.
        /// </summary>
        public const byte FUNC_ERROR = 0x81;
        /// <summary>
        /// 0x08 has no case in the ModBus dispatch, so its reply holds only device id and function
        /// code.
        /// </summary>
        public const byte FUNC_DIAGNOSTICS = 0x08;

        public const byte SUB_FUNC_RETURN_QUERY_DATA = 0x00;
        public const byte SU_FUNC_RESTART_COMMUNICATION_OPTION = 0x01;
        public const byte SU_FUNC_RETURN_DIAGNOSTIC_REGISTER = 0x02;
        public const byte SU_FUNC_CHANGE_ASCII_INPUT_DELIMITER = 0x03;
        public const byte SU_FUNC_FORCE_LISTEN_ONLY_MODE = 0x04;
        public const byte SU_FUNC_CLEAR_COUNTERS_AND_DIAGNOSTIC_REGISTER = 0x0A;
        public const byte SU_FUNC_RETURN_BUS_MESSAGE_COUNT = 0x0B;
        public const byte SU_FUNC_RETURN_BUS_COMMUNICATION_ERROR_COUNT = 0x0C;
        public const byte SU_FUNC_RETURN_BUS_EXCEPTION_ERROR_COUNT = 0x0D;
        public const byte SU_FUNC_RETURN_SLAVE_MESSAGE_COUNT = 0x0E;
        public const byte SU_FUNC_RETURN_SLAVE_NO_RESPONSE_COUNT = 0x0F;
        public const byte SU_FUNC_RETURN_SLAVE_NAK_COUNT = 0x10;
        public const byte SU_FUNC_RETURN_SLAVE_BUSY_COUNT = 0x11;
        public const byte SU_FUNC_RETURN_BUS_CHARACTER_OVERRUN_COUNT = 0x12;
        public const byte SU_FUNC_RETURN_IOP_OVERRUN_COUNT = 0x13;
        public const byte SU_FUNC_CLEAR_OVERRUN_COUNTER_AND_FLAG = 0x14;

        /// <summary>
        /// ErrorResponse sends one of these as the only body byte; an event handler may set any
        /// nonzero ModBusException, which is sent as it is.
        /// </summary>
        public const byte ERROR_ILLEGAL_FUNCTION = 0x01;
        public const byte ERROR_ILLEGAL_DATA_ADDRESS = 0x02;
        public const byte ERROR_ILLEGAL_DATA_VALUE = 0x03;
        public const byte ERROR_SLAVE_DEVICE_FAILURE = 0x04;
        public const byte ERROR_ACKNOWLEDGE = 0x05;
        public const byte ERROR_SLAVE_DEVICE_BUSY = 0x06;
        public const byte ERROR_NEGATIVE_ACKNOWLEDGE = 0x07;
        public const byte ERROR_MEMORY_PARITY_ERROR = 0x08;

        /// <summary>
        /// Precondition: data holds at least 2 bytes, or indexing throws IndexOutOfRangeException;
        /// ModBus checks this before calling.
        /// </summary>
        public static ModBusParserResult Parse(byte[] data, int dataLength)
        {
            var result = new ModBusParserResult();

            GetDeviceId(data, result);
            GetFunctionCode(data, result);

            return result;
        }

        private static void GetDeviceId(byte[] data, ModBusParserResult result)
        {
            result.DeviceId = data[MB_DEVICE_ID];
        }

        private static void GetFunctionCode(byte[] data, ModBusParserResult result)
        {
            result.FunctionCode = data[MB_FUNCTION_CODE];
        }
    }
}
