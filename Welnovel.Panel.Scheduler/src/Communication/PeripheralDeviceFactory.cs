/*
 * Creates and caches peripheral devices in three pools: instrument devices keyed by plugin and
 * device number, direct devices keyed by plugin and connection parameters, and passive devices
 * keyed by plugin. Each indexer returns a cached device or asks the plugin to build one with a new
 * PeripheralMaster whose callback gives the device's number, stores it and raises
 * DevicesCollectionChanged. Clear disposes and drops instrument and direct devices, except on its
 * first call, and then raises OnReset. Devices and DeveicePluginBundles read the caches for
 * consumers.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.Primitives.Helpers;
using Welnovel.Panel.Peripheral.Common;
using Welnovel.Converter.Logger;

namespace Welnovel.Panel.Scheduler.Communication
{
    /// <summary>
    /// Фабрика периферийных устройств
    /// </summary>
    public class PeripheralDeviceFactory
    {
        /// <summary>
        /// Storage and scheduler are handed to every PeripheralMaster this factory creates.
        /// </summary>
        private readonly IPeripheralStorage _storage;
        private readonly IPeripheralSchedulerControl _scheduler;

        /// <summary>
        /// Устройства
        /// </summary>
        private readonly ConcurrentDictionary<IPeripheralPlugin, ConcurrentDictionary<int, IPeripheralDevice>> _instrumentDevices = new ConcurrentDictionary<IPeripheralPlugin, ConcurrentDictionary<int, IPeripheralDevice>>();
        /// <summary>
        /// Direct devices per plugin; their insertion order defines each device's number.
        /// </summary>
        private readonly ConcurrentDictionary<IPeripheralPlugin, DevicesDictionary<ConnectionParameters>> _directDevices = new ConcurrentDictionary<IPeripheralPlugin, DevicesDictionary<ConnectionParameters>>();
        /// <summary>
        /// One device per passive plugin, created on first request and left alone by Clear.
        /// </summary>
        private readonly ConcurrentDictionary<IPeripheralPlugin, IPeripheralDevice> _passiveDevices = new ConcurrentDictionary<IPeripheralPlugin, IPeripheralDevice>();        

        /// <summary>
        /// Восстановление фабрики
        /// </summary>
        private bool _firstLaunch = true;

        /// <summary>
        /// Создаёт фабрику
        /// </summary>
        internal PeripheralDeviceFactory(IPeripheralStorage storage, IPeripheralSchedulerControl scheduler)
        {
            _storage = storage;
            _scheduler = scheduler;
            // Only plugins listed at construction get pools; any other plugin makes the instrument
            // indexer throw KeyNotFoundException and the direct indexer return null.
            foreach (var plugin in PeripheralPluginManager.Instance.Plugins)
            {
                _instrumentDevices.TryAdd(plugin, new ConcurrentDictionary<int, IPeripheralDevice>());
                _directDevices.TryAdd(plugin, new DevicesDictionary<ConnectionParameters>());
            }
        }

        #region Methods 


       
        /// <summary>
        /// Индексатор по плагину и номеру прибора. Если устройства плагина не существует, то оно создается
        /// </summary>
        /// <param name="plugin">Плагин устройства</param>
        /// <param name="deviceNumber">Номер устройства</param>
        /// <returns>Устройство</returns>
        public IPeripheralDevice this[IPeripheralPlugin plugin, int deviceNumber]
        {
            get
            {
                // Locking the outer dictionary makes the check and the creation one step, so two
                // callers asking for the same number receive the same device.
                lock (_instrumentDevices)
                {
                    PanelThreadHelper.AdjustCurrentThreadCulture();
                    var plugindevices = _instrumentDevices[plugin];
                    IPeripheralDevice result;
                    if (plugindevices.TryGetValue(deviceNumber, out result))
                    {
                        return result;
                    }
                    plugindevices[deviceNumber] =
                        result =
                        plugin.GetPeripheralDevice(new PeripheralCommunication
                        {
                            Channel = new InstrumentPeripheralChannel(),
                            Master = 
                            new PeripheralMaster(_storage,_scheduler, peripheralDevice => deviceNumber)
                        },
                        plugin.Id + deviceNumber);
                    // Handlers run while the lock is still held.
                    RaiseDevicesCollectionChanged();
                    return result;
                }
            }
        }

        /// <summary>
        /// Индексатор по плагину и соединению прибора. Если устройства плагина не существует, то оно создается
        /// </summary>
        /// <param name="plugin">Плагин</param>
        /// <param name="connection">Параметры соединения</param>
        /// <returns>Устройство</returns>
        public IPeripheralDevice this[IPeripheralPlugin plugin, ConnectionParameters connection]
        {
            get
            {
                lock (_directDevices)
                {
                    // A null connection returns null before anything is looked up or created.
                    if (connection == null)
                    {
                        return null;
                    }
                    DevicesDictionary<ConnectionParameters> plugindevices;
                    if (!_directDevices.TryGetValue(plugin, out plugindevices))
                    {
                        return null;
                    }
                    // DevicesDictionary returns null for an unknown connection, which leads to
                    // creation below.
                    var result = plugindevices[connection];
                    if (result != null)
                    {
                        return result;
                    }
                    var peripheralCommunication = new PeripheralCommunication
                    {
                        Channel = new DirectPeripheralChannel(),
                        Master = new PeripheralMaster(_storage,_scheduler, peripheralDevice => plugindevices.Devices.ToList().IndexOf(peripheralDevice)+1)
                    };
                    EventsLogger.Info(this, "Получаю устройство у плагина {0} для соединения {1}", plugin.Id, connection);
                    plugindevices[connection] = 
                    result = plugin.GetPeripheralDevice(peripheralCommunication, plugin.Id + "_" + connection);
                    RaiseDevicesCollectionChanged();
                    return result;
                }
            }
        }

        /// <summary>
        /// Индексатор по пассивному плагину. Если устройства плагина не существует, то оно создается
        /// </summary>
        /// <param name="plugin">Плагин</param>
        /// <returns>Устройство</returns>
        public IPeripheralDevice this[IPassivePeripheralPlugin plugin]
        {
            get
            {
                IPeripheralDevice result;
                if (_passiveDevices.TryGetValue(plugin, out result))
                {
                    return result;
                }
                // Passive devices get no channel, a constant number of 1 and the fixed id Passive.
                _passiveDevices[plugin] = result = 
                plugin.GetPeripheralDevice(new PeripheralCommunication
                {
                    Master = new PeripheralMaster(_storage,_scheduler, peripheralDevice => 1)
                },
                    "Passive");
                RaiseDevicesCollectionChanged();
                return result;
            }
        }
        
        /// <summary>
        /// Очищает фабрику
        /// </summary>
        public void Clear()
        {
            if (_firstLaunch)
            {
                // пропускаем первоначальную очистку при запуске сцепленного прибора
                _firstLaunch = false;
                return;
            }
            // Each device is disposed before its pool is emptied; passive devices are not part of
            // this loop.
            foreach (var plugin in PeripheralPluginManager.Instance.Plugins)
            {
                ConcurrentDictionary<int, IPeripheralDevice> plugindevices;
                if (_instrumentDevices.TryGetValue(plugin, out plugindevices))
                {
                    plugindevices.ProcessAll(d => d.Value.Dispose());
                    plugindevices.Clear();
                }
                DevicesDictionary<ConnectionParameters> plugindirectdevices;
                if (_directDevices.TryGetValue(plugin, out plugindirectdevices))
                {
                    // Devices hands back a copied array without null entries, so disposing while
                    // iterating leaves the underlying list untouched until Clear.
                    plugindirectdevices.Devices.ProcessAll(d => d.Dispose());
                    plugindirectdevices.Clear();
                    
                }
            }
            // OnReset fires after every call except the first, even when no devices existed.
            RaiseOnReset(this);
        }

        /// <summary>
        /// Все созданные устройства
        /// </summary>
        public IEnumerable<IPeripheralDevice> Devices
        {
            get
            {
                // The query is lazy and reads the caches only when enumerated, listing instrument
                // devices before direct ones and leaving out passive devices.
                return
                    _instrumentDevices.SelectMany(d => d.Value.Values).Concat(
                    _directDevices.SelectMany(d => d.Value.Devices))
                    ;
            }
        }

        /// <summary>
        /// Все созданные устройства вместе с плагинами и идентификаторами
        /// </summary>
        public IEnumerable<DeviceBundle> DeveicePluginBundles
        {
            get
            {
                // Passive bundles carry a null Id.
                foreach (var passive in _passiveDevices)
                {
                    yield return new DeviceBundle(passive.Value, passive.Key, null);
                }
                foreach (var pluginDevices in _instrumentDevices)
                {
                    var plugin = pluginDevices.Key;
                    foreach (var device in pluginDevices.Value)
                    {
                        // Instrument bundles are labelled AUX - followed by the device number.
                        yield return new DeviceBundle(device.Value, plugin, string.Format("AUX - {0}", device.Key));
                    }
                }
                foreach (var pluginDevices in _directDevices)
                {
                    var plugin = pluginDevices.Key;
                    // Direct devices are listed newest first, reversing insertion order.
                    foreach (var device in pluginDevices.Value.Devs.Reverse())
                    {
                        yield return new DeviceBundle(device.Value, plugin, device.Key.ToString());
                    }
                }
            }
        }

        public event Action DevicesCollectionChanged;

        protected virtual void RaiseDevicesCollectionChanged()
        {
            // Copying the handler to a local keeps an unsubscribe between the null check and the
            // call from causing a NullReferenceException.
            var handler = DevicesCollectionChanged;
            if (handler != null)
            {
                handler();
            }
        }

        public event Action<PeripheralDeviceFactory> OnReset;

        protected virtual void RaiseOnReset(PeripheralDeviceFactory obj)
        {
            // Same local-copy pattern, passing the factory itself to each handler.
            var handler = OnReset;
            if (handler != null)
            {
                handler(obj);
            }
        }
        #endregion
    }
}
