/*
 * Static helpers shared by the combined calculations: they read typed parameters from a collection
 * of calculation settings by calculation name and key, and turn some of them into a rounding
 * format, a page-break flag or calibration coefficients. Chromatograms come from one of two
 * sources. If the DataPreparation settings name an Excel workbook, sheets are parsed into
 * chromatograms, channels and peaks. Otherwise .chrx files are deserialized from the project's
 * ".chromatograms" folder. Errors and notes go into the CombineData Extras collection, keyed so
 * that a repeated key is written once or appended to. A test-mode Excel dump and reference-based
 * name synonym checks finish the set.
 */
namespace Welnovel.Analytic31.Combine.Base
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text.RegularExpressions;

    using OfficeOpenXml;

    using Welnovel.Analytic31.CommonClasses;
    using Welnovel.Analytic31.Combine.Base.Properties;
    using Welnovel.Chromatogram.Manager;
    using Welnovel.Chromatogram.Model;
    using Welnovel.Chromatogram.Model.Helpers;
    using Welnovel.Reference;

    using Extras = Welnovel.Chromatogram.Model.Extras;
    using Extra = Welnovel.Chromatogram.Model.Extra;

    /// <summary>
    /// Вспомогательные методы и расширения
    /// </summary>
    public static class CombineBase
    {
        /// <summary>
        /// Ключ "Ошибки" для расширений использующихся при рассчетах. 
        /// По данному ключу забирается инфо об ошибках ваыявленных в момент рассчетов.
        /// </summary>
        private const string Errors = "Errors";
        /// <summary>
        /// Ключ "Округление" для общих настроек рассчетов.
        /// </summary>
        public const string CommonRounding = "CommonRounding";
        /// <summary>
        /// Ключ "Тип концентрации" для выбора типа концентраций (Масса, молярные, обьемные+обьмена)
        /// </summary>
        public const string CommonConcType = "CommonConcType";
        /// <summary>
        /// Ключ "Единицы Концентраций" для общих настроек рассчетов.
        /// </summary>
        public const string CommonConcUnit = "CommonConcUnit";
        /// <summary>
        /// Ключ "Градуировочные хроматограммы" для общих настроек рассчетов.
        /// </summary>
        public const string CommonCalibrationChromatograms = "CommonCalibrationChromatograms";
        /// <summary>
        /// Ключ "Температура измерения" для общих настроек рассчетов.
        /// </summary>
        public const string CommonMeasurementTemperature = "CommonMeasurementTemperature";
        /// <summary>
        /// Ключ для настроек рассчетов. Если если существует, значит не используются Хромы
        /// А берется файл подготовленный в DataPreparationModel
        /// </summary>
        public const string DataPreparation = "DataPreparation";
        /// <summary>
        /// Ключ "Типы Отчетов" для менеджера отчетов. 
        /// </summary>
        public const string ReportStyle = "CommonReportStyle";
        /// <summary>
        /// Ключ "Стандарты оформления" для менеджера отчетов. 
        /// </summary>
        public const string ReportStandard = "CommonReportStandard";
        /// <summary>
        /// Ключ паспорта расчетов ГОСТ Р 57851 и СТО 55А (Gost57851Keys).
        /// </summary>
        public const string Gost57851Keys = "Gost57851Keys";
        /// <summary>
        /// Ключ "Справочник" для общих настроек рассчетов.
        /// </summary>
        public const string CommonReference = "CommonReference";
        /// <summary>
        /// Ключи параметров расчетов ДУА (Dha, EN 15199-4, ASTM D7900).
        /// </summary>
        public const string DhaDetector = "DhaDetector";
        public const string DhaOilDensity = "DhaOilDensity";
        public const string DhaToGroupCPlus = "DhaToGroupCPlus";
        public const string DhaGroupPlus = "DhaGroupPlus";
        public const string DhaOctaneNumForUnidentified = "DhaOctaneNumForUnidentified";
        public const string DhaDetailedReportSections = "DhaDetailedReportSections";
        /// <summary>
        /// Ключ "Файл из Excel" - путь к файлу
        /// </summary>
        public const string XlsxFile = "DataPreparationXlsxFile";
        /// <summary>
        /// Параметр "Номер колонки"
        /// </summary>
        public const string ColNumber = "number";
        /// <summary>
        /// Параметр "Название колонки"
        /// </summary>
        public const string ColName = "name";
        /// <summary>
        /// Параметр "Группа колонки"
        /// </summary>
        public const string ColGroup = "group";
        /// <summary>
        /// Параметр "Время колонки"
        /// </summary>
        public const string ColTime = "time";
        /// <summary>
        /// Параметр "Время стандартного колонки"
        /// </summary>
        public const string ColTimeStd = "timeStd";
        /// <summary>
        /// Параметр "Площадь колонки"
        /// </summary>
        public const string ColArea = "area";
        /// <summary>
        /// Параметр "Высота колонки"
        /// </summary>
        public const string ColHeight = "height";
        /// <summary>
        /// Параметр "Концентрация колонки"
        /// </summary>
        public const string ColConc = "conc";
        /// <summary>
        /// Параметр "Погрешность концентрации в колонке"
        /// </summary>
        public const string ColUncert = "uncert";
        /// <summary>
        /// Параметр "Концентрация нормированная колонки"
        /// </summary>
        public const string ColConcNorm = "conc_Norm";
        /// <summary>
        /// Параметр "Погрешность концентрации нормированной в колонке"
        /// </summary>
        public const string ColUncertNorm = "uncert_Norm";
        /// <summary>
        /// Параметр "Концентрация стандартная колонки"
        /// </summary>
        public const string ColConcStd = "concStd";
        /// <summary>
        /// Параметр "Погрешность концентрации стандартной в колонке"
        /// </summary>
        public const string ColUncertStd = "uncertStd";
        /// <summary>
        /// Параметр "Идентификация колонки"
        /// </summary>
        public const string ColIdentification = "identification";
        /// <summary>
        /// Параметр "Детектор колонки"
        /// </summary>
        public const string ColDetector = "detector";
        /// <summary>
        /// Ключ параметра концентрации внутреннего стандарта "Стандарт"
        /// </summary>
        public const string ColStandard = "standard";
        /// <summary>
        /// Общая настройка "Новая страница отчета" - с какой новой страницы будет выводиться отчет этого расчета 
        /// default - NoneNewPage - продолжает выводить с последней (предыдущей)
        /// </summary>
        public const string NewPdfPage = "CommonNewPdfPage";
        /// <summary>
        /// Общая настройка "Значение стандарта" на случай если нет данных по стандарту 
        /// </summary>
        public const string FakeConcStandard = "CommonFakeConcStandard";
        /// <summary>
        /// Общая настройка "Углубление" оригинала концентраций
        /// </summary>
        public const string OriginalK = "CommonOriginalK";
        /// <summary>
        /// Ключ "Предупреждения" для расширений использующихся при рассчетах. 
        /// По данному ключу забирается инфо о возникающих предупреждениях в момент рассчетов.
        /// </summary>
        private const string Notes = "Notes";

        /// <summary>
        /// Глубина чтения одиночной градуировочной хроматограммы
        /// </summary>
        private const ChromatogramPackageDepth SingleChromatogramDepth = (ChromatogramPackageDepth)0x700F;

        /// <summary>
        /// Глубина чтения градуировочных хроматограмм
        /// </summary>
        private const ChromatogramPackageDepth ChromatogramsDepth = (ChromatogramPackageDepth)0x100F;

        /// <summary>
        /// Метод расширения для выборки параметра из расчета.
        /// </summary>
        /// <typeparam name="T">Тип параметра.</typeparam>
        /// <param name="calcs">Коллекция расчетов в которых производится выборка.</param>
        /// <param name="name">Имя расчета.</param>
        /// <param name="key">Ключ параметра.</param>
        /// <param name="def">Значение параметра по умолчанию (в случае если в расчете данного параметра не окажется).</param>
        /// <returns>Найденное значение по данному параметру.</returns>
        public static T GetValue<T>(this IEnumerable<CalculationSettings> calcs, string name, string key, T def = default(T))
        {
            // В коллекции нет расчетов для константного расчета.
            if (!calcs.Any())
            {
                return def;
            }

            // Выбор расчета по имени.
            var calc = calcs.FirstOrDefault(c => c.Name == name);

            // Only the first settings entry with this name is searched, so a later entry with the
            // same name is never read.
            if (calc == null)
            {
                return def;
            }

            // Выбор параметра в расчете.
            var parameter = calc.Parameters.FirstOrDefault(p => p.Name == key);

            // As with the calculation, the first parameter with a matching key wins.
            if (parameter == null)
            {
                return def;
            }

            // The cast performs no conversion, so the stored value must already be of type T. The
            // default is returned only when the calculation or key is absent, not when a present
            // parameter holds null.
            return (T)parameter.Value;
        }
        /// <summary>
        /// Reads the parameter's ValueEx text rather than Value. Every missing case (no settings,
        /// no such calculation, no key, empty ValueEx) collapses to "", so callers cannot tell them
        /// apart.
        /// </summary>
        public static string GetValueEx(this IEnumerable<CalculationSettings> calcs, string name, string key)
        {
            // В коллекции нет расчетов для константного расчета.
            if (!calcs.Any())
            {
                return "";
            }

            // Выбор расчета по имени.
            var calc = calcs.FirstOrDefault(c => c.Name == name);

            if (calc == null)
            {
                return "";
            }

            // Выбор параметра в расчете.
            var parameter = calc.Parameters.FirstOrDefault(p => p.Name == key);

            if (parameter == null || string.IsNullOrEmpty(parameter.ValueEx))
            {
                return "";
            }

            return parameter.ValueEx;
        }

        /// <summary>
        /// Значение по умолчанию для параметров рассчетов 
        /// </summary>
        /// <param name="key">Ключ</param>
        /// <returns>Значение</returns>
        public static double DefaultValue(this string key)
        {
            // Only the pressure-correction key has a non-zero default (20). Every other key, such
            // as "DhaOilDensity", yields 0.
            switch (key)
            {
                case "DataPreparationCorrectionPressure":
                    return 20d;
                default:
                    return 0d;
            }
        }

        /// <summary>
        /// Безопасное приведение строки к типу double
        /// </summary>
        /// <param name="value">строка</param>
        /// <param name="def">значение по умолчанию</param>
        /// <returns>значение</returns>
        public static double ToDoubleSafe(this string value, double def = double.NaN)
        {
            double result;
            // double.TryParse without a culture uses the current culture, so whether "1.5" or
            // "1,5" parses depends on the machine. A null or unparsable string returns def, which
            // is NaN unless given.
            return !double.TryParse(value, out result) ? def : result;
        }

        /// <summary>
        /// Формат округления
        /// </summary>
        /// <param name="calcs">хранилище описания рассчета</param>
        /// <param name="calcName">Имя рассчета (неменяющееся)</param>
        /// <returns>Результат округления</returns>
        public static string GetRoundFormat(this IEnumerable<CalculationSettings> calcs, string calcName)
        {
            // When the rounding parameter is absent, "F3" is used.
            string value = GetValue(calcs, calcName, CommonRounding, "F3");
            // "0" and "R" both map to round-trip formatting. A lowercase "r" does not match here
            // and, failing the pattern below, becomes "G4".
            if (value == "0" || value == "R")
            {
                return "R";
            }

            // The pattern allows exactly one of f, g or e (any case) followed by exactly one
            // digit. So "F2" and "e5" pass unchanged, while "F10" or "N2" fall back to "G4".
            return !Regex.IsMatch(value, "^[fFgGeE]\\d$", RegexOptions.IgnoreCase) ? "G4" : value;
        }

        /// <summary>
        /// Получение коэффициента калибровки по индексу
        /// </summary>
        /// <param name="func">Градуировочная функция</param>
        /// <param name="index">Индекс коэффициента</param>
        /// <returns>Коэффициент</returns>
        public static double GetCalibrationCoeff(this CalibrationFunction func, int index = 0)
        {
            // A null function matches no type pattern and lands in default, giving NaN.
            switch (func)
            {
                case PolynomialCalibrationFunction polynomial:
                    // For a polynomial the index selects the coefficient. For example, with K =
                    // [0.1, 2.5], index 1 gives 2.5 and index 2 gives NaN.
                    return index >= polynomial.K.Count ? double.NaN : polynomial.K[index];
                case AverageCalibrationFunction average:
                    // Average and tabular functions hold one coefficient, so the index is ignored
                    // and the same K comes back for any index.
                    return average.K;
                case TabularCalibrationFunction tabular:
                    return tabular.K;
                default:
                    return double.NaN;
            }
        }

        /// <summary>
        /// True only when the calculation stores true under the new-page key. A missing key gives
        /// false, meaning the report continues on the current page.
        /// </summary>
        public static bool IsNewPage(this IEnumerable<CalculationSettings> calcs, string calcName)
        {
            return GetValue(calcs, calcName, NewPdfPage, false);
        }

        /// <summary>
        /// Создание хроматограмм из файла Excel, подготовленного заранее.
        /// Формат Excel - файла:
        /// -----------------------------------------------------------------------------
        /// Лист "settings" пропускается. Каждый другой лист - хроматограмма,
        /// номер которой берется из имени листа; "#" в имени означает градуировочную.
        /// B2 - тип расчета, B3 - имя образца, B4 - объем (по умолчанию 1),
        /// B5 - базовый параметр количественного расчета, B6 - "no" отключает нормировку.
        /// *channels - имена каналов, под ними частота и точки сигнала.
        /// *peaks - строка заголовков параметров пиков, под ней строки пиков.
        /// -----------------------------------------------------------------------------
        /// </summary>
        /// <param name="calcs">Расчеты</param>
        /// <param name="data">Данные для последующих рассчетов</param>
        /// <param name="isNeedCalibration">Выбирать градуировочные листы (имя содержит #)</param>
        /// <returns>Список хроматограмм</returns>
        public static List<Welnovel.Chromatogram.Model.Chromatogram> CreateDataFromXlsx(
            this IEnumerable<CalculationSettings> calcs,
            CombineData data,
            bool isNeedCalibration = false)
        {
            // The list is returned as is on every exit path, so callers get an empty list rather
            // than null when nothing is imported.
            var result = new List<Welnovel.Chromatogram.Model.Chromatogram>();
            string xlsxFile = GetValue(calcs, DataPreparation, XlsxFile, "");
            // A missing or nonexistent path returns silently, with no message added to Extras.
            if (string.IsNullOrEmpty(xlsxFile) || !File.Exists(xlsxFile))
            {
                return result;
            }

            // Any exception while reading stops the loop. Chromatograms already added stay in the
            // returned list.
            try
            {
                ExcelWorkbook workbook = new ExcelPackage(new FileInfo(xlsxFile)).Workbook;
                // This flag lives outside the loop, so the B6 cell of the last sheet processed
                // decides the single "recalc_conc_Norm" value. If no sheet is processed, it stays
                // true.
                var normalization = true;
                foreach (ExcelWorksheet worksheet in workbook.Worksheets)
                {
                    if (worksheet.Name == "settings")
                    {
                        continue;
                    }

                    // A "#" anywhere in the sheet name marks the sheet as calibration.
                    var calibration = worksheet.Name.Contains("#");
                    // Since && binds before ||, the first clause is covered by the second. The net
                    // rule is that a sheet is kept only when its calibration flag equals
                    // isNeedCalibration.
                    if (!calibration && isNeedCalibration || calibration != isNeedCalibration)
                    {
                        continue;
                    }

                    int numberChrom;
                    // The number is the sheet name with "#" removed. "#12" gives 12, while an
                    // unparsable name such as "abc" leaves 0.
                    int.TryParse(worksheet.Name.Replace("#", ""), out numberChrom);
                    // These direct casts require a text cell for B2, B3 and B5 and a double cell
                    // for B4. A cell of another type throws and is handled by the catch below.
                    var calcType = (string)worksheet.Cells[2, 2].Value ?? "";
                    var sampleName = (string)worksheet.Cells[3, 2].Value ?? "";
                    var volume = (double)(worksheet.Cells[4, 2].Value ?? 1d);
                    var basicPress = (string)worksheet.Cells[5, 2].Value ?? "";
                    // The test is a lowercase substring check for "no". "No" and "none" disable
                    // normalization, but so does any text containing those letters, for example
                    // "normal".
                    normalization = !((string)worksheet.Cells[6, 2].Value ?? "").ToLower().Contains("no");
                    // Holds {row, column} of the "*channels" marker, or {0, 0} when the sheet has
                    // none.
                    var addrChannels = GetCellAddress(worksheet, "*channels");
                    var purpose = calibration ? ChromatogramPurpose.Calibration : ChromatogramPurpose.Analysis;
                    // Each sheet gets the current time plus five minutes per chromatogram number,
                    // so numbers 1 and 2 are dated five minutes apart. The date also feeds the
                    // provider file name.
                    var analyseDate = DateTime.Now;
                    analyseDate = analyseDate.AddMinutes(numberChrom * 5);
                    // Builds a .chrx path under the projects folder whose name is the formatted
                    // date plus the number padded to four digits, for example " 0007.chrx" after
                    // the date for number 7. Only the path is stored; nothing is written to it
                    // here.
                    var provider = Path.Combine(
                       Analytic3DataPath.Projects,
                       $"{analyseDate:yyyy-MM-dd HH-mm-ss} {numberChrom:D4}.chrx");
                    Welnovel.Chromatogram.Model.Chromatogram chrom = new Welnovel.Chromatogram.Model.Chromatogram
                    {
                        Purpose = purpose,
                        Number = numberChrom,
                        AnalyseDate = analyseDate,
                        Channels = new Channels(),
                        Provider = provider,
                        CalcType = new CalcType { Id = calcType },
                        Sample = new ChromatogramSample
                        {
                            Name = sampleName,
                            Volume = new DeltaValue
                            {
                                Value = volume
                            }
                        },
                        ProcessQuantitation = new ProcessQuantitation { Basic = basicPress }
                    };
                    // Channels must be built before peaks, because SetPeaksFromXlsx places each
                    // peak into a channel by detector name and uses the channel marker row as its
                    // lower bound.
                    var channels = GetChannelsFromXlsx(worksheet, addrChannels);
                    SetPeaksFromXlsx(worksheet, addrChannels, channels);
                    chrom.Channels = channels;
                    result.Add(chrom);
                }

                // The import confirmation is recorded in the Errors group under its own key.
                // AddOrSet keeps one entry per key across repeated imports.
                var message = string.Format(Resources.DataPreparationXlsxImported, xlsxFile);
                data.Extras.AddOrSet(new Extra
                {
                    Group = Errors,
                    Key = "DataPreparationXlsxImported",
                    Value = message
                });
                // This extra carries no Group. It passes the normalization choice to later
                // calculations as a bool.
                data.Extras.AddOrSet(new Extra
                {
                    Key = "recalc_conc_Norm",
                    Value = normalization
                });
            }
            catch
            {
                // Every exception, whatever its cause, is reported with the "open in another
                // application" message under the Errors group.
                var message = string.Format(Resources.DataPreparationXlsxOpenInAnotherApp, xlsxFile);
                data.Extras.AddOrSet(new Extra
                {
                    Group = Errors,
                    Key = "DataPreparationXlsxOpenInAnotherApp",
                    Value = message
                });
            }

            return result;
        }

        /// <summary>
        /// Scans the used range row by row, left to right, for the first cell whose text equals the
        /// key exactly. It returns 1-based {row, column}, or {0, 0} when the key is not found;
        /// callers test element 0 for that.
        /// </summary>
        private static int[] GetCellAddress(ExcelWorksheet worksheet, string key)
        {
            var endRow = worksheet.Dimension.End.Row;
            var endCol = worksheet.Dimension.End.Column;
            for (var r = 1; r <= endRow; r++)
            {
                for (var c = 1; c <= endCol; c++)
                {
                    var current = (worksheet.Cells[r, c].Value)?.ToString();
                    if (current == null || current != key)
                    {
                        continue;
                    }

                    return new[] { r, c };
                }
            }

            return new int[2];
        }

        /// <summary>
        /// The marker's own column is not used. The row after the marker is read across every
        /// column, and each non-empty cell there names a channel.
        /// </summary>
        private static Channels GetChannelsFromXlsx(ExcelWorksheet worksheet, int[] addrChannels)
        {
            Channels result = new Channels();
            if (addrChannels[0] == 0)
            {
                return result;
            }

            // For a marker at row 10: channel names are read from row 11, frequency from row 12,
            // and samples from row 13 downward.
            var endRow = worksheet.Dimension.End.Row;
            var endCol = worksheet.Dimension.End.Column;
            var rowIndex = addrChannels[0] + 1;
            for (var col = 1; col <= endCol; col++)
            {
                var name = (worksheet.Cells[rowIndex, col].Value)?.ToString();
                if (string.IsNullOrEmpty(name))
                {
                    continue;
                }

                // The frequency cell must hold a number. An empty or text cell throws and aborts
                // the whole import through the caller's catch.
                var freq = (double)worksheet.Cells[rowIndex + 1, col].Value;
                var channel = new Channel
                {
                    Name = name,
                    IsIntegrable = true,
                    Peaks = new Peaks(),
                    Samples = new Samples
                    {
                        Frequency = freq,
                        Data = new List<double>(),
                        StartTime = 0d
                    }
                };
                // Samples are read down the column and stop at the first empty cell, so a gap cuts
                // off the rest of the signal.
                for (var row = rowIndex + 2; row <= endRow; row++)
                {
                    var data = worksheet.Cells[row, col].Value;
                    if (data == null)
                    {
                        break;
                    }

                    channel.Samples.Data.Add((double)data);
                }

                result.Add(channel);
            }

            return result;
        }

        /// <summary>
        /// Peaks lie between the "*peaks" marker and the "*channels" marker. With no "*peaks"
        /// marker, nothing is added.
        /// </summary>
        private static void SetPeaksFromXlsx(ExcelWorksheet worksheet, int[] addrChannels, Channels channels)
        {
            var addr = GetCellAddress(worksheet, "*peaks");
            if (addr[0] == 0)
            {
                return;
            }

            // The row after the marker holds parameter headers, and peak rows follow it. For
            // example, "*peaks" at row 8 and "*channels" at row 20 give headers on row 9 and peaks
            // on rows 10 to 19.
            var startRow = addr[0] + 1;
            // Without a channel marker, peaks run to the sheet's last row. If the channel marker
            // sits above the peak marker, the range is empty and no peaks are read.
            var endRow = addrChannels[0] == 0 ? worksheet.Dimension.End.Row : addrChannels[0] - 1;
            var endCol = worksheet.Dimension.End.Column;
            var names = new List<string>();
            // Header texts are kept by position. A non-text header cell becomes null and matches
            // no case below, so that column is ignored.
            for (var col = 0; col < endCol; col++)
            {
                names.Add(worksheet.Cells[startRow, col + 1].Value as string);
            }

            // Every row in the range yields a peak, including a row whose cells are all empty; it
            // gets the defaults below.
            for (var r = startRow + 1; r <= endRow; r++)
            {
                double number = 0;
                string name = "";
                string group = "";
                double time = 0;
                double timeStd = 0;
                double area = 0;
                double height = 0;
                double conc = 0;
                double uncert = 0;
                double concNorm = 0;
                double uncertNorm = 0;
                double concStd = 0;
                double uncertStd = 0;
                // The default detector name is used when the row has no detector value. If no
                // channel has that name, the peak falls back to the first channel.
                var detector = "TEST-1";
                string std = "";
                PeakIdentification identification = PeakIdentification.Usual;
                for (var c = 0; c < names.Count; c++)
                {
                    var value = worksheet.Cells[r, c + 1].Value;
                    if (value == null)
                    {
                        continue;
                    }

                    // Header matching is exact and case-sensitive against the column-key
                    // constants, and columns with unknown headers are skipped. Numeric columns
                    // must hold numbers and text columns text, or the cast throws.
                    switch (names[c])
                    {
                        case ColNumber:
                            number = (double)value;
                            break;
                        case ColName:
                            name = (string)value;
                            break;
                        case ColGroup:
                            group = (string)value;
                            break;
                        case ColTime:
                            time = (double)value;
                            break;
                        case ColTimeStd:
                            timeStd = (double)value;
                            break;
                        case ColArea:
                            area = (double)value;
                            break;
                        case ColHeight:
                            height = (double)value;
                            break;
                        case ColConc:
                            conc = (double)value;
                            break;
                        case ColUncert:
                            uncert = (double)value;
                            break;
                        case ColConcNorm:
                            concNorm = (double)value;
                            break;
                        case ColUncertNorm:
                            uncertNorm = (double)value;
                            break;
                        case ColConcStd:
                            concStd = (double)value;
                            break;
                        case ColUncertStd:
                            uncertStd = (double)value;
                            break;
                        case ColIdentification:
                            // Any text other than the three listed words, including "target",
                            // gives Usual.
                            identification = PeakIdentification.Usual;
                            switch ((string)value)
                            {
                                case "reper":
                                    identification = PeakIdentification.Reper;
                                    break;
                                case "undetected":
                                    identification = PeakIdentification.Undetected;
                                    break;
                                case "confirm":
                                    identification = PeakIdentification.Confirmative;
                                    break;
                            }

                            break;
                        case ColDetector:
                            detector = (string)value;
                            break;
                        case ColStandard:
                            std = (string)value;
                            break;
                    }
                }

                // Mapping: the standard time goes into Retention with a 5 percent window, the
                // standard concentration and uncertainty into Concentration, and area, height,
                // concentration and time into Calculation. Calculation2 gets the same area,
                // concentration and time, but not height.
                Peak peak = new Peak
                {
                    OrdinalNumber = number,
                    Name = name,
                    Group = group,
                    Standard = std,
                    Points = new PeakPoints(),
                    Retention = new PeakRetention
                    {
                        Time = new PercentValue { Value = timeStd, Percent = 5 }
                    },
                    Concentration = new PeakConcentration { Value = concStd, Delta = uncertStd },
                    Calculation = new PeakCalculation
                    {
                        Area = area,
                        Height = height,
                        Concentration = new DeltaValue { Value = conc, Delta = uncert },
                        Time = time,
                    },
                    Calculation2 = new PeakCalculation2
                    {
                        Area = area,
                        Concentration = new DeltaValue { Value = conc, Delta = uncert },
                        Time = time,
                    },
                    Identification = identification,
                    Extras = new Extras()
                };
                // The normalized concentration and uncertainty have no Peak property, so they are
                // kept as peak extras under the column-key names.
                peak.Extras.AddOrSet(new Extra { Key = ColConcNorm, Value = concNorm });
                peak.Extras.AddOrSet(new Extra { Key = ColUncertNorm, Value = uncertNorm });
                // Matches the channel by detector name, else takes the first channel. With no
                // channels at all the peak is dropped.
                var channel = channels.FirstOrDefault(c => c.Name == detector) ?? channels.FirstOrDefault();
                channel?.Peaks.Add(peak);
            }
        }

        /// <summary>
        /// Возвращает градуировочную хроматограмму
        /// </summary>
        /// <param name="calcs">Описательные классы рассчета</param>
        /// <param name="data">Данные для последующих рассчетов</param>
        /// <param name="calcName">Ключ рассчета</param>
        /// <param name="key">Ключ общей настройки рассчета</param>
        /// <returns>Хроматограмма</returns>
        public static Welnovel.Chromatogram.Model.Chromatogram GetAdditionalChromatogram(
            this IEnumerable<CalculationSettings> calcs,
            CombineData data,
            string calcName,
            string key = CommonCalibrationChromatograms)
        {
            // The project's ".chromatograms" folder is the only source here. Unlike the plural
            // method, the DataPreparation workbook is not consulted.
            var chromDirectory = Path.Combine(data.Project, ".chromatograms");
            if (!Directory.Exists(chromDirectory))
            {
                return null;
            }

            var calibration = GetValue(calcs, calcName, key, "");
            if (string.IsNullOrEmpty(calibration))
            {
                return null;
            }

            // Only the first item is used: spaces become commas and the split is on commas, so "5
            // 6" yields "5" and the mask "*5.chrx". Unlike the plural method, the number is
            // not padded to four digits.
            var condition = calibration.Replace(" ", ",").Split(new[] { ',' }).Distinct().FirstOrDefault();
            // The mask matches any file ending in the item, so "*5.chrx" also matches names ending
            // in 15 or 0105.
            var chromFiles = Directory.GetFiles(chromDirectory, "*" + condition + ".chrx").ToArray();
            if (chromFiles.Length < 1)
            {
                return null;
            }

            // Only the first matching path is deserialized, at the single-chromatogram depth.
            ChromatogramPackage pack = ChromatogramPackageSerializer.Deserialize(chromFiles.FirstOrDefault(), SingleChromatogramDepth);
            // The date bookkeeping is done on a one-item list so it follows the same path as the
            // plural method.
            data.SaveMaxChromatogramDate(new List<Welnovel.Chromatogram.Model.Chromatogram> { pack.Chromatogram });
            return pack.Chromatogram;
        }

        /// <summary>
        /// Возвращает градуировочные хроматограммы
        /// </summary>
        /// <param name="calcs">Описательные классы рассчета</param>
        /// <param name="calcName">Ключ рассчета</param>
        /// <param name="data">Данные для последующих рассчетов</param>
        /// <param name="key">Ключ общей настройки рассчета</param>
        /// <returns>Хроматограммы</returns>
        public static List<Welnovel.Chromatogram.Model.Chromatogram> GetAdditionalChromatograms(
            this IEnumerable<CalculationSettings> calcs,
            CombineData data,
            string calcName,
            string key = CommonCalibrationChromatograms)
        {
            // A DataPreparation workbook takes priority. When one is set, calibration sheets come
            // from it and the chromatogram folder is not read.
            var xlsxFile = GetValue(calcs, DataPreparation, XlsxFile, "");
            var result = new List<Welnovel.Chromatogram.Model.Chromatogram>();
            if (string.IsNullOrEmpty(xlsxFile))
            {
                var chromDirectory = Path.Combine(data.Project, ".chromatograms");
                if (!Directory.Exists(chromDirectory))
                {
                    // This return and the one below skip SaveMaxChromatogramDate, which only runs
                    // when the method reaches its end.
                    return result;
                }

                // Explicit file names in ValueEx take precedence over chromatogram numbers in
                // Value.
                var files = GetValueEx(calcs, calcName, key);
                if (string.IsNullOrEmpty(files))
                {
                    var calibration = GetValue(calcs, calcName, key, "");
                    if (string.IsNullOrEmpty(calibration))
                    {
                        return result;
                    }

                    // Spaces become commas before splitting, so "5, 12" splits into "5", "" and
                    // "12". The empty item is padded below to "0000".
                    foreach (var c in calibration.Replace(" ", ",").Split(new[] { ',' }).Distinct())
                    {
                        var condition = c;
                        // Numbers are left-padded to four digits, so "5" gives the mask
                        // "*0005.chrx" and "12345" is used unchanged.
                        while (condition.Length < 4)
                        {
                            condition = "0" + condition;
                        }

                        var chromFiles = Directory.GetFiles(chromDirectory, "*" + condition + ".chrx").ToArray();
                        if (chromFiles.Length < 1)
                        {
                            continue;
                        }

                        // Every file matching the mask is loaded, not only the first as in the
                        // singular method.
                        result.AddRange(
                            chromFiles.Select(
                                    file => ChromatogramPackageSerializer.Deserialize(file, ChromatogramsDepth))
                                .Select(pack => pack.Chromatogram));
                    }
                }
                else
                {
                    // ValueEx holds "|"-separated file names relative to the chromatogram folder,
                    // for example "a.chrx|b.chrx".
                    var chromatograms = files.Split('|').Select(f => Path.Combine(chromDirectory, f));
                    if (chromatograms.Any())
                    {
                        result.AddRange(
                            chromatograms.Select(
                                    file => ChromatogramPackageSerializer.Deserialize(file, ChromatogramsDepth))
                                .Select(pack => pack.Chromatogram));
                    }
                }
            }
            else
            {
                // Reuses the workbook import with calibration sheets only, that is sheets whose
                // names contain "#".
                result = CreateDataFromXlsx(calcs, data, true);
            }

            // Called even when the list is empty, for example when no file matched any number.
            data.SaveMaxChromatogramDate(result);
            return result;
        }

        #region Технологический блок

        /// <summary>
        /// Добавляет предупреждение в экстру
        /// </summary>
        /// <param name="data">Данные для последующих рассчетов</param>
        /// <param name="noteType">тип предупреждения</param>
        /// <param name="key">ключ</param>
        /// <param name="msg">сообщение</param>
        /// <param name="list">хранилище</param>
        public static void AddNote(
            this CombineData data,
            NoteType noteType,
            string key,
            string msg,
            IEnumerable<string> list = null)
        {
            // The list is joined into the message's placeholder only when it has items. For
            // example, "Missing {0}" with ["A","B","A"] becomes "Missing A, B". Otherwise the
            // message is stored unformatted.
            if (list != null && list.Any())
            {
                msg = string.Format(msg, string.Join(", ", list.Distinct()));
            }

            // The lookup is by key alone across all groups. The first note with a key wins, and
            // later calls with the same key are dropped, even with a different type or text.
            if (data.Extras.FirstOrDefault(e => e.Key == key) == null)
            {
                // Предупреждение добавляется только один раз.
                data.Extras.Add(new Extra { Group = noteType.ToString(), Key = key, Value = msg });
            }
        }

        /// <summary>
        /// Finds an entry by group and key. A new entry is built from baseMsg with addMsg1 as {0}
        /// and addMsg2 as {1}. An existing entry only gets addMsg2 appended, and addMsg1 is
        /// ignored.
        /// </summary>
        public static void Add2Messages(
            this Extras extras,
            string key,
            string baseMsg,
            string addMsg1,
            string addMsg2 = "",
            string group = Errors)
        {
            var extra = extras.FirstOrDefault(e => e.Group == group && e.Key == key);
            if (extra == null)
            {
                extras.Add(
                    new Extra
                    {
                        Group = group,
                        Key = key,
                        Value = string.Format(baseMsg, addMsg1, addMsg2)
                    });
            }
            else
            {
                // The check is a substring test. With "Peaks ch1: A", adding "B" gives "Peaks ch1:
                // A, B" and adding "A" changes nothing. An empty addMsg2, or one such as "1" that
                // already occurs in "ch1", is never appended.
                if (!extra.Value.ToString().Contains(addMsg2))
                {
                    extra.Value = extra.Value + ", " + addMsg2;
                }
            }
        }

        public static void OutputTestData(
            this CombineData data,
            bool isTestMode,
            List<PeakWrapper> allPeaks,
            string id,
            string suffix = "")
        {
            // Outside test mode nothing is written.
            if (!isTestMode)
            {
                return;
            }

            // The file goes to the common application data folder, under Welnovel\Analytic31,
            // named by id plus suffix. An existing file is deleted first, so each run starts a
            // fresh workbook.
            var filename = "Welnovel\\Analytic31\\" + id + suffix + ".xlsx";
            var xlsxPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), filename);
            var dir = Path.GetDirectoryName(xlsxPath) ?? "";
            try
            {
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }

                if (File.Exists(xlsxPath))
                {
                    File.Delete(xlsxPath);
                }

                ExcelPackage excelPackage = new ExcelPackage(new FileInfo(xlsxPath));
                // One sheet per chromatogram number, in ascending order and named by that number.
                foreach (IGrouping<int, PeakWrapper> group in allPeaks.GroupBy(g => g.ChromNumber).OrderBy(g => g.Key))
                {
                    List<PeakWrapper> headWrapperss = allPeaks.Where(p => p.ChromNumber == @group.Key).ToList();
                    ExcelWorksheet worksheet = excelPackage.Workbook.Worksheets[$"{@group.Key}"]
                                               ?? excelPackage.Workbook.Worksheets.Add($"{@group.Key}");
                    worksheet.Row(1).Style.Font.Bold = true;
                    worksheet.Cells[1, 1].Value = "Component";
                    worksheet.Cells[1, 2].Value = "Area";
                    worksheet.Cells[1, 3].Value = "Height";
                    worksheet.Cells[1, 4].Value = "Conc";
                    worksheet.Cells[1, 5].Value = "Uncert";
                    worksheet.Cells[1, 6].Value = "ConcAverage";
                    worksheet.Cells[1, 7].Value = "UncertAverage";
                    worksheet.Cells[1, 8].Value = "ConcMass";
                    worksheet.Cells[1, 9].Value = "ConcMolar";
                    worksheet.Cells[1, 10].Value = "ConcVolume";
                    worksheet.Cells[1, 11].Value = "ConcMassAverage";
                    worksheet.Cells[1, 12].Value = "ConcMolarAverage";
                    worksheet.Cells[1, 13].Value = "ConcVolumeAverage";
                    var j = 14;
                    // Extra columns start at 14. Their headers come from the first peak of the
                    // group: each extra whose key contains id, with id removed from the name.
                    foreach (Extra extra in headWrapperss[0].Extras.Where(e => e.Key.Contains(id)))
                    {
                        var key = extra.Key.Replace(id, "");
                        worksheet.Cells[1, j].Value = key;
                        j++;
                    }

                    var row = 2;
                    foreach (PeakWrapper peakWrapper in headWrapperss)
                    {
                        IEnumerable<Extra> extras = peakWrapper.Extras.Where(e => e.Key.Contains(id));
                        worksheet.Cells[row, 1].Value = peakWrapper.Name;
                        worksheet.Cells[row, 2].Value = peakWrapper.Area;
                        worksheet.Cells[row, 3].Value = peakWrapper.Height;
                        worksheet.Cells[row, 4].Value = peakWrapper.Conc.Value;
                        worksheet.Cells[row, 5].Value = peakWrapper.Conc.Delta;
                        worksheet.Cells[row, 6].Value = peakWrapper.Conc2.Value;
                        worksheet.Cells[row, 7].Value = peakWrapper.Conc2.Delta;
                        worksheet.Cells[row, 8].Value = peakWrapper.ConcMass;
                        worksheet.Cells[row, 9].Value = peakWrapper.ConcMolar;
                        worksheet.Cells[row, 10].Value = peakWrapper.ConcVolume;
                        worksheet.Cells[row, 11].Value = peakWrapper.ConcMass2;
                        worksheet.Cells[row, 12].Value = peakWrapper.ConcMolar2;
                        worksheet.Cells[row, 13].Value = peakWrapper.ConcVolume2;
                        j = 14;
                        // Extra values are written in each peak's own order. They line up with the
                        // headers only when every peak in the group has the same id extras in the
                        // same order.
                        foreach (Extra extra in extras)
                        {
                            worksheet.Cells[row, j].Value = extra.Value;
                            j++;
                        }

                        row++;
                    }
                }

                excelPackage.Save();
                // Opens the saved workbook with the system. A failure here or anywhere above is
                // swallowed by the catch below.
                System.Diagnostics.Process.Start(xlsxPath);
            }
            catch
            {
                // Ошибки вывода тестовых данных игнорируются.
            }
        }

        /// <summary>
        /// Non-strict check that compares the list with its ascending and descending sorts. [1,1,2]
        /// and [3,2,2] pass, [1,3,2] fails, and an empty or single-item list passes.
        /// </summary>
        public static bool IsMonotone(this List<double> values)
        {
            var asc = values.OrderBy(v => v).ToList();
            var desc = values.OrderByDescending(v => v).ToList();
            return values.SequenceEqual(asc) || values.SequenceEqual(desc);
        }

        public static Channel FindChannel(this Channels channels, string detector)
        {
            // With a detector name, or when the number of integrable channels is not exactly one,
            // the channel comes from the indexer. Only an empty detector with exactly one
            // integrable channel picks that channel directly.
            return !string.IsNullOrEmpty(detector) || channels.Count(c => c.IsIntegrable) != 1
                       ? channels[detector]
                       : channels.Single(c => c.IsIntegrable);
        }

        public static string GetProjectPath(this string provider)
        {
            // After UnPrefix the path is taken up two directory levels. For example,
            // "C:\P\Proj\.chromatograms\a.chrx" gives "C:\P\Proj". A null at either level becomes
            // "".
            return Path.GetDirectoryName(Path.GetDirectoryName(Utils.UnPrefix(provider)) ?? "") ?? "";
        }

        public static string GetProjectName(this string provider)
        {
            // The last folder of the project path, so the example above gives "Proj".
            return Path.GetFileName(provider.GetProjectPath());
        }

        public static bool IsRefSynonim(this CombineData data, string id, string name1, string name2)
        {
            // When no reference has this id, the default pair has a null Value and the method
            // returns false, even when the two names are identical.
            var components = data.References.FirstOrDefault(r => r.Key == id).Value;
            if (components == null)
            {
                return false;
            }

            // Both names are normalized with ToSynonym before any comparison. Normalized names
            // that are equal ignoring case count as synonyms without a component lookup.
            var nameConv1 = name1.ToSynonym();
            var nameConv2 = name2.ToSynonym();
            if (string.Equals(nameConv1, nameConv2, StringComparison.CurrentCultureIgnoreCase))
            {
                return true;
            }

            // Only the first component listing name1 among its names is considered. The method
            // returns true only if that same component also lists name2.
            var component = components.FirstOrDefault(c => c.Names.Any(
                n => string.Equals(n.ToSynonym(), nameConv1, StringComparison.InvariantCultureIgnoreCase)));
            if (component == null)
            {
                return false;
            }

            return component.Names.Any(
                n => string.Equals(n.ToSynonym(), nameConv2, StringComparison.CurrentCultureIgnoreCase));
        }

        public static bool IsRefSynonim(this ReferencePackage reference, string name1, string name2)
        {
            // Same test as the overload above, but over one reference package's components. Null
            // components give false.
            var components = reference.Components;
            if (components == null)
            {
                return false;
            }

            var nameConv1 = name1.ToSynonym();
            var nameConv2 = name2.ToSynonym();
            if (string.Equals(nameConv1, nameConv2, StringComparison.CurrentCultureIgnoreCase))
            {
                return true;
            }

            // Finding name1 ignores case with the invariant culture; the name2 check below uses
            // the current culture.
            var component = components.FirstOrDefault(c => c.Names.Any(
                n => string.Equals(n.ToSynonym(), nameConv1, StringComparison.InvariantCultureIgnoreCase)));
            if (component == null)
            {
                return false;
            }

            return component.Names.Any(
                n => string.Equals(n.ToSynonym(), nameConv2, StringComparison.CurrentCultureIgnoreCase));
        }

        #endregion
    }
}
