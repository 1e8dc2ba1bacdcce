/*
 * Serves as the plugin entry point: it checks raw bytes to decide support, creates AS3DDevice
 * instances and builds settings objects for them. For each device ID it keeps one method storage
 * and one sample-preparation storage in two dictionaries. Whenever a communication's storage
 * raises Saving, it saves all of them. GetPeripheralSettings looks devices up in those
 * dictionaries, so GetPeripheralDevice must run first for the same device.
 */
using System.Collections.Generic;
using System.Linq;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Panel.Peripheral.Common;
using Welnovel.Panel.Plugin.Common;
using Welnovel.Periphery.ASCommon;
using Welnovel.Periphery.AS2M;
using Welnovel.Periphery.AS3D.Properties;

namespace Welnovel.Periphery.AS3D
{
    /// <summary>
    /// Плагин
    /// </summary>
    public class Plugin : IPeripheralPlugin
    {
        public Plugin()
        {
            PeripheryPlugin.Common.PeripheryLog.Init();
            StaticLog.LogInfo(ID);
        }

        /// <summary>
        /// Идентификатор
        /// </summary>
        public string Id { get { return ID; } }
        public const string ID = "Welnovel.Periphery.AS3D";

        public const string EmulatorMode = "0104";

        public bool CheckSupport(byte[] data)
        {
            // A device is supported only when AS2DeviceBase.Check over the bytes, called with 4,
            // returns ASAnswer.Id; any other answer rejects it.
            var result = AS2DeviceBase<AS3DConfig, AS3DMethod, AS3DSamplePreparation>.Check(data, 4) == ASAnswer.Id;

            StaticLog.LogInfo("CheckSupport data='{0}' result='{1}' ('{2}')", data.ToHexShort(), result, ID);

            return result;
        }

        public string Name { get { return Resources.Plugin_Name_Даж_3Д; } }

        readonly Dictionary<string, ASMethodStorage<AS3DMethod>> _methodStorage = new Dictionary<string, ASMethodStorage<AS3DMethod>>();
        readonly Dictionary<string, ASSamplePreparationStorage<AS3DSamplePreparation>> _samplePreparationStorage = new Dictionary<string, ASSamplePreparationStorage<AS3DSamplePreparation>>();

        public IPeripheralDevice GetPeripheralDevice(IPeripheralCommunication communication, string deviceId)
        {
            StaticLog.LogInfo("GetPeripheralDevice comminucation='{0}' deviceId='{1}' ('{2}')", communication, deviceId, ID);
            // Hooking Saving here makes this device's storages get saved whenever the
            // communication's storage saves.
            var store = Subscribe(communication.Master.Storage);

            // The device is built before its storages because their callbacks capture it to copy
            // device.Config onto an item.
            var device = new AS3DDevice(communication, deviceId, Name, store);
            // Indexer assignment replaces any storages already kept for the same deviceId. A
            // repeated call for one ID therefore drops the older pair from later saves.
            _methodStorage[deviceId] = new ASMethodStorage<AS3DMethod>(deviceId, store, a=>a.Config=device.Config);
            _samplePreparationStorage[deviceId] = new ASSamplePreparationStorage<AS3DSamplePreparation>(deviceId, store, a=>a.Config=device.Config);
            
            device.SamplePreparationStorage = _samplePreparationStorage[deviceId];
            device.MethodStorage = _methodStorage[deviceId];

            return device;
        }

        private IPeripheralStorage Subscribe(IPeripheralStorage storage)
        {
            // Removing the handler before adding it keeps exactly one subscription when several
            // devices share this storage. Each Saving then runs StorageSaving once, not once per
            // device.
            storage.Saving -= StorageSaving;
            storage.Saving += StorageSaving;
            return storage;
        }

        private void StorageSaving(IPeripheralStorage obj)
        {
            // Iterates over array snapshots, so entries added during a save don't break the
            // enumeration. All method storages are saved before any sample-preparation storage.
            foreach (var ms in _methodStorage.ToArray())
            {
                ms.Value.Save();
            }
            foreach (var spms in _samplePreparationStorage.ToArray())
            {
                spms.Value.Save();
            }
        }

        public IPeripheralSettings GetPeripheralSettings(IPeripheralDevice device)
        {
            StaticLog.LogInfo("GetPeripheralSettings device='{0}' ('{1}')", device, ID);
            // The cast throws InvalidCastException for anything other than AS3DDevice. Both
            // dictionary lookups throw KeyNotFoundException unless GetPeripheralDevice registered
            // those keys.
            var d = ((AS3DDevice)device);
            return new AS3DSettings(_methodStorage[d.MethodId], _samplePreparationStorage[d.Id])
            {
                Device = d
            };
        }

        public string Icon { get { return Resources.Plugin_Icon; } }
    }
}
