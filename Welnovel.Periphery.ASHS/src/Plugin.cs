/*
 * The entry point of the headspace autosampler plugin. It recognises the device from received
 * frames, creates HSDevice instances, each with its own method storage, and builds HSSettings
 * bound to that storage. The storages sit in a dictionary keyed by device id, and all of them are
 * saved whenever a subscribed peripheral storage raises Saving. GetPeripheralSettings looks up the
 * storage by the device's MethodId, so it throws KeyNotFoundException when no storage was
 * registered under that key.
 */
using System.Collections.Generic;
using System.Linq;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Panel.Common;
using Welnovel.Panel.Peripheral.Common;
using Welnovel.Panel.Plugin.Common;
using Welnovel.Periphery.ASCommon;
using Welnovel.Periphery.Connection;

namespace Welnovel.Periphery.ASHS
{
    public class Plugin : IDirectConnectedPlugin
    {
        public const string ID = "Welnovel.Periphery.ASHS";
        public const string EmulatorMode = "НЕ поддерживается";

        public string Id
        {
            get { return ID; }
        }

       

        public bool CheckSupport(byte[] data)
        {
            // The buffer is split into frames, and because data is passed by ref, that call can
            // replace the caller's array.
            var cadrs = Connection.Utils.GetCadrs(ref data);
            foreach (var cadr in cadrs)
            {
                StaticLog.LogInfo("CheckSupport cadr='{0}' ({1})", cadr.ToHexShort(), ID);
                // Frames shorter than two bytes are skipped. The first frame whose opening bytes
                // are 1 and 9 makes the method return true.
                if (cadr.Length > 1)
                {
                    var s = cadr[0] == 1 && cadr[1] == 9;
                    StaticLog.LogInfo("CheckSupport = '{0}' ({1}) ", s, ID);
                    if (s)
                        return true;
                }
            }
            return false;
        }

        public string Name
        {
            get { return Properties.Resources.Plugin_Name_Даж_парофазный; }
        }

        private readonly Dictionary<string, ASMethodStorage<HSMethod>> _methodStorage =
            new Dictionary<string, ASMethodStorage<HSMethod>>();

        public IPeripheralDevice GetPeripheralDevice(IPeripheralCommunication communication, string deviceId)
        {
            StaticLog.LogInfo("GetPeripheralDevice comminucation='{0}' deviceId='{1}' ('{2}')", communication, deviceId, ID);
            // Without a communication object there is no storage and no Saving subscription.
            var storage = communication == null ? null : Subscribe(communication.Master.Storage);

            var result = new HSDevice(communication, deviceId, Name, storage);
            // This replaces any earlier storage for the same device id. The callback gives each
            // method the Config of the device just created.
            _methodStorage[deviceId] = new ASMethodStorage<HSMethod>(deviceId, storage, a => a.Config = result.Config);
            result.MethodStorage = _methodStorage[deviceId];
            return result;
        }

        private IPeripheralStorage Subscribe(IPeripheralStorage storage)
        {
            // Removing the handler before adding it keeps exactly one handler when several devices
            // share the same storage.
            storage.Saving -= StorageSaving;
            storage.Saving += StorageSaving;
            return storage;
        }

        private void StorageSaving(IPeripheralStorage obj)
        {
            // ToArray takes a snapshot, so creating a device during a save cannot break the
            // enumeration.
            foreach (var method in _methodStorage.ToArray())
                method.Value.Save();
        }

        public IPeripheralSettings GetPeripheralSettings(IPeripheralDevice device)
        {
            StaticLog.LogInfo("GetPeripheralSettings device='{0}' ('{1}')", device, ID);
            var d = (HSDevice) device;
            // No sample-preparation storage is passed, only the method storage registered for the
            // device.
            var result = new HSSettings(_methodStorage[d.MethodId], null) {Device = d};
            return result;
        }

        public string Icon
        {
            get { return Properties.Resources.Plugin_Icon; }
        }

        /// <summary>
        /// Строка параметров подключения по умолчанию
        /// </summary>
        public string DefaultConnectionParameters
        {
            // The default connection uses port 4001 and leaves every other parameter at its
            // default.
            get { return new ConnectionParameters { Port = 4001 }.Serialize(); }
        }

        public string PluginSvg { get; set; }
    }
}
