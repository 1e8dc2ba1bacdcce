/*
 * Holds the editable settings of a liquid injection method as properties that raise change
 * notifications, and turns them into a typed, keyed parameter list and a script byte array. Each
 * setter stores its value and then raises PropertyChanged with the property's name, so a bound
 * view can follow edits. GetParametersList reads the current values in one fixed order, formats
 * numbers with the invariant culture and a unit suffix, and asks the caller's converter to turn
 * each selected module name into a reference string. GetScriptBytes does not read any property and
 * returns the embedded script text as UTF-8 with a byte order mark in front. The collection
 * extensions add items to an observable collection and return that same collection, so calls can
 * be chained.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Text;
using Welnovel.Periphery.Pal.Properties;

namespace Welnovel.Periphery.Pal
{
    public static class CollectionExtensions
    {
        /// <summary>
        /// Adds each item of the sequence that the collection does not yet hold, using the element
        /// type's default equality. For example, with collection {a} and items [a, b, b], only one
        /// b is added, because the second b is checked after the first has already been added. Each
        /// check scans the whole collection, so the cost grows with both sizes.
        /// </summary>
        public static ObservableCollection<T> AddRange<T>(this ObservableCollection<T> collection, IEnumerable<T> items)
        {
            // ToList takes a snapshot first, so the collection itself can be passed as items
            // without being changed while it is enumerated; a null items throws here before
            // anything is added.
            items.ToList().ForEach(item =>
            {
                if (!collection.Contains(item))
                    collection.Add(item);
            });
            return collection;
        }

        /// <summary>
        /// Adds the one item without the containment check that the sequence overload makes, so a
        /// duplicate is kept.
        /// </summary>
        public static ObservableCollection<T> AddRange<T>(this ObservableCollection<T> collection, T item)
        {
            collection.Add(item);
            return collection;
        }
    }

    [Serializable]
    public class PalLiquidInjectionMode : INotifyPropertyChanged, IPalMethod
    {
        /// <summary>
        /// Starting value of ScriptName; nothing else in the class reads it.
        /// </summary>
        private const string liquid_script_name = "Welnovel_Liquid_Script";

        #region Properties Getter Setter
        
        #region InjectorRelated
        /// <summary>
        /// Stored and notified like the other settings, but GetParametersList does not emit it.
        /// </summary>
        double _syringeTemp;
        public double SyringeTemp
        {
            get { return _syringeTemp; }
            set
            {
                _syringeTemp = value;
                OnPropertyChanged("SyringeTemp");
            }
        }

        /// <summary>
        /// The list getters below create an empty collection while the field is null and store it,
        /// so items added to it are kept.
        /// </summary>
        private ObservableCollection<string> _injectors;
        /// <summary>
        /// GetParametersList never reads the contents of Injectors, Syringes, GCList or
        /// WashStations; it uses only the selected names held beside them.
        /// </summary>
        public ObservableCollection<string> Injectors
        {
            get
            {
                return _injectors ?? (_injectors = new ObservableCollection<string>());
            }
            set
            {
                _injectors = value;
                OnPropertyChanged("Injectors");
            }
        }

        private String _selectedInjector;
        /// <summary>
        /// Passed through the caller's converter to form the "injector" Uri parameter; while unset
        /// it reaches the converter as null.
        /// </summary>
        public String SelectedInjector
        {
            get
            {
                return _selectedInjector;
            }
            set
            {
                _selectedInjector = value;
                OnPropertyChanged("SelectedInjector");
            }
        }

        private ObservableCollection<string> _syringes;
        public ObservableCollection<string> Syringes
        {
            get
            {
                return _syringes ?? (_syringes = new ObservableCollection<string>());
            }
            set
            {
                _syringes = value;
                OnPropertyChanged("Syringes");
            }
        }

        private String _selectedSyringe;
        /// <summary>
        /// Resolved through the converter into the "syringe" Uri parameter, the first lookup
        /// GetParametersList makes.
        /// </summary>
        public String SelectedSyringe
        {
            get
            {
                return _selectedSyringe;
            }
            set
            {
                _selectedSyringe = value;
                OnPropertyChanged("SelectedSyringe");
            }
        }

        private ObservableCollection<string> _gcList;
        public ObservableCollection<string> GCList
        {
            get
            {
                return _gcList ?? (_gcList = new ObservableCollection<string>());
            }
            set
            {
                _gcList = value;
                OnPropertyChanged("GCList");
            }
        }

        private String _selectedGC;
        /// <summary>
        /// Resolved through the converter into the "gasChromatograph" Uri parameter.
        /// </summary>
        public String SelectedGC
        {
            get
            {
                return _selectedGC;
            }
            set
            {
                _selectedGC = value;
                OnPropertyChanged("SelectedGC");
            }
        }

        private PrepAheadOptions _selectedPrepAheadOption;
        /// <summary>
        /// Emitted under "prepAhead" as the enum's integer value; without an initializer it starts
        /// as the enum's zero value.
        /// </summary>
        public PrepAheadOptions SelectedPrepAheadOption
        {
            get
            {
                return _selectedPrepAheadOption;
            }
            set
            {
                _selectedPrepAheadOption = value;
                OnPropertyChanged("SelectedPrepAheadOption");
            }
        }

        /// <summary>
        /// Emitted in µL with two decimals, so the default 1.0 becomes "1.00 µL".
        /// </summary>
        private double _preWashSolventVolume = 1.0;
        public double PreWashSolventVolume
        {
            get { 
                return _preWashSolventVolume; 
            }
            set
            {
                _preWashSolventVolume = value;
                OnPropertyChanged("PreWashSolventVolume");
            }
        }

        /// <summary>
        /// Emitted as a plain integer string, with no unit.
        /// </summary>
        private int _preWashCycles = 1;
        public int PreWashCycles
        {
            get { return _preWashCycles; }
            set
            {
                _preWashCycles = value;
                OnPropertyChanged("PreWashCycles");
            }
        }

        /// <summary>
        /// Each of the four pre-wash step flags is emitted as its own position number when set and
        /// as "0" when clear, so the defaults give 1, 0, 0, 0. The flags are independent, and
        /// nothing here stops several from being set at once.
        /// </summary>
        private Boolean _preWashSolventPositionStep1 = true;
        public Boolean PreWashSolventPositionStep1
        {
            get { return _preWashSolventPositionStep1; }
            set
            {
                _preWashSolventPositionStep1 = value;
                OnPropertyChanged("PreWashSolventPositionStep1");
            }
        }

        private Boolean _preWashSolventPositionStep2 = false;
        public Boolean PreWashSolventPositionStep2
        {
            get { return _preWashSolventPositionStep2; }
            set
            {
                _preWashSolventPositionStep2 = value;
                OnPropertyChanged("PreWashSolventPositionStep2");
            }
        }

        private Boolean _preWashSolventPositionStep3 = false;
        public Boolean PreWashSolventPositionStep3
        {
            get
            {
                return _preWashSolventPositionStep3;
            }
            set
            {
                _preWashSolventPositionStep3 = value;
                OnPropertyChanged("PreWashSolventPositionStep3");
            }
        }

        private Boolean _preWashSolventPositionStep4 = false;
        public Boolean PreWashSolventPositionStep4
        {
            get
            {
                return _preWashSolventPositionStep4;
            }
            set
            {
                _preWashSolventPositionStep4 = value;
                OnPropertyChanged("PreWashSolventPositionStep4");
            }
        }

        private ObservableCollection<string> _washStations;
        public ObservableCollection<string> WashStations
        {
            get
            {
                return _washStations ?? (_washStations = new ObservableCollection<string>());
            }
            set
            {
                _washStations = value;
                OnPropertyChanged("WashStations");
            }
        }

        private String _selectedPreWashStation;
        /// <summary>
        /// Resolved through the converter into the "preWashStation" Uri parameter.
        /// </summary>
        public String SelectedPreWashStation
        {
            get
            {
                return _selectedPreWashStation;
            }
            set
            {
                _selectedPreWashStation = value;
                OnPropertyChanged("SelectedPreWashStation");
            }
        }

        /// <summary>
        /// Emitted in mm, so the default 10 becomes "10.00 mm"; WashVialDepth is formatted the same
        /// way.
        /// </summary>
        private double _wastePortDepth = 10;
        public double WastePortDepth
        {
            get { return _wastePortDepth; }
            set
            {
                _wastePortDepth = value;
                OnPropertyChanged("WastePortDepth");
            }
        }

        private double _washVialDepth = 40;
        public double WashVialDepth
        {
            get { return _washVialDepth; }
            set
            {
                _washVialDepth = value;
                OnPropertyChanged("WashVialDepth");
            }
        }

        /// <summary>
        /// Emitted in µL/s, so the default 5.0 becomes "5.00 µL/s".
        /// </summary>
        private double _preWashAspirateFlowRate = 5.0;
        public double PreWashAspirateFlowRate
        {
            get { return _preWashAspirateFlowRate; }
            set
            {
                _preWashAspirateFlowRate = value;
                OnPropertyChanged("PreWashAspirateFlowRate");
            }
        }
        #endregion

        #region SampleRelated
        /// <summary>
        /// Held as an int but formatted with two decimals like the double depths, so the default 30
        /// is emitted as "30.00 mm".
        /// </summary>
        private int _sampleVialDepth = 30;
        public int SampleVialDepth
        {
            get { return _sampleVialDepth; }
            set
            {
                _sampleVialDepth = value;
                OnPropertyChanged("SampleVialDepth");
            }
        }

        /// <summary>
        /// Emitted in µL with two decimals under "sampleVolume".
        /// </summary>
        private double _sampleVolume = 1.0;
        public double SampleVolume
        {
            get { return _sampleVolume; }
            set
            {
                _sampleVolume = value;
                OnPropertyChanged("SampleVolume");
            }
        }

        /// <summary>
        /// Emitted under the key "airVolume", not under a key built from the property's name.
        /// </summary>
        private double _airGapVolume = 1.0;
        public double AirGapVolume
        {
            get { return _airGapVolume; }
            set
            {
                _airGapVolume = value;
                OnPropertyChanged("AirGapVolume");
            }
        }

        private int _sampleRinseCycles = 1;
        /// <summary>
        /// Emitted as a plain integer; the rinse volume beside it goes out in µL.
        /// </summary>
        public int SampleRinseCycles
        {
            get { return _sampleRinseCycles; }
            set
            {
                _sampleRinseCycles = value;
                OnPropertyChanged("SampleRinseCycles");
            }
        }

        private double _sampleRinseVolume = 1.0;
        public double SampleRinseVolume
        {
            get { return _sampleRinseVolume; }
            set
            {
                _sampleRinseVolume = value;
                OnPropertyChanged("SampleRinseVolume");
            }
        }

        /// <summary>
        /// Emitted with bool.ToString, so the text is "True" or "False" rather than a number like
        /// the step flags.
        /// </summary>
        private Boolean _bottomSenseSampleVial = false;
        public Boolean BottomSenseSampleVial
        {
            get { return _bottomSenseSampleVial; }
            set
            {
                _bottomSenseSampleVial = value;
                OnPropertyChanged("BottomSenseSampleVial");
            }
        }

        /// <summary>
        /// Emitted in mm, so the default .5 becomes "0.50 mm".
        /// </summary>
        private double _heightFromBottomSampleVial = .5;
        public double HeightFromBottomSampleVial
        {
            get { return _heightFromBottomSampleVial; }
            set
            {
                _heightFromBottomSampleVial = value;
                OnPropertyChanged("HeightFromBottomSampleVial");
            }
        }

        /// <summary>
        /// Emitted in seconds, so the default 2.0 becomes "2.00 s".
        /// </summary>
        private double _samplePostAspirateDelay = 2.0;
        public double SamplePostAspirateDelay
        {
            get { return _samplePostAspirateDelay; }
            set
            {
                _samplePostAspirateDelay = value;
                OnPropertyChanged("SamplePostAspirateDelay");
            }
        }

        /// <summary>
        /// The stroke count goes out as a plain integer, while the stroke volume, flow rate and
        /// delays below go out in µL, µL/s and s.
        /// </summary>
        private int _fillingStrokesCount = 4;
        public int FillingStrokesCount
        {
            get
            {
                return _fillingStrokesCount;
            }
            set
            {
                _fillingStrokesCount = value;
                OnPropertyChanged("FillingStrokesCount");
            }
        }
        private double _fillingStrokesVolume = 3.0;
        public double FillingStrokesVolume
        {
            get
            {
                return _fillingStrokesVolume;
            }
            set
            {
                _fillingStrokesVolume = value;
                OnPropertyChanged("FillingStrokesVolume");
            }
        }

        private double _fillingStrokesAspirateFlowRate = 5.0;
        public double FillingStrokesAspirateFlowRate
        {
            get { return _fillingStrokesAspirateFlowRate; }
            set
            {
                _fillingStrokesAspirateFlowRate = value;
                OnPropertyChanged("FillingStrokesAspirateFlowRate");
            }
        }

        private double _fillingStrokesPostDispenseDelay = 2.0;
        public double FillingStrokesPostDispenseDelay
        {
            get { return _fillingStrokesPostDispenseDelay; }
            set
            {
                _fillingStrokesPostDispenseDelay = value;
                OnPropertyChanged("FillingStrokesPostDispenseDelay");
            }
        }

        /// <summary>
        /// Emitted in seconds, so the default .5 becomes "0.50 s".
        /// </summary>
        private double _delayAfterFillingStrokes = .5;
        public double DelayAfterFillingStrokes
        {
            get { return _delayAfterFillingStrokes; }
            set
            {
                _delayAfterFillingStrokes = value;
                OnPropertyChanged("DelayAfterFillingStrokes");
            }
        }

        private double _sampleAspirateFlowRate = 1.0;
        public double SampleAspirateFlowRate
        {
            get { return _sampleAspirateFlowRate; }
            set
            {
                _sampleAspirateFlowRate = value;
                OnPropertyChanged("SampleAspirateFlowRate");
            }
        }

        /// <summary>
        /// Emitted in mm/s, so the default 50.0 becomes "50.00 mm/s".
        /// </summary>
        private double _sampleVialPenetrationSpeed = 50.0;
        public double SampleVialPenetrationSpeed
        {
            get { return _sampleVialPenetrationSpeed; }
            set
            {
                _sampleVialPenetrationSpeed = value;
                OnPropertyChanged("SampleVialPenetrationSpeed");
            }
        }
        #endregion

        #region Injection
        /// <summary>
        /// Emitted under "injectionMode" as the enum's integer value; without an initializer it
        /// starts as the zero value.
        /// </summary>
        private InjectionSpeedMode _injectionMode;
        public InjectionSpeedMode InjectionMode
        {
            get { return _injectionMode; }
            set
            {
                _injectionMode = value;
                OnPropertyChanged("InjectionMode");
            }
        }

        /// <summary>
        /// Starts as PlungerUp and is emitted under "injectionSignalMode" as the enum's integer
        /// value.
        /// </summary>
        private InjectionPlungerSignalMode _injectionSignalMode = InjectionPlungerSignalMode.PlungerUp;
        public InjectionPlungerSignalMode InjectionSignalMode
        {
            get { return _injectionSignalMode; }
            set
            {
                _injectionSignalMode = value;
                OnPropertyChanged("InjectionSignalMode");
            }
        }

        /// <summary>
        /// Emitted in µL/s, so the default 100.0 becomes "100.00 µL/s".
        /// </summary>
        private double _injectionFlowRate = 100.0;
        public double InjectionFlowRate
        {
            get { return _injectionFlowRate; }
            set
            {
                _injectionFlowRate = value;
                OnPropertyChanged("InjectionFlowRate");
            }
        }

        /// <summary>
        /// Emitted in mm; the penetration speed below goes out in mm/s.
        /// </summary>
        private double _injectorPenetrationDepth = 45.0;
        public double InjectorPenetrationDepth
        {
            get { return _injectorPenetrationDepth; }
            set
            {
                _injectorPenetrationDepth = value;
                OnPropertyChanged("InjectorPenetrationDepth");
            }
        }

        private double _injectorPenetrationSpeed = 100;
        public double InjectorPenetrationSpeed
        {
            get { return _injectorPenetrationSpeed; }
            set
            {
                _injectorPenetrationSpeed = value;
                OnPropertyChanged("InjectorPenetrationSpeed");
            }
        }

        /// <summary>
        /// Has no initializer, so it starts at 0 and is emitted as "0.00 s" until it is set; the
        /// post-injection dwell time behaves the same way.
        /// </summary>
        private double _preInjectionDwellTime;
        public double PreInjectionDwellTime
        {
            get
            {
                return _preInjectionDwellTime;
            }
            set
            {
                _preInjectionDwellTime = value;
                OnPropertyChanged("PreInjectionDwellTime");
            }
        }

        private double _postInjectionDwellTime;
        public double PostInjectionDwellTime
        {
            get
            {
                return _postInjectionDwellTime;
            }
            set
            {
                _postInjectionDwellTime = value;
                OnPropertyChanged("PostInjectionDwellTime");
            }
        }
        #endregion

        #region PostWash
        /// <summary>
        /// Emitted in µL, so the default 3.0 becomes "3.00 µL".
        /// </summary>
        private double _postWashSolventVolume = 3.0;
        public double PostWashSolventVolume
        {
            get { return _postWashSolventVolume; }
            set
            {
                _postWashSolventVolume = value;
                OnPropertyChanged("PostWashSolventVolume");
            }
        }

        private int _postWashCycles = 1;
        public int PostWashCycles
        {
            get { return _postWashCycles; }
            set
            {
                _postWashCycles = value;
                OnPropertyChanged("PostWashCycles");
            }
        }

        /// <summary>
        /// The post-wash step flags follow the same rule as the pre-wash ones: position number when
        /// set, "0" when clear, with defaults 1, 0, 0, 0.
        /// </summary>
        private Boolean _postWashSolventPositionStep1 = true;
        public Boolean PostWashSolventPositionStep1
        {
            get { return _postWashSolventPositionStep1; }
            set
            {
                _postWashSolventPositionStep1 = value;
                OnPropertyChanged("PostWashSolventPositionStep1");
            }
        }

        private Boolean _postWashSolventPositionStep2 = false;
        public Boolean PostWashSolventPositionStep2
        {
            get { return _postWashSolventPositionStep2; }
            set
            {
                _postWashSolventPositionStep2 = value;
                OnPropertyChanged("PostWashSolventPositionStep2");
            }
        }

        private Boolean _postWashSolventPositionStep3 = false;
        public Boolean PostWashSolventPositionStep3
        {
            get
            {
                return _postWashSolventPositionStep3;
            }
            set
            {
                _postWashSolventPositionStep3 = value;
                OnPropertyChanged("PostWashSolventPositionStep3");
            }
        }

        private Boolean _postWashSolventPositionStep4 = false;
        public Boolean PostWashSolventPositionStep4
        {
            get
            {
                return _postWashSolventPositionStep4;
            }
            set
            {
                _postWashSolventPositionStep4 = value;
                OnPropertyChanged("PostWashSolventPositionStep4");
            }
        }

        private string _selectedPostWashStation;
        /// <summary>
        /// Resolved through the converter into the "postWashStation" Uri parameter, the last lookup
        /// GetParametersList makes.
        /// </summary>
        public string SelectedPostWashStation
        {
            get
            {
                return _selectedPostWashStation;
            }
            set
            {
                _selectedPostWashStation = value;
                OnPropertyChanged("SelectedPostWashStation");
            }
        }

        private double _postWashAspirateFlowRate = 5.0;
        public double PostWashAspirateFlowRate
        {
            get { return _postWashAspirateFlowRate; }
            set
            {
                _postWashAspirateFlowRate = value;
                OnPropertyChanged("PostWashAspirateFlowRate");
            }
        }

        #endregion

        #region Misc

        /// <summary>
        /// Starts as the class constant; neither GetParametersList nor GetScriptBytes reads it.
        /// </summary>
        private string _scriptName = liquid_script_name;
        public string ScriptName
        {
            get { return _scriptName; }
            set
            {
                _scriptName = value;
                OnPropertyChanged("ScriptName");
            }
        }

        private String _methodName;
        /// <summary>
        /// Like Description, stored and notified but not emitted as a parameter.
        /// </summary>
        public string MethodName
        {
            get { return _methodName; }
            set
            {
                _methodName = value;
                OnPropertyChanged("MethodName");
            }
        }

        private String _description;
        public string Description
        {
            get { return _description; }
            set
            {
                _description = value;
                OnPropertyChanged("Description");
            }
        }

        #endregion

        #endregion


        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raised on every set, even when the new value equals the old one, so listeners can see
        /// repeated notifications. The names are string literals, so a renamed property needs its
        /// literal changed too, or listeners will receive the old name.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            // Checks for subscribers first, because invoking the event with none attached would
            // dereference null.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Builds 44 parameters in a fixed order: pre-wash, sample handling, injection, then
        /// post-wash. Each one has a type tag ("Int", "Uri", "Quantity" or "Bool"), a key and a
        /// text value. The converter is called five times, once for each selected module name, and
        /// its result is stored unchanged as the Uri value. A null converter throws at the syringe
        /// lookup, so no list is returned.
        /// </summary>
        public IEnumerable<PalMethodParameter> GetParametersList(Converter<string,string> moduleReferenceByName)
        {
            var paras =  new List<PalMethodParameter>();

            // Casting the enum sends its underlying number, not its name; renumbering the enum
            // changes the emitted value.
            int prepAheadValue = (int)this.SelectedPrepAheadOption;
            paras.Add(new PalMethodParameter() { Type = "Int", xKey = "prepAhead", Value = prepAheadValue.ToString() });

            string syringeReference = moduleReferenceByName.Invoke(this.SelectedSyringe);
            paras.Add(new PalMethodParameter { Type = "Uri", xKey = "syringe", Value = syringeReference });

            string preWashStationReference = moduleReferenceByName.Invoke(this.SelectedPreWashStation);
            paras.Add(new PalMethodParameter { Type = "Uri", xKey = "preWashStation", Value = preWashStationReference });


            paras.Add(new PalMethodParameter { Type = "Int", xKey = "preWashCycles", Value = this.PreWashCycles.ToString() });
            // Quantities use the "0.00" format with the invariant culture, so the decimal
            // separator is a dot on any machine culture; 12.5 would become "12.50 µL", with the
            // unit after a space.
            paras.Add(new PalMethodParameter { Type = "Quantity", xKey = "preWashSolventVolume", Value = this.PreWashSolventVolume.ToString("0.00",CultureInfo.InvariantCulture) + " µL" });
            paras.Add(new PalMethodParameter { Type = "Quantity", xKey = "preWashAspirateFlowRate", Value = this.PreWashAspirateFlowRate.ToString("0.00",CultureInfo.InvariantCulture) + " µL/s" });
            // A set flag gives its step number rather than "1", so step 3 being set yields "3".
            paras.Add(new PalMethodParameter { Type = "Int", xKey = "preWashSolventStep1", Value = this.PreWashSolventPositionStep1 ? "1" : "0" });
            paras.Add(new PalMethodParameter { Type = "Int", xKey = "preWashSolventStep2", Value = this.PreWashSolventPositionStep2 ? "2" : "0" });
            paras.Add(new PalMethodParameter { Type = "Int", xKey = "preWashSolventStep3", Value = this.PreWashSolventPositionStep3 ? "3" : "0" });
            paras.Add(new PalMethodParameter { Type = "Int", xKey = "preWashSolventStep4", Value = this.PreWashSolventPositionStep4 ? "4" : "0" });

            paras.Add(new PalMethodParameter { Type = "Quantity", xKey = "wastePortDepth", Value = this.WastePortDepth.ToString("0.00",CultureInfo.InvariantCulture) + " mm" });
            paras.Add(new PalMethodParameter { Type = "Quantity", xKey = "washVialDepth", Value = this.WashVialDepth.ToString("0.00",CultureInfo.InvariantCulture) + " mm" });
            

            // The gas chromatograph lookup sits between the wash depths and the sample settings in
            // the output order.
            string gcReference = moduleReferenceByName.Invoke(this.SelectedGC);
            paras.Add(new PalMethodParameter { Type = "Uri", xKey = "gasChromatograph", Value = gcReference });

            paras.Add(new PalMethodParameter { Type = "Quantity", xKey = "sampleVolume", Value = this.SampleVolume.ToString("0.00",CultureInfo.InvariantCulture) + " µL" });
            paras.Add(new PalMethodParameter { Type = "Quantity", xKey = "sampleVialDepth", Value = this.SampleVialDepth.ToString("0.00",CultureInfo.InvariantCulture) + " mm" });

            
            // Produces "True" or "False" text, unlike the "Int" step flags, which produce numbers.
            paras.Add(new PalMethodParameter { Type = "Bool", xKey = "bottomSenseSampleVial", Value = this.BottomSenseSampleVial.ToString() });
            paras.Add(new PalMethodParameter { Type = "Quantity", xKey = "heightFromBottomSampleVial", Value = this.HeightFromBottomSampleVial.ToString("0.00",CultureInfo.InvariantCulture) + " mm" });
            paras.Add(new PalMethodParameter { Type = "Quantity", xKey = "sampleVialPenetrationSpeed", Value = this.SampleVialPenetrationSpeed.ToString("0.00",CultureInfo.InvariantCulture) + " mm/s" });
            
            paras.Add(new PalMethodParameter { Type = "Int", xKey = "sampleRinseCycles", Value = this.SampleRinseCycles.ToString() });
            paras.Add(new PalMethodParameter { Type = "Quantity", xKey = "sampleRinseVolume", Value = this.SampleRinseVolume.ToString("0.00",CultureInfo.InvariantCulture) + " µL" });


            paras.Add(new PalMethodParameter { Type = "Int", xKey = "fillingStrokesCount", Value = this.FillingStrokesCount.ToString() });
            paras.Add(new PalMethodParameter { Type = "Quantity", xKey = "fillingStrokesVolume", Value = this.FillingStrokesVolume.ToString("0.00",CultureInfo.InvariantCulture) + " µL" });
            paras.Add(new PalMethodParameter { Type = "Quantity", xKey = "fillingStrokesAspirateFlowRate", Value = this.FillingStrokesAspirateFlowRate.ToString("0.00",CultureInfo.InvariantCulture) + " µL/s" });
            paras.Add(new PalMethodParameter { Type = "Quantity", xKey = "fillingStrokesPostDispenseDelay", Value = this.FillingStrokesPostDispenseDelay.ToString("0.00",CultureInfo.InvariantCulture) + " s" });
            paras.Add(new PalMethodParameter { Type = "Quantity", xKey = "delayAfterFillingStrokes", Value = this.DelayAfterFillingStrokes.ToString("0.00",CultureInfo.InvariantCulture) + " s" });

            paras.Add(new PalMethodParameter { Type = "Quantity", xKey = "sampleAspirateFlowRate", Value = this.SampleAspirateFlowRate.ToString("0.00",CultureInfo.InvariantCulture) + " µL/s" });
            paras.Add(new PalMethodParameter { Type = "Quantity", xKey = "samplePostAspirateDelay", Value = this.SamplePostAspirateDelay.ToString("0.00",CultureInfo.InvariantCulture) + " s" });
            paras.Add(new PalMethodParameter { Type = "Quantity", xKey = "airVolume", Value = this.AirGapVolume.ToString("0.00",CultureInfo.InvariantCulture) + " µL" });


            // Sent as the enum's integer value, in the same way as prepAhead.
            int injectionModeValue = (int)this.InjectionMode;
            paras.Add(new PalMethodParameter { Type = "Int", xKey = "injectionMode", Value = injectionModeValue.ToString() });

            string injectorReference = moduleReferenceByName.Invoke(this.SelectedInjector);
            paras.Add(new PalMethodParameter { Type = "Uri", xKey = "injector", Value = injectorReference });

            paras.Add(new PalMethodParameter { Type = "Quantity", xKey = "injectorPenetrationDepth", Value = this.InjectorPenetrationDepth.ToString("0.00",CultureInfo.InvariantCulture) + " mm" });
            paras.Add(new PalMethodParameter { Type = "Quantity", xKey = "injectorPenetrationSpeed", Value = this.InjectorPenetrationSpeed.ToString("0.00",CultureInfo.InvariantCulture) + " mm/s" });
            paras.Add(new PalMethodParameter { Type = "Quantity", xKey = "injectionFlowRate", Value = this.InjectionFlowRate.ToString("0.00",CultureInfo.InvariantCulture) + " µL/s" });
          
            // The signal mode is emitted after the injector movement quantities and before the
            // dwell times.
            int injectionSignalModeValue = (int)this.InjectionSignalMode;
            paras.Add(new PalMethodParameter { Type = "Int", xKey = "injectionSignalMode", Value = injectionSignalModeValue.ToString() });

            paras.Add(new PalMethodParameter { Type = "Quantity", xKey = "preInjectionDwellTime", Value = this.PreInjectionDwellTime.ToString("0.00",CultureInfo.InvariantCulture) + " s" });
            paras.Add(new PalMethodParameter { Type = "Quantity", xKey = "postInjectionDwellTime", Value = this.PostInjectionDwellTime.ToString("0.00",CultureInfo.InvariantCulture) + " s" });

            string postWashStationReference = moduleReferenceByName.Invoke(this.SelectedPostWashStation);
            paras.Add(new PalMethodParameter { Type = "Uri", xKey = "postWashStation", Value = postWashStationReference });


            // The post-wash entries mirror the pre-wash ones, with the same formats and units
            // under "postWash" keys.
            paras.Add(new PalMethodParameter { Type = "Int", xKey = "postWashCycles", Value = this.PostWashCycles.ToString() });
            paras.Add(new PalMethodParameter { Type = "Quantity", xKey = "postWashSolventVolume", Value = this.PostWashSolventVolume.ToString("0.00",CultureInfo.InvariantCulture) + " µL" });
            paras.Add(new PalMethodParameter { Type = "Quantity", xKey = "postWashAspirateFlowRate", Value = this.PostWashAspirateFlowRate.ToString("0.00",CultureInfo.InvariantCulture) + " µL/s" });
            paras.Add(new PalMethodParameter { Type = "Int", xKey = "postWashSolventStep1", Value = this.PostWashSolventPositionStep1 ? "1" : "0" });
            paras.Add(new PalMethodParameter { Type = "Int", xKey = "postWashSolventStep2", Value = this.PostWashSolventPositionStep2 ? "2" : "0" });
            paras.Add(new PalMethodParameter { Type = "Int", xKey = "postWashSolventStep3", Value = this.PostWashSolventPositionStep3 ? "3" : "0" });
            paras.Add(new PalMethodParameter { Type = "Int", xKey = "postWashSolventStep4", Value = this.PostWashSolventPositionStep4 ? "4" : "0" });

            // Returns a new list on each call; later property changes do not alter a list that has
            // already been returned.
            return paras;
        }



        /// <summary>
        /// Reads the embedded script text, encodes it as UTF-8 and prepends the three-byte UTF-8
        /// byte order mark, which Encoding.UTF8.GetBytes does not emit on its own. A two-character
        /// ASCII text therefore yields five bytes. A new array is returned on each call.
        /// </summary>
        public byte[] GetScriptBytes()
        {
            string s = Resources.Welnovel_Liquid_Injection;
            byte[] strBytes = Encoding.UTF8.GetBytes(s);
            return new byte[] { 0xEF, 0xBB, 0xBF }.Concat(strBytes).ToArray();
        }
    }

}
