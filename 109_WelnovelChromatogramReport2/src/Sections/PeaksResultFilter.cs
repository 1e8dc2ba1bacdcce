using System.ComponentModel;

namespace Welnovel.Chromatogram.Report2.Sections
{
    /// <summary>Which peaks the peak table of the report lists.</summary>
    [TypeConverter(typeof(ResourceEnumConverter))]
    public enum PeaksResultFilter
    {
        All,
        Components,
        ComponentsNotZero,
        Peaks,
        PeaksNotZero
    }

    /// <summary>The order of the peaks in the peak table of the report.</summary>
    [TypeConverter(typeof(ResourceEnumConverter))]
    public enum SortingPeak
    {
        None,
        Basic,
        Name,
        Detector
    }
}
