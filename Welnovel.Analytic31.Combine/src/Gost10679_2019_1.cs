/*
 * Builds the report section for one calculation over a set of repeated chromatograms. It checks
 * that each run's concentrations sum to about 100 %. It then turns the working concentration (mass
 * or molar, chosen by the Gost10679ConcType parameter) into mass, molar and volume fractions, and
 * checks repeatability between runs, fraction ranges, uncertainty and, where reference peaks
 * exist, accuracy. GetReportSection fixes the order: reference data must be on the peaks before
 * GetMolarMassVolumeConc reads molar mass and density, and that method must run before the steps
 * that read ConcMass2, ConcMolar2 and ConcVolume2. The static _calcName, set first, keys every
 * setting and extra the private steps touch.
 */
using Welnovel.Analytic31.Combine.Base;
using Welnovel.Analytic31.Combine.Properties;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Chromatogram.Model;
using Welnovel.ReportHelper;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using static Welnovel.Analytic31.Combine.Properties.Resources;

namespace Welnovel.Analytic31.Combine.Calculations
{
    /// <summary>
    /// All members are static. The only state kept between calls is _calcName, so the private steps
    /// depend on GetReportSection having set it.
    /// </summary>
    public class Gost10679_2019_1
    {
        /// <summary>
        /// Used as the settings key and as the prefix of the per-peak flag extras (Id + NotInRef
        /// and the like), so renaming it changes those keys.
        /// </summary>
        public const string Id = "Gost10679_2019_1";
        public const int Version = 1;

        /// <summary>
        /// Concentration bands used by every lookup in this class, always as value &gt; Min
        /// &amp;&amp; value &lt;= Max. A value of 0.1 therefore falls in the first row, and
        /// 0.1000001 falls in the second. Values at or below 0.005, or above 99.98, match no row
        /// and lead to NaN limits and warnings. The bands touch end to end, so a value matches at
        /// most one row.
        /// </summary>
        private static readonly List<Gost31369Repeatability> RepeatabilityNorms = new List<Gost31369Repeatability>
        {
            new Gost31369Repeatability {Min = 0.005, Max = 0.1, Rk = 0.15, Rb = 0.0002, Uk = 0.209, Ub = 0.00025},
            new Gost31369Repeatability {Min = 0.1, Max = 0.3, Rk = 0.054, Rb = 0.0096, Uk = 0.075, Ub = 0.0135},
            new Gost31369Repeatability {Min = 0.3, Max = 1.0, Rk = 0.064, Rb = 0.0036, Uk = 0.09, Ub = 0.005},
            new Gost31369Repeatability {Min = 1.0, Max = 3.0, Rk = 0.057, Rb = 0.0079, Uk = 0.08, Ub = 0.011},
            new Gost31369Repeatability {Min = 3.0, Max = 10.0, Rk = 0.04, Rb = 0.031,  Uk = 0.056, Ub = 0.044},
            new Gost31369Repeatability {Min = 10.0, Max = 30.0, Rk = 0.027, Rb = 0.164,  Uk = 0.037, Ub = 0.23},
            new Gost31369Repeatability {Min = 30.0, Max = 99.98, Rk = -0.006, Rb = 1.175, Uk = -0.009, Ub = 1.644},
        };

        /// <summary>
        /// Allowed ConcMass2 range per component as [lower, upper], both ends acceptable. Index 0
        /// is read as the lower bound and index 1 as the upper. Keys are matched to peak names
        /// through CombineBase.IsRefSynonim, not by string equality.
        /// </summary>
        private static readonly Dictionary<string, List<double>> ConcentrationMassRange = new Dictionary<string, List<double>>
        {
            { "метан", new List<double>{ 0.005, 2} },
            { "этан", new List<double>{ 0.005, 2} },
            { "этен", new List<double>{ 0.005, 2} },
            { "этин", new List<double>{ 0.005, 2} },
            { "пропин", new List<double>{ 0.005, 2} },
            { "пропан", new List<double>{ 0.01, 99.98} },
            { "пропен", new List<double>{ 0.01, 99.98} },
            {"и-бутан", new List<double>{ 0.01, 99.98} },
            { "н-бутан", new List<double>{ 0.01, 99.98} },
            { "бутены", new List<double>{ 0.01, 70} },
            { "бутадиент-1,3", new List<double>{ 0.01, 70} },
            { "циклопропан", new List<double>{ 0.005, 1} } };

        /// <summary>
        /// Same layout as ConcentrationMassRange, but it is applied to ConcMolar2. Several upper
        /// bounds differ from the mass table.
        /// </summary>
        private static readonly Dictionary<string, List<double>> ConcentrationMolarRange = new Dictionary<string, List<double>>
        {
            { "метан", new List<double>{ 0.005, 6} },
            { "этан", new List<double>{ 0.005, 4} },
            { "этен", new List<double>{ 0.005, 4} },
            { "этин", new List<double>{ 0.005, 4} },
            { "пропин", new List<double>{ 0.005, 4} },
            { "пропан", new List<double>{ 0.01, 99.98} },
            { "пропен", new List<double>{ 0.01, 99.98} },
            {"и-бутан", new List<double>{ 0.01, 99.98} },
            { "н-бутан", new List<double>{ 0.01, 99.98} },
            { "бутены", new List<double>{ 0.01, 70} },
            { "бутадиент-1,3", new List<double>{ 0.01, 70} },
            { "циклопропан", new List<double>{ 0.005, 1.5} } };

