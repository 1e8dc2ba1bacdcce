/*
 * Abstract base for every device in the transmitter. It keeps the name, MAC address, type and id,
 * and leaves the address, password, connection and channel list to derived classes. The XmlInclude
 * attributes name the derived types, so XmlSerializer can save and load a DeviceBase list that
 * mixes them. ReleaseProviders is the shared cleanup that derived Dispose methods call to release
 * every channel's provider.
 */
namespace Welnovel.AnalogTransmitter
{
    using Connection;
    using global::System;
    using global::System.ComponentModel;
    using global::System.Xml.Serialization;
    using Helpers;

    /// <summary>
    /// Базовый класс устройства
    /// </summary>
    [XmlInclude(typeof(AnalogDevice))]
    [XmlInclude(typeof(DigitalDevice))]
    [XmlInclude(typeof(NPort5150))]
    [XmlInclude(typeof(UnknownDevice))]
    [XmlInclude(typeof(HybridDevice))]
    public abstract class DeviceBase : NotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Имя свойства "Идентификатор"
        /// </summary>
        public const string IdPropertyName = "Id";
        /// <summary>
        /// A new instance gets a fresh 32-hex-digit id; loading from XML replaces it through the Id
        /// setter.
        /// </summary>
        private string _id = Guid.NewGuid().ToString("N");

        /// <summary>
        /// Освободить ресурсы
        /// </summary>
        public abstract void Dispose();

        /// <summary>
        /// IP-адрес устройства
        /// </summary>
        public abstract string Ip { get; set; }

        /// <summary>
        /// Пароль при подключении
        /// </summary>
        public abstract string Password { get; set; }

        private string _name;

        /// <summary>
        /// Имя
        /// </summary>
        public string Name
        {
            get { return _name; }
            set { SetProperty(ref _name, value, () => Name); }
        }

        private string _mac;

        /// <summary>
        /// MAC-Адрес
        /// </summary>
        public string Mac
        {
            get { return _mac; }
            set
            {
                SetProperty(ref _mac, value, () => Mac);
            }
        }

        /// <summary>
        /// Тип
        /// </summary>
        public Helpers.MoxaType Type { get; set; }

        /// <summary>
        /// Уникальный идентификатор
        /// </summary>
        public string Id
        {
            get { return _id; }
            set { SetProperty(ref _id, value, IdPropertyName); }
        }

        /// <summary>
        /// Подключение
        /// </summary>
        public abstract IConnection Connection { get; }
        protected DeviceBase()
        {

        }

        /// <summary>
        /// Освободить ресурсы провайдеров
        /// </summary>
        protected void ReleaseProviders()
        {
            // ChannelsBase comes from the derived class. A null array ends the method, and null
            // entries are skipped.
            var channels = ChannelsBase;
            if (channels == null)
            {
                return;
            }
            foreach (var channel in channels)
            {
                if (channel != null)
                {
                    channel.ReleaseProvider();
                }
            }
        }

        /// <summary>
        /// Получить каналы 
        /// </summary>
        public abstract ChannelBase[] ChannelsBase { get; }
    }
}
