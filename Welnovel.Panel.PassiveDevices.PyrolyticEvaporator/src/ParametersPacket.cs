/*
 * Decodes device status under packet Id 0x03: the connected device type, the current isotherm,
 * measured temperatures, remaining times, a state byte and the controlled temperatures. Serialize
 * runs the twelve fields through the wrapper in one fixed order, so the same method can read or
 * write the packet. Each setter passes its name constant to SetProperty. During a read the
 * properties change one by one, and Updated is raised once, after the last field.
 */
using System;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.ParamsModelPresenter;

namespace Welnovel.Panel.PassiveDevices.PyrolyticEvaporator
{
	public class ParametersPacket : NotifyPropertyChanged, IPacket<byte>, IBinarySerializable
	{
		/// <summary>
		/// A private constant named Id, so the interface property is implemented explicitly below
		/// to expose it as IPacket&lt;byte&gt;.Id.
		/// </summary>
		private const byte Id = 0x03;
		#region Флаг, указывающий, какой комплекс подключен

		public const string DeviceTypePropertyName = "DeviceType";

		private byte _deviceType;

		#endregion

		#region Текущая изотерма

		public const string CurrentIsothermPropertyName = "CurrentIsotherm";

		private byte _currentIsotherm;

		#endregion

		#region Температура холодильника

		public const string CoolingDeviceTemperaturePropertyName = "CoolingDeviceTemperature";

		private double _coolingDeviceTemperature;

		#endregion

		#region Температура трансферной линии

		public const string TransferLineTemperaturePropertyName = "TransferLineTemperature";

		private double _transferLineTemperature;

		#endregion

		#region Температура холодного спая

		public const string ColdJunctionTemperaturePropertyName = "ColdJunctionTemperature";

		private double _coldJunctionTemperature;

		#endregion

		#region Температура термодесорбера

		public const string TDTemperaturePropertyName = "TDTemperature";

		private double _tdTemperature;

		#endregion

		#region Оставшееся время нагревания термодесорбера

		public const string TDRemainingHeatingTimePropertyName = "TDRemainingHeatingTime";

		private double _tdRemainingHeatingTime;

		#endregion

		#region Оставшееся время остывания охладителя

		public const string CoolingDeviceRemainingHeatingTimePropertyName = "CoolingDeviceRemainingHeatingTime";

		private double _coolingDeviceRemainingHeatingTime;

		#endregion

		#region Состояние комплекса

		public const string StateFlagPropertyName = "StateFlag";

		private byte _stateFlag;

		#endregion


		#region Температура холодильника регулируемая

		public const string CoolingDeviceTemperatureControlledPropertyName = "CoolingDeviceTemperatureControlled";

		private double _coolingDeviceTemperatureControlled;

		#endregion

		#region Температура трансферной линии регулируемая

		public const string TransferLineTemperatureControlledPropertyName = "TransferLineTemperatureControlled";

		private double _transferLineTemperatureControlled;

		#endregion

		#region Температура термодесорбера регулируемая

		public const string TDTeperatureControlledPropertyName = "TDTeperatureControlled";

		private double _tdTeperatureControlled;
		
