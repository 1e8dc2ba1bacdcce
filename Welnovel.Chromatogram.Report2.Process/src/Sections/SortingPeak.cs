using System.ComponentModel;

namespace Welnovel.Chromatogram.Report2
{
    /// <summary>The order of the peaks in the peak tables of the report.</summary>
    [TypeConverter(typeof(Sections.ResourceEnumConverter))]
    public enum SortingPeak
    {
        None,
        Basic,
        Name,
        Detector
    }
}
