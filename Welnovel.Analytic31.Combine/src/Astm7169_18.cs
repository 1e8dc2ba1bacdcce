/*
 * Builds one report section for a simulated-distillation calculation from heavy-part
 * chromatograms, optional standard chromatograms and, optionally, a detailed-hydrocarbon (DHA)
 * result already stored in the data. Chromatograms become packages. Standards yield an averaged
 * response factor. Each heavy package gets an area, a residue and a distillation curve. When DHA
 * peaks are found, the light part below a connect temperature is merged into each heavy curve. One
 * config object is changed during the run, since the standard residue and the DHA link can both be
 * switched off, and every later step and subsection reads those flags. Subsections are added in a
 * fixed order, each gated by IsIncludeSubSection, and collected errors are attached last.
 */
using System;
using System.Collections.Generic;
using Welnovel.Analytic31.Combine.Base;
using Welnovel.Analytic31.Combine.Properties;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;
using Welnovel.ReportHelper;
using Welnovel.UI.Chart;
using Process = Welnovel.Chromatogram.Model.Process;
using System.Linq;

namespace Welnovel.Analytic31.Combine.Calculations
{
    public class Astm7169_18
    {
        /// <summary>
        /// Section id used for the default settings and passed by GetReportSection as the id of the
        /// report section.
        /// </summary>
        public const string Id = "Astm7169_18";
        /// <summary>
        /// Version number stamped into the default CalculationSettings.
        /// </summary>
        public const int Version = 12;
        /// <summary>
        /// Settings key passed to GetAdditionalChromatograms to fetch the standard chromatograms
        /// for this calculation.
        /// </summary>
        public const string StandardChromatograms = "DistillationStandardChromatograms";
        /// <summary>
        /// Static holder for the calculation name, written by GetReportSection on every call and
        /// shared by all callers of this class.
        /// </summary>
        private static string _calcName;

        /// <summary>
        /// Returns settings that are active and enabled, carry this class's Id and Version, and
        /// hold the parameter list from Astm7169_18Config.DefaultParameters wrapped in an
        /// ObservableCollection.
        /// </summary>
        public static CalculationSettings DefaultSettings()
        {
            return new CalculationSettings
            {
                Id = Id,
                Version = Version,
                IsActive = true,
                IsEnabled = true,
                Parameters = new System.Collections.ObjectModel.ObservableCollection<Parameter>(Astm7169_18Config.DefaultParameters())
            };
        }

        /// <summary>
        /// Stores the calculation name in the static field, then composes the section under this
        /// class's own Id.
        /// </summary>
        public static ReportSection GetReportSection(CombineData data, CombineSettings settings, string calcName)
        {
            _calcName = calcName;
            return ComposeReportSection(data, settings, Id, _calcName);
        }

