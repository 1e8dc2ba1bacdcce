namespace Welnovel.Msd.Communication.Frames
{
    using System;

    /// <summary>
    /// Bit values of the read and write parameters of digital I/Os.
    /// </summary>
    [Flags]
    public enum DigitalState : ushort
    {
        None = 0,
        /// <summary>
        /// Bit 7 has no name here.
        /// </summary>
        FilOk = 0x0001,
        FilReg = 0x0002,
        FilOn = 0x0004,
        FilSel = 0x0008,
        RemStart = 0x0010,
        MsReadyOut = 0x0020,
        LvTurboPumpSeparated = 0x0040,
        CiPsPresent = 0x0100,
        MultEn = 0x0200,
        /// <summary>
        /// DynPol toggles dynode polarity; initialization checks it against CiPsPresent.
        /// </summary>
        DynPol = 0x0400,
        DynOn = 0x0800,
        SwrFail = 0x1000,
        RodXchg = 0x2000,
        OpenLoop = 0x4000,
        RfPwrEn = 0x8000,
    }
}
