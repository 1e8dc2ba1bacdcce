using System.Collections.Generic;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.ParamsModelPresenter;

namespace Welnovel.Panel.PM2.Model
{
	/// <summary>
	/// Base for taps: holds the measured and assigned temperatures; subclasses supply packets, Id,
	/// flat params and mode transfer.
	/// </summary>
	abstract class Tap : NotifyPropertyChanged, INamedDevice<byte>, IModeDevice<byte>
	{
		protected readonly IInstrument Instrument;

		#region Поля

		private double _measuredTemperature;
		private double _assignedTemperature;
		#endregion

		protected Tap(IInstrument instrument, int number)
		{
			Instrument = instrument;
			Number = number;
		}

		/// <summary> Температура крана. </summary>
		[MeasuredParameter(Alias = "Temperature")]
		public double MeasuredTemperature
		{
			get { return _measuredTemperature; }
			set
			{
				_measuredTemperature = value;
				RaisePropertyChanged("MeasuredTemperature");
			}
		}

		/// <summary> Назначенная температура крана. </summary>
		[AssignedParameter(Alias = "Temperature")]
		public double AssignedTemperature
		{
			get { return _assignedTemperature; }
			// SetProperty is used here, unlike MeasuredTemperature, which sets the field and
			// notifies directly.
			set { SetProperty(ref _assignedTemperature, value); }
		}

		#region IDevice Members

		/// <summary> Все пакеты данного крана. </summary>
		public abstract IEnumerable<IPacket<byte>> Packets { get; }

		/// <summary> Параметры устройства в "плоском" представлении. </summary>
		public abstract FlatParams<byte> FlatParams { get; }

		public abstract void Dispose();

		#endregion





		#region INamedDevice<byte> Members

		public abstract string Id { get; }

		public int Number { get; private set; }

		#endregion

		#region IModeDevice Members

		/// <summary>
		/// Преобразует текущее состояние устройства в характеристики режимного оборудования. 
		/// Если состояние устройства не соответствует режимным параметрам, то генерируется исключение InvalidOperationException.
		/// </summary>
		public abstract IEnumerable<IPacket<byte>> TransferMode();

		#endregion
	}
}
