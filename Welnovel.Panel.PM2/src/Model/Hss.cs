/*
 * Keeps one channel's HSS settings and readings as bindable properties and copies them to and from
 * three packets through a PropertyMapper. The constructor registers maps for each packet: one pair
 * of delegates gets and sets the property, and the other pair gets and sets the packet field. When
 * any packet raises Updated, the maps registered for that packet push its values into the
 * properties. TransferConfig and TransferMode go the other way, writing the properties into the
 * config packet or the HSS packet, and TransferMode then yields that packet. Each Wrong flag
 * compares an assigned value with a measured one, and it can be true only while the instrument's
 * first stage is nonzero.
 */
using System;
using System.Collections.Generic;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.ParamsModelPresenter;

namespace Welnovel.Panel.PM2.Model
{
	/// <summary>
	/// Define the parameters in the HSS.
	/// </summary>
	class Hss : NotifyPropertyChanged, INamedDevice<byte>, IConfigDevice, IModeDevice<byte>
	{
		/// <summary>
		/// Used only by the Wrong flags, which are gated on its Stage[0].
		/// </summary>
		private readonly Instrument _instrument;
		private readonly ConfigPacket _configPacket;
		private readonly FlatParams<byte> _flatParams;
		const string Id = "HSS";
		private readonly HssPacket _hssPacket;
		private readonly HssStatePacket _hssStatePacket;
		/// <summary>
		/// Tolerance for the temperature Wrong flags. Only a difference strictly above 1 counts, so
		/// assigned 150 with measured 149 is not flagged, while measured 148.9 is.
		/// </summary>
		private const double TempAccuracy = 1d;
		private int _start;
		private byte _channel;
		private int _injectionsCount;
		private double _probeTempAssigned;
		private int _blowingTime;
		private double _tapTempAssigned;
		private int _samplingTime;
		private double _probeTempMeasured;
		private double _tapTempMeasured;
		private double _pressure1Assigned;
		private double _pressure1Measured;
		private double _pressure2Assigned;
		private double _pressure2Measured;
		private int _processedInjectionsCount;
		/// <summary>
		/// Never changed, so Number is always 1 for this device.
		/// </summary>
		private int _number = 1;
		/// <summary>
		/// Holds the property-to-packet maps keyed by packet object; PacketUpdated, TransferConfig
		/// and TransferMode each look up maps by the packet.
		/// </summary>
		private readonly PropertyMapper _mapper = new PropertyMapper();

		public Hss(Instrument instrument, byte channel, ConfigPacket configPacket)
		{
			_instrument = instrument;
			_configPacket = configPacket;
			// All three packets share one handler, which tells them apart by sender.
			_configPacket.Updated += PacketUpdated;

			_hssPacket = new HssPacket
			{
				Channel = channel
			};
			_hssPacket.Updated += PacketUpdated;

			_hssStatePacket = new HssStatePacket
			{
				Channel = channel
			};
			_hssStatePacket.Updated += PacketUpdated;

			// The packet side indexes Starts by the constructor's channel argument, not by the
			// Channel property, so a later change to Channel does not move the Starts slot used.
			// The property stores the Start value as an int.
			_mapper[_configPacket].AddMap<Start>(
				d => Start = (int)d,
				() => (Start)Start,
				d => _configPacket.Starts[channel] = d,
				() => _configPacket.Starts[channel]);

			_mapper[_hssPacket].AddMap<byte>(
				d => Channel = d,
				() => Channel,
				d => _hssPacket.Channel = d,
				() => _hssPacket.Channel);

			// Int properties are narrowed to ushort on the way into the packet, so the packet
			// field can hold only 0 to 65535.
			_mapper[_hssPacket].AddMap<int>(
				d => InjectionsCount = d,
				() => InjectionsCount,
				d => _hssPacket.InjectionsCount = (ushort)d,
				() => _hssPacket.InjectionsCount);

			_mapper[_hssPacket].AddMap<double>(
				d => ProbeTempAssigned = d,
				() => ProbeTempAssigned,
				d => _hssPacket.ProbeTemp = d,
				() => _hssPacket.ProbeTemp);

			_mapper[_hssPacket].AddMap<int>(
				d => BlowingTime = d,
				() => BlowingTime,
				d => _hssPacket.BlowingTime = (ushort)d,
				() => _hssPacket.BlowingTime);

			_mapper[_hssPacket].AddMap<double>(
				d => TapTempAssigned = d,
				() => TapTempAssigned,
				d => _hssPacket.TapTemp = d,
				() => _hssPacket.TapTemp);

			_mapper[_hssPacket].AddMap<int>(
				d => SamplingTime = d,
				() => SamplingTime,
				d => _hssPacket.SamplingTime = (ushort)d,
				() => _hssPacket.SamplingTime);

			_mapper[_hssPacket].AddMap<double>(
				d => Pressure1Assigned = d,
				() => Pressure1Assigned,
				d => _hssPacket.Pressure1 = d,
				() => _hssPacket.Pressure1);

			_mapper[_hssPacket].AddMap<double>(
				d => Pressure2Assigned = d,
				() => Pressure2Assigned,
				d => _hssPacket.Pressure2 = d,
				() => _hssPacket.Pressure2);

			// Measured values come from the state packet; the shown methods push only the config
			// and HSS maps back into packets, never these.
			_mapper[_hssStatePacket].AddMap<double>(
				d => ProbeTempMeasured = d,
				() => ProbeTempMeasured,
				d => _hssStatePacket.ProbeTemp = d,
				() => _hssStatePacket.ProbeTemp);

			_mapper[_hssStatePacket].AddMap<double>(
				d => TapTempMeasured = d,
				() => TapTempMeasured,
				d => _hssStatePacket.TapTemp = d,
				() => _hssStatePacket.TapTemp);

			_mapper[_hssStatePacket].AddMap<int>(
				d => ProcessedInjectionsCount = d,
				() => ProcessedInjectionsCount,
				d => _hssStatePacket.ProcessedInjectionsCount = d,
				() => _hssStatePacket.ProcessedInjectionsCount);

			_mapper[_hssStatePacket].AddMap<double>(
				d => Pressure1Measured = d,
				() => Pressure1Measured,
				d => _hssStatePacket.Pressure1 = d,
				() => _hssStatePacket.Pressure1);

			_mapper[_hssStatePacket].AddMap<double>(
				d => Pressure2Measured = d,
				() => Pressure2Measured,
				d => _hssStatePacket.Pressure2 = d,
				() => _hssStatePacket.Pressure2);

			_flatParams = new FlatParams<byte>(this, instrument);
		}