        /// <summary>
        /// Suffix appended to the id passed into GetMolarMassVolumeConc to find a peak's density
        /// extra.
        /// </summary>
        private const string Density = "Density20";
        /// <summary>
        /// The three error suffixes are appended to _calcName, so notes from different calculation
        /// instances use different keys in data.Extras.
        /// </summary>
        private const string ErrorNormNot100 = "ErrorNormNot100";
        private const string ErrorMassOutOfRange = "ErrorMassOutOfRange";
        private const string ErrorMolarOutOfRange = "ErrorMolarOutOfRange";
        private const string ConcType10679Const = "Gost10679ConcType";
        /// <summary>
        /// The NotInRef suffixes are appended to Id, not _calcName, and are stored as flags on each
        /// peak's own Extras.
        /// </summary>
        private const string NotInRef = "NotInRef";
        private const string NotInRefMolarMass = "NotInRefMolarMass";
        private const string NotInRefDensity = "NotInRefDensity";

        /// <summary>
        /// Holds the calcName of the current GetReportSection call. Every private step reads it
        /// when looking up settings and building extra keys.
        /// </summary>
        private static string _calcName;

        /// <summary>
        /// The CommonRounding value is a format string. The special value "R" is treated by
        /// CheckRepeatability2 and UncertaintyReportSectionHelper2 as "show unrounded values".
        /// </summary>
        public static CalculationSettings DefaultSettings()
        {
            return new CalculationSettings
            {
                Id = Id,
                Version = Version,
                IsActive = true,
                IsEnabled = true,
                Parameters = new System.Collections.ObjectModel.ObservableCollection<Parameter>
                {
                    new Parameter { Name = "CommonReference", IsLock = true, Action = ActionId.RefVersion, Value = Resources.CommonEmbedded },
                    new Parameter { Name = ConcType10679Const, Value = Gost10679ConcType.Mass },
                    new Parameter { Name = "CommonRounding", Value = "F5", Action = ActionId.ReportRounding, IsLock = true },
                    new Parameter { Name = "CommonNewPdfPage", Value = true },
                }
            };
        }

        public static ReportSection GetReportSection(CombineData data, CombineSettings settings, string calcName)
        {
            _calcName = calcName;
            var section = new ReportSection { Name = CombineHelper.GetName(_calcName), IsNewPdfPage = CombineBase.IsNewPage(settings.Calculations, _calcName), SubSections = new List<ReportSubSection>() };
            // Read once and passed down, so the repeatability and uncertainty tables agree on
            // whether components with zero concentration are shown.
            var isNullComponent = DataPreparation.IsOutputNullComponents;

            var allPeaks = new List<PeakWrapper>();
            // A current chromatogram Number of 0 returns an empty section before any peak work, so
            // nothing is added to data's results.
            if (data.Package.Chromatogram.Number == 0)
            {
                return section.ReturnEmptySection(NotSelectedChromatograms);
            }
            // Sorted by Number, so the repeatability columns follow run numbers.
            var allChromatograms = data.Package.AllChromatograms
                .OrderBy(n => n.Number).ToList();

            allPeaks = data.AllPeaks;
            // From here on, the normalized list is what the steps use. CheckConcentrationSum reads
            // data.AllPeaks directly instead.
            allPeaks = CombineHelper.GetAllNormalizedPeaks(allPeaks);

            var extrasNames = new[] { "MolarMass", "Extras" };
            // Attaches the MolarMass and Extras reference data to the peaks.
            // GetMolarMassVolumeConc reads these, so this call has to come first.
            CombineHelper.GetReferenceData(data, settings.Calculations, Id, _calcName, extrasNames, allPeaks);
            section.AddSubSection(CombineHelper.CheckRefComponents(settings, Id, _calcName, allPeaks));
            CheckConcentrationSum(data);
            // Fills ConcMass2, ConcMolar2 and ConcVolume2 for every peak. The repeatability,
            // range, uncertainty and accuracy steps below all depend on these.
            GetMolarMassVolumeConc(data, settings, Id, allPeaks);

            section.AddSubSection(CombineHelper.GetCalculationSettingsForReport(settings, _calcName));
            CombineHelper.AddSubSection(section, OutputChromatograms(data.Package.AllChromatograms.ToList(), Resources.Mi2024DataAnalysisChroms, "CalcChr"), settings, _calcName, Resources.Mi2024DataAnalysisChroms);
            section.AddSubSection(CheckConcentrationSumNote(data));
            section.AddSubSection(CheckRepeatability2(data, settings, allPeaks, allChromatograms, isNullComponent));
            // Adds no subsection of its own. Its findings are stored in data.Extras.
            CheckConcentrationRange(data, allPeaks);
            section.AddSubSection(CalcUncertainty(data, settings, allPeaks, isNullComponent));
            // Returns null when no reference peaks with a positive concentration exist, and then
            // the subsection is left out.
            var accReportSubSection = CheckAccuracy(data, settings, allPeaks);
            if (accReportSubSection != null)
            {
                section.AddSubSection(accReportSubSection);
            }

            CombineHelper.AddErrors2ReportSection(data, _calcName, section);

            foreach (var peakWrapper in allPeaks)
            {
                peakWrapper.AddExtra("ConcVolumeLiq", peakWrapper.ConcVolume2.Value);
            }
            CombineBase.OutputTestData(data, settings.IsTestMode, allPeaks, Id);

            data.AddAllPeaksResult(_calcName, allPeaks);
            return section;
        }

        /// <summary>
        /// Looks up the sum note stored by CheckConcentrationSum and wraps it as a message-only
        /// subsection. It returns null when no note was written.
        /// </summary>
        private static ReportSubSection CheckConcentrationSumNote(CombineData data)
        {
            var notNorm100Ext = data.Extras.FirstOrDefault(m => m.Group == "Notes" && m.Key == _calcName + ErrorNormNot100);
            if (notNorm100Ext?.Value != null)
            {
                return new ReportSubSection()
                {
                    Messages = new Cells(data.Extras.FirstOrDefault(m => m.Group == "Notes" && m.Key == _calcName + ErrorNormNot100)?.Value)
                };
            }

            return null;
        }

