/*
 * Finds, for each of several masses, the ion offset voltage at which its peak is strongest, and
 * writes the outcome into the tune's ion offset range. IonOffsetSettings holds the masses and the
 * voltage sweep. IonOffsetTune.Run builds one scan per mass and steps both tune offsets together
 * across the sweep, while each IonOffsetMass collects one peak height per step plus its latest
 * scan. After the sweep, each mass's heights are reduced to a single voltage; if a scan fails, the
 * tune's original offsets are put back.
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
    [System.Xml.Serialization.XmlType("IonOffset")]
    public class IonOffsetSettings
    {
        /// <summary>
        /// Each mass is scanned from 2.5 below to 2.5 above it, a window of 5, which the scan
        /// duration divides by ScanRate.
        /// </summary>
        public const double MassDelta = 2.5;

        private List<int> _masses;

        /// <summary>
        /// Assigning null goes through the setter and creates an empty list, to which the two
        /// default masses are then added.
        /// </summary>
        public IonOffsetSettings(bool addMasses)
        {
            Masses = null;
            if (addMasses)
            {
                _masses.Add(69);
                _masses.Add(502);
            }
            ScanRate = 200;
            MinVoltage = -10;
            MaxVoltage = 0;
            StepVoltage = 0.1;
        }

        /// <summary>
        /// This parameterless form, which XmlSerializer needs, starts with no masses; IonOffsetTune
        /// uses the true form for its defaults.
        /// </summary>
        public IonOffsetSettings() : this(false)
        {
        }

        [System.Xml.Serialization.XmlAttribute]
        public List<int> Masses
        {
            get { return _masses; }
            set { _masses = value ?? new List<int>(); }
        }

        [System.Xml.Serialization.XmlAttribute]
        public double ScanRate { get; set; }

        [System.Xml.Serialization.XmlAttribute]
        public double MinVoltage { get; set; }

        [System.Xml.Serialization.XmlAttribute]
        public double MaxVoltage { get; set; }

        [System.Xml.Serialization.XmlAttribute]
        public double StepVoltage { get; set; }

        [System.Xml.Serialization.XmlAttribute]
        public bool UseMax { get; set; }

        /// <summary>
        /// Index 0 maps to MinVoltage; with the defaults, index 5 gives -10 + 0.1 × 5 = -9.5.
        /// </summary>
        public double Index2Voltage(double index)
        {
            return MinVoltage + StepVoltage*index;
        }
    }

    public class IonOffsetMass : NotifyPropertyChanged
    {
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

        /// <summary>
        /// Holds one peak height per voltage step, in step order, so an index converts to a voltage
        /// through Index2Voltage.
        /// </summary>
        private readonly List<double> _ionOffsetIndex2Height = new List<double>(4096);

        public IList<double> IonOffsetIndex2Height => _ionOffsetIndex2Height;

        /// <summary>
        /// The list changes in place without raising its own notification, so Run calls this after
        /// each addition.
        /// </summary>
        internal void RaiseIonOffset2HeightChanged()
        {
            RaisePropertyChanged("IonOffsetIndex2Height");
        }

        /// <summary>
        /// NaN until Run has evaluated this mass.
        /// </summary>
        private double _ionOffset = double.NaN;

        public double IonOffset
        {
            get { return _ionOffset; }
            set { SetProperty(ref _ionOffset, value); }
        }
    }

    public class IonOffsetTune : QueueItem
    {
        private IonOffsetSettings _settings;
        private Tune _result;

        private readonly List<IonOffsetMass> _masses = new List<IonOffsetMass>();

        public IonOffsetTune()
        {
            // Null installs defaults with the masses 69 and 502.
            Settings = null;
        }

        #region QueueItem Members

        public override string Name => Resources.IonOffsetTune;

        #endregion

        public IonOffsetSettings Settings
        {
            get { return _settings; }
            set { SetProperty(ref _settings, value ?? new IonOffsetSettings(true)); }
        }

        public Tune Result
        {
            get { return _result; }
            private set { SetProperty(ref _result, value); }
        }

        public IEnumerable<IonOffsetMass> Masses => _masses;

        private MethodScan CreateScan(int mass)
        {
            // The duration is 5 / ScanRate; the defaults give 5 / 200 = 0.025.
            return new MethodScan
            {
                MinMass = mass - IonOffsetSettings.MassDelta,
                MaxMass = mass + IonOffsetSettings.MassDelta,
                Duration = 5d/Settings.ScanRate
            };
        }

        /// <summary>
        /// Steps the ion offset from MinVoltage to MaxVoltage, scanning every mass (with calibration
        /// gas) at each step. Each mass takes the offset of its highest peak (UseMax) or else the
        /// lowest offset that reaches 90 % of it; the tune's IonOffsetMin and IonOffsetMax become those
        /// of the first and last mass. Result is the tune.
        /// </summary>
        protected override bool Run(QueueState state, System.Action checkCancellation)
        {
            Result = null;
            var tune = state.Tune;
            // An empty mass list or a non-positive step fails at once, before the mass list is
            // touched.
            if (Settings.Masses.Count == 0 || !(Settings.StepVoltage > 0)) return false;
            _masses.Clear();
            // Creates one IonOffsetMass per configured mass, in the same order as the scans built
            // from Settings.Masses.
            _masses.AddRange(Settings.Masses.Select(mass => new IonOffsetMass()));
            state.SetCalibrationGas(checkCancellation);
            var method = Method.Create(Settings.Masses.Select(CreateScan));
            Log.Instance.Info("METHOD:" + System.Environment.NewLine + method);
            // Keeps the original offsets so they can be restored if a scan fails.
            double offsetMin = tune.IonOffsetMin, offsetMax = tune.IonOffsetMax;
            // Rounding absorbs a quotient that falls just short of a whole number; the defaults
            // give round(10 / 0.1) + 1 = 101 steps, with both ends included.
            var count = (int)System.Math.Round((Settings.MaxVoltage - Settings.MinVoltage) / Settings.StepVoltage) + 1;
            for (var index = 0; index < count; index++)
            {
                checkCancellation();
                // Min and max are set equal, so the whole tune runs at this one offset.
                tune.IonOffsetMin = tune.IonOffsetMax = Settings.Index2Voltage(index);
                if (!state.Msd.SendMethodAndScan(method, tune, state.Noise, null, scan =>
                    {
                        // ScanIndex selects the mass at the same position as its scan in the
                        // method.
                        var mass = _masses[scan.ScanIndex];
                        mass.ScanBuilded = scan.Clone();
                        mass.IonOffsetIndex2Height.Add(scan.Values.Count > 0 ? scan.Values.Max() : 0);
                        mass.RaiseIonOffset2HeightChanged();
                    }))
                {
                    tune.IonOffsetMin = offsetMin;
                    tune.IonOffsetMax = offsetMax;
                    return false;
                }
            }
            foreach (var mass in _masses)
            {
                var heights = mass.IonOffsetIndex2Height;
                var max = heights.Max();
                // Without UseMax, the first index reaching 90 % of the peak wins: heights {2, 8,
                // 9.5, 10, 7} give a threshold of 9 and index 2, which is -9.8 with the defaults.
                var index = Settings.UseMax ? heights.IndexMax() : heights.ToList().FindIndex(height => height >= max * 0.9);
                mass.IonOffset = Settings.Index2Voltage(index);
            }
            // Min comes from the first configured mass and max from the last; with the defaults,
            // those are 69 and 502.
            tune.IonOffsetMin = _masses.First().IonOffset;
            tune.IonOffsetMax = _masses.Last().IonOffset;
            // Result refers to the same tune object that state holds.
            Result = tune;
            return true;
        }
    }
}
