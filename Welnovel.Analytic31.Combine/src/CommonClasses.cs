using System;
using System.Collections.Generic;
using Welnovel.Analytic31.Combine.Base;
using Welnovel.Chromatogram.Model;
using Welnovel.ReportHelper;

namespace Welnovel.Analytic31.Combine.Calculations
{
    /// <summary>
    /// Класс поправки для пиков (формат 2024 года)
    /// </summary>
    public class Mi2024CorrectionCalc
    {
        /// <summary>
        /// Хроматограмма
        /// </summary>
        public string ChromId { get; set; }
        /// <summary>
        /// Площадь кислорода
        /// </summary>
        public double O2CurrentArea { get; set; }
        /// <summary>
        /// Измененная площадь кислорода
        /// </summary>
        public double O2ChangedArea { get; set; }
        /// <summary>
        /// Площадь азота
        /// </summary>
        public double N2CurrentArea { get; set; }
        /// <summary>
        /// Измененная площадь азота
        /// </summary>
        public double N2ChangedArea { get; set; }
    }
    /// <summary>
    /// Класс для контрольного примечания с ПГС
    /// </summary>
    public class NoteCheck
    {
        /// <summary>
        /// Надо ли написать примечание
        /// </summary>
        public bool NeedMessage { get; set; }
        /// <summary>
        /// Надо ли написать примечание для расширенной неопределенности
        /// </summary>
        public bool NeedMessageUnc { get; set; }
    }
    /// <summary>
    /// Класс настроек для формата 2024 года
    /// </summary>
    public class Mi2024Settings
    {
        /// <summary>
        /// Тип расчетов
        /// </summary>
        public Mi2024CalculateType CalculateType { get; set; }
        /// <summary>
        /// Выполнять ли контроль стабильности градуировки
        /// </summary>
        public bool StableGradControl { get; set; }
        /// <summary>
        /// Вид контроля качества
        /// </summary>
        public Mi2024QualityControl QualityControl { get; set; }
        /// <summary>
        /// Методика расчета неопределенности
        /// </summary>
        public Mi2024UncertaintyOMR UncertaintyOMR { get; set; }
        /// <summary>
        /// Рассчитывать ли разрешение хроматографических пиков
        /// </summary>
        public bool CalcResolution { get; set; }
        /// <summary>
        /// Вычитать ли соответствующую БД по кислороду из содержания азота
        /// </summary>
        public bool DeleteOxygen { get; set; }
        /// <summary>
        /// Округление результатов
        /// </summary>
        public string Round { get; set; }
        /// <summary>
        /// Показывать ли таблицу 1
        /// </summary>
        public bool PassportGradTableShow { get; set; }
        /// <summary>
        /// Показывать ли таблицу 2
        /// </summary>
        public bool AcceptGradCoeffsTableShow { get; set; }
        /// <summary>
        /// Показывать ли таблицу 3
        /// </summary>
        public bool GradDependenciesTableShow { get; set; }
        /// <summary>
        /// Показывать ли таблицу 4
        /// </summary>
        public bool StableGradControlShow { get; set; }
        /// <summary>
        /// Показывать ли таблицу 5
        /// </summary>
        public bool NormSampleCompTableShow { get; set; }
        /// <summary>
        /// Показывать ли таблицу 6
        /// </summary>
        public bool QualityControlTableShow { get; set; }
    }
    /// <summary>
    /// Класс поправки для пиков
    /// </summary>
    public class MiCorrectionCalc
    {
        /// <summary>
        /// Хроматограмма
        /// </summary>
        public string ChromId { get; set; }
        /// <summary>
        /// Площадь кислорода
        /// </summary>
        public double O2CurrentArea { get; set; }
        /// <summary>
        /// Измененная площадь кислорода
        /// </summary>
        public double O2ChangedArea { get; set; }
        /// <summary>
        /// Площадь азота
        /// </summary>
        public double N2CurrentArea { get; set; }
        /// <summary>
        /// Измененная площадь азота
        /// </summary>
        public double N2ChangedArea { get; set; }
    }
    /// <summary>
    /// Класс для работы с 4.4, 7.2 и 7.4
    /// </summary>
    public class GradStabilityControlWrMainn
    {
        public string Name { get; set; }
        /// <summary>
        /// Null until a caller assigns it, so check or assign it before enumerating.
        /// </summary>
        public List<ConcDeltas2> Information { get; set; }
        /// <summary>
        /// This is a public field, not a property, and it is the only member here given an initial
        /// value. A new instance therefore starts with an empty list, while every other list in
        /// these classes starts as null. Code based on TypeDescriptor, such as Windows Forms data
        /// binding and property grids, sees only properties, so this member does not appear there.
        /// </summary>
        public List<double> PassportConcs = new List<double>();
    }
    public class ConcDeltas1
    {
        public double ConcSt { get; set; }
        /// <summary>
        /// Here DeltaSt is a list of values, while the same name in ConcDeltas2 holds a single
        /// double. The two classes cannot be converted into each other by copying members one to
        /// one.
        /// </summary>
        public List<double> DeltaSt { get; set; }
    }
    public class ConcDeltas2
    {
        public string Name { get; set; }
        public double ConcSt { get; set; }
        /// <summary>
        /// A single value here, unlike the list of the same name in ConcDeltas1.
        /// </summary>
        public double DeltaSt { get; set; }
        public List<double> ConcMolarNonNormalized { get; set; }
        public double CGrad { get; set; }
        public double C_Izm { get; set; }
        public double Normative { get; set; }
        /// <summary>
        /// This is stored separately from Normative and is not kept in step with it. Assigning
        /// Normative leaves this unchanged, so both must be set together.
        /// </summary>
        public DeltaValueRounded NormativeRound { get; set; }
        public List<double> RangeCgradCpasp { get; set; }
        public bool IsSulfur { get; set; }
        public bool PPFD { get; set; }
        public string Units { get; set; }
        public double Accuracy { get; set; }
        /// <summary>
        /// Like NormativeRound, this is independent of Accuracy and has to be updated with it by
        /// hand.
        /// </summary>
        public DeltaValueRounded AccuracyRound { get; set; }
        /// <summary>
        /// A free-form string. No set of allowed values is enforced here.
        /// </summary>
        public string Acceptability { get; set; }
    }

