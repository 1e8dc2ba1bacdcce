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
        /// <summary>
        /// Bits 5 and 6 are unused.
        /// </summary>
        ElectrometerDv = 0x80,
    }
}
