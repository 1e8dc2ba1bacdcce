/*
 * Registers the HPLC variant of the nitrogen generator under its own id and localized name. It
 * uses the same serial settings as the other plugin: 9600 baud with CTS enabled.
 */
using Welnovel.Panel.Common;
using Welnovel.Panel.PassiveDevices.Common;

namespace Welnovel.Panel.PassiveDevices.NitrogenGenerator
{
    #region Realization: IPassiveDevicePlugin + IConnectionParametersPlugin
    public class PluginHplc : IConnectionParametersPassiveDevicePlugin
    {
        /// <summary>
        /// This static instance is shared by every ChannelSettings call, so a caller that edits it
        /// affects later devices.
        /// </summary>
        private static readonly ConnectionParameters DefaultParameters = new ConnectionParameters
            {
                ConnectionType = ConnectionType.SerialPort,
                Cts = true,
                SerialPortBaudRate = 9600
            };
        
        public string Id { get { return "Welnovel.Panel.PassiveDevices.NitrogenGeneratorHplc"; } }

        public string Name { get { return Properties.Resources.PluginHplc_Name; } }

        /// <summary>
        /// connectionId is ignored, and each call returns a new NitrogenGeneratorHplc.
        /// </summary>
        public IPassiveDevice GetDevice(string connectionId)
        {
            return new NitrogenGeneratorHplc();
        }

        public ConnectionParameters ChannelSettings
        {
            get { return DefaultParameters; }
                
        }
    }
    #endregion
}
