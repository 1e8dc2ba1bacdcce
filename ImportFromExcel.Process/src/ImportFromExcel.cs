/*
 * Imports chromatogram peaks from a worksheet of an Excel workbook, read through EPPlus, into one
 * channel of the current package. Run reads its settings, opens the file and the named sheet, and
 * turns each row from the first row onward into one Peak. Each cell in the row fills a field of
 * that peak, in the order given by a serialized parameter list. Init and LoadFromString decode
 * that same list so it can be exposed through Params. GetFileName is a separate static helper that
 * recovers a source file path stored in a chromatogram's extras.
 */
using System;
using System.IO;
using Welnovel.Chromatogram.BaseProcessSettings;
using Welnovel.Chromatogram.Model;
using Welnovel.Analytic3.SourceProcess;
using OfficeOpenXml;
using ImportFromExcel.Properties;
using System.Collections.ObjectModel;

namespace ImportFromExcel
{
    /// <summary>
    /// The export attribute and the constructor's Id assignment use the same id constant, so both
    /// carry one identifier.
    /// </summary>
    [PluginExport(ImportFromExcel.id)]
    public class ImportFromExcel : BaseProcess
    {
        #region Constructors and Destructors
        public ImportFromExcel()
            : base(Resources.ProcessName)
        {
            this.Use = PluginUse.File;
            this.Icon = Resources.Plugin_Icon;
            this.Group = Resources.ProcessGroup;
            this.Id = id;
        }
        #endregion
        #region Public Methods
        /// <summary>
        /// Plugin identifier; Run and Init pass it, through this.Id, when they build the settings
        /// wrapper.
        /// </summary>
        public const string id = "Rennodex.Chromatogram.ImportFromExcel.Id";
        /// <summary>
        /// Key into chromatogram.Extras that GetFileName reads the stored source path from.
        /// </summary>
        public const string FileName = "FileName";
        /// <summary>
        /// Возвращает имя исходного файла
        /// </summary>
        /// <param name="chromatogram"></param>
        /// <param name="curFileName"></param>
        /// <returns></returns>
        public static string GetFileName(Chromatogram chromatogram, string curFileName = null)
        {
            // Any exception during the lookup, including from the Extras indexer or the Path
            // calls, gives a null result instead of propagating.
            try
            {
                if (chromatogram == null)
                    return null;
                var extra = chromatogram.Extras[FileName];
                if (extra == null)
                    return null;
                string fileName = extra.Value as string;
                if (string.IsNullOrEmpty(fileName))
                    return null;
                // Without curFileName the stored path is returned as is. Otherwise only its
                // file-name part is kept and placed in the directory of curFileName, e.g. stored
                // "C:\a\data.xlsx" with curFileName "D:\b\run.chr" gives "D:\b\data.xlsx".
                return string.IsNullOrEmpty(curFileName) ? fileName : Path.Combine(Path.GetDirectoryName(curFileName), Path.GetFileName(fileName));
            }
            catch (Exception)
            {
                return null;
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Overwritten by each Run call and kept afterwards; they hold the workbook and sheet
        /// opened by the latest run.
        /// </summary>
        private ExcelWorkbook _workbook = null;
        private ExcelWorksheet _worksheet = null;

        protected override void Run(
                PluginData data,
                Extras settings,
                ILog log,
                System.Action checkChancel)
        {
            // Преобразуем параметры процесса из формата модели данных в формат настроек процесса
            var localSettings = new ImportFromExcelSettings(this.Id, data, settings);

            var filename = localSettings.InputFile;
            // A missing or nonexistent path logs an error and leaves the channel untouched.
            if (string.IsNullOrEmpty(filename) || !File.Exists(filename))
            {
                log.Error(Resources.ErrorFileNotSelected, null);
                return;
            }
            var excelFile = new FileInfo(filename);
            var excelPackage = new ExcelPackage(excelFile);
            _workbook = excelPackage.Workbook;
            string sheetName = localSettings.Sheet;
            _worksheet = _workbook.Worksheets[sheetName];
            // A sheet name that matches no worksheet, or a sheet with no used cells (Dimension is
            // null), ends the run silently with nothing logged.
            if (_worksheet == null || _worksheet.Dimension == null)
                return;
            var channelName = localSettings.ChannelName;
            var channel = data.Package.Chromatogram.Channels[channelName];
            if (channel == null)
            {
                log.Error(Resources.ErrorChannelNotSelected, null);
                return;
            }
            int currrow = localSettings.FirstRow;
            // An out-of-range first row is not an error: below 1 or past the last used row it
            // falls back to row 1. For example, FirstRow 50 on a sheet whose last used row is 20
            // imports rows 1 to 20.
            if (currrow < 1 || currrow > _worksheet.Dimension.End.Row)
            {
                currrow = 1;
            }
            // Entries are decoded from the Base64 settings string. An empty or undecodable string
            // yields an empty collection, and then each row still produces a peak with only
            // default values.
            var paramsArray = LoadFromString(localSettings.Params);
            if (paramsArray == null)
            {
                log.Error(Resources.ErrorNoParams, null);
                return;
            }
            // Makes one peak per row through the last used row, including rows whose mapped cells
            // are all empty.
            for (int row = currrow; row <= _worksheet.Dimension.End.Row; row++)
            {
                // Columns follow each entry's position in paramsArray, not Param.Column: the first
                // entry reads column 1 (A), the second column 2, and so on.
                int col = 1;
                // Defaults for fields whose cells are empty or unmapped: retention time 0 with
                // Percent 5, and empty index and concentration objects.
                var peak = new Peak() {
                    Retention = new PeakRetention()
                    {
                        Time = new PercentValue()
                        {
                                Value = 0,
                                Percent = 5
                        },
                        Index = new PercentValue()
                    },
                    Concentration = new PeakConcentration()
                };
                foreach (var par in paramsArray)
                {
                    try
                    {
                        var asc = _worksheet.Cells[row, col].Value;
                        // An empty cell leaves the matching peak field at its default. col is
                        // still advanced so the following entries stay aligned with their columns.
                        if (asc == null)
                        {
                            col++;
                            continue;// Если пусто, то переходим к следующей колонке (параметру)
                        }
                        // An Empty entry, or any value without a case, matches nothing and only
                        // consumes one column, so it skips that spreadsheet column.
                        switch (par.Value)
                        {
                            case ParamName.Name: // Name
                                // Convert.ToString, as for Group and Unit, accepts any
                                // cell type.
                                peak.Name = Convert.ToString(asc);
                                break;
                            case ParamName.RetTime: // Retention Time
                                peak.Retention.Time.Value = Convert.ToDouble(asc);
                                // A read retention time changes Percent from the default 5 to 1.
                                peak.Retention.Time.Percent = 1;
                                break;
                            case ParamName.Index: // Retention Index
                                peak.Retention.Index.Value = Convert.ToDouble(asc);
                                // The index starts from a fresh PercentValue and gets Percent 1
                                // once a value is read.
                                peak.Retention.Index.Percent = 1;
                                break;
                            case ParamName.Group: // Group
                                peak.Group = Convert.ToString(asc);
                                break;
                            case ParamName.K: // K (coef.)
                                // A K cell assigns a new TabularCalibrationFunction that holds
                                // only K.
                                peak.CalibrationFunc = new Welnovel.Chromatogram.Model.TabularCalibrationFunction() { K = Convert.ToDouble(asc) };
                                break;
                            case ParamName.Conc: // concentration
                                peak.Concentration.Value = Convert.ToDouble(asc);
                                break;
                            case ParamName.MinConc: // min limit
                                peak.Concentration.MinLimit = Convert.ToDouble(asc);
                                break;
                            case ParamName.MaxConc: // max limit
                                peak.Concentration.MaxLimit = Convert.ToDouble(asc);
                                break;
                            case ParamName.Multiplier:
                                peak.Concentration.Multiplier = Convert.ToDouble(asc);
                                break;
                            case ParamName.Unit:
                                peak.Concentration.Unit = Convert.ToString(asc);
                                break;
                            case ParamName.OrdinalNumber:
                                peak.OrdinalNumber = Convert.ToDouble(asc);
                                break;
                            case ParamName.Value0:
                                // Value0 to Value9 map one-to-one onto the matching slots of
                                // peak.Doubles.
                                peak.Doubles.Value0 = Convert.ToDouble(asc);
                                break;
                            case ParamName.Value1:
                                peak.Doubles.Value1 = Convert.ToDouble(asc);
                                break;
                            case ParamName.Value2:
                                peak.Doubles.Value2 = Convert.ToDouble(asc);
                                break;
                            case ParamName.Value3:
                                peak.Doubles.Value3 = Convert.ToDouble(asc);
                                break;
                            case ParamName.Value4:
                                peak.Doubles.Value4 = Convert.ToDouble(asc);
                                break;
                            case ParamName.Value5:
                                peak.Doubles.Value5 = Convert.ToDouble(asc);
                                break;
                            case ParamName.Value6:
                                peak.Doubles.Value6 = Convert.ToDouble(asc);
                                break;
                            case ParamName.Value7:
                                peak.Doubles.Value7 = Convert.ToDouble(asc);
                                break;
                            case ParamName.Value8:
                                peak.Doubles.Value8 = Convert.ToDouble(asc);
                                break;
                            case ParamName.Value9:
                                peak.Doubles.Value9 = Convert.ToDouble(asc);
                                break;
                        }
                        col++;
                    }
                    catch
                    {
                        // Convert throws on text that is not a number, e.g. "n/a" in a RetTime
                        // column. The error is then logged and the whole run stops: the current
                        // row's peak is dropped, while peaks added for earlier rows stay in the
                        // channel.
                        log.Error(Resources.ErrorImport, null);
                        return;
                    }
                }
                // Appended to the channel's existing peaks; nothing here clears them first.
                channel.Peaks.Add(peak);
            }
    
        }

        /// <summary>
        /// Decodes the same Params setting as Run, with the same empty-collection fallback, and
        /// stores it in the public Params field.
        /// </summary>
        public override void Init(PluginData data, Extras settings)
        {
            // Преобразуем параметры процесса из формата модели данных в формат настроек процесса
            var localSettings = new ImportFromExcelSettings(this.Id, data, settings);
            Params = LoadFromString(localSettings.Params);
        }

        /// <summary>
        /// Set only by Init; Run decodes its own local list from the settings instead.
        /// </summary>
        public ObservableCollection<Param> Params;

        /// <summary>
        /// Never returns null: empty input, bad Base64 or a failed deserialization each give a new
        /// empty collection.
        /// </summary>
        public ObservableCollection<Param> LoadFromString(string value)
        {
            try
            {
                return string.IsNullOrEmpty(value) ? new ObservableCollection<Param>() : Welnovel.Chromatogram.Model.Helpers.Serializer.DeserializeFromBase64String<ObservableCollection<Param>>(value);
            }
            catch (Exception)
            {
                return new ObservableCollection<Param>();
            }
        }

        #endregion
    }
}
