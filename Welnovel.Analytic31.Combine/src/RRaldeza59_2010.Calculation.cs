/*
 * Turns per-peak gas concentrations into derived quantities: mass and volume fractions, a mixture
 * compressibility factor, the concentration of components whose formula has only C, H and digits,
 * per-component statistics with uncertainty, normalised concentrations and values rounded to
 * significant digits. IntermediateProcessingAndGetWrappers fills the class's static peak lists and
 * builds the R59PeakObject list that Normalization and CalculationRRaldeza59 then change in place.
 * PreProcessingOst writes the ConcMolar, ConcMass and ConcVolume fields and returns the
 * compressibility factor, which CalcOst reads. GetVolume, GetVolumeOST, GetDensity and
 * GetDensityOst give molar volumes and densities from the temperature text, and RoundMd,
 * GetNormCoeff and Round make up the rounding chain.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Welnovel.Analytic31.Combine.Base;
using Welnovel.Analytic31.Combine.Properties;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Chromatogram.Model;
using Welnovel.Reference.Dialog;
using OfficeOpenXml;
using OfficeOpenXml.Style;
using System.Windows;
using Welnovel.Analytic31.Calculation;
using Welnovel.Chromatogram.Checkup.Process;
using Welnovel.Chromatogram.Quantitation.Process;
using Welnovel.Reference;

using System.Data;
using Welnovel.Analytic31.Combine;
using Welnovel.Analytic31.Combine.Calculations;
using BaseObjects = Welnovel.Analytic31.Combine.Base;

namespace Welnovel.Analytic31.Combine.Calculations
{
    public partial class RRaldeza59_2010
    {
        /// <summary>
        /// Writes the name and the three mass-based results into ostObject: real gas (molar volume
        /// scaled by compressFactorRes), ideal gas (z = 1) and the tabulated molar volume from
        /// GetVolumeOST.
        /// </summary>
        public static void CalcOstMass(       
            string name,
            int countC,
            string temperature,
            double compressFactorRes,
            List<BaseObjects.PeakWrapper> peaks,
            ref OstObject ostObject)
        {
            double resOst = 0;
            double idealGas = 0;
            double idealOst = 0;
            
            // An empty peak list sets all three results to NaN, not zero.
            if (peaks.Count > 0)
            {
                var sumMass = 0.0;
                foreach (var peak in peaks)
                {
                    // Only peaks whose formula passes IsOstComponent and that have at least countC
                    // carbon atoms add to the summed mass fraction.
                    if (IsOstComponent(peak) && peak.AtomCount(Id, "C") >= countC)
                    {
                        // The second concentration set is used unless it is NaN, and then the
                        // first set is used; values are percents and become fractions here.
                        var conc = !double.IsNaN(peak.ConcMass2.Value) ? peak.ConcMass2.Value : peak.ConcMass.Value;
                        sumMass += conc / 100;
                    }
                }
                
                // The mixture molar mass is the harmonic mean over every peak, not only the
                // filtered ones: for mass fractions 0.6 at M = 16 and 0.4 at M = 30, 0.0375 +
                // 0.01333 = 0.05083, so M = 19.67.
                var molarMass = 0.0;
                foreach (var peak in peaks)
                {
                    var conc = (!double.IsNaN(peak.ConcMass2.Value) ? peak.ConcMass2.Value : peak.ConcMass.Value) / 100;
                    var peakMolarMass = peak.MolarMass(Id, 0);
                    var partMolarMass = conc / peakMolarMass;
                    molarMass += partMolarMass;
                }
                molarMass = 1 / molarMass;

                // At "20" with z = 1 the volume is 8.31451 × 293.15 × 1000 / 101325 ≈ 24.055, so M
                // / V is a density on the same scale as GetDensity.
                var volume = GetVolume(temperature, compressFactorRes);
                var molarGasConcentration = molarMass / volume;
                resOst = 1000.0 * molarGasConcentration * sumMass;
                
                volume = GetVolume(temperature);
                idealGas = 1000.0 * molarMass / volume * sumMass;
                
                // For any temperature other than "0" or "20" this volume is NaN, so only idealOst
                // becomes NaN.
                volume = GetVolumeOST(temperature);
                idealOst = 1000.0 * molarMass / volume * sumMass;
            }
            else
            {
                resOst = double.NaN;
                idealGas = double.NaN;
                idealOst = double.NaN;
            }
            
            ostObject.Name = name;
            ostObject.CIdealGasMass = idealGas;
            ostObject.CRealGasMass = resOst;
            ostObject.COstGasMass = idealOst;
        }

        /// <summary>
        /// Writes the name and the three molar-based results into ostObject by summing 1000 × mole
        /// fraction × density over the qualifying peaks.
        /// </summary>
        public static void CalcOstMolar(
            string name,
            int countC,
            string temperature,
            double compressFactorRes,
            List<BaseObjects.PeakWrapper> peaks,
            ref OstObject ostObject)
        {
            double resOst = 0;
            double idealGas = 0;
            double idealOst = 0;
            
            // A non-empty list in which no peak passes the filter leaves all three results at 0,
            // while an empty list gives NaN.
            if (peaks.Count > 0)
            {
                resOst = 0;
                idealGas = 0;
                idealOst = 0;

                foreach (var peak in peaks)
                {
                    if (IsOstComponent(peak) && peak.AtomCount(Id, "C") >= countC)
                    {
                        var molarMass = peak.MolarMass(Id, 0);
                        // Uses the second molar concentration unless it is NaN, divided by 100 to
                        // turn a percent into a fraction.
                        var conc = (!double.IsNaN(peak.ConcMolar2.Value) ? peak.ConcMolar2.Value : peak.ConcMolar.Value) /100;

                        // Ideal-gas density from molar mass: for methane, M = 16.043 at "20" gives
                        // 101325 × 16.043 / 2437399 ≈ 0.6669.
                        var density = GetDensity(temperature, molarMass);
                        idealGas += 1000.0 * conc * density;

                        // This density comes from the peak's extras and is NaN unless the
                        // temperature text is exactly "20".
                        density = GetDensityOst(temperature, peak);
                        idealOst += 1000.0 * conc * density;
                    }
                }
                // The real-gas value divides the ideal sum by the compressibility factor; a factor
                // of 0.9975 raises 100 to about 100.25.
                resOst = idealGas / compressFactorRes;
            }
            else
            {
                resOst = double.NaN;
                idealGas = double.NaN;
                idealOst = double.NaN;
            }
            
            ostObject.Name = name;            
            ostObject.CIdealGasMolar = idealGas;
            ostObject.CRealGasMolar = resOst;
            ostObject.COstGasMolar = idealOst;
        }

        /// <summary>
        /// Returns a new object whose six results start as NaN, so a skipped calculation shows as
        /// NaN and not zero.
        /// </summary>
        public static OstObject CalcOst(
            string name,
            int countC,
            string temperature,
            double compressFactorRes,
            List<BaseObjects.PeakWrapper> peaks)
        {
            var ostObject = new OstObject
            {
                Name = name,
                CIdealGasMolar = double.NaN,
                CRealGasMolar = double.NaN,
                COstGasMolar = double.NaN,
                CIdealGasMass = double.NaN,
                CRealGasMass = double.NaN,
                COstGasMass = double.NaN
            };
            // The molar and mass steps write separate fields and can run in either order; both
            // write the same name.
            CalcOstMolar(name, countC, temperature, compressFactorRes, peaks, ref ostObject);
            CalcOstMass(name, countC, temperature, compressFactorRes, peaks, ref ostObject);
            return ostObject;
        }

        /// <summary>
        /// Fills the molar, mass and volume percent fields of every individual peak, then returns
        /// only the peaks of the package's own chromatogram and sets compressFactorRes from them.
        /// </summary>
        public static List<BaseObjects.PeakWrapper> PreProcessingOst(
            CombineData data,
            CombineSettings settings,
            ref double compressFactorRes,
            ref string temperature,
            List<BaseObjects.PeakWrapper> _allIndividualPeaks)
        {
            // The temperature comes back as text, with "20" as the default, and later methods
            // compare it as text.
            temperature = CombineBase.GetValue(settings.Calculations, _calcName, "CommonMeasurementTemperature", "20");
            var sumConcAllMolar = 0.0;
            var sumConcAllReal = 0.0;

            var sumConcAllMolar2 = 0.0;
            var sumConcAllReal2 = 0.0;

            // The denominators cover all individual peaks, so the percents are relative to the
            // whole peak list and not to the returned subset.
            foreach (var item in _allIndividualPeaks)
            {
               var molarMasa = item.MolarMass(Id, 0);
               var compressFactor = item.CompressFactor(Id, temperature).Value;
               sumConcAllMolar += item.Conc.Value * molarMasa;
               sumConcAllReal += item.Conc.Value * compressFactor;

               sumConcAllMolar2 += item.Conc2.Value * molarMasa;
               sumConcAllReal2 += item.Conc2.Value * compressFactor;
            }
           
            foreach (var item in _allIndividualPeaks)
            {
                var molarMasa = item.MolarMass(Id, 0);
                var compressFactor = item.CompressFactor(Id, temperature).Value;

                item.ConcMolar = (DeltaValue)item.Conc.Value;
                // Mole percent to mass percent: x = 50 and 50 with M = 16 and 30 give a sum of
                // 2300, so 100 × 50 × 16 / 2300 = 34.78 and 65.22.
                item.ConcMass = (DeltaValue)100.0 * item.ConcMolar * (DeltaValue)molarMasa / (DeltaValue)sumConcAllMolar;
                item.ConcVolume = (DeltaValue)100.0 * item.ConcMolar * (DeltaValue)compressFactor / (DeltaValue)sumConcAllReal;

                item.ConcMolar2 = (DeltaValue)item.Conc2.Value;
                item.ConcMass2 = (DeltaValue)100.0 * item.ConcMolar2 * (DeltaValue)molarMasa / (DeltaValue)sumConcAllMolar2;
                item.ConcVolume2 = (DeltaValue)100.0 * item.ConcMolar2 * (DeltaValue)compressFactor / (DeltaValue)sumConcAllReal2;
            }

            // Only these peaks feed the compressibility sum, although every peak's percents were
            // updated above.
            var individualPeakAgregate = _allIndividualPeaks.Where(p => p.ChromId == data.Package.Chromatogram.Id).ToList();
            compressFactorRes = double.NaN;
            var c2H6H22H2SMarSum = 0.0;
            foreach (var peak in individualPeakAgregate)
            {
                var mar = peak.ConcMolar.Value;
                var final = peak.SumFactor(Id, temperature).Value;
                c2H6H22H2SMarSum += mar * final * 0.01;
            }
            // Z = 1 − (Σ x·b)², with x taken as a fraction through the 0.01 factor; a sum of 0.05
            // gives Z = 0.9975.
            compressFactorRes = 1 - Math.Pow(c2H6H22H2SMarSum, 2);
            return individualPeakAgregate;
        }

        /// <summary>
        /// Molar volume z·R·T/p at p = 101325 Pa, scaled by 1000; about 24.055 at "20" and 22.414
        /// at "0" for z = 1.
        /// </summary>
        public static double GetVolume(string temperature, double z = 1)
        {
            var t = (Convert.ToDouble(temperature) + 273.15);
            return (z * 8.31451 * t * 1000.0) / 101325;
        }
        
        /// <summary>
        /// Matches the text exactly, so "20.0" or " 20" gives NaN.
        /// </summary>
        public static double GetVolumeOST(string temperature)
        {
            if (temperature == "0")
            {
                return 22.41;
            }
            if (temperature == "20")
            {
                return 23.9;
            }
            return double.NaN;
        }

        /// <summary>
        /// Reads a stored density for the peak, only when the temperature text is "20"; in every
        /// other case the result is NaN.
        /// </summary>
        public static double GetDensityOst(string temperature, BaseObjects.PeakWrapper peak)
        {
            double density = double.NaN;
            if(temperature == "20")
            {
                // First throws InvalidOperationException when the peak has no extra with this key;
                // a null value leaves NaN, and any other value is parsed in the invariant culture.
                if (peak.Extras.First(e => e.Key == "RRaldeza59_2010IdealGasDensity").Value != null)
                {
                    density = double.Parse(peak.Extras.First(e => e.Key == "RRaldeza59_2010IdealGasDensity").Value.ToString(), System.Globalization.CultureInfo.InvariantCulture);
                }
            }
            return density;
        }

        /// <summary>
        /// Density p·M/(R·T), scaled by 1 / 1000; the inverse of GetVolume at z = 1, multiplied by
        /// M.
        /// </summary>
        public static double GetDensity(string temperature, double molarMass)
        {
            var t = Convert.ToDouble(temperature) + 273.15;
            return 101325 * molarMass / (8.31451 * t * 1000.0);
        }
        
        /// <summary>
        /// Returns true only when every character of the formula (or of the peak name if no formula
        /// is stored) is a digit, 'H' or 'C'; the test is case-sensitive.
        /// </summary>
        public static bool IsOstComponent(BaseObjects.PeakWrapper peak)
        {
            var formula = peak.Extras.GetExtraValue("RRaldeza59_2010Formula", string.Empty);
            if (string.IsNullOrEmpty(formula))
            {
                formula = peak.Name;
            }
            bool validateOstPs = false;
            // The flag is cleared at the start of each character and set only by a match, so the
            // first foreign character returns false: "C3H8" gives true, "H2S" and "CO2" give
            // false, and an empty text gives true.
            foreach (char c in formula)
            {
                if (validateOstPs)
                {
                    validateOstPs = false;
                }
                foreach (char c1 in "0123456789HC")
                {
                    if (c == c1)
                    {
                        validateOstPs = true;
                        break;
                    }
                }
                if (validateOstPs == false)
                {
                    return validateOstPs;
                }
            }
            return true;
        }

        /// <summary>
        /// For each peak object: picks the characteristic tables, averages the concentrations,
        /// finds the concentration range row k, and from that row sets the repeatability limit and
        /// the uncertainty.
        /// </summary>
        public static void CalculationRRaldeza59(List<R59PeakObject> peaksObjects1Calc, ReferencePackage reference)
        {
            foreach (var pO in peaksObjects1Calc)
            {
                // A table entry matches when the reference package treats its key as a synonym of
                // the object's Name1 or of the first peak's group; with no match the default
                // pair's Value is taken.
                var pMC = MetrologicalCharacteristicsConst
                    .FirstOrDefault(r =>
                    {
                        var firstPeak = pO.PeaksWrappers2.FirstOrDefault();
                        return firstPeak != null &&
                               (IsRefSynonim2(reference, pO.Name1, r.Key) ||
                                IsRefSynonim2(reference, firstPeak.Group, r.Key));
                    });
                // This list is appended to on each call, while the two fields below are replaced.
                pO.MetrologicalCharacteristics.Add(pMC.Value);

                var pMSC = MetrologicalSCharacteristicsConst
                    .FirstOrDefault(r =>
                    {
                        var firstPeak = pO.PeaksWrappers2.FirstOrDefault();
                        return firstPeak != null &&
                               (IsRefSynonim2(reference, pO.Name1, r.Key) ||
                                IsRefSynonim2(reference, firstPeak.Group, r.Key));
                    });
                pO.MetrologicalSCharacteristics = pMSC.Value;

                var pMCR = MolarConcSRangeConst
                    .FirstOrDefault(r =>
                    {
                        var firstPeak = pO.PeaksWrappers2.FirstOrDefault();
                        return firstPeak != null &&
                               (IsRefSynonim2(reference, pO.Name1, r.Key) ||
                                IsRefSynonim2(reference, firstPeak.Group, r.Key));
                    });
                pO.ConcRangesS = pMCR.Value;

                // Rk is the spread as a percent of the mean: 1.0 and 1.2 give a mean of 1.1 and Rk
                // = 0.2 / 1.1 × 100 = 18.18; Min and Max throw on an empty peak list.
                pO.Conc = pO.PeaksWrappers2.Sum(pw2 => pw2.Conc.Value) / pO.PeaksWrappers2.Count;
                pO.MolarConcRangeMin = pO.PeaksWrappers2.Min(pw2 => pw2.Conc.Value);
                pO.MolarConcRangeMax = pO.PeaksWrappers2.Max(pw2 => pw2.Conc.Value);
                pO.Rk = ((pO.MolarConcRangeMax - pO.MolarConcRangeMin) / pO.Conc) * 100;

                pO.ConcRangesSMin = double.NaN;
                pO.ConcRangesSMax = double.NaN;
                pO.ConcInRange = false;
                pO.ConcMoreThanRange = "";
                pO.ConcLessThanRange = "";

                var k = 0;
                var peak = pO.PeaksWrappers2.FirstOrDefault();
                var formula = "";
                if (peak != null)
                {
                    formula = peak.Extras.GetExtraValue("RRaldeza59_2010Formula", string.Empty);
                }
                
                // The second set of tables is used when IsSera is set, except that an "H2S"
                // formula always uses ConcRanges.
                var concRanges = pO.IsSera ? pO.ConcRangesS : pO.ConcRanges;
                if(formula == "H2S")
                {
                    concRanges = pO.ConcRanges; // именно так, без выбора чего-то другого
                }
                
                // Stops at the first range that holds Conc, or where Conc is at or below the lower
                // bound, or above the upper bound of the last range. The message texts are swapped
                // against their property names, so each property keeps the text it has always shown.
                // When no row triggers, k stays 0.
                for (var i = 0; i < concRanges.Count; i++)
                {
                    // Example with ranges [0.001, 0.01] and [0.01, 0.1] and Conc = 0.05: row 0 is
                    // above its upper bound and not last, so the loop goes on, and row 1 holds it,
                    // so k = 1; a NaN Conc stops at row 0.
                    if (!(pO.Conc > concRanges[i][0]))
                    {
                        pO.ConcMoreThanRange = Resources.RRaldeza59ConcLessThanRange + " " + concRanges[i][0];
                        k = i;
                        break;
                    }

                    if (!(pO.Conc <= concRanges[i][1]))
                    {
                        if (i < concRanges.Count - 1)
                        {
                            continue;
                        }
                        pO.ConcLessThanRange = Resources.RRaldeza59ConcMoreThanRange + " " + concRanges[i][1];
                        k = i;
                        break;
                    }

                    k = i;
                    break;
                }

                var metrologicalCharacteristics = pO.IsSera ? pO.MetrologicalSCharacteristics : pO.MetrologicalCharacteristics;
                // The repeatability limit depends on how many measurements were averaged; only two
                // or three give a value, and any other count gives NaN.
                switch (pO.PeaksWrappers2.Count)
                {
                    case 1:
                        {
                            pO.RkNorm = double.NaN;
                            break;
                        }
                    case 2:
                        {
                            if (metrologicalCharacteristics.All(m => m != null))
                            {
                                // k is clamped to the last characteristic row when the range table
                                // has more rows than the characteristics table.
                                if (k > metrologicalCharacteristics.Count - 1)
                                    k = metrologicalCharacteristics.Count - 1;
                                pO.RkNorm = metrologicalCharacteristics[k][3];
                            }
                            else
                            {
                                pO.RkNorm = double.NaN;
                            }

                            break;
                        }
                    case 3:
                        {
                            if (metrologicalCharacteristics.All(m => m != null))
                            {
                                if (k > metrologicalCharacteristics.Count - 1)
                                    k = metrologicalCharacteristics.Count - 1;
                                // With three measurements the limit is 3.3 times column 1 of row
                                // k.
                                pO.RkNorm = 3.3 * metrologicalCharacteristics[k][1]; //1.1*3 or 3.3*sr
                            }
                            else
                            {
                                pO.RkNorm = double.NaN;
                            }

                            break;
                        }
                    default:
                        {
                            pO.RkNorm = double.NaN;
                            break;
                        }
                }

                // Column 0 is a relative value in percent; with a single row that row is used for
                // any k. If k is past the last row, Uncertainty keeps its earlier value.
                if(metrologicalCharacteristics.All(m => m != null))
                {
                    if (metrologicalCharacteristics.Count == 1)
                    {
                        k = 0;
                    }
                    if (metrologicalCharacteristics.Count > k && metrologicalCharacteristics[k] != null)
                    {
                        // Conc = 2.0 with a row value of 5 gives 0.01 × 2.0 × 5 = 0.1.
                        pO.Uncertainty = 0.01 * pO.Conc * metrologicalCharacteristics[k][0];
                    }
                }
                else
                {
                    pO.Uncertainty = double.NaN;
                }
            }
        }

        /// <summary>
        /// Rescales a component that has IsSera unset and InHandBook set, so that the total of such
        /// components equals 100 − (es + eu): with e = 95, es = 2, eu = 1, a value of 19 becomes 19
        /// / 95 × 97 = 19.4.
        /// </summary>
        public static void Normalize(BaseObjects.PeakWrapper pw, bool isSera, bool inHandBook, double e, double es, double eu)
        {
            if (isSera || !inHandBook) return;
            pw.Conc.Value = (pw.Conc.Value / e) * (100.0 - (es + eu));
        }

        /// <summary>
        /// For each chromatogram, sorts peak concentrations into three totals by the object's
        /// flags, then rescales that chromatogram's peaks.
        /// </summary>
        public static void Normalization(CombineData data, List<R59PeakObject> peaksObjects1Calc)
        {
            foreach (var ch in data.Package.AllChromatograms)
            {
                var eu = 0.0;
                var es = 0.0;
                var e = 0.0;
                foreach (var pO in peaksObjects1Calc)
                {
                    foreach (var pw in pO.PeaksWrappers2)
                    {
                        // A peak belongs to a chromatogram when both its number and its analysis
                        // date match.
                        if (pw.ChromNumber == ch.Number & pw.ChromDate == ch.AnalyseDate)
                        {
                            if (pO.IsSera)
                            {
                                es += pw.Conc.Value;
                            }
                            else if (!pO.InHandBook)
                            {
                                eu += pw.Conc.Value;
                            }
                            else
                            {
                                e += pw.Conc.Value;
                            }
                        }
                    }
                }

                // The totals must be complete before any value changes, because Normalize
                // overwrites the same Conc values that make up e.
                foreach (var pO in peaksObjects1Calc)
                {
                    foreach (var pw in pO.PeaksWrappers2)
                    {
                        if (pw.ChromNumber == ch.Number & pw.ChromDate == ch.AnalyseDate)
                        {
                            Normalize(pw, pO.IsSera, pO.InHandBook, e, es, eu);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Округление с заданным количеством значащих цифр числа не превышающего 15 значащих математических цифр 
        /// </summary>
        /// <param name="d">Число для округления</param>
        /// <param name="i">Точноcть округления: {1..15}</param>
        /// <returns>округленное число</returns>
        public static double RoundMd(double d, int i)
        {
            // The digit count from the three-argument overload is dropped.
            int digits;
            return RoundMd(d, i, out digits);
        }

        /// <summary>
        /// Округление с заданным количеством значащих цифр числа не превышающего 15 значащих математических цифр 
        /// </summary>
        /// <param name="d">Число для округления</param>
        /// <param name="i">Точноcть округления: {1..15}</param>
        /// <param name="digits">разрядность округленного числа</param>
        /// <returns>округленное число</returns>
        public static double RoundMd(double d, int i, out int digits)
        {
            var abs = Math.Abs(d);
            digits = 0;
            // Off or nothing to round
            if (double.IsInfinity(abs) || double.IsNaN(d) || d == 0.0 || i <= 0)
                return d;

            var normCoeff = GetNormCoeff(d);
            // digits is the count of decimal places that keeps i significant digits: 4500.123 with
            // i = 3 has order 3, so digits = −1 and the result is 4500; 0.0456789 with i = 3 has
            // order −2, so digits = 4 and the result is 0.0457.
            digits = -normCoeff + i - 1;
            return Round(d, digits);
        }

        /// <summary>
        /// Порядок числа, например
        /// GetNormCoeff(4500.123) = 3
        /// GetNormCoeff(7.0) = 0
        /// GetNormCoeff(0.00003240) = -5
        /// </summary>
        /// <param name="value">число</param>
        /// <returns>порядок числа</returns>
        public static int GetNormCoeff(double value)
        {
            if (value == 0.0)
                return 0;
            // Truncating log10 moves toward zero, so for values below 1 one is subtracted:
            // log10(0.5) = −0.301 truncates to 0, and the result is −1.
            var pow10 = Math.Abs(value) < 1.0 ? -1 : 0;
            var norm = Math.Log10(Math.Abs(value));
            // An exact power of ten below 1 has an integral log10 and is returned as is: 0.01
            // gives −2 and not −3.
            if (pow10 < 0 && norm / (int)norm == 1)
                return (int)norm;
            return (int)Math.Truncate(norm) + pow10;
        }

        /// <summary>
        /// нормальное округление с заданным числом разрядов digit: {-15 .. +15}
        /// </summary>
        /// <param name="d">число для округления</param>
        /// <param name="digits"> количество разрядов округления</param>
        /// <returns>округленное число</returns>
        public static double Round(double d, int digits)
        {
            // Math.Round accepts only 0 to 15 decimal places, so larger counts are clamped and
            // negative counts take the scaled path below.
            if (digits > 15)
                return Math.Round(d, 15, MidpointRounding.AwayFromZero);
            if (digits >= 0)
                return Math.Round(d, digits, MidpointRounding.AwayFromZero);

            // Negative digits round to tens, hundreds and so on: Round(12345, −2) divides by 100,
            // rounds 123.45 to 123 and gives 12300; midpoints go away from zero, so 2.5 becomes 3.
            var fRound = Math.Pow(10, -digits);
            return Math.Round(d / fRound, 0, MidpointRounding.AwayFromZero) * fRound;
        }

        /// <summary>
        /// Builds the note texts for peak objects with a positive concentration, using the markers
        /// in their note numbers; NaN or non-positive concentrations add nothing.
        /// </summary>
        private static List<string> NotesGradControl(List<R59PeakObject> peakObjects)
        {
            List<string> notes = new List<string>();

            // Проверка грубое обнаружение пиков
            foreach (var pO in peakObjects)
            {
                if (pO.Conc > 0)
                {
                    foreach (var numberOfNote in pO.NotesNumbers)
                    {
                        // Contains matches substrings, so a marker such as "*10" also passes the
                        // "*1" test and adds both notes.
                        if (numberOfNote.Contains("*1"))
                        {
                            notes.Add(Resources.RRaldeza59GradControlNote1);
                        }
                        if (numberOfNote.Contains("*2"))
                        {
                            notes.Add(Resources.RRaldeza59GradControlNote2);
                        }
                        if (numberOfNote.Contains("*3"))
                        {
                            notes.Add(Resources.RRaldeza59GradControlNote3);
                        }
                        if (numberOfNote.Contains("*4"))
                        {
                            notes.Add(Resources.RRaldeza59GradControlNote4);
                        }
                        if (numberOfNote.Contains("*5"))
                        {
                            notes.Add(Resources.RRaldeza59GradControlNote5);
                        }
                        if (numberOfNote.Contains("*6"))
                        {
                            notes.Add(Resources.RRaldeza59GradControlNote6);
                        }
                        if (numberOfNote.Contains("*7"))
                        {
                            notes.Add(Resources.RRaldeza59GradControlNote7);
                        }
                        if (numberOfNote.Contains("*8"))
                        {
                            notes.Add(Resources.RRaldeza59GradControlNote8);
                        }

                        if (numberOfNote.Contains("*9"))
                        {
                            notes.Add(Resources.RRaldeza59GradControlNote9);
                        }
                        if (numberOfNote.Contains("*10"))
                        {
                            notes.Add(Resources.RRaldeza59GradControlNote10);
                        }
                        if (numberOfNote.Contains("*11"))
                        {
                            notes.Add(Resources.RRaldeza59GradControlNote11);
                        }
                        if (numberOfNote.Contains("*12"))
                        {
                            notes.Add(Resources.RRaldeza59GradControlNote12);
                        }
                    }

                    // Duplicates are removed after each object, so each note text appears once in
                    // the result.
                    notes = notes.Distinct().ToList();
                }
            }

            return notes;
        }

        /// <summary>
        /// Промежуточная обработка свойств пиков и Формирование основного объекта
        /// </summary>
        public static List<R59PeakObject> IntermediateProcessingAndGetWrappers(List<Chromatogram.Model.Chromatogram> oghChroms, CombineData data, CombineSettings settings, string[] refKeys, ref List<string> usedPeaksFullString, bool isCallibratedPeaks, ReferencePackage reference, ref bool acceptCallibration1, RRaldeza59Settings settingsGost, List<R59PeakObject> gradPeaks)
        {
            // Union drops chromatograms that appear in both sources, so each is visited once
            // below.
            var oghChromsRraldeZa = oghChroms.Union(data.Package.AllChromatograms.ToList());

            _usedPeaksFull = DataPreparation.GetAllPeaks(oghChromsRraldeZa, settings).ToList();
            foreach (var up in _usedPeaksFull)
            {
                foreach (var c in oghChromsRraldeZa)
                {
                    // The sample volume is written when both the number and the date match.
                    // A later matching chromatogram overwrites the value.
                    if (c.Number == up.ChromNumber & c.AnalyseDate == up.ChromDate)
                    {
                        var sample = c.Sample.Volume.Value;
                        // The "R" format writes the sample volume as round-trip text, so it can be
                        // parsed back to the same double.
                        up.Extras.AddOrSet(new Extra { Key = "RRaldeza59_2010Vol", Group = "V", Value = sample.ToString("R") });
                    }
                }
            }
            usedPeaksFullString.AddRange(_usedPeaksFull.Select(uPn => uPn.Name));
            // The caller's list is replaced by a new, distinct list through the ref parameter, not
            // changed in place.
            usedPeaksFullString = usedPeaksFullString.Distinct().ToList();

            // These static lists are overwritten on every call and are the lists the rest of the
            // class reads afterwards.
            _allIndividualPeaks = DataPreparation.GetAllPeaks(data, settings, ChromFilter.Individual);
            CombineHelper.GetReferenceData(data, settings.Calculations, Id, _calcName, refKeys, _allIndividualPeaks, true);
            _allCalibratedPeaks = DataPreparation.GetAllPeaks(oghChroms, settings);
            CombineHelper.GetReferenceData(data, settings.Calculations, Id, _calcName, refKeys, _allCalibratedPeaks, true);

            foreach (var channel in oghChromsRraldeZa)
            {
                foreach (var channel1 in channel.Channels)
                {
                    foreach (var p in _allIndividualPeaks)
                    {
                        // A peak gets its channel's sample count when date, number and detector
                        // name all match; the calibrated peaks below get the same treatment.
                        if (p.ChromDate == channel.AnalyseDate & p.ChromNumber == channel.Number & p.Detector == channel1.Name)
                        {
                            p.Extras.AddOrSet(new Extra() { Key = "RRaldeza59_2010Samples", Group = Samples, Value = channel1.Samples });
                        }
                    }
                }
            }


            foreach (var channel in oghChromsRraldeZa)
            {
                foreach (var channel1 in channel.Channels)
                {
                    foreach (var p in _allCalibratedPeaks)
                    {
                        if (p.ChromDate == channel.AnalyseDate & p.ChromNumber == channel.Number & p.Detector == channel1.Name)
                        {
                            p.Extras.AddOrSet(new Extra() { Key = "RRaldeza59_2010Samples", Group = Samples, Value = channel1.Samples });
                        }
                    }
                }
            }

            
            var peaksObjects1Calc = new List<R59PeakObject>();
            // Calibrated peaks come only from oghChroms; individual peaks come from the package
            // data, with the optional air correction applied first.
            if (isCallibratedPeaks)
            {
                bool accCrl;
                peaksObjects1Calc = CreatePeaksObject(usedPeaksFullString, _allCalibratedPeaks, data, reference, true, out accCrl);
                acceptCallibration1 = accCrl;
            }
            else
            {
                bool accCrl;
                if (settingsGost.AirCorrection == RRaldeza59AirCorrection.ColumnDivideO2N2)
                {
                    // The air correction replaces the individual peak list, and the concentrations
                    // of matching peaks are then recomputed.
                    _allIndividualPeaks = RraldezaAirCorrectionNew(data, _allIndividualPeaks, reference);
                    foreach (var item in gradPeaks)
                    {
                        foreach (var peak in _allIndividualPeaks)
                        {
                            if (item.Name1 == peak.Name && !Double.IsNaN(item.Kmid))
                            {
                                // Conc = Kmid × Area / Volume for each peak whose name equals a
                                // grad object's Name1 with a numeric Kmid; if several grad objects
                                // match, the last one wins.
                                peak.Conc.Value = (item.Kmid * peak.Area / peak.Volume);
                            }
                        }
                    }
                }
                peaksObjects1Calc = CreatePeaksObject(usedPeaksFullString, _allIndividualPeaks, data, reference, false, out accCrl);
                acceptCallibration1 = accCrl;
            }
            return peaksObjects1Calc;
        }
    }
}
