/*
 * Holds the inputs for converting a sample volume to standard conditions and keeps the result in
 * StdVolume. Most values live in the process Extras, and ambient pressure and temperature come
 * either from the chromatogram's manual user info or from its detector values. Setters write their
 * value, raise PropertyChanged for themselves and for the properties that depend on them, and most
 * then call CalcStdVolume, which hands the whole object to Calculation.CalcStdVolume and stores
 * the result. ExtraHelper derives each extra's key from the calling accessor's name, so those
 * calls must be made directly inside the property's own get or set. The wrapper returned by View
 * relays change notifications and converts between the stored kPa and °C and the chosen display
 * units.
 */
using System.ComponentModel;
using System.Reflection;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.StdVolume.Process.Properties;

namespace Welnovel.Chromatogram.StdVolume.Process
{
	/// <summary>
	/// Only changes how the wrapper shows pressures; switching it leaves every stored pressure
	/// untouched and does not recompute StdVolume.
	/// </summary>
	public enum PressureUnit
	{
		kPa, mmHg
	};

	/// <summary>
	/// Celsium is the default; choosing Kelvin only adds the 273.15 offset in the wrapper.
	/// </summary>
	public enum TemperatureUnit
	{
		Celsium, Kelvin
	}

	/// <summary>
	/// Settings are stored in extras keyed by property name, so renaming a property loses its saved
	/// value.
	/// </summary>
	public class StdVolumeSettings : INotifyPropertyChanged
	{
		/// <summary>
		/// 101.325 kPa equals 760 mmHg; the wrapper converts between units using this pair.
		/// </summary>
		public const double NormalPressureKpa = 101.325;
		public const double NormalPressureMmhg = 760;
		public const double NormalTemperatureC = 0;
		public const double NormalTemperatureK = 273.15;

		/// <summary>
		/// These strings must match the property names exactly, or bound views will not refresh.
		/// </summary>
		private const string AtmospherePressureProperty = "AtmospherePressure";
		private const string ValveTemperatureProperty = "ValveTemperature";

		private StdVolumeSettingsWrapper _view;

		private readonly Model.Chromatogram _chromatogram;
		/// <summary>
		/// Supplies the channel reading used as Overpressure when Dpc is on.
		/// </summary>
		private readonly DiagnosticsChannelsManager _channelsManager;

		/// <summary>
		/// The chromatogram is dereferenced at once, so it must not be null, and both Extras must
		/// be assigned before the getter loop reads them.
		/// </summary>
		public StdVolumeSettings(Extras procesEextras, Model.Chromatogram chromatogram)
		{
			_chromatogram = chromatogram;

			ProcessExtras = procesEextras;
			ChromatogramExtras = chromatogram.Extras;
			_channelsManager = new DiagnosticsChannelsManager(chromatogram);

			// Every getter is called once so that each extra is created with its display name,
			// group and default.
			var properties = GetType().GetProperties();

			// GetProperties returns the public properties, so View is read here too, which creates
			// the wrapper, and Overpressure reads the DPC channel if Dpc is already on.
			foreach (var propertyInfo in properties)
			{
				propertyInfo.GetValue(this, null);
			}

			// The constructor recomputes and stores StdVolume, so merely building settings writes
			// to extras.
			CalcStdVolume();
		}

		protected Extras ProcessExtras { get; private set; }
		protected Extras ChromatogramExtras { get; private set; }

		public double Volume
		{
			get
			{
				// For this getter MethodBase.GetCurrentMethod() is "get_Volume", so the key
				// becomes "StdVol_Volume" and the default is 1000.0.
				return ProcessExtras.GetValue(MethodBase.GetCurrentMethod(), Resources.StdVolumeSettings_Volume, StdVolumeProcess.ID, 1000.0);
			}

			set
			{
				ProcessExtras.SetValue(MethodBase.GetCurrentMethod(), value);
				InvokePropertyChanged("Volume");
				CalcStdVolume();
			}
		}

		public double AtmospherePressure
		{
			get
			{
				// Once detector pressure is chosen, the setter still writes the manual value but
				// the getter ignores it.
				if (AmbientPressureFromDetector)
					return _chromatogram.AmbientPressure;

				// The manual value is kept on the chromatogram's user info rather than in the
				// process extras.
				return _chromatogram.UserInfo.ManualAmbientPressure;
			}

			set
			{
				_chromatogram.UserInfo.ManualAmbientPressure = value;
				InvokePropertyChanged(AtmospherePressureProperty, "AbsolutePressure");
				CalcStdVolume();
			}
		}

