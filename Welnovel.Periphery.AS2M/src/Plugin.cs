/*
 * Recognizes AS2 devices from their identification reply, creates AS2Device instances and keeps
 * one method storage and one sample-preparation storage per device id. Both storages work through
 * the master's peripheral storage, whose Saving event triggers a save of every registered storage.
 * Settings and method lookups later fetch these storages by the device's ids, so
 * GetPeripheralDevice must have run for that device first.
 */
using System.Collections.Generic;
using System.Linq;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Panel.Peripheral.Common;
using Welnovel.Panel.Plugin.Common;
using Welnovel.Periphery.ASCommon;
using Welnovel.PeripheryPlugin.Common;

namespace Welnovel.Periphery.AS2M
{
    public class Plugin : IPeripheralPlugin
    {
        public const string ID = "Welnovel.Periphery.AS2M";

        public const string EmulatorMode = "0101";

        private readonly Dictionary<string, ASMethodStorage<AS2Method>> _methodStorage = new Dictionary<string, ASMethodStorage<AS2Method>>();
        private readonly Dictionary<string, ASSamplePreparationStorage<AS2SamplePreparation>> _samplePreparationStorage = new Dictionary<string, ASSamplePreparationStorage<AS2SamplePreparation>>();

        public Plugin()
        {
            PeripheryLog.Init();
            StaticLog.LogInfo(ID);
        }

        public string Id => ID;
        public bool CheckSupport(byte[] data)
        {
            // Support means that Check, given the data and address byte 0x01, classifies the reply
            // as an identification answer.
            var result = AS2DeviceBase<AS2Config, AS2Method, AS2SamplePreparation>.Check(data, (byte)0x01) == ASAnswer.Id;
            StaticLog.LogInfo("CheckSupport data='{0}' result='{1}' ('{2}')", data.ToHexShort(), result, ID);
            return result;
        }
        public string Name => Welnovel.Periphery.AS2M.Properties.Resources.Plugin_Name_ДАЖ_14;

        public IPeripheralDevice GetPeripheralDevice(IPeripheralCommunication communication, string deviceId)
        {
            StaticLog.LogInfo("GetPeripheralDevice comminucation='{0}' deviceId='{1}' ('{2}')", communication, deviceId, ID);
            // Without communication the device and both storages get a null storage.
            var storage = (communication == null) ? null : Subscribe(communication.Master.Storage);
            var device = new AS2Device(communication, deviceId, Name, storage);
            // Calling again with the same deviceId replaces the earlier storages; the callback
            // gives loaded items the device's Config.
            _methodStorage[deviceId] = new ASMethodStorage<AS2Method>(deviceId, storage, a => a.Config = device.Config);
            _samplePreparationStorage[deviceId] = new ASSamplePreparationStorage<AS2SamplePreparation>(deviceId, storage, a => a.Config = device.Config);
            device.MethodStorage = _methodStorage[deviceId];
            device.SamplePreparationStorage = _samplePreparationStorage[deviceId];
            return device;
        }
        private IPeripheralStorage Subscribe(IPeripheralStorage storage)
        {
            // Removing before adding keeps a single handler when several devices share one
            // storage.
            storage.Saving -= StorageSaving;
            storage.Saving += StorageSaving;
            return storage;
        }
        private void StorageSaving(IPeripheralStorage obj)
        {
            // Iterating a copy keeps the loop valid if a dictionary changes during saving.
            foreach (var pair in _methodStorage.ToArray())
            {
                pair.Value.Save();
            }
            foreach (var pair in _samplePreparationStorage.ToArray())
            {
                pair.Value.Save();
            }
        }

        public IPeripheralSettings GetPeripheralSettings(IPeripheralDevice device)
        {
            StaticLog.LogInfo("GetPeripheralSettings device='{0}' ('{1}')", device, ID);
            // Methods are keyed by the device's MethodId and sample preparations by its Id; an
            // unregistered key throws KeyNotFoundException.
            var settings = new AS2Settings(_methodStorage[((AS2Device) device).MethodId],
                _samplePreparationStorage[((AS2Device) device).Id])
            {
                Device = device
            };
            return settings;
        }
        public string Icon => Welnovel.Periphery.AS2M.Properties.Resources.Plugin_Icon;

        public AS2Method GetMethod(IPeripheralDevice device, string methodId)
        {
            var master = (AS2Device)device;
            return _methodStorage[master.MethodId].GetMethod(methodId);
        }
        public int MaxParallelsCount => 1;
    }
}