        /// <summary>
        /// Takes the id as a parameter so the same pipeline can produce a section under another id.
        /// Returns an empty section with the "not selected chromatograms" message only when there
        /// are neither analysis nor standard chromatograms. Otherwise the full calculation runs
        /// inside the callback given to DistillationHandleError, and errors are attached to the
        /// section afterwards.
        /// </summary>
        public static ReportSection ComposeReportSection(CombineData data, CombineSettings settings, string id, string calcName)
        {
            var result = new ReportSection
            {
                Id = id,
                Name = CombineHelper.GetName(calcName),
                IsNewPdfPage = CombineBase.IsNewPage(settings.Calculations, calcName),
                SubSections = new List<ReportSubSection>(),
                Messages = new Cells(),
            };

            // Analysis (heavy) chromatograms are those with a non-zero Number. This is a lazy
            // query, so each later Count or foreach re-evaluates it over the package.
            var heavyChromatograms = data.Package.AllChromatograms.Where(ch => ch.Number != 0);
            var isExistAnalysisChromatograms = heavyChromatograms.Count() > 0;
            var standardChromatograms = CombineBase.GetAdditionalChromatograms(settings.Calculations, data, calcName, StandardChromatograms);
            var isExistStandardChromatograms = standardChromatograms.Count > 0;
            // One kind of input is enough to continue: standards alone still produce the
            // standard-control part, and a missing-analysis note is added further down.
            if (!(isExistAnalysisChromatograms || isExistStandardChromatograms))
            {
                return result.ReturnEmptySection(Resources.NotSelectedChromatograms);
            }

            // The config and report builder are created only after the emptiness check. The
            // builder holds this same config, so changes made to config below are seen by the
            // builder.
            var config = new Astm7169_18Config(settings, id, calcName);
            var reportBuilder = new DistillationBaseReportBuilder(config);

            DistillationCommonFunctions.DistillationHandleError(result, () =>
            {
                // Splits the inputs into standard and heavy packages. Chromatograms that are
                // rejected are skipped and described in the two error lists, which later report
                // steps keep adding to.
                MakeAstm7169DistillationPackages(heavyChromatograms, standardChromatograms, config,
                    out var standardPackages, out var heavyPackages, out var errorsInStandard, out var errorsInHeavy);

                // With no usable standard there is no response factor. Switching
                // CalculateStandardResidue off makes the average response factor 0 below and fixes
                // the DHA-linked recovery at 100.
                if (standardPackages.Count() < 1)
                {
                    config.CalculateStandardResidue = false;
                }

                // Every component is switched to the AbsDC absolute check before the calculator is
                // built, so all distillation runs below use that setting.
                var distillationComponents = DistillationCommonFunctions.GetDistillationComponents(settings, id, calcName, 20, 25);
                distillationComponents.ForEach(c => c.ChangeIsAbsoluteToCheck(AbsoluteType.AbsDC));
   
                var distillation = new DistillationBaseCalculator(distillationComponents, config);
                // The Qf window and coefficient from config are passed to every CalculateArea
                // call, standards and heavy packages alike.
                var qfCoefficient = new DistillationQfCoefficient { BeginTime = config.QfWindowBegin, EndTime = config.QfWindowEnd, Value = config.QfCoefficient };
    
                // Each standard gets its area first and then a response factor; both come from the
                // package's own methods. The distillation result is stored back on the package and
                // read later by the standard-control tables.
                foreach (var packages in standardPackages)
                {
                    packages.CalculateArea(qfCoefficient);
                    packages.CalculateResponseFactor();
         
                    packages.DistillationPackage = distillation.CalculateDistillation(packages, false, 100, false, out var errors);
                    errorsInStandard.AddRange(errors);
                }
    
                // The response factor is averaged over the standards only when the standard
                // residue is still enabled. Otherwise 0 is passed to every heavy package's residue
                // and recovery step.
                var averageResponseFactor = config.CalculateStandardResidue ? CombineHelper.AverageBySettings(standardPackages, true, sp => sp.Astm7169Result.RF, 0) : 0;
                var errorsInHeavyList = new List<string>();
                var heavyResults = new List<DistillationPackageResult>();
                // Each heavy package goes through area, then residue and RC with the averaged
                // factor, then distillation. The custom-fraction flag is true only when config
                // lists custom temperature fractions, and the normalisation percent comes from
                // config. Errors go into both the local list and the shared heavy list, and the
                // shared list is shown later in the chromatogram info table.
                foreach (var packages in heavyPackages)
                {
                    packages.CalculateArea(qfCoefficient);
                    packages.CalculateResidueAndRC(averageResponseFactor);
         
                    packages.DistillationPackage = distillation.CalculateDistillation(packages, config.CustomTemperatureFractions.Count() > 0, config.NormPercent, false, out var errors);
                    errorsInHeavyList.AddRange(errors);
                    errorsInHeavy.AddRange(errors);
         
                    // A package whose distillation failed stays in heavyPackages but is left out
                    // of heavyResults and gets no LightPart7169 value. Later loops test
                    // DistillationPackage or CombineDistillationPackage for null again for this
                    // reason.
                    if (packages.DistillationPackage == null)
                    {
                        continue;
                    }

                    heavyResults.Add(packages.DistillationPackage);
                    // LightPart7169 is the percent of the last curve point whose temperature does
                    // not exceed the connect temperature. It is NaN when no point qualifies, and
                    // then the difference and crosslink values derived from it below are NaN too.
                    packages.Astm7169Result.LightPart7169 = packages.DistillationPackage.Temperature2Percent.LastOrDefault(t2p => t2p.Temperature <= config.ConnectWithDhaTemperature)?.Percent ?? double.NaN;
                }
                
                var distillationCommonResult = new DistillationCommonResult(heavyResults);
                // The time-to-boiling-temperature chart is built from the heavy curves before any
                // DHA merge, and it is built only if its subsection is enabled.
                var timeToBoilTemperatureChart = reportBuilder.IsIncludeSubSection("DistillationChartTemperatureFromTime") ? reportBuilder.GetTime2BoilTempChart(distillationCommonResult) : null;

                // Total DHA mass percent below the connect temperature. It stays 0 when the DHA
                // link is off, and it is also passed to the calculation-data table.
                double sumDistillatePercent = 0;
                var astm7900Peaks = new List<DhaAveragePeakWrapper>();
    
                if (config.ConnectWithDha)
                {
                    // The DHA result is looked up by key, and the pair of keys depends on
                    // IsAstm7169. If no entry matches, or its value is not a non-empty list of
                    // DhaAveragePeakWrapper, the else branch turns ConnectWithDha off, and from
                    // then on the report uses the plain heavy curves and shows "-" in the DHA
                    // rows.
                    var dhaResult = config.IsAstm7169
                        ? data.Results.FirstOrDefault(r => r.Key == "Astm7900_0_2018" || r.Key == "Astm7900_35_2018")
                        : data.Results.FirstOrDefault(r => r.Key == "En15199_4_0_2015" || r.Key == "En15199_4_35_2015");
                    if (dhaResult.Value is List<DhaAveragePeakWrapper> dhaAverage && dhaAverage.Count() > 0)
                    {
                        var distPeaks = new List<DistPeak>();
                        // Only DHA peaks at or below the connect temperature and with positive
                        // mass are kept. Their masses are added into sumDistillatePercent, and
                        // each peak becomes a DistPeak matched to a distillation component by
                        // synonym, or by an empty name when it has no component.
                        astm7900Peaks.AddRange(dhaAverage.Where(p => p.Boiling <= config.ConnectWithDhaTemperature && p.MassPerc > 0));
                        foreach (var item in astm7900Peaks)
                        {
                            sumDistillatePercent += item.MassPerc;
                            var distComponent = distillation.GetComponentBySynonym(item.Component?.Name ?? "");
                            var distPeak = new DistPeak(item, distComponent);
                            distPeaks.Add(distPeak);
                            // A peak whose group string equals the paraffin resource is added
                            // twice: once as itself and once as a paraffin clone.
                            if (string.Equals(item.ComponentGroupStr, Resources.DhaParaffins))
                            {
                                distPeaks.Add(distPeak.CloneAsParaffin());
                            }
                        }

                        // Each DHA peak gets one slice built by DistSlice.Absolute and tagged with
                        // the peak's channel name. Groups are then defined over the whole list,
                        // before any combining.
                        foreach (var distPeak in distPeaks)
                        {
                            var distSlice = DistSlice.Absolute(distPeak);
                            distSlice.ChannelId = distPeak.ChannelName;
                            distPeak.Slices.Add(distSlice);
                        }
                        distillation.DefineGroups(distPeaks);
             
                        // Only heavy packages with a distillation result are merged; the others
                        // keep CombineDistillationPackage unset and drop out of the DHA-linked
                        // report.
                        var heavyResultsForUnite7900 = heavyPackages.Where(p => p.DistillationPackage != null);
                        foreach (var packages in heavyResultsForUnite7900)
                        {
                            // Recovery is the DHA light mass plus what the heavy curve adds above
                            // its own light part. Example: sum 30, light part 28 and last curve
                            // percent 95 give delta 67, original RC 97, residue 3 and difference
                            // 2. A sum of 40 gives 107, which is stored as the original and then
                            // capped to 100 with residue 0.
                            var lightPart7900 = packages.Astm7169Result.LightPart7169;
                            packages.Astm7169Result.LightPartDifference = Math.Abs(sumDistillatePercent - lightPart7900);
                            var deltaT7169 = (packages.DistillationPackage.Temperature2Percent.LastOrDefault()?.Percent ?? 0) - lightPart7900;
                            // Without a standard residue the recovery is taken as exactly 100, so
                            // the residue becomes 0.
                            var rcOriginal = config.CalculateStandardResidue ? sumDistillatePercent + deltaT7169 : 100;
                            packages.Astm7169Result.RCCrosslinkOriginal = rcOriginal;
                            var isHighRC = rcOriginal > 100;
                            if (isHighRC) 
                                rcOriginal = 100;
                            packages.Astm7169Result.RCCrosslink = rcOriginal;
                            var residue = 100 - rcOriginal;
                            packages.Astm7169Result.Residue = residue;
                            // The flag asks CombineCompositions to treat the result as full when
                            // there is no standard residue or when RC was capped. The last
                            // argument is the share left after the DHA light part, e.g. 70 when
                            // sumDistillatePercent is 30.
                            var uniteDistPeaks = distillation.CombineCompositions(packages.DistillationPackage, distPeaks, config.ConnectWithDhaTemperature, !config.CalculateStandardResidue || isHighRC, 100 - sumDistillatePercent);
                            // Concentrations are recomputed on the merged peaks without
                            // normalisation. An empty LinearChange with a default Extrapolation is
                            // passed, and the residue goes in as the final argument.
                            var combineDistillationPackage = distillation.CalculateConcentrationsWithoutNorm(uniteDistPeaks, packages.DistillationPackage.Uid, packages.DistillationPackage.PackageId,
                                new LinearChange(new List<KeyValuePair<double,double >>(), default(Extrapolation)),
                                config.CustomTemperatureFractions.Count() > 0, false, false, 1, residue);
                            // Residue and FullNorm are set again on the returned package after the
                            // call, so the combined package always carries this package's residue
                            // and capped recovery.
                            combineDistillationPackage.Residue = residue;
                            combineDistillationPackage.FullNorm = rcOriginal;
                            packages.CombineDistillationPackage = combineDistillationPackage;
                        }
                    }
                    else
                    {
                        config.ConnectWithDha = false;
                    }
                }

                // Settings are listed with the Astm7169Keys group passed as the one extra argument
                // to GetCalculationSettingsForReport.
                if (reportBuilder.IsIncludeSubSection("CommonSettings"))
                {
                    result.AddSubSection(CombineHelper.GetCalculationSettingsForReport(settings, calcName, new[] { "Astm7169Keys" }));
                }
     
                // The chromatogram info table is added whenever the calculation gets this far. It
                // includes the heavy error list, which by now also holds distillation errors.
                result.AddSubSection(reportBuilder.GetAnalysisAndStandardChromatogramsInfo(heavyChromatograms, standardChromatograms, errorsInHeavy));

                // The calculation-data table is gated by the Astm5307CalculationData key and
                // receives the DHA light mass computed above.
                if (reportBuilder.IsIncludeSubSection("Astm5307CalculationData"))
                {
                    result.AddSubSection(GetAstm7169CalculationData(standardPackages, heavyPackages, config, sumDistillatePercent));
                }
   
                if (timeToBoilTemperatureChart != null)
                {
                    result.AddSubSection(timeToBoilTemperatureChart);
                }

                // Standard control covers only standards whose distillation succeeded. It is built
                // before the check for analysis data, so it can appear even when no heavy result
                // exists.
                if (reportBuilder.IsIncludeSubSection("DistillationReportSections_StandardControl"))
                {
                    var allStandardResults = new List<DistillationPackageResult>();
                    foreach (var sp in standardPackages)
                    {
                        if (sp.DistillationPackage != null)
                        {
                            allStandardResults.Add(sp.DistillationPackage);
                        }
                    }
         
                    var allStandardResult = new DistillationCommonResult(allStandardResults);
                    var reference = CombineHelper.GetReference(settings.Calculations, id, calcName);
                    reportBuilder.StandardControl(allStandardResult, reference, config, errorsInStandard, false)
                                 .ForEach(s => result.AddSubSection(s));
                }

                // A missing-analysis note is added as an error, but processing continues so the
                // standard parts already built stay in the section.
                if (!isExistAnalysisChromatograms)
                {
                    CombineBase.AddNote(data, NoteType.Error, calcName + "HasNotAnalysisChromatograms", Resources.Gost32918NoChromatogramsToCalculation, null);
                }

                // The DHA-merged package is chosen when the link is still on, and the plain heavy
                // result otherwise. Null entries of either kind are skipped.
                var distillationPackageResults = new List<DistillationPackageResult>();
                foreach (var packages in heavyPackages)
                {
                    var distillationPackage = config.ConnectWithDha ? packages.CombineDistillationPackage : packages.DistillationPackage;
                    if (distillationPackage != null)
                    {
                        distillationPackageResults.Add(distillationPackage);
                    }
                }

                // With no heavy result left the callback returns early, so none of the
                // composition, chart, repeatability or peak subsections are added. The errors are
                // still attached after the callback.
                if (distillationPackageResults.Count() < 1)
                {
                    CombineBase.AddNote(data, NoteType.Error, calcName + "HasNotAnalysisData", Resources.DistillationErrorDataEmpty, null);
                    return;
                }
    
                var distillationCommonResults = new DistillationCommonResult(distillationPackageResults);
   
                if (reportBuilder.IsIncludeSubSection("DistillationChartDistOffPercent2Temperature"))
                {
                    // The temperature chart splits each curve at the connect temperature only
                    // while the DHA link is on.
                    result.AddSubSection(GetDistOff2TemperatureChart(reportBuilder, distillationCommonResults, config.ConnectWithDha, config.ConnectWithDhaTemperature));
                }
   
                if (reportBuilder.IsIncludeSubSection("DistillationFractionalCompositionByDistillatePercentage"))
                {
                    result.AddSubSection(reportBuilder.GetFractionalCompositionByDistillatePercentageTable(distillationCommonResults, config));
                }
   
                if (reportBuilder.IsIncludeSubSection("DistillationFractionalCompositionByDistillationTemperature"))
                {
                    result.AddSubSection(reportBuilder.GetFractionalCompositionByDistillationTemperatureTable(distillationCommonResults, config));
                }
   
                if (reportBuilder.IsIncludeSubSection("DistillationCustomCompositionFractionsByTemperatureShort"))
                {
                    result.AddSubSection(reportBuilder.GetCustomFractionalCompositionByDistillationTemperatureTable(distillationCommonResults, config));
                }
   
                if (reportBuilder.IsIncludeSubSection("DistillationCompositionFractions"))
                {
                    result.AddSubSection(reportBuilder.GetTemperatureFractionCompositionTable(distillationCommonResults, config));
                }
   
                if (reportBuilder.IsIncludeSubSection("DistillationCustomCompositionFractions"))
                {
                    result.AddSubSection(reportBuilder.GetCustomTemperatureFractionCompositionTable(distillationCommonResults, config));
                }
   
                if (reportBuilder.IsIncludeSubSection("DistillationCompositionComponentsFractions"))
                {
                    result.AddSubSection(reportBuilder.GetComponentFractionCompositionTable(distillationCommonResults, config));
                }
   
                // The light group table is built from the DHA peaks below the connect temperature.
                // It returns null when the link was off or no peak qualified.
                if (reportBuilder.IsIncludeSubSection("DistillationCompositionGroupLight"))
                {
                    result.AddSubSection(GetLightGroupCompositionTable(astm7900Peaks, config));
                }
   
                if (reportBuilder.IsIncludeSubSection("DistillationCompositionGroupHeavy"))
                {
                    result.AddSubSection(GetHeavyGroupCompositionTable(distillationCommonResults, config));
                }
   
                if (reportBuilder.IsIncludeSubSection("DistillationCompositionComponents"))
                {
                    result.AddSubSection(reportBuilder.GetComponentCompositionTable(distillationCommonResults, config));
                }
   
                if (reportBuilder.IsIncludeSubSection("DistillationGroupProfiles"))
                {
                    result.AddSubSection(reportBuilder.GetGroupProfilesTable(distillationCommonResults));
                }
   
                if (reportBuilder.IsIncludeSubSection("DistillationDistillateByComponent"))
                {
                    reportBuilder.GetDistillationOffByComponentTable(distillationCommonResults, config)
                                 .ForEach(s => result.AddSubSection(s));
                }
   
                // Repeatability uses the percent-off tables for the chosen standard. Temperature
                // repeatability tables are added only on the EN path.
                if (reportBuilder.IsIncludeSubSection("CommonRepeatability"))
                {
                    result.AddSubSection(reportBuilder.ReportRepeatabilityTitle(distillationCommonResults));
                    result.AddSubSection(reportBuilder.ReportOffsRepeatability(distillationCommonResults, config, config.IsAstm7169 ? Astm7169OffRepeatability : En15199OffRepeatability, true));
                    result.AddSubSection(reportBuilder.ReportOffsRangeRepeatability(distillationCommonResults, config.IsAstm7169 ? Astm7169OffRepeatabilityRange : En15199OffRepeatabilityRange));
                    if (!config.IsAstm7169)
                    {
                        result.AddSubSection(reportBuilder.ReportTemperatureRepeatability(distillationCommonResults, En15199TemperatureRepeatability));
                        result.AddSubSection(reportBuilder.ReportTemperatureRangeRepeatability(distillationCommonResults, En15199TemperatureRepeatabilityRange));
                    }
                }
   
                if (reportBuilder.IsIncludeSubSection("DistillationChartRepeatability"))
                {
                    result.AddSubSection(reportBuilder.ReportOffsDiagram(distillationCommonResults, config));
                }
                
                // Peak information subsections are always added when heavy results exist, with no
                // IsIncludeSubSection check.
                foreach (var section in reportBuilder.PeaksInfo(distillationCommonResults, config))
                {
                    result.AddSubSection(section);
                }
            });
            
            // Runs after the callback whether or not it returned early, so errors collected for
            // this calculation always end up in the section.
            CombineHelper.AddErrors2ReportSection(data, calcName, result, false);
            return result;
        }
        
