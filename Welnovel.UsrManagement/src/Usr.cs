/*
 * Holds what discovery shows for one device, each setter raising change notification through
 * SetProperty. UsrProcessor.ToUsr fills it from a ConfigPacket: IpAddress from the static IP, Name
 * from the module name, Port from the telnet local port, and MacAddress as concatenated hex
 * digits.
 */
using System.Net;
using Welnovel.Panel.Common.Helpers;

namespace Welnovel.UsrManagement
{
    public class Usr : NotifyPropertyChanged
    {
        public static string IpAddressPropertyName = "IpAddress";
        private IPAddress _ipAddress;
        public IPAddress IpAddress
        {
            get { return _ipAddress; }
            set { SetProperty(ref _ipAddress, value, IpAddressPropertyName); }
        }

        public static string NamePropertyName = "Name";
        private string _name;
        public string Name
        {
            get { return _name; }
            set { SetProperty(ref _name, value, NamePropertyName); }
        }

        private string _macAddress;
        public string MacAddress
        {
            get { return _macAddress; }
            set { SetProperty(ref _macAddress, value, "MacAddress"); }
        }

        public const string PortPropertyName = "Port";
        private int _port;
        public int Port
        {
            get { return _port; }
            set { SetProperty(ref _port, value, PortPropertyName); }
        }
    }
}
