/*
 * Filter kinds whose display text comes through ResourceEnumConverter.
 */
using System.ComponentModel;
using Welnovel.Panel.UI.Helpers;

namespace Welnovel.Panel.UI.Pages
{
    [TypeConverter(typeof(ResourceEnumConverter))]
    public enum AdditionalStateFilterType
    {
        DeviceId,
        StartChannel
    }
}
