using System.ComponentModel;
using Welnovel.AnalogTransmitter.Helpers;

namespace Welnovel.AnalogTransmitter
{
    /// <summary>
    /// Order fixes each value, so Unknown0 and Unknown3 keep the numbers of the others.
    /// </summary>
    [TypeConverter(typeof(ResourceEnumConverter))]
    public enum InputAnalogRange
    {
        Unknown0,
        mA420, 
        mA020, 
        Unknown3,
        mA420BurnOut,
        // an input switched off on the module (Moxa1242 reads it as 0)
        Closed
    }

}
