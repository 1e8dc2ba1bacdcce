/*
 * Holds the settings for one device connection (TCP address and port, COM port and serial options,
 * MSD address and port, device and plugin identity) as a bindable object. Every setter goes
 * through SetProperty, so bound views learn of changes. Serialize and Deserialize turn an instance
 * into a string and back through the shared Serializer helper, and a failed parse yields a fresh
 * default instance instead of an exception. Equality compares only the fields that address the
 * endpoint for the chosen ConnectionType, and ToString renders that endpoint for display.
 */
using System;
using System.ComponentModel;
using System.Net;
using System.Windows;
using System.Xml.Serialization;
using Welnovel.Panel.Common.Communication;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.Primitives.Helpers;
using Welnovel.Panel.Periphery;

namespace Welnovel.Panel.Common
{
    [Serializable]
    public class ConnectionParameters : NotifyPropertyChanged, IEquatable<ConnectionParameters>
    {
        #region Properties

        private ConnectionType _connectionType;
        public ConnectionType ConnectionType
        {
            get { return _connectionType; }
            set { SetProperty(ref _connectionType, value); }
        }

        /// <summary>
        /// Default TCP port for a new or failed-to-parse instance; MsdPort, SerialPortBaudRate and
        /// Cts below also start with non-zero defaults.
        /// </summary>
        private int _port = 2010;
        public int Port
        {
            get { return _port; }
            set { SetProperty(ref _port, value); }
        }

        /// <summary>
        /// IPv4 address kept as a uint. ToString passes it to the IPAddress(long) constructor,
        /// which takes the first octet from the lowest byte, so 0x0100007F shows as 127.0.0.1.
        /// </summary>
        private uint _address;
        public uint Address
        {
            get { return _address; }
            set { SetProperty(ref _address, value); }
        }

        public const string ComPortNamePropertyName = "ComPortName";

        private string _comPortName;

        public string ComPortName
        {
            get { return _comPortName; }
            set { SetProperty(ref _comPortName, value, ComPortNamePropertyName); }
        }

        private int _comPort;
        public int ComPort
        {
            get { return _comPort; }
            set { SetProperty(ref _comPort, value); }
        }

        private uint _msdAddress;
        public uint MsdAddress
        {
            get { return _msdAddress; }
            set { SetProperty(ref _msdAddress, value); }
        }

        private int _msdPort = 5300;
        public int MsdPort
        {
            get { return _msdPort; }
            set { SetProperty(ref _msdPort, value); }
        }

        private bool _isMsdOn;
        public bool IsMsdOn
        {
            get { return _isMsdOn; }
            set { SetProperty(ref _isMsdOn, value); }
        }

        private string _serial;
        public string Serial
        {
            get { return _serial; }
            set { SetProperty(ref _serial, value); }
        }

        private DeviceType _deviceType;
        public DeviceType DeviceType
        {
            get { return _deviceType; }
            set { SetProperty(ref _deviceType, value); }
        }
        #endregion // Properties
        public const string PluginIdPropertyName = "PluginId";

        private string _pluginId = string.Empty;
        public string PluginId
        {
            get { return _pluginId; }
            set { SetProperty(ref _pluginId, value, PluginIdPropertyName); }
        }
        public const string SerialPortBaudRatePropertyName = "SerialPortBaudRate";

        private int _serialPortBaudRate = 115200;

        public int SerialPortBaudRate
        {
            get { return _serialPortBaudRate; }
            set { SetProperty(ref _serialPortBaudRate, value, SerialPortBaudRatePropertyName); }
        }

        private IPEndPoint _localEndpoint;
        public string LocalEndpointPropertyName = "LocalEndpoint";
        /// <summary>
        /// LocalEndpoint, IsConnected and IsUnreacheable are runtime state: XmlIgnore keeps them
        /// out of XML serialization and Browsable(false) hides them from property grids.
        /// </summary>
        [XmlIgnore]
        [Browsable(false)] 
        public IPEndPoint LocalEndpoint
        {
            get { return _localEndpoint; }
            set { SetProperty(ref _localEndpoint, value, LocalEndpointPropertyName); }
        }

        public const string IsConnectedPropertyName = "IsConnected";

        private bool _isConnected;
        [XmlIgnore]
        [Browsable(false)]
        public bool IsConnected
        {
            get { return _isConnected; }
            set { SetProperty(ref _isConnected, value, IsConnectedPropertyName); }
        }

        private bool _isUnreacheable;
        [XmlIgnore]
        [Browsable(false)]
        public bool IsUnreacheable
        {
            get { return _isUnreacheable; }
            set { SetProperty(ref _isUnreacheable, value); }
        }
        public string Serialize()
        {
            return Primitives.Helpers.Serializer.SerializeToStrig(this);
        }
        /// <summary>
        /// Any exception during parsing, including bad or empty input, is swallowed. The result is
        /// then a new instance with default values (port 2010, MSD port 5300, 115200 baud, Cts on)
        /// and a new Id.
        /// </summary>
        public static ConnectionParameters Deserialize(string source)
        {
            try
            {
                return Primitives.Helpers.Serializer.DeserializeFromString<ConnectionParameters>(source);
            }
            catch (Exception)
            {
                return new ConnectionParameters();
            }
        }

        /// <summary>
        /// Each constructed instance gets a fresh 32-character hex GUID; it plays no part in
        /// Equals.
        /// </summary>
        public string Id { get; set; } = Guid.NewGuid().ToString("N");

        private bool _cts = true;

        public const string CtsPropertyName = "Cts";

        public bool Cts
        {
            get { return _cts; }
            set { SetProperty(ref _cts, value, CtsPropertyName); }
        }

        #region IEquatable<ConnectionParameters> Members

        /// <summary>
        /// Two parameters match only when their ConnectionType and their MSD switch, port and
        /// address all match; TCP then also needs Address and Port equal, COM only ComPort.
        /// ComPortName, baud rate, Serial, DeviceType, PluginId and Id are ignored, so two COM
        /// entries on port 3 with different baud rates compare equal. A ConnectionType other than
        /// Tcp or Com throws ArgumentOutOfRangeException.
        /// </summary>
        bool IEquatable<ConnectionParameters>.Equals(ConnectionParameters other)
        {
            if (other == null)
            {
                return false;
            }
            if (other.ConnectionType != ConnectionType)
            {
                return false;
            }

            bool msdEqual = IsMsdOn == other.IsMsdOn && MsdPort == other.MsdPort && MsdAddress == other.MsdAddress;

            switch (ConnectionType)
            {
                case ConnectionType.Tcp:
                    return Address == other.Address && Port == other.Port && msdEqual;
                case ConnectionType.Com:
                    return ComPort == other.ComPort && msdEqual;
                default:
                    throw new ArgumentOutOfRangeException();
            }

        }

        /// <summary>
        /// An object that is not a ConnectionParameters becomes null through the as-cast and so
        /// compares unequal.
        /// </summary>
        public override bool Equals(object obj)
        {
            return ((IEquatable<ConnectionParameters>)this).Equals(obj as ConnectionParameters);
        }

        #region Overrides of Object

        public override string ToString()
        {
            switch (this.ConnectionType)
            {
                case ConnectionType.Tcp:
                    return DeviceType == DeviceType.Msd
                        ? string.Format("{0}:{1}", new IPAddress(MsdAddress), MsdPort)
                        : string.Format("{0}:{1}", new IPAddress(Address), Port);

                case ConnectionType.Com:
                    return string.Format("{1}{0}", ComPort, ClientCom.PortName);
            }

            return base.ToString();
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        #endregion

        #endregion
    }
}
