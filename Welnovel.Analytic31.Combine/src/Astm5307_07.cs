/*
 * Builds a report section that pairs sample chromatograms with internal-standard chromatograms,
 * works out a residue and recovery for each pair from peak areas inside and outside a
 * retention-time window, and then runs the shared distillation calculator and report builder over
 * those pairs and over any separate standard chromatograms. GetReportSection is the entry point.
 * It filters the chromatograms, calls MakeAstm5307DistillationPackages to split and pair them, and
 * calls CalcResidue on each pair before the distillation calculation. It then adds subsections in
 * a fixed order and stops early on errors. The static _calcName is set at the start of
 * GetReportSection and read for the rest of that call.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using Welnovel.Analytic31.Combine.Base;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.Combine.Properties;
using Welnovel.Chromatogram.Model;
using Welnovel.ReportHelper;
using Welnovel.Reference;

namespace Welnovel.Analytic31.Combine.Calculations
{
    /// <summary>
    /// Stateless apart from the static _calcName; every member used by the report is static.
    /// </summary>
    public class Astm5307_07
    {
        public Astm5307_07()
        {
        }

        /// <summary>
        ///     Уникальный код расчета.
        /// </summary>
        public const string Id = "Astm5307_07";

        /// <summary>
        /// Reported through DefaultSettings as the version of these calculation settings.
        /// </summary>
        public const int Version = 16;

        public const string ChromatogramIstd = "DistillationChromatogramIstd";

        /// <summary>
        /// Listed in DefaultSettings.Ids next to Id, so settings saved under any of these three ids
        /// map to this calculation.
        /// </summary>
        public const string Gost54291_2010 = "Gost54291_2010";
        public const string Gost56720_2015_B = "Gost56720_2015_B";

        /// <summary>
        /// Keys of the extras read from each internal-standard chromatogram in
        /// MakeAstm5307DistillationPackages; both values must be positive for a pair to be built.
        /// </summary>
        private const string WeightKey = "315Weight";
        private const string TotalWeightKey = "315TotalWeight";

        /// <summary>
        /// Passed unchanged to ReportOffsRepeatability; offsets run in ascending order from 0.5 to
        /// 90 and every K here is zero.
        /// </summary>
        private static readonly DistRepeatability[] Astm5307Repeatability =
        {
            new DistRepeatability {Off = 0.5, K = 0.0, B = 3.7},
            new DistRepeatability {Off = 5.0, K = 0.0, B = 4.7},
            new DistRepeatability {Off = 10.0, K = 0.0, B = 6.9},
            new DistRepeatability {Off = 20.0, K = 0.0, B = 6.8},
            new DistRepeatability {Off = 30.0, K = 0.0, B = 7.6},
            new DistRepeatability {Off = 40.0, K = 0.0, B = 9.3},
            new DistRepeatability {Off = 50.0, K = 0.0, B = 10.6},
            new DistRepeatability {Off = 60.0, K = 0.0, B = 11.8},
            new DistRepeatability {Off = 70.0, K = 0.0, B = 17.6},
            new DistRepeatability {Off = 80.0, K = 0.0, B = 24.8},
            new DistRepeatability {Off = 85.0, K = 0.0, B = 18.8},
            new DistRepeatability {Off = 90.0, K = 0.0, B = 20.7},
        };

        /// <summary>
        ///     Имя расчета.
        /// </summary>
        private static string _calcName;

        /// <summary>
        /// Returns a fresh settings object each call, with parameters copied into a new collection
        /// from Astm5307Config.DefaultParameters.
        /// </summary>
        public static CalculationSettings DefaultSettings()
        {
            var calcName = new CalculationSettings
            {
                Id = Id,
                Ids = new[] {Id, Gost54291_2010, Gost56720_2015_B},
                Version = Version,
                IsActive = true,
                IsEnabled = true,
                Parameters = new ObservableCollection<Parameter>(Astm5307Config.DefaultParameters())
            };
            return calcName;
        }

        /// <summary>
        /// Produces one report section for the calculation named calcName; all work after the empty
        /// check runs in a delegate handed to DistillationHandleError along with the section.
        /// </summary>
        public static ReportSection GetReportSection(CombineData data, CombineSettings settings, string calcName)
        {
            // Overwritten on every call; GetName, IsNewPage, the notes and the error keys below
            // all read it.
            _calcName = calcName;

            var section = new ReportSection
            {
                Id = Id,
                Name = CombineHelper.GetName(_calcName),
                IsNewPdfPage = CombineBase.IsNewPage(settings.Calculations, _calcName),
                SubSections = new List<ReportSubSection>(),
                Messages = new Cells()
            };

            // Skips chromatograms numbered 0 and those whose calc type id is "SimDisStandard"; a
            // null type id is kept. The query is deferred, so it is re-evaluated each time it is
            // counted or enumerated.
            var analysisChromatograms = data.Package.AllChromatograms.Where(ch => ch.Number != 0 && (ch.CalcType.Id == null || ch.CalcType.Id != "SimDisStandard"));
            bool isExistAnalysisChromatograms = analysisChromatograms.Count() > 0;

            var standardChromatograms = CombineBase.GetAdditionalChromatograms(settings.Calculations, data, _calcName, "DistillationStandardChromatograms");
            bool isExistStandardChromatograms = standardChromatograms.Count > 0;

            // An empty section is returned only when neither analysis nor standard chromatograms
            // exist; either kind alone is enough to go on.
            if (!isExistAnalysisChromatograms && !isExistStandardChromatograms)
                return section.ReturnEmptySection(Resources.NotSelectedChromatograms);

            // One config instance is shared by package building, residue, distillation and
            // reporting, so all of them see the same detector id, bounds and rounding.
            var config = new Astm5307Config(settings, Id, _calcName);

            // Declared outside the delegate so the filled lists stay reachable after it returns.
            var packages = new List<Astm5307DistillationPackage>();
            var packagesErrors = new List<string>();

            DistillationCommonFunctions.DistillationHandleError(section, () =>
            {
                List<DistillationPackage> standardPackages;

                List<Astm5307DistillationPackage> distPackages;
                List<string> analysisErrors, standardErrors;
                // Only the out lists are used here; the returned list is the same object as
                // distPackages.
                MakeAstm5307DistillationPackages(analysisChromatograms, standardChromatograms, config, out distPackages, out standardPackages, out analysisErrors, out standardErrors);
                packages.AddRange(distPackages);
                packagesErrors.AddRange(analysisErrors);

                // Component list for the distillation calculator; each component is then switched
                // to the AbsDC check type before the calculator is built.
                var baseComponents = DistillationCommonFunctions.GetDistillationComponents(settings, Id, _calcName, 20.0, 25.0);

                baseComponents.ForEach(c => c.ChangeIsAbsoluteToCheck(AbsoluteType.AbsDC));

                var calculator = new DistillationBaseCalculator(baseComponents, config);
                var standardResults = new List<DistillationPackageResult>();

                foreach (var package in standardPackages)
                {
                    List<string> errors;
                    // Standards are calculated without custom fractions and with a fixed 100.0
                    // normalisation; a result is kept only if it is non-null and its call produced
                    // no errors, while those errors still go into standardErrors.
                    var result = calculator.CalculateDistillation(package, false, 100.0, false, out errors);
                    standardErrors.AddRange(errors);
                    if (result != null && errors.Count() < 1)
                        standardResults.Add(result);
                }

                var resultsSet = new List<DistillationPackageResult>(packages.Count);

                foreach (var package in packages)
                {
                    List<string> errors;
                    // CalcResidue must run first: it fills Residue and Astm5307Result on the
                    // package. A package whose residue fails is skipped, and its errors block the
                    // calculation-data table and the final results.
                    CalcResidue(package, config, out errors);
                    if (errors.Count() > 0)
                    {
                        packagesErrors.AddRange(errors);
                        continue;
                    }

                    // Custom temperature fractions are requested whenever the config has any;
                    // analysis packages use config.NormPercent rather than the fixed 100.0 used
                    // for standards.
                    var result = calculator.CalculateDistillation(package, config.CustomTemperatureFractions.Count() > 0, config.NormPercent, false, out errors);
                    packagesErrors.AddRange(errors);
                    if (result != null && errors.Count() < 1)
                        resultsSet.Add(result);
                }

                var reportBuilder = new DistillationBaseReportBuilder(config);

                // Subsections below are added in report order; settings, chromatogram info,
                // calculation data and standard control come before the early returns, so they
                // appear even when analysis results do not.
                if (reportBuilder.IsIncludeSubSection("CommonSettings"))
                    section.AddSubSection(CombineHelper.GetCalculationSettingsForReport(settings, _calcName, new[] {"Astm5307Keys"}));

                // packagesErrors holds pairing, residue and distillation errors, so every one of
                // them is shown in this subsection.
                section.AddSubSection(reportBuilder.GetAnalysisAndStandardChromatogramsInfo(analysisChromatograms, standardChromatograms, packagesErrors));

                // Requiring no package errors guarantees each package passed CalcResidue fully, so
                // Astm5307Result is set on all of them when the table reads it.
                if (reportBuilder.IsIncludeSubSection("Astm5307CalculationData") && packagesErrors.Count() < 1)
                    section.AddSubSection(GetAstm5307CalculationData(packages, config));

                if (reportBuilder.IsIncludeSubSection("DistillationReportSections_StandardControl"))
                {
                    // Built from successful standard results only; standards that failed appear
                    // through standardErrors instead.
                    var result = new DistillationCommonResult(standardResults);
                    var reference = CombineHelper.GetReference(settings.Calculations, Id, _calcName);

                    reportBuilder.StandardControl(result, reference, config, standardErrors, false).ForEach(s => section.AddSubSection(s));
                }

                // With only standard chromatograms the standard-control part is still reported,
                // and a note records that there was nothing to analyse.
                if (!isExistAnalysisChromatograms)
                {
                    CombineBase.AddNote(data, NoteType.Error, _calcName + "HasNotAnalysisChromatograms", Resources.Gost32918NoChromatogramsToCalculation);
                    return;
                }
                // Any package error ends the report here without a note, since the errors are
                // already listed in the chromatograms-info subsection.
                if (packagesErrors.Count() > 0)
                    return;

                // Reached when there are no package errors but no results, for example when no
                // chromatogram was left as a sample after pairing.
                if (resultsSet.Count() < 1)
                {
                    CombineBase.AddNote(data, NoteType.Error, _calcName + "HasNotAnalysisData", Resources.DistillationErrorDataEmpty);
                    return;
                }

                var commonResult = new DistillationCommonResult(resultsSet);

                foreach (var s in reportBuilder.MakeReportSubSections(commonResult, config))
                    section.AddSubSection(s);

                if (reportBuilder.IsIncludeSubSection("CommonRepeatability"))
                    section.AddSubSection(reportBuilder.ReportOffsRepeatability(commonResult, config, Astm5307Repeatability));

                if (reportBuilder.IsIncludeSubSection("DistillationChartRepeatability"))
                    section.AddSubSection(reportBuilder.ReportOffsDiagram(commonResult, config));

                foreach (var s in reportBuilder.PeaksInfo(commonResult, config))
                    section.AddSubSection(s);
            });

            // Runs after the delegate whatever path it took, copying errors kept for this
            // calculation name into the section.
            CombineHelper.AddErrors2ReportSection(data, _calcName, section);

            return section;
        }

        /// <summary>
        /// Splits analysis chromatograms into samples and internal standards by sample name, pairs
        /// each sample with exactly one standard, and turns standard-control chromatograms into
        /// plain packages. Every problem becomes a message in the matching error list instead of an
        /// exception.
        /// </summary>
        private static List<Astm5307DistillationPackage> MakeAstm5307DistillationPackages(IEnumerable<Chromatogram.Model.Chromatogram> analysisChromatograms, IEnumerable<Chromatogram.Model.Chromatogram> standardChromatograms, Astm5307Config config, out List<Astm5307DistillationPackage> distPackages, out List<DistillationPackage> standardPackages, out List<string> analysisErrors, out List<string> standardErrors)
        {
            // No anchors, so a name counts as a standard when any of these tokens appears anywhere
            // in it, in any letter case.
            Regex regex = new Regex("std|istd|vstd|встд|стд|standard|стандарт", RegexOptions.Multiline | RegexOptions.IgnoreCase | RegexOptions.Compiled);
            ICollection<Chromatogram.Model.Chromatogram> dists = new List<Chromatogram.Model.Chromatogram>();
            ICollection<Chromatogram.Model.Chromatogram> istds = new List<Chromatogram.Model.Chromatogram>();

            foreach (var chromatogram in analysisChromatograms)
            {
                if (regex.IsMatch(chromatogram.Sample.Name))
                    istds.Add(chromatogram);
                else
                    dists.Add(chromatogram);
            }

            distPackages = new List<Astm5307DistillationPackage>();
            analysisErrors = new List<string>();

            foreach (var chromatogram in dists)
            {
                //сопоставление пар
                string estimatedChromatogramName = chromatogram.Sample.Name;
                // A standard pairs with a sample when its name contains the whole sample name.
                // Example: sample "Oil1" matches "Oil1 std", but it also matches "Oil10 std", and
                // two matches end in the ambiguity error.
                var istdList = istds.Where(ch => ch.Sample.Name.Contains(estimatedChromatogramName)).ToList();

                if (istdList.Count > 1)
                {
                    // The message lists the matching chromatograms by their string form.
                    string pairs = string.Join(", ", istdList);
                    string error = string.Format(Resources.Astm5307ErrorMoreThanOneIstd, chromatogram.Number, pairs);
                    analysisErrors.Add(error);
                    continue;
                }

                if (istdList.Count == 0)
                {
                    string error = string.Format(Resources.Astm5307ErrorNotSelectIstdChromatogram, chromatogram.Number);
                    analysisErrors.Add(error);
                    continue;
                }

                else
                {
                    // The paired standard is taken out of the pool, so a later sample cannot claim
                    // it, and whatever is left in the pool at the end is reported as unpaired.
                    var istd = istdList.First();
                    istds.Remove(istd);

                    // Both weight checks run before anything else is decided, so a standard
                    // missing both values yields two messages.
                    double weight = istd.Extras.GetExtraValue(WeightKey, 0.0);
                    double totalWeight = istd.Extras.GetExtraValue(TotalWeightKey, 0.0);

                    // error doubles as a pass flag: it stays null only while every check so far
                    // has passed, and IsValidChannel sets it as its out value below.
                    string error = null;
                    if (weight <= 0.0)
                    {
                        error = string.Format(Resources.Astm5307ErrorWeightNotSetted, istd.Number);
                        analysisErrors.Add(error);
                    }
                    if (totalWeight <= 0.0)
                    {
                        error = string.Format(Resources.Astm5307ErrorWeightTotalNotSetted, istd.Number);
                        analysisErrors.Add(error);
                    }

                    if (error == null)
                    {
                        // Sample and standard channels are both looked up by
                        // config.NormDetectorId; a sample without that channel is skipped with a
                        // numbered message.
                        var estimatedChannel = CombineBase.FindChannel(chromatogram.Channels, config.NormDetectorId);

                        if (estimatedChannel == null)
                        {
                            string channelName = string.Format(Resources.DistillationErrorNormalizationChannelNotFound, config.NormDetectorId);
                            analysisErrors.Add(string.Format("#{0} {1}", chromatogram.Number, channelName));
                            continue;
                        }

                        // A null out error from IsValidChannel is treated as a valid channel.
                        if (!DistillationCommonFunctions.IsValidChannel(estimatedChannel, out error))
                            analysisErrors.Add(string.Format("#{0} {1}", chromatogram.Number, error));

                        if (error == null)
                        {
                            var istdChannel = CombineBase.FindChannel(istd.Channels, config.NormDetectorId);
                            if (!DistillationCommonFunctions.IsValidChannel(istdChannel, out error))
                                analysisErrors.Add(string.Format("#{0} {1}", istd.Number, error));

                            if (error == null)
                            {
                                // Only pairs whose weights and both channels passed reach here;
                                // the package id is the sample number prefixed with '#'.
                                var channel = new DistillationChannel(estimatedChannel, chromatogram.Number, true, true);

                                var package = new Astm5307DistillationPackage(string.Format("#{0}", chromatogram.Number),
                                    channel, istdChannel, weight, totalWeight);

                                distPackages.Add(package);
                            }
                        }
                    }
                }
            }

            // Standards never claimed by a sample are reported one by one, which also puts their
            // errors into packagesErrors.
            if (istds.Count() > 0)
            {
                foreach (var istd in istds)
                {
                    string error = string.Format(Resources.Astm5307ErrorNotSelectOilChromatogram, istd.Number);
                    analysisErrors.Add(error);
                }
            }

            standardPackages = new List<DistillationPackage>();
            standardErrors = new List<string>();

            foreach (var standardChromatogram in standardChromatograms)
            {
                var number = standardChromatogram.Number;

                // Channel choice for standards: start with config.NormDetectorId, but prefer the
                // ChannelName extra of the first process with the fractions step id when that
                // extra is non-empty.
                var lookForChannel = config.NormDetectorId;

                //Геттер нормирующего канала стандарта
                var step = standardChromatogram.Processes.FirstOrDefault(p => p.Id == "Rennodex.Chromatogram.Fractions.Id");
                if (step != null)
                {
                    string lookForNormDetectorId = step.Extras.FirstOrDefault(e => e.Key == "ChannelName")
                            ?.Value?.ToString() ?? "";

                    if (!string.IsNullOrEmpty(lookForNormDetectorId))
                        lookForChannel = lookForNormDetectorId;
                }

                // Fallback when the preferred channel is missing: with no fractions step, take the
                // first integrable channel; with a step, retry config.NormDetectorId. Example: the
                // step names "FID2", which is absent, so the norm detector channel is tried.
                var channel = CombineBase.FindChannel(standardChromatogram.Channels, lookForChannel) ??
                    (step == null ? standardChromatogram.Channels.FirstOrDefault(ch => ch.IsIntegrable) : CombineBase.FindChannel(standardChromatogram.Channels, config.NormDetectorId));

                // A standard with no usable channel is skipped and reported in standardErrors,
                // which feeds only the standard-control output.
                if (channel == null)
                {
                    var error = string.Format("#{0} {1}", number, Resources.DistillationErrorNormalizationChannelNotFoundWithoutName);
                    standardErrors.Add(error);
                    continue;
                }

                var distChannel = new DistillationChannel(channel, number, true, true);
                var package = new DistillationPackage(string.Format("#{0}", number), distChannel);

                standardPackages.Add(package);
            }

            return distPackages;
        }

        /// <summary>
        /// Fills package.Residue and package.Astm5307Result from four area sums and the two
        /// weights. On any error it returns early and leaves both unset, so callers must check
        /// errors before using the package.
        /// </summary>
        private static void CalcResidue(Astm5307DistillationPackage package, Astm5307Config config, out List<string> errors)
        {
            errors = new List<string>();
            var estimatedChannel = package.EstimatedChannel;

            double bound1, bound2;

            // Fixed bounds from the config bypass the peak search, so C14 and C17 are needed only
            // when special bounds are off.
            if (config.UseSpecialBounds)
            {
                bound1 = config.SpecialBoundLower;
                bound2 = config.SpecialBoundUpper;
            }
            else
            {
                var c14 = DistillationCommonFunctions.GetCnPeak(estimatedChannel, 14);
                if (c14 == null || c14.Points == null)
                {
                    errors.Add(string.Format(Resources.Astm5307ErrorNotExistC14, package.PackageId));
                    return;
                }

                var c17 = DistillationCommonFunctions.GetCnPeak(estimatedChannel, 17);
                if (c17 == null || c17.Points == null)
                {
                    errors.Add(string.Format(Resources.Astm5307ErrorNotExistC17, package.PackageId));
                    return;
                }

                // SearchWindow is a percentage that widens the window on both sides. Example:
                // window 10, C14 top at 20.0 and C17 top at 30.0 give 0.9 × 20 = 18.0 and 1.1 × 30
                // = 33.0.
                double window = config.SearchWindow;
                bound1 = (1.0 - window * 0.01) * c14.Points.Top.Time;
                bound2 = (1.0 + window * 0.01) * c17.Points.Top.Time;
            }

            // Special bounds in the wrong order, or a window wide enough to make them cross, stop
            // the calculation with both times in the message.
            if (bound1 >= bound2)
            {
                string lowerEndText = Resources.Astm5307ErrorComponentTimePosition;
                var error = package.PackageId + " " + string.Format(lowerEndText, bound1, bound2);

                errors.Add(error);
                return;
            }

            // The same Qf settings are used for all four area sums, so sample and standard areas
            // are scaled alike.
            var qfCoefficient = new DistillationQfCoefficient
            {
                BeginTime = config.QfWindowBegin,
                EndTime = config.QfWindowEnd,
                Value = config.QfCoefficient
            };

            // BIS and AIS are the areas between the bounds on the sample and standard channels; B
            // and A are their totals.
            double BIS = DistillationCommonFunctions.SumAreas(estimatedChannel, bound1, bound2, qfCoefficient);
            double B = DistillationCommonFunctions.SumAreas(estimatedChannel, qfCoefficient);

            var istd = package.IstdChannel;

            double AIS = DistillationCommonFunctions.SumAreas(istd, bound1, bound2, qfCoefficient);
            double A = DistillationCommonFunctions.SumAreas(istd, qfCoefficient);

            //коэффициент приведения
            double factor = (B - BIS) / (A - AIS);

            //summarize
            double frStd = (package.TotalWeight - package.Weight) / package.TotalWeight;
            // factor is the ratio of the sample's out-of-window area to the standard's, and frStd
            // is the standard mass over the total mass. Example: AIS 40, A 100, BIS 5, B 200,
            // Weight 0.9, TotalWeight 1.0 give factor 195/60 = 3.25, frStd 0.1, T = (130 − 5) × 9
            // = 1125 and residue = 100 − 200/1125 × 100 ≈ 82.2.
            double T = (AIS * factor - BIS) * ((1.0 - frStd) / frStd);
            double residue = 100.0 - B / T * 100.0;

            // Taken before the clamp below, so RCOriginal keeps the unclamped value. Example:
            // residue −3 with NormPercent 100 gives RCOriginal 103, while RC becomes 100.
            double recovery = config.NormPercent - residue;

            if (residue < 0)
                residue = 0;

            package.Residue = residue;

            package.Astm5307Result = new Astm5307CalculationData
            {
                Weight = package.Weight,
                WeightStd = package.TotalWeight - package.Weight,
                TotalWeight = package.TotalWeight,
                RC = config.NormPercent - residue,
                RCOriginal = recovery,
                BeginTime = bound1,
                EndTime = bound2,
                AIS = AIS,
                A = A,
                BIS = BIS,
                B = B,
                Residue = residue
            };
        }

        /// <summary>
        /// Builds a table with one column per package, in list order, and one row per stored value;
        /// returns null for an empty list. Every package must already have its Astm5307Result.
        /// </summary>
        private static ReportSubSection GetAstm5307CalculationData(List<Astm5307DistillationPackage> packages, Astm5307Config config)
        {
            if (packages.Count() < 1)
                return null;

            // The empty first header sits above the row-label column, so each header lines up with
            // its package's cells.
            var sHeaders = new List<string> { "" };
            packages.ForEach(p => sHeaders.Add(p.PackageId));

            var subsection = new ReportSubSection { Id = "AddCalc", Name = Resources.Astm5307CalculationData, Style = TableStyle.SimpleTop, SimpleHeaders = sHeaders, Table = new ReportTable() };

            // When rounding is turned off in the report both formats become "R". Otherwise mass
            // rows get at least four decimals: RoundFormatDigits 2 gives "F4", and 6 gives "F6".
            string round = ReportExt.IsNotRound ? "R" : config.RoundFormat;
            string roundMinF4 = ReportExt.IsNotRound ? "R" : string.Format("F{0}", Math.Max(config.RoundFormatDigits, 4));

            //масса пробы и стандарта

            var oilMass = new Cells { new Cell(Resources.Astm5307OilMass, "R") };
            packages.ForEach(p => oilMass.Add(new Cell(p.Astm5307Result.Weight, roundMinF4)));

            subsection.Table.Add(oilMass);

            var sumMass = new Cells { new Cell(Resources.Astm5307SumMass, "R") };
            packages.ForEach(p => sumMass.Add(new Cell(p.Astm5307Result.TotalWeight, roundMinF4)));

            subsection.Table.Add(sumMass);

            var standardMass = new Cells { new Cell(Resources.Astm5307StandardMass, "R") };
            packages.ForEach(p => standardMass.Add(new Cell(p.Astm5307Result.WeightStd, roundMinF4)));

            subsection.Table.Add(standardMass);

            var recovery = new Cells { new Cell(Resources.Astm5307Recovery, "R") };

            packages.ForEach(p =>
            {
                double val = p.Astm5307Result.RC;
                var cell = new Cell(val, CellStyle.Double, round);
                double rcVal = p.Astm5307Result.RCOriginal;
                // Recovery above 100 shows both values, clamped first and original in brackets,
                // joined by an HTML non-breaking space. Above 102.6 the cell is also styled red,
                // so 103 shows as "100 (103)" in red.
                if (rcVal > 100.0)
                {
                    cell.ValueString = val.Round(round) + "&nbsp;(" + rcVal.Round(round) + ")";
                    if (rcVal > 102.6)
                        cell.Style = CellStyle.Red;
                }
                recovery.Add(cell);
            });
            subsection.Table.Add(recovery);

            var residue = new Cells { new Cell(Resources.Astm5307Residue, "R") };
            packages.ForEach(p => residue.Add(new Cell(p.Astm5307Result.Residue, round)));

            subsection.Table.Add(residue);

            var beginTime = new Cells { new Cell(Resources.Astm5307SpecialBoundLower, "R") };
            packages.ForEach(p => beginTime.Add(new Cell(p.Astm5307Result.BeginTime, round)));

            subsection.Table.Add(beginTime);

            var endTime = new Cells { new Cell(Resources.Astm5307SpecialBoundUpper, "R") };
            packages.ForEach(p => endTime.Add(new Cell(p.Astm5307Result.EndTime, round)));

            subsection.Table.Add(endTime);

            // One label template is formatted with the area name, so all four area rows share its
            // wording.
            var areaString = Resources.Astm5307Area;

            var ais = new Cells { new Cell(String.Format(areaString, "AIS"), "R") };
            packages.ForEach(p => ais.Add(new Cell(p.Astm5307Result.AIS, round)));

            subsection.Table.Add(ais);

            var a = new Cells { new Cell(String.Format(areaString, "A"), "R") };
            packages.ForEach(p => a.Add(new Cell(p.Astm5307Result.A, round)));

            subsection.Table.Add(a);

            var bis = new Cells { new Cell(String.Format(areaString, "BIS"), "R") };
            packages.ForEach(p => bis.Add(new Cell(p.Astm5307Result.BIS, round)));

            subsection.Table.Add(bis);

            var b = new Cells { new Cell(String.Format(areaString, "B"), "R") };
            packages.ForEach(p => b.Add(new Cell(p.Astm5307Result.B, round)));

            subsection.Table.Add(b);

            // Row order is fixed: sample, total and standard masses, then recovery, residue, both
            // bounds and the four areas.
            return subsection;
        }
    }
}
