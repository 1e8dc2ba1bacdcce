/*
 * Byte-wide flags. Each valve has separate closed and opened bits, so both, either or neither may
 * be set.
 */
#region Using Directives

using System;

#endregion

namespace Welnovel.Panel.PM2
{
    [Flags]
    public enum ConfigSign2
    {
        KeySoundOn = 0x1,
        ReadySoundOn = 0x2,
        Valve1Closed = 0x4,
        Valve1Opened = 0x8,
        Valve2Closed = 0x10,
        Valve2Opened = 0x20,
        Valve3Closed = 0x40,
        Valve3Opened = 0x80,
    }
}
