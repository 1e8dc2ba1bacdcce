/*
 * One byte of vacuum configuration bits, all eight of them named. The conversations test
 * TurboPresent, SoftStart and VacLkPresent.
 */
namespace Welnovel.Msd.Communication.Frames
{
    using System;

    [Flags]
    public enum DiagnosticReadableVacuumConfig : byte
    {
        TurboPresent = 0x01,
        IgPresent = 0x02,
        VacLkPresent = 0x04,
        CiPresent = 0x08,
        SoftStart = 0x10,
        ProgReq = 0x20,
        DefaultReq = 0x40,
        StoppedSpeed = 0x80,
    }
}
