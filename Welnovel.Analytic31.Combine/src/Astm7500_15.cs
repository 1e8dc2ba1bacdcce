/*
 * Supplies default settings and builds the report section for a distillation calculation from
 * analysis and standard chromatograms. ComposeReportSection selects the chromatograms and returns
 * an empty section if there are none. Otherwise it hands its inputs to CalculationRoutine as an
 * object array through DistillationHandleError. CalculationRoutine calculates the standards, then
 * the analysis chromatograms, and writes subsections straight into the report object it was given,
 * so the list it returns is not what fills the report. ReportOffsRepeatability turns the combined
 * analysis results into the repeatability table. Other calculations can reuse ComposeReportSection
 * by passing their own id.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Welnovel.Analytic31.Combine.Base;
using Welnovel.Chromatogram.Model.Helpers;
using Welnovel.ReportHelper;

namespace Welnovel.Analytic31.Combine.Calculations
{
    /// <summary>
    /// ИТК, по НТД: АСТМ 7500.
    /// </summary>
    public class Astm7500_15
    {
        /// <summary>
        /// Идентификатор расчета.
        /// </summary>
        public const string Id = "Astm7500_15";

        /// <summary>
        /// Версия расчета для сервера.
        /// </summary>
        public const int Version = 13;

        /// <summary>
        /// Получение кофнтруктора расчета с параметрами расчета по умолчанию.
        /// </summary>
        public static CalculationSettings DefaultSettings()
        {
            // The parameter list comes from Astm7500Config.DefaultParameters, and each call wraps
            // it in a new collection.
            return new CalculationSettings
                       {
                           Id = Id,
                           Version = Version,
                           IsActive = true,
                           IsEnabled = true,
                           Parameters = new ObservableCollection<Parameter>(Astm7500Config.DefaultParameters())
                       };
        }

        /// <summary>
        /// Создает и возвращает раздел отчета по данному расчета.
        /// </summary>
        /// <param name="data">Совокупность всех загруженных хроматограмм и результатов их обработки.</param>
        /// <param name="settings">Настройки расчетов.</param>
        /// <param name="calcName">Название расчета.</param>
        public static ReportSection GetReportSection(CombineData data, CombineSettings settings, string calcName)
        {
            // Passes this class's own Id, so the section and the reference lookup inside are keyed
            // by "Astm7500_15".
            return ComposeReportSection(data, settings, Id, calcName);
        }

        /// <summary>
        /// Формирование раздела отчета для выполнения всех расчетов с параметрами, указанными в конфигураторе.
        /// </summary>
        /// <param name="data">Совокупность всех загруженных хроматограмм и результатов их обработки.</param>
        /// <param name="settings">Настройки расчетов.</param>
        /// <param name="id">Идентификатор расчета.</param>
        /// <param name="calcName">Название расчета.</param>
        public static ReportSection ComposeReportSection(CombineData data, CombineSettings settings, string id, string calcName)
        {
            // Keeps chromatograms whose Number is not 0 and whose calc type is not
            // "SimDisStandard"; a null calc type Id passes. The query is deferred, so every
            // Count() or foreach over it, here and in CalculationRoutine, evaluates it again
            // against AllChromatograms.
            var collection =
                    from ch in data.Package.AllChromatograms
                    where ch.Number != 0 && (ch.CalcType.Id == null || ch.CalcType.Id != "SimDisStandard")
                    select ch;
            var hasAnalysisChromatograms = collection.Count() > 0;
            // Standard chromatograms are taken from this calculation's
            // "DistillationStandardChromatograms" parameter rather than from the filter above.
            var standardChromatograms = CombineBase.GetAdditionalChromatograms(settings.Calculations, data, calcName, "DistillationStandardChromatograms");
            var hasStandardChromatograms = standardChromatograms.Count() > 0;
            // The section is created before the emptiness check so that the early return still
            // carries the id, name and page-break flag.
            var report = new ReportSection
                           {
                               Id = id,
                               Name = CombineHelper.GetName(calcName),
                               IsNewPdfPage = CombineBase.IsNewPage(settings.Calculations, calcName),
                               SubSections = new List<ReportSubSection>(),
                           };

            // если нет ни анализ., ни стандарт. хрома, то и делать нечего!
            if (!(hasAnalysisChromatograms | hasStandardChromatograms))
            {
                return report.ReturnEmptySection(Properties.Resources.NotSelectedChromatograms);
            }

            // The array order is data, settings, collection, standards, report, id, calcName and
            // must match the casts in CalculationRoutine. The returned result list is discarded
            // here because the routine has already added its subsections to report.
            DistillationCommonFunctions.DistillationHandleError<List<DistillationPackageResult>>(
                report,
                CalculationRoutine,
                new object[] { data, settings, collection, standardChromatograms, report, id, calcName });
            CombineHelper.AddErrors2ReportSection(data, calcName, report, false);
            return report;
        }

        /// <summary>
        /// Выполнение расчетов и заполнение раздела отчета.
        /// </summary>
        /// <param name="args">Данные, настройки, анализируемые и стандартные хроматограммы, раздел отчета, идентификатор и название расчета.</param>
        private static List<DistillationPackageResult> CalculationRoutine(object[] args)
        {
            // Unpacks the array built in ComposeReportSection; an index or type mismatch fails at
            // these casts.
            var data = (CombineData)args[0];
            var settings = (CombineSettings)args[1];
            var collection = (IEnumerable<Welnovel.Chromatogram.Model.Chromatogram>)args[2];
            // Recomputed here because only the collection itself, not the flag, is passed in.
            var hasAnalysisChromatograms = collection.Count() > 0;
            var standardChromatograms = (IEnumerable<Welnovel.Chromatogram.Model.Chromatogram>)args[3];
            var report = (ReportSection)args[4];
            var id = (string)args[5];
            var calcName = (string)args[6];

            var distComponents = DistillationCommonFunctions.GetDistillationComponents(settings, id, calcName, 20.0, 25.0);
            // Every component is switched to the AbsDC check before the calculator is built, so
            // both the standard and the analysis calculations use that setting.
            distComponents.ForEach(c => c.ChangeIsAbsoluteToCheck(AbsoluteType.AbsDC));
            var config = new Astm7500Config(settings, id, calcName);
            var baseDistillationCalc = new DistillationBaseCalculator(distComponents, config);
            // Holds only results for standard chromatograms and feeds only the standard-control
            // subsections; distillationWarnings likewise collects only standard-chromatogram
            // warnings.
            var packageResults = new List<DistillationPackageResult>(); // результаты расчетов по стандарт. хром.
            var distillationWarnings = new List<string>();

            // Расчет для стандартной хромы
            foreach (var standardChromatogram in standardChromatograms)
            {
                var number = standardChromatogram.Number; // номер хромы
                // The configured detector id is the default, but it is overridden per chromatogram
                // when its fractions process has a non-empty "ChannelName" extra.
                var normId = config.NormDetectorId;

                var fractionsProcess = standardChromatogram.Processes.FirstOrDefault(p => p.Id == "Rennodex.Chromatogram.Fractions.Id");
                if (null != fractionsProcess)
                {
                    var extraFractionNormalizationChannelName = fractionsProcess.Extras.FirstOrDefault(e => e.Key == "ChannelName");
                    // A missing extra or a null value yields an empty string, which keeps the
                    // configured id.
                    var fractionNormalizationChannelName = extraFractionNormalizationChannelName?.Value?.ToString() ?? "";
                    if (!string.IsNullOrEmpty(fractionNormalizationChannelName))
                        normId = fractionNormalizationChannelName;
                }

                // Lookup order: first normId. If that fails and there is no fractions process,
                // normId equals the configured id, so the first integrable channel is used. With a
                // fractions process, the configured id is tried again; for example, if ChannelName
                // named a channel this chromatogram lacks, the configured channel is used instead.
                var normChannel = CombineBase.FindChannel(standardChromatogram.Channels, normId)
                                  // 1. в ст.хроме ищем канал нормализации из настроек 
                                  ?? (null == fractionsProcess
                                          ? // 2. если нет делений
                                          // 2.1. в ст.хроме ищем первый интегрируемый канал
                                          standardChromatogram.Channels.FirstOrDefault(ch => ch.IsIntegrable)
                                          : // 2.2. если деления есть, ищем канал нормализации из настроек
                                          CombineBase.FindChannel(standardChromatogram.Channels, config.NormDetectorId));

                // 2.3 если нет такого канала - то ошибка
                if (null == normChannel)
                {
                    // The warning is prefixed with the chromatogram number, e.g. "#3 …", and the
                    // chromatogram is skipped while the loop continues.
                    var warn = $"#{number} {Properties.Resources.DistillationErrorNormalizationChannelNotFoundWithoutName}";
                    distillationWarnings.Add(warn);
                }
                else
                {
                    var distChannel = new DistillationChannel(normChannel, number, true, true, false);
                    var package = new DistillationPackage($"#{number}", distChannel, null);
                    // Standards are calculated with the custom-temperature-fraction flag false and
                    // 100.0 in the place where analysis chromatograms get config.NormPercent. A
                    // null result is dropped without a warning of its own.
                    var result = baseDistillationCalc.CalculateDistillation(package, false, 100.0, false, out var warns);
                    distillationWarnings.AddRange(warns);
                    if (null != result)
                        packageResults.Add(result);
                }
            }

            // проходим по всем анализируемым хроматограммам; при первой же проблеме остальные не рассчитываются
            var distillationWarningsSubset = new List<string>();
            var distillationResultSubset = new List<DistillationPackageResult>();
            // All analysis chromatograms share one warning list. Once any warning appears, the
            // checks below fail for every later chromatogram, which still runs MakePackage (so its
            // warnings are collected) but is not calculated. For example, a warning from the
            // second chromatogram leaves the third and fourth uncalculated.
            foreach (var analysisChromatogram in collection)
            {
                var distillationPackageBase = DistillationCommonFunctions.MakePackage(analysisChromatogram, config.NormDetectorId, out var warns);
                distillationWarningsSubset.AddRange(warns);

                if (null != distillationPackageBase && 0 == distillationWarningsSubset.Count)
                {
                    // The custom-fraction flag is true when the configuration defines any custom
                    // temperature fractions, and normalization uses the configured percent.
                    var result = baseDistillationCalc
                                     .CalculateDistillation(distillationPackageBase, config.CustomTemperatureFractions.Count() > 0, config.NormPercent, false, out var warns2);
                    distillationWarningsSubset.AddRange(warns2);

                    // A result is kept only if neither its package nor its own calculation, nor
                    // any earlier chromatogram, produced a warning.
                    if (null != result && 0 == distillationWarningsSubset.Count)
                    {
                        distillationResultSubset.Add(result);
                    }
                }
            }

            // The builder reads the report-section selection from config, and each optional
            // subsection below is gated on it.
            var reportBuilder = new DistillationBaseReportBuilder(config);
            if (reportBuilder.IsIncludeSubSection("CommonSettings")) // опция "CommonSettings" - Тех параметры расчетов
                report.AddSubSection(CombineHelper.GetCalculationSettingsForReport(settings, calcName, null));

            // список анализируемых и стандарт. хроматограмм
            report.AddSubSection(reportBuilder.GetAnalysisAndStandardChromatogramsInfo(collection, standardChromatograms, distillationWarningsSubset));

            // контроль стандартного образца
            if (reportBuilder.IsIncludeSubSection("DistillationReportSections_StandardControl")) // опция "DistillationReportSections_StandardControl" - контроль стандартного образца
            {
                // Built from the standard results even when that list is empty, so the
                // standard-control subsections can appear without any successful standard
                // calculation.
                var distCommonResult = new DistillationCommonResult(packageResults);
                var refPackage = CombineHelper.GetReference(settings.Calculations, id, calcName);

                const bool pass = false;
                reportBuilder
                    .StandardControl(distCommonResult, refPackage, config, distillationWarnings, pass)
                    .ForEach(s => report.AddSubSection(s));
            }

            // Without analysis chromatograms only a note is recorded; the settings, chromatogram
            // list and standard-control subsections added above remain in the report.
            if (!hasAnalysisChromatograms)
            {
                CombineBase.AddNote(data, NoteType.Calculation, $"{calcName}HasNotAnalysisChromatograms", Properties.Resources.Gost32918NoChromatogramsToCalculation, null);
                return distillationResultSubset;
            }

            // Any warning stops result subsections from being built, even if earlier chromatograms
            // produced results. The warnings were already passed to the chromatogram-info
            // subsection, and no note is added here.
            if (distillationWarningsSubset.Count > 0)
            {
                return distillationResultSubset;
            }

            // This is reached when there were no warnings but nothing was calculated, for example
            // when MakePackage returned null without warnings or a calculation returned null.
            if (distillationResultSubset.Count < 1)
            {
                CombineBase.AddNote(data, NoteType.Calculation, $"{calcName}HasNotAnalysisData", Properties.Resources.DistillationErrorDataEmpty, null);
                return distillationResultSubset;
            }

            // From here on at least one analysis result exists. The reference is fetched again
            // with the same id and calcName as for standard control.
            var commonResult = new DistillationCommonResult(distillationResultSubset);
            var refPackage1 = CombineHelper.GetReference(settings.Calculations, id, calcName);
            var subSections = reportBuilder.MakeReportSubSections(commonResult, config, refPackage1);
            foreach (var s in subSections)
            {
                report.AddSubSection(s);
            }

            // ReportOffsRepeatability returns null only for an empty result list, which cannot
            // happen at this point.
            if (reportBuilder.IsIncludeSubSection("CommonRepeatability")) // опция "CommonRepeatability" - Повторяемость (анализируемая проба/образец)
                report.AddSubSection(ReportOffsRepeatability(commonResult, config));

            if (reportBuilder.IsIncludeSubSection("DistillationChartRepeatability")) // опция "DistillationChartRepeatability" - диаграмма повторяемости
                report.AddSubSection(reportBuilder.ReportOffsDiagram(commonResult, config));

            // Peak subsections are appended last, after repeatability and its chart.
            foreach (var s in reportBuilder.PeaksInfo(commonResult, config))
            {
                report.AddSubSection(s);
            }

            return distillationResultSubset;
        }

        /// <summary>
        /// Формирует и возвращает подраздел повторяемости.
        /// </summary>
        public static ReportSubSection ReportOffsRepeatability(DistillationCommonResult distCommonResult, Astm7500Config config)
        {
            // With no results there is no row to compute and the average would divide by zero, so
            // no subsection is returned.
            if (distCommonResult.DistillationBaseResults.Count < 1)
            {
                return null;
            }

            // Columns: the mass-percent label, one column per package id, then average, range,
            // allowable difference and acceptability. Each row below appends cells in that same
            // order.
            var subSection = new ReportSubSection
            {
                Id = "Rep",
                Name = Properties.Resources.CommonRepeatability,
                Style = TableStyle.NotBordered,
                SimpleHeaders = new List<string>(),
                Table = new ReportTable()
            };

            subSection.SimpleHeaders.Add(Properties.Resources.DistillationMassPercentSep);
            foreach (var packageId in distCommonResult.PackageIds)
            {
                subSection.SimpleHeaders.Add(packageId);
            }
            subSection.SimpleHeaders.Add(Properties.Resources.Distillation_Repeatability_Average_Shortcut);
            subSection.SimpleHeaders.Add(Properties.Resources.Distillation_Repeatability_Difference_Shortcut);
            subSection.SimpleHeaders.Add(Properties.Resources.Distillation_Repeatability_AllowableDifference_Shortcut);
            subSection.SimpleHeaders.Add(Properties.Resources.CommonAcceptability);

            // Temperatures, averages, ranges and limits are all formatted with the configured
            // RoundFormat.
            var format = config.RoundFormat;

            // массовые доли отгона, %
            var valuesMassPercent = new[]
                             {
                                 0.5,
                                 5.0,
                                 10.0,
                                 20.0,
                                 30.0,
                                 40.0,
                                 50.0,
                                 60.0,
                                 70.0,
                                 80.0,
                                 90.0,
                                 95.0,
                                 99.5,
                             };
            // One table row is written for each mass percent in the fixed list, in list order.
            foreach (var pp in valuesMassPercent)
            {
                // Row label is the percent rounded to whole numbers; the first and last points
                // (0.5 and 99.5) are relabelled IBP and FBP with one decimal, and spaces become
                // &nbsp; so the label does not wrap.
                var p0 = ReportExt.Round(pp, "F0");

                // The tolerance only matches the identical array value, so just the first and last
                // rows are relabelled. For example, 0.5 becomes "(IBP) 0.5", 99.5 becomes "(FBP)
                // 99.5" and 20.0 stays "20". The decimal separator follows the current culture.
                if (pp.IsEqual(valuesMassPercent[0], 1e-15))
                    p0 = $"(IBP) {pp:F1}";

                if (pp.IsEqual(valuesMassPercent[valuesMassPercent.Length - 1], 1e-15))
                    p0 = $"(FBP) {pp:F1}";

                var cells = new Cells(new Cell(p0, CellStyle.Header, "R") { ValueString = p0.Replace(" ", "&nbsp;") });

                var sum = 0.0;
                var count = 0;
                // Starting at the infinities lets the first temperature set both the minimum and
                // the maximum.
                var minD = double.PositiveInfinity;
                var maxD = double.NegativeInfinity;

                // температура каждого результата на данном масс. проценте
                foreach (var lin in distCommonResult.DistillationBaseResults.Select(res => res.LinearChangeTemperature2Percent))
                {
                    // Cells follow the order of DistillationBaseResults, one temperature per
                    // result.
                    var t = lin.Time2Value(pp);
                    sum += t;
                    count += 1;
                    if (t < minD)
                        minD = t;
                    if (t > maxD)
                        maxD = t;
                    cells.AddCell(t, format);
                }

                // count is at least 1 because the method returns early on an empty result list.
                var avg = sum / count; // среднее арифметическое
                // The range is the spread across results; for example, 100.2, 101.0 and 100.5 give
                // D = 0.8 and an average of about 100.57.
                var D = Math.Abs(maxD - minD); // размах
                // Every listed percent matches one of the branches below, so r stays NaN only when
                // avg is negative or NaN.
                var r = double.NaN; // допускаемое расхождение между параллельными определениями

                if (avg >= 0.0)
                {
                    if (pp.IsEqual(0.5, 1e-15))
                    {
                        r = 3.0;
                    }


                    if (pp.IsEqual(5.0, 1e-15))
                    {
                        // For example, an average of 100 gives r = 0.09 × 10 = 0.9, so a range of
                        // 0.8 passes.
                        r = 0.09 * Math.Sqrt(avg);
                    }

                    if (pp.IsEqual(10.0, 1e-15))
                    {
                        r = 0.08 * Math.Sqrt(avg);
                    }
                    if (pp.IsEqual(20.0, 1e-15))
                    {
                        r = 0.07 * Math.Sqrt(avg);
                    }

                    // 95.0 falls in this range, so only 99.5 reaches the r = 5.0 branch below.
                    if ((pp >= 30.0) && (pp <= 95.0))
                    {
                        r = 1.0;
                    }
                    if (pp > 95.0)
                    {
                        r = 5.0;
                    }
                }

                // Any comparison with NaN is false, so pass is false when r is NaN, but that
                // verdict is replaced by "-" below.
                var pass = D <= r;
                var acceptability = pass ? CombineHelper.GetAcceptability(true) : CombineHelper.GetAcceptability(false);

                cells.AddCell(avg, format);
                cells.AddCell(D, format);
                // When no limit applies, both the limit and acceptability cells show "-".
                cells.AddCell(double.IsNaN(r) ? new Cell("-", CellStyle.Header, "R") : new Cell(r, format));
                cells.AddCell(double.IsNaN(r) ? new Cell("-", CellStyle.Header, "R") : new Cell(acceptability, "R"));
                subSection.Table.Add(cells);
            }

            return subSection;
        }
    }
}
