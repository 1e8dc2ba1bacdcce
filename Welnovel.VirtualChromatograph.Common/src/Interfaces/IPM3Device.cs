/*
 * Remote device with a Params set that accepts commands, saves config and reboots.
 */
using Welnovel.Panel.Common;
using Welnovel.Panel.CommonPM3;

namespace Welnovel.VirtualChromatograph.Common.Interfaces
{
	public interface IPM3Device : ILcRemoteDevice
	{
		Params Params { get; }

		void SendCommand(Command command);

		void SaveConfig();

		void Reboot();
	}
}
