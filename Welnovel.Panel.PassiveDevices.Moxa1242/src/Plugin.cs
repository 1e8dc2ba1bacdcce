/*
 * Registers the device with the plugin host under a fixed id and display name, creates one
 * Moxa1242 per connection id, and supplies default network connection parameters.
 */
namespace Welnovel.Panel.PassiveDevices.Moxa1242
{
    using System.Net;
    using Panel.Common;
    using PassiveDevices.Common;
    using Panel.Plugin.Common;

    public class Plugin : IConnectionParametersPassiveDevicePlugin
    {
        public string Id
        {
            get { return "Moxa1242"; }
        }

        public string Name
        {
            get { return "MOXA ioLogik E1242 (AI)"; }
        }

        public IPassiveDevice GetDevice(string connectionId)
        {
            return new Moxa1242(connectionId);
        }

        /// <summary>
        /// Address stores the parsed IPv4 address's Address value cast to uint, the form
        /// Moxa1242.InitConnection turns back into text.
        /// </summary>
        private static readonly ConnectionParameters DefaultParameters = new ConnectionParameters
        {
            ConnectionType = ConnectionType.Net,
            Address = (uint)IPAddress.Parse("192.168.127.250").Address,
            Port = 502,
        };

        public ConnectionParameters ChannelSettings
        {
            get { return DefaultParameters; }
        }
    }
}
