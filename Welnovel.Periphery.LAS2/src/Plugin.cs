/*
 * Registers the LAS sampler as a directly connected peripheral plugin. It recognises the device
 * from raw incoming data, builds LASDevice and LASSettings objects for it, and supplies default
 * connection parameters. One DataManager, created in the constructor, parses the probe data in
 * CheckSupport and is handed to every device this plugin creates, so they all share its state.
 */
using System.Net;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Panel.Common;
using Welnovel.Panel.Peripheral.Common;
using Welnovel.Panel.Plugin.Common;
using Welnovel.Periphery.LAS2.Properties;
using Welnovel.PeripheryPlugin.Common;
using Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2;
using Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.LASData;

namespace Welnovel.Periphery.LAS2
{
	public class Plugin : IDirectConnectedPlugin
	{
		/// <summary>
		/// The factory address of the sampler; the "LAS2Address" and "LAS2Port" application settings
		/// point it elsewhere, e.g. at 127.0.0.1 for a stand-in.
		/// </summary>
		public static string DefaultAddress = System.Configuration.ConfigurationManager.AppSettings["LAS2Address"] ?? "10.10.10.150";
		/// <summary>
		/// int.Parse throws when the LAS2Port setting is not a number, and that makes type
		/// initialization of the plugin fail.
		/// </summary>
		public static int DefaultPort = int.Parse(System.Configuration.ConfigurationManager.AppSettings["LAS2Port"] ?? "4242");

		#region Fields

		public const string ID = "Welnovel.Periphery.LAS";
		internal DataManager dataManager;

		#endregion

		#region Constructors

		public Plugin()
		{
			PeripheryLog.Init();
			StaticLog.LogInfo(ID);
			dataManager = new DataManager(null, isInternalProtocolBuilder: true);
		}
		#endregion


		#region Implementation of IDirectConnectedPluginPlugin

		public string Id { get { return ID; } }

		public bool CheckSupport(byte[] data)
		{
			// Each frame is indexed by byte, and byte 3 is compared with the initialization frame
			// id below. A buffer with no such frame gives false before the device type is read.
			var frames = dataManager.CommandProcessor.Processing.ParseDataFromBuffer(data);

			StaticLog.LogInfo(
				"CheckSupport cadr='{0}' ({1})",
				Utils.ToHexShort(data),
				ID
			);

			// The device is recognised only when this data holds an initialization frame whose
			// device type is the LAS model.
			bool result = frames.Exists(f => f[3] == DataProcessing.InitializationFrameId) &&
				(
					(AutomationSystemModel)
					dataManager.CommandProcessor.Processing.AutoSamplerModel.Initialization.DeviceType
				) == AutomationSystemModel.LAS;

			StaticLog.LogInfo(
				"CheckSupport result ='{0}' ({1})",
				result,
				ID
			);

			return result ? true : false;
		}

		public static readonly string PluginName = Resources.PluginName;

		public string Name
		{
			get { return PluginName; }
		}

		public string Icon
		{
			get { return Resources.Icon; }
		}

		#endregion

		#region Implementation of IPeripheralPlugin

		public IPeripheralDevice GetPeripheralDevice(IPeripheralCommunication communication, string deviceId)
		{
			StaticLog.LogInfo("GetPeripheralDevice comminucation='{0}' deviceId='{1}' ('{2}')",
				communication, deviceId, ID
			);

			var device = new LASDevice(communication, deviceId, Name, dataManager);

			return device;
		}

		public IPeripheralSettings GetPeripheralSettings(IPeripheralDevice device)
		{
			StaticLog.LogInfo("GetPeripheralSettings device='{0}' ('{1}')", device, ID);

			var lasSettings = new LASSettings(device);

			return lasSettings;
		}

		public string DefaultConnectionParameters
		{
			get
			{
				// Packs the IPv4 address into a uint through IPAddress.Address and serializes it
				// with the port. An unparsable or non-IPv4 default address makes Parse or Address
				// throw.
				return new ConnectionParameters
				{
					Address = (uint)IPAddress.Parse(DefaultAddress).Address,
					Port = DefaultPort
				}.
				Serialize();
			}
		}

		#endregion

		#region Implementation of IDevicePlugin

		public string PluginSvg { get; set; }

		#endregion
	}
}
