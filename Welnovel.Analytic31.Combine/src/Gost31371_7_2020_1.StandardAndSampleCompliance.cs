/*
 * Builds the report table that checks, per component group, whether the calibration gas standard
 * concentration falls inside an interval derived from the sample's non-normalized concentration.
 * Calibrated peaks that qualify for the table are grouped, and each group's concentrations are
 * averaged over all chromatograms, either as one group total or as a sum of per-individual
 * averages. The sum is scaled by IntervalCoeff into a min/max range, and the group's standard
 * concentration is compared against that range. Components judged unacceptable are recorded in
 * shared lists on the provider, and IsWarnExist is raised, so later steps can react to them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.Analytic31.Combine.Base;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.ReportHelper;
using System.Windows.Forms;
using Welnovel.Reference;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Analytic31.Combine.Calculations
{
    /// <summary>
    /// ГОСТ 31371.7-2020 нормализация по площадям, а градиуировка по интервалам концентраций, для заданных по концентрациям ГСО
    /// </summary>
    public partial class Gost31371_7_2020_1
    {
        /// <summary>
        /// Определение соответствия компонентного состава 
        /// </summary>
        /// <param name="data">данные по хроматограммам</param>
        /// <param name="settings">настройки расчетов</param>
        /// <param name="provider31371">данные для расчетов по ГОСТ 31371</param>
        /// <returns>отчет</returns>
        private static ReportSubSection StandardAndSampleCompliance(CombineData data, 
                                                                    CombineSettings settings,
                                                                    Gost31371DataProvider provider31371)
        {
            // Keeps calibrated peaks whose method extra is not V (A when the extra is absent) and
            // that carry no fake-standard marker. The query is deferred, so the count, grouping
            // and lookups below each re-run the filter.
            var peaksInTable1 = provider31371.AllCalibratedPeaks
                .Where(p => p.Extras.GetExtraValue("Gost31371_7_2020_1Method", Gost31371Method.A) != Gost31371Method.V &&
                            !CombineHelper.IsExtraExist(p.Extras, "CommonFakeConcStandard"));

            if (peaksInTable1.Count() < 1)
                return null;

            // The number of chromatograms is the divisor that turns summed concentrations into
            // averages, so zero must stop here to avoid dividing by it.
            var executionsNumber = data.Package.AllChromatograms.Count();
            if (executionsNumber == 0)
                return null;

            var result = new ReportSubSection()
            {
                Id = "AddCalc",
                Name = Properties.Resources.Gost31371StandardAndUnnormSampleCompliance,
                Style = TableStyle.TableNoMergedCells1Row,
                AdditionalHeaders = new List<string>(),
                Table = new ReportTable(),
                Widths = new List<int> { 0, 0, 0, 0, 0, 140 },
                Messages = new Cells()
            };
            // The upper header row repeats the calibration range caption so that it sits over both
            // the Min and Max columns of the key row below.
            result.AdditionalHeaders.Add(Properties.Resources.CommonComponent);
            result.AdditionalHeaders.Add(Properties.Resources.Gost31371ConcNotNormalized);
            result.AdditionalHeaders.Add(Properties.Resources.Gost31371CalibrationRange);
            result.AdditionalHeaders.Add(Properties.Resources.Gost31371CalibrationRange);
            result.AdditionalHeaders.Add(Properties.Resources.Gost31371StandardConc);
            result.AdditionalHeaders.Add(Properties.Resources.CommonAcceptability);

            result.AddKeyAndSimpleHeader("Component", Properties.Resources.CommonComponent);
            result.AddKeyAndSimpleHeader("Conc", Properties.Resources.Gost31371ConcNotNormalized);
            result.AddKeyAndSimpleHeader("Min", Properties.Resources.CommonMin);
            result.AddKeyAndSimpleHeader("Max", Properties.Resources.CommonMax);
            result.AddKeyAndSimpleHeader("StandardConc", Properties.Resources.Gost31371StandardConc);
            result.AddKeyAndSimpleHeader("Acceptability", Properties.Resources.CommonAcceptability);
            var roundFormat = CombineBase.GetRoundFormat(settings.Calculations, _calcName);
            // Names whose peak was already marked as out of table 1, so that a name sets hasMin in
            // at most one group.
            var peaksUseInCalibration = new List<String>();
            // Set when any row stays unnormed, which adds the footnote explaining the asterisk at
            // the end.
            bool existsNonGood = false;
            var isSumByGroups = DataPreparation.IsSumByGroups;
            foreach (var group in peaksInTable1.GroupBy(p => p.Group))
            {
                // When methane is computed by difference, the group matching the main peak is not
                // compared.
                if (provider31371.IsMethaneByDifference && CombineBase.IsRefSynonim(data, Id, provider31371.MainPeakName, @group.Key))
                {
                    continue;
                }
                // Uses all peaks of the group, not only calibrated ones, so that uncalibrated
                // members also count toward the sample concentration.
                var commonSumValues = provider31371.AllPeaks.Where(p => p.Group == @group.Key);
                if (!commonSumValues.Any())
                    continue;
                var groupParams = provider31371.AnalysedPeakIndividualParameters
                                               .IndividualParametersInGroups
                                               .FirstOrDefault(g => g.GroupName == @group.Key);
                if (groupParams == null)
                    continue;
                var ips = groupParams.IndividualParameters;
                var commonSums = new List<double>();
                if (isSumByGroups)
                {
                    // Example: with 3 chromatograms and group concentrations totalling 2.7, the
                    // single entry is 0.9.
                    commonSums.Add(commonSumValues.Sum(p => p.Conc.Value) / executionsNumber);
                }
                bool hasMin = false;
                foreach (var individualParameter in ips)
                {
                    if (individualParameter.IsNullConcentration)
                        continue;

                    if (!isSumByGroups)
                    {
                        var sum = commonSumValues.Where(p => p.Name == individualParameter.IndividualName).Sum(p => p.Conc.Value) / executionsNumber;
                        commonSums.Add(sum);
                    }
                    String calibrationName;
                    // An analysed name without a mapping is looked up under its own name.
                    if (!provider31371.AnalysedPeakIndividualParameters.AnalysedToCalibration.TryGetValue(individualParameter.IndividualName, out calibrationName))
                        calibrationName = individualParameter.IndividualName;

                    // Only a synonym with a positive standard concentration counts as the
                    // calibrated match.
                    var peakInTable1 = peaksInTable1.FirstOrDefault(p => CombineBase.IsRefSynonim(data, Id, p.Name, calibrationName) &&
                                                                         p.ConcStandard.Value > 0);
                    // A matched peak flagged as out of table 1 sets hasMin. That suppresses the
                    // interval for the whole group, leaving it unnormed.
                    if (peakInTable1 != null && CombineHelper.IsExtraExist(peakInTable1.Extras, "Gost31371_7_2020_1OutOfTable1") &&
                        !peaksUseInCalibration.Contains(individualParameter.IndividualName))
                    {
                        hasMin = true;
                        peaksUseInCalibration.Add(individualParameter.IndividualName);
                    }
                }
                var sumConcs = commonSums.Sum();
                if (!double.IsNaN(sumConcs))
                {
                    // The rounded sum, not the raw one, selects the interval coefficients, while
                    // the raw sum is what gets scaled.
                    var roundedSumConcs = CombineBase.ToDoubleSafe(sumConcs.Round(roundFormat), double.NaN);
                    bool isNullConc = false;
                    // A zero sample sum is passed on, and the out flag tells whether the standard
                    // is a null concentration. That choice decides how it is printed below.
                    var conc = groupParams.GetGroupStandard(sumConcs == 0, out isNullConc);
                    var concDelta = conc.Value;
                    // Stays unnormed unless both interval limits exist.
                    var acceptable = Properties.Resources.CommonUnnormed;
                    var calibrMin = hasMin ? double.NaN : sumConcs * IntervalCoeff(roundedSumConcs, true);
                    var calibrMax = hasMin ? double.NaN : sumConcs * IntervalCoeff(roundedSumConcs, false);
                    var nonGood = false;
                    if (!double.IsNaN(calibrMin) && !double.IsNaN(calibrMax))
                    {
                        // The upper limit is capped at 100. For example, a scaled maximum of 104
                        // becomes 100.
                        if (calibrMax > 100)
                            calibrMax = 100;
                        // The standard is compared with the limits rounded to the report format. A
                        // limit that fails to convert becomes NaN, and any comparison with NaN is
                        // false, so the result is unacceptable.
                        acceptable = CombineHelper.GetAcceptability(concDelta >= CombineBase.ToDoubleSafe(calibrMin.Round(roundFormat), double.NaN) && 
                                                                    concDelta <= CombineBase.ToDoubleSafe(calibrMax.Round(roundFormat), double.NaN));
                        nonGood = acceptable == Properties.Resources.CommonUnacceptable;
                    }
                    if (acceptable == Properties.Resources.CommonUnacceptable)
                    {
                        // Per-individual mode flags every individual of the group, including
                        // null-concentration ones. Group mode flags only the group name. Contains
                        // checks keep each list free of duplicates.
                        if (!DataPreparation.IsSumByGroups)
                        {
                            foreach (var parameter in ips)
                            {
                                if (!provider31371.PeaksUnacceptable.Contains(parameter.IndividualName))
                                    provider31371.PeaksUnacceptable.Add(parameter.IndividualName);
                                if (!provider31371.UnacceptableStandardAndSampleCompliance.Contains(parameter.IndividualName))
                                    provider31371.UnacceptableStandardAndSampleCompliance.Add(parameter.IndividualName);
                                
                            }
                        }
                        else
                        {
                            if (!provider31371.PeaksUnacceptable.Contains(group.Key))
                                provider31371.PeaksUnacceptable.Add(group.Key);
                            if (!provider31371.UnacceptableStandardAndSampleCompliance.Contains(group.Key))
                                provider31371.UnacceptableStandardAndSampleCompliance.Add(group.Key);
                        }
                    }

                    var style = nonGood ? CellStyle.RedComment : CellStyle.Normal;
                    // The asterisk links the unnormed result to the footnote message.
                    if (acceptable == Properties.Resources.CommonUnnormed)
                    {
                        acceptable += "*";
                        existsNonGood = true;
                    }

                    // A null-concentration standard is printed with the group's fixed digit count.
                    // Otherwise the value is rounded together with its uncertainty conc.Delta.
                    var concDeltaString = isNullConc ? concDelta.ToString($"F{groupParams.DigitsConc}") : 
                                                       new Gost31371GSOValueRounded(concDelta, conc.Delta).ConcString;
                    var delta = new Cell(concDelta, "R") { ValueString = concDeltaString };

                    // Missing limits are shown as empty cells rather than NaN.
                    result.Table.Add(new Cells(new Cell(group.Key, "R"),
                                               new Cell(sumConcs, roundFormat),
                                               double.IsNaN(calibrMin) ? new Cell("", "R") : new Cell(calibrMin, roundFormat),
                                               double.IsNaN(calibrMax) ? new Cell("", "R") : new Cell(calibrMax, roundFormat),
                                               delta,
                                               new Cell(acceptable, style, "R")));
                    // Only an actually unacceptable result raises the warning. Unnormed rows do
                    // not.
                    if (nonGood)
                        provider31371.IsWarnExist = true;
                }
            }

            // Every group may have been skipped, for example by missing parameters or a NaN sum,
            // so an empty table is dropped.
            if (result.Table.Count < 1)
                return null;

            if (existsNonGood)
                result.Messages.AddCell(Properties.Resources.Gost31371E1NoPeakInTable1, "R");

            return result;
        }
    }
}
