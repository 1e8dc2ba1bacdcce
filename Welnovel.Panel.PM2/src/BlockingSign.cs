/*
 * Byte-wide bit flags. The low four bits have names, and the high four are reserved.
 */
using System;

namespace Welnovel.Panel.PM2
{
    [Flags]
    public enum BlockingSign
    {
        IsCheckupMode = 1,
        OvenAndTd1Control = 2,
        OvenAndTd2Control = 4,
        StartLastMethod = 8,
        Reserved1 = 0x10,
        Reserved2 = 0x20,
        Reserved3 = 0x40,
        Reserved4 = 0x80,
    }
}
