/*
 * PAL peripheral plugin that builds the open-resource request, reads the device's reply, and
 * creates devices and their settings. CheckSupport stores the client id from a successful reply.
 * PalDevice receives IsOpenResourceSent and ClearConnection as callbacks that read and reset that
 * id. Each device gets its own method storage, kept by device id, so settings can be built for it
 * and every storage is saved whenever the shared peripheral storage saves.
 */
using Welnovel.Converter.Logger;
using Welnovel.Panel.Common;
using Welnovel.Panel.Peripheral.Common;
using Welnovel.Panel.Plugin.Common;
using Welnovel.Periphery.ASCommon;
using Welnovel.Periphery.Pal;
using Welnovel.Periphery.Pal.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Windows;

namespace Welnovel.Periphery.PalRtc
{
	public class Plugin : IInteractiveCheckSupportPeripheralPlugin, IDirectConnectedPlugin
	{
		public const string ID = "Welnovel.Periphery.Pal";

		/// <summary>
		/// Keyed by device id; a later device with the same id replaces the earlier entry.
		/// </summary>
		private Dictionary<string, ASMethodStorage<PalMethod>> _methodStorage = new Dictionary<string, ASMethodStorage<PalMethod>>();

		public string ClientId = "";

		public string Name => "PAL";

		public string Icon => Resources.Plugin_icon;

		public string Id => "Welnovel.Periphery.Pal";

		public IPEndPoint Address
		{
			get;
			set;
		}

		public string DefaultConnectionParameters => new ConnectionParameters
		{
			Port = 64500
		}.Serialize();

		public string PluginSvg
		{
			get;
			set;
		}

		/// <summary>
		/// PSP error text is shown in a message box and gives false. Exceptions are logged and also
		/// give false. In both cases ClientId stays unchanged.
		/// </summary>
		public bool CheckSupport(byte[] data)
		{
			try
			{
				PalPspCommands palPspCommands = new PalPspCommands();
				var receivedDoc = palPspCommands.ReceiveData(data);
				string errorText = palPspCommands.CheckPspError(receivedDoc);
				if (string.IsNullOrEmpty(errorText))
				{
					ClientId = palPspCommands.GetClientId(receivedDoc);
					return true;
				}
				MessageBox.Show(errorText);
				return false;
			}
			catch (Exception ex)
			{
				EventsLogger.Error(this, ex, ex.Message);
				return false;
			}
		}

		private bool IsOpenResourceSent()
		{
			return ClientId != "";
		}

		private void ClearConnection()
		{
			ClientId = "";
		}

		public IPeripheralDevice GetPeripheralDevice(IPeripheralCommunication communication, string deviceId)
		{
			// Without a communication object there is no storage and no save subscription.
			IPeripheralStorage peripheralStorage = (communication == null) ? null : Subscribe(communication.Master.Storage);
			PalDevice palDevice = new PalDevice(communication, deviceId, Name, peripheralStorage, IsOpenResourceSent, ClearConnection);
			ASMethodStorage<PalMethod> aSMethodStorage = new ASMethodStorage<PalMethod>(deviceId, peripheralStorage, delegate
			{
			});
			palDevice.PalMethodsStorage = aSMethodStorage;
			_methodStorage[deviceId] = aSMethodStorage;
			palDevice.MethodStorage = aSMethodStorage;
			return palDevice;
		}

		public IPeripheralSettings GetPeripheralSettings(IPeripheralDevice device)
		{
			// Throws KeyNotFoundException for a device that was not created through
			// GetPeripheralDevice.
			return new PalSettings(_methodStorage[device.Id], _methodStorage[device.Id]);
		}

		private IPeripheralStorage Subscribe(IPeripheralStorage storage)
		{
			// Removing the handler first keeps a single handler even when several devices share
			// the same storage.
			storage.Saving -= StorageSaving;
			storage.Saving += StorageSaving;
			return storage;
		}

		private void StorageSaving(IPeripheralStorage obj)
		{
			// Iterates over a snapshot array and skips storages held under an empty key.
			KeyValuePair<string, ASMethodStorage<PalMethod>>[] methodStorages = _methodStorage.ToArray();
			for (int i = 0; i < methodStorages.Length; i++)
			{
				KeyValuePair<string, ASMethodStorage<PalMethod>> keyValuePair = methodStorages[i];
				if (!string.IsNullOrEmpty(keyValuePair.Key))
				{
					keyValuePair.Value.Save();
				}
			}
		}

		public byte[] GetRequest(string connectionInfo)
		{
			PalPspCommands palPspCommands = new PalPspCommands();
			// Stores the parsed endpoint in Address before building the request from it.
			Address = palPspCommands.GetAddressInfo(connectionInfo);
			return palPspCommands.GetOpenResourceBytes(Address);
		}
	}
}
