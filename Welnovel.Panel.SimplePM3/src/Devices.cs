/*
 * Lists device kinds with fixed integer codes from 0 to 6; conversions of these values through the
 * component model go through ResourceEnumConverter.
 */
using System.ComponentModel;
using Welnovel.Panel.SimplePM3.Helpers;

namespace Welnovel.Panel.SimplePM3
{
    [TypeConverter(typeof(ResourceEnumConverter))]
    enum Devices
    {
        ManualValve = 0,
        ExternalDevice = 1,
        FlowMeter = 2,
        GasRegulator = 3,
        Column = 4,
        Valve = 5,
        DG = 6
    }
}