        /// <summary>
        /// For each chromatogram, sums PreConc over peaks whose Conc is not NaN. Runs whose sum
        /// lies outside 98..102 are listed. For example, sums of 99.5, 97.8 and 100.1 for runs 1, 2
        /// and 3 give the list "2", which is formatted into the Gost10679NormNot100 note.
        /// </summary>
        private static void CheckConcentrationSum(CombineData data)
        {
            var notNormString = "";
            foreach (var chromatogram in data.Package.AllChromatograms)
            {
                var one = data.AllPeaks.Where(p => p.ChromId == chromatogram.Id && !double.IsNaN(p.Conc.Value)).ToList();
                var localSum = one.Sum(p => p.PreConc.Value);
                if (localSum < 98 || localSum > 102)
                {
                    notNormString += $"{chromatogram.Number},";
                }
            }

            if (!string.IsNullOrEmpty(notNormString))
            {
                data.Extras.AddOrSet(new Extra { Group = "Notes", Key = _calcName + ErrorNormNot100, Value = string.Format(Gost10679NormNot100, notNormString.TrimEnd(',')) });
            }

            // The Norm check runs only when there is more than one chromatogram. Each run whose
            // quantitation Norm differs from 100 by more than 1e-5 is appended to the same string.
            // The note is rewritten under the same key with the Gost10679NormNot100Perc format,
            // and the list it formats still holds any numbers from the sum check.
            if (data.Package.AllChromatograms.Count() > 1)
            {
                var wrongNormChroms = data.Package.AllChromatograms.Where(n => Math.Abs(n.ProcessQuantitation.Norm - 100) > 0.00001);
                foreach (var chromatogram in wrongNormChroms)
                {
                    notNormString += $"{chromatogram.Number},";
                    if (!string.IsNullOrEmpty(notNormString))
                    {
                        data.Extras.AddOrSet(new Extra { Group = "Notes", Key = _calcName + ErrorNormNot100, Value = string.Format(Gost10679NormNot100Perc, notNormString.TrimEnd(',')) });
                    }
                }
            }
        }

        /// <summary>
        /// Builds a table with one row per component name: that component's concentration in each
        /// run, the spread (max minus min), the allowed spread from RepeatabilityNorms, and
        /// acceptability. It also records the overall pass or fail in data.
        /// </summary>
        private static ReportSubSection CheckRepeatability2(CombineData data, CombineSettings settings, List<PeakWrapper> allPeaks,
            List<Chromatogram.Model.Chromatogram> chromatograms, bool isOutputNullComponents)
        {
            // Any concType other than Molar keeps the mass header and the mass note text used in
            // the warning message.
            var concType = CombineBase.GetValue(settings.Calculations, _calcName, ConcType10679Const, Gost10679ConcType.Mass);
            var rounding = CombineBase.GetValue(settings.Calculations, _calcName, "CommonRounding", "F5");
            var ct = ConcType.Mass;
            var formulas = Gost10679MassNote;
            if (concType == Gost10679ConcType.Mass) ct = ConcType.Mass;
            if (concType == Gost10679ConcType.Molar)
            {
                ct = ConcType.Molar;
                formulas = Gost10679MolarNote;
            }

            var consCentraion = CombineHelper.GetConcHeader(ct, ConcUnit.Percent);

            var reportSubSection = new ReportSubSection
            {
                Name = Gost10679ConvergenceControl,
                Id = "CtrlConv",
                Style = TableStyle.Gost,
                SimpleHeaders = new List<string> { CommonComponent },
                IsNumerableMessages = false,
                Table = new ReportTable()
            };

            // One column per chromatogram, in the order given. This order matches the row cells
            // because oneComponent is sorted by ChromNumber.
            foreach (var chrom in chromatograms)
            {
                reportSubSection.SimpleHeaders.Add(string.Format("#{0}, {1}", chrom.Number, consCentraion));
            }

            reportSubSection.SimpleHeaders.Add(CommonRange + ", " + consCentraion);
            reportSubSection.SimpleHeaders.Add(CommonRangeNorm + ", " + consCentraion);
            reportSubSection.SimpleHeaders.Add(CommonAcceptability);
            var repeats = chromatograms.Count();
            var isAcceptableAll = true;
            // Only the group keys are used. The peaks are queried again from allPeaks, so the zero
            // filter below can apply.
            var groups = allPeaks.GroupBy(p => p.Name);
            var groupWarns = new List<string>();

            foreach (var @group in groups)
            {
                var oneComponent = allPeaks.Where(p => p.Name == group.Key).OrderBy(n => n.ChromNumber).ToList();
                // When zero components are hidden, runs with Conc <= 0 are dropped. A name that is
                // zero in every run gets no row, and a name that is zero in only some runs is
                // padded back below.
                if (!isOutputNullComponents)
                {
                    oneComponent = allPeaks.Where(p => p.Name == group.Key && p.Conc.Value > 0).OrderBy(n => n.ChromNumber).ToList();
                    if (!oneComponent.Any()) continue;
                }

                // Runs with no peak for this name get a placeholder PeakWrapper with fresh
                // DeltaValue fields. The row then has one cell per chromatogram, and the
                // placeholder's Conc takes part in the average and the spread.
                if (oneComponent.Count < chromatograms.Count())
                {
                    var peakChromIds = new HashSet<int>(oneComponent.Select(p=>p.ChromNumber));
                    foreach (var cId in chromatograms.Where(chrom=> !peakChromIds.Contains(chrom.Number)).Select(chrom => chrom.Number).ToList())
                    {
                        var peakWrapper = new PeakWrapper
                        {
                            ChromNumber = cId,
                            Conc = new DeltaValue(),
                            ConcMass2 = new DeltaValue(),
                            ConcMolar2 = new DeltaValue()
                        };
                        oneComponent.Add(peakWrapper);
                    }
                }
                oneComponent = oneComponent.OrderBy(n => n.ChromNumber).ToList();


                var average = oneComponent.Average(p => p.Conc.Value);
                var raspros = oneComponent.Max(p => p.Conc.Value) - oneComponent.Min(p => p.Conc.Value);
                // The band is chosen by the average over runs, not by the individual values.
                var repeatability = RepeatabilityNorms.FirstOrDefault(n => average > n.Min && average <= n.Max);
                var acceptun = Resources.CommonUnnormed;
                double deltaSource = new DeltaValueRounded(raspros, raspros, 2).Delta;
                double deltaRez = double.NaN;
                double deltaNorm = double.NaN;
                if (repeatability != null)
                {
                    // Worked example: an average of 0.5 picks the 0.3–1.0 row, giving 0.064·0.5 +
                    // 0.0036 = 0.0356. With exactly 3 runs this is scaled to about 0.04254, with
                    // more than 3 runs to about 0.04665, and with 1 or 2 runs it stays unscaled.
                    deltaNorm = repeatability.Rk * average + repeatability.Rb;

                    if (repeats == 3) deltaNorm *= 1.1949458483754514;
                    if (repeats > 3) deltaNorm *= 1.3104693140794224;


                    deltaRez = new DeltaValueRounded(deltaNorm, deltaNorm, 2).Delta;
                    // The row is acceptable when the rounded spread is at or below the rounded
                    // limit. A single unacceptable row sets isAcceptableAll to false.
                    acceptun = CombineHelper.GetAcceptability(deltaSource <= deltaRez);
                    if (acceptun == CommonUnacceptable) isAcceptableAll = false;
                }
                else
                {
                    // Without a band the limit stays NaN, the cell keeps CommonUnnormed, and the
                    // name goes into the warning message. These rows do not change
                    // isAcceptableAll.
                    groupWarns.Add(group.Key);
                }

                // With "R" rounding, the unrounded limit and spread are shown. The acceptability
                // was already decided from the rounded values.
                if (rounding == "R")
                {
                    deltaRez = deltaNorm;
                    deltaSource = raspros;
                }
                var cell = new Cells(new Cell(group.Key, CellStyle.NoItalicNoDecimalDashed, "R"));

                foreach (var one in oneComponent)
                {
                    cell.AddCell(one.Conc.Value, rounding);
                }

                cell.AddCell(deltaSource, CellStyle.DoubleDash, "R");
                cell.AddCell(deltaRez, CellStyle.DoubleDash, "R");
                cell.AddCell(acceptun, "R");
                reportSubSection.Table.Add(cell);
            }

            if (groupWarns.Count > 0)
            {
                // Underscores are removed from the formatted warning text after the component
                // names and formulas are inserted.
                reportSubSection.Messages = new Cells(string.Format(Properties.Resources.Gost10679RepeatabilityWarn, String.Join(", ", groupWarns), formulas).Replace("_", ""));
            }

            // This is the class's only AddResult call, so the calculation's pass or fail comes
            // from the repeatability check alone.
            data.AddResult(_calcName, isAcceptableAll);
            return reportSubSection;
        }