        /// <summary>
        /// Heavy packages are built first and standards second. The two calls share only the
        /// configured normalisation detector id.
        /// </summary>
        private static void MakeAstm7169DistillationPackages(IEnumerable<Chromatogram.Model.Chromatogram> heavyChromatograms, IEnumerable<Chromatogram.Model.Chromatogram> standardChromatograms, Astm7169_18Config config, out List<Astm7169DistillationPackage> standardPackages, out List<Astm7169DistillationPackage> heavyPackages, out List<string> standardErrors, out List<string> heavyErrors)
        {
            MakeAstm7169DistillationPackagesByType(heavyChromatograms, false, config.NormDetectorId, out heavyPackages, out heavyErrors);
            MakeAstm7169DistillationPackagesByType(standardChromatograms, true, config.NormDetectorId, out standardPackages, out standardErrors);
        }
        
        /// <summary>
        /// Builds one package per accepted chromatogram and returns the rejected ones as messages.
        /// A chromatogram is accepted only when its calc type matches the requested kind, both
        /// passport weights are non-zero and a normalisation channel is found.
        /// </summary>
        private static void MakeAstm7169DistillationPackagesByType(IEnumerable<Chromatogram.Model.Chromatogram> chromatograms, bool isStandardType, string normDetectorIdSettings, out List<Astm7169DistillationPackage> packages, out List<string> errorMessages)
        {
            packages = new List<Astm7169DistillationPackage>();
            errorMessages = new List<string>();
            var extTypeNotSetErrors = new List<string>();
            foreach (var chromatogram in chromatograms)
            {
                var analysisNumber = chromatogram.Number;
                // A null or "None" calc type is collected separately. These messages are later
                // moved to the front of the error list, ahead of an explanatory info line.
                if (chromatogram.CalcType.Id == null || chromatogram.CalcType.Id == "None")
                {
                    var error = string.Format(Resources.DistillationWarningNotSetExtType, analysisNumber);
                    extTypeNotSetErrors.Add(error);
                    continue;
                }
                var isCorrectExtStandardType = (isStandardType && chromatogram.CalcType.Id == "SimDisStandard");
                var isCorrectExtHeavyType = (!isStandardType && chromatogram.CalcType.Id == "SimDisHeavyPart");
                if (!(isCorrectExtStandardType || isCorrectExtHeavyType))
                {
                    // On the heavy pass, chromatograms typed SimDisDHA or SimDisStandard are
                    // skipped without a message, because those types are expected in the package
                    // alongside heavy ones. On the standard pass, every non-standard type is
                    // reported.
                    if (isStandardType || (chromatogram.CalcType.Id != "SimDisDHA" && chromatogram.CalcType.Id != "SimDisStandard"))
                    {
                        var error = string.Format(Resources.DistillationNotMatchExtendedType, analysisNumber);
                        errorMessages.Add(error);
                    }
                    continue;
                }
                var hasError = false;
                // Both weights are checked before skipping, so one chromatogram can report both
                // missing weights at once. The resource chosen for each message depends on whether
                // it is a standard or a heavy chromatogram.
                var totalWeight = DistillationCommonFunctions.GetTotalWeightFromPassport(chromatogram);
                if (totalWeight == 0)
                {
                    string errorMsg;
                    if (!isCorrectExtStandardType)
                    {
                        errorMsg = Resources.Astm7169ErrorTotalWeightWithOilNotSetted;
                    }
                    else
                    {
                        errorMsg = Resources.Astm7169ErrorTotalWeightWithStandardNotSetted;
                    }
                    var error = string.Format(errorMsg, analysisNumber);
                    errorMessages.Add(error);
                    hasError = true;
                }
                var weight = DistillationCommonFunctions.GetWeightFromPassport(chromatogram);
                if (weight == 0)
                {
                    string errorMsg;
                    if (!isCorrectExtStandardType)
                    {
                        errorMsg = Resources.Astm5307ErrorWeightNotSetted;
                    }
                    else
                    {
                        errorMsg = Resources.Astm7169ErrorWeightNotSetted;
                    }
                    var error = string.Format(errorMsg, analysisNumber);
                    errorMessages.Add(error);
                    hasError = true;
                }
                if (hasError)
                {
                    continue;
                }
     
                // The configured detector is the default channel id. Standards may override it
                // with the ChannelName extra of the process matched by the id string here, when
                // that extra is present and non-empty.
                var normDetectorId = normDetectorIdSettings;

                if (isCorrectExtStandardType)
                {
                    var calcTypeName = chromatogram.Processes.FirstOrDefault(p => p.Id == "Rennodex.Chromatogram.Fractions.Id")?.Extras.FirstOrDefault(e => e.Key == "ChannelName")?.Value?.ToString() ?? "";
                    if (!string.IsNullOrEmpty(calcTypeName))
                    {
                        normDetectorId = calcTypeName;
                    }
                }

                var normChannel = CombineBase.FindChannel(chromatogram.Channels, normDetectorId);
     
                // A standard whose chosen channel is not found falls back to the configured
                // detector, then to the first integrable channel. Heavy chromatograms get no
                // fallback.
                if (isCorrectExtStandardType && normChannel == null)
                {
                    normChannel = CombineBase.FindChannel(chromatogram.Channels, normDetectorIdSettings) ?? chromatogram.Channels.FirstOrDefault(ch => ch.IsIntegrable);
                }
     
                if (normChannel == null)
                {
                    var error = string.Format(analysisNumber + " ({0})", isCorrectExtHeavyType ? "" : string.Format(Resources.DistillationErrorNormalizationChannelNotFound, normDetectorId));
                    errorMessages.Add(error);
                    continue;
                }
     
                var normDistChannel = new DistillationChannel(normChannel, analysisNumber, true);
                // The package id is the analysis number prefixed with "#", and it is used as the
                // column header in the calculation-data table. The last argument marks whether the
                // package is a standard.
                var package = new Astm7169DistillationPackage(string.Format("#{0}", analysisNumber), normDistChannel, normChannel, weight, totalWeight, isCorrectExtStandardType);
                packages.Add(package);
            }
            
            // Insert then InsertRange at index 0 give the order: calc-type messages, then the info
            // line, then the remaining errors.
            if (extTypeNotSetErrors.Count() > 0)
            {
                errorMessages.Insert(0, Resources.DistillationSetExtTypeInfo);
                errorMessages.InsertRange(0, extTypeNotSetErrors);
            }
        }
        
