using System.ComponentModel;
using Welnovel.Converter.CommonTypes.Utils;

namespace Welnovel.Converter.CommonTypes
{
    /// <summary>
    /// Purpose of a run; the passport keeps it as the number, the screens show the "Purposes_*"
    /// resource text.
    /// </summary>
    [TypeConverter(typeof(EnumValueConverter))]
    public enum Purposes
    {
        Analysis,
        Calibration,
        Test,
        BaseLine,
        ReferenceMixture
    }
}