    /// <summary>
    /// Класс для работы с 4.2.3
    /// </summary>
    public class GradStabilityControlWrMain
    {
        public string Name { get; set; }
        public string Units { get; set; }
        public double ConcNotNorm { get; set; }
        public double ConcNorm { get; set; }
        /// <summary>
        /// Null until assigned. It is not initialised the way PassportConcs is.
        /// </summary>
        public List<GradStabilityControlWrAdditional> ConcData { get; set; }
        public List<double> ConcsStandardValues { get; set; }
        public List<double> ConcsStandardDeltas { get; set; }
        /// <summary>
        /// Определяет безградуировочные составы
        /// </summary>
        public bool NoGrad { get; set; }
        public bool PPFD { get; set; }
        public string AcceptabilityGradStability { get; set; }
        /// <summary>
        /// Null until assigned, like the other lists in this class.
        /// </summary>
        public List<GradStabilityControlWrAdditionalPasportConc> DataPasportConc { get; set; }
    }
    public class GradStabilityControlWrAdditional
    {
        /// <summary>
        /// Nothing here keeps Min at or below Max. Callers that need an ordered range must check it
        /// themselves.
        /// </summary>
        public double NotNormConc { get; set; }
        public double Min { get; set; }
        public double Max { get; set; }
        public List<double> ConcsStandardValues { get; set; }
    }
    public class GradStabilityControlWrAdditionalPasportConc
    {
        public string Name { get; set; }
        public double ConcNotNorm { get; set; }
        /// <summary>
        /// Nothing here keeps Min at or below Max. Callers that need an ordered range must ensure
        /// it themselves.
        /// </summary>
        public double Min { get; set; }

        public double Max { get; set; }
        public double PasportConc { get; set; }
        public string AcceptabilityGradStability { get; set; }
    }

    /// <summary>
    /// Класс для работы с шаблонным 4.3.1.
    /// </summary>

