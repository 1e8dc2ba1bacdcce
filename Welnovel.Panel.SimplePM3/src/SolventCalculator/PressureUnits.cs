/*
 * Pressure units with fixed codes from 0 to 4; component-model conversions go through
 * ResourceEnumConverter.
 */
using System.ComponentModel;
using Welnovel.Panel.SimplePM3.Helpers;

namespace Welnovel.Panel.SimplePM3.SolventCalculator
{
    [TypeConverter(typeof(ResourceEnumConverter))]
    public enum PressureUnits
    {
        KPa = 0,
        Psi = 1,
        Bar = 2,
        mBar = 3,
        Pa = 4
    }
}
