/*
 * Converts a double to a signed or unsigned integer of 8, 16 or 32 bits, with one method per type
 * that rounds first and then bounds the value by that type's MinValue and MaxValue before the
 * cast.
 */
using System;

namespace Welnovel.Msd.Communication.Helpers
{
    /// <summary>
    /// Rounds, then clamps to the target range so the cast cannot wrap; for example 300.4 gives 255
    /// as a byte.
    /// </summary>
    public static class IntConverter
    {
        public static sbyte ToInt8(double value)
        {
            // Math.Round with no mode rounds halves to even, so 2.5 gives 2 and 3.5 gives 4.
            return (sbyte)Math.Round(value).ToRange(sbyte.MinValue, sbyte.MaxValue);
        }

        public static byte ToUInt8(double value)
        {
            return (byte)Math.Round(value).ToRange(byte.MinValue, byte.MaxValue);
        }

        /// <summary>
        /// Because of the this modifier, only this method can also be called as value.ToInt16().
        /// </summary>
        public static short ToInt16(this double value)
        {
            return (short)Math.Round(value).ToRange(short.MinValue, short.MaxValue);
        }

        public static ushort ToUInt16(double value)
        {
            return (ushort)Math.Round(value).ToRange(ushort.MinValue, ushort.MaxValue);
        }

        public static int ToInt32(double value)
        {
            return (int)Math.Round(value).ToRange(int.MinValue, int.MaxValue);
        }

        public static uint ToUInt32(double value)
        {
            return (uint)Math.Round(value).ToRange(uint.MinValue, uint.MaxValue);
        }
    }
}
