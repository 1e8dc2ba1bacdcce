/*
 * Holds a complete heating and cooling method for the device and converts it to and from packet Id
 * 0x04. Serialize is used in both directions. Every value passes through the wrapper in one fixed
 * order, most as 16-bit integers scaled by 10 or 60, with one byte flag in the middle. Stage
 * arrays and named properties are interleaved, so the call sequence in Serialize, not the
 * declaration order, defines the layout. After a read, Updated is raised once all fields are set.
 */
using System;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.ParamsModelPresenter;

namespace Welnovel.Panel.PassiveDevices.PyrolyticEvaporator
{
	public class MethodPacketWritable : NotifyPropertyChanged, IPacket<byte>, IBinarySerializable
	{
		private const byte ID = 0x04;

		/// <summary>
		/// Five TD stages, all of which Serialize sends: stages 0–2 at the start of the packet and
		/// stages 3–4 after the TDMode byte. The elements are created up front so Serialize can
		/// call into them without null checks.
		/// </summary>
		public ProgramStage[] TDTemperature = new ProgramStage[5] { new ProgramStage(), new ProgramStage(), new ProgramStage(), new ProgramStage(), new ProgramStage()};
		/// <summary>
		/// Five cooling stages, of which Serialize handles elements 0–2. Element 0 goes field by
		/// field in the first block, and elements 1 and 2 go as whole stages after TD stages 3–4.
		/// </summary>
		public ProgramStage[] CoolingDeviceTemperature = new ProgramStage[5] { new ProgramStage(), new ProgramStage(), new ProgramStage(), new ProgramStage(), new ProgramStage() };

		#region Температура отогрева линии

		public const string TransferLineHeatingTemperaturePropertyName = "TransferLineHeatingTemperature";

		private double _transferLineHeatingTemperature;

		#endregion

		#region Время, на которое успеет отогреться линия

		public const string TransferLineHeatingTimeOffsetPropertyName = "TransferLineHeatingTimeOffset";

		private double _transferLineHeatingTimeOffset;

		#endregion
		
		#region Температура охлаждения колодца

		public const string CollingDeviceCoolingTempPropertyName = "CollingDeviceCoolingTemp";

		private double _collingDeviceCoolingTemp;

		#endregion


		#region Температура прогрева в ТД при отжиге

		public const string TDAnnealingTemperaturePropertyName = "TDAnnealingTemperature";

		private double _tdAnnealingTemperature;

		#endregion
		
		#region Время прогрева в ТД при отжиге

		public const string TDAnnealingTimePropertyName = "TDAnnealingTime";

		private double _tdAnnealingTime;

		#endregion
		
		#region Флаг, указывающий, надо ли продувать ТД при отжиге

		public const string TDModePropertyName = "TDMode";

		private byte _tdMode;

		#endregion
		
		#region Температура прогрева линии при отжиге

		public const string TransferLineAnnealingTemperaturePropertyName = "TransferLineAnnealingTemperature";

		private double _transferLineAnnealingTemperature;

		#endregion

		#region Скорость прогрева при отжиге линии

		public const string TransferLineAnnealingHeatingSpeedPropertyName = "TransferLineAnnealingHeatingSpeed";

		private double _transferLineAnnealingHeatingSpeed;

		#endregion
		
		#region Температура прогрева узла при отжиге

		public const string CoolingDeviceAnnealingTemperaturePropertyName = "CoolingDeviceAnnealingTemperature";

		private double _coolingDeviceAnnealingTemperature;

		#endregion

		#region Скорость прогрева при отжиге узла

		public const string CoolingDeviceAnnealingHeatingSpeedPropertyName = "CoolingDeviceAnnealingHeatingSpeed";

		private double _coolingDeviceAnnealingHeatingSpeed;

		#endregion
		
		#region Скорость прогрева при отжиге ТД

		public const string TDAnnealingHeatingSpeedPropertyName = "TDAnnealingHeatingSpeed";

		private double _tdAnnealingHeatingSpeed;

