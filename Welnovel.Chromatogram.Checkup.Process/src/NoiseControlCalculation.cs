/*
 * Decides whether the current chromatogram breaks per-channel noise limits and keeps count of such
 * chromatograms. Run pairs integrable channels with their settings by name and tests each pair
 * with IsChannelBad. It then records or clears the chromatogram id in BadChromatograms. Once the
 * stored count reaches the configured maximum, it logs an error and, when StopPlan is set, adds a
 * StopPlanner command.
 */
using System;
using System.Linq;
using Welnovel.Analytic3.ProcessCommand;
using Welnovel.Chromatogram.Model;
using Welnovel.Panel.InstrumentInfo;

namespace Welnovel.Chromatogram.Checkup.Process
{
	public static class NoiseControlCalculation
	{
		public static void Run(PluginData data, Extras extras, ILog log)
		{
			var settings = new NoiseControlSettings(extras, data.Package.Chromatogram);
			var channelSettings = (from ch in data.Package.Chromatogram.Channels
								   where ch.IsIntegrable
								   select new { Channel = ch, ChannelSettings = settings.Channels.FirstOrDefault(sch => sch.ChannelId == ch.Name) }).ToArray();
			var noiseControled = (from ch in channelSettings where ch.ChannelSettings != null select ch).Where(ch => IsChannelBad(ch.Channel, ch.ChannelSettings, settings.IntervalEmissionsCount)).Select(ch => ch.Channel).ToList();

			if (noiseControled.Any())
			{
				string item = ((IIdItem)data.Package.Chromatogram).Id;
				if (!settings.BadChromatograms.Contains(item))
					settings.BadChromatograms.Add(item);
			}
			else
			{
				// A chromatogram with no bad channel clears the whole list, so the limit counts
				// distinct bad chromatograms since the last good one; every list change is saved
				// by the CollectionChanged handler in the settings.
				settings.BadChromatograms.Clear();
				return;
			}

			if (settings.BadChromatograms.Count >= settings.MaxDefectiveChromatogramsCount)
			{
				var motive = string.Format(Properties.Resources.NoiseControl_NoiseLevelExceeded, String.Join("; ", noiseControled.Select(ch => ch.Name)));
				log.Error(motive);
				if (settings.StopPlan && noiseControled.Any())
				{
					Analytic3ProcessCommand.AddCommand(data, "StopPlanner", motive);
				}
			}
		}

		/// <summary>
		/// Splits the configured interval into intervalsCount equal parts and measures each with
		/// default detector limits. The channel is bad only when the noise of every part, in
		/// millivolts, exceeds NoiseNormative. Example: 2 to 8 with 3 parts checks 2–4, 4–6 and
		/// 6–8.
		/// </summary>
		private static bool IsChannelBad(Channel channel, ChannelNoiseControl channelSettings, uint intervalsCount)
		{
			var channelWrapper = new ChannelWrapper(channel);
			var interval = Math.Abs(channelSettings.EndInterval - channelSettings.BeginInterval)/intervalsCount;
			int badIntervalsCount = 0;
			for (int i = 0; i < intervalsCount; i++)
			{
				var beginInterval = channelSettings.BeginInterval + i*interval;
				var opt = new NoiseSettings(new Extras(), new Model.Chromatogram())
				{
					BeginNoiseInterval = beginInterval,
					EndNoiseInterval = beginInterval+interval
				};
				NoiseCalculation.CalcChannel(channelWrapper, opt);
				if (channelWrapper.NoiseInVolts*1000 > channelSettings.NoiseNormative)
					++badIntervalsCount;
			}
			return badIntervalsCount >= intervalsCount;
		}
	}
}
