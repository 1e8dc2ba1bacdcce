/*
 * Plugin entry point that builds a FractionsSettings from plugin data and extras, then returns a
 * FractionsUC loaded with its values. If the named channel exists and the unit is TimeMinutes, the
 * four bounds are converted through a LinearChange built from the channel's permanent peaks.
 * Bounds that are still zero or negative are then filled from the first and last peaks that have
 * points.
 */
using Fractions.Process.UI.Properties;
using Welnovel.Chromatogram.Model;
using System.Collections.Generic;
using System.Linq;

namespace Fractions.Process.UI
{
    public class FractionsUI : IEditPlugin, IPluginMetadata
    {
        public string Id => "Rennodex.Chromatogram.Fractions.Id";

        public object GetUserControl(PluginData data, Extras settings)
        {
            var ribbon = new FractionsSettings(Id, data, settings);
            // If no channel has the stored name, the settings pass through unconverted and without
            // defaults.
            var chrom = data.Package.Chromatogram.Channels.FirstOrDefault(c => c.Name == ribbon.ChannelName);
            if (chrom != null)
            {
                // "First" and "last" follow collection order, not time order.
                var firstPeak = chrom.Peaks.FirstOrDefault(p => p.Points != null);
                if (ribbon.Unit == UnitEnum.TimeMinutes)
                {
                    var peaks = chrom.Peaks.OrderBy(p => p.Points?.Top?.Time ?? p.Retention?.Time.Value ?? 0);

                    var pointTemperatureRanges = new List<KeyValuePair<double, double>>();

                    foreach (var peak in peaks)
                    {
                        if (!peak.IsPermanent || peak.Doubles.Value4 == 0 || peak.Doubles.Value5 == 0)
                            continue;

                        var time = peak.Points?.Top?.Time ??
                                   (peak.Doubles.Value6 <= 0 ? peak.Retention?.Time.Value ?? 0 : peak.Doubles.Value6);

                        if (time > 0)
                        {
                            // Here each pair is keyed by Value4 and holds the time as its value.
                            pointTemperatureRanges.Add(new KeyValuePair<double, double>(peak.Doubles.Value4, time));
                        }
                    }
                    var ribbonTemperatures = new Welnovel.Chromatogram.Model.Helpers.LinearChange(pointTemperatureRanges);

                    ribbon.FractionsBegin = ribbonTemperatures.Time2Value(ribbon.FractionsBegin);
                    ribbon.FractionsEnd = ribbonTemperatures.Time2Value(ribbon.FractionsEnd);
                    ribbon.ProhibitMarkupLeft = ribbonTemperatures.Time2Value(ribbon.ProhibitMarkupLeft);
                    ribbon.ProhibitMarkupRight = ribbonTemperatures.Time2Value(ribbon.ProhibitMarkupRight);
                }
                // Defaults apply only to values at or below zero. If the last peak ends at 12.3,
                // FractionsEnd becomes 12.3 and ProhibitMarkupRight becomes 14.3.
                if (firstPeak != null && ribbon.FractionsBegin <= 0)
                    ribbon.FractionsBegin = firstPeak.Points.Begin.Time;
                var lastPeak = chrom.Peaks.LastOrDefault(p => p.Points != null);
                if (lastPeak != null && ribbon.FractionsEnd <= 0)
                    ribbon.FractionsEnd = lastPeak.Points.End.Time;
                if (lastPeak != null && ribbon.ProhibitMarkupRight <= 0)
                    ribbon.ProhibitMarkupRight = lastPeak.Points.End.Time + 2;
            }

            return new FractionsUC()
            {
                Package = data.Package,
                FractionsBegin = ribbon.FractionsBegin,
                FractionsEnd = ribbon.FractionsEnd,
                ProhibitMarkupLeft = ribbon.ProhibitMarkupLeft,
                ProhibitMarkupRight = ribbon.ProhibitMarkupRight,
                HorizontalBaseLevel = ribbon.HorizontalBaseLevel,
                Settings = ribbon
            };
        }
        /// <summary>
        /// Returns the default when extras yields null for the key; otherwise the stored value is
        /// cast to T, which throws if the types differ.
        /// </summary>
        protected T GetValue<T>(Extras extras, string key, T defValue)
        {
            var value = extras[key];

            if (value == null)
                return defValue;

            return (T)value.Value;
        }
    }
}
