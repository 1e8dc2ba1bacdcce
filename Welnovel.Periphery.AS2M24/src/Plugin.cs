/*
 * Recognises the device from incoming frames, creates AS24Device instances and wires each one to a
 * method storage and a sample-preparation storage, both kept in dictionaries. GetPeripheralDevice
 * fills those dictionaries, so GetPeripheralSettings works only for devices created here first.
 * When a subscribed peripheral storage raises Saving, every stored storage is saved, and
 * ApplyToAll copies one method storage onto all the others.
 */
using System.Collections.Generic;
using System.Linq;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Panel.Common;
using Welnovel.Panel.Peripheral.Common;
using Welnovel.Periphery.ASCommon;
using Welnovel.PeripheryPlugin.Common;
using Welnovel.Periphery.Connection;
using Utils = Welnovel.Analytic31.CommonClasses.Utils;

namespace Welnovel.Periphery.AS2M24
{
	public class Plugin : IDirectConnectedPlugin
	{
		public Plugin()
		{
			PeripheryLog.Init();
			StaticLog.LogInfo(ID);
			Instance = this;
		}

		public static Plugin Instance { get; private set; }

		public string Id => ID;

		public const string ID = "Welnovel.Periphery.AS2M24";
		public const string EmulatorMode = "НЕ поддерживается";

		public bool CheckSupport(byte[] data)
		{
			// Frames are checked in turn until one starts with 0x01 0x08. Example: for frames {01}
			// and {01 08 ..}, the first is skipped as too short and the second returns true; with
			// no match or no frames at all, the result is false.
			foreach (var cadr in Welnovel.Periphery.Connection.Utils.GetCadrs(ref data))
			{
				StaticLog.LogInfo("CheckSupport cadr='{0}' ({1})", Utils.ToHexShort(cadr), ID);
				// The test below reads two bytes, so frames of zero or one byte are skipped.
				if (cadr.Length <= 1)
				{
					continue;
				}

				var asportADevice = cadr[0] == 0x01 && cadr[1] == 0x08;

				StaticLog.LogInfo("CheckSupport = '{0}' ({1}) ", asportADevice, ID);

				if (asportADevice)
				{
					return true;
				}
			}

			return false;
		}

		public string Name => Properties.Resources.Plugin_Name_ДАЖ_28;

		/// <summary>
		/// Keyed by device.MethodId, while sample-preparation storages are keyed by device id; a
		/// later device with the same key replaces the earlier entry.
		/// </summary>
		private readonly Dictionary<string, ASMethodStorage<AS24Method>> _methodStorage =
			new Dictionary<string, ASMethodStorage<AS24Method>>();

		private readonly Dictionary<string, ASSamplePreparationStorage<AS24SamplePreparation>> _samplePreparationStorage
			= new Dictionary<string, ASSamplePreparationStorage<AS24SamplePreparation>>();

		public IPeripheralDevice GetPeripheralDevice(IPeripheralCommunication communication, string deviceId)
		{
			StaticLog.LogInfo("GetPeripheralDevice comminucation='{0}' deviceId='{1}' ('{2}')", communication, deviceId,
				ID);

			var storage = communication == null ? null : Subscribe(communication.Master.Storage);

			var device = new AS24Device(communication, deviceId, Name, storage);

			// The lambda captures device, so whenever the storage invokes it, the device's current
			// Config and HardConfig are merged.
			_methodStorage[device.MethodId] =
				new ASMethodStorage<AS24Method>(device.MethodId, storage,
					a => a.Config =
						AS24Config.Merge(device.Config, device.HardConfig));

			_samplePreparationStorage[deviceId] =
				new ASSamplePreparationStorage<AS24SamplePreparation>(deviceId, storage,
					a => a.Config = AS24Config.Merge(device.Config, device.HardConfig));

			device.SamplePreparationStorage = _samplePreparationStorage[deviceId];
			device.MethodStorage = _methodStorage[device.MethodId];

			return device;
		}

		private IPeripheralStorage Subscribe(IPeripheralStorage storage)
		{
			// Removing the handler before adding it keeps a single StorageSaving subscription,
			// even when many devices share one storage.
			storage.Saving -= StorageSaving;
			storage.Saving += StorageSaving;
			return storage;
		}

		private void StorageSaving(IPeripheralStorage obj)
		{
			// ToArray enumerates a copy of the entries; obj is ignored, so every storage is saved,
			// whichever one raised the event.
			foreach (var storage in _methodStorage.ToArray())
			{
				storage.Value.Save();
			}

			foreach (var storage in _samplePreparationStorage.ToArray())
			{
				storage.Value.Save();
			}
		}

		public IPeripheralSettings GetPeripheralSettings(IPeripheralDevice device)
		{
            StaticLog.LogInfo("GetPeripheralSettings device='{0}' ('{1}')",  device, ID);
			// The cast throws for anything that is not an AS24Device, and the indexers throw
			// unless GetPeripheralDevice registered this MethodId and Id.
			var realDevice = (AS24Device) device;
			var settings = new AS24Settings(_methodStorage[realDevice.MethodId],
				_samplePreparationStorage[realDevice.Id]){Device = realDevice};
			

			return settings;
		}

		public string Icon => Properties.Resources.Plugin_Icon;


		public string DefaultConnectionParameters
		{
			get
			{
				var connectionParameters = new ConnectionParameters();
				connectionParameters.Port = 4001;
				var connectionString = connectionParameters.Serialize();
				return connectionString;
			}
		}

		public string PluginSvg { get; set; }

        public void ApplyToAll(IMethodStorage methodStorage)
        {
			var storage = methodStorage as ASMethodStorage<AS24Method>;
			if (storage == null)
            {
                return;
            }
            

			// Every registered storage takes its values from the given one; null entries are
			// skipped.
			foreach (var item in _methodStorage)
            {
				var curStorage = item.Value;
				if (curStorage == null)
					continue;
				curStorage.ApplyFrom(storage);
            }
		}


	}
}
