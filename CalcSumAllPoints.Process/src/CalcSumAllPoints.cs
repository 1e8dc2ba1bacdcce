/*
 * Sums the raw sample values of integrable chromatogram channels over a time window given in
 * minutes, and stores each sum and the window in the package's "ExtraParams" table. Init registers
 * the settings and defaults the end time to the shortest integrable channel duration. Run reads
 * the settings back and converts the window to sample indices for each channel. It then clamps the
 * indices, sums the samples, replaces any earlier entries with the same display name and reports
 * the table. The begin and end times are shared across channels, so clamping done for one channel
 * changes the window that is saved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.Analytic3.SourceProcess;
using Welnovel.Chromatogram.Model;

namespace CalcSumAllPoints
{
	[PluginExport("Rennodex.Chromatogram.CalcSumAllPoints.Id")]
	public class CalcSumAllPoints : BaseProcess
	{
		public CalcSumAllPoints()
			: base(Properties.Resources.ProcessName)
		{
			Order = -50;
			Use = PluginUse.Processing;
			Icon = Properties.Resources.Plugin_Icon;
			Group = Properties.Resources.ProcessGroup;
		}

		protected override void Run(PluginData data, Extras settings, ILog log, Action checkChancel)
		{
            // An empty channel name selects every integrable channel.
            string channelName = GetValue<string>(settings, "Channel", string.Empty);
			double timeBegin = GetValue<double>(settings, "TimeBegin", 0);
			double timeEnd = GetValue<double>(settings, "TimeEnd", 0);

            // The requested values are checked before any clamping, so an equal begin and end is
            // also rejected and nothing is written.
            if (timeEnd <= timeBegin)
            {
                log.Error(Properties.Resources.ErrorRangeSetting);
                return;
            }

			Extras extraParams;
			try
			{
				// A missing table or one of another type falls back to a new Extras, and the catch
				// covers a failing lookup.
				extraParams = data.ObjectTables["ExtraParams"] as Extras;
				if (extraParams == null)
					extraParams = new Extras();
			}
			catch
			{
				extraParams = new Extras();
			}

			// j numbers the matched channels for their keys. The requested values drive the index
			// conversion, while timeBegin and timeEnd are changed by clamping and end up as the
			// saved window.
			int j = 0;
			double requestedBegin = timeBegin, requestedEnd = timeEnd;
            foreach (var channel in data.Package.Chromatogram.Channels.Where(c=>c.IsIntegrable))
            {
                if (string.IsNullOrEmpty(channelName) || channel.Name == channelName)
                {
                    if (channel.Samples != null && channel.Samples.Data != null)
                    {

                        // Minutes times the sample frequency times 60 gives the index, so 1.5 min
                        // at 10 Hz gives 900. The cast truncates toward zero.
                        int iTimeBegin = (int)(requestedBegin * channel.Samples.Frequency * 60.0);
                        int iTimeEnd = (int)(requestedEnd * channel.Samples.Frequency * 60.0);
                        // A begin equal to Count passes this check, and after the end clamp the
                        // loop runs zero times, so the sum is 0.
                        if (iTimeBegin < 0 || iTimeBegin > channel.Samples.Data.Count)
                        {
                            iTimeBegin = 0;
                            timeBegin = 0.0;
                        }
                        // The end is clamped to the last point and the reported end is kept no
                        // later than the channel duration, so the loop never reads past Data.
                        if (iTimeEnd > channel.Samples.Data.Count - 1)
                        {
                            iTimeEnd = channel.Samples.Data.Count - 1;
                            timeEnd = Math.Min(timeEnd, channel.Samples.DurationTime);
                        }

                        double sum = 0;
                        // Both bounds are inclusive.
                        for (int i = iTimeBegin; i <= iTimeEnd; i++)
                        {
                            sum += channel.Samples.Data[i];
                        }
                        // The resource text gets the channel name as {0}, and the sum is shown
                        // with three decimals.
                        log.Info(string.Format(Properties.Resources.SumPoints + ":\t{1:F3}", channel.Name, sum));
                        
                        string paramName = string.Format(Properties.Resources.SumPoints, channel.Name);

                        // The key depends on j, so it changes if the order or selection of
                        // channels changes.
                        Extra oldExtra = new Extra
                        {
                            Key = string.Format("SumPointsChannel{0}", j),
                            Name = paramName,
                            Value = sum,
                            
                        };

                        // Entries are matched by display name, not key, and only the first match
                        // is removed.
                        Extra extParam = extraParams.FirstOrDefault(
                             e=>e.Name == paramName);
                        if (extParam != null)
                        {
                            extraParams.Remove(extParam);
                        }
                        extraParams.Add(oldExtra);

                        j++;
                    }
                }
			}

			// Сохраняем настройки диапазона подсчета суммы точек.
			if (extraParams["TimeBeginCalcSum"] == null || extraParams["TimeEndCalcSum"] == null)
			{
				extraParams.Add(new Extra { Key = "TimeBeginCalcSum", Name = Properties.Resources.TimeBegin, Value = timeBegin });
				if (extraParams["TimeEndCalcSum"] == null)
					extraParams.Add(new Extra { Key = "TimeEndCalcSum", Name = Properties.Resources.TimeEnd, Value = timeEnd });
			}
			else
			{
				// Existing window entries are overwritten in place.
				extraParams["TimeBeginCalcSum"].Value = timeBegin;
				extraParams["TimeEndCalcSum"].Value = timeEnd;
			}
			// The updated table is handed back under the name it was read from.
			ToReport(data, "ExtraParams", extraParams);
		}

        public override void Init(PluginData data, Extras settings)
        {
            double defaultTimeEnd = 0;
            try
            {
                // Min throws on an empty sequence, and the empty catch leaves the default at 0.
                defaultTimeEnd = data.Package.Chromatogram.Channels.Where(c =>c.IsIntegrable).Min(l => l.Samples.DurationTime);
            }
            catch 
            {
            }
            SetDescription(settings, Properties.Resources.Description);
            AddValue<string>(settings, "Channel", Properties.Resources.Channel, string.Empty, null);
            AddValue<double>(settings, "TimeBegin", Properties.Resources.TimeBegin, 0.0, null);
            AddValue<double>(settings, "TimeEnd", Properties.Resources.TimeEnd, defaultTimeEnd, null);
        }
    }
}
