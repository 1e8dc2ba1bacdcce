/*
 * Byte-wide presence flags, one bit per optional component. Several bits can be set together, so
 * test them with HasFlag or a bitwise AND.
 */
#region Using Directives

using System;

#endregion

namespace Welnovel.Panel.PM2
{
    [Flags]
    public enum ConfigSign
    {
        IsInlet2Present = 0x1,
        IsDetector2Present = 0x2,
        IsReserveMemoryPresent = 0x4,
        IsSwitchValve1Present = 0x8,
        IsSwitchValve2Present = 0x10,
        IsSwitchValve3Present = 0x20,
        IsSwitchValve4Present = 0x40,
        IsMsdPresent = 0x80,
    }
}
