/*
 * Stores the export options through BaseSettings' Get and Set, each with a default, and makes sure
 * the output name is an absolute or network path before Run uses it.
 */
using System.IO;
using Export2ExcelStream.Properties;
using Welnovel.Chromatogram.BaseProcessSettings;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;

namespace Export2ExcelStream
{
    public class Export2ExcelStreamSettings : BaseSettings
    {
        public string OutputFileName
        {
            get { return Get(nameof(OutputFileName), DefaultFileName()); }
            set { Set(nameof(OutputFileName), value); }
        }
        public string ExportParams
        {
            get { return Get(nameof(ExportParams), ""); }
            set { Set(nameof(ExportParams), value); }
        }
        /// <summary>
        /// Parsed as a time of day by InitFileName.
        /// </summary>
        public string CommercialDayStart
        {
            get { return Get(nameof(CommercialDayStart), "00:00:00"); }
            set { Set(nameof(CommercialDayStart), value); }
        }

        /// <summary>
        /// Set after each export and cleared by the action given to log.Warn; Run refuses to
        /// overwrite an earlier row while it is set.
        /// </summary>
        public bool IsExported
        {
            get { return Get(nameof(IsExported), false); }
            set { Set(nameof(IsExported), value); }
        }

        /// <summary>
        /// A stored name containing ':' or a double backslash is kept; any other, such as a bare
        /// "report", is replaced by the default inside the reports folder.
        /// </summary>
        public Export2ExcelStreamSettings(string id, PluginData data, Extras settings)
            : base(id, data, settings)
        {
            var outputFileName = OutputFileName;
            if (outputFileName.Contains(":") || outputFileName.Contains(@"\\")) return;
            OutputFileName = DefaultFileName();
        }

        private string DefaultFileName()
        {
            return Path.Combine(Analytic3DataPath.Reports, Resources.DefaultReportName ?? "");
        }
    }
}
