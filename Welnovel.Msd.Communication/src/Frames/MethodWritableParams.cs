namespace Welnovel.Msd.Communication.Frames
{
    using System;

    /// <summary>
    /// Bit values of the read and write parameters of methodic.
    /// </summary>
    [Flags]
    public enum MethodWritableParams : ushort
    {
        /// <summary>
        /// Bits 1 and 2 are unused; both CalGas flags follow CalibrationGas.
        /// </summary>
        WaitGcStart = 0x0001,
        FastSim = 0x0008,
        CalGasLowFlow = 0x0010,
        CalGasHighFlow = 0x0020,
        CiGas1 = 0x0040,
        CiGas2 = 0x0080,
    }
}
