using System.ComponentModel;

namespace Welnovel.Chromatogram.SmartReport.Process.Primitives
{
    /// <summary>
    /// Specifies the page orientation.
    /// </summary>
    [TypeConverter(typeof(Helpers.ResourceEnumConverter))]
    public enum SmartPageOrientation
    {
        /// <summary>
        /// Sets the portrait orientation.
        /// </summary>
        Portrait,

        /// <summary>
        /// Sets the landscape orientation.
        /// </summary>
        Landscape
    }
}
