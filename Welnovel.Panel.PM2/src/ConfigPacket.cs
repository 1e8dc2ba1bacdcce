/*
 * Holds the instrument configuration as change-notifying properties and maps it to and from one
 * fixed-layout packet through a single Serialize method. The same code runs in both directions:
 * each wrapper call pairs a getter, used when writing, with a setter, used when reading. Because
 * of this, the order of calls in Serialize is the byte layout of the packet. Detector and start
 * settings are packed two to a byte, and column sizes are sent as hundredths in 16-bit fields.
 * After a read, Updated is raised from a finally block, so it fires even when reading stops
 * partway.
 */
using System;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.ParamsModelPresenter;
using JetBrains.Annotations;

namespace Welnovel.Panel.PM2
{
	public class ConfigPacket : NotifyPropertyChanged, IPacket<byte>
	{
		/// <summary>
		/// Computed once at type initialization by measuring a default-constructed instance.
		/// </summary>
		private static readonly byte MaxLength = new Lazy<byte>(() => new ConfigPacket().Length()).Value;
		private const byte Id = 0x44;
		/// <summary>
		/// Must stay even, because Serialize packs detectors in pairs, j and j + 1.
		/// </summary>
		private const int DetectorsCount = 0x10;
		public event EventHandler StartChannelUpdated;
		private readonly DetectorConfig[] _detectors;
		private ConfigSign _sign;

		private double _columnLength;
		private double _columnDiameter;
		private double _column2Length;
		private double _column2Diameter;
		private ConfigSign2 _sign2;

		private double _pressureSensorOffset;
		private ConfigSign3 _sign3;
		/// <summary>
		/// Eight entries, an even count, as the pairwise loop over indexes 2 to 7 in Serialize
		/// requires.
		/// </summary>
		private readonly Start[] _starts = new Start[8];

		public ConfigPacket()
		{
			this._detectors = new DetectorConfig[DetectorsCount];
			for (int i = 0; i < DetectorsCount; i++)
			{
				this._detectors[i] = new DetectorConfig();
			}
		}

		[NotNull]
		public Start[] Starts
		{
			get { return this._starts; }
		}

		public void Serialize(Wrapper wrapper)
		{
			try
			{
				wrapper.AsByte(() => this.Sign, sign => this.Sign = sign);
				// Packs the first detector of each pair into the high nibble, so each value must
				// fit in 0–15 to survive a round trip. For example, frequencies 3 and 5 become
				// 0x35, and reading 0x35 gives back 3 and 5.
				for (int i = 0; i < DetectorsCount; i += 2)
				{
					// Copied so each closure captures its own index rather than the shared loop
					// variable.
					int j = i;
					wrapper.AsByte(() => (byte) this.Detectors[j].Frequency << 4 | (byte) this.Detectors[j + 1].Frequency, f =>
					{
						this.Detectors[j].Frequency = (Frequency) (f >> 4);
						this.Detectors[j + 1].Frequency = (Frequency) (f & 15);
					});
				}
				for (int i = 0; i < DetectorsCount; i += 2)
				{
					int j = i;
					wrapper.AsByte(() => (byte) this.Detectors[j].Start << 4 | (byte) this.Detectors[j + 1].Start, f =>
					{
						this.Detectors[j].Start = (DetectorStart) (f >> 4);
						this.Detectors[j + 1].Start = (DetectorStart) (f & 15);
					});
				}
				// Sent as hundredths: 30.25 goes out as 3025, and reading 3025 gives 30.25. A
				// 16-bit field caps the value at 655.35.
				wrapper.AsUInt16(() => this.ColumnLength*100, d => this.ColumnLength = d/100);
				wrapper.AsUInt16(() => this.ColumnDiameter*100, d => this.ColumnDiameter = d/100);
				wrapper.AsUInt16(() => this.Column2Length*100, d => this.Column2Length = d/100);
				wrapper.AsUInt16(() => this.Column2Diameter*100, d => this.Column2Diameter = d/100);
				// Only the first two starts come here; the remaining six follow Sign2 further
				// down, matching the byte layout.
				wrapper.AsByte(() => (byte) this.Starts[0] << 4 | (byte) this.Starts[1], f =>
				{
					this.Starts[0] = (Start) (f >> 4);
					this.Starts[1] = (Start) (f & 15);
				});
				for (int i = 0; i < DetectorsCount; i += 2)
				{
					int j = i;
					wrapper.AsByte(() => (byte) this.Detectors[j].Thermostat << 4 | (byte) this.Detectors[j + 1].Thermostat, f =>
					{
						this.Detectors[j].Thermostat = (DetectorThermostat) (f >> 4);
						this.Detectors[j + 1].Thermostat = (DetectorThermostat) (f & 15);
					});
				}
				wrapper.AsByte(() => this.Sign2, sign2 => this.Sign2 = sign2);

				for (int i = 2; i < this._starts.Length; i += 2)
				{
					int j = i;
					wrapper.AsByte(() => (byte) this.Starts[j] << 4 | (byte) this.Starts[j + 1], f =>
					{
						this.Starts[j] = (Start) (f >> 4);
						this.Starts[j + 1] = (Start) (f & 15);
					});
				}
				wrapper.AsSingle(() => this.PressureSensorOffset, f => this.PressureSensorOffset = f);
				wrapper.AsByte(() => this.Sign3, sign => this.Sign3 = sign);
				// Also runs after a write. A negative value is replaced with Valve4Off.
				if (this.Sign3 < 0)
					this.Sign3 = ConfigSign3.Valve4Off;

			}
			finally
			{
				// Only reads notify listeners. Because this is in finally, they may see a partly
				// updated packet if a wrapper call threw.
				if (wrapper is ReaderWrapper)
				{
					PacketHelper.RaiseUpdated(this.Updated, this);
				}
			}
		}

		public event EventHandler Updated;

		/// <summary>
		/// Raises StartChannelUpdated, not Updated, for callers inside this assembly.
		/// </summary>
		internal void KickUpdated()
		{
			PacketHelper.RaiseUpdated(this.StartChannelUpdated, this);
		}

		public ConfigSign Sign
		{
			get { return this._sign; }
			set { this.SetProperty(ref this._sign, value); }
		}

		[NotNull]
		public DetectorConfig[] Detectors
		{
			get { return this._detectors; }
		}

		public double ColumnLength
		{
			get { return this._columnLength; }
			set { this.SetProperty(ref this._columnLength, value); }
		}

		public double ColumnDiameter
		{
			get { return this._columnDiameter; }
			set { this.SetProperty(ref this._columnDiameter, value); }
		}

		public double Column2Length
		{
			get { return this._column2Length; }
			set { this.SetProperty(ref this._column2Length, value); }
		}

		public double Column2Diameter
		{
			get { return this._column2Diameter; }
			set { this.SetProperty(ref this._column2Diameter, value); }
		}

		public ConfigSign2 Sign2
		{
			get { return this._sign2; }
			set { this.SetProperty(ref this._sign2, value); }
		}

		public double PressureSensorOffset
		{
			get { return this._pressureSensorOffset; }
			set { this.SetProperty(ref this._pressureSensorOffset, value); }
		}

		public ConfigSign3 Sign3
		{
			get { return this._sign3; }
			set { this.SetProperty(ref this._sign3, value); }
		}

		byte IPacket<byte>.Id
		{
			get { return Id; }
		}

		byte IPacket<byte>.MaxLength
		{
			get { return MaxLength; }
		}
	}
}
