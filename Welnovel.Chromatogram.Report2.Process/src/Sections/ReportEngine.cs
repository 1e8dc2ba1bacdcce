/*
 * Builds the final chromatogram report from report sections that are already prepared, then writes
 * it in each configured output format. CreateReport first resolves a target file name. It then
 * fills the HTML template's placeholders with the font, width, date and the sections' HTML, and
 * saves that page to a fixed temporary file. Outside preview, it loops over the space-separated
 * format list and writes sibling files whose names come from swapping the .html extension. Default
 * supplies the settings section whose parameter names are the keys every lookup here uses, so
 * those names and Id must stay in step.
 */
using Welnovel.Chromatogram.Report2.Process;
using Welnovel.Chromatogram.Report2.Properties;
using Welnovel.ReportHelper;
using System;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Resources;
using System.Text;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Chromatogram.Manager;

// ReSharper disable once CheckNamespace
namespace Welnovel.Chromatogram.Report2.Sections
{
    using ReportHelper = Welnovel.Chromatogram.Report2.Process.ReportHelper;

    public class ReportEngine
    {
        public const string Id = "ReportEngine";
        public const string ReportPfdMargins = "ReportEnginePfdMargins";
        public const string ReportEngineTemplate = "ReportEngineTemplate";
        public const string DefaultReportTemplateName = "ReportTemplate.html";
        public const string ReportPageOrientation = "ReportEnginePageOrientation";
        public const string ReportPath = "ReportEnginePath";
        public const string ReportFileNameTemplate = "ReportEngineFileNameTemplate";
        /// <summary>
        /// Holds the chosen output types as one string. CreateReport splits it on single spaces and
        /// matches each token exactly against the Type constants below, so "PDF XLSX" yields a PDF
        /// and a workbook, and a token that matches none of them is skipped.
        /// </summary>
        public const string ReportFormats = "ReportEngineFormats";

        private const string ReportTemplateXlsx = "ReportEngineTemplateXlsx";
        public const string ReportTemplateXlsxNoteKey = "ReportEngineTemplateXlsxNote";

        private const string ReportOpen = "ReportEngineOpen";
        private const string ReportBaseFontSize = "ReportEngineBaseFontSize";
        private const string ReportBaseFontFamily = "ReportBaseFontFamily";

        private const string TypeHtml = "HTML";
        private const string TypePdf = "PDF";
        private const string TypeXlsx = "XLSX";
        private const string TypeCsv = "CSV";
        private const string TypeTxt = "TXT";
        private const string TypeXml = "XML";
        private const string TypeJson = "JSON";

        /// <summary>
        /// These tokens are replaced in the file name template by GetReportFileName. {Project} is
        /// replaced only in the ReportPath directory setting, not in the file name.
        /// </summary>
        private const string FileNamePatternAnalysisDateTime = "{AnalysisDateTime}";
        private const string FileNamePatternReportDateTime = "{ReportDateTime}";
        private const string FileNamePatternYear = "{Year}";
        private const string FileNamePatternMonth = "{Month}";
        private const string FileNamePatternSampleName = "{SampleName}";
        private const string FileNamePatternSampleLocation = "{SampleLocation}";
        private const string FileNamePatternProject = "{Project}";

        /// <summary>
        /// Default sets this to the current section layout number each time it runs, so it reads
        /// zero until Default has been called.
        /// </summary>
        public static int Version { get; set; }

        /// <summary>
        /// A fixed page that every CreateReport call overwrites, including preview runs and runs
        /// whose report file name could not be built.
        /// </summary>
        static readonly public string TempFileHtml = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"Welnovel\Analytic31\Report\report.html");

