/*
 * Purge contract with separate calls to begin and end purging.
 */
namespace Welnovel.VirtualChromatograph.Common.Interfaces
{
	public interface ILcPurgeSupport
	{
		void Purge();
		void StopPurge();
	}
}
