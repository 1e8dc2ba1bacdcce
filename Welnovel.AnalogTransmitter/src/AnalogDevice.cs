// ReSharper disable CheckNamespace

namespace Welnovel.AnalogTransmitter
    // ReSharper restore CheckNamespace
{

    using Helpers;


    using Panel.Common.Helpers;
    using Panel.Common.Primitives.Helpers;

    using System;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.Linq;
    using System.Xml.Serialization;

    using Connection;
    
    /// <summary>
    /// Аналоговый блок преобразователя
    /// </summary>
    [Serializable]
    public class AnalogDevice : DeviceBase
    {
        /// <summary>
        /// Идентификатор
        /// </summary>
        public const string DevId = "E1241";
        
        /// <summary>
        /// Объект подключения к преобразователю модели E1241
        /// </summary>
        private E1241 _e1241;
        
        /// <summary>
        /// Таймер обновления состояния
        /// </summary>
        private readonly System.Threading.Timer _timer;

        /// <summary>
        /// Каналы
        /// </summary>
        private readonly ObservableCollection<OutputChannel> _channels = new ObservableCollection<OutputChannel>();
        
        /// <summary>
        /// Конструктор
        /// </summary>
        private AnalogDevice()
        {
            // The type is fixed here because only the private constructor sets it; deserialization
            // and Create both pass through it.
            Type = Helpers.MoxaType.E1241;
            // Subscribing before any channel is added lets every channel, including those added by
            // Create or by XML deserialization, be bound to this device.
            _channels.CollectionChanged += ChannelsCollectionChanged;
            // Channels are refreshed every 2000 ms after a 5000 ms delay, on a timer that runs
            // until Dispose.
            _timer = PanelThreadHelper.CreateTimer(UpdateStatus);
            _timer.Change(5000, 2000);
            _e1241 = new E1241();
        }

       
        private void UpdateStatus()
        {
            foreach (var channelBase in _channels)
            {
                channelBase.Refresh();
            }
        }

        /// <summary>
        /// IP-адрес устройства
        /// </summary>
        public override string Ip
        {
            // Returns null when there is no connection object, so a caller must accept a null
            // address.
            get { return E1241 != null ? E1241.Ip.ToString() : null; }
            set
            {
                // Changing the address pushes the same connection object to every channel again,
                // so the channels keep pointing at this device's connection.
                E1241.IpAddressAsString = value;
                foreach (var channel in Channels)
                {
                    channel.E1241 = E1241;
                }
            }
        }

        /// <summary>
        /// Пароль при подключении
        /// </summary>
        public override string Password
        {
            get { return E1241 != null ? E1241.Password : null; }
            set
            {
                E1241.Password = value;
            }
        }

        private void ChannelsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only additions are handled; removed channels keep their device, identifier and
            // connection references.
            if (e.NewItems != null && e.NewItems.Count > 0)
            {
                foreach (OutputChannel channel in e.NewItems.OfType<OutputChannel>())
                {
                    channel.AnalogDevice = this;
                    // Channels of this block get the fixed model identifier, not the device's own
                    // Id, unlike digital channels.
                    channel.DeviceId = DevId;
                    channel.E1241 = E1241;
                }
            }
        }
        /// <summary>
        /// Создание нового екземпляра
        /// </summary>
        /// <param name="channelsNumber">колличество каналов</param>
        public static AnalogDevice Create(int channelsNumber)
        {
            var analogDevice = new AnalogDevice();
            // A zero or negative count yields a device with no channels.
            for (var i = 0; i < channelsNumber; i++)
            {
                analogDevice.Channels.Add(new OutputChannel{Number = i});
            }
            return analogDevice;
        }
        /// <summary>
        /// Коллекция аналоговых каналов
        /// </summary>
        public ObservableCollection<OutputChannel> Channels
        {
            get { return _channels; }
        }

        /// <summary>
        /// Сохранить состояние в поток
        /// </summary>
        /// <param name="stream">поток</param>
        public void Serialize(StreamWrapper stream)
        {
            // Each channel's Value is read or written as a 16-bit unsigned number, in collection
            // order, so the stream layout depends on the channel count and order.
            foreach (var channel in Channels)
            {
                // Copying to a local gives each lambda its own channel.
                var recharger = channel;
                stream.AsUInt16(() => recharger.Value, value => recharger.Value = value);
            }
        }

        /// <summary>
        /// Подключение
        /// </summary>
        public override IConnection Connection
        {
            get { return _e1241; }
        }

        /// <summary>
        /// Объект подключения
        /// </summary>
        [XmlIgnore]
        public E1241 E1241
        {
            get { return _e1241; }
        }
 
        /// <summary>
        /// Освободить ресурсы
        /// </summary>
        public override void Dispose()
        {
            // The timer is stopped before the connection is closed, to keep a refresh from running
            // against a closed connection.
            if (_timer != null)
            {
                _timer.Dispose();
            }
            if (_e1241 != null)
            {
                _e1241.Close();
            }
            // Providers are released last, after the timer and connection are gone, so no refresh
            // feeds them during release.
            ReleaseProviders();
        }

        /// <summary>
        /// Получить каналы
        /// </summary>
        public override ChannelBase[] ChannelsBase
        {
            get
            {
                // A snapshot array is returned, so a caller iterating it is not affected by later
                // changes to the collection.
                return Channels.ToArray();
            }
        }
    }
}
