/*
 * Exposes the checkup settings of one chromatogram as bindable properties whose values live in two
 * Extras collections: device and mode settings in ProcessExtras, per-chromatogram values in
 * ChromatogramExtras, each keyed by the property's own name through CheckupExtraHelper. The
 * constructor reads every property once, so names, groups and defaults are written into the
 * extras, then makes sure the chromatogram's own file is in the calculation list. GasFlow,
 * Temperature and Pressure switch between detector data and stored or manual values, and the View
 * properties convert pressure for display. Many setters also raise PropertyChanged for the
 * properties computed from the changed value.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using Welnovel.Chromatogram.Checkup.Process.Helpers;
using Welnovel.Chromatogram.Checkup.Process.Properties;
using Welnovel.Chromatogram.Model;

using Welnovel.Reference.Helpers;


namespace Welnovel.Chromatogram.Checkup.Process
{
    public class CheckupSettings : SettingsBase, ICheckupSettings
    {
        public const string Group = "Checkup";
        const string CheckupPrefix = "Checkup";
        const string ChromatogramGroup = "CheckupRennodex.Chromatogram.Checkup.Process";

        public override event PropertyChangedEventHandler PropertyChanged;
        #region Поля класса

        private NoiseSettings _noiseSettings;
        private readonly RegimeParser _regimeParser;

        #endregion

        /// <summary>
        /// Separator that joins file names into the single string held by ChromatogramsForCalc; for
        /// example the names a and b are stored as a, NUL, b.
        /// </summary>
        public const char ChromatogramsSplitter = (char)0;

        public static bool IsFieldUsing(string key)
        {
            return false;
        }

        public CheckupSettings(Extras processExtras, Model.Chromatogram chromatogram)
            : base(processExtras, chromatogram)
        {
            // Must be created before Init, because Init reads GasFlow, whose getter calls
            // _regimeParser while GasFlowFromDetector is true, which is its default.
            _regimeParser = new RegimeParser(chromatogram);

            // init all extras
            Init();

            // The current chromatogram's file is appended only when missing, so building settings
            // again for the same chromatogram adds no duplicate, and the existing entries keep
            // their order.
            var cur = chromatogram.GetChromatogramFileName();
            var all = GetChromatogramsForCalc().ToList();
            if (!all.Contains(cur))
            {
                all.Add(cur);
                SetChromatogramsForCalc(all);
            }
        }

        public IEnumerable<string> GetChromatogramsForCalc()
        {
            // Empty entries are dropped, so an empty stored string gives an empty sequence.
            return ChromatogramsForCalc.Split(new[] { ChromatogramsSplitter }, StringSplitOptions.RemoveEmptyEntries);
        }

        public void SetChromatogramsForCalc(IEnumerable<string> chromatograms)
        {
            // Null clears the list. Otherwise the names are joined as given, so duplicates are
            // kept, and empty names vanish on the next GetChromatogramsForCalc.
            if (chromatograms == null)
            {
                ChromatogramsForCalc = string.Empty;
                return;
            }
            ChromatogramsForCalc = string.Join(ChromatogramsSplitter.ToString(), chromatograms);
        }

        #region Справка о приборе

        /// <summary>
		/// Тип прибора
		/// </summary>
		public string InstrumentType
        {
            get
            {
                // Instrument type and document are read from and written to NoiseSettings, not to
                // the checkup extras.
                return NoiseSettings.InstrumentType;
            }
            set
            {
                NoiseSettings.InstrumentType = value;
                PropertyChanged.Raise(this, nameof(InstrumentType));
            }
        }

		/// <summary>
		/// Программный документ
		/// </summary>
		public string Document
        {
            get
            {
                return NoiseSettings.Document;
            }
            set
            {
                NoiseSettings.Document = value;
            }
        }

        /// <summary>
        /// Загружать ли последнюю по времени нулевую линию
        /// "Загружать последнюю по времени нулевую линию"
        /// </summary>
        public bool LoadLastBaseline
        {
            get
            {
                // Read-only here; the entry sits in ProcessExtras under Checkup_LoadLastBaseline
                // with default false.
                return ProcessExtras.GetValue(MethodBase.GetCurrentMethod(), @"Загружать последнюю по времени нулевую линию", CheckupPrefix, false);
            }
        }

        /// <summary>
        /// Хроматограммы для расчёта поверки
        /// "Хроматограммы для расчёта поверки"
        /// </summary>
        public string ChromatogramsForCalc
        {
            get
            {
                // Raw NUL-separated list; GetChromatogramsForCalc and SetChromatogramsForCalc work
                // with the individual names.
                return ChromatogramExtras.GetValue(MethodBase.GetCurrentMethod(), @"Хроматограммы для расчёта поверки", CheckupPrefix, string.Empty);
            }
            set
            {
                ChromatogramExtras.SetValue(MethodBase.GetCurrentMethod(), value);
                PropertyChanged.Raise(this, nameof(ChromatogramsForCalc));
            }
        }

        public string ChromatogramsForSignalChangeCalc
        {
            get
            {
                // Kept as one raw string under its own key; the empty display name leaves the
                // entry's Name unchanged in GetExtra.
                return ChromatogramExtras.GetValue(MethodBase.GetCurrentMethod(), @"", CheckupPrefix, string.Empty);
            }
            set
            {
                ChromatogramExtras.SetValue(MethodBase.GetCurrentMethod(), value);
                PropertyChanged.Raise(this, nameof(ChromatogramsForSignalChangeCalc));
            }
        }

        /// <summary>
		/// Модуль
		/// </summary>
		public ModuleType ModuleType
        {
            get
            {
                // Reads as ModuleType.Dtp when nothing is stored.
                return (ModuleType)ProcessExtras.GetValue(MethodBase.GetCurrentMethod(), Resources.CheckupSettings_ModuleType, CheckupPrefix, ModuleType.Dtp);
            }
            set
            {
                ProcessExtras.SetValue(MethodBase.GetCurrentMethod(), value);
            }
        }

        /// <summary>
		/// Номер хромотографа
		/// </summary>
		public uint ChromatographNumber
        {
            get
            {
                // The 0u literal makes T uint, matching the property type and the stored value.
                return ProcessExtras.GetValue(MethodBase.GetCurrentMethod(), Resources.CheckupSettings_ChromatographNumber, CheckupPrefix, 0u);
            }
            set
            {
                ProcessExtras.SetValue(MethodBase.GetCurrentMethod(), value);
                PropertyChanged.Raise(this, nameof(ChromatographNumber));
            }
        }

        public string ChromatographSerialNumber
        {
            get
            {
                // The default is the current ChromatographNumber as text, e.g. number 12 gives
                // "12". Because GetExtra keeps any value already present, a later change of
                // ChromatographNumber does not alter a serial number already in the entry.
                return ProcessExtras.GetValue(MethodBase.GetCurrentMethod(), Resources.CheckupSettings_ChromatographNumber, CheckupPrefix, ChromatographNumber.ToString());
            }
            set
            {
                ProcessExtras.SetValue(MethodBase.GetCurrentMethod(), value);
                PropertyChanged.Raise(this, nameof(ChromatographSerialNumber));
            }
        }

        /// <summary>
		/// Номер модуля
		/// </summary>
		public uint ModuleNumber
        {
            get
            {
                return ProcessExtras.GetValue(MethodBase.GetCurrentMethod(), Resources.CheckupSettings_ModuleNumbe, CheckupPrefix, 0u);
            }
            set
            {
                ProcessExtras.SetValue(MethodBase.GetCurrentMethod(), value);
                PropertyChanged.Raise(this, nameof(ModuleNumber));
            }
        }

        public bool IsModule
        {
            get
            {
                return ProcessExtras.GetValue(MethodBase.GetCurrentMethod(), Resources.CheckupSettings_IsModule, CheckupPrefix, false);
            }
            set
            {
                ProcessExtras.SetValue(MethodBase.GetCurrentMethod(), value);
                PropertyChanged.Raise(this, nameof(IsModule));
            }
        }

        public bool CalcAnalysisSensivity
        {
            get
            {
                return ProcessExtras.GetValue(MethodBase.GetCurrentMethod(), Resources.CheckupSettings_CalcAnalysisSensivity, CheckupPrefix, false);
            }
            set
            {
                ProcessExtras.SetValue(MethodBase.GetCurrentMethod(), value);
                PropertyChanged.Raise(this, nameof(CalcAnalysisSensivity));
            }
        }

        public bool CalcSignalChange
        {
            get
            {
                // The empty display name means GetExtra leaves whatever Name the entry already
                // has.
                return ProcessExtras.GetValue(MethodBase.GetCurrentMethod(), @"", CheckupPrefix, false);
            }
            set
            {
                ProcessExtras.SetValue(MethodBase.GetCurrentMethod(), value);
                PropertyChanged.Raise(this, nameof(CalcSignalChange));
            }
        }

        /// <summary>
		/// Единица измерения концентрации
		/// </summary>
		public ConcentrationUnits ConcentrationUnit
        {
            get
            {
                return (ConcentrationUnits)ProcessExtras.GetValue(MethodBase.GetCurrentMethod(), Resources.CheckupSettings_ConcentrationUnit, CheckupPrefix, ConcentrationUnits.ob);
            }
            set
            {
                ProcessExtras.SetValue(MethodBase.GetCurrentMethod(), value);
                PropertyChanged.Raise(this, nameof(ConcentrationUnit));
            }
        }

        /// <summary>
        /// имя эталонной смеси
        /// </summary>
		public string ReferenceName
        {
            get
            {
                // The default comes from Resources.Reference_EmbeddedReferenceNames.
                return ProcessExtras.GetValue(MethodBase.GetCurrentMethod(), Resources.CheckupSettings_ReferenceName,
                    CheckupPrefix, Resources.Reference_EmbeddedReferenceNames);
            }
            set
            {
                ProcessExtras.SetValue(MethodBase.GetCurrentMethod(), value);
                PropertyChanged.Raise(this, nameof(ReferenceName));
            }
        }

        public bool GasFlowFromDetector
        {
            get
            {
                return ProcessExtras.GetValue(MethodBase.GetCurrentMethod(), Resources.CheckupSettings_GasFlowFromDetector, CheckupPrefix, true);
            }
            set
            {
                ProcessExtras.SetValue(MethodBase.GetCurrentMethod(), value);
                // GasFlow reads this flag to choose its source, so its listeners are notified too.
                PropertyChanged.Raise(this, nameof(GasFlowFromDetector));
                PropertyChanged.Raise(this, nameof(GasFlow));
            }
        }

        /// <summary>
        /// "Атмосферное давление считывать с детектора?"
        /// </summary>
        public bool AmbientPressureFromDetector
        {
            get { return ProcessExtras.GetValue(MethodBase.GetCurrentMethod(), Resources.CheckupSettings_AmbientPressureFromDetector, CheckupPrefix, true); }
            set
            {
                ProcessExtras.SetValue(MethodBase.GetCurrentMethod(), value);
                // Pressure and PressureView pick their source from this flag, so both are
                // announced again.
                PropertyChanged.Raise(this, nameof(AmbientPressureFromDetector), nameof(Pressure), nameof(PressureView));
            }
        }

        /// <summary>
        /// "Температуру окружающей среды считывать с датчика?"
        /// </summary>
        public bool AmbientTemperatureFromDetector
        {
            get { return ProcessExtras.GetValue(MethodBase.GetCurrentMethod(), Resources.CheckupSettings_AmbientTemperatureFromDetector, CheckupPrefix, false); }
            set
            {
                ProcessExtras.SetValue(MethodBase.GetCurrentMethod(), value);
                PropertyChanged.Raise(this, nameof(AmbientTemperatureFromDetector), nameof(Temperature));
            }
        }

        /// <summary>
        /// , "Индекс детектора по порядку: ПИД(1) ДТП(2)"
        /// </summary>
        public int DpcIndex
        {
            // Index into the regime parser's entries used by GasFlow; the default 0 selects the
            // first entry.
            get { return ProcessExtras.GetValue(MethodBase.GetCurrentMethod(), Resources.CheckupSettings_DpcIndex, CheckupPrefix, 0); }
            set
            {
                ProcessExtras.SetValue(MethodBase.GetCurrentMethod(), value);
                PropertyChanged.Raise(this, nameof(DpcIndex));
                PropertyChanged.Raise(this, nameof(GasFlow));
            }
        }

        public CalcLimitsMode CalcLimitsMode
        {
            get
            {
                return (CalcLimitsMode)ProcessExtras.GetValue(MethodBase.GetCurrentMethod(), Resources.CheckupSettings_CalcLimitsMode, CheckupPrefix, CalcLimitsMode.NotCalc);
            }
            set
            {
                ProcessExtras.SetValue(MethodBase.GetCurrentMethod(), value);

                // Each mode sets the concentration unit it calculates in, and the
                // ConcentrationUnit setter raises its own change. NotCalc keeps the current unit,
                // and any value outside the four named modes throws ArgumentOutOfRangeException.
                switch (value)
                {
                    case CalcLimitsMode.Standard:
                        ConcentrationUnit = ConcentrationUnits.mgml;
                        break;
                    case CalcLimitsMode.VolumePercents:
                        ConcentrationUnit = ConcentrationUnits.ob;
                        break;
                    case CalcLimitsMode.Hplc:
                        ConcentrationUnit = ConcentrationUnits.mgml;
                        break;
                    case CalcLimitsMode.NotCalc:
                        break;
                    default:
                        throw new ArgumentOutOfRangeException("value");
                }
                // CalcLimits is derived from the mode, so it is announced together with it.
                PropertyChanged.Raise(this, nameof(CalcLimitsMode), nameof(CalcLimits));
            }
        }

      
        public bool CalcAnormals
        {
            get
            {
                return ProcessExtras.GetValue(MethodBase.GetCurrentMethod(), @"Считать анормальные?", CheckupPrefix, false);
            }
            set
            {
                ProcessExtras.SetValue(MethodBase.GetCurrentMethod(), value);
            }
        }

        #endregion

        #region Хроматографические настройки расчета

        /// <summary>
		/// Коэффициент деления, "Деление"
		/// </summary>
		public double Division
        {
            get { return ChromatogramExtras.GetValue(MethodBase.GetCurrentMethod(), Resources.CheckupSettings_Division, ChromatogramGroup, 0.0); }
            set
            {
                // Negative division factors are stored as 0, e.g. -3 becomes 0.
                if (value < 0)
                {
                    value = 0;
                }

                ChromatogramExtras.SetValue(MethodBase.GetCurrentMethod(), value);
                PropertyChanged.Raise(this, nameof(Division));
            }
        }

        /// <summary>
        /// "Базовая линия для детектирования"- имя проекта, в котором хроматограмма открыта
        /// </summary>
		public String BaseLineChromatogram
        {
            get { return ChromatogramExtras.GetValue(MethodBase.GetCurrentMethod(), Resources.CheckupSettings_BaseLineChromatogram, CheckupPrefix, string.Empty); }
            set
            {
                ChromatogramExtras.SetValue(MethodBase.GetCurrentMethod(), value);
                PropertyChanged.Raise(this, nameof(BaseLineChromatogram));
            }
        }

        /// <summary>
        /// Коэффициент, на который поделены высоты пиков в списке.
        /// </summary>
        public double DivisionCoefficient
        {
            get { return ChromatogramExtras.GetValue(MethodBase.GetCurrentMethod(), Resources.CheckupSettings_DivisionCoefficient, ChromatogramGroup, 1.0); }
            set
            {
                // Zero or negative coefficients become 1, e.g. 0 or -2 is stored as 1, so a value
                // set through this property is always positive.
                if (value <= 0)
                {
                    value = 1;
                }
                ChromatogramExtras.SetValue(MethodBase.GetCurrentMethod(), value);
                PropertyChanged.Raise(this, nameof(DivisionCoefficient));
            }
        }

        /// <summary>
        /// расход газа газовоздушной горелки,мл\мин
        /// </summary>
        public double GasFlow
        {
            get
            {
                // With detector data the result is the Pressure of the parser entry at DpcIndex.
                // With two entries, DpcIndex 1 gives the second entry's value, while DpcIndex 2 or
                // -1 gives NaN.
                if (GasFlowFromDetector)
                {
                    var gases = _regimeParser.ToArray();
                    if (DpcIndex < 0)
                        return double.NaN;
                    return gases.Length > DpcIndex ? gases[DpcIndex].Pressure : double.NaN;
                }
                // The stored value defaults to 30. The setter always writes it, but it is returned
                // only while GasFlowFromDetector is false.
                return this.ChromatogramExtras.GetValue(MethodBase.GetCurrentMethod(), Resources.CheckupSettings_GasFlow, ChromatogramGroup, 30.0);
            }
            set
            {
                ChromatogramExtras.SetValue(MethodBase.GetCurrentMethod(), value);
                PropertyChanged.Raise(this, nameof(GasFlow));
            }
        }

        /// <summary>
        /// температура помещения,С
        /// </summary>
        public double Temperature
        {
            get
            {
                // The setter stores a manual temperature on the chromatogram's user info. While
                // AmbientTemperatureFromDetector is true, the getter keeps returning the detector
                // reading.
                return AmbientTemperatureFromDetector
                    ? Chromatogram.AmbientTemperature
                    : Chromatogram.UserInfo.ManualAmbientTemperature;
            }
            set
            {
                Chromatogram.UserInfo.ManualAmbientTemperature = value;
                PropertyChanged.Raise(this, nameof(Temperature));
            }
        }

        /// <summary>
        /// атмосферное давление, mm Hg
        /// </summary>
        public double Pressure
        {
            get
            {
                // Same switch as Temperature: a value set here is returned only while
                // AmbientPressureFromDetector is false.
                return AmbientPressureFromDetector
                    ? Chromatogram.AmbientPressure
                    : Chromatogram.UserInfo.ManualAmbientPressure;
            }
            set
            {
                Chromatogram.UserInfo.ManualAmbientPressure = value;
                PropertyChanged.Raise(this, nameof(Pressure), nameof(PressureView));
            }
        }

        public double PressureView
        {
            // Treats Pressure as kPa: in KPa units the value passes through unchanged, otherwise
            // it is shown as mm Hg, and the setter converts an entered mm Hg value back to kPa
            // before storing it through Pressure.
            get { return PressureUnits == PressureUnits.KPa ? Pressure : UnitsConverter.ToMmHgSt(Pressure); }
            set { Pressure = PressureUnits == PressureUnits.KPa ? value : UnitsConverter.TokPa(value); }
        }

        /// <summary>
		/// Капиллярная колонка
		/// </summary>
		public bool IsColumnCapillary
        {
            // No name, group or default is given, so an unset value reads as false.
            get { return ChromatogramExtras.GetValue<bool>(MethodBase.GetCurrentMethod()); }
            set
            {
                ChromatogramExtras.SetValue(MethodBase.GetCurrentMethod(), value);
                PropertyChanged.Raise(this, nameof(IsColumnCapillary));
            }
        }

        /// <summary>
		/// Индикатор ввода с автомата (или с сиринги)
		/// "Ввод пробы автоматом"
		/// </summary>
		public bool IsInjectedWithAutosampler
        {
            // True for every injection type except Manual; the InjectionType setter raises its
            // change.
            get { return InjectionType != InjectionType.Manual; }
        }

        /// <summary>
        /// Тип дозатора.
        /// </summary>
        public InjectionType InjectionType
        {
            // Stored as an int and read back with GetValue<int>, so the stored type matches the
            // unboxing cast; an unset entry reads as 0 cast to InjectionType.
            get { return (InjectionType)ChromatogramExtras.GetValue<int>(MethodBase.GetCurrentMethod(), @""); }
            set
            {
                ChromatogramExtras.SetValue(MethodBase.GetCurrentMethod(), (int)value);
                PropertyChanged.Raise(this, InjectionTypePropertyName, nameof(IsInjectedWithAutosampler));
            }
        }

        /// <summary>
        /// Same text as nameof(InjectionType), used when raising that property's change.
        /// </summary>
        public const string InjectionTypePropertyName = "InjectionType";

        /// <summary>
		/// Объем вводимой пробы
		/// </summary>
		public double Volume
        {
            get
            {
                return ChromatogramExtras.GetValue(MethodBase.GetCurrentMethod(), Resources.CheckupSettings_Volume, ChromatogramGroup, 1.0);
            }
            set
            {
                ChromatogramExtras.SetValue(MethodBase.GetCurrentMethod(), value);
                PropertyChanged.Raise(this, nameof(Volume));
            }
        }

        public double FlowSpeed
        {
            get { return ChromatogramExtras.GetValue(MethodBase.GetCurrentMethod(), Resources.CheckupSettings_FlowSpeed, ChromatogramGroup, 1.0); }
            set { ChromatogramExtras.SetValue(MethodBase.GetCurrentMethod(), value); }
        }
        #endregion

        /// <summary>
		/// расчитываются ли пиковые характеристики поверки
		/// </summary>
		public bool CalcLimits
        {
            get
            {
                // True for every mode except NotCalc.
                return CalcLimitsMode != CalcLimitsMode.NotCalc;
            }
        }

        #region Данные для сертификата

        /// <summary>
        /// год выпуска
        /// </summary>
        public Int32 YearOfIssue
        {
            // Default is the current year at the first read; after that, GetExtra keeps the stored
            // year.
            get { return ChromatogramExtras.GetValue(MethodBase.GetCurrentMethod(), @"", ChromatogramGroup, DateTime.Now.Year); }
            set { ChromatogramExtras.SetValue(MethodBase.GetCurrentMethod(), value); }
        }

        public string InstrumentOwner
        {
            get { return ChromatogramExtras.GetValue(MethodBase.GetCurrentMethod(), @"", ChromatogramGroup, string.Empty); }
            set { ChromatogramExtras.SetValue(MethodBase.GetCurrentMethod(), value); }
        }

        /// <summary>
        /// Температура окр. среды, С
        /// </summary>
        public double AmbientTemperature
        {
            // Certificate value stored in ChromatogramExtras, separate from Temperature and from
            // AmbientTemperatureFromDetector; defaults to 21.
            get { return ChromatogramExtras.GetValue(MethodBase.GetCurrentMethod(), @"", ChromatogramGroup, 21.0); }
            set { ChromatogramExtras.SetValue(MethodBase.GetCurrentMethod(), value); }
        }

        /// <summary>
        /// Относительная влажность, %
        /// </summary>
        public double RelativeHumidity
        {
            get { return ChromatogramExtras.GetValue(MethodBase.GetCurrentMethod(), @"", ChromatogramGroup, 55.0); }
            set { ChromatogramExtras.SetValue(MethodBase.GetCurrentMethod(), value); }
        }

        /// <summary>
        /// Напряжение питающей сети, В
        /// </summary>
        public double SupplyVoltage
        {
            get { return ChromatogramExtras.GetValue(MethodBase.GetCurrentMethod(), @"", ChromatogramGroup, 220.0); }
            set { ChromatogramExtras.SetValue(MethodBase.GetCurrentMethod(), value); }
        }

        ///<summary>
        /// Атмосферное давление.
        ///</summary>
        public double AmbientPressure
        {
            // Certificate pressure, separate from Pressure; it defaults to the chromatogram's own
            // AmbientPressure until a value is stored.
            get { return ChromatogramExtras.GetValue(MethodBase.GetCurrentMethod(), @"", ChromatogramGroup, Chromatogram.AmbientPressure); }
            set
            {
                ChromatogramExtras.SetValue(MethodBase.GetCurrentMethod(), value);
                PropertyChanged.Raise(this, nameof(AmbientPressure));
            }
        }

        public double AmbientPressureView
        {
            // Same unit conversion as PressureView, applied to the certificate AmbientPressure.
            get { return PressureUnits == PressureUnits.KPa ? AmbientPressure : UnitsConverter.ToMmHgSt(AmbientPressure); }
            set
            {
                AmbientPressure = PressureUnits == PressureUnits.KPa ? value : UnitsConverter.TokPa(value);
                PropertyChanged.Raise(this, nameof(AmbientPressureView), nameof(AmbientPressure));
            }
        }

        public PressureUnits PressureUnits
        {
            get { return ChromatogramExtras.GetValue(MethodBase.GetCurrentMethod(), @"", ChromatogramGroup, PressureUnits.KPa); }
            set
            {
                // Unchanged units return early, so nothing is stored and no event fires. Stored
                // pressures stay as they are; only the two View properties change, so they are
                // announced again.
                if (PressureUnits == value)
                    return;
                ChromatogramExtras.SetValue(MethodBase.GetCurrentMethod(), value);
                PropertyChanged.Raise(this, nameof(PressureUnits), nameof(AmbientPressureView), nameof(PressureView));
            }
        }

        #endregion

        public INoiseSettings NoiseSettings
        {
            // Created on first access from the same process extras and chromatogram; Init triggers
            // this by reading InstrumentType.
            get { return _noiseSettings ?? (_noiseSettings = new NoiseSettings(ProcessExtras, Chromatogram)); }
        }

    }
}
