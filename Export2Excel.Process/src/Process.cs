/*
 * A plugin process, exported under a constant id, that writes chromatogram results into an Excel
 * workbook built from a template. Run reads the settings and builds the output path from a
 * file-name pattern. It checks the template and the output folder, then decides whether to open
 * the existing output or the template and which sheet name to use. Next it picks the export data
 * from the shared ObjectTables dictionary and hands everything to Export2ExcelExecutor, whose
 * message, if any, is logged as an error. TagRange and TagAddress are plain holders of
 * tag-to-address pairs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Globalization;
using Welnovel.Chromatogram.Manager;
using Welnovel.Chromatogram.Model;
using Welnovel.Analytic3.SourceProcess;
using Welnovel.Analytic31.ViewModel.Classes;
using PluginData = Welnovel.Chromatogram.Model.PluginData;
using Chromatogram = Welnovel.Chromatogram.Model.Chromatogram;

namespace Export2Excel
{
    // Заголовочный класс Процесса
    /// <summary>
    /// This class implements the base [Plugin]
    /// </summary>
    [PluginExport(Export2Excel.id)]
    public class Export2Excel : BaseProcess
    {
        #region Constants

        /// <summary>
        /// The same constant feeds the export attribute and the Id set in the constructor, and Id
        /// is what the settings objects are built from.
        /// </summary>
        public const string id = "Rennodex.Chromatogram.Export2Excel.Id";

        #endregion

        #region Constructor

        public Export2Excel()
            : base(Properties.Resources.ProcessName)
        {
            Use = PluginUse.Enabled | PluginUse.Visible;
            Icon = Properties.Resources.Plugin_Icon;
            Group = Properties.Resources.ProcessGroup;
            Id = id;
        }

        #endregion

        #region Public methods

        // основной метод Процесса
        /// <summary>
        /// Executes a process with a given pluginData.
        /// </summary>
        /// <param name="data">
        /// The pluginData.
        /// </param>
        /// <param name="settings">
        /// The plugin settings.
        /// </param>
        /// <param name="log">
        /// The log.
        /// </param>
        /// <param name="checkChancel">
        /// The check Chancel.
        /// </param>
        protected override void Run(PluginData data, Extras settings, ILog log, Action checkChancel)
        {
            var @set = new Export2ExcelSettings(Id, data, settings);

            // файл отчета
            string fileOutput = GetFileOutput(data, @set);
            // GetDirectoryName gives null when the path is a root or null. Either case stops the
            // run with an error before any file is touched.
            string folder = Path.GetDirectoryName(fileOutput);
            if (string.IsNullOrEmpty(fileOutput) || folder == null)
            {
                log.Error(Properties.Resources.ErrorNotSetOutputFile, null);
                return;
            }
            // шаблон и параметры
            string templateXlsx = @set.TemplateXlsx;
            // The run stops without a template even when it will append to an existing output,
            // because the template's existence is checked first.
            if (!File.Exists(templateXlsx))
            {
                log.Error(Properties.Resources.ErrorTemplateNotFound, null);
                return;
            }
            // This check may create the folder as a side effect.
            if (!CheckOutputFolder(folder))
            {
                log.Error(Properties.Resources.ErrorNoAccessFolder, null);
                return;
            }

            bool isAddSheetXlsx = @set.IsAddSheetXlsx;
            // Example: with IsAddSheetXlsx on and the output already present, the output itself is
            // opened, so a new sheet is added to it. Otherwise work starts from a copy of the
            // template. The target path is passed separately, so results always land in
            // fileOutput.
            string currentFileOutput = (isAddSheetXlsx&&File.Exists(fileOutput)) ? fileOutput : templateXlsx;
            // имя листа
            string templateSheetName = @set.TemplateSheetName;
            // Example: template sheet "`Report" with chromatogram number 12 gives sheet "`12".
            // Without a backtick in the template name it gives "12". When sheets are not being
            // added, the template sheet name is used unchanged.
            var sheetMarker = templateSheetName.Contains("`") ? "`" : "";
            string sheetName = isAddSheetXlsx ? sheetMarker + data.Package.Chromatogram.Number.ToString(CultureInfo.InvariantCulture) : templateSheetName;
            // открытие файла
            bool isOpenFileXlsx = @set.IsOpenFileXlsx;
            if (isAddSheetXlsx && isOpenFileXlsx)
            {
                // When sheets are appended per chromatogram, opening the workbook is left to the
                // last run of the group. A null IsLastInGroup counts as last, so a lone run still
                // opens the file.
                isOpenFileXlsx = data.IsLastInGroup ?? true;
            }
            // экспорт данных
            ReportMSDSearchResult reportAmdis = null;
            var @object = data.ObjectTables;
            // FirstOrDefault on a dictionary yields a default pair with a null Key when the entry
            // is absent, hence the Key check. The value is then cast with "as", so an entry of
            // another type leaves reportAmdis null.
            var pair = ((IDictionary<string, object>)data.ObjectTables).FirstOrDefault(o => o.Key == @"Analytic31MSD");
            if (@object != null && @object.Count > 0 && pair.Key != null)
            {
                reportAmdis = ((IDictionary<string, object>)data.ObjectTables)["Analytic31MSD"] as ReportMSDSearchResult;
            }

            object exportData;
            // For this program the "Extension_Excel" entry is read and its Chromatogram property
            // fetched by reflection, then wrapped in a new ExportData2. Any exception from the
            // reflection read or the cast is logged and ends the run.
            if (data.Program == Program.Analytic3)
            {
                ((IDictionary<string, object>)data.ObjectTables).TryGetValue(@"Extension_Excel", out exportData);

                try
                {
                    var chromatogram = (Chromatogram)PropertyReflector.GetValue(exportData, @"Chromatogram");
                    exportData = new ExportData2(settings, chromatogram, reportAmdis);
                }
                catch (Exception ex)
                {
                    log.Error(ex.Message, null);
                    return;
                }
            }
            else
            {
                ((IDictionary<string, object>)data.ObjectTables).TryGetValue(@"Plugin_Excel", out exportData);
            }
            if (exportData == null)
            {
                // The fallback builds the export data from the package's own chromatogram.
                exportData = new ExportData2(settings, data.Package.Chromatogram, reportAmdis);
            }

            var filter = @set.PeakFilterXlsx;
            var width = @set.ImageWidthXlsx;
            var height = @set.ImageHeightXlsx;
            var exec = new Export2ExcelExecutor
            {
                PeakFilter = filter,
                Width = width,
                Height = height,
                Package = data.Package,
                IsAddPoints = @set.IsAddPoints
            };

            exec.Run(exportData, currentFileOutput, fileOutput, templateSheetName, sheetName, isOpenFileXlsx);
            ((IDictionary<string, object>)data.ObjectTables)[@"Plugin_Excel"] = null;
            // ошибки и сообщения
            var msg = exec.LogMessage;
            // The executor reports problems as one message string instead of throwing; an empty
            // message means no error.
            if (!string.IsNullOrEmpty(msg))
            {
                log.Error(msg, null);
            }
        }

        #endregion

        #region static methods

        // файл отчета
        private static string GetFileOutput(PluginData data, Export2ExcelSettings set)
        {
            // Placeholders are replaced case-sensitively, and ".xlsx" is always appended. Example:
            // the pattern "%SampleName%_%Number%" with sample "a/b" and number 7 gives
            // "a_b_7.xlsx" inside the output folder. A null User or sample name deletes its
            // placeholder, since Replace with a null value removes it. The date uses hyphens in
            // place of colons.
            string folder = set.OutputFolderXlsx;
            string res = set.OutputFileXlsx;
            // дата анализа yyyy-MM-dd HH-mm-ss
            res = res.Replace("%AnalysisDate%", string.Format("{0:yyyy-MM-dd HH-mm-ss}", data.Package.Chromatogram.AnalyseDate));
            // [Chromatogram.User]
            res = res.Replace("%User%", SafeFileNamePart(data.Package.Chromatogram.User));
            // [Chromatogram.Sample.Name]
            res = res.Replace("%SampleName%", SafeFileNamePart(data.Package.Chromatogram.Sample.Name));
            // [Chromatogram.Number]
            res = res.Replace("%Number%", data.Package.Chromatogram.Number.ToString(CultureInfo.InvariantCulture)) + @".xlsx";
            // результат.xlsx
            return Path.Combine(folder, res);
        }

        // недопустимые символы имени файла заменяются на "_"
        private static string SafeFileNamePart(string value)
        {
            // Null or empty is returned as it is; only non-empty values are scanned for invalid
            // characters.
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }
            foreach (var c in Path.GetInvalidFileNameChars())
            {
                value = value.Replace(c, '_');
            }
            return value;
        }

        // папка доступна для создания и/или записи
        private static bool CheckOutputFolder(string path)
        {
            // An existing folder is accepted at once. Otherwise creation is tried as the current
            // user, then once more under impersonation, and false is returned only when both
            // attempts throw.
            if (Directory.Exists(path))
            {
                // папка есть
                return true;
            }
            try
            {
                // текущего пользователя anonymous-ом
                Directory.CreateDirectory(path);
                return true;
            }
            catch
            {
                // повторная попытка после олицетворения пользователя приложения
                try
                {
                    // The second CreateDirectory runs inside the impersonation scope.
                    using (SecureUser.TryImpersonate())
                    {
                        Directory.CreateDirectory(path);
                    }
                    return true;
                }
                catch
                {
                    // нет доступа, нет прав, нужны права администратора
                    return false;
                }
            }
        }
        #endregion

        #region Init

        /// <summary>
        /// Executes a init with a given pluginData.
        /// </summary>
        /// <param name="data">
        /// The pluginData.
        /// </param>
        /// <param name="settings">
        /// The plugin settings.
        /// </param>
        public override void Init(PluginData data, Extras settings)
        {
            var @set = new Export2ExcelSettings(Id, data, settings);
        }

        #endregion
    }

    /// <summary>
    /// Tags is not initialized and stays null until assigned.
    /// </summary>
    public class TagRange
    {
        public bool IsNeedInsertRows { get; set; }

        public int IndexRange { get; set; }

        public List<TagAddress> Tags { get; set; }
    }

    public class TagAddress
    {
        public string Tag { get; set; }

        public string Address { get; set; }
    }

}
