/*
 * Analog channel signal ranges, shown through the ResourceEnumConverter type converter.
 */
using System.ComponentModel;
using Welnovel.AnalogTransmitter.Helpers;
namespace Welnovel.AnalogTransmitter
{
    [TypeConverter(typeof(ResourceEnumConverter))]
    public enum ChannelRange
	{
		V0_10, 
        mA4_20, 
        mA0_20
	}
}
