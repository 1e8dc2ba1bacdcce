using System.ComponentModel;

namespace Welnovel.Chromatogram.SmartReport.Process.Primitives
{
    /// <summary>
    /// Defines the report mode.
    /// </summary>
    [TypeConverter(typeof(Helpers.ResourceEnumConverter))]
    public enum SmartReportMode
    {
        /// <summary>
        /// Preview mode.
        /// </summary>
        Preview,

        /// <summary>
        /// Design mode.
        /// </summary>
        Design,

        /// <summary>
        /// Print mode.
        /// </summary>
        Print,

        /// <summary>
        /// Saving mode.
        /// </summary>
        Save
    }
}
