namespace Welnovel.Msd.Communication.Scanning
{
    using System.ComponentModel;
    using System.Runtime.InteropServices;
    using Helpers;

    /// <summary>
    /// Represents type of chemical gas reagent.
    /// </summary>
    [ComVisible(true)]
    [TypeConverter(typeof(ResourceEnumConverter))]
    public enum GasReagent
    {
        None = 0,
        Methane,
        Isobutane,
        /// <summary>
        /// Value 3 is skipped, so values are not contiguous.
        /// </summary>
        Co2 = 4,
    }
}