		[AssignedParameter]
		public int Start
		{
			get { return _start; }
			set { SetProperty(ref _start, value, "Start"); }
		}

		[MeasuredParameter]
		public byte Channel
		{
			get { return _channel; }
			set { SetProperty(ref _channel, value, "Channel"); }
		}

		[AssignedParameter]
		public int InjectionsCount
		{
			get { return _injectionsCount; }
			set { SetProperty(ref _injectionsCount, value, "InjectionsCount"); }
		}

		[AssignedParameter(Alias = "ProbeTemp")]
		public double ProbeTempAssigned
		{
			get { return _probeTempAssigned; }
			// Also passes ProbeTempControlled and ProbeTempWrong, which both read this value.
			set { SetProperty(ref _probeTempAssigned, value, "ProbeTempAssigned", "ProbeTempControlled", "ProbeTempWrong"); }
		}

		[ControlledParameter(Alias = "ProbeTemperature")]
		public double ProbeTempControlled
		{
			get { return ProbeTempAssigned; }
		}

		[WarningParameter(Alias = "ProbeTemperature")]
		public bool ProbeTempWrong
		{
			// Example: assigned 200 and measured 198.5 differ by 1.5, which is above TempAccuracy,
			// so this is true while Stage[0] is nonzero. With Stage[0] at zero it is always false.
			get { return _instrument.Stage[0] != 0 && Math.Abs(ProbeTempAssigned - ProbeTempMeasured) > TempAccuracy; }
		}

		[AssignedParameter]
		public int BlowingTime
		{
			get { return _blowingTime; }
			set { SetProperty(ref _blowingTime, value, "BlowingTime"); }
		}

		[AssignedParameter(Alias = "TapTemp")]
		public double TapTempAssigned
		{
			get { return _tapTempAssigned; }
			set { SetProperty(ref _tapTempAssigned, value, "TapTempAssigned", "TapTempControlled", "TapTempWrong"); }
		}

		[ControlledParameter(Alias = "TapTemperature")]
		public double TapTempControlled
		{
			get { return TapTempAssigned; }
		}

		[WarningParameter(Alias = "TapTemperature")]
		public bool TapTempWrong
		{
			// TapTempControlled returns TapTempAssigned, so this gives the same result as
			// comparing the assigned value directly.
			get { return _instrument.Stage[0] != 0 && Math.Abs(TapTempControlled - TapTempMeasured) > TempAccuracy; }
		}

		[AssignedParameter]
		public int SamplingTime
		{
			get { return _samplingTime; }
			set { SetProperty(ref _samplingTime, value, "SamplingTime"); }
		}

