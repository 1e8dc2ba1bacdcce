/*
 * Produces the ASTM 7213 distillation report section. It first selects the analysis chromatograms
 * and the standard chromatograms, then runs CalculationRoutine through
 * DistillationCommonFunctions.DistillationHandleError. The routine calculates each standard and
 * each analysis chromatogram with one shared calculator. It then appends the settings,
 * chromatogram info, standard control, result, repeatability and peak subsections. The
 * repeatability table compares each result's temperature at fixed distillate percentages against
 * limits that depend on the average.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Welnovel.Analytic31.Combine.Base;
using Welnovel.Analytic31.Combine.Properties;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;
using Welnovel.ReportHelper;

namespace Welnovel.Analytic31.Combine.Calculations
{

    public class Astm7213_15
    {
        public const string Id = "Astm7213_15";
        public const int Version = 12;

        /// <summary>
        /// The settings carry the Astm7213Config default parameter list.
        /// </summary>
        public static CalculationSettings DefaultSettings()
        {
            return new CalculationSettings
            {
                Id = Id,
                Version = Version,
                IsActive = true,
                IsEnabled = true,
                Parameters = new ObservableCollection<Parameter>(Astm7213Config.DefaultParameters())
            };
        }

        /// <summary>
        /// Секция отчета
        /// </summary>
        public static ReportSection GetReportSection(CombineData data, CombineSettings settings, string calcName)
        {
            return ComposeReportSection(data, settings, Id, calcName);
        }



        /// <summary>
        /// The id parameter lets callers compose the section under an id of their own;
        /// GetReportSection passes this class's Id.
        /// </summary>
        public static ReportSection ComposeReportSection(CombineData data, CombineSettings settings, string id, string calcName)
        {
            ReportSection reportSection = new ReportSection
            {
                Id = id,
                Name = CombineHelper.GetName(calcName),
                IsNewPdfPage = CombineBase.IsNewPage(settings.Calculations, calcName),
                SubSections = new List<ReportSubSection>()
            };

            // A chromatogram counts as analysis when its number is nonzero and its calculation
            // type is not "SimDisStandard"; a null type id also qualifies. The query is deferred
            // and is re-run each time it is enumerated.
            IEnumerable<Chromatogram.Model.Chromatogram> analysisChromatograms =
                     data.Package.AllChromatograms.Where(ch => ch.Number != 0 && (ch.CalcType.Id == null || ch.CalcType.Id != "SimDisStandard"));
            bool isAnalysisChromatograms = analysisChromatograms.Count() > 0;

            List<Chromatogram.Model.Chromatogram> standardChromatograms = CombineBase.GetAdditionalChromatograms(settings.Calculations, data, calcName, "DistillationStandardChromatograms");
            bool isStandardChromatograms = standardChromatograms.Count() > 0;
            // An empty section is returned only when both sets are empty; either one alone is
            // enough to proceed.
            if (!isAnalysisChromatograms && !isStandardChromatograms) //Выбраны ли хроматограммы для расчета
            {
                return reportSection.ReturnEmptySection(Resources.NotSelectedChromatograms);
            }
            // The arguments after the section and routine appear in the same positional order that
            // CalculationRoutine casts from args.
            DistillationCommonFunctions.DistillationHandleError(reportSection, CalculationRoutine, data, settings, analysisChromatograms, standardChromatograms, reportSection, id, calcName);
            CombineHelper.AddErrors2ReportSection(data, calcName, reportSection);
            return reportSection;
        }

        /// <summary>
        /// Unpacks args by position: data, settings, analysis, standards, section, id, calcName. A
        /// different order would fail at the casts.
        /// </summary>
        private static List<DistillationPackageResult> CalculationRoutine(object[] args)
        {
            CombineData data = (CombineData)args[0];
            CombineSettings settings = (CombineSettings)args[1];
            IEnumerable<Chromatogram.Model.Chromatogram> analysisChromatograms = (IEnumerable<Chromatogram.Model.Chromatogram>)args[2];
            bool isAnalysisChromatograms = analysisChromatograms.Count() > 0;
            IEnumerable<Chromatogram.Model.Chromatogram> standardChromatograms = (IEnumerable<Chromatogram.Model.Chromatogram>)args[3];
            ReportSection reportSection = (ReportSection)args[4];
            string id = (string)args[5];
            string calcName = (string)args[6];

            List<DistComponent> distillationComponents = DistillationCommonFunctions.GetDistillationComponents(
                settings, id, calcName,
                20, 25);
            // Every component is switched to the AbsDC absolute check before the calculator is
            // built.
            distillationComponents.ForEach(c => { c.ChangeIsAbsoluteToCheck(AbsoluteType.AbsDC); });

            var config = new Astm7213Config(settings, id, calcName);
            // One config and one calculator serve both the standard loop and the analysis loop.
            DistillationBaseCalculator calculator = new DistillationBaseCalculator(distillationComponents, config);

            var calcStandardResults = new List<DistillationPackageResult>();
            List<string> standardErrors = new List<string>();

            foreach (var ch in standardChromatograms)
            {
                int reportNumber = ch.Number;
                string normDetectorId = config.NormDetectorId;
                // If the chromatogram has a fractions process with a non-empty "ChannelName"
                // extra, that channel overrides the configured normalization detector.
                var v = ch.Processes.FirstOrDefault(p => p.Id == "Rennodex.Chromatogram.Fractions.Id");
                if (v != null)
                {
                    string normalizationChannelFromFractions = v.Extras.FirstOrDefault(e => e.Key == "ChannelName")?.Value?.ToString() ?? "";
                    if (!string.IsNullOrEmpty(normalizationChannelFromFractions))
                    {
                        normDetectorId = normalizationChannelFromFractions;
                    }
                }

                Channel normalizationChannel = CombineBase.FindChannel(ch.Channels, normDetectorId);
                // Fallback when the chosen channel is missing. Without a fractions process, the
                // first integrable channel is used. With one, the configured detector is tried,
                // which helps only when the extra named a different channel.
                if (normalizationChannel == null)
                {
                    if (v == null)
                    {
                        normalizationChannel = ch.Channels.FirstOrDefault(ch2 => ch2.IsIntegrable);
                    }
                    else
                    {
                        normalizationChannel = CombineBase.FindChannel(ch.Channels, config.NormDetectorId);
                    }
                }
                // A standard without a usable channel is reported and skipped, and the loop goes
                // on with the next standard.
                if (normalizationChannel == null)
                {
                    string error = $"#{reportNumber} {Resources.DistillationErrorNormalizationChannelNotFoundWithoutName}";
                    standardErrors.Add(error);
                    continue;
                }
                var distChannel = new DistillationChannel(normalizationChannel, reportNumber, true, true, false);

                DistillationPackage distillationStandard =
                    new DistillationPackage($"#{reportNumber}", distChannel, null);

                // Standards are calculated without custom fractions and with 100 as the norm
                // percent. Their errors go to a separate list, so standard failures never block
                // the analysis calculations.
                DistillationPackageResult dsr = calculator.CalculateDistillation(distillationStandard, false,
                    100, false, out List<string> errs);
                standardErrors.AddRange(errs);
                if (dsr != null)
                {
                    calcStandardResults.Add(dsr);
                }
            }
            var packages = new List<DistillationPackageResult>();
            List<string> errors = new List<string>();
            foreach (var ch in analysisChromatograms)
            {
                DistillationPackage dPackAnalysis = DistillationCommonFunctions.MakePackage(ch,
                config.NormDetectorId, out List<string> errs1);

                errors.AddRange(errs1);

                // The error list is cumulative. Once any chromatogram has produced an error, later
                // ones are not calculated and no further results are added. For example, if the
                // first of two chromatograms fails, the second is skipped.
                if (dPackAnalysis != null && errors.Count < 1)
                {
                    DistillationPackageResult dr = calculator.CalculateDistillation(dPackAnalysis,
                    config.CustomTemperatureFractions.Count() > 0, config.NormPercent, false, out List<string> errs2);
                    errors.AddRange(errs2);

                    if (dr != null && errors.Count < 1)
                    {
                        packages.Add(dr);
                    }
                }
            }

            DistillationBaseReportBuilder reportBuilder = new DistillationBaseReportBuilder(config);

            if (reportBuilder.IsIncludeSubSection("CommonSettings"))
            {
                reportSection.AddSubSection(CombineHelper.GetCalculationSettingsForReport(settings, calcName));
            }

            // This subsection is added whatever sections are selected, and it carries the analysis
            // errors.
            reportSection.AddSubSection(reportBuilder.GetAnalysisAndStandardChromatogramsInfo(analysisChromatograms, standardChromatograms, errors));

            // Standard control is built from the successful standards only, and it runs even when
            // there are no analysis chromatograms.
            if (reportBuilder.IsIncludeSubSection("DistillationReportSections_StandardControl"))
            {
                DistillationCommonResult results = new DistillationCommonResult(calcStandardResults);
                Reference.ReferencePackage reference = CombineHelper.GetReference(settings.Calculations, id, calcName);


                reportBuilder.StandardControl(results, reference, config, standardErrors).ForEach(s => reportSection.AddSubSection(s));
            }



            // There are three early exits. With no analysis chromatograms, a note is added. With
            // analysis errors, the method returns without a note, because the errors were already
            // shown in the info subsection. With no results, a different note is added.
            if (!isAnalysisChromatograms)
            {
                CombineBase.AddNote(data, NoteType.Information, $"{calcName}HasNotAnalysisChromatograms", Resources.Gost32918NoChromatogramsToCalculation);
                return packages;
            }

            if (errors.Count() > 0)
            {
                return packages;
            }

            if (packages.Count() < 1) //Есть ли итоговый результат с которым можно работать
            {
                CombineBase.AddNote(data, NoteType.Information, $"{calcName}HasNotAnalysisData", Resources.DistillationErrorDataEmpty);
                return packages;
            }


            // Result, repeatability, diagram and peak subsections are produced only after all
            // three checks pass.
            DistillationCommonResult commonResult = new DistillationCommonResult(packages);

            foreach (var s in reportBuilder.MakeReportSubSections(commonResult, config, CombineHelper.GetReference(settings.Calculations, id, calcName)))
            {
                reportSection.AddSubSection(s);
            }

            if (reportBuilder.IsIncludeSubSection("CommonRepeatability"))
            {
                // The repeatability table returns null for empty results, but commonResult here
                // always holds at least one package.
                reportSection.AddSubSection(ReportOffsRepeatability(commonResult, config));
            }

            if (reportBuilder.IsIncludeSubSection("DistillationChartRepeatability"))
            {
                reportSection.AddSubSection(reportBuilder.ReportOffsDiagram(commonResult, config));
            }

            foreach (var s in reportBuilder.PeaksInfo(commonResult, config))
            {
                reportSection.AddSubSection(s);
            }

            return packages;
        }

        /// <summary>
        /// Репортинг показателя сходсимости
        /// </summary>
        public static ReportSubSection ReportOffsRepeatability(DistillationCommonResult distCommonResult, Astm7213Config config)
        {

            // With no results there is nothing to average, so null is returned; this also keeps
            // count above zero further down.
            if (distCommonResult.DistillationBaseResults.Count < 1)
            {
                return null;
            }

            var subSection = new ReportSubSection
            {
                Id = "Rep",
                Name = Resources.CommonRepeatability,
                Style = TableStyle.TableIndicators,
                SimpleHeaders = new List<string>(),
                Table = new ReportTable()
            };
            // Column layout: the percent label, one column per package id, then average,
            // difference, allowable difference and acceptability.
            subSection.SimpleHeaders.Add(Resources.DistillationMassPercentSep);
            foreach (string packageId in distCommonResult.PackageIds)
            {
                subSection.SimpleHeaders.Add(packageId);
            }

            subSection.SimpleHeaders.Add(Resources.Distillation_Repeatability_Average_Shortcut);
            subSection.SimpleHeaders.Add(Resources.Distillation_Repeatability_Difference_Shortcut);
            subSection.SimpleHeaders.Add(Resources.Distillation_Repeatability_AllowableDifference_Shortcut);
            subSection.SimpleHeaders.Add(Resources.CommonAcceptability);


            string format = config.RoundFormat;


            // These are the distillate percentages that get a row each. The first and last are
            // labelled IBP and FBP and shown with one decimal; the others are formatted with F0.
            double[] params1 = { 0.5, 5, 10, 20, 30, 40, 50, 60, 70, 80, 90, 95, 99.5 };

            foreach (var p in params1)
            {
                // For example, 20 gives "20", while 0.5 becomes "(IBP) 0.5" and 99.5 becomes
                // "(FBP) 99.5".
                string baseTitle = p.Round("F0");
                if (p.IsEqual(params1[0]))
                {
                    baseTitle = $"(IBP) {p:F1}";
                }

                if (p.IsEqual(params1[params1.Length - 1]))
                {
                    baseTitle = $"(FBP) {p:F1}";
                }


                var cells = new Cells
                {
                    new Cell(baseTitle, CellStyle.Footnotes,"R")
                    {
                        // Replacing spaces with non-breaking spaces in the HTML value keeps the
                        // label on one line.
                        ValueString = baseTitle.Replace(" ", "&nbsp;")
                    }
                };

                double sum = 0;
                int count = 0;
                double min = double.PositiveInfinity;
                double max = double.NegativeInfinity;

                // Each result's LinearChangeTemperature2Percent is read at percentage p. The loop
                // tracks sum, count, min and max, and writes one cell per result.
                foreach (var dr in distCommonResult.DistillationBaseResults.Select(r => r.LinearChangeTemperature2Percent))
                {
                    var v = dr.Time2Value(p);
                    sum += v;
                    count++;
                    if (v < min)
                    {
                        min = v;
                    }

                    if (v > max)
                    {
                        max = v;
                    }

                    cells.AddCell(v, format);
                }


                // The difference is the range of the values, so a single result gives 0.
                double average = sum / count;
                double difference = Math.Abs(max - min);
                double limit = double.NaN;
                // The limit stays NaN when the average is negative. It also becomes NaN when
                // Math.Pow gets a negative base with a fractional exponent, for example at 70 when
                // the average exceeds 528.001. A NaN limit shows "-". As a worked case, p = 20
                // with average 300 gives 0.008753 * 288.151 ≈ 2.52.
                if (average >= 0)
                {

                    if (p.IsEqual(0.5))
                    {
                        limit = 2.2844;
                    }

                    if (p.IsEqual(5))
                    {
                        limit = 1494.9 * Math.Pow(average, -1.1741);
                    }

                    if (p.IsEqual(10))
                    {
                        limit = 1.6442;
                    }

                    if (p.IsEqual(20))
                    {
                        limit = 0.008753 * (588.151 - average);
                    }

                    if (p.IsEqual(30))
                    {
                        limit = 0.006157 * (637.8967 - average);
                    }

                    if (p.IsEqual(40))
                    {
                        limit = 0.01114 * (568.737 - average);
                    }

                    if (p.IsEqual(50))
                    {
                        limit = 1.2821;
                    }

                    if (p.IsEqual(60))
                    {
                        limit = 1.2853;
                    }

                    if (p.IsEqual(70))
                    {
                        limit = 1.0698 * Math.Pow(528.001 - average, 0.0664);
                    }

                    if (p.IsEqual(80))
                    {
                        limit = 1.5749;
                    }

                    if (p.IsEqual(90))
                    {
                        limit = 2.4209 * Math.Pow(560.6001 - average, -0.1658);
                    }

                    if (p.IsEqual(95))
                    {
                        limit = 1.8112;
                    }

                    if (p.IsEqual(99.5))
                    {
                        limit = 0.0007259 * Math.Pow(average, 1.4248);
                    }
                }

                // Any comparison with a NaN limit is false, but that verdict is replaced by "-"
                // below.
                string statement = CombineHelper.GetAcceptability(difference <= limit);
                // These four cells follow the per-package cells in the same order as the four
                // trailing headers.
                cells.AddCell(average, format);
                cells.AddCell(difference, format);
                cells.AddCell(double.IsNaN(limit) ? new Cell("-", CellStyle.Footnotes, "R") : new Cell(limit, format));
                cells.AddCell(double.IsNaN(limit) ? new Cell("-", CellStyle.Footnotes, "R") : new Cell(statement, "R"));
                subSection.Table.Add(cells);
            }
            return subSection;
        }
    }
}
