/*
 * Lists the kinds of channel parameter; the members carry no explicit values.
 */
namespace Welnovel.Panel.Analysing
{
	public enum ChannelParamType
	{
		Frequency,
		Freq,
		StartTime,
		StartScan,
		EndScan,
		CountPerScan,
		FixChannels,
		M,
	}
}