    public class PeakShape
    {
        public string Name { get; set; }
        public string ExternalStandard { get; set; }
        public string Group { get; set; }
        public bool NeedGroup { get; set; }
        public ChemFormulaInfo Formula { get; set; }
        /// <summary>
        /// PeaksGrad and PeaksCalc are separate lists and both start as null.
        /// </summary>
        public List<PeakWrapper> PeaksGrad { get; set; }
        public List<PeakWrapper> PeaksCalc { get; set; }
        public double ConcStandard { get; set; }
        public double ConcDelta { get; set; }
        public double ExtendedUncertDelta { get; set; }
        public double AbsUncertainty { get; set; }
        /// <summary>
        /// Null until assigned. Enumerating it on a fresh instance throws NullReferenceException.
        /// </summary>
        public List<CoeffGrad> Coeffs { get; set; }
        /// Коэффициенты для расчета ПГС
        public List<double> CoeffsOnly { get; set; }
        /// для выведения на таблицу
        public List<double> PassportGradConcs { get; set; }
        /// для 213 и 214
        public List<string> Equations { get; set; }
        /// рассчитываем H -> 215
        public List<double> NormativesGradOnly { get; set; }
        public double KMax { get; set; }
        public double KMin { get; set; }
        public double KAver { get; set; }
        /// для 213 и 214
        public double RangeGrad { get; set; }
        /// для 213 и 214
        public double NormativeGrad { get; set; }
        /// для 213 и 214
        public double MassConc { get; set; }
        public double MolarMass { get; set; }
        /// для 213 и 214                           
        public string AcceptabilityGrad { get; set; }
        /// <summary>
        /// Each InTable flag is independent of the matching DataTable list. A flag can be true
        /// while its list is still null.
        /// </summary>
        public bool InTable1 { get; set; }
        public bool InTable2 { get; set; }
        public bool InTable5 { get; set; }
        public bool InTable8 { get; set; }
        public bool InTable45 { get; set; }
        public bool InTable60 { get; set; }
        /// <summary>
        /// DataTable2 and DataTable2Range are independent lists. Nothing keeps their lengths equal,
        /// so index-based pairing must check both counts.
        /// </summary>
        public List<double> DataTable2 { get; set; }
        public List<double> DataTable2Range { get; set; }
        public List<double> DataTable5 { get; set; }
        public List<double> DataTable8 { get; set; }
        public List<double> TZDataTable45 { get; set; }
        public List<double> TZDataTable60 { get; set; }

        /// <summary>
        /// Fully qualified to name the Samples type from Welnovel.Chromatogram.Model explicitly.
        /// </summary>
        public Welnovel.Chromatogram.Model.Samples SamplesData { get; set; }
        public string Name2 { get; set; }

        /// Коллекция всех пиков расчетных составов для вычисления концентрации CТЗ.
        public List<List<PeakWrapper>> PeaksWrappers { get; set; }

        /// <summary>
        /// Разрешение для последнего анализаруемого состава
        /// </summary>
        public double Resolution { get; set; }
        /// <summary>
        /// Порядковый номер последнего градуируемого состава
        /// </summary>
        public double OrdNumber { get; set; }
        /// <summary>
        /// Твремя анализа
        /// </summary>
        public double Time { get; set; }

        /// <summary>
        /// Сравнивать ли K с первым контрольным градуировочным составом
        /// </summary>
        public bool ControlToCalcK { get; set; }
        /// <summary>
        /// Нет ли градуировки
        /// </summary>
        public bool NoMakeGrad { get; set; }

        /// <summary>
        /// Минимальное значение концентрации серы для 2-х градуировок
        /// </summary>
        public double SulfCgradMin { get; set; }
        /// <summary>
        /// Максимальное значение концентрации серы для 2-х градуировок
        /// </summary>
        public double SulfCgradMax { get; set; }
        /// <summary>
        /// Массив концентраций в градуировке по сере
        /// </summary>
        public List<double> GradSulfursConcCol { get; set; }

        /// <summary>
        /// Сравнивать ли KS с первым контрольным градуировочным составом
        /// </summary>
        public bool ControlToCalcSulfurK { get; set; }

        /// <summary>
        /// Нет ли уравнения
        /// </summary>
        public bool NoEquation { get; set; }

        #region 217
        /// <summary>
        /// Хроматограмма с коэффициентом вариации
        /// </summary>
        public List<double> CollectionCV { get; set; }
        /// <summary>
        /// XAver, YAver, K0 and K1 are plain stored values. Nothing here recomputes them when
        /// CollectionCV changes.
        /// </summary>
        public double XAver { get; set; }
        public double YAver { get; set; }
        public double K0 { get; set; }
        public double K1 { get; set; }
        #endregion
        #region таблицы 213, 214
        /// <summary>
        /// These three flags are separate from the Calc213, Calc214 and Calc215 members of each
        /// CoeffGrad in Coeffs. They are not synchronised with them.
        /// </summary>
        public bool Calc213 { get; set; }
        public bool Calc214 { get; set; }
        public bool Calc215 { get; set; }
        /// <summary>
        /// В таблице 4.3.1. есть строки, которые содержат данные или коэффициентов диапазона градуировки или анализаторов
        /// </summary>
        public List<CoeffGrad> CoeffsAnalysis { get; set; }
        #endregion
        #region таблица 5 - НЕДЕТЕКТИРУЕМОЕ СОДЕРЖАНИЕ
        public bool PPFD { get; set; }
        public bool Undetected { get; set; }
        /// <summary>
        /// Отдельный Cmax для внесения в 4.3.1
        /// </summary>
        public double CmaxGr { get; set; }
        /// <summary>
        /// Отдельный Cmin для внесения в 4.3.1
        /// </summary>
        public double CminGr { get; set; }
        #endregion

