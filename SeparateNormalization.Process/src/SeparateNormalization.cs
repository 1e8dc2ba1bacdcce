/*
 * Rescales peak concentrations in up to three chromatogram channels so that each channel's total
 * reaches its own target. Init registers the channel names and targets as settings with defaults.
 * Run reads them back by the same keys, looks up each channel and normalizes every one it finds on
 * its own. Within a channel, Reper peaks and peaks flagged not to normalize keep their values, and
 * their sums are subtracted from the target before the other peaks are scaled.
 */
using System;
using Welnovel.Chromatogram.Model;
using Welnovel.Analytic3.SourceProcess;
using SeparateNormalization.Properties;

namespace SeparateNormalization
{
    [PluginExport("Rennodex.Chromatogram.SeparateNormalization.Id")]
    public class SeparateNormalization : BaseProcess
    {
        public SeparateNormalization() : base(Resources.ProcessName)
        {
            Use = PluginUse.PeakCalculation;
            Group = Resources.ProcessGroup;
            Icon = Resources.Plugin_Icon;
        }
        protected override void Run(PluginData data, Extras settings, ILog log, Action checkChancel)
        {
            // The keys and fallback names here must match those registered in Init, or the
            // settings and Run would point at different channels.
            Channel channel1 = GetChannel(data, GetValue<string>(settings, "Channel1", Resources.DefaultChannel + "-1"));
            Channel channel2 = GetChannel(data, GetValue<string>(settings, "Channel2", Resources.DefaultChannel + "-2"));
            Channel channel3 = GetChannel(data, GetValue<string>(settings, "Channel3", Resources.DefaultChannel + "-3"));
            // Only an error is logged here; the checks below then skip every channel, so no peak
            // changes.
            if (channel1 == null && channel2 == null && channel3 == null)
            {
                log.Error(Resources.ErrorNotChannels);
            }
            // Each found channel uses its own target, 100 by default, and a channel that was not
            // found is skipped.
            if (channel1 != null) ChannelNormalization(channel1, GetValue<double>(settings, "Norm1", 100d));
            if (channel2 != null) ChannelNormalization(channel2, GetValue<double>(settings, "Norm2", 100d));
            if (channel3 != null) ChannelNormalization(channel3, GetValue<double>(settings, "Norm3", 100d));
        }

        static void ChannelNormalization(Channel channel, double norm)
        {
            double identification = 0, value = 0, not = 0, standard;
            // A Reper peak counts as standard even when it is also flagged not to normalize,
            // because that test comes first.
            foreach (Peak peak in channel.Peaks)
            {
                if (peak.Identification == PeakIdentification.Reper)
                {
                    identification += peak.Calculation.Concentration.Value; continue;
                }
                if (peak.IsNotNormalize) { not += peak.Calculation.Concentration.Value; continue; }
                value += peak.Calculation.Concentration.Value;
            }

            // Regular peaks are scaled so their sum fills what is left after standard and excluded
            // peaks. Example: target 100, standard 10, excluded 5, regular sum 170 gives factor
            // 85/170 = 0.5.
            // If the regular sum is zero the factor becomes infinity or NaN.
            standard = (norm - identification - not) / value;
            // The same tests as the first pass pick the peaks, so only peaks that made up the
            // regular sum are scaled; a factor of 0.5 turns a regular 40 into 20.
            foreach (Peak peak in channel.Peaks)
            {
                if (peak.Identification != PeakIdentification.Reper && !peak.IsNotNormalize)
                { peak.Calculation.Concentration.Value *= standard; }
            }
        }

        public override void Init(PluginData data, Extras settings)
        {
            SetDescription(settings, Resources.Description);

            AddValue<string>(settings, "Channel1", Resources.ChannelNumber + " 1", Resources.DefaultChannel + "-1");
            AddValue<string>(settings, "Channel2", Resources.ChannelNumber + " 2", Resources.DefaultChannel + "-2");
            AddValue<string>(settings, "Channel3", Resources.ChannelNumber + " 3", Resources.DefaultChannel + "-3");

            // The Norm settings are registered here and Run reads them as the normalization target
            // of each channel.
            AddValue<double>(settings, "Norm1", Resources.Norm + " 1, %", 100d);
            AddValue<double>(settings, "Norm2", Resources.Norm + " 2, %", 100d);
            AddValue<double>(settings, "Norm3", Resources.Norm + " 3, %", 100d);
        }
    }
}
