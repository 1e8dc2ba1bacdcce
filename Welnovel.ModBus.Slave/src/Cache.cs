/*
 * Serves Modbus register requests that arrive through IModBusServiceCallback, using two fixed byte
 * buffers: one for input registers and one for holding registers, each wrapped by a MemoryStream.
 * For reads, it checks the range, lets the matching RegistersSet refresh the buffer through its
 * stream, and then copies the requested bytes into the event's Data. For writes, it checks the
 * range and the data, copies the incoming bytes into the holding buffer, and then lets the holding
 * RegistersSet pick them up through the stream. Each outcome is reported by setting Error on the
 * event passed by reference, and the coil functions are handed to
 * ModBusErrorHelper.Illegalfunction.
 */
namespace Welnovel.ModBus.Slave
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using Welnovel.Converter.Logger;
    using Welnovel.ModBus.Slave.Helpers;
    using ModBusServiceReference;

    public class Cache : ModBusNotifyPropertyChanged, IModBusServiceCallback
    {
        private readonly Stream _inputStream;
        /// <summary>
        /// Two bytes per register for every 16-bit address, 131070 bytes in all, so register N
        /// occupies bytes 2N and 2N+1; the holding stream writes into this same array.
        /// </summary>
        private readonly byte[] _inputData = new byte[ushort.MaxValue * 2];

        private readonly Stream _holdingStream;
        private readonly byte[] _holdingData = new byte[ushort.MaxValue * 2];

        private readonly RegistersSet _inputRegisters = new RegistersSet();

        private readonly RegistersSet _holdingRegisters = new RegistersSet();

        /// <summary>
        /// Standard Modbus exception codes: 0x02 is illegal data address and 0x03 is illegal data
        /// value.
        /// </summary>
        private const byte IllegalDataAddress = 0x02;

        private const byte IllegalDataValue = 0x03;

        public Cache()
        {
            // A MemoryStream built over an existing array uses that array as its storage and
            // cannot grow, so anything a RegistersSet writes through the stream lands directly in
            // the buffer that Array.Copy later reads.
            _inputStream = new MemoryStream(_inputData);
            _holdingStream = new MemoryStream(_holdingData);
        }

        public RegistersSet HoldingRegisters => _holdingRegisters;

        public RegistersSet InputRegisters => _inputRegisters;

        /// <summary>
        /// Builds a new array on each access, with input registers first and then holding
        /// registers.
        /// </summary>
        public System.Collections.Generic.ICollection<ModBusParam> AllRegisters => InputRegisters.Concat(HoldingRegisters).ToArray();

        private void LogEntry(MethodBase method, ModBusWcfEventArgs e)
        {
            // Only the last dot-separated part of the method name is kept, with "Registers"
            // removed, so ReadHoldingRegisters is logged as ReadHolding.
            EventsLogger.Debug(
                this,
                string.Format(
                    "{0}, Addr={1}, Quantity={2} Data=[{3}]",
                    method.Name.Split('.').Last().Replace("Registers", string.Empty),
                    e.Address,
                    e.Quantity,
                    GetDataBytes(e)));
        }

        private string GetDataBytes(ModBusWcfEventArgs e)
        {
            // Example: Data {0x01, 0xAB} gives "01 AB", and null Data gives an empty string.
            return e.Data == null ? string.Empty : string.Join(" ", e.Data.Select(b => b.ToString("X2")));
        }

        private static bool IsWithin(long address, long quantity, byte[] buffer)
        {
            // Converts the register range to bytes and compares it with the buffer size. For
            // example, address 65530 with quantity 10 needs bytes up to 131080, which exceeds
            // 131070, so the check fails; quantity 0 at any address up to 65535 passes.
            return address >= 0 && quantity >= 0 && (address + quantity) * 2 <= buffer.Length;
        }

        void IModBusServiceCallback.ReadHoldingRegisters(ref ModBusWcfEventArgs e)
        {
            if (!IsWithin(e.Address, e.Quantity, _holdingData))
            {
                e.Error = IllegalDataAddress;
                e.Data = new byte[0];
                LogEntry(MethodBase.GetCurrentMethod(), e);
                return;
            }

            // Read has to run before the copy, because it zeroes the requested range and then lets
            // the parameters in range write their current values into the buffer through the
            // stream.
            e.Error = _holdingRegisters.Read(e.Address, e.Quantity, _holdingStream);
            e.Data = new byte[e.Quantity * 2];
            Array.Copy(_holdingData, e.Address * 2, e.Data, 0, e.Quantity * 2);
            LogEntry(MethodBase.GetCurrentMethod(), e);
        }

        void IModBusServiceCallback.ReadInputRegisters(ref ModBusWcfEventArgs e)
        {
            if (!IsWithin(e.Address, e.Quantity, _inputData))
            {
                e.Error = IllegalDataAddress;
                e.Data = new byte[0];
                LogEntry(MethodBase.GetCurrentMethod(), e);
                return;
            }

            e.Error = _inputRegisters.Read(e.Address, e.Quantity, _inputStream);
            e.Data = new byte[e.Quantity * 2];
            Array.Copy(_inputData, e.Address * 2, e.Data, 0, e.Quantity * 2);
            LogEntry(MethodBase.GetCurrentMethod(), e);
        }

        void IModBusServiceCallback.WriteSingleRegister(ref ModBusWcfEventArgs e)
        {
            // Write handlers log on entry, before validation, whereas read handlers log after Data
            // is filled, so read logs show the bytes returned.
            LogEntry(MethodBase.GetCurrentMethod(), e);
            if (!IsWithin(e.Address, 1, _holdingData))
            {
                e.Error = IllegalDataAddress;
                return;
            }

            // A single register takes two data bytes; any bytes beyond the first two are not used.
            if (e.Data == null || e.Data.Length < 2)
            {
                e.Error = IllegalDataValue;
                return;
            }

            // The incoming bytes go into the buffer first because Write makes the parameters take
            // their new values from the stream.
            Array.Copy(e.Data, 0, _holdingData, e.Address * 2, 2);
            e.Error = _holdingRegisters.Write(e.Address, e.Quantity, _holdingStream);
        }

        void IModBusServiceCallback.WriteMultipleRegisters(ref ModBusWcfEventArgs e)
        {
            LogEntry(MethodBase.GetCurrentMethod(), e);
            if (!IsWithin(e.Address, e.Quantity, _holdingData))
            {
                e.Error = IllegalDataAddress;
                return;
            }

            // Example: quantity 3 needs at least 6 data bytes.
            if (e.Data == null || e.Data.Length < e.Quantity * 2)
            {
                e.Error = IllegalDataValue;
                return;
            }

            Array.Copy(e.Data, 0, _holdingData, e.Address * 2, e.Quantity * 2);
            e.Error = _holdingRegisters.Write(e.Address, e.Quantity, _holdingStream);
        }

        /// <summary>
        /// Only register functions are served here; each coil request is passed to
        /// ModBusErrorHelper.Illegalfunction.
        /// </summary>
        void IModBusServiceCallback.WriteMultipleCoils(ref ModBusWcfEventArgs e) => ModBusErrorHelper.Illegalfunction(e);

        void IModBusServiceCallback.WriteSingleCoil(ref ModBusWcfEventArgs e) => ModBusErrorHelper.Illegalfunction(e);

        void IModBusServiceCallback.ReadCoils(ref ModBusWcfEventArgs e) => ModBusErrorHelper.Illegalfunction(e);

        void IModBusServiceCallback.ReadInputStatus(ref ModBusWcfEventArgs e) => ModBusErrorHelper.Illegalfunction(e);
    }
}
