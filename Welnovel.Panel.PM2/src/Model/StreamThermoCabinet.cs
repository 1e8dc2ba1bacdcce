/*
 * Models a flow thermal cabinet by mirroring two byte packets into bindable properties: a method
 * packet that carries the assigned Temperature and a state packet that carries the heater, main,
 * support and ground readings plus alarm flags. The constructor binds each property to a packet
 * field through the PropertyMapper, keyed by packet, and subscribes PacketUpdated to both packets.
 * An update refreshes the properties mapped to that packet, and a state update also raises a
 * flagged parameter for each active alarm. TransferMode writes the assigned values back into the
 * method packet before yielding it, and Dispose detaches both handlers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.ParamsModelPresenter;
using Welnovel.Panel.PM2.Helpers;

namespace Welnovel.Panel.PM2.Model
{
	/// <summary>
	/// Термошкаф потока.
	/// </summary>
	class StreamThermoCabinet : NotifyPropertyChanged, INamedDevice<byte>, IModeDevice<byte>
	{
		/// <summary>
		/// Used both to register alarm parameters and to build FlatParams.
		/// </summary>
		private readonly IInstrument _instrument;

		/// <summary>
		/// Serves as the explicit INamedDevice Id and as the group key passed to AddParam, so alarm
		/// parameters are registered under this id together with Number.
		/// </summary>
		private const string Id = "StreamThermoCabinet";

		/// <summary>
		/// Holds a separate set of mappings per packet object; PacketUpdated and TransferMode look
		/// that set up by the packet instance itself.
		/// </summary>
		private readonly PropertyMapper _mapper = new PropertyMapper();

		/// <summary> Пакет состояния термошкафа. </summary>
		private readonly ThermoCabinetStatePacket _statePacket;

		/// <summary> Пакет режима термошкафа. </summary>
		private readonly ThermoCabinetMethodPacket _methodPacket;

		/// <summary>
		/// Receives each alarm parameter that ProcessAlarms marks as Wrong.
		/// </summary>
		private readonly AlarmParamsWatcher _alarmParamsWatcher = new AlarmParamsWatcher();

		#region Поля

		private double _temperature;
		private double _heater1Temperature;
		private double _heater2Temperature;
		private double _heater3Temperature;
		private double _heater4Temperature;
		private double _measuredTemperature;
		private double _support;
		private double _ground;

		#endregion

		#region Свойства

		[AssignedParameter]
		public double Temperature
		{
			get { return _temperature; }
			set { SetProperty(ref _temperature, value); }
		}

		/// <summary>
		/// Measured setters assign and raise PropertyChanged on every write, even when the value is
		/// unchanged, whereas Temperature goes through SetProperty.
		/// </summary>
		[MeasuredParameter]
		public double Heater1Temperature
		{
			get { return _heater1Temperature; }
			set
			{
				_heater1Temperature = value;
				RaisePropertyChanged("Heater1Temperature");
			}
		}

		[MeasuredParameter]
		public double Heater2Temperature
		{
			get { return _heater2Temperature; }
			set
			{
				_heater2Temperature = value;
				RaisePropertyChanged("Heater2Temperature");
			}
		}

		[MeasuredParameter]
		public double Heater3Temperature
		{
			get { return _heater3Temperature; }
			set
			{
				_heater3Temperature = value;
				RaisePropertyChanged("Heater3Temperature");
			}
		}

		[MeasuredParameter]
		public double Heater4Temperature
		{
			get { return _heater4Temperature; }
			set
			{
				_heater4Temperature = value;
				RaisePropertyChanged("Heater4Temperature");
			}
		}

		/// <summary>
		/// Fed from the packet's HeaterMainTemperature field, not from a field of the same name.
		/// </summary>
		[MeasuredParameter]
		public double MeasuredTemperature
		{
			get { return _measuredTemperature; }
			set
			{
				_measuredTemperature = value;
				RaisePropertyChanged("MeasuredTemperature");
			}
		}

		[MeasuredParameter]
		public double Support
		{
			get { return _support; }
			set
			{
				_support = value;
				RaisePropertyChanged("Support");
			}
		}

		[MeasuredParameter]
		public double Ground
		{
			get { return _ground; }
			set
			{
				_ground = value;
				RaisePropertyChanged("Ground");
			}
		}

		#endregion


		public StreamThermoCabinet(IInstrument instrument, int number)
		{
			_instrument = instrument;
			Number = number;
			_statePacket = new ThermoCabinetStatePacket();
			_methodPacket = new ThermoCabinetMethodPacket();
			_statePacket.Updated += PacketUpdated;
			_methodPacket.Updated += PacketUpdated;
			// Temperature is the only value mapped to the method packet, so it is the only value
			// TransferMode carries back to the device.
			_mapper[_methodPacket].AddMap(
				d => Temperature = d, () => Temperature,
				d => _methodPacket.Temperature = d, () => _methodPacket.Temperature);
			_mapper[_statePacket].AddMap(
				d => Heater1Temperature = d, () => Heater1Temperature,
				d => _statePacket.Heater1Temperature = d, () => _statePacket.Heater1Temperature);
			_mapper[_statePacket].AddMap(
				d => Heater2Temperature = d, () => Heater2Temperature,
				d => _statePacket.Heater2Temperature = d, () => _statePacket.Heater2Temperature);
			_mapper[_statePacket].AddMap(
				d => Heater3Temperature = d, () => Heater3Temperature,
				d => _statePacket.Heater3Temperature = d, () => _statePacket.Heater3Temperature);
			_mapper[_statePacket].AddMap(
				d => Heater4Temperature = d, () => Heater4Temperature,
				d => _statePacket.Heater4Temperature = d, () => _statePacket.Heater4Temperature);
			_mapper[_statePacket].AddMap(
				d => MeasuredTemperature = d, () => MeasuredTemperature,
				d => _statePacket.HeaterMainTemperature = d, () => _statePacket.HeaterMainTemperature);
			_mapper[_statePacket].AddMap(
				d => Support = d, () => Support,
				d => _statePacket.Support = d, () => _statePacket.Support);
			_mapper[_statePacket].AddMap(
				d => Ground = d, () => Ground,
				d => _statePacket.Ground = d, () => _statePacket.Ground);
			// Built last, after every mapping has been registered.
			FlatParams = new FlatParams<byte>(this, instrument);
		}





		/// <summary> Обработать аварии. </summary>
		/// <param name="alarms"> Состояние датчиков аварийной сигнализации. </param>
		private void ProcessAlarms(ThermoCabinetAlarms alarms)
		{
			// Checks each defined alarm value against the mask; with two flags set, two parameters
			// are looked up and marked Wrong, and values not set are skipped.
			foreach (var item in Enum.GetValues(typeof (ThermoCabinetAlarms)).OfType<ThermoCabinetAlarms>())
			{
				if (alarms.HasFlag(item) == false) continue;
				// The parameter is addressed by Id, Number and the flag's name, with the lambda
				// supplying how to construct it.
				var param = _instrument.AddParam<ParamPropertyWrapper<byte>>(Id, Number, item.ToString(),
					(s, i, arg3, arg4) => new ParamPropertyWrapper<byte>(s, i, arg3, arg4, _instrument, this));
				param.Wrong = true;
				_alarmParamsWatcher.UpdateParam(param);
			}
		}

		/// <summary> Обновление состояния действующего оборудования. </summary>
		/// <param name="sender"> Пакет действующего оборудования/режима. </param>
		/// <param name="e">Аргументы события.</param>
		private void PacketUpdated(object sender, EventArgs e)
		{
			// The sender selects which mapping set runs, so a method packet update refreshes only
			// Temperature and a state packet update refreshes only the measured values.
			_mapper[sender].ToOwner();
			// Only the state packet carries alarm flags.
			if (sender == _statePacket)
			{
				ProcessAlarms(_statePacket.Alarms);
			}
		}




		#region INamedDevice<byte> Members

		public IEnumerable<IPacket<byte>> Packets
		{
			// Yields the method packet first, then the state packet.
			get { yield return _methodPacket; yield return _statePacket; }
		}

		public FlatParams<byte> FlatParams { get; private set; }
		string INamedDevice<byte>.Id
		{
			get { return Id; }
		}

		public int Number { get; private set; }
		#endregion


		#region IModeDevice Members

		/// <summary>
		/// Преобразует текущее состояние устройства в характеристики режимного оборудования. 
		/// Если состояние устройства не соответствует режимным параметрам, то генерируется исключение InvalidOperationException.
		/// </summary>
		public IEnumerable<IPacket<byte>> TransferMode()
		{
			// This runs inside an iterator, so the mapping happens only when the caller starts
			// enumerating, not when TransferMode is called.
			_mapper[_methodPacket].ToMember();
			yield return _methodPacket;
		}

		#endregion

		public void Dispose()
		{
			// Detaches the handlers attached in the constructor so packet updates no longer reach
			// this object.
			_statePacket.Updated -= PacketUpdated;
			_methodPacket.Updated -= PacketUpdated;
		}
	}
}
