/*
 * Builds chromatogram combine reports. CreateReport turns a placeholder template into an output
 * base path and fills an embedded HTML template with the section markup. It then writes one file
 * per configured format through CreateReportFile. A successful run first writes the HTML to a
 * shared temp file and serializes the export data to a shared temp XML file, and the XML branch of
 * CreateReportFile later copies that XML file. Report options are read from the calculation whose
 * Id is "ReportEngine", and DefaultSettings supplies both that parameter set and the PDF margin
 * and orientation fallbacks.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.Odbc;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using Welnovel.Analytic31.Combine.Base;
using Welnovel.Chromatogram.Manager;
using Welnovel.Chromatogram.Model.Helpers;
using Welnovel.ReportHelper;
using ReportSection = Welnovel.ReportHelper.ReportSection;

namespace Welnovel.Analytic31.Combine.Calculations
{
    /// <summary>
    /// Holds no instance state; every member is static, and the only state shared between calls is
    /// the pair of temp files on disk.
    /// </summary>
    public class ReportEngine
    {
        /// <summary>
        /// Calculation Id used for the settings object built in DefaultSettings and for each lookup
        /// of a report option in this class.
        /// </summary>
        public const string Id = "ReportEngine";

        /// <summary>
        /// Parameter names under which report options are stored in the calculation settings; the
        /// private ones are only read inside this class.
        /// </summary>
        public const string ReportFormats = "ReportFormats";

        public const string ReportPfdMargins = "ReportPfdMargins";

        public const string ReportSaveHistoryKey = "ReportSaveHistory"; 

        public const string ReportPageOrientation = "ReportPageOrientation";

        public const string ReportPath = "ReportPath"; 
        public const string ReportTemplate = "ReportTemplate"; 

        private const string ReportTemplateXlsx = "ReportTemplateXlsx"; 

        public const string ReportTemplateXlsxNoteKey = "ReportTemplateXlsxNote";

        private const string ReportOpen = "ReportOpen"; 

        private const string ReportBaseFontSize = "ReportBaseFontSize"; 

        private const string ReportBaseFontFamily = "ReportBaseFontFamily";

        private const string ReportFileNameTemplate = "ReportFileNameTemplate";



        public static readonly string DefaultReportTemplateName = "SpecialCalcsTemplate.html";

        /// <summary>
        /// Scratch output under the common application data folder. Each report run overwrites
        /// these files, and the XML one is what the XML format copies to its target.
        /// </summary>
        public static readonly string TempFileHtml = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData), @"Welnovel\Analytic31\SpecialCalcs\report.html");

        public static readonly string TempFileXml = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData), @"Welnovel\Analytic31\SpecialCalcs\report.xml");



        private const string TypeHtml = "HTML";

        private const string TypePdf = "PDF";

        private const string TypeXlsx = "XLSX";

        private const string TypeCsv = "CSV";

        private const string TypeTxt = "TXT";

        private const string TypeXml = "XML";

        private const string TypeJson = "JSON";

        /// <summary>
        /// Markers searched for as substrings in the Lims calculation's LimsExternalApp value; each
        /// one found adds the matching format to the formats being written.
        /// </summary>
        private const string ArgXml = "<XML>";

        private const string ArgJson = "<JSON>";


        /// <summary>
        /// Placeholders replaced by GetReportFileName. {Year}, {Month}, {Day} and
        /// {AnalysisDateTime} come from the chromatogram's analysis date, while {ReportDateTime}
        /// comes from the clock when the report is made.
        /// </summary>
        private const string FileNamePatternAnalysisDateTime = "{AnalysisDateTime}";

        private const string FileNamePatternReportDateTime = "{ReportDateTime}";

        private const string FileNamePatternYear = "{Year}";

        private const string FileNamePatternMonth = "{Month}";

        private const string FileNamePatternDay = "{Day}";

        private const string FileNamePatternSampleName = "{SampleName}";

        private const string FileNamePatternSampleLocation = "{SampleLocation}";

        private const string FileNamePatternProject = "{Project}";





        /// <summary>
        /// Builds a fresh settings object on every call, so callers can change it freely.
        /// CreateReportFile also uses it as the source of fallback PDF margins ("1") and portrait
        /// orientation when an OutputFileSettings arrives without margins.
        /// </summary>
        public static CalculationSettings DefaultSettings()
        {
            return new CalculationSettings
            {
                Id = Id,
                Version = 13,
                IsActive = true,
                IsEnabled = false,
                Parameters = new ObservableCollection<Parameter>
                {
                    new Parameter
                    {
                        // The stored value may hold several format names separated by single
                        // spaces, because CreateReport splits it on ' '. Names outside this list
                        // are ignored by CreateReportFile's switch.
                        Name = ReportFormats,
                        Action = ActionId.ComboBox,
                        IsLock = true,
                        Value = TypeHtml,
                        Values = new List<string>
                        {
                            TypeHtml,
                            TypePdf,
                            TypeXlsx,
                            TypeCsv,
                            TypeTxt,
                            TypeXml,
                            TypeJson
                        }
                    },
                    new Parameter
                    {
                        Name = ReportFileNameTemplate,
                        Action = ActionId.FileNameTemplate,
                        Value = Analytic3DataPath.Reports + "\\{Project}\\{Year}\\{AnalysisDateTime} -- {ReportDateTime}",
                        Values = new List<string>
                        {
                            "{AnalysisDateTime}|ReportFileNameTemplateDateTimeAnalysis",
                            "{ReportDateTime}|ReportFileNameTemplateDateTime",
                            "{Year}|ReportFileNameTemplateYear",
                            "{Month}|ReportFileNameTemplateMonth",
                            "{Day}|ReportFileNameTemplateDay",
                            "{SampleName}|ReportFileNameTemplateSampleName",
                            "{SampleLocation}|ReportFileNameTemplateSampleLocation"
                        }
                    },
                    new Parameter
                    {
                        Name = ReportTemplateXlsx,
                        Action = ActionId.File,
                        Value = ""
                    },
                    new Parameter
                    {
                        Name = ReportTemplateXlsxNoteKey,
                        Value = ReportTemplateXlsxNote.Value
                    },
                    new Parameter
                    {
                        Name = ReportOpen,
                        Value = true
                    },
                    new Parameter
                    {
                        Name = ReportPageOrientation,
                        Value = PageOrientation.Portrait
                    },
                    new Parameter
                    {
                        Name = ReportPfdMargins,
                        Value = "1",
                        IsLock = true,
                        Action = ActionId.Margins
                    },
                    new Parameter
                    {
                        Name = ReportBaseFontFamily,
                        Value = "Segoe UI",
                        Values = new List<string> {"Segoe UI", "Arial Unicode MS", "Times New Roman", "Courier New"},
                        Action = ActionId.ComboBoxEdit
                    },
                    new Parameter
                    {
                        Name = ReportBaseFontSize,
                        Value = 10
                    },
                    new Parameter
                    {
                        Name = ReportSaveHistoryKey,
                        Value = ReportSaveHistory.No
                    }
                }
            };
        }



        /// <summary>
        /// Returns the report base path without an extension on success and an empty string when no
        /// file name could be built. When an error text is given, it returns the base path with
        /// ".html" appended, although only the temp HTML file is written on that path.
        /// </summary>
        public static string CreateReport(CombineData data, CombineSettings settings, string error = "")
        {
            const string reportOpen = ReportOpen;
            const string reportBaseFontSize = ReportBaseFontSize;
            const string reportBaseFontFamily = ReportBaseFontFamily;
            const string reportFileNameTemplate = ReportFileNameTemplate;

            const string reportTemplateXlsx = ReportTemplateXlsx;
            const string reportFormats = ReportFormats;
            const string reportPageOrientation = ReportPageOrientation;
            const string reportPfdMargins = ReportPfdMargins;

            // An empty name means GetReportFileName caught an exception, so the method stops
            // before reading the template or touching any file.
            var reportFileName = GetReportFileName(settings, data);
            if (string.IsNullOrEmpty(reportFileName))
            {
                return string.Empty;
            }

            var isNeedOpen = settings.Calculations.GetValue(Id, reportOpen, false);

            var html = Properties.Resources.ComboReportTemplate;
            if (!html.Contains("[result]"))
            {
                html = Properties.Resources.ComboReportTemplate;
            }

            // The font size is injected as an inline style on the first literal "<body>" tag, so a
            // template whose body tag already has attributes would not match and would not receive
            // it.
            var fontSize = settings.Calculations.GetValue(Id, reportBaseFontSize, 10);
            html = html.Replace("<body>", string.Format("<body style=\"font-size: {0}pt;\">", fontSize));

            var fontFamily = settings.Calculations.GetValue(Id, reportBaseFontFamily, "Segoe UI");
            html = html.Replace("[base-font-family]", fontFamily);

            // Rounds the shared PDF page width to whole pixels. The same value fills the [width]
            // placeholder and is passed to every output as PageWidth, so the HTML layout and the
            // PDF page agree.
            var pageWidth = (int)Math.Round(CombineExtension.PdfPageWidth);
            html = html.Replace("[width]", string.Format("{0}px", pageWidth));

            html = html.Replace("[date]", string.Format("{0:yyyy-MM-dd HH:mm:ss}", DateTime.Now));

            // The error path wraps the text in a red div in place of the sections. It writes only
            // the temp HTML file and skips the export data and all format outputs.
            if (!string.IsNullOrEmpty(error))
            {
                error = "<div style=\"color:red;\">" + error + "</div>";
                html = html.Replace("[result]", error).Replace("<br>", "<br/>");
                ReportSectionProcessor.SaveTextFile(TempFileHtml, html);
                return reportFileName + ".html";
            }

            var sectionsHtml = ReportSectionProcessor.ProcessSectionsToHtml(data.ReportSections);

            // Only the exact culture name "zh" switches Segoe UI to Arial Unicode MS; every other
            // culture forces the reverse swap. Because this runs after the [base-font-family]
            // substitution, it also overrides a user font choice that is one of these two.
            html = CultureInfo.CurrentUICulture.Name == "zh" ? html.Replace("Segoe UI", "Arial Unicode MS") : html.Replace("Arial Unicode MS", "Segoe UI");

            // fileHtml keeps the white cell border rules and is what the PDF output receives. The
            // html copy below has those rules stripped and is used for the HTML output and the
            // temp file.
            var fileHtml = html.Replace("[result]", sectionsHtml.ToString()).Replace("<br>", "<br/>");

            html = fileHtml.Replace("border-right:solid 1px white;", "").Replace("border-bottom:solid 1px white;", "");

            ReportSectionProcessor.SaveTextFile(TempFileHtml, html);

            // The XML must be serialized here, before the format loop, because the XML branch of
            // CreateReportFile copies TempFileXml rather than building its own output.
            var exportData = ReportSectionProcessor.GetExportData(data.ReportSections);
            ReportSectionProcessor.SetMaxChromatogramDate(exportData, data.MaxChromatogramDate);
            ReportSectionProcessor.SerializeXml(exportData, TempFileXml);

            var formats = settings.Calculations.GetValue(Id, reportFormats, TypeHtml);

            // When the Lims calculation is present and active, its output markers can add formats.
            // For example, a stored value of "HTML" and a LimsExternalApp value containing "<XML>"
            // give "HTML XML", which writes name.html and name.xml.
            var limsCalculation = settings.Calculations.FirstOrDefault(c => c.Id == "Lims");
            if (limsCalculation != null && limsCalculation.IsActive)
            {
                var limsOutputType = settings.Calculations.GetValue("Lims", "LimsExternalApp", "");
                // Contains is a substring test on the space-joined list, which keeps a format from
                // being added twice.
                if (limsOutputType.Contains(ArgXml) && !formats.Contains(TypeXml))
                {
                    formats += " " + TypeXml;
                }

                if (limsOutputType.Contains(ArgJson) && !formats.Contains(TypeJson))
                {
                    formats += " " + TypeJson;
                }
            }

            var isPortrait = settings.Calculations.GetValue(Id, reportPageOrientation, PageOrientation.Portrait) == PageOrientation.Portrait;

            // The fallback here is "1.5", while DefaultSettings stores "1"; the fallback only
            // applies when the parameter is absent from the stored settings.
            var margins = settings.Calculations.GetValue(Id, reportPfdMargins, "1.5");

            var templateXlsx = settings.Calculations.GetValue(Id, reportTemplateXlsx, "");

            // Each format name is lower-cased to form the extension, and CreateReportFile recovers
            // the format from that extension by upper-casing it again.
            foreach (var ext in formats.Split(' '))
            {
                var pathTarget = reportFileName + "." + ext.ToLower();
                // PDF rendering receives the markup that still has the white border rules.
                html = ext == TypePdf ? fileHtml : html;

                OutputFileSettings outputFile = new OutputFileSettings
                {
                    PathTarget = pathTarget,
                    PathTemplate = templateXlsx,
                    PageWidth = pageWidth,
                    Margins = new PageMargins(margins),
                    IsPortrait = isPortrait,
                    IsNeedOpen = isNeedOpen

                };

                // All outputs share the same margins, orientation, template path and open flag;
                // only the target path differs per format.
                CreateReportFile(data, settings, outputFile, html);
            }

            return reportFileName;
        }

        /// <summary>
        /// Chooses the writer from the target path's extension, not from a separate format
        /// argument, so an unrecognised extension writes nothing. The CSV, TXT, XLSX and JSON
        /// branches rebuild their content from data.ReportSections, and the XML branch needs
        /// TempFileXml to exist already.
        /// </summary>
        public static void CreateReportFile(CombineData data, CombineSettings settings, OutputFileSettings outputFile, string html)
        {
            var pathTarget = outputFile.PathTarget;
            switch (Path.GetExtension(pathTarget).Replace(".", "").ToUpper())
            {
                case TypeHtml:
                    ReportSectionProcessor.SaveTextFile(pathTarget, html);
                    break;
                case TypePdf:
                    var pdfSettings = DefaultSettings();

                    // Margins and orientation are only taken from the defaults when the caller
                    // passed no margins; CreateReport always sets them, so this fallback serves
                    // direct calls.
                    if (outputFile.Margins == null)
                    {
                        outputFile.Margins = new PageMargins(pdfSettings.Parameters.FirstOrDefault(p => p.Name == ReportPfdMargins).Value.ToString());
                        outputFile.IsPortrait = (PageOrientation)pdfSettings.Parameters.FirstOrDefault(p => p.Name == ReportPageOrientation).Value == PageOrientation.Portrait;
                    }
                    Html2PdfConverter.СreatePdf(html, outputFile, true);
                    break;
                case TypeCsv:
                    // CSV and TXT share one plain-text builder and differ only in the separator,
                    // ";" for CSV and a tab for TXT. Both pass the open flag so the saved file can
                    // be opened afterwards.
                    var csvSections = ReportSectionProcessor.ProcessSectionsToPlain(data.ReportSections, ";");
                    ReportSectionProcessor.SaveTextFile(pathTarget, csvSections.ToString(), outputFile.IsNeedOpen);
                    break;
                case TypeTxt:
                    var txtsections = ReportSectionProcessor.ProcessSectionsToPlain(data.ReportSections, "\t");
                    ReportSectionProcessor.SaveTextFile(pathTarget, txtsections.ToString(), outputFile.IsNeedOpen);
                    break;
                case TypeXlsx:
                    var templateXlsx = settings.Calculations.GetValue(Id, ReportTemplateXlsx, "");
                    // The XLSX template path reaches the workbook builder through
                    // outputFile.PathTemplate.
                    ReportSectionProcessor.ProcessSectionsToXlsx(data.ReportSections, outputFile);
                    break;
                case TypeXml:
                    // File.Copy without the overwrite argument throws when the target already
                    // exists; nothing in this method catches that exception.
                    File.Copy(TempFileXml, pathTarget);
                    break;

                case TypeJson:
                    // JSON export data is rebuilt from the sections here and does not get
                    // SetMaxChromatogramDate applied, unlike the XML export in CreateReport.
                    var exportDataJson = ReportSectionProcessor.GetExportData(data.ReportSections);
                    ReportSectionProcessor.SerializeJson(exportDataJson, pathTarget);
                    break;
            }
        }

        /// <summary>
        /// Copies the embedded report template into the templates folder as
        /// SpecialCalcsTemplate.html. Every exception is swallowed, so a failed write leaves no
        /// trace for the caller.
        /// </summary>
        public static void SaveReportTemplate(bool isForceSave = false)
        {
            try
            {
                var path = Path.Combine(Analytic3DataPath.Templates, DefaultReportTemplateName);
                // An existing template file is kept unless isForceSave is set, so edits made to it
                // survive later calls.
                if (File.Exists(path) && !isForceSave)
                {
                    return;
                }



                // The write happens inside the scope returned by SecureUser.TryImpersonate,
                // encoded as UTF-8.
                using (SecureUser.TryImpersonate())
                {
                    File.WriteAllText(path, Properties.Resources.ComboReportTemplate, Encoding.UTF8);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Expands the file name template into a full base path without an extension and ensures
        /// its directory exists. Any exception while reading the chromatogram, sample or project
        /// data, or while creating the directory, yields an empty string.
        /// </summary>
        private static string GetReportFileName(CombineSettings settings, CombineData combineData)
        {
            try
            {
                // An empty sample name or sampling place is replaced by a fixed "Unknown…" text so
                // the placeholder never collapses to nothing in the path.
                var sampleName = string.IsNullOrEmpty(combineData.Package.Chromatogram.Sample.Name) ? "UnknownSampleName" : combineData.Package.Chromatogram.Sample.Name;
                var samplingPlace = string.IsNullOrEmpty(combineData.Package.Chromatogram.Sample.SamplingPlace) ? "UnknownSamplingLocation" : combineData.Package.Chromatogram.Sample.SamplingPlace;
                var now = DateTime.Now;
                var projectsBasePath = Analytic3DataPath.Projects;
                // The project path is reduced to its part below the projects base folder. For
                // example, "<Projects>\Gas" becomes "Gas", which {Project} then inserts.
                var currentProjectName = combineData.Project.Replace(projectsBasePath + "\\", "");

                // Date parts use hyphens in the time ("HH-mm-ss") rather than colons. The whole
                // expanded string goes through ConvertInvalidPathChar after all placeholders are
                // replaced, including the user-supplied sample name and sampling place.
                var fileName = ReportExt.ConvertInvalidPathChar(settings.Calculations.GetValue(Id, ReportFileNameTemplate, Analytic3DataPath.Reports)
                                                                    .Replace(FileNamePatternProject, currentProjectName)
                                                                    .Replace(FileNamePatternAnalysisDateTime, combineData.Package.Chromatogram.AnalyseDate.ToString("yyyy-MM-dd HH-mm-ss"))
                                                                    .Replace(FileNamePatternReportDateTime, now.ToString("yyyy-MM-dd HH-mm-ss"))
                                                                    .Replace(FileNamePatternYear, combineData.Package.Chromatogram.AnalyseDate.ToString("yyyy"))
                                                                    .Replace(FileNamePatternMonth, combineData.Package.Chromatogram.AnalyseDate.ToString("MM"))
                                                                    .Replace(FileNamePatternDay, combineData.Package.Chromatogram.AnalyseDate.ToString("dd"))
                                                                    .Replace(FileNamePatternSampleName, sampleName)
                                                                    .Replace(FileNamePatternSampleLocation, samplingPlace));

                if (combineData.Package.Chromatogram.Number == 0)
                {
                    if (fileName.Contains(FileNamePatternAnalysisDateTime) || fileName.Contains(FileNamePatternYear) || fileName.Contains(FileNamePatternMonth))
                    {
                        fileName = "Temp";
                    }
                }

                // The directory part of the expanded name is created when it is missing, under the
                // scope returned by SecureUser.Impersonate(false), so the format writers can save
                // into it directly.
                var directoryName = Path.GetDirectoryName(fileName);

                if (!Directory.Exists(directoryName))
                {
                    using (SecureUser.Impersonate(false))
                    {
                        Directory.CreateDirectory(directoryName);
                    }
                }

                return fileName;
            }
            catch
            {
                // Callers treat an empty result as "no report", and CreateReport returns
                // immediately without writing anything.
                return string.Empty;
            }
        }
    }
}
