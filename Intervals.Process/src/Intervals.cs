/*
 * Merges the areas of chromatographic peaks whose apex falls inside user-defined time intervals
 * into one named basic peak per interval, channel by channel. Intervals come from a Base64
 * setting. They are checked for a basic peak name, a detector and overlaps before any area is
 * touched. Each peak's original area is kept in FormulaResult.Value9, which Init shows as a
 * column. A channel whose positive-area total changes after merging is rolled back from that saved
 * value.
 */
namespace Intervals
{
    using System;
    using System.Collections.ObjectModel;
    using System.Linq;
    using Welnovel.Analytic3.SourceProcess;
    using Welnovel.Chromatogram.Model;
    using Welnovel.Chromatogram.Model.Helpers;
    using Properties;

    [PluginExport("Welnovel.Chromatogram.Intervals.Id")]
    public class Intervals : BaseProcess
    {
        public const string id = "Rennodex.Chromatogram.Intervals.Id";

        /// <summary>
        /// Intervals parsed from settings on each Run; their Area fields collect the merged areas
        /// before these are added to the basic peaks.
        /// </summary>
        private ObservableCollection<GroupInterval> _groupIntervals;
        /// <summary>
        /// Copy of the intervals sorted by detector, then begin, rebuilt on each call to
        /// CheckIntervalOverride.
        /// </summary>
        private ObservableCollection<GroupInterval> _sortedIntervals;

        public ObservableCollection<GroupInterval> GroupIntervals;

        public Intervals() : base(Resources.ProcessName)
        {
            Order = -150;
            Use = PluginUse.OnlySetChannel;
            Icon = Resources.Plugin_Icon;
            Group = Resources.ProcessGroup;
            Id = id;
        }

        protected override void Run(PluginData data, Extras settings, ILog log, Action checkChancel)
        {
            var processSettings = new IntervalsSettings(Id, data, settings);
            // The calibration skip comes before anything is parsed, so with the flag set
            // calibration chromatograms keep their areas untouched.
            if (processSettings.IsIgnoreCalibration && data.Package.Chromatogram.Purpose == ChromatogramPurpose.Calibration)
            {
                return;
            }

            _groupIntervals = LoadFromString(processSettings.GroupIntervals);

            // A single interval without a basic peak name or a detector ends the whole run, so no
            // channel is changed, not only that interval.
            foreach (var intervals in _groupIntervals)
            {
                if (string.IsNullOrEmpty(intervals.Name))
                {
                    log.Info(
                        string.Format(Resources.InfoNotSetBasicPeak,
                                      intervals.Begin,
                                      intervals.End), null);
                    return;
                }
                if (string.IsNullOrEmpty(intervals.Detector))
                {
                    log.Error(
                        string.Format(Resources.ErrorChannelNotSelected,
                                      intervals.Begin,
                                      intervals.End), null);
                    return;
                }
            }

            // A non-empty message means two intervals on one detector overlap; the run stops
            // before any area is modified.
            var text = CheckIntervalOverride();
            if (!string.IsNullOrEmpty(text))
            {
                log.Error(text,null);
                return;
            }
              
            // Reset is needed because the loop below accumulates with +=.
            foreach (var interval in _groupIntervals)
            {
                interval.Area = 0;
            }
            
            foreach (var channel in data.Package.Chromatogram.Channels.Where(c => c.IsIntegrable))
            {
                // Reference total of positive areas taken before merging, compared with the total
                // after merging.
                var basicArea = channel.Peaks.Where(p => p.Calculation.Area > 0d).Sum(p => p.Calculation.Area);

                foreach (var peak in channel.Peaks)
                {
                    if (peak.Points == null)
                    {
                        continue;
                    }
                    // The original area is saved before any change; the rollback reads it back.
                    peak.FormulaResult.Value9 = peak.Calculation.Area;
                    
                    // The first interval on this channel whose inclusive Begin..End range contains
                    // the apex time is used; an apex exactly on a shared boundary matches the
                    // earlier interval in list order.
                    var interval = _groupIntervals.FirstOrDefault(i => channel.Name == i.Detector 
                        && peak.Points.Top.Time >= i.Begin 
                        && peak.Points.Top.Time <= i.End);
                    if (interval == null)
                    {
                        continue;
                    }


                    // The basic peak is looked up by name on the same channel; if it is absent,
                    // peaks in the interval stay as they are.
                    var basicPeak = channel.Peaks.FirstOrDefault(p => p.Name == interval.Name);
                    if (basicPeak == null)
                    {
                        continue;
                    }

                    // The basic peak itself and permanent peaks are never merged.
                    if (peak.Name == basicPeak.Name || peak.IsPermanent)
                    {
                        continue;
                    }

                    // The Group defaults to the basic peak's name so merged peaks share a
                    // non-empty group.
                    if (string.IsNullOrEmpty(basicPeak.Group))
                    {
                        basicPeak.Group = basicPeak.Name;
                    }
                    
                    // Example: basic peak area 10 and two peaks in its interval with 3 and 2 give
                    // interval.Area 5. Those peaks drop to 0, the next loop raises the basic peak
                    // to 15, and the total stays 15.
                    interval.Area += peak.Calculation.Area;

                    peak.OrdinalNumber = basicPeak.OrdinalNumber;
                    peak.Group = basicPeak.Group;
                    peak.Concentration.Unit = basicPeak.Concentration.Unit;
                    peak.Calculation.Area = 0d;
                    peak.Retention.Time.Percent = 0d;
                    peak.Standard = basicPeak.Name;
                    peak.CalibrationFunc = new TabularCalibrationFunction { K = 1d };
                }

                // Runs after all peaks are scanned, so each basic peak receives its interval's sum
                // once.
                foreach (var interval in _groupIntervals.Where(i => channel.Name == i.Detector))
                {
                    var peak = channel.Peaks.FirstOrDefault(p => p.Name == interval.Name);
                    if (peak == null)
                    {
                        continue;
                    }

                    peak.Calculation.Area += interval.Area;
                }

                // Only areas above zero count on both sides. Merging a peak of area -1 into a
                // basic peak of 10 gives 9 against a reference of 10, which triggers the rollback.
                if (channel.Peaks.Where(p => p.Calculation.Area > 0d).Sum(p => p.Calculation.Area).IsEqual(basicArea,1e-15))
                {
                    continue;
                }

                log.Error(Resources.CorrectionError, null);
                // Restores every peak's area on this channel from Value9; the other fields set
                // during merging keep their new values.
                foreach (var peak in channel.Peaks)
                {
                    peak.Calculation.Area = peak.FormulaResult.Value9;
                }
            }
        }

