using System;

namespace Welnovel.AnalogTransmitter.DataProvider.Helpers
{
    /// <summary>
    /// One bit of a 32-bit global error word (Bit0 is the least significant).
    /// </summary>
    [Flags]
    public enum Bits : uint
    {
        /// <summary>
        /// Each member is 1 &lt;&lt; n. The uint base lets Bit31 (0x80000000) fit, which exceeds
        /// int.MaxValue. Combine members with |.
        /// </summary>
        Bit0 = 0x00000001,
        Bit1 = 0x00000002,
        Bit2 = 0x00000004,
        Bit3 = 0x00000008,
        Bit4 = 0x00000010,
        Bit5 = 0x00000020,
        Bit6 = 0x00000040,
        Bit7 = 0x00000080,
        Bit8 = 0x00000100,
        Bit9 = 0x00000200,
        Bit10 = 0x00000400,
        Bit11 = 0x00000800,
        Bit12 = 0x00001000,
        Bit13 = 0x00002000,
        Bit14 = 0x00004000,
        Bit15 = 0x00008000,
        Bit16 = 0x00010000,
        Bit17 = 0x00020000,
        Bit18 = 0x00040000,
        Bit19 = 0x00080000,
        Bit20 = 0x00100000,
        Bit21 = 0x00200000,
        Bit22 = 0x00400000,
        Bit23 = 0x00800000,
        Bit24 = 0x01000000,
        Bit25 = 0x02000000,
        Bit26 = 0x04000000,
        Bit27 = 0x08000000,
        Bit28 = 0x10000000,
        Bit29 = 0x20000000,
        Bit30 = 0x40000000,
        Bit31 = 0x80000000,
    }
}
