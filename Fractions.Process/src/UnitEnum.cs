/*
 * Lists the units that FractionsSettings.Unit can hold.
 */
using System.ComponentModel;

namespace Fractions
{
    /// <summary>
    /// Display names come from resources through ResourceEnumConverter.
    /// </summary>
    [TypeConverter(typeof(ResourceEnumConverter))]
    public enum UnitEnum
    {
        TimeMinutes,
        Temperature
    }
}
