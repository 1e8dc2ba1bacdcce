/*
 * Creates sampler devices and their run settings. Each device gets its own method storage, kept by
 * device id, whose hook copies the device's Config into every method it handles. Whenever the
 * shared peripheral storage raises Saving, all method storages are saved.
 */
using System.Collections.Generic;
using System.Linq;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Periphery.ASCommon;
using Welnovel.Periphery.ASHS;
using Welnovel.Periphery.ASAN;
using Welnovel.Panel.Common;
using Welnovel.Panel.Peripheral.Common;
using Welnovel.Panel.Plugin.Common;

namespace Welnovel.Periphery.ASAN2
{
    public class Plugin : IDirectConnectedPlugin
    {
        public const string ID = "Welnovel.Periphery.ASAN2";
        readonly Dictionary<string, ASMethodStorage<ANMethod>> _methodStorage = new Dictionary<string, ASMethodStorage<ANMethod>>();

        public string Icon => Welnovel.Periphery.ASHS.Properties.Resources.Plugin_Icon;

        public string Name => Welnovel.Periphery.ASAN.Properties.Resources.Plugin_Name_ДАЖ_Алкилнитритный;

        public string Id => ID;

        public string DefaultConnectionParameters => new ConnectionParameters { Port = 4001 }.Serialize();

        /// <summary>
        /// Изображение.
        /// </summary>
        public string PluginSvg { get; set; }

        public bool CheckSupport(byte[] data)
        {
            return false;
        }

        public IPeripheralDevice GetPeripheralDevice(IPeripheralCommunication communication, string deviceId)
        {
            StaticLog.LogInfo("GetPeripheralDevice comminucation='{0}' deviceId='{1}' ('{2}')", communication, deviceId, ID);
            // Removing the handler before adding it keeps a single Saving subscription even when
            // several devices share one storage; with no communication, the storage is null.
            var storage = communication == null ? null :
                Subscribe(communication.Master.Storage);
            var device = new ANDevice(communication, deviceId, Name, storage);
            // A device created again with the same id replaces the earlier storage entry.
            _methodStorage[deviceId] = new ASMethodStorage<ANMethod>(deviceId, storage, a =>
            {
                a.Config = device.Config;
            });
            device.MethodStorage = _methodStorage[deviceId];
            return device;
        }

        public IPeripheralSettings GetPeripheralSettings(IPeripheralDevice device)
        {
            StaticLog.LogInfo("GetPeripheralSettings device='{0}' ('{1}')", device, ID);
            var d = (ANDevice)device;

            // The storage is looked up by the device's MethodId; a key with no registered storage
            // throws KeyNotFoundException.
            var settings = new ANSettings(_methodStorage[d.MethodId], null);
            settings.Device = d;
            return settings;
        }

        IPeripheralStorage Subscribe(IPeripheralStorage storage)
        {
            storage.Saving -= StorageSaving;
            storage.Saving += StorageSaving;
            return storage;
        }

        void StorageSaving(IPeripheralStorage obj)
        {
            // ToArray takes a snapshot, so the loop does not enumerate the dictionary while it is
            // being changed.
            foreach (var all in _methodStorage.ToArray())
            {
                all.Value.Save();
            }
        }
    }
}
