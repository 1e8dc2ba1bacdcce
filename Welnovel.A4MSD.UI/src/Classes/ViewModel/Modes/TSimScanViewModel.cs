/*
 * Wraps one TSimScan for editing. Masses and scan lengths are shown as text and written back into
 * the scan's ElementaryScans array. Each scan keeps its own list of settings files, chosen by
 * ionization type and polarity. Every change to the elementary scans or polarity goes through
 * CheckValues, which rebuilds the settings list, lets Validation correct the scan and then
 * refreshes all bindings. The parent passes a handler to the constructor and watches for
 * SettingsIndexStr to learn when the chosen settings file changes.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Welnovel.A4MSD.Model.Classes;
using Welnovel.A4MSD.Model.Classes.Modes;
using Welnovel.A4MSD.Model.Utils;

namespace Welnovel.A4MSD.UI.Classes.ViewModel.Modes
{
    public class TSimScanViewModel : BaseViewModel
    {
        private readonly TSimScan _;
        private readonly MSConfig _config;
        private readonly IScanSettings _gs;
        /// <summary>
        /// Public so the parent's handler compares against the exact name this class raises.
        /// </summary>
        public const string SettingsIndexStr = "SettingsIndex";

        public TSimScanViewModel(TSimScan scan, MSConfig config, IScanSettings gs,
                                 PropertyChangedEventHandler handler)
        {
            _ = scan;
            _config = config;
            _gs = gs;
            // The handler is attached only after the settings list is built, so the SettingsIndex
            // change made during construction does not reach the parent.
            CreateSettingsValues();
            PropertyChanged += handler;
        }

        public TSimScan Scan
        {
            get { return _; }
        }

        public string Name
        {
            get { return _.Name; }
            set
            {
                _.Name = value;
                OnPropertyChanged("Name");
            }
        }

        public double RetentionTime
        {
            get { return _.RetentionTime; }
            set
            {
                _.RetentionTime = value;
                OnPropertyChanged("RetentionTime");
            }
        }

        public double WindowWidth
        {
            get { return _.WindowWidth; }
            set
            {
                _.WindowWidth = value;
                OnPropertyChanged("WindowWidth");
            }
        }

        public string Masses
        {
            get { return GetMasses(); }
            set { SetMasses(value); }
        }

        private string GetMasses()
        {
            // Null elementary scans give a null string instead of an exception.
            return _.ElementaryScans?.GetSimString(a => a.Mass);
        }

        private void SetMasses(string value)
        {
            double[] values = value.GetSimMasses();
            if (values.Length == 0) return;
            // The array is requested at the parsed mass count. Every entry then gets its new mass,
            // with width reset to 1 and scan length to 0.1, so earlier scan lengths are lost
            // whenever masses are edited.
            ElementaryScan[] scans = _.ElementaryScans.MakeSize(values.Length);
            for (int i = 0; i < scans.Length; i++)
            {
                scans[i].Mass = values[i];
                scans[i].MassOrSimWidth = 1;
                scans[i].ScanLength = 0.1;
            }
            ApplyScans(scans);
        }

        public string ScanLengths
        {
          get { return _.ElementaryScans.GetSimString(a => a.ScanLength); }
            set
            {
                // Null text is treated as empty. Values are split on single spaces and accepted
                // only within 0 to positive infinity.
                double[] values = (value ?? "").Split(' ').GetDoubleValues(0, double.PositiveInfinity, false);
                if (values.Length != 0)
                {
                    // The size requested is the smaller of the current and parsed counts. For
                    // example, three scans with two values request two, and values beyond the
                    // current count are unused.
                    ElementaryScan[] scans = _.ElementaryScans.MakeSize(Math.Min(_.ElementaryScans.Length, values.Length));
                    for (int i = 0; i < scans.Length; i++)
                    {
                        scans[i].ScanLength = values[i];
                    }
                    ApplyScans(scans);
                }
                // Raised even when nothing was parsed, so the bound text rereads the stored
                // lengths.
                OnPropertyChanged("ScanLengths");
            }
        }

        public int PolarityType
        {
            get { return _.PolarityType; }
            set
            {
                _.PolarityType = value;
                CheckValues();
            }
        }

        private void ApplyScans(params ElementaryScan[] scans)
        {
            _.ElementaryScans = scans;
            CheckValues();
        }
    
        private int _settingsIndex;

        private SettingsFile[] _settingsValues;
        private MSDComboBoxValue[] _settingsIdsValues;

        public int SettingsIndex
        {
            get { return _settingsIndex; }
            set
            {
                // With an empty settings list the range is 0 to -1, so no index is accepted and
                // the stored id stays unchanged.
                if (Validation.InRange(value, 0, _settingsValues.Length - 1))
                {
                    _settingsIndex = value;
                    _.SettingsId = _settingsValues[value].FileName;
                    OnPropertyChanged(SettingsIndexStr);
                }
            }
        }

        public MSDComboBoxValue[] SettingsIdsValues
        {
            get { return _settingsIdsValues; }
            private set
            {
                _settingsIdsValues = value;
                OnPropertyChanged("SettingsIdsValues");
            }
        }

        private void CreateSettingsValues()
        {
            _settingsValues = _config.GetSettings(MSDHelper.GetPolarityType(_gs.IonizationType, PolarityType), _gs.IonizationType);
            SettingsIdsValues = MSDComboBoxValue.CreateSettingsValues(_settingsValues.Select(a => a.Name));

            string curSet = _.SettingsId;
            SettingsIndex = _settingsValues.IndexOf(curSet, set => string.IsNullOrEmpty(curSet) ? string.IsNullOrEmpty(set.FileName) : set.FileName == curSet, 0);
        }

        public void CheckValues()
        {
            CreateSettingsValues();
            // Runs after the settings list is rebuilt; the fast-scan flag comes from the global
            // settings.
            Validation.MakeValid(_gs.IsFastScan, 1, _.ElementaryScans);
            Validation.MakeValidSettings(_gs.IonizationType, _config, _);
            OnPropertyChanged("");
        }
    }
}
