/*
 * Builds an HTML report for the current chromatogram package: a template file is read, its
 * bracketed placeholders are filled with sample information, a peaks table, a groups table and
 * image tags, and the result is saved as report.html in a subfolder named from a pattern. Run sets
 * the shared fields first, so the helpers must run after it. The subfolder must exist before
 * PeaksTable saves one PNG per integrable channel, because GetImageTags lists the PNG files found
 * in that folder afterwards. Peak cells go from GetFilteredPeaks through GetParam to
 * GetParamValue, which can average a permanent peak over the parallel chromatograms that
 * GetParallelPeaks finds. Most failed file operations are tried once more inside an impersonation
 * scope.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Welnovel.Chromatogram.Manager;
using Welnovel.Chromatogram.Manager.Helpers;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;
using Welnovel.UI.Chart;
using Welnovel.UI.Chart.Helpers;
using Welnovel.Analytic3.SourceProcess;
using System.Diagnostics;
using Process = System.Diagnostics.Process;

namespace Export2HTML
{
    /// <summary>
    /// Registers the class as a plugin under the id constant, which the constructor also assigns to
    /// Id, so both places always agree.
    /// </summary>
    [PluginExport(Export2HTML.id)]
    public class Export2HTML : BaseProcess
    {
        #region Constructor

        public const string id = "Rennodex.Chromatogram.Export2HTML.Id";

        /// <summary>
        /// The localized process name goes to the base class; the rest marks the plugin for use in
        /// a data source and sets its icon and group.
        /// </summary>
        public Export2HTML() : base(Properties.Resources.ProcessName)
        {   
            Use = PluginUse.InDataSource;
            Icon = Properties.Resources.Plugin_Icon;
            Group = Properties.Resources.ProcessGroup;
            Id = id;
        }

        #endregion Constructor

        #region Fields

        /// <summary>
        /// The chart render size in pixels, copied from settings in Run and read by PrepareChart
        /// when each channel bitmap is drawn.
        /// </summary>
        int _width;
        int _height;

        /// <summary>
        /// This field is static, so all instances share it and the most recent Run decides which
        /// filter every later table uses.
        /// </summary>
        private static PeakFilter _peakFilter;
        /// <summary>
        /// When true, GetParamValue averages a permanent peak over all its parallel peaks instead
        /// of reporting one peak.
        /// </summary>
        private bool _isAverage;
        private string _instrumentId;


        #endregion Fields

        #region Methods

        #region Public

        /// <summary>
        /// The order matters: the folder is resolved and created, the fields are set, the template
        /// is filled, and the report is saved; only then are the files copied to the LIMS folder.
        /// </summary>
        protected override void Run(PluginData data, Extras settings, ILog log, Action checkChancel)
        {
            // Init builds the same settings wrapper from the same arguments.
            Export2HTMLSettings exportSettings = new Export2HTMLSettings(Id, data, settings);

            // An empty result stops the run with a logged error before any folder is created.
            var outputSubFolder = GetSubFolder(data, exportSettings);

            if (string.IsNullOrEmpty(outputSubFolder))
            {
                log.Error(Properties.Resources.ErrorEmptyOutputFolder, null);
                return;
            }

            // Example: an output folder "Reports" and a subfolder "S1" give "Reports\S1"; all
            // images and the report go there.
            var outputFolder = Path.Combine(exportSettings.OutputFolderHtml, outputSubFolder);

            if (!SubFolderCreated(outputFolder, log))
            {
                return;
            }

            // These fields must be set before InputSampleInfo, PeaksTable and GetBitmap run,
            // because those methods read them.
            _peakFilter = exportSettings.PeakFilterHtml;
            // Example: a package with two Analysis chromatograms sets averaging on; one Analysis
            // chromatogram plus calibrations leaves it off.
            _isAverage = data.Package.AllChromatograms.Where(c => c.Purpose == ChromatogramPurpose.Analysis).ToList().Count > 1;
            _instrumentId = exportSettings.InstrumentIdHtml;
            this._height = exportSettings.ImageHeightHtml;
            this._width = exportSettings.ImageWidthHtml;
            string templateFile = exportSettings.TemplateHtml;

            // A missing template ends the run without a log entry, and the subfolder created above
            // stays in place.
            if (!File.Exists(templateFile))
            {
                return;
            }

            string html = File.ReadAllText(templateFile);

            html = InputSampleInfo(data, settings, html);

            // PeaksTable is called before GetImageTags because it writes the channel PNGs that
            // GetImageTags then lists.
            string peaksTable = PeaksTable(data, settings, outputFolder);
            string groupsTable = GroupsTable(data, settings);
            string chromatograms = GetImageTags(outputFolder);

            // string.Replace changes every occurrence, so a placeholder can appear several times;
            // a placeholder missing from the template is just ignored.
            html = html.Replace("[Peaks]", peaksTable);
            html = html.Replace("[Groups]", groupsTable);
            html = html.Replace("[Chromatogram]", chromatograms);

            // The name is fixed, so a later run with the same subfolder overwrites the earlier
            // report.
            string fileName = Path.Combine(outputFolder, "report.html");
            var sucess = FileSaved(fileName, html, log);

            // The report is opened with the shell's default handler only if it was saved and still
            // exists.
            if (sucess && exportSettings.IsOpenFileHtml && File.Exists(fileName))
            {
                Process.Start(fileName);
            }

            // A null or empty LIMS folder skips copying entirely.
            string limsFolder = exportSettings.LimsFolderHtml;

            if (!string.IsNullOrEmpty(limsFolder))
            {
                string limsUser = exportSettings.LimsUserHtml;
                string limsUserPassword = exportSettings.LimsUserPasswordHtml;
                // Every file under the output folder is collected, including files from subfolders
                // and earlier runs. Each copy keeps only the file name, so files with the same
                // name in different subfolders overwrite one another.
                var files = Directory.GetFiles(outputFolder, "*", SearchOption.AllDirectories);

                // The first pass runs as the current user. Any failure restarts the whole copy
                // under impersonation, so files copied before the failure are copied again, which
                // overwrite true allows.
                try
                {
                    foreach (var file in files)
                    {
                        if (!Directory.Exists(limsFolder))
                        {
                            Directory.CreateDirectory(limsFolder);
                        }

                        File.Copy(file, Path.Combine(limsFolder, Path.GetFileName(file)), true);
                    }
               
                }
                catch
                {
                    try
                    {
                        foreach (var file in files)
                        {
                            // A separate impersonation scope is opened for each file and disposed
                            // of after its copy.
                            using (new Impersonation(limsUser, limsUserPassword, null))
                            {
                                File.Copy(file, Path.Combine(limsFolder, Path.GetFileName(file)), true);
                            }
                        }
                    }
                    catch
                    {
                        // The message is formatted with the report path and the LIMS folder; Run
                        // still returns normally afterwards.
                        log.Error(string.Format(Properties.Resources.ErrorCopyToLims, fileName, limsFolder), null);
                    }
                }
            }
        }

        /// <summary>
        /// Filters and sorts peaks. All, Permanent and PermanentConcNotZero sort by retention time.
        /// AllPeaks and PeaksConcNotZero drop peaks without Points and sort by apex time. Any other
        /// filter keeps all peaks, ordered by ordinal number and then retention time. The
        /// "ConcNotZero" cases keep only positive concentrations, so negative ones are dropped too.
        /// The result is lazy and is evaluated when PeaksTable enumerates it.
        /// </summary>
        private static IEnumerable<Peak> GetFilteredPeaks(Peaks peaks, PeakFilter peakFilter)
        {
            switch (peakFilter)
            {
                case PeakFilter.All:
                    return peaks.OrderBy(p => p.Retention.Time.Value);
                case PeakFilter.Permanent:
                    return peaks.Where(p => p.IsPermanent).OrderBy(p => p.Retention.Time.Value);
                case PeakFilter.PermanentConcNotZero:
                    return peaks.Where(p => p.IsPermanent && p.Calculation.Concentration.Value > 0).OrderBy(p => p.Retention.Time.Value);
                case PeakFilter.AllPeaks:
                    return peaks.Where(p => p.Points != null).OrderBy(p => p.Points.Top.Time);
                case PeakFilter.PeaksConcNotZero:
                    return peaks.Where(p => p.Points != null && p.Calculation.Concentration.Value > 0).OrderBy(p => p.Points.Top.Time);
                default:
                    return peaks.OrderBy(p => p.OrdinalNumber).ThenBy(p => p.Retention.Time.Value);
            }
        }

        /// <summary>
        /// Fills the sample and instrument placeholders, HTML-encoding each text value; dates use a
        /// fixed pattern. Three boolean settings replace the "Show" markers with an empty string or
        /// class=hidden, so those template sections stay in the page and are hidden by the CSS
        /// class. The casts need all three settings present and holding booleans.
        /// </summary>
        private String InputSampleInfo(PluginData data, Extras settings, String html)
        {
            Chromatogram chromatogram = data.Package.Chromatogram;
            // Every "file:" in the provider string is removed, not only a leading one.
            var filePath = data.Package.Chromatogram.Provider.Replace("file:", "");
            html = html.Replace("[File]", WebUtility.HtmlEncode(filePath));
            html = html.Replace("[AnalysisDate]", string.Format("{0:yyyy-MM-dd HH:mm:ss}", chromatogram.AnalyseDate));
            html = html.Replace("[User]", WebUtility.HtmlEncode(chromatogram.User));
            html = html.Replace("[Type]", WebUtility.HtmlEncode(GetPuprose(chromatogram.Purpose)));
            html = html.Replace("[SampleName]", WebUtility.HtmlEncode(chromatogram.Sample.Name));
            // Volume and dilution use the current culture, so 1.5 becomes "1,5" under a culture
            // that uses a decimal comma.
            html = html.Replace("[Volume]", WebUtility.HtmlEncode(chromatogram.Sample.Volume.Value.ToString(CultureInfo.CurrentCulture)));
            html = html.Replace("[Dilution]", WebUtility.HtmlEncode(chromatogram.Sample.Dilution.ToString(CultureInfo.CurrentCulture)));
            html = html.Replace("[SamplingDate]", string.Format("{0:yyyy-MM-dd HH:mm:ss}", chromatogram.Sample.SamplingDate));
            html = html.Replace("[SamplingPlace]", WebUtility.HtmlEncode(chromatogram.Sample.SamplingPlace));

            html = html.Replace("[InstrumentId]", WebUtility.HtmlEncode(_instrumentId));
            html = html.Replace("[InstrumentMethod]", WebUtility.HtmlEncode(chromatogram.Instrument));

            // The user parameter rows are inserted as markup; their values are encoded inside
            // UserParams.
            html = html.Replace("[UserParams]", UserParams(data));

            html = (bool)settings["IsInstrumentMethodHtml"].Value ? html.Replace("[InstrumentMethodShow]", "") : html.Replace("[InstrumentMethodShow]", "class=hidden");
            html = (bool)settings["IsSampleInfoHtml"].Value ? html.Replace("[SampleInfoShow]", "") : html.Replace("[SampleInfoShow]", "class=hidden");
            html = (bool)settings["IsExportGroupsHtml"].Value ? html.Replace("[GroupsShow]", "") : html.Replace("[GroupsShow]", "class=hidden");

            return html;
        }
      
        /// <summary>
        /// Builds one table row for each chromatogram extra in the "Input" group, skipping the one
        /// with the excluded name. Names and values are HTML-encoded, and a null value adds nothing
        /// to the string, so its cell is empty.
        /// </summary>
        private static String UserParams(PluginData data)
        {
            string result = string.Empty;
            foreach (Extra ext in data.Package.Chromatogram.Extras.Where(e => e.Group == "Input"))
            {
                if (ext.Name == "somePassportField")
                {
                    continue;
                }
                result += "\t\t<tr>\n";
                result += "\t\t\t<td class=plain>" + WebUtility.HtmlEncode(ext.Name) + "</td>\n";
                result += "\t\t\t<td class=plain>" + WebUtility.HtmlEncode(ext.Value == null ? null : ext.Value.ToString()) + "</td>\n";
                result += "\t\t</tr>\n";
            }
            return result;
        }

        /// <summary>
        /// Maps a purpose to its localized label. ReferenceMixture shows the control-sample label
        /// and Baseline the blank label; any purpose not listed falls back to the analysis label.
        /// </summary>
        private static string GetPuprose(ChromatogramPurpose purpose)
        {
            switch (purpose)
            {
                case ChromatogramPurpose.Analysis:
                    return Properties.Resources.PurposeAnalysis;
                case ChromatogramPurpose.Calibration:
                    return Properties.Resources.PurposeCalibration;
                case ChromatogramPurpose.ReferenceMixture:
                    return Properties.Resources.PurposeControlSample;
                case ChromatogramPurpose.Baseline:
                    return Properties.Resources.PurposeBlank;
                default:
                    return Properties.Resources.PurposeAnalysis;
            }
        }

        /// <summary>
        /// Builds the peaks table. The header lists each exported parameter. Then, for each
        /// integrable channel, the chart is rendered and saved as a PNG, and one cell per exported
        /// parameter is added for each filtered peak. The Name, Group, Detector, Unit and Function
        /// columns get class=string, which sets them apart from the numeric columns.
        /// </summary>
        private String PeaksTable(PluginData data, Extras settings, String outputFolder)
        {
            if (GetValue(settings, "IsExportPointsHtml", false))
            {
                return String.Empty;
            }

            string peaksTable = String.Empty;
            // The column list is stored as a serialized base64 string. A value that cannot be
            // deserialized becomes an empty list, so the table then has no columns.
            ObservableCollection<PeakParam> peakParams = LoadFromString(settings["PeakParamsHtml"].Value as string);
            peaksTable += "\t<tr>" + Environment.NewLine;
            foreach (PeakParam peakParam in peakParams.Where(peakParam => peakParam.IsExport))
            {
                var classTag = peakParam.Id == "Name" || peakParam.Id == "Group" || peakParam.Id == "Detector" || peakParam.Id == "Unit" || peakParam.Id == "Function" ? " class=string>" : ">";
                peaksTable += "\t\t<th" + classTag + WebUtility.HtmlEncode(peakParam.Name) + "</th>" + Environment.NewLine;
            }

            peaksTable += "\t</tr>" + Environment.NewLine;
            foreach (Channel channel in data.Package.Chromatogram.Channels)
            {
                if (!channel.IsIntegrable)
                {
                    continue;
                }
                peaksTable += "\t<tr>" + Environment.NewLine;
                // The PNG is written even when no peak of the channel passes the filter.
                Bitmap bitmap = GetBitmap(channel);
                // The file name comes from the channel name, so two channels with the same name
                // overwrite each other's image.
                SaveBitmap(Path.Combine(outputFolder, channel.Name + ".png"), bitmap);
                foreach (Peak peak in GetFilteredPeaks(channel.Peaks, _peakFilter))
                {
                    foreach (PeakParam peakParam in peakParams)
                    {
                        if (peakParam.IsExport)
                        {
                            var classTag = peakParam.Id == "Name" || peakParam.Id == "Group" || peakParam.Id == "Detector" || peakParam.Id == "Unit" || peakParam.Id == "Function" ? " class=string>" : ">";
                            peaksTable += "\t\t<td" + classTag + WebUtility.HtmlEncode(GetParam(peakParam, channel, peak, data.Package.Chromatogram.Purpose)) + "</td>" + Environment.NewLine;
                        }
                    }
                    peaksTable += "\t</tr>" + Environment.NewLine;
                }
            }
            return peaksTable;
        }

        /// <summary>
        /// Returns the text for one cell. Text columns are returned raw and are encoded by
        /// PeaksTable. Numeric columns are formatted with the column's format string in the current
        /// culture, except Multiplier, which uses the invariant culture. An unknown Id gives an
        /// empty cell.
        /// </summary>
        private string GetParam(PeakParam peakParam, Channel channel, Peak peak, ChromatogramPurpose purpose)
        {
            ICalibrationStatistics cal = peak.CalibrationFunc as ICalibrationStatistics;
            // RSD and R2 are 0 when the calibration function has no statistics; a NaN coefficient
            // of determination also becomes 0.
            double RSD = cal != null ? cal.Statistics.RelativeStandardDeviation : 0;
            double R2 = cal != null && !double.IsNaN(cal.Statistics.Determination) ? cal.Statistics.Determination : 0;

            switch (peakParam.Id)
            {
                case "OrdinalNumber":
                    return peak.OrdinalNumber.ToString(CultureInfo.CurrentCulture);
                case "Name":
                    return peak.Name;
                case "Group":
                    return peak.Group;
                case "Detector":
                    return channel.Name;
                case "Time":
                    // A peak without Points has no apex, so its time cell is left empty.
                    if (peak.Points == null)
                    {
                        return string.Empty;
                    }
                    return peak.Points.Top.Time.ToString(peakParam.Format);
                case "Index":
                    return GetParamValue("Index", peak, peakParam.Format, purpose);
                case "Area":
                    return GetParamValue("Area", peak, peakParam.Format, purpose);
                case "AreaPercent":
                    return GetParamValue("AreaPercent", peak, peakParam.Format, purpose);
                case "Height":
                    return GetParamValue("Height", peak, peakParam.Format, purpose);
                case "HeightPercent":
                    return GetParamValue("HeightPercent", peak, peakParam.Format, purpose);
                case "Function":
                    return (string)PluginHelper.Convert(peak.CalibrationFunc);
                case "Multiplier":
                    return peak.Concentration.Multiplier.ToString(CultureInfo.InvariantCulture);
                case "ConcentrationStandard":
                    // The cast needs the concentration to be a DeltaValue; this column is not
                    // averaged through GetParamValue.
                    return ((DeltaValue)peak.Concentration).Value.ToString(peakParam.Format);
                case "Concentration":
                    return GetParamValue("Concentration", peak, peakParam.Format, purpose);
                case "Unit":
                    return peak.Concentration.Unit;
                case "Plates":
                    return GetParamValue("Plates", peak, peakParam.Format, purpose);
                case "PlatesPerMeter":
                    return GetParamValue("PlatesPerMeter", peak, peakParam.Format, purpose);
                case "Resolution":
                    return GetParamValue("Resolution", peak, peakParam.Format, purpose);
                case "Asymmetry":
                    return GetParamValue("Asymmetry", peak, peakParam.Format, purpose);
                case "Width":
                    return GetParamValue("Width", peak, peakParam.Format, purpose);
                case "RSD":
                    return RSD.ToString(peakParam.Format);
                case "R2":
                    return R2.ToString(peakParam.Format);
                case "CalcAccuracy":
                    return GetParamValue("CalcAccuracy", peak, peakParam.Format, purpose);
                case "CalcAccuracyPercent":
                    return GetParamValue("CalcAccuracyPercent", peak, peakParam.Format, purpose);
                case "CalcRange":
                    return GetParamValue("CalcRange", peak, peakParam.Format, purpose);
                case "CalcRangePercent":
                    return GetParamValue("CalcRangePercent", peak, peakParam.Format, purpose);
                case "Number0":
                    return GetParamValue("Number0", peak, peakParam.Format, purpose);
                case "Number1":
                    return GetParamValue("Number1", peak, peakParam.Format, purpose);
                case "Number2":
                    return GetParamValue("Number2", peak, peakParam.Format, purpose);
                case "Number3":
                    return GetParamValue("Number3", peak, peakParam.Format, purpose);
                case "Number4":
                    return GetParamValue("Number4", peak, peakParam.Format, purpose);
                case "Number5":
                    return GetParamValue("Number5", peak, peakParam.Format, purpose);
                case "Number6":
                    return GetParamValue("Number6", peak, peakParam.Format, purpose);
                case "Number7":
                    return GetParamValue("Number7", peak, peakParam.Format, purpose);
                case "Number8":
                    return GetParamValue("Number8", peak, peakParam.Format, purpose);
                case "Number9":
                    return GetParamValue("Number9", peak, peakParam.Format, purpose);
            }

            return string.Empty;
        }

        private string GetParamValue(string key, Peak peak, string format, ChromatogramPurpose purpose)
        {
            // The parallel peaks are looked up on every call; for a non-permanent peak the list is
            // empty.
            IEnumerable<PeakTuple> parallelPeaks = GetParallelPeaks(peak, purpose);
            var count = 0;
            
            double value = 0;

            List <Peak> peaks;

            // A non-permanent peak always reports its own value. Without averaging, a permanent
            // one reports the first parallel peak, which by the ordering is the peak of the
            // current chromatogram when it has one.
            if (!_isAverage || !peak.IsPermanent)
            {
                if (peak.IsPermanent == false)
                {
                    peaks = new List<Peak> { peak };
                }
                else
                {
                    // If no parallel peak exists, FirstOrDefault adds null. Reading from it then
                    // throws and is skipped, so count stays 0 and the cell shows 0 in the given
                    // format.
                    peaks = new List<Peak> { 
                        parallelPeaks.Select(parallelPeak => parallelPeak.Peak).FirstOrDefault()
                        };
                }
            }
            else
            {
                // With averaging, every parallel peak is read, including entries whose Peak is
                // null. Reading from those throws, and the entry is skipped and not counted.
                peaks = parallelPeaks.Select(parallelPeak => parallelPeak.Peak).ToList();
            }

            // Each peak adds its value and raises count; a peak whose value cannot be read is
            // skipped and not counted. Example: values 4 and 6 with one failing read give
            // (4+6)/2 = 5.
            foreach (Peak p in peaks)
            {
                try
                {
                    switch (key)
                    {
                        case "Index":
                            value += p.Calculation.Index;
                            break;
                        case "Area":
                            value += p.Calculation.Area;
                            break;
                        case "AreaPercent":
                            value += p.Calculation.AreaPercent;
                            break;
                        case "Height":
                            value += p.Calculation.Height;
                            break;
                        case "HeightPercent":
                            value += p.Calculation.HeightPercent;
                            break;
                        case "Concentration":
                            value += p.Calculation.Concentration.Value;
                            break;
                        case "Plates":
                            value += p.Calculation.Plates;
                            break;
                        case "PlatesPerMeter":
                            value += p.Calculation.PlatesPerMeter;
                            break;
                        case "Resolution":
                            value += p.Calculation.Resolution;
                            break;
                        case "Asymmetry":
                            value += p.Calculation.Asymmetry;
                            break;
                        case "Width":
                            value += p.Calculation.Width;
                            break;
                        case "SignalNoise":
                            value += p.Calculation.SignalNoise;
                            break;
                        case "Number0":
                            value += p.Doubles.Value0;
                            break;
                        case "Number1":
                            value += p.Doubles.Value1;
                            break;
                        case "Number2":
                            value += p.Doubles.Value2;
                            break;
                        case "Number3":
                            value += p.Doubles.Value3;
                            break;
                        case "Number4":
                            value += p.Doubles.Value4;
                            break;
                        case "Number5":
                            value += p.Doubles.Value5;
                            break;
                        case "Number6":
                            value += p.Doubles.Value6;
                            break;
                        case "Number7":
                            value += p.Doubles.Value7;
                            break;
                        case "Number8":
                            value += p.Doubles.Value8;
                            break;
                        case "Number9":
                            value += p.Doubles.Value9;
                            break;
                    }
                }
                catch
                {
                    continue;
                }
                count++;
            }

            // With count at 0 nothing was added, so value is still 0. Example: values 3 and 5 give
            // 8/2 = 4, formatted with the column's format.
            double avgValue = count == 0 ? value : value/count;
            return avgValue.ToString(format);
        }

        /// <summary>
        /// Returns the parallel peaks of a permanent peak. When chan or pack are null they are
        /// taken from the peak's owners; no owners gives an empty array. Entries of the current
        /// chromatogram come first, because false sorts before true. Next come entries that have a
        /// peak, then the newest analysis date. Example: the current chromatogram, then an entry
        /// dated 2 with a peak, then one dated 1 with a peak, then one without a peak.
        /// </summary>
        private static IEnumerable<PeakTuple> GetParallelPeaks(Peak peak, ChromatogramPurpose purpose,  Channel chan = null, ChromatogramPackage pack = null)
        {
            if (peak == null || !peak.IsPermanent)
            {
                return new PeakTuple[0];
            }
            var channel = chan ?? peak.FindOwner<Channel>();
            var package = pack ?? peak.FindOwner<ChromatogramPackage>();
            if (package == null || channel == null)
            {
                return new PeakTuple[0];
            }
            return PeakTuple.ParallelPeaks(peak, channel, package, purpose).OrderBy(a => a.Chromatogram != package.Chromatogram).ThenBy(a => a.Peak == null).ThenByDescending(a => a.Chromatogram.AnalyseDate).ToArray();
        }

        /// <summary>
        /// Builds the groups table only when IsExportGroupsHtml is set. It borrows the format
        /// strings of the Concentration and Area columns, falling back to G5 and F3 when those
        /// columns are not in the list. Each row ends with "\n\r".
        /// </summary>
        private String GroupsTable(PluginData data, Extras settings)
        {
            if (!GetValue(settings, "IsExportGroupsHtml", false))
            {
                return String.Empty;
            }

            ObservableCollection<PeakParam> peakParams = LoadFromString(settings["PeakParamsHtml"].Value as string);

            PeakParam pc = peakParams.FirstOrDefault(p => p.Id == "Concentration");
            PeakParam pa = peakParams.FirstOrDefault(p => p.Id == "Area");
            string concFormat = pc != null ? pc.Format : "G5";
            string areaFormat = pa != null ? pa.Format : "F3";

            string groupsTable =
                string.Format(
                    "\t<tr>\t\t<th>{0}</th><th>{1}</th><th>{2}</th></tr>\n\r",
                    Properties.Resources.ParamGroup,
                    Properties.Resources.ParamConcentration,
                    Properties.Resources.ParamArea);

            // if there are unnamed peaks - set peak Name as group name
            foreach (Channel channel in data.Package.Chromatogram.Channels.Where(c => c.IsIntegrable))
            {
                foreach (Peak peak in channel.Peaks.Where(p => string.IsNullOrEmpty(p.Group)))
                {
                    peak.Group = peak.Name;
                }
            }

            // fill groups
            foreach (Channel channel in data.Package.Chromatogram.Channels.Where(c => c.IsIntegrable))
            {
                // Groups are formed per channel, so the same group name in two channels gives two
                // rows. Values are plain sums with no averaging; for example, concentrations 1.2
                // and 0.8 in group "A" give 2.
                foreach (IGrouping<string, Peak> group in channel.Peaks.GroupBy(p => p.Group).ToList())
                {
                    string Groupkey = group.Key;
                    double Concentrations = group.Sum(g => g.Calculation.Concentration.Value);
                    double Areas = group.Sum(g => g.Calculation.Area);
                    groupsTable +=
                        string.Format(
                            "\t<tr>\t\t<td>{0}</td><td>{1}</td><td>{2}</td></tr>\n\r",
                            WebUtility.HtmlEncode(Groupkey),
                            Concentrations.ToString(concFormat),
                            Areas.ToString(areaFormat));
                }
            }

            return groupsTable;
        }

        /// <summary>
        /// Adds one image paragraph for each PNG directly in the folder, in the order
        /// Directory.GetFiles returns them. The src is only the file name, so the images resolve
        /// next to report.html. PNGs left from earlier runs are included too.
        /// </summary>
        private static String GetImageTags(String outputFolder)
        {
            string imageTags = string.Empty;
            var files = Directory.GetFiles(outputFolder, "*.png");
            foreach (var file in files)
            {
                var fileName = Path.GetFileName(file);
                imageTags += "<p><img src=\"" + WebUtility.HtmlEncode(fileName) + "\"></p>" + Environment.NewLine;
            }
            return imageTags;
        }

        /// <summary>
        /// Returns true for an existing folder or one it creates. If creation fails, it tries again
        /// inside SecureUser.Impersonate(false); a second failure is logged and gives false, which
        /// makes Run stop.
        /// </summary>
        private static bool SubFolderCreated(string path, ILog log)
        {
            if (Directory.Exists(path))
            {
                return true;
            }

            try
            {
                Directory.CreateDirectory(path);
                return true;
            }
            catch
            {
                try
                {
                    using (SecureUser.Impersonate(false))
                    {
                        Directory.CreateDirectory(path);
                        return true;
                    }
                }
                catch
                {
                    log.Error(string.Format(Properties.Resources.ErrorCreateFolder, path), null);
                    return false;
                }
            }
        }

        /// <summary>
        /// Creates the parent folder if needed and writes the text as UTF-8 with a byte order mark.
        /// On any failure it tries the whole step again inside SecureUser.TryImpersonate. A second
        /// failure is logged and returns false, so Run does not open the file.
        /// </summary>
        private static bool FileSaved(string fileName, String file, ILog log)
        {
            try
            {
                var path = Path.GetDirectoryName(fileName);
                if (path != null && !Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }

                File.WriteAllText(fileName, file, System.Text.Encoding.UTF8);
                return true;
            }
            catch
            {
                try
                {
                    using (SecureUser.TryImpersonate())
                    {
                        var path = Path.GetDirectoryName(fileName);
                        if (path != null && !Directory.Exists(path))
                        {
                            Directory.CreateDirectory(path);
                        }
                        File.WriteAllText(fileName, file, System.Text.Encoding.UTF8);
                        return true;
                    }
                }
                catch
                {
                    log.Error(Properties.Resources.ErrorSaveFail, null);
                    return false;
                }
            }
        }

        /// <summary>
        /// The second attempt is not guarded, so its exception leaves PeaksTable and Run.
        /// </summary>
        private static void SaveBitmap(string fileName, Bitmap bitmap)
        {
            try
            {
                bitmap.Save(fileName, ImageFormat.Png);
            }
            catch
            {
                using (SecureUser.TryImpersonate())
                {
                    bitmap.Save(fileName, ImageFormat.Png);
                }
            }
        }

        /// <summary>
        /// Any deserialization exception gives an empty collection, so callers never receive an
        /// exception from here.
        /// </summary>
        private static ObservableCollection<PeakParam> LoadFromString(string value)
        {
            try
            {
                return Serializer.DeserializeFromBase64String<ObservableCollection<PeakParam>>(value);
            }
            catch (Exception)
            {
                return new ObservableCollection<PeakParam>();
            }
        }

        /// <summary>
        /// Fills placeholders in the subfolder pattern. The date uses dashes instead of colons
        /// because colons are not allowed in folder names. Characters not allowed in a file name
        /// become "_" in the user and sample names, so they cannot add or leave folders.
        /// </summary>
        private static string GetSubFolder(PluginData data, Export2HTMLSettings set)
        {
            return set.OutputSubFolderHtml.Replace("%AnalysisDate%", string.Format("{0:yyyy-MM-dd HH-mm-ss}", data.Package.Chromatogram.AnalyseDate))
                                          .Replace("%User%", string.Join("_", (data.Package.Chromatogram.User ?? "").Split(Path.GetInvalidFileNameChars())))
                                          .Replace("%SampleName%", string.Join("_", (data.Package.Chromatogram.Sample.Name ?? "").Split(Path.GetInvalidFileNameChars())))
                                          .Replace("%Number%", data.Package.Chromatogram.Number.ToString());
        }

        /// <summary>
        /// Renders a channel chart to a bitmap on a new thread and blocks the caller until the
        /// render is done. The thread is needed because the chart control needs a single-threaded
        /// apartment. Permanent peaks with Points get a label taken from their "PeakCaption" extra,
        /// empty when absent.
        /// </summary>
        Bitmap GetBitmap(Channel channel)
        {
            Bitmap result = null;
            var finished = new ManualResetEvent(false);
            var thread = new Thread(() =>
                                        {
                                            Thread.CurrentThread.SetApartmentState(ApartmentState.STA);
                                            ChromatogramChart chart = PrepareChart(new ChromatogramChart());
                                            ChannelWrapper channelWrapper = CreateChannelWrapper(channel);
                                            foreach (var peak in channel.Peaks.Where(p => p.IsPermanent && p.Points != null))
                                            {
                                                channelWrapper.SetPeakLabel(peak, GraphHelper.GetValue<string>(peak.Extras, "PeakCaption", string.Empty), 100);
                                            }
                                            chart.Plot.Channels.Add(channelWrapper);
                                            chart.Plot.ViewAll();
                                            chart.Plot.UpdateLayout();
                                            result = GraphHelper.ToBitmap(chart.RenderAsBitmap(default(System.Windows.Point)));
                                            finished.Set();
                                        });
            // The apartment state must be set before Start; this is the call that makes the thread
            // single-threaded.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            // The result is read only after the event is set, so the bitmap assigned on the render
            // thread is complete when it is returned.
            finished.WaitOne();
            return result;
        }

        /// <summary>
        /// Measures and arranges the control at the configured size, so it has a layout for
        /// rendering without being shown in a window.
        /// </summary>
        private T PrepareChart<T>(T chart) where T : UserControl
        {
            chart.BorderBrush = System.Windows.Media.Brushes.Black;
            System.Windows.Size size = new System.Windows.Size(_width, _height);
            chart.Measure(size);
            chart.Arrange(new Rect(size));
            return chart;
        }

        /// <summary>
        /// Wraps the channel for plotting, with its color read as an integer from the channel's
        /// "Color" extra and a fixed default when that extra is absent.
        /// </summary>
        static ChannelWrapper CreateChannelWrapper(Channel channel)
        {
            return new ChannelWrapper(channel)
            {
                Color = GraphHelper.ToColor(GraphHelper.GetValue(channel.Extras, "Color", -16777216))
            };
        }

        /// <summary>
        /// The settings wrapper is built and then discarded, so any effect comes from the
        /// Export2HTMLSettings constructor itself.
        /// </summary>
        public override void Init(PluginData data, Extras settings)
        {
            new Export2HTMLSettings(Id, data, settings);
        }

        #endregion Public

        #endregion Methods
    }
}
