using System.ComponentModel;
using Welnovel.Chromatogram.Model.Helpers;

namespace Welnovel.Chromatogram.Model
{
    [TypeConverter(typeof(ResourceEnumConverter))]
    public enum PeakIdentification
    {
        Usual,
        Reper,
        Undetected,
        Confirmative
    }
}
