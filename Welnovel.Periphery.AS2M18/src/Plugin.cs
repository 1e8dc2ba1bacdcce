/*
 * Registers the 18-vial autosampler as a peripheral plugin: it recognizes the device's
 * identification answer, creates a device per id with its own method and sample-preparation
 * storages, and builds settings from them. The storages live in two dictionaries keyed by device
 * id, so GetPeripheralDevice must run for an id before GetPeripheralSettings can use it. Whenever
 * a subscribed shared storage saves, every method and sample-preparation storage is saved too.
 */
using System.Collections.Generic;
using System.Linq;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Panel.Peripheral.Common;
using Welnovel.Periphery.AS2M;
using Welnovel.Periphery.AS2M18.Properties;
using Welnovel.Periphery.ASCommon;
using Welnovel.Periphery.ASService;
using Welnovel.PeripheryPlugin.Common;

namespace Welnovel.Periphery.AS2M18
{
    public class Plugin : IPeripheralPlugin
    {
        public const string ID = "Welnovel.Periphery.AS2M18";
        public const string EmulatorMode = "0105141D";
        private readonly Dictionary<string, ASMethodStorage<AS18Method>> _methodStorage = new Dictionary<string, ASMethodStorage<AS18Method>>();
        private readonly Dictionary<string, ASSamplePreparationStorage<AS18SamplePreparation>> _samplePreparationStorage = new Dictionary<string, ASSamplePreparationStorage<AS18SamplePreparation>>();

        public Plugin()
        {
            PeripheryLog.Init();
            StaticLog.LogInfo("{0}", ID);
        }

        public string Id
        {
            get { return ID; }
        }


        #region Implementation of IPeripheralPlugin

        public bool CheckSupport(byte[] data)
        {
            // Supported only when the data is an identification answer for address 5.
            bool result = AS2DeviceBase<AS18Config, AS18Method, AS18SamplePreparation>.Check(data, AS18Device.DeviceNumber) == ASAnswer.Id;
            StaticLog.LogInfo("CheckSupport data='{0}' result='{1}' ('{2}')", Utils.ToHex(data), result, ID);
            return result;
        }

        public string Name
        {
            get { return Resources.Plugin_Name_ДАЖ_18; }
        }

        #region Implementation of IPluginMetadata

        public IPeripheralDevice GetPeripheralDevice(IPeripheralCommunication communication, string deviceId)
        {
            StaticLog.LogInfo("GetPeripheralDevice comminucation='{0}' deviceId='{1}' ('{2}')", communication, deviceId, ID);
            // Without communication, the device and its storages get a null storage and no save
            // hook.
            IPeripheralStorage storage = communication == null ? null : Subscribe(communication.Master.Storage);

            var lv = new AS18Device(communication, deviceId, Name, storage);
            // Creating a device again for the same id replaces its storages, and each loaded item
            // is given the device's live config.
            _methodStorage[deviceId] = new ASMethodStorage<AS18Method>(deviceId, storage, a => { a.Config = lv.Config; });
            _samplePreparationStorage[deviceId] = new ASSamplePreparationStorage<AS18SamplePreparation>(deviceId, storage, a => { a.Config = lv.Config; });
            lv.SamplePreparationStorage = _samplePreparationStorage[deviceId];
            lv.MethodStorage = _methodStorage[deviceId];
            return lv;
        }

        private IPeripheralStorage Subscribe(IPeripheralStorage storage)
        {
            // Removing before adding keeps one handler per storage when several devices share it.
            storage.Saving -= StorageSaving;
            storage.Saving += StorageSaving;
            return storage;
        }

        private void StorageSaving(IPeripheralStorage obj)
        {
            // Iterates over snapshots, so the dictionaries may change while saving.
            foreach (KeyValuePair<string, ASMethodStorage<AS18Method>> keyValuePair in _methodStorage.ToArray())
                keyValuePair.Value.Save();

            foreach (KeyValuePair<string, ASSamplePreparationStorage<AS18SamplePreparation>> keyValuePair in _samplePreparationStorage.ToArray())
                keyValuePair.Value.Save();
        }

        public IPeripheralSettings GetPeripheralSettings(IPeripheralDevice device)
        {
            StaticLog.LogInfo("GetPeripheralSettings device='{0}' ('{1}')", device, ID);
            var lv = (AS18Device)device;
            // Either lookup throws KeyNotFoundException when no device was created for its key.
            var result = new AS18Settings(_methodStorage[lv.MethodId], _samplePreparationStorage[lv.Id]) { Device = lv };
            return result;
        }

        public string Icon
        {
            get { return Resources.Plugin_Icon; }
        }

        #endregion

        public int MaxParallelsCount
        {
            get { return 2; }
        }

        #endregion
    }
}
