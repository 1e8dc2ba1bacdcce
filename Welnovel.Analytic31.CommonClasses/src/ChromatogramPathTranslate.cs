/*
 * Maps dotted model paths to localized display texts by looking them up in a static table of path
 * suffixes. The static constructor fills the table once, through Add, before Translate is first
 * used, and the table is only read after that. Translate checks every entry whose path is a suffix
 * of the given path and returns the text of the longest one. A specific entry such as
 * 'Calculation2.Concentration.Value' therefore overrides generic ones such as
 * 'Concentration.Value' or 'Value'. A path with no matching suffix yields null, not the path
 * itself.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Welnovel.Analytic31.CommonClasses.Properties;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Analytic31.CommonClasses
{
    /// <summary>
    /// Выполняет трансляцию ХроматографическихПутей до читабельного форматаUI
    /// </summary>
    public static class ChromatogramPathTranslate
    {
        #region Открытые методы

        /// <summary>
        /// Выполняет трансляцию пути модели
        /// </summary>
        /// <param name="path">Транслируемый путь</param>
        public static string Translate(string path)
        {
            // Stays null when no entry matches, so callers get null for unknown paths rather than
            // the original path.
            string result = null;
            // Length of the entry chosen so far, with zero meaning nothing is chosen yet; every
            // entry path added by the constructor is non-empty, so a real match always records a
            // length above zero.
            var lastPathLength = 0;
            // Matching is by plain string suffix, not by dot-separated segment:
            // 'Peaks.Calculation.Area' matches 'Calculation.Area', and a name such as 'MyKey'
            // would also match 'Key'. EndsWith is called on path, so a null path throws here.
            // Entries are visited in the order the constructor added them.
            foreach (var item in _list.Where(a => path.EndsWith(a.Path)))
            {
                // Keeps the longest matching suffix. The path.Length test always holds for a
                // suffix match, so the choice rests on the strict length comparison, and on equal
                // length the earlier entry stays; two suffixes of equal length can only be
                // identical paths. Trace for 'X.Calculation2.Concentration.Value':
                // 'Calculation2.Concentration.Value' (32) comes first in the list and is taken
                // because nothing is chosen yet, then 'Concentration.Value' (19) and 'Value' (5)
                // are rejected as shorter. 'Calculation.Concentration.Value' never matches,
                // because the character before '.Concentration' is '2'.
                if (lastPathLength == 0 || (path.Length >= item.Path.Length && lastPathLength < item.Path.Length))
                {
                    result = item.Value;
                    // Recording the length lets a later, longer suffix replace this choice and
                    // makes any shorter one fail the comparison.
                    lastPathLength = item.Path.Length;
                }
            }
            return result;
        }

        #endregion // Открытые методы

        #region Внутренние методы

        /// <summary>
        /// Добавляет соответствие
        /// </summary>
        /// <param name="path">Путь модели</param>
        /// <param name="value">Текст для его замены</param>
        private static void Add([Localizable(false)] string path, string value)
        {
            // Appends without checking for an existing path; a duplicate path would never be
            // returned by Translate, because the earlier entry of equal length is kept.
            _list.Add(new TranslateElement(path, value));
        }

        #endregion // Внутренние методы

        #region Вложенные типы

        /// <summary>
        /// Pair of a path suffix and its display text; the setters are private and are assigned
        /// only in the constructor, so entries do not change once added.
        /// </summary>
        internal class TranslateElement
        {
            public TranslateElement(string path, string value)
            {
                Path = path;
                Value = value;
            }

            /// <summary>
            /// Suffix compared against the end of a model path in Translate.
            /// </summary>
            public string Path { get; private set; }

            /// <summary>
            /// Text returned by Translate when this entry is the longest matching suffix.
            /// </summary>
            public string Value { get; private set; }
        }

        #endregion // Вложенные типы

        #region Статические поля

        /// <summary>
        /// Карта трансляций
        /// </summary>
        private static readonly List<TranslateElement> _list;

        #endregion // Статические поля

        #region Конструктор

        /// <summary>
        /// Runs once, before the first use of Translate, and builds the whole table. The resource
        /// strings are read here and stored as plain strings, so the texts follow the resource
        /// culture in effect at type initialization, not any later change.
        /// </summary>
        static ChromatogramPathTranslate()
        {
            #region Заполнение карты трансляций

            // The list must exist before the first Add call, because Add appends straight to this
            // field.
            _list = new List<TranslateElement>();
            
            // For paths ending in 'Chromatogram.Name' this entry outranks the generic 'Name' entry
            // further down, since it is the longer matching suffix.
            Add("Chromatogram.Name", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Имя_хроматограммы);
            var peakProperties = new PeakCalculation2();

            // Доступные пути к параметрам
            Add("Chromatogram.Sample", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Образец);
            // 'Calculation' and 'Calculation2' need separate entries because a path ending in
            // 'Calculation2' does not end with 'Calculation'; the same holds for every pair of
            // nested entries below.
            Add("Calculation", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Расчёт);
            Add("Calculation2", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Расчёт__ср__);

            // Amplitude, AmplitudePercent and Count exist only under 'Calculation2', so a path
            // ending in 'Calculation.Amplitude' finds no entry and yields null.
            Add("Calculation2.Amplitude", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Размах_концентрации);
            Add("Calculation2.AmplitudePercent", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Размах_концентрации__);
            Add("Calculation2.Count", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Кол_во_усреднённых_параметров);
            Add("Calculation.Accuracy", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Точность);
            Add("Calculation2.Accuracy", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Точность);
            Add("Calculation.AccuracyPercent", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Точность__);
            Add("Calculation2.AccuracyPercent", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Точность__);
            Add("Calculation.Area", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Площадь);
            Add("Calculation2.Area", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Площадь);
            Add("Calculation.AreaPercent", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Площадь__);
            Add("Calculation2.AreaPercent", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Площадь__);
            Add("Calculation.Asymmetry", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Ассиметрия);
            Add("Calculation2.Asymmetry", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Ассиметрия);
            Add("Calculation.CalibrationAccuracy", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Градуировочная_точность);
            Add("Calculation2.CalibrationAccuracy", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Градуировочная_точность);
            Add("Calculation.CalibrationAccuracyPercent", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Градуировочная_точность__);
            Add("Calculation2.CalibrationAccuracyPercent", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Градуировочная_точность__);
            Add("Calculation.Concentration", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Поля_концентрации);
            Add("Calculation2.Concentration", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Поля_концентрации);
            // These three-part entries are longer than the generic 'Concentration.Delta' and
            // 'Delta' entries, so they win for calculation paths ending in them.
            Add("Calculation.Concentration.Delta", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Погрешность);
            Add("Calculation2.Concentration.Delta", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Погрешность);
            Add("Calculation.Concentration.Value", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Значение_концентрации);
            Add("Calculation2.Concentration.Value", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Значение_концентрации);
            Add("Calculation.Height", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Высота);
            Add("Calculation2.Height", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Высота);
            Add("Calculation.HeightPercent", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Высота__);
            Add("Calculation2.HeightPercent", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Высота__);
            Add("Calculation.Index", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Индекс);
            Add("Calculation2.Index", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Индекс);
            Add("Calculation.Plates", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Тарелки);
            Add("Calculation2.Plates", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Тарелки);
            Add("Calculation.PlatesPerMeter", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Тарелки_на_метр);
            Add("Calculation2.PlatesPerMeter", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Тарелки_на_метр);
            Add("Calculation.PreConcentration", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Преконцентрация);
            Add("Calculation2.PreConcentration", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Преконцентрация);
            Add("Calculation.PreConcentration.Delta", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Погрешность_преконцентрации);
            Add("Calculation2.PreConcentration.Delta", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Погрешность_преконцентрации);
            Add("Calculation.PreConcentration.Value", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Значение_преконцентрации);
            Add("Calculation2.PreConcentration.Value", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Значение_преконцентрации);
            Add("Calculation.Resolution", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Разрешение);
            Add("Calculation2.Resolution", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Разрешение);
            Add("Calculation.RetentionFactor", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Фактор_удерживания);
            Add("Calculation2.RetentionFactor", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Фактор_удерживания);
            Add("Calculation.SignalNoise", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Сигнал_шум);
            Add("Calculation2.SignalNoise", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Сигнал_шум);
            Add("Calculation.Time", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Время);
            Add("Calculation2.Time", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Время);
            Add("Calculation.Volume", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Объём);
            Add("Calculation2.Volume", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Объём);
            Add("Calculation.Volume.Delta", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Погрешность_объёма);
            Add("Calculation2.Volume.Delta", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Погрешность_объёма);
            Add("Calculation.Volume.Value", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Значение_объёма);
            Add("Calculation2.Volume.Value", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Значение_объёма);
            Add("Calculation.Width", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Ширина);
            Add("Calculation2.Width", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Ширина);
            // Leaf names here such as 'Determination' or 'IsShift' have no bare entry, so a path
            // must end with the full 'CalibrationFunc' suffix to be translated;
            // 'CalibrationFunc.Delta' overrides the generic 'Delta' text.
            Add("CalibrationFunc", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Градуировочная_функция);
            Add("CalibrationFunc.Degree", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Степень_свободы);
            Add("CalibrationFunc.Delta", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Допуск);
            Add("CalibrationFunc.IsAddition", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Добавка_);
            Add("CalibrationFunc.IsAverage", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Средние_);
            Add("CalibrationFunc.IsK0Zero", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Проходит_через_0_);
            Add("CalibrationFunc.IsLogarithmic", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Логарифмическая_);
            Add("CalibrationFunc.IsShift", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Сдвиг_);
            Add("CalibrationFunc.K", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Коэффициенты);
            Add("CalibrationFunc.Statistics", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Статистика);
            Add("CalibrationFunc.Statistics.AverageQuantity", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Среднее_градуировочное_количество);
            Add("CalibrationFunc.Statistics.Determination", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Коэффициент_детерминации);
            Add("CalibrationFunc.Statistics.Freedom", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Число_степеней_свободы);
            Add("CalibrationFunc.Statistics.RelativeStandardDeviation", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Относительное_среднеквадратическое_отклонение);
            Add("CalibrationFunc.Statistics.ResidualStandardDeviation", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Остаточное_среднеквадратическое_отклонение);
            Add("CalibrationFunc.Statistics.StandardDeviation", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Cреднеквадратическое_отклонение);
            // These give 'Concentration' its own texts outside calculations; inside a calculation
            // path the longer 'Calculation.Concentration' or 'Calculation2.Concentration' entries
            // win instead.
            Add("Concentration", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Заданная_концентрация);
            Add("Concentration.Delta", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Погрешность);
            Add("Concentration.MaxLimit", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Максимальное_значение);
            Add("Concentration.MinLimit", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Минимальное_значение);
            Add("Concentration.Multiplier", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Множитель);
            Add("Concentration.Unit", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Единицы_измерения);
            Add("Concentration.Value", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Значение_заданной_концентрации);
            // From here on most entries are single names that act as fallbacks: any path ending in
            // one of them, with no longer entry matching, gets this text.
            Add("Doubles", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Пользовательские_числа);
            Add("Extras", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Пользовательские_поля);
            Add("GraduationLevels", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Градуировочные_уровни);
            Add("Group", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Группа);
            Add("Key", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Ключ);
            Add("Name", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Название);
            Add("Value", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Значение);
            Add("Intensity", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Интенсивность);
            Add("Mass", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Масса);
            Add("MsdIdentifications", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_МСД_идентификация);
            // Catches every path ending in 'Delta' that no longer entry covers, for example
            // 'Peaks.Response.Delta'.
            Add("Delta", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Погрешность);
            Add("OrdinalNumber", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Порядковый_номер);
            Add("Points", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Точки);
            Add("Begin", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Начало);
            Add("Top", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Вершина);
            Add("End", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Конец);
            Add("Response", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Отклик);
            // 'BeginTime', 'StartTime', 'EndTime', 'DurationTime' and 'DeadTime' all end with
            // 'Time', so they need their own entries; being longer, they override the 'Time' entry
            // below, and 'BeginTime' and 'StartTime' share one text.
            Add("BeginTime", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Время_начала);
            Add("StartTime", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Время_начала);
            Add("EndTime", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Время_конца);
            Add("DurationTime", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Длительность);
            Add("DeadTime", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Мёртвое_время);
            Add("Time", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Время);
            Add("Percent", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Процент);
            Add("Index", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Индекс);
            Add("Retention", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Удерживание);
            // A path ending in 'Chromatograms' does not end with 'Chromatogram', because of the
            // trailing 's', so both names need entries, and they are given different texts.
            Add("Chromatogram", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Хроматограмма);
            Add("Chromatograms", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Кэш);
            // 'ManualAmbientTemperature' and 'ManualAmbientPressure' end with the
            // 'AmbientTemperature' and 'AmbientPressure' entries below; the longer manual entries
            // win, so those paths keep their own texts.
            Add("ManualAmbientTemperature", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Температура_окружающей_среды__пользовательское_);
            Add("ManualAmbientPressure", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Давление_окружающей_среды__пользовательское_);
            Add("AmbientTemperature", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Температура_окружающей_среды);
            Add("AmbientPressure", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Давление_окружающей_среды);
            Add("GraduationLevelNumber", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Градуировочный_уровень);
            Add("GraduationLevelSize", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Общее_число_градуировочных_уровней);
            Add("UserInfo", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Пользовательские_данные);
            Add("Samples", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Данные);
            Add("Channels", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Каналы);
            Add("Frequency", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Частота);
            Add("DriftAmperage", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Дрейф_А_ч);
            Add("DriftVoltage", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Дрейф_В_ч);
            Add("NoiseAmperage", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Шум_А);
            Add("NoiseVoltage", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Шум_В);
            Add("Peaks", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Компоненты);
            Add("Number", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Номер);
            Add("MSDIdentificationCount", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Кол_во_МСД_масс);
            Add("Processes", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Процессы);
            // Adds 'Value0' through 'Value9', each with the resource format string filled with its
            // digit, so 'Value3' gets the text formatted with 3. These do not compete with
            // 'Value', since a path ending in 'Value3' does not end with 'Value'.
            for (var i = 0; i < 10; i++)
                Add($"Value{i}", string.Format(Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Число__0_, i));
            Add("Dilution", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Разведение);
            Add("Volume", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Объём);
            Add("ProcessIdentification", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Идентификация_пиков);
            Add("ProcessIntegration", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Интегрирование);
            Add("ProcessQuantitation", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Настройки_расчёта_пиков);

            // Bare integration-setting names that apply to any path ending with them; a path such
            // as 'X.Calculation.Asymmetry' still prefers the longer 'Calculation.Asymmetry' entry,
            // which maps to the same text.
            Add("Asymmetry", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Ассиметрия);
            Add("Base", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_База);
            Add("MinArea", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Минимальная_площадь);
            Add("MinHeight", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Минимальная_высота);
            Add("MinWidth", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Минимальная_ширина);
            Add("Plateau", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Плато);
            Add("Rider", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Наездник);
            Add("Threshold", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Порог);
            Add("Width1", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Ширина_1);
            Add("Width2", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Ширина_2);

            // The last entries follow the same longest-suffix rule: adding a path anywhere in this
            // list is enough for Translate to find it, and position matters only when the same
            // path is added twice.
            Add("Norm", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Число_нормализации);
            Add("FormulaResult", Resources.ChromatogramPathTranslate_ChromatogramPathTranslate_Результат_формулы);
            #endregion // Заполнение карты трансляций
        }

        #endregion // Конструктор
    }
}
