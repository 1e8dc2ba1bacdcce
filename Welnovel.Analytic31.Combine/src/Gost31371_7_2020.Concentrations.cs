/*
 * Builds report sections from chromatogram data: a table of each component's concentration per run
 * with its spread, a limit and a verdict; a three-column list of chromatogram file names; and a
 * table of standard-sample concentrations checked against permitted uncertainty ranges. Only
 * chromatograms whose Value9 string is empty count as runs in the concentration table. Both tables
 * read peaks from the shared Gost31371DataProvider and add names judged unacceptable to its
 * PeaksUnacceptable list, so the order in which they run decides which call adds a name first.
 * StandardSampleInfo also writes the joined sample names to _result.CalibrationMixture.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.Combine.Base;
using Welnovel.Analytic31.Combine.Properties;
using Welnovel.Chromatogram.Model;
using Welnovel.ReportHelper;
using Welnovel.Reference.Helpers;

namespace Welnovel.Analytic31.Combine.Calculations
{
    public partial class Gost31371_7_2020
    {
        /// <summary>
        /// Returns null when there are no runs; otherwise a table with one row per component name,
        /// a totals row when rows exist, and notes listing the names that met each condition.
        /// </summary>
        private static ReportSubSection CalcAllConcentrations(CombineData data,
            CombineSettings settings, Gost31371DataProvider provider31371,
            List<Gost31371CalibrationMethodV> calibrationsMethodV)
        {
            // Only chromatograms with an empty Value9 string set the columns. The per-component
            // loop below walks the same chromatograms, so the cell count matches the header count.
            var chromNumbers = data.Package.AllChromatograms.Where(c => string.IsNullOrEmpty(c.Strings.Value9)).Select(c=> c.Number).ToArray();
            // A single chromatogram numbered 0 counts as no runs, so the section is left out.
            if (chromNumbers.Length < 1 || (chromNumbers.Length == 1 && chromNumbers[0] == 0)) return null;
            // Widths starts with one entry per fixed column, and the loop below adds one per run,
            // so there is a width for every header.
            var subSection = new ReportSubSection { Id = "InConc", Name = Resources.Gost31371InputData, Style = TableStyle.Main,
                SimpleHeaders = new List<string> {Resources.CommonComponent},Table = new ReportTable(),
                Widths = new List<int> { 0, 0, 0, 0 } };
            // True when the stored setting's value is nonzero; it lets the range limit still be
            // computed for peaks with range info (see need14) and picks the wording of the range
            // note.
            var rangeUncertOutOfRange = CombineBase.GetValue<Gost31371UncertOutOfRange>(settings.Calculations, _calcName, UncertOutOfRange,
                                             Gost31371UncertOutOfRange.AnnexA) != 0;
            foreach (var chromNumber in chromNumbers)
            {
                subSection.SimpleHeaders.Add(string.Format("#{0}", chromNumber));
                subSection.Widths.Add(0);
            }
            subSection.AddKeyAndSimpleHeader("RangeMol", Resources.Gost57975RangeMol);
            subSection.AddKeyAndSimpleHeader("RangeMolNorm", Resources.Gost57975RangeMolNorm);
            subSection.AddKeyAndSimpleHeader("Acceptability", Resources.CommonAcceptability);
            // General and scientific formats are turned into fixed-point, so a setting of G4
            // becomes F4 and concentrations print with a fixed count of decimals.
            var rounding = CombineBase.GetValue<string>(settings.Calculations, _calcName,
                "CommonRounding", "F3").Replace("G", "F").Replace("E", "F");
            //суммируем концентрации и выводим
            List<double> sumConcs = new List<double>();
            // Set after the first component row, so per-run sums are collected once and not once
            // per component.
            var sumConcsExist = false;
            var errRangeExists = new List<string>();
            var errRangeExists_1_7 = new List<string>();
            var notRangesByCalibrations = new List<string>();
            var outOfTable1Peaks = new List<string>();
            var meshAlloyPeaks = new List<string>();
            var unNormExist = new List<string>();
            // Peaks are grouped by name across all chromatograms; the first peak of a group
            // supplies the extras, formula and Conc2 used for the whole row.
            foreach (var groupName in provider31371.AllPeaks.GroupBy(p => p.Name))
            {
                var peak = groupName.FirstOrDefault();
                if (peak == null) continue;
                var controlledWithoutCalibration =
                    CombineHelper.IsExtraExist(peak.Extras, "Gost31371_7_2020ControlledWithoutCalibration");
                if (controlledWithoutCalibration)
                    unNormExist.Add(groupName.Key);
                //сплав
                if (peak.Identification == PeakIdentification.Target && !CombineBase.IsRefSynonim(data, Id, peak.Name,
                    provider31371.MainPeakName) && peak.Conc.Value > 0)
                {
                    // A target peak that is not a synonym of the main reference peak and has a
                    // positive concentration is listed in the undetected-peaks note.
                    meshAlloyPeaks.Add(groupName.Key);
                } 
                // A non-empty range-info extra means the range limit is normally not computed for
                // this name.
                var hasRange = !string.IsNullOrEmpty(peak.Extras.GetExtraValue<string>(
                     "Gost31371_7_2020RangeInfo", ""));
                if (hasRange)
                {
                    errRangeExists.Add(groupName.Key); 
                }
                // Names are distinct per group, so the Contains check only means this group has no
                // range info; a name goes into at most one of the two range lists.
                if (CombineHelper.IsExtraExist(peak.Extras, "Gost31371_7_2020InRangeMethodA")
                    && !errRangeExists.Contains(groupName.Key))
                {
                    errRangeExists_1_7.Add(groupName.Key);
                }

                var cells = new Cells(groupName.Key);
                //сумма концентраций в каждом хроме
                foreach (var chromatogram in data.Package.AllChromatograms.Where(c => string.IsNullOrEmpty(c.Strings.Value9)))
                {
                    var peaksInChrom = provider31371.AllPeaks.Where(p => p.ChromId == chromatogram.Id);
                    // NaN fails the >= 0 test, so a NaN or negative concentration is treated as
                    // absent and the cell shows NaN.
                    var peakInChrom = peaksInChrom.FirstOrDefault(p => p.Name == groupName.Key && p.Conc.Value >= 0);
                    // Sums every non-NaN concentration in the run, negative ones included,
                    // regardless of the current component.
                    var sumConcsInChrom = peaksInChrom.Where(p => !double.IsNaN(p.Conc.Value)).Sum(p => p.Conc.Value);
                    if (!sumConcsExist)
                        sumConcs.Add(sumConcsInChrom);
                    var conc = peakInChrom != null ? peakInChrom.Conc.Value : double.NaN;
                    // The name is added once for each run that fails the check.
                    if (!IsConcInWorkingRange(data, conc, groupName.Key, calibrationsMethodV))
                        notRangesByCalibrations.Add(groupName.Key);
                    cells.AddCell(conc, rounding);
                }

                // NaN pair used only until Set below gives it the range and the limit.
                var deltaValue = new DeltaValueRounded(double.NaN, double.NaN, 0);
                // Only the runs shown in the columns enter the spread.
                var shown = groupName.Where(p => data.Package.AllChromatograms.Any(c => string.IsNullOrEmpty(c.Strings.Value9) && c.Id == p.ChromId)).Select(p => p.Conc.Value).DefaultIfEmpty(double.NaN).ToList();
                // If the group has no peak in a shown run, the list holds a single NaN, so min and
                // the range are NaN. Example: 1.20, 1.25 and 1.22 give min 1.20, and max then
                // holds the range 0.05.
                var min = shown.Min();
                var max = shown.Max() - min;
                var outOfTable1 = CombineHelper.IsExtraExist(peak.Extras, "Gost31371_7_2020OutOfTable1");
                // && binds tighter than ||, so the limit is needed when there is no range info, or
                // when the setting allows it and no ConcOutOfRange extra is present; an
                // OutOfTable1 extra always cancels it.
                var need14 = (!hasRange || rangeUncertOutOfRange && !CombineHelper.IsExtraExist(peak.Extras, 
                    "Gost31371_7_2020ConcOutOfRange")) && !outOfTable1;
                // Example: Conc2.Delta of 0.02 gives a limit of 0.028. CH4, peaks controlled
                // without calibration and peaks failing need14 get NaN, which prints as "-".
                var uuk = !controlledWithoutCalibration && peak.Formula(Id) != "CH4" && need14 ? 1.4*peak.Conc2.Delta : double.NaN;
                deltaValue.Set(max, uuk, 2);

                // No limit gives unnormed (with a star when out of table 1); a zero limit gives
                // acceptable directly; otherwise the range must be less than or equal to the
                // limit.
                var acceptable = double.IsNaN(uuk)
                    ? outOfTable1 ? Resources.CommonUnnormed + "*" : Resources.CommonUnnormed
                    : NumericExtension.IsZero(uuk, 1e-15)
                        ? Resources.CommonAcceptable
                        : CombineHelper.GetAcceptability(deltaValue.Value,
                            ConditionType.FirstLessOrEqual, deltaValue.Delta, "G2");

                // The provider's list is shared with StandardSampleInfo, and each name is added to
                // it at most once.
                if (acceptable == Resources.CommonUnacceptable && !provider31371.PeaksUnacceptable.Contains(groupName.Key))
                    provider31371.PeaksUnacceptable.Add(groupName.Key);
                if (outOfTable1)
                    outOfTable1Peaks.Add(groupName.Key);
                var acceptStyle = acceptable == Resources.CommonUnacceptable ? CellStyle.Important : CellStyle.Normal;
                // The range cell is highlighted when the verdict is unacceptable.
                cells.AddCell(new Cell(max, acceptStyle, "G2"));
                cells.AddCell(double.IsNaN(uuk)
                    ? new Cell("-", "R")
                    : new Cell(uuk, "G2"));
                cells.AddCell(new Cell(acceptable, "R"));
                
                subSection.Table.Add(cells);
                sumConcsExist = true;
            }

            // Sums are filled only while the first component row is built, so the counts match
            // only if at least one component row exists.
            if (sumConcs.Count == chromNumbers.Length)
            {
                var totalSumCells = new Cells();
                totalSumCells.AddCell(Resources.CommonSum, CellStyle.Total, "R");
                foreach (var sumConc in sumConcs)
                {
                    totalSumCells.AddCell(sumConc, CellStyle.Total, rounding);
                }
                // Three blank cells fill the range, limit and verdict columns of the totals row.
                totalSumCells.AddCell("", "R");
                totalSumCells.AddCell("", "R");
                totalSumCells.AddCell("", "R");
                subSection.Table.Add(totalSumCells);
            }
                
            // Notes are added in a fixed order, each only when its list or condition is non-empty.
            if (outOfTable1Peaks.Count > 0)
                subSection.Messages.AddCell(Resources.Gost31371NameOutOfTable1RangeNormNotCalc, "R");
            // The methane note is added whenever the provider names a methane peak, whatever the
            // table rows show.
            if (!string.IsNullOrEmpty(provider31371.MethaneName))
                subSection.Messages.AddCell(string.Format(Resources.Gost31371MethaneRangeMsg, provider31371.MethaneName), "R");
            if (unNormExist.Count() > 0)
                subSection.Messages.AddCellStringWithList(Resources.Gost31371WithoutCalibration, unNormExist, CellStyle.Normal);
            if (errRangeExists.Count > 0)
                subSection.Messages.AddCellStringWithList(
                    rangeUncertOutOfRange ? Resources.Gost31371UncontrolRangeNormCalcForce : Resources.Gost31371UncontrolRangeNorm,
                    errRangeExists, CellStyle.Normal);
            
            if (errRangeExists_1_7.Count > 0)
                subSection.Messages.AddCellStringWithList(
                    Resources.Gost31371InRangeMethodA,
                    errRangeExists_1_7, CellStyle.Normal);
            if (notRangesByCalibrations.Count > 0)
                subSection.Messages.AddCellStringWithList(Resources.Gost31371MeasuredConcOutOfRange, notRangesByCalibrations, CellStyle.Normal);

            if (meshAlloyPeaks.Count > 0)
                subSection.Messages.AddCellStringWithList(Resources.Gost31371ExistUndetectedPeaks, meshAlloyPeaks, CellStyle.Normal);

                // Returned even when no component rows were added, in which case it has headers
                // only.
                return subSection;
        }

        /// <summary>
        /// Lays the file names out down three columns and returns null when there are none.
        /// </summary>
        static ReportSubSection ChromatogramList(IEnumerable<Chromatogram.Model.Chromatogram> chromatograms, string header, string subSectionId)
        {
            // The Provider string is unprefixed before the file name is taken from it.
            var chroms = chromatograms.Select(c => Path.GetFileName(Utils.UnPrefix(c.Provider))).ToList();
            if (chroms.Count < 1) return null;
            var subSection = new ReportSubSection()
            {
                Name = header, Id = subSectionId, Style = TableStyle.Plain,
                Widths = new List<int> { 200, 200, 200 },
            };
            while (chroms.Count%3 != 0) chroms.Add("");
            var table = new ReportTable();
            // Column-major layout: 7 files are padded to 9, count is 3, and row 0 shows files 0, 3
            // and 6.
            var count = chroms.Count/3;
            for (var i = 0; i < count; i++)
            {
                var cells = new Cells();
                for (var j = 0; j < 3; j++)
                {
                    // The padding entries are empty strings, so those cells print blank.
                    cells.AddCell(chroms[i + j*count] ?? "", "R");
                }
                table.Add(cells);
            }
            subSection.Table = table;
            return subSection;
        }

        /// <summary>
        /// Returns null without calibrated peaks; otherwise returns the mixture-name section, plus
        /// the standard-sample table unless conclusionOnly is set.
        /// </summary>
        private static IEnumerable<ReportSubSection> StandardSampleInfo(CombineData data, IEnumerable<Chromatogram.Model.Chromatogram> chromatograms,
            Gost31371DataProvider provider31371, bool conclusionOnly)
        {
            if (!provider31371.AllCalibratedPeaks.Any()) return null;
            // Distinct non-empty sample names joined by commas form the mixture name.
            var name = string.Join(", ", chromatograms.Select(c => c.Sample.Name).Where(n => !string.IsNullOrEmpty(n)).Distinct());
            // Written to shared state as a side effect, even when only the conclusion is returned.
            _result.CalibrationMixture = name;
            var cells = new Cells();
            cells.AddCell(name, CellStyle.Bold, "R");
            //действ смесь ГСО
            var subSection0 = new ReportSubSection
            {
                Id = "GradConc", Name = Resources.Gost31371StandardSampleInfo,
                Messages = cells, IsNumerableMessages = false
            };
            //состав, аттестованное значение,  расширенная неопределенность
            var table = new ReportTable();

            var groups = provider31371.AllCalibratedPeaks.GroupBy(p => p.Name);
            var peakWarnExist = false;
            var conditionExist = false;
            var acceptablePeaks = new List<string>();
            var unacceptablePeaks = new List<string>();
            var unnormedPeaks = new List<string>();
            foreach (var groupName in groups)
            {
                // Peaks carrying the fake-standard extra are left out of the check.
                var peaksOfName = provider31371.AllCalibratedPeaks.Where(p=>p.Name == groupName.Key && !CombineHelper.IsExtraExist(p.Extras,
                    "CommonFakeConcStandard"));
                // One table row per distinct positive certified concentration, in ascending order.
                var groupConcs = peaksOfName.Where(p => p.ConcStandard.Value > 0).GroupBy(p => p.ConcStandard.Value).OrderBy(g=>g.Key);
                
                foreach (var groupConc in groupConcs)
                {
                    // The first peak whose certified value matches within 1e-15 supplies the value
                    // and stated uncertainty for the row.
                    var standPeak = peaksOfName.Where(p => p.ConcStandard.Value > 0).FirstOrDefault(p => p.ConcStandard.Value.IsEqual(groupConc.Key, 1e-15));
                    if (standPeak == null) continue;
                    var conc = standPeak.ConcStandard.Value;
                    var concUncertStand = standPeak.ConcStandard.Delta;
                    // Stays unnormed with a star when there is no uncertainty data or no range
                    // contains the concentration.
                    var codeAcceptable = Resources.CommonUnnormed + "*";
                    var uncertStandDatas = Gost31371_7_2020ex.GetUncertaintyStandard(data, standPeak);
                    //область аттест значения (концентрации)для сравнения
                    if (uncertStandDatas.Length > 0)
                    {
                        // Takes the first range whose Min and Max, both inclusive, contain the
                        // certified concentration.
                        var uncertStandUk = uncertStandDatas.FirstOrDefault(u => conc >= u.Min && conc <= u.Max);
                        // Example: Uk 0.01, Ub 0.002 and concentration 1.5 give a permitted
                        // uncertainty of 0.017.
                        var concUncertStandRange = uncertStandUk != null ? uncertStandUk.Uk * conc + uncertStandUk.Ub : double.NaN;
                        // The permitted value is rounded to 15 decimals; the stated uncertainty
                        // must be less than or equal to it.
                        var uncertStand = new DeltaValueRounded(concUncertStand, System.Math.Round(concUncertStandRange, 15), 0);
                        if (!double.IsNaN(concUncertStandRange))
                        {
                            codeAcceptable = CombineHelper.GetAcceptability(uncertStand.Value,
                                   ConditionType.FirstLessOrEqual,
                                   uncertStand.Delta, "G2");
                            // Rows are per concentration, so one name can land in both the
                            // acceptable and the unacceptable lists.
                            if (codeAcceptable == Resources.CommonAcceptable && !acceptablePeaks.Contains(groupName.Key))
                                acceptablePeaks.Add(groupName.Key);
                            if (codeAcceptable == Resources.CommonUnacceptable &&
                                !unacceptablePeaks.Contains(groupName.Key))
                                unacceptablePeaks.Add(groupName.Key);
                        }
                    }
                    // Any starred verdict puts the name in the unnormed list and adds the
                    // out-of-range note to the table.
                    if (codeAcceptable.Contains("*"))
                    {
                        if (!unnormedPeaks.Contains(groupName.Key))
                            unnormedPeaks.Add(groupName.Key);
                        conditionExist = true;
                    }
                    // peakWarnExist is set only when this call adds the name, so a name already
                    // added by CalcAllConcentrations does not raise it.
                    if (codeAcceptable == Resources.CommonUnacceptable && !provider31371.PeaksUnacceptable.Contains(groupName.Key))
                    {
                        provider31371.PeaksUnacceptable.Add(groupName.Key);
                        peakWarnExist = true;
                    }
                    var acceptStyle = codeAcceptable == Resources.CommonUnacceptable ? CellStyle.Important : CellStyle.Normal;
                    // The formatted strings from this pair replace the numeric display of the
                    // concentration and uncertainty cells.
                    var concUncert = new Gost31371GSOValueRounded(conc, concUncertStand);

                    var concCell = new Cell(conc, "R") { ValueString = concUncert.ConcString };
                    var uncertStandCell = new Cell(concUncertStand, acceptStyle, "R") 
                        { ValueString = concUncert.UncertString };
                    table.Add(new Cells { new Cell(groupName.Key, "R"), concCell, uncertStandCell, new Cell(codeAcceptable, "R") });
                }
            }
            // In conclusion-only mode only the summary notes are returned; the table is dropped
            // and IsWarnExist is left unchanged.
            if (conclusionOnly)
            {
                if (acceptablePeaks.Any())
                    subSection0.Messages.AddCellStringWithList(Resources.Gost31371Acceptable, acceptablePeaks, CellStyle.Normal);
                if (unacceptablePeaks.Any())
                    subSection0.Messages.AddCellStringWithList(Resources.Gost31371Unacceptable, unacceptablePeaks, CellStyle.Normal);
                if (unnormedPeaks.Any())
                    subSection0.Messages.AddCellStringWithList(Resources.Gost31371Unnormed, unnormedPeaks, CellStyle.Normal);
                    return new []{subSection0};
            }

            // Shares the GradConc Id with the name section; GroupForColumns groups rows by the
            // component column.
            var subSection1 = new ReportSubSection
            {
                Id = "GradConc", Style = TableStyle.Main, GroupForColumns = new List<int> {0}, Table = table, Widths = new List<int> { 0, 0, 0, 0 }
            };
            subSection1.AddKeyAndSimpleHeader("Component", Resources.CommonComponent);
            subSection1.AddKeyAndSimpleHeader("Conc", Resources.Gost31371Molar);
            subSection1.AddKeyAndSimpleHeader("Uncert", Resources.Gost31371UncertaintyMolExt);
            subSection1.AddKeyAndSimpleHeader("Acceptability", Resources.Gost31371AcceptabilityV);
            //полож значения конц - сообщение
            if (conditionExist)
                subSection1.Messages = new Cells(Resources.Gost31371ConcStandardOutOfRange);
            // The provider flag is only ever set to true here, never cleared.
            if (peakWarnExist)
                provider31371.IsWarnExist = peakWarnExist;
            // The name section comes first, then the table.
            return new[] { subSection0, subSection1 };
        }
    }
}
