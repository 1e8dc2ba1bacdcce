/*
 * Tracks the peripheral devices reported through an instrument's peripheral events. A data packet
 * for an unknown Id is offered to the registered plugins that are not direct-connected. The first
 * plugin that accepts it gets a device from the factory; the device is wired to the instrument and
 * added to both the Id-keyed dictionary and the list exposed as Devices. A lost event undoes this
 * for that Id, and either change raises DevicesCollectionChanged.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Peripheral.Common;
using Welnovel.Panel.Plugin.Common;
using Welnovel.Converter.Logger;

namespace Welnovel.Panel.Scheduler.Communication
{
    public class InstrumentPeripheralManager:
        IPeripheralDeviceManager
    {
        private readonly IPeripheralSupport _instrument;
        private readonly PeripheralDeviceFactory _deviceFactory;

        /// <summary>
        /// Lookup by parameter Id, holding the same devices as _devs.
        /// </summary>
        private readonly ConcurrentDictionary<Id, InstrumentDeviceBundle> _devices =
            new ConcurrentDictionary<Id, InstrumentDeviceBundle>();

        /// <summary>
        /// Devices returns this list as-is, so callers see later additions and removals.
        /// </summary>
        private readonly List<KeyValuePair<IPeripheralDevice, IPeripheralPlugin>> _devs =
            new List<KeyValuePair<IPeripheralDevice, IPeripheralPlugin>>();

        public InstrumentPeripheralManager(IPeripheralSupport instrument, PeripheralDeviceFactory deviceFactory)
        {
            _instrument = instrument;
            _deviceFactory = deviceFactory;
            // These handlers stay attached until Dispose detaches them.
            instrument.PeripheralDataReceived += PeripheralDataReceived;
            instrument.PeripheralLost += PeripheralLost;
        }

        private void PeripheralLost(IPeripheralSupport instrument, Param param)
        {
            InstrumentDeviceBundle device;
            // Ids with no tracked device are ignored.
            if(!_devices.TryGetValue(param.Id, out device)) return;
            ((InstrumentPeripheralChannel) device.Device.Communication.Channel).DeInitialize();
            _devices.TryRemove(param.Id, out device);
            var pair = _devs.FirstOrDefault(d => d.Key == device.Device);
            _devs.Remove(pair);
            RaiseDevicesCollectionChanged(this);
        }

        private void PeripheralDataReceived(IPeripheralSupport instrument, Param param, byte[] data)
        {
            // Packets shorter than two bytes, or whose first byte is not 1, are ignored.
            if (data.Length < 2 || data[0] != 1) return;
            InstrumentDeviceBundle device;
            // A device already created for this Id is not created again.
            if (_devices.TryGetValue(param.Id, out device)) return;
            // Plugins implementing IDirectConnectedPlugin are skipped. A CheckSupport exception is
            // logged and counts as no support, so the search moves on to the next plugin.
            var plugin =
                PeripheralPluginManager.Instance.Plugins.Where(p => !(p is IDirectConnectedPlugin)).FirstOrDefault(
                    p =>
                    {
                        try
                        {
                            return p.CheckSupport(data);
                        }
                        catch (Exception e)
                        {
                            EventsLogger.Error(this, e);
                            return false;
                        }
                    });
            if (plugin == null) return;

            // The factory is indexed by the plugin and the Id's device number.
            device = new InstrumentDeviceBundle
                     {
                         Device = _deviceFactory[plugin, param.Id.DeviceNumber],
                         Plugin = plugin
                     };
            // The device is stored first, then its master and channel are set up, and only then is
            // the pair published and listeners notified.
            _devices[param.Id] = device;
            ((PeripheralMaster) device.Device.Communication.Master).Initialize(_instrument, device.Device);
            ((InstrumentPeripheralChannel) device.Device.Communication.Channel).Initialize(instrument,
                                                                                           param);
            _devs.Add(new KeyValuePair<IPeripheralDevice, IPeripheralPlugin>(device.Device, device.Plugin));
            RaiseDevicesCollectionChanged(this);
        }

        /// <summary>
        /// Disposes every device and empties both collections without raising
        /// DevicesCollectionChanged.
        /// </summary>
        public void Clear()
        {
            _devices.ProcessAll(d => d.Value.Device.Dispose());
            _devices.Clear();
            _devs.Clear();
        }

        /// <summary>
        /// Only detaches the instrument handlers; Clear is what disposes the devices.
        /// </summary>
        public void Dispose()
        {
            _instrument.PeripheralDataReceived -= PeripheralDataReceived;
            _instrument.PeripheralLost -= PeripheralLost;
        }

        public IList<KeyValuePair<IPeripheralDevice, IPeripheralPlugin>> Devices
        {
            get { return _devs; }
        }

        public event Action<IPeripheralDeviceManager> DevicesCollectionChanged;
        protected virtual void RaiseDevicesCollectionChanged(IPeripheralDeviceManager obj)
        {
            var handler = DevicesCollectionChanged;
            if (handler != null) handler(obj);
        }
    }
}