        public static SettingsSection Default()
        {
            // Assigned before the section is built, so the returned SettingsSection carries the
            // same number as the static property.
            Version = 4;

            SettingsSection settings = new SettingsSection
            {
                Version = Version,
                Id = Id,
                Name = Id,
                IsActive = true,
                IsLock = true,

                Parameters = new ObservableCollection<Parameter>
                {
                    new Parameter {
                        Name = ReportFormats,
                        Action = ActionId.SelectSeveralItems,
                        IsLock = true,
                        Value = TypePdf,
                        Values = new List<string>{TypeHtml, TypePdf, TypeXlsx, TypeCsv, TypeTxt, TypeXml, TypeJson}
                    },
                    new Parameter { Name = ReportPath, Value = Analytic3DataPath.Reports, Action = ActionId.SelectDir },

                    new Parameter {
                        Name = ReportFileNameTemplate,
                        Action = ActionId.SelectSeveralItems,
                        Value = Resources.ReportEngineFileNameDefault,
                        Values = new List<string>
                        {
                            "{AnalysisDateTime}|ReportFileNameTemplateDateTimeAnalysis",
                            "{ReportDateTime}|ReportFileNameTemplateDateTime",
                            "{Year}|ReportFileNameTemplateYear",
                            "{Month}|ReportFileNameTemplateMonth",
                            "{SampleName}|ReportFileNameTemplateSampleName",
                            "{SampleLocation}|ReportFileNameTemplateSampleLocation",

                        }
                    },

                    new Parameter {
                        Name = ReportEngineTemplate,
                        Action = ActionId.SelectAndEditFile,
                        Value = ""
                    },

                    new Parameter {
                        Name = ReportTemplateXlsx,
                        Action = ActionId.SelectAndEditFile,
                        Value = ""
                    },

                    new Parameter {
                        Name = ReportTemplateXlsxNoteKey,
                        Value = ReportEngineTemplateXlsxNote.Value
                    },

                    new Parameter { Name = ReportOpen, Value = true },

                    new Parameter { Name = ReportPageOrientation, Value = PageOrientation.Portrait},
                    new Parameter { Name = ReportPfdMargins, Value = "1", IsLock = true, Action = ActionId.AdvancedEditor},

                    new Parameter { Name = ReportBaseFontSize, Value = (int) 10 },
                    new Parameter { Name = ReportBaseFontFamily, Value = "Segoe UI",
                        Values = new List<string>{"Segoe UI", "Arial Unicode MS",  "Times New Roman", "Courier New" },
                        Action = ActionId.SelectItem
                    },
                }
            };

            // Copies Name into Id for every parameter, so each parameter's Id equals the constant
            // it was declared with.
            foreach (var parameter in settings.Parameters)
            {
                parameter.Id = parameter.Name;
            }

            return settings;
        }

        /// <summary>
        /// Replaces the preview page with an error page built from the embedded template. [date]
        /// gets the current time, carriage returns are dropped and line feeds become &lt;br&gt;, so
        /// "a\r\nb" shows as "a&lt;br&gt;b" inside a red paragraph in place of [result].
        /// </summary>
        public static void ErrorReport(string error)
        {
            string template = Resources.ReportTemplate;
            template = template.Replace("[date]", $"{DateTime.Now:yyyy-MM-dd HH:mm:ss}");

            error = error.Replace("\r", "").Replace("\n", "<br>");
            error = $"<p style=\"color:red;\">{error}</p>";

            template = template.Replace("[result]", error);

            ReportSectionProcessor.SaveTextFile(Report.ReportPreviewFile, template);
        }

