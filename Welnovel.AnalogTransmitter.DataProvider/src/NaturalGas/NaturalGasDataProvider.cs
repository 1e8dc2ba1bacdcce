/*
 * Takes its data value from one cell of the current gas analysis. On construction it subscribes to
 * GasManager's wrapper-changed event. Each notification skips analyses older than the last one
 * seen, optionally compares a filter cell in the filters wrapper with an expected text, then reads
 * the double at ValuePath and raises a data change. Initialize runs the same handler once to pick
 * up an analysis already loaded, and settings changes are passed on as settings changes without
 * re-reading the value.
 */
using System;
using System.Windows.Controls;

namespace Welnovel.AnalogTransmitter.DataProvider.NaturalGas
{
    public class NaturalGasDataProvider : Provider
    {
        // --- Fields ---

        private NaturalGasDataProviderSettings _providerSettings;
        private double _value;

        /// <summary>
        /// Starting at the earliest date means an analysis loaded before provider creation is
        /// still taken.
        /// </summary>
        private DateTime _lastAnalysisDate = DateTime.MinValue;

        // --- Ctor ---

        public NaturalGasDataProvider()
        {
            Welnovel.AnalogTransmitter.DataProvider.NaturalGas.GasManager.Instance.GasWrapperChanged += GasWrapperChanged;
        }

        private void GasWrapperChanged(object sender, EventArgs e)
        {
            // Equal dates pass, so reloading the same analysis re-reads the value; only strictly
            // older analyses are skipped.
            if (GasManager.Instance.GasWrapper.Date < _lastAnalysisDate)
                return;

            // The date advances before the settings and filter checks, so an analysis rejected
            // below still sets the new threshold.
            _lastAnalysisDate = GasManager.Instance.GasWrapper.Date;


            // Without settings nothing is read and the previous value, initially 0, stays.
            if (ProviderSettings == null) return;
            if (ProviderSettings.IsFilterEnabled && !string.IsNullOrEmpty(ProviderSettings.FilterValuePath))
            {
                // The filter path is resolved in the filters wrapper, which exposes string
                // columns, while the value comes from the double-typed wrapper.
                GasBundle<string> filterBundle = GasManager.Instance.GasFiltersWrapper[ProviderSettings.FilterValuePath];
                if (filterBundle == null || filterBundle.Column == null) return;
                // A current-culture, case-insensitive comparison; a mismatch keeps the previous
                // value.
                if (!string.Equals(filterBundle.Column.Value, ProviderSettings.FilterValue, System.StringComparison.CurrentCultureIgnoreCase)) return;
            }

            // A null or empty ValuePath returns null here, while a non-empty path with fewer than
            // three parts makes the indexer throw.
            GasBundle<double> valueBundle = GasManager.Instance.GasWrapper[ProviderSettings.ValuePath];
            if (valueBundle == null || valueBundle.Column == null) return;

            _value = valueBundle.Column.Value;
            RaiseDataChanged();
        }

        ~NaturalGasDataProvider()
        {
            Welnovel.AnalogTransmitter.DataProvider.NaturalGas.GasManager.Instance.GasWrapperChanged -= GasWrapperChanged;
        }

        // --- Public properties ---

        public override UserControl Presenter
        {
            get
            {
                return new SettingsControl {Settings = ProviderSettings};
            }
        }

        public override string Settings
        {
            get { return ProviderSettings != null ? Helpers.Serializer.Serialize(ProviderSettings) : null; }
            set
            {
                ProviderSettings = Helpers.Serializer.Deserialize<Welnovel.AnalogTransmitter.DataProvider.NaturalGas.NaturalGasDataProviderSettings>(value) ?? new Welnovel.AnalogTransmitter.DataProvider.NaturalGas.NaturalGasDataProviderSettings();
                RaisePropertyChanged("Settings");
            }
        }

        private NaturalGasDataProviderSettings ProviderSettings
        {
            get { return _providerSettings; }
            set
            {
                if (_providerSettings != null) _providerSettings.PropertyChanged -= OnSettingsChanged;
                _providerSettings = value;
                if (_providerSettings != null) _providerSettings.PropertyChanged += OnSettingsChanged;
            }
        }

        private void OnSettingsChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // A changed path is not applied here; it takes effect on the next wrapper change or
            // Initialize call.
            RaiseSettingsChanged();
        }

        // --- Methods ---
        public override double GetDataItem()
        {
            return _value;
        }

        public override void Initialize()
        {
            // The handler ignores its sender and event args, so nulls are passed.
            GasWrapperChanged(null, null);
        }
    }
}
