/*
 * Holds one headspace injection method for the autosampler as bindable, serializable state, and
 * turns it into what the instrument is sent. Each field backs a property whose setter stores the
 * value and raises PropertyChanged. GetParametersList reads the properties section by section and
 * returns 35 typed, keyed entries. The four selected module names are turned into references by a
 * converter that the caller passes in, and a new list is built on every call. GetScriptBytes works
 * on its own: it reads the script text from embedded resources, not from ScriptName, encodes it as
 * UTF-8 and puts a byte order mark in front, so a 100-byte body gives a 103-byte array.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Welnovel.Periphery.Pal.Properties;

namespace Welnovel.Periphery.Pal
{
    /// <summary>
    /// Headspace injection method. The field initializers are its default values, and XmlSerializer
    /// keeps them for any element a loaded file omits. Every setter raises PropertyChanged so bound
    /// views stay in step.
    /// </summary>
    [Serializable]
    public class PalHeadspaceInjectionMode : INotifyPropertyChanged, IPalMethod
    {
        #region Script parameters

        // Analysis parameters
        private ObservableCollection<string> _syringes;
        /// <summary>
        /// Holds a module name and not a reference. It is null until something sets it, and
        /// GetParametersList hands it to the caller's converter exactly as stored, null included.
        /// </summary>
        private string _selectedSyringe;
        /// <summary>
        /// The module lists only offer choices to the view. GetParametersList reads the selected
        /// names and never the lists, so an empty list still yields an entry, built from whatever
        /// the converter returns for a null name.
        /// </summary>
        private ObservableCollection<string> _gcList;
        private string _selectedGC;
        /// <summary>
        /// The default values here match the unit that GetParametersList appends to each one; for
        /// example 3 is sent as "3.00 min" and .5 as "0.50 mL".
        /// </summary>
        private double _analysisTime = 3;
        private double _sampleVolume = .5;
        /// <summary>
        /// This is an int while the other lengths are doubles, but it is still sent as a Quantity
        /// with two decimals: 15 becomes "15.00 mm".
        /// </summary>
        private int _sampleVialDepth = 15;
        /// <summary>
        /// Speeds are sent in mm/s, flow rates in mL/min and the delay in s, so 50, 12 and 1 go out
        /// as "50.00 mm/s", "12.00 mL/min" and "1.00 s".
        /// </summary>
        private double _sampleVialPenetrationSpeed = 50;
        private double _sampleAspirateFlowRate = 12;
        private double _samplePostAspirateDelay = 1;

        // Filling
        private int _fillingStrokesCount;
        /// <summary>
        /// The stroke count above has no initializer, so a new method starts with 0 strokes and
        /// sends "0". The stroke volume of 2 is sent as "2.00 mL".
        /// </summary>
        private double _fillingStrokesVolume = 2;
        private double _fillingStrokesAspirateFlowRate = 12;
        /// <summary>
        /// Sent in seconds: the default of 0.5 becomes "0.50 s".
        /// </summary>
        private double _delayAfterFillingStrokes = 0.5;

        // Incubation
        private bool _enablePreFilling;
        /// <summary>
        /// Neither this field nor the pre-filling flag has an initializer, so a new method sends
        /// "False" and "0.00 min" for them.
        /// </summary>
        private double _syncBeforeIncubationEndTime;
        private double _incubationTime = 6;
        /// <summary>
        /// Incubation time goes out in minutes and temperature in °C: 6 and 80 are sent as "6.00
        /// min" and "80.00 °C".
        /// </summary>
        private double _incubationTemperature = 80;

        // Temperature settings
        private ObservableCollection<string> _agitators;
        private string _selectedAgitator;
        /// <summary>
        /// Every bool setting is written with bool.ToString, which gives "True" or "False" with a
        /// capital first letter and no culture dependence.
        /// </summary>
        private bool _heatAgitator = true;
        private bool _waitForReadinessAgitator = true;

        /// <summary>
        /// The syringe temperature has its own key, separate from incubation temperature: 85 is
        /// sent as "85.00 °C".
        /// </summary>
        private double _syringeTemperature = 85;
        private bool _heatSyringe = true;
        private bool _waitForReadinessSyringe = true;

        // Agitator settings
        private double _agitatorSpeed = 250;
        /// <summary>
        /// Agitator speed is sent in rpm and the on and off times in seconds, so the defaults give
        /// "250.00 rpm", "5.00 s" and "2.00 s".
        /// </summary>
        private double _agitatorOnTime = 5;
        private double _agitatorOffTime = 2;
        private double _preInjectionDwellTime = 0.5;
        private double _postInjectionDwellTime = 0.5;

        // Injection parameters
        private ObservableCollection<string> _injectors;
        private string _selectedInjector;
        /// <summary>
        /// Flow rate goes out in mL/min and both penetration values in millimetres: 10, 45 and 50
        /// are sent as "10.00 mL/min", "45.00 mm" and "50.00 mm/s".
        /// </summary>
        private double _injectionFlowRate = 10;
        private double _injectorPenetrationDepth = 45;
        private double _injectorPenetrationSpeed = 50;
        /// <summary>
        /// Sent as its integer enum value, so renumbering InjectionSignalMode changes what an
        /// existing method means to the instrument.
        /// </summary>
        private InjectionSignalMode _injectionSignalMode = InjectionSignalMode.PlungerUp;
        /// <summary>
        /// This is separate from the injector and sample-vial penetration speeds. All three default
        /// to 50 and are sent in mm/s, but each goes under its own key, so changing one leaves the
        /// others alone.
        /// </summary>
        private double _penetrationSpeed = 50;

        // Purging
        private double _preInjectionPurgeTime = 5;
        /// <summary>
        /// Both purge times are sent in seconds: 5 and 10 become "5.00 s" and "10.00 s".
        /// </summary>
        private double _postInjectionPurgeTime = 10;
        /// <summary>
        /// Not included in GetParametersList, so it is saved in the method file but never sent to
        /// the instrument.
        /// </summary>
        private bool _continiousPurge;

        #endregion Script parameters

        /// <summary>
        /// Set through a constant so a new method always points at the bundled headspace script.
        /// </summary>
        private string _scriptName = headspace_script_name;
        /// <summary>
        /// Method name and description are kept with the method but are not in GetParametersList.
        /// </summary>
        private string _methodName;
        private string _description;

        /// <summary>
        /// When the collection is null, the getter creates an empty one and stores it, so items
        /// added to that result are kept.
        /// </summary>
        public ObservableCollection<string> Syringes { get => _syringes ?? (_syringes = new ObservableCollection<string>()); set { _syringes = value; OnPropertyChanged(nameof(Syringes)); } }
        /// <summary>
        /// The setter takes any string, including one that is not in Syringes. Nothing checks that
        /// the name is in the list, so the converter must cope with unknown names.
        /// </summary>
        public string SelectedSyringe { get => _selectedSyringe; set { _selectedSyringe = value; OnPropertyChanged(nameof(SelectedSyringe)); } }
        public ObservableCollection<string> GCList { get => _gcList ?? (_gcList = new ObservableCollection<string>()); set { _gcList = value; OnPropertyChanged(nameof(GCList)); } }
        public string SelectedGC { get => _selectedGC; set { _selectedGC = value; OnPropertyChanged(nameof(SelectedGC)); } }
        /// <summary>
        /// Numeric setters take any double, negative or NaN included, with no range check. They
        /// raise PropertyChanged even when the new value equals the old one.
        /// </summary>
        public double AnalysisTime { get => _analysisTime; set { _analysisTime = value; OnPropertyChanged(nameof(AnalysisTime)); } }
        public double SampleVolume { get => _sampleVolume; set { _sampleVolume = value; OnPropertyChanged(nameof(SampleVolume)); } }
        /// <summary>
        /// Whole millimetres only. GetParametersList still formats it with two decimals because
        /// int.ToString accepts the same "0.00" pattern.
        /// </summary>
        public int SampleVialDepth { get => _sampleVialDepth; set { _sampleVialDepth = value; OnPropertyChanged(nameof(SampleVialDepth)); } }
        public double SampleVialPenetrationSpeed { get => _sampleVialPenetrationSpeed; set { _sampleVialPenetrationSpeed = value; OnPropertyChanged(nameof(SampleVialPenetrationSpeed)); } }
        public double SampleAspirateFlowRate { get => _sampleAspirateFlowRate; set { _sampleAspirateFlowRate = value; OnPropertyChanged(nameof(SampleAspirateFlowRate)); } }
        public double SamplePostAspirateDelay { get => _samplePostAspirateDelay; set { _samplePostAspirateDelay = value; OnPropertyChanged(nameof(SamplePostAspirateDelay)); } }
        /// <summary>
        /// Any int is accepted here, negative included. GetParametersList writes it as plain digits
        /// with type Int.
        /// </summary>
        public int FillingStrokesCount { get => _fillingStrokesCount; set { _fillingStrokesCount = value; OnPropertyChanged(nameof(FillingStrokesCount)); } }
        public double FillingStrokesVolume { get => _fillingStrokesVolume; set { _fillingStrokesVolume = value; OnPropertyChanged(nameof(FillingStrokesVolume)); } }
        public double FillingStrokesAspirateFlowRate { get => _fillingStrokesAspirateFlowRate; set { _fillingStrokesAspirateFlowRate = value; OnPropertyChanged(nameof(FillingStrokesAspirateFlowRate)); } }
        public double DelayAfterFillingStrokes { get => _delayAfterFillingStrokes; set { _delayAfterFillingStrokes = value; OnPropertyChanged(nameof(DelayAfterFillingStrokes)); } }
        public bool EnablePreFilling { get => _enablePreFilling; set { _enablePreFilling = value; OnPropertyChanged(nameof(EnablePreFilling)); } }
        public double SyncBeforeIncubationEndTime { get => _syncBeforeIncubationEndTime; set { _syncBeforeIncubationEndTime = value; OnPropertyChanged(nameof(SyncBeforeIncubationEndTime)); } }
        public double IncubationTime { get => _incubationTime; set { _incubationTime = value; OnPropertyChanged(nameof(IncubationTime)); } }
        public double IncubationTemperature { get => _incubationTemperature; set { _incubationTemperature = value; OnPropertyChanged(nameof(IncubationTemperature)); } }
        public ObservableCollection<string> Agitators { get => _agitators ?? (_agitators = new ObservableCollection<string>()); set { _agitators = value; OnPropertyChanged(nameof(Agitators)); } }
        public string SelectedAgitator { get => _selectedAgitator; set { _selectedAgitator = value; OnPropertyChanged(nameof(SelectedAgitator)); } }
        public bool HeatAgitator { get => _heatAgitator; set { _heatAgitator = value; OnPropertyChanged(nameof(HeatAgitator)); } }
        public bool WaitForReadinessAgitator { get => _waitForReadinessAgitator; set { _waitForReadinessAgitator = value; OnPropertyChanged(nameof(WaitForReadinessAgitator)); } }
        public double SyringeTemperature { get => _syringeTemperature; set { _syringeTemperature = value; OnPropertyChanged(nameof(SyringeTemperature)); } }
        public bool HeatSyringe { get => _heatSyringe; set { _heatSyringe = value; OnPropertyChanged(nameof(HeatSyringe)); } }
        public bool WaitForReadinessSyringe { get => _waitForReadinessSyringe; set { _waitForReadinessSyringe = value; OnPropertyChanged(nameof(WaitForReadinessSyringe)); } }
        public double AgitatorSpeed { get => _agitatorSpeed; set { _agitatorSpeed = value; OnPropertyChanged(nameof(AgitatorSpeed)); } }
        public double AgitatorOnTime { get => _agitatorOnTime; set { _agitatorOnTime = value; OnPropertyChanged(nameof(AgitatorOnTime)); } }
        public double AgitatorOffTime { get => _agitatorOffTime; set { _agitatorOffTime = value; OnPropertyChanged(nameof(AgitatorOffTime)); } }
        public double PreInjectionDwellTime { get => _preInjectionDwellTime; set { _preInjectionDwellTime = value; OnPropertyChanged(nameof(PreInjectionDwellTime)); } }
        public double PostInjectionDwellTime { get => _postInjectionDwellTime; set { _postInjectionDwellTime = value; OnPropertyChanged(nameof(PostInjectionDwellTime)); } }
        public ObservableCollection<string> Injectors { get => _injectors ?? (_injectors = new ObservableCollection<string>()); set { _injectors = value; OnPropertyChanged(nameof(Injectors)); } }
        public string SelectedInjector { get => _selectedInjector; set { _selectedInjector = value; OnPropertyChanged(nameof(SelectedInjector)); } }
        public double InjectionFlowRate { get => _injectionFlowRate; set { _injectionFlowRate = value; OnPropertyChanged(nameof(InjectionFlowRate)); } }
        public double InjectorPenetrationDepth { get => _injectorPenetrationDepth; set { _injectorPenetrationDepth = value; OnPropertyChanged(nameof(InjectorPenetrationDepth)); } }
        public double InjectorPenetrationSpeed { get => _injectorPenetrationSpeed; set { _injectorPenetrationSpeed = value; OnPropertyChanged(nameof(InjectorPenetrationSpeed)); } }
        /// <summary>
        /// A value cast from an int that names no member is still stored, and it is sent as that
        /// number.
        /// </summary>
        public InjectionSignalMode InjectionSignalMode { get => _injectionSignalMode; set { _injectionSignalMode = value; OnPropertyChanged(nameof(InjectionSignalMode)); } }
        public double PenetrationSpeed { get => _penetrationSpeed; set { _penetrationSpeed = value; OnPropertyChanged(nameof(PenetrationSpeed)); } }
        public double PreInjectionPurgeTime { get => _preInjectionPurgeTime; set { _preInjectionPurgeTime = value; OnPropertyChanged(nameof(PreInjectionPurgeTime)); } }
        public double PostInjectionPurgeTime { get => _postInjectionPurgeTime; set { _postInjectionPurgeTime = value; OnPropertyChanged(nameof(PostInjectionPurgeTime)); } }
        public bool ContiniousPurge { get => _continiousPurge; set { _continiousPurge = value; OnPropertyChanged(nameof(ContiniousPurge)); } }
        /// <summary>
        /// GetScriptBytes reads the embedded resource directly, so changing ScriptName does not
        /// change the bytes it returns.
        /// </summary>
        public string ScriptName { get => _scriptName; set { _scriptName = value; OnPropertyChanged(nameof(ScriptName)); } }
        public string MethodName { get => _methodName; set { _methodName = value; OnPropertyChanged(nameof(MethodName)); } }
        public string Description { get => _description; set { _description = value; OnPropertyChanged(nameof(Description)); } }

        /// <summary>
        /// The initializer of _scriptName can use this name before its declaration because it is a
        /// const.
        /// </summary>
        private const string headspace_script_name = "Welnovel_Headspace_Script";

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The handler is read twice here; this is correct only while subscribers are added and
        /// removed on the UI thread.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            // When nothing has subscribed, a property change does nothing more than store the
            // value.
            if (PropertyChanged != null)
            {
                // The sender is always this instance and the name is the one the setter passed
                // with nameof, so a renamed property keeps its matching event name.
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Builds the list in a fixed order grouped by section. Each module name is turned into a
        /// reference through the converter passed in, and that converter decides what an unselected
        /// (null) name becomes.
        /// </summary>
        public IEnumerable<PalMethodParameter> GetParametersList(Converter<string, string> moduleReferenceByName)
        {
            // Every Quantity is written with "0.00" and the invariant culture, so the decimal mark
            // is always '.', whatever the lab PC's locale. For example 12 gives "12.00 mL/min" and
            // 0.5 gives "0.50 s". Values are rounded to two places, so 0.125 is sent with only two
            // decimals.
            var result = new List<PalMethodParameter>();
            // Analysis parameters
            var syringeRef = moduleReferenceByName(SelectedSyringe);
            // The converter's result is stored unchanged as Value, so a null reference for an
            // unselected syringe becomes an entry with a null Value, still typed Uri.
            result.Add(new PalMethodParameter { Type = "Uri", xKey = "syringe", Value = syringeRef});
            var gcRef = moduleReferenceByName(SelectedGC);
            result.Add(new PalMethodParameter { Type = "Uri", xKey = "gasChromatograph", Value = gcRef });
            // Durations in minutes use the same pattern as the rest, so an analysis time of 2.5 is
            // sent as "2.50 min".
            result.Add(new PalMethodParameter { Type = "Quantity", xKey = "analysisTime", Value = $"{AnalysisTime.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture)} min" });
            result.Add(new PalMethodParameter { Type = "Quantity", xKey = "sampleVolume", Value = $"{SampleVolume.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture)} mL" });
            // The int depth is widened to two decimals: 20 becomes "20.00 mm".
            result.Add(new PalMethodParameter { Type = "Quantity", xKey = "sampleVialDepth", Value = $"{SampleVialDepth.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture)} mm" });
            result.Add(new PalMethodParameter { Type = "Quantity", xKey = "sampleVialPenetrationSpeed", Value = $"{SampleVialPenetrationSpeed.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture)} mm/s" });
            result.Add(new PalMethodParameter { Type = "Quantity", xKey = "sampleAspirateFlowRate", Value = $"{SampleAspirateFlowRate.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture)} mL/min" });
            result.Add(new PalMethodParameter { Type = "Quantity", xKey = "samplePostAspirateDelay", Value = $"{SamplePostAspirateDelay.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture)} s" });
            // Filling
            result.Add(new PalMethodParameter { Type = "Int", xKey = "fillingStrokesCount", Value = $"{FillingStrokesCount}" });
            result.Add(new PalMethodParameter { Type = "Quantity", xKey = "fillingStrokesVolume", Value = $"{FillingStrokesVolume.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture)} mL" });
            result.Add(new PalMethodParameter { Type = "Quantity", xKey = "fillingStrokesAspirateFlowRate", Value = $"{FillingStrokesAspirateFlowRate.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture)} mL/min" });
            result.Add(new PalMethodParameter { Type = "Quantity", xKey = "delayAfterFillingStrokes", Value = $"{DelayAfterFillingStrokes.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture)} s" });
            // Incubation
            result.Add(new PalMethodParameter { Type = "Bool", xKey = "enablePreFilling", Value = EnablePreFilling.ToString() });
            result.Add(new PalMethodParameter { Type = "Quantity", xKey = "syncBeforeIncubationEndTime", Value = $"{SyncBeforeIncubationEndTime.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture)} min" });
            result.Add(new PalMethodParameter { Type = "Quantity", xKey = "incubationTime", Value = $"{IncubationTime.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture)} min" });
            // The degree sign is a non-ASCII character in the unit text, so whatever carries these
            // strings must keep it intact.
            result.Add(new PalMethodParameter { Type = "Quantity", xKey = "incubationTemperature", Value = $"{IncubationTemperature.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture)} °C" });
            // Temperature settings
            var agitatorRef = moduleReferenceByName(SelectedAgitator);
            // The converter runs four times per call, in list order: syringe, gas chromatograph,
            // agitator and injector. If it throws, no list is returned.
            result.Add(new PalMethodParameter { Type = "Uri", xKey = "agitator", Value = agitatorRef });
            result.Add(new PalMethodParameter { Type = "Bool", xKey = "heatAgitator", Value = HeatAgitator.ToString() });
            result.Add(new PalMethodParameter { Type = "Bool", xKey = "waitForReadinessAgitator", Value = WaitForReadinessAgitator.ToString() });
            result.Add(new PalMethodParameter { Type = "Quantity", xKey = "syringeTemperature", Value = $"{SyringeTemperature.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture)} °C" });
            result.Add(new PalMethodParameter { Type = "Bool", xKey = "heatSyringe", Value = HeatSyringe.ToString() });
            result.Add(new PalMethodParameter { Type = "Bool", xKey = "waitForReadinessSyringe", Value = WaitForReadinessSyringe.ToString() });
            // Agitator settings
            result.Add(new PalMethodParameter { Type = "Quantity", xKey = "agitatorSpeed", Value = $"{AgitatorSpeed.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture)} rpm" });
            result.Add(new PalMethodParameter { Type = "Quantity", xKey = "agitatorOnTime", Value = $"{AgitatorOnTime.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture)} s" });
            result.Add(new PalMethodParameter { Type = "Quantity", xKey = "agitatorOffTime", Value = $"{AgitatorOffTime.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture)} s" });
            result.Add(new PalMethodParameter { Type = "Quantity", xKey = "preInjectionDwellTime", Value = $"{PreInjectionDwellTime.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture)} s" });
            result.Add(new PalMethodParameter { Type = "Quantity", xKey = "postInjectionDwellTime", Value = $"{PostInjectionDwellTime.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture)} s" });
            // Injection parameters
            var injectorRef = moduleReferenceByName(SelectedInjector);
            result.Add(new PalMethodParameter { Type = "Uri", xKey = "injector", Value = injectorRef });
            result.Add(new PalMethodParameter { Type = "Quantity", xKey = "injectionFlowRate", Value = $"{InjectionFlowRate.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture)} mL/min" });
            result.Add(new PalMethodParameter { Type = "Quantity", xKey = "injectorPenetrationDepth", Value = $"{InjectorPenetrationDepth.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture)} mm" });
            result.Add(new PalMethodParameter { Type = "Quantity", xKey = "injectorPenetrationSpeed", Value = $"{InjectorPenetrationSpeed.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture)} mm/s" });
            // The enum goes out as its underlying number, so PlungerUp is sent as whatever integer
            // that member holds.
            result.Add(new PalMethodParameter { Type = "Int", xKey = "injectionSignalMode", Value = $"{(int)InjectionSignalMode}" });
            // The general penetration speed follows the injector values and goes out in mm/s like
            // them.
            result.Add(new PalMethodParameter { Type = "Quantity", xKey = "penetrationSpeed", Value = $"{PenetrationSpeed.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture)} mm/s" });
            // Purging
            result.Add(new PalMethodParameter { Type = "Quantity", xKey = "preInjectionPurgeTime", Value = $"{PreInjectionPurgeTime.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture)} s" });
            // The post-injection purge is the last entry, and the continuous-purge flag is not
            // followed by any entry.
            result.Add(new PalMethodParameter { Type = "Quantity", xKey = "postInjectionPurgeTime", Value = $"{PostInjectionPurgeTime.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture)} s" });

            // Each call returns a new list of exactly 35 entries in this order, so changing it
            // does not affect this method or any earlier result.
            return result;
        }

        /// <summary>
        /// Returns the bundled script encoded as UTF-8 with a three-byte byte order mark in front.
        /// </summary>
        public byte[] GetScriptBytes()
        {
            // add utf-8 BOM for compatibility with autosampler software
            var preamble = Encoding.UTF8.GetBytes(Resources.Welnovel_Headspace_Injection);
            // EF BB BF is the UTF-8 byte order mark. If the resource string already starts with
            // U+FEFF, the mark ends up in the output twice.
            return new byte[] {0xEF, 0xBB, 0xBF}.Concat(preamble).ToArray();
        }
    }
}
