/*
 * Holds runtime model configuration: change-notifying flags, four settings-file lists split by
 * ionization and polarity, and delegates assigned from outside for conversions and dialogs. The
 * property setters raise PropertyChanged only when the value changes, except SettingsFilled, which
 * raises it on every assignment. GetSettings returns null until FillSettings has run. FillSettings
 * rebuilds all four lists and then fires SettingsFilesUpdated. Default values come from the
 * Converter delegate and fall back to a NaN-filled ConverterResult.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.IO;
using Welnovel.A4MSD.Model.Classes.Modes;

namespace Welnovel.A4MSD.Model.Classes
{
    public class MSConfig : INotifyPropertyChanged
    {
        /// <summary>
        /// SessionTime passes this name to PropertyChanged. Because the setter compares doubles
        /// with ==, a NaN stored and assigned again never compares equal, so it raises the event
        /// every time.
        /// </summary>
        public const string SessionTimeStr = "SessionTime";
        private double _sessionTime;
	    public double SessionTime
	    {
	        get { return _sessionTime; }
	        set
	        {
	            if (_sessionTime == value) return;

	            _sessionTime = value;
                OnPropertyChanged(SessionTimeStr);
	        }
	    }

        public const string DirectInputPresentStr = "DirectInputPresent";
        private bool _directInputPresent;
	    public bool DirectInputPresent
	    {
	        get { return _directInputPresent; }
            set
	        {
	            if (_directInputPresent == value) return;

	            _directInputPresent = value;
                OnPropertyChanged(DirectInputPresentStr);
	        }
	    }

        public const string DirectInputTypeStr = "DirectInputType";
        private int _directInputType;

        public int DirectInputType
	    {
	        get { return _directInputType; }
            set
	        {
	            if (_directInputType == value) return;

	            _directInputType = value;
                OnPropertyChanged(DirectInputTypeStr);
	        }
	    }

        public const string ChemicalIonisationPresentStr = "ChemicalIonisationPresent";
        private bool _chemicalIonisationPresent;

        public bool ChemicalIonisationPresent
	    {
	        get { return _chemicalIonisationPresent; }
            set
	        {
	            if (_chemicalIonisationPresent == value) return;

	            _chemicalIonisationPresent = value;
                OnPropertyChanged(ChemicalIonisationPresentStr);
	        }
	    }

        private bool _adminMode;
        public bool AdminMode
        {
            get { return _adminMode; }
            set
            {
                if (_adminMode == value) return;
                _adminMode = value;

                OnPropertyChanged("AdminMode");
            }
        }

        private bool _settingsFilled;
        public bool SettingsFilled
        {
            get { return _settingsFilled; }
            set
            {
                // This setter has no equality check, so every assignment raises PropertyChanged,
                // including the one FillSettings makes.
                _settingsFilled = value;
                OnPropertyChanged("SettingsFilled");
            }
        }

        /// <summary>
        /// Null until FillSettings runs. Afterwards each array starts with a SettingsFile whose
        /// FileName is null, unless the source already had a null or empty entry.
        /// </summary>
        public SettingsFile[] EIPlusFiles { get; private set; }
        public SettingsFile[] EIMinusFiles { get; private set; }

        public SettingsFile[] CIPlusFiles { get; private set; }
        public SettingsFile[] CIMinusFiles { get; private set; }

        /// <summary>
        /// Raised once per FillSettings call, after all four arrays have been replaced.
        /// </summary>
        public event Action SettingsFilesUpdated;

        protected void OnSetttingsFilesUpdated()
        {
            // The delegate is copied to a local first, so an unsubscribe between the null check
            // and the call cannot leave a null delegate to invoke.
            var handler = SettingsFilesUpdated;
            if (handler != null)
                handler();
        }

        /// <summary>
        /// Maps a settings file, polarity and ionization to default gain, emission current and
        /// multiplier voltage. When it is null, every GetDefValues overload returns
        /// ConverterResult.Default().
        /// </summary>
        public Func<ScanParam, ConverterResult> Converter { get; set; }

        /// <summary>
        /// Gives a value for one scan's mass range and length. Convert(DeviceScan[], bool) adds
        /// these values up over all scans.
        /// </summary>
        public Func<ScanConvertParam, double> ScanConverter { get; set; }

        public Func<string> ShowProjectDialog { get; set; }

        public Action<string> ShowMessage { get; set; }

        public Func<double[], double[]> ShowParams { get; set; }

        public Action<string, string> StoreValue { get; set; }

        public Func<string, string> LoadValue { get; set; }

        public Func<string, Action, Action<double>> CancelWithProgress { get; set; }

        /// <summary>
        /// Reads only DefEmmissionCurrent, so the result is NaN when the segment has no scans or
        /// Converter is unset.
        /// </summary>
        public double GetDefEmissionCurrent(Segment segment, int ionizationType)
        {
            return GetDefValues(segment, ionizationType).DefEmmissionCurrent;
        }

        public double GetDefGain(Segment segment, int ionizationType)
        {
            return GetDefValues(segment, ionizationType).DefGain;
        }

        /// <summary>
        /// Uses only the first scan's SettingsId and PolarityType, so a segment whose scans differ
        /// gets the first scan's defaults. A null Scans array throws from Any().
        /// </summary>
        public ConverterResult GetDefValues(Segment segment, int ionizationType)
        {
            if (!segment.Scans.Any()) return ConverterResult.Default();

            SetupScan scan = segment.Scans.First();
            return Convert(new ScanParam(scan.SettingsId, scan.PolarityType, ionizationType));
        }

        public ConverterResult GetDefValues(SetupScan setupScan, int ionizationType)
        {
            return Convert(new ScanParam(setupScan.SettingsId, setupScan.PolarityType, ionizationType));
        }

        public ConverterResult GetDefValues(TSimChinaMode tSimMode, int ionizationType)
        {
            return Convert(new ScanParam(tSimMode.SettingsId, tSimMode.PolarityType, ionizationType));
        }

        /// <summary>
        /// Reads Converter into a local once, so the null check and the call use the same delegate.
        /// </summary>
        private ConverterResult Convert(ScanParam scanParam)
        {
            Func<ScanParam, ConverterResult> converter = Converter;
            if (converter == null)
                return ConverterResult.Default();

            return converter(scanParam);
        }

        /// <summary>
        /// Example: two scans that each convert to 0.5 give 1.0. An empty array gives 0, while a
        /// null ScanConverter gives NaN whatever the scans are.
        /// </summary>
        public double Convert(DeviceScan[] scans, bool fastScan)
        {
            Func<ScanConvertParam, double> scanConverter = ScanConverter;
            if (scanConverter == null)
                return Double.NaN;

            return scans.Sum(a => scanConverter(
                new ScanConvertParam
                {
                    FastScan = fastScan, 
                    MinMass = a.MinMass, 
                    MaxMass = a.MaxMass,
                    ScanLength = a.ScanLength
                }));
        }

        public void FillSettings(IEnumerable<string> eiPlus, IEnumerable<string> eiMinus, IEnumerable<string> ciPlus, IEnumerable<string> ciMinus)
        {
            // Set first, so SettingsFilled handlers run while the arrays still hold their previous
            // contents and before SettingsFilesUpdated fires.
            SettingsFilled = true;
            // Prepends one blank entry unless the input already contains a null or empty name; a
            // null input yields only the blank entry. Example: {"a.cfg"} gives [null, a.cfg],
            // while {"", "b.cfg"} gives ["", b.cfg] with nothing added. The input is enumerated
            // twice.
            Func<IEnumerable<string>, SettingsFile[]> generator = settings =>
            {
                List<SettingsFile> list = new List<SettingsFile>();
                if (settings != null)
                {
                    if (!settings.Any(string.IsNullOrEmpty))
                    {
                        list.Add(new SettingsFile(null));
                    }

                    list.AddRange(settings.Select(set => new SettingsFile(set)));
                }
                else
                {
                    list.Add(new SettingsFile(null));
                }

                return list.ToArray();
            };

            EIPlusFiles = generator(eiPlus);
            EIMinusFiles = generator(eiMinus);
            CIPlusFiles = generator(ciPlus);
            CIMinusFiles = generator(ciMinus);
            
            OnSetttingsFilesUpdated();
        }

        /// <summary>
        /// Any polarity other than Positive selects the minus list. Ionization codes other than EI
        /// and CI throw MSDException.
        /// </summary>
        public SettingsFile[] GetSettings(int polarityType, int ionizationType)
        {
            if (ionizationType == IonizationType.EI)
            {
                return polarityType == PolarityType.Positive ? EIPlusFiles : EIMinusFiles;
            }

            if (ionizationType == IonizationType.CI)
            {
                return polarityType == PolarityType.Positive ? CIPlusFiles : CIMinusFiles;
            }

            throw new MSDException(string.Format("Неизвестный тип ионизации {0}", ionizationType));
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }

    public class SettingsFile
    {
        public string Name { get; private set; }
        public string FileName { get; private set; }
        public SettingsFile(string fileName)
        {
            FileName = fileName;
            // Name is the file name without its directory or extension, and null for a null or
            // empty path. Example: "cfg/a.ini" gives "a".
            Name = String.IsNullOrEmpty(fileName) ? null : Path.GetFileNameWithoutExtension(fileName);
        }
    }

    public struct ConverterResult
    {
        /// <summary>
        /// NaN marks a missing default. IsFake checks only gain and emission current, so
        /// DefMultiplierVoltage does not affect it.
        /// </summary>
        private const double cDefGain = Double.NaN;
        private const double cDefEmissionCurrent = Double.NaN;

        public double DefGain;
        public double DefEmmissionCurrent;
        public double DefMultiplierVoltage;

        public static ConverterResult Default()
        {
            return new ConverterResult
                       {
                           DefGain = cDefGain,
                           DefEmmissionCurrent = cDefEmissionCurrent,
                           DefMultiplierVoltage = Double.NaN
                       };
        }

        /// <summary>
        /// True for Default(), and also for any converter result that returns NaN in both fields.
        /// </summary>
        public bool IsFake()
        {
            return Double.IsNaN(DefGain) && Double.IsNaN(DefEmmissionCurrent);            
        }
    }

    public class ScanConvertParam : IMinMaxMass
    {
        public bool FastScan { get; set; }
        public double MaxMass { get; set; }
        public double MinMass { get; set; }

        public double ScanLength { get; set; }
    }

    public struct ScanParam
    {
        /// <summary>
        /// Chaining to this() zero-fills the backing fields. Older C# requires this before a struct
        /// constructor assigns auto-properties.
        /// </summary>
        public ScanParam(string fileName, int polarityType, int ionizationType) : this()
        {
            FileName = fileName;
            PolarityType = polarityType;
            IonizationType = ionizationType;
        }

        public string FileName { get; private set; }
        public int PolarityType { get; private set; }
        public int IonizationType { get; private set; }
    }

}
