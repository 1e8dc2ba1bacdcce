/*
 * Passive device reached through a connection and identified by a serial.
 */
namespace Welnovel.VirtualChromatograph.Common.Interfaces
{
	public interface ILcRemoteDevice : ILcPassiveDevice
	{
		ILcConnection Connection { get; }

		string Serial { get; }
	}
}