        /// <summary>
        /// Compares each peak of the current chromatogram with its ConcStandard value. The limit is
        /// taken from the Uk and Ub columns of RepeatabilityNorms for the measured fraction.
        /// </summary>
        private static ReportSubSection CheckAccuracy(CombineData data, CombineSettings settings, List<PeakWrapper> allPeaks)
        {
            var concType = CombineBase.GetValue(settings.Calculations, _calcName, ConcType10679Const, Gost10679ConcType.Mass);
            ConcType ct = ConcType.Mass;
            if (concType == Gost10679ConcType.Mass) ct = ConcType.Mass;
            if (concType == Gost10679ConcType.Molar) ct = ConcType.Molar;
            var consCentraion = CombineHelper.GetConcHeader(ct, ConcUnit.Percent);

            var rounding = CombineBase.GetRoundFormat(settings.Calculations, _calcName);

            // Gathers permanent peaks with a positive calculated concentration from the integrable
            // channels of every chromatogram.
            var referencePeaks = data.Package.AllChromatograms
                .ToArray()
                .SelectMany(chromatogram => chromatogram
                    .Channels
                    .Where(c => c.IsIntegrable)
                    .SelectMany(channel => channel
                        .Peaks
                        .Where(p => p.IsPermanent && p.Calculation.Concentration.Value > 0)
                    )
                );

            var isNeedAccuracyControl = false;
            // Accuracy control runs only if at least one of those peaks also has a positive
            // Concentration. Otherwise the method returns null and adds no subsection.
            foreach (var referencePeak in referencePeaks)
            {
                isNeedAccuracyControl = referencePeak.Concentration.Value > 0;
                if (isNeedAccuracyControl) break;
            }

            if (!isNeedAccuracyControl) return null;

            var reportSubSection = new ReportSubSection()
            {
                Name = CommonAccuracyСontrol,
                Id = "CtrlAcc",
                Style = TableStyle.Gost,
                SimpleHeaders = new List<string>
                {
                    CommonComponent,
                    CommonPassportValue + ", " + consCentraion,
                    CommonMeasuredValue + ", " + consCentraion,
                    CommonRange + ", " + consCentraion,
                    CommonRangeNorm + ", " + consCentraion,
                    CommonAcceptability
                },
                Table = new ReportTable()
            };
            var groups = allPeaks.GroupBy(p => p.Name);
            var groupWarns = new List<string>();
            // Rows come only from peaks of the current chromatogram, not from the other runs.
            var peaks = allPeaks.Where(p => p.ChromId == data.Package.Chromatogram.Id);
            foreach (var peak in peaks)
            {
                var oConc = peak.ConcStandard.Value;
                double conc2;
                // The measured value is the fraction that matches concType. Enum values other than
                // Mass and Molar fall back to Conc2.
                switch (concType)
                {
                    case Gost10679ConcType.Molar:
                        conc2 = peak.ConcMolar2.Value;
                        break;

                    case Gost10679ConcType.Mass:
                        conc2 = peak.ConcMass2.Value;
                        break;

                    default:
                        conc2 = peak.Conc2.Value;
                        break;
                }
                // Worked example: a standard of 2.1 against a measured 2.0 gives 0.1 (0.1 after G2
                // rounding). The 1.0–3.0 row gives 0.08·2.0 + 0.011 = 0.171, which rounds to 0.17,
                // so the row is acceptable.
                var cm = Math.Abs(oConc - conc2);
                var repeat = RepeatabilityNorms.FirstOrDefault(r => conc2 > r.Min && conc2 <= r.Max);
                var acceptun = CommonAcceptable;
                var cmRound = Utils.ToDouble(cm.Round("G2"));
                var uk = double.NaN;
                if (repeat != null)
                {
                    uk = Utils.ToDouble((repeat.Uk * conc2 + repeat.Ub).Round("G2"));
                    acceptun = CombineHelper.GetAcceptability(cmRound <= uk);
                }
                else
                {
                    groupWarns.Add(peak.Name);
                }

                reportSubSection.Table.Add(new Cells(new Cell(peak.Name, "R"), new Cell(oConc, "R"),
                    new Cell(conc2, rounding),new Cell(cmRound,"G2"), new Cell(uk, "G2"), new Cell(acceptun, "R")));
            }
            if (groupWarns.Count > 0)
            {
                reportSubSection.Messages = new Cells(string.Format(Gost10679AccuracyWarn, String.Join(", ", groupWarns), consCentraion).Replace("_", ""));
            }
            return reportSubSection;
        }

