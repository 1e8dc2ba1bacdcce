/*
 * Device that can start, stop and run a method and report readiness.
 */
namespace Welnovel.VirtualChromatograph.Common.Interfaces
{
	public interface ILcPassiveDevice : ILcDevice
	{
		void StartAnalysis();
		
		void StopAnalysis();

		void RunMethod();

		bool IsReady { get; }
	}
}
