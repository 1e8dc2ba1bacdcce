/*
 * Models the flow valve selector: the active valve number and its time are bound to a method
 * packet, and the set of allowable valves is derived from the state packet's flag bits. Both
 * packets come from the caller; the constructor subscribes to their updates and builds the
 * mappings. Updates copy packet values into the properties, and TransferMode writes the assigned
 * values into the method packet before yielding it.
 */
using System;
using System.Collections.Generic;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.ParamsModelPresenter;

namespace Welnovel.Panel.PM2.Model
{
	class StreamValves : NotifyPropertyChanged, INamedDevice<byte>, IModeDevice<byte>
	{
		#region Поля

		/// <summary>
		/// Both packets are supplied by the caller; Dispose only detaches this object's handlers.
		/// </summary>
		private readonly StreamTapsMethodPacket _methodPacket;
		private readonly StreamTapsStatePacket _statePacket;
		private readonly FlatParams<byte> _flatParams;

		private readonly PropertyMapper _mapper = new PropertyMapper();

		private int _activeValve;
		private double _time;
		/// <summary>
		/// Zero-based indexes of valves whose bit is set in the state flags.
		/// </summary>
		private int[] _activeValveAllowable;

		public const string IsAnyValvesPropertyName = "IsAnyValves";
		private int _isAnyValves;

		#endregion

		public string ActiveValvePropertyName = "ActiveValve";
		public string TimePropertyName = "Time";
		public string ActiveValveAllowablePropertyName = "ActiveValveAllowable";



		/// <summary> Инициализация нового экземпляра класса <see cref="StreamValves"/>. </summary>
		/// <param name="instrument"> Объект работы с панелью прибора. </param>
		/// <param name="methodPacket"> Пакет выбора клапана. </param>
		/// <param name="statePacket"> Пакет состояния клапанов. </param>
		public StreamValves(Common.IInstrument2 instrument, StreamTapsMethodPacket methodPacket, StreamTapsStatePacket statePacket)
		{
			_methodPacket = methodPacket;
			_statePacket = statePacket;
			_methodPacket.Updated += PacketUpdated;
			_statePacket.Updated += PacketUpdated;
			_flatParams = new FlatParams<byte>(this, instrument);
			CreateMaps();
		}

		/// <summary> Обновление состояния действующего оборудования. </summary>
		/// <param name="sender"> Пакет действующего оборудования/режима. </param>
		/// <param name="e"> Аргументы события. </param>
		private void PacketUpdated(object sender, EventArgs e)
		{
			_mapper[sender].ToOwner();
		}

		private void CreateMaps()
		{
			_mapper[_methodPacket].AddMap(
				c => ActiveValve = c, () => ActiveValve,
				c => _methodPacket.ValveNumber = c, () => _methodPacket.ValveNumber);
			_mapper[_methodPacket].AddMap(
				d => Time = d, () => Time,
				d => _methodPacket.ValveTime = d, () => _methodPacket.ValveTime);
			// The packet-side setter does nothing, so this value only flows from the state flags
			// into the property and is never written back.
			_mapper[_statePacket].AddMap(
				c => ActiveValveAllowable = c, () => ActiveValveAllowable,
				c => {}, () => FlagsToArray(_statePacket.Flags));
		}

		private int[] FlagsToArray(StreamTapsFlags flags)
		{
			var res = new List<int>();
			// Tests bits 0 to 7; for flags equal to 5 (bits 1 and 4) the result is [0, 2].
			for (int i = 1; i < 9; i++)
			{
				var b = (StreamTapsFlags)(int)Math.Pow(2, i - 1); // 1, 2, 4, 8, 16, 32, 64, 128
				if (flags.HasFlag(b)) { res.Add(i - 1); }
			}
			return res.ToArray();
		}

		/// <summary> Номер активного клапана. </summary>
		[AssignedParameter]
		public int ActiveValve
		{
			get { return _activeValve; }
			set { SetProperty(ref _activeValve, value, ActiveValvePropertyName); }
		}

		[AssignedParameter]
		public double Time
		{
			get { return _time; }
			set { SetProperty(ref _time, value, TimePropertyName); }
		}

		[AllowableParameter(Alias = "ActiveValve")]
		public int[] ActiveValveAllowable
		{
			get { return _activeValveAllowable; }
			set
			{
				SetProperty(ref _activeValveAllowable, value, ActiveValveAllowablePropertyName);
				// Recomputed on every assignment: 0 when no valve is allowed, 1 otherwise.
				IsAnyValves = value.Length == 0 ? 0 : 1;
			}
		}

		[MeasuredParameter]
		public int IsAnyValves
		{
			get { return _isAnyValves; }
			set { SetProperty(ref _isAnyValves, value, IsAnyValvesPropertyName); }
		}






		#region IDevice<byte> Members

	

		public void Dispose()
		{
			_methodPacket.Updated -= PacketUpdated;
			_statePacket.Updated -= PacketUpdated;
		}

	
		#endregion

		#region INamedDevice<byte> Members

		public IEnumerable<IPacket<byte>> Packets
		{
			// Only the method packet is listed; the state packet is not exposed here.
			get { yield return _methodPacket; }
		}

		public FlatParams<byte> FlatParams
		{
			get { return _flatParams; }
		}

		/// <summary> Идентификатор прибора. </summary>
		public string Id
		{
			get { return "StreamValves"; }
		}

		public int Number
		{
			// Fixed at 1 whatever the instrument holds.
			get { return 1; }
		}

		#endregion


		#region IModeDevice<byte> Members

		/// <summary>
		/// Преобразует текущее состояние устройства в характеристики режимного оборудования. 
		/// Если состояние устройства не соответствует режимным параметрам, то генерируется исключение InvalidOperationException.
		/// </summary>
		public IEnumerable<IPacket<byte>> TransferMode()
		{
			// Deferred by the iterator, so the method packet is filled only when enumeration
			// begins.
			_mapper[_methodPacket].ToMember();
			yield return _methodPacket;
		}

		#endregion
	}
}
