/*
 * Static helpers for the Gost31371_7_2020 calculation that turn the peaks of a
 * Gost31371DataProvider into results. CalcC6 sums the areas of peaks with six or more carbons in
 * each chromatogram and averages the positive sums. It can then rerun the concentration correction
 * on copied peaks before it adds a linear uncertainty. GetR2AcceptabilityData fits a first-power
 * calibration line per component and checks R², per-level relative spread and accuracy. For
 * oxygen, nitrogen or carbon dioxide it may split the points at 0.025 and evaluate each part
 * again. The other methods check working ranges, look up table coefficients, filter peaks or copy
 * them into the result list, and write a semicolon-separated history record.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using Welnovel.Analytic31.Calculation;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.Combine.Base;
using Welnovel.Analytic31.Combine.Properties;
using Welnovel.Chromatogram.Checkup.Process;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Quantitation.Process;
using Welnovel.Panel.InstrumentInfo;
using Welnovel.Reference;
using Welnovel.Reference.Helpers;
using Welnovel.ReportHelper;
using Welnovel.UI.Chart;

namespace Welnovel.Analytic31.Combine.Calculations
{
    public partial class Gost31371_7_2020
    {
        private static DeltaValueRounded CalcC6(CombineData data, Gost31371DataProvider provider31371)
        {
            bool isQuantitation = !String.IsNullOrEmpty(data.Package.Chromatogram.ProcessQuantitation.Basic);
            // A non-empty quantitation basic skips the correction pass below and keeps the raw
            // averaged sum; GetMethaneByDifference returns this same value. The name test
            // lowercases peak names, so a match needs C6Plus to be written in lower case.
            PeakWrapper c6Basic = provider31371.AllCalibratedPeaks.FirstOrDefault(p => p.Name.ToLower() == C6Plus);
            if (c6Basic != null)
            {
                // The matched calibrated peak is renamed in place.
                c6Basic.Name = Gost31371_7_2020ex.C6PlusName;
            }
            // Calibration factor 2 of the C6+ peak turns area per volume into concentration. With
            // no C6+ peak the factor is 0, so every chromatogram sum is 0 and CalcC6SumAverage
            // returns NaN.
            double hexaneK = c6Basic != null ? c6Basic.Extras.GetExtraValue<double>("Gost31371_7_2020CalibrationFactor" + 2, 0) : 0;
            double sum = CalcC6SumAverage(provider31371.AllPeaks, hexaneK);
            if (!isQuantitation && !double.IsNaN(sum))
            {
                // Peaks are copied with fresh Conc and Conc2 objects, so setting and correcting
                // the copies leaves the provider's peaks unchanged.
                List<PeakWrapper> alliPeaksCopy = new List<PeakWrapper>();
                foreach (PeakWrapper peakWrapper in provider31371.AllPeaks)
                {
                    PeakWrapper peak = PeakWrapper.Clone(peakWrapper);
                    peak.Conc = new DeltaValue { Value = peakWrapper.Conc.Value, Delta = peakWrapper.Conc.Delta };
                    peak.Conc2 = new DeltaValue { Value = peakWrapper.Conc2.Value, Delta = peakWrapper.Conc2.Delta };
                    alliPeaksCopy.Add(peak);
                }
                // Every C6+ row gets the same averaged sum in both concentration channels before
                // the correction runs.
                foreach (PeakWrapper peakWrapper in alliPeaksCopy.Where(p => p.Name.ToLower() == C6Plus))
                {
                    peakWrapper.Conc.Value = sum;
                    peakWrapper.Conc2.Value = sum;
                }
                // The C6+ rows are kept after being set to the sum. The correction uses all
                // components, and the average is taken over the corrected C6+ rows; without a
                // C6+ row the sum stands uncorrected.
                Gost31371_7_2020ex.ConcCheckAndCorrection(data, _calcName, alliPeaksCopy, false);
                sum = alliPeaksCopy.Where(p => p.Name.ToLower() == C6Plus).Select(p => p.Conc.Value).DefaultIfEmpty(sum).Average();
            }
            double uncert = double.NaN;
            // The uncertainty is linear in the result: for Uk 0.02, Ub 0.001 and a sum of 0.5 it
            // is 0.011. It stays NaN if there is no calibrated C6+ peak, no positive sum or no
            // matching method B entry.
            if (c6Basic != null && !double.IsNaN(sum))
            {
                UncertaintyData func = Gost31371_7_2020ex.UncertaintyMethodB.FirstOrDefault(u => u.Name.ToLower() == C6Plus);
                uncert = func != null ? func.Uk * sum + func.Ub : double.NaN;
            }

            return new DeltaValueRounded(sum, uncert);
        }

        private static double CalcC6SumAverage(IEnumerable<PeakWrapper> allPeaks, double hexaneK)
        {
            // Each chromatogram gives one sum of Area * hexaneK / Volume over the peaks whose
            // formula has at least six carbon atoms.
            IEnumerable<IGrouping<string, PeakWrapper>> chromGroups = allPeaks.GroupBy(p => p.ChromId);
            List<double> sums = new List<double>();
            foreach (IGrouping<string, PeakWrapper> group in chromGroups)
            {
                double sum = allPeaks.Where(p => p.ChromId == group.Key)
                                     .Where(p => p.ChemFormula.AtomCount("C") >= 6)
                                     .Sum(p => p.Area * hexaneK / p.Volume);
                sums.Add(sum);
            }
            // Zero and negative sums are dropped before averaging, so sums of 0.12, 0.10 and 0
            // give 0.11. If no sum is positive the result is NaN, which CalcC6 treats as no value.
            IEnumerable<double> positiveSums = sums.Where(s => s > 0);
            if (!positiveSums.Any())
            {
                return double.NaN;
            }
            return positiveSums.Average();
        }

        /// <summary>
        /// Review Points 13.5.3.4 О-10, 13.5.3.4 О-11
        /// </summary>
        private static List<Gost31371R2AcceptabilityData> GetR2AcceptabilityData(CombineData data,
                                                                                 List<PeakWrapper>
                                                                                     allCheckLinearityPeaks,
                                                                                 IEnumerable<PeakWrapper> peaksByName,
                                                                                 bool isSecond,
                                                                                 bool isNeedB = false)
        {
            List<Gost31371R2AcceptabilityData> result = new List<Gost31371R2AcceptabilityData>();
            // Only peaks with a positive area take part; if there are none, the list comes back
            // empty.
            IEnumerable<PeakWrapper> modesByName = peaksByName.Where(p => p.Area > 0);
            if (modesByName.Count() < 1)
            {
                return result;
            }
            PeakWrapper mode = modesByName.FirstOrDefault();
            if (mode == null)
            {
                return result;
            }
            //Если по П.п. 13.6.2 Приложения ДА настоящего стандарта указана аппроксимирующая функция линейной зависимости, проводят проверку по П. 12.4.16.3.7 ГОСТ 31371.1 -2008 (ИСО 6974-1:2000) для четырех и более градуировочных смесей (градуировка прямых величин).
            //Если суммарное количество градуировочных смесей, нормируемые и (или) дополнительно определяемые компоненты которых определяют по одной градуировочной характеристике, менее четырех, или указана квадратичная фукция зависимости, либо четырех и более градуировочных смесей(градуировка обратных величин) - проводят проверку по П. 13.5.3.4.2.3(11) настоящего стандарта
            bool isPolynomial = CombineBase.IsRefSynonim(data, Id, "метан", mode.Name) || isSecond & isNeedB;
            //Calc R2
            List<CalPoint> pointList = modesByName.Select(p => new CalPoint(p.ConcStandard.Value * p.Volume, p.Area, p.ConcStandard)).ToList();
            // Each point is built from standard concentration times volume and the area. The
            // points are grouped into levels by concentration, and levelCount is taken before any
            // padding is added.
            IEnumerable<IGrouping<double, CalPoint>> levels = pointList.OrderBy(p => p.Concentration.Value).GroupBy(p => p.Concentration.Value);
            int levelCount = levels.Count();
            //If all standarts have same concentration - function can only be 1 power
            //But if function with B - leave this any way
            if (levelCount == 1 && !isPolynomial)
            {
                // With one level and no B term, one (0, 0) point is added for each measurement so
                // the fit has a second level. For three measurements at 0.5, the fit sees three
                // points at 0.5 and three at zero.
                pointList.AddRange(Enumerable.Repeat(new CalPoint(0, 0, new DeltaValue()), pointList.Count()));
            }
            // Only a first-power fit is made. The coefficients are read as intercept B at index 0
            // and slope b at index 1, falling back to 0 and NaN when they are missing.
            double[] coeffs = Polynomial.CalcCoeffs(pointList, PeakWeight.SqrtConc, 1, !isPolynomial, SignificanceCheck.None);
            double coeff_B = coeffs.Length > 0 ? coeffs[0] : 0;
            double coeff_b = coeffs.Length > 1 ? coeffs[1] : double.NaN;

            double determination = Polynomial.Determination(pointList, coeffs);
            // R² is rounded to three places before the 0.999 test, so 0.9986 passes and 0.9984
            // fails.
            bool acceptability = Math.Round(determination, 3) >= 0.999;
            string Acceptability = CombineHelper.GetAcceptability(acceptability);
            bool isO2N2Co2 = CombineBase.IsRefSynonim(data, Id, mode.Name, "кислород") ||
                             CombineBase.IsRefSynonim(data, Id, mode.Name, "азот") ||
                             CombineBase.IsRefSynonim(data, Id, mode.Name, "диоксид углерода");
            // On the first pass, an unacceptable R² for oxygen, nitrogen or carbon dioxide skips
            // the per-level table and goes straight to the split at 0.025 below.
            bool increaseMethaneNumberForAccuracyAcceptability = Acceptability == Resources.CommonUnacceptable & isO2N2Co2 && !isSecond;
            Gost31371R2AcceptabilityData gostData = new Gost31371R2AcceptabilityData
            {
                Name = mode.Name,
                IsFunctionWithB = isPolynomial,
                IsLevelsLess5 = !isSecond && levelCount < 5,
                IsLevelsNotEnoughForSeparate = isSecond && levelCount < 2,
            };
            if (!increaseMethaneNumberForAccuracyAcceptability)
            {
                gostData.R = determination;
                gostData.R2Acceptability = acceptability;
                gostData.TotalAcceptability = Acceptability;
                gostData.ValuesAndNormativ = new List<Gost31371R2AcceptabilityValuesAndNormativ>();
                // Because levels is a deferred query, this loop also sees the zero level added by
                // padding. A level with no matching measured peak is skipped by the null check on
                // first.
                foreach (IGrouping<double, CalPoint> level in levels)
                {
                    Gost31371R2AcceptabilityValuesAndNormativ valAndNormativ = new Gost31371R2AcceptabilityValuesAndNormativ();
                    PeakWrapper[] subMeasured = modesByName.Where(p => p.ConcStandard.Value.IsEqual(level.Key, 1E-15)).ToArray();
                    // A level with one to four measurements is flagged as having fewer than five.
                    if (subMeasured.Any() && subMeasured.Count() < 5)
                    {
                        valAndNormativ.isLess5 = true;
                    }
                    PeakWrapper first = subMeasured.FirstOrDefault();
                    if (first != null)
                    {
                        double volume1 = first.Volume;
                        valAndNormativ.ConcStandard = level.Key;
                        valAndNormativ.UncertStandard = first.ConcStandard.Delta;

                        // The measured concentration inverts the fitted line for each peak, (Area
                        // - B) / (Volume * b), and averages the results. It is NaN when the slope
                        // is zero.
                        double concMeasured = coeff_b.IsZero(1E-15) ? double.NaN : subMeasured.Average(p => ((p.Area - coeff_B) / (p.Volume * coeff_b)));
                        valAndNormativ.ConcMeasured = concMeasured;

                        // Areas are rescaled to the first peak's volume while the intercept is
                        // kept: for V1 = 1, V = 2, Area 100 and B 4 the value is 50 + 2 = 52. The
                        // spread is the sample standard deviation of these values as a percentage
                        // of their mean.
                        double averageSampleArea = subMeasured.Average(p => p.Area * volume1 / p.Volume + coeff_B * (1 - volume1 / p.Volume));
                        double sum = subMeasured.Sum(p => Math.Pow(p.Area * volume1 / p.Volume + coeff_B * (1 - volume1 / p.Volume) - averageSampleArea, 2));
                        double oskoValue = 100 * Math.Sqrt(sum / (subMeasured.Count() - 1)) / averageSampleArea;
                        valAndNormativ.OskoValue = oskoValue;

                        double peakUncertainty = Gost31371_7_2020ex.CalcPeakUncertainty(data, first, level.Key);
                        // The spread limit is 25 times the peak uncertainty divided by the level
                        // concentration. A peak marked as out of table 1 has no limit and passes
                        // as unnormed.
                        double oskoNormativ = CombineHelper.IsExtraExist(first.Extras, "Gost31371_7_2020OutOfTable1") ? double.NaN : 25 * peakUncertainty / level.Key;
                        valAndNormativ.OskoNormativ = oskoNormativ;
                        valAndNormativ.isUnnormed = double.IsNaN(oskoNormativ);
                        valAndNormativ.OskoAcceptability = valAndNormativ.isUnnormed || oskoValue <= oskoNormativ;

                        // Accuracy is the relative deviation in percent, so a standard of 0.5 and
                        // a measured 0.49 give 2. The limit is twice the sigma for that
                        // concentration, and a zero sigma means no limit and a pass.
                        valAndNormativ.AccuracyValue = Math.Abs(valAndNormativ.ConcStandard - valAndNormativ.ConcMeasured) / valAndNormativ.ConcStandard * 100;
                        double accuracySigma = Gost31371_7_2020ex.CalcSigma(valAndNormativ.ConcStandard);
                        valAndNormativ.AccuracyNormativ = accuracySigma.IsZero(1E-15) ? double.NaN : 2 * accuracySigma;
                        valAndNormativ.AccuracyAcceptability = double.IsNaN(valAndNormativ.AccuracyNormativ) || valAndNormativ.AccuracyValue <= valAndNormativ.AccuracyNormativ;
                        //Review Points 13.5.3.4 О-10 3.2
                        if (isO2N2Co2 && !isSecond && !valAndNormativ.AccuracyAcceptability)
                        {
                            // A failed accuracy check for these components stops the table for the
                            // remaining levels and triggers the split below. The rows built so far
                            // stay in gostData, but gostData is not returned.
                            increaseMethaneNumberForAccuracyAcceptability = true;
                            break;
                        }
                        // Any failed level makes the whole component unacceptable, and its row is
                        // still listed.
                        if (!valAndNormativ.AccuracyAcceptability || !valAndNormativ.OskoAcceptability)
                        {
                            gostData.TotalAcceptability = Resources.CommonUnacceptable;
                        }
                        gostData.ValuesAndNormativ.Add(valAndNormativ);
                    }
                }
            }
            //Review Points 13.5.3.4 О-10 2.2
            if (increaseMethaneNumberForAccuracyAcceptability)
            {
                //увеличивают количество определений точек, в которых фактическая массовая концентрация X1 с анализируемого компонента в градуировочной смеси с учетом ее погрешности не превышает 0,025, до выполнения этого условия
                IEnumerable<PeakWrapper> lowerPeaks = modesByName.Where(p => p.ConcStandard.Value > 0 && p.ConcStandard.Value <= 0.025);
                // Points at or below 0.025 are evaluated again as a separate second pass. A second
                // pass never splits again, so the recursion is only one level deep.
                if (lowerPeaks.Any())
                {
                    List<Gost31371R2AcceptabilityData> lower = GetR2AcceptabilityData(data, allCheckLinearityPeaks,
                                                                                      lowerPeaks, true);
                    // If the low part fails but has at least two levels, it is evaluated once more
                    // with isNeedB. This turns on IsFunctionWithB for the refit.
                    if (lower.Any() && lower[0].TotalAcceptability == Resources.CommonUnacceptable && !lower[0].IsLevelsNotEnoughForSeparate)
                    {
                        //дополнительно увеличивают на два количество определений точек, в которых фактическая массовая концентрация X1 с анализируемого компонента в градуировочной смеси с учетом ее погрешности превышает 0,025 (при необходимости аппроксимации функции с коэффициентом В), до выполнения этого условия.
                        lower = GetR2AcceptabilityData(data, allCheckLinearityPeaks, lowerPeaks, true, true);
                    }
                    // The result holds up to two rows, with the low part first. It is empty when
                    // no point has a positive standard concentration.
                    result.AddRange(lower);
                }
                IEnumerable<PeakWrapper> higherPeaks = modesByName.Where(p => p.ConcStandard.Value > 0.025).OrderBy(p => p.ConcStandard.Value);
                if (higherPeaks.Any())
                {
                    result.AddRange(GetR2AcceptabilityData(data, allCheckLinearityPeaks, higherPeaks, true));
                }
                //Mark all results with the less-than-five-levels flag
                foreach (Gost31371R2AcceptabilityData add in result)
                {
                    // A second pass always sets IsLevelsLess5 to false, so the first pass's flag
                    // is copied onto every split row.
                    add.IsLevelsLess5 = gostData.IsLevelsLess5;
                }
            }
            else
            {
                result.Add(gostData);
            }
            return result;
        }

        private static bool IsConcInWorkingRange(CombineData data, double value, string name,
                                                List<Gost31371CalibrationMethodV> calibrationsMethodV)
        {
            // A name is checked only if it matches a calibration method V entry and at least one
            // of those entries is for oxygen, nitrogen or carbon dioxide; any other name passes.
            Gost31371CalibrationMethodV[] calibrations =
                calibrationsMethodV.Where(c => CombineBase.IsRefSynonim(data, Id, c.Name, name)).ToArray();
            if (calibrations.Length < 1)
            {
                return true;
            }
            if (!calibrations.Any(c => c.IsO2N2Co2))
            {
                return true;
            }
            UncertaintyData[] ranges =
                Gost31371_7_2020ex.UncertaintyMethodV.Where(u => CombineBase.IsRefSynonim(data, Id, u.Name, name)).ToArray();
            if (ranges.Length < 1)
            {
                return true;
            }
            // A value outside every method V uncertainty range is not checked and passes. Inside a
            // range, it must lie within some calibration's Min..Max, bounds included. A value of 3
            // inside a range of 1..5 fails if the only calibration covers 0.5..2.
            if (!ranges.Any(u => u.Min <= value && value <= u.Max))
            {
                return true;
            }
            return calibrations.Any(c => c.Min <= value && value <= c.Max);
        }

        private static double IntervalCoeff(double conc, bool isMin)
        {
            // The first table row whose inclusive Min..Max contains conc supplies the minimum or
            // maximum calibration coefficient. With no such row the result is NaN.
            Gost31371AcceptableCalibrationConc conccoeff = Gost31371_7_2020ex.AcceptableCalibrationConc.FirstOrDefault(a => conc >= a.Min && conc <= a.Max);
            if (conccoeff == null)
            {
                return double.NaN;
            }
            return isMin ? conccoeff.MinCalibration : conccoeff.MaxCalibration;
        }

        private static string GetMethaneByDifference(CombineData data)
        {
            Welnovel.Chromatogram.Model.Chromatogram chromatogram = data.Package.Chromatogram;
            // Returns the quantitation basic string, or an empty string when the package has no
            // chromatogram.
            return chromatogram == null ? "" : chromatogram.ProcessQuantitation.Basic;
        }

        /// <summary>
        /// Review Points 2.3, 3.5, 12, 13.5.3.2, 14.3
        /// </summary>
        private static void Export2History(CombineData data, Gost31371DataProvider provider31371, string calcName)
        {
            int number = data.Package.Chromatogram.Number;
            // The columns are Date, Number and each distinct component name, in order of first
            // appearance.
            string[] compNames = provider31371.AllPeaks.Select(p => p.Name).Distinct().ToArray();
            List<string> header = new List<string> { "Date", "Number" };
            header.AddRange(compNames);
            List<string> values = new List<string>
                {
                    data.Package.Chromatogram.AnalyseDate.ToString("yyyy-MM-dd HH:mm:ss"),
                    number.ToString()
                };
            foreach (string peakWrapper in header.Skip(2))
            {
                // Each column takes Conc2 of the first peak with that exact name, so with several
                // chromatograms only the first one's value is written. The "R" format keeps the
                // double round-trippable.
                PeakWrapper peak = provider31371.AllPeaks.FirstOrDefault(p => p.Name == peakWrapper);
                double conc = peak == null ? 0 : peak.Conc2.Value;
                values.Add(conc.ToString("R"));
            }
            // The history record is two semicolon-joined lines, a header and one value row. Both
            // are passed to SaveHistory with the calculation name.
            string[] data2Save = new[] { string.Join(";", header), string.Join(";", values) };
            CombineHelper.SaveHistory(data, data2Save, calcName);
        }

        /// <summary>
        /// If C6+ in Compounds, HC will present
        /// </summary>
        private static bool IsCompositionWithC6Correсt(List<PeakWrapper> peaks)
        {
            bool hasC6plus = peaks.Any(p => p.Name.ToLower() == C6Plus);
            if (!hasC6plus)
            {
                return true;
            }
            // A C6+ peak alongside any other hydrocarbon with six or more carbons makes the
            // composition incorrect. Peaks without a formula count as not hydrocarbon.
            bool zeroC6 = peaks.Where(p => p.Name.ToLower() != C6Plus).Any(p => p.ChemFormula?.IsHydrocarbon == true && p.ChemFormula?.AtomCount("C") >= 6);
            return !(hasC6plus && zeroC6);
        }

        private static void ZeroConcentrationFilter(List<PeakWrapper> peaks)
        {
            // GroupBy reads the whole list before it yields the first group, so removing from
            // peaks inside the loop does not disturb the iteration. A name is removed when none of
            // its peaks has a positive Conc, so zero or NaN in every chromatogram drops it.
            foreach (IGrouping<string, PeakWrapper> group in peaks.GroupBy(p => p.Name))
            {
                if (!peaks.Where(p => p.Name == group.Key).Any(p => p.Conc.Value > 0))
                {
                    peaks.RemoveAll(p => p.Name == group.Key);
                }
            }
        }

        private static void AddPeakToResult(Gost31371DataProvider provider31371, PeakWrapper peak, Welnovel.Chromatogram.Model.Chromatogram chromatogram, double conc, double uncert)
        {
            // The clone is stamped with the given chromatogram's id, number and date and an
            // unknown purpose, so it is listed as a result of that chromatogram.
            PeakWrapper clone = PeakWrapper.Clone(peak);
            clone.ChromId = chromatogram.Id;
            clone.ChromNumber = chromatogram.Number;
            clone.ChromDate = chromatogram.AnalyseDate;
            clone.ChromPurpose = ChromatogramPurpose.Unknown;
            // Both concentration channels and both molar channels each get their own DeltaValue
            // holding conc and uncert. The mass and volume concentrations are set to NaN.
            clone.Conc = new DeltaValue { Value = conc, Delta = uncert };
            clone.Conc2 = new DeltaValue { Value = conc, Delta = uncert };
            clone.ConcMolar = new DeltaValue { Value = conc, Delta = uncert };
            clone.ConcMolar2 = new DeltaValue { Value = conc, Delta = uncert };
            clone.ConcMass = new DeltaValue { Value = double.NaN, Delta = double.NaN };
            clone.ConcMass2 = new DeltaValue { Value = double.NaN, Delta = double.NaN };
            clone.ConcVolume = new DeltaValue { Value = double.NaN, Delta = double.NaN };
            clone.ConcVolume2 = new DeltaValue { Value = double.NaN, Delta = double.NaN };
            provider31371.AllPeaksToResult.Add(clone);
        }
    }
}
