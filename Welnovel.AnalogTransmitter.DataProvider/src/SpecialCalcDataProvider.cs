/*
 * A transmitter data provider whose value is one parameter read from the special calc report file.
 * Its settings travel as a serialized string. Each new settings object gets a new
 * SpecialCalcManager, and reloads of that manager's wrapper, as well as any settings edit, raise
 * DataChanged. The plugin class hands out a fresh provider on each request.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Welnovel.AnalogTransmitter.DataProvider.Helpers;
using Welnovel.AnalogTransmitter.DataProvider.SpecialCalc;
using Welnovel.Panel.Plugin.Common;

namespace Welnovel.AnalogTransmitter.DataProvider
{
    public class SpecialCalcDataProvider : Provider
    {
        public const string ManagerPropertyName = "Manager";
        SpecialCalcManager _manager;
        public SpecialCalcManager Manager
        {
            get { return _manager; }
            set
            {
                // The old manager is unhooked before the swap, so its later reloads no longer
                // raise DataChanged here.
                if (_manager != null)
                    _manager.WrapperChanged -= WrapperChanged;
                SetProperty(ref _manager, value, ManagerPropertyName);
                if (_manager != null)
                    _manager.WrapperChanged += WrapperChanged;
            }
        }

        void WrapperChanged(object sender, EventArgs e)
        {
            RaiseDataChanged();
        }

        #region Overrides of Provider

        public override UserControl Presenter
        {
            get
            {
                // Each read builds a new settings control bound to this provider.
                return new SettingsControl { Provider = this };
            }
        }

        public override string Settings
        {
            get { return SpecialCalcSettings != null ? Serializer.Serialize(SpecialCalcSettings) : null; }
            // A null string, or a deserialization that yields null, falls back to default
            // settings. Assigning goes through SpecialCalcSettings, so it always builds a new
            // manager and rereads the file.
            set { SpecialCalcSettings = (value != null ? Serializer.Deserialize<SpecialCalcDataProviderSettings>(value) : null) ?? new SpecialCalcDataProviderSettings(); }
        }

        public const string SpecialCalcSettingsPropertyName = "SpecialCalcSettings";
        /// <summary>
        /// The field initializer bypasses the setter, so this first instance has no change
        /// subscription and no manager until it is assigned or GetDataItem runs.
        /// </summary>
        SpecialCalcDataProviderSettings _specialCalcSettings = new SpecialCalcDataProviderSettings();
        public SpecialCalcDataProviderSettings SpecialCalcSettings
        {
            get { return _specialCalcSettings; }
            set
            {
                if (_specialCalcSettings != null)
                    _specialCalcSettings.PropertyChanged -= OnSettingsChanged;
                // Null is replaced with defaults, so the block below runs on every assignment.
                SetProperty(ref _specialCalcSettings, value ?? new SpecialCalcDataProviderSettings(), SpecialCalcSettingsPropertyName);
                if (_specialCalcSettings != null)
                {
                    _specialCalcSettings.PropertyChanged += OnSettingsChanged;
                    Manager = new SpecialCalcManager(_specialCalcSettings);
                }
            }
        }

        void OnSettingsChanged(object sender, PropertyChangedEventArgs e)
        {
            // SettingsChanged fires before DataChanged for every settings property, not only for
            // the value path.
            RaiseSettingsChanged();
            RaiseDataChanged();
        }


        /// <summary>
        /// Builds a manager for the current settings if none exists yet; a missing parameter or
        /// unread file gives 0 through the wrapper's default value.
        /// </summary>
        public override double GetDataItem()
        {
            if (_manager == null)
                Manager = new SpecialCalcManager(SpecialCalcSettings);
            // Only ValuePath is read here; the filter settings and the string reader play no part
            // in the value.
            return _manager.SpecialCalcWrapper.GetValue(SpecialCalcSettings.ValuePath);
        }

        public override void Initialize()
        {
        }

        #endregion
    }

    /// <summary>
    /// Exposes the provider under a fixed Id and display name.
    /// </summary>
    public class SpecialCalcDataProviderPlugin : ITransmitterDataProviderPlugin
    {
        public string Id => "SpecialCalcDataProviderPlugin";
        public string Name => "Спецрасчёт";
        public ITransmitterDataProvider GetProvider()
        {
            return new SpecialCalcDataProvider();
        }
    }
}
