/*
 * Defines packets that map fixed byte layouts from the device to observable properties. Each
 * Serialize passes a getter and a setter for every field to the Wrapper, so one method serves both
 * writing and reading, and the call order is the byte order. Fractional values are carried as
 * UInt16 after multiplying by 10 or 60 and are divided back on read. When the wrapper is a
 * ReaderWrapper, Updated is raised once every field has been read. TemperatureProgrammingPacket
 * instances share one Id and are told apart by their leading heater byte.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.ParamsModelPresenter;

namespace Welnovel.Panel.PM2
{
	public class AfterBlowingPacket : NotifyPropertyChanged, IPacket<byte>
	{
		private const int Id = 0x45;
		/// <summary>
		/// Computed once per class during static initialisation from Length() on a fresh instance;
		/// the Lazy's Value is taken at once, so it adds no deferral.
		/// </summary>
		private static readonly byte MaxLength = new Lazy<byte>(() => new AfterBlowingPacket().Length()).Value;
		private double _blowingTime;
		private double _ovenTemperature;
		private double _makeUpGas1;
		private double _makeUpGas2;
		private double _makeUpGas3;
		private double _makeUpGas4;
		private double _makeUpGas5;
		private double _makeUpGas6;


		public void Serialize(Wrapper wrapper)
		{
			// Scaled by 60 on the wire, e.g. BlowingTime 2.5 is sent as 150 and a received 150
			// becomes 2.5; moving any of these calls changes the packet layout.
			wrapper
				.AsUInt16(
					() => BlowingTime*60,
					d => BlowingTime = d/60);
			wrapper
				.AsUInt16(
					() => OvenTemperature*10,
					d => OvenTemperature = d/10);
			wrapper
				.AsUInt16(
					() => MakeUpGas1*10,
					d => MakeUpGas1 = d/10);
			wrapper
				.AsUInt16(
					() => MakeUpGas2*10,
					d => MakeUpGas2 = d/10);
			wrapper
				.AsUInt16(
					() => MakeUpGas3*10,
					d => MakeUpGas3 = d/10);
			wrapper
				.AsUInt16(
					() => MakeUpGas4*10,
					d => MakeUpGas4 = d/10);
			wrapper
				.AsUInt16(
					() => MakeUpGas5*10,
					d => MakeUpGas5 = d/10);
			wrapper
				.AsUInt16(
					() => MakeUpGas6*10,
					d => MakeUpGas6 = d/10);
			// Raised only after reading, so handlers see a fully populated packet and writes stay
			// silent.
			if (wrapper is ReaderWrapper)
				PacketHelper.RaiseUpdated(Updated, this);
		}

		public event EventHandler Updated;

		public double BlowingTime
		{
			get { return _blowingTime; }
			set { SetProperty(ref _blowingTime, value); }
		}

		public double OvenTemperature
		{
			get { return _ovenTemperature; }
			set { SetProperty(ref _ovenTemperature, value); }
		}

		public double MakeUpGas1
		{
			get { return _makeUpGas1; }
			set { SetProperty(ref _makeUpGas1, value); }
		}

		public double MakeUpGas2
		{
			get { return _makeUpGas2; }
			set { SetProperty(ref _makeUpGas2, value); }
		}

		public double MakeUpGas3
		{
			get { return _makeUpGas3; }
			set { SetProperty(ref _makeUpGas3, value); }
		}

		public double MakeUpGas4
		{
			get { return _makeUpGas4; }
			set { SetProperty(ref _makeUpGas4, value); }
		}

		public double MakeUpGas5
		{
			get { return _makeUpGas5; }
			set { SetProperty(ref _makeUpGas5, value); }
		}

		public double MakeUpGas6
		{
			get { return _makeUpGas6; }
			set { SetProperty(ref _makeUpGas6, value); }
		}

		/// <summary>
		/// Explicit interface members expose the private constants as the packet's byte Id and
		/// length limit.
		/// </summary>
		byte IPacket<byte>.Id { get { return Id; } }
		byte IPacket<byte>.MaxLength { get { return MaxLength; } }
	}

	public class BlockingPacket : NotifyPropertyChanged, IPacket<byte>
	{
		private const int Id = 0x46;
		private static readonly byte MaxLength = new Lazy<byte>(() => new BlockingPacket().Length()).Value;
		/// <summary>
		/// Fixed at five slots, which sets how many UInt16 values Serialize emits.
		/// </summary>
		private readonly double[] _tempValues = new double[5];
		private BlockingSign _sign;
		private double _crashWaitingTime;
		private double _waitingTime;


		public void Serialize(Wrapper wrapper)
		{
			// Sign occupies the first byte, ahead of the five temperature values.
			wrapper
				.AsByte(
					() => Sign,
					sign => Sign = sign);
			for (var i = 0; i < _tempValues.Length; i++)
			{
				// A for-loop variable is shared by every closure, so each lambda gets its own copy
				// of the index rather than seeing the loop's final value.
				var i1 = i;
				wrapper
					.AsUInt16(
						() => _tempValues[i1]*10,
						d => _tempValues[i1] = d/10);
			}
			wrapper
				.AsUInt16(
					() => CrashWaitingTime*60,
					d => CrashWaitingTime = d/60);
			wrapper
				.AsUInt16(
					() => WaitingTime*60,
					d => WaitingTime = d/60);
			if (wrapper is ReaderWrapper)
				PacketHelper.RaiseUpdated(Updated, this);
		}

		public event EventHandler Updated;

		/// <summary>
		/// Returns the live array; changing elements bypasses SetProperty and raises no
		/// PropertyChanged.
		/// </summary>
		public double[] TemperatureBlockings { get { return _tempValues; } }

		public BlockingSign Sign
		{
			get { return _sign; }
			set { SetProperty(ref _sign, value); }
		}

		public double CrashWaitingTime
		{
			get { return _crashWaitingTime; }
			set { SetProperty(ref _crashWaitingTime, value); }
		}

		public double WaitingTime
		{
			get { return _waitingTime; }
			set { SetProperty(ref _waitingTime, value); }
		}

		byte IPacket<byte>.Id { get { return Id; } }
		byte IPacket<byte>.MaxLength { get { return MaxLength; } }
	}

	public class CoolingPacket : NotifyPropertyChanged, IPacket<byte>
	{
		private const int Id = 0x47;
		private static readonly byte MaxLength = new Lazy<byte>(() => new CoolingPacket().Length()).Value;
		/// <summary>
		/// Five thermostat values followed by six gas values make eleven UInt16 fields before the
		/// skipped bytes.
		/// </summary>
		private readonly double[] _thermostatsValues = new double[5];
		private readonly double[] _gasValues = new double[6];
		private bool _isChangedManually;


		public void Serialize(Wrapper wrapper)
		{
			for (var i = 0; i < _thermostatsValues.Length; i++)
			{
				var i1 = i;
				wrapper
					.AsUInt16(
						() => _thermostatsValues[i1]*10,
						d => _thermostatsValues[i1] = d/10);
			}
			for (var i = 0; i < _gasValues.Length; i++)
			{
				var i1 = i;
				wrapper
					.AsUInt16(
						() => _gasValues[i1]*10,
						d => _gasValues[i1] = d/10);
			}
			// Two bytes after the gas values are passed over in both directions and map to no
			// property.
			wrapper.Skip(2);
			if (wrapper is ReaderWrapper)
			{
				// Reading clears the manual-change flag before Updated fires, so handlers already
				// see it reset.
				IsChangedManually = false;

				PacketHelper.RaiseUpdated(Updated, this);
			}
		}

		public event EventHandler Updated;

		public double[] ThermostatsValues { get { return _thermostatsValues; } }

		public double[] GasValues { get { return _gasValues; } }

		public bool IsChangedManually
		{
			get { return _isChangedManually; }
			set { SetProperty(ref _isChangedManually, value); }
		}

		byte IPacket<byte>.Id { get { return Id; } }
		byte IPacket<byte>.MaxLength { get { return MaxLength; } }
	}

	public class SleepPacket : NotifyPropertyChanged, IPacket<byte>
	{
		private const int Id = 0x48;
		private static readonly byte MaxLength = new Lazy<byte>(() => new SleepPacket().Length()).Value;
		private ushort _wakeupTime;
		private byte _methodNumber;
		private ushort _wakeupDate;


		public void Serialize(Wrapper wrapper)
		{
			// Values are carried unscaled: UInt16, then one byte, then UInt16.
			wrapper
				.AsUInt16(
					() => WakeupTime,
					obj => WakeupTime = obj);
			wrapper
				.AsByte(
					() => MethodNumber,
					b => MethodNumber = b);
			wrapper
				.AsUInt16(
					() => WakeupDate,
					obj => WakeupDate = obj);
			if (wrapper is ReaderWrapper)
				PacketHelper.RaiseUpdated(Updated, this);
		}

		public event EventHandler Updated;

		public ushort WakeupTime
		{
			get { return _wakeupTime; }
			set { SetProperty(ref _wakeupTime, value); }
		}

		public byte MethodNumber
		{
			get { return _methodNumber; }
			set { SetProperty(ref _methodNumber, value); }
		}

		public ushort WakeupDate
		{
			get { return _wakeupDate; }
			set { SetProperty(ref _wakeupDate, value); }
		}

		byte IPacket<byte>.Id { get { return Id; } }
		byte IPacket<byte>.MaxLength { get { return MaxLength; } }
	}

	public class ErrorPacket : NotifyPropertyChanged, IPacket<byte>
	{
		private const int Id = 0x49;
		private static readonly byte MaxLength = new Lazy<byte>(() => new ErrorPacket().Length()).Value;
		private byte _errorCode;
		private ErrorDeviceCode _deviceCode;
		private byte _additional;


		public void Serialize(Wrapper wrapper)
		{
			// The device code comes first on the wire, then the error code, then the extra byte.
			wrapper
				.AsByte(
					() => DeviceCode,
					code => DeviceCode = code);
			wrapper
				.AsByte(
					() => ErrorCode,
					error => ErrorCode = error);
			wrapper
				.AsByte(
					() => Additional,
					b => Additional = b);
			if (wrapper is ReaderWrapper)
				PacketHelper.RaiseUpdated(Updated, this);
		}

		public event EventHandler Updated;

		public byte ErrorCode
		{
			get { return _errorCode; }
			set { SetProperty(ref _errorCode, value); }
		}

		public ErrorDeviceCode DeviceCode
		{
			get { return _deviceCode; }
			set { SetProperty(ref _deviceCode, value); }
		}

		public byte Additional
		{
			get { return _additional; }
			set { SetProperty(ref _additional, value); }
		}

		/// <summary>
		/// Picks the enum type for ErrorCode from DeviceCode, then delegates to GetErrorText. For a
		/// chromatograph with ErrorCode 7 and Additional 12, the result is that error's text
		/// followed by " 12"; an unlisted device gets the formatted unknown-error message with both
		/// raw codes.
		/// </summary>
		public string GetError()
		{
			switch (DeviceCode)
			{
				case ErrorDeviceCode.As1:
				case ErrorDeviceCode.As2:
				case ErrorDeviceCode.As2Mp1:
				case ErrorDeviceCode.As2Mp2:
				case ErrorDeviceCode.As2M2:
					return GetErrorText((AsError) ErrorCode, DeviceCode);
				case ErrorDeviceCode.SamplingValve1:
				case ErrorDeviceCode.SamplingValve2:
					return GetErrorText((SamplingValveError) ErrorCode, DeviceCode);
				case ErrorDeviceCode.FlashCard:
					return GetErrorText((FlashError) ErrorCode, DeviceCode);
				case ErrorDeviceCode.Vaqlves:
					return GetErrorText((ValvesError) ErrorCode, DeviceCode);
				case ErrorDeviceCode.StreamValve:
					return GetErrorText((StreamValveError) ErrorCode, DeviceCode);
				case ErrorDeviceCode.Chromatograph:
					return ErrorCode == 7
									? GetErrorText((ChromatographError) ErrorCode, DeviceCode) + " " + Additional
									: GetErrorText((ChromatographError) ErrorCode, DeviceCode);
				default:
					return string.Format("Неизвестная ошибка {0}, устройтва {1}", ErrorCode, DeviceCode);
			}
		}

		/// <summary>
		/// Defined enum values are converted with the enum type's TypeConverter; undefined ones
		/// fall back to the formatted message, where the enum prints as its number.
		/// </summary>
		private static string GetErrorText(Enum @enum, ErrorDeviceCode device)
		{
			return Enum.IsDefined(@enum.GetType(), @enum)
							? TypeDescriptor
									.GetConverter(@enum.GetType())
									.ConvertToString(@enum)
							: string.Format("Неизвестная ошибка {0}, устройтва {1}", @enum, device);
		}

		byte IPacket<byte>.Id { get { return Id; } }
		byte IPacket<byte>.MaxLength { get { return MaxLength; } }
	}

	public class DiagnosticsPacket : NotifyPropertyChanged, IPacket<byte>
	{
		private const int Id = 0x49;
		private static readonly byte MaxLength = new Lazy<byte>(() => new DiagnosticsPacket().Length()).Value;
		private DiagnosticsCode _code;


		/// <summary>
		/// Implemented explicitly, so it is reachable only through the interface.
		/// </summary>
		void IBinarySerializable.Serialize(Wrapper wrapper)
		{
			wrapper
				.AsByte(
					() => Code,
					code => Code = code);
			if (wrapper is ReaderWrapper)
				PacketHelper.RaiseUpdated(Updated, this);
		}

		public event EventHandler Updated;

		public DiagnosticsCode Code
		{
			get { return _code; }
			set { SetProperty(ref _code, value); }
		}

		byte IPacket<byte>.Id { get { return Id; } }
		byte IPacket<byte>.MaxLength { get { return MaxLength; } }
	}

	public class TemperatureProgrammingPacket : NotifyPropertyChanged, IExtraIdPacket<byte>
	{
		private const int Id = 0x4A;
		private static readonly byte MaxLength = new Lazy<byte>(() => new TemperatureProgrammingPacket().Length()).Value;
		/// <summary>
		/// Twelve entries; index changes Program.Length, and so the number of fields Serialize
		/// handles, while MaxLength stays fixed from the default twelve.
		/// </summary>
		private double[] _program = new double[12];
		private Thermostats _heater;


		public void Serialize(Wrapper wrapper)
		{
			// The heater byte leads the packet, which is what SelectPacket inspects.
			wrapper
				.AsByte(
					() => Heater,
					h => Heater = h);
			for (var i = 0; i < Program.Length; i++)
			{
				var i1 = i;
				// Indices 0, 3, 6 and 9 are scaled by 60, the rest by 10: Program[3] = 1.5 is sent
				// as 90, Program[1] = 150 as 1500.
				if (i%3 == 0)
					wrapper
						.AsUInt16(
							() => Program[i1]*60,
							d => Program[i1] = d/60);
				else
					wrapper
						.AsUInt16(
							() => Program[i1]*10,
							d => Program[i1] = d/10);
			}
			if (wrapper is ReaderWrapper)
				PacketHelper.RaiseUpdated(Updated, this);
		}

		public event EventHandler Updated;

		public Thermostats Heater
		{
			get { return _heater; }
			set { SetProperty(ref _heater, value); }
		}

		public double[] Program
		{
			get { return _program; }
			set { SetProperty(ref _program, value); }
		}

		byte IPacket<byte>.Id { get { return Id; } }
		byte IPacket<byte>.MaxLength { get { return MaxLength; } }

		/// <summary>
		/// Reads the leading byte as a Thermostats value, then steps back one byte so the chosen
		/// packet's Serialize reads the heater again. Returns the first candidate whose Heater
		/// matches, or null when none does.
		/// </summary>
		IPacket<byte> IExtraIdPacket<byte>.SelectPacket(IEnumerable<IPacket<byte>> source, Wrapper wrapper)
		{
			var thermostat = Thermostats.Oven;
			wrapper.AsByte(() => thermostat, thermostats => thermostat = thermostats);
			wrapper.Back(1);
			return source.OfType<TemperatureProgrammingPacket>().FirstOrDefault(p => p.Heater == thermostat);
		}

		/// <summary>
		/// Equality here ignores the program values: any TemperatureProgrammingPacket with the same
		/// heater matches, and null or another type does not.
		/// </summary>
		bool IExtraIdPacket<byte>.IsEqualsWith(IPacket<byte> packet)
		{
			var pp = packet as TemperatureProgrammingPacket;
			return pp != null && pp.Heater == Heater;
		}
	}
}
