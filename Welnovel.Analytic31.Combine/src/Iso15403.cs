/*
 * Computes a motor octane number (MON) and a derived methane number (MN) for a gas from
 * chromatogram peak compositions, using two methods, and builds a report section from them.
 * GetReportSection is the entry point: it stores the calculation name in the static _calcName,
 * gathers the input peaks, attaches reference data by formula and normalizes molar concentrations.
 * It then runs the linear-factor method (CalcMonLinear) and the hydrogen-to-carbon ratio
 * polynomial (CalcMonRatio). The setting under CalcMethodKey chooses whether concentrations are
 * averaged across chromatograms before calculating (Average), or each chromatogram is calculated
 * separately and the results are averaged. Every private helper reads _calcName, so each one is
 * only meaningful after GetReportSection has set it.
 */
using Welnovel.Analytic31.Combine.Base;
using Welnovel.Analytic31.Combine.Properties;
using Welnovel.Chromatogram.Model;
using Welnovel.Reference;
using Welnovel.Reference.Dialog;
using Welnovel.ReportHelper;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Welnovel.Analytic31.Combine.Calculations
{
    /// <summary>
    /// Stateless apart from _calcName; all members are static.
    /// </summary>
    public class Iso15403
    {
        /// <summary>
        /// Per-component multipliers for the linear MON sum. Keys are matched against the compound
        /// key built in CalcMonLinearIteration, where every hydrocarbon with four or more carbons
        /// is folded into "C4". Components with no entry here add nothing to the result.
        /// </summary>
        private static Dictionary<string, double> _octaneFactor = new Dictionary<string, double>()
        {
            {"C1", 137.78},
            {"C2", 29.948},
            {"C3", -18.193},
            {"C4", -167.062},
            {"CO2", 181.233},
            {"N2", 26.994},
        };

        public const string Id = "Iso15403";
        public const string Iso15403Tr22302 = "Iso15403Tr22302";

        public const int Version = 1;

        /// <summary>
        /// Settings key holding the Gost31369CalcMethod choice. Normalization, CalcMonLinear and
        /// CalcMonRatio each read it, with Average as the default.
        /// </summary>
        private const string CalcMethodKey = "Gost31369CalcMethod";
        /// <summary>
        /// Set at the start of each GetReportSection call and read by every private helper to look
        /// up this calculation's settings. Because it is static, it holds the name from the most
        /// recent call.
        /// </summary>
        private static string _calcName;

        /// <summary>
        /// Builds the defaults for a new instance of this calculation: reference source, input
        /// source, concentration unit, calculation method (Average), and report flags that
        /// GetReportSection and NormalizedConcToReport read back by the same parameter names.
        /// </summary>
        public static CalculationSettings DefaultSettings()
        {
            var result = new CalculationSettings();
            result.Id = Id;
            // Registers both identifiers, Id and Iso15403Tr22302, for this calculation.
            result.Ids = new[] { Id, Iso15403Tr22302 };

            result.Version = 4;

            result.IsActive = true;
            result.IsEnabled = true;
            result.Parameters = new System.Collections.ObjectModel.ObservableCollection<Parameter>
            {
                new Parameter
                {
                    Name = "CommonReference",
                    IsLock = true,
                    Action = ActionId.SetReference,
                    Value = Resources.CommonEmbedded
                },
                new Parameter
                {
                    Name = "CommonInputDataFromCalc",
                    Value = Resources.MenuChromatograms,
                    Action = ActionId.MenuInputData,
                    IsLock = true
                },
                new Parameter
                {
                    Name = "CommonConcUnit",
                    Value = ConcUnit.Percent
                },
                new Parameter
                {
                    Name = CalcMethodKey,
                    Value = Gost31369CalcMethod.Average
                },
                new Parameter
                {
                    Name = "CommonShowInputData",
                    Value = true
                },
                new Parameter
                {
                    Name = "CommonMaxConcCorrectionTo100",
                    Value = true
                },
                new Parameter
                {
                    Name = "CommonRounding",
                    Value = "F4",
                    Action = ActionId.RoundingFormatGeneral,
                    IsLock = true
                },
                new Parameter
                {
                    Name = "CommonNewPdfPage",
                    Value = true
                },
            };

            return result;
        }
        /// <summary>
        /// Runs the whole calculation and returns the report section. When no chromatogram is
        /// selected, or when menu input has no usable molar data, it returns early with only a
        /// message.
        /// </summary>
        public static ReportSection GetReportSection(CombineData data, CombineSettings settings, string calcName)
        {
            _calcName = calcName;

            var rsName = CombineHelper.GetName(_calcName);

            var rs = new ReportSection
            {
                Id = Id,
                Name = rsName,
                IsNewPdfPage = CombineBase.IsNewPage(settings.Calculations, _calcName),
                SubSections = new List<ReportSubSection>(),
                Messages = new Cells()
            };

            #region Проверка набора хроматограмм

            // A chromatogram number of zero ends the calculation with the not-selected message,
            // before any settings are read.
            if (data.Package.Chromatogram.Number == 0)
            {
                return rs.ReturnEmptySection(Resources.NotSelectedChromatograms);
            }

            #endregion

            #region Считываем входной набор пиков

            var inputData = CombineBase.GetValue(settings.Calculations, _calcName, "CommonInputDataFromCalc", "");

            // Used only to suppress the error message below when the chromatogram menu itself was
            // the chosen source.
            var isMenuSelected = inputData == Resources.MenuChromatograms;

            bool isMenuInput;
            var inputPeaks = CombineHelper.GetInputData(data, inputData, out isMenuInput);

            // When the named source yields nothing, falls back to every peak of all chromatograms.
            // An error is reported only if a source other than the chromatogram menu was
            // requested.
            if (inputPeaks == null || inputPeaks.Count < 1)
            {
                if (!isMenuSelected)
                {
                    rs.Messages.AddCell(string.Format(Resources.MessageErrorGetInputData, inputData), CellStyle.Error, "R");
                }

                inputPeaks = DataPreparation.GetAllPeaks(data, settings, ChromFilter.All);
            }

            #endregion

            // The calculation needs positive molar concentrations. If none exist, menu-driven
            // input stops here with a message that replaces any earlier ones, while other input
            // reuses Conc and Conc2 as the molar values.
            if (!inputPeaks.Any(p => p.ConcMolar != null && p.ConcMolar.Value > 0))
            {
                if (isMenuInput)
                {
                    rs.Messages = new Cells(new[]
                    {
                        new Cell(string.Format(Resources.Iso15403NoInputData, inputData), CellStyle.Error, "R")
                    });
                    return rs;
                }
                else
                {
                    foreach (var peak in inputPeaks)
                    {
                        peak.ConcMolar = (DeltaValue)peak.Conc.Value;
                        peak.ConcMolar2 = (DeltaValue)peak.Conc2.Value;
                    }
                }
            }

            #region Реперные данные

            var formulaAsKey = new[] { "Formula" };
            // Reference data is matched to the peaks on the Formula field; the MON helpers later
            // parse the formulas returned by Formula(Id).
            CombineHelper.GetReferenceData(data, settings.Calculations, Id, _calcName, formulaAsKey, inputPeaks, true);

            #endregion

            // Must run before both MON calculations, because they read the ConcMolar and
            // ConcMolar2 values that this step rescales.
            Normalization(settings, inputPeaks);

            var monLinear = CalcMonLinear(data, settings, inputPeaks);
            var monRatio = CalcMonRatio(data, settings, inputPeaks);

            #region Проверка наличия компонентов из РД в наборе

            rs.AddSubSection(CombineHelper.CheckRefComponents(settings, Id, _calcName, inputPeaks));

            #endregion

            #region Настройки Расчета

            rs.AddSubSection(CombineHelper.GetCalculationSettingsForReport(settings, _calcName));

            #endregion

            #region Входные данные согласно РД

            // The input concentration table is optional, controlled by CommonShowInputData, and
            // shown by default.
            if (CombineBase.GetValue(settings.Calculations, _calcName, "CommonShowInputData", true))
            {
                rs.AddSubSection(NormalizedConcToReport(settings, inputPeaks));
            }
            #endregion

            #region Результат

            rs.AddSubSection(ResultToReport(rsName, monLinear, monRatio));

            #endregion

            #region Ошибки расчета

            CombineHelper.AddErrors2ReportSection(data, _calcName, rs, true);
            #endregion

            //По флагу тестировщика выводим все входные данные с учетом региона отчет
            CombineBase.OutputTestData(data, settings.IsTestMode, inputPeaks, Id);

            // Stores the normalized peaks on the data object under Id once the report is built.
            data.AddAllPeaksResult(Id, inputPeaks);

            return rs;
        }

        /// <summary>
        /// With any method other than Average, each chromatogram's ConcMolar is normalized first.
        /// NormalizationAverage then always runs, so ConcMolar2 is filled in both modes.
        /// </summary>
        private static void Normalization(CombineSettings settings, List<PeakWrapper> allPeaks)
        {
            var calcMethod = CombineBase.GetValue(settings.Calculations, _calcName, CalcMethodKey, Gost31369CalcMethod.Average);
            if (calcMethod != Gost31369CalcMethod.Average)
            {
                NormalizationIndividual(allPeaks);
            }
            NormalizationAverage(allPeaks);
        }

        /// <summary>
        /// Rescales ConcMolar so that the positive values of each chromatogram sum to 1. Zero or
        /// negative peaks are left untouched.
        /// </summary>
        private static void NormalizationIndividual(List<PeakWrapper> allPeaks)
        {
            foreach (var group in allPeaks.GroupBy(p => p.ChromId))
            {
                var groupPeaks = allPeaks.Where(p => p.ChromId == group.Key && p.ConcMolar.Value > 0);
                if (groupPeaks.Any())
                {
                    var totalMolar = groupPeaks.Sum(peak => peak.ConcMolar.Value);
                    // A total above 10 is taken as percent and scaled by 0.01. Example: 60 + 39.8
                    // = 99.8 gives a total of 0.998, so 60 becomes 60*0.01/0.998 ≈ 0.6012. A total
                    // of 0.998 given as fractions yields the same result with a multiplier of 1.
                    var normMult = totalMolar > 10 ? 0.01 : 1;
                    totalMolar *= normMult;

                    foreach (var peak in groupPeaks) 
                    {
                        peak.ConcMolar = peak.ConcMolar * normMult / totalMolar;
                    }
                }
            }
        }

        /// <summary>
        /// Works in two passes. First, each component name gets the mean of its positive ConcMolar
        /// across all chromatograms, stored in ConcMolar2. Then ConcMolar2 is renormalized within
        /// each chromatogram to sum to 1, using the same percent detection as
        /// NormalizationIndividual.
        /// </summary>
        private static void NormalizationAverage(List<PeakWrapper> allPeaks)
        {
            foreach (var group in allPeaks.GroupBy(p => p.Name))
            {
                var groupPeaks = allPeaks.Where(p => p.Name == group.Key && p.ConcMolar.Value > 0);
                if (groupPeaks.Any())
                {
                    // Example: a component at 0.90 in one chromatogram and 0.92 in another gets
                    // ConcMolar2 = 0.91 on both peaks. Peaks with non-positive ConcMolar keep
                    // whatever ConcMolar2 they already had.
                    var totalAvg = groupPeaks.Average(p => p.ConcMolar.Value);

                    foreach (var peak in groupPeaks)
                    {
                        peak.ConcMolar2 = totalAvg;
                    }
                }
            }
            foreach (var group in allPeaks.GroupBy(p => p.ChromId))
            {
                // Filters on ConcMolar2, so peaks skipped in the first pass still take part here
                // if their existing ConcMolar2 is positive.
                var groupPeaks = allPeaks.Where(p => p.ChromId == group.Key && p.ConcMolar2.Value > 0);
                if (groupPeaks.Any())
                {
                    var totalAvgMolar = groupPeaks.Sum(peak => peak.ConcMolar2.Value);
                    var normMult = totalAvgMolar > 10 ? 0.01 : 1;
                    totalAvgMolar *= normMult;

                    foreach (var peak in groupPeaks)
                    {
                        peak.ConcMolar2 = peak.ConcMolar2 * normMult / totalAvgMolar;
                    }
                }
            }
        }

        /// <summary>
        /// Average mode evaluates only the package's current chromatogram, using the
        /// cross-chromatogram averages in ConcMolar2. Otherwise each chromatogram is evaluated on
        /// its own ConcMolar and the results are averaged with equal weight.
        /// </summary>
        private static double CalcMonLinear(CombineData data, CombineSettings settings, List<PeakWrapper> allPeaks)
        {
            var calcMethod = CombineBase.GetValue(settings.Calculations, _calcName, CalcMethodKey, Gost31369CalcMethod.Average);
            if (calcMethod == Gost31369CalcMethod.Average)
            {
                return CalcMonLinearIteration(data, allPeaks, "");
            }
            else
            {
                var groups = allPeaks.GroupBy(p => p.ChromId);
                var monResults = new List<double>();
                foreach (var chrom in groups)
                {
                    var monRes = CalcMonLinearIteration(data, allPeaks, chrom.Key);
                    monResults.Add(monRes);
                }
                // Enumerable.Average throws InvalidOperationException when there are no
                // chromatogram groups, that is, when allPeaks is empty.
                return monResults.Average();
            }
        }

        private static double CalcMonLinearIteration(CombineData data, List<PeakWrapper> allPeaks, string chromId)
        {
            #region Входные данные

            // An empty chromatogram id selects the package's current chromatogram and the averaged
            // ConcMolar2. A given id selects that chromatogram's own ConcMolar.
            var inputPeaks = string.IsNullOrEmpty(chromId)
                ? allPeaks.Where(p => p.ChromId == ((IIdItem)data.Package.Chromatogram).Id)
                : allPeaks.Where(p => p.ChromId == chromId);

            var formulaMolar = string.IsNullOrEmpty(chromId)
                ? inputPeaks.Select(p => new { Formula = p.Formula(Id), Conc = p.ConcMolar2 })
                : inputPeaks.Select(p => new { Formula = p.Formula(Id), Conc = p.ConcMolar });

            #endregion

            // The result is the sum over compound keys of factor times summed molar fraction.
            // Example: CH4 0.95 and N2 0.05 give 137.78*0.95 + 26.994*0.05 = 130.891 + 1.3497 ≈
            // 132.24; pure methane gives 137.78.
            var result = 0d;
            //Octane

            var octane = new List<KeyValuePair<string, double>>();
            foreach (var c in formulaMolar)
            {
                var chemInfo = new ChemFormulaInfo(c.Formula);
                var carbon = chemInfo.Atoms.FirstOrDefault(a => a.Name == "C");
                var hydrogen = chemInfo.Atoms.FirstOrDefault(a => a.Name == "H");

                var hasCH = carbon != null && hydrogen != null;

                var chromCompound = chemInfo.Formula;
                // Any formula with both C and H collapses to "C" plus its carbon count capped at
                // 4, so C2H6 becomes "C2" and C5H12 joins "C4". Formulas lacking C or H keep their
                // own text, so only those equal to a dictionary key, such as CO2 or N2, get a
                // factor.
                if (hasCH)
                {
                    var n = carbon.Count >= 4 ? 4 : carbon.Count;
                    chromCompound = carbon.Name + n;
                }

                // NaN concentrations count as zero rather than turning the whole sum into NaN.
                var mc = !double.IsNaN(c.Conc.Value) ? c.Conc.Value : 0;
                octane.Add(new KeyValuePair<string, double>(chromCompound, mc));
            }

            foreach (var groupKey in octane.GroupBy(g => g.Key))
            {
                // Repeated keys, such as several C4-and-heavier peaks, are summed before the
                // factor is applied.
                var compoundMolar = octane.Where(k => k.Key == groupKey.Key).Sum(k => k.Value);

                var octaneF = _octaneFactor.FirstOrDefault(o => o.Key == groupKey.Key);
                if (octaneF.Key != null)
                {
                    result += octaneF.Value * compoundMolar;
                }
            }

            return result;
        }


        /// <summary>
        /// Uses the same mode split as CalcMonLinear, but the ratio iteration reads ConcMolar in
        /// both modes.
        /// </summary>
        private static double CalcMonRatio(CombineData data, CombineSettings settings, List<PeakWrapper> allPeaks)
        {
            var calcMethod = CombineBase.GetValue(settings.Calculations, _calcName, CalcMethodKey, Gost31369CalcMethod.Average);
            if (calcMethod == Gost31369CalcMethod.Average)
            {
                return CalcMonRationIteration(data, allPeaks, "");
            }
            else
            {
                var groups = allPeaks.GroupBy(p => p.ChromId);
                var monResults = new List<double>();
                foreach (var chrom in groups)
                {
                    var monRes = CalcMonRationIteration(data, allPeaks, chrom.Key);
                    monResults.Add(monRes);
                }
                return monResults.Average();
            }
        }

        /// <summary>
        /// Builds the molar-weighted hydrogen-to-carbon atom ratio of the hydrocarbons and converts
        /// it to MON with a cubic polynomial.
        /// </summary>
        private static double CalcMonRationIteration(CombineData data, List<PeakWrapper> allPeaks, string chromId)
        {
            #region Входные данные

            var inputPeaks = string.IsNullOrEmpty(chromId)
                ? allPeaks.Where(p => p.ChromId == ((IIdItem)data.Package.Chromatogram).Id)
                : allPeaks.Where(p => p.ChromId == chromId);

            #endregion

            var carbonAtoms = 0d;
            var hydroAtoms = 0d;

            foreach (var peak in inputPeaks)
            {
                var chemInfo = new ChemFormulaInfo(peak.Formula(Id));
                const int maxCarbon = 4;
                const int maxHydrogen = 10;

                var cCount = 0;
                var hCount = 0;

                // The carbon count is capped at 4, and when it is capped, hydrogen is fixed at 10,
                // so every heavier hydrocarbon is counted as C4H10.
                var carbon = chemInfo.Atoms.FirstOrDefault(a => a.Name == "C");
                if (carbon != null)
                {
                    cCount = carbon.Count >= maxCarbon ? maxCarbon : carbon.Count;
                }

                var c = carbon == null ? 0 : cCount * peak.ConcMolar.Value;

                var hydrogen = chemInfo.Atoms.FirstOrDefault(a => a.Name == "H");
                if (hydrogen != null && carbon != null)
                {
                    hCount = carbon.Count >= maxCarbon ? maxHydrogen : hydrogen.Count;
                }
                var h = hydrogen == null ? 0 : hCount * peak.ConcMolar.Value;

                // Only peaks contributing both carbon and hydrogen are counted, so CO2, N2 and
                // zero-concentration peaks are excluded from both totals.
                if (c > 0 && h > 0)
                {
                    carbonAtoms += c;
                    hydroAtoms += h;
                }
            }

            // If no peak qualifies, both totals are zero, the ratio is 0/0 = NaN, and so is the
            // returned MON. Example: pure methane gives ratio 4 and -406.14 + 2032.16 - 2776.80 +
            // 1290.88 = 140.10.
            var ratio = hydroAtoms / carbonAtoms;
            return -406.14 + 508.04 * ratio - 173.55 * Math.Pow(ratio, 2) + 20.17 * Math.Pow(ratio, 3);
        }

        /// <summary>
        /// Tabulates one row per distinct component name, using the ConcMolar2 of the first
        /// matching peak in allPeaks, followed by a sum row.
        /// </summary>
        private static ReportSubSection NormalizedConcToReport(CombineSettings settings, List<PeakWrapper> allPeaks)
        {
            #region Задание 

            var subSection = new ReportSubSection()
            {
                Id = "InConc",
                Name = Resources.Astm3588InputData,
                Style = TableStyle.Simple,
                SimpleHeaders = new List<string>() { Resources.CommonComponent, CombineHelper.GetConcHeader(ConcType.Molar, ConcUnit.PartOfOne) },
            };
            var reportTable = new ReportTable();

            var concFormat = CombineBase.GetRoundFormat(settings.Calculations, _calcName);

            var groupByName = allPeaks.GroupBy(p => p.Name);

            double sum = 0.0;
            foreach (var group in groupByName)
            {
                var peak = allPeaks.FirstOrDefault(p => p.Name == group.Key);
                if (peak != null)
                {
                    // The sum is accumulated before the optional correction below, so it reflects
                    // the uncorrected values.
                    sum += peak.ConcMolar2.Value;

                    reportTable.Add(new Cells
                    {
                        new Cell(group.Key, "R"),
                        new Cell(peak.ConcMolar2.Value, concFormat)
                    });
                }
            }

            //Маскимальная концентрация >= 100%

            if (CombineBase.GetValue(settings.Calculations, _calcName, "CommonMaxConcCorrectionTo100", true))
            {
                // Applied only when CommonMaxConcCorrectionTo100 is on (the default). It runs
                // before the sum row is appended, so it cannot change that row.
                reportTable = CombineHelper.MaxConcCorrectionTo100(reportTable, concFormat, new[] { 2 });
            }

            var sumCell = new Cells
            {
                new Cell(Resources.CommonSum, CellStyle.Sum, "R"),
                new Cell(sum, CellStyle.Sum, concFormat),
            };

            reportTable.Add(sumCell);
            #endregion

            subSection.Table = reportTable;
            return subSection;
        }
        /// <summary>
        /// Converts both MON values to methane number with MN = 1.445*MON - 103.42 and tabulates
        /// each pair with its absolute difference. Example: MON 140.10 gives ≈ 99.02 and MON 137.78
        /// gives ≈ 95.67.
        /// </summary>
        private static ReportSubSection ResultToReport(string document, double monLinear, double monRatio)
        {
            var subSection = new ReportSubSection()
            {
                Id = "Met",
                Name = Resources.Iso15403Mn,
                Style = TableStyle.Simple,
                SimpleHeaders = new List<string>() { "", Resources.Iso15403Linear, Resources.Iso15403Ratio, Resources.ConvergenceRangeType_Absolute },

                Table = new ReportTable()
            };

            var mnLinear = 1.445 * monLinear - 103.42;
            var mnRatio = 1.445 * monRatio - 103.42;

            var monDiff = Math.Abs(monLinear - monRatio);
            var mnDiff = Math.Abs(mnLinear - mnRatio);


            subSection.Table.Add(new Cells() { 
                new Cell(Resources.Iso15403Mon, "R"), 
                new Cell(monLinear, "F1"),
                new Cell(monRatio, "F1"),
                new Cell(monDiff, "F1")
            });
            subSection.Table.Add(new Cells() { 
                new Cell(Resources.Iso15403Mn, "R"), 
                new Cell(mnLinear, "F1"),
                new Cell(mnRatio, "F1"),
                new Cell(mnDiff, "F1")
            });

            var message = "";

            // The checks run in order, so a difference above 10 overrides the message for above 6,
            // and a difference of 6 or less leaves no message. Example: MN 99.02 against 95.67
            // differs by 3.35, so no message is added.
            if (mnDiff > 6)
            {
                message = Resources.Iso15403RatioResultMessage6;
            }
            if (mnDiff > 10)
            {
                message = string.Format(Resources.Iso15403RatioResultMessage10, document);
            }

            if (!string.IsNullOrEmpty(message))
            {
                // The chosen text is formatted with document here as well, so a placeholder in the
                // above-6 message is also filled with the section name.
                subSection.Messages = new Cells(new[] { string.Format(message, document) });
            }
            return subSection;
        }
    }
}
