/*
 * Holds the settings of one gas regulator as change-notifying properties and maps them to and from
 * a packet. Several instances share packet id 0x41 and are told apart by RegulatorIndex, the first
 * byte of the payload. On receipt, SelectPacket peeks at that byte, rewinds, and picks the
 * instance with the matching index. Serialize then reads the whole payload, index included, into
 * that instance. Numeric fields travel as scaled 16-bit integers, in tenths or multiplied by 60.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.ParamsModelPresenter;
using JetBrains.Annotations;

namespace Welnovel.Panel.PM2
{
	public class GasRegulatorPacket : NotifyPropertyChanged, IExtraIdPacket<byte>
	{
		/// <summary>
		/// The cast reaches Serialize, which this class implements explicitly.
		/// </summary>
		private static readonly byte MaxLength = new Lazy<byte>(() => ((IBinarySerializable) new GasRegulatorPacket()).Length()).Value;
		private const byte Id = 0x41;
		private byte _regulatorIndex;
		private GasType _gasType;
		private RegulatorType _regulatorType;
		private GasMode _gasMode;
		private double _impermeability;
		private double _savingsTime;
		private double _savings;
		private GasFlags _flags;
		private GasVacuum _vacuum;
		private double _pressure;
		private double _compensation;

		void IBinarySerializable.Serialize(Wrapper wrapper)
		{
			// Must stay the first field, because SelectPacket reads the index from this position.
			wrapper.AsByte(() => this.RegulatorIndex, b => this.RegulatorIndex = b);
			wrapper.AsByte(() => this.GasType, type => this.GasType = type);
			wrapper.AsByte(() => this.RegulatorType, type => this.RegulatorType = type);
			wrapper.AsByte(() => this.GasMode, mode => this.GasMode = mode);
			// Sent as tenths: 12.3 goes out as 123, and reading 123 gives 12.3.
			wrapper.AsUInt16(() => this.Impermeability*10, obj => this.Impermeability = obj/10);
			// Multiplied by 60: 2.5 goes out as 150, and reading 150 gives 2.5.
			wrapper.AsUInt16(() => this.SavingsTime*60, d => this.SavingsTime = d/60);
			wrapper.AsUInt16(() => this.Savings*10, d => this.Savings = d/10);
			wrapper.AsByte(() => this.Flags, flags => this.Flags = flags);
			wrapper.AsByte(() => this.Vacuum, vacuum => this.Vacuum = vacuum);
			wrapper.AsUInt16(() => this.Pressure*10, d => this.Pressure = d/10);
			wrapper.AsUInt16(() => this.Compensation*10, d => this.Compensation = d/10);
			// There is no finally here, unlike ConfigPacket, so a read that throws raises no
			// Updated.
			if (wrapper is ReaderWrapper)
			{
				PacketHelper.RaiseUpdated(this.Updated, this);
			}
		}

		public event EventHandler Updated;

		[CanBeNull]
		IPacket<byte> IExtraIdPacket<byte>.SelectPacket(IEnumerable<IPacket<byte>> source, Wrapper wrapper)
		{
			// Reads one byte into a local, then Back(1) rewinds it so Serialize still starts at
			// the index byte. Returns null when no instance in source has that index.
			byte index = 0;
			wrapper.AsByte(() => index, b => index = b);
			wrapper.Back(1);
			return source.OfType<GasRegulatorPacket>().FirstOrDefault(gp => gp.RegulatorIndex == index);
		}

		bool IExtraIdPacket<byte>.IsEqualsWith(IPacket<byte> packet)
		{
			// Instances with different indexes count as different packets even though they share
			// one Id.
			var gasRegulator = packet as GasRegulatorPacket;
			return gasRegulator != null && gasRegulator.RegulatorIndex == this.RegulatorIndex;
		}

		byte IPacket<byte>.Id
		{
			get { return Id; }
		}

		byte IPacket<byte>.MaxLength
		{
			get { return MaxLength; }
		}

		public byte RegulatorIndex
		{
			get { return this._regulatorIndex; }
			set { this.SetProperty(ref this._regulatorIndex, value); }
		}

		public GasType GasType
		{
			get { return this._gasType; }
			set { this.SetProperty(ref this._gasType, value); }
		}

		public RegulatorType RegulatorType
		{
			get { return this._regulatorType; }
			set { this.SetProperty(ref this._regulatorType, value); }
		}

		public GasMode GasMode
		{
			get { return this._gasMode; }
			set { this.SetProperty(ref this._gasMode, value); }
		}

		public double Impermeability
		{
			get { return this._impermeability; }
			set { this.SetProperty(ref this._impermeability, value); }
		}

		public double SavingsTime
		{
			get { return this._savingsTime; }
			set { this.SetProperty(ref this._savingsTime, value); }
		}

		public double Savings
		{
			get { return this._savings; }
			set { this.SetProperty(ref this._savings, value); }
		}

		public GasFlags Flags
		{
			get { return this._flags; }
			set { this.SetProperty(ref this._flags, value); }
		}

		public GasVacuum Vacuum
		{
			get { return this._vacuum; }
			set { this.SetProperty(ref this._vacuum, value); }
		}

		public double Pressure
		{
			get { return this._pressure; }
			set { this.SetProperty(ref this._pressure, value); }
		}

		public double Compensation
		{
			get { return this._compensation; }
			set { this.SetProperty(ref this._compensation, value); }
		}
	}
}
