/*
 * Receives stage time changes, expressed in minutes, from a notifier.
 */
namespace Welnovel.VirtualChromatograph.Common.Interfaces
{
	public interface IStageTimeSubscriber
	{
		void StageTmeChanged(double minutes);
	}
}
