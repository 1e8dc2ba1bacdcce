/*
 * Builds one channel and one plugin device for each profile connection whose plugin id matches a
 * loaded passive-device plugin. Each channel–device pair is kept in a concurrent dictionary keyed
 * by the channel. Disconnect disposes both members of every pair and then empties the dictionary.
 */
using System.Collections.Concurrent;
using System.Linq;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Periphery.Common;
using Welnovel.Panel.Periphery.Processor;
using Welnovel.Panel.PassiveDevices.Common;

namespace Welnovel.Panel.Profile
{
    internal class PassiveDevicesManager
    {
        private readonly Profile _profile;

        private readonly ConcurrentDictionary<PassiveDeviceCommunicationChannel, IPassiveDevice> _devices =
            new ConcurrentDictionary<PassiveDeviceCommunicationChannel, IPassiveDevice>();

        public PassiveDevicesManager(Profile profile)
        {
            _profile = profile;
        }

        /// <summary>
        /// Connects passive devices.
        /// </summary>
        public void Connect()
        {
            // A connection is kept only if its PluginId is non-empty and some loaded plugin has an
            // equal Id.
            var connectedDevices = _profile.ExternalConnections.Where(
                c => !string.IsNullOrEmpty(c.PluginId) &&
                     PassiveDevicesPluginManager.Instance.Plugins.Any(p => p.Id == c.PluginId));

            foreach (var connectedDevice in connectedDevices)
            {
                var plugin = PassiveDevicesPluginManager.Instance[connectedDevice.PluginId];

                if (plugin == null)
                    continue;

                var pluginWithParameters = plugin as IConnectionParametersPassiveDevicePlugin;

                if (pluginWithParameters != null)
                {
                    // The plugin's baud rate overwrites the connection's value before the channel
                    // is built, so a serial client opens at the plugin's rate.
                    connectedDevice.SerialPortBaudRate = pluginWithParameters.ChannelSettings.SerialPortBaudRate;
                }

                var device = plugin.GetDevice(connectedDevice.ToString());
                var deviceController = new PassiveDeviceCommunicationChannel(_profile, connectedDevice);
                // The device receives the channel before any connection is opened, so it can
                // attach to channel events first.
                device.Init(deviceController);
                _devices[deviceController] = device;

                var selfConnectedPassiveDevice = device as ISelfConnectedPassiveDevice;

                // Self-connected devices open the connection themselves from the parameters; for
                // all others the channel opens its client right away.
                if (selfConnectedPassiveDevice != null)
                {
                    selfConnectedPassiveDevice.InitConnection(connectedDevice);
                }
                else
                {
                    deviceController.Connect();
                }
            }
        }

        /// <summary>
        /// Disconnects passive devices.
        /// </summary>
        public void Disconnect()
        {
            // Each channel is disposed, closing its client, before its device is disposed.
            _devices.ProcessAll(
                d =>
                    {
                        d.Key.Dispose();
                        d.Value.Dispose();
                    });

            _devices.Clear();
        }
    }
}
