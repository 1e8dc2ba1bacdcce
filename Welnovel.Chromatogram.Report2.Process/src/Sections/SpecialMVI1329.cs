/*
 * Builds one report section for an ethanol test on a biological sample: default settings, and a
 * ReportSection made of ordered subsections. GetReportSection renders the chromatogram chart,
 * calls GetBioliquidResult once, and passes the resulting BioliquidResult to each subsection
 * builder. The order of those builders is the printed order. GetBioliquidResult reads the ethanol
 * and propanol peaks of the current chromatogram and may load a reference .chrx file from the same
 * folder. When that file and the needed peaks are found, it recalculates the concentration with
 * GetCalibrationFactor and writes the new value back onto the peak. It then inserts a row into an
 * .mdb database through OLE DB, first writing that file from an embedded resource if it is
 * missing.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.OleDb;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows;
using Welnovel.Chromatogram.Manager;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;
using Welnovel.Chromatogram.Report2.Properties;
using Welnovel.ReportHelper;

namespace Welnovel.Chromatogram.Report2.Sections
{
    using Welnovel.Chromatogram.Report2.Process;

    /// <summary>
    /// Stateless static builder; its only mutable static state is Version and dbPath, and every
    /// method reads its inputs from PluginData and the SettingsSection passed in.
    /// </summary>
    public class SpecialMVI1329
    {
        /// <summary>
        /// Used as the section Id and Name in Default, and again as the Id of the peak table
        /// subsection built by GetSlaveTable.
        /// </summary>
        public const string Id = "SpecialMVI1329";

        /// <summary>
        /// Stamped into each section created by Default; it is a public mutable static, so changing
        /// it affects every later Default call.
        /// </summary>
        public static int Version = 2;
        /// <summary>
        /// Fixed database location under the Reports folder, computed once when the class is first
        /// used; GetBioliquidResult opens this path regardless of the ReportEnginePath setting.
        /// </summary>
        private static string dbPath = Path.Combine(Analytic3DataPath.Reports, "Database.mdb");

        /// <summary>
        /// Parameter keys read through ReportHelper.GetValue; a key missing from the section yields
        /// the default given at the call site.
        /// </summary>
        private const string Laborant = "MVI1329Laborant";
        private const string BioliquidType = "MVI1329BioliquidType";
        private const string Patient = "MVI1329Patient";
        private const string PatientBirth = "MVI1329PatientBirth";
        private const string DoctorDest = "MVI1329DoctorDest";
        private const string ClinicDest = "MVI1329ClinicDest";
        /// <summary>
        /// No parameter with this key is created by Default, so unless a section adds it,
        /// GetBioliquidResult gets "" and the reference file search matches any .chrx name.
        /// </summary>
        private const string СontrolledComponent = "СontrolledComponent";
        private const string Doctor = "MVI1329Doctor";
        private const string Clinic = "MVI1329Clinic";
        private const string ReportPath = "ReportEnginePath";
        /// <summary>
        /// Like the next two keys, this one has no entry in Default, so GetReportSection uses its
        /// fallbacks: 8.0 cm height, 0.0 split and render mode One.
        /// </summary>
        private const string ChromatogramChartHeight = "ChromatogramChartHeight";
        private const string ChromatogramChartSplitForTime = "ChromatogramChartSplitForTime";
        private const string ChromatogramRenderModeKey = "ChromatogramRenderMode";

        /// <summary>
        /// Filter and sort keys for the peak table; without entries GetSlaveTable uses
        /// PeaksResultFilter.All and SortingPeak.Basic.
        /// </summary>
        private const string PeaksFilter = "PeaksResultFilter";
        private const string PeaksSort = "PeaksResultSort";
        /// <summary>
        /// These peak keys double as parameter Ids and as property paths that GetSlaveTable passes
        /// to ReportHelper.GetCellValue.
        /// </summary>
        private const string PeakName = "PeaksResultParam.Name";
        private const string PeakArea = "PeaksResultParam.Calculation.Area";
        private const string PeakConc = "PeaksResultParam.Calculation.Concentration.Value";
        private const string PeakDetector = "PeaksResultParam.Detector";
        /// <summary>
        /// A parameter whose Id equals this value is filled by GetAverageCount instead of a
        /// property path lookup; Default creates no such parameter.
        /// </summary>
        private const string AverageCount = "AverageCount";

        /// <summary>
        /// Creates the default settings: common page flags, the report folder picker, blank text
        /// fields for people and clinics, sample type "1", and four locked peak columns. The Area
        /// and Concentration columns carry the round formats F3 and G3 and can show totals.
        /// </summary>
        public static SettingsSection Default()
        {
            var section = new SettingsSection()
            {
                Version = Version,
                Id = Id,
                Name = Id,
                IsActive = true,
                Parameters = new ObservableCollection<Parameter>
                {
                    new Parameter { Name = "CommonNewPdfPage", IsMovable = false, Value = false },
                    new Parameter { Name = "CommonHideHeader", IsMovable = false, Value = false },
                    new Parameter { Name = ReportPath, IsMovable = false, Value = Analytic3DataPath.Reports, Action = ActionId.SelectDir },
                    new Parameter { Name = Doctor, IsMovable = false, Value = "" },
                    new Parameter { Name = Clinic, IsMovable = false, Value = "" },
                    new Parameter { Name = Laborant, IsMovable = false, Value = "" },
                    new Parameter { Name = BioliquidType, IsMovable = false, Value = "1"},
                    new Parameter { Name = Patient, IsMovable = false, Value = "" },
                    new Parameter { Name = PatientBirth, IsMovable = false, Value = ""},
                    new Parameter { Name = DoctorDest, IsMovable = false, Value = ""},
                    new Parameter { Name = ClinicDest, IsMovable = false, Value = ""},
                    new Parameter { Name = PeakName, IsMovable = false, IsLock = true, IsActive = true, DisplayTotals = -1, Value = ""},
                    new Parameter { Name = PeakArea, IsMovable = false, IsLock = true, IsActive = true, DisplayTotals = 0, Value = "F3", Action = ActionId.RoundAndTotals },
                    new Parameter { Name = PeakConc, IsMovable = false, IsLock = true, IsActive = true, DisplayTotals = 0, Value = "G3", Action = ActionId.RoundAndTotals },
                },
            };

            // Added after the initializer, so the detector column comes last among the parameters
            // and therefore last in the peak table.
            section.Parameters.Add(new Parameter { Name = PeakDetector, IsMovable = false, IsLock = true, IsActive = true, DisplayTotals = -1, Value = "" });

            // Each Id is copied from Name; GetSlaveTable and SimplifyKey work on Id, so a
            // parameter without this step would have no usable key or path.
            foreach (var p in section.Parameters)
                p.Id = p.Name;

            return section;
        }

        /// <summary>
        /// Gathers the chart, then the computed ethanol result, and lays out twelve subsections.
        /// Calling it runs GetBioliquidResult, so each call also inserts a database row and can
        /// rewrite the ethanol peak's concentration.
        /// </summary>
        public static ReportSection GetReportSection(PluginData data, SettingsSection section)
        {
            var result = new ReportSection
            {
                Name = section.GetName(),
                IsNewPdfPage = ReportHelper.IsNewPage(section),
                SubSections = new List<ReportSubSection>(),
                Messages = new Cells()
            };

            double pdfWidthCm = Report.PdfPageWidth;
            // Chart height is stored in centimetres (default 8.0) and converted to pixels at 96
            // dpi, while the width stays as the page width value.
            double height = ReportHelper.ConvertCm2Px(ReportHelper.GetValue(section, ChromatogramChartHeight, 8.0), 96);
            double splitForTime = ReportHelper.GetValue(section, ChromatogramChartSplitForTime, 0.0);

            var chartSubSections = new ReportSubSection { Style = TableStyle.Chart };

            var renderMode = ReportHelper.GetValue(section, ChromatogramRenderModeKey, ChromatogramRenderMode.One);
            var settings = new ChartSettings { Width = pdfWidthCm, Height = height, SplitForTime = splitForTime };
            // Only render mode One produces an image; any other mode leaves chartSubSections with
            // no images, and it is still added to the report.
            switch (renderMode)
            {
                case ChromatogramRenderMode.One:
                    settings.RenderMode = ChartRenderMode.One;
                    CreateIndividualImages(data.Package, settings, chartSubSections);
                    break;
            }

            // Computed once and shared by every builder below, so all subsections show the same
            // values and the database insert happens a single time per section.
            var bioliquidResult = GetBioliquidResult(data,section);

            // The Add order fixes the printed layout: header, title, addressee, result number,
            // dates, sample type, patient line, ethanol sentence, results table, chart, signatures
            // and peak table.
            result.SubSections.Add(GetMainHeader(bioliquidResult, data));
            result.SubSections.Add(GetMainTitle(bioliquidResult, data));
            result.SubSections.Add(GetRightColumn(bioliquidResult, data));
            result.SubSections.Add(GetProtocolNumb(bioliquidResult, data));
            result.SubSections.Add(GetAnalyseDate(bioliquidResult, data));
            result.SubSections.Add(GetResultBioliquidType(bioliquidResult, data));
            result.SubSections.Add(GetMainInformation(bioliquidResult, data));
            result.SubSections.Add(GetEthanolResult(bioliquidResult, data));
            result.SubSections.Add(GetMainTable(bioliquidResult));
            result.SubSections.Add(chartSubSections);
            result.SubSections.Add(GetSlaveTemplate(bioliquidResult, data));
            result.SubSections.Add(GetSlaveTable(bioliquidResult, data, section));

            return result;
        }

        /// <summary>
        /// Prints the clinic from the settings above a fixed caption line; the PluginData argument
        /// is not read.
        /// </summary>
        public static ReportSubSection GetMainHeader(BioliquidResult result, PluginData data)
        {
            var subSection = new ReportSubSection
            {
                Messages = new Cells(),
                IsNumerableMessages = false,
            };

            Cells cells = new Cells
            {
                new Cell(result.Clinic, CellStyle.Left,"R"),
                new Cell("Наименование государственной организации здравоохранения",CellStyle.Left,"R"),
            };

            subSection.Messages = (cells);

            return subSection;
        }

        /// <summary>
        /// Only fixed title text; neither argument is read.
        /// </summary>
        public static ReportSubSection GetMainTitle(BioliquidResult result, PluginData data)
        {
            var subSection = new ReportSubSection
            {
                Messages = new Cells(),
                IsNumerableMessages = false
            };

            Cells cells = new Cells
            {
                new Cell("РЕЗУЛЬТАТ", CellStyle.BlackBold,"R"),
                new Cell("лабораторного исследования биологических образцов для определения концентрации абсолютного этилового спирта",CellStyle.BlackBold,"R"),
            };

            subSection.Messages = (cells);

            return subSection;
        }

        /// <summary>
        /// Right-aligned addressee block; when DoctorDest is null, string concatenation leaves just
        /// the fixed prefix in the first cell.
        /// </summary>
        public static ReportSubSection GetRightColumn(BioliquidResult result, PluginData data)
        {
            var subSection = new ReportSubSection
            {
                Messages = new Cells(),
                IsNumerableMessages = false
            };

            Cells cells = new Cells
            {
                new Cell("(Врачу) "+result.DoctorDest, CellStyle.BlackBoldItalicRight,"R"),
                new Cell(result.ClinicDest, CellStyle.BlackBoldItalicRight,"R"),
                new Cell("Наименование государственной организации здравоохранения", CellStyle.BlackBoldItalicRight,"R"),
            };

            subSection.Messages = (cells);

            return subSection;
        }

        /// <summary>
        /// The sample name of the current chromatogram is printed as the result number.
        /// </summary>
        public static ReportSubSection GetProtocolNumb(BioliquidResult result, PluginData data)
        {
            var chromatogram = data.Package.Chromatogram;
            var filename = chromatogram.Sample.Name;

            var subSection = new ReportSubSection
            {
                Messages = new Cells(),
                IsNumerableMessages = false
            };

            Cells cells = new Cells
            {
                new Cell("№ результата: "+ filename, CellStyle.BlackBold,"R"),
            };

            subSection.Messages = (cells);

            return subSection;
        }

        public static ReportSubSection GetAnalyseDate(BioliquidResult result, PluginData data)
        {
            var chromatogram = data.Package.Chromatogram;
            var dev = chromatogram.AnalyseDate;
            // In a .NET custom format the "/" is replaced by the current culture's date separator,
            // so the printed separator follows the machine's culture settings.
            var analyseDate = chromatogram.AnalyseDate.ToString("MM/dd/yyyy");

            // dev now holds the sampling date, which is printed with time of day in the right-hand
            // column.
            dev = data.Package.Chromatogram.Sample.SamplingDate;
            var collectionDate = dev.ToString("MM/dd/yyyy HH:mm:ss");

            // Two-column table with blank headers: the first row holds the two dates and the
            // second row the captions printed under them.
            var subSection = new ReportSubSection
            {
                Style = TableStyle.PeakName,
                IsGroup = false,
                SimpleHeaders = new List<string> { string.Empty, string.Empty },
            };

            var table = new ReportTable
            {
                new Cells(new Cell[]
                {
                    new Cell(analyseDate ?? "", CellStyle.Left,"R"),
                    new Cell(collectionDate ?? "", CellStyle.BlackBoldItalicRight,"R"),
                }),
                new Cells(new Cell[]
                {
                    new Cell("(дата оформления результата)\u00A0", CellStyle.Left,"R"),
                    new Cell("(дата отбора пробы)", CellStyle.BlackBoldItalicRight,"R"),
                }),
            };

            subSection.Table = (table);

            return subSection;
        }

        /// <summary>
        /// One sentence built from the result: its wording depends on whether Conc equals zero,
        /// followed by the sample type name and Conc with three decimals. For example, Conc 0.4567
        /// prints as 0.457 with the culture's decimal separator. A second line shows the
        /// chromatogram comment.
        /// </summary>
        public static ReportSubSection GetEthanolResult(BioliquidResult result, PluginData data)
        {
            string comment = data.Package.Chromatogram.Comment;

            var subSection = new ReportSubSection
            {
                Messages = new Cells(),
                IsNumerableMessages = false
            };

            Cells cells = new Cells
            {
                new Cell(string.Format("абсолютный этиловый спирт {0} в {1} {2:F3} ‰",result.Conc==0?"не обнаружен":result.Conc!=0?"обнаружен":"",result.BioliquidName,result.Conc), CellStyle.Left,"R"),
                new Cell("Примечание: "+comment, CellStyle.Left,"R"),
            };

            subSection.Messages = (cells);

            return subSection;
        }

        /// <summary>
        /// States the sample type name taken from the resource chosen by the BioliquidType setting.
        /// </summary>
        public static ReportSubSection GetResultBioliquidType(BioliquidResult result, PluginData data)
        {
            var subSection = new ReportSubSection
            {
                Messages = new Cells(),
                IsNumerableMessages = false
            };

            Cells cells = new Cells
            {
                new Cell("На основании результатов лабораторного исследования "+result.BioliquidName, CellStyle.Left,"R"),
                new Cell("(наименование биологического образца (биологических образцов)", CellStyle.SmallCenter,"R"),
            };

            subSection.Messages = (cells);

            return subSection;
        }

        /// <summary>
        /// Four-column table: the patient name and birth year sit between fixed phrases, and a
        /// caption row under them labels the name column only.
        /// </summary>
        public static ReportSubSection GetMainInformation(BioliquidResult result, PluginData data)
        {
            var subSection = new ReportSubSection
            {
                Style = TableStyle.PeakName,
                IsGroup = false,
                SimpleHeaders = new List<string> { string.Empty, string.Empty, string.Empty, string.Empty },
            };

            var table = new ReportTable
            {

                new Cells(new Cell[]
                {
                    new Cell("гражданина(ки)", CellStyle.Center,"R"),
                    new Cell(result.Patient ?? "", CellStyle.Center,"R"),
                    new Cell(result.PatientBirth ?? "", CellStyle.Center,"R"),
                    new Cell("года рождения, следует, что", CellStyle.Center,"R"),
                }),
                new Cells(new Cell[]
                {

                    new Cell(string.Empty, "R"),
                    new Cell("(фамилия, инициалы)", "R"),
                    new Cell(string.Empty, "R"),
                    new Cell(string.Empty, "R"),
                }),
            };

            subSection.Table = (table);

            return subSection;
        }

        /// <summary>
        /// Single-row table with the ethanol peak values from BioliquidResult; when no ethanol peak
        /// was found, the name and numeric cells stay empty or zero.
        /// </summary>
        public static ReportSubSection GetMainTable(BioliquidResult result)
        {
            var subSection = new ReportSubSection
            {
                Style = TableStyle.Chart,
                IsGroup = false,
                SimpleHeaders = new List<string>
                {
                    Welnovel.Chromatogram.Report2.Properties.Resources.PeaksResult,
                    Welnovel.Chromatogram.Report2.Properties.Resources.PeaksResultParam_OrdinalNumber,
                    Welnovel.Chromatogram.Report2.Properties.Resources.PeaksResultParam_Time,
                    Welnovel.Chromatogram.Report2.Properties.Resources.PeaksResultParam_Calculation_Area,
                    Welnovel.Chromatogram.Report2.Properties.Resources.MVI1329BioliquidFactor,
                    Welnovel.Chromatogram.Report2.Properties.Resources.MVI1329ConcentrationPerMille,
                    Welnovel.Chromatogram.Report2.Properties.Resources.MVI1329ConcentrationAveragePerMille,
                    Welnovel.Chromatogram.Report2.Properties.Resources.MVI1329Convergence,
                    Welnovel.Chromatogram.Report2.Properties.Resources.MVI1329ConvergenceStandart,
                },
            };

            // Time, area, concentrations and convergence use the "R3" cell format, while the other
            // cells use "R".
            var table = new ReportTable
            {
                new Cells(new Cell[]
                {
                    new Cell(result.Name, CellStyle.Center,"R"),
                    new Cell(result.Number, CellStyle.Center,"R"),
                    new Cell(result.Time, CellStyle.Center,"R3"),
                    new Cell(result.Area, CellStyle.Center,"R3"),
                    new Cell(result.BioliquidFactor, CellStyle.Center,"R"),
                    new Cell(result.Conc, CellStyle.Center,"R3"),
                    new Cell(result.ConcAverge, CellStyle.Center,"R3"),                    
                    new Cell(result.Convergence, CellStyle.Center,"R3"),
                    new Cell(result.ConvergenceStandart, CellStyle.Center,"R"),
                }),
            };

            subSection.Table = (table);

            return subSection;
        }

        /// <summary>
        /// Renders all integrable channels of the current chromatogram into one bitmap and appends
        /// it as a base64 image.
        /// </summary>
        private static void CreateIndividualImages(ChromatogramPackage package, ChartSettings settings, ReportSubSection subSection)
        {
            if (subSection.Images == null)
                subSection.Images = new List<ReportImage>();

            var channels = new List<Channel>();

            var chr = package.Chromatogram;
            // Each selected channel is tagged with the chromatogram number in AdditionInfo; this
            // changes the channel objects in the package, not copies.
            foreach (var channel in chr.Channels.Where(c => c.IsIntegrable))
            {
                channel.AdditionInfo = chr.Number.ToString();
                channels.Add(channel);
            }
            Bitmap b = null;
            // Chart rendering runs through the WPF application dispatcher; without a running
            // Application there is no dispatcher, b stays null and no image is added.
            if (Application.Current != null && Application.Current.Dispatcher != null)
            {
                // Dispatcher.Invoke is synchronous, so b is assigned before the null check below.
                Application.Current.Dispatcher.Invoke(new Action(() => { b = ReportChart.GetChannelChart(channels, settings); }));
            }
            // On a failed or skipped render the subsection keeps its empty Images list.
            if (b == null) return;

            var image = new ReportImage
            {
                Name = "",
                Base64 = ReportExt.Bitmap2Base64(b),
                Width = settings.Width,
                Height = settings.Height,
            };
            subSection.Images.Add(image);
            // The bitmap is released only after its base64 copy has been taken, so the report no
            // longer needs it.
            b.Dispose();
        }

        /// <summary>
        /// Signature block: the analysis date with its caption, lines for the lab doctor and the
        /// lab assistant with captions under them, and the analysis date again at the end.
        /// </summary>
        public static ReportSubSection GetSlaveTemplate(BioliquidResult result, PluginData data)
        {
            var dev = data.Package.Chromatogram.AnalyseDate;
            // Formatted with the same month/day/year pattern as GetAnalyseDate, so both places
            // print the same date text.
            var analyseDate = data.Package.Chromatogram.AnalyseDate.ToString("MM/dd/yyyy");

            var subSection = new ReportSubSection
            {
                Style = TableStyle.PeakName,
                IsGroup = false,
                SimpleHeaders = new List<string> { string.Empty, string.Empty, string.Empty},
            };

            var table = new ReportTable
            {
                new Cells(new Cell[]
                {
                    new Cell(string.Empty, "R"),
                    new Cell(string.Empty, "R"),
                    new Cell(analyseDate, CellStyle.BlackBoldItalicRight,"R"),
                }),
                new Cells(new Cell[]
                {

                    new Cell(string.Empty, "R"),
                    new Cell(string.Empty, "R"),
                    new Cell("(дата, время лабораторного исследования)", CellStyle.BlackBoldItalicRight,"R"),
                }),
                new Cells(new Cell[]
                {
                    new Cell("Врач лабораторной диагностики:", CellStyle.Left, "R"),
                    new Cell("_______________________________", CellStyle.BlackBold,"R"),
                    new Cell(result.Doctor ?? "", CellStyle.BlackBold,"R"),
                }),
                new Cells(new Cell[]
                {
                    new Cell(string.Empty, "R"),
                    new Cell("(подпись)", CellStyle.BlackBold,"R"),
                    new Cell("(фамилия и инициалы)", CellStyle.BlackBold,"R"),
                }),
                new Cells(new Cell[]
                {
                    new Cell("Фельдшер-лаборант:", CellStyle.Left, "R"),
                    new Cell("_______________________________", CellStyle.BlackBold,"R"),
                    new Cell(result.Laborant??"", CellStyle.BlackBold,"R"),
                }),
                new Cells(new Cell[]
                {
                    new Cell(string.Empty, "R"),
                    new Cell("(подпись)", CellStyle.BlackBold,"R"),
                    new Cell("(фамилия и инициалы)", CellStyle.BlackBold,"R"),
                }),
                 new Cells(new Cell[]
                {
                    new Cell(analyseDate, CellStyle.Left, "R"),
                    new Cell(string.Empty, "R"),
                    new Cell(string.Empty, "R"),
                }),
            };

            subSection.Table = (table);

            return subSection;
        }

        /// <summary>
        /// Builds the configurable peak table: one column per active parameter and one row per
        /// distinct peak name.
        /// </summary>
        public static ReportSubSection GetSlaveTable(BioliquidResult result, PluginData data, SettingsSection section)
        {
            var sub = new ReportSubSection { Id = Id, Style = TableStyle.Chart };

            // Only active parameters become columns; the header text is the resource value for the
            // parameter name, split by ReportHelper.Break.
            var peakParams = section.Parameters.Where(p => p.IsActive).ToList();
            foreach (var p in peakParams)
            {
                // Strips the common prefix, e.g. "PeaksResultParam.Calculation.Area" becomes
                // "Calculation.Area".
                string key = SimplifyKey(p.Id);
                string head = ReportHelper.GetResValue(p.Name);
                sub.AddKeyAndSimpleHeader(key, ReportHelper.Break(head));
            }

            var oddsFilter = ReportHelper.GetValue(section, PeaksFilter, PeaksResultFilter.All);
            var sort = ReportHelper.GetValue(section, PeaksSort, SortingPeak.Basic);
            // When called from averages, peaks come from all chromatograms of the package;
            // otherwise only the current chromatogram is used.
            var pack = ReportExt.IsCallFromAverages ? data.Package.AllChromatograms : new[] { data.Package.Chromatogram };
            var allPeaks = ReportHelper.GetAllPeaks(pack);
            var peaks = ReportHelper.SetFilter(allPeaks, oddsFilter);
            var peaksordered = ReportHelper.Sort(peaks, sort).ToArray();

            var table = new ReportTable();

            // Records the column indexes of parameters whose Id contains "Group"; none of the
            // Default parameters match, so the list is empty for them.
            sub.GroupForColumns = peakParams.Where(p => p.Id.Contains("Group")).Select(p => peakParams.IndexOf(p)).ToList();
            foreach (var group in peaksordered.GroupBy(p => p.Name))
            {
                // Picks the first peak of that name in sorted order, so each name gives one row
                // and later peaks with the same name are not shown.
                var peak = peaksordered.FirstOrDefault(p => p.Name == group.Key);
                if (peak != null)
                {
                    Cells cells = new Cells();
                    foreach (var param in peakParams)
                    {
                        // Each parameter's round format (e.g. F3 for area) is applied both when
                        // reading the value and when adding the cell.
                        string round = ReportHelper.GetRoundFormat(section, param.Name);

                        string path = param.Id;
                        // In averages mode calculation paths switch to the averaged set, e.g.
                        // "PeaksResultParam.Calculation.Area" becomes
                        // "PeaksResultParam.Calculation2.Area".
                        if (ReportExt.IsCallFromAverages && path.Contains("Calculation.") && path != "Group")
                        {
                            path = path.Replace("Calculation.", "Calculation2.").Replace("Group", "GroupAvg");
                        }

                        object value = null;
                        // Parameters whose Id contains "Rsd" keep a null value, but AddCell still
                        // runs, so every row has as many cells as there are headers.
                        if(!param.Id.Contains("Rsd"))
                        value = path == AverageCount ? GetAverageCount(data, peak.Name) : ReportHelper.GetCellValue(peak, path, round);
                        cells.AddCell(value, round);
                    }
                    table.Add(cells);
                }
            }

            sub.Table = (table);
            return sub;
        }

        /// <summary>
        /// Removes only the "PeaksResultParam." prefix; keys without it are returned unchanged.
        /// </summary>
        private static string SimplifyKey(string key)
        {
            return key.Replace("PeaksResultParam.", "");
        }

        /// <summary>
        /// Counts, over all chromatograms and their integrable channels, the channels that hold a
        /// peak of that name with positive area; each channel adds at most one. For example, three
        /// runs with two channels each, where only two runs have the peak in both channels, give 4.
        /// </summary>
        private static object GetAverageCount(PluginData data, string name)
        {
            return data.Package.AllChromatograms.Sum(chromatogram =>
                                        chromatogram.Channels.Where(c => c.IsIntegrable)
                                                             .Select(channel => channel.Peaks
                                                                 .FirstOrDefault(p => p.Name == name && p.Calculation.Area > 0))
                                                                 .Count(peak => peak != null));
        }

        /// <summary>
        /// Collects the ethanol values from the current chromatogram and the text settings. When a
        /// reference file is found, it recalculates the concentration. It then stores a database
        /// row and returns everything as one BioliquidResult.
        /// </summary>
        private static BioliquidResult GetBioliquidResult(PluginData data, SettingsSection section)
        {
            var purpose = data.Package.Chromatogram.Purpose;
            Peak peakEthanol = null;
            Peak peakPropanol = null;
            Peak revPeakEthanol = null;
            Peak revPeakPropanol = null;
            string peakName = "";
            double peakNumber = 0;
            double peakTime = 0;
            double peakArea = 0;
            double peakConc = 0;
            double peakConcAverge = 0;
            double peakConvergence = 0;
            string peakConvergenceStandart = "";

            // All channels are scanned, not only integrable ones; if several peaks match a name,
            // the last one found overwrites the earlier values.
            foreach (var channel in data.Package.Chromatogram.Channels)
            {
                foreach (var peak in channel.Peaks)
                {
                    if (string.Equals(peak.Name, Welnovel.Chromatogram.Report2.Properties.Resources.MVI1329Ethanol, StringComparison.CurrentCultureIgnoreCase))
                    {
                        revPeakEthanol = peak;

                        var detector = channel.Name;
                        peakName = peak.Name;
                        peakNumber = data.Package.Chromatogram.Number;
                        peakTime = peak.Points.Top.Time;
                        peakArea = peak.Calculation.Area;
                        peakConc = peak.Calculation.Concentration.Value;
                        peakConcAverge = peak.Calculation2.Concentration.Value;
                        // The convergence limit is 0.024 times the averaged concentration plus
                        // 0.018; for example, an average of 0.5 gives 0.5 * 0.024 + 0.018 = 0.03.
                        peakConvergence = peak.Calculation2.Concentration.Value * 0.024 + 0.018;
                        // The pass text is chosen only when the averaged amplitude is strictly
                        // below that limit; an equal value gets the fail text.
                        peakConvergenceStandart = peak.Calculation2.Amplitude < peakConvergence ? "ОК" : "НЕТ";
                    }
                    if (string.Equals(peak.Name, Welnovel.Chromatogram.Report2.Properties.Resources.MVI1329Propanol, StringComparison.CurrentCultureIgnoreCase))
                    {
                        revPeakPropanol = peak;
                    }
                }
            }

            var clinic = ReportHelper.GetValue(section, Clinic, "");
            var doctorDest = ReportHelper.GetValue(section, DoctorDest, "");
            var clinicDest = ReportHelper.GetValue(section, ClinicDest, "");
            // Defaults to "1", the same value Default stores, which selects the first case of the
            // switch below.
            var bioliquidType = ReportHelper.GetValue(section, BioliquidType, "1");
            var reportPath = ReportHelper.GetValue(section, ReportPath, "");
            var patient = ReportHelper.GetValue(section, Patient, "");
            var patientBirth = ReportHelper.GetValue(section, PatientBirth, "");
            var controledComponent = ReportHelper.GetValue(section, СontrolledComponent, "");
            var doctor = ReportHelper.GetValue(section, Doctor, "");
            var laborant = ReportHelper.GetValue(section, Laborant, "");
            var bioliquidFactor = "";

            double _temperatureFactor = 0;

            if (bioliquidType != null)
            {
                // Maps the type code to a factor and a resource name: "1" gives 0.95, "2" gives
                // 1.05 and "3" gives 1.0. Any other code leaves the factor at 0 and the name
                // empty, so a recalculated concentration becomes 0.
                switch (bioliquidType)
                {                        
                    case "1":
                        _temperatureFactor = 0.95;
                        bioliquidFactor = Resources.MVI1329BioliquidTypeBlood;
                        break;
                    case "2":
                        _temperatureFactor = 1.05;
                        bioliquidFactor = Resources.MVI1329BioliquidTypeUrina;
                        break;
                    case "3":
                        _temperatureFactor = 1.0;
                        bioliquidFactor = Resources.MVI1329BioliquidTypeSaliva;
                        break;
                }
            }

            // The provider string has "file:" removed to get a file path; the search covers only
            // that file's directory, and GetFiles throws if the directory does not exist.
            string[] files = Directory.GetFiles(Path.GetDirectoryName(data.Package.Chromatogram.Provider.Replace("file:", "")), "*.chrx");
            // The reference file is found by substring match on the controlled component value
            // plus ".chrx".
            string chromNumber = controledComponent + ".chrx";

            ChromatogramPackage revPackage = null;
            // Contains matches any name ending with that text, e.g. "12.chrx" also matches
            // "112.chrx"; the first file in the returned order is used.
            string filename = files.FirstOrDefault(f => f.Contains(chromNumber));
            // The whole package is loaded, although only its first chromatogram's peaks are read
            // below.
            if (filename != null) revPackage = ChromatogramPackageSerializer.Deserialize(filename, ChromatogramPackageDepth.FullPackage);

            if (revPackage != null)
            {
                // Only integrable channels of the reference run are searched; as above, the last
                // matching peak of each name wins.
                foreach (var peak in revPackage.Chromatogram.Channels.Where(c => c.IsIntegrable).SelectMany(channel => channel.Peaks))
                {
                    if (string.Equals(peak.Name, Welnovel.Chromatogram.Report2.Properties.Resources.MVI1329Ethanol, StringComparison.CurrentCultureIgnoreCase))
                    {
                        peakEthanol = peak;
                    }
                    if (string.Equals(peak.Name, Welnovel.Chromatogram.Report2.Properties.Resources.MVI1329Propanol, StringComparison.CurrentCultureIgnoreCase))
                    {
                        peakPropanol = peak;
                    }
                }

                // A missing reference propanol peak gives 0 here, which selects the second formula
                // below.
                var revPropanolArea = peakPropanol != null ? peakPropanol.Calculation.Area : 0;

                // Without a reference ethanol peak or either peak in this sample, no recalculation
                // happens and peakConc keeps the value read from the sample.
                if (peakEthanol != null && revPeakEthanol != null && revPeakPropanol != null)
                {
                    var k_etha = GetCalibrationFactor(data);
                    // When the reference run has a propanol peak with positive area, the
                    // concentration is the factor times k_etha divided by the absolute difference
                    // of two propanol/ethanol area ratios. The first ratio is from this sample and
                    // the second from the reference run. For example, with factor 0.95, k_etha 2.0
                    // and ratios 1.5 and 0.5, the result is 0.95 * 2.0 / 1.0 = 1.9. Otherwise the
                    // concentration is the factor times k_etha times the sample's ethanol/propanol
                    // area ratio. Both branches read revPeakPropanol and revPeakEthanol from this
                    // sample, so the recalculation runs only when both of those peaks exist.
                    var concentration = revPropanolArea > 0
                        ? _temperatureFactor * k_etha / Math.Abs(revPeakPropanol.Calculation.Area / revPeakEthanol.Calculation.Area - revPropanolArea / peakEthanol.Calculation.Area)
                        : _temperatureFactor * k_etha * revPeakEthanol.Calculation.Area / revPeakPropanol.Calculation.Area;
                    // The recalculated value is written back onto the sample's ethanol peak
                    // object. peakConc is updated as well, so Conc in the result and the database
                    // row hold the recalculated value.
                    revPeakEthanol.Calculation.Concentration.Value = concentration;
                    peakConc = concentration;
                }
            }

            var _reportPath = ReportHelper.GetValue(section, ReportPath, dbPath);

            // The database file is created from the embedded resource only when absent; the return
            // value of SaveDataBase is not checked, so a failed write only shows up when the
            // connection is opened.
            if (!File.Exists(dbPath)) SaveDataBase(dbPath);
            string _connectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + dbPath + ";";
            // OLE DB binds "?" placeholders by position, not by name, so the AddWithValue calls
            // below must follow the column order in this statement.
            string sqlData = "INSERT INTO Patients (Patient, PatientBirth, BioliquidType, Doctor, Laborant, DoctorDest, ClinicDest, Concentration) VALUES (?, ?, ?, ?, ?, ?, ?, ?)";
            OleDbConnection myConnection = new OleDbConnection(_connectionString);
            myConnection.Open();
            OleDbCommand myCommand = new OleDbCommand(sqlData, myConnection);
            myCommand.Parameters.AddWithValue("@Patient", patient ?? "");
            myCommand.Parameters.AddWithValue("@PatientBirth", patientBirth ?? "");
            // The BioliquidType column receives the type's display name, not the "1"/"2"/"3" code.
            myCommand.Parameters.AddWithValue("@BioliquidType", bioliquidFactor ?? "");
            myCommand.Parameters.AddWithValue("@Doctor", doctor ?? "");
            myCommand.Parameters.AddWithValue("@Laborant", laborant ?? "");
            myCommand.Parameters.AddWithValue("@DoctorDest", doctorDest ?? "");
            myCommand.Parameters.AddWithValue("@ClinicDest", clinicDest ?? "");
            // The concentration is stored as text with three decimals, formatted with the current
            // culture.
            myCommand.Parameters.AddWithValue("@Concentration", string.Format("{0:F3}", peakConc));
            myCommand.ExecuteNonQuery();
            myConnection.Close();

            // BioliquidFactor carries the numeric factor from the switch, while BioliquidName
            // carries its display text.
            var result = new BioliquidResult
            {
                СontrolledComponent = controledComponent,
                Clinic = clinic,
                DoctorDest = doctorDest,
                ClinicDest = clinicDest,
                BioliquidType = bioliquidType,
                Patient = patient,
                PatientBirth = patientBirth,
                BioliquidName = bioliquidFactor,
                BioliquidFactor = _temperatureFactor,                
                Doctor = doctor,
                Laborant = laborant,                
                ReportPath = reportPath,
                Name = peakName,
                Number = peakNumber,
                Time = peakTime,
                Area = peakArea,
                Conc = peakConc,
                ConcAverge = peakConcAverge,
                Convergence = peakConvergence,
                ConvergenceStandart = peakConvergenceStandart,
            };

            return result;
        }

        /// <summary>
        /// Computes the ethanol calibration factor from the chromatograms in
        /// data.Package.Chromatograms, using only permanent peaks on integrable channels.
        /// </summary>
        private static double GetCalibrationFactor(PluginData data)
        {
            double amplitude = 0;
            double relation = 0;

            int iCount = data.Package.Chromatograms.Count;
            // An empty set returns 0, which makes the recalculated concentration 0 in both
            // formulas.
            if (iCount < 1) return 0;

            foreach (var chromatogram in data.Package.Chromatograms)
            {
                foreach (var channel in chromatogram.Channels.Where(c => c.IsIntegrable))
                {
                    // Ethanol area starts at 1, so a channel without an ethanol peak adds its raw
                    // propanol area, and a channel with neither peak adds 0.
                    double areaEthanol = 1;
                    double areaPropanol = 0;

                    foreach (var peak in channel.Peaks.Where(p => p.IsPermanent))
                    {
                        if (string.Equals(peak.Name, Welnovel.Chromatogram.Report2.Properties.Resources.MVI1329Ethanol, StringComparison.CurrentCultureIgnoreCase))
                        {
                            // The concentration comes from the peak's own Concentration and is
                            // summed across every channel, while the divisor below is the
                            // chromatogram count, not the channel count.
                            amplitude += peak.Concentration.Value;
                            areaEthanol = peak.Calculation.Area;
                        }
                        if (string.Equals(peak.Name, Welnovel.Chromatogram.Report2.Properties.Resources.MVI1329Propanol, StringComparison.CurrentCultureIgnoreCase))
                        {
                            areaPropanol = peak.Calculation.Area;
                        }
                    }
                    // One ratio is added per integrable channel, so a run with two such channels
                    // contributes two ratios to the sum.
                    relation += areaPropanol / areaEthanol;
                }
            }

            // The result is the mean ethanol concentration times the mean propanol/ethanol
            // area ratio, each divided by the chromatogram count. For example, two runs with
            // concentrations 1 and 1 and ratios 0.5 and 0.5 give (2 / 2) * (1.0 / 2) = 0.5.
            return (amplitude / iCount) * (relation / iCount);
        }

        /// <summary>
        /// Writes the embedded database bytes to dbPath, creating the folder if needed, and returns
        /// a boxed true on success or false on failure.
        /// </summary>
        private static object SaveDataBase(string dbPath)
        {
            byte[] bytes = Welnovel.Chromatogram.Report2.Properties.Resources.MVI1329Database;
            string directory = Path.GetDirectoryName(dbPath);
            try
            {
                if (directory != null && !Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }
                File.WriteAllBytes(dbPath, bytes);
                return true;
            }
            catch
            {
                // After any failure of the first write, the same steps are retried once inside the
                // scope returned by SecureUser.Impersonate(false).
                try
                {
                    // The using block disposes that scope when the retry ends, whether it returns
                    // normally or throws.
                    using (SecureUser.Impersonate(false))
                    {
                        if (directory != null && !Directory.Exists(directory))
                        {
                            Directory.CreateDirectory(directory);
                        }
                        File.WriteAllBytes(dbPath, bytes);
                        return true;
                    }
                }
                catch
                {
                    // Any exception in the retry is swallowed and reported only through this false
                    // result.
                    return false;
                }
            }
        }
    }
}
