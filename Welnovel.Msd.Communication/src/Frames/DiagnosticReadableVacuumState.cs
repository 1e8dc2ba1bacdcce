/*
 * Vacuum status flags in a 16-bit word. The conversations wait on VacOk and check PumpEn and
 * PumpRdy before the pump steps.
 */
namespace Welnovel.Msd.Communication.Frames
{
    using System;

    [Flags]
    public enum DiagnosticReadableVacuumState : ushort
    {
        VacOk = 0x01,
        FpOk = 0x02,
        PumpOk = 0x04,
        PumpEn = 0x08,
        PumpRdy = 0x10,
        PumpOn = 0x20,
        IgVacOk = 0x40,
        IgOn = 0x80,
        /// <summary>
        /// Bits of the frame's sixth byte.
        /// </summary>
        HighPresSensorEnabled = 0x100,
        DlHeaterOvertemp = 0x200,
        DlAutotune = 0x400,
    }
}
