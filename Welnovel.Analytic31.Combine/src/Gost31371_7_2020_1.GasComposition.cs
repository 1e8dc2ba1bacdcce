/*
 * Builds the gas-composition table of the report and stores the final concentration and
 * uncertainty of each component on its peaks. When methane is measured, it first rescales the
 * other components so that they and methane add up to 100 %. When methane is derived by
 * difference, it sums the other components and assigns 100 minus that sum to the main component.
 * It then writes one row per component name, plus C6+ and C6 summary rows when that grouping
 * applies, and adds messages and errors to `rss`, `_result` and the provider. Peaks pass flags to
 * one another and to the helper calculations through their `Extras`. Provider lists such as
 * `PeaksUncertMethodAForce` and `PeaksLessRangeOfTable1` carry decisions from the concentration
 * stage to the row and message stages, so the stages must run in this order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.Combine.Base;
using Welnovel.Chromatogram.Model;
using Welnovel.ReportHelper;

namespace Welnovel.Analytic31.Combine.Calculations
{
    public partial class Gost31371_7_2020_1
    {
        private static ReportSubSection GasComposition(CombineData data, CombineSettings settings, Gost31371DataProvider provider31371, bool isMethodBAndC7Higher, List<Gost31371CalibrationMethodV> calibrationsMethodV)
        {
            // With no peaks there is nothing to report, and callers receive null instead of a
            // subsection.
            if (provider31371.AllPeaks.Count < 1)
            {
                return null;
            }

            // This returns a subsection that holds only an error message and no table.
            if (isMethodBAndC7Higher)
            {
                return new ReportSubSection() { Id = "IndComp", Name = Properties.Resources.Gost31371Composition, Messages = new Cells(Properties.Resources.Gost31371E1IncorrectCompositionMethodB) };
            }

            ReportSubSection rss = new ReportSubSection()
            {
                Id = "IndComp",
                Name = Properties.Resources.Gost31371Composition,
                Style = TableStyle.Simple,
                Messages = new Cells(),
                Table = new ReportTable(),
                Widths = new List<int> { 0, 0, 0, 55, 55, 0, 140 }
            };
            rss.AddKeyAndSimpleHeader("Component", Properties.Resources.CommonComponent);
            rss.AddKeyAndSimpleHeader("Conc", Properties.Resources.Gost31371Conc);
            rss.AddKeyAndSimpleHeader("Uncert", Properties.Resources.Gost31371UncertaintyMolExt);
            rss.AddKeyAndSimpleHeader("Method", Properties.Resources.Gost31371Method);

            //RefSynonymsSupport - Групировка пиков по синониму компонента назначенного по хроматограмме.
            var pws = provider31371.AllPeaks.GroupBy(p => p.Name);

            // `n` is the number of chromatograms in the package. It is passed to the uncertainty
            // helpers.
            bool isSumByGroups = DataPreparation.IsSumByGroups;
            int n = data.Package.AllChromatograms.Count();
            // These are names whose concentration was set to zero because the method-A range
            // applied while standard/sample compliance was unacceptable. Later they are excluded
            // from the unacceptable-compliance checks.
            List<string> peaksToZeroConcByBToAMethod = new List<string>();
            List<string> resultNotesList = new List<string>();
            bool isSumLess98 = false;
            // Measured-methane mode rescales every non-methane component by one factor, so that
            // the total with the unchanged methane becomes 100.
            if (!provider31371.IsMethaneByDifference)
            {
                // Methane's own concentration must be in `Conc2` before the sums below read it.
                Gost31371_7_2020_1ex.CalcMethaneByAnalysisIndividualConc(provider31371.AllPeaks);
                double sumAllConc = 0.0;
                double sumConcMethane = 0.0;

                foreach (var group in pws)
                {
                    // Only the first peak of each name group is counted, so several peaks with the
                    // same name add to the sums once.
                    var pwGroup = group.FirstOrDefault();
                    if (pwGroup == null) continue;

                    if (pwGroup.Identification == PeakIdentification.Methane)
                    {
                        sumConcMethane += pwGroup.Conc2.Value;
                    }
                    else
                    {
                        sumAllConc += pwGroup.Conc2.Value;
                    }
                }

                double totalConc = sumAllConc + sumConcMethane;
                // проверка полученных концентраций на корректность
                isSumLess98 = (totalConc <= 98.0 || totalConc >= 102.0);

                // Example: methane 90 and others summing to 9.5 give n1 = 10 / 9.5 ≈ 1.0526, so a
                // 2.0 % component becomes about 2.105 %. If the non-methane sum is zero, double
                // division yields an infinite or NaN factor.
                double n1 = (100 - sumConcMethane) / sumAllConc;
                foreach (var group in pws)
                {
                    var pwGroup = group.FirstOrDefault();
                    if (pwGroup != null && pwGroup.Identification != PeakIdentification.Methane)
                    {
                        double conc = pwGroup.Conc2.Value * n1;
                        double uncert = pwGroup.Conc2.Delta;
                        bool out1 = pwGroup.Extras.IsExtraExist("Gost31371_7_2020_1OutOfTable1");
                        bool uncertAnnexAForOutOfTable1 = false;
                        // A component outside table 1 gets its uncertainty from Annex A, computed
                        // on the rescaled concentration.
                        if (out1)
                        {
                            uncert = Gost31371_7_2020_1ex.CalcPeakUncertaintyByAppA(provider31371.AllPeaks,
                                provider31371.AnalysedPeakIndividualParameters.IndividualParametersInGroups,
                                isSumByGroups, group.Key, conc, n);

                            uncertAnnexAForOutOfTable1 = true;
                        }
                        else
                        {
                            // These extras are reset on the first peak before the helper runs, so
                            // values from an earlier pass cannot be read back below. The defaults
                            // stay when the helper does not set them.
                            pwGroup.Extras.AddOrSet("Gost31371_7_2020_1InRangeMethodA", false);
                            pwGroup.Extras.AddOrSet("Gost31371_7_2020_1RangeInfo", "");
                            pwGroup.Extras.AddOrSet("Gost31371_7_2020_1RangeInfoMin", false);
                            pwGroup.Extras.AddOrSet("Gost31371_7_2020_1RangeInfoMax", false);
                            pwGroup.Extras.AddOrSet("Gost31371_7_2020_1UkRef", double.NaN);
                            pwGroup.Extras.AddOrSet("Gost31371_7_2020_1UbRef", double.NaN);

                            pwGroup.Extras.AddOrSet("Gost31371_7_2020_1ConcOutOfRange" + 2, false);
                            pwGroup.Extras.AddOrSet("Gost31371_7_2020_1ConcOutOfRange", false);

                            uncert = Gost31371_7_2020_1ex.CalcUncertaintyDetectedPeakInTable1(data, provider31371, provider31371.AllPeaks, pwGroup, conc, isSumByGroups, n);

                            // The range flags and reference values left by the helper on the first
                            // peak are read back here.
                            bool inRangeMethodA = pwGroup.Extras.GetExtraValue("Gost31371_7_2020_1InRangeMethodA", false);
                            string rangeInfo = pwGroup.Extras.GetExtraValue("Gost31371_7_2020_1RangeInfo", "");
                            bool rangeInfoMin = pwGroup.Extras.GetExtraValue("Gost31371_7_2020_1RangeInfoMin", false);
                            bool rangeInfoMax = pwGroup.Extras.GetExtraValue("Gost31371_7_2020_1RangeInfoMax", false);
                            bool concOutOfRange2 = pwGroup.Extras.GetExtraValue("Gost31371_7_2020_1ConcOutOfRange" + 2, false);
                            bool concOutOfRange = pwGroup.Extras.GetExtraValue("Gost31371_7_2020_1ConcOutOfRange", false);
                            double ukRef = pwGroup.Extras.GetExtraValue("Gost31371_7_2020_1UkRef", double.NaN);
                            double ubRef = pwGroup.Extras.GetExtraValue("Gost31371_7_2020_1UbRef", double.NaN);
                            // The reference values are copied to the group only when both are
                            // numbers.
                            bool isUkUbRef = !double.IsNaN(ukRef) && !double.IsNaN(ubRef);
                            // The first peak's flags are copied to every peak of the group,
                            // because later checks look at either the first peak or any peak of
                            // the group.
                            foreach (PeakWrapper pw in group)
                            {
                                pw.Extras.AddOrSet("Gost31371_7_2020_1InRangeMethodA", inRangeMethodA);
                                pw.Extras.AddOrSet("Gost31371_7_2020_1RangeInfo", rangeInfo);
                                pw.Extras.AddOrSet("Gost31371_7_2020_1RangeInfoMin", rangeInfoMin);
                                pw.Extras.AddOrSet("Gost31371_7_2020_1RangeInfoMax", rangeInfoMax);

                                pw.Extras.AddOrSet("Gost31371_7_2020_1ConcOutOfRange" + 2, concOutOfRange2);
                                pw.Extras.AddOrSet("Gost31371_7_2020_1ConcOutOfRange", concOutOfRange);
                                if (isUkUbRef)
                                {
                                    pw.Extras.AddOrSet("Gost31371_7_2020_1UkRef", ukRef);
                                    pw.Extras.AddOrSet("Gost31371_7_2020_1UbRef", ubRef);
                                }
                            }
                            // For a component in the method-A range, unacceptable compliance puts
                            // the name in `resultNotesList`. Otherwise the name joins
                            // `PeaksUncertMethodAForce`, which later adds a "*" to its method and
                            // a note.
                            if (inRangeMethodA)
                            {
                                if (provider31371.UnacceptableStandardAndSampleCompliance.Contains(group.Key))
                                {
                                    resultNotesList.Add(group.Key);
                                }
                                else
                                {
                                    provider31371.PeaksUncertMethodAForce.Add(group.Key);
                                }
                            }
                        }

                        // Every peak with this name receives the rescaled concentration and the
                        // chosen uncertainty.
                        foreach (PeakWrapper pw in group)
                        {
                            pw.Conc2.Value = conc;
                            pw.Conc2.Delta = uncert;
                            if (uncertAnnexAForOutOfTable1)
                            {
                                pw.Extras.AddOrSet("Gost31371_7_2020_1UncertByAnnexAForOutOfTable1", true);
                            }
                        }
                    }
                }
            }

            double concMainWithout = 0.0;// концентрация всех основных комп без главного (метана)
            double uncertMainWithout = 0.0;// сумма погрешностей всех основных пиков кроме метана
            // сумма основной концентрации
            if (provider31371.IsMethaneByDifference)
            {
                foreach (var group in pws)
                {
                    // Peaks named as the main component or as one of its synonyms are left out of
                    // the sum; they receive the derived value below.
                    if (group.Any() && !CombineBase.IsRefSynonim(data, Id, group.Key, provider31371.MainPeakName))
                    {
                        var pwGroup = group.FirstOrDefault();
                        if (pwGroup != null)
                        {
                            double conc = pwGroup.Conc2.Value;
                            double uncert = pwGroup.Conc2.Delta;
                            // A methane-identified peak that is not the main component enters the
                            // sum unchanged.
                            if (pwGroup.Identification != PeakIdentification.Methane)
                            {
                                // The Annex A uncertainty is stored on the peaks, but `uncert` is
                                // then zeroed, so it does not enter the main component's combined
                                // uncertainty.
                                if (pwGroup.Extras.IsExtraExist("Gost31371_7_2020_1OutOfTable1"))
                                {
                                    uncert = Gost31371_7_2020_1ex.CalcPeakUncertaintyByAppA(provider31371.AllPeaks,
                                        provider31371.AnalysedPeakIndividualParameters.IndividualParametersInGroups,
                                        isSumByGroups, group.Key, conc, n);
                                    foreach (var pwOut1 in group)
                                    {
                                        pwOut1.Conc2.Delta = uncert;
                                        pwOut1.Extras.AddOrSet("Gost31371_7_2020_1UncertByAnnexAForOutOfTable1", true);
                                    }

                                    uncert = 0.0;
                                }
                                else
                                {
                                    bool pwConcDeltaSetZero = false;
                                    // A component below the table 1 range counts as zero and is
                                    // recorded. This later leads to the "set to zero" message and
                                    // shows its real value instead of range text.
                                    if (group.Any(p => p.Extras.GetExtraValue<bool>("Gost31371_7_2020_1RangeInfoMin", false)))
                                    {
                                        provider31371.PeaksLessRangeOfTable1.Add(group.Key);
                                        conc = 0.0;
                                        uncert = 0.0;
                                        pwConcDeltaSetZero = true;
                                    }

                                    // In the method-A range with unacceptable compliance, the
                                    // component is also zeroed, and it is recorded so that it does
                                    // not count as unacceptable later. With acceptable compliance
                                    // it only gets the forced method-A mark.
                                    if (group.Any(p => p.Extras.GetExtraValue<bool>("Gost31371_7_2020_1InRangeMethodA", false)))
                                    {
                                        if (provider31371.UnacceptableStandardAndSampleCompliance.Contains(group.Key))
                                        {
                                            peaksToZeroConcByBToAMethod.Add(group.Key);
                                            conc = 0.0;
                                            uncert = 0.0;
                                            pwConcDeltaSetZero = true;
                                        }
                                        else
                                        {
                                            provider31371.PeaksUncertMethodAForce.Add(group.Key);
                                        }
                                    }

                                    // Peaks are rewritten only when a zeroing case applied;
                                    // otherwise they keep their stored values.
                                    if (pwConcDeltaSetZero)
                                    {
                                        foreach (var pw in group)
                                        {
                                            pw.Conc2.Value = conc;
                                            pw.Conc2.Delta = uncert;
                                        }
                                    }
                                }
                            }

                            concMainWithout += conc;
                            // Squares are summed here; the square root is taken once after the
                            // loop.
                            uncertMainWithout += Math.Pow(uncert, 2);
                        }
                    }
                }
            }

            // основной пик
            double conc3 = 100.0 - concMainWithout;
            // Example: the other components sum to 5.2 with uncertainties 0.03 and 0.04, which
            // gives conc3 = 94.8 and uncert3 = √(0.0009 + 0.0016) = 0.05. In measured-methane mode
            // conc3 stays 100, but nothing below writes it to a peak.
            double uncert3 = Math.Sqrt(uncertMainWithout);

            // By difference, every peak that is a synonym of the main component gets the derived
            // value, not only the first.
            foreach (var pw in provider31371.AllPeaks.Where(p => provider31371.IsMethaneByDifference && CombineBase.IsRefSynonim(data, Id, p.Name, provider31371.MainPeakName)))
            {
                pw.Conc2.Value = conc3;
                pw.Conc2.Delta = uncert3;
            }

            // This text is appended to the method column of methane rows.
            string methMethodText = provider31371.IsMethaneByDifference
                ? Properties.Resources.CommonByDifferenсe
                : Properties.Resources.Gost31371ByGraduation;

            List<string> unacceptableStandardSampleInfo = new List<string>();
            List<string> unacceptableCalibrationFactorsAorB = new List<string>();
            List<string> unacceptableCalibrationFactorsV = new List<string>();

            // Keeps only the provider's unacceptable names that are present in this composition.
            // Each name appears once, because group keys are distinct.
            foreach (var pw in pws)
            {
                if (provider31371.UnacceptableStandardSampleInfo.Contains(pw.Key))
                {
                    unacceptableStandardSampleInfo.Add(pw.Key);
                }
                if (provider31371.UnacceptableCalibrationFactorsAorB.Contains(pw.Key))
                {
                    unacceptableCalibrationFactorsAorB.Add(pw.Key);
                }
                if (provider31371.UnacceptableCalibrationFactorsV.Contains(pw.Key))
                {
                    unacceptableCalibrationFactorsV.Add(pw.Key);
                }
            }

            List<string> listPeaksToCh4First = new List<string>();
            List<string> listPeaksWorkRange = new List<string>();
            List<string> listPeaksCalcCalcLevel = new List<string>();
            List<string> peaksCalcUncertByAppA = new List<string>();
            List<string> peaksWithoutCalibration = new List<string>();

            // This is true when the out-of-range uncertainty option is set to Annex A.
            bool isUncertOutOfRangeByAnnexA = Gost31371_7_2020_1ex.UncertOutOfRange == Gost31371UncertOutOfRange.AnnexA.ToString();
            // C6+ summary rows are produced only when the analysis method is not B and the peaks
            // require the C6 group.
            bool isMainPeakConc6HighLimit = settings.Calculations.GetValue<Gost31371Amend1AnalysisMethod>(_calcName, AnalysisMethod, Gost31371Amend1AnalysisMethod.MethodAOrV) != Gost31371Amend1AnalysisMethod.MethodB && IsNeedC6Group(settings, provider31371.AllPeaks);

            double c6details = 0.0;
            double c6deltaSquares = 0.0;
            double maxCh4 = 0.0;

            // The chromatogram is passed to `AddPeakToResult` for each row.
            Welnovel.Chromatogram.Model.Chromatogram chrom = data.Package.Chromatogram;

            #region каждый пик

            // Each name group yields one table row built from its first peak. By this point that
            // peak holds the final concentration and uncertainty.
            foreach (var group in pws)
            {
                var pw = group.FirstOrDefault();
                if (pw != null)
                {
                    if (pw.Extras.IsExtraExist("Gost31371_7_2020_1ControlledWithoutCalibration"))
                    {
                        peaksWithoutCalibration.Add(group.Key);
                    }

                    // Method V components are checked for calibration levels and for the working
                    // range of the method V calibrations.
                    if (pw.Extras.GetExtraValue("Gost31371_7_2020_1Method", Gost31371Method.A) == Gost31371Method.V)
                    {
                        if (provider31371.AllCalibratedPeaks.Any(p => p.Name == group.Key && p.Extras.IsExtraExist("Gost31371_7_2020_1CalibrationLevels")))
                        {
                            // Определено c хотя бы одним сочетанием СКЗ1,2
                            listPeaksCalcCalcLevel.Add(group.Key);
                        }

                        if (!IsConcInWorkingRange(data, pw.Conc2.Value, group.Key, calibrationsMethodV))
                        {
                            listPeaksWorkRange.Add(group.Key);
                        }
                    }

                    // `concUser` holds the displayed pair. Setting its delta to NaN with an empty
                    // string leaves the uncertainty cell blank.
                    DeltaValueRounded concUser = new DeltaValueRounded(pw.Conc2.Value, pw.Conc2.Delta);

                    // проверяем находится ли концентрация в таблице 1
                    bool isOutOfTable1 = pw.Extras.IsExtraExist("Gost31371_7_2020_1OutOfTable1");

                    string rangeInfo = pw.Extras.GetExtraValue("Gost31371_7_2020_1RangeInfo", "");
                    bool inRangeRangeInfo = !string.IsNullOrEmpty(rangeInfo);

                    // The uncertainty is blanked when range text applies and the component was not
                    // zeroed below range, or when it is outside table 1. These names feed the
                    // "uncertainty cannot be calculated" message.
                    if ((inRangeRangeInfo && !provider31371.PeaksLessRangeOfTable1.Contains(group.Key)) || isOutOfTable1)
                    {
                        listPeaksToCh4First.Add(group.Key);

                        // проставить прочерки
                        concUser.Delta = double.NaN;
                        concUser.DeltaSource = double.NaN;
                        concUser.DeltaString = "";
                    }

                    // With the Annex A option, this records in-range components whose uncertainty
                    // Annex A can supply, except those flagged with `AnalysesLess5`. The error
                    // decision at the end uses this list.
                    if (isUncertOutOfRangeByAnnexA && inRangeRangeInfo && !pw.Extras.IsExtraExist("Gost31371_7_2020_1AnalysesLess5") &&
                        !peaksCalcUncertByAppA.Contains(group.Key))
                    {
                        peaksCalcUncertByAppA.Add(group.Key);
                    }

                    bool unacceptable1 =        unacceptableStandardSampleInfo.Contains(group.Key) ||
                        unacceptableCalibrationFactorsAorB.Contains(group.Key) ||
                        unacceptableCalibrationFactorsV.Contains(group.Key) ||
                        provider31371.UnacceptableCalcAllConcentrations.Contains(group.Key);
                    // Unacceptable compliance counts here only for components that were not
                    // already zeroed by the method-A range rule.
                    bool unacceptable2 =        provider31371.UnacceptableStandardAndSampleCompliance.Contains(group.Key) &&
                                                !peaksToZeroConcByBToAMethod.Contains(group.Key);
                    if (unacceptable1 || unacceptable2)
                    {
                        // проставить прочерки
                        concUser.Delta = double.NaN;
                        concUser.DeltaSource = double.NaN;
                        concUser.DeltaString = "";
                    }

                    // C6+ adds up the concentrations of components with at least six carbon atoms.
                    // NaN uncertainties and Annex A uncertainties for components outside table 1
                    // add nothing to the sum of squares.
                    if (isMainPeakConc6HighLimit && pw.ChemFormula.AtomCount("C") >= 6 && !double.IsNaN(pw.Conc2.Value))
                    {
                        c6details += pw.Conc2.Value;
                        c6deltaSquares += double.IsNaN(pw.Conc2.Delta) ||
                                          pw.Extras.GetExtraValue("Gost31371_7_2020_1UncertByAnnexAForOutOfTable1", false)
                            ? 0.0
                            : Math.Pow(pw.Conc2.Delta, 2);
                    }

                    Cell cellC = null, cellD;
                    if (inRangeRangeInfo && !provider31371.PeaksLessRangeOfTable1.Contains(group.Key))
                    {
                        // The range text is shown instead of a number: the `&lt;` and `&gt;`
                        // entities become symbols and the decimal point becomes a comma. The raw
                        // text is kept in `ValueString`.
                        cellC = new Cell(rangeInfo.Replace("&lt;", "<").Replace("&gt;", ">").Replace('.', ','), CellStyle.Blue, "R") { ValueString = rangeInfo };
                        cellD = new Cell("", "R");
                    }
                    else
                    {
                        // With no uncertainty text, only the value is shown; with `IsNotRound` it
                        // is the unrounded source value.
                        if (string.IsNullOrEmpty(concUser.DeltaString))
                        {
                            cellC = ReportExt.IsNotRound
                                ? new Cell(concUser.ValueSource, "R")
                                : new Cell(concUser, true);
                            cellD = new Cell("", "R");
                        }
                        else
                        {
                            cellC = new Cell(concUser, true);
                            cellD = new Cell(concUser, false);
                        }
                    }

                    bool isRefMethane = CombineBase.IsRefSynonim(data, Id, group.Key, provider31371.MethaneName);
                    if (provider31371.IsMethaneByDifference && !isRefMethane)
                    {
                        // This tracks the largest displayed non-methane concentration, using
                        // rounded or raw values as the report does, for the check against the
                        // derived main concentration.
                        double ch4Sheet = concUser.ValueSource > 0.0 ? (ReportExt.IsNotRound ? concUser.ValueSource : concUser.Value) : 0.0;
                        if (ch4Sheet > maxCh4)
                        {
                            maxCh4 = ch4Sheet;
                        }
                    }
                    // Строка 4: Метод расчета концентраций компонент
                    var method = pw.Extras.IsExtraExist("Gost31371_7_2020_1Method") ?
                        pw.Extras.GetExtraValue<Gost31371Method>("Gost31371_7_2020_1Method", Gost31371Method.A)
                        : (provider31371.IsCalcMethodAuto ? Gost31371Method.Auto : Gost31371Method.A);

                    // The method letter is the first character of the localized method name. A
                    // missing resource gives null through `?.`.
                    string methodShort = Properties.Resources.ResourceManager
                        // ReSharper disable once AssignNullToNotNullAttribute
                        .GetString("Gost31371Method_" + method)
                        ?.Substring(0, 1);
                    // Methane rows also name how methane was obtained; if no letter was found,
                    // only that text is shown.
                    if (isRefMethane)
                    {
                        methodShort = string.IsNullOrEmpty(methodShort) ? methMethodText : methodShort + ", " + methMethodText;
                    }
                    else if (provider31371.PeaksUncertMethodAForce.Contains(group.Key))
                    {
                        methodShort += "*";
                    }

                    // Columns are name, concentration, uncertainty and method. Later code relies
                    // on this, using index 1 for concentration and index 2 for uncertainty.
                    rss.Table.Add(
                        new Cells
                        {
                            new Cell(group.Key, "R"),
                            cellC,
                            cellD,
                            new Cell(methodShort, "R")
                        });
                    // The stored `Conc2` values are passed on, not the blanked display values.
                    AddPeakToResult(provider31371, pw, chrom, pw.Conc2.Value, pw.Conc2.Delta);
                }
            }

            #endregion

            if (isMainPeakConc6HighLimit)
            {
                // C6+ is the sum found in the row loop, with root-sum-of-squares uncertainty. C6
                // comes from `CalcC6`, and both are stored on the provider.
                provider31371.ConcUncertC6AndHigher = new DeltaValueRounded(c6details, Math.Sqrt(c6deltaSquares));
                // суммарная концентрация компонентов
                provider31371.ConcUncertC6 = CalcC6(data, provider31371);

                // Значение концентрации и погрешности С6+ отправляем отдельной строкой
                string c6AndHigherConc = !ReportExt.IsNotRound ? provider31371.ConcUncertC6AndHigher.ValueString : provider31371.ConcUncertC6AndHigher.ValueSource.ToString();
                // With `IsNotRound` the raw values are converted with `ToString`; otherwise the
                // rounded strings are used.
                string c6AndHigherUncert = !ReportExt.IsNotRound ? provider31371.ConcUncertC6AndHigher.DeltaString : provider31371.ConcUncertC6AndHigher.DeltaSource.ToString();
                // The text is parsed back with `double.Parse` to give the cell a numeric value,
                // while `ValueString` keeps the text as shown.
                rss.Table.Add(new Cells(
                    new Cell(Properties.Resources.Gost31371С6AndHigher, CellStyle.BoldRight, "R"),
                    new Cell(double.Parse(c6AndHigherConc), CellStyle.BoldRight, "R") { ValueString = c6AndHigherConc },
                    new Cell(double.Parse(c6AndHigherUncert), CellStyle.BoldRight, "R") { ValueString = c6AndHigherUncert },
                    new Cell(Properties.Resources.ResourceManager.GetString("Gost31371Method_A")?.Substring(0, 1), CellStyle.BoldRight, "R")
                    ));
                string c6Conc = !ReportExt.IsNotRound ? provider31371.ConcUncertC6.ValueString : provider31371.ConcUncertC6.ValueSource.ToString();
                string c6Uncert = !ReportExt.IsNotRound ? provider31371.ConcUncertC6.DeltaString : provider31371.ConcUncertC6.DeltaSource.ToString();
                rss.Table.Add(new Cells(
                    new Cell(Properties.Resources.Gost31371С6, CellStyle.BoldRight, "R"),
                    new Cell(double.Parse(c6Conc), CellStyle.BoldRight, "R") { ValueString = c6Conc },
                    new Cell(double.Parse(c6Uncert), CellStyle.BoldRight, "R") { ValueString = c6Uncert },
                    new Cell(Properties.Resources.ResourceManager.GetString("Gost31371Method_B")?.Substring(0, 1), CellStyle.BoldRight, "R")
                    ));
            }
            // Components with forced method-A uncertainty get a table message and a result note
            // that lists each name once.
            if (provider31371.PeaksUncertMethodAForce.Count > 0)
            {
                rss.Messages.AddCell(Properties.Resources.Gost31371E1CalcUncertMethodAForce, "R");
                string msgMethodAForce = string.Format(Properties.Resources.Gost31371E1CalcUncertMethodAForceWithComps,
                    string.Join(", ", provider31371.PeaksUncertMethodAForce.Distinct()));
                _result.Notes.AddOrSet(MsgCalcMethodAForce, msgMethodAForce);
            }
            if (provider31371.PeaksLessRangeOfTable1.Count > 0)
            {
                rss.Messages.AddCell(Properties.Resources.Gost31371E1ConcOutOfRangeToZero, "R");
            }
            // если есть ошибки концентрации метана, то ставим такое примечание
            if (provider31371.IsMethaneByDifference && conc3 < maxCh4)
            {
                // A derived main concentration below the largest other component yields both a
                // message and a note.
                string msgMainConcentrationError = string.Format(Properties.Resources.Gost31371E1MainConcentrationError, provider31371.MainPeakName);
                rss.Messages.AddCell(msgMainConcentrationError, "R");
                _result.Notes.AddOrSet(MsgMainConcentrationError, msgMainConcentrationError);
            }

            bool unacceptable = unacceptableStandardSampleInfo.Count > 0 || unacceptableCalibrationFactorsAorB.Count > 0 ||
                                unacceptableCalibrationFactorsV.Count > 0 ||
                                provider31371.UnacceptableCalcAllConcentrations.Count > 0;
            // Any unacceptable list, an earlier warning, or unacceptable compliance on a component
            // that was not zeroed sets `IsWarnExist`. That in turn blanks uncertainties below.
            if (unacceptable || provider31371.IsWarnExist ||
                provider31371.UnacceptableStandardAndSampleCompliance.Any(name => !peaksToZeroConcByBToAMethod.Contains(name)))
            {
                // есть ошибки
                string mesStr = Properties.Resources.Gost31371E1PeaksUnacceptable;
                rss.Messages.AddCell(mesStr, "R");
                provider31371.IsWarnExist = true;
                _result.Errors.AddOrSet(MsgExistUnacceptable, mesStr);
            }

            // A raw total outside 98–102 marks the concentration cell of every row in the table as
            // an error, including the C6 rows.
            if (isSumLess98)
            {
                provider31371.IsWarnExist = true;
                string msgStr = Properties.Resources.Gost31371E1NormalizationIncorrect;
                rss.Messages.AddCell(msgStr, "R");
                foreach (var row in rss.Table)
                {
                    row[1].Style |= CellStyle.Error;
                }
                _result.Errors.AddOrSet(MsgIncorrectNormalization, msgStr);
            }

            bool listPeaksToCh4FirstAndIsMethaneByDifference = false;
            if (listPeaksToCh4First.Count > 0)
            {
                listPeaksToCh4FirstAndIsMethaneByDifference = true;
                string mesStr = string.Format(Properties.Resources.Gost31371E1UncertCalcImpossible,
                    string.Join(", ", listPeaksToCh4First.Distinct()));
                rss.Messages.AddCell(mesStr, "R");

                // The error is raised only when the Annex A option is off, or when some listed
                // component lacks an Annex A uncertainty.
                if (!isUncertOutOfRangeByAnnexA || listPeaksToCh4First.Count(p=>!peaksCalcUncertByAppA.Contains(p))>0)
                {
                    _result.Errors.AddOrSet(MsgUncertNotCalc, mesStr);
                }
            }

            if (peaksWithoutCalibration.Count() > 0)
            {
                rss.Messages.AddCellStringWithList(Properties.Resources.Gost31371WithoutCalibration, peaksWithoutCalibration);
            }

            // The main component's uncertainty is derived from the others, so it is blanked when
            // warnings exist or when any component's uncertainty was blanked.
            if ((provider31371.IsWarnExist || listPeaksToCh4FirstAndIsMethaneByDifference) && provider31371.IsMethaneByDifference)
            {
                string msgStr = string.Format(Properties.Resources.Gost31371E1CH4UncertCalcImpossible,
                    provider31371.MainPeakName);
                rss.Messages.AddCell(msgStr, "R");

                // Every row named as the main component or one of its synonyms loses its
                // uncertainty text.
                foreach (var cells in rss.Table.Where(r => CombineBase.IsRefSynonim(data, Id, (string)r[0].Value, provider31371.MainPeakName)))
                {
                    cells[2].Value ="";
                    cells[2].ValueString = "";
                }
                // This becomes an error only with warnings or an existing "uncertainty not
                // calculated" error. Otherwise it stays a message only.
                if (provider31371.IsWarnExist || _result.Errors.IsExtraExist(MsgUncertNotCalc))
                {
                    _result.Errors.AddOrSet(MsgMainPeakUncertNotCalc, msgStr);
                }
            }

            // With warnings in measured-methane mode, every row's uncertainty is blanked and the
            // method returns early, so the working-range and calibration-level messages below are
            // not added.
            if (provider31371.IsWarnExist && !provider31371.IsMethaneByDifference)
            {
                // есть ошибки и метан считается по таблице, тогда выводим такой расчет.
                foreach (var cells in rss.Table)
                {
                    Cell cell = cells[2];
                    cell.Value = double.NaN;
                    cell.ValueString = "";
                }

                return rss;
            }

            // Method V components whose concentration lies outside the calibrated working range
            // get a message and an error.
            if (listPeaksWorkRange.Count > 0)
            {
                // сд в рабочем диапазоне
                string msgStr = string.Format(Properties.Resources.Gost31371E1MeasuredConcOutOfRange,
                    string.Join(", ", listPeaksWorkRange.Distinct()));
                rss.Messages.AddCell(msgStr, "R");
                _result.Errors.AddOrSet(MsgMeasuredConcOutOfRange, msgStr);
            }

            // Method V components that have calibration levels recorded get the "fewer than two
            // calibration levels for sub-ranges" message and error.
            if (listPeaksCalcCalcLevel.Count > 0)
            {
                // хотя бы одно измеренное сочетание имеет только одно значение СКЗ1/СКЗ2
                string msgStr = string.Format(Properties.Resources.Gost31371E1CalibrationLevelsLess2ForSubRanges,
                    string.Join(", ", listPeaksCalcCalcLevel.Distinct()));
                rss.Messages.AddCell(msgStr, "R");
                _result.Errors.AddOrSet(MsgNotEnoughCalibrationLevels, msgStr);
            }

            return rss;
        }
    }
}
