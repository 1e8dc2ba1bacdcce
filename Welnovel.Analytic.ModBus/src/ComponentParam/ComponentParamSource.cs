/*
 * Picks whether peaks are matched by component name or by group.
 */
using Welnovel.Analytic.ModBus.Helpers;
using System.ComponentModel;
namespace Welnovel.Analytic.ModBus.ModBusParams.ComponentParam
{
    [TypeConverter(typeof(ResourceEnumConverter))]
    public enum ComponentParamSource
    {
        Component,
        Group
    }
}
