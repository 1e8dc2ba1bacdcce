/*
 * Turns the global error bus for a configured channel into a transmitter signal. The constructor
 * subscribes to the shared GlobalErrorsBuses and to its own settings; a bus change on the
 * configured channel, or any settings change, raises DataChanged, after which consumers read
 * GetDataItem. That method either reports whether any of three error counters is non-zero or masks
 * one source's counter with the chosen bit, and CorrectValue then applies the On or Off meaning.
 */
namespace Welnovel.AnalogTransmitter.DataProvider.GlobalError
{
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using Welnovel.AnalogTransmitter.DataProvider.Helpers;
    using Welnovel.Converter.Logger;
    using Welnovel.GlobalError.Storage;
    using Welnovel.Panel.Common.Helpers;
    using Welnovel.Panel.Common.Primitives.Helpers;

    /// <summary>
    /// Провайдер сигнала общей авари
    /// </summary>
    public class GlobalErrorDataProvider : Provider, IBoolTransmitterDataProvider
    {
        /// <summary>
        /// Имя свойства Настроек
        /// </summary>
        public const string GlobalErrorDataProviderSettingsPropertyName = "GlobalErrorDataProviderSettings";
        /// <summary>
        /// Starts with default settings, so GetDataItem works before any Settings string is
        /// applied.
        /// </summary>
        private GlobalErrorDataProviderSettings _globalErrorDataProviderSettings = new GlobalErrorDataProviderSettings();

        /// <summary>
        /// создание экземпляра класса GlobalErrorDataProvider
        /// </summary>
        public GlobalErrorDataProvider()
        {
            _globalErrorDataProviderSettings.PropertyChanged += OnSettingsChanged;
            GlobalErrorsBuses.Instance.ItemChanged += ItemChanged;
        }

        private void ManagerChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Changes on other channels are ignored; the channel is read at event time, so a new
        /// Channel setting applies from the next event.
        /// </summary>
        private void ItemChanged(GlobalErrorsBus bus)
        {
            if (bus.Channel != GlobalErrorDataProviderSettings.Channel)
                return;
            RaiseDataChanged();
        }

        /// <summary>
        /// Внешнее представления
        /// </summary>
        public override UserControl Presenter
        {
            get
            {
                var view = new GlobalErrorDataProviderSettingsControl();
                // Binding through the property rather than to the object lets the view follow a
                // settings object that the Settings setter replaces later.
                var binding = new System.Windows.Data.Binding(GlobalErrorDataProviderSettingsPropertyName) { Source = this };
                view.SetBinding(FrameworkElement.DataContextProperty, binding);
                return view;
            }
        }

        /// <summary>
        /// Настройки провайдера в представлении XML
        /// </summary>
        public override string Settings
        {
            get
            {
                return Welnovel.Panel.Common.Primitives.Helpers.Serializer.SerializeToStrig(GlobalErrorDataProviderSettings);
            }
            set
            {
                // Unreadable XML is logged and the current settings stay; the Settings change is
                // raised either way.
                try
                {
                    GlobalErrorDataProviderSettings =
                        Welnovel.Panel.Common.Primitives.Helpers.Serializer.DeserializeFromString<GlobalErrorDataProviderSettings>(value);
                }
                catch (Exception exc)
                {
                    EventsLogger.Error(this, exc, "{0236BC2B-16CF-474B-ADFA-C35959205A73}");
                }
                RaisePropertyChanged("Settings");
            }
        }

        /// <summary>
        /// Настройки провайдера
        /// </summary>
        public GlobalErrorDataProviderSettings GlobalErrorDataProviderSettings
        {
            get { return _globalErrorDataProviderSettings; }
            set
            {
                // Moves the PropertyChanged handler to the new object, so only the current
                // settings drive updates.
                if (_globalErrorDataProviderSettings != null)
                    _globalErrorDataProviderSettings.PropertyChanged -= OnSettingsChanged;
                // Null is replaced by default settings, so the property never holds null.
                if (value == null)
                    value = new GlobalErrorDataProviderSettings();
                SetProperty(ref _globalErrorDataProviderSettings, value,
                            GlobalErrorDataProviderSettingsPropertyName);
                if (_globalErrorDataProviderSettings != null)
                    _globalErrorDataProviderSettings.PropertyChanged += OnSettingsChanged;
            }
        }

        /// <summary>
        /// A settings change can alter the channel, source, bit or meaning, so both settings and
        /// data listeners are notified.
        /// </summary>
        private void OnSettingsChanged(object sender, PropertyChangedEventArgs e)
        {
            RaiseSettingsChanged();
            RaiseDataChanged();
 
        }

        /// <summary>
        /// Возвращает значения провайдера
        /// </summary>
        /// <returns></returns>
        public override double GetDataItem()
        {
            var globalError = GlobalErrorsBuses.Instance.Get(GlobalErrorDataProviderSettings.Channel);
            // A missing bus counts as no error but still goes through CorrectValue, so Off yields
            // double.MaxValue.
            if (globalError == null)
                return CorrectValue(0);

            if (GlobalErrorDataProviderSettings.IsCommonResult)
            {
                // Common mode ignores Source and Bit: any non-zero counter gives double.MaxValue,
                // otherwise 0.
                return CorrectValue(globalError.Analytic > 0 || globalError.Panel > 0 || globalError.AnalogTransmitter > 0 ? double.MaxValue : 0);
            }


            var bit = GlobalErrorDataProviderSettings.Bit;
            switch (GlobalErrorDataProviderSettings.Source)
            {
                case GlobalErrorSource.Analytic:
                    return CorrectValue(GetValue(globalError.Analytic, bit));
                case GlobalErrorSource.ControlPanel:
                    return CorrectValue(GetValue(globalError.Panel, bit));
                case GlobalErrorSource.AnalogTransmitter:
                    return CorrectValue(GetValue(globalError.AnalogTransmitter, bit));
                default:
                    // An unknown source throws to the caller.
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// On passes the value through, and Off inverts it: any positive value becomes 0 and 0
        /// becomes double.MaxValue. Example: a masked value of 4 gives 4 under On and 0 under Off.
        /// </summary>
        private double CorrectValue(double value)
        {
            switch (GlobalErrorDataProviderSettings.ErrorSignalMeaning)
            {
                case ErrorSignalMeaning.On:
                    return value;
                case ErrorSignalMeaning.Off:
                    return value > 0 ? 0 : double.MaxValue;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private double GetValue(uint source, Bits bit)
        {
            // Performs a bitwise AND with the enum's numeric value; if that value is 4, a counter
            // of 5 gives 4 and a counter of 2 gives 0, so the result is the masked number, not 1.
            return source & (uint)bit;
        }

        /// <summary>
        /// запускает провайдер вызывая перезагрузку данных
        /// </summary>
        public override void Initialize()
        {
            // Only notifies; the value itself is computed on each GetDataItem call.
            RaiseDataChanged();
        }
    }
}
