/*
 * Builds two report subsections for the molar-fraction calculation from peak lists gathered
 * elsewhere. The first is a per-chromatogram table of unnormalized concentrations with a spread
 * check. The second is a table of the final molar and mass composition with expanded
 * uncertainties. Both pick uncertainty bands from the class's Uncertainty list: the "C6+" entries
 * for C6 to C10 hydrocarbons, and name synonyms of the component otherwise. The unnormalized table
 * writes Conc2.Delta and out-of-table flags onto each peak. The composition table writes
 * ConcMolar2.Delta and ConcMass2.Delta in one pass and reads them back in a second pass to fill
 * its rows. Components lacking data are listed in messages under each table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.Analytic31.Combine.Base;
using Welnovel.Analytic31.Combine.Properties;
using Welnovel.Chromatogram.Model;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.ReportHelper;
using Welnovel.Reference.Helpers;

namespace Welnovel.Analytic31.Combine.Calculations
{
    /// <summary>
    /// Расчет хроматографического метода анализа газа природного ГОСТ 57975-2017 п 7.18. Метод расчета по молярной доле
    /// </summary>
    public partial class Gost57975_1_2017
    {
        /// <summary>
        /// Таблица 1. Состав без нормирования
        /// </summary>
        /// <param name="data">Данные</param>
        /// <param name="settings">Настройки</param>
        /// <param name="allPeaks">Алканы</param>
        /// <param name="allCalibratedPeaks">Пики в калибровках</param>
        /// <param name="allIndividualPeaks">Индивидуальные компоненты</param>
        /// <returns></returns>
        private static ReportSubSection UnnormedGasComposition(CombineData data, CombineSettings settings, List<PeakWrapper> allPeaks, 
            List<PeakWrapper> allCalibratedPeaks, List<PeakWrapper> allIndividualPeaks)
        {
            // Takes the numbers of the chromatograms whose Strings.Value9 is empty. Each such
            // number becomes one concentration column.
            var hasConcs = data.Package.AllChromatograms.Where(c => string.IsNullOrEmpty(c.Strings.Value9)).Select(c => c.Number).ToArray();
            // No table is produced when no chromatogram qualifies, or when the only one that
            // qualifies has Number 0.
            if (hasConcs.Length < 1 || (hasConcs.Length == 1 && hasConcs[0] == 0))
            {
                return null;
            }

            // Widths starts with four zero entries, and one more is added for each chromatogram
            // column.
            var result = new ReportSubSection
                {
                    Id = "InConc",
                    Name = Resources.Gost57975UnnormedGasComposition,
                    Style = TableStyle.NoHeaderVertical,
                    SimpleHeaders = new List<string> { Resources.CommonComponent },
                    Table = new ReportTable(),
                    Widths = new List<int> { 0, 0, 0, 0 },
                };
            // Headers run in this order: component, one "#n" column per qualifying chromatogram,
            // then range, normative range and acceptability.
            foreach (var chromatogram in hasConcs)
            {
                result.SimpleHeaders.Add(String.Format("#{0}", chromatogram));
                result.Widths.Add(0);
            }
            result.AddKeyAndSimpleHeader("RangeMol", Resources.Gost57975RangeMol);
            result.AddKeyAndSimpleHeader("RangeMolNorm", Resources.Gost57975RangeMolNorm);
            result.AddKeyAndSimpleHeader("Acceptability", Resources.CommonAcceptability);
            
            var totals = new double[hasConcs.Length];
            var uncertRange = new List<string>();
            var rangeOut = new List<string>();
            var noUncert = new List<string>();
            // Rounding format from the settings, applied to every concentration cell and to the
            // column totals.
            var massRound = CombineBase.GetRoundFormat(settings.Calculations, _calcName);
            // Rows are grouped by peak Name, so each distinct name gives at most one row.
            foreach (var group in allPeaks.GroupBy(p => p.Name))
            {
                var groupP = group;
                // Peaks match the group by name, and an empty key matches null or empty names. A
                // NaN Conc2 fails the >= 0 test, so such peaks drop out along with negative ones.
                var peaks = allPeaks.Where(p => (String.IsNullOrEmpty(groupP.Key) ? String.IsNullOrEmpty(p.Name) : p.Name == groupP.Key) && p.Conc2.Value >= 0);
                if (!peaks.Any())
                {
                    continue;
                }
                var peak = peaks.FirstOrDefault();
                if (peak == null)
                {
                    continue;
                }
                var row = new Cells(group.Key);
                var index = -1;
                var concs = new List<double>();
                // Uses the same filter as hasConcs, so index lines up with the header columns and
                // with totals.
                foreach (var chromatogram in data.Package.AllChromatograms.Where(c => string.IsNullOrEmpty(c.Strings.Value9)))
                {
                    index++;
                    var peakById = peaks.FirstOrDefault(p => p.ChromId == chromatogram.Id);
                    if (peakById == null)
                    {
                        // A chromatogram without this component gets a "-" cell and adds nothing
                        // to the total or to the spread.
                        row.AddCell("-", "R");
                        continue;
                    }
                    var absoluteConcentration = peakById.Conc.Value;
                    var isNAN = Double.IsNaN(absoluteConcentration);
                    // totals is indexed by the position among the chromatograms with an empty
                    // Value9, the same ones that make up hasConcs.
                    totals[index] += isNAN ? 0 : absoluteConcentration;
                    row.Add(isNAN ? new Cell("","R") : new Cell(absoluteConcentration, massRound));
                    if (!isNAN)
                    {
                        concs.Add(absoluteConcentration);
                    }
                }

                // A row is dropped entirely when every chromatogram gave either no peak or NaN.
                if (!concs.Any())
                {
                    continue;
                }
                var min = concs.Min();
                // deltamax is the spread max − min of the per-chromatogram results; for example,
                // 1.20, 1.25 and 1.22 give 0.05.
                var deltamax = Math.Abs(concs.Max() - min);
                var isAnyMore0 = concs.Any(c => !Double.IsNaN(c) && !c.IsZero());
                var concsMoreThan0 = true;
                // With five or more chromatograms, a series that CombineBase.IsMonotone rejects
                // disables the calibration-based limit below, and the row is then marked
                // acceptable.
                if (hasConcs.Count() >= 5 && !CombineBase.IsMonotone(concs))
                {
                    concsMoreThan0 = false;
                }
                // C6 to C10 hydrocarbons share the "C6+" bands. Any other component uses the bands
                // whose Name is a reference synonym of the group key.
                var range = peak.ChemFormula != null && peak.ChemFormula.IsHydrocarbon && peak.ChemFormula.AtomCount("C") >= 6 && peak.ChemFormula.AtomCount("C") <= 10 ? 
                    Uncertainty.Where(u => u.Name == "C6+") : Uncertainty.Where(u => CombineBase.IsRefSynonim(data, Id, u.Name, group.Key));
                var uncertainy = Double.NaN;
                if (concsMoreThan0)
                {
                    // Distinct names of individual components in this group that have a positive
                    // concentration.
                    var add = allIndividualPeaks.Where(p => p.Group == @group.Key && p.Conc.Value > 0).Select(p => p.Name).Distinct().ToList();
                    var stand = Double.NaN;
                    var isCalibratedComponentFound = false;
                    foreach (var individualName in add)
                    {
                        // Calibration levels of one individual component, grouped by the certified
                        // standard concentration. NaN and missing standards are excluded.
                        var levels = allCalibratedPeaks
                            .Where(p => p.Name == individualName && p.ConcStandard != null && !Double.IsNaN(p.ConcStandard.Value)).GroupBy(p => p.ConcStandard.Value);
                        if (!levels.Any())
                        {
                            continue;
                        }
                        // Reached only when a second individual component with levels turns up.
                        // The limit is then abandoned and the group is reported in uncertRange,
                        // provided it has a non-zero result.
                        if (isCalibratedComponentFound)
                        {
                            concsMoreThan0 = false;
                            stand = Double.NaN;
                            if (isAnyMore0)
                            {
                                uncertRange.Add(group.Key);
                            }
                            break;
                        }
                        // Picks the level closest to Conc2. With Conc2 = 0.5 and levels 0.1, 0.4
                        // and 1.0, the distances are 0.4, 0.1 and 0.5, so stand = 0.4.
                        var minDelta = levels.Min(l => Math.Abs(peak.Conc2.Value - l.Key));
                        var minGroup = levels.FirstOrDefault(l => Math.Abs(peak.Conc2.Value - l.Key) == minDelta);
                        if (minGroup != null)
                        {
                            stand = minGroup.Key;
                            isCalibratedComponentFound = true;
                        }
                    }
                    if (!range.Any())
                    {
                        if (isAnyMore0)
                        {
                            noUncert.Add(group.Key);
                        }
                    }
                    else if (concsMoreThan0)
                    {
                        // The band must satisfy Min < stand <= Max. For example, Uk = 0.02, Ub =
                        // 0.001 and stand = 0.4 give a limit of 0.009. A NaN stand matches no
                        // band.
                        var u = range.FirstOrDefault(r => stand > r.Min && stand <= r.Max);
                        if (u != null)
                        {
                            uncertainy = u.Uk * stand + u.Ub;
                        }
                        else if (isAnyMore0)
                        {
                            rangeOut.Add(group.Key);
                        }
                    }
                }
                var concUncertainty = Double.NaN;
                var concOutOfRange = false;
                var concOutOfRange3 = false;
                if (range.Any())
                {
                    // This uncertainty is computed from Conc2 itself, not from the calibration
                    // level. It is stored on the peaks for later use; the spread limit above is
                    // separate.
                    var uncertUk = range.FirstOrDefault(u => peak.Conc2.Value > u.Min && peak.Conc2.Value <= u.Max);
                    if (uncertUk != null)
                    {
                        concUncertainty = uncertUk.Uk * peak.Conc2.Value + uncertUk.Ub;
                    }
                    else
                    {
                        concOutOfRange = true;
                    }
                }
                else
                {
                    concOutOfRange3 = true;
                }
                foreach (var peakW in peaks)
                {
                    // Every matching peak gets the same Delta and flags. OutOfTable3 means the
                    // component has no bands; RangeOutOfTable3 means Conc2 lies outside every
                    // band.
                    peakW.Conc2.Delta = concUncertainty;
                    CombineHelper.AddOrSet(peakW.Extras, OutOfTable3, concOutOfRange3);
                    CombineHelper.AddOrSet(peakW.Extras, RangeOutOfTable3, concOutOfRange);
                }

                // A row passes when deltamax <= limit, compared with the "G2" format. When no
                // limit could be found it is shown as acceptable.
                var ac = Double.IsNaN(uncertainy) ? Resources.CommonAcceptable : CombineHelper.GetAcceptability(deltamax, ConditionType.FirstLessOrEqual, uncertainy, "G2");
                row.AddCell(new Cell(deltamax, "G2"));
                row.AddCell(Double.IsNaN(uncertainy) ? new Cell("-", "R") : new Cell(uncertainy, "G2"));
                row.AddCell(new Cell(ac, "R"));
                result.Table.Add(row);
            }
            // The sum row carries one total per chromatogram column. Its three trailing blank
            // cells fill the range, normative range and acceptability columns.
            var totalsRow = new Cells();
            totalsRow.AddCell(Resources.CommonSum, CellStyle.Total, "R");
            foreach (var total in totals)
            {
                totalsRow.AddCell(total, CellStyle.Total, massRound);
            }
            totalsRow.AddCell("", "R");
            totalsRow.AddCell("", "R");
            totalsRow.AddCell("", "R");
            result.Table.Add(totalsRow);

            // Each problem list becomes one message that names its components.
            if (uncertRange.Any())
            {
                result.Messages.AddCellStringWithList(Resources.Gost57975More1ComponentsWithGradLevels, uncertRange);
            }
            if (noUncert.Any())
            {
                result.Messages.AddCellStringWithList(Resources.Gost57975NoUncertData, noUncert);
            }
            if (rangeOut.Any())
            {
                result.Messages.AddCellStringWithList(Resources.Gost57975RangeOutOfNorm, rangeOut);
            }
            return result;
        }

        /// <summary>
        /// Groups peaks by Group and assigns each group an expanded molar uncertainty U(x) and a
        /// mass uncertainty U(w). When an internal standard is set, methane gets a combined
        /// uncertainty built from all the others. The function then writes one row per group plus a
        /// sum row.
        /// </summary>
        private static ReportSubSection GasComposition(CombineData data, CombineSettings settings, List<PeakWrapper> allPeaks, List<PeakWrapper> allIndividualPeaks,
            List<PeakWrapper> allCalibratedPeaks)
        {
            // Column titles are lower-cased resource words followed by "%", for example "x,
            // <molar>%" and "U(w), <mass>%".
            var molarStr = Resources.CommonMolar.ToLower() + "%";
            var massStr = Resources.CommonMass.ToLower() + "%";
            var x = "x, " + molarStr;
            var w = "w, " + massStr;
            var deltaX = "U(x), " + molarStr;
            var deltaW = "U(w), " + massStr;
            var result = new ReportSubSection
                {
                    Id = "IndComp",
                    Name = Resources.Gost57975GasComposition,
                    Style = TableStyle.NoHeaderVertical,
                    SimpleHeaders = new List<string> { Resources.CommonComponent, x, deltaX, w, deltaW },
                    Table = new ReportTable(),
                    Widths = new List<int>()
                };
            // The internal standard's component name is taken from the package chromatogram's
            // quantitation settings. An empty name turns off the special handling of methane.
            var internalName = data.Package.Chromatogram.ProcessQuantitation.Basic;
            var hasInternalStd = !String.IsNullOrEmpty(internalName);
            var uncertRange = new List<string>();
            var rangeOut = new List<string>();
            var noUncert = new List<string>();
            var lessThan2 = new List<string>();
            double methan = 0;
            // gaseous is a deferred GroupBy, so the second loop below enumerates allPeaks again.
            var gaseous = allPeaks.GroupBy(p => p.Group);
            foreach (var group in gaseous)
            {
                var groupP = group;
                var peaks = allPeaks.Where(p => (String.IsNullOrEmpty(groupP.Key) ? String.IsNullOrEmpty(p.Group) : p.Group == groupP.Key));
                if (!peaks.Any())
                {
                    continue;
                }
                var peak = peaks.FirstOrDefault();
                if (peak == null)
                {
                    continue;
                }

                // The names of individual components in the group with positive Conc are appended
                // to rangeOut.
                var individualPeaks = allIndividualPeaks.Where(p => (String.IsNullOrEmpty(groupP.Key) ? String.IsNullOrEmpty(p.Group) : p.Group == groupP.Key) && p.Conc.Value > 0);
                foreach (var individual in individualPeaks)
                {
                    rangeOut.Add(String.IsNullOrEmpty(individual.Name) ? "" : individual.Name);
                }
                var uncertaintyMolarData = Double.NaN;
                var uncertaintyMassData = Double.NaN;
                // A group counts as having a concentration only when ConcMolar2 is neither zero
                // nor NaN.
                var concsMoreThan0 = !peak.ConcMolar2.Value.IsZero() && !Double.IsNaN(peak.ConcMolar2.Value);
                var range = peak.ChemFormula != null && peak.ChemFormula.IsHydrocarbon && peak.ChemFormula.AtomCount("C") >= 6 && peak.ChemFormula.AtomCount("C") <= 10 ? 
                    Uncertainty.Where(u => u.Name == "C6+") : Uncertainty.Where(u => CombineBase.IsRefSynonim(data, Id, u.Name, @group.Key));
                // With no bands, a component that has a concentration is listed and its
                // uncertainties stay NaN. A zero or NaN component gets 0 instead, except that U(w)
                // stays NaN when the mass value is NaN.
                if (!range.Any())
                {
                    if (concsMoreThan0)
                    {
                        noUncert.Add(@group.Key);
                    }
                    else
                    {
                        uncertaintyMolarData = 0;
                        uncertaintyMassData = Double.IsNaN(peak.ConcMass2.Value) ? Double.NaN : 0;
                    }
                }
                else
                {
                    // The matching band satisfies Min < x <= Max. If x lies in no band and also
                    // meets neither the below-first nor the above-last test, both uncertainties
                    // stay NaN.
                    var u = range.FirstOrDefault(r => peak.ConcMolar2.Value > r.Min && peak.ConcMolar2.Value <= r.Max);
                    if (u == null)
                    {
                        if (concsMoreThan0)
                        {
                            uncertRange.Add(@group.Key);
                            var first = range.FirstOrDefault();
                            if (first != null && peak.ConcMolar2.Value <= first.Min)
                            {
                                // At or below the first entry's Min, half the result is taken as
                                // its uncertainty; for example, x = 0.004 gives U(x) = 0.002.
                                uncertaintyMolarData = peak.ConcMolar2.Value / 2.0;
                                uncertaintyMassData = peak.ConcMass2.Value / 2.0;
                            }
                            var last = range.LastOrDefault();
                            // Above the last entry's Max, the uncertainty is estimated from the
                            // scatter of the results plus the standard-mixture term.
                            if (last != null && peak.ConcMolar2.Value > last.Max)
                            {
                                var conc2 = peak.ConcMolar2.Value;

                                // count is simply the number of peaks in the group. The spread is
                                // measured from the single results around their mean conc2.
                                var count = peaks.Select(p => p.ConcMolar2.Value).Count();

                                if (count < 2)
                                {
                                    lessThan2.Add(@group.Key);
                                }
                                // Сумма квадратов отклонений отдельных результатов определений от среднего арифметического значения
                                var sumOfSquareDeviationsOfResultFromMean =
                                        peaks.Select(p => p.ConcMolar.Value).Sum(r => Math.Pow(r - conc2, 2));

                                // Оценка среднего квадратического отклонения результата измерений
                                double meanQSquareDeviation = (count > 1) ? sumOfSquareDeviationsOfResultFromMean / (count - 1) : 0.0;

                                // Поправка на среднее квадратическое отклонение аттестованного значения компонента в ГСО-ПГС
                                var dStandPGS = GetDivStandard(peak, allIndividualPeaks, allCalibratedPeaks);

                                // Погрешность аттестации ГСО-ПГС
                                var delta = 0.5 * dStandPGS;

                                // Обменная дисперсия за счет неопределенности приготовления ГСО-ПГС
                                var exchangeQDispersion = conc2 * delta;

                                // Оценка неопределенности значения характеристики состава смеси за счет случайных и обменной составляющих
                                var randomQ = Math.Sqrt(meanQSquareDeviation + Math.Pow(exchangeQDispersion, 2) / 3);

                                // Расширенная неопределенность результата измерений содержания компонента, кроме метана
                                uncertaintyMolarData = 2 * randomQ;
                                // Пересчет неопределенности из молярных долей в массовые
                                uncertaintyMassData = uncertaintyMolarData * peak.ConcMass2.Value / peak.ConcMolar2.Value;
                            }
                        }
                        else
                        {
                            uncertaintyMolarData = 0;
                            uncertaintyMassData = Double.IsNaN(peak.ConcMass2.Value) ? Double.NaN : 0;
                        }
                    }
                    else
                    {
                        // Linear band formula U(x) = Uk·x + Ub. U(w) scales it by w/x. For
                        // example, x = 2.0, w = 3.5, Uk = 0.01 and Ub = 0.02 give U(x) = 0.04 and
                        // U(w) = 0.07.
                        uncertaintyMolarData = u.Uk * peak.ConcMolar2.Value + u.Ub;
                        uncertaintyMassData = uncertaintyMolarData * peak.ConcMass2.Value / peak.ConcMolar2.Value;
                    }
                }
                // All peaks in the group share the group's uncertainties, which the second loop
                // reads back.
                foreach (var peakW in peaks)
                {
                    peakW.ConcMolar2.Delta = uncertaintyMolarData;
                    peakW.ConcMass2.Delta = uncertaintyMassData;
                }
                // Accumulates U(x)² over every group except the internal standard, methane's own
                // group included. A single NaN term makes the sum NaN.
                if (hasInternalStd && @group.Key != internalName)
                {
                    methan += Math.Pow(uncertaintyMolarData, 2);
                }
            }

            double totalConcMolar = 0;
            double totalConcMass = 0;
            var rount = CombineBase.GetRoundFormat(settings.Calculations, _calcName);
            // The second pass takes the first identified peak of each group. Groups with only
            // unidentified peaks get no row and are left out of the sums.
            foreach (var g in gaseous)
            {
                var gL = g;
                var peak = allPeaks.FirstOrDefault(p => !p.NotIdentified && (String.IsNullOrEmpty(p.Group) ? String.IsNullOrEmpty(gL.Key) : p.Group == gL.Key));
                if (peak == null)
                {
                    continue;
                }
                // Sums are taken over the values that are printed. One NaN value makes that total
                // NaN.
                totalConcMolar += peak.ConcMolar2.Value;
                totalConcMass += peak.ConcMass2.Value;
                var delta = peak.ConcMolar2.Delta;
                // With an internal standard, methane's uncertainty becomes the root of the
                // accumulated squares; for example, 0.03 and 0.04 give 0.05.
                if (hasInternalStd && CombineBase.IsRefSynonim(data, Id, peak.Name, "methane"))
                {
                    delta = Math.Sqrt(methan);
                }
                var molar = new DeltaValueRounded(peak.ConcMolar2.Value, delta, 0);
                // Without an uncertainty, the value is formatted with the settings' rounding
                // instead of whatever DeltaValueRounded produced.
                if (Double.IsNaN(molar.Delta))
                {
                    molar.ValueString = peak.ConcMolar2.Value.Round(rount);
                }
                var mass = peak.ConcMass2.Delta;
                var massRounded = new DeltaValueRounded(peak.ConcMass2.Value, mass, 0);
                if (Double.IsNaN(massRounded.Delta))
                {
                    massRounded.ValueString = peak.ConcMass2.Value.Round(rount);
                }
                // NaN values and NaN uncertainties appear as blank cells rather than numbers.
                result.Table.Add(new Cells(
                    new Cell(peak.Name, "R"), 
                        Double.IsNaN(molar.Value) ? new Cell("", "R") : new Cell(molar, true), 
                        Double.IsNaN(molar.Delta) ? new Cell("", "R") : new Cell(molar, false), 
                        Double.IsNaN(massRounded.Value) ? new Cell("", "R") : new Cell(massRounded, true), 
                        Double.IsNaN(massRounded.Delta) ? new Cell("", "R") : new Cell(massRounded, false)));
            }
            // The totals use a fixed "F3" format, independent of the rounding settings.
            result.Table.Add(new Cells(
                new Cell(Resources.CommonSum, CellStyle.Total, "R"),
                new Cell(totalConcMolar, CellStyle.Total, "F3"), new Cell("", "R"),
                new Cell(totalConcMass, CellStyle.Total, "F3"),
                new Cell("", "R")));

            if (noUncert.Any())
            {
                result.Messages.AddCellStringWithList(Resources.Gost57975NoUncertData, noUncert);
            }
            if (lessThan2.Any())
            {
                result.Messages.AddCellStringWithList(Resources.Gost57975PeaksLess2, lessThan2);
            }

            // A message about the summed concentration is read from the data's extras under a key
            // derived from the calculation name. It is shown only when non-empty.
            var extra = data.Extras.GetExtraValue(_calcName + SumConcOutOfRange, "");
            if (!String.IsNullOrEmpty(extra))
            {
                result.Messages.AddCell(extra, "R");
            }
            return result;
        }
    }
}