		#endregion
		/// <summary>
		/// The call order is the byte layout: two single bytes, six 16-bit values, one byte, then
		/// three 16-bit values. Moving a call misaligns every field after it.
		/// </summary>
		public void Serialize(Wrapper wrapper)
		{
			wrapper.AsByte(() => DeviceType, b => DeviceType = b);
			wrapper.AsByte(() => CurrentIsotherm, b => CurrentIsotherm = b);
			// Temperatures are multiplied by 10 on write and divided by 10 on read; 25.3 is handed
			// to AsInt16 as 253. The scaled value must fit a 16-bit integer, which is about
			// ±3276.7 before scaling.
			wrapper.AsInt16(() => CoolingDeviceTemperature * 10, d => CoolingDeviceTemperature = d / 10);
			wrapper.AsInt16(() => TransferLineTemperature * 10, d => TransferLineTemperature = d / 10);
			wrapper.AsInt16(() => ColdJunctionTemperature * 10, d => ColdJunctionTemperature = d / 10);
			wrapper.AsInt16(() => TDTemperature * 10, d => TDTemperature = d / 10);
			// The two remaining times are exchanged without scaling, unlike the temperatures
			// around them.
			wrapper.AsInt16(() => TDRemainingHeatingTime, d => TDRemainingHeatingTime = d);
			wrapper.AsInt16(() => CoolingDeviceRemainingHeatingTime, d => CoolingDeviceRemainingHeatingTime = d);
			// StateFlag sits as a single byte between the measured and the controlled
			// temperatures, so the values after it start one byte past the last time field.
			wrapper.AsByte(() => StateFlag, b => StateFlag = b);
			// The controlled temperatures use the same ×10 scaling as the measured ones.
			wrapper.AsInt16(() => CoolingDeviceTemperatureControlled * 10, d => CoolingDeviceTemperatureControlled = d / 10);
			wrapper.AsInt16(() => TransferLineTemperatureControlled * 10, d => TransferLineTemperatureControlled = d / 10);
			wrapper.AsInt16(() => TDTeperatureControlled * 10, d => TDTeperatureControlled = d / 10);
			// Raised only after a read, so writing this packet notifies no one through Updated.
			if (wrapper is ReaderWrapper && Updated != null)
				Updated(this, new EventArgs());

		}

		byte IPacket<byte>.Id
		{
			get { return Id; }
		}

		public byte MaxLength { get; private set; }

		public event EventHandler Updated;

		public byte DeviceType
		{
			get { return _deviceType; }
			set { SetProperty(ref _deviceType, value, DeviceTypePropertyName); }
		}

		public byte CurrentIsotherm
		{
			get { return _currentIsotherm; }
			set { SetProperty(ref _currentIsotherm, value, CurrentIsothermPropertyName); }
		}

		public double CoolingDeviceTemperature
		{
			get { return _coolingDeviceTemperature; }
			set { SetProperty(ref _coolingDeviceTemperature, value, CoolingDeviceTemperaturePropertyName); }
		}

		public double TransferLineTemperature
		{
			get { return _transferLineTemperature; }
			set { SetProperty(ref _transferLineTemperature, value, TransferLineTemperaturePropertyName); }
		}

		public double ColdJunctionTemperature
		{
			get { return _coldJunctionTemperature; }
			set { SetProperty(ref _coldJunctionTemperature, value, ColdJunctionTemperaturePropertyName); }
		}

		public double TDTemperature
		{
			get { return _tdTemperature; }
			set { SetProperty(ref _tdTemperature, value, TDTemperaturePropertyName); }
		}

		/// <summary>
		/// Holds the unscaled 16-bit value from the packet, unlike the temperature properties.
		/// </summary>
		public double TDRemainingHeatingTime
		{
			get { return _tdRemainingHeatingTime; }
			set { SetProperty(ref _tdRemainingHeatingTime, value, TDRemainingHeatingTimePropertyName); }
		}

		public double CoolingDeviceRemainingHeatingTime
		{
			get { return _coolingDeviceRemainingHeatingTime; }
			set { SetProperty(ref _coolingDeviceRemainingHeatingTime, value, CoolingDeviceRemainingHeatingTimePropertyName); }
		}

		public byte StateFlag
		{
			get { return _stateFlag; }
			set { SetProperty(ref _stateFlag, value, StateFlagPropertyName); }
		}

		public double CoolingDeviceTemperatureControlled
		{
			get { return _coolingDeviceTemperatureControlled; }
			set { SetProperty(ref _coolingDeviceTemperatureControlled, value, CoolingDeviceTemperatureControlledPropertyName); }
		}

		public double TransferLineTemperatureControlled
		{
			get { return _transferLineTemperatureControlled; }
			set { SetProperty(ref _transferLineTemperatureControlled, value, TransferLineTemperatureControlledPropertyName); }
		}

		/// <summary>
		/// The name constant and the field share this spelling, so bindings should use
		/// TDTeperatureControlledPropertyName rather than a retyped string.
		/// </summary>
		public double TDTeperatureControlled
		{
			get { return _tdTeperatureControlled; }
			set { SetProperty(ref _tdTeperatureControlled, value, TDTeperatureControlledPropertyName); }
		}
	}
}
