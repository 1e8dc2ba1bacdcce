/*
 * Registers the sampler device type with the peripheral host. CheckSupport accepts a device when
 * its identification reply is recognised. GetPeripheralDevice builds the device and a method
 * storage for each deviceId, and keeps these storages in a shared dictionary. Each Saving event of
 * the master storage saves all of them. GetPeripheralSettings finds a device's method storage
 * again by its MethodId.
 */
using Welnovel.Panel.Peripheral.Common;
using Welnovel.Panel.Plugin.Common;
using Welnovel.Periphery.ASHS;
using Welnovel.Periphery.ASHS.Properties;
using Welnovel.Periphery.ASService;
using Welnovel.Periphery.AS2M;
using Welnovel.Periphery.ASCommon;
using System.Collections.Generic;
using System.Linq;
using Welnovel.Analytic31.CommonClasses;

namespace Welnovel.Periphery.ASHSAux
{
	public class Plugin : IPeripheralPlugin
	{
		public const string ID = "Welnovel.Periphery.ASHSAux";
		public const string EmulatorMode = "НЕ поддерживается";

		public string Id => ID;

		public bool CheckSupport(byte[] data)
		{
			// True only when Check sorts the data as the Id answer to the identification task.
			var result = AS2DeviceBase<AS2Config, AS2Method, AS2SamplePreparation>.Check(data, (byte)Tasks.Идентификация) == ASAnswer.Id;
			StaticLog.LogInfo("CheckSupport data='{0}' result='{1}' ('{2}')", data.ToHexShort(), result, ID);
			return result;
		}

		public string Name => Resources.Plugin_Name_Даж_парофазный;

		/// <summary> Создание мастера периферии (Пробоподготовка) </summary>
		public IPeripheralDevice GetPeripheralDevice(IPeripheralCommunication communication, string deviceId)
		{
			StaticLog.LogInfo("GetPeripheralDevice comminucation='{0}' deviceId='{1}' ('{2}')", communication, deviceId, ID);
			// Without a communication object there is no storage and no Saving subscription.
			var storage = communication == null ? null : Subscribe(communication.Master.Storage);
			var device = new HSAuxDevice(communication, deviceId, Name, storage, DagType.Пробоподготовка);
			// Storing under an existing deviceId replaces the earlier method storage. The delegate
			// copies this device's Config into an item.
			_methodStorage[deviceId] = new ASMethodStorage<HSMethod>(deviceId, storage, a => a.Config = device.Config);
			device.MethodStorage = _methodStorage[deviceId];
			return device;
		}

		readonly Dictionary<string, ASMethodStorage<HSMethod>> _methodStorage = new Dictionary<string, ASMethodStorage<HSMethod>>();

		IPeripheralStorage Subscribe(IPeripheralStorage storage)
		{
			// Removing before adding keeps a single handler when several devices share one
			// storage.
			storage.Saving -= StorageSaving;
			storage.Saving += StorageSaving;
			return storage;
		}

		void StorageSaving(IPeripheralStorage obj)
		{
			// Works on a copy of the entries, so adding a device during a save does not break the
			// loop.
			foreach (var item in _methodStorage.ToArray())
				item.Value.Save();
		}

		public IPeripheralSettings GetPeripheralSettings(IPeripheralDevice device)
		{
			StaticLog.LogInfo("GetPeripheralSettings device='{0}' ('{1}')", device, ID);
			var hsDevice = (HSAuxDevice)device;
			// Throws KeyNotFoundException unless GetPeripheralDevice stored a storage under this
			// MethodId. A device of another type fails the cast before that.
			return new HSSettings(_methodStorage[hsDevice.MethodId], (ASMethodStorage<HSMethod>)null) { Device = hsDevice };
		}

		public string Icon => Resources.Plugin_Icon;
	}
}