        /// <summary>
        /// Checks the current chromatogram's mass and molar fractions against the per-component
        /// range tables. Names outside a range are stored as extras. Worked example: a peak
        /// matching "циклопропан" with ConcMass2 1.2 is outside [0.005, 1] and goes to the mass
        /// list. With ConcMolar2 1.4 it is inside [0.005, 1.5] and is not listed as molar.
        /// </summary>
        private static void CheckConcentrationRange(CombineData data, List<PeakWrapper> allPeaks)
        {
            var innerName = "";
            var innerFormula = "";
            foreach (var peak in allPeaks.Where(p => p.ChromId == data.Package.Chromatogram.Id))
            {
                if (peak.ConcMass2 == null || peak.ConcMolar2 == null) continue;
                var concMass = ConcentrationMassRange.FirstOrDefault(r => CombineBase.IsRefSynonim(data, Id, peak.Name, r.Key));
                var concMolar = ConcentrationMolarRange.FirstOrDefault(r => CombineBase.IsRefSynonim(data, Id, peak.Name, r.Key));
                if (concMass.Key == null || concMolar.Key == null) continue;
                if (peak.ConcMass2.Value < concMass.Value[0] || peak.ConcMass2.Value > concMass.Value[1])
                {
                    innerName += peak.Name + ", ";
                }
                if (peak.ConcMolar2.Value < concMolar.Value[0] || peak.ConcMolar2.Value > concMolar.Value[1])
                {
                    innerFormula += peak.Name + ", ";
                }
            }

            if (!string.IsNullOrEmpty(innerName))
            {
                // Removes the trailing separator: "a, b, " becomes "a, b," after Trim(' ') and "a,
                // b" after Trim(',').
                innerName = innerName.Trim(' ').Trim(',');
                // Unlike the sum note, these extras are stored without a Group.
                data.Extras.AddOrSet(new Extra { Key = _calcName + ErrorMassOutOfRange, Value = string.Format(Gost10679ConcOutOfRangeMass, innerName) });
            }
            if (!string.IsNullOrEmpty(innerFormula))
            {
                innerFormula = innerFormula.Trim(' ').Trim(',');
                data.Extras.AddOrSet(new Extra { Key = _calcName + ErrorMolarOutOfRange, Value = string.Format(Gost10679ConcOutOfRangeMolar, innerFormula) });
            }
        }