        #region таблица 6 - НОРМИРОВАННАЯ МОЛЬНАЯ КОНЦ-ИЯ
        public double MolarConc { get; set; }
        /// <summary>
        /// Stored as a double alongside MolarConc, and not derived from it here. Updating one does
        /// not update the other.
        /// </summary>
        public double MolarConcRound { get; set; }
        public double MolarConcN { get; set; }
        public double NormativeCalc { get; set; }
        /// <summary>
        /// Cmin and Cmax are separate from CminGr and CmaxGr above. Each pair has to be set on its
        /// own.
        /// </summary>
        public double Cmin { get; set; }
        public double Cmax { get; set; }
        #endregion
        #region таблица 7 - ПРИЕМЛЕМА ЛИ КОНЦЕНТРАЦИЯ
        /// <summary>
        /// Концентрация генуй по выбранным расчетным хомаотграммам
        /// </summary>
        public List<double> Concs { get; set; }
        /// <summary>
        /// Диапазон между макс конц и мин конц
        /// </summary>
        public double RangeCalc { get; set; }
        /// <summary>
        /// Приемлемо ли содержание
        /// </summary>
        public string AcceptabilityNormSample { get; set; }
        #endregion
        #region таблица 8 - КОНТРОЛЬ ОПЕР
        /// <summary>
        /// OperControlK and OperControlKk are set independently. Neither is computed from the other
        /// in this class.
        /// </summary>
        public double OperControlK { get; set; }
        public double OperControlKk { get; set; }
        public string OperControlAcceptability { get; set; }
        #endregion
    }
    public class CoeffGrad
    {
        public string Name { get; set; }
        /// <summary>
        /// Для поиска концентрации в ГСО
        /// </summary>
        public ChemFormulaInfo Formula { get; set; }
        /// <summary>
        /// Для описывания функции
        /// </summary>
        public CalibrationFunction Function { get; set; }
        /// <summary>
        /// Детектор
        /// </summary>
        public string Detector { get; set; }
        /// <summary>
        /// Номер хроматограммы (градуировки)
        /// </summary>
        public double ChromNumber { get; set; }
        /// <summary>
        /// Дата хроматограммы (градуировки)
        /// </summary>
        public DateTime ChromDate { get; set; }
        /// <summary>
        /// Концентрация ПГС 
        /// </summary>
        public double ConcStandard { get; set; }
        /// <summary>
        /// Погрешность ПГС
        /// </summary>
        public double AbsoluteDelta { get; set; }
        /// <summary>
        /// Площадь
        /// </summary>
        public double Area { get; set; }
        /// <summary>
        /// Порядковый номер ПГС в градуировке
        /// </summary>
        public double OrdinalNumber { get; set; }
        /// <summary>
        /// Коэффициент К
        /// </summary>
        public double K { get; set; }
        /// <summary>
        /// Коэффициент К (с поправкой)
        /// </summary>
        public double Kk { get; set; }
        /// <summary>
        /// Норматив
        /// </summary>
        public double NormativeGrad { get; set; }
        /// <summary>
        /// Коэффициент V из градуировки
        /// </summary>
        public double V { get; set; }
        /// <summary>
        /// These mirror the PeakShape flags of the same names but are stored per coefficient. They
        /// can differ from the owning PeakShape.
        /// </summary>
        public bool Calc213 { get; set; }
        public bool Calc214 { get; set; }
        public bool Calc215 { get; set; }
        public string Equation { get; set; }
        /// <summary>
        /// Null until assigned.
        /// </summary>
        public List<PeakTuple> GradComponents { get; set; }
        public double X { get; set; }
        public double Y { get; set; }
        public double ConcMass { get; set; }
        /// <summary>
        /// ConcMass, ConcMolar and ConcMolarNorm are stored separately. No conversion between them
        /// happens in this class.
        /// </summary>
        public double ConcMolar { get; set; }
        public double ConcMolarNorm { get; set; }
        public bool OtherIsPPFD { get; set; }
        public bool IsSulfurs3NoPPFD { get; set; }
        public bool PPFD { get; set; }
        /// <summary>
        /// A stored flag only. Nothing here clears the concentration values when it is set.
        /// </summary>
        public bool Undetectable { get; set; }
    }
    public class MiChannelsPeaks
    {
        public string Channel { get; set; }
        /// <summary>
        /// Null until assigned. Peaks are kept as plain strings, not as peak objects.
        /// </summary>
        public List<string> Peaks { get; set; }
        /// <summary>
        /// Fully qualified for the same reason as in PeakShape.
        /// </summary>
        public Welnovel.Chromatogram.Model.Samples SamplesData { get; set; }
    }
}
