/*
 * Builds the ordered list of report subsections for an unstable gas condensate calculation. The
 * public entry point hands off to GetReportSubsections, which reads newline-separated section keys
 * from the config and builds each requested subsection into a dictionary keyed by section name. It
 * then emits those subsections in the configured order, or all of them when the show-all key is
 * present. Repeatability exceptions replace the three result tables with a single error
 * subsection. The composition and detailed tables share a header choice driven by CalculationType,
 * and all numbers use the two format strings fixed in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.Analytic31.Combine.Base;
using Welnovel.Analytic31.Combine.Properties;
using Welnovel.ReportHelper;
using Welnovel.Reference.Helpers;

namespace Welnovel.Analytic31.Combine.Calculations
{
    public class StoRaldeza55B_ReportBuilder
    {
        private StoRaldeza55B_Config ReportConfig { get; }

        /// <summary>
        /// Format for the molar mass column of the detailed table. It is "R" (round-trip, no
        /// rounding) when ReportExt.IsNotRound is set, and otherwise the configured RoundFormat.
        /// </summary>
        private readonly string RoundMolarMass;

        /// <summary>
        /// Format for every other numeric cell built here and passed to CompositionReportHelper. It
        /// is chosen the same way as RoundMolarMass.
        /// </summary>
        private readonly string RoundValueFormat;

        public StoRaldeza55B_ReportBuilder(StoRaldeza55B_Config config)
        {
            ReportConfig = config;
            RoundMolarMass = ReportExt.IsNotRound ? "R" : config.RoundFormat;
            RoundValueFormat = ReportExt.IsNotRound ? "R" : config.RoundFormat;
        }

        /// <summary>
        /// Returns the built list, with sections already filtered and ordered by the configured
        /// keys.
        /// </summary>
        public IEnumerable<ReportSubSection> MakeReportSubSections(string calcName, CombineData data, CombineSettings commonSettings, StoRaldeza55B_CalculationResult distillationResult)
        {
            return GetReportSubsections(calcName, data, commonSettings, distillationResult);
        }

        private List<ReportSubSection> GetReportSubsections(string calcName, CombineData data, CombineSettings commonSettings, StoRaldeza55B_CalculationResult result)
        {
            // Each line of CommonReportSections is one section key. A line must equal a key
            // exactly to match, and its position sets the output order.
            var sections = ReportConfig.CommonReportSections.Split('\n');
            // The CommonReportShowAll key overrides the selection, so every subsection is built
            // and emitted regardless of the other keys.
            var isShowAll = sections.Contains("CommonReportShowAll");
            // Collects the built subsections by section key. Each key is added at most once, so
            // Dictionary.Add cannot collide here.
            var ss = new Dictionary<string, List<ReportSubSection>>();
            // Becomes the returned list. An exception subsection, if any, is added first, so it
            // leads the report.
            var exReports = new List<ReportSubSection>();

            if (isShowAll || sections.Contains("CommonSettings"))
            {
                var s = CombineHelper.GetCalculationSettingsForReport(commonSettings, calcName, null);
                ss.Add("CommonSettings", new List<ReportSubSection> { s });
            }
            if (isShowAll || sections.Contains("CommonChromatograms"))
            {
                var info = DistillationBaseReportBuilder.GetCommonChromatogramInfo(data, result.WarningMessages);
                ss.Add("CommonChromatograms", new List<ReportSubSection> { info });
            }
            if (result != null)
            {
                // A non-null value means the repeatability check raised messages. In that case
                // none of the repeatability, composition or detailed tables are built, and only
                // the error subsection is reported.
                var ex = GetExceptions(result.Repeatability);
                if (ex != null)
                {
                    exReports.Add(ex);
                }
                else
                {
                    if (isShowAll || sections.Contains("DistillationReportSections_UnstableGasCondensateRepeatability"))
                    {
                        var cs = new Cells();
                        // A fresh Cells instance is passed in. The helper may yield several
                        // subsections, and all of them are stored under one key.
                        var ssList = RepeatabilityReportHelper.ToReport(result.Repeatability, string.Empty,
                            result.ShortName, new RepeatabilityReportConfig
                            {
                                CalculationType = ReportConfig.CalculationType,
                                ComponentFractionSortingMode = ReportConfig.ComponentFractionSortingMode,
                                RoundFormat = ReportConfig.RoundFormat
                            }, cs, null).ToList();
                        ss.Add("DistillationReportSections_UnstableGasCondensateRepeatability", ssList);
                    }
                    if (isShowAll || sections.Contains("DistillationReportSections_UnstableGasCondensateComposition"))
                    {
                        var compositionSubSection = GetCompositionSubSection(result.Composition, result.ShortName);
                        var asList = new List<ReportSubSection> { compositionSubSection };
                        ss.Add("DistillationReportSections_UnstableGasCondensateComposition", asList);
                    }
                    if (isShowAll || sections.Contains("DistillationReportSections_UnstableGasCondensateDetailedComposition"))
                    {
                        var subSection = GetCommonReportTable(result);
                        var subList = new List<ReportSubSection> { subSection };
                        ss.Add("DistillationReportSections_UnstableGasCondensateDetailedComposition", subList);
                    }
                }
            }
            // Without show-all, output follows the configured key order. With it, every built list
            // is appended in dictionary enumeration order.
            if (!isShowAll)
            {
                // GroupJoin keeps the order of the configured keys, and each key pulls its
                // matching list. Keys with no built subsection get a default pair whose Value is
                // null, and the Where drops them. For example, the keys
                // "CommonChromatograms\nCommonSettings" put the chromatograms before the settings.
                // A key listed twice emits its subsections twice.
                exReports.AddRange(
                    sections
                        .GroupJoin(
                            ss,
                            DistillationCommonFunctions.IdentityFunction,
                            kvp => kvp.Key,
                            (sectionKey, kvps) => kvps.FirstOrDefault().Value)
                        .Where(v => v != null)
                        .SelectMany(DistillationCommonFunctions.IdentityFunction));
            }
            else
                exReports.AddRange(ss.Values.SelectMany(DistillationCommonFunctions.IdentityFunction));

            return exReports;
        }

        /// <summary>
        /// Returns null when there are no messages, which the caller reads as a passing check.
        /// Otherwise it returns one subsection with Id "Ctrl" holding each message as a cell error,
        /// in the order given.
        /// </summary>
        private static ReportSubSection GetExceptions(IRepeatabilityResult result)
        {
            if (result.ExceptionMessages == null || !result.ExceptionMessages.Any()) return null;

            var res = new ReportSubSection
            {
                Id = "Ctrl"
            };
            foreach (var ex in result.ExceptionMessages)
            {
                res.Messages.AddCellError(ex);
            }
            return res;
        }

        private ReportSubSection GetCompositionSubSection(ICompositionResult composition, string name)
        {
            string header;
            // The column header is "Component\" followed by Group or Fraction. The same string
            // heads the first column in both header rows.
            var componentHeader = Resources.CommonComponent + "\\";
            // ByGroups mode labels the table and column as group composition, and any other mode
            // labels them as fraction composition.
            if (ReportConfig.CalculationType == CompositionCalculationType.ByGroups)
            {
                header = Resources.Distillation_Composition_ComponentGroupComposition;
                componentHeader += Resources.CommonGroup;
            }
            else
            {
                header = Resources.Distillation_Composition_ComponentFractionComposition;
                componentHeader += Resources.CommonFraction;
            }
            // The result's short name is appended after a space.
            header += " " + name;
            // AdditionalHeaders pairs each simple header with a group caption, and the molar and
            // mass columns both carry the content-of-fractions caption. CompositionReportHelper
            // fills the rows, and handles sorting, C+ grouping and absolute errors using the value
            // format.
            var res = new ReportSubSection
            {
                Id = "GrComp",
                Name = header,
                Style = TableStyle.CommonTables,
                SimpleHeaders = new List<string> {
                    componentHeader,
                    Resources.Distillation_Composition_MolecularMass,
                    Resources.Distillation_Composition_Molar,
                    Resources.Distillation_Composition_Mass
                },
                AdditionalHeaders = new List<string> {
                    componentHeader,
                    Resources.Distillation_Composition_MolecularMass,
                    Resources.Distillation_Composition_ContentOfFractions,
                    Resources.Distillation_Composition_ContentOfFractions,
                },
                Table = CompositionReportHelper.ToReportTable(composition, new CompositionReportConfig
                {
                    ComponentFractionSortingMode = ReportConfig.ComponentFractionSortingMode,
                    NeedCPlusGroup = ReportConfig.NeedCPlusGroup,
                    GroupIntoCPlusStartFrom = ReportConfig.GroupIntoCPlusStartFrom,
                    ShowAbsoluteErrors = ReportConfig.ShowAbsoluteErrors,
                    RoundFormat = RoundValueFormat
                }),
                XlsxNumericParseWithCkeck = true
            };
            return res;
        }

        /// <summary>
        /// Builds the 14-column detailed table: component, molecular mass, then four columns each
        /// for degassing gas, degassed condensate and unstable gas condensate. The rows are filled
        /// one by one here rather than through CompositionReportHelper.
        /// </summary>
        private ReportSubSection GetCommonReportTable(StoRaldeza55B_CalculationResult result)
        {
            string header;
            var componentHeader = Resources.CommonComponent + "\\";
            if (ReportConfig.CalculationType == CompositionCalculationType.ByGroups)
            {
                header = Resources.Distillation_Composition_ComponentGroupComposition;
                componentHeader += Resources.CommonGroup;
            }
            else
            {
                header = Resources.Distillation_Composition_ComponentFractionComposition;
                componentHeader += Resources.CommonFraction;
            }
            // The detailed header lowercases the group or fraction caption and places it between
            // the Detailed prefix and the UGC suffix. Unlike GetCompositionSubSection, no short
            // name is added.
            header = Resources.Distillation_Composition_Detailed + " " + header.ToLower() + " " + Resources.Distillation_Composition_UGC;
            var resultsubsections = new ReportSubSection
            {
                Id = "GrCompDetail",
                Name = header,
                Table = new ReportTable(),
                Style = TableStyle.CommonTables,
                SimpleHeaders = new List<string> {
                    componentHeader,
                    Resources.Distillation_Composition_MolecularMass,
                    Resources.Distillation_Composition_Molar,
                    Resources.Distillation_Composition_Mass,
                    Resources.Distillation_Composition_MolCount,
                    Resources.Distillation_Composition_ComponentMass,
                    Resources.Distillation_Composition_Molar,
                    Resources.Distillation_Composition_Mass,
                    Resources.Distillation_Composition_MolCount,
                    Resources.Distillation_Composition_ComponentMass,
                    Resources.Distillation_Composition_MolCount,
                    Resources.Distillation_Composition_ComponentMass,
                    Resources.Distillation_Composition_Molar,
                    Resources.Distillation_Composition_Mass,
                },
                AdditionalHeaders = new List<string> {
                    componentHeader, 
                    Resources.Distillation_Composition_MolecularMass,
                    Resources.Distillation_Composition_DegassingGas,
                    Resources.Distillation_Composition_DegassingGas,
                    Resources.Distillation_Composition_DegassingGas,
                    Resources.Distillation_Composition_DegassingGas,
                    Resources.Distillation_Composition_DegassedCondensate,
                    Resources.Distillation_Composition_DegassedCondensate,
                    Resources.Distillation_Composition_DegassedCondensate,
                    Resources.Distillation_Composition_DegassedCondensate,
                    Resources.Distillation_Composition_UnstableGasCondensate,
                    Resources.Distillation_Composition_UnstableGasCondensate,
                    Resources.Distillation_Composition_UnstableGasCondensate,
                    Resources.Distillation_Composition_UnstableGasCondensate,
                },
            };

            var reportTable = resultsubsections.Table;

            var totalXmol = 0.0;
            var totalWmass = 0.0;
            var totalCount = 0.0;
            var totalMass = 0.0;
            // Totals below are summed over the rows actually shown. After C+ grouping, the C+
            // fraction's values are counted once in place of its members.
            IEnumerable<IFraction> fractions = result.Composition.Fractions;
            // With UgcNeedCPlusGroup set, every fraction that enters the C+ group from
            // GroupIntoCPlusStartFrom is removed and the single CPlusFraction is appended. This
            // flag is separate from the NeedCPlusGroup flag used by the composition table.
            if (ReportConfig.UgcNeedCPlusGroup)
            {
                fractions =
                    fractions.Where(f => !f.IsEnterToCPlusFraction(ReportConfig.GroupIntoCPlusStartFrom))
                        .Concat(new[] { result.Composition.CPlusFraction });
            }

            // Sorting runs after the C+ substitution, so the appended C+ fraction is placed by its
            // own SortData rather than staying last.
            var comparer = new SortCTFComparer(ReportConfig.ComponentFractionSortingMode);
            fractions = fractions.OrderBy(f => f.SortData, comparer);

            foreach (var fr in fractions)
            {
                var xmol = fr.Xmol;
                var wmass = fr.Wmass;
                var count = fr.MolCount;
                var mass = fr.Mass;

                // Running totals feed the Total row. For example, two rows with Xmol 40 and 60
                // give a total of 100.
                totalXmol += xmol;
                totalWmass += wmass;
                totalCount += count;
                totalMass += mass;

                // In ByGroups mode, entries whose SortData is flagged as a fraction get the
                // Fraction prefix. In the other mode, names accepted by TryParseCnName get the
                // Group prefix. All other names are shown unchanged.
                var friendlyName = ReportConfig.CalculationType == CompositionCalculationType.ByGroups
                    ? (fr.SortData.IsFraction ? Resources.CommonFraction + " " + fr.Name : fr.Name)
                    : (DistillationCommonFunctions.TryParseCnName(fr.Name, out int _, out bool __) ? Resources.CommonGroup + " " + fr.Name : fr.Name);
                // The degassing gas columns are always zero. The fraction's Xmol, Wmass, MolCount
                // and Mass fill both the degassed condensate and the unstable gas condensate
                // groups, reordered to match each group's headers. A NaN molar mass is printed as
                // 0.
                var cells = new Cells(
                    friendlyName,
                    (double.IsNaN(fr.MolarMass) ? 0.0 : fr.MolarMass).ToString(RoundMolarMass),
                    0.0.ToString(RoundValueFormat),
                    0.0.ToString(RoundValueFormat),
                    0.0.ToString(RoundValueFormat),
                    0.0.ToString(RoundValueFormat),
                    xmol.ToString(RoundValueFormat),
                    wmass.ToString(RoundValueFormat),
                    count.ToString(RoundValueFormat), 
                    mass.ToString(RoundValueFormat),
                    count.ToString(RoundValueFormat), 
                    mass.ToString(RoundValueFormat), 
                    xmol.ToString(RoundValueFormat), 
                    wmass.ToString(RoundValueFormat));
                reportTable.Add(cells);
            }

            // Total row: the label is styled as a total, the molecular mass is left blank, and the
            // totals follow the same column pattern as the data rows.
            reportTable.Add(new Cells(
                new Cell(Resources.CommonTotal, CellStyle.Total, "R"),
                string.Empty,
                0.0.ToString(RoundValueFormat),
                0.0.ToString(RoundValueFormat),
                0.0.ToString(RoundValueFormat),
                0.0.ToString(RoundValueFormat),
                totalXmol.ToString(RoundValueFormat),
                totalWmass.ToString(RoundValueFormat),
                totalCount.ToString(RoundValueFormat),
                totalMass.ToString(RoundValueFormat),
                totalCount.ToString(RoundValueFormat),
                totalMass.ToString(RoundValueFormat),
                totalXmol.ToString(RoundValueFormat),
                totalWmass.ToString(RoundValueFormat)));

            // The last row carries the composition molar mass under the degassed condensate and
            // unstable gas condensate groups, with a blank cell in the degassing gas group. Each
            // of those cells falls back to blank when the molar mass comes out null.
            reportTable.Add(new Cells(Resources.Distillation_Composition_MolarMass_gmol, 
                string.Empty, string.Empty, string.Empty, string.Empty,
                new Cell(string.Empty, "R"), string.Empty, string.Empty, string.Empty, 
                result?.Composition?.MolarMass == null ? 
                    new Cell(string.Empty, "R") : new Cell(result.Composition.MolarMass, RoundValueFormat), string.Empty, string.Empty, string.Empty, 
                result?.Composition?.MolarMass == null ? 
                    new Cell(string.Empty, "R") : new Cell(result.Composition.MolarMass, RoundValueFormat)));

            return resultsubsections;
        }
    }
}
