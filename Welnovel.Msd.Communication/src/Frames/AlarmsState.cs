/*
 * Alarm bits in a 16-bit word. The low bits hold source, line and vacuum alarms, bits 8 to 13 hold
 * temperature alarms, and the top bit is the watchdog.
 */
namespace Welnovel.Msd.Communication.Frames
{
    using System;
    using System.ComponentModel;
    using System.Runtime.InteropServices;
    using Helpers;

    /// <summary>
    /// Represents the alarm state of the instrument, including the watch dog state.
    /// </summary>
    [ComVisible(true)]
    [TypeConverter(typeof(ResourceEnumConverter))]
    [Flags]
    public enum AlarmsState : ushort
    {
        None = 0,
        RfGenAlarm = 0x0001,
        FilAlarm = 0x0002,
        SrcAlarm = 0x0004,
        LineAlarm = 0x0008,
        VacAlarm = 0x0010,
        FpVacAlarm = 0x0020,
        /// <summary>
        /// Bits 6 and 7 and bit 14 are unused, which is why the values jump.
        /// </summary>
        TempTmpContrAlarm = 0x0100,
        TempTmpEngAlarm = 0x0200,
        TempVacContrAlarm = 0x0400,
        TempMsdContrAlarm = 0x0800,
        TempDetRfAlarm = 0x1000,
        TempGenRfAlarm = 0x2000,
        WatchDog = 0x8000
    }
}
