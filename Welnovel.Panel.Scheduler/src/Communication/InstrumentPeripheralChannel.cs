/*
 * Binds a channel object to one data parameter of a peripheral device. Data the device receives
 * for that parameter's id is passed on to DataReceived subscribers, and outgoing bytes are sent
 * through the device against the same parameter. Initialize must run before use: it subscribes to
 * the device's data and connection events, hooks the sibling "Version" parameter so Version stays
 * current, and raises connection and IsConnected notifications. DeInitialize removes the device
 * subscriptions and clears the device and data parameter. Start-channel and inlet queries read the
 * device and its "Channel" parameter, and return -1 or false while nothing is bound.
 */
namespace Welnovel.Panel.Scheduler.Communication
{
    using System;

    using Welnovel.Panel.Common;
    using Welnovel.Panel.Common.Helpers;
    using Welnovel.Panel.Peripheral.Common;
    using Welnovel.Panel.Peripheral.Common.Helpers;

    /// <summary>
    /// Соединение к интсрументу
    /// </summary>
    public class InstrumentPeripheralChannel : Welnovel.Panel.Peripheral.Common.Helpers.NotifyPropertyChanged, IPeripheralChannelFirmwareVersionSupport
    {
        #region Fields

        /// <summary>
        /// Параметр данных.
        /// </summary>
        private Param _dataParam;

        /// <summary>
        /// Параметр версии прошивки.
        /// </summary>
        private Param _versionParam;

        /// <summary>
        /// Устройство
        /// </summary>
        private IPeripheralSupport _peripheralSupport;

        /// <summary>
        /// Версия
        /// </summary>
        private string _version;

        /// <summary>
        /// Подключает соединение к устройству и параметру данных.
        /// </summary>
        public void Initialize(IPeripheralSupport instrument, Param dataParam)
        {
            // Handlers are detached from a previously bound device first, so calling Initialize
            // again neither leaves the old device firing into this channel nor subscribes the same
            // handlers twice.
            if (_peripheralSupport != null)
            {
                // ReSharper disable DoNotCallOverridableMethodsInConstructor
                _peripheralSupport.PeripheralDataReceived -= this.PeripheralDataReceived;

                // ReSharper restore DoNotCallOverridableMethodsInConstructor
                _peripheralSupport.ConnectedStateChanged -= this.InstrumentConnectionStateChanged;
            }

            this._dataParam = dataParam;
            // The version parameter is looked up with the same device id and number as the data
            // parameter, so it belongs to the same unit; instrument and dataParam must both be
            // non-null here, since both are dereferenced.
            this._versionParam = instrument.Params[dataParam.Id.DeviceId, dataParam.Id.DeviceNumber, "Version"];

            if (this._versionParam != null)
            {
                this._versionParam.PropertyChanged += this.VersionChanged;
            }

            this._peripheralSupport = instrument;

            if (this._peripheralSupport != null)
            {
                // ReSharper disable DoNotCallOverridableMethodsInConstructor
                this._peripheralSupport.PeripheralDataReceived += this.PeripheralDataReceived;

                // ReSharper restore DoNotCallOverridableMethodsInConstructor
                this._peripheralSupport.ConnectedStateChanged += this.InstrumentConnectionStateChanged;
            }

            // IsConnected depends on both fields just set and the device may already be connected,
            // so the state is announced at once rather than only on the device's next connection
            // change.
            this.RaiseConnectedStateChanged();
            // ReSharper disable once DoNotCallOverridableMethodsInConstructor
            this.RaisePropertyChanged("IsConnected");
            // Called directly with null arguments to seed Version from the current parameter
            // value, because the handler otherwise runs only on later property changes.
            this.VersionChanged(null, null);
        }

        /// <summary>
        /// Turns the device's connection change into this channel's event; IsConnected is
        /// recomputed at the moment of the call.
        /// </summary>
        private void InstrumentConnectionStateChanged(object sender, EventArgs e)
        {
            this.RaiseConnectedStateChanged();
        }

        private void VersionChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Yields "None" when the device has no Version parameter; otherwise the measured value
            // becomes text by concatenation, so a null Measured gives an empty string.
            this.Version = this._versionParam == null ? "None" : "" + this._versionParam.Measured;
        }

        public void DeInitialize()
        {
            if (this._peripheralSupport != null)
            {
                // ReSharper disable DoNotCallOverridableMethodsInConstructor
                this._peripheralSupport.PeripheralDataReceived -= this.PeripheralDataReceived;

                // ReSharper restore DoNotCallOverridableMethodsInConstructor
                this._peripheralSupport.ConnectedStateChanged -= this.InstrumentConnectionStateChanged;
            }

            if (this._versionParam != null)
            {
                this._versionParam.PropertyChanged -= this.VersionChanged;
            }

            // Clearing both fields makes IsConnected false, so the notifications that follow
            // report a disconnected channel; the channel can be bound again later through
            // Initialize.
            this._dataParam = null;
            this._peripheralSupport = null;
            this.RaiseConnectedStateChanged();
            // ReSharper disable once DoNotCallOverridableMethodsInConstructor
            this.RaisePropertyChanged("IsConnected");
        }

        private void PeripheralDataReceived(IPeripheralSupport instrument, Param param, byte[] data)
        {
            // The device raises this for every parameter it receives data on, and only data for
            // the bound parameter passes through; _dataParam is non-null while subscribed because
            // Initialize sets it before subscribing and DeInitialize unsubscribes before clearing
            // it.
            if (param.Id != this._dataParam.Id)
            {
                return;
            }

            this.RaiseDataReceived(data);
        }

