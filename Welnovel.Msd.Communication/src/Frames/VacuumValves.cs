/*
 * Byte-sized flag set of valve and gauge bits; V3 aliases VacLk, so both names set bit 0x04.
 */
namespace Welnovel.Msd.Communication.Frames
{
    using System;

    [Flags]
    public enum VacuumValves : byte
    {
        /// <summary>
        /// Bit 6 is unused.
        /// </summary>
        CalGas1 = 0x01,
        CalGas2 = 0x02,
        VacLk = 0x04,
        V3 = VacLk,
        CiGas1 = 0x08,
        CiGas2 = 0x10,
        CiValve = 0x20,
        IgEn = 0x80,
    }
}
