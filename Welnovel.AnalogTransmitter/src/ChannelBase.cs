/*
 * Base for device channels. It holds the channel number, comment, scale bounds and a data provider
 * picked by plugin id. Setting DataProviderId looks up the plugin and assigns Provider. The
 * Provider setter moves the event subscriptions from the old provider to the new one and hands it
 * the stored settings string. A provider's DataChanged ends in the abstract SetLastValue, and its
 * SettingsChanged copies the provider's settings back into DataProviderSettings, so the settings
 * string is kept in step in both directions.
 */
namespace Welnovel.AnalogTransmitter
{
    using DataProvider;
    using DataProvider.Helpers;


    using Panel.Plugin.Common;

    using System;
    using System.ComponentModel;
    using System.Xml.Serialization;

    using Converter.Logger;

    /// <summary>
    /// Базовый класс каналов
    /// </summary>
    public abstract class ChannelBase : NotifyPropertyChanged
    {
        /// <summary>
        /// Передать последнее значение провайдеру
        /// </summary>
        /// <param name="value"></param>
        public abstract void SetLastValue(double value);

        /// <summary>
        /// ScaleMax starts at 0.001 while ScaleMin starts at 0, so a new channel has a very narrow
        /// range that is not empty.
        /// </summary>
        private double _scaleMax = 0.001;

        /// <summary>
        /// Максимальное значение измеряемого канала
        /// </summary>
        public virtual double ScaleMax
        {
            get
            {
                return _scaleMax;
            }
            set
            {
                SetProperty(ref _scaleMax, value, () => ScaleMax);
            }
        }

        private double _scaleMin;

        /// <summary>
        /// Минимальное значение измеряемого канала
        /// </summary>
        public virtual double ScaleMin
        {
            get
            {
                return _scaleMin;
            }
            set
            {
                SetProperty(ref _scaleMin, value, () => ScaleMin);
            }
        }

        /// <summary>
        /// Строка параметров провайдера
        /// </summary>
        public string DataProviderSettings
        {
            get { return _dataProviderSettings; }
            set
            {
                // When SetProperty reports no change, the provider is left alone.
                if (!SetProperty(ref _dataProviderSettings, value, () => DataProviderSettings))
                {
                    return;
                }

                // The value is pushed only when it differs from the provider's own. This ends the
                // round trip when ProviderSettingsChanged writes the provider's settings back into
                // this property.
                if (_provider != null && _provider.Settings != value)
                {
                    _provider.Settings = value;
                }
            }
        }

        /// <summary>
        /// Идентификатор провайдера
        /// </summary>
        public string DataProviderId
        {
            get { return _dataProviderId; }
            set
            {
                if (!SetProperty(ref _dataProviderId, value, () => DataProviderId))
                {
                    return;
                }
                // The id is looked up in the plugin manager. If no plugin is found, settings is
                // null and Provider is set to null, which releases any current provider.
                var settings = ((PluginManager<ITransmitterDataProviderPlugin>) ProviderPluginManager.Instance)[value];
                Provider = settings == null ? null : settings.GetProvider();
            }
        }
        /// <summary>
        /// Провайдер
        /// </summary>
        [Browsable(false)]
        [XmlIgnore]
        public ITransmitterDataProvider Provider
        {
            get { return _provider; }
            set
            {
                // The old provider is unhooked and, if it is IDisposable, disposed before it is
                // replaced.
                if (_provider != null)
                {
                    _provider.DataChanged -= ProviderDataChanged;
                    _provider.SettingsChanged -= ProviderSettingsChanged;

                    if (_provider is IDisposable disposable)
                    {
                        disposable.Dispose();
                    }
                }
                _provider = value;

                if (_provider != null)
                {
                    // The stored settings are assigned before the handlers are attached, so a
                    // SettingsChanged raised by this assignment does not reach
                    // ProviderSettingsChanged.
                    _provider.Settings = DataProviderSettings;

                    _provider.DataChanged += ProviderDataChanged;
                    _provider.SettingsChanged += ProviderSettingsChanged;
                }
                RaisePropertyChanged("Provider");
            }
        }

        /// <summary>
        /// Освободить ресурсы
        /// </summary>
        public void ReleaseProvider()
        {
            // Unlike the Provider setter, this clears the field directly and raises no
            // PropertyChanged. The field is set to null before the provider is unhooked and
            // disposed.
            var provider = _provider;
            if (provider == null)
            {
                return;
            }

            _provider = null;
            provider.DataChanged -= ProviderDataChanged;
            provider.SettingsChanged -= ProviderSettingsChanged;
            if (provider is IDisposable disposable)
            {
                disposable.Dispose();
            }
        }


        private void ProviderSettingsChanged(object sender, EventArgs e)
        {
            if (Provider == null)
            {
                return;
            }
            // Writing through the property pushes nothing back, because the check in
            // DataProviderSettings finds the provider already holds this value.
            DataProviderSettings = Provider.Settings;
        }

 
        private void ProviderDataChanged(object sender, EventArgs e)
        {
            // Exceptions from GetDataItem or from the derived SetLastValue are logged, not passed
            // back to the provider that raised the event.
            try
            {
                SetLastValue(Provider.GetDataItem());
            }
            catch (Exception ex)
            {
                EventsLogger.Error(this, ex, "{55563DF6-21D1-461D-942F-FA82D13BC6C7}");
            }
        }

        /// <summary>
        /// Уникальный идентификатор
        /// </summary>
        public string Id { get; set; } = Guid.NewGuid().ToString("N");

        /// <summary>
        /// Each new channel gets a fresh GUID in "N" form (32 hex digits), which a loaded value can
        /// overwrite through the setter.
        /// </summary>
        private int _number;

        /// <summary>
        /// Номер канала
        /// </summary>
        public int Number
        {
            get { return _number; }
            set
            {
                SetProperty(ref _number, value, () => Number);
            }
        }
        private string _dataProviderSettings;

        /// <summary>
        /// Коментарий
        /// </summary>
        public const string CommentPropertyName = "Comment";

        private string _comment;

        /// <summary>
        /// Коментарий
        /// </summary>
        public string Comment
        {
            get { return _comment; }
            set { SetProperty(ref _comment, value, CommentPropertyName); }
        }
        private string _dataProviderId;
        private ITransmitterDataProvider _provider;

        /// <summary>
        /// Идентификатор устройства
        /// </summary>
        public string DeviceId { get; set; }

        
    }
}