        private static int GetDataIndex(Channel channel, double x)
        {
            if (channel != null && channel.Samples != null && channel.Samples.Data != null)
            {
                // The index is truncated toward zero; for example, x = 2 with Frequency 10 gives
                // 1200. It is 0 when the channel or its sample data is missing.
                return (int)(x * channel.Samples.Frequency * 60);
            }
            return 0;
        }

        private string CheckIntervalOverride()
        {
           // Sorting by detector, then begin, puts any overlap on a detector between neighbours.
           _sortedIntervals = new ObservableCollection<GroupInterval>( _groupIntervals.OrderBy(i => i.Detector).ThenBy(i => i.Begin));
            for (var i = 0; i < _sortedIntervals.Count-1; i++ )
            {
                if (_sortedIntervals[i].Detector != _sortedIntervals[i+1].Detector)
                {
                    continue;
                }
                // The strict > lets intervals touch: 1-2 and 2-3 pass, while 1-3 and 2-4 fail.
                // Only the first conflicting pair is reported.
                if (_sortedIntervals[i].End > _sortedIntervals[i + 1].Begin)
                {
                    var interval1 = string.Format("{0}-{1}", _sortedIntervals[i].Begin, _sortedIntervals[i].End);
                    var interval2 = string.Format("{0}-{1}", _sortedIntervals[i + 1].Begin,
                                                  _sortedIntervals[i + 1].End);
                    return string.Format(Resources.ErrorIntervalsOverride, interval1, interval2);
                }
            }
            return string.Empty;
        }

        public override void Init(PluginData data, Extras settings)
        {
            var processSettings = new IntervalsSettings(Id, data, settings);
            // Shows the Value9 column under the initial-area caption so the pre-merge area is
            // visible.
            SetColumnName("FormulaResult.Value9", Resources.InitialArea);
            SetColumnVisible("FormulaResult.Value9",true);
        }

        public static ObservableCollection<GroupInterval> LoadFromString(string value)
        {
            try
            {
                // Empty or undecodable input yields an empty collection instead of an exception,
                // so Run then merges nothing.
                return string.IsNullOrEmpty(value)
                           ? new ObservableCollection<GroupInterval>()
                           : Serializer.DeserializeFromBase64String<ObservableCollection<GroupInterval>>(value);
            }
            catch (Exception)
            {
                return new ObservableCollection<GroupInterval>();
            }
        }
    }
}
