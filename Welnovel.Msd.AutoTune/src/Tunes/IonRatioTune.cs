/*
 * Computes per-mass coefficients so that calibration-gas peak heights come out at set percentages
 * of a reference peak. IonRatioSettings holds the target intervals and a scan rate. Run builds one
 * narrow scan window per interval and scans with the tune's current intervals removed. It then
 * takes the interval with Percent of 100 or more as the reference and writes the resulting
 * coefficients both to Result and to the tune.
 */
namespace Welnovel.Msd.AutoTune.Tunes
{
    using Welnovel.Msd.Communication;
    using Welnovel.Msd.Communication.Frames;
    using Welnovel.Msd.Communication.Scanning;
    using Welnovel.Msd.Communication.Web;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Serialization;

    [XmlType("Interval")]
    public class IonRatioInterval
    {
        [XmlAttribute]
        public double StartMass { get; set; }

        [XmlAttribute]
        public int Mass { get; set; }

        [XmlAttribute]
        public double Percent { get; set; }
    }

    [XmlType("IonRatio")]
    public class IonRatioSettings
    {
        /// <summary>
        /// Half-width of the window scanned around each interval's Mass.
        /// </summary>
        public const double MassDelta = 2.5;
        private List<IonRatioInterval> _intervals;

        [XmlAttribute]
        public double ScanRate { get; set; }

        /// <summary>
        /// The setter turns null into an empty list, so Intervals is not null.
        /// </summary>
        public List<IonRatioInterval> Intervals
        {
            get { return _intervals; }
            set { _intervals = value ?? new List<IonRatioInterval>(); }
        }

        /// <summary>
        /// Only this overload with true adds the six defaults. XmlSerializer uses the parameterless
        /// constructor, so deserialized settings start with an empty list.
        /// </summary>
        public IonRatioSettings(bool addIntervals)
        {
            Intervals = null;
            if (addIntervals)
            {
                // Mass is the peak scanned; StartMass is the mass at which the computed
                // coefficient is placed in the tune.
                _intervals.Add(new IonRatioInterval { StartMass = 25D, Mass = 50, Percent = 1.1 });
                _intervals.Add(new IonRatioInterval { StartMass = 52D, Mass = 69, Percent = 100 });
                _intervals.Add(new IonRatioInterval { StartMass = 79D, Mass = 131, Percent = 90 });
                _intervals.Add(new IonRatioInterval { StartMass = 133D, Mass = 219, Percent = 70 });
                _intervals.Add(new IonRatioInterval { StartMass = 221D, Mass = 414, Percent = 2 });
                _intervals.Add(new IonRatioInterval { StartMass = 416D, Mass = 502, Percent = 1.3 });
            }
            ScanRate = 50.0D;
        }

        public IonRatioSettings() : this(false)
        {
        }
    }

    public partial class IonRatioTune : QueueItem
    {
        private IonRatioSettings _settings;
        private IList<TuneInterval> _result;
        private ScanBuilded _scanBuilded;

        public override string Name
        {
            get { return Properties.Resources.IonRatioTune; }
        }

        public IonRatioSettings Settings
        {
            get { return _settings; }
            set { SetProperty(ref _settings, value ??  new IonRatioSettings()); }
        }

        public IList<TuneInterval> Result
        {
            get { return _result; }
            private set { SetProperty(ref _result, value); } 
        }

        public ScanBuilded ScanBuilded
        {
            get { return _scanBuilded; }
            private set
            {
                _scanBuilded = value;
                RaisePropertyChanged("ScanBuilded");
            }
        }

        public IonRatioTune()
        {
            Settings = null;
        }

        /// <summary>
        /// For Mass 69 and ScanRate 50: MinMass 66.5, MaxMass 71.5, Duration 5 / 50 = 0.1.
        /// </summary>
        private MethodScan CreateMethodScan(IonRatioInterval interval)
        {
            return new MethodScan
            {
                MinMass = interval.Mass - IonRatioSettings.MassDelta,
                MaxMass = interval.Mass + IonRatioSettings.MassDelta,
                Duration = IonRatioSettings.MassDelta * 2.0 / Settings.ScanRate
            };
        }

        /// <summary>
        /// Scans every interval's mass (with calibration gas) and gives each interval the coefficient
        /// that brings its peak to its percent of the 100 % peak; the tune gets these intervals.
        /// </summary>
        protected override bool Run(QueueState state, System.Action checkCancellation)
        {
            Result = null;
            var intervals = Settings.Intervals;
            if (intervals.Count == 0) return false;
            state.SetCalibrationGas(checkCancellation);
            var method = Method.Create(intervals.Select(CreateMethodScan));
            AutoTune.Log.Instance.Info("METHOD:" + System.Environment.NewLine + method);
            // Indexed by the callback's ScanIndex, since the method's scans are built in the order
            // of the intervals.
            var heights = new double[intervals.Count];
            var tune = state.Tune;
            // measured without the old coefficients
            var oldIntervals = tune.Intervals;
            // Cleared so that the heights are measured without the old coefficients; the finally
            // block restores them even on failure or exception.
            tune.Intervals = null;
            try
            {
                if (!state.Msd.SendMethodAndScan(method, tune, state.Noise, null, scan =>
                    {
                        // An empty scan records 0, which later fails the height check. ScanBuilded
                        // keeps a clone of the latest scan.
                        heights[scan.ScanIndex] = scan.Values.Count > 0 ? scan.Values.Max() : 0;
                        ScanBuilded = scan.Clone();
                    }))
                    return false;
            }
            finally
            {
                tune.Intervals = oldIntervals;
            }
            checkCancellation();
            // The first interval with Percent of 100 or more is the reference; in the defaults
            // this is mass 69.
            var reference = intervals.FindIndex(interval => interval.Percent >= 100);
            // Fails when there is no reference or when any height is not positive. The !(x > 0)
            // form also rejects NaN, which avoids dividing by zero.
            if (reference < 0 || !(heights[reference] > 0) || heights.Any(height => !(height > 0))) return false;
            // Example: reference height 1000 and a height of 22 at mass 50 with Percent 1.1 give
            // 0.011 * 1000 / 22 = 0.5, placed at mass 25.
            Result = intervals.Select((interval, i) => new TuneInterval
            {
                Mass = interval.StartMass,
                Coeff = interval.Percent / 100 * heights[reference] / heights[i]
            }).ToList();
            // On success the tune's intervals are replaced outright by the new coefficients.
            tune.Intervals = Result.ToArray();
            return true;
        }
    }
}
