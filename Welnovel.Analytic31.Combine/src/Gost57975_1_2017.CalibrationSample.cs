/*
 * Builds the calibration parts of a ГОСТ 57975.1-2017 report: a subsection that lists the
 * calibration chromatogram files, and a pair of subsections that describe the composition of the
 * calibration mixtures. The composition part groups calibrated peaks by component and then by
 * reference concentration. For each component it looks up a normed concentration range and
 * standard uncertainty bands in the class's shared tables. It writes one table row per distinct
 * concentration, with the rounded value, the uncertainty, the peak count and a conformity verdict.
 * A closing message is added when a component's concentration has no matching normed range or
 * falls outside it.
 */
using Welnovel.Analytic31.Combine.Base;
using Welnovel.Analytic31.Combine.Properties;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.ReportHelper;
using Welnovel.Reference.Helpers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Welnovel.Analytic31.Combine.Calculations
{
    /// <summary>
    /// ГОСТ 57975.1-2017
    /// </summary>
    public partial class Gost57975_1_2017
    {
        /// <summary>
        /// Добавление подраздела хроматограмм градуировки.
        /// </summary>
        private static ReportSubSection CalibrationChromatograms(IEnumerable<Welnovel.Chromatogram.Model.Chromatogram> chromatograms)
        {
            var subSection = new ReportSubSection
            {
                Id = "GradChr",
                Name = Resources.CommonCalibrationChromatograms,
                Style = TableStyle.OverColumnHeader,
                GroupForColumns = new List<int>() { 1 },
                Messages = new Cells(),
                IsNumerableMessages = false,
            };

            // File names come from each chromatogram's provider string after Utils.UnPrefix,
            // giving one message per chromatogram in input order, duplicates included.
            var names = chromatograms.Select(c => Path.GetFileName(Utils.UnPrefix(c.Provider)));
            foreach (var name in names) subSection.Messages.AddCell(name, "R");

            return subSection;
        }

        /// <summary>
        /// Добавление подраздела "Состав градуировочных смесей"
        /// </summary>
        private static IEnumerable<ReportSubSection> CalibrationSampleComposition(CombineData data,
            List<PeakWrapper> allCalibratedPeaks, IEnumerable<Welnovel.Chromatogram.Model.Chromatogram> chromatograms)
        {
            // Distinct sample names are joined into one italic message, so several chromatograms
            // of the same sample show that sample only once.
            var names = chromatograms.Select(c => c.Sample.Name).Distinct();

            var cell = new Cells();
            cell.AddCell(string.Join(", ", names), CellStyle.Italic, "R");

            var subSectionSampleComposition = new ReportSubSection
            {
                Id = "GradConc",
                Name = Resources.Gost57975CalibrationSampleComposition,
                Messages = cell
            };

            // The lower-cased molar resource followed by "%" is the unit in both the concentration
            // header and the uncertainty header.
            var units = Resources.CommonMolar.ToLower() + "%";
            var qHeader = "x, " + units;
            var uHeader = "U(x), " + units;

            var subSectionTable = new ReportSubSection
            {
                Id = "GradConc",
                Style = TableStyle.OverColumnHeader,
                SimpleHeaders = new List<string>
                {
                    Resources.CommonComponent,
                    qHeader,
                    uHeader,
                    Resources.CommonCount,
                    Resources.Gost57975СonformityTableB,
                },
                GroupForColumns = new List<int>() { 0 },
                Messages = new Cells(),
                Table = new ReportTable()
            };

            var unnormedComponents = false;
            foreach (var groupByName in allCalibratedPeaks.GroupBy(p => p.Name))
            {
                var peaksOfComponent = allCalibratedPeaks.Where(p => p.Name == groupByName.Key);
                // Within one component, peaks are grouped by reference concentration and sorted
                // ascending, so rows run from lowest to highest concentration.
                foreach (var group in peaksOfComponent.GroupBy(p => p.ConcStandard.Value).OrderBy(g => g.Key))
                {
                    // Peaks are selected again with a 1e-15 tolerance, so values that differ only
                    // by floating-point noise count toward the same row.
                    var groupPeaks = peaksOfComponent.Where(p => p.ConcStandard.Value.IsEqual(group.Key, 1e-15));

                    var peak = groupPeaks.FirstOrDefault();
                    if (peak == null) continue;
                    // Rows with a zero or negative reference concentration are left out of the
                    // table.
                    if (peak.ConcStandard.Value <= 0) continue;

                    var count = groupPeaks.Count();

                    var groupName = GetGroupSynonym(peak);
                    // The range is matched by peak name, peak group or group synonym; with no
                    // match the default pair has a null Key, and the range check below treats that
                    // as out of range.
                    var concentrationMolarRange = ConcentrationMolarRange.FirstOrDefault(
                        r => CombineBase.IsRefSynonim(data, Id, peak.Name, r.Key) || CombineBase.IsRefSynonim(data, Id, peak.Group, r.Key) || 
                        CombineBase.IsRefSynonim(data, Id, groupName, r.Key));

                    // Hydrocarbons with 6 to 10 carbon atoms share the "C6-C10" uncertainty
                    // entries; other components are matched by name or by group.
                    var standardUncertainties = peak.ChemFormula != null && peak.ChemFormula.IsHydrocarbon && peak.ChemFormula.AtomCount("C") >= 6 
                        && peak.ChemFormula.AtomCount("C") <= 10
                            ? StandardUncertainty.Where(u => u.Name == "C6-C10")
                            : StandardUncertainty.Where(u => CombineBase.IsRefSynonim(data, Id, peak.Name, u.Name) || CombineBase.IsRefSynonim(data, Id, peak.Group, u.Name));

                    var conformityB = Resources.CommonUnnormed;
                    // Both checks exclude the lower bound and include the upper one; for a range
                    // of (0.1, 5], a value of 0.1 fails and 5 passes.
                    var de = concentrationMolarRange.Key != null && group.Key > concentrationMolarRange.Value[0] &&
                             group.Key <= concentrationMolarRange.Value[1];
                    var sr = standardUncertainties != null &&
                             standardUncertainties.Any(u => group.Key > u.Min && group.Key <= u.Max);
                    if (de && sr)
                    {
                        var uncertainty = standardUncertainties.FirstOrDefault(u => group.Key > u.Min && group.Key <= u.Max);
                        // The stated uncertainty is compared with the linear limit Uk·x + Ub; for
                        // example, Uk 0.01, Ub 0.002 and x 1.0 give 0.012, so a Delta of 0.01 is
                        // acceptable.
                        conformityB = CombineHelper.GetAcceptability(uncertainty != null &&
                            peak.ConcStandard.Delta <= uncertainty.Uk * @group.Key + uncertainty.Ub);
                    }
                    // The flag is set only when the concentration misses its normed range; a
                    // matched range with no matching uncertainty band stays unnormed without
                    // raising the flag.
                    if (conformityB == Resources.CommonUnnormed && !de) unnormedComponents = true;

                    // Cells keep the raw numbers as values but display the strings that
                    // Gost57975GSOValueRounded rounds together.
                    var gsoVaule = new Gost57975GSOValueRounded(group.Key, peak.ConcStandard.Delta);
                    var qCell = new Cell(group.Key, "R") { ValueString = gsoVaule.ConcString };
                    var uCell = new Cell(peak.ConcStandard.Delta, "R") { ValueString = gsoVaule.UncertString };
                    subSectionTable.Table.Add(new Cells
                    {
                        new Cell(peak.Name, "R"),
                        qCell,
                        uCell,
                        new Cell(count, "R"),
                        new Cell(conformityB, "R"),
                    });
                }
            }
            if (unnormedComponents) subSectionTable.Messages.AddCell(Resources.Gost57975ExistUnnormedComponents, "R");
            // Both subsections share the "GradConc" Id, and the sample-name message comes before
            // the table.
            return new[] { subSectionSampleComposition, subSectionTable };
        }
    }
}
