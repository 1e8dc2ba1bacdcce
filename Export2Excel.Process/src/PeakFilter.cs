/*
 * Lists the peak filter choices; the attribute routes their text conversion through
 * ResourceEnumConverter.
 */
using System.ComponentModel;

namespace Export2Excel
{
    [TypeConverter(typeof(ResourceEnumConverter))]
    public enum PeakFilter
    {
        All, 
        Permanent, 
        PermanentConcNotZero,
        AllPeaks,
        PeaksConcNotZero
    }
}