        /// <summary>
        /// Builds a table with one column per package, standards first and then heavy packages.
        /// Per-package rows fill every column. Summary rows put one averaged value in the first
        /// data column and pad the rest with empty cells. Returns null when there are no packages
        /// at all.
        /// </summary>
        private static ReportSubSection GetAstm7169CalculationData(List<Astm7169DistillationPackage> standardPackages, List<Astm7169DistillationPackage> heavyPackages, Astm7169_18Config config, double lightPart7900Mass)
        {
            var allPackages = new List<Astm7169DistillationPackage>();
            allPackages.AddRange(standardPackages);
            allPackages.AddRange(heavyPackages);
            var columnsCount = allPackages.Count();
            if (columnsCount < 1)
            {
                return null;
            }
            
            // The first header is blank because the first cell of each row holds its label.
            var sHeaders = new List<string> { "" };
            allPackages.ForEach(p => sHeaders.Add(p.PackageId));
            var table = new ReportSubSection
            {
                Id = "AddCalc",
                Name = Resources.Astm5307CalculationData,
                Style = TableStyle.Indented_WithHeader,
                SimpleHeaders = sHeaders,
                Table = new ReportTable()
            };
            // All formats become "R" when rounding is off. Otherwise eWeight turns a fixed format
            // into an exponent one, e.g. "F3" into "E3". roundMinF4 keeps at least four digits, so
            // 2 digits gives "F4" and 6 gives "F6".
            var round = ReportExt.IsNotRound ? "R" : config.RoundFormat;
            var eWeight = ReportExt.IsNotRound ? "R" : round.Replace("F", "E");
            string roundMinF4 = ReportExt.IsNotRound ? "R" : string.Format("F{0}", Math.Max(config.RoundFormatDigits, 4));
            
            var oilMass = new Cells
            {
                new Cell(Resources.Astm7169OilMass, "R")
            };
            allPackages.ForEach(p => oilMass.Add(new Cell(p.Astm7169Result.Weight, roundMinF4)));
            table.Table.Add(oilMass);
            
            var standardMass = new Cells
            {
                new Cell(Resources.Astm7169SolventMass, "R")
            };
            allPackages.ForEach(p => standardMass.Add(new Cell(p.Astm7169Result.WeightStd, roundMinF4)));
            table.Table.Add(standardMass);
            
            var oilConc = new Cells
            {
                new Cell(Resources.Astm7169OilConcentrationInSample, "R")
            };
            allPackages.ForEach(p => oilConc.Add(new Cell(p.Astm7169Result.OilConc, roundMinF4)));
            table.Table.Add(oilConc);
            
            var area = new Cells
            {
                new Cell(Resources.CommonArea, "R")
            };
            allPackages.ForEach(p => area.Add(new Cell(p.Astm7169Result.Area, round)));
            table.Table.Add(area);
            
            // Padding with count minus one empty cells makes each summary row as wide as the
            // header, one label plus one value plus the padding. columnsCount is at least 1 here,
            // so the count is never negative.
            var cellsEmpty = Enumerable.Repeat(new Cell("", "R"), allPackages.Count()-1).ToList();
            
            // The response factor row always averages over the standards, independent of whether
            // CalculateStandardResidue was switched off.
            var responseFactorValue = CombineHelper.AverageBySettings(standardPackages, true, sp => sp.Astm7169Result.RF, 0);
            var responseFactor = new Cells
            {
                new Cell(Resources.Astm7169ResponseFactor, "R"),
                new Cell(responseFactorValue, eWeight)
            };
            cellsEmpty.ForEach(ec => responseFactor.AddCell(ec));
            table.Table.Add(responseFactor);
            
            var isExistHeavyPackages = heavyPackages.Count() > 0;
            var recovery = new Cells
            {
                new Cell(Resources.Astm7169Recovery, "R")
            };
            if (isExistHeavyPackages)
            {
                var avgRc = CombineHelper.AverageBySettings(heavyPackages, true, hp => hp.Astm7169Result.RC, 0);
                var avgRcOriginal = CombineHelper.AverageBySettings(heavyPackages, true, hp => hp.Astm7169Result.RCOriginal, 0);
                // When the uncapped recovery average exceeds 100, the cell shows the capped value
                // followed by the original in brackets, e.g. "100 (101.5)". It is marked as an
                // error only above 102.
                var cell = new Cell(avgRc, CellStyle.NumericAlginRight, round);
                if (avgRcOriginal > 100)
                {
                    cell.ValueString = ReportExt.Round(avgRc, round) + "&nbsp;(" + ReportExt.Round(avgRcOriginal, round) + ")";
                    if (avgRcOriginal > 102)
                    {
                        cell.Style = CellStyle.IsError;
                    }
                }
                recovery.AddCell(cell);
            }
            else
            {
                recovery.AddCell("-", "R");
            }
            cellsEmpty.ForEach(ec => recovery.AddCell(ec));
            table.Table.Add(recovery);
            
            var recovery7900 = new Cells
            {
                new Cell(Resources.Astm7169RecoveryWithDHA, "R")
            };
            // DHA-linked rows show values only while the link is still on after the calculation,
            // so a failed DHA lookup leaves "-" here.
            var isNeedToUpdateCrosslinkValue = config.ConnectWithDha;
            if (isExistHeavyPackages && isNeedToUpdateCrosslinkValue)
            {
                var avgRcCrosslink = CombineHelper.AverageBySettings(heavyPackages, true, hp => hp.Astm7169Result.RCCrosslink, 0);
                var avgRcCrosslinkOriginal = CombineHelper.AverageBySettings(heavyPackages, true, hp => hp.Astm7169Result.RCCrosslinkOriginal, 0);
                var cell = new Cell(avgRcCrosslink, CellStyle.NumericAlginRight, round);
                if (avgRcCrosslinkOriginal > 100)
                {
                    cell.ValueString = ReportExt.Round(avgRcCrosslink, round) + "&nbsp;(" + ReportExt.Round(avgRcCrosslinkOriginal, round) + ")";
                    // The DHA-linked recovery uses a wider limit: the error style starts above 105
                    // rather than 102.
                    if (avgRcCrosslinkOriginal > 105)
                    {
                        cell.Style = CellStyle.IsError;
                    }
                }
                recovery7900.AddCell(cell);
            }
            else
            {
                recovery7900.AddCell("-", CellStyle.NumericAlginRight, "R");
            }
            cellsEmpty.ForEach(ec => recovery7900.AddCell(ec));
            table.Table.Add(recovery7900);
            
            var residue = new Cells
            {
                new Cell(Resources.Astm5307Residue, "R")
            };
            if (isExistHeavyPackages)
            {
                // The residue and light-part averages are requested with false as the second
                // argument, unlike the recovery rows, which pass true.
                var avgRes = CombineHelper.AverageBySettings(heavyPackages, false, sp => sp.Astm7169Result.Residue, 0);
                residue.Add(new Cell(avgRes, round));
            }
            else
            {
                residue.AddCell("-", "R");
            }
            cellsEmpty.ForEach(ec => residue.AddCell(ec));
            table.Table.Add(residue);
            
            var temperatureBySettings = new Cells
            {
                new Cell(Resources.Astm7169ConnectWithDhaTemperature, "R"),
                new Cell(config.ConnectWithDhaTemperature, round)
            };
            cellsEmpty.ForEach(ec => temperatureBySettings.AddCell(ec));
            table.Table.Add(temperatureBySettings);
            
            // The row label is filled with a standard name that depends on IsAstm7169. Its spaces
            // are turned into non-breaking spaces in ValueString so the label stays on one line in
            // the rendered table.
            var nameBy7900 = string.Format(Resources.Astm7169LightPart, config.IsAstm7169 ? "ASTM 7900" : "EN 15199-4");
            var lightPart7900 = new Cells
            {
                new Cell(nameBy7900, "R") { ValueString = nameBy7900.Replace(" ", "&nbsp;")},
                isNeedToUpdateCrosslinkValue ? new Cell(lightPart7900Mass, round) : new Cell("-", "R"),
            };
            cellsEmpty.ForEach(ec => lightPart7900.AddCell(ec));
            table.Table.Add(lightPart7900);
            
            var nameBy7169 = string.Format(Resources.Astm7169LightPart, config.IsAstm7169 ? "ASTM 7169" : "EN 15199-3");
            var lightPart7169 = new Cells
            {
                new Cell(nameBy7169, "R") { ValueString = nameBy7169.Replace(" ", "&nbsp;")}
            };
            if (isExistHeavyPackages)
            {
                var avgLightPart7169 = CombineHelper.AverageBySettings(heavyPackages, false, sp => sp.Astm7169Result.LightPart7169, 0);
                lightPart7169.Add(new Cell(avgLightPart7169, round));
            }
            else
            {
                lightPart7169.AddCell("-", "R");
            }
            cellsEmpty.ForEach(ec => lightPart7169.AddCell(ec));
            table.Table.Add(lightPart7169);
            
            var lightPartDifference = new Cells
            {
                new Cell(Resources.Astm7169AbsoluteMassDifference, "R")
            };
            if (isExistHeavyPackages && isNeedToUpdateCrosslinkValue)
            {
                var avgLightPartDifference = CombineHelper.AverageBySettings(heavyPackages, false, sp => sp.Astm7169Result.LightPartDifference, 0);
                var cell = new Cell(avgLightPartDifference, round);
                // An averaged absolute difference above 5 between the DHA light mass and the heavy
                // curve's light part is styled as an error.
                if (avgLightPartDifference > 5)
                {
                    cell.Style = CellStyle.IsError;
                }
                lightPartDifference.Add(cell);
            }
            else
            {
                lightPartDifference.AddCell("-", CellStyle.NumericAlginRight, "R");
            }
            cellsEmpty.ForEach(ec => lightPartDifference.AddCell(ec));
            table.Table.Add(lightPartDifference);
            
            return table;
        }

