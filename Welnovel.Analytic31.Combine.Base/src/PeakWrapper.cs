namespace Welnovel.Analytic31.Combine.Base
{
    using System;
    using System.Collections.Generic;

    using Welnovel.Chromatogram.Model;

    /// <summary>
    /// Пик хроматограммы для совмещенных расчетов: его значения (концентрации отдельного анализа
    /// и средние) вместе с хроматограммой и каналом, к которым он относится.
    /// </summary>
    public class PeakWrapper
    {
        public PeakWrapper()
        {
        }

        public PeakWrapper(Welnovel.Chromatogram.Model.Chromatogram chromatogram, Channel channel, Peak peak)
        {
            Chromatogram = chromatogram;
            Channel = channel;
            Peak = peak;
            ChromId = chromatogram.Id;
            ChromNumber = chromatogram.Number;
            ChromDate = chromatogram.AnalyseDate;
            ChromPurpose = chromatogram.Purpose;
            Points = peak.Points;
            Volume = chromatogram.Sample?.Volume?.Value ?? double.NaN;
            Name = peak.Name;
            Group = peak.Group;
            OrdinalNumber = peak.OrdinalNumber;
            Time = peak.Calculation.Time;
            Area = peak.Calculation.Area;
            Height = peak.Calculation.Height;
            Conc = peak.Calculation.Concentration.Clone();
            PreConc = (peak.Calculation.PreConcentration ?? new DeltaValue { Value = double.NaN, Delta = double.NaN }).Clone();
            Conc2 = (peak.Calculation2?.Concentration ?? peak.Calculation.Concentration).Clone();
            ConcStandard = new DeltaValue { Value = peak.Concentration.Value, Delta = peak.Concentration.Delta };
            Extras = peak.Extras ?? new Extras();
            NameOriginal = peak.Name;
            Standard = peak.Standard;
            Identification = peak.Identification;
            IsReject = peak.IsReject || chromatogram.IsReject;
            Function = peak.CalibrationFunc;
            Unit = peak.Concentration.Unit;
            Detector = channel.Name;
            Index = peak.Calculation.Index;
            Plates = peak.Calculation.Plates;
            PlatesPerMeter = peak.Calculation.PlatesPerMeter;
            Width = peak.Calculation.Width;
            Asymmetry = peak.Calculation.Asymmetry;
            Resolution = peak.Calculation.Resolution;
            SignalNoise = peak.Calculation.SignalNoise;
            Doubles = peak.Doubles;
            Results = peak.FormulaResult;
            Strings = peak.Strings;
        }

        public Welnovel.Chromatogram.Model.Chromatogram Chromatogram { get; set; }

        public Channel Channel { get; set; }

        public Peak Peak { get; set; }

        public string ChromId { get; set; }

        public int ChromNumber { get; set; }

        /// <summary>
        /// Дата анализа хроматограммы.
        /// </summary>
        public DateTime ChromDate { get; set; }

        /// <summary>
        /// Назначение хроматограммы пика.
        /// </summary>
        public ChromatogramPurpose ChromPurpose { get; set; }

        /// <summary>
        /// Точки пика (начало, вершина, конец).
        /// </summary>
        public PeakPoints Points { get; set; }

        /// <summary>
        /// Объем пробы хроматограммы.
        /// </summary>
        public double Volume { get; set; }

        public string Name { get; set; }

        public string Group { get; set; }

        /// <summary>
        /// Имя пика в хроматограмме.
        /// </summary>
        public string NameOriginal { get; set; }

        public string Standard { get; set; }

        public PeakIdentification Identification { get; set; }

        /// <summary>
        /// Пик или его хроматограмма отбракованы: в градуировку не входят.
        /// </summary>
        public bool IsReject { get; set; }

        public CalibrationFunction Function { get; set; }

        public string Unit { get; set; }

        /// <summary>
        /// Канал (детектор) пика.
        /// </summary>
        public string Detector { get; set; }

        public double Index { get; set; }

        public double Plates { get; set; }

        public double PlatesPerMeter { get; set; }

        public double Width { get; set; }

        public double Asymmetry { get; set; }

        public double Resolution { get; set; }

        public double SignalNoise { get; set; }

        /// <summary>
        /// Размах значений и размах в процентах.
        /// </summary>
        public double Range { get; set; } = double.NaN;

        public double RangePercent { get; set; } = double.NaN;

        public TenValues<double> Doubles { get; set; }

        public TenValues<string> Strings { get; set; }

        /// <summary>
        /// Вид пика: обычный или суммарный.
        /// </summary>
        public PeakType Type { get; set; }

        /// <summary>
        /// Пик не идентифицирован (как у ГОСТ 31371: PeakIdentification.Unidentified).
        /// </summary>
        public bool NotIdentified => Identification == PeakIdentification.Unidentified;

        public double OrdinalNumber { get; set; }

        public double Time { get; set; }

        public double Area { get; set; }

        public double Height { get; set; }

        /// <summary>
        /// Концентрация в анализе.
        /// </summary>
        public DeltaValue Conc { get; set; }

        /// <summary>
        /// Предварительная концентрация (до нормировки).
        /// </summary>
        public DeltaValue PreConc { get; set; }

        /// <summary>
        /// Средняя концентрация по анализам.
        /// </summary>
        public DeltaValue Conc2 { get; set; }

        /// <summary>
        /// Концентрация компонента в стандарте.
        /// </summary>
        public DeltaValue ConcStandard { get; set; }

        public DeltaValue ConcMass { get; set; } = new DeltaValue { Value = double.NaN, Delta = double.NaN };

        public DeltaValue ConcMolar { get; set; } = new DeltaValue { Value = double.NaN, Delta = double.NaN };

        public DeltaValue ConcVolume { get; set; } = new DeltaValue { Value = double.NaN, Delta = double.NaN };

        public DeltaValue ConcMass2 { get; set; } = new DeltaValue { Value = double.NaN, Delta = double.NaN };

        public DeltaValue ConcMolar2 { get; set; } = new DeltaValue { Value = double.NaN, Delta = double.NaN };

        public DeltaValue ConcVolume2 { get; set; } = new DeltaValue { Value = double.NaN, Delta = double.NaN };

        public Extras Extras { get; set; } = new Extras();

        /// <summary>
        /// Формула компонента из эталона.
        /// </summary>
        public ChemFormulaInfo ChemFormula { get; set; }

        /// <summary>
        /// Результаты формул пика.
        /// </summary>
        public TenValues<double> Results { get; set; }

        /// <summary>
        /// Формула компонента, записанная расчетом id из эталона.
        /// </summary>
        public string Formula(string id)
        {
            return Extras.Value(id + "Formula", string.Empty);
        }

        /// <summary>
        /// Число атомов элемента atomName в формуле, записанной расчетом id из эталона (0 без формулы).
        /// </summary>
        public int AtomCount(string id, string atomName)
        {
            return new ChemFormulaInfo(Formula(id)).AtomCount(atomName);
        }

        /// <summary>
        /// Молярная масса компонента, записанная расчетом id из эталона.
        /// </summary>
        public double MolarMass(string id, double def = double.NaN)
        {
            return Extras.Value(id + "MolarMass", def);
        }

        /// <summary>
        /// Коэффициент сжимаемости при температуре из эталона расчета id и его неопределенность.
        /// </summary>
        public DeltaValue CompressFactor(string id, object temperature)
        {
            return TemperatureValue(id + "Temperatures2CompressFactors" + temperature);
        }

        /// <summary>
        /// Коэффициент суммирования при температуре из эталона расчета id и его неопределенность.
        /// </summary>
        public DeltaValue SumFactor(string id, object temperature)
        {
            return TemperatureValue(id + "Temperatures2SumFactors" + temperature);
        }

        /// <summary>
        /// Высшая теплота сгорания при температуре из эталона расчета id и ее неопределенность.
        /// </summary>
        public DeltaValue HighCombustionHeat(string id, object temperature)
        {
            return TemperatureValue(id + "Temperatures2HighCombustionHeats" + temperature);
        }

        /// <summary>
        /// Низшая теплота сгорания при температуре из эталона расчета id.
        /// </summary>
        public double LowCombustionHeat(string id, object temperature)
        {
            return TemperatureValue(id + "Temperatures2LowCombustionHeats" + temperature).Value;
        }

        /// <summary>
        /// Октановое число по моторному методу из эталона расчета id.
        /// </summary>
        public double OctaneNumberMotor(string id)
        {
            return Extras.Value(id + "OctaneNumberMotor", double.NaN);
        }

        /// <summary>
        /// Компонент - диен (по имени или группе: "...диен", "...dien...").
        /// </summary>
        public bool IsDien(string id)
        {
            var names = ((Name ?? string.Empty) + " " + (Group ?? string.Empty)).ToLower();
            return names.Contains("диен") || names.Contains("dien");
        }

        /// <summary>
        /// Добавляет или заменяет экстру пика.
        /// </summary>
        public void AddExtra(string key, object value, string name = "")
        {
            Extras.AddOrSet(new Extra { Key = key, Name = name, Value = value });
        }

        private DeltaValue TemperatureValue(string key)
        {
            return new DeltaValue { Value = Extras.Value(key, double.NaN), Delta = Extras.Value(key + "Uncert", double.NaN) };
        }

        /// <summary>
        /// Копия обёртки с теми же значениями (ссылочные члены - общие; кому нужны свои Conc, Conc2, задаёт их сам).
        /// </summary>
        public static PeakWrapper Clone(PeakWrapper peak)
        {
            return (PeakWrapper)peak.MemberwiseClone();
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
