/*
 * Error codes shown to users through ResourceEnumConverter. None is 0, which is also the default
 * value.
 */
using System.ComponentModel;
using Welnovel.Panel.PM2.Helpers;

namespace Welnovel.Panel.PM2
{
    [TypeConverter(typeof(ResourceEnumConverter))]
    public enum AsError
    {
        None,
        NoPositionSensor,
        SiringeError,
        NoUpCarretPositionSensor,
        NoMiddleCarretPositionSensor,
        NoLowCarretPositionSensor,
        InletBlocking,
    }
}