        /// <summary>
        /// Builds one row per component of the current chromatogram with the mass, molar and volume
        /// fractions and the uncertainty of each. It then appends notes about components with no
        /// band, no molar mass or no density.
        /// </summary>
        private static ReportSubSection CalcUncertainty(CombineData data, CombineSettings settings, List<PeakWrapper> allPeaks, bool isOutputNullComponents)
        {
            var concType = CombineBase.GetValue(settings.Calculations, _calcName, ConcType10679Const, Gost10679ConcType.Mass);
            var rounding = CombineBase.GetValue(settings.Calculations, _calcName, "CommonRounding", "F5");
            ConcType ct = ConcType.Mass;
            // The text passed into the no-molar-mass note depends on concType: Molar selects
            // Gost10679Mass, and anything else selects Gost10679Molars.
            var gas2 = Gost10679Molars;
            if (concType == Gost10679ConcType.Mass) ct = ConcType.Mass;
            if (concType == Gost10679ConcType.Molar)
            {
                ct = ConcType.Molar;
                gas2 = Gost10679Mass;
            }

            var formulas = CombineHelper.GetConcHeader(ct, ConcUnit.Percent);

            var reportSubSection = new ReportSubSection()
            {
                Name = Gost10679NormComposition,
                Style = TableStyle.Gost,
                Id = "IndComp",
                IsNumerableMessages = false,
                SimpleHeaders = new List<string>
                {
                    CommonComponent, Gost10679MassFraction, Gost10679UwMass, Gost10679MolarFraction, Gost10679UxMolar, Gost10679VolumeFraction, Gost10679UvVolume
                },
                Table = new ReportTable(),
                Messages = new Cells()
            };

            var noRefMolarMass = new List<string>();
            var noRefMolarMass2 = new List<string>();
            var noRefDensity = new List<string>();
            var noRef = new List<string>();


            if (!isOutputNullComponents)
            {
                // Keeps a peak if any of its three fractions is positive. This replaces only the
                // local list; the caller's list is unchanged.
                allPeaks = allPeaks.Where(c => c.ConcMass2.Value > 0 || c.ConcMolar2.Value > 0 || c.ConcVolume2.Value > 0).ToList();
            }

            foreach (var peak in allPeaks.Where(p => p.ChromId == data.Package.Chromatogram.Id))
            {
                // These three flags were set on the peak by GetMolarMassVolumeConc. They are only
                // read here to group names by the kind of missing reference data.
                if (CombineHelper.IsExtraExist(peak.Extras, Id + NotInRefMolarMass))
                {
                    noRefMolarMass2.Add(peak.Name);
                }

                if (CombineHelper.IsExtraExist(peak.Extras, Id + NotInRefDensity))
                {
                    noRefDensity.Add(peak.Name);
                }

                if (CombineHelper.IsExtraExist(peak.Extras, Id + NotInRef))
                {
                    noRef.Add(peak.Name);
                }

                var Uk = new List<Gost31369Repeatability>();
                var Ux = new List<DeltaValueRounded>();
                var Uu = new List<double>();
                // The helper appends exactly three items to each list, in the order mass, molar,
                // then chosen type. The lists must be empty on entry because they are read by
                // index.
                UncertaintyReportSectionHelper1(Uk, Ux, Uu, peak, concType);

                // A null in slot 0 or 1 means the mass or molar fraction fell outside every band.
                // Such a name goes into the Gost10679UncertWarn message.
                if (Uk[0] == null || Uk[1] == null)
                {
                    noRefMolarMass.Add(peak.Name);
                }
                UncertaintyReportSectionHelper2(rounding, Ux, reportSubSection, peak);
            }

            // The general note is always the first message, before any of the conditional
            // warnings.
            reportSubSection.Messages.AddCell(Resources.Gost10679Note, "R");

            if (noRefMolarMass.Count > 0)
            {
                reportSubSection.Messages.AddCell(string.Format(Gost10679UncertWarn, string.Join(", ", noRefMolarMass), formulas).Replace("_", ""), "R");
            }

            if (noRefMolarMass2.Count > 0)
            {
                reportSubSection.Messages.AddCell(string.Format(Gost10679NoMolarMass, string.Join(", ", noRefMolarMass2), gas2),
                    "R");
            }
            if (noRefDensity.Count > 0)
            {
                reportSubSection.Messages.AddCell(string.Format(Gost10679NoDensity, string.Join(", ", noRefDensity)), "R");
            }
            return reportSubSection;
        }

        /// <summary>
        /// Lists chromatogram file names in three columns, filled column by column. Worked example:
        /// 7 files are padded with blanks to 9, so len is 3. Row 0 shows paths 0, 3 and 6, and row
        /// 2 shows path 2 and two blanks. An empty input gives an empty table.
        /// </summary>
        private static ReportSubSection OutputChromatograms(IEnumerable<Chromatogram.Model.Chromatogram> chromatograms, string name, string id)
        {
            var reportSubSection = new ReportSubSection { Id = id, Name = name, Style = TableStyle.None };
            var paths = chromatograms.Select(c => Path.GetFileName(Utils.UnPrefix(c.Provider))).ToList();
            while (paths.Count % 3 != 0)
            {
                paths.Add("");
            }

            var len = paths.Count / 3;
            var table = new ReportTable();
            for (var i = 0; i < len; i++)
            {
                var lCell = new Cells();
                for (var j = 0; j < 3; j++)
                {
                    // The appended non-breaking space entities keep the columns apart when the
                    // report is rendered as HTML.
                    lCell.AddCell(paths[i + j * len] + "&nbsp;&nbsp;&nbsp;", "R");
                }
                table.Add(lCell);
            }
            reportSubSection.Table = table;
            return reportSubSection;
        }

        /// <summary>
        /// Finds a band for the mass fraction and for the molar fraction separately. The
        /// uncertainty of each is Uk·value + Ub. The volume uncertainty reuses the band and value
        /// of the chosen concType, scaled by volume/value.
        /// </summary>
        public static void UncertaintyReportSectionHelper1(List<Gost31369Repeatability> norms, List<DeltaValueRounded> concUncerts,
            List<double> uncerts, PeakWrapper peak, Gost10679ConcType concType)
        {
            var norm = RepeatabilityNorms.FirstOrDefault(r => peak.ConcMass2.Value > r.Min && peak.ConcMass2.Value <= r.Max);
            var norm2 = RepeatabilityNorms.FirstOrDefault(r => peak.ConcMolar2.Value > r.Min && peak.ConcMolar2.Value <= r.Max);

            // The deltas start as NaN, so UncertaintyReportSectionHelper2 can tell when no band
            // was found.
            var concUncertMass = new DeltaValueRounded(peak.ConcMass2.Value, double.NaN, 0);
            var concUncertMolar = new DeltaValueRounded(peak.ConcMolar2.Value, double.NaN, 0);
            var concUncertVolume = new DeltaValueRounded(peak.ConcVolume2.Value, double.NaN, 0);
            double uMass = double.NaN;
            double uMolar = double.NaN;
            double uVolume = double.NaN;

            if (norm != null)
            {
                uMass = norm.Uk * peak.ConcMass2.Value + norm.Ub;
                concUncertMass.Set(peak.ConcMass2.Value, uMass);
            }

            if (norm2 != null)
            {
                uMolar = norm2.Uk * peak.ConcMolar2.Value + norm2.Ub;
                concUncertMolar.Set(peak.ConcMolar2.Value, uMolar);
            }

            var concCalc = concType == Gost10679ConcType.Mass ? peak.ConcMass2.Value : peak.ConcMolar2.Value;
            var norms2 = concType == Gost10679ConcType.Mass ? norm : norm2;
            if (norms2 != null)
            {
                // Worked example: concType Mass, ConcMass2 2.0 and ConcVolume2 3.0 give 0.08·2.0 +
                // 0.011 = 0.171 and uVolume = 0.171·3.0/2.0 = 0.2565. A concCalc of 0 matches no
                // band, so this division is never reached with a zero divisor.
                uVolume = ((norms2.Uk * concCalc) + norms2.Ub) * peak.ConcVolume2.Value / concCalc;
                concUncertVolume.Set(peak.ConcVolume2.Value, uVolume);
            }
            // The third norm is the same object as the first or second, depending on concType.
            norms.Add(norm);
            norms.Add(norm2);
            norms.Add(norms2);
            concUncerts.Add(concUncertMass);
            concUncerts.Add(concUncertMolar);
            concUncerts.Add(concUncertVolume);
            uncerts.Add(uMass);
            uncerts.Add(uMolar);
            uncerts.Add(uVolume);
        }

