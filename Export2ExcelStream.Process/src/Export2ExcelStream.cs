/*
 * Appends one row per processed chromatogram to an Excel workbook through OfficeOpenXml, with the
 * file name built from a settings template that holds date and sample placeholders. Run resolves
 * the file, opens or creates the first worksheet and writes the header block on a new sheet. It
 * then finds the target row by matching the analysis date in column 1, overwriting a matching row
 * or appending after the last one. SetDataToRow fills one cell per configured ExportParam from the
 * chromatogram, a peak, raw channel samples or a combine-results file, and GetMinMaxAvg refreshes
 * per-column statistics in rows 3 to 7. The combine results are loaded into a static field at the
 * start of Run and read during SetDataToRow, so that order matters.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using Welnovel.Analytic3.SourceProcess;
using Export2ExcelStream.Properties;
using Welnovel.Chromatogram.Manager;
using Welnovel.Chromatogram.Model;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Chromatogram.Model.Helpers;
using OfficeOpenXml;

namespace Export2ExcelStream
{
    /// <summary>
    /// Registers the plugin under the id constant, which the constructor also assigns to Id.
    /// </summary>
    [PluginExport(id)]
    public class Export2ExcelStream : BaseProcess
    {
        /// <summary>
        /// First data row; rows 2 to 7 are addressed as RowStart-6 to RowStart-1 for the column
        /// headers and the minimum, minimum date, maximum, maximum date and average rows.
        /// </summary>
        private const int RowStart = 8;

        public const string id = "Rennodex.Chromatogram.Export2ExcelStream.Id";
        /// <summary>
        /// ExportParam.Type values matched by the switch in SetDataToRow; a type of "date" gets no
        /// column because column 1 always holds the analysis date.
        /// </summary>
        public const string ParamNumber = "number";
        public const string ParamSampleName = "sampleName";
        public const string ParamSampleLocation = "sampleLocation";
        public const string ParamSampleDate = "sampleDate";
        public const string ParamPeakTime = "peakTime";
        public const string ParamPeakConc = "peakConc";
        public const string ParamPeakArea = "peakArea";
        public const string ParamPeakHeight = "peakHeight";
        public const string ParamPeakResolution = "peakResolution";
        public const string ParamPeakWidth = "peakWidth";
        public const string ParamPeakAsymmetry = "peakAsymmetry";
        public const string ParamPeakPlates = "peakPlates";
        public const string ParamPeakPlatesPerMeter = "peakPlatesPerMeter";
        public const string ParamPeakSignalNoise = "peakSignalNoise";
        public const string ParamPeakFormulaResult = "peakFormulaResult";
        public const string ParamChannelPeak = "channelPeak";
        public const string ParamChannelTime = "channelTime";
        public const string ParamCombine = "combine";
        public ObservableCollection<ExportParam> ExportParams;

        /// <summary>
        /// Placeholders replaced in the OutputFileName template by InitFileName.
        /// </summary>
        public const string VarYearMonth = "{YYYY-MM}";
        public const string VarYearMonthDay = "{YYYY-MM-DD}";
        public const string VarSampleName = "{SampleName}";
        public const string VarSampleLocation = "{SampleLocation}";
        private const string Exported = "exported";

        /// <summary>
        /// Shared by all instances; replaced at the start of each Run and read by
        /// GetCombineCalcParam, null when no combine file was found.
        /// </summary>
        private static List<KeyValuePair<string, object>> _combineResult;

        public Export2ExcelStream()
            : base(Resources.ProcessName)
        {
            Use = PluginUse.ProcessingProcess;
            Icon = Resources.Plugin_Icon;
            Group = Resources.ProcessGroup;
            Id = id;
        }

        /// <summary>
        /// Returns without saving when the output folder can't be created, the worksheet is
        /// missing, or an earlier row for the same analysis date was already exported; those early
        /// returns also skip the final IsExported update.
        /// </summary>
        protected override void Run(PluginData data, Extras settings, ILog log, Action checkChancel)
        {
            var set = new Export2ExcelStreamSettings(Id, data, settings);
            try
            {
                // Loaded before any cells are written because ParamCombine columns read it through
                // GetCombineCalcParam.
                _combineResult = GetCombineResult(data.Package.Chromatogram.Provider);

                var fileName = InitFileName(set, data.Package.Chromatogram);
                if (string.IsNullOrEmpty(fileName))
                {
                    log.Error(Resources.ErrorOutputFolderCreation);
                    return;
                }
                var exportParams = LoadFromString(set.ExportParams);
                var date = data.Package.Chromatogram.AnalyseDate;

                var excelPackage = new ExcelPackage(new FileInfo(fileName));
                var workbook = excelPackage.Workbook;
                // Takes the first existing worksheet whatever its name, adding one named "Data"
                // only when the workbook has none.
                var worksheet = (workbook.Worksheets.FirstOrDefault()) ?? workbook.Worksheets.Add("Data");
                if (worksheet == null)
                {
                    log.Error(Resources.ErrorWorksheetCreation);
                    return;
                }

                // Dimension is null for an empty sheet, so a new file starts at row 1 and gets the
                // header block.
                var row = worksheet.Dimension != null ? worksheet.Dimension.End.Row : 1;
                var col = 2;

                if (row == 1)
                {
                    // Row 1 holds the covered interval: column 2 keeps the first analysis date,
                    // and column 3 is moved forward by SetDataToRow on each export.
                    worksheet.Cells[1, 1].Value = Resources.Interval;
                    worksheet.Cells[1, 2].Value = date;
                    worksheet.Cells[1, 2].Style.Numberformat.Format = "yyyy-MM-dd HH:mm:ss";
                    worksheet.Cells[1, 3].Value = date;
                    worksheet.Cells[1, 3].Style.Numberformat.Format = "yyyy-MM-dd HH:mm:ss";

                    worksheet.Cells[3, 1].Value = Resources.Minimum;
                    worksheet.Cells[4, 1].Value = Resources.Date;
                    worksheet.Cells[4, 1].Style.Numberformat.Format = "yyyy-MM-dd HH:mm:ss";
                    worksheet.Cells[5, 1].Value = Resources.Maximum;
                    worksheet.Cells[6, 1].Value = Resources.Date;
                    worksheet.Cells[6, 1].Style.Numberformat.Format = "yyyy-MM-dd HH:mm:ss";
                    worksheet.Cells[7, 1].Value = Resources.Average;

                    // Header columns start at 2 and skip "date" entries in the same way as
                    // SetDataToRow, so each value lands under its own header.
                    foreach (var exportParam in exportParams)
                    {
                        if (exportParam.Type == "date")
                            continue;
                        worksheet.Cells[RowStart - 6, col++].Value = exportParam.Header;
                    }
                    row = RowStart;
                }
                else
                {
                    // Searches data rows for one whose column-1 date equals this analysis date to
                    // the second; with data in rows 8 to 10 and a match in row 9, row becomes 8
                    // and then 9 after the increment, so row 9 is overwritten, while no match
                    // leaves row at 10 and the increment appends at 11.
                    for (var i = RowStart; i <= row; i++)
                    {
                        // Reads column 1 as an OLE Automation date number and compares both dates
                        // as text at second precision.
                        var currentDate = DateTime.FromOADate((double)(worksheet.Cells[i, 1]).Value).ToString("yyyy-MM-dd HH:mm:ss");
                        var date1 = date.ToString("yyyy-MM-dd HH:mm:ss");
                        if (currentDate == date1)
                        {
                            // A match in the last row may always be overwritten, but a match in an
                            // earlier row is refused while IsExported is set; the action handed to
                            // log.Warn clears the flag.
                            if (set.IsExported && (i != row))
                            {
                                log.Warn(Resources.ExportInfo,
                                    () => { set.IsExported = false; });
                                return;
                            }
                            row = i - 1;
                            break;
                        }
                    }

                    row++;
                }
                // The workbook is saved only after the row is filled; any exception in this block
                // is logged with its message only.
                SetDataToRow(data, date, worksheet, row, exportParams);
                excelPackage.Save();
                excelPackage.Dispose();
            }
            catch (Exception e)
            {
                log.Error(e.Message);
            }
            // Marks the run as exported and hands log.Warn an action that clears the flag again,
            // which the duplicate check above relies on.
            set.IsExported = true;
            log.Warn(Resources.ExportInfo, () => { set.IsExported = false; });
        }

        /// <summary>
        /// Writes the analysis date to column 1 and one value per non-"date" parameter from column
        /// 2 on; a parameter whose peak or channel is missing writes null, clearing the cell.
        /// </summary>
        private void SetDataToRow(PluginData data, DateTime date, ExcelWorksheet worksheet, int row,
            ObservableCollection<ExportParam> exportParams)
        {
            // Extends the interval end in row 1 to this analysis date.
            worksheet.Cells[1, 3].Value = date;
            worksheet.Cells[row, 1].Value = date;
            var col = 2;
            // Statistics are recalculated only from the second data row onward, so after the first
            // export rows 3 to 7 stay empty.
            var isFirst = row == RowStart;
            foreach (var exportParam in exportParams)
            {
                if (exportParam.Type == "date")
                    continue;

                // Value "peak|channel" names a peak within a channel; without a '|' both names are
                // empty and no peak is found, while Extra separately names the raw channel for
                // ParamChannelPeak and ParamChannelTime.
                var names = exportParam.Value.Split('|');
                var peakName = names.Length > 1 ? names[0] : "";
                var channelName = names.Length > 1 ? names[1] : "";
                var channel = data.Package.Chromatogram.Channels
                    .FirstOrDefault(c => c.Name == exportParam.Extra);
                var resultChannel = data.Package.Chromatogram.Channels
                    .FirstOrDefault(c => c.Name == channelName);
                var peak = resultChannel?.Peaks.FirstOrDefault(p => p.Name == peakName);
                // Time of the peak top when points exist, else the retention time, and 0 when
                // there is no peak; ParamChannelPeak reads the raw signal of the Extra channel at
                // this time.
                var peakTime = peak == null
                    ? 0d
                    : peak.Points != null ? peak.Points.Top.Time : peak.Retention.Time.Value.GetValueOrDefault();

                object result = null;
                var recalc = false;
                switch (exportParam.Type)
                {
                    case ParamNumber:
                        result = data.Package.Chromatogram.Number;
                        break;
                    case ParamSampleName:
                        result = data.Package.Chromatogram.Sample.Name ?? "empty";
                        break;
                    case ParamSampleLocation:
                        result = data.Package.Chromatogram.Sample.SamplingPlace ?? "empty";
                        break;
                    case ParamSampleDate:
                        // Value is used as the DateTime format string here.
                        result = data.Package.Chromatogram.Sample.SamplingDate.ToString(exportParam.Value);
                        break;
                    case ParamPeakConc:
                        if (peak == null)
                            break;
                        result = peak.Calculation.Concentration.Value;
                        recalc = !isFirst;
                        break;
                    case ParamPeakArea:
                        if (peak == null)
                            break;
                        result = peak.Calculation.Area;
                        recalc = !isFirst;
                        break;
                    case ParamPeakHeight:
                        if (peak == null)
                            break;
                        result = peak.Calculation.Height;
                        recalc = !isFirst;
                        break;
                    case ParamPeakResolution:
                        if (peak == null)
                            break;
                        result = peak.Calculation.Resolution;
                        recalc = !isFirst;
                        break;
                    case ParamPeakAsymmetry:
                        if (peak == null)
                            break;
                        result = peak.Calculation.Asymmetry;
                        recalc = !isFirst;
                        break;
                    case ParamPeakWidth:
                        if (peak == null)
                            break;
                        result = peak.Calculation.Width;
                        recalc = !isFirst;
                        break;
                    case ParamPeakPlates:
                        if (peak == null)
                            break;
                        result = peak.Calculation.Plates;
                        recalc = !isFirst;
                        break;
                    case ParamPeakPlatesPerMeter:
                        if (peak == null)
                            break;
                        result = peak.Calculation.PlatesPerMeter;
                        recalc = !isFirst;
                        break;
                    case ParamPeakSignalNoise:
                        if (peak == null)
                            break;
                        result = peak.Calculation.SignalNoise;
                        recalc = !isFirst;
                        break;
                    case ParamPeakFormulaResult:
                        if (peak == null)
                            break;
                        // Extra selects which formula value is read, by appending it to "Value".
                        result = Common.GetValue(peak.FormulaResult, "Value" + exportParam.Extra);
                        recalc = !isFirst;
                        break;
                    case ParamChannelPeak:
                        if (channel == null || peak == null)
                            break;
                        result = GetValueByTime(channel, peakTime);
                        recalc = !isFirst;
                        break;
                    case ParamChannelTime:
                        if (channel == null)
                            break;
                        // Accepts either ',' or '.' as decimal mark by mapping both to the current
                        // culture's separator; an unparsable value gives time 0, the first sample.
                        var separator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
                        double.TryParse(exportParam.Value.Replace(",", separator).Replace(".", separator), out var time);
                        result = GetValueByTime(channel, time);
                        recalc = !isFirst;
                        break;
                    case ParamCombine:
                        // Looks the Extra key up in the static combine results.
                        result = GetCombineCalcParam(exportParam);
                        recalc = !isFirst;
                        break;
                }

                worksheet.Cells[row, 1].Value = date;
                worksheet.Cells[row, 1].Style.Numberformat.Format = "yyyy-MM-dd HH:mm:ss";
                worksheet.Cells[row, col].Value = result;
                // Only kinds that set recalc refresh the statistics; sample number, name, location
                // and date never do.
                if (recalc) GetMinMaxAvg(worksheet, col);
                col++;
            }
        }

        /// <summary>
        /// Scans column col from RowStart to the last used row and writes minimum, its date,
        /// maximum, its date and average into rows 3 to 7; values 2, 5, 3 in rows 8 to 10 give
        /// minimum 2 with row 8's date, maximum 5 with row 9's date and average 10/3. Strict
        /// comparisons keep the earliest row on ties, and with no numeric cell the previous
        /// statistics stay.
        /// </summary>
        private void GetMinMaxAvg(ExcelWorksheet worksheet, int col)
        {
            var row = worksheet.Dimension.End.Row;
            var min = DateTime.Today;
            var max = DateTime.Today;
            var min2 = double.MaxValue;
            var max2 = double.MinValue;
            var sum = 0d;
            var avg = 0d;
            var count = 0;

            for (var i = RowStart; i <= row; i++)
            {
                // Empty cells, text, dates and booleans fail the invariant-culture number parse
                // and are ignored.
                if (!(worksheet.Cells[i, col].Value is IConvertible cell)
                    || !double.TryParse(cell.ToString(CultureInfo.InvariantCulture), NumberStyles.Float, CultureInfo.InvariantCulture, out var current))
                    continue;
                if (current < min2)
                {
                    min2 = current;
                    min = GetDateTime(worksheet, i, 1);
                }
                if (current > max2)
                {
                    max2 = current;
                    max = GetDateTime(worksheet, i, 1);
                }
                sum += current;
                count++;
            }
            if (count == 0)
                return;
            avg = sum / count;
            worksheet.Cells[RowStart - 5, col].Value = min2;
            worksheet.Cells[RowStart - 4, col].Value = min;
            worksheet.Cells[RowStart - 4, col].Style.Numberformat.Format = "yyyy-MM-dd HH:mm:ss";
            worksheet.Cells[RowStart - 3, col].Value = max2;
            worksheet.Cells[RowStart - 2, col].Value = max;
            worksheet.Cells[RowStart - 2, col].Style.Numberformat.Format = "yyyy-MM-dd HH:mm:ss";
            worksheet.Cells[RowStart - 1, col].Value = avg;
        }

        /// <summary>
        /// Converts a column-1 value by its runtime type: a DateTime as is, a double as an OLE
        /// Automation date, a string parsed with the current culture, and any other type gives
        /// DateTime's default value.
        /// </summary>
        private DateTime GetDateTime(ExcelWorksheet worksheet, int row, int col)
        {
            var date = worksheet.Cells[row, col].Value;
            switch (date.GetType().Name)
            {
                case "DateTime":
                    return (DateTime) date;
                case "Double":
                    return DateTime.FromOADate((double) date);
                case "String":
                    return DateTime.Parse((string)date);
                default:
                    return new DateTime();
            }
        }

        /// <summary>
        /// Converts x to a sample index as x × Frequency × 60, truncated; 1.5 with Frequency 10
        /// gives index 900.
        /// </summary>
        private static double GetValueByTime(Channel channel, double x)
        {
            var index = channel?.Samples?.Data == null
                ? 0
                : (int)(x * channel.Samples.Frequency * 60);
            return GetValueByIndex(channel, index);
        }

        /// <summary>
        /// Returns NaN when the channel has no sample data or the index is past the last sample.
        /// </summary>
        private static double GetValueByIndex(Channel channel, int index)
        {
            if (channel?.Samples?.Data == null || (index >= channel.Samples.Data.Count && index >= 0))
            {
                return double.NaN;
            }

            return channel.Samples.Data[index];
        }

        /// <summary>
        /// Date placeholders follow a commercial day: CommercialDayStart is parsed as a time today,
        /// and before that time the previous day's date is used, so with a start of 06:00 a run at
        /// 03:00 writes into the previous day's file; an unparsable start leaves DateTime.MinValue
        /// and no shift.
        /// </summary>
        private static string InitFileName(Export2ExcelStreamSettings settings, Welnovel.Chromatogram.Model.Chromatogram chromatogram)
        {
            DateTime.TryParse(settings.CommercialDayStart, out var dayStart);
            var now = DateTime.Now;
            if (dayStart > now)
            {
                now = now.AddDays(-1);
            }

            var sampleName = chromatogram.Sample.Name;
            var sampleLocation = chromatogram.Sample.SamplingPlace;
            // Placeholder matching is case-sensitive; a null sample name or location removes its
            // placeholder, and ".xlsx" is always appended.
            var fileName = settings.OutputFileName
                .Replace(VarYearMonth, now.ToString("yyyy-MM"))
                .Replace(VarYearMonthDay, now.ToString("yyyy-MM-dd"))
                .Replace(VarSampleName, sampleName)
                .Replace(VarSampleLocation, sampleLocation) + ".xlsx";

            // An empty string tells Run that the folder couldn't be created.
            return IsOutputDirCreated(Path.GetDirectoryName(fileName)) ? fileName : "";
        }

        /// <summary>
        /// Returns true when the folder exists or can be created, retrying the creation once inside
        /// the scope returned by SecureUser.TryImpersonate if the first attempt throws.
        /// </summary>
        private static bool IsOutputDirCreated(string dir)
        {
            if (Directory.Exists(dir))
            {
                return true;
            }

            try
            {
                Directory.CreateDirectory(dir);
                return true;
            }
            catch (Exception)
            {
                try
                {
                    using (SecureUser.TryImpersonate())
                    {
                        Directory.CreateDirectory(dir);
                        return true;
                    }
                }
                catch
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Settings hold the parameter list as a base64 serialized collection; an empty or
        /// unreadable string yields an empty list, so only the date column is written.
        /// </summary>
        public static ObservableCollection<ExportParam> LoadFromString(string value)
        {
            try
            {
                return string.IsNullOrEmpty(value) ? new ObservableCollection<ExportParam>() :
                    Serializer.DeserializeFromBase64String<ObservableCollection<ExportParam>>(value);
            }
            catch (Exception)
            {
                return new ObservableCollection<ExportParam>();
            }
        }

        /// <summary>
        /// Reads Result.json for the method behind the chromatogram, or returns null when the file
        /// is missing or anything fails. The method name is the extensionless name of the directory
        /// two levels above the unprefixed provider path, and the folder under
        /// CommonApplicationData is chosen by the UI language, the part of the culture name before
        /// '-', such as "de" from "de-DE".
        /// </summary>
        public static List<KeyValuePair<string, object>> GetCombineResult(string provider)
        {
            try
            {
                var methodName = Path.GetFileNameWithoutExtension(Path.GetDirectoryName(Path.GetDirectoryName(Utils.UnPrefix(provider))));
                var culture = CultureInfo.CurrentUICulture.Name.Split('-')[0];
                var path = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData), @"Welnovel\Analytic31\CombineSettings", culture, methodName, @"Result.json");
                return File.Exists(path)
                    ? Serializer.DeserializeFromJSON<List<KeyValuePair<string, object>>>(path)
                    : null;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// FirstOrDefault on key/value pairs yields a default pair when no key matches, so a
        /// missing key or missing results both give null.
        /// </summary>
        private static object GetCombineCalcParam(ExportParam exportParam)
        {
            return _combineResult?.FirstOrDefault(r => r.Key == exportParam.Extra).Value;
        }

        /// <summary>
        /// Building the settings runs their constructor, which may rewrite OutputFileName; the
        /// object itself is not kept.
        /// </summary>
        public override void Init(PluginData data, Extras settings)
        {
            var set = new Export2ExcelStreamSettings(Id, data, settings);
        }
    }
}
