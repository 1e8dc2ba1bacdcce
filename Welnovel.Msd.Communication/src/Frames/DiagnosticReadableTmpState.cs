/*
 * Turbo pump status in a 32-bit word. The sixteen flags each take one bit, from bit 0 through bit
 * 15.
 */
namespace Welnovel.Msd.Communication.Frames
{
    using System;

    /// <summary>
    /// Represents the status of turbo molecular pump.
    /// </summary>
    [Flags]
    public enum DiagnosticReadableTmpState : uint
    {
        /// <summary>
        /// No member is zero, so a value of 0 means no flag is set and ToString shows "0".
        /// </summary>
        Fail = 0x00000001,

        StoppedSpeed = 0x00000002,

        NormalSpeed = 0x00000004,

        VentValveClosed = 0x00000008,

        Start = 0x00000010,

        SerialEnable = 0x00000020,

        Standby = 0x00000040,

        HalfFullSpeed = 0x00000080,

        ParallelControlMode = 0x00000100,

        SerialControlMode = 0x00000200,

        InvalidControllerSoftware = 0x00000400,

        ControllerUploadIncomplete = 0x00000800,

        TimerExpired = 0x00001000,

        HardwareTrip = 0x00002000,

        ThermistorError = 0x00004000,

        SerialControlModeInterlock = 0x00008000,
    }
}
