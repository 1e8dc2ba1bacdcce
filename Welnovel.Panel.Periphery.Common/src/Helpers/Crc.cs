using System;
using System.Collections.Generic;
using System.Linq;

namespace Welnovel.Panel.Common.Helpers
{
    /// <summary>
    /// CRC-16 of the C0 ... C1 frames (FrameProcessor, periphery connections): CRC-16/X-25, reflected
    /// polynomial 0x8408, start 0xFFFF, result inverted, appended low byte first. The periphery probe
    /// C0 01 F1 E1 C1 is the byte 01 with its CRC 0xE1F1.
    /// </summary>
    public static class Crc
    {
        public static ushort CalcCrc(IEnumerable<byte> data)
        {
            ushort crc = 0xFFFF;
            foreach (var b in data)
            {
                crc ^= b;
                for (var bit = 0; bit < 8; bit++)
                    crc = (crc & 1) != 0 ? (ushort)((crc >> 1) ^ 0x8408) : (ushort)(crc >> 1);
            }
            return (ushort)~crc;
        }

        /// <summary>
        /// True when the last two bytes are the CRC of the bytes before them.
        /// </summary>
        public static bool CheckCrc(IList<byte> data)
        {
            if (data.Count < 3)
                return false;
            var crc = CalcCrc(data.Take(data.Count - 2));
            return (byte)crc == data[data.Count - 2] && (byte)(crc >> 8) == data[data.Count - 1];
        }
    }
}
