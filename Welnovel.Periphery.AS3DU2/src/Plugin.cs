using System.Collections.Generic;
using System.Linq;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Panel.Common;
using Welnovel.Panel.Peripheral.Common;
using Welnovel.PeripheryPlugin.Common;
using Welnovel.Periphery.AS2M;
using Welnovel.Periphery.AS2M18;
using Welnovel.Periphery.AS2M24;
using Welnovel.Periphery.AS3D;
using Welnovel.Periphery.AS3DU.Properties;
using Welnovel.Periphery.ASCommon;

using Welnovel.Periphery.AS3DU;

namespace Welnovel.Periphery.AS3DU2
{
    /// <summary>
    /// Класс для работы с периферийным устройством автосемплер AS 3DU 2.
    /// </summary>
    public class Plugin : IDirectConnectedPlugin
    {
        public const string ID = "Welnovel.Periphery.AS3DU2";

        /// <summary>
        /// Method stores keyed by device id; a repeated GetPeripheralDevice for the same id
        /// replaces the earlier store.
        /// </summary>
        private readonly Dictionary<string, ASMethodStorage<AS3DUMethod>>
            _methodStorage =
                new Dictionary<string, ASMethodStorage<AS3DUMethod>>();
        
        private readonly Dictionary<string, ASSamplePreparationStorage<AS3DUSamplePreparation>>
            _samplePreparationStorage =
                new Dictionary<string, ASSamplePreparationStorage<AS3DUSamplePreparation>>();

        /// <summary>
        /// Инициализирует экземпляр плагина.
        /// </summary>
        public Plugin()
        {
            PeripheryLog.Init();
            
            StaticLog.LogInfo(ID);
        }

        /// <summary>
        /// Получает иконку плагина.
        /// </summary>
        public string Icon
        {
            get { return AS3DU.Properties.Resources.Plugin_Icon; }
        }

        /// <summary>
        /// Возвращает название плагина.
        /// </summary>
        public string Name
        {
            get { return Properties.Resources.Plugin_Name; }
        }

        /// <summary>
        /// Возвращает идентификатор плагина.
        /// </summary>
        public string Id
        {
            get { return ID; }
        }

        /// <summary>
        /// Строка подключения по умолчанию.
        /// </summary>
        public string DefaultConnectionParameters
        {
            get
            {
                var parameters = new ConnectionParameters {Port = 4001};
                return parameters.Serialize();
            }
        }

        /// <summary>
        /// Возвращает строку в формате SVG.
        /// </summary>
        public string PluginSvg { get; set; }

        /// <summary>
        /// Проверяет может ли плагин работать с устройством, возвращая соответствующий признак.
        /// </summary>
        /// <param name="data">Блок данных для определения плагина.</param>
        /// <returns>Признак того, что плагин способен работать с устройством.</returns>
        public bool CheckSupport(byte[] data)
        {
            // The reply is accepted only when it identifies the AS3DU type (11, as AS3DUConnection
            // expects of the AS3DU-2); any other answer means the device is not supported.
            var result = AS2DeviceBase<AS3DU.AS3DUConfig, AS3DU.AS3DUMethod, AS3DUSamplePreparation>.Check(data,
                                                                                                (byte)
                                                                                                ASType.AS3DU) ==
                         ASAnswer.Id;

            StaticLog.LogInfo("CheckSupport data='{0}' result='{1}' ('{2}')", data.ToHexShort(), result, ID);

            return result;
        }

        /// <summary>
        /// Возвращает объект с которым будет работать панель прибора.
        /// </summary>
        /// <param name="communication">Объект управления интерфейсом связи.</param>
        /// <param name="deviceId">Идентификатор создаваемого устройства.</param>
        /// <returns>Объект с котором будет работать панель прибора.</returns>
        public IPeripheralDevice GetPeripheralDevice(IPeripheralCommunication communication, string deviceId)
        {
            StaticLog.LogInfo("GetPeripheralDevice comminucation='{0}' deviceId='{1}' ('{2}')", communication, deviceId,
                              ID);
            // Unsubscribe-then-subscribe keeps exactly one Saving handler per storage even when
            // several devices share it.
            var storage = Subscribe(communication.Master.Storage);
            var result = new AS3DUDevice(communication, deviceId, Name, storage);

            // The callback gives each loaded method the config of the device created here, so
            // methods see this device's config.
            _methodStorage[deviceId] =
                new ASMethodStorage<AS3DUMethod>(deviceId, storage, a => a.Config = result.Config);

            _samplePreparationStorage[deviceId] =
                new ASSamplePreparationStorage<AS3DUSamplePreparation>(deviceId, storage, a => a.Config = result.Config);

            // The device and the dictionary hold the same store objects, so the saves done by
            // StorageSaving cover what the device edits.
            result.SamplePreparationStorage = _samplePreparationStorage[deviceId];
            result.MethodStorage = _methodStorage[deviceId];

            return result;
        }

        /// <summary>
        /// Получает объект с интерфейсом настройки параметров устройства.
        /// </summary>
        /// <param name="device">Объект устройства на котором будут производиться настройки.</param>
        /// <returns>Объект с интерфейсом настройки параметров и методик работы устройства.</returns>
        public IPeripheralSettings GetPeripheralSettings(IPeripheralDevice device)
        {
            StaticLog.LogInfo("GetPeripheralSettings device='{0}' ('{1}')", device, ID);

            // A device not created by this plugin fails this cast with InvalidCastException.
            var asDevice = (AS3DUDevice) device;
            // Methods are looked up by MethodId but sample preparations by Id; both keys must
            // exist in the dictionaries or the lookup throws KeyNotFoundException.
            var result = new AS3DUSettings(_methodStorage[asDevice.MethodId],
                                           _samplePreparationStorage[asDevice.Id]) {Device = asDevice};

            return result;
        }

        private IPeripheralStorage Subscribe(IPeripheralStorage storage)
        {
            storage.Saving -= StorageSaving;
            storage.Saving += StorageSaving;

            return storage;
        }

        /// <summary>
        /// Every device's stores are saved whenever any subscribed storage saves, not only the one
        /// that raised the event.
        /// </summary>
        private void StorageSaving(IPeripheralStorage obj)
        {
            // Iterating over a copy lets the dictionary be changed while the saves run without
            // breaking the enumeration.
            foreach (var item in _methodStorage.ToArray())
            {
                item.Value.Save();
            }
            foreach (var item in _samplePreparationStorage.ToArray())
            {
                item.Value.Save();
            }
        }
    }
}