		public bool IsAnyTimeInitialized
		{
			get
			{
				// This value is kept in the chromatogram extras with no name or group and defaults
				// to false; its setter raises no notification and does not recompute StdVolume.
				return ChromatogramExtras.GetValue<bool>(MethodBase.GetCurrentMethod());
			}

			set
			{
				ChromatogramExtras.SetValue(MethodBase.GetCurrentMethod(), value);
			}
		}

		public double Overpressure
		{
			get
			{
				// Without DPC the manual extra is used, defaulting to 0; with DPC the channel
				// value at DpcChannelTime is used, and the setter still writes the manual extra.
				if (!Dpc)
					return ProcessExtras.GetValue(MethodBase.GetCurrentMethod(), Resources.StdVolumeSettings_Overpressure, StdVolumeProcess.ID, 0.0);

				return _channelsManager.GetChannelValue(DpcChannelId, DpcChannelTime);
			}
			set
			{
				ProcessExtras.SetValue(MethodBase.GetCurrentMethod(), value);
				InvokePropertyChanged("Overpressure", "AbsolutePressure");
				CalcStdVolume();
			}
		}

		public double ValveTemperature
		{
			get
			{
				if (AmbientTemperatureFromDetector)
					return _chromatogram.AmbientTemperature;

				return _chromatogram.UserInfo.ManualAmbientTemperature;
			}

			set
			{
				_chromatogram.UserInfo.ManualAmbientTemperature = value;
				InvokePropertyChanged(ValveTemperatureProperty);
				CalcStdVolume();
			}
		}

		public double StdVolume
		{
			get
			{
				return ProcessExtras.GetValue(MethodBase.GetCurrentMethod(), Resources.StdVolumeSettings_StdVolume, StdVolumeProcess.ID, 1000.0);
			}

			set
			{
				ProcessExtras.SetValue(MethodBase.GetCurrentMethod(), value);
				// This setter does not call CalcStdVolume, because CalcStdVolume assigns this
				// property and calling it here would recurse.
				InvokePropertyChanged("StdVolume", "AmbientTemperatureFromDetector", ValveTemperatureProperty);
			}
		}

		public PressureUnit PressureUnit
		{
			get
			{
				return ProcessExtras.GetValue(
					MethodBase.GetCurrentMethod(),
					Resources.StdVolumeSettings_PressureUnit,
					StdVolumeProcess.ID,
					PressureUnit.kPa);
			}

			set
			{
				ProcessExtras.SetValue(MethodBase.GetCurrentMethod(), value);
				InvokePropertyChanged("PressureUnit", AtmospherePressureProperty, "AbsolutePressure", "Overpressure", "StdPressure");
			}
		}

		public TemperatureUnit TemperatureUnit
		{
			get
			{
				return ProcessExtras.GetValue(
					MethodBase.GetCurrentMethod(),
					Resources.StdVolumeSettings_TemperatureUnit,
					StdVolumeProcess.ID,
					TemperatureUnit.Celsium);
			}

			set
			{
				ProcessExtras.SetValue(MethodBase.GetCurrentMethod(), value);
				InvokePropertyChanged("TemperatureUnit", ValveTemperatureProperty, "StdTemperature");
			}
		}

		public bool AmbientTemperatureFromDetector
		{
			get
			{
				// GetValue with no default yields false, so manual temperature is used until this
				// is turned on.
				return ProcessExtras.GetValue<bool>(MethodBase.GetCurrentMethod(), Resources.StdVolumeSettings_AmbientTemperatureFromDetector, StdVolumeProcess.ID);
			}
			set
			{
				ProcessExtras.SetValue(MethodBase.GetCurrentMethod(), value);
				InvokePropertyChanged("AmbientTemperatureFromDetector", ValveTemperatureProperty);
				CalcStdVolume();
			}
		}

		public bool Dpc
		{
			get
			{
				return ProcessExtras.GetValue<bool>(MethodBase.GetCurrentMethod(), Resources.StdVolumeSettings_Dpc, StdVolumeProcess.ID);
			}
			set
			{
				ProcessExtras.SetValue(MethodBase.GetCurrentMethod(), value);
				InvokePropertyChanged("Dpc", "Overpressure", "AbsolutePressure");
				CalcStdVolume();
			}
		}

		public bool AmbientPressureFromDetector
		{
			get
			{
				return ProcessExtras.GetValue<bool>(MethodBase.GetCurrentMethod(), Resources.StdVolumeSettings_AmbientPressureFromDetector, StdVolumeProcess.ID);
			}
			set
			{
				ProcessExtras.SetValue(MethodBase.GetCurrentMethod(), value);

				// Three separate calls raise the same events, in the same order, as one call with
				// three names.
				InvokePropertyChanged("AmbientPressureFromDetector");
				InvokePropertyChanged(AtmospherePressureProperty);
				InvokePropertyChanged("AbsolutePressure");

				CalcStdVolume();
			}
		}

