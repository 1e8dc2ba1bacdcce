/*
 * Extension methods on ModBusMaster that read and write holding registers as strings, 16-bit and
 * 32-bit integers and floats. Each read makes one ReadHoldingRegisters call and decodes its raw
 * payload, where each register is big-endian. On failure a read returns a fallback value (the
 * result name, 0 or NaN) instead of the ModBusFuncResult. The UInt32 read and write pair both keep
 * the low word at the lower address. ReadHoldingFloat instead treats the first register as the
 * high word.
 */
using System;
using System.Linq;
using System.Text;
using Welnovel.VirtualChromatograph.Welratra.ModBus;

namespace Welnovel.VirtualChromatograph.Welratra.Helpers
{
    public static class ModBusHelper
    {
        public static string ReadHoldingString(this ModBusMaster mb, ushort adress, ushort count, string defaultresult = null)
        {
            byte[] read;
            var res = mb.ReadHoldingRegisters(adress, count, out read);

            // defaultresult is used only when it is non-empty; otherwise the caller gets the enum
            // name, such as "ErrorNotConnected". On success the payload bytes are decoded as
            // ASCII, two characters per register.
            return (res != ModBusFuncResult.Ok)
                ? (string.IsNullOrEmpty(defaultresult) ? res.ToString() : defaultresult)
                : read.GetString();
        }

        public static ushort ReadHoldingRegister(this ModBusMaster mb, ushort adress)
        {
            byte[] read;
            // A failed read yields 0, which cannot be told apart from a register that holds 0. The
            // reversal turns the big-endian register into the byte order BitConverter expects on a
            // little-endian host.
            var res = mb.ReadHoldingRegisters(adress, 1, out read) != ModBusFuncResult.Ok
                ? 0
                : BitConverter.ToUInt16(read.Reverse().ToArray(), 0);

            return (ushort)res;
        }

        public static float ReadHoldingFloat(this ModBusMaster mb, ushort adress)
        {
            byte[] read;
            if (mb.ReadHoldingRegisters(adress, 2, out read) != ModBusFuncResult.Ok)
                return float.NaN;
            // Reversing all four bytes reads them as one big-endian 32-bit word. For example,
            // payload {3F,80,00,00} gives 1.0f.
            return BitConverter.ToSingle(read.Reverse().ToArray(), 0);
        }

        public static uint ReadHoldingUInt32(this ModBusMaster mb, ushort adress)
        {
            byte[] data;
            if (mb.ReadHoldingRegisters(adress, 2, out data) != ModBusFuncResult.Ok)
                return 0;
            // The second register becomes the high word. Payload {00,01,00,02} is reordered to
            // {00,02,00,01} and shifted in to 0x00020001 = 131073.
            var bytes = new byte[] { data[2], data[3], data[0], data[1] };
            uint value = 0;
            foreach (var nextByte in bytes)
            {
                value <<= 8;
                value += nextByte;
            }
            return value;
        }

        public static ModBusFuncResult WriteHoldingUInt32(this ModBusMaster mb, ushort adress, uint value)
        {
            var bytes = new byte[4];
            for (var i = 0; i < 4; i++)
            {
                // This builds a little-endian byte array. For 0x12345678 it holds {78,56,34,12}.
                bytes[i] = (byte)((value >> (i * 8)) & 0xFF);
            }

            // Reordered to {56,78,12,34}: the register at adress gets 0x5678 and the next one gets
            // 0x1234, which ReadHoldingUInt32 decodes back to the same value.
            var reverse = new byte[] { bytes[1], bytes[0], bytes[3], bytes[2] };
            return mb.WriteMultipleRegister(adress, 2, reverse);
        }

        public static ModBusFuncResult WriteHoldingUshort(this ModBusMaster mb, ushort address, ushort value)
        {
            return mb.WriteSingleRegister(address, value);
        }

        public static ModBusFuncResult WriteHoldingFloat16(this ModBusMaster mb, ushort address, float value, float coeff = 1.0f)
        {
            // The cast truncates the fraction, so 2.57 with coeff 10 gives 25, not 26.
            var data = (ushort)(value * coeff);
            return mb.WriteHoldingUshort(address, data);
        }
    }
}
