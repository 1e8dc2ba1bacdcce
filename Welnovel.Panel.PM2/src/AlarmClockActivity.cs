/*
 * Bit flags for three alarm clocks; members combine with bitwise OR.
 */
#region Using Directives

using System;

#endregion

namespace Welnovel.Panel.PM2
{
    [Flags]
    public enum AlarmClockActivity
    {
        AlarmClock1 = 0x1,
        AlarmClock2 = 0x2,
        AlarmClock3 = 0x4,
    }
}
