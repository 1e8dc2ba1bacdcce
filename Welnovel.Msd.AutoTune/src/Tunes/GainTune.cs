/*
 * Defines an XML-serializable gain tune step. GainSettings holds the target mass, scan rate,
 * target peak height and tolerance. GainTune, a queue item, uses them to scan a narrow window
 * around the mass again and again, rescaling the detector gain in the shared tune state. Each scan
 * is published through ScanBuilded, and the accepted gain through Result, both raising change
 * notifications.
 */
namespace Welnovel.Msd.AutoTune.Tunes
{
    using Welnovel.Msd.Communication;
    using Welnovel.Msd.Communication.Frames;
    using Welnovel.Msd.Communication.Scanning;
    using Welnovel.Msd.Communication.Web;
    using System.Xml.Serialization;

    /// <summary>
    /// The XmlType name makes these settings serialize as a "Gain" element with attribute-only
    /// values.
    /// </summary>
    [XmlType("Gain")]
    public class GainSettings
    {
        /// <summary>
        /// Half-width of the gain scan window around Mass.
        /// </summary>
        public const int MassDelta = 5;

        /// <summary>
        /// Defaults: mass 100 at rate 10, target height 100000 with tolerance 2000.
        /// </summary>
        public GainSettings()
        {
            Mass = 100;
            ScanRate = 10;
            Height = 100000;
            HeightDelta = 2000;
        }

        [XmlAttribute]
        public int Mass { get; set; }

        [XmlAttribute]
        public double ScanRate { get; set; }

        [XmlAttribute]
        public double Height { get; set; }

        [XmlAttribute]
        public double HeightDelta { get; set; }
    }

    public partial class GainTune : QueueItem
    {
        private GainSettings _settings;
        private double? _result;
        private ScanBuilded _scanBuilded;

        public override string Name
        {
            get { return Properties.Resources.GainTune; }
        }

        public GainSettings Settings
        {
            get { return _settings; }
            // Null settings become defaults, so Settings is never null after construction.
            set { SetProperty(ref _settings, value ??  new GainSettings()); }
        }

        public double? Result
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

        public GainTune()
        {
            // Goes through the setter, so the step starts with default GainSettings.
            Settings = null;
        }

        /// <summary>
        /// Scans the mass (±MassDelta) with calibration gas and scales the detector gain until the
        /// peak height is within HeightDelta of Height (at most 10 tries); Result is the gain.
        /// </summary>
        protected override bool Run(QueueState state, System.Action checkCancellation)
        {
            // Cleared first so that a failed or cancelled run leaves Result null.
            Result = null;
            state.SetCalibrationGas(checkCancellation);
            // With defaults (mass 100, rate 10) the window is 95 to 105, scanned over 10 / 10 =
            // 1.0.
            var method = Method.Create(new MethodScan
            {
                MinMass = Settings.Mass - GainSettings.MassDelta,
                MaxMass = Settings.Mass + GainSettings.MassDelta,
                Duration = 2.0 * GainSettings.MassDelta / Settings.ScanRate
            });
            AutoTune.Log.Instance.Info("METHOD:" + System.Environment.NewLine + method);
            for (var i = 0; i < 10; i++)
            {
                checkCancellation();
                ScanBuilded scanBuilded = null;
                // The callback keeps a clone of the last scan; a failed send or no scan at all
                // ends the step with false.
                if (!state.Msd.SendMethodAndScan(method, state.Tune, state.Noise, null, scan => scanBuilded = scan.Clone()) || scanBuilded == null)
                    return false;
                ScanBuilded = scanBuilded;
                var height = scanBuilded.CalcPeakInfo().Height;
                // The negated comparison also rejects NaN, and it keeps the division below from
                // using zero.
                if (!(height > 0))
                    return false;
                if (System.Math.Abs(height - Settings.Height) <= Settings.HeightDelta)
                {
                    Result = state.Tune.DetectorGain;
                    return true;
                }
                // Gain is scaled by target over measured height; e.g. 80000 against 100000
                // multiplies it by 1.25.
                state.Tune.DetectorGain *= Settings.Height / height;
            }
            // After ten out-of-tolerance scans the step fails, leaving DetectorGain at its last
            // adjusted value.
            return false;
        }
    }
}