		public double AbsolutePressure
		{
			get
			{
				// With atmosphere 100 and overpressure 20 the result is 120, unless Dpc is on and
				// AddDpcPressureToAtmospherePressure is off, which gives 20.
				if (Dpc)
					return (AddDpcPressureToAtmospherePressure ? AtmospherePressure : 0) + Overpressure;

				return AtmospherePressure + Overpressure;
			}
		}

		public double StdPressure
		{
			get
			{
				// Defaults to 101.325 kPa.
				return ProcessExtras.GetValue(MethodBase.GetCurrentMethod(), Resources.StdVolumeSettings_StdPressure, StdVolumeProcess.ID, NormalPressureKpa);
			}

			set
			{
				ProcessExtras.SetValue(MethodBase.GetCurrentMethod(), value);
				InvokePropertyChanged("StdPressure");
				CalcStdVolume();
			}
		}

		public double StdTemperature
		{
			get
			{
				// No default is given, so this reads 0 until set, which is 0 °C.
				return ProcessExtras.GetValue<double>(MethodBase.GetCurrentMethod(), Resources.StdVolumeSettings_StdTemperature, StdVolumeProcess.ID);
			}

			set
			{
				ProcessExtras.SetValue(MethodBase.GetCurrentMethod(), value);
				InvokePropertyChanged("StdTemperature");
				CalcStdVolume();
			}
		}

		public string DpcChannelId
		{
			get
			{
				// Defaults to an empty id and uses a literal display name instead of a resource
				// string.
				return ProcessExtras.GetValue(MethodBase.GetCurrentMethod(), "DpcChannelId", StdVolumeProcess.ID, string.Empty);
			}
			set
			{
				ProcessExtras.SetValue(MethodBase.GetCurrentMethod(), value);
				InvokePropertyChanged("DpcChannelId", "Overpressure", "AbsolutePressure");
				CalcStdVolume();
			}
		}

		public double DpcChannelTime
		{
			get { return ProcessExtras.GetValue(MethodBase.GetCurrentMethod(), "DpcChannelTime", StdVolumeProcess.ID, 0.0); }
			set
			{
				ProcessExtras.SetValue(MethodBase.GetCurrentMethod(), value);
				InvokePropertyChanged("DpcChannelTime", "Overpressure", "AbsolutePressure");
				CalcStdVolume();
			}
		}

		public bool AddDpcPressureToAtmospherePressure
		{
			// Defaults to true, so the DPC reading is added to atmospheric pressure unless this is
			// turned off.
			get { return ProcessExtras.GetValue(MethodBase.GetCurrentMethod(), "AddDpcPressureToAtmospherePressure", StdVolumeProcess.ID, true); }
			set
			{
				ProcessExtras.SetValue(MethodBase.GetCurrentMethod(), value);
				InvokePropertyChanged("AddDpcPressureToAtmospherePressure", "Overpressure", "AbsolutePressure");
				CalcStdVolume();
			}
		}

		public void CalcStdVolume()
		{
			// Every value is held in kPa and °C; conversion to display units happens only in the
			// wrapper.
			StdVolume = Calculation.CalcStdVolume(this);
		}

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Nothing is raised when there are no subscribers; otherwise one event is raised for each
		/// name, in the order given.
		/// </summary>
		public void InvokePropertyChanged(params string[] properties)
		{
			if (PropertyChanged == null)
				return;

			foreach (var property in properties)
				PropertyChanged(this, new PropertyChangedEventArgs(property));
		}

		public StdVolumeSettingsWrapper View
		{
			get
			{
				// The wrapper is created lazily and then reused, so only one subscription to
				// PropertyChanged is made.
				return _view ?? (_view = new StdVolumeSettingsWrapper(this));
			}
		}
	}

	internal static class ExtraHelper
	{
		internal const string Prefix = "StdVol_";

		/// <summary>
		/// The key is "StdVol_" followed by the property name, taken by cutting "get_" or "set_"
		/// from the accessor name.
		/// </summary>
		public static T GetValue<T>(this Extras extras, MethodBase method, string extraName = "", string extraGroup = "", T defaultValue = default(T), bool isUserField = false)
		{
			// A null method returns default(T) without touching the extras.
			if (method == null)
				return default(T);

			// Substring(4) cuts "get_" or "set_"; a method name shorter than four characters would
			// throw here.
			var propertyName = Prefix + method.Name.Substring(4);

			// The probe Extra carries the key together with the display name, group and default
			// that GetExtra applies to the item found.
			var extra = extras.GetExtra(new Extra
			{
				Key = propertyName,
				Group = extraGroup,
				Value = defaultValue,
				Name = extraName
			});

			// The stored object is unboxed directly to T, so a value saved as a different type,
			// such as an int read as double, throws InvalidCastException.
			return (T)extra.Value;
		}