        private static List<string> GetPeaksWitnNonMonotonicIncreaseTemperature(ICollection<DhaAveragePeakWrapper> peaks)
        {
            var resultPeaks = new List<string>();
            if (peaks.Count() < 1)
            {
                return resultPeaks;
            }
            var prevBp = double.NaN;
            foreach (var item in peaks)
            {
                if (item.Component == null) 
                    continue;
                var curBp = item.Boiling;
                if (double.IsNaN(prevBp))
                {
                    prevBp = curBp;
                    continue;
                }
                if (curBp < prevBp)
                {
                    resultPeaks.Add(item.Component.Name);
                }
                else
                {
                    prevBp = curBp;
                }
            }
            return resultPeaks;
        }

        /// <summary>
        /// Plots each result's boiling temperature against the time from its temperature-to-percent
        /// curve, thinning peaks so labels do not crowd. When splitting, the points at or below the
        /// given temperature form a second series that shares its last point with the first.
        /// Returns null when no series has points; on a chart failure it returns the section with
        /// an error message instead of an image.
        /// </summary>
        private static ReportSubSection GetDistOff2TemperatureChart(DistillationBaseReportBuilder reportBuilder, DistillationCommonResult distillationCommonResult, bool isNeedSplit, double temperature)
        {
            var result = new ReportSubSection
            {
                Id = "ChartTBP",
                Name = Resources.DistillationChartDistOffPercent2Temperature,
                Images = new List<ReportImage>(),
                Messages = new Cells()
            };

            var lineSeries = new List<List<LabeledPoint>>();
            var minTempX = 0d;
            var maxTempX = 0d;
            var maxTempY = 0d;
            var minTempY = 0d;
            foreach (var distillationBase in distillationCommonResult.DistillationBaseResults)
            {
                var splitPoints = new List<LabeledPoint>();
                var points = new List<LabeledPoint>();
                var t2p = distillationBase.LinearChangeTemperature2Percent;
                // The boiling point of the paraffin with five carbons sets the thinning start,
                // with 36.09 used when no such peak exists. Peaks at or below it are all kept.
                // Above it, a peak is kept only if it lies beyond the last kept one plus 15.
                // Example: 60, 70, 80 keep 60 (limit becomes 75), skip 70 and keep 80.
                var peakNC5P = distillationBase.DistillationPeaks.FirstOrDefault(p => p.IsParaffin && p.FormulaCn == 5);
                var nC5BP = peakNC5P?.BoilingTemperature ?? 36.09;
                var nC5 = 15;
                var maxTemp = nC5BP + nC5;
                var distPeaks = distillationBase.DistillationPeaks.Where(p => !p.IsParaffin && p.HasBoilingTemperature).OrderBy(p => p.BoilingTemperature);
                foreach (var peak in distPeaks)
                {
                    var peakBp = peak.BoilingTemperature;
                    // A peak's boiling point is clamped down to the temperature of its last slice
                    // with a valid temperature. A NaN there fails the comparison and leaves the
                    // value unchanged. Negative temperatures are dropped.
                    var maxTempInPeaks = peak.Slices.LastOrDefault(s => !double.IsNaN(s.Temperature))?.Temperature ?? double.NaN;
                    if (peakBp > maxTempInPeaks)
                    {
                        peakBp = maxTempInPeaks;
                    }
                    if (peakBp < 0)
                    {
                        continue;
                    }
                    if (peakBp > nC5BP)
                    {
                        if (peakBp <= maxTemp)
                        {
                            continue;
                        }
                        maxTemp = peakBp + nC5;
                    }
                    // Peaks whose temperature cannot be mapped to a time on the curve are skipped,
                    // so they do not affect the axis limits.
                    var sliceTimeStart = t2p.Value2Time(peakBp);
                    if (double.IsNaN(sliceTimeStart))
                    {
                        continue;
                    }
                    var sliceStart = new LabeledPoint(peakBp, sliceTimeStart, null);
                    minTempY = Math.Min(sliceStart.Y, minTempY);
                    maxTempY = Math.Max(sliceStart.Y, maxTempY);
                    maxTempX = Math.Max(sliceStart.X, maxTempX);
                    minTempX = Math.Min(sliceStart.X, minTempX);
                    if (isNeedSplit == true && peakBp <= temperature)
                    {
                        splitPoints.Add(sliceStart);
                    }
                    else
                    {
                        points.Add(sliceStart);
                    }
                }
                // The last split point is inserted first into the upper series so the two series
                // join without a gap on the chart.
                if (splitPoints.Count() > 0 && points.Count() > 0)
                {
                    var last = splitPoints.LastOrDefault();
                    points.Insert(0, last);
                }
                lineSeries.Add(points);
                if (splitPoints.Count() > 0)
                {
                    lineSeries.Add(splitPoints);
                }
            }
            if (!lineSeries.Any(ch => ch.Count() > 0))
            {
                return null;
            }

            // Rounds a magnitude up to the next multiple of 5, always strictly above the input:
            // 237 gives 240, 240 gives 245 and -12 gives -15. Maxima get a 5 percent margin first,
            // e.g. 100 becomes 105 and then 110, and minima are never above 0.
            double round5(double value) => value < 0 ? -round5(-value) : Math.Floor(value / 100) * 100 + ((Math.Floor((value % 100) / 5) + 1) * 5);
            minTempY = Math.Min(round5(minTempY), 0);
            maxTempY = round5(maxTempY * 1.05);
            maxTempX = round5(maxTempX * 1.05);
            minTempX = Math.Min(round5(minTempX), 0);
            var chart = reportBuilder.GenReportChartImage(lineSeries, Resources.CommonTemperature, Resources.DistillationMassPercent, minTempX, maxTempX, minTempY, maxTempY, false);
            if (chart == null)
            {
                result.Images = null;
                result.Style = TableStyle.Indented;
                result.Messages.AddCellError(Resources.DistillationDrawChartError);
            }
            else
            {
                result.Images.Add(chart);
            }
            return result;
        }

