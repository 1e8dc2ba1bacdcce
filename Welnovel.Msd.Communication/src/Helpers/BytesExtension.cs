/*
 * Treats a byte list as an array of bits, lowest bit first. Bit index i lives in byte i/8 at bit
 * position i%8. AsBitEnumerable yields every bit in that order, Count*8 bits in total.
 */
using System;
using System.Collections.Generic;

namespace Welnovel.Msd.Communication.Helpers
{
    public static class BytesExtension
    {
        internal const Int32 BitsPerByte = 8;

        private static Int32 GetByteIndex(Int32 index)
        {
            return index / BitsPerByte;
        }

        private static Int32 GetByteMask(Int32 index)
        {
            // Index 10 gives byte 1 and mask 1<<2 = 4.
            return 1 << (index % BitsPerByte);
        }

        public static Boolean GetBitItem(this IList<Byte> bytes, Int32 index)
        {
            return (bytes[GetByteIndex(index)] & GetByteMask(index)) != 0;
        }

        public static void SetBitItem(this IList<Byte> bytes, Int32 index, Boolean value)
        {
            if (value)
            {
                bytes[GetByteIndex(index)] |= (Byte)GetByteMask(index);
            }
            else
            {
                // ANDing with the inverted mask clears one bit and leaves the other seven bits of
                // the byte as they were.
                bytes[GetByteIndex(index)] &= (Byte)~GetByteMask(index);
            }
        }

        public static Int32 GetBitCount(this IList<Byte> bytes)
        {
            return bytes.Count * BitsPerByte;
        }

        public static IEnumerable<Boolean> AsBitEnumerable(this IList<Byte> bytes)
        {
            var c = bytes.GetBitCount();
            for (var i = 0; i < c; i++)
            {
                yield return bytes.GetBitItem(i);
            }
        }
    }
}
