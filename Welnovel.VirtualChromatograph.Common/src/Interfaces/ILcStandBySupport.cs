/*
 * Devices that can be put into standby or stopped implement this.
 */
namespace Welnovel.VirtualChromatograph.Common.Interfaces
{
	public interface ILcStandBySupport
	{
		void StandBy();
		void Stop();
	}
}
