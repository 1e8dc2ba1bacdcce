/*
 * Two source kinds, whose display text comes through a resource-based enum converter.
 */
using System.ComponentModel;
using Welnovel.AnalogTransmitter.DataProvider.Helpers;

namespace Welnovel.AnalogTransmitter.DataProvider.Chromatogram
{
    [TypeConverter(typeof(ResourceEnumConverter))]
    public enum SourceType
    {
        Component,

        Group
    }
}
