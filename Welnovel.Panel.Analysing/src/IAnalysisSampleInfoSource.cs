/*
 * Declares a lookup that returns the sample info for a start channel.
 */
namespace Welnovel.Panel.Analysing
{
	public interface IAnalysisSampleInfoSource
	{
		IAnalysisSampleInfo GetSampleInfo(int startChannel);
	}
}
