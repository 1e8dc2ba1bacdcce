/*
 * Turns a set of chromatogram peak results into one report section with mass, molar and
 * liquid-volume fractions, a repeatability check across chromatograms, per-component uncertainty
 * and, when passport values exist, an accuracy check. GetReportSection is the only public entry
 * that runs the steps. It stores the calculation name in the static _calcName, loads reference
 * molar masses and densities onto the peaks, checks concentration sums, converts fractions per
 * chromatogram, and then builds the subsections in a fixed order. The later steps read the
 * ConcMass2, ConcMolar2 and ConcVolume2 values and the peak flags written by earlier steps, so
 * that order matters. One interval table of linear coefficients supplies both the repeatability
 * limits and the uncertainties. Notes and errors go into data.Extras, pass/fail goes to
 * data.AddResult, and flags go into each peak's extras.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.Analytic31.Combine.Base;
using System.Collections.ObjectModel;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Chromatogram.Model;
using Welnovel.ReportHelper;
using System.IO;

namespace Welnovel.Analytic31.Combine.Calculations
{
    /// <summary>
    /// A static calculation. Its only mutable state is _calcName, which GetReportSection sets
    /// before it calls any private step.
    /// </summary>
    public class Gost10679_2019
    {
        /// <summary>
        /// Used as the settings key and for reference lookups. Id plus a suffix also forms the keys
        /// of the density extra and of the missing-reference flags on peaks. CalcUncertainty reads
        /// those flags by the literal names "Gost10679_2019NotInRef...", which equal Id plus the
        /// suffixes, so changing Id alone would stop the flags from being found.
        /// </summary>
        public const string Id = "Gost10679_2019";
        public const int Version = 1;

        /// <summary>
        /// A row matches concentration c (percent) when Min &lt; c &lt;= Max, so c &lt;= 0.005 or c
        /// &gt; 99.98 matches no row. Rk and Rb give the repeatability limit Rk*c+Rb. Uk and Ub
        /// give Uk*c+Ub, which is used both as uncertainty and as the accuracy limit. Example c =
        /// 5: the row 3–10 applies, the limit is 0.040*5+0.031 = 0.231 and the uncertainty is
        /// 0.056*5+0.044 = 0.324.
        /// </summary>
        private static readonly List<Gost31369Repeatability> RepeatabilityNorms = new List<Gost31369Repeatability>()
        {
            new Gost31369Repeatability(){Min = 0.005, Max = 0.1, Rk = 0.15, Rb = 0.0002, Uk = 0.209, Ub = 0.00025},
            new Gost31369Repeatability(){Min = 0.1, Max = 0.3, Rk = 0.054, Rb = 0.0096, Uk = 0.075, Ub = 0.0135},
            new Gost31369Repeatability(){Min = 0.3, Max = 1.0, Rk = 0.064, Rb = 0.0036, Uk = 0.090, Ub = 0.005},
            new Gost31369Repeatability(){Min = 1.0, Max = 3.0, Rk = 0.057, Rb = 0.0079, Uk = 0.080, Ub = 0.011},
            new Gost31369Repeatability(){Min = 3.0, Max = 10.0, Rk = 0.040, Rb = 0.031, Uk = 0.056, Ub = 0.044},
            new Gost31369Repeatability(){Min = 10.0, Max = 30.0, Rk = 0.027, Rb = 0.164, Uk = 0.037, Ub = 0.23},
            new Gost31369Repeatability(){Min = 30.0, Max = 99.98, Rk = -0.006, Rb = 1.175, Uk = -0.009, Ub = 1.644},
        };

        /// <summary>
        /// Allowed mass fraction per component as [lower, upper] in percent.
        /// CheckConcentrationRange reads index 0 and index 1 and treats both bounds as allowed
        /// values. Keys are matched to peak names through reference synonyms, not by string
        /// equality.
        /// </summary>
        private static readonly Dictionary<string, List<double>> ConcentrationMassRange = new Dictionary<string, List<double>>()
        {
            {"метан", new List<double>{0.005, 2.00}},
            {"этан", new List<double>{0.005, 2.00}},
            {"этен", new List<double>{0.005, 2.00}},
            {"этин", new List<double>{0.005, 2.00}},
            {"пропин", new List<double>{0.005, 2.00}},
            {"пропан", new List<double>{0.010, 99.98}},
            {"пропен", new List<double>{0.010, 99.98}},
            {"и-бутан", new List<double>{0.010, 99.98}},
            {"н-бутан", new List<double>{0.010, 99.98}},
            {"бутены", new List<double>{0.010, 70.00}},
            {"бутадиент-1,3", new List<double>{0.010, 70.00}},
            {"циклопропан", new List<double>{0.005, 1.000}},
        };

        /// <summary>
        /// Same layout for the molar fraction. A peak is range-checked only when its name matches
        /// an entry here and also an entry in the mass dictionary.
        /// </summary>
        private static readonly Dictionary<string, List<double>> ConcentrationMolarRange = new Dictionary<string, List<double>>()
        {
            {"метан", new List<double>{0.005, 6.00}},
            {"этан", new List<double>{0.005, 4.00}},
            {"этен", new List<double>{0.005, 4.00}},
            {"этин", new List<double>{0.005, 4.00}},
            {"пропин", new List<double>{0.005, 4.00}},
            {"пропан", new List<double>{0.010, 99.98}},
            {"пропен", new List<double>{0.010, 99.98}},
            {"и-бутан", new List<double>{0.010, 99.98}},
            {"н-бутан", new List<double>{0.010, 99.98}},
            {"бутены", new List<double>{0.010, 70.00}},
            {"бутадиент-1,3", new List<double>{0.010, 70.00}},
            {"циклопропан", new List<double>{0.005, 1.50}},
        };

        /// <summary>
        /// Suffix of the per-peak density extra. GetMolarMassVolumeConc reads it as id plus this
        /// text and treats a missing or non-positive value as missing density.
        /// </summary>
        private const string Density = "Density20";

        /// <summary>
        /// Appended to _calcName to form the note key that CheckConcentrationSum writes and
        /// CheckConcentrationSumNote reads, so both sides must use the same text.
        /// </summary>
        private const string ErrorNormNot100 = "ErrorNormNot100";

        /// <summary>
        /// Appended to _calcName to form the keys under which CheckConcentrationRange stores its
        /// lists of out-of-range components.
        /// </summary>
        private const string ErrorMassOutOfRange = "ErrorMassOutOfRange";
        private const string ErrorMolarOutOfRange = "ErrorMolarOutOfRange";
        /// <summary>
        /// Name of the settings parameter that selects the mass or molar basis. Each method reads
        /// it with its own fallback default.
        /// </summary>
        private const string ConcType10679Const = "Gost10679ConcType";

        /// <summary>
        /// Appended to Id to form boolean flags on peak extras. GetMolarMassVolumeConc sets them
        /// when reference molar mass or density is missing, and CalcUncertainty reports them.
        /// </summary>
        private const string NotInRef = "NotInRef";
        private const string NotInRefMolarMass = "NotInRefMolarMass";
        private const string NotInRefDensity = "NotInRefDensity";

        /// <summary>
        /// Prefix for settings lookups and extra keys in every private step. It is static, so it is
        /// shared by all calls and holds the name from the most recent GetReportSection.
        /// </summary>
        private static string _calcName;

        /// <summary>
        /// The default parameters: a locked reference, a mass basis, rounding "F5" and a
        /// new-PDF-page flag. The rounding value "R" makes the repeatability and uncertainty tables
        /// show unrounded numbers. The Version written here is the settings version and is separate
        /// from the Version constant.
        /// </summary>
        public static CalculationSettings DefaultSettings()
        {
            return new CalculationSettings
            {
                Id = Id,
                Version = 3,
                IsActive = true,
                IsEnabled = true,
                Parameters = new ObservableCollection<Parameter>
                {
                    new Parameter
                    {
                        Name = "CommonReference",
                        IsLock = true,
                        Action = ActionId.ShowRef,
                        Value = Properties.Resources.CommonEmbedded,
                    },
                    new Parameter
                    {
                        Name = ConcType10679Const,
                        Value = Gost10679ConcType.Mass
                    },
                    new Parameter
                    {
                        Name = "CommonRounding",
                        Value = "F5",
                        Action = ActionId.RoundingSettings,
                        IsLock = true
                    },
                    new Parameter{Name = "CommonNewPdfPage", Value = true},
                }
            };
        }

        /// <summary>
        /// Returns an empty section with a message when no chromatogram is selected. Otherwise it
        /// fills the peaks and adds the subsections in order. GetMolarMassVolumeConc must run
        /// before the range check, the uncertainty table, the accuracy check and the final extras
        /// loop, because all of them read the fractions it writes.
        /// </summary>
        public static ReportSection GetReportSection(Welnovel.Analytic31.Combine.Base.CombineData data, CombineSettings settings, string calcName)
        {
            // Assigned first because every helper called below builds its settings lookups and
            // keys from it.
            _calcName = calcName;
            var reportSection = new ReportSection
            {
                Name = CombineHelper.GetName(_calcName),
                IsNewPdfPage = CombineBase.IsNewPage(settings.Calculations, _calcName),
                SubSections = new List<ReportSubSection>()
            };
            // Read once. When it is false, the repeatability and uncertainty tables leave out
            // components without a positive concentration.
            var isOutputNullComponents = DataPreparation.IsOutputNullComponents;

            var allPeaks = new List<PeakWrapper>();
            // A selected chromatogram with Number 0 is treated as no selection.
            if (data.Package.Chromatogram.Number == 0)
            {
                return reportSection.ReturnEmptySection(Properties.Resources.NotSelectedChromatograms);
            }
            // Sorted by number so that the repeatability columns follow chromatogram order; only
            // the repeatability check uses this list.
            var chromatograms = data.Package.AllChromatograms.OrderBy(n => n.Number).ToList();

            allPeaks = data.AllPeaks;
            // All later steps read and write these normalized wrappers, not the raw peaks.
            allPeaks = CombineHelper.GetAllNormalizedPeaks(allPeaks);
            var names = new[] { "MolarMass", "Extras" };

            // Copies reference molar masses and extras, including the density extra, onto the
            // peaks; the fraction conversion below reads both.
            CombineHelper.GetReferenceData(data, settings.Calculations, Id, _calcName, names, allPeaks, true);

            reportSection.AddSubSection(CombineHelper.CheckRefComponents(settings, Id, _calcName, allPeaks));

            // Проверка суммы концентраций
            CheckConcentrationSum(data);

            // Writes ConcMass, ConcMass2, ConcMolar, ConcMolar2 and ConcVolume2 for every peak,
            // grouped by chromatogram, and sets the missing-reference flags.
            GetMolarMassVolumeConc(data, settings, Id, allPeaks);

            reportSection.AddSubSection(CombineHelper.GetCalculationSettingsForReport(settings, _calcName, null));

            // Lists the file names of all chromatograms in the package, laid out in three columns.
            CombineHelper.AddSubSection(
                reportSection,
                OutputChromatograms(
                    data.Package.AllChromatograms.ToList(),
                    Properties.Resources.Mi2024DataAnalysisChroms,
                    "CalcChr"),
                settings,
                _calcName,
                Properties.Resources.Mi2024DataAnalysisChroms);
            // Must come after CheckConcentrationSum, which writes the note that this reads.
            reportSection.AddSubSection(CheckConcentrationSumNote(data));

            // Besides the table, this records the overall repeatability verdict with
            // data.AddResult.
            reportSection.AddSubSection(CheckRepeatability2(data, settings, allPeaks, chromatograms, isOutputNullComponents));

            // Only writes extras, so it must come before the errors are gathered into the report
            // at the end.
            CheckConcentrationRange(data, allPeaks);

            reportSection.AddSubSection(CalcUncertainty(data, settings, allPeaks, isOutputNullComponents));

            // Null when no permanent peak in an integrable channel has a positive concentration;
            // in that case the accuracy table is left out.
            var acc = CheckAccuracy(data, settings, allPeaks);
            if (acc != null)
            {
                reportSection.AddSubSection(acc);
            }

            // Called after every step that writes extras, so the notes from all of them exist at
            // this point.
            CombineHelper.AddErrors2ReportSection(data, _calcName, reportSection, true);
                        

            // Publishes the liquid-volume fraction of every peak as the extra "ConcVolumeLiq".
            // This relies on ConcVolume2 having been set by GetMolarMassVolumeConc.
            foreach (var peak in allPeaks)
            {
                peak.AddExtra("ConcVolumeLiq", peak.ConcVolume2.Value);
            }

            CombineBase.OutputTestData(data, settings.IsTestMode, allPeaks, Id);
            // Stores the mutated peaks under the calculation name, after all steps have written
            // their values.
            data.AddAllPeaksResult(_calcName, allPeaks);

            return reportSection;
        }

        /// <summary>
        /// Wraps the note that CheckConcentrationSum stored under Group "Notes" and key
        /// _calcName+ErrorNormNot100 as the subsection's messages. Returns null when no such note
        /// exists.
        /// </summary>
        private static ReportSubSection CheckConcentrationSumNote(CombineData data)
        {
            var result = new ReportSubSection();

            if (data.Extras.FirstOrDefault(m => m.Group == "Notes" && m.Key == _calcName + ErrorNormNot100)?.Value != null)
            {
                result.Messages = new Cells(data.Extras.FirstOrDefault(m => m.Group == "Notes" && m.Key == _calcName + ErrorNormNot100)?.Value);
                return result;
            }
            return null;
        }

        /// <summary>
        /// Runs two checks that write to the same note key. The first flags any chromatogram whose
        /// PreConc sum lies outside 98–102. The second runs only when there is more than one
        /// chromatogram and flags any chromatogram whose quantitation Norm is not 100.
        /// </summary>
        private static void CheckConcentrationSum(CombineData data)
        {
            var ccString = "";
            foreach (var chromatogram in data.Package.AllChromatograms)
            {
                // Peaks are filtered on Conc being a number, but the values summed are PreConc.
                var chromPeaks = data.AllPeaks.Where(p => p.ChromId == chromatogram.Id && !double.IsNaN(p.Conc.Value)).ToList();
                var sumConc = chromPeaks.Sum(p => p.PreConc.Value);

                // Both ends are allowed: a sum of 98 or 102 passes, while 97.6 or 102.1 adds the
                // chromatogram number.
                if (sumConc < 98 || sumConc > 102)
                {
                    ccString += $"{chromatogram.Number},";
                }
            }

            // The note is written once with all flagged numbers, and the trailing comma is
            // trimmed, e.g. "1,3".
            if (!string.IsNullOrEmpty(ccString))
            {
                data.Extras.AddOrSet(new Extra { Group = "Notes", Key = _calcName + ErrorNormNot100, Value = string.Format(Properties.Resources.Gost10679NormNot100, ccString.TrimEnd(','))});
            }

            // The norm must equal 100 within 1e-5. ccString still holds the numbers from the first
            // check, so this note, written with another format string under the same Group and
            // Key, lists those numbers too.
            if (data.Package.AllChromatograms.Count() > 1)
            {
                foreach (var chrom in data.Package.AllChromatograms.Where(n => Math.Abs(n.ProcessQuantitation.Norm - 100) > 0.00001))
                {
                    ccString += $"{chrom.Number},";

                    if (!string.IsNullOrEmpty(ccString))
                    {
                        data.Extras.AddOrSet(new Extra
                        {
                            Group = "Notes",
                            Key = _calcName + ErrorNormNot100,
                            Value = string.Format(Properties.Resources.Gost10679NormNot100Perc,
                                ccString.TrimEnd(','))
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Builds one row per component name: its Conc in each chromatogram, the spread (maximum
        /// minus minimum), the limit taken from RepeatabilityNorms at the mean Conc, and the
        /// verdict. Components with no matching norm row are marked unnormed and listed in a
        /// warning.
        /// </summary>
        private static ReportSubSection CheckRepeatability2(
            CombineData data, CombineSettings settings,
            List<PeakWrapper> allPeaks, List<Chromatogram.Model.Chromatogram> chromatograms, bool isOutputNullComponents)
        {
            // The basis only chooses the header and warning text; the values in this table always
            // come from peak.Conc.
            var concType = CombineBase.GetValue(settings.Calculations, _calcName, ConcType10679Const, Gost10679ConcType.Mass);
            // "R" shows the range and limit unrounded. Any other value is a numeric format applied
            // to the per-chromatogram cells.
            var roundString = CombineBase.GetValue(settings.Calculations, _calcName, "CommonRounding", "F5"); // format for precision conclusion
            var concType1 = Welnovel.Analytic31.Combine.ConcType.Mass;
            var concTypeStr = Properties.Resources.Gost10679MassNote;
            if (concType == Gost10679ConcType.Mass)
            {
                // на основе концентрации в %масс
                concType1 = Welnovel.Analytic31.Combine.ConcType.Mass;
            }
            if (concType == Gost10679ConcType.Molar)
            {
                // на основе концентрации в %об
                concType1 = Welnovel.Analytic31.Combine.ConcType.Molar;
                concTypeStr = Properties.Resources.Gost10679MolarNote;
            }
            var concLine = CombineHelper.GetConcHeader(concType1, Welnovel.Analytic31.Combine.ConcUnit.Percent);

            var report = new ReportSubSection
            {
                Name = Properties.Resources.Gost10679ConvergenceControl,
                Id = "CtrlConv",
                Style = TableStyle.Horizontal,
                SimpleHeaders = new List<string>
                {
                    Properties.Resources.CommonComponent
                },
                IsNumerableMessages = false,
                Table = new ReportTable()
            };

            foreach (var chrom in chromatograms)
            {
                report.SimpleHeaders.Add($"#{chrom.Number}, {concLine}");
            }
            report.SimpleHeaders.Add(Properties.Resources.CommonRange + ", " + concLine);
            report.SimpleHeaders.Add(Properties.Resources.CommonRangeNorm + ", " + concLine);
            report.SimpleHeaders.Add(Properties.Resources.CommonAcceptability);

            var chromCount = chromatograms.Count;
            var isAllAcceptable = true;
            
            // Used only for the distinct names; each group's peaks are queried again from allPeaks
            // below.
            var groupPeaks = allPeaks.GroupBy(p => p.Name);

            var warns = new List<string>();

            foreach (var group in groupPeaks)
            {
                var peaks = new List<PeakWrapper>();

                if (isOutputNullComponents)
                {
                    peaks = allPeaks.Where(p => p.Name == group.Key).OrderBy(n => n.ChromNumber).ToList();
                }
                else
                {
                    // When zero components are hidden, only peaks with Conc > 0 are kept, and a
                    // name with none of them gets no row.
                    peaks = allPeaks.Where(p => p.Name == group.Key & p.Conc.Value > 0).OrderBy(n => n.ChromNumber).ToList();

                    if (peaks.Count == 0)
                    {
                        continue;
                    }
                }
                // Pads the list so that the row has one cell per chromatogram. Each padding
                // wrapper takes the number of a chromatogram that lacks this component and an
                // empty DeltaValue, and it takes part in the average, maximum and minimum below.
                if (peaks.Count < chromatograms.Count)
                {
                    // not all component are in all chrom.
                    // need to add component result for all chrom.
                    var peakChromIds = new HashSet<int>(peaks.Select(p => p.ChromNumber));
                    var notSetChromatograms = chromatograms.Where(chrom => !peakChromIds.Contains(chrom.Number)).Select(chrom => chrom.Number).ToList();

                    foreach (var chromNumber in notSetChromatograms)
                    {
                        var peakWrapper = new PeakWrapper
                        {
                            ChromNumber = chromNumber,
                            Conc = new DeltaValue(),
                            ConcMass2 = new DeltaValue(),
                            ConcMolar2 = new DeltaValue(),
                        };
                        peaks.Add(peakWrapper);
                    }
                }
                peaks = peaks.OrderBy(n => n.ChromNumber).ToList();
                // The mean chooses the norm row, so a component averaging 2.05 uses the 1–3 row.
                var conc = peaks.Average(p => p.Conc.Value);
                double x_average;

                // x_average actually holds the spread, not an average. For example, values 2.10,
                // 2.00 and 2.05 give 0.10.
                var x_max1 = peaks.Max(p => p.Conc.Value);
                var x_min1 = peaks.Min(p => p.Conc.Value);
                x_average = x_max1 - x_min1;
                
                // With no matching row, the verdict stays unnormed, the name goes into warns and
                // isAllAcceptable is not changed.
                var r = RepeatabilityNorms.FirstOrDefault(r => conc > r.Min && conc <= r.Max);

                
                var acceptability = Properties.Resources.CommonUnnormed;
                var rResult = new DeltaValueRounded(x_average, x_average, 2).Delta;
                double R = double.NaN;
                double reproducibility = double.NaN;
                
                if (r != null)
                {
                    // Worked example at c = 2.05: the limit is 0.057*2.05+0.0079 = 0.12475. It is
                    // kept as is for one or two chromatograms and multiplied by 1.19494… for
                    // exactly three, giving about 0.14907. More than three uses the other factor.
                    reproducibility = r.Rk * conc + r.Rb;
                    if (chromCount == 3)
                    {
                        reproducibility *= 1.1949458483754514;
                    }
                    if (chromCount > 3)
                    {
                        reproducibility *= 1.3104693140794224;
                    }

                    // The spread and the limit are compared only after both have been rounded by
                    // DeltaValueRounded with argument 2.
                    R = new DeltaValueRounded(reproducibility, reproducibility, 2).Delta;
                    acceptability = CombineHelper.GetAcceptability(rResult <= R);
                    if (acceptability == Properties.Resources.CommonUnacceptable)
                    {
                        isAllAcceptable = false;
                    }
                }
                else
                {
                    warns.Add(group.Key);
                }
                // "R" replaces only what is displayed; the verdict above was already decided from
                // the rounded values.
                if (roundString == "R")
                {
                    R = reproducibility;
                    rResult = x_average;
                }

                // Row layout: name, one cell per chromatogram in chromatogram-number order,
                // spread, limit, verdict. This matches the header order built above.
                var cells = new Cells(new Cell(group.Key, CellStyle.Text, "R"));
                foreach (var peak in peaks)
                {
                    cells.AddCell(peak.Conc.Value, roundString);
                }
                cells.AddCell(rResult, CellStyle.Highlighted, "R");
                cells.AddCell(R, CellStyle.Highlighted, "R");
                cells.AddCell(acceptability, "R");
                report.Table.Add(cells);
            }

            if (warns.Count > 0)
            {
                // Underscores are removed from the formatted warning text.
                report.Messages = new Cells(string.Format(Properties.Resources.Gost10679RepeatabilityWarn, string.Join(", ", warns), concTypeStr).Replace("_", ""));

            }
            // True unless a component with a matching norm row fails, so unnormed components
            // cannot make the result false.
            data.AddResult(_calcName, isAllAcceptable);

            return report;
        }

        /// <summary>
        /// For the selected chromatogram, compares each peak's passport value ConcStandard with its
        /// measured fraction on the chosen basis. The limit is Uk*c+Ub from RepeatabilityNorms at
        /// the measured value c. Returns null when no permanent peak carries a positive
        /// concentration.
        /// </summary>
        private static ReportSubSection CheckAccuracy(CombineData data, CombineSettings settings, List<PeakWrapper> allPeaks)
        {
            var concType = CombineBase.GetValue(settings.Calculations, _calcName, ConcType10679Const, Gost10679ConcType.Mass);
            var concType1 = Welnovel.Analytic31.Combine.ConcType.Mass;
            if (concType == Gost10679ConcType.Mass)
            {
                // на основе концентрации в %масс
                concType1 = Welnovel.Analytic31.Combine.ConcType.Mass;
            }
            if (concType == Gost10679ConcType.Molar)
            {
                // на основе концентрации в %об
                concType1 = Welnovel.Analytic31.Combine.ConcType.Molar;
            }

            var concLine = CombineHelper.GetConcHeader(concType1, Welnovel.Analytic31.Combine.ConcUnit.Percent);
            var roundFormat = CombineBase.GetRoundFormat(settings.Calculations, _calcName);

            var isRequired = false;
            // Scans the permanent peaks in integrable channels of all chromatograms; the first
            // positive concentration is enough to build the table.
            foreach (var cn in data.Package.AllChromatograms.ToArray()
                .SelectMany(chromatogram => chromatogram.Channels
                    .Where(c => c.IsIntegrable)
                    .SelectMany(channel => channel.Peaks.Where(p => p.IsPermanent && p.Calculation.Concentration.Value > 0))))
            {
                isRequired = ((DeltaValue)cn.Concentration).Value > 0;
                if (isRequired)
                {
                    break;
                }
            }
            if (!isRequired)
            {
                return null;
            }

            var report = new ReportSubSection
            {
                Name = Properties.Resources.CommonAccuracyСontrol,
                Id = "CtrlAcc",
                Style = TableStyle.Horizontal,
                SimpleHeaders = new List<string>
                {
                    Properties.Resources.CommonComponent, 
                    Properties.Resources.CommonPassportValue + ", " + concLine, 
                    Properties.Resources.CommonMeasuredValue + ", " + concLine, 
                    Properties.Resources.CommonRange + ", " + concLine, 
                    Properties.Resources.CommonRangeNorm + ", " + concLine,
                    Properties.Resources.CommonAcceptability,
                },
                Table = new ReportTable()
            };
            var warns = new List<string>();

            // One row per peak of the selected chromatogram only.
            foreach(var ap in allPeaks.Where(p => p.ChromId == data.Package.Chromatogram.Id))
            {
                // Measured value by basis: Molar uses ConcMolar2, Mass uses ConcMass2, any other
                // value uses Conc2. The same choice is repeated in the next line for conc2.
                var cm = Math.Abs(ap.ConcStandard.Value - 
                    (concType == Gost10679ConcType.Molar ? ap.ConcMolar2.Value : (concType == Gost10679ConcType.Mass ? ap.ConcMass2.Value : ap.Conc2.Value) ));
                var conc2 = (concType == Gost10679ConcType.Molar ? ap.ConcMolar2.Value : (concType == Gost10679ConcType.Mass ? ap.ConcMass2.Value : ap.Conc2.Value) );

                var r = RepeatabilityNorms.FirstOrDefault(r => conc2 > r.Min && conc2 <= r.Max);
                // Starts as acceptable, so a peak with no matching norm row keeps that verdict
                // with an NaN limit, and its name is also added to the warning.
                var acceptability = Properties.Resources.CommonAcceptable;
                // Example: measured 0.050 against passport 0.055 gives a difference of 0.005. The
                // 0.005–0.1 row gives 0.209*0.05+0.00025 = 0.0107, which rounds to 0.011 under
                // "G2", so 0.005 <= 0.011 is acceptable.
                var x_r_1 = cm.Round("G2").ToDouble();
                var R = double.NaN;
                if (r != null)
                {
                    R = (r.Uk * conc2 + r.Ub).Round("G2").ToDouble();
                    acceptability = CombineHelper.GetAcceptability(x_r_1 <= R);
                }
                else
                {
                    warns.Add(ap.Name);
                }
                report.Table.Add(
                    new Cells(
                        new Cell(ap.Name, "R"),
                        new Cell(ap.ConcStandard.Value, "R"),
                        new Cell(conc2, roundFormat),
                        new Cell(x_r_1, "G2"),
                        new Cell(R, "G2"),
                        new Cell(acceptability, "R")
                    ));
            }

            if (warns.Count > 0)
            {
                report.Messages = new Cells(string.Format(Properties.Resources.Gost10679AccuracyWarn, string.Join(", ", warns), concLine).Replace("_","") );

            }

            return report;
        }

        /// <summary>
        /// For the selected chromatogram, collects the names whose ConcMass2 or ConcMolar2 falls
        /// outside the tabulated range. Each non-empty list is stored as an extra keyed by
        /// _calcName plus a suffix, without a Group.
        /// </summary>
        private static void CheckConcentrationRange(CombineData data, List<PeakWrapper> allPeaks)
        {
            var concMass2Error = "";
            var concMolar2Error = "";

            foreach (var peak in allPeaks.Where(p => p.ChromId == data.Package.Chromatogram.Id))
            {
                // Peaks that lack either converted fraction are skipped.
                if ((peak.ConcMass2 != null) && (peak.ConcMolar2 != null))
                {
                    var KVPconcMass = ConcentrationMassRange.FirstOrDefault(r => CombineBase.IsRefSynonim(data, Id, peak.Name, r.Key));
                    var KVPconcMolar = ConcentrationMolarRange.FirstOrDefault(r => CombineBase.IsRefSynonim(data, Id, peak.Name, r.Key));
                    // A default KeyValuePair has a null Key, so a component that matches no entry
                    // in either dictionary is not checked at all.
                    if ((KVPconcMass.Key != null) && (KVPconcMolar.Key != null))
                    {
                        // Example: a peak matched to the first entry with ConcMass2 = 2.5 exceeds
                        // the mass upper bound 2.00 and is listed. If its ConcMolar2 is 2.5, that
                        // stays within the molar bound 6.00.
                        if ((peak.ConcMass2.Value < KVPconcMass.Value[0])||(peak.ConcMass2.Value > KVPconcMass.Value[1]))
                        {
                            concMass2Error = concMass2Error + peak.Name + ", ";
                        }
                        if ((peak.ConcMolar2.Value < KVPconcMolar.Value[0]) || (peak.ConcMolar2.Value > KVPconcMolar.Value[1]))
                        {
                            concMolar2Error = concMolar2Error + peak.Name + ", ";
                        }
                    }
                }
            }
            if (!string.IsNullOrEmpty(concMass2Error))
            {
                // Trimming spaces and then commas removes the trailing ", " left by the loop.
                concMass2Error = concMass2Error.Trim(' ').Trim(',');
                data.Extras.AddOrSet(new Extra { Key = _calcName + ErrorMassOutOfRange, Value = string.Format(Properties.Resources.Gost10679ConcOutOfRangeMass, concMass2Error) });
            }
            if (!string.IsNullOrEmpty(concMolar2Error))
            {
                concMolar2Error = concMolar2Error.Trim(' ').Trim(',');
                data.Extras.AddOrSet(new Extra { Key = _calcName + ErrorMolarOutOfRange, Value = string.Format(Properties.Resources.Gost10679ConcOutOfRangeMolar, concMolar2Error) });
            }
        }

        /// <summary>
        /// Builds the composition table for the selected chromatogram: the mass, molar and volume
        /// fraction of each component with its uncertainty. Message lines follow for components
        /// with no norm row, no molar mass or no density. otherConcType names the basis derived
        /// from the chosen one and is used in the molar-mass message.
        /// </summary>
        private static ReportSubSection CalcUncertainty(CombineData data, CombineSettings settings, List<PeakWrapper> allPeaks, bool isOutputNullComponents)
        {
            var concType = CombineBase.GetValue(settings.Calculations, _calcName, ConcType10679Const, Gost10679ConcType.Mass);
            var roundString = CombineBase.GetValue(settings.Calculations, _calcName, "CommonRounding", "F5");
            var concType1 = Welnovel.Analytic31.Combine.ConcType.Mass;
            var otherConcType = Properties.Resources.Gost10679Molars;
            if (concType == Gost10679ConcType.Mass)
            {
                // на основе концентрации в %масс 
                concType1 = Welnovel.Analytic31.Combine.ConcType.Mass;
            }
            if (concType == Gost10679ConcType.Molar)
            {
                // на основе концентрации в %об
                concType1 = Welnovel.Analytic31.Combine.ConcType.Molar;
                otherConcType = Properties.Resources.Gost10679Mass;
            }
            var concLine = CombineHelper.GetConcHeader(concType1, Welnovel.Analytic31.Combine.ConcUnit.Percent);
            var reportSubsection = new ReportSubSection
            {
                Name = Properties.Resources.Gost10679NormComposition,
                Style = TableStyle.Horizontal,
                Id = "IndComp",
                IsNumerableMessages = false,
                SimpleHeaders = new List<string>
                {
                    Properties.Resources.CommonComponent,
                    Properties.Resources.Gost10679MassFraction,
                    Properties.Resources.Gost10679UwMass,
                    Properties.Resources.Gost10679MolarFraction,
                    Properties.Resources.Gost10679UxMolar,
                    Properties.Resources.Gost10679VolumeFraction,
                    Properties.Resources.Gost10679UvVolume
                },
                Table = new ReportTable(),
                Messages = new Cells()

            };
            var notInRefMolarMassError = new List<string>();
            var notInRefDensityError = new List<string>();
            var notInRefError = new List<string>();
            var unDeterminedUncertErr = new List<string>();

            // When zero components are hidden, a peak is dropped only if none of its three
            // converted fractions is positive. This reassigns only the local list.
            if (!isOutputNullComponents)
            {
                allPeaks = allPeaks.Where(c => c.ConcMass2.Value > 0 || c.ConcMolar2.Value > 0 || c.ConcVolume2.Value > 0).ToList();
            }
            foreach (var peak in allPeaks.Where(p => p.ChromId == data.Package.Chromatogram.Id))
            {
                // These literal names equal Id plus the NotInRef suffixes written by
                // GetMolarMassVolumeConc.
                if (CombineHelper.IsExtraExist(peak.Extras, "Gost10679_2019NotInRefMolarMass")) notInRefMolarMassError.Add(peak.Name);
                if (CombineHelper.IsExtraExist(peak.Extras, "Gost10679_2019NotInRefDensity")) notInRefDensityError.Add(peak.Name);
                if (CombineHelper.IsExtraExist(peak.Extras, "Gost10679_2019NotInRef")) notInRefError.Add(peak.Name);

                var norms = new List<Gost31369Repeatability>();
                var concUncerts = new List<DeltaValueRounded>();
                var uncerts = new List<double>();
                // Appends exactly three entries to each list, in the order mass, molar, volume.
                // The checks and UncertaintyReportSectionHelper2 index 0 to 2 by that order.
                UncertaintyReportSectionHelper1(norms, concUncerts, uncerts, peak, concType);

                // Warns only when the mass or the molar row is missing, because the volume
                // uncertainty reuses one of those two rows.
                if ((norms[0] == null) || (norms[1] == null))
                {
                    unDeterminedUncertErr.Add(peak.Name);
                }
                UncertaintyReportSectionHelper2(roundString, concUncerts, reportSubsection, peak);
            }
            // The general note always comes first among the messages.
            reportSubsection.Messages.AddCell(Properties.Resources.Gost10679Note, "R");
            if (unDeterminedUncertErr.Count > 0)
            {
                reportSubsection.Messages.AddCell(string.Format(Properties.Resources.Gost10679UncertWarn, string.Join(", ", unDeterminedUncertErr), concLine).Replace("_", ""), "R");
            }
            if (notInRefMolarMassError.Count > 0)
                reportSubsection.Messages.AddCell(string.Format(Properties.Resources.Gost10679NoMolarMass, string.Join(", ", notInRefMolarMassError), otherConcType), "R");
            if (notInRefDensityError.Count > 0)
                reportSubsection.Messages.AddCell(string.Format(Properties.Resources.Gost10679NoDensity, string.Join(", ", notInRefDensityError)), "R");

            return reportSubsection;
        }
        
        /// <summary>
        /// Lays chromatogram file names into three columns, filled top to bottom. The list is
        /// padded with empty names to a multiple of three. Example: 7 files are padded to 9, so
        /// maxRows is 3; row 0 shows files 0, 3 and 6, and row 2 shows 2, 5 and an empty cell. With
        /// no chromatograms the table has no rows.
        /// </summary>
        private static ReportSubSection OutputChromatograms(
            IEnumerable<Welnovel.Chromatogram.Model.Chromatogram> chromatograms, string name, string id)
        {
            var reportSubSection = new ReportSubSection
            {
                Id = id,
                Name = name,
                Style = TableStyle.NoHeader
            };

            // The provider text is unprefixed and reduced to its file name, without the directory.
            var chromFileNames = chromatograms.Select(c => Path.GetFileName(Utils.UnPrefix(c.Provider))).ToList();
            while (chromFileNames.Count % 3 != 0)
            {
                chromFileNames.Add("");
            }

            var reportTable = new ReportTable();

            int maxRows = chromFileNames.Count / 3;
            for (int rows = 0; rows < maxRows; rows++)
            {
                var rowCells = new Cells();
                for (int cols = 0; cols < 3; cols++)
                    rowCells.AddCell(chromFileNames[rows + cols * maxRows] + "&nbsp;&nbsp;&nbsp;", "R");
                reportTable.Add(rowCells);
            }

            reportSubSection.Table = reportTable;

            return reportSubSection;
        }
        
        /// <summary>
        /// For one peak, finds the norm rows for ConcMass2 and ConcMolar2 and sets each uncertainty
        /// to Uk*c+Ub. The volume uncertainty scales the chosen basis's uncertainty by
        /// ConcVolume2/c. Example, mass basis: ConcMass2 = 5 gives 0.324, and ConcVolume2 = 6 gives
        /// 0.324*6/5 = 0.3888. Any basis other than Mass uses the molar values.
        /// </summary>
        public static void UncertaintyReportSectionHelper1(
            List<Gost31369Repeatability> norms, List<DeltaValueRounded> concUncerts, List<double> uncerts,
            PeakWrapper peak,
            Gost10679ConcType concType)
        {
            var norm12 = RepeatabilityNorms.FirstOrDefault(r => peak.ConcMass2.Value > r.Min && peak.ConcMass2.Value <= r.Max);
            var norm22 = RepeatabilityNorms.FirstOrDefault(r => peak.ConcMolar2.Value > r.Min && peak.ConcMolar2.Value <= r.Max);

            // Each result starts with an NaN delta, so a missing norm row leaves NaN there, which
            // UncertaintyReportSectionHelper2 tests for.
            var concMass2Result = new DeltaValueRounded(peak.ConcMass2.Value, double.NaN, 0);
            var concMolar2Result = new DeltaValueRounded(peak.ConcMolar2.Value, double.NaN, 0);
            var concVolume2Result = new DeltaValueRounded(peak.ConcVolume2.Value, double.NaN, 0);

            var uncertMass = double.NaN;
            var uncertMolar = double.NaN;
            var uncertVolume = double.NaN;
            if (norm12 != null)
            {
                uncertMass = norm12.Uk * peak.ConcMass2.Value + norm12.Ub;
                concMass2Result.Set(peak.ConcMass2.Value, uncertMass);
            }

            if (norm22 != null)
            {
                uncertMolar = norm22.Uk * peak.ConcMolar2.Value + norm22.Ub;
                concMolar2Result.Set(peak.ConcMolar2.Value, uncertMolar);
            }

            // A zero basis value matches no row, because every Min is at least 0.005, so the
            // division below is not reached with c = 0.
            var concDefualt = concType == Gost10679ConcType.Mass ? peak.ConcMass2.Value : peak.ConcMolar2.Value;
            var defaultNorm = concType == Gost10679ConcType.Mass ? norm12 : norm22;
            if (defaultNorm != null)
            {
                uncertVolume = ((defaultNorm.Uk * concDefualt + defaultNorm.Ub) * peak.ConcVolume2.Value) / concDefualt;
                concVolume2Result.Set(peak.ConcVolume2.Value, uncertVolume);
            }

            norms.Add(norm12);
            norms.Add(norm22);
            norms.Add(defaultNorm);
            concUncerts.Add(concMass2Result);
            concUncerts.Add(concMolar2Result);
            concUncerts.Add(concVolume2Result);
            uncerts.Add(uncertMass);
            uncerts.Add(uncertMolar);
            uncerts.Add(uncertVolume);
        }

        /// <summary>
        /// Adds one row to the composition table from the three DeltaValueRounded entries in
        /// UncertaintyReportSectionHelper1 order. There are three layouts: raw values when rounding
        /// is "R", string cells when any uncertainty is NaN, and otherwise value and uncertainty
        /// cells built from the same rounded result.
        /// </summary>
        public static void UncertaintyReportSectionHelper2(
            string rouding,
            List<DeltaValueRounded> concUncerts,
            ReportSubSection reportSubSection,
            PeakWrapper peak)
            {
            // "R" shows the unrounded fractions and DeltaSource, the uncertainty before rounding.
            if (rouding == "R")
            {
                
                reportSubSection.Table.Add(
                    new Cells(
                        new Cell(peak.Name, "R"),
                        new Cell(peak.ConcMass2.Value, "R"),
                        new Cell(concUncerts[0].DeltaSource, "R"),
                        new Cell(peak.ConcMolar2.Value, "R"),
                        new Cell(concUncerts[1].DeltaSource, "R"),
                        new Cell(peak.ConcVolume2.Value, "R"),
                        new Cell(concUncerts[2].DeltaSource, "R")
                    ));
            }
            else
                if (double.IsNaN(concUncerts[0].Delta) | double.IsNaN(concUncerts[1].Delta) | double.IsNaN(concUncerts[2].Delta))
                {
                    var concMass2String = "";
                    var concMolar2String = "";
                    var concVolume2String = "";
                    if (double.IsNaN(concUncerts[0].Delta))
                    {
                        concMass2String = NanCheck(peak.ConcMass2.Value, rouding);
                    }
                    else
                    {
                        concMass2String = concUncerts[0].ValueString;
                    }

                    if (double.IsNaN(concUncerts[1].Delta))
                    {
                        concMolar2String = NanCheck(peak.ConcMolar2.Value, rouding);
                    }
                    else
                    {
                        concMolar2String = concUncerts[1].ValueString;
                    }

                    if (double.IsNaN(concUncerts[2].Delta))
                    {
                        concVolume2String = NanCheck(peak.ConcVolume2.Value, rouding);
                    }
                    else
                    {
                        concVolume2String = concUncerts[2].ValueString;
                    }

                    reportSubSection.Table.Add(
                        new Cells(
                            new Cell(peak.Name, "R"),
                            new Cell(concMass2String, "R"),
                            new Cell(concUncerts[0]),
                            new Cell(concMolar2String, "R"),
                            new Cell(concUncerts[1]),
                            new Cell(concVolume2String, "R"),
                            new Cell(concUncerts[2])
                        ));
                }
                else
                {
                    reportSubSection.Table.Add(
                        new Cells(
                            new Cell(peak.Name, "R"),
                            new Cell(concUncerts[0], true),
                            new Cell(concUncerts[0]),
                            new Cell(concUncerts[1], true),
                            new Cell(concUncerts[1]),
                            new Cell(concUncerts[2], true),
                            new Cell(concUncerts[2])
                        ));
                }
        }

        /// <summary>
        /// Formats value with the given format string and returns an empty string for NaN, e.g.
        /// 1.234567 with "F5" gives "1.23457". UncertaintyReportSectionHelper2 calls it only when
        /// rounding is not "R".
        /// </summary>
        public static string NanCheck(double value, string rounding)
        {
            var result = "";
            
                if (!double.IsNaN(value))
                {
                    result = value.ToString(rounding);
                }

            return result;
        }

        /// <summary>
        /// For each chromatogram, converts Conc2 (and Conc) from the chosen basis to the others in
        /// two passes: the first sums the normalisation denominators, the second writes the
        /// fractions. Mass basis: x = 100*(w/M)/Σ(w/M) and v = 100*(w/ρ)/Σ(w/ρ). Molar basis: w =
        /// 100*x*M/Σ(xM) and v = 100*(xM/ρ)/Σ(xM/ρ). Example: mass 50/50 with M 30 and 60 gives
        /// molar 66.67/33.33.
        /// </summary>
        public static void GetMolarMassVolumeConc(CombineData data, CombineSettings settings, string id, List<PeakWrapper> allPeaks)
        {
            // In this method the basis falls back to Molar when the parameter is absent.
            var concType = CombineBase.GetValue(settings.Calculations, _calcName, ConcType10679Const, Gost10679ConcType.Molar);
            var groupedPeaks = allPeaks.GroupBy(g => g.ChromId);
            
            foreach (var group in groupedPeaks)
            {
                if (group != null)
                {
                    var sumMass = 0d;
                    var sumMolar = 0d;
                    var sumConcMol = 0d;
                    var sumConcLiq = 0d;
                    //В первом цикле мы собираем суммы для нормировки
                        foreach (var peak in allPeaks.Where(p => p.ChromId == group.Key))
                    {
                        // A non-positive molar mass or density becomes NaN here. Adding one NaN
                        // turns that chromatogram's sum into NaN, so every fraction divided by
                        // that sum is NaN too.
                        var molarMass = peak.MolarMass(Id, 0);
                        var density = peak.Extras.GetExtraValue(id + Density, "0").ToDoubleSafe();
                        if (molarMass <= 0) molarMass = double.NaN;
                        if (density <= 0) density = double.NaN;
                        if (concType == Gost10679ConcType.Mass)
                        {
                            // In mass mode, sumMass gathers Σ(Conc2/M) and sumMolar gathers
                            // Σ(Conc2/ρ).
                            sumMass = sumMass + (peak.Conc2.Value / molarMass);
                            sumMolar = sumMolar + (peak.Conc2.Value / density);
                        }
                        if (concType == Gost10679ConcType.Molar)
                        {
                            sumConcMol = sumConcMol + (peak.Conc2.Value * molarMass);
                            sumConcLiq = sumConcLiq + ((peak.Conc2.Value * molarMass) / density);
                        }
                    }
                    //Во втором цикле мы считаем те величины, которые используем в дальнейшем
                    foreach (var peak in allPeaks.Where(p => p.ChromId == group.Key))
                    {
                        var molarMass = peak.MolarMass(Id, 0);
                        var density = peak.Extras.GetExtraValue(id + Density, "0").ToDoubleSafe();
                        // The second pass reads molar mass and density again without replacing
                        // them by NaN. The flags go into the peak extras under Id plus a suffix.
                        if (density <= 0)
                        {
                                CombineHelper.AddOrSet(peak.Extras, Id + NotInRefDensity, true);
                            
                        }
                        if (molarMass <= 0 | double.IsNaN(molarMass))
                        {
                            CombineHelper.AddOrSet(peak.Extras, Id + NotInRefMolarMass, true);
                        }
                        if ((molarMass <= 0) || (density <= 0))
                        {
                            CombineHelper.AddOrSet(peak.Extras, Id + NotInRef, true);
                        }
                        if (concType == Gost10679ConcType.Mass)
                        {
                                // The basis's own fractions are copied from Conc and Conc2.
                                // ConcMolar is derived from Conc but divided by the sum built from
                                // Conc2.
                                peak.ConcMass = (DeltaValue)peak.Conc.Value;
                            peak.ConcMass2 = (DeltaValue)peak.Conc2.Value;
                                peak.ConcMolar = (100 * (peak.ConcMass / molarMass)) / sumMass;
                                peak.ConcMolar2 = (100 * (peak.ConcMass2 / molarMass)) / sumMass;
                                peak.ConcVolume2 = (100 * (peak.ConcMass2 / density)) / sumMolar;

                        }
                        if (concType == Gost10679ConcType.Molar)
                        {
                            peak.ConcMolar = (DeltaValue)peak.Conc.Value;
                            peak.ConcMolar2 = (DeltaValue)peak.Conc2.Value;
                            // The same Conc/Conc2 split holds in molar mode: ConcMass uses Conc,
                            // while its denominator sumConcMol comes from Conc2.
                            peak.ConcMass = (100 * peak.ConcMolar * molarMass) / sumConcMol;
                            peak.ConcMass2 = (100 * peak.ConcMolar2 * molarMass) / sumConcMol;
                            peak.ConcVolume2 = (100 * ((peak.ConcMolar2 * molarMass) / density)) / sumConcLiq;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// For peaks of the selected chromatogram, sets ConcMass2, ConcMolar2 and ConcVolume2 to
        /// the averages of ConcMass, ConcMolar and ConcVolume over all peaks with the same name. It
        /// then rescales them to sum to 100 within that chromatogram and gives those values to
        /// every same-named peak.
        /// </summary>
        private static void CalcAverageConc(List<PeakWrapper> allPeaks, CombineData data)
        {
            var sumConcMass = 0d;
            var sumConcMolar = 0d;
            var sumConcVolume = 0d;
            foreach (var peak in allPeaks)
            {
                if (peak.ChromId == data.Package.Chromatogram.Id)
                {
                var peaksFoAverage = allPeaks.Where(p => p.Name == peak.Name);
                if (peaksFoAverage.Any())
                {
                    // The average covers all same-named peaks once any of them has a positive
                    // value, e.g. 2.0 and 2.2 give 2.1. If none is positive, the result is 0.
                    peak.ConcMass2 = (DeltaValue) ((peaksFoAverage.Any(p => p.ConcMass?.Value > 0))
                        ? peaksFoAverage.Average(p => p.ConcMass.Value)
                        : 0);
                    peak.ConcMolar2 = (DeltaValue) ((peaksFoAverage.Any(p => p.ConcMolar?.Value > 0))
                        ? peaksFoAverage.Average(p => p.ConcMolar.Value)
                        : 0);
                    peak.ConcVolume2 = (DeltaValue) ((peaksFoAverage.Any(p => p.ConcVolume?.Value > 0))
                        ? peaksFoAverage.Average(p => p.ConcVolume.Value)
                        : 0);

                    sumConcMass = sumConcMass + peak.ConcMass2.Value;
                    sumConcMolar = sumConcMolar + peak.ConcMolar2.Value;
                    sumConcVolume = sumConcVolume + peak.ConcVolume2.Value;
                        }
                    }
            }

            foreach (var peak in allPeaks)
            {
                if ((peak.ChromId == data.Package.Chromatogram.Id) &&
                    (peak.ConcMass2 != null) &&
                    (peak.ConcMolar2 != null) &&
                    (peak.ConcVolume2 != null))
                {
                    // Rescaling example: with a sum of 98, the value 2.1 becomes 100*2.1/98 ≈
                    // 2.1429.
                    peak.ConcMass2.Value = (100 * peak.ConcMass2.Value) / sumConcMass;
                    peak.ConcMolar2.Value = (100 * peak.ConcMolar2.Value) / sumConcMolar;
                    peak.ConcVolume2.Value = (100 * peak.ConcVolume2.Value) / sumConcVolume;
                }
            }

            foreach (var group in allPeaks.GroupBy(p => p.Name))
            {
                var peaks = allPeaks.Where(p => p.Name == group.Key);
                // Only names present in the selected chromatogram pass their values on; other
                // names keep theirs.
                var roundedPeak = peaks.FirstOrDefault(p => (p.ChromId == data.Package.Chromatogram.Id));
                if (roundedPeak != null)
                {
                    foreach (var peak in peaks)
                    {
                        peak.ConcMass2 = roundedPeak.ConcMass2;
                        peak.ConcMolar2 = roundedPeak.ConcMolar2;
                        peak.ConcVolume2 = roundedPeak.ConcVolume2;
                    }
                }
            }
        }
    }
}
