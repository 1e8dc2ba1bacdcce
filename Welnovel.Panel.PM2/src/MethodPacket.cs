/*
 * Holds an analysis method and maps it to and from a packet. The layout is: sixteen
 * detector-activity flags in two bytes, the channel 1 time, five thermostat temperatures, six gas
 * values, the channel 2 time, and, only when IsK7000 is true, one more 16-bit field. IsK7000
 * therefore has to be set before Serialize, since it changes the packet length. Times travel
 * multiplied by 60, and temperatures and gases as tenths.
 */
using System;
using System.Linq;
using System.Collections;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.ParamsModelPresenter;
using JetBrains.Annotations;

namespace Welnovel.Panel.PM2
{
	public class MethodPacket : NotifyPropertyChanged, IPacket<byte>
	{
		private static byte MaxLength = new Lazy<byte>(() => new MethodPacket().Length()).Value;
		private const byte Id = 0x42;

		private readonly Thermostat[] _thermostats;
		private readonly Gas[] _gases;
		private bool _isK7000;
		private ushort _injectionsCount;

		/// <summary>
		/// Names passed to SetProperty, so change notifications for these two properties carry
		/// these strings.
		/// </summary>
		public string IsK7000PropertyName = "IsK7000";
		public string InjectionsCountPropertyName = "InjectionsCount";
		private bool[] _detectorsActivity = new bool[0x10];
		private Detectors _detectors;
		private double _channel1AnalysisTime;
		private double _channel2AnalysisTime;

		public MethodPacket()
		{
			this._thermostats = new Thermostat[5];
			for (int i = 0; i < this._thermostats.Length; i++)
			{
				this._thermostats[i] = new Thermostat();
			}
			this._gases = new Gas[6];
			for (int j = 0; j < this._gases.Length; j++)
			{
				this._gases[j] = new Gas();
			}
		}

		[NotNull]
		public Gas[] Gases
		{
			get { return this._gases; }
		}

		[NotNull]
		public Thermostat[] Thermostats
		{
			get { return this._thermostats; }
		}

		public void Serialize(Wrapper wrapper)
		{
			// Flag 0 goes to the least significant bit of the first byte. Reading rebuilds the
			// array from the two bytes, giving sixteen flags.
			wrapper.AsBytes(2, () => this.GetBytesFromBitArray(new BitArray(this.DetectorsActivity)), bytes => this.DetectorsActivity = new BitArray(bytes).Cast<bool>().ToArray());
			wrapper.AsUInt16(() => this.Channel1AnalysisTime*60, d => this.Channel1AnalysisTime = d/60);
			foreach (Thermostat thermostat in this._thermostats)
			{
				// Sent as tenths: 250.5 goes out as 2505.
				wrapper.AsUInt16(() => thermostat.Temperature*10, d => thermostat.Temperature = d/10);
			}
			foreach (Gas gas in this._gases)
			{
				// A NaN gas value is sent as 0.
				wrapper.AsUInt16(() => (double.IsNaN(gas.Value) ? 0 : gas.Value*10.0), d => gas.Value = d/10);
			}
			wrapper.AsUInt16(() => this.Channel2AnalysisTime*60, d => this.Channel2AnalysisTime = d/60);
			if (this.IsK7000)
			{
				// This field is only present for IsK7000; on read, its value lands in
				// InjectionsCount.
				wrapper.AsUInt16<ushort>(() => 1, obj => this.InjectionsCount = obj);
			}
			if (wrapper is ReaderWrapper)
			{
				PacketHelper.RaiseUpdated(this.Updated, this);
			}
		}

		public bool IsK7000
		{
			get { return this._isK7000; }
			set { this.SetProperty(ref this._isK7000, value, IsK7000PropertyName); }
		}

		public ushort InjectionsCount
		{
			get { return this._injectionsCount; }
			set { this.SetProperty(ref this._injectionsCount, value, this.InjectionsCountPropertyName); }
		}

		/// <summary>
		/// Rejects anything over 32 bits; here only the 16 activity flags are passed.
		/// </summary>
		private byte[] GetBytesFromBitArray(BitArray bitArray)
		{
			if (bitArray.Length > 32)
				throw new ArgumentException("Argument length shall be at most 32 bits.");

			var bytes = new byte[bitArray.Length * 8];
			bitArray.CopyTo(bytes, 0);
			return bytes;
		}

		public event EventHandler Updated;

		byte IPacket<byte>.Id
		{
			get { return Id; }
		}

		public Detectors Detectors
		{
			get { return this._detectors; }
			set { this.SetProperty(ref this._detectors, value); }
		}

		public bool[] DetectorsActivity
		{
			get { return this._detectorsActivity; }
			set { this.SetProperty(ref this._detectorsActivity, value); }
		}

		public double Channel1AnalysisTime
		{
			get { return this._channel1AnalysisTime; }
			// The upper bound of 1092 times 60 is 65520, which still fits the 16-bit field.
			set { this.SetProperty(ref this._channel1AnalysisTime, value.ToRange(0.1, 1092)); }
		}

		public double Channel2AnalysisTime
		{
			get { return this._channel2AnalysisTime; }
			set { this.SetProperty(ref this._channel2AnalysisTime, value.ToRange(0.1, 1092)); }
		}

		byte IPacket<byte>.MaxLength
		{
			get { return MaxLength; }
		}

		#region Nested type: Gas

		/// <summary>
		/// Wraps each gas value in its own change-notifying object so that single elements can be
		/// bound.
		/// </summary>
		public class Gas : NotifyPropertyChanged
		{
			private double _value;

			public double Value
			{
				get { return this._value; }
				set { this.SetProperty(ref this._value, value); }
			}
		}

		#endregion

		#region Nested type: Thermostat

		public class Thermostat : NotifyPropertyChanged
		{
			private double _temperature;

			public double Temperature
			{
				get { return this._temperature; }
				set { this.SetProperty(ref this._temperature, value); }
			}
		}

		#endregion
	}
}
