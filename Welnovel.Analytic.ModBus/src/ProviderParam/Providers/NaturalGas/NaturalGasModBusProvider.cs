/*
 * Supplies one value from a natural-gas report to the ModBus layer. Its settings name a report
 * file, which selects a shared GasManager from GasManagerFactory, and a path into that report.
 * Whenever the manager publishes a new report or a setting changes, UpdateValue looks the path up
 * and publishes the result through Value and ValueChanged. An optional filter compares another
 * cell with an expected text and keeps the previous value on a mismatch. Settings are persisted as
 * a Base64 string.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using Welnovel.Chromatogram.Model.Helpers;

namespace Welnovel.Analytic.ModBus.ModBusParams.ProviderParam.Providers.NaturalGas
{
    public class NaturalGasModBusProvider : NotifyPropertyChanged, IProvider
    {
        private NaturalGasModBusProviderSettings _naturalGasSettings = new NaturalGasModBusProviderSettings();

        /// <summary>
        /// GasManager stays null, and no value is computed, until a settings property changes or
        /// the settings are replaced.
        /// </summary>
        public NaturalGasModBusProvider()
        {
            NaturalGasSettings.PropertyChanged += SettingsPropertyChanged;
        }

        private void GasWrapperChanged(object sender, EventArgs e)
        {
            UpdateValue();
        }

        /// <summary>
        /// When the filter is enabled with a path, the filter cell's text must equal FilterValue,
        /// ignoring case, or the method returns with Value unchanged. A missing filter cell also
        /// leaves Value unchanged. After that, a path that finds no row or column yields null. Any
        /// exception yields NaN, for example a null GasManager or wrapper, or a one-segment path.
        /// </summary>
        private void UpdateValue()
        {
            try
            {
                if (NaturalGasSettings.IsFilterEnabled && !string.IsNullOrEmpty(NaturalGasSettings.FilterValuePath))
                {
                    var filter = GasManager.GasFiltersWrapper[NaturalGasSettings.FilterValuePath];
                    if (filter == null || filter.Column == null)
                        return;
                    // A null cell compares as an empty string, so a FilterValue of "" matches it.
                    var val = filter.Column?.Value == null ? "" : filter.Column.Value.ToString();
                    if (!string.Equals(val, NaturalGasSettings.FilterValue, StringComparison.CurrentCultureIgnoreCase))
                        return;
                }
                var res = NaturalGasSettings == null ? null : GasManager.GasWrapper[NaturalGasSettings.ValuePath];
                if (res?.Row == null)
                {
                    Value = null;
                    return;
                }
                if (res.Column == null)
                {
                    Value = null;
                    return;
                }
                Value = res.Column.Value;
            }
            catch (Exception)
            {
                Value = Double.NaN;
            }
        }

        /// <summary>
        /// SettingsChanged is raised with the serialized settings first. The manager is fetched
        /// again on every property change, so a new FilePath switches to that file's manager. The
        /// GasManager setter then recomputes whenever the manager is non-null, so a ValuePath
        /// change can recompute twice.
        /// </summary>
        private void SettingsPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (SettingsChanged != null)
                SettingsChanged(Settings);
            GasManager = GasManagerFactory.Instance[_naturalGasSettings];
            // CheckValueType is raised after the new value is in place, so handlers see the value
            // for the new path.
            if (e.PropertyName == "ValuePath")
            {
                UpdateValue();
                if (CheckValueType != null)
                    CheckValueType(this);
            }
        }

        public string Id
        {
            get { return "NaturalGasModBusProvider"; }
        }

        public string Name
        {
            get { return "Природный газ"; }
        }

        /// <summary>
        /// Empty text restores default settings. Any assignment replaces the settings object, and
        /// with it the manager.
        /// </summary>
        public string Settings
        {
            get { return NaturalGasSettings.SerializeToBase64String(); }
            set { NaturalGasSettings = string.IsNullOrEmpty(value) ? new NaturalGasModBusProviderSettings() : value.DeserializeFromBase64String<NaturalGasModBusProviderSettings>(); }
        }

        public const string GasManagerPropertyName = "GasManager";
        private GasManager _gasManager;

        public const string NaturalGasSettingsPropertyName = "NaturalGasSettings";

        public NaturalGasModBusProviderSettings NaturalGasSettings
        {
            get { return _naturalGasSettings; }
            // The handler moves from the old settings object to the new one, so only the current
            // settings drive updates. Null settings give a null manager.
            set
            {
                if (_naturalGasSettings != null)
                    _naturalGasSettings.PropertyChanged -= SettingsPropertyChanged;
                SetProperty(ref _naturalGasSettings, value);
                if (_naturalGasSettings != null)
                    _naturalGasSettings.PropertyChanged += SettingsPropertyChanged;
                GasManager = GasManagerFactory.Instance[_naturalGasSettings];
            }
        }
        
        public GasManager GasManager
        {
            get { return _gasManager; }
            // Moves the GasWrapperChanged subscription to the new manager and recomputes at once,
            // so Value reflects the report already loaded.
            set
            {
                if (_gasManager != null)
                    _gasManager.GasWrapperChanged -= GasWrapperChanged;
                SetProperty(ref _gasManager, value);
                if (_gasManager != null)
                {
                    _gasManager.GasWrapperChanged += GasWrapperChanged;
                    UpdateValue();
                }
            }
        }

        public event Action<IProvider, object> ValueChanged;

        public event Action<string> SettingsChanged;

        public event Action<IProvider> CheckValueType;

        public IProvider CreateProvider()
        {
            return new NaturalGasModBusProvider();
        }

        public const string ValuePropertyName = "Value";
        private object _value;

        /// <summary>
        /// ValueChanged is raised on every assignment, even when the value is unchanged. When a
        /// report reload triggers it, it runs on the timer thread.
        /// </summary>
        public object Value
        {
            get { return _value; }
            set {
                SetProperty(ref _value, value);
                if (ValueChanged != null)
                    ValueChanged(this, value);
            }
        }


    }
}
