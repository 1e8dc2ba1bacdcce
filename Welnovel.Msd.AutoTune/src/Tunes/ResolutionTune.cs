/*
 * Tunes peak width. For two reference masses, each at slow and fast scan rate, ResolutionTune
 * steps the resolution intercept and records the peak width at each step. It then fits the
 * intercept that gives the target width from ResolutionSettings. FindResolutionIntercept does one
 * sweep for one mass and stores its results in a ResolutionMass: the width curve, the chosen
 * intercept, the vernier read from the sent method and the measured mass. FindResolutionInterceptN
 * retries that sweep up to three times. Every sweep overwrites both resolution intercepts of
 * state.Tune, so Run derives the final slope and intercepts only after all four sweeps.
 */
using Welnovel.Msd.AutoTune.Helpers;
using Welnovel.Msd.AutoTune.Properties;
using Welnovel.Msd.Communication.Frames;
using Welnovel.Msd.Communication.Helpers;
using Welnovel.Msd.Communication.Scanning;
using Welnovel.Msd.Communication.Web;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;

namespace Welnovel.Msd.AutoTune.Tunes
{
    [XmlType("Resolution")]
    public class ResolutionSettings
    {
        #region MassScanSettings
        [XmlAttribute]
        public Int32 Mass1 { get; set; }

        [XmlAttribute]
        public Int32 Mass2 { get; set; }
        #endregion

        #region UMASettings
        [XmlAttribute]
        public Double Width { get; set; }

        /// <summary>
        /// Chooses which peak width is compared with Width: Width10 when true, Width50 when false.
        /// </summary>
        [XmlAttribute]
        public Boolean IsWidth10 { get; set; }

        /// <summary>
        /// Run copies both offsets into the tune before any sweep.
        /// </summary>
        [XmlAttribute]
        public Double IonOffsetMin { get; set; }

        [XmlAttribute]
        public Double IonOffsetMax { get; set; }

        [XmlAttribute]
        public Boolean IsHighFlow { get; set; }
        #endregion

        #region Construction
        public ResolutionSettings()
        {
            Mass1 = 100;
            Mass2 = 502;
            Width = 0.95;
            IsWidth10 = true;
            IonOffsetMin = -5;
            IonOffsetMax = -5;
            IsHighFlow = true;
        }
        #endregion
    }

    public class ResolutionMass : NotifyPropertyChanged
    {
        #region ScanBuilded
        private ScanBuilded _scanBuilded;
        public ScanBuilded ScanBuilded
        {
            get { return _scanBuilded; }
            internal set
            {
                _scanBuilded = value;
                RaisePropertyChanged("ScanBuilded");
            }
        }
        #endregion

        #region Intercept2Width
        /// <summary>
        /// Pairs of (intercept, width) for the current sweep, newest first, because each
        /// measurement is inserted at index 0.
        /// </summary>
        private readonly IList<KeyValuePair<Double, Double>> _intercept2Width = new List<KeyValuePair<Double, Double>>(4096);
        public IList<KeyValuePair<Double, Double>> Intercept2Width
        {
            get { return _intercept2Width; }
        }

        /// <summary>
        /// Pairs of (fitted intercept, width) for the four points around the target width, sorted
        /// by fitted intercept.
        /// </summary>
        private readonly IList<KeyValuePair<Double, Double>> _intercept2WidthSmoothed = new List<KeyValuePair<Double, Double>>(4096);
        public IList<KeyValuePair<Double, Double>> Intercept2WidthSmoothed
        {
            get { return _intercept2WidthSmoothed; }
        }

        /// <summary>
        /// Editing either list raises nothing by itself, so callers raise this afterwards. Only the
        /// name Intercept2Width is raised, also after changes to the smoothed list.
        /// </summary>
        internal void RaiseIntercept2WidthChanged()
        {
            RaisePropertyChanged("Intercept2Width");
        }
        #endregion

        #region Intercept
        private Double _intercept;
        public Double Intercept
        {
            get { return _intercept; }
            internal set { SetProperty(ref _intercept, value); }
        }
        #endregion

