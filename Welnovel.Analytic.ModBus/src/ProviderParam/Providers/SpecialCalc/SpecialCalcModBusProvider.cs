/*
 * Supplies one value from a special-calculation report to the ModBus layer. Each settings object
 * gets its own SpecialCalcManager. When the manager reports a new file, WrapperChanged applies a
 * date guard and an optional filter before copying the value at ValuePath into Value. _firstTime
 * lets the next evaluation bypass the date guard after settings change. Settings are persisted as
 * XML text.
 */
using System;
using System.Xml.Serialization;
using Welnovel.Chromatogram.Model.Helpers;

namespace Welnovel.Analytic.ModBus.ModBusParams.ProviderParam.Providers.SpecialCalc
{
    public class SpecialCalcModBusProvider : NotifyPropertyChanged, IProvider
    {
        public const string SpecialCalcSettingsPropertyName = "SpecialCalcSettings";
        private SpecialCalcModBusProviderSettings _specialCalcSettings;

        public const string ManagerPropertyName = "Manager";
        private SpecialCalcManager _manager;

        /// <summary>
        /// Clock time of the last accepted update, not the report's date. Reports dated before it
        /// are ignored.
        /// </summary>
        private DateTime _lastDate = DateTime.Now;
        private bool _firstTime;

        public SpecialCalcModBusProvider()
        {
            SpecialCalcSettings = new SpecialCalcModBusProviderSettings();
        }
        /// <summary>
        /// Example: after a value is accepted at 12:00:05, a report dated 12:00:00 is ignored and
        /// one dated 12:01:00 is taken. A report with no date is ignored unless _firstTime is set.
        /// The filter compares the text at FilterValuePath with FilterValue exactly and
        /// case-sensitively. A mismatch leaves Value, _lastDate and _firstTime unchanged.
        /// </summary>
        private void WrapperChanged(object sender, EventArgs e)
        {
            if (!_firstTime && _lastDate > Manager.SpecialCalcWrapper.Date)
                return;
            if (SpecialCalcSettings.IsFilterEnabled && !string.IsNullOrEmpty(SpecialCalcSettings.FilterValuePath))
                if (!Equals(Manager.SpecialCalcFiltersWrapper.GetValue(SpecialCalcSettings.FilterValuePath), SpecialCalcSettings.FilterValue))
                    return;
            Value = Manager.SpecialCalcWrapper.GetValue(SpecialCalcSettings.ValuePath);
            _lastDate = DateTime.Now;
            _firstTime = false;
        }

        /// <summary>
        /// Order of steps: a new manager for a new file, ValueChanged with the current value,
        /// CheckValueType for a new ValuePath, a forced re-evaluation, and finally SettingsChanged
        /// with the serialized settings.
        /// </summary>
        private void OnSettingsChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            _firstTime = true;
            if (e.PropertyName == "FilePath")
                Manager = new SpecialCalcManager(SpecialCalcSettings);
            ValueChanged?.Invoke(this, Value);
            if (e.PropertyName == "ValuePath")
                CheckValueType?.Invoke(this);
            WrapperChanged(null, null);
            SettingsChanged?.Invoke(Settings);
        }
        public string Id
        {
            get { return "SpecialCalcModBusProvider"; }
        }

        public string Name
        {
            get { return "Спецрасчёт"; }
        }

        public string Settings
        {
            // Null or unreadable XML deserializes to null, which the SpecialCalcSettings setter
            // turns into fresh default settings.
            get { return SpecialCalcSettings == null ? null : SpecialCalcSettings.Serialize(); }
            set { SpecialCalcSettings = value == null ? null : value.Deserialize<SpecialCalcModBusProviderSettings>(); }
        }

        public SpecialCalcModBusProviderSettings SpecialCalcSettings
        {
            get { return _specialCalcSettings; }
            set
            {
                // Null is replaced by default settings. Every assignment builds a new manager,
                // then forces an evaluation that ignores the date guard.
                if (_specialCalcSettings != null)
                    _specialCalcSettings.PropertyChanged -= OnSettingsChanged;
                SetProperty(ref _specialCalcSettings, value ?? new SpecialCalcModBusProviderSettings());
                if (_specialCalcSettings != null)
                {
                    _specialCalcSettings.PropertyChanged += OnSettingsChanged;
                    Manager = new SpecialCalcManager(_specialCalcSettings);
                }
                _firstTime = true;
                WrapperChanged(null,null);
            }
        }

        public SpecialCalcManager Manager
        {
            get { return _manager; }
            set
            {
                // Moves the WrapperChanged subscription and raises ValueChanged so listeners
                // re-read the current value.
                if (_manager != null)
                    _manager.WrapperChanged -= WrapperChanged;
                SetProperty(ref _manager, value);
                if (_manager != null)
                {
                    _manager.WrapperChanged += WrapperChanged;
                }
                ValueChanged?.Invoke(this, Value);
            }
        }

        public event Action<IProvider, object> ValueChanged;


        public event Action<string> SettingsChanged;

        public event Action<IProvider> CheckValueType;

        public IProvider CreateProvider()
        {
            return new SpecialCalcModBusProvider();
        }

        public const string ValuePropertyName = "Value";
        private object _value;

        public object Value
        {
            get { return _value; }
            // ValueChanged fires on every assignment. When a file reload triggers it, it runs on
            // the timer thread.
            set
            {
                SetProperty(ref _value, value);
                ValueChanged?.Invoke(this, value);
            }
        }


    }
}
