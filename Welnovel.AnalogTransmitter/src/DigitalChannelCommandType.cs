/*
 * Commands a digital channel can hold, shown through ResourceEnumConverter.
 */
using System.ComponentModel;
using Welnovel.AnalogTransmitter.Helpers;

namespace Welnovel.AnalogTransmitter
{
    [TypeConverter(typeof(ResourceEnumConverter))]
    public enum DigitalChannelCommandType
    {
        ResetOutput,
        None
    }
}
