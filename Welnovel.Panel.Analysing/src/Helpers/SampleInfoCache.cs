/*
 * Holds the current sample info for each start channel in a fixed ten-slot array and raises
 * SampleInfoChanged with the sample and its channel on every set.
 */
using System;
using Welnovel.Converter.Logger;

namespace Welnovel.Panel.Analysing.Helpers
{
	public static class SampleInfoCache
	{
		public static event Action<IAnalysisSampleInfo, int> SampleInfoChanged;
		
		private static void RaiseSampleInfoChanged(IAnalysisSampleInfo sampleInfo, int startChannel)
		{
			var changed = SampleInfoChanged;
			if (changed != null)
				changed(sampleInfo, startChannel);
		}

		private static readonly IAnalysisSampleInfo[] SampleInfos = new IAnalysisSampleInfo[10];

		/// <summary>
		/// startChannel must be 0 to 9; any other value throws IndexOutOfRangeException.
		/// </summary>
		public static void SetSampleInfo(int startChannel, IAnalysisSampleInfo sampleInfo)
		{
			SampleInfos[startChannel] = sampleInfo;
			RaiseSampleInfoChanged(sampleInfo, startChannel);
		}

		public static IAnalysisSampleInfo GetSampleInfo(int startChannel)
		{
			return SampleInfos[startChannel];
		}
	}
}