        #region Vernier
        private Double _vernier;
        public Double Vernier
        {
            get { return _vernier; }
            internal set { SetProperty(ref _vernier, value); }
        }
        #endregion

        #region Mass
        private Double _mass;
        public Double Mass
        {
            get { return _mass; }
            internal set { SetProperty(ref _mass, value); }
        }
        #endregion

        /// <summary>
        /// NaN marks intercept, vernier and mass as not yet found.
        /// </summary>
        internal void Clear()
        {
            ScanBuilded = null;
            Intercept2Width.Clear();
            Intercept2WidthSmoothed.Clear();
            RaiseIntercept2WidthChanged();
            Intercept = Double.NaN;
            Vernier = Double.NaN;
            Mass = Double.NaN;
        }
    }

    public class ResolutionTune : QueueItem
    {
        #region QueueItem
        public override string Name
        {
            get { return Resources.ResolutionTune; }
        }
        #endregion

        #region Settings
        private ResolutionSettings _settings;
        public ResolutionSettings Settings
        {
            get { return _settings; }
            set { SetProperty(ref _settings, value ?? new ResolutionSettings()); }
        }
        #endregion

        #region Result
        private Tune _result;
        public Tune Result
        {
            get { return _result; }
            private set { SetProperty(ref _result, value); }
        }
        #endregion

        private readonly ResolutionMass _slowMass1 = new ResolutionMass();
        public ResolutionMass SlowMass1
        {
            get { return _slowMass1; }
        }

        private readonly ResolutionMass _slowMass2 = new ResolutionMass();
        public ResolutionMass SlowMass2
        {
            get { return _slowMass2; }
        }

        private readonly ResolutionMass _fastMass1 = new ResolutionMass();
        public ResolutionMass FastMass1
        {
            get { return _fastMass1; }
        }

        private readonly ResolutionMass _fastMass2 = new ResolutionMass();
        public ResolutionMass FastMass2
        {
            get { return _fastMass2; }
        }

        public IEnumerable<ResolutionMass> Masses
        {
            get { return new[] { SlowMass1, SlowMass2, FastMass1, FastMass2 }; }
        }

        public ResolutionTune() { Settings = null; }

        private static Method CreateMethod(double mass, double scanRate)
        {
            var method = Method.Create(new MethodScan { MinMass = mass - 5, MaxMass = mass + 5, Duration = 10 / scanRate });
            Log.Instance.Info("METHOD:" + Environment.NewLine + method);
            return method;
        }

        /// <summary>
        /// Runs one averaged scan. Every segment repeats avgCount times, then the optional
        /// onAdjustMethod sees the writable method. The avgCount-th scan receives the average of
        /// the summed values. Returns null when sending fails, and also when fewer than avgCount
        /// scans arrive, since result is set only at that count. Callers treat null as failure.
        /// </summary>
        private static ScanBuilded Scan(QueueState state, Method method, int avgCount, Action<MethodWritable> onAdjustMethod = null)
        {
            ScanBuilded result = null;
            
            var sumScanValues = new List<Double>();
            var sumCount = 0;

            if (!state.Msd.SendMethodAndScan(method, state.Tune, state.Noise, writableMethod =>
                {
                    foreach (var methodSegment in writableMethod.Segments)
                    {
                        methodSegment.NumRepeats = (uint)avgCount;
                    }

                    if (onAdjustMethod != null)
                        onAdjustMethod(writableMethod);
                },
                scanBuilded =>
                {
                    sumScanValues.SumEach(scanBuilded.Values);
                    if (++sumCount < avgCount) return;

                    scanBuilded.Values.Clear();
                    scanBuilded.Values.AddRange(sumScanValues.DivideEach(sumCount));
                    result = scanBuilded;
                }))
                return null;

            return result;
        }