        /// <summary>
        /// Returns the path of the main .html report. It returns an empty string when no section
        /// with this Id exists or when the name could not be built. In preview it returns the path
        /// after saving only the temporary page.
        /// </summary>
        public static string CreateReport(PluginData data, List<SettingsSection> settingsSections, List<ReportSection> reportSections)
        {
            // The name is resolved before the section check, and resolving it also creates the
            // report directory when that directory is missing.
            string reportFile = GetReportFileName(data, settingsSections);

            if (settingsSections.FirstOrDefault(s => s.Id == Id) == null)
            {
                return "";
            }

            string reportTemplate = ReportHelper.GetValue(settingsSections, Id, ReportEngineTemplate, "");
            string template;

            // A configured template path that does not exist falls back to the embedded
            // Resources.ReportTemplate.
            template = File.Exists(reportTemplate) ? File.ReadAllText(reportTemplate) : Resources.ReportTemplate;

            // Without a [result] placeholder the sections would have nowhere to go. So
            // ReportSettings.SaveDefaultTemplate is called and the same path is read again, with
            // the same fallback to the embedded template if the file is absent.
            if (!template.Contains("[result]"))
            {
                ReportSettings.SaveDefaultTemplate();
                template = File.Exists(reportTemplate) ? File.ReadAllText(reportTemplate) : Resources.ReportTemplate;
            }

            int baseFontSize = ReportHelper.GetValue(settingsSections, Id, ReportBaseFontSize, 10);

            // Only a bare <body> tag is matched. For example, a base size of 12 gives <body
            // style="font-size: 12pt;">.
            template = template.Replace("<body>", $"<body style=\"font-size: {baseFontSize}pt;\">");

            string baseFontFamily = ReportHelper.GetValue(settingsSections, Id, ReportBaseFontFamily, "Segoe UI");
            template = template.Replace("[base-font-family]", baseFontFamily);

            // The rounded page width fills [width] and later becomes OutputFileSettings.PageWidth.
            // For example, a width of 793.7 becomes 794 and is written as 794px.
            int margins = (int)Math.Round(Report.PdfPageWidth);
            template = template.Replace("[width]", $"{margins}px");

            template = template.Replace("[date]", $"{DateTime.Now:yyyy-MM-dd HH:mm:ss}");


            // Runs before the section HTML is inserted, so only line breaks written in the
            // template itself are rewritten.
            template = template.Replace("<br>", "<br/>");
            StringBuilder html = ReportSectionProcessor.ProcessSectionsToHtml(reportSections);

            // Only a UI culture named exactly "zh" turns Segoe UI into Arial Unicode MS. Every
            // other culture turns Arial Unicode MS into Segoe UI, which also replaces that family
            // when it was chosen as the base font. Section HTML is untouched because it is
            // inserted afterwards.
            template = CultureInfo.CurrentUICulture.Name == "zh" ? template.Replace("Segoe UI", "Arial Unicode MS") : template.Replace("Arial Unicode MS", "Segoe UI");

            // result keeps the white border rules, while template drops them and is what gets
            // saved as HTML. The PDF case renders from result.
            string result = template.Replace("[result]", html.ToString());
            template = result.Replace("border-right:solid 1px white;", "").Replace("border-bottom:solid 1px white;", "");

            bool isNeedOpen = ReportHelper.GetValue(settingsSections, Id, ReportOpen, false);
            // Written before the preview check, so preview also refreshes the temporary page.
            ReportSectionProcessor.SaveTextFile(TempFileHtml, template);

            //while creating preview instead of real end
            if (Report.IsPreview || string.IsNullOrEmpty(reportFile)) return reportFile;

            // HTML is only the fallback passed to the lookup; Default stores PDF as the initial
            // value.
            string formats = ReportHelper.GetValue(settingsSections, Id, ReportFormats, TypeHtml);

            // One settings object is shared across the loop, and each case sets only its own
            // fields. Values set by an earlier PDF case, such as Margins and IsPortrait, are
            // therefore still present when the XLSX case runs.
            OutputFileSettings outputFileSettings = new OutputFileSettings
            {
                PageWidth = margins,
                IsNeedOpen = isNeedOpen
            };

            // Tokens are handled in order, and a token repeated in the list produces its output
            // again.
            foreach (string reportType in formats.Split(' '))
            {
                switch (reportType)
                {
                    case TypeHtml:
                        // The final HTML goes to reportFile itself and is then opened with the
                        // shell's default handler.
                        ReportSectionProcessor.SaveTextFile(reportFile, template);

                        if (!Report.IsPreview)
                            System.Diagnostics.Process.Start(reportFile);

                        break;

                    case TypePdf:

                        bool isVertical = ReportHelper.GetValue(settingsSections, Id, ReportPageOrientation, PageOrientation.Portrait) == PageOrientation.Portrait;
                        // Default stores "1"; "1.5" is only the lookup fallback. The text is
                        // parsed by the PageMargins constructor.
                        string pdfMargins = ReportHelper.GetValue(settingsSections, Id, ReportPfdMargins, "1.5");

                        // String.Replace changes every ".html" in the full path, not only the
                        // extension. The same derivation is used for each format below.
                        outputFileSettings.PathTarget = reportFile.Replace(".html", ".pdf");
                        outputFileSettings.Margins = new PageMargins(pdfMargins);
                        outputFileSettings.IsPortrait = isVertical;

                        Html2PdfConverter.СreatePdf(result, outputFileSettings);

                        break;

                    case TypeCsv:
                        // CSV reuses the html variable for plain text built with ";" as separator.
                        // TXT does the same with a tab.
                        html = ReportSectionProcessor.ProcessSectionsToPlain(reportSections, ";");
                        ReportSectionProcessor.SaveTextFile(reportFile.Replace(".html", ".csv"), html.ToString(), isNeedOpen);
                        break;

                    case TypeTxt:
                        html = ReportSectionProcessor.ProcessSectionsToPlain(reportSections, "\t");
                        ReportSectionProcessor.SaveTextFile(reportFile.Replace(".html", ".txt"), html.ToString(), isNeedOpen);
                        break;

                    case TypeXlsx:
                        // The XLSX template path, empty in Default, is passed through unchanged to
                        // ProcessSectionsToXlsx.
                        string templatePath = ReportHelper.GetValue(settingsSections, Id, ReportTemplateXlsx, "");
                        outputFileSettings.PathTarget = reportFile.Replace(".html", ".xlsx");
                        outputFileSettings.PathTemplate = templatePath;
                        ReportSectionProcessor.ProcessSectionsToXlsx(reportSections, outputFileSettings);

                        break;

                    case TypeXml:
                        string xmlFile = reportFile.Replace(".html", ".xml");
                        // XML and JSON are both serialized from the same GetExportData projection
                        // of the sections, not from the HTML.
                        ReportSectionProcessor.SerializeXml(ReportSectionProcessor.GetExportData(reportSections), xmlFile);
                        break;

                    case TypeJson:
                        string jsonFile = reportFile.Replace(".html", ".json");
                        ReportSectionProcessor.SerializeJson(ReportSectionProcessor.GetExportData(reportSections), jsonFile);
                        break;
                }
            }

            return reportFile;
        }

