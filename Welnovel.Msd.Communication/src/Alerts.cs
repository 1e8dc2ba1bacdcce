namespace Welnovel.Msd.Communication
{
    using System;
    using System.ComponentModel;
    using System.Runtime.InteropServices;
    using Helpers;

    /// <summary>
    /// Represents warnings of the instrument.
    /// </summary>
    [ComVisible(true)]
    [TypeConverter(typeof(ResourceEnumConverter))]
    [Flags]
    public enum Alerts
    {
        None = 0,

        /// <summary>
        /// Warnings can combine as flags.
        /// </summary>
        ElectronicsWarming = 0x01,

        GeneratorWarming = 0x02,

        /// <summary>
        /// Represents that multiplier is overheated.
        /// </summary>
        MultiplierOverheating = 0x04,

        /// <summary>
        /// Represents that multiplier is overcurrent.
        /// </summary>
        DynodeOvercurrent = 0x08,
    }
}