        /// <summary>
        /// Sums DHA light-part mass by carbon number and by group into one row per carbon number
        /// plus a total row. Returns null when there are no peaks.
        /// </summary>
        private static ReportSubSection GetLightGroupCompositionTable(List<DhaAveragePeakWrapper> astm7900Peaks, Astm7169_18Config config)
        {
            if (astm7900Peaks.Count() < 1)
            {
                return null;
            }
            var round = config.RoundFormat;
            var isCorrectRound = !ReportExt.IsNotRound;
            double totalPar = 0;
            double totalIso = 0;
            double totalArm = 0;
            double totalNap = 0;
            double totalOlf = 0;
            double totalOks = 0;
            double totalUid = 0;
            double totalAll = 0;

            var table = new ReportTable();

            var isNeedCnPlusGroup = config.GroupIntoCPlus;
            var cnPlus = config.GroupIntoCPlusStartFrom;
            // With grouping on, every carbon number above the start is mapped to the start, giving
            // one combined row. Example: start 10 and peaks with 5, 6, 11 and 12 carbons give rows
            // 5, 6 and "10+", and the last row sums 11 and 12.
            var cns = astm7900Peaks.Select(p => isNeedCnPlusGroup && p.ComponentCn > cnPlus ? cnPlus : p.ComponentCn).Distinct().ToList();
            cns.Sort();
            foreach (var componentCn in cns)
            {
                var isCnPlus = isNeedCnPlusGroup && !(componentCn < cnPlus);
                // The combined row takes every peak at or above the start, so a peak with exactly
                // the start carbon number is counted there too.
                var currentPeaks = astm7900Peaks.Where(p => isCnPlus ? p.ComponentCn >= cnPlus : p.ComponentCn == componentCn);
                if (currentPeaks.Count() < 1) 
                    continue;
                // Each column sums the peaks whose group string equals that resource name. The
                // total column sums all peaks, so peaks in other groups count only in the total.
                var massPar = currentPeaks.Where(p => p.ComponentGroupStr == Resources.DhaParaffins).Sum(p => p.MassPerc);
                var massIso = currentPeaks.Where(p => p.ComponentGroupStr == Resources.DhaIsoparaffins).Sum(p => p.MassPerc);
                var massArm = currentPeaks.Where(p => p.ComponentGroupStr == Resources.DhaAromatics).Sum(p => p.MassPerc);
                var massNap = currentPeaks.Where(p => p.ComponentGroupStr == Resources.DhaNaphtenes).Sum(p => p.MassPerc);
                var massOlf = currentPeaks.Where(p => p.ComponentGroupStr == Resources.DhaOlefins).Sum(p => p.MassPerc);
                var massOks = currentPeaks.Where(p => p.ComponentGroupStr == Resources.DhaOxygenates).Sum(p => p.MassPerc);
                var massUid = currentPeaks.Where(p => p.ComponentGroupStr == Resources.DhaNotIdentified).Sum(p => p.MassPerc);
                var massAll = currentPeaks.Sum(p => p.MassPerc);

                totalPar += massPar;
                totalIso += massIso;
                totalArm += massArm;
                totalNap += massNap;
                totalOlf += massOlf;
                totalOks += massOks;
                totalUid += massUid;
                totalAll += massAll;

                var massParPercent = new Cell(massPar, round);
                // When rounding is on, sums within 1E-15 of zero or NaN are shown as zero written
                // in the round format, e.g. "0.00" for "F2", in place of the raw value.
                if (massPar.IsZeroOrNan(1E-15) && isCorrectRound)
                {
                    massParPercent.ValueString = (0).ToString(round);
                }
                var massIsoPercent = new Cell(massIso, round);
                if (massIso.IsZeroOrNan(1E-15) && isCorrectRound)
                {
                    massIsoPercent.ValueString = (0).ToString(round);
                }
                var massArmPercent = new Cell(massArm, round);
                if (massArm.IsZeroOrNan(1E-15) && isCorrectRound)
                {
                    massArmPercent.ValueString = (0).ToString(round);
                }
                var massNapPercent = new Cell(massNap, round);
                if (massNap.IsZeroOrNan(1E-15) && isCorrectRound)
                {
                    massNapPercent.ValueString = (0).ToString(round);
                }
                var massOlfPercent = new Cell(massOlf, round);
                if (massOlf.IsZeroOrNan(1E-15) && isCorrectRound)
                {
                    massOlfPercent.ValueString = (0).ToString(round);
                }
                var massOksPercent = new Cell(massOks, round);
                if (massOks.IsZeroOrNan(1E-15) && isCorrectRound)
                {
                    massOksPercent.ValueString = (0).ToString(round);
                }
                var massUidPercent = new Cell(massUid, round);
                if (massUid.IsZeroOrNan(1E-15) && isCorrectRound)
                {
                    massUidPercent.ValueString = (0).ToString(round);
                }
                var massAllPercent = new Cell(massAll, round);
                if (massAll.IsZeroOrNan(1E-15) && isCorrectRound)
                {
                    massAllPercent.ValueString = (0).ToString(round);
                }
                // The combined carbon row is labelled with a trailing "+", e.g. "10+".
                var nameValue = isCnPlus ? string.Format("{0}+", componentCn) : componentCn.ToString();
                table.Add(new Cells
                {
                    new Cell(nameValue, "R"),
                    massParPercent,
                    massIsoPercent,
                    massNapPercent,
                    massArmPercent,
                    massOlfPercent,
                    massOksPercent,
                    massUidPercent,
                    massAllPercent
                });
            }
            // Only reached with at least one peak, so every carbon number yields a row here.
            if (table.Count() < 1) 
                return null;

            var resTotalPar = new Cell(totalPar, CellStyle.Total, round);
            if (totalPar.IsZeroOrNan(1E-15) && isCorrectRound)
            {
                resTotalPar.ValueString = (0).ToString(round);
            }
            var resTotalIso = new Cell(totalIso, CellStyle.Total, round);
            if (totalIso.IsZeroOrNan(1E-15) && isCorrectRound)
            {
                resTotalIso.ValueString = (0).ToString(round);
            }
            var resTotalArm = new Cell(totalArm, CellStyle.Total, round);
            if (totalArm.IsZeroOrNan(1E-15) && isCorrectRound)
            {
                resTotalArm.ValueString = (0).ToString(round);
            }
            var resTotalNap = new Cell(totalNap, CellStyle.Total, round);
            if (totalNap.IsZeroOrNan(1E-15) && isCorrectRound)
            {
                resTotalNap.ValueString = (0).ToString(round);
            }
            var resTotalOlf = new Cell(totalOlf, CellStyle.Total, round);
            if (totalOlf.IsZeroOrNan(1E-15) && isCorrectRound)
            {
                resTotalOlf.ValueString = (0).ToString(round);
            }
            var resTotalOks = new Cell(totalOks, CellStyle.Total, round);
            if (totalOks.IsZeroOrNan(1E-15) && isCorrectRound)
            {
                resTotalOks.ValueString = (0).ToString(round);
            }
            var resTotalUid = new Cell(totalUid, CellStyle.Total, round);
            if (totalUid.IsZeroOrNan(1E-15) && isCorrectRound)
            {
                resTotalUid.ValueString = (0).ToString(round);
            }
            var resTotalAll = new Cell(totalAll, CellStyle.Total, round);
            if (totalAll.IsZeroOrNan(1E-15) && isCorrectRound)
            {
                resTotalAll.ValueString = (0).ToString(round);
            }
            table.Add(new Cells
            {
                new Cell(Resources.DistillationTotal, CellStyle.Total, "R"),
                resTotalPar,
                resTotalIso,
                resTotalNap,
                resTotalArm,
                resTotalOlf,
                resTotalOks,
                resTotalUid,
                resTotalAll
            });

            return new ReportSubSection
            {
                Id = "GrCompDha",
                Name = Resources.DistillationCompositionGroupLight,
                Style = TableStyle.Indented,
                SimpleHeaders = new List<string>
                {
                    Resources.DistillationCarbon,
                    Resources.DhaParaffins,
                    Resources.DhaIsoparaffins,
                    Resources.DhaNaphtenes,
                    Resources.DhaAromatics,
                    Resources.DhaOlefins,
                    Resources.DhaOxygenates,
                    Resources.DhaNotIdentified,
                    Resources.DhaTotal_Result
                },
                Table = table
            };
        }

