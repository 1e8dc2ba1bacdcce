/*
 * Receives an analysis time value, as a double, from a notifying source.
 */
namespace Welnovel.VirtualChromatograph.Common.Interfaces
{
	public interface ILcAnalysisTimeSubscriber
	{
		void SetAnalysisTime(double value);
	}
}