        /// <summary>
        /// Builds the absolute .html path for the report. The directory comes from the ReportPath
        /// setting with {Project} filled in, and is created if missing. The name comes from the
        /// file name template with analysis date, report time and sample tokens filled in. Any
        /// failure inside the try block yields an empty string, which makes CreateReport stop after
        /// saving the temporary page.
        /// </summary>
        private static string GetReportFileName(PluginData data, IEnumerable<SettingsSection> settingsSections)
        {
            // Captured once, so every {ReportDateTime} in the template gets the same value.
            DateTime createdDateTime = DateTime.Now;

            string basePath = Analytic3DataPath.Projects;

            // The project comes from the first chromatogram with a non-empty Provider. When there
            // is none, project stays empty and {Project} is removed from the directory.
            string method = data.Package.AllChromatograms.FirstOrDefault(c => !string.IsNullOrEmpty(c.Provider))?.Provider ?? "";

            string project;

            if (string.IsNullOrEmpty(method))
            {
                project = "";
            }
            else
            {
                string methodPath = Utils.UnPrefix(method);
                // Example: an unprefixed path basePath\Lab\.methods\m gives the directory
                // basePath\Lab\.methods. Removing \.methods leaves basePath\Lab, and removing
                // basePath plus its backslash leaves "Lab".
                project = Path.GetDirectoryName(methodPath)?.Replace("\\.chromatograms", "")?.Replace("\\.methods", "")?.Replace(basePath + "\\", "") ?? "";
            }

            string headerDir = ReportHelper.GetValue(settingsSections, Id, ReportPath, Analytic3DataPath.Reports);
            headerDir = headerDir.Replace(FileNamePatternProject, project);

            try
            {
                if (!Directory.Exists(headerDir))
                {
                    using (SecureUser.Impersonate(false))
                    {
                        Directory.CreateDirectory(headerDir);
                    }
                }

                string reportFileNameTemplate = ReportHelper.GetValue(settingsSections, Id, ReportFileNameTemplate, Resources.ReportEngineDefaultName);
                // {Date}, {DateTime} and {DateTimePrec} are also replaced, and the last two give
                // the same yyyy-MM-dd HH-mm-ss text. Times use hyphens because Windows does not
                // allow colons in file names. For "{SampleName}_{SampleLocation}" with sample S1
                // taken at Tank, the result is S1_Tank.html after invalid path characters are
                // converted.
                string reportFileName = ReportExt.ConvertInvalidPathChar(reportFileNameTemplate.Replace("{Date}", data.Package.Chromatogram.AnalyseDate.ToString("yyyy-MM-dd"))
                                                                                               .Replace("{DateTime}", data.Package.Chromatogram.AnalyseDate.ToString("yyyy-MM-dd HH-mm-ss"))
                                                                                               .Replace("{DateTimePrec}", data.Package.Chromatogram.AnalyseDate.ToString("yyyy-MM-dd HH-mm-ss"))
                                                                                               .Replace(FileNamePatternAnalysisDateTime, data.Package.Chromatogram.AnalyseDate.ToString("yyyy-MM-dd HH-mm-ss"))
                                                                                               .Replace(FileNamePatternReportDateTime, createdDateTime.ToString("yyyy-MM-dd HH-mm-ss"))
                                                                                               .Replace(FileNamePatternYear, data.Package.Chromatogram.AnalyseDate.ToString("yyyy"))
                                                                                               .Replace(FileNamePatternMonth, data.Package.Chromatogram.AnalyseDate.ToString("MM"))
                                                                                               .Replace(FileNamePatternSampleName, data.Package.Chromatogram.Sample.Name)
                                                                                               .Replace(FileNamePatternSampleLocation, data.Package.Chromatogram.Sample.SamplingPlace))
                                  + ".html";

                return Path.Combine(headerDir, reportFileName);
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Writes the embedded template in UTF-8 to the templates folder as ReportTemplate.html. An
        /// existing file is kept unless isForceSave is true, and any exception is caught and
        /// ignored.
        /// </summary>
        public static void SaveReportTemplate(bool isForceSave = false)
        {
            try
            {
                string path = Path.Combine(Analytic3DataPath.Templates, DefaultReportTemplateName);

                if (File.Exists(path) && !isForceSave) return;

                using (SecureUser.TryImpersonate())
                {
                    File.WriteAllText(path, Resources.ReportTemplate, Encoding.UTF8);
                }
            }
            catch { }
        }

        /// <summary>
        /// A single-member enum whose value is stored as the XLSX note parameter, with
        /// ResourceEnumConverter attached as its type converter.
        /// </summary>
        [System.ComponentModel.TypeConverter(typeof(ResourceEnumConverter))]
        public enum ReportEngineTemplateXlsxNote
        {
            Value
        }
    }
}