        /// <summary>
        /// Sums slice concentrations of non-paraffin peaks by final group for each heavy result and
        /// adds an average column and a total row. When the DHA link is on, peaks at or below the
        /// connect temperature are excluded because the light table covers them. Returns null when
        /// no group qualifies.
        /// </summary>
        private static ReportSubSection GetHeavyGroupCompositionTable(DistillationCommonResult distillationCommonResult, Astm7169_18Config config)
        {
            var units = "%" + Resources.CommonMass;
            var isNeedSplit = config.ConnectWithDha;
            var temperature = config.ConnectWithDhaTemperature;
            var round = config.RoundFormat;
            var sAvg = Resources.CommonAverage;

            var table = new DistillationTable("");

            var distillationPackageResultIds = new List<string>();
            foreach (var result in distillationCommonResult.DistillationBaseResults)
            {
                var packageId = result.Uid;
                distillationPackageResultIds.Add(packageId);
                table.AddColumn(new DefValuesByHeader(packageId, 0, "", CellStyle.None));

                foreach (var distPeak in result.DistillationPeaks.Where(p => !p.IsParaffin && !string.IsNullOrEmpty(p.FinalGroup) && (!isNeedSplit || p.BoilingTemperature > temperature)).GroupBy(p => p.FinalGroup).Select(g =>
                {
                    // Group names that parse as carbon-number names carry their number. The
                    // grouped rows are ordered by that flag and then by the number, and this order
                    // decides which rows CreateRow adds first.
                    var isCnGroup = DistillationCommonFunctions.TryParseCnName(g.Key, out var cn, out var isCnIsomer);
                    var concentration = g.Sum(p => p.SlicesConcentration);
                    return new
                    {
                        Name = g.Key,
                        IsCn = isCnGroup,
                        Cn = cn,
                        Concentration = concentration
                    };
                }).OrderBy(d => d.IsCn).ThenBy(d => d.Cn))
                {
                    var row = table.CreateRow(distPeak.Name, "");
                    row.CTFData = SortCTFData.CreateSortCTFDataByCn(distPeak.Name, distPeak.Cn);
                    table.SetValue(distPeak.Name, packageId, distPeak.Concentration);
                }
            }
            if (table.Rows.Count() < 1)
            {
                return null;
            }
            // The average uses the number of package ids, so a package without a value in a row
            // still counts toward the divisor in Average.
            var packagesCount = distillationCommonResult.PackageIds.Count();
            distillationPackageResultIds.Add(sAvg);
            table.AddColumn(new DefValuesByHeader(sAvg, 0, "", CellStyle.None));
            foreach (var row in table.Rows)
            {
                row.SetValue(sAvg, row.Average(packagesCount));
            }
            // Rows are reordered by the carbon number stored in CTFData before the total row is
            // appended, so the total stays last.
            table.Rows = table.Rows.OrderBy(r => r.CTFData.Cn).ToList();
            table.AddTotalRow(Resources.DistillationTotal, distillationPackageResultIds);
            
            var headers = distillationCommonResult.PackageIds.ToList();
            headers.Add(sAvg);

            return new ReportSubSection
            {
                Id = "GrComp",
                Name = Resources.DistillationCompositionGroupHeavy,
                Style = TableStyle.Indented,
                SimpleHeaders = DistillationBaseReportBuilder.GetCompositionsHeader(Resources.DistillationCarbon, headers, units),
                Table = table.GetReportTable(ReportExt.IsNotRound ? "R" : round, distillationPackageResultIds)
            };
        }

        #region Repeatability
        