		#endregion
		/// <summary>
		/// Each wrapper call either reads from the getter or pushes a received value into the
		/// setter, so the same sequence serves both directions. Inserting, removing or moving a
		/// call shifts every later field for the device.
		/// </summary>
		public void Serialize(Wrapper wrapper)
		{
			// TD stages 0–2 lead the packet, each as temperature, time and speed.
			for (int i = 0; i < 3; i++)
				TDTemperature[i].Serialize(wrapper);
			// Scaled by 10 for the wire: a setting of 150.5 is handed to AsInt16 as 1505, and
			// reading divides by 10. The scaled value must fit in -32768..32767, which is roughly
			// ±3276.7 before scaling.
			wrapper.AsInt16(() => TransferLineHeatingTemperature * 10, d => TransferLineHeatingTemperature = d / 10);
			// Sent unscaled, unlike the values around it.
			wrapper.AsInt16(() => TransferLineHeatingTimeOffset, d => TransferLineHeatingTimeOffset = d);
			// Cooling stage 0 does not go through ProgramStage.Serialize. Its temperature comes
			// here, then CollingDeviceCoolingTemp, then its time and speed, so this block cannot
			// be replaced by one stage call without changing the layout.
			wrapper.AsInt16(() => CoolingDeviceTemperature[0].Temperature * 10, d => CoolingDeviceTemperature[0].Temperature = d / 10);
			wrapper.AsInt16(() => CollingDeviceCoolingTemp * 10, d => CollingDeviceCoolingTemp = d / 10);
			// Time is multiplied by 60 on write and divided by 60 on read; 2.5 goes out as 150.
			// The 16-bit limit caps it near 546 before scaling.
			wrapper.AsInt16(() => CoolingDeviceTemperature[0].Time * 60, d => CoolingDeviceTemperature[0].Time = d / 60);
			wrapper.AsInt16(() => CoolingDeviceTemperature[0].Speed * 10, d => CoolingDeviceTemperature[0].Speed = d / 10);
			wrapper.AsInt16(() => TDAnnealingTemperature * 10, d => TDAnnealingTemperature = d / 10);
			wrapper.AsInt16(() => TDAnnealingTime * 60, d => TDAnnealingTime = d / 60);
			// The only single-byte field of the packet, placed between the 16-bit values.
			wrapper.AsByte(() => TDMode, d => TDMode = d);
			// TD stages 3 and 4 follow the byte flag, apart from stages 0–2.
			for (int i = 3; i < 5; i++)
				TDTemperature[i].Serialize(wrapper);
			// Cooling stages 1 and 2 go out as whole stages.
			for (int i = 1; i < 3; i++)
				CoolingDeviceTemperature[i].Serialize(wrapper);
			// The annealing settings close the packet, all scaled by 10.
			wrapper.AsInt16(() => TransferLineAnnealingTemperature * 10, d => TransferLineAnnealingTemperature = d / 10);
			wrapper.AsInt16(() => TransferLineAnnealingHeatingSpeed * 10, d => TransferLineAnnealingHeatingSpeed = d / 10);
			wrapper.AsInt16(() => CoolingDeviceAnnealingTemperature * 10, d => CoolingDeviceAnnealingTemperature = d / 10);
			wrapper.AsInt16(() => CoolingDeviceAnnealingHeatingSpeed * 10, d => CoolingDeviceAnnealingHeatingSpeed = d / 10);
			wrapper.AsInt16(() => TDAnnealingHeatingSpeed * 10, d => TDAnnealingHeatingSpeed = d / 10);
			// Only a read raises Updated, and only after the last field is set, so Updated
			// handlers see the method with every field filled.
			if (wrapper is ReaderWrapper && Updated != null)
				Updated(this, new EventArgs());
		}

