/*
 * Computes the physical properties of a gas from chromatogram peak concentrations and builds the
 * report section that shows them. GetReportSection drives the whole run: it loads reference data,
 * stores a compressibility value on each peak, prepares and normalizes the peaks, and reports the
 * input concentrations. It then calls CalcPhysicalParameters and, last, PhysicalParameters2Report.
 * Results pass between these steps through static fields, so the steps must run in that order.
 * They also assume a single calculation at a time, because _calcName and the result fields are
 * overwritten on each run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.Combine.Base;
using Welnovel.Analytic31.Combine.Properties;
using Welnovel.Chromatogram.Model;
using Welnovel.ReportHelper;

namespace Welnovel.Analytic31.Combine.Calculations
{
    /// <summary>
    /// Calculation module keyed by Id. Its settings and reference data are looked up under the
    /// calculation name that GetReportSection receives.
    /// </summary>
    public class Astm3588_98
    {
        public const string Id = "Astm3588_98";
        public const int Version = 1;

        /// <summary>
        /// Prefix-free extra key. Each peak's per-component factor is read under Id + this key, so
        /// "Astm3588_98SumFactor3588".
        /// </summary>
        private const string SumFactor3588 = "SumFactor3588";
        private const string IdealGrossHeatingValue = "IdealGrossHeatingValue";
        private const string IdealNetHeatingValue = "IdealNetHeatingValue";

        private const string Gost31369CalcMethodKey = "Gost31369CalcMethod";

        private const double MolarMassWater = 18.0153;
        private const double MolarMassAirDry = 28.9626;
        private const double MolarMassAirSat = 28.7715348263473;

        /// <summary>
        /// Compressibility of dry and water-saturated air, used as the reference gas in the real
        /// relative densities.
        /// </summary>
        private const double CompressFactorAirDry = 0.9996326;
        private const double CompressFactorAirSat = 0.999471022861061;

        /// <summary>
        /// Standard pressure in psia, also printed in the settings table with F3 rounding. It is
        /// used both as the pressure in the density terms and as the multiplier in the
        /// compressibility formula.
        /// </summary>
        private const double Ppsia = 14.696;

        /// <summary>
        /// Gas constant in psia·ft³/(lbmol·°R) and 60 °F expressed in Rankine (60 + 459.67), so R·T
        /// is about 5576.9.
        /// </summary>
        private const double R = 10.7316;
        private const double T = 519.67;

        private const double IdealGrossHeatingWater = 1059.8;

        /// <summary>
        /// Shared state between the calculation and report steps. _allResults holds one result per
        /// chromatogram and _avgResults the result for the current chromatogram using averaged
        /// concentrations. _isCalcAverage picks which of the two GetAverageValue reads.
        /// </summary>
        private static List<Astm3588Result> _allResults;
        private static Astm3588Result _avgResults;
        private static bool _isCalcAverage;
        private static string _calcName;

        public static CalculationSettings DefaultSettings()
        {
            // Settings object returned to the host. The report-section list must use the same
            // resource strings that PhysicalParameters2Report passes to IsShowReportItem, or the
            // rows would never be shown.
            return new CalculationSettings
            {
                Id = Id,
                Version = 3,
                IsActive = true,
                IsEnabled = true,
                Parameters = new System.Collections.ObjectModel.ObservableCollection<Parameter>
                {
                    new Parameter
                    {
                        Name   = "CommonReference",
                        IsLock = true,
                        Action = ActionId.ReferenceFilesSelect,
                        Value  = Resources.CommonEmbedded
                    },
                    new Parameter
                    {
                        Name   = "CommonInputDataFromCalc",
                        Value  = Resources.MenuChromatograms,
                        Action = ActionId.InputDataSelect
                    },
                    new Parameter
                    {
                        Name  = "CommonConcType", 
                        Value = ConcType.Molar
                    },
                    new Parameter
                    {
                        Name  = "CommonConcUnit", 
                        Value = ConcUnit.Percent
                    },
                    new Parameter
                    {
                        Name   = "CommonRounding",
                        Value  = "F5",
                        Action = ActionId.RoundingSelect,
                        IsLock = true
                    },
                    new Parameter
                    {
                        Name  = Gost31369CalcMethodKey, 
                        Value = Gost31369CalcMethod.Average
                    },
                    new Parameter
                    {
                        Name  = "CommonMaxConcCorrectionTo100",
                        Value = true
                    },
                    new Parameter
                    {
                        Name   = "CommonReportSections",
                        Value  = Resources.CommonReportShowAll,
                        Values = new List<string>
                        {
                            Resources.Astm3588InputData, 
                            Resources.Astm3588MolarMass,
                            Resources.Astm3588CombustionHigh,
                            Resources.Astm3588CombustionLow,
                            Resources.Astm3588CompressFactor,
                            Resources.Astm3588DensityAbsIdeal,
                            Resources.Astm3588DensityRelIdeal,
                            Resources.Astm3588DensityAbsReal,
                            Resources.Astm3588DensityRelDryReal,
                            Resources.Astm3588DensityRelSatReal,
                            Resources.Astm3588VolumeCombustionHigh,
                            Resources.Astm3588VolumeCombustionHighDry,
                            Resources.Astm3588VolumeCombustionLow,
                            Resources.Astm3588HidZ
                        },
                        Action = ActionId.ReportSectionsSelect
                    },
                    new Parameter
                    {
                        Name  = "CommonNewPdfPage",
                        Value = true
                    }
                }
            };
        }

        /// <summary>
        /// Builds the full report section for one calculation and stores the processed peaks on
        /// data under calcName. It also overwrites the static _calcName, which every later helper
        /// in this class reads for settings lookups.
        /// </summary>
        public static ReportSection GetReportSection(CombineData data, CombineSettings settings , string calcName)
        {
            _calcName = calcName;

            var section = new ReportSection
            {
                Name              = CombineHelper.GetName(_calcName), 
                IsNewPdfPage      = settings.Calculations.IsNewPage(_calcName), 
                SubSections       = new List<ReportSubSection>(), 
                Messages          = new Cells()
            };

            // With no selected chromatogram the section carries only a message, and no static
            // results are refreshed.
            if (data.Package.Chromatogram.Number == 0) return section.ReturnEmptySection(Resources.NotSelectedChromatograms);
            
            var referenceSheets = new [] {"MolarMass", "Extras"};
            // Loads the MolarMass and Extras reference sheets onto the peaks; the factor and
            // heating-value extras read later come from here.
            CombineHelper.GetReferenceData(data, settings.Calculations, Id, _calcName, referenceSheets);

            CalcCompressFactor(data);

            var inputDataFromCalc = settings.Calculations.GetValue(_calcName, "CommonInputDataFromCalc", "");

            bool isConverted;
            // Uses the output of another calculation when one is configured. If that yields
            // nothing, it falls back to the raw chromatogram peaks and warns in red, unless the
            // chromatogram source was the one chosen.
            var allpeaks = CombineHelper.GetInputData(data, inputDataFromCalc, out isConverted);
            if (allpeaks == null || allpeaks.Count < 1)
            {
                allpeaks = DataPreparation.GetAllPeaks(data, settings);
                if (inputDataFromCalc != Resources.MenuChromatograms) { section.Messages.AddCell(string.Format(Resources.MessageErrorGetInputData, inputDataFromCalc), CellStyle.Red, "R"); }
            }

            // Normalizes, fills molar mass and volume concentrations for temperature "20", then
            // groups peaks across chromatograms. Grouping is the step that provides the averaged
            // ConcMolar2 and related values.
            allpeaks = CombineHelper.GetAllNormalizedPeaks(allpeaks);
            allpeaks = CombineHelper.GetMolarMassVolumeConc(allpeaks, settings.Calculations, Id, _calcName, "20");
            allpeaks = DataPreparation.GetAllGruppedPeaks(allpeaks, DataPreparation.IsAverageWithoutZero);

            section.AddSubSection(CombineHelper.CheckRefComponents(settings, Id, _calcName, allpeaks));

            // Average mode (the default) reports one calculation on averaged concentrations; any
            // other method reports the mean of per-chromatogram results.
            _isCalcAverage = settings.Calculations.GetValue(_calcName, Gost31369CalcMethodKey, Gost31369CalcMethod.Average) == Gost31369CalcMethod.Average;

            var calcSets = CombineHelper.GetCalculationSettingsForReport(settings, _calcName, null);
            calcSets.Table.Add(new Cells(Resources.Astm3588StandardPressure, ReportExt.Round(Ppsia, "F3")));
            calcSets.Table.Add(new Cells(Resources.Astm3588StandardTemperature, "60"));
            section.AddSubSection(calcSets);

            CombineHelper.AddSubSection(section, AllConcentrations2Report(data, settings, allpeaks), settings, _calcName, Resources.Astm3588InputData);

            // Must run before PhysicalParameters2Report, which reads the static results this call
            // fills.
            CalcPhysicalParameters(data, settings, allpeaks);
            section.AddSubSection(PhysicalParameters2Report(data, settings));

            CombineHelper.AddErrors2ReportSection(data, _calcName, section); 

            CombineBase.OutputTestData(data, settings.IsTestMode, allpeaks, Id);

            data.AddAllPeaksResult(_calcName, allpeaks);

            return section;
        }

        /// <summary>
        /// Stores a compressibility value on every peak in data.AllPeaks under the extra key ending
        /// in 20. For example, a sum factor of 0.0447 gives 1 − 14.696 × 0.001998 ≈ 0.9706.
        /// </summary>
        private static void CalcCompressFactor(CombineData data)
        {
            foreach (var peak in data.AllPeaks)
            {
                var temperature = 20;
                var sumFactor = peak.SumFactor(Id, temperature.ToString()).Value;
                var cp = 1-Ppsia*Math.Pow(sumFactor,2);
                peak.Extras.AddOrSet(new Extra { Key = "Astm3588_98Temperatures2CompressFactors" + temperature, Value = cp });
            }
        }

        /// <summary>
        /// Builds the input-data table of molar, volume and mass concentrations for the current
        /// chromatogram, scaled by k. k is 1 when the unit enum value is 0 and 100 otherwise.
        /// </summary>
        private static ReportSubSection AllConcentrations2Report(CombineData data, CombineSettings settings, List<PeakWrapper> allPeaks)
        {
            var concUnit = settings.Calculations.GetValue(_calcName, "CommonConcUnit", ConcUnit.Percent);

            var subSection = new ReportSubSection
            {
                Name = Resources.Astm3588InputData,
                Style = TableStyle.HeaderRow, 
                SimpleHeaders = new List<string>
                {
                    Resources.CommonComponent, 
                    CombineHelper.GetConcHeader(ConcType.Molar, concUnit), 
                    CombineHelper.GetConcHeader(ConcType.Volume, concUnit),
                    CombineHelper.GetConcHeader(ConcType.Mass, concUnit)
                }
            };

            var roundFormat = settings.Calculations.GetRoundFormat(_calcName);
            var k = (int)concUnit == 0 ? 1 : 100;
            
            var reportData = new ReportTable();

            double s = 0, sm = 0, sv = 0;
            var peaks = allPeaks.Where(p => p.ChromId == data.Package.Chromatogram.Id).ToList();

            foreach (var peak in peaks)
            {
                // The "2" concentrations are preferred and the plain ones are used only when the
                // "2" value is NaN.
                var concMass = !double.IsNaN(peak.ConcMass2.Value) ? peak.ConcMass2 : peak.ConcMass;
                var concMolar = !double.IsNaN(peak.ConcMolar2.Value) ? peak.ConcMolar2 : peak.ConcMolar;
                var concVolume = !double.IsNaN(peak.ConcVolume2.Value) ? peak.ConcVolume2 : peak.ConcVolume;
                // Sums include every peak, even ones skipped below for non-positive concentration.
                // So the totals can differ from the sum of the shown rows.
                s += concMass.Value;
                sm += concMolar.Value;
                sv += concVolume.Value;

                // The row filter tests peak.Conc, not the molar, volume or mass value chosen
                // above.
                if(peak.Conc.Value <= 0) continue;
                var cells = new Cells( 
                                       new Cell(peak.Name, "R"), 
                                       new Cell(concMolar.Value * k, roundFormat),
                                       new Cell(concVolume.Value * k, roundFormat),
                                       new Cell(concMass.Value * k, roundFormat)
                                     ); 
                reportData.Add(cells);
            }

            // The optional correction is applied to the component rows only. The totals row is
            // built from the raw sums afterwards and is not passed through it.
            if (settings.Calculations.GetValue(_calcName, "CommonMaxConcCorrectionTo100", true))
            {
                reportData = CombineHelper.MaxConcCorrectionTo100(reportData, roundFormat);
            }

            var totals = new Cells(
                                   new Cell(Resources.CommonSum, CellStyle.None, "R"),
                                   new Cell(sm * k, CellStyle.None, roundFormat),
                                   new Cell(sv * k, CellStyle.None, roundFormat),
                                   new Cell(s * k, CellStyle.None, roundFormat)
                                  );
            reportData.Add(totals);

            subSection.Table = reportData;

            return subSection;
        }

        /// <summary>
        /// Fills _avgResults for the current chromatogram in averaged mode, then one _allResults
        /// entry per chromatogram in the package in non-averaged mode.
        /// </summary>
        private static void CalcPhysicalParameters(CombineData data, CombineSettings settings, List<PeakWrapper> allPeaks)
        {
            _avgResults = CalcPhysicalParametersIteration(data, settings, allPeaks, true, data.Package.Chromatogram.Id);

            _allResults = new List<Astm3588Result>();
            foreach (var c in data.Package.AllChromatograms)
            {
                var r = CalcPhysicalParametersIteration(data, settings, allPeaks, false, c.Id);
                _allResults.Add(r);
            }
        }

        /// <summary>
        /// Computes every property for one chromatogram from mole-fraction-weighted sums over its
        /// peaks. Molar mass is Σx·M, the factor sum is Σx·b, and the gross and net heating sums
        /// are Σx·M·H. x is the molar concentration times normK.
        /// </summary>
        private static Astm3588Result CalcPhysicalParametersIteration(CombineData data, CombineSettings settings, List<PeakWrapper> allPeaks, bool isCalcAverage, string chromId)
        {
            var result = new Astm3588Result{ChromId = chromId};

            // normK turns stored concentrations into fractions: 0.01 when the unit enum value is
            // 0, otherwise 1.
            var normK = (int)settings.Calculations.GetValue(_calcName, "CommonConcUnit", ConcUnit.Percent) == 0 ? 0.01 : 1;
            double mm = 0, f = 0, fa1 = 0, fa2 = 0, h2O = 0;

            var peaks = allPeaks.Where(p => p.ChromId == chromId).ToList();
            // The averaged ConcMolar2 is used only in averaged mode and when peaks from more than
            // one chromatogram are present. With one chromatogram the plain ConcMolar is used.
            var numberOfChromatograms = allPeaks.GroupBy(p => p.ChromId).Count();
            foreach (var p in peaks)
            {
                var concMolar = isCalcAverage && numberOfChromatograms > 1 ? p.ConcMolar2 : p.ConcMolar;
                var molarMass = p.MolarMass(Id);
                // Missing extras default to "0", so a component without reference data adds
                // nothing to the factor or heating sums but still adds to the molar mass.
                var sumFactor3588Str = p.Extras.GetExtraValue(Id + SumFactor3588, "0");
                var idealGrossHeatingValueStr = p.Extras.GetExtraValue(Id + IdealGrossHeatingValue, "0");
                var idealNetHeatingValueStr = p.Extras.GetExtraValue(Id + IdealNetHeatingValue, "0");

                var sumFactor3588 = sumFactor3588Str.ToDouble();
                var idealGrossHeatingValue = idealGrossHeatingValueStr.ToDouble();
                var idealNetHeatingValue = idealNetHeatingValueStr.ToDouble();

                mm += concMolar.Value * molarMass * normK;
                f += concMolar.Value * sumFactor3588 * normK;
                fa1 += concMolar.Value * molarMass * normK * idealGrossHeatingValue;
                fa2 += concMolar.Value * molarMass * normK * idealNetHeatingValue;
                
                // The concentration is taken raw, without normK; normK is applied in the
                // dry-volume formula. If several peaks match, the last one wins.
                if (data.IsRefSynonim(Id, "вода", p.Name))
                {
                    h2O = concMolar.Value;
                }
            }

            result.MolarMass = mm;
            // Z = 1 − Ppsia·f². For example, f = 0.05 gives 1 − 14.696 × 0.0025 = 0.96326.
            result.CompressFactor  = 1-Ppsia*Math.Pow(f,2);
            // Mass-based heating values divide by the molar mass. A chromatogram with no peaks
            // gives 0/0 = NaN here and in the values built from it.
            result.MassCombustionHigh = fa1 / result.MolarMass;
            result.MassCombustionLow  = fa2 / result.MolarMass;
            // Ideal density is M·P/(R·T). For example, M = 17 gives 17 × 14.696 / 5576.9 ≈
            // 0.04480.
            result.DensityAbsIdeal = result.MolarMass * Ppsia / (R * T);
            // Relative density against dry air: 17 / 28.9626 ≈ 0.5870.
            result.DensityRelIdeal = result.MolarMass / MolarMassAirDry;
            result.VolumeCombustionHigh = result.DensityAbsIdeal * result.MassCombustionHigh;
            result.VolumeCombustionLow  = result.DensityAbsIdeal * result.MassCombustionLow;

            // The real values divide by the gas compressibility. The relative ones also multiply
            // by the air compressibility of the matching dry or saturated air.
            result.DensityAbsReal = result.DensityAbsIdeal / result.CompressFactor;
            result.DensityRelDryReal = result.MolarMass / MolarMassAirDry * (CompressFactorAirDry / result.CompressFactor);
            result.DensityRelSatReal = result.MolarMass / MolarMassAirSat * (CompressFactorAirSat / result.CompressFactor);
            // Takes the water contribution out of the volumetric gross value. This term is the
            // water fraction times the water molar mass times its heating value, times the ideal
            // density factor P/(R·T).
            result.VolumeCombustionHighDry = result.DensityAbsIdeal * result.MassCombustionHigh - normK * h2O * MolarMassWater * Ppsia * IdealGrossHeatingWater / (R * T);
            // HidZ is the dry volumetric gross value divided by the gas compressibility.
            result.HidZ = result.VolumeCombustionHighDry / result.CompressFactor;
            
            return result;
        }

        /// <summary>
        /// Builds the results table, one row per parameter the user enabled, each with its own
        /// fixed rounding. The table is left unset when no per-chromatogram result exists for the
        /// current chromatogram.
        /// </summary>
        private static ReportSubSection PhysicalParameters2Report(CombineData data, CombineSettings settings)
        {
            var subSection = new ReportSubSection { Name = Resources.Astm3588Result, Style = TableStyle.HeaderRow, SimpleHeaders = new List<string> { Resources.CommonParameters, Resources.CommonValue } };
            if (_allResults.FirstOrDefault(r=>r.ChromId == data.Package.Chromatogram.Id) == null) return subSection;
            
            var masRoundFormat = settings.Calculations.GetRoundFormat(_calcName); 

            var reportData = new ReportTable();
            // Each key passed to GetAverageValue must match an Astm3588Result property name
            // exactly, since values are read by name.
            if (CombineHelper.IsShowReportItem(settings, _calcName, Resources.Astm3588MolarMass)) reportData.Add(Cells.Get(Resources.Astm3588MolarMass, GetAverageValue("MolarMass", "F4")));
            if (CombineHelper.IsShowReportItem(settings, _calcName, Resources.Astm3588CombustionHigh)) reportData.Add(Cells.Get(Resources.Astm3588CombustionHigh, GetAverageValue("MassCombustionHigh", "F1")));
            if (CombineHelper.IsShowReportItem(settings, _calcName, Resources.Astm3588CombustionLow)) reportData.Add(Cells.Get(Resources.Astm3588CombustionLow, GetAverageValue("MassCombustionLow", "F1")));
            if (CombineHelper.IsShowReportItem(settings, _calcName, Resources.Astm3588CompressFactor)) reportData.Add(Cells.Get(Resources.Astm3588CompressFactor, GetAverageValue("CompressFactor", "F4")));
            if (CombineHelper.IsShowReportItem(settings, _calcName, Resources.Astm3588DensityAbsIdeal)) reportData.Add(Cells.Get(Resources.Astm3588DensityAbsIdeal, GetAverageValue("DensityAbsIdeal", "F5")));
            if (CombineHelper.IsShowReportItem(settings, _calcName, Resources.Astm3588DensityAbsReal)) reportData.Add(Cells.Get(Resources.Astm3588DensityAbsReal, GetAverageValue("DensityAbsReal", "F5")));
            if (CombineHelper.IsShowReportItem(settings, _calcName, Resources.Astm3588DensityRelIdeal)) reportData.Add(Cells.Get(Resources.Astm3588DensityRelIdeal, GetAverageValue("DensityRelIdeal", "F4")));
            if (CombineHelper.IsShowReportItem(settings, _calcName, Resources.Astm3588DensityRelDryReal)) reportData.Add(Cells.Get(Resources.Astm3588DensityRelDryReal, GetAverageValue("DensityRelDryReal", "F4")));
            if (CombineHelper.IsShowReportItem(settings, _calcName, Resources.Astm3588DensityRelSatReal)) reportData.Add(Cells.Get(Resources.Astm3588DensityRelSatReal, GetAverageValue("DensityRelSatReal", "F4")));
            if (CombineHelper.IsShowReportItem(settings, _calcName, Resources.Astm3588VolumeCombustionHigh)) reportData.Add(Cells.Get(Resources.Astm3588VolumeCombustionHigh, GetAverageValue("VolumeCombustionHigh", "F1")));
            if (CombineHelper.IsShowReportItem(settings, _calcName, Resources.Astm3588VolumeCombustionHighDry)) reportData.Add(Cells.Get(Resources.Astm3588VolumeCombustionHighDry, GetAverageValue("VolumeCombustionHighDry", "F1")));
            if (CombineHelper.IsShowReportItem(settings, _calcName, Resources.Astm3588VolumeCombustionLow)) reportData.Add(Cells.Get(Resources.Astm3588VolumeCombustionLow, GetAverageValue("VolumeCombustionLow", "F1")));
            if (CombineHelper.IsShowReportItem(settings, _calcName, Resources.Astm3588HidZ)) reportData.Add(Cells.Get(Resources.Astm3588HidZ, GetAverageValue("HidZ", "F1")));
            subSection.Table = reportData;

            return subSection;
        }

        /// <summary>
        /// Reads the property named by key from the static results and rounds it to the given
        /// format. In averaged mode it returns the _avgResults value. Otherwise it returns the mean
        /// over all chromatograms, skipping NaN results.
        /// </summary>
        private static double GetAverageValue(string key, string round)
        {
            double value;
            if (!_isCalcAverage)
            {
                // Needs at least one non-NaN value, because Enumerable.Average throws on an empty
                // sequence.
                value = _allResults.Where(r => !double.IsNaN((double)Common.GetValue(r, key))).Average(r => (double)Common.GetValue(r, key));
            }
            else
            {
                value = (double)Common.GetValue(_avgResults, key);
            }
            return value.RoundedDouble(round);
        }
    }

    /// <summary>
    /// Holds every computed property for one chromatogram, keyed by ChromId. Property names double
    /// as the lookup keys used by GetAverageValue.
    /// </summary>
    public class Astm3588Result
    {
        public string ChromId { get; set; }

        public double MolarMass { get; set; }
        public double CompressFactor { get; set; }
        /// <summary>
        /// Heating values per unit mass, computed as the weighted heating sums divided by
        /// MolarMass.
        /// </summary>
        public double MassCombustionHigh { get; set; } 
        public double MassCombustionLow { get; set; } 
        /// <summary>
        /// Heating values per unit volume, computed as the ideal density times the mass-based
        /// value. The Dry variant has the water term subtracted.
        /// </summary>
        public double VolumeCombustionHigh { get; set; } 
        public double VolumeCombustionHighDry { get; set; }
        public double VolumeCombustionLow { get; set; }
        public double DensityAbsIdeal { get; set; }
        public double DensityRelIdeal { get; set; }
        public double DensityAbsReal { get; set; }
        public double DensityRelDryReal { get; set; }
        public double DensityRelSatReal { get; set; }
        /// <summary>
        /// Dry volumetric gross heating value divided by CompressFactor.
        /// </summary>
        public double HidZ { get; set; }
    }
}