        private static Boolean FindResolutionIntercept(QueueState state, Method method, ResolutionSettings settings, ResolutionMass resolution, Int32 avgCount, Action checkCancellation)
        {
            resolution.Intercept2Width.Clear();
            resolution.Intercept2WidthSmoothed.Clear();

            // The step starts at magnitude 200 and is changed inside the loop as widths come in.
            var step = -200.0;
            var rangeFound = false;
            var range = new Range { Min = -10000, Max = +10000, Step = step, ExtSteps = 2 };
            foreach (var pair in range)
            {
                checkCancellation();

                var intercept = pair.Value;
                // Both intercepts receive the trial value, overwriting any earlier result in
                // state.Tune.
                state.Tune.SlowResolutionIntercept = state.Tune.FastResolutionIntercept = intercept;

                resolution.ScanBuilded = Scan(state, method, avgCount, null);
                if (resolution.ScanBuilded == null) return false;

                // Pairs whose Key is false are scanned, but their width is neither measured nor
                // stored.
                if (!pair.Key) continue;

                var peakInfo = resolution.ScanBuilded.CalcPeakInfo();
                var width = settings.IsWidth10 ? peakInfo.Width10 : peakInfo.Width50;
                // A NaN or infinite width is skipped and leaves the step as it was.
                if (!width.IsFinite()) continue;

                resolution.Intercept2Width.Insert(0, new KeyValuePair<double, double>(intercept, width));
                resolution.RaiseIntercept2WidthChanged();

                // With the default Width 0.95, a width above 0.475 switches to steps of 20;
                // anything smaller goes back to 200.
                range.Step = width > settings.Width / 2 ? -20 : -200;

                // Stops once the mean of the newest widths, up to 15 of them, exceeds three times
                // the target (2.85 by default). Running out of pairs before that fails the
                // attempt.
                if (resolution.Intercept2Width.Take(15).Average(c => c.Value) <= settings.Width * 3)
                    continue;

                rangeFound = true;
                break;
            }

            if (!rangeFound) return false;

            // First index, counting from the newest, whose width is below target. Example: widths
            // 3.0, 2.5, 1.4, 0.9, 0.7 with target 0.95 give widthIdx 3.
            var widthIdx = resolution.Intercept2Width.ToList().FindIndex(pair => pair.Value < settings.Width);
            if (widthIdx < 0) return false;

            // The widths are median filtered, Gauss smoothed and differenced. The attempt is
            // rejected if any of the first widthIdx windows of two consecutive differences is
            // positive throughout.
            var values = resolution.Intercept2Width.Select(pair => pair.Value).ToArray().Median(2, checkCancellation).Gauss(5, checkCancellation).Diff().Window(2).Take(widthIdx);
            if (values.Any(vals => vals.All(val => val > 0))) return false;

            // Takes the four points around the crossing, swapped to (width, intercept); in the
            // example, Skip(1).Take(4) gives widths 2.5, 1.4, 0.9 and 0.7. For widthIdx 0 or 1 the
            // negative skip count skips nothing, so the points start at the newest.
            var interceptDX = resolution.Intercept2Width.Skip(widthIdx - 2).Take(4).Select(pair => new KeyValuePair<double, double>(pair.Value, pair.Key)).ToArray();
            // Fits intercept as a polynomial in width, with degree argument 2, so it can be
            // evaluated at the target width.
            var coeffs = Polynomial.CalcCoeffs(interceptDX, 2, false);
            foreach (var pair in interceptDX.Select(pair => new KeyValuePair<double, double>(Polynomial.CalcValue(coeffs, pair.Key), pair.Key)).OrderBy(pair => pair.Key))
                resolution.Intercept2WidthSmoothed.Add(pair);

            resolution.RaiseIntercept2WidthChanged();

            // The fit evaluated at Width becomes the intercept for both rates and for the holder,
            // before the confirming scan.
            state.Tune.SlowResolutionIntercept = state.Tune.FastResolutionIntercept = resolution.Intercept = Polynomial.CalcValue(coeffs, settings.Width);

            resolution.ScanBuilded = Scan(state, method, avgCount, writableMethod =>
                {
                    var segment = writableMethod.Segments[0];
                    var scan = segment.Scans[0];

                    // Read from the method as sent: the mean of the first scan's start and end DC,
                    // so 10 and 14 give 12.
                    resolution.Vernier = (scan.StartDc + scan.EndDc) * 0.5;
                });

            if (resolution.ScanBuilded == null) return false;

            // Mass comes from the confirming scan taken at the fitted intercept.
            resolution.Mass = resolution.ScanBuilded.CalcPeakInfo().Mass;

            return true;
        }

