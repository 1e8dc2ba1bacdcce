/*
 * Holds ignition parameters and maps them to and from a fixed-order packet of 16-bit fields plus
 * one byte. Hydrogen and gas values travel as tenths, and flame increments as thousandths, so
 * 0.125 becomes 125, with a cap of 65.535. The array properties have no setters, so changes to
 * their elements raise no property notifications. Updated is raised only after a successful read.
 */
using System;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.ParamsModelPresenter;

namespace Welnovel.Panel.PM2
{
	public class IgnitionPacket : NotifyPropertyChanged, IPacket<byte>
	{
		private static readonly byte MaxLength = new Lazy<byte>(() => new IgnitionPacket().Length()).Value;
		private const byte Id = 0x43;
		private double _hydrogenIncrement;
		private readonly double[] _gases = new double[6];
		private readonly double[] _fidsFlameIncrement = new double[2];
		private double _npdFlameIncrement;
		private readonly double[] _fpdsFlameIncrement = new double[2];
		private IgnitionMethod _ignitionMethod;

		void IBinarySerializable.Serialize(Wrapper wrapper)
		{
			wrapper.AsUInt16(() => this.HydrogenIncrement*10, d => this.HydrogenIncrement = d/10);
			// Six gas fields, one for each element of the array.
			for (int i = 0; i < _gases.Length; i++)
			{
				int j = i;
				// The index is copied so each closure captures its own value.
				wrapper.AsUInt16(() => this._gases[j]*10, d => this._gases[j] = d/10);
			}
			wrapper.AsUInt16(() => this.FidsFlameIncrement[0]*1000, d => this.FidsFlameIncrement[0] = d/1000);
			wrapper.AsUInt16(() => this.FidsFlameIncrement[1]*1000, d => this.FidsFlameIncrement[1] = d/1000);

			wrapper.AsUInt16(() => this.NpdFlameIncrement*1000, d => this.NpdFlameIncrement = d/1000);
			wrapper.AsUInt16(() => this.FpdsFlameIncrement[0]*1000, d => this.FpdsFlameIncrement[0] = d/1000);
			// The ignition method byte sits between the two FPD increments, matching the byte
			// layout.
			wrapper.AsByte(() => this.IgnitionMethod, method => this.IgnitionMethod = method);
			wrapper.AsUInt16(() => this.FpdsFlameIncrement[1]*1000, d => this.FpdsFlameIncrement[1] = d/1000);
			if (wrapper is ReaderWrapper)
			{
				PacketHelper.RaiseUpdated(this.Updated, this);
			}
		}

		public event EventHandler Updated;

		byte IPacket<byte>.Id
		{
			get { return Id; }
		}

		public double HydrogenIncrement
		{
			get { return this._hydrogenIncrement; }
			set { this.SetProperty(ref this._hydrogenIncrement, value); }
		}

		public double[] Gases
		{
			get { return this._gases; }
		}

		public double[] FidsFlameIncrement
		{
			get { return this._fidsFlameIncrement; }
		}

		public double NpdFlameIncrement
		{
			get { return this._npdFlameIncrement; }
			set { this.SetProperty(ref this._npdFlameIncrement, value); }
		}

		public double[] FpdsFlameIncrement
		{
			get { return this._fpdsFlameIncrement; }
		}

		public IgnitionMethod IgnitionMethod
		{
			get { return this._ignitionMethod; }
			set { this.SetProperty(ref this._ignitionMethod, value); }
		}

		byte IPacket<byte>.MaxLength
		{
			get { return MaxLength; }
		}
	}
}
