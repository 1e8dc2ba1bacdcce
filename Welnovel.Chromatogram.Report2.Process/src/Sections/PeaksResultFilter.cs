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
}