        private static Boolean FindResolutionInterceptN(QueueState state, Method method, ResolutionSettings settings, ResolutionMass resolution, Int32 avgCount, Action checkCancellation)
        {
            // Each attempt clears the curves and sweeps again from the start of the range; three
            // failed attempts fail this mass.
            for (var i = 0; i < 3; ++i)
                if (FindResolutionIntercept(state, method, settings, resolution, avgCount, checkCancellation))
                    return true;

            return false;
        }

        /// <summary>
        /// With the ion offsets and calibration gas of the settings, finds for Mass1 and Mass2, slow
        /// and fast, the resolution intercept that gives the target width (3 scans averaged); the slow
        /// pair sets the resolution slope, each pair its intercept. Result is the tune.
        /// </summary>
        protected override bool Run(QueueState state, Action checkCancellation)
        {
            Result = null;
            var tune = state.Tune;
            // Clearing all four first means a mass not reached because an earlier one failed keeps
            // NaN values.
            foreach (var mass in Masses) mass.Clear();
            tune.IonOffsetMin = Settings.IonOffsetMin;
            tune.IonOffsetMax = Settings.IonOffsetMax;
            state.SetCalibrationGas(checkCancellation, Settings.IsHighFlow);
            // avgCount is both the repeat count per segment in Scan and the number of scans
            // averaged.
            const int avgCount = 3;
            if (!FindResolutionInterceptN(state, CreateMethod(Settings.Mass1, tune.SlowScanRate), Settings, SlowMass1, avgCount, checkCancellation) ||
                !FindResolutionInterceptN(state, CreateMethod(Settings.Mass2, tune.SlowScanRate), Settings, SlowMass2, avgCount, checkCancellation) ||
                !FindResolutionInterceptN(state, CreateMethod(Settings.Mass1, tune.FastScanRate), Settings, FastMass1, avgCount, checkCancellation) ||
                !FindResolutionInterceptN(state, CreateMethod(Settings.Mass2, tune.FastScanRate), Settings, FastMass2, avgCount, checkCancellation))
                return false;
            // The vernier falls by (m - 1) k slope + intercept; one slope for both masses moves the
            // difference of their intercepts into the slope.
            var k = (ushort.MaxValue / 4) / (tune.MaxMass - 1);
            // k uses integer division, ushort.MaxValue / 4 = 16383, before dividing by MaxMass -
            // 1. Example: k = 16, Mass1 100, Mass2 502, SlowMass1.Intercept -1000 and
            // SlowMass2.Intercept -1804. The slope then rises by 804 / (402 × 16) = 0.125.
            var slope = tune.ResolutionSlope + (SlowMass1.Intercept - SlowMass2.Intercept) / ((Settings.Mass2 - Settings.Mass1) * k);
            // Continuing the example, SlowResolutionIntercept = -1000 - 99 × 16 × 0.125 = -1198.
            // ResolutionSlope still holds the old value here, so it must be assigned only after
            // both intercepts.
            tune.SlowResolutionIntercept = SlowMass1.Intercept - (Settings.Mass1 - 1) * k * (slope - tune.ResolutionSlope);
            // The fast intercept is anchored at FastMass1, using the slope change found from the
            // slow pair.
            tune.FastResolutionIntercept = FastMass1.Intercept - (Settings.Mass1 - 1) * k * (slope - tune.ResolutionSlope);
            tune.ResolutionSlope = slope;
            Result = tune;
            return true;
        }
    }
}
