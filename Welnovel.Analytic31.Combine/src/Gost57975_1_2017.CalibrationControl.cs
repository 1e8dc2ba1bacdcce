/*
 * Builds report sections for the calibration check. There is a table of calibration factors per
 * component, with each factor range judged against a normative limit. A second table lists
 * components that have no positive standard concentration, and a third part lists the input
 * chromatogram file names. CalibrationControl makes two passes over the peaks grouped by name. The
 * first pass computes each component's factor statistics and a per-peak norm and stores them in
 * each peak's Extras. The second pass reads those Extras back to build the table rows and decide
 * acceptability, so it only shows peaks the first pass tagged. Messages gathered along the way are
 * appended after the table, and the overall verdict comes last.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Welnovel.Analytic31.Combine.Base;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Chromatogram.Model;
using Welnovel.ReportHelper;
using Welnovel.Reference.Helpers;
using Welnovel.Analytic31.Combine.Properties;

namespace Welnovel.Analytic31.Combine.Calculations
{
    /// <summary>
    /// Выполнение расчетов по группам компонентов в смеси
    /// </summary>
    public partial class Gost57975_1_2017
    {
        /// <summary>
        /// Калибровка
        /// </summary>
        /// <param name="data"></param>
        /// <param name="settings"></param>
        /// <param name="calibrationChromatograms"></param>
        /// <param name="allCalibratedPeaks"></param>
        /// <returns></returns>
        private static ReportSubSection CalibrationControl(CombineData data, CombineSettings settings, List<Welnovel.Chromatogram.Model.Chromatogram> calibrationChromatograms, List<PeakWrapper> allCalibratedPeaks)
        {
            //Формат округления
            string prec1 = CombineBase.GetRoundFormat(settings.Calculations, _calcName).Replace("F", "E").Replace("G", "E");
            // With rounding switched off, "R" keeps full precision; otherwise two significant
            // digits are used. This format applies to the range and norm columns, while prec1
            // (exponential) formats the factor columns.
            string prec = ReportExt.IsNotRound ? "R" : "G2";
            ReportSubSection calibrationControl = new ReportSubSection
                {
                    Id = "GradCtrl",
                    Name = Resources.Gost57975CalibrationAcceptability,
                    Style = TableStyle.Gray,
                    SimpleHeaders = new List<string>(),
                    AdditionalHeaders = new List<string>(),
                    Table = new ReportTable(),
                    Widths = new List<int>()
                };

            calibrationControl.AdditionalHeaders.Add(Resources.CommonComponent);
            // The factor header spans one column per calibration chromatogram plus one for the
            // average. Range is repeated to span the value and normative columns, so this row
            // lines up with SimpleHeaders below.
            calibrationControl.AdditionalHeaders.AddRange(Enumerable.Repeat(Resources.Gost57975CalibrationFactor, calibrationChromatograms.Count + 1));
            calibrationControl.AdditionalHeaders.Add(Resources.Gost57975CalibrationFactorRange);
            calibrationControl.AdditionalHeaders.Add(Resources.Gost57975CalibrationFactorRange);
            calibrationControl.AdditionalHeaders.Add(Resources.CommonAcceptability);

            calibrationControl.SimpleHeaders.Add(Resources.CommonComponent);
            // Column order here must match the order in which each row's cells are added in the
            // second pass.
            calibrationControl.SimpleHeaders.AddRange(calibrationChromatograms.Select(c => string.Format("#{0}", c.Number)));
            calibrationControl.SimpleHeaders.Add("K " + Resources.CommonAverage);
            calibrationControl.SimpleHeaders.Add(Resources.CommonValue);
            calibrationControl.SimpleHeaders.Add(Resources.CommonNormative);
            calibrationControl.SimpleHeaders.Add(Resources.CommonAcceptability);

            //Расчет диапазона КГД, уопд, нормы
            //Цикл по уникальным компонентам
            foreach (IGrouping<string, PeakWrapper> group in allCalibratedPeaks.GroupBy(p => p.Name))
            {
                //Доступные для расчета нормы хар-ки микрпримесей в КГД
                IEnumerable<PeakWrapper> allPeaksWithConc = allCalibratedPeaks.Where(p => p.Name == group.Key && !double.IsNaN(p.ConcStandard.Value) && p.Area > 0);
                // Peaks with a NaN standard concentration or a non-positive area are excluded so
                // the division by Area below is defined. A component with no such peaks gets no
                // Extras and therefore no table row.
                if (allPeaksWithConc.Any())
                {
                    // The calibration factor is K = Volume × concentration / Area. For example, a
                    // volume of 1, a concentration of 0.5 and an area of 250 give 0.002.
                    double concMin = allPeaksWithConc.Min(p => p.Volume * p.ConcStandard.Value / p.Area);
                    double concMax = allPeaksWithConc.Max(p => p.Volume * p.ConcStandard.Value / p.Area);
                    double average = allPeaksWithConc.Average(p => p.Volume * p.ConcStandard.Value / p.Area);
                    // The range is a percentage of the average factor. For example, factors 0.0019
                    // and 0.0021 with an average of 0.002 give 100 × 0.0002 / 0.002 = 10.
                    double calFactorRange = 100 * (concMax - concMin) / average;
                    // The first peak chooses the uncertainty data for the whole component.
                    // Hydrocarbons with 6 to 10 carbon atoms use the "C6+" entries, and all others
                    // are matched by reference synonym of the peak name or group.
                    PeakWrapper peakFirst = allPeaksWithConc.FirstOrDefault();
                    //Для углеводоров C6+ - норма диапазона КГД и расширенной непределенности - одинакова
                    IEnumerable<UncertaintyData> ud = peakFirst.ChemFormula != null && peakFirst.ChemFormula.IsHydrocarbon && peakFirst.ChemFormula.AtomCount("C") >= 6 && peakFirst.ChemFormula.AtomCount("C") <= 10
                        ? Uncertainty.Where(u => u.Name == "C6+")
                        : //Компонент
                          Uncertainty.Where(u => CombineBase.IsRefSynonim(data, Id, u.Name, peakFirst.Name) || CombineBase.IsRefSynonim(data, Id, u.Name, peakFirst.Group));
                    foreach (PeakWrapper peak in allPeaksWithConc)
                    {
                        // The same range and average are stored on every peak of the component,
                        // including peaks whose concentration is near zero and so get no norm.
                        peak.Extras.AddOrSet(new Extra { Key = "Gost57975_1_2017CalibrationFactorRange", Value = calFactorRange });
                        peak.Extras.AddOrSet(new Extra { Key = "Gost57975_1_2017CalibrationFactorAverage", Value = average });
                        double conc = peak.ConcStandard.Value;
                        // Peaks with near-zero concentration get no norm Extra. In the second pass
                        // they read as 0 and are dropped by the positive filter.
                        if (Math.Abs(conc) >= 1E-9)
                        {
                            double calFactorRangeNorm = double.NaN;

                            // Each interval excludes its lower bound and includes its upper bound.
                            UncertaintyData uncertData = ud != null ? ud.FirstOrDefault(u => conc > u.Min && conc <= u.Max) : null;
                            //Если нашлась норма точности - приводится к нормам для диапазона
                            if (uncertData != null)
                            {
                                double uncert = uncertData.Uk*conc + uncertData.Ub;
                                // The norm is 75 × expanded uncertainty / concentration. For
                                // example, Uk 0.02, Ub 0.001 and conc 0.1 give an uncertainty of
                                // 0.003 and a norm of 75 × 0.003 / 0.1 = 2.25.
                                calFactorRangeNorm = 75d*uncert/conc;
                            }
                            
                            else if (ud.Any())
                            {
                                // This is reached when the concentration lies outside every
                                // interval. If it falls in a gap between intervals, neither branch
                                // below applies and the norm stays NaN.
                                double umin = ud.Min(u => u.Min);
                                double umax = ud.Max(u => u.Max);
                                if (conc <= umin)
                                {
                                    // At or below the lowest bound, a fixed norm of 37.5 is used.
                                    calFactorRangeNorm = 37.5;
                                }
                                if (conc > umax)
                                {
                                    //Норм определения для концентрации выше максимальной концентрации допускается принимать равной норме определения для максимальной концентрации, указанной в ГСО 
                                    if (Math.Abs(peak.ConcStandard.Delta) < 1E-9)
                                    {
                                        // A zero Delta yields a norm of 0, so a caution message is
                                        // added. That zero norm is later ignored by the positive
                                        // filter.
                                        CombineBase.Add2Messages(data.Extras, _calcName + NotSetUncert, Resources.Gost57975NotSetUncert, group.Key, "", NoteType.Caution.ToString());
                                    }
                                    double delta = peak.ConcStandard.Delta;
                                    // Delta is treated as the half-width of a uniform
                                    // distribution. For example, Delta 0.01 and conc 1 give 0.75 ×
                                    // 200 / √3 × 0.01 ≈ 0.866.
                                    calFactorRangeNorm = 0.75*200/Math.Sqrt(3)*(delta/conc);
                                }
                            }
                            else
                            {
                                // With no uncertainty entries at all, the norm stays NaN and the
                                // peak is flagged so its name appears in the final message.
                                peak.Extras.AddOrSet(new Extra { Key = "Gost57975_1_2017NotSetUncert", Value = true });
                            }
                            peak.Extras.AddOrSet(new Extra { Key = "Gost57975_1_2017CalibrationFactorRangeNorm", Value = calFactorRangeNorm });
                        }
                    }
                }
            }

            bool resultTotal = true;
            bool langeMoreThat1 = false;

            List<string> langeNot3 = new List<string>();
            //По каждому компоненту:
            foreach (IGrouping<string, PeakWrapper> group in allCalibratedPeaks.GroupBy(p => p.Name))
            {
                // Only peaks that received the range Extra in the first pass are taken.
                IEnumerable<PeakWrapper> mainPeaks = allCalibratedPeaks.Where(p => p.Name == group.Key).Where(p => CombineHelper.IsExtraExist(p.Extras, "Gost57975_1_2017CalibrationFactorRange"));
                //Для каждых необходимо расчитать диапазон калибровочного фактора
                if (mainPeaks.Count() >= 1)
                {
                    if (mainPeaks.Count() < 3)
                    {
                        // A component with fewer than three calibration analyses is named in a
                        // message, but its row is still produced.
                        langeNot3.Add(group.Key);
                    }
                    //Для прпиесей нельзя расчитать КГД
                    if (mainPeaks.Average(p => p.ConcStandard.Value).IsZero())
                    {
                        // If the standard concentrations average to zero, no factor range applies
                        // and the component gets no row.
                        continue;
                    }
                    //Диапазон калибровочного фактора усреднеый
                    double range = CombineHelper.AverageBySettings(mainPeaks, settings, p => p.Extras.GetExtraValue("Gost57975_1_2017CalibrationFactorRange", 0d));
                    // Acceptability compares values rounded to two significant digits, not the raw
                    // range.
                    double range2 = ReportExt.RoundedDouble(range, "G2");
                    //Норма смещения КГД
                    IEnumerable<double> norms = mainPeaks.Select(p => p.Extras.GetExtraValue("Gost57975_1_2017CalibrationFactorRangeNorm", 0d));
                    // The smallest positive norm over the component's peaks is used. NaN and zero
                    // norms fail the > 0 test, and if none remain the result is NaN.
                    double normCal = norms != null ? norms.Where(cf => cf > 0).DefaultIfEmpty(double.NaN).Min(cf => cf) : double.NaN;
                    double normCal2 = ReportExt.RoundedDouble(normCal, "G2");
                    // A NaN norm counts as acceptable. For example, a range of 10.4 rounds to 10
                    // and a norm of 10.46 also rounds to 10, so the result is acceptable.
                    string acceptable = range2 <= normCal2 ? Resources.CommonAcceptable : (double.IsNaN(normCal2) ? Resources.CommonAcceptable : Resources.CommonUnacceptable);

                    CellStyle cellStyleAccept = CellStyle.NoBorder;
                    if (acceptable == Resources.CommonUnacceptable)
                    {
                        // One unacceptable component makes the overall verdict unacceptable.
                        resultTotal = false;
                        cellStyleAccept = CellStyle.Red;
                    }
                    //Если для одного и компонента несколько КГПС - в примечание
                    if (mainPeaks.GroupBy(p => p.ConcStandard.Value).Count() > 1)
                    {
                        // When a component was calibrated at more than one standard concentration
                        // level, an asterisk refers to a footnote message added after the table.
                        acceptable += "*";
                        langeMoreThat1 = true;
                    }
                    //Сначала по хроматограммам
                    Cells cells = new Cells(new[] { group.Key });
                    foreach (var chromatogram in calibrationChromatograms)
                    {
                        string chromId = chromatogram.Id;
                        // Peaks are matched to chromatograms by Id. A missing peak leaves an empty
                        // cell so the columns stay aligned with the headers.
                        PeakWrapper peak = mainPeaks.FirstOrDefault(p => p.ChromId == chromId);
                        if (peak == null)
                        {
                            cells.AddCell("", "R");
                        }
                        else
                        {
                            double calFactor = peak.Volume * peak.ConcStandard.Value / peak.Area;
                            // A NaN factor is shown as an empty cell rather than as text.
                            cells.Add(double.IsNaN(calFactor) ? new Cell("", "R") : new Cell(calFactor, prec1));
                        }
                    }
                    //Потом усредненные значения
                    double averageTotal = CombineHelper.AverageBySettings(mainPeaks, settings, p => p.Extras.GetExtraValue("Gost57975_1_2017CalibrationFactorAverage", 0d));
                    // The remaining cells follow the header order: average factor, range, norm and
                    // acceptability.
                    cells.Add(double.IsNaN(averageTotal) ? new Cell("", "R") : new Cell(averageTotal, prec1));
                    cells.Add(double.IsNaN(range) ? new Cell("", "R") : new Cell(range, prec));
                    cells.Add(double.IsNaN(normCal) ? new Cell("", "R") : new Cell(normCal, prec));
                    cells.AddCell(acceptable, cellStyleAccept, "R");

                    calibrationControl.Table.Add(cells);
                }
            }

            if (langeMoreThat1)
            {
                // These messages follow the table rows, and the overall verdict is always added
                // last.
                calibrationControl.Messages.AddCell(Resources.Gost57975LevelsMoreThan1, "R");
            }
            if (langeNot3.Any())
            {
                calibrationControl.Messages.AddCellStringWithList(Resources.Gost57975AnalysisLess3, langeNot3, CellStyle.NoBorder);
            }
            // Components flagged as having no uncertainty data are listed once each.
            IEnumerable<string> noUncert = allCalibratedPeaks.Where(p => CombineHelper.IsExtraExist(p.Extras, "Gost57975_1_2017NotSetUncert")).Select(p => p.Name).Distinct();
            if (noUncert.Any())
            {
                calibrationControl.Messages.AddCellStringWithList(Resources.Gost57975NoUncertData, noUncert, CellStyle.NoBorder);
            }
            string resultStr = resultTotal ? Resources.Gost57975CalibrationAcceptable : Resources.Gost57975CalibrationUncceptable;
            calibrationControl.Messages.AddCell(resultStr, "R");
            return calibrationControl;
        }

        /// <summary>
        /// Неидентифицированные компоненты, для которых не рассчитыватись КГД
        /// </summary>
        /// <param name="data"></param>
        /// <param name="calibrationChromatograms"></param>
        /// <param name="allCalibratedPeaks"></param>
        /// <returns></returns>
        private static ReportSubSection NonCalibratedComponents(CombineData data, List<Welnovel.Chromatogram.Model.Chromatogram> calibrationChromatograms, List<PeakWrapper> allCalibratedPeaks)
        {
            // Returns null when there are no calibration chromatograms, so the section is omitted.
            if (!calibrationChromatograms.Any())
            {
                return null;
            }
            Welnovel.Chromatogram.Model.Chromatogram chr = calibrationChromatograms.FirstOrDefault();
            if (chr == null) return null;
            // If the first chromatogram has a Basic quantitation setting, methane is reported as
            // computed by difference instead of with a coefficient.
            bool isDiff = !string.IsNullOrEmpty(chr.ProcessQuantitation.Basic);

            ReportTable table = new ReportTable();

            foreach (IGrouping<string, PeakWrapper> group in allCalibratedPeaks.GroupBy(p => p.Name))
            {
                IEnumerable<PeakWrapper> lstPeaks = allCalibratedPeaks.Where(p => p.Name == group.Key);
                //Ни одной положительной концентрации => это неидентифицированный компонент
                if (!lstPeaks.Any(p => p.ConcStandard.Value > 0))
                {
                    string k;
                    PeakWrapper peak = lstPeaks.FirstOrDefault();
                    if (isDiff && CombineBase.IsRefSynonim(data, Id, "methane", group.Key))
                    {
                        k = Resources.CommonByDifferenсe;
                    }
                    else
                    {
                        // The coefficient is taken from the first peak's Function and shown with
                        // three decimals.
                        k = ReportExt.Round(peak != null ? CombineBase.GetCalibrationCoeff(peak.Function) : double.NaN, "F3");
                    }
                    string std = peak?.Standard ?? "";
                    table.Add(new Cells(new Cell(group.Key, "R"),
                               new Cell(k, CellStyle.UnderAwRedLBorder, "R"),
                               new Cell(std, "R")));
                }
            }
            // Returns null when no component qualifies, so no empty table is produced.
            if (table.Count < 1)
            {
                return null;
            }
            return new ReportSubSection
                       {
                           Id = "GradCtrlErr",
                           Name = Resources.Gost57975NonCalibratedComponents,
                           Style = TableStyle.Gray,
                           SimpleHeaders = new List<string> { Resources.CommonComponent, Resources.CommonRelativeFactor, Resources.CommonEstd },
                           Table = table
                       };
        }

        /// <summary>
        /// Входные хроматограммы
        /// </summary>
        /// <returns></returns>
        private static ReportSubSection InputChromatograms(CombineData data)
        {
            // A chromatogram Number of 0 means there is nothing to list, so the section is
            // omitted.
            if (data.Package.Chromatogram.Number == 0)
            {
                return null;
            }
            var inputChrs = new ReportSubSection { Id = "CalcChr", Name = Resources.Gost57975InputChromatograms, Messages = new Cells(), IsNumerableMessages = false };
            // Only the file name part of each chromatogram's unprefixed Provider is shown, one
            // unnumbered message line per chromatogram.
            IEnumerable<string> chrs = data.Package.AllChromatograms.Select(c => Path.GetFileName(c.Provider.UnPrefix()));
            foreach (string chr in chrs)
            {
                inputChrs.Messages.AddCell(chr, "R");
            }
            return inputChrs;
        }
    }
}
