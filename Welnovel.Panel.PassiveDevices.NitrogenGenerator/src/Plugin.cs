/*
 * Registers the nitrogen generator device type with a fixed plugin id and a localized name. Each
 * device is served over a serial port at 9600 baud with CTS enabled.
 */
using Welnovel.Panel.Common;
using Welnovel.Panel.PassiveDevices.Common;

namespace Welnovel.Panel.PassiveDevices.NitrogenGenerator
{
    #region Realization: IPassiveDevicePlugin + IConnectionParametersPlugin
    public class Plugin : IConnectionParametersPassiveDevicePlugin
    {
        /// <summary>
        /// The same static instance is returned by every ChannelSettings call, so changes made by a
        /// caller are shared.
        /// </summary>
        private static readonly ConnectionParameters DefaultParameters = new ConnectionParameters
            {
                ConnectionType = ConnectionType.SerialPort,
                Cts = true,
                SerialPortBaudRate = 9600
            };
        
        public string Id { get { return "Welnovel.Panel.PassiveDevices.NitrogenGenerator"; } }

        public string Name { get { return Properties.Resources.Plugin_Name; } }

        /// <summary>
        /// connectionId is not used; each call creates a new, separate NitrogenGenerator.
        /// </summary>
        public IPassiveDevice GetDevice(string connectionId)
        {
            return new NitrogenGenerator();
        }

        public ConnectionParameters ChannelSettings
        {
            get { return DefaultParameters; }
                
        }
    }
    #endregion
}
