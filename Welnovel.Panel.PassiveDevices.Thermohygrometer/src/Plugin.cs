/*
 * Registers the thermohygrometer device with the panel. It supplies a fixed plugin id, a localized
 * name, a factory that ignores the connection id and builds a new device on each call, and default
 * channel settings of USB with CTS on at 19200 baud.
 */
using Welnovel.Panel.Common;
using Welnovel.Panel.PassiveDevices.Common;
using Welnovel.Panel.PassiveDevices.Thermohygrometer.Properties;

namespace Welnovel.Panel.PassiveDevices.Thermohygrometer
{
    public class Plugin : IConnectionParametersPassiveDevicePlugin
    {
        const string ID = "Welnovel.Panel.PassiveDevices.Thermohygrometer";
        public string Id { get { return ID; } }

        public string Name
        {
            get { return Resources.Plugin_Name; }
        }

        public IPassiveDevice GetDevice(string connectionId)
        {
            return new Thermohygrometer();
        }

        private static readonly ConnectionParameters DefaultParameters = new ConnectionParameters
                                                                                 {
                                                                                     ConnectionType = ConnectionType.Usb,
                                                                                     Cts = true,
                                                                                     SerialPortBaudRate = 19200
                                                                                 };

        /// <summary>
        /// Returns the same static instance every time, so a change made to it through one caller
        /// is seen by every later caller.
        /// </summary>
        public ConnectionParameters ChannelSettings
        {
            get
            {
                return DefaultParameters;
            }
        }
    }
}
