/*
 * A device of type NPort5150 with no channels: Ip and Password are stored on an UncnownConnection
 * and raise change notifications, ChannelsBase is always empty and Dispose does nothing.
 */
namespace Welnovel.AnalogTransmitter
{
    using Welnovel.AnalogTransmitter.Connection;
    using Welnovel.AnalogTransmitter.Helpers;

    public class NPort5150 : DeviceBase
    {
        private readonly UncnownConnection _connection = new UncnownConnection();

        public NPort5150()
        {
            Type = MoxaType.NPort5150;
        }

        public override void Dispose()
        {
        }

        public override string Ip
        {
            get { return _connection.IpAddressAsString; }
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
            // Returns a new empty array on each read.
            get { return new ChannelBase[0]; }
        }
    }
}