        /// <summary>
        /// Percent-off points with K and B values for the ASTM repeatability report. K is zero in
        /// every entry, so only B differs from point to point.
        /// </summary>
        private static readonly DistRepeatability[] Astm7169OffRepeatability =
        {
            new DistRepeatability { Off = .5, K = 0, B = 1.35 },
            new DistRepeatability { Off = 5, K = 0, B = 8.94 },
            new DistRepeatability { Off = 10, K = 0, B = 11.4 },
            new DistRepeatability { Off = 15, K = 0, B = 8.23 },
            new DistRepeatability { Off = 20, K = 0, B = 7.51 },
            new DistRepeatability { Off = 25, K = 0, B = 8.7 },
            new DistRepeatability { Off = 30, K = 0, B = 8.22 },
            new DistRepeatability { Off = 35, K = 0, B = 8.52 },
            new DistRepeatability { Off = 40, K = 0, B = 8.83 },
            new DistRepeatability { Off = 45, K = 0, B = 8.99 },
            new DistRepeatability { Off = 50, K = 0, B = 9.88 },
            new DistRepeatability { Off = 55, K = 0, B = 10.8 },
            new DistRepeatability { Off = 60, K = 0, B = 12.4 },
            new DistRepeatability { Off = 65, K = 0, B = 13.8 },
            new DistRepeatability { Off = 70, K = 0, B = 14.3 },
            new DistRepeatability { Off = 75, K = 0, B = 15.1 }
        };
        
        /// <summary>
        /// Range table for the ASTM path, given to ReportOffsRangeRepeatability with one lower and
        /// upper bound per percent-off point.
        /// </summary>
        private static readonly DistRepeatabilityRange[] Astm7169OffRepeatabilityRange =
        {
            new DistRepeatabilityRange { Off = .5, Lower = 30, Upper = 31 },
            new DistRepeatabilityRange { Off = 5, Lower = 76, Upper = 97 },
            new DistRepeatabilityRange { Off = 10, Lower = 109, Upper = 154 },
            new DistRepeatabilityRange { Off = 15, Lower = 134, Upper = 217 },
            new DistRepeatabilityRange { Off = 20, Lower = 160, Upper = 259 },
            new DistRepeatabilityRange { Off = 25, Lower = 184, Upper = 295 },
            new DistRepeatabilityRange { Off = 30, Lower = 210, Upper = 327 },
            new DistRepeatabilityRange { Off = 35, Lower = 231, Upper = 358 },
            new DistRepeatabilityRange { Off = 40, Lower = 249, Upper = 398 },
            new DistRepeatabilityRange { Off = 45, Lower = 265, Upper = 436 },
            new DistRepeatabilityRange { Off = 50, Lower = 285, Upper = 325 },
            new DistRepeatabilityRange { Off = 55, Lower = 304, Upper = 517 },
            new DistRepeatabilityRange { Off = 60, Lower = 326, Upper = 563 },
            new DistRepeatabilityRange { Off = 65, Lower = 351, Upper = 608 },
            new DistRepeatabilityRange { Off = 70, Lower = 379, Upper = 608 },
            new DistRepeatabilityRange { Off = 75, Lower = 410, Upper = 700 }
        };
        
        /// <summary>
        /// Percent-off repeatability values for the EN path. K is zero in every entry, and the
        /// points run up to 95.
        /// </summary>
        private static readonly DistRepeatability[] En15199OffRepeatability =
        {
            new DistRepeatability { Off = .5, K = 0, B = 0.2 },
            new DistRepeatability { Off = 5, K = 0, B = 1.3 },
            new DistRepeatability { Off = 10, K = 0, B = 1.9 },
            new DistRepeatability { Off = 20, K = 0, B = 3.3 },
            new DistRepeatability { Off = 30, K = 0, B = 6.1 },
            new DistRepeatability { Off = 40, K = 0, B = 6.8 },
            new DistRepeatability { Off = 50, K = 0, B = 8.3 },
            new DistRepeatability { Off = 60, K = 0, B = 10 },
            new DistRepeatability { Off = 70, K = 0, B = 14 },
            new DistRepeatability { Off = 80, K = 0, B = 20 },
            new DistRepeatability { Off = 90, K = 0, B = 12 },
            new DistRepeatability { Off = 95, K = 0, B = 7.5 }
        };
        
        /// <summary>
        /// Range table for the EN path. The first point has NaN as its lower bound, so it carries
        /// only an upper bound.
        /// </summary>
        private static readonly DistRepeatabilityRange[] En15199OffRepeatabilityRange =
        {
            new DistRepeatabilityRange { Off = .5, Lower = double.NaN, Upper = 153 },
            new DistRepeatabilityRange { Off = 5, Lower = 176, Upper = 221 },
            new DistRepeatabilityRange { Off = 10, Lower = 201, Upper = 258 },
            new DistRepeatabilityRange { Off = 20, Lower = 176, Upper = 312 },
            new DistRepeatabilityRange { Off = 30, Lower = 237, Upper = 361 },
            new DistRepeatabilityRange { Off = 40, Lower = 292, Upper = 410 },
            new DistRepeatabilityRange { Off = 50, Lower = 345, Upper = 455 },
            new DistRepeatabilityRange { Off = 60, Lower = 402, Upper = 514 },
            new DistRepeatabilityRange { Off = 70, Lower = 463, Upper = 580 },
            new DistRepeatabilityRange { Off = 80, Lower = 537, Upper = 664 },
            new DistRepeatabilityRange { Off = 90, Lower = 622, Upper = 711 },
            new DistRepeatabilityRange { Off = 95, Lower = 667, Upper = 714 }
        };

        /// <summary>
        /// Temperature points for the EN temperature repeatability report. The first point has a
        /// NaN B value, so it carries no value.
        /// </summary>
        private static readonly DistRepeatability[] En15199TemperatureRepeatability =
        {
            new DistRepeatability { Off = 150, K = 0, B = double.NaN },
            new DistRepeatability { Off = 200, K = 0, B = 0.3 },
            new DistRepeatability { Off = 250, K = 0, B = 0.4 },
            new DistRepeatability { Off = 300, K = 0, B = 0.5 },
            new DistRepeatability { Off = 350, K = 0, B = 0.6 },
            new DistRepeatability { Off = 400, K = 0, B = 0.7 },
            new DistRepeatability { Off = 450, K = 0, B = 0.9 },
            new DistRepeatability { Off = 500, K = 0, B = 1 },
            new DistRepeatability { Off = 550, K = 0, B = 1.1 },
            new DistRepeatability { Off = 600, K = 0, B = 1.2 },
            new DistRepeatability { Off = 650, K = 0, B = 1.3 },
            new DistRepeatability { Off = 700, K = 0, B = 1.2 },
            new DistRepeatability { Off = 750, K = 0, B = 1.3 }
        };
        
        /// <summary>
        /// Temperature range table for the EN path. Both bounds of the first point are NaN, and all
        /// other points carry a lower and an upper bound.
        /// </summary>
        private static readonly DistRepeatabilityRange[] En15199TemperatureRepeatabilityRange =
        {
            new DistRepeatabilityRange { Off = 150, Lower = double.NaN, Upper = double.NaN },
            new DistRepeatabilityRange { Off = 200, Lower = 3, Upper = 23 },
            new DistRepeatabilityRange { Off = 250, Lower = 9, Upper = 31 },
            new DistRepeatabilityRange { Off = 300, Lower = 18, Upper = 40 },
            new DistRepeatabilityRange { Off = 350, Lower = 28, Upper = 50 },
            new DistRepeatabilityRange { Off = 400, Lower = 38, Upper = 58 },
            new DistRepeatabilityRange { Off = 450, Lower = 49, Upper = 66 },
            new DistRepeatabilityRange { Off = 500, Lower = 58, Upper = 74 },
            new DistRepeatabilityRange { Off = 550, Lower = 63, Upper = 80 },
            new DistRepeatabilityRange { Off = 600, Lower = 66, Upper = 85 },
            new DistRepeatabilityRange { Off = 650, Lower = 68, Upper = 89 },
            new DistRepeatabilityRange { Off = 700, Lower = 69, Upper = 92 },
            new DistRepeatabilityRange { Off = 750, Lower = 87, Upper = 93 }
        };
        
        #endregion
    }
}