		[MeasuredParameter(Alias = "ProbeTemperature")]
		public double ProbeTempMeasured
		{
			get { return _probeTempMeasured; }
			// Sets the field and notifies without an equality check, so every assignment raises
			// both ProbeTempMeasured and ProbeTempWrong and keeps the warning current.
			set
			{
				_probeTempMeasured = value;
				RaisePropertyChanged("ProbeTempMeasured");
				RaisePropertyChanged("ProbeTempWrong");
			}
		}

		[MeasuredParameter(Alias = "TapTemperature")]
		public double TapTempMeasured
		{
			get { return _tapTempMeasured; }
			set
			{
				_tapTempMeasured = value;
				RaisePropertyChanged("TapTempMeasured");
				RaisePropertyChanged("TapTempWrong");
			}
		}

		[AssignedParameter(Alias = "PressA")]
		public double Pressure1Assigned
		{
			get { return _pressure1Assigned; }
			set
			{
				SetProperty(ref _pressure1Assigned, value, "Pressure1Assigned");
				// The Wrong and Controlled properties derive from this value, and they are
				// notified after every assignment, whether or not the value changed.
				RaisePropertyChanged("Pressure1Wrong", "Pressure1Controlled");
			}
		}

		[MeasuredParameter(Alias = "PressureA")]
		public double Pressure1Measured
		{
			get { return _pressure1Measured; }
			set
			{
				_pressure1Measured = value;
				RaisePropertyChanged("Pressure1Measured");
				RaisePropertyChanged("Pressure1Wrong");
			}
		}

		[ControlledParameter(Alias = "PressureA")]
		public double Pressure1Controlled
		{
			get { return Pressure1Assigned; }
		}

		[WarningParameter(Alias = "PressureA")]
		public bool Pressure1Wrong
		{
			// Same rule as the temperature flags, but with a fixed limit of 1 instead of
			// TempAccuracy: assigned 2.0 with measured 0.8 differs by 1.2 and is flagged.
			get { return _instrument.Stage[0] != 0 && Math.Abs(Pressure1Assigned - Pressure1Measured) > 1; }
		}

		[AssignedParameter(Alias = "PressB")]
		public double Pressure2Assigned
		{
			get { return _pressure2Assigned; }
			set
			{
				SetProperty(ref _pressure2Assigned, value, "Pressure2Assigned");
				RaisePropertyChanged("Pressure2Wrong", "Pressure2Controlled");
			}
		}

		[MeasuredParameter(Alias = "PressureB")]
		public double Pressure2Measured
		{
			get { return _pressure2Measured; }
			set
			{
				_pressure2Measured = value;
				RaisePropertyChanged("Pressure2Measured");
				RaisePropertyChanged("Pressure2Wrong");
			}
		}

		[ControlledParameter(Alias = "PressureB")]
		public double Pressure2Controlled
		{
			get { return Pressure2Assigned; }
		}

		[WarningParameter(Alias = "PressureB")]
		public bool Pressure2Wrong
		{
			get { return _instrument.Stage[0] != 0 && Math.Abs(Pressure2Assigned - Pressure2Measured) > 1; }
		}

		[MeasuredParameter(Alias = "P")]
		public int ProcessedInjectionsCount
		{
			get { return _processedInjectionsCount; }
			set { SetProperty(ref _processedInjectionsCount, value, "ProcessedInjectionsCount"); }
		}

		private void PacketUpdated(object sender, EventArgs e)
		{
			// Looks up the maps registered for whichever packet raised Updated and copies its
			// fields into the properties; the property setters then raise the change
			// notifications.
			_mapper[sender].ToOwner();
		}

		/// <summary>
		/// Detaches from all three packets so their Updated events no longer reference this device
		/// through the handler.
		/// </summary>
		public void Dispose()
		{
			_configPacket.Updated -= PacketUpdated;
			_hssPacket.Updated -= PacketUpdated;
			_hssStatePacket.Updated -= PacketUpdated;
		}

		/// <summary>
		/// The config packet is left out here; it is reached only through TransferConfig.
		/// </summary>
		public IEnumerable<IPacket<byte>> Packets
		{
			get
			{
				yield return _hssPacket;
				yield return _hssStatePacket;
			}
		}

		public FlatParams<byte> FlatParams
		{
			get { return _flatParams; }
		}

		string INamedDevice<byte>.Id
		{
			get { return Id; }
		}

		public int Number
		{
			get { return _number; }
		}

		public void TransferConfig()
		{
			// Writes Start into the config packet's Starts slot for this channel.
			_mapper[_configPacket].ToMember();
		}

		/// <summary>
		/// This is an iterator, so the copy into the HSS packet runs only when the result is
		/// enumerated, not when the method is called.
		/// </summary>
		public IEnumerable<IPacket<byte>> TransferMode()
		{
			_mapper[_hssPacket].ToMember();
			yield return _hssPacket;
		}
	}
}
