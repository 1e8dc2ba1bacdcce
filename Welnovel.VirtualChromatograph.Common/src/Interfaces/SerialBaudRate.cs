/*
 * Serial baud rates whose numeric value equals the rate; BaudNone is zero, and display text comes
 * from ResourceEnumConverter resources.
 */
using System.ComponentModel;
using Welnovel.VirtualChromatograph.Common.Helpers;

namespace Welnovel.VirtualChromatograph.Common.Interfaces
{
	[TypeConverter(typeof(ResourceEnumConverter))]
	public enum SerialBaudRate
	{
		Baud256000 = 256000,
		Baud128000 = 128000,
		Baud115200 = 115200,
		Baud57600 = 57600,
		Baud56000 = 56000,
		Baud38400 = 38400,
		Baud19200 = 19200,
		Baud14400 = 14400,
		Baud9600 = 9600,
		Baud4800 = 4800,
		BaudNone = 0
	}
}
