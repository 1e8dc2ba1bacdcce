/*
 * Builds report subsections for a multi-chromatogram gas analysis: a table that compares each
 * component's concentration across the package's chromatograms against a spread limit, a
 * three-column list of chromatogram file names, and tables that check the calibration standard's
 * uncertainties against a norm. Both checks write into shared lists on the Gost31371DataProvider
 * (PeaksUnacceptable and one list per check). StandardSampleInfo raises IsWarnExist only for names
 * not already in PeaksUnacceptable, so running CalcAllConcentrations first changes that flag.
 * StandardSampleInfo also stores the joined sample names in _result. All three methods return null
 * early when their input is empty.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Welnovel.Analytic31.Combine.Base;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Chromatogram.Model;
using Welnovel.Reference.Helpers;
using Welnovel.ReportHelper;

namespace Welnovel.Analytic31.Combine.Calculations {
    public partial class Gost31371_7_2020_1 {

        /// <summary>
        /// Returns a table with one row per peak name. The row holds that name's concentration in
        /// each counted chromatogram, the spread between the highest and lowest value, the allowed
        /// spread c and a verdict. Names that need a note are collected in lists, and each
        /// non-empty list becomes a message under the table.
        /// </summary>
        private static ReportSubSection CalcAllConcentrations(CombineData data, CombineSettings settings, Gost31371DataProvider provider31371, List<Gost31371CalibrationMethodV> calibrationsMethodV) {

            // Chromatograms with an empty Strings.Value9 are the ones counted. Their numbers
            // become the column headers, and their count drives both k and whether a spread limit
            // is computed at all.
            var numbers = data.Package.AllChromatograms.Where(c => string.IsNullOrEmpty(c.Strings.Value9)).Select(c => c.Number).ToArray();
            // A lone chromatogram numbered 0 is treated the same as having no chromatograms.
            if (numbers.Length < 1 || (numbers.Length == 1 && numbers[0] == 0)) {
                return null;
            }

            // The four zero widths cover the component column and the three trailing columns. One
            // more width is added per chromatogram column below.
            var rss = new ReportSubSection {
                Id = "InConc",
                Name = Welnovel.Analytic31.Combine.Properties.Resources.Gost31371InputData,
                Style = TableStyle.G2Gradation,
                SimpleHeaders = new List<string> { Welnovel.Analytic31.Combine.Properties.Resources.CommonComponent },
                Table = new ReportTable(),
                Widths = new List<int> { 0, 0, 0, 0 }
            };

            // The setting defaults to AnnexA. Any other value makes concNotInRange true for names
            // without the ConcOutOfRange extra, and it also selects the forced-calculation wording
            // for the out1 message.
            var fillTable4_10Cell = CombineBase.GetValue<Gost31371UncertOutOfRange>(settings.Calculations, _calcName, Gost31371_7_2020_1.UncertOutOfRange, Gost31371UncertOutOfRange.AnnexA) != Gost31371UncertOutOfRange.AnnexA;

            foreach (var number in numbers) {
                rss.SimpleHeaders.Add(string.Format("#{0}", number));
                rss.Widths.Add(0);
            }
            rss.AddKeyAndSimpleHeader("RangeMol", Welnovel.Analytic31.Combine.Properties.Resources.Gost57975RangeMol);
            rss.AddKeyAndSimpleHeader("RangeMolNorm", Welnovel.Analytic31.Combine.Properties.Resources.Gost57975RangeMolNorm);            
            rss.AddKeyAndSimpleHeader("Acceptability", Welnovel.Analytic31.Combine.Properties.Resources.CommonAcceptability);

            // Turns a G or E round format into fixed-point F with the same digits, so
            // concentration cells never appear in exponent form.
            var format = provider31371.Round.Replace("G", "F").Replace("E", "F");

            var isNotRound = provider31371.Round == "R" || ReportExt.IsNotRound;
            var messageCalcAllConc = new List<double>();
            var isMessageCalcAllConcWritten = false;

            var inRangeMethodA = new List<string>();
            var out1 = new List<string>();
            var outOfWorkingRangeCalibration = new List<string>();
            var outOfTable1 = new List<string>();
            var withoutCalibration = new List<string>();
            var existUndetectedPeaks = new List<string>();

            // k grows with the number of chromatograms, up to 2.0 at five or more. With a single
            // chromatogram it is NaN, but it is then never used because isRangeActual is false.
            var partsCount = numbers.Length;
            var isRangeActual = partsCount > 1;
            var k = partsCount >= 5 ? 2.0 :
                partsCount == 4 ? 1.8 :
                partsCount == 3 ? 1.6 :
                partsCount == 2 ? 1.4 : double.NaN;
            // Each name group is described by its first peak (model). The extras and Conc2 of that
            // first peak decide every flag and limit for the whole row.
            foreach (var grpPk in provider31371.AllPeaks.GroupBy(p => p.Name)) {
                var model = grpPk.FirstOrDefault();
                if (null != model) {
                    var peaksControlledWithoutCalibration = CombineHelper.IsExtraExist(model.Extras, "Gost31371_7_2020_1ControlledWithoutCalibration");
                    if (peaksControlledWithoutCalibration) {
                        withoutCalibration.Add(grpPk.Key);
                    }
                    // Unidentified qualifying peaks with a positive concentration are listed,
                    // unless they are the main reference peak.
                    if (model.Identification == PeakIdentification.UnidentifiedQualifying &&
                        !CombineBase.IsRefSynonim(data, Id, model.Name, provider31371.MainPeakName) &&
                        model.Conc.Value > 0) {
                        existUndetectedPeaks.Add(grpPk.Key);
                    }

                    // concOutOfRange is true when the RangeInfo extra is empty. A non-empty value
                    // puts the name in out1, which also stops it from entering inRangeMethodA.
                    var concOutOfRange = string.IsNullOrEmpty(model.Extras.GetExtraValue("Gost31371_7_2020_1RangeInfo", ""));
                    if (!concOutOfRange) {
                        out1.Add(grpPk.Key);
                    }
                    if (model.Extras.GetExtraValue("Gost31371_7_2020_1InRangeMethodA", false) && !out1.Contains(grpPk.Key)) {
                        inRangeMethodA.Add(grpPk.Key);
                    }
                    var cels = new Cells(grpPk.Key);
                    // Walks only the chromatograms shown in the headers, so row cell counts
                    // follow numbers.
                    foreach (var channel in data.Package.AllChromatograms.Where(c => string.IsNullOrEmpty(c.Strings.Value9))) {
                        // The first peak of this name with a non-negative concentration gives the
                        // cell. If there is none, comp stays NaN, and the cell shows 0.
                        var peaks = provider31371.AllPeaks.Where(p => p.ChromId == ((IIdItem)channel).Id);
                        var peak = peaks.FirstOrDefault(p => p.Name == grpPk.Key && p.Conc.Value >= 0d);
                        var comp = peak != null ? peak.Conc.Value : double.NaN;
                        if (!IsConcInWorkingRange(data, comp, grpPk.Key, calibrationsMethodV)) {
                            outOfWorkingRangeCalibration.Add(grpPk.Key);
                        }
                        cels.AddCell(double.IsNaN(comp) ? 0 : comp, format);
                        // Sums every non-NaN concentration in this chromatogram, regardless of
                        // name. These sums feed the total row.
                        var messageComp = peaks.Where(p => !double.IsNaN(p.Conc.Value)).Sum(p => p.Conc.Value);

                        // Sums are collected only while the first name group is processed, which
                        // gives exactly one sum per chromatogram. They are the same for every
                        // group, so later groups skip this step.
                        if (!isMessageCalcAllConcWritten) {
                            messageCalcAllConc.Add(messageComp);
                        }
                    }
                    // Only peaks from counted chromatograms take part in the spread.
                    var inPeaks = grpPk.Where(p => data.Package.AllChromatograms.Any(ch => string.IsNullOrEmpty(ch.Strings.Value9) && ((IIdItem)ch).Id == p.ChromId)).ToList();
                    // If any counted chromatogram lacks this name, the minimum is forced to 0 and
                    // the spread equals the maximum. For example, values 1.20, 1.25 and 1.22 give
                    // conc 1.20 and delta 0.05, but with a fourth chromatogram missing the peak,
                    // delta is 1.25.
                    double conc = partsCount > inPeaks.Count ? 0 : inPeaks.Min(p => p.Conc.Value);
                    var delta = inPeaks.Select(p => p.Conc.Value).DefaultIfEmpty(0d).Max() - conc;

                    var isOutTable = CombineHelper.IsExtraExist(model.Extras, "Gost31371_7_2020_1OutOfTable1");
                    // A name listed as out of Table 1 never gets a non-methane limit, whatever its
                    // range extras say.
                    var concNotInRange = (concOutOfRange || (fillTable4_10Cell && !model.Extras.GetExtraValue("Gost31371_7_2020_1ConcOutOfRange", false))) && !isOutTable;
                    var c = double.NaN;
                    // The limit is computed only with two or more chromatograms and for calibrated
                    // components. Otherwise c stays NaN, and the verdict becomes unnormed.
                    if (isRangeActual && !peaksControlledWithoutCalibration) {
                        var isMethane = CombineBase.IsRefSynonim(data, Id, grpPk.Key, provider31371.MethaneName);
                        if (isMethane && !provider31371.IsMethaneByDifference) {
                            // Methane limit from its Conc2 uncertainty. Example: Delta 0.5 gives
                            // 1.55 × 0.5 − 0.18 = 0.595.
                            c = 1.55 * model.Conc2.Delta - 0.18;
                        }
                        if (!isMethane & concNotInRange) {
                            // Example: with three chromatograms, Conc2.Value 0.005 and Delta
                            // 0.002, k = 1.6 gives c = 0.0032. At Conc2.Value 0.5 the factor is
                            // 1.4 for any chromatogram count.
                            c = ((model.Conc2.Value <= 0.01) ? k : 1.4) * model.Conc2.Delta;
                        }
                    }
                    // A missing limit shows as "-". Otherwise the limit is printed raw when
                    // rounding is off, or to two significant digits.
                    var valueC = double.IsNaN(c) ? new Cell("-", "R") : (isNotRound ? new Cell(c, "R") : new Cell(c, "G2"));
                    // The spread and the limit are paired and rounded at two digits before they
                    // are compared.
                    var cheldComponentDelta = new DeltaValueRounded(delta, c, 2);

                    // No limit gives unnormed, with "*" when the name is out of Table 1. A limit
                    // that is zero within 1e-15 is accepted outright, so there is no comparison
                    // against zero. Otherwise the rounded spread must be less than or equal to the
                    // rounded limit.
                    var accept = double.IsNaN(c) ? isOutTable ? Welnovel.Analytic31.Combine.Properties.Resources.CommonUnnormed + "*" : Welnovel.Analytic31.Combine.Properties.Resources.CommonUnnormed : c.IsZero(1e-15)
                                                      ?
                                                          Welnovel.Analytic31.Combine.Properties.Resources.CommonAcceptable
                                                      :
                                                          CombineHelper.GetAcceptability(cheldComponentDelta.Value,
                                                                                         ConditionType.
                                                                                             FirstLessOrEqual,
                                                                                         cheldComponentDelta.Delta, "G2");

                    if (accept == Welnovel.Analytic31.Combine.Properties.Resources.CommonUnacceptable)
                    {
                        if (!provider31371.PeaksUnacceptable.Contains(grpPk.Key)) {
                            provider31371.PeaksUnacceptable.Add(grpPk.Key);
                        }
                        // Each name forms a single group, so one call adds a name here at most
                        // once, and the list is not deduplicated.
                        provider31371.UnacceptableCalcAllConcentrations.Add(grpPk.Key);
                    }
                    if (isOutTable) {
                        outOfTable1.Add(grpPk.Key);
                    }
                    var valueFactorFormat = accept == Welnovel.Analytic31.Combine.Properties.Resources.CommonUnacceptable ? CellStyle.Warning : CellStyle.Default;
                    cels.AddCell(new Cell(delta, valueFactorFormat, "G2"));
                    cels.AddCell(valueC);
                    cels.AddCell(new Cell(accept, "R"));
                    rss.Table.Add(cels);
                    // Set after the first group with a model has been processed, which ends the
                    // collection of per-chromatogram sums.
                    isMessageCalcAllConcWritten = true;
                }
            }
            // The total row appears only when there is one sum per header column. It is padded
            // with three empty cells under the delta, limit and verdict columns.
            if (messageCalcAllConc.Count == numbers.Length) {
                var total = new Cells();
                total.AddCell(Welnovel.Analytic31.Combine.Properties.Resources.CommonSum, CellStyle.Sum, "R");
                foreach (var onec in messageCalcAllConc) {
                    total.AddCell(onec, CellStyle.Sum, format);
                }
                total.AddCell("", "R");
                total.AddCell("", "R");
                total.AddCell("", "R");
                rss.Table.Add(total);
            }
            if (outOfTable1.Count > 0) {
                rss.Messages.AddCell(isRangeActual ? Welnovel.Analytic31.Combine.Properties.Resources.Gost31371E1NameOutOfTable1RangeNormNotCalc : Welnovel.Analytic31.Combine.Properties.Resources.Gost31371E1NameOutOfTable1, "R");
            }
            if (provider31371.IsMethaneByDifference && !string.IsNullOrEmpty(provider31371.MethaneName)) {
                rss.Messages.AddCell(string.Format(Welnovel.Analytic31.Combine.Properties.Resources.Gost31371E1MethaneByDifferenceRangeNormMsg, provider31371.MethaneName), "R");
            }
            if (withoutCalibration.Count() > 0) {
                rss.Messages.AddCellStringWithList(Welnovel.Analytic31.Combine.Properties.Resources.Gost31371WithoutCalibration, withoutCalibration, CellStyle.Default);
            }
            if (out1.Count > 0) {
                // With one chromatogram no limit exists, so the message only reports the Table 1
                // condition. With several, the wording depends on the fillTable4_10Cell setting.
                var mess = isRangeActual ?
                    fillTable4_10Cell ?
                        Welnovel.Analytic31.Combine.Properties.Resources.Gost31371E1UncontrolRangeNormCalcForce :
                        Welnovel.Analytic31.Combine.Properties.Resources.Gost31371E1UncontrolRangeNorm :
                    Welnovel.Analytic31.Combine.Properties.Resources.Gost31371E1Conc2OutOfTable1;
                rss.Messages.AddCellStringWithList(mess, out1, CellStyle.Default);
            }
            // The method-A note matters only when a limit is computed, so it is skipped for a
            // single chromatogram.
            if (inRangeMethodA.Count > 0 & isRangeActual) {
                rss.Messages.AddCellStringWithList(Welnovel.Analytic31.Combine.Properties.Resources.Gost31371E1InRangeMethodA, inRangeMethodA, CellStyle.Default);
            }
            if (outOfWorkingRangeCalibration.Count > 0) {
                rss.Messages.AddCellStringWithList(Welnovel.Analytic31.Combine.Properties.Resources.Gost31371E1MeasuredConcOutOfRange, outOfWorkingRangeCalibration, CellStyle.Default);
            }
            if (existUndetectedPeaks.Count > 0) {
                rss.Messages.AddCellStringWithList(Welnovel.Analytic31.Combine.Properties.Resources.Gost31371E1ExistUndetectedPeaks, existUndetectedPeaks, CellStyle.Default);
            }
            return rss;
        }

        /// <summary>
        /// Lays out file names down three columns. Items are padded to a multiple of three, and row
        /// i takes items i, i+count and i+2·count. For example, 7 names pad to 9 with count 3, so
        /// the first row shows names 0, 3 and 6.
        /// </summary>
        private static ReportSubSection ChromatogramList(IEnumerable<Chromatogram.Model.Chromatogram> chromatograms, string header, string subSectionId) {
            // Utils.UnPrefix runs before the file name is taken from the provider path.
            var items = chromatograms.Select(c => Path.GetFileName(Utils.UnPrefix(c.Provider))).ToList();
            if (items.Count < 1) {
                return null;
            }

            var rss = new ReportSubSection {
                Name = header,
                Id = subSectionId,
                Style = TableStyle.Default,
                Widths = new List<int> { 200, 200, 200 }
            };
            while (items.Count % 3 != 0) {
                items.Add("");
            }

            var table = new ReportTable();
            var count = items.Count / 3;
            for (int i = 0; i < count; i++) {
                var cells = new Cells();
                for (int k = 0; k < 3; k++) {
                    cells.AddCell(items[i + k * count] ?? "", "R");
                }
                table.Add(cells);
            }

            rss.Table = table;
            return rss;
        }

        /// <summary>
        /// Checks each distinct standard concentration of every calibrated component. The stated
        /// uncertainty must be within the norm that GetStandardAcceptabilityNorm returns. With
        /// conclusionOnly set, only the sample-name subsection is returned, with verdict lists
        /// added, and the detail table is built but dropped.
        /// </summary>
        private static IEnumerable<ReportSubSection> StandardSampleInfo(CombineData data,
                                                                        IEnumerable<Chromatogram.Model.Chromatogram> chromatograms, Gost31371DataProvider provider31371,
                                                                        bool conclusionOnly)
        {
            // Without calibrated peaks neither subsection is produced, and
            // _result.CalibrationMixture is left unchanged.
            if (provider31371.AllCalibratedPeaks.Count() < 1) {
                return null;
            }

            // Distinct, non-empty sample names, comma-joined. The string is both stored in the
            // shared result and shown in bold as the subsection's message.
            var sampleNames = string.Join(", ", chromatograms.Select(c => c.Sample.Name).Where(n => !string.IsNullOrEmpty(n)).Distinct());
            _result.CalibrationMixture = sampleNames;

            var standardSampleMessage = new Cells();
            standardSampleMessage.AddCell(sampleNames, CellStyle.Bold, "R");

            var rssss = new ReportSubSection {
              Id = "GradConc",  
              Name = Welnovel.Analytic31.Combine.Properties.Resources.Gost31371StandardSampleInfo,
              Messages = standardSampleMessage,
              IsNumerableMessages = false
            };

            var table4_7 = new ReportTable();

            var isError = false;
            var isWarn = false;
            var standards = new List<string>();
            var uncertaintyExceeds0_5 = new List<string>();
            var unacceptableNormWithDangerousRange = new List<string>();
            foreach (var grp in provider31371.AllCalibratedPeaks.GroupBy(p => p.Name)) {
                // When methane is taken by difference, the main peak's standard is skipped
                // entirely.
                if (provider31371.IsMethaneByDifference && CombineBase.IsRefSynonim(data, Id, grp.Key, provider31371.MainPeakName)) {
                    continue;
                }
                // Fake standards and non-positive values are dropped. Peaks that share a standard
                // concentration collapse into one row, and rows are sorted by ascending
                // concentration.
                foreach (var grpConc in grp.Where(p => !CombineHelper.IsExtraExist(p.Extras, "CommonFakeConcStandard"))
                    .Where(p => p.ConcStandard.Value > 0).GroupBy(p => p.ConcStandard.Value).OrderBy(g => g.Key)) {
                    var model = grpConc.FirstOrDefault();
                    if (null == model) continue;
                    double conc = model.ConcStandard.Value;
                    double uncService = model.ConcStandard.Delta;

                    bool IsMainPeak;
                    // ext is the norm for the uncertainty. NaN means there is no norm, which
                    // leaves the verdict as unnormed with "*". IsMainPeak marks names that are
                    // reported separately when they fail.
                    var ext = Gost31371_7_2020_1ex.GetStandardAcceptabilityNorm(data, model, out IsMainPeak);

                    var accept = Welnovel.Analytic31.Combine.Properties.Resources.CommonUnnormed + "*";
                    var valueFactorFormat = CellStyle.Default;
                    if (!double.IsNaN(ext)) {
                        // The raw uncertainty is compared with the rounded norm (zero digits of
                        // rounding context). The norm is first trimmed to 15 decimals.
                        var componentDelta = new DeltaValueRounded(uncService, Math.Round(ext, 15), 0);
                        accept =
                            CombineHelper.GetAcceptability(uncService, ConditionType.FirstLessOrEqual,
                                                           componentDelta.Delta, "G2");
                        if (accept == Welnovel.Analytic31.Combine.Properties.Resources.CommonAcceptable && !standards.Contains(grp.Key)) {
                            standards.Add(grp.Key);
                        }

                        if (accept == Welnovel.Analytic31.Combine.Properties.Resources.CommonUnacceptable) {
                            if (!provider31371.PeaksUnacceptable.Contains(grp.Key)) {
                                provider31371.PeaksUnacceptable.Add(grp.Key);
                                // The warning is raised only when this call is the first to flag
                                // the name. A name already marked unacceptable by
                                // CalcAllConcentrations does not set isWarn.
                                isWarn = true;
                            }
                            if (!provider31371.UnacceptableStandardSampleInfo.Contains(grp.Key)) {
                                provider31371.UnacceptableStandardSampleInfo.Add(grp.Key);
                            }
                            if (IsMainPeak && !unacceptableNormWithDangerousRange.Contains(grp.Key)) {
                                unacceptableNormWithDangerousRange.Add(grp.Key);
                            }
                            valueFactorFormat = CellStyle.Warning;
                        }
                    }
                    // Any verdict carrying "*", as the no-norm default does, lists the name as
                    // unnormed. It also adds the out-of-range error message to the detail table.
                    if (accept.Contains("*")) {
                        if (!uncertaintyExceeds0_5.Contains(grp.Key)) {
                            uncertaintyExceeds0_5.Add(grp.Key);
                        }
                        isError = true;
                    }
                    var strInfo = new Gost31371GSOValueRounded(conc, uncService);

                    table4_7.Add(new Cells {
                                   new Cell(grp.Key, "R"), 
                                   new Cell(conc, "R") {ValueString = strInfo.ConcString},
                                   new Cell(uncService, valueFactorFormat, "R") {ValueString = strInfo.UncertString}, 
                                   new Cell(accept, "R")
                               });
                }
            }

            // The conclusion reads the provider's UnacceptableStandardSampleInfo rather than a
            // local list. It therefore reports every name the provider holds, not only those found
            // in this call.
            if (conclusionOnly) {
                if (standards.Any()) {
                    rssss.Messages.AddCellStringWithList(Welnovel.Analytic31.Combine.Properties.Resources.Gost31371Acceptable, standards, CellStyle.Default);
                }
                if (provider31371.UnacceptableStandardSampleInfo.Any()) {
                    rssss.Messages.AddCellStringWithList(Welnovel.Analytic31.Combine.Properties.Resources.Gost31371Unacceptable, provider31371.UnacceptableStandardSampleInfo, CellStyle.Default);
                }
                if (uncertaintyExceeds0_5.Any()) {
                    rssss.Messages.AddCellStringWithList(Welnovel.Analytic31.Combine.Properties.Resources.Gost31371Unnormed, uncertaintyExceeds0_5, CellStyle.Default);
                }
                return new[] {rssss};
            }

            var rss = new ReportSubSection {
                Id = "GradConc",
                Style = TableStyle.G2Gradation,
                GroupForColumns = new List<int> {0},
                Table = table4_7,
                Widths = new List<int> { 0, 0, 0, 0 }
            };
            rss.AddKeyAndSimpleHeader("Component", Welnovel.Analytic31.Combine.Properties.Resources.CommonComponent);
            rss.AddKeyAndSimpleHeader("Conc", Welnovel.Analytic31.Combine.Properties.Resources.Gost31371Molar);
            rss.AddKeyAndSimpleHeader("Uncert", Welnovel.Analytic31.Combine.Properties.Resources.Gost31371UncertaintyMolExt);
            rss.AddKeyAndSimpleHeader("Acceptability", Welnovel.Analytic31.Combine.Properties.Resources.Gost31371AcceptabilityV);
            // The error message replaces the subsection's Messages with a fresh collection before
            // the dangerous-range list is appended.
            if (isError) {
                rss.Messages = new Cells(Welnovel.Analytic31.Combine.Properties.Resources.Gost31371E1ConcStandardOutOfRange);
            }
            if (unacceptableNormWithDangerousRange.Any()) {
                rss.Messages.AddCellStringWithList(Welnovel.Analytic31.Combine.Properties.Resources.Gost31371E1UnacceptableNormWithDangerousRange, unacceptableNormWithDangerousRange, CellStyle.Default);
            }
            // IsWarnExist is only ever set to true here and never cleared.
            if (isWarn) {
                provider31371.IsWarnExist = isWarn;
            }
            return new[] { rssss, rss };
        }
    }
}
