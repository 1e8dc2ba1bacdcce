/*
 * Registers the Namur input module as a passive-device plugin that returns a new Namur device for
 * each request and a serial-port profile at 9600 baud with CTS on.
 */
using Welnovel.Panel.Common;
using Welnovel.Panel.PassiveDevices.Common;
using Welnovel.Panel.PassiveDevices.Namur.ModBus;
using Welnovel.Panel.Plugin.Common;

namespace Welnovel.Panel.PassiveDevices.Namur
{
	public class Plugin : IConnectionParametersPassiveDevicePlugin, IPassiveDevicePlugin, IPluginMetadata
	{
		public string Id
		{
			get { return "Namur"; }
		}

		public string Name
		{
			get { return "Модуль ввода сигналов \"NAMUR\" МВСН-Ех"; }
		}

		public IPassiveDevice GetDevice(string connectionId)
		{
			return new Namur();
		}

		/// <summary>
		/// Every ChannelSettings call returns this one shared instance, so a change made through it
		/// is seen by all callers.
		/// </summary>
		private static readonly ConnectionParameters DefaultParameters = new ConnectionParameters
			{
				ConnectionType = ConnectionType.SerialPort,
				Cts = true,
				SerialPortBaudRate = 9600
			}; 

		public ConnectionParameters ChannelSettings
		{
			get
			{
				return DefaultParameters;
			}
		}
	}

	public enum ChannelSettings
	{
		NotUse = 0,
		Namur = 1,
		DryContact = 2
	}
}