		/// <summary>
		/// One program step of three values, each exchanged as a 16-bit integer in the order
		/// temperature (×10), time (×60), speed (×10).
		/// </summary>
		public class ProgramStage
		{
			public double Temperature { get; set; }
			public double Time { get; set; }
			public double Speed { get; set; }
			public void Serialize(Wrapper wrapper)
			{
				wrapper.AsInt16(() => Temperature * 10, d => Temperature = d / 10);
				wrapper.AsInt16(() => Time * 60, d => Time = d / 60);
				wrapper.AsInt16(() => Speed * 10, d => Speed = d / 10);
			}
		}

		/// <summary>
		/// Virtual so that MethodPacketReadable can reuse this layout under Id 0x05.
		/// </summary>
		public virtual byte Id
		{
			get { return ID; }
		}

		public byte MaxLength { get; private set; }

		public event EventHandler Updated;

		#region Температура прогрева линии при отогреве

		public double TransferLineHeatingTemperature
		{
			get { return _transferLineHeatingTemperature; }
			set { SetProperty(ref _transferLineHeatingTemperature, value, TransferLineHeatingTemperaturePropertyName); }
		}

		#endregion

		#region Время, на которое успеет отогреться линия

		public double TransferLineHeatingTimeOffset
		{
			get { return _transferLineHeatingTimeOffset; }
			set { SetProperty(ref _transferLineHeatingTimeOffset, value, TransferLineHeatingTimeOffsetPropertyName); }
		}

		#endregion
		
		#region Температура охлаждения колодца

		public double CollingDeviceCoolingTemp
		{
			get { return _collingDeviceCoolingTemp; }
			set { SetProperty(ref _collingDeviceCoolingTemp, value, CollingDeviceCoolingTempPropertyName); }
		}

		#endregion
		
		#region Температура прогрева в ТД при отжиге

		public double TDAnnealingTemperature
		{
			get { return _tdAnnealingTemperature; }
			set { SetProperty(ref _tdAnnealingTemperature, value, TDAnnealingTemperaturePropertyName); }
		}

		#endregion
		
		#region Время прогрева в ТД при отжиге

		public double TDAnnealingTime
		{
			get { return _tdAnnealingTime; }
			set { SetProperty(ref _tdAnnealingTime, value, TDAnnealingTimePropertyName); }
		}

		#endregion
		
		#region Флаг, указывающий, надо ли продувать ТД при отжиге

		public byte TDMode
		{
			get { return _tdMode; }
			set { SetProperty(ref _tdMode, value, TDModePropertyName); }
		}

		#endregion
		
		#region Температура прогрева линии при отжиге

		public double TransferLineAnnealingTemperature
		{
			get { return _transferLineAnnealingTemperature; }
			set { SetProperty(ref _transferLineAnnealingTemperature, value, TransferLineAnnealingTemperaturePropertyName); }
		}

		#endregion

		#region Скорость прогрева при отжиге линии

		public double TransferLineAnnealingHeatingSpeed
		{
			get { return _transferLineAnnealingHeatingSpeed; }
			set { SetProperty(ref _transferLineAnnealingHeatingSpeed, value, TransferLineAnnealingHeatingSpeedPropertyName); }
		}

		#endregion
		
		#region Температура прогрева узла при отжиге

		public double CoolingDeviceAnnealingTemperature
		{
			get { return _coolingDeviceAnnealingTemperature; }
			set { SetProperty(ref _coolingDeviceAnnealingTemperature, value, CoolingDeviceAnnealingTemperaturePropertyName); }
		}

		#endregion

		#region Скорость прогрева при отжиге узла

		public double CoolingDeviceAnnealingHeatingSpeed
		{
			get { return _coolingDeviceAnnealingHeatingSpeed; }
			set { SetProperty(ref _coolingDeviceAnnealingHeatingSpeed, value, CoolingDeviceAnnealingHeatingSpeedPropertyName); }
		}

		#endregion

		#region Скорость прогрева при отжиге ТД

		public double TDAnnealingHeatingSpeed
		{
			get { return _tdAnnealingHeatingSpeed; }
			set { SetProperty(ref _tdAnnealingHeatingSpeed, value, TDAnnealingHeatingSpeedPropertyName); }
		}
		#endregion
	}
}
