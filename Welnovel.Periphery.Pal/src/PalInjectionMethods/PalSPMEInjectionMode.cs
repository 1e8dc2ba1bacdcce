using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Welnovel.Periphery.Pal.PalInjectionMethods
{
    /// <summary>
    /// Инъекция образца по методу SPME
    /// </summary>
    public class PalSPMEInjectionMode : IPalMethod, INotifyPropertyChanged
    {
        /// <summary>
        /// Default value for ScriptName; every new instance starts with this identifier until it is
        /// overwritten.
        /// </summary>
        private const string spme_script_name = "Welnovel_SPME_Script";

        #region Public property

        /// <summary>
        /// Название скрипта
        /// </summary>
        public string ScriptName
        {
            // ScriptName, MethodName and Description raise no PropertyChanged, so bound views do
            // not see changes made to them in code.
            get { return _scriptName; }
            set { _scriptName = value; }
        }

        /// <summary>
        /// Название метода
        /// </summary>
        public string MethodName
        {
            get { return _methodName; }
            set { _methodName = value; }
        }

        /// <summary>
        /// Описание метода
        /// </summary>
        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }

        /// <summary>
        /// Объем образца в мл
        /// </summary>
        public double SampleVolume
        {
            get { return _sampleVolume; }
            set
            {
                _sampleVolume = value;
                OnPropertyChanged(nameof(SampleVolume));
            }
        }

        /// <summary>
        /// Список шприцов
        /// </summary>
        public ObservableCollection<string> Syringes
        {
            // When no list has been assigned, the first read creates an empty collection and
            // stores it, so items added to it are kept.
            get { return _syringes ?? (_syringes = new ObservableCollection<string>()); }
            set
            {
                _syringes = value;
                OnPropertyChanged(nameof(Syringes));
            }
        }

        /// <summary>
        /// Выбранный шприц
        /// </summary>
        public string SelectedSyringe
        {
            get { return _selectedSyringe; }
            set
            {
                _selectedSyringe = value;
                OnPropertyChanged(nameof(SelectedSyringe));
            }
        }


        /// <summary>
        /// Список хроматографов
        /// </summary>
        public ObservableCollection<string> GCList
        {
            // Same rule as Syringes: an unassigned list is created and stored on the first read.
            get { return _gcList ?? (_gcList = new ObservableCollection<string>()); }
            set
            {
                _gcList = value;
                OnPropertyChanged(nameof(GCList));
            }
        }

        /// <summary>
        /// Выбранный хроматограф
        /// </summary>
        public string SelectedGC
        {
            get { return _selectedGC; }
            set
            {
                _selectedGC = value;
                OnPropertyChanged(nameof(SelectedGC));
            }
        }

        /// <summary>
        /// Список агитаторов
        /// </summary>
        public ObservableCollection<string> Agitators
        {
            // Same rule as Syringes: an unassigned list is created and stored on the first read.
            get { return _agitators ?? (_agitators = new ObservableCollection<string>()); }
            set
            {
                _agitators = value;
                OnPropertyChanged(nameof(Agitators));
            }
        }

        /// <summary>
        /// Выбранный агитатор
        /// </summary>
        public string SelectedAgitator
        {
            get { return _selectedAgitator; }
            set
            {
                _selectedAgitator = value;
                OnPropertyChanged(nameof(SelectedAgitator));
            }
        }

        /// <summary>
        /// Cписок инжекторов
        /// </summary>
        public ObservableCollection<string> Injectors
        {
            // Same rule as Syringes: an unassigned list is created and stored on the first read.
            get { return _injectors ?? (_injectors = new ObservableCollection<string>()); }
            set
            {
                _injectors = value;
                OnPropertyChanged(nameof(Injectors));
            }
        }

        /// <summary>
        /// Выбранный инжектор
        /// </summary>
        public string SelectedInjector
        {
            get { return _selectedInjector; }
            set
            {
                _selectedInjector = value;
                OnPropertyChanged(nameof(SelectedInjector));
            }
        }

        public ObservableCollection<string> ConditioningPorts
        {
            // Same rule as Syringes: an unassigned list is created and stored on the first read.
            get { return _conditioningPorts ?? (_conditioningPorts = new ObservableCollection<string>()); }
            set
            {
                _conditioningPorts = value;
                OnPropertyChanged(nameof(ConditioningPorts));
            }
        }

        public string SelectedConditioningPort
        {
            get { return _selectedConditioningPort; }
            set
            {
                _selectedConditioningPort = value;
                OnPropertyChanged(nameof(SelectedConditioningPort));
            }
        }

        public ObservableCollection<string> InternalStdStations
        {
            // Same rule as Syringes: an unassigned list is created and stored on the first read.
            get { return _internalStdStations ?? (_internalStdStations = new ObservableCollection<string>()); }
            set
            {
                _internalStdStations = value;
                OnPropertyChanged(nameof(InternalStdStations));
            }
        }

        public string SelectedInternalStdStation
        {
            get { return _selectedInternalStdStation; }
            set
            {
                _selectedInternalStdStation = value;
                OnPropertyChanged(nameof(SelectedInternalStdStation));
            }
        }

        /// <summary>
        /// Время предварительной обработки в мин
        /// </summary>
        public double PreconditioningTime
        {
            get { return _preconditioningTime; }
            set
            {
                _preconditioningTime = value;
                OnPropertyChanged(nameof(PreconditioningTime));
            }
        }

        /// <summary>
        /// Температура предварительной обработки в °C
        /// </summary>
        public double ConditioningTemperature
        {
            get { return _conditioningTemperature; }
            set
            {
                _conditioningTemperature = value;
                OnPropertyChanged(nameof(ConditioningTemperature));
            }

        }

        /// <summary>
        /// Глубина проникновения ампулы с образцом в мм
        /// </summary>
        public int SampleVialDepth
        {
            // Stored as an int, but GetParametersList sends it with two decimals; the default 40
            // goes out as "40.00 mm".
            get { return _sampleVialDepth; }
            set
            {
                _sampleVialDepth = value;
                OnPropertyChanged(nameof(SampleVialDepth));
            }
        }

        /// <summary>
        /// Скорость проникновения ампулы с образцом в мм/с
        /// </summary>
        public double SampleVialPenetrationSpeed
        {
            get { return _sampleVialPenetrationSpeed; }
            set
            {
                _sampleVialPenetrationSpeed = value;
                OnPropertyChanged(nameof(SampleVialPenetrationSpeed));
            }

        }

        public double SyncBeforeExtractionEndTime
        {
            get { return _syncBeforeExtractionEndTime; }
            set
            {
                _syncBeforeExtractionEndTime = value;
                OnPropertyChanged(nameof(SyncBeforeExtractionEndTime));
            }
        }

        /// <summary>
        /// Время инкубации в мин
        /// </summary>
        public double IncubationTime
        {
            get { return _incubationTime; }
            set
            {
                _incubationTime = value;
                OnPropertyChanged(nameof(IncubationTime));
            }
        }

        /// <summary>
        /// Температура инкубации в °C
        /// </summary>
        public double IncubationTemperature
        {
            get { return _incubationTemperature; }
            set
            {
                _incubationTemperature = value;
                OnPropertyChanged(nameof(IncubationTemperature));
            }
        }

        /// <summary>
        /// Происходит ли агитация
        /// </summary>
        public bool DoAgitation
        {
            get { return _doAgitation; }
            set
            {
                _doAgitation = value;
                OnPropertyChanged(nameof(DoAgitation));
            }
        }

        /// <summary>
        /// Нагревается ли агитатор
        /// </summary>
        public bool HeatAgitator
        {
            get { return _heatAgitator; }
            set
            {
                _heatAgitator = value;
                OnPropertyChanged(nameof(HeatAgitator));
            }
        }

        /// <summary>
        /// Ожидать ли готовности агитатора
        /// </summary>
        public bool WaitForReadinessAgitator
        {
            get { return _waitForReadinessAgitator; }
            set
            {
                _waitForReadinessAgitator = value;
                OnPropertyChanged(nameof(WaitForReadinessAgitator));
            }
        }

        /// <summary>
        /// Время работы агитатора
        /// </summary>
        public double AgitatorOnTime
        {
            get { return _agitatorOnTime; }
            set
            {
                _agitatorOnTime = value;
                OnPropertyChanged(nameof(AgitatorOnTime));
            }
        }

        /// <summary>
        /// Время простоя агитатора
        /// </summary>
        public double AgitatorOffTime
        {
            get { return _agitatorOffTime; }
            set
            {
                _agitatorOffTime = value;
                OnPropertyChanged(nameof(AgitatorOffTime));
            }
        }

        /// <summary>
        /// Позиция внутреннего стандарта
        /// </summary>
        public int InternalStdPosition
        {
            get { return _internalStdPosition; }
            set
            {
                _internalStdPosition = value;
                OnPropertyChanged(nameof(InternalStdPosition));
            }
        }

        /// <summary>
        /// Время адсорбции внутреннего стандарта
        /// </summary>
        public double InternalStdAdsorbTime
        {
            get { return _internalStdAdsorbTime; }
            set
            {
                _internalStdAdsorbTime = value;
                OnPropertyChanged(nameof(InternalStdAdsorbTime));
            }
        }

        /// <summary>
        /// Глубина проникновения внутреннего стандарта
        /// </summary>
        public double InternalStdPenetrationDepth
        {
            get { return _internalStdPenetrationDepth; }
            set
            {
                _internalStdPenetrationDepth = value;
                OnPropertyChanged(nameof(InternalStdPenetrationDepth));
            }
        }

        /// <summary>
        /// Время экстракции образца в мин
        /// </summary>
        public double SampleExtractTime
        {
            get { return _sampleExtractTime; }
            set
            {
                _sampleExtractTime = value;
                OnPropertyChanged(nameof(SampleExtractTime));
            }
        }

        /// <summary>
        /// Глубина проникновения инжектора
        /// </summary>
        public double InjectorPenetrationDepth
        {
            get { return _injectorPenetrationDepth; }
            set
            {
                _injectorPenetrationDepth = value;
                OnPropertyChanged(nameof(InjectorPenetrationDepth));
            }
        }

        /// <summary>
        /// Скорость проникновения инжектора
        /// </summary>
        public double InjectorPenetrationSpeed
        {
            get { return _injectorPenetrationSpeed; }
            set
            {
                _injectorPenetrationSpeed = value;
                OnPropertyChanged(nameof(InjectorPenetrationSpeed));
            }
        }

        /// <summary>
        /// Время десорбции образца в мин
        /// </summary>
        public double SampleDesorbTime
        {
            get { return _sampleDesorbTime; }
            set
            {
                _sampleDesorbTime = value;
                OnPropertyChanged(nameof(SampleDesorbTime));
            }
        }

        /// <summary>
        /// Время постобработки в мин
        /// </summary>
        public double PostConditioningTime
        {
            get { return _postConditioningTime; }
            set
            {
                _postConditioningTime = value;
                OnPropertyChanged(nameof(PostConditioningTime));
            }
        }

        /// <summary>
        /// Сигнал инжекции
        /// </summary>
        public InjectionSignalMode InjectionSignalMode
        {
            // This type resolves to the enum in Welnovel.Periphery.Pal.PalInjectionMethods
            // (BeforeExpose, AfterExpose), not to the one with the same name in the parent
            // namespace, because the nearer namespace wins in C# name lookup.
            get { return _injectionSignalMode; }
            set
            {
                _injectionSignalMode = value;
                OnPropertyChanged(nameof(InjectionSignalMode));
            }
        }

        /// <summary>
        /// Время запуска анализа
        /// </summary>
        public double AnalysisTime
        {
            get { return _analysisTime; }
            set
            {
                _analysisTime = value;
                OnPropertyChanged(nameof(AnalysisTime));
            }
        }

        #endregion

        #region Private fields

        private string _scriptName = spme_script_name;

        private string _methodName;

        private string _description;

        private ObservableCollection<string> _syringes;

        private string _selectedSyringe;

        private ObservableCollection<string> _gcList;

        private string _selectedGC;

        /// <summary>
        /// Fields with no initializer start at 0 or null. Times therefore default to 0 min, the
        /// signal mode to its first member, and every module selection to null.
        /// </summary>
        private double _sampleVolume = 1.0;

        private double _conditioningTemperature = 40.0;

        /// <summary>
        /// Глубина проникновения ампулы с образцом в мм. По умолчанию равна 40 мм.
        /// </summary>
        private int _sampleVialDepth = 40;

        /// <summary>
        /// Cкорость проникновения ампулы с образцом в мм/с. По умолчанию равна 20 мм/с.
        /// </summary>
        private double _sampleVialPenetrationSpeed = 20.0;

        /// <summary>
        /// Температура инкубации в °C, по умолчанию равна 40 °C.
        /// </summary>
        private double _incubationTemperature = 40.0;

        /// <summary>
        /// Включена ли агитация. По умолчанию включено. 
        /// </summary>
        private bool _doAgitation = true;

        /// <summary>
        /// Включён ли нагрев агитатора. По умолчанию включено. 
        /// </summary>
        private bool _heatAgitator = true;

        /// <summary>
        /// Ожидать ли готовности агитатора. По умолчанию включено. 
        /// </summary>
        private bool _waitForReadinessAgitator = true;

        /// <summary>
        /// Время работы агитатора, по умолчанию равно 5 с.
        /// </summary>
        private double _agitatorOnTime = 5;

        /// <summary>
        /// Время простоя агитатора, по умолчанию равно 2 с.
        /// </summary>
        private double _agitatorOffTime = 2;

        /// <summary>
        /// Позиция внутреннего стандарта, по умолчанию равна 1.
        /// </summary>
        private int _internalStdPosition = 1;

        /// <summary>
        /// Глубина проникновения внутреннего стандарта в мм. По умолчанию равна 40 мм.
        /// </summary>
        private double _internalStdPenetrationDepth = 40.0;

        /// <summary>
        /// Глубина проникновения инжектора в мм. По умолчанию равна 45 мм.
        /// </summary>
        private double _injectorPenetrationDepth = 45.0;

        /// <summary>
        /// Cкорость проникновения инжектора в мм/с. По умолчанию равна 50 мм/с.
        /// </summary>
        private double _injectorPenetrationSpeed = 50.0;

        private ObservableCollection<string> _agitators;

        private string _selectedAgitator;

        private ObservableCollection<string> _injectors;

        private string _selectedInjector;

        private ObservableCollection<string> _conditioningPorts;

        private string _selectedConditioningPort;

        private ObservableCollection<string> _internalStdStations;

        private string _selectedInternalStdStation;

        private double _preconditioningTime;

        private double _syncBeforeExtractionEndTime;

        private double _incubationTime;

        private double _internalStdAdsorbTime;

        private double _sampleExtractTime;

        private double _sampleDesorbTime;

        private double _postConditioningTime;

        private InjectionSignalMode _injectionSignalMode;

        private double _analysisTime;

        #endregion

        #region Public methods

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The handler is invoked synchronously on the thread that set the property.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Возвращает список параметров для действующего метода.
        /// </summary>
        /// <param name="moduleReferenceByName">Функция получения Uri модуля по его имени.</param>
        /// <returns>Список параметров метода.</returns>
        public IEnumerable<PalMethodParameter> GetParametersList(Converter<string, string> moduleReferenceByName)
        {
            // Parameters are added in a fixed order and each xKey appears once. Type tells the
            // receiver how to read Value: "Uri", "Quantity" (a number and a unit), "Bool" or
            // "Int".
            var parametersList = new List<PalMethodParameter>();

            // The selected module name is passed as is, null included, and the converter's result
            // becomes the Uri value unchanged. What happens for an unknown or null name depends on
            // the converter.
            var spmeToolUri = moduleReferenceByName(SelectedSyringe);
            parametersList.Add(new PalMethodParameter
            { Type = "Uri", xKey = "spmeTool", Value = spmeToolUri });

            var mode = moduleReferenceByName(SelectedGC);
            parametersList.Add(new PalMethodParameter
            { Type = "Uri", xKey = "gasChromatograph", Value = mode });

            // Quantities are formatted with InvariantCulture, so the decimal separator is always a
            // point even under a Russian UI culture. For example, 2.5 becomes "2.50 min". "0.00"
            // rounds to two places, so 1.234 becomes "1.23 min".
            parametersList.Add(new PalMethodParameter
            { Type = "Quantity", xKey = "preConditioningTime", Value = PreconditioningTime.ToString("0.00", CultureInfo.InvariantCulture) + " min" });

            parametersList.Add(new PalMethodParameter
            { Type = "Quantity", xKey = "conditioningTemperature", Value = ConditioningTemperature.ToString("0.00", CultureInfo.InvariantCulture) + " °C" });

            parametersList.Add(new PalMethodParameter
            { Type = "Quantity", xKey = "syncBeforeExtractionEndTime", Value = SyncBeforeExtractionEndTime.ToString("0.00", CultureInfo.InvariantCulture) + " min" });

            // bool.ToString gives "True" or "False", capitalized.
            parametersList.Add(new PalMethodParameter
            { Type = "Bool", xKey = "doAgitation", Value = DoAgitation.ToString() });

            // The int is formatted with the current culture, unlike the quantities, which use
            // InvariantCulture.
            parametersList.Add(new PalMethodParameter
            { Type = "Int", xKey = "internalStdPosition", Value = InternalStdPosition.ToString() });

            parametersList.Add(new PalMethodParameter
            { Type = "Quantity", xKey = "internalStdAdsorbTime", Value = InternalStdAdsorbTime.ToString("0.00", CultureInfo.InvariantCulture) + " min" });

            parametersList.Add(new PalMethodParameter
            { Type = "Quantity", xKey = "internalStdPenetrationDepth", Value = InternalStdPenetrationDepth.ToString("0.00", CultureInfo.InvariantCulture) + " mm" });

            parametersList.Add(new PalMethodParameter
            { Type = "Quantity", xKey = "sampleExtractTime", Value = SampleExtractTime.ToString("0.00", CultureInfo.InvariantCulture) + " min" });

            parametersList.Add(new PalMethodParameter
            { Type = "Quantity", xKey = "sampleDesorbTime", Value = SampleDesorbTime.ToString("0.00", CultureInfo.InvariantCulture) + " min" });

            parametersList.Add(new PalMethodParameter
            { Type = "Quantity", xKey = "analysisTime", Value = AnalysisTime.ToString("0.00", CultureInfo.InvariantCulture) + " min" });

            // The int depth is formatted as a decimal quantity: 40 becomes "40.00 mm".
            parametersList.Add(new PalMethodParameter
            { Type = "Quantity", xKey = "sampleVialDepth", Value = SampleVialDepth.ToString("0.00", CultureInfo.InvariantCulture) + " mm" });

            parametersList.Add(new PalMethodParameter
            { Type = "Quantity", xKey = "sampleVialPenetrationSpeed", Value = SampleVialPenetrationSpeed.ToString("0.00", CultureInfo.InvariantCulture) + " mm/s" });

            parametersList.Add(new PalMethodParameter
            { Type = "Quantity", xKey = "incubationTime", Value = IncubationTime.ToString("0.00", CultureInfo.InvariantCulture) + " min" });

            parametersList.Add(new PalMethodParameter
            { Type = "Quantity", xKey = "incubationTemperature", Value = IncubationTemperature.ToString("0.00", CultureInfo.InvariantCulture) + " °C" });

            parametersList.Add(new PalMethodParameter
            { Type = "Quantity", xKey = "postConditioningTime", Value = PostConditioningTime.ToString("0.00", CultureInfo.InvariantCulture) + " min" });

            var agitatorUri = moduleReferenceByName(SelectedAgitator);
            parametersList.Add(new PalMethodParameter
            { Type = "Uri", xKey = "agitator", Value = agitatorUri });

            parametersList.Add(new PalMethodParameter
            { Type = "Bool", xKey = "heatAgitator", Value = HeatAgitator.ToString() });

            parametersList.Add(new PalMethodParameter
            { Type = "Bool", xKey = "waitForReadinessAgitator", Value = WaitForReadinessAgitator.ToString() });

            // The unit here is seconds (" s"), while the other times use " min".
            parametersList.Add(new PalMethodParameter
            { Type = "Quantity", xKey = "agitatorOnTime", Value = AgitatorOnTime.ToString("0.00", CultureInfo.InvariantCulture) + " s" });

            parametersList.Add(new PalMethodParameter
            { Type = "Quantity", xKey = "agitatorOffTime", Value = AgitatorOffTime.ToString("0.00", CultureInfo.InvariantCulture) + " s" });

            var injectorUri = moduleReferenceByName(SelectedInjector);
            parametersList.Add(new PalMethodParameter
            { Type = "Uri", xKey = "injector", Value = injectorUri });

            parametersList.Add(new PalMethodParameter
            { Type = "Quantity", xKey = "injectorPenetrationDepth", Value = InjectorPenetrationDepth.ToString("0.00", CultureInfo.InvariantCulture) + " mm" });

            parametersList.Add(new PalMethodParameter
            { Type = "Quantity", xKey = "injectorPenetrationSpeed", Value = InjectorPenetrationSpeed.ToString("0.00", CultureInfo.InvariantCulture) + " mm/s" });

            // The enum is sent as its underlying number: BeforeExpose is "0" and AfterExpose is
            // "1". Reordering the enum members changes the values sent.
            parametersList.Add(new PalMethodParameter
            { Type = "Int", xKey = "injectionSignalMode", Value = ((int)InjectionSignalMode).ToString() });

            var conditioningPortUri = moduleReferenceByName(SelectedConditioningPort);
            parametersList.Add(new PalMethodParameter
            { Type = "Uri", xKey = "conditioningPort", Value = conditioningPortUri });

            var internalStdStationUri = moduleReferenceByName(SelectedInternalStdStation);
            parametersList.Add(new PalMethodParameter
            { Type = "Uri", xKey = "internalStdStation", Value = internalStdStationUri });

            return parametersList;
        }

        /// <summary>
        /// Encoding.UTF8.GetBytes writes no byte-order mark, so the three bytes EF BB BF are put in
        /// front by hand. A null resource string makes GetBytes throw ArgumentNullException.
        /// </summary>
        public byte[] GetScriptBytes() => new byte[] { 0xEF, 0xBB, 0xBF }.Concat(Encoding.UTF8.GetBytes(Properties.Resources.Welnovel_SPME_Injection)).ToArray();

        #endregion

    }
}
