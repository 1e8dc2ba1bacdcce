/*
 * Describes the device type to its host: a fixed id, a localized display name, a factory for
 * device instances and the serial settings its channel opens with.
 */
using Welnovel.Panel.Common;
using Welnovel.Panel.PassiveDevices.Common;
using Welnovel.Panel.PassiveDevices.HydrogenGenerator.Properties;

namespace Welnovel.Panel.PassiveDevices.HydrogenGenerator
{
    public class Plugin : IConnectionParametersPassiveDevicePlugin
    {
        #region Implementation of IPluginMetadata

        public string Id
        {
            get { return "HydrogenGenerator"; }
        }

        public string Name
        {
            get { return Resources.HydrogenGenerator; }
        }

        #endregion

        #region Implementation of IPassiveDevicePlugin

        /// <summary>
        /// Ignores connectionId and returns a new device, whose Init has not yet been called, on
        /// each call.
        /// </summary>
        public IPassiveDevice GetDevice(string connectionId){
            return new HydrogenGenerator();
        }

        /// <summary>
        /// One static object returned to every caller of ChannelSettings: a serial link with CTS on
        /// at 115200 baud.
        /// </summary>
        private static readonly ConnectionParameters DefaultParameters =
            new ConnectionParameters{
                                        ConnectionType = ConnectionType.Serial,
                                        Cts = true,
                                        SerialPortBaudRate = 115200
                                    };

        public ConnectionParameters ChannelSettings{
            get { return DefaultParameters; }
        }

        #endregion
    }
}
