namespace Welnovel.Periphery.AS3DU2ThermoAux
{
    using System.Collections.Generic;
    using System.Linq;
    using Welnovel.Analytic31.CommonClasses;
    using Welnovel.Panel.Peripheral.Common;
    using Welnovel.Periphery.ASCommon;
    using Welnovel.Periphery.ASHS;
    using Welnovel.Periphery.AS2M;
    using Welnovel.Periphery.AS3DU;
    using Properties;
    using Welnovel.Panel.Plugin.Common;

    public class Plugin : IPeripheralPlugin, IPluginInfo, IPluginMetadata
    {
        public const string ID = "Welnovel.Periphery.AS3DU2ThermoAux";

        /// <summary>
        /// One method storage per device ID. GetPeripheralSettings looks devices up here, so
        /// GetPeripheralDevice must run first for a device.
        /// </summary>
        private readonly Dictionary<string, ASMethodStorage<AS3DUMethod>> _methodStorage =
            new Dictionary<string, ASMethodStorage<AS3DUMethod>>();

        /// <summary>
        /// Иконка плагина (см. также <see cref="Resources"/>).
        /// </summary>
        public string Icon
        {
            get { return Resources.Plugin_Icon; }
        }

        /// <summary>
        /// Название плагина (см. также <see cref="Resources"/>).
        /// </summary>
        public string Name
        {
            get { return Resources.Plugin_Name; }
        }

        /// <summary>
        /// Идентификатор плагина.
        /// </summary>
        public string Id
        {
            get { return ID; }
        }

        /// <summary>
        /// Проверка устройства на поддержку плагином.
        /// </summary>
        /// <param name="data">Модель устройства.</param>
        /// <returns>
        /// Плагин поддерживает устройство (<c>true</c>) или нет.
        /// </returns>
        public bool CheckSupport(byte[] data)
        {
            // Only the identification answer (Id) counts; every other answer is treated as unsupported.
            var result = AS2DeviceBase<AS3DU.AS3DUConfig, AS3DU.AS3DUMethod, AS3DUSamplePreparation>.Check(data, 0x0e) == ASAnswer.Id;

            StaticLog.LogInfo("CheckSupport data='{0}' result='{1}' ('{2}')", Utils.ToHexShort(data), result, ID);

            return result;
        }

        /// <summary>
        /// Получает интерфейс для доступа к устройству.
        /// </summary>
        /// <param name="communication">Интерфейс передачи бинарных данных.</param>
        /// <param name="deviceId">Идентификатор устройства.</param>
        /// <returns>
        /// Интерфейс для доступа к устройству или <c>null</c>.
        /// </returns>
        public IPeripheralDevice GetPeripheralDevice(IPeripheralCommunication communication, string deviceId)
        {
            StaticLog.LogInfo("GetPeripheralDevice comminucation='{0}' deviceId='{1}' ('{2}')", communication, deviceId, ID);
            var storage = Subscribe(communication.Master.Storage);
            var device = new AS3DUDevice(communication, deviceId, Name, storage);
            // A later device with the same ID replaces the earlier storage. Each method loaded
            // gets the config of this device.
            _methodStorage[deviceId] = new ASMethodStorage<AS3DUMethod>(deviceId, storage, a => { a.Config = device.Config; });
            device.MethodStorage = _methodStorage[deviceId];
            return device;
        }

        /// <summary>
        /// Возвращает интерфейс настроек устройства.
        /// </summary>
        /// <param name="device">Интерфейс устройства</param>
        /// <returns>
        /// Интерфейс настроек устройства или <c>null</c>.
        /// </returns>
        public IPeripheralSettings GetPeripheralSettings(IPeripheralDevice device)
        {
            StaticLog.LogInfo("GetPeripheralSettings device='{0}' ('{1}')", device, ID);
            var d = (AS3DUDevice)device;
            // Throws if no storage was registered under the device's MethodId.
            var s = new AS3DUSettings(_methodStorage[d.MethodId], null)
            {
                Device = d
            };
            return s;
        }

        /// <summary>
        /// Подписка методов сохранения для устройств.
        /// </summary>
        /// <param name="storage">Хранилище устройства.</param>
        /// <returns>Хранилище устройства.</returns>
        private IPeripheralStorage Subscribe(IPeripheralStorage storage)
        {
            // Removing before adding keeps one handler per storage, even when several devices
            // share it.
            storage.Saving -= StorageSaving;
            storage.Saving += StorageSaving;
            return storage;
        }

        /// <summary>
        /// Метод сохранения для устройств.
        /// </summary>
        /// <param name="obj">Хранилище устройства.</param>
        private void StorageSaving(IPeripheralStorage obj)
        {
            // Iterates over a copy so that devices added during saving do not break the
            // enumeration.
            foreach (var s in _methodStorage.ToArray())
            {
                s.Value.Save();
            }
        }
    }
}
