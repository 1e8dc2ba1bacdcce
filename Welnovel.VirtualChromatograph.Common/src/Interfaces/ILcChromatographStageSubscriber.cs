/*
 * Receives an integer chromatograph stage number from a notifying source.
 */
namespace Welnovel.VirtualChromatograph.Common.Interfaces
{
	public interface ILcChromatographStageSubscriber
	{
		void SetStage(int stage);
	}
}
