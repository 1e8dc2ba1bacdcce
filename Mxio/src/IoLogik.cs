/*
 * Holds fixed settings for an ioLogik device used through the MXIO library, plus a helper that
 * reports a nonzero MXIO return code on the console. CheckErr takes the return value of a library
 * call and a name used only in the message; zero passes silently. For a time-out or handle error
 * it also shuts the library down, waits for console input and ends the process, so those two codes
 * never return to the caller.
 */
using System;
using MOXA_CSharp_MXIO;

namespace Mxio
{
    public class IoLogik
    {
        #region constants

        public const ushort Port = 502;

        public const ushort DoSafeModeValueOff = 0;
        public const ushort DoSafeModeValueOn = 1;
        public const ushort DoSafeModeValueHoldLast = 2;

        public const ushort DiDirectionDiMode = 0;
        public const ushort DiDirectionCountMode = 1;

        public const ushort DoDirectionDoMode = 0;
        public const ushort DoDirectionPulseMode = 1;

        public const ushort TriggerTypeLo2Hi = 0;
        public const ushort TriggerTypeHi2Lo = 1;
        public const ushort TriggerTypeBoth = 2;

        public const int IpIndex = 0;
        public const int MacIndex = 4;
        #endregion

        /// <summary>
        /// Returns at once for zero. Any other value is printed with its name, and apart from 2001
        /// and 4002 the method then returns normally. No exception is thrown and nothing signals
        /// failure back, so a caller that must react to an error has to test iRet itself.
        /// </summary>
        public static void CheckErr(int iRet, string szFunctionName)
        {
            if (iRet != 0)
            {
                var szMsg = "";

                // Case order has no effect on matching, so 2007 placed after 4009 still matches.
                // For example, 2005 yields EIO_SOCKET_DISCONNECT and the method returns after
                // printing.
                switch (iRet)
                {
                    case 1001:
                        szMsg = "ILLEGAL_FUNCTION";
                        break;
                    case 1002:
                        szMsg = "ILLEGAL_DATA_ADDRESS";
                        break;
                    case 1003:
                        szMsg = "ILLEGAL_DATA_VALUE";
                        break;
                    case 1004:
                        szMsg = "SLAVE_DEVICE_FAILURE";
                        break;
                    case 1006:
                        szMsg = "SLAVE_DEVICE_BUSY";
                        break;
                    case 2001:
                        szMsg = "EIO_TIME_OUT";
                        break;
                    case 2002:
                        szMsg = "EIO_INIT_SOCKETS_FAIL";
                        break;
                    case 2003:
                        szMsg = "EIO_CREATING_SOCKET_ERROR";
                        break;
                    case 2004:
                        szMsg = "EIO_RESPONSE_BAD";
                        break;
                    case 2005:
                        szMsg = "EIO_SOCKET_DISCONNECT";
                        break;
                    case 2006:
                        szMsg = "PROTOCOL_TYPE_ERROR";
                        break;
                    case 3001:
                        szMsg = "SIO_OPEN_FAIL";
                        break;
                    case 3002:
                        szMsg = "SIO_TIME_OUT";
                        break;
                    case 3003:
                        szMsg = "SIO_CLOSE_FAIL";
                        break;
                    case 3004:
                        szMsg = "SIO_PURGE_COMM_FAIL";
                        break;
                    case 3005:
                        szMsg = "SIO_FLUSH_FILE_BUFFERS_FAIL";
                        break;
                    case 3006:
                        szMsg = "SIO_GET_COMM_STATE_FAIL";
                        break;
                    case 3007:
                        szMsg = "SIO_SET_COMM_STATE_FAIL";
                        break;
                    case 3008:
                        szMsg = "SIO_SETUP_COMM_FAIL";
                        break;
                    case 3009:
                        szMsg = "SIO_SET_COMM_TIME_OUT_FAIL";
                        break;
                    case 3010:
                        szMsg = "SIO_CLEAR_COMM_FAIL";
                        break;
                    case 3011:
                        szMsg = "SIO_RESPONSE_BAD";
                        break;
                    case 3012:
                        szMsg = "SIO_TRANSMISSION_MODE_ERROR";
                        break;
                    case 4001:
                        szMsg = "PRODUCT_NOT_SUPPORT";
                        break;
                    case 4002:
                        szMsg = "HANDLE_ERROR";
                        break;
                    case 4003:
                        szMsg = "SLOT_OUT_OF_RANGE";
                        break;
                    case 4004:
                        szMsg = "CHANNEL_OUT_OF_RANGE";
                        break;
                    case 4005:
                        szMsg = "COIL_TYPE_ERROR";
                        break;
                    case 4006:
                        szMsg = "REGISTER_TYPE_ERROR";
                        break;
                    case 4007:
                        szMsg = "FUNCTION_NOT_SUPPORT";
                        break;
                    case 4008:
                        szMsg = "OUTPUT_VALUE_OUT_OF_RANGE";
                        break;
                    case 4009:
                        szMsg = "INPUT_VALUE_OUT_OF_RANGE";
                        break;
                    case 2007:
                        szMsg = "EIO_PASSWORD_INCORRECT";
                        break;
                    case 4010:
                        szMsg = "SLOT_NOT_EXIST";
                        break;
                    case 4011:
                        szMsg = "FIRMWARE_NOT_SUPPORT";
                        break;
                    // Any code not listed, such as 1005 or a negative value, still gets a message,
                    // with this text in place of a name.
                    default:
                        szMsg = "UNKNOWN ERROR CODE";
                        break;
                }

                // Output goes to standard output rather than to an exception or log. The trailing
                // \n adds a blank line after the newline that WriteLine already writes.
                System.Console.WriteLine("Function \"{0}\" execution Fail. Error Message : {1}\n", szFunctionName, szMsg);

                // Shutdown mxio library on time-out or mxio handle error
                if ((iRet == 2001) ||
                   (iRet == 4002))
                {
                    // Releases the library before the process ends. This runs only for the two
                    // codes above, so after any other error the library stays initialized.
                    MXIO_CS.MXEIO_Exit();
                    System.Console.WriteLine("Press any key to close application\r\n");
                    // ReadLine returns only after a whole line is entered or input ends, so the
                    // process stays open until then.
                    System.Console.ReadLine();
                    // Ends the whole process with exit code 1, so control never comes back to the
                    // caller of CheckErr.
                    Environment.Exit(1);
                }
            }
        }
    }
}
