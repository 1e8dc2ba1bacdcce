/*
 * Connects this device type to the peripheral host. CheckSupport recognises the device from a byte
 * array. GetPeripheralDevice builds a device with its own method storage and sample preparation
 * storage. GetPeripheralSettings builds a settings object over those storages. The storages are
 * held in two dictionaries keyed by device id, so GetPeripheralDevice has to run before settings
 * can find them. Each host storage passed through Subscribe gets a single StorageSaving handler,
 * which saves every storage the plugin holds.
 */
namespace Welnovel.Periphery.AS3DU
{
    using System.Collections.Generic;
    using System.Linq;
    using Welnovel.Analytic31.CommonClasses;
    using Welnovel.Periphery.AS2M;
    using Welnovel.Periphery.ASCommon;
    using Welnovel.Panel.Peripheral.Common;
    using Welnovel.PeripheryPlugin.Common;

    public class Plugin : IPeripheralPlugin
    {
        public const string ID = "Welnovel.Periphery.AS3DU";

        public const string EmulatorMode = "010B961C04";

        /// <summary>
        /// Keyed by device id, with one entry per device from GetPeripheralDevice; calling it again
        /// with the same id replaces the entry.
        /// </summary>
        private readonly Dictionary<string, ASMethodStorage<AS3DUMethod>> _methodStorage = new Dictionary<string, ASMethodStorage<AS3DUMethod>>();

        private readonly Dictionary<string, ASSamplePreparationStorage<AS3DUSamplePreparation>> _samplePreparationStorage = new Dictionary<string, ASSamplePreparationStorage<AS3DUSamplePreparation>>();

        public Plugin()
        {
            PeripheryLog.Init();
        }

        public string Id
        {
            get
            {
                return Plugin.ID;
            }
        }

        public bool CheckSupport(byte[] data)
        {
            // The device is supported only when Check, given this device type's code, answers with
            // ASAnswer.Id.
            bool supported = AS2DeviceBase<AS3DUConfig, AS3DUMethod, AS3DUSamplePreparation>.Check(data, (byte)ASType.AS3DU) == ASAnswer.Id;

            StaticLog.LogInfo("CheckSupport data='{0}' result='{1}' ('{2}')", data.ToHexShort(), supported, ID);

            return supported;
        }

        public string Name
        {
           get
           {
                return Properties.Resources.Plugin_Name_Даж_3Д___У;
           }
        }

        public IPeripheralDevice GetPeripheralDevice(IPeripheralCommunication communication, string deviceId)
        {
            StaticLog.LogInfo("GetPeripheralDevice comminucation='{0}' deviceId='{1}' ('{2}')", communication, deviceId, ID);

            IPeripheralStorage storage = Subscribe(communication.Master.Storage);
            AS3DUDevice device = new AS3DUDevice(communication, deviceId, Name, storage);

            // The lambda captures this device, so the storage gives each method it handles the
            // device's current Config.
            _methodStorage[deviceId] = new ASMethodStorage<AS3DUMethod>(deviceId, storage, m => m.Config = device.Config);
            _samplePreparationStorage[deviceId] = new ASSamplePreparationStorage<AS3DUSamplePreparation>(deviceId, storage, m => m.Config = device.Config);

            device.SamplePreparationStorage = _samplePreparationStorage[deviceId];
            device.MethodStorage = _methodStorage[deviceId];

            return device;
        }

        /// <summary>
        /// On save, update all method storage.
        /// this is done to handle this scenario: 
        /// loading 2 tabs with same devices in 2 different tabs, both reference to the same method id
        /// change method from 1 tab, switch to second tab, enter save operation
        /// second tab was not aware on methodId change (does not track master.selectedMethodChanged)
        /// </summary>
        private IPeripheralStorage Subscribe(IPeripheralStorage storage)
        {
            // Removing before adding keeps a single handler on a storage shared by several
            // devices, because removing a handler that is not attached does nothing.
            storage.Saving -= StorageSaving;
            storage.Saving += StorageSaving;

            return storage;
        }

        private void StorageSaving(IPeripheralStorage obj)
        {
            // Iterating over a copy stops the loop from failing if a dictionary changes while Save
            // runs.
            foreach (var kvp in _methodStorage.ToArray())
            {
                kvp.Value.Save();
            }

            foreach (var kvp in _samplePreparationStorage.ToArray())
            {
                kvp.Value.Save();
            }
        } 

        public IPeripheralSettings GetPeripheralSettings(IPeripheralDevice device)
        {
            StaticLog.LogInfo("GetPeripheralSettings device='{0}' ('{1}')", device, ID);

            AS3DUDevice asDevice = (AS3DUDevice)device;
            // Method storage is looked up by the device's MethodId and sample preparation storage
            // by its Id. A key with no entry throws KeyNotFoundException, and a device of another
            // type fails the cast above.
            return new AS3DUSettings(_methodStorage[asDevice.MethodId], _samplePreparationStorage[asDevice.Id])
            {
                Device = asDevice
            };
        }

        public string Icon
        {
           get
           {
                return Properties.Resources.Plugin_Icon;
           }
        }
    }
}
