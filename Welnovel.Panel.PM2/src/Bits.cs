/*
 * Flags for bit positions 0 to 15 of a 16-bit word. Each member equals 1 shifted left by its
 * index; for example, B10 = 1 << 10 = 0x400.
 */
using System;

namespace Welnovel.Panel.PM2
{
    [Flags]
    public enum Bits
    {
        B0 = 0x1,
        B1 = 0x2,
        B2 = 0x4,
        B3 = 0x8,
        B4 = 0x10,
        B5 = 0x20,
        B6 = 0x40,
        B7 = 0x80,
        B8 = 0x100,
        B9 = 0x200,
        B10 = 0x400,
        B11 = 0x800,
        B12 = 0x1000,
        B13 = 0x2000,
        B14 = 0x4000,
        B15 = 0x8000
    }
}
