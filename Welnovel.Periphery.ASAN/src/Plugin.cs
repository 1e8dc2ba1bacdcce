/*
 * Entry point of the plugin for this autosampler: it recognises the firmware from a device answer,
 * builds an ANDevice for each device id with its own method storage, and builds ANSettings bound
 * to a device's storage. The storages live in a dictionary that only GetPeripheralDevice fills, so
 * GetPeripheralSettings finds nothing before it. Whenever the master storage saves, every method
 * storage is saved too.
 */
using System.Collections.Generic;
using System.Linq;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Panel.Peripheral.Common;
using Welnovel.Panel.Plugin.Common;
using Welnovel.Periphery.AS2M;
using Welnovel.Periphery.ASCommon;
using Welnovel.Periphery.ASAN.Properties;

namespace Welnovel.Periphery.ASAN
{
    /// <summary>
    /// Плагин подключения ДАЖ (алкилнитритная методика)
    /// </summary> 
    public class Plugin : IPeripheralPlugin
    {
        /// <summary>
        /// Id плагина
        /// </summary>
        public const string ID = "Welnovel.Periphery.ASAN";

        /// <summary>
        /// НЕ Поддерживается
        /// </summary>
        public const string EmulatorMode = "НЕ поддерживается";

        readonly Dictionary<string, ASMethodStorage<ANMethod>> _methodStorage = new Dictionary<string, ASMethodStorage<ANMethod>>();

        #region Реализация интерфейса IPeripheralPlugin

        /// <summary>
        /// Получить идентификатор плагина
        /// </summary>
        public string Id { get { return ID; } }

        /// <summary>
        /// Получает имя плагина
        /// </summary>
        public string Name { get { return Resources.Plugin_Name_ДАЖ_Алкилнитритный; } }

        /// <summary>
        /// Получает поддерживается ли данная прошивка
        /// </summary>
        public bool CheckSupport(byte[] data)
        {
            // The bytes are checked against the AlGetTime command by the AS2 device base, and only
            // an ASAnswer.Id result means the firmware is supported.
            var result = AS2DeviceBase<AS2Config, AS2Method, AS2SamplePreparation>.Check(data, AlCommandType.AlGetTime) == ASAnswer.Id;
            StaticLog.LogInfo(@"CheckSupport data='{0}' result='{1}' ('{2}')", data.ToHexShort(), result, ID);
            return result;
        }

        IPeripheralStorage Subscribe(IPeripheralStorage storage)
        {
            // Removing the handler before adding it keeps one subscription when several devices
            // share the same master storage, so each save runs StorageSaving once.
            storage.Saving -= StorageSaving;
            storage.Saving += StorageSaving;
            return storage;
        }

        void StorageSaving(IPeripheralStorage obj)
        {
            // ToArray takes a snapshot, so the loop does not fail if a device is added to the
            // dictionary while saving.
            foreach (var storage in _methodStorage.ToArray())
            {
                storage.Value.Save();
            }
        }

        /// <summary>
        /// Создать плагин устройства
        /// </summary>
        public IPeripheralDevice GetPeripheralDevice(IPeripheralCommunication communication, string deviceId)
        {
            StaticLog.LogInfo(@"GetPeripheralDevice comminucation='{0}' deviceId='{1}' ('{2}')", communication, deviceId, ID);
            var storage = Subscribe(communication.Master.Storage);
            var device = new ANDevice(communication, deviceId, Name, storage);
            // A second call with the same deviceId replaces that device's storage; the callback
            // copies the device's Config onto a method.
            _methodStorage[deviceId] = new ASMethodStorage<ANMethod>(
                deviceId,
                storage,
                a => a.Config = device.Config);
            device.MethodStorage = _methodStorage[deviceId];
            return device;
        }

        /// <summary>
        /// Создать плагин настроек устройства
        /// </summary>
        public IPeripheralSettings GetPeripheralSettings(IPeripheralDevice device)
        {
            StaticLog.LogInfo(@"GetPeripheralSettings device='{0}' ('{1}')", device, ID);
            // The cast throws InvalidCastException for devices of other types, and an absent
            // MethodId key throws KeyNotFoundException; no sample-preparation storage is given.
            var d = (ANDevice)device;
            return new ANSettings(
                _methodStorage[d.MethodId],
                null) { Device = d };
        }

        /// <summary>
        /// Получить представление плагина в виде SVG-данных
        /// </summary>
        public string Icon { get { return Resources.Plugin_Icon; } }

        #endregion

    }
}
