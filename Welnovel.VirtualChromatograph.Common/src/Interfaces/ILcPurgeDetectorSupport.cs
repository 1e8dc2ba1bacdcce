/*
 * Detector-side purge contract with separate start and stop calls.
 */
namespace Welnovel.VirtualChromatograph.Common.Interfaces
{
	public interface ILcPurgeDetectorSupport
	{
		void Purge();
		void StopPurge();
	}
}
