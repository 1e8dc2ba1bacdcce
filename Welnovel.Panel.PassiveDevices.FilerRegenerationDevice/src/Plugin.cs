/*
 * Registers the device with the panel under a fixed id. It returns a new FilterRegenerator for
 * each connection id, without using the id. Default channel settings are serial at 9600 baud with
 * CTS enabled.
 */
using Welnovel.Panel.Common;
using Welnovel.Panel.PassiveDevices.Common;

namespace Welnovel.Panel.PassiveDevices.FilerRegenerationDevice
{
    public class Plugin : IConnectionParametersPassiveDevicePlugin
    {
        public string Id
        {
            get { return "Welnovel.Panel.PassiveDevices.FilerRegenerationDevice"; }
        }

        public string Name
        {
            get { return Welnovel.Panel.PassiveDevices.FilerRegenerationDevice.Properties.Resources.Plugin_Name; }
        }

        public IPassiveDevice GetDevice(string connectionId)
        {
            // A fresh device for each call, so no state is shared between connections.
            return new FilterRegenerator();
        }
        
        /// <summary>
        /// A single static instance that ChannelSettings returns on every call.
        /// </summary>
        private static readonly ConnectionParameters DefaultParameters = new ConnectionParameters
            {
                ConnectionType = ConnectionType.Serial,
                Cts = true,
                SerialPortBaudRate = 9600
            };

        public ConnectionParameters ChannelSettings
        {
            get { return DefaultParameters; }
        }
    }
}
