/*
 * Measures how the detector signal grows with multiplier voltage and turns that into detector
 * coefficients for the current tune. CoeffsSettings supplies the mass and scan rate of a narrow
 * single-mass method. CoeffsTune.Run first records ten repeat heights at the tune's own settings,
 * then one height per multiplier step, filling the lists that its read-only properties expose. Run
 * writes the fitted coefficients into state.Tune and into Result, and clears its lists at the
 * start so each run begins empty.
 */
using System.Linq;
using System.Collections.Generic;
using Welnovel.Msd.AutoTune.Properties;
using Welnovel.Msd.Communication;
using Welnovel.Msd.Communication.Frames;
using Welnovel.Msd.Communication.Helpers;
using Welnovel.Msd.Communication.Scanning;
using Welnovel.Msd.Communication.Web;
using Welnovel.Msd.AutoTune.Helpers;

namespace Welnovel.Msd.AutoTune.Tunes
{
    [System.Xml.Serialization.XmlType("Coeffs")]
    public class CoeffsSettings
    {
        /// <summary>
        /// Half-width of the scan window around Mass; with the default Mass of 100 the window runs
        /// from 99.9998 to 100.0002.
        /// </summary>
        public const double MassDelta = 0.0002;

        /// <summary>
        /// These defaults apply whenever CoeffsTune is given null settings, because its setter then
        /// builds a fresh instance.
        /// </summary>
        public CoeffsSettings()
        {
            Mass = 100;
            ScanRate = 0.01;
        }

        [System.Xml.Serialization.XmlAttribute]
        public int Mass { get; set; }

        [System.Xml.Serialization.XmlAttribute]
        public double ScanRate { get; set; }
    }

    public class CoeffsTune : QueueItem
    {
        private CoeffsSettings _settings;
        private IList<double> _result;
        private ScanBuilded _scanBuilded;
        private double _avgHeight;
        private double _rsdHeight;

        public CoeffsTune()
        {
            // Passing null makes the Settings setter install a default CoeffsSettings, so Settings
            // is never null after construction.
            Settings = null;
        }

        #region QueueItem Members

        public override string Name => Resources.CoeffsTune;

        #endregion

        public CoeffsSettings Settings
        {
            get => _settings;
            set => SetProperty(ref _settings, value ?? new CoeffsSettings());
        }

        public IList<double> Result
        {
            get => _result;
            private set => SetProperty(ref _result, value);
        }

        public ScanBuilded ScanBuilded
        {
            get => _scanBuilded;
            // Raises ScanBuilded on every assignment, without comparing against the previous
            // value.
            private set
            {
                _scanBuilded = value;
                RaisePropertyChanged("ScanBuilded");
            }
        }

        /// <summary>
        /// Pairs of (multiplier voltage, peak height) for every step, including steps whose height
        /// is zero.
        /// </summary>
        public IList<KeyValuePair<double, double>> Multiplier2Height => _multiplier2Height;

        public IList<double> Heights => _heights;

        public double AvgHeight
        {
            get => _avgHeight;
            private set => SetProperty(ref _avgHeight, value);
        }

        public double RsdHeight
        {
            get => _rsdHeight;
            private set => SetProperty(ref _rsdHeight, value);
        }

        /// <summary>
        /// Pairs of (gain, voltage) only for steps with a positive height, because the fit takes
        /// the logarithm of both.
        /// </summary>
        public IList<KeyValuePair<double, double>> Gain2Multiplier => _gain2Multiplier;

        private readonly IList<KeyValuePair<double, double>> _multiplier2Height = new List<KeyValuePair<double, double>>(4096);
        private readonly IList<double> _heights = new List<double>(1024);
        private readonly List<KeyValuePair<double, double>> _gain2Multiplier = new List<KeyValuePair<double, double>>(4096);

        /// <summary>
        /// At the tune's multiplier voltage the peak of Mass is measured 10 times (average and relative
        /// deviation); then the multiplier is stepped from 800 V to the instrument's limit. Each
        /// height, relative to the average at the tune's gain, gives the gain at that voltage, and
        /// ln(voltage) over ln(gain) is fitted by a parabola: its coefficients are the tune's detector
        /// coefficients (Result).
        /// </summary>
        protected override bool Run(QueueState state, System.Action checkCancellation)
        {
            // Result and the lists are reset first, so a failed run leaves Result null and holds
            // no data from an earlier run.
            Result = null;
            _heights.Clear();
            _multiplier2Height.Clear();
            _gain2Multiplier.Clear();
            var tune = state.Tune;
            state.SetCalibrationGas(checkCancellation);
            // Duration is the window width over the scan rate; with the defaults it is 2 × 0.0002
            // / 0.01 = 0.04.
            var method = Method.Create(new MethodScan
            {
                MinMass = Settings.Mass - CoeffsSettings.MassDelta,
                MaxMass = Settings.Mass + CoeffsSettings.MassDelta,
                Duration = 2 * CoeffsSettings.MassDelta / Settings.ScanRate
            });
            Log.Instance.Info("METHOD:" + System.Environment.NewLine + method);
            // The first callback sets ten repeats on each segment, so the scan callback adds one
            // maximum per repeat; an empty scan counts as height 0.
            if (!state.Msd.SendMethodAndScan(method, tune, state.Noise, writableMethod => { foreach (var segment in writableMethod.Segments) segment.NumRepeats = 10; },
                    scan =>
                    {
                        ScanBuilded = scan.Clone();
                        _heights.Add(scan.Values.Count > 0 ? scan.Values.Max() : 0);
                    }))
                return false;
            // If no scan arrived, the average is 0 and the check below ends the run; the negated
            // test also rejects NaN.
            AvgHeight = _heights.Count > 0 ? _heights.Average() : 0;
            RsdHeight = _heights.Rsd();
            RaisePropertyChanged("Heights");
            if (!(AvgHeight > 0)) return false;

            var maxVoltage = state.Msd.Connection.Context.Configuration.MaxMultiplierVoltage;
            // Steps through 800, 900 and so on up to and including maxVoltage; if maxVoltage is
            // below 800, no step runs and the count check fails.
            for (var voltage = 800.0; voltage <= maxVoltage; voltage += 100)
            {
                checkCancellation();
                var height = 0.0;
                // The segment callback captures this value and sets every segment's multiplier to
                // this step's voltage.
                var multiplier = voltage;
                if (!state.Msd.SendMethodAndScan(method, tune, state.Noise, writableMethod => { foreach (var segment in writableMethod.Segments) segment.Multiplier = multiplier; },
                        scan => height = scan.Values.Count > 0 ? scan.Values.Max() : 0))
                    return false;
                _multiplier2Height.Add(new KeyValuePair<double, double>(voltage, height));
                if (height > 0)
                    _gain2Multiplier.Add(new KeyValuePair<double, double>(tune.DetectorGain * height / AvgHeight, voltage));
            }
            RaisePropertyChanged("Multiplier2Height");
            RaisePropertyChanged("Gain2Multiplier");
            // At least three points are needed for a second-degree fit.
            if (_gain2Multiplier.Count < 3) return false;
            var coeffs = Polynomial.CalcCoeffs(_gain2Multiplier.Select(pair => new KeyValuePair<double, double>(System.Math.Log(pair.Key), System.Math.Log(pair.Value))).ToArray(), 2, false);
            // Overwrites the coefficients of the shared tune; Result holds the same values as a
            // list.
            tune.DetectorCoeffs = coeffs.ToArray();
            Result = coeffs.ToList();
            return true;
        }
    }
}