        public event Action<byte[]> DataReceived;

        public void SendData(byte[] data)
        {
            // Without a bound device the bytes are dropped and the caller gets no error.
            if (this._peripheralSupport == null)
            {
                return;
            }

            this._peripheralSupport.SendDataToPeripheral(this._dataParam, data);
        }

        /// <summary>
        /// Подсчитывает количество бутылочек у устройства
        /// </summary>
        /// <returns>Количество бутылочек</returns>
        public int GetInletsCount()
        {
            // -1 means no device is attached, which keeps it apart from a device reporting zero
            // inlets.
            return this._peripheralSupport != null ? this._peripheralSupport.InletsCount : -1;
        }

        /// <summary>
        /// Подсчитывает количество каналов запуска
        /// </summary>
        public int GetStartChannelsCount()
        {
            return this._peripheralSupport != null ? this._peripheralSupport.StartChannelsCount : -1;
        }

        /// <summary>
        /// Устанавливает канал запуска
        /// </summary>
        public bool SetStartChannel(int startChannel)
        {
            if (this._dataParam == null || this._peripheralSupport == null)
            {
                return false;
            }

            var startChannelParam = this._peripheralSupport.Params[this._dataParam.Id.DeviceId, this._dataParam.Id.DeviceNumber, "Channel"];
            if (startChannelParam == null)
            {
                return false;
            }

            var enumInfo = startChannelParam.Info as EnumInfo;
            // When the Channel parameter is an enumeration with fewer than three names, the value
            // is clamped with Math.Min(1, startChannel): 5 becomes 1, 0 stays 0 and -1 stays -1;
            // other parameters take the channel number as given.
            startChannelParam.Assigned = enumInfo != null && enumInfo.Names.Count < 3
                                             ? startChannelParam.Assigned = Math.Min(1, startChannel)
                                             : startChannel;
            return true;
        }

        /// <summary>
        /// Получает канал запуска
        /// </summary>
        public int GetStartChannel()
        {
            if (this._dataParam == null || this._peripheralSupport == null)
            {
                return -1;
            }

            var startChannelParam = this._peripheralSupport.Params[this._dataParam.Id.DeviceId, this._dataParam.Id.DeviceNumber, "Channel"];
            if (startChannelParam == null)
            {
                return -1;
            }

            var result = ParamValueHelper.GetValue<int>(startChannelParam, param => param.Assigned);

            var enumInfo = startChannelParam.Info as EnumInfo;
            // Mirrors the clamping in SetStartChannel: on an enumeration with fewer than three
            // names any non-zero stored value is reported as int.MaxValue, so a stored 1 returns
            // int.MaxValue while 0 returns 0.
            if (enumInfo != null && enumInfo.Names.Count < 3 && result != 0)
            {
                return int.MaxValue;
            }

            return result;
        }

        /// <summary>
        /// Получает значение, показывающее, установлено ли соединение с устройством.
        /// </summary>
        public bool IsConnected
        {
            // Чтение свойств
            get
            {
                // True only when a device and a data parameter are both bound and the device
                // itself reports a connection, so it is false before Initialize and after
                // DeInitialize.
                return this._peripheralSupport != null && this._dataParam != null && this._peripheralSupport.IsConnected;
            }
        }

        /// <summary>
        /// Получает имя устройства управления
        /// </summary>
        public string Name
        {
            get
            {
                return null;
            }
        }

        #endregion

        #region Implementation of IPeripheralChannel

        /// <summary>
        /// Событие, происходящее при изменении состояния подключения
        /// </summary>
        public event Action<IPeripheralChannel, bool> ConnectedStateChanged;

        /// <summary>
        /// Плагин-владелец данного соединения.
        /// </summary>
        public IPeripheralPlugin Owner { get; set; }

        public void Reset()
        {
        }

        /// <summary>
        /// Вызывает <see cref="DataReceived"/> .
        /// </summary>
        /// <param name="data">Данные.</param>
        protected virtual void RaiseDataReceived(byte[] data)
        {
            // Copying the delegate to a local means a handler removed on another thread between
            // the null check and the call cannot cause a NullReferenceException.
            Action<byte[]> temp = this.DataReceived;
            if (temp != null)
            {
                temp(data);
            }
        }

        /// <summary>
        /// Вызывает <see cref="ConnectedStateChanged"/> .
        /// </summary>
        protected virtual void RaiseConnectedStateChanged()
        {
            // Handler exceptions are logged and swallowed, so a failing subscriber cannot break
            // Initialize, DeInitialize or the device's own connection event.
            try
            {
                Action<IPeripheralChannel, bool> temp = this.ConnectedStateChanged;
                if (temp != null)
                {
                    temp(this, this.IsConnected);
                }
            }
            catch (Exception e)
            {
                Converter.Logger.EventsLogger.Error(this, e, "{38644BE1-4537-4F5B-8AC9-5855D617DFE9}");
            }
        }

        #endregion

        /// <summary>
        /// Параметр данных
        /// </summary>
        public Param DataParam
        {
            // Чтение свойств
            get
            {
                return this._dataParam;
            }
        }

        /// <summary>
        /// Получает версию
        /// </summary>
        public string Version
        {
            // Чтение свойств
            get
            {
                return this._version;
            }

            // Установка значений свойств
            set
            {
                // Goes through SetProperty so that observers of Version are notified when
                // VersionChanged updates it.
                this.SetProperty(ref this._version, value, "Version");
            }
        }
    }
}
