/*
 * Turns ModBusError values into the byte kept in a ModBusWcfEventArgs reply's Error field, with
 * one extension method per code, so handlers can write eventArgs.IllegalDataAddress() instead of
 * casting.
 */
using Welnovel.ModBus.Slave.ModBusServiceReference;

namespace Welnovel.ModBus.Slave.Helpers
{
    internal static class ModBusErrorHelper
    {
        /// <summary>
        /// Same byte type as Error, so callers can compare eventArgs.Error with NoError without a
        /// cast.
        /// </summary>
        public const byte NoError = (byte)ModBusError.None;

        /// <summary>
        /// Each helper only sets the error code on the reply. The caller still decides whether to
        /// stop processing.
        /// </summary>
        public static void Illegalfunction(this ModBusWcfEventArgs eventArgs)
        {
            // Plain assignment: a later helper call on the same eventArgs overwrites the code set
            // here, so the last call wins.
            eventArgs.Error = (byte)ModBusError.Illegalfunction;
        }

        public static void IllegalDataAddress(this ModBusWcfEventArgs eventArgs)
        {
            eventArgs.Error = (byte)ModBusError.IllegalDataAddress;
        }

        public static void IllegalDataValue(this ModBusWcfEventArgs eventArgs)
        {
            eventArgs.Error = (byte)ModBusError.IllegalDataValue;
        }

        public static void DeviceFailure(this ModBusWcfEventArgs eventArgs)
        {
            eventArgs.Error = (byte)ModBusError.DeviceFailure;
        }

        public static void Acknowledge(this ModBusWcfEventArgs eventArgs)
        {
            eventArgs.Error = (byte)ModBusError.Acknowledge;
        }

        public static void SlaveDeviceBusy(this ModBusWcfEventArgs eventArgs)
        {
            eventArgs.Error = (byte)ModBusError.SlaveDeviceBusy;
        }

        public static void NegativeAcknowledge(this ModBusWcfEventArgs eventArgs)
        {
            eventArgs.Error = (byte)ModBusError.NegativeAcknowledge;
        }

        public static void MemoryParityError(this ModBusWcfEventArgs eventArgs)
        {
            // Like the other helpers, this neither checks nor clears a code set earlier.
            eventArgs.Error = (byte)ModBusError.MemoryParityError;
        }
    }
}