		public static Extra GetExtra(this Extras extras, Extra key)
		{
			var item = extras.Item(key);

			// An empty name or group leaves the item's current one in place.
			if (!string.IsNullOrEmpty(key.Name))
				item.Name = string.Format("{0}", key.Name);

			if (!string.IsNullOrEmpty(key.Group))
				item.Group = key.Group;

			// The default is stored only when the extra has no value, so a saved value always
			// wins.
			if (item.Value == null)
				item.Value = key.Value;

			return item;
		}

		public static void SetValue<T>(this Extras extras, MethodBase method, T value, bool isUserField = false)
		{
			if (method == null)
				return;

			var propertyName = Prefix + method.Name.Substring(4);

			// Only the key is set, so the name and group come from the getter calls, which the
			// constructor makes for every property.
			var extra = new Extra { Key = propertyName };
			var item = extras.Item(extra);

			// The value is stored as the type T given, which later reads must unbox to exactly.
			item.Value = value;
		}
	}

	/// <summary>
	/// Presents pressures and temperatures in the chosen units while the settings stay in kPa and
	/// °C.
	/// </summary>
	public class StdVolumeSettingsWrapper : INotifyPropertyChanged
	{
		private readonly StdVolumeSettings _settings;

		public StdVolumeSettingsWrapper(StdVolumeSettings settings)
		{
			_settings = settings;
			// The wrapper subscribes once, when View first creates it.
			_settings.PropertyChanged += SettingsChanged;
		}

		/// <summary>
		/// The same name is relayed, so the wrapper's property names must match the settings' names
		/// for bindings to refresh, and names the wrapper lacks, such as Volume, are passed on as
		/// well.
		/// </summary>
		private void SettingsChanged(object sender, PropertyChangedEventArgs e)
		{
			InvokePropertyChanged(e.PropertyName);
		}

		public double StdPressure
		{
			get
			{
				return GetPressure(_settings.StdPressure);
			}

			set
			{
				_settings.StdPressure = SetPressure(value);
			}
		}

		public double AbsolutePressure
		{
			get
			{
				return GetPressure(_settings.AbsolutePressure);
			}
		}

		public double AtmospherePressure
		{
			get
			{
				return GetPressure(_settings.AtmospherePressure);
			}

			set
			{
				_settings.AtmospherePressure = SetPressure(value);
			}
		}

		public double Overpressure
		{
			get
			{
				return GetPressure(_settings.Overpressure);
			}

			set
			{
				_settings.Overpressure = SetPressure(value);
			}
		}

		public double StdTemperature
		{
			get
			{
				return GetTemperature(_settings.StdTemperature);
			}

			set
			{
				_settings.StdTemperature = SetTemperature(value);
			}
		}

		public double ValveTemperature
		{
			get
			{
				return GetTemperature(_settings.ValveTemperature);
			}

			set
			{
				_settings.ValveTemperature = SetTemperature(value);
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;

		public void InvokePropertyChanged(string property)
		{
			if (PropertyChanged == null)
				return;

			PropertyChanged(this, new PropertyChangedEventArgs(property));
		}

		protected double GetPressure(double pressure)
		{
			// The unit is read on every call, and the PressureUnit setter raises the pressure
			// names so that views re-read them.
			if (_settings.PressureUnit == PressureUnit.kPa)
				return pressure;

			// kPa to mmHg: 101.325 kPa becomes 760 mmHg, and 50 kPa ≈ 375.0 mmHg.
			return (pressure / StdVolumeSettings.NormalPressureKpa) * StdVolumeSettings.NormalPressureMmhg;
		}

		protected double SetPressure(double pressure)
		{
			// Entering 760 mmHg stores 101.325 kPa.
			if (_settings.PressureUnit == PressureUnit.kPa)
				return pressure;

			// Inverse of GetPressure, turning entered mmHg back into the stored kPa.
			return (pressure / StdVolumeSettings.NormalPressureMmhg) * StdVolumeSettings.NormalPressureKpa;
		}

		protected double GetTemperature(double temperature)
		{
			if (_settings.TemperatureUnit == TemperatureUnit.Celsium)
				return temperature;

			// Kelvin display only offsets by 273.15; a °C to K round trip brings back the same
			// stored value.
			return temperature + StdVolumeSettings.NormalTemperatureK;
		}

		protected double SetTemperature(double temperature)
		{
			if (_settings.TemperatureUnit == TemperatureUnit.Celsium)
				return temperature;

			// Entering 300 K stores 26.85 °C.
			return temperature - StdVolumeSettings.NormalTemperatureK;
		}
	}
}
