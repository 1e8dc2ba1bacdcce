/*
 * Byte-sized flag set of configuration options, combined bitwise so a single byte can carry
 * several settings at once.
 */
namespace Welnovel.Msd.Communication.Frames
{
    using System;

    [Flags]
    public enum ConfigurationParams : byte
    {
        RodInv = 0x01,
        Fil2 = 0x02,
        IonGauge = 0x04,
        ChemIonization = 0x08,
        DirectInput = 0x10,
        ExtCryoTrapUsed = 0x20,
        /// <summary>
        /// Bit 6 is unused.
        /// </summary>
        ElectrometerDv = 0x80,
    }
}
