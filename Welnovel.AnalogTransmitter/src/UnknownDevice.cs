/*
 * Represents a device of unknown type: UnknownDevice stores an IP address and a password in an
 * UncnownConnection and exposes no channels. The connection never connects: its explicit
 * IConnection members report it as not connected, Open returns false and Close does nothing.
 * IsUnknownConnection lets callers tell it apart from real connections.
 */
using System;
using System.Net;
using System.Windows;
using System.Xml.Serialization;
using Welnovel.AnalogTransmitter.Connection;
using Welnovel.AnalogTransmitter.Helpers;
using Welnovel.AnalogTransmitter.Properties;

namespace Welnovel.AnalogTransmitter
{
    [Serializable]
    public class UncnownConnection : NotifyPropertyChanged, IConnection
    {
        private IPAddress _ip;

        public string IpAddressAsString
        {
            get 
            {
                if (Ip == null)
                {
                    return null;
                }

                return Ip.ToString();
            }
            // Null or unparsable text sets Ip to null instead of throwing.
            set
            {
                IPAddress ip;
                if (value != null && IPAddress.TryParse(value, out ip))
                {
                    Ip = ip;
                    return;
                }

                Ip = null;
            }
        }

        /// <summary>
        /// Excluded from XML serialization; IpAddressAsString carries the address in string form
        /// instead.
        /// </summary>
        [XmlIgnore]
        public IPAddress Ip
        {
            get
            {
                return _ip;
            }
            set
            {
                SetProperty(ref _ip, value);
            }
        }

        public string Password { get; set; }

        #region IConnection

        /// <summary>
        /// No member of this class raises it.
        /// </summary>
        public event EventHandler Connected;

        [XmlIgnore]
        bool IConnection.IsConnected
        {
            get { return false; }
        }

        bool IConnection.Open()
        {
            return false;
        }

        public bool IsUnknownConnection
        {
            get { return true; }
        }

        void IConnection.Close()
        {
        }

        #endregion IConnection
    }

    public class UnknownDevice : DeviceBase
    {
        private readonly UncnownConnection _connection = new UncnownConnection();

        public UnknownDevice()
        {
            Type = MoxaType.Unknown;
        }
        

        /// <summary>
        /// Holds nothing that needs releasing.
        /// </summary>
        public override void Dispose()
        {
        }

        public override string Ip
        {
            get { return _connection.IpAddressAsString; }
            // Text that does not parse stores null, so reading Ip back then returns null. The
            // device raises its own Ip notification, because the connection's notification reaches
            // only the connection's subscribers.
            set
            {
                _connection.IpAddressAsString = value;
                RaisePropertyChanged("Ip");
            }
        }

        public override string Password
        {
            get { return _connection.Password; }
            set
            {
                _connection.Password = value;
                RaisePropertyChanged("Password");
            }
        }

        public override IConnection Connection
        {
            get { return _connection; }
        }

        public override ChannelBase[] ChannelsBase
        {
            // A new empty array on each call, so the device always reports zero channels.
            get { return new ChannelBase[0]; }
        }
    }
}
