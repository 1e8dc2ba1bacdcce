// ReSharper disable CheckNamespace

namespace Welnovel.AnalogTransmitter
{
    using Connection;

    using Helpers;


    using Panel.Common.Helpers;
    using Panel.Common.Primitives.Helpers;

    using System;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.Linq;
    using Converter.Logger;
    
    /// <summary>
    /// Цифровоае блок преобразователя
    /// </summary>
    public class DigitalDevice : DeviceBase, IE12Device
    {
        /// <summary>
        /// Контроллер
        /// </summary>
        private readonly E12 _e12;

        /// <summary>
        /// Таймер получения состояний входов
        /// </summary>
        private readonly System.Threading.Timer _inputTimer;

        /// <summary>
        /// Таймер обновления состояния
        /// </summary>
        private readonly System.Threading.Timer _statusTimer;

        /// <summary>
        /// Каналы
        /// </summary>
        private readonly ObservableCollection<DigitalDeviceChannel> _channels = new ObservableCollection<DigitalDeviceChannel>();
        /// <summary>
        /// Конструктор
        /// </summary>
        private DigitalDevice()
        {
            // Both delegates return the current channel count, read at call time, cast to byte.
            // Counts above 255 would wrap (256 becomes 0), but Create takes a byte count.
            _e12 = new E12(()=>(byte)_channels.Count,()=>(byte)_channels.Count);
            // After a connection is made, each channel that has a provider has its provider's
            // current value applied again through SetLastValue, which sets the outputs from it.
            _e12.Connected += Connected;
                
            _channels.CollectionChanged += ChannelsCollectionChanged;
            _inputTimer = PanelThreadHelper.CreateTimer(UpdateInputStatus);
            // The input poll first runs after 5000 ms and then every 100 ms; the status refresh
            // below waits the same 5000 ms, then runs every 2000 ms.
            _inputTimer.Change(5000, 100);
            _statusTimer = PanelThreadHelper.CreateTimer(UpdateStatus);
            _statusTimer.Change(5000, 2000);
        }

        private void Connected(object sender, EventArgs e)
        {
            _channels.Where(ch=>ch.Provider!=null).ProcessAll(ch=>ch.SetLastValue(ch.Provider.GetDataItem()));
        }

        /// <summary>
        /// Each channel reads its output and power-on states back from the device.
        /// </summary>
        private void UpdateStatus()
        {
            foreach (var channel in Channels)
            {
                channel.Refresh();
            }
        }

        private void ChannelsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            try
            {
                // Only added items are handled; removed channels keep their Device reference.
                if (e.NewItems == null || e.NewItems.Count <= 0)
                    return;
                foreach (var item in e.NewItems.OfType<DigitalDeviceChannel>())
                {
                    item.Device = this;
                    // Channels get this device's own Id, while AnalogDevice gives its channels the
                    // fixed DevId.
                    item.DeviceId = Id;
                }
            }catch(Exception ex)
            {
                // Errors while binding channels are logged rather than thrown into the code that
                // changed the collection.
                EventsLogger.Error(this,ex,"{3008B79A-BED8-48E2-A752-4AFF511D6B0E}");
            }
        }
        /// <summary>
        /// Создать Устройство
        /// </summary>
        /// <param name="type">тип устройства</param>
        /// <param name="channelsCount">количество каналов</param>
        /// <returns>Устройство</returns>
        public static DigitalDevice Create(Helpers.MoxaType type, byte channelsCount)
        {
            // Type is set by the object initializer after the private constructor has run.
            // Channels are numbered 0 to channelsCount - 1; for example, 3 gives 0, 1, 2.
            var device = new DigitalDevice {Type = type};
            for (var i = 0; i < channelsCount; i++)
            {
                // Adding to _channels raises CollectionChanged, so each channel is bound to this
                // device as it is added.
                device._channels.Add(new DigitalDeviceChannel { Number = i });
            }
            return device;
        }


        private void UpdateInputStatus()
        {
            try
            {
                // Nothing is read while the device is not connected.
                if (!_e12.IsConnected)
                {
                    return;
                }
                // Element i of the returned states goes to Channels[i]. If there are fewer states
                // than channels, the index error is caught and logged.
                var states = _e12.GetDigitalInputSatus();
                for (var i = 0; i < Channels.Count; i++)
                {
                    // DigInput raises notifications, logs and runs the input processor only when
                    // the state changes.
                    Channels[i].DigInput = states[i];
                }
            }
            catch (Exception ex)
            {
                EventsLogger.Error(this, ex, "{865C18A5-EB90-4D99-A7C9-BCFBA48A7AE2}");
            }
        }

        /// <summary>
        /// Контроллер
        /// </summary>
        E12 IE12Device.E12
        {
            // Explicit implementation: channels reach the device through IE12Device.E12 rather
            // than a public member.
            get { return _e12; }
        }

        /// <summary>
        /// Каналы
        /// </summary>
        public ObservableCollection<DigitalDeviceChannel> Channels
        {
            get { return _channels; }
        }
        /// <summary>
        /// Освободить ресурссы
        /// </summary>
        public override void Dispose()
        {
            try
            {
                // Both timers are disposed and the connection closed inside the try. If any of
                // these throws, the error is logged and ReleaseProviders still runs.
                if (_inputTimer != null)
                {
                    _inputTimer.Dispose();
                }
                if (_statusTimer != null)
                {
                    _statusTimer.Dispose();
                }
                _e12.Close();
            }
            catch(Exception ex)
            {
                EventsLogger.Error(this,ex,"{36FC72D7-D67F-4EE4-8F4A-DD74F622988C}");
            }
            ReleaseProviders();
        }

        /// <summary>
        /// ip-адрес
        /// </summary>
        public override string Ip
        {
            // The address is stored on the E12 object as a string; the setter raises a change
            // notification.
            get { return _e12.IpAddressAsString; }
            set
            {
                _e12.IpAddressAsString = value;
                RaisePropertyChanged("Ip");
            }
        }

        /// <summary>
        /// Пароль
        /// </summary>
        public override string Password
        {
            get { return _e12.Password; }
            set
            {
                _e12.Password = value;
                RaisePropertyChanged("Password");
            }
        }

        /// <summary>
        /// Подключение
        /// </summary>
        public override IConnection Connection
        {
            get { return _e12; }
        }

        /// <summary>
        /// Список каналов
        /// </summary>
        public override ChannelBase[] ChannelsBase
        {
            // Returns a new array each time, so later changes to Channels are not reflected in an
            // array already returned.
            get { return Channels.OfType<ChannelBase>().ToArray(); }
        }
    }
}
