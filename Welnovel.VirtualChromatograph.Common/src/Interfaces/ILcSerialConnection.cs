/*
 * Connection over a serial port with a settable port name and baud rate.
 */
namespace Welnovel.VirtualChromatograph.Common.Interfaces
{
	public interface ILcSerialConnection : ILcConnection
	{
		string Port { get; set; }

		SerialBaudRate BaudRate { get; set; }
	}
}
