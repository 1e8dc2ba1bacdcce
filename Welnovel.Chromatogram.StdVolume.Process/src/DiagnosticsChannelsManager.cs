/*
 * Picks the chromatogram's non-integrable channels whose names contain both a device term and a
 * pressure term, and reads a channel's sample value at a given time. The Where filter is deferred,
 * so the channel list is filtered again on every lookup or listing. A lookup returns 0 when the
 * named channel is missing or has no samples, and clamps times outside the data to the first or
 * last sample.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Chromatogram.StdVolume.Process
{
	public class DiagnosticsChannelsManager
	{
		private readonly IEnumerable<Channel> _channels;

		public DiagnosticsChannelsManager(Model.Chromatogram chromatorgam)
		{
			_channels = chromatorgam.Channels
				.Where(ChannelFilter);
		}

		private static bool ChannelFilter(Channel channel)
		{
			if (channel.IsIntegrable)
				return false;

			if (string.IsNullOrEmpty(channel.Name))
				return false;

			// A name qualifies only when it contains, ignoring case, at least one term from each
			// of the two lists below.
			return _channelsFilter.Any(f => channel.Name.IndexOf(f, StringComparison.InvariantCultureIgnoreCase) >= 0)
				&& _channelsSubFilter.Any(f => channel.Name.IndexOf(f, StringComparison.InvariantCultureIgnoreCase) >= 0);
		}

		public double GetChannelValue(string channelId, double time)
		{
			var channel = _channels.FirstOrDefault(ch => ch.Name == channelId);

			if (channel == null)
				return 0;

			if (channel.Samples.Data.Count == 0)
				return 0;

			var index = channel.Samples.TimeToIndex(time, false);

			if (index < 0)
				return channel.Samples.Data.FirstOrDefault();

			if (index >= channel.Samples.Data.Count)
				return channel.Samples.Data.LastOrDefault();

			return channel.Samples.Data[index];
		}

		public IEnumerable<string> Channels
		{
			get { return _channels.Select(ch => ch.Name); }
		}

		#region Fields

		private readonly static string[] _channelsFilter = new[] { "РРГ", "Gas", "Газ", "Датчик", "Манометр", "DigitalPressureGauge" };
		private readonly static string[] _channelsSubFilter = new[] { "Давлен", "Pressure" };

		#endregion
	}
}
