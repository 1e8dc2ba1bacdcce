/*
 * Builds the report section for this distillation calculation from combined analysis data. It
 * first checks that chromatograms are selected and that a distillation result is present, and
 * otherwise returns an empty section with a message. It then has the shared distillation report
 * builder add the repeatability and chart subsections that the settings enable, passing it this
 * class's repeatability table. Collected errors are appended last. The calculation name is kept in
 * a static field that each call overwrites.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Welnovel.Analytic31.Combine.Base;
using Welnovel.Analytic31.Combine.Properties;
using Welnovel.ReportHelper;

namespace Welnovel.Analytic31.Combine.Calculations
{
    public class Astm7169_11
    {
        public const string Id = "Astm7169_11";
        public const int Version = 1;
        private static string _calcName;

        /// <summary>
        /// Repeatability rows keyed by offset Off, from 0.5 and then 5 through 75 in steps of 5. K
        /// is zero in every row and only B varies, e.g. Off 10 has B 11.4. ReportOffsRepeatability
        /// decides how a row is applied.
        /// </summary>
        private static readonly DistRepeatability[] Astm7169Repeatability =
        {
            new DistRepeatability() {Off = 0.5, K = 0, B = 1.35},
            new DistRepeatability() {Off = 5, K = 0, B = 8.94},
            new DistRepeatability() {Off = 10, K = 0, B = 11.4},
            new DistRepeatability() {Off = 15, K = 0, B = 8.23},
            new DistRepeatability() {Off = 20, K = 0, B = 7.51},
            new DistRepeatability() {Off = 25, K = 0, B = 8.7},
            new DistRepeatability() {Off = 30, K = 0, B = 8.22},
            new DistRepeatability() {Off = 35, K = 0, B = 8.52},
            new DistRepeatability() {Off = 40, K = 0, B = 8.83},
            new DistRepeatability() {Off = 45, K = 0, B = 8.99},
            new DistRepeatability() {Off = 50, K = 0, B = 9.98},
            new DistRepeatability() {Off = 55, K = 0, B = 10.8},
            new DistRepeatability() {Off = 60, K = 0, B = 12.4},
            new DistRepeatability() {Off = 65, K = 0, B = 13.8},
            new DistRepeatability() {Off = 70, K = 0, B = 14.3},
            new DistRepeatability() {Off = 75, K = 0, B = 15.1}
        };

        /// <summary>
        /// Id and Version tie stored settings to this calculation, and the single parameter
        /// CommonNewPdfPage starts as false.
        /// </summary>
        public static CalculationSettings DefaultSettings()
        {
            return new CalculationSettings()
            {
                Id = Id,
                Version = Version,
                IsActive = true,
                IsEnabled = true,
                Parameters = new ObservableCollection<Parameter>
                {
                    new Parameter { Name = "CommonNewPdfPage", Value = false }
                }
            };
        }

        public static ReportSection GetReportSection(CombineData data, CombineSettings settings, string calcName)
        {
            // Set before anything else, because the section name, the new-page flag and the error
            // step all read this field.
            _calcName = calcName;
            var section = new ReportSection
            {
                Id = Id,
                Name = CombineHelper.GetName(_calcName),
                IsNewPdfPage = CombineBase.IsNewPage(settings.Calculations, _calcName),
                SubSections = new List<ReportSubSection>()
            };

            // With no chromatograms selected there is nothing to report, so an empty section
            // carrying a message replaces the subsections.
            if (data.Package.Chromatogram.Number == 0)
            {
                return section.ReturnEmptySection(Resources.NotSelectedChromatograms);
            }

            // When no "Distillation" key exists, FirstOrDefault gives a default pair with a null
            // Value, so the cast below yields null. A value of another type also yields null, and
            // both cases end in the error section.
            var results = data.Results.FirstOrDefault(r => r.Key == "Distillation");
            var result = results.Value as DistillationCommonResult;
            if (result == null)
            {
                return section.ReturnEmptySection(Resources.DistillationErrorResultsNotFound);
            }
            var config = new Astm7169Config(settings, Id, _calcName);
            var distillationBaseReportBuilder = new DistillationBaseReportBuilder(config);

            // A subsection is added only when the configuration includes its name, and
            // repeatability is always added before the chart.
            if (distillationBaseReportBuilder.IsIncludeSubSection("CommonRepeatability"))
            {
                section.AddSubSection(distillationBaseReportBuilder.ReportOffsRepeatability(result, config, Astm7169Repeatability));
            }

            if (distillationBaseReportBuilder.IsIncludeSubSection("DistillationChartRepeatability"))
            {
                section.AddSubSection(distillationBaseReportBuilder.ReportOffsDiagram(result, config));
            }
            // Runs even when no subsection was added, so errors still reach the report.
            CombineHelper.AddErrors2ReportSection(data, _calcName, section);
            return section;
        }
    }

    /// <summary>
    /// Declares no members of its own. Everything comes from DistillationConfigBase, built from the
    /// settings, Id and calculation name.
    /// </summary>
    internal class Astm7169Config: DistillationConfigBase
    {
        public Astm7169Config(CombineSettings combineSettings, string id, string calcName): base(combineSettings, id, calcName)
        {
        }
    }
}
