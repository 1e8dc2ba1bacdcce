/*
 * Plugin entry that describes the Welratra autosampler to the host, creates its device and lists
 * the connections it offers.
 */
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;

using Welnovel.Panel.Plugin.Common;
using Welnovel.VirtualChromatograph.Common.Interfaces;
using Welnovel.VirtualChromatograph.Welratra.ModBus;
using Welnovel.VirtualChromatograph.Welratra.Properties;

namespace Welnovel.VirtualChromatograph.Welratra.Autosampler
{
    public class DevicePlugin : ILcDevicePlugin, IPluginMetadata
    {
        private IEnumerable<ILcConnection> _availableConnections;

        string IPluginMetadata.Id
        {
            get { return Autosampler.ID; }
        }

        public LcDeviceClass DeviceClass
        {
            get { return LcDeviceClass.Autosampler; }
        }

        public string Name
        {
            get { return Resources.Autosampler_Plugin_Name; }
        }

        public string Manufacturer
        {
            get { return Resources.Welratra; }
        }

        public ILcRemoteDevice GetDevice()
        {
            // Uses the first serial port the system reports, or null when there is none, at 115200
            // baud, with 15 passed as the target device id.
            return new Autosampler(new ModBusSerialConnection(SerialPort.GetPortNames().FirstOrDefault(), SerialBaudRate.Baud115200), 15);
        }

        public IEnumerable<ILcConnection> AvailableConnections
        {
            // The list is built once and cached. It holds a single COM1 connection at 115200 baud,
            // chosen independently of the port GetDevice picks.
            get
            {
                return _availableConnections ?? (_availableConnections =
                    new ILcConnection[] { new ModBusSerialConnection("COM1", SerialBaudRate.Baud115200) });
            }
        }
    }
}