        /// <summary>
        /// Writes one table row for the peak. With "R" rounding it writes the raw fractions and the
        /// DeltaSource of each uncertainty. Otherwise it writes formatted values, handling a
        /// missing uncertainty in any column separately.
        /// </summary>
        public static void UncertaintyReportSectionHelper2(string rouding, List<DeltaValueRounded> concUncerts, ReportSubSection reportSubSection, PeakWrapper peak)
        {
            if (rouding == "R")
            {
                var table = reportSubSection.Table;
                var cells = new Cells
                {
                    new Cell(peak.Name, "R"),
                    new Cell(peak.ConcMass2.Value, "R"), new Cell(concUncerts[0].DeltaSource, "R"),
                    new Cell(peak.ConcMolar2.Value, "R"), new Cell(concUncerts[1].DeltaSource, "R"),
                    new Cell(peak.ConcVolume2.Value, "R"), new Cell(concUncerts[2].DeltaSource, "R")
                };
                table.Add(cells);
            }
            else
            {
                // When any delta is NaN, each value column uses NanCheck for a column without an
                // uncertainty and ValueString for a column with one. The uncertainty cells are
                // still built from the DeltaValueRounded objects.
                if (double.IsNaN(concUncerts[0].Delta) | double.IsNaN(concUncerts[1].Delta) | double.IsNaN(concUncerts[2].Delta))
                {
                    var a1 = "";
                    var a2 = "";
                    var a3 = "";
                    if (double.IsNaN(concUncerts[0].Delta))
                    {
                        a1 = NanCheck(peak.ConcMass2.Value, rouding);
                    }
                    else
                    {
                        a1 = concUncerts[0].ValueString;
                    }

                    if (double.IsNaN(concUncerts[1].Delta))
                    {
                        a2 = NanCheck(peak.ConcMolar2.Value, rouding);
                    }
                    else
                    {
                        a2 = concUncerts[1].ValueString;
                    }

                    if (double.IsNaN(concUncerts[2].Delta))
                    {
                        a3 = NanCheck(peak.ConcVolume2.Value, rouding);
                    }
                    else
                    {
                        a3 = concUncerts[2].ValueString;
                    }

                    var table = reportSubSection.Table;
                    var cells = new Cells();
                    cells.Add(new Cell(peak.Name, "R"));
                    cells.Add(new Cell(a1, "R"));
                    cells.Add(new Cell(concUncerts[0]));
                    cells.Add(new Cell(a2, "R"));
                    cells.Add(new Cell(concUncerts[1]));
                    cells.Add(new Cell(a3, "R"));
                    cells.Add(new Cell(concUncerts[2]));
                    table.Add(cells);
                }
                else
                {
                    // When every uncertainty exists, each fraction is written as a pair of cells
                    // from the same DeltaValueRounded: first with the true flag, then without it.
                    var table = reportSubSection.Table;
                    var cells = new Cells();
                    cells.Add(new Cell(peak.Name, "R"));
                    cells.Add(new Cell(concUncerts[0], true));
                    cells.Add(new Cell(concUncerts[0]));
                    cells.Add(new Cell(concUncerts[1], true));
                    cells.Add(new Cell(concUncerts[1]));
                    cells.Add(new Cell(concUncerts[2], true));
                    cells.Add(new Cell(concUncerts[2]));
                    table.Add(cells);
                }
            }
        }

        /// <summary>
        /// Returns an empty string for NaN and otherwise the value formatted with the given format.
        /// For example, 1.234567 with "F5" gives "1.23457".
        /// </summary>
        public static string NanCheck(double value, string rounding)
        {
            var answer = "";
            if (!double.IsNaN(value))
            {
                answer = value.ToString(rounding);
            }
            return answer;
        }

