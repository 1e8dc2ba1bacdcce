/*
 * Exposes a single pressure reading taken from a temperature module. Any property change on that
 * module raises Pressure, since the handler ignores which property changed; Dispose removes that
 * subscription.
 */
using System.Collections.Generic;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using NotifyPropertyChanged = Welnovel.Panel.Common.Helpers.NotifyPropertyChanged;
using Welnovel.Panel.Common.ParamsModelPresenter;
using Welnovel.Panel.Periphery.Common;

namespace Welnovel.Panel.PM2.Model
{
	/// <summary>
	/// Define the parameters in pressure sensor.
	/// </summary>
	class PressureSensor : NotifyPropertyChanged, INamedDevice<byte>
	{
		private readonly TemperatureModule _tempModule;
		private readonly FlatParams<byte> _flatParams;

		public PressureSensor(Instrument instrument, TemperatureModule tempModule)
		{
			_flatParams = new FlatParams<byte>(this, instrument);

			_tempModule = tempModule;
			_tempModule.PropertyChanged += TempModulePropertyChanged;
		}

		private void TempModulePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			RaisePropertyChanged("Pressure");
		}

		public void Dispose()
		{
			_tempModule.PropertyChanged -= TempModulePropertyChanged;
		}

		public IEnumerable<IPacket<byte>> Packets
		{
			get;
			private set;
		}

		public FlatParams<byte> FlatParams
		{
			get { return _flatParams; }
		}

		/// <summary>
		/// Id and Number are fixed, so this device is always PressureSensor number 1.
		/// </summary>
		public string Id
		{
			get { return "PressureSensor"; }
		}

		public int Number
		{
			get { return 1; }
		}

		[MeasuredParameter(Alias = "Pressure")]
		public double Pressure
		{
			get
			{
				// Returns the module's corrected environment pressure, or -1 when no module is
				// set.
				return _tempModule != null
					? _tempModule.EnvironmentPressureCorrected
					: -1;
			}
		}
	}
}
