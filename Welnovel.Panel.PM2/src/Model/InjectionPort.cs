/*
 * Exposes one injection port's settings as bindable properties that read and write two gas objects
 * instead of holding values of their own. The constructor subscribes to both gases, and
 * GasPropertyChanged relays their change names under this port's names, so bindings on the port
 * refresh when a gas changes. Dispose removes both subscriptions. The port has no packets, and
 * TransferConfig does nothing.
 */
using System.Collections.Generic;
using System.Linq;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.ParamsModelPresenter;

namespace Welnovel.Panel.PM2.Model
{
	/// <summary>
	/// Define the parameters in the injection port.
	/// </summary>
	class InjectionPort : NotifyPropertyChanged, INamedDevice<byte>
	{
		private readonly FlatParams<byte> _flatParams;
		const string Id = "P";
		private readonly InstrumentSettings _settings;
		private readonly int _number;
		private readonly Gas _gas1;
		private readonly SubGas _gas2;
		private const string ProgramProperty = "Program";
		private const string FlowDivisionProperty = "FlowDivision";
		private const string GasModeProperty = "GasMode";
		private const string TotalConsumptionProperty = "TotalConsumption";
		/// <summary>
		/// Empty and never replaced, so Packets always yields nothing.
		/// </summary>
		private readonly IEnumerable<IPacket<byte>> _packets = new IPacket<byte>[0];

		public InjectionPort(Instrument instrument, InstrumentSettings settings, int number, Gas gas1, SubGas gas2)
		{
			_settings = settings;
			_number = number;
			_gas1 = gas1;
			_gas2 = gas2;

			// Both gases feed the same handler, which does not check the sender, so a Program
			// change on either gas raises all three related names.
			_gas1.PropertyChanged += GasPropertyChanged;
			_gas2.PropertyChanged += GasPropertyChanged;

			_flatParams = new FlatParams<byte>(this, instrument);
		}

		private void GasPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			switch (e.PropertyName)
			{
				case ProgramProperty:
					// TotalConsumption and IsoI both read gas2's Program, so they are refreshed
					// along with Program.
					RaisePropertyChanged(ProgramProperty, TotalConsumptionProperty, "IsoI");
					break;
				case FlowDivisionProperty:
					RaisePropertyChanged(FlowDivisionProperty);
					break;
				case GasModeProperty:
					RaisePropertyChanged(GasModeProperty);
					break;
				// The gas property CalculatedFlow is exposed on the port as Flow.
				case "CalculatedFlow":
					RaisePropertyChanged("Flow");
					break;
				case "PressureSplit":
					RaisePropertyChanged("PressureSplit");
					break;
				case "SeptumPurge":
					RaisePropertyChanged("SeptumPurge");
					break;
			}
		}

		public void Dispose()
		{
			_gas1.PropertyChanged -= GasPropertyChanged;
			_gas2.PropertyChanged -= GasPropertyChanged;
		}

		public IEnumerable<IPacket<byte>> Packets
		{
			get
			{
				return _packets;
			}
		}

		public FlatParams<byte> FlatParams
		{
			get { return _flatParams; }
		}

		public void TransferConfig()
		{
		}

		string INamedDevice<byte>.Id
		{
			get { return Id; }
		}

		public int Number
		{
			get { return _number; }
		}

		/// <summary>
		/// 进样口压力脉冲开关
		/// </summary>
		[AssignedParameter]
		public bool PressureSplit
		{
			get { return _gas2.PressureSplit; }
			set { _gas2.PressureSplit = value; }
		}

		/// <summary>
		/// 进样口吹扫流量
		/// </summary>
		[AssignedParameter]
		public double SeptumPurge
		{
			get { return _gas2.SeptumPurge; }
			set { _gas2.SeptumPurge = value; }
		}

		[AssignedParameter(Alias = "Iso")]
		public virtual List<double> Program
		{
			get { return _gas1.Program; }
			set { _gas1.Program = value; }
		}

		[AssignedParameter]
		public double FlowDivision
		{
			get { return _gas1.FlowDivision; }
			set { _gas1.FlowDivision = value; }
		}

		[AssignedParameter]
		public double TotalConsumption
		{
			// Element 0 of gas2's program; an empty program throws ArgumentOutOfRangeException.
			get { return _gas2.Program[0]; }
			set
			{
				// Copies the list, replaces element 0 and assigns the copy, so the change goes
				// through gas2's Program setter instead of altering the existing list in place.
				// Example: program [30, 5, 10] with value 40 becomes [40, 5, 10].
				var program = _gas2.Program.ToList();
				program[0] = value;
				_gas2.Program = program;
			}
		}

		[AssignedParameter]
		public List<double> IsoI
		{
			get { return _gas2.Program; }
			set { _gas2.Program = value; }
		}

		[AssignedParameter]
		public int GasMode
		{
			get { return _gas1.GasMode; }
			set { _gas1.GasMode = value; }
		}

		[AssignedParameter]
		public double Flow
		{
			get { return _gas2.CalculatedFlow; }
			set { _gas2.CalculatedFlow = value; }
		}
	}
}