        /// <summary>
        /// For each chromatogram, the first pass sums the converting terms and the second pass
        /// writes the fractions. In mass mode: molar% = 100·(w/M)/Σ(w/M) and volume% =
        /// 100·(w/ρ)/Σ(w/ρ). Worked example: two components at 50 % mass with M = 16 and 30 give
        /// terms of 3.125 and 1.667, so the molar fractions are about 65.22 % and 34.78 %.
        /// </summary>
        public static void GetMolarMassVolumeConc(CombineData data, CombineSettings settings, string id, List<PeakWrapper> allPeaks)
        {
            // Falls back to Molar when the parameter is absent.
            var concType = CombineBase.GetValue(settings.Calculations, _calcName, ConcType10679Const, Gost10679ConcType.Molar);
            var chroms = allPeaks.GroupBy(g => g.ChromId);
            foreach (var group in chroms)
            {
                if (group != null)
                {
                    var localM1Sum = 0.0;
                    var localV1Sum = 0.0;
                    var localM2Sum = 0.0;
                    var localV2Sum = 0.0;
                    foreach (var peak in allPeaks.Where(p => p.ChromId == group.Key))
                    {
                        var molarMass = peak.MolarMass(Id, 0);
                        var density = CombineBase.ToDoubleSafe(peak.Extras.GetExtraValue(id + Density, "0"), 0);
                        // A non-positive molar mass or density becomes NaN. A NaN term makes that
                        // chromatogram's sum NaN, and every fraction derived from that sum is then
                        // NaN as well.
                        if (molarMass <= 0)
                        {
                            molarMass = double.NaN;
                        }

                        if (density <= 0)
                        {
                            density = double.NaN;
                        }

                        if (concType == Gost10679ConcType.Mass)
                        {
                            localM1Sum += peak.Conc2.Value / molarMass;
                            localM2Sum += peak.Conc2.Value / density;
                        }

                        // In molar mode the terms are x·M and x·M/ρ. Mass% = 100·x·M/Σ(x·M), and
                        // volume% is the share of x·M/ρ in its sum.
                        if (concType == Gost10679ConcType.Molar)
                        {
                            localV1Sum += peak.Conc2.Value * molarMass;
                            localV2Sum += (peak.Conc2.Value * molarMass) / density;
                        }
                    }
                    foreach (var peak in allPeaks.Where(p => p.ChromId == group.Key))
                    {
                        var molarMass = peak.MolarMass(Id, 0);
                        var density = CombineBase.ToDoubleSafe(peak.Extras.GetExtraValue(id + Density, "0"), 0);
                        // These flags are read by CalcUncertainty to list names with missing
                        // density, missing molar mass, or either one.
                        if (density <= 0)
                        {
                            CombineHelper.AddOrSet(peak.Extras, Id + NotInRefDensity, true);
                        }

                        if (molarMass <= 0 | double.IsNaN(molarMass))
                        {
                            CombineHelper.AddOrSet(peak.Extras, Id + NotInRefMolarMass, true);
                        }

                        if (molarMass <= 0 || density <= 0)
                        {
                            CombineHelper.AddOrSet(peak.Extras, Id + NotInRef, true);
                        }

                        // The fraction matching concType is copied unchanged from Conc and Conc2.
                        // Only the other two fractions are derived.
                        if (concType == Gost10679ConcType.Mass)
                        {
                            peak.ConcMass = peak.Conc.Value;
                            peak.ConcMass2 = peak.Conc2.Value;
                            peak.ConcMolar = 100 * ((peak.ConcMass) / molarMass) / localM1Sum;
                            peak.ConcMolar2 = 100 * (peak.ConcMass2 / molarMass) / localM1Sum;
                            peak.ConcVolume2 = 100 * (peak.ConcMass2 / density) / localM2Sum;
                        }

                        if (concType == Gost10679ConcType.Molar)
                        {
                            peak.ConcMolar = peak.Conc.Value;
                            peak.ConcMolar2 = peak.Conc2.Value;
                            peak.ConcMass = 100 * peak.ConcMolar * molarMass / localV1Sum;
                            peak.ConcMass2 = 100 * peak.ConcMolar2 * molarMass / localV1Sum;
                            peak.ConcVolume2 = 100 * (peak.ConcMolar2 * molarMass / density) / localV2Sum;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Averages each component's three fractions across runs for the peaks of the current
        /// chromatogram, rescales them so each fraction type sums to 100, and assigns these values
        /// to every peak with the same name.
        /// </summary>
        private static void CalcAverageConc(List<PeakWrapper> allPeaks, CombineData data)
        {
            var linqsum1 = 0.0;
            var linqsum2 = 0.0;
            var linqsum3 = 0.0;
            foreach (var peak in allPeaks)
            {
                if (peak.ChromId != data.Package.Chromatogram.Id) continue;

                var peaksWithName = allPeaks.Where(p => p.Name == peak.Name);
                if (peaksWithName.Any())
                {
                    // An average is taken over every peak with the name once any of them is
                    // positive; otherwise the result is 0. Worked example: mass values of 10.0,
                    // 10.2 and 0 average to about 6.733, because the zero counts.
                    peak.ConcMass2 = peaksWithName.Any(p => p.ConcMass?.Value > 0) ? peaksWithName.Average(p => p.ConcMass.Value) : 0;
                    peak.ConcMolar2 = peaksWithName.Any(p => p.ConcMolar?.Value > 0) ? peaksWithName.Average(p => p.ConcMolar.Value) : 0;
                    peak.ConcVolume2 = peaksWithName.Any(p => p.ConcVolume?.Value > 0) ? peaksWithName.Average(p => p.ConcVolume.Value) : 0;

                    linqsum1 += peak.ConcMass2.Value;
                    linqsum2 += peak.ConcMolar2.Value;
                    linqsum3 += peak.ConcVolume2.Value;
                }
            }

            foreach (var peak in allPeaks)
            {
                if (peak.ChromId == data.Package.Chromatogram.Id && peak.ConcMass2 != null && peak.ConcMolar2 != null && peak.ConcVolume2 != null)
                {
                    // Rescales to 100 using the sums gathered above. For example, if the averaged
                    // mass fractions total 98, a value of 49 becomes 50.
                    peak.ConcMass2.Value = 100 * peak.ConcMass2.Value / linqsum1;
                    peak.ConcMolar2.Value = 100 * peak.ConcMolar2.Value / linqsum2;
                    peak.ConcVolume2.Value = 100 * peak.ConcVolume2.Value / linqsum3;
                }
            }

            var groups = allPeaks.GroupBy(p => p.Name);
            foreach (var @group in groups)
            {
                var pp = allPeaks.Where(p => p.Name == group.Key);
                var main = pp.FirstOrDefault(p => p.ChromId == data.Package.Chromatogram.Id);
                if (main == null) continue;
                foreach (var one in pp)
                {
                    // Assigns the current chromatogram's averaged values to each same-named peak
                    // in the other runs. Names with no peak in the current chromatogram are
                    // skipped.
                    one.ConcMass2 = main.ConcMass2;
                    one.ConcMolar2 = main.ConcMolar2;
                    one.ConcVolume2 = main.ConcVolume2;
                }
            }
        }
    }
}
