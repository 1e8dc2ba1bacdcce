/*
 * Runs the report as a plugin process. Run loads the saved section list and stops with a logged
 * error when any stored section version differs from its current class. Otherwise it hands the
 * sections to the static Render, which resolves each active section to a class by name and asks it
 * for a report section. Render then builds the HTML through ReportEngine and passes it to
 * Lims.SendToLims unless IsPreview is set. IsPreview and PdfPageWidth are static and shared by
 * every caller: IsPreview must be set before Render, and each Render call resets PdfPageWidth.
 */
using System;
using System.IO;
using System.Linq;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Report2.Properties;
using Welnovel.Chromatogram.Report2.Sections;
using PluginExportAttribute = Welnovel.Chromatogram.Model.PluginExportAttribute;

namespace Welnovel.Chromatogram.Report2.Process {
    [PluginExport("Rennodex.Chromatogram.Report2.Id")]
    public class Report : Analytic3.SourceProcess.BaseProcess {
        /// <summary>
        /// Creates the Report folder under common application data on first use; if the lookup or
        /// creation throws, it returns the parent folder instead, which is not created.
        /// </summary>
        public static string ReportSettingsDir {
            get {
                try {
                    var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"Welnovel\Analytic31\Report");
                    if (!Directory.Exists(path))
                        Directory.CreateDirectory(path);
                    return path;
                } catch {
                    return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"Welnovel\Analytic31");
                }
            }
        }
        public static string ReportPreviewFile => Path.Combine(ReportSettingsDir, "report.html");

        public const string id = "Rennodex.Chromatogram.Report2.Id";

        public static double PdfPageWidth { get; set; }
        public static bool IsPreview { get; set; }

        public Report() : base(Resources.ProcessName) {
            Order = -1000;
            Use = PluginUse.Analytic | PluginUse.Editor;
            Icon = Resources.Plugin_Icon;
            Group = Resources.ProcessGroup;
            Id = id;
        }

        protected override void Run(PluginData data, Extras settings, ILog log, Action checkChancel) {
            var repSettings = new ReportSettings(Id, data, settings);
            var savedSections = ReportSettings.LoadFromString(repSettings.SectionsString);

            // CheckOldVersions swaps outdated sections for defaults in place and returns their
            // display names; a non-empty result ends the run, so no report is built from those
            // settings.
            var oldSect = ReportSettings.CheckOldVersions(savedSections);
            if (!string.IsNullOrEmpty(oldSect)) {
                oldSect = string.Format(Resources.ChangedReportVersion, oldSect);
                log.Error(oldSect);
                return;
            }

            // A run always produces the final report, so the preview flag is cleared and the HTML
            // goes on to Lims.
            IsPreview = false;

            Render(data, settings, savedSections);
        }

        public override void Init(PluginData data, Extras settings) {
            var repSettings = new ReportSettings(Id, data, settings);
        }


        public static void Render(PluginData data, Extras settings, System.Collections.Generic.IEnumerable<SettingsSection> sections) {
            var allSections = new System.Collections.Generic.List<Welnovel.ReportHelper.ReportSection>();
            try {
                // Set before any section is built, so code running inside the loop below sees the
                // width for this report.
                PdfPageWidth = sections.GetPdfWidth();
                foreach (var section in sections) {
                    if(!section.IsActive)
                        continue;
                    // Type.GetType with a namespace-qualified name searches only this assembly and
                    // the core library, so a section renders only when its Id matches a class name
                    // in the Sections namespace here; unknown Ids are skipped silently.
                    var type = Type.GetType(nameof(Welnovel) + "." + nameof(Chromatogram) + "." + nameof(Report2) + "." + nameof(Sections) + "." + section.Id);
                    if (type == null)
                        continue;
                    var mi = type.GetMethod("GetReportSection");
                    if (mi == null)
                        continue;
                    var res = mi.Invoke(section, new object[] { data, section });
                    if (res != null) {
                        allSections.Add((Welnovel.ReportHelper.ReportSection)res);
                    }
                }
                var html = ReportEngine.CreateReport(data, sections.ToList(), allSections);
                if(!IsPreview)
                    Lims.SendToLims(settings, sections, html);
            } catch (Exception e) {
                // Reflection wraps exceptions thrown by GetReportSection in an outer exception, so
                // the inner one's message and stack trace are used when present.
                ReportEngine.ErrorReport((e.InnerException != null ? e.InnerException.Message + "\n" + e.InnerException.StackTrace : e.Message + "\n" + e.StackTrace));
            }
        }
    }
}
