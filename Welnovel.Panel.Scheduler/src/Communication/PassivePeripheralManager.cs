/*
 * Builds one device for each passive plugin the plugin manager lists, taking it from the device
 * factory, and keeps each device paired with its plugin until disposal. Construction hands every
 * device's master the instrument and the device itself. Dispose disposes the devices and empties
 * the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.Panel.Common;
using Welnovel.Panel.Peripheral.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Plugin.Common;

namespace Welnovel.Panel.Scheduler.Communication
{
    /// <summary>
    ///     Пассивно управляемые устройства
    /// </summary>
    class PassivePeripheralManager : IPeripheralDeviceManager, IDisposable
    {
        readonly List<KeyValuePair<IPeripheralDevice, IPeripheralPlugin>> _devices = new List<KeyValuePair<IPeripheralDevice, IPeripheralPlugin>>();
        public PassivePeripheralManager(IPeripheralSupport instrument,PeripheralDeviceFactory deviceFactory)
        {
            foreach (var eachPlugin in PeripheralPluginManager.Instance.Plugins.OfType<IPassivePeripheralPlugin>())
            {
                var device = deviceFactory[eachPlugin];
                ((PeripheralMaster)device.Communication.Master).Initialize(instrument, device);
                _devices.Add(new KeyValuePair<IPeripheralDevice, IPeripheralPlugin>(device, eachPlugin));
            }
        }

        public void Dispose()
        {
            _devices.ProcessAll(d => d.Key.Dispose());
            _devices.Clear();
        }

        /// <summary>
        ///     Устройства-писаки
        /// </summary>
        public IList<KeyValuePair<IPeripheralDevice, IPeripheralPlugin>> Devices
        {
            // Returns the live list, not a copy, so changes made through it alter what Dispose
            // later disposes.
            get { return _devices; }
        }

        public event Action<IPeripheralDeviceManager> DevicesCollectionChanged;
    }
}
