/*
 * Turns a calculation result into a list of report subsections (tables and message blocks)
 * covering degassing gas, degassed condensate and unstable gas condensate. MakeReportSubSections
 * hands off to GetReportSubsections. That method reads newline-separated section keys from the
 * builder's own configuration, calls the private and static builders for each wanted section whose
 * component list is non-empty, and files the results by key before ordering them. The instance
 * builders share only the configured or round-trip number format and the derived "±" pattern set
 * in the constructor, so they rely on construction having completed. The static builders take
 * their format from the config argument instead and can be called without an instance.
 */
namespace Welnovel.Analytic31.Combine.Calculations
{
    using Chromatogram.Model;
    using Welnovel.Analytic31.CommonClasses;
    using Welnovel.Analytic31.Combine.Base;
    using Welnovel.Analytic31.Combine.Properties;
    using Welnovel.ReportHelper;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Строитель отчёта по СТО Газпром 56115-2015.
    /// </summary>
    public class StoRaldeza56_ReportBuilder
    {
        /// <summary>
        /// Округление для молярной массы.
        /// </summary>
        private readonly string RoundMolarMass;

        /// <summary>
        /// Округление для константного и пересчётного коэффициентов.
        /// </summary>
        private readonly string RoundValueFormat;

        /// <summary>
        /// Composite format for "value ± delta" text, built in the constructor from
        /// RoundValueFormat; string.Format fills argument 0 with the value and argument 1 with the
        /// absolute error.
        /// </summary>
        private readonly string DeltaFormat;

        /// <summary>
        /// Инициализирует новый экземпляр класса
        /// <see cref="StoRaldeza56_ReportBuilder" />.
        /// </summary>
        public StoRaldeza56_ReportBuilder(StoRaldeza56_Config config)
        {
            // Stored before the formats are derived; GetReportSubsections later reads the section
            // list from this copy, and GetHydrocarbonCompositionSubSection reads the
            // absolute-error flag for its total-sulfur row from it, not from the config argument
            // passed to them.
            this.ReportConfig = config;

            // When ReportExt.IsNotRound is set, the round-trip format "R" replaces the configured
            // format so values print with all significant digits; otherwise config.RoundFormat is
            // used as given.
            this.RoundMolarMass = ReportExt.IsNotRound ? "R" : config.RoundFormat;
            this.RoundValueFormat = ReportExt.IsNotRound ? "R" : config.RoundFormat;
            // Example: with a RoundValueFormat of "F3" this yields "{0:F3} ± {1:F3}", so a value
            // of 1.23456 with a delta of 0.01 prints as "1.235 ± 0.010".
            this.DeltaFormat = "{0:" + this.RoundValueFormat + "} ± {1:" + this.RoundValueFormat + "}";
        }


        /// <summary>
        /// Configuration captured at construction; it supplies CommonReportSections for section
        /// selection and the ShowAbsoluteErrors flag used for the degassing-gas total-sulfur row.
        /// </summary>
        private StoRaldeza56_Config ReportConfig { get; }


        /// <summary>
        /// Построение отчётных блоков.
        /// </summary>
        /// <param name="data">Данные по ГХ и ИВК.</param>
        /// <param name="distillationResult">Данные результатов расчёта.</param>
        /// <param name="config">Конфигурация отчёта.</param>
        /// <returns>
        /// Есть отчётные блоки.
        /// </returns>
        public IEnumerable<ReportSubSection> MakeReportSubSections(CombineData data, StoRaldeza56_Result distillationResult, StoRaldeza56_Config config)
        {
            // Section selection uses the constructor's configuration, while the config argument
            // given here drives sorting, rounding, calibration display and error display inside
            // the individual builders.
            return this.GetReportSubsections(data, distillationResult, config);
        }

        /// <summary>
        /// Получение отчётных блоков.
        /// </summary>
        /// <param name="data">Данные по ГХ и ИВК.</param>
        /// <param name="result">Данные результатов расчёта.</param>
        /// <param name="config">Конфигурация отчёта.</param>
        /// <returns>Отчётные блоки.</returns>
        private List<ReportSubSection> GetReportSubsections(CombineData data, StoRaldeza56_Result result, StoRaldeza56_Config config)
        {
            // CommonReportSections holds one section key per line.
            var rsectionsText = this.ReportConfig.CommonReportSections;
            // Entries are compared by exact string equality afterwards, so a line carrying a
            // trailing carriage return or space does not match its key.
            var rsections = rsectionsText.Split('\n');
            // The key CommonReportShowAll switches on every section whose data exists and also
            // switches the final ordering from configured order to dictionary order.
            var showAll = rsections.Contains("CommonReportShowAll");

            // Maps each section key to the subsections built for it; Dictionary.Add throws on a
            // repeated key, and each key below is added at most once per call.
            var subsectionsDictionary = new Dictionary<string, List<ReportSubSection>>();
            var subsections = new List<ReportSubSection>();

            #region Секции "Хроматограммы и общие результаты для всех расчётов", "Хроматограммы" - обязательные
            // The common chromatogram block depends only on the selection, not on which component
            // lists are filled; its warnings come from result.WarningMessages.
            if (showAll || rsections.Contains("CommonChromatograms"))
            {
                subsectionsDictionary.Add("CommonChromatograms", new List<ReportSubSection>
                       {
                           DistillationBaseReportBuilder.GetCommonChromatogramInfo(data, result.WarningMessages),
                       });
            }
            #endregion
            // Component lists are read once here; below, a null list and an empty list are treated
            // alike by the presence flags.
            var dgHComponents = result.DgHComponents;
            var dgSComponents = result.DgSComponents;
            // Each presence flag is true only when its list is non-null and has at least one
            // element.
            var dgScount = dgSComponents != null && dgSComponents.Count() > 0;
            var dghcount = dgHComponents != null && dgHComponents.Count() > 0;
            // True when either the hydrocarbon or the sulfur list of the degassing gas has
            // entries, so a run with only sulfur components still reaches the degassing-gas
            // sections.
            bool dgcount = (dgHComponents != null && dghcount) || (dgSComponents != null && dgScount);
            // Degassed-condensate data comes from a single list, so one flag covers both of its
            // sections.
            var dcComponents = result.DcSComponents;
            bool dccount = dcComponents != null && dcComponents.Count() > 0;
            #region Секция "Расчет коэффициента пересчета"
            // The gas-factor table is built only if the degassing-gas or degassed-condensate data
            // exists, even though it reads nothing but result.GasFactorCharacteristics.
            if ((showAll || rsections.Contains("DistillationReportSections_GasFactorCalculation")) && (dgcount || dccount))
            {
                ReportSubSection section = this.GasFactorCalculation(result);
                subsectionsDictionary.Add("DistillationReportSections_GasFactorCalculation", new List<ReportSubSection> { section });
            }
            #endregion
            #region Секция "Компонентный состав ДГ"
            // All three degassing-gas sections sit under this flag; each then applies its own
            // selection check.
            if (dgcount)
            {
                #region Секция "Воспроизводимость ДГ"
                if (showAll || rsections.Contains("DistillationReportSections_DegassingGasRepeatability"))
                {
                    // This builder returns a list (a titled message block plus a table, or
                    // nothing), so it is stored directly; an empty list contributes no sections at
                    // grouping time.
                    var reportSection = GetRepeatabilityDgSubSection(dgHComponents, dgSComponents, config, result.GasFactorCharacteristics);
                    subsectionsDictionary.Add("DistillationReportSections_DegassingGasRepeatability", reportSection);
                }
                #endregion
                #region Секция "Групповой состав ДГ"
                // The hydrocarbon group table also requires hydrocarbon components, because it
                // reads only dgHComponents.
                if ((showAll || rsections.Contains("DistillationReportSections_DGHydrocarbonComposition")) && dghcount)
                {
                    // Density comes from the gas-factor characteristics, while molar mass and the
                    // molar sulfur sum come straight from the result.
                    var section = this.GetHydrocarbonCompositionSubSection(dgHComponents, result.GasFactorCharacteristics.DgDensity, result.DgMolarMass, result.DgMolSulfur, config);
                    // Builders return null when they produce no rows; a null section is never
                    // added, so its key is simply absent from the dictionary.
                    if (section != null)
                    {
                        subsectionsDictionary.Add("DistillationReportSections_DGHydrocarbonComposition", new List<ReportSubSection> { section });
                    }
                }

                #endregion
                #region Секция "Групповой сернистый состав ДГ"
                // Unlike the hydrocarbon table, this section is not gated on dghcount: the builder
                // filters both lists to sulfur-bearing components and returns null when none
                // remain.
                if (showAll || rsections.Contains("DistillationReportSections_DGSulfurComposition"))
                {
                        var section = this.GetDgSulfurCompositionSubSection(dgHComponents, dgSComponents, result.GasFactorCharacteristics.DgDensity, result.DgMolarMass, config);
                        if (section != null)
                        {
                            subsectionsDictionary.Add("DistillationReportSections_DGSulfurComposition", new List<ReportSubSection> { section });
                        }
                }
                #endregion
            }
            #endregion
            #region Секция "Компонентный состав ДК"
            if (dccount)
            {
                #region Секция "Воспроизводимость ДК"
                if (showAll || rsections.Contains("DistillationReportSections_DegassedCondensateRepeatability"))
                {
                    // Null comes back when no condensate component has enough calibration data to
                    // form a row.
                    var section = GetRepeatabilityDcSubSection(dcComponents, config);
                    if (section != null)
                    {
                        subsectionsDictionary.Add("DistillationReportSections_DegassedCondensateRepeatability", new List<ReportSubSection> { section });
                    }
                }
                #endregion
                #region Секция "Групповой сернистый состав ДК"
                if (showAll || rsections.Contains("DistillationReportSections_DCSulfurComposition"))
                {
                    // Condensate density comes from result.DcDensity; the builder prints "-" for
                    // NaN or zero.
                    var section = this.GetDcSulfurCompositionSubSection(dcComponents, result.DcDensity, config);
                    if (section != null)
                    {
                        var section2 = new List<ReportSubSection> { section };
                        subsectionsDictionary.Add("DistillationReportSections_DCSulfurComposition", section2);
                    }
                }
                #endregion
            }
            #endregion
            #region Секция "Компонентный состав НГК"
            // Unstable-gas-condensate components are a separate type; both of their sections need
            // a non-empty list.
            var ugcComponents = result.UgcComponents;
            bool count = ugcComponents != null && ugcComponents.Count() > 0;
            if (ugcComponents != null && count)
            {
                #region Секция "Групповой сернистый состав НГК"
                // The group table lists each component's mass concentration with totals for the
                // whole mixture.
                if (showAll || rsections.Contains("DistillationReportSections_UGCSulfurComposition"))
                {
                    var section = this.GetUgcSulfurCompositionSubSection(ugcComponents, config);
                    if (section != null)
                    {
                        var section2 = new List<ReportSubSection> { section  };
                        subsectionsDictionary.Add("DistillationReportSections_UGCSulfurComposition", section2);
                    }
                }
                #endregion
                #region Секция "Детализированный сернистый состав НГК"
                if (showAll || rsections.Contains("DistillationReportSections_UGCDetailedSulfurComposition"))
                {
                    // The detailed table puts sulfur mass, component mass and both mass fractions
                    // for the three phases side by side for each component.
                    var section = GetDetailedUgcSulfurCompositionSubSection(ugcComponents, config);
                    if (section != null)
                    {
                        var section2 = new List<ReportSubSection> { section };
                        subsectionsDictionary.Add("DistillationReportSections_UGCDetailedSulfurComposition", section2);
                    }
                }

                #endregion
            }
            #endregion
            #region Группировка секций
            // Grouping decides the final order of sections in the report.
            if (!showAll)
            {
                // With an explicit selection, the join walks rsections in order and pulls the
                // matching dictionary entry, so sections follow the order of keys in the
                // configuration text. Keys with no built section drop out, and a key listed twice
                // would emit its sections twice.
                subsections.AddRange(from sectionKey in rsections
                                     join kvp in subsectionsDictionary on sectionKey equals kvp.Key
                                     where kvp.Value != null
                                     select kvp.Value
                                         into section
                                         from subsection in section
                                         select subsection);
            }
            else
            {
                // With CommonReportShowAll, sections come out in the dictionary's enumeration
                // order rather than any configured order, each key's list flattened in place.
                subsections.AddRange(from section in subsectionsDictionary.Values
                                     from subsection in section
                                     select subsection);
            }


                #endregion

                // The list may be empty when nothing is selected or no data exists; callers
                // receive it typed as an IEnumerable.
                return subsections;
        }

        #region Статики для создания разделов

        #region Калибровка шкалы температур

        /// <summary>
        /// Получение подсекции с данными о калибровочных хроматограмах.
        /// </summary>
        /// <param name="data">Данные по ГХ и ИВК.</param>
        /// <param name="subSectionId">ID подсекции.</param>
        /// <param name="subSectionName">Имя подсекции.</param>
        /// <param name="calibrationChromatograms">Калибровочные хроматограммы.</param>
        /// <param name="controlChromatograms">Контрольные хроматограммы.</param>
        /// <returns>
        /// Подсекция с данными о калибровочных хроматограмах.
        /// </returns>
        public static ReportSubSection GetCalibrationInformationSubSection(CombineData data, string subSectionId, string subSectionName, List<Welnovel.Chromatogram.Model.Chromatogram> calibrationChromatograms, List<Welnovel.Chromatogram.Model.Chromatogram> controlChromatograms)
        {
            // A message-only subsection: IsNumerableMessages is false and no table is set, so the
            // content is label and value cells in Messages.
            var section = new ReportSubSection
            {
                Id = subSectionId,
                Name = subSectionName,
                IsNumerableMessages = false,
                Messages = new Cells(),
            };

            // Each block writes a bold label, then either the comma-separated chromatogram numbers
            // or an error cell when the list is empty; numbers 2, 4 and 7 become the text "2, 4,
            // 7".
            section.Messages.AddCell(Resources.CommonCalibrationChromatograms + ":", CellStyle.Bold);
            if (calibrationChromatograms.Count() > 0)
            {
                section.Messages.AddCell(
                    string.Join(", ", calibrationChromatograms.Select(ch => ch.Number)), CellStyle.Bold);
            }
            else
            {
                section.Messages.AddCellError(Resources.NotSelectedChromatograms);
            }

            // The control-sample block repeats the same label-then-numbers pattern for the control
            // chromatograms.
            section.Messages.AddCell(Resources.Gost32918ControlSample + ":", CellStyle.Bold);
            if (controlChromatograms.Count() > 0)
            {
                section.Messages.AddCell(
                    string.Join(", ", controlChromatograms.Select(ch => ch.Number)), CellStyle.Bold);
            }
            else
            {
                section.Messages.AddCellError(Resources.NotSelectedChromatograms);
            }

            return section;
        }
        #endregion

        #region Воспроизводимость
        /// <summary>
        /// Секции для воспроизводимости расчета компонентного состава ДГ.
        /// </summary>
        /// <param name="dgHComponents">Компоненты УВ фракции ДГ.</param>
        /// <param name="dgSComponents">Компоненты сернистых соединений ДГ.</param>
        /// <param name="config">Конфигурация расчета.</param>
        /// <param name="characteristics">Характеристики газа.</param>
        /// <returns>
        /// Секции для воспроизводимости расчета компонентного состава ДГ.
        /// </returns>
        public static List<ReportSubSection> GetRepeatabilityDgSubSection(IEnumerable<StoRaldeza56_Component> dgHComponents, IEnumerable<StoRaldeza56_Component> dgSComponents, StoRaldeza56_Config config, StoRaldeza56_GasFactorCharacteristics characteristics)
        {
            // секции отчета.
            var result = new List<ReportSubSection>();


            // Компоненты всегда группируются по номеру хроматограммы и канала.
            var dgComponents = new List<StoRaldeza56_Component>();
            // Hydrocarbon and sulfur components are pooled into one table, and both lists must be
            // non-null to be added.
            dgComponents.AddRange(dgHComponents);
            dgComponents.AddRange(dgSComponents);
            // With both lists empty an empty list is returned, which the caller stores and which
            // later yields no sections.
            if (dgComponents.Count() < 1)
            {
                return result;
            }

            // Distinct chromatogram numbers in first-seen order; each becomes one concentration
            // column, and every row fills these columns in this same order so values line up under
            // the "#n" headers.
            var ncList = dgComponents.Select(c => c.ChromatogramNumber).Distinct();
            var nCount = ncList.Count();

            var lumpDegasTable = new ReportTable();
            // Static method, so the format comes from config and ReportExt.IsNotRound rather than
            // from the instance fields.
            var roundFormat = ReportExt.IsNotRound ? "R" : config.RoundFormat;
            // Running balance: the averaged concentrations of hydrocarbon-channel components,
            // later increased by the helium share, checked against 95–105 below.
            var hAverage = 0.0;
            // Components are ordered by CTFData with the comparer chosen by
            // ComponentFractionSortingMode.
            var compFractionSortingComparer = new SortCTFComparer(config.ComponentFractionSortingMode);
            var sortedDgHComponents = dgComponents.OrderBy(c => c.CTFData, compFractionSortingComparer);
            // GroupBy yields groups in the order their first element appears, so the table keeps
            // the CTF sort order with one row per component name.
            foreach (var componentName in sortedDgHComponents.GroupBy(c => c.Name))
            {
                // Re-selects every entry with this name from the sorted sequence; the first of
                // them supplies the average, acceptability and limit for the whole row.
                var currentComponents = sortedDgHComponents.Where(c => c.Name == componentName.Key);
                if (currentComponents.Count() < 1)
                {
                    continue;
                }

                var current = currentComponents.FirstOrDefault();
                // A component without enough calibration data is left out of the table and out of
                // the balance entirely.
                if (current == null || current.IsNotEnoughCalibrationData)
                {
                    continue;
                }

                // A component counts as sulfur-only when its CTF data has sulfur and it was not
                // measured on the hydrocarbon composition channel; such rows show mass
                // concentrations (ConcMass, ConcMass2) while all others show Conc and Conc2.
                bool hasSulfur = current.CTFData.HasSulfur;
                bool isUw = current.IsFromHydrocarbonCompositionChannel;
                bool isS = hasSulfur && !isUw;

                // Only hydrocarbon-channel components add to the balance; sulfur-only rows never
                // do.
                if (isUw)
                {
                    hAverage += current.Conc2;
                }

                var cells = new Cells();

                cells.AddCell(componentName.Key);
                foreach (var chromatogramNumber in ncList)
                {
                    var theComponent = currentComponents.FirstOrDefault(c => c.ChromatogramNumber == chromatogramNumber);
                    // A chromatogram in which this component was not found yields 0 in its column,
                    // so every row has exactly one cell per entry in ncList.
                    var conc = theComponent == null ? 0 : isS ? theComponent.ConcMass : theComponent.Conc;

                    cells.AddCell(conc, roundFormat);
                }

                // For sulfur-only rows the average is the Value part of the mass concentration,
                // without its delta; other rows use Conc2 directly.
                var conc2 = isS ? current.ConcMass2.Value : current.Conc2;

                cells.AddCell(conc2, roundFormat);

                Cell acceptabityCell;
                Cell repLimitCell;
                string acceptabilityInfo;
                // Acceptability is compared with the repeatability limit only when that limit is
                // valid.
                if (current.IsValidRepeatabilityLimit)
                {
                    // A value strictly above the limit gets the exceeded-accuracy style and the
                    // "unacceptable" text, while an equal value passes; acceptability 0.12 against
                    // a limit of 0.10 is flagged, 0.10 against 0.10 is not.
                    if (current.Acceptability > current.RepeatabilityLimit)
                    {
                        acceptabityCell = new Cell(current.Acceptability, CellStyle.ErrorExceededAccuracy, roundFormat);
                        acceptabilityInfo = Resources.Distillation_Repeatability_Unacceptable;
                    }
                    else
                    {
                        acceptabityCell = new Cell(current.Acceptability, CellStyle.Default, roundFormat);
                        acceptabilityInfo = Resources.Distillation_Repeatability_Acceptable;
                    }

                    repLimitCell = new Cell(current.RepeatabilityLimit, roundFormat);
                }
                else
                {
                    // Without a valid limit both numeric cells show a gray dash formatted with
                    // "R", and the rating text reads "unnormed".
                    acceptabityCell = new Cell("- ", CellStyle.Gray, "R");
                    repLimitCell = new Cell("- ", CellStyle.Gray, "R");
                    acceptabilityInfo = Resources.Distillation_Repeatability_Unnormed;
                }

                // Cells are appended in the same order as the trailing header columns:
                // acceptability, limit, rating.
                cells.AddCell(acceptabityCell);
                cells.AddCell(repLimitCell);
                cells.AddCell(acceptabilityInfo);

                lumpDegasTable.Add(cells);
            }

            // When every component was skipped, an empty list is returned so no title appears
            // without a table.
            if (!lumpDegasTable.Any())
            {
                return new List<ReportSubSection>();
            }

            // Header columns: component/group, one "#n" column per chromatogram in ncList order,
            // then average, acceptability, limit and rating, matching each row's cell order;
            // chromatograms 3 and 5 give "#3" and "#5".
            var headers = new List<string>();
            headers.Add(Resources.CommonComponent + "\\" + Resources.CommonGroup);
            headers.AddRange(ncList.Select(num => $"#{ num}"));
            headers.Add(Resources.CommonAverage);
            headers.Add(Resources.Distillation_Repeatability_Acceptability);
            headers.Add(Resources.Distillation_Repeatability_RepeatabilityLimit);
            headers.Add(Resources.Distillation_Repeatability_AccepatbleRating);

            // The second header row repeats one string in every column: all distinct channel names
            // joined by " / ", so channels A and B give "A / B" over each column.
            var channels = dgComponents.Select(c => c.ChannelName).Distinct();
            var additionalHeaders = Enumerable.Repeat(string.Join(" / ", channels), headers.Count).ToList();

            // Helium stays NaN unless UgcVolume is positive; a NaN value is not added to the
            // balance and prints as "-" below.
            double heliumConc = double.NaN;
            if (characteristics.UgcVolume > 0)
            {
                // Helium share in percent is 100·UgcVolume/(UgcVolume+TedlarPackageVolume);
                // volumes 10 and 90 give 10, and with a hydrocarbon sum of 88 the balance becomes
                // 98.
                heliumConc = 100 * characteristics.UgcVolume / (characteristics.UgcVolume + characteristics.TedlarPackageVolume);
                hAverage += heliumConc;
            }

            // The balance message receives the sum formatted with the report format, the molar
            // label and the literal 5.
            var hydroCarbonSumCheckString = string.Format(Welnovel.Analytic31.Combine.Properties.Resources.Distillation_Repeatability_HydrocarbonAverageMassSumCheckMessage, hAverage.ToString(roundFormat), Resources.Distillation_Repeatability_Molar, 5);
            // The message is styled as an error when the balance lies outside 95–105; the bounds
            // themselves pass, so 94.9 and 105.1 are flagged while 95 and 105 are not.
            var hydroCarbonSumCheckCellStyle = hAverage < 95 || hAverage > 105 ? CellStyle.ErrorExceededAccuracy : CellStyle.Default;
            var section1 = new ReportSubSection
            {
                Id = "RepDg",
                Name = Resources.DistillationReportSections_DegassingGasRepeatability,
                Messages = new Cells(),
            };

            // The balance message is added only when there are hydrocarbon components; a
            // sulfur-only run still gets the titled block, without the message.
            var degassingGasComponentCount = dgHComponents.Count();

            if (degassingGasComponentCount > 0)
            {
                section1.Messages.AddCell(hydroCarbonSumCheckString, hydroCarbonSumCheckCellStyle);
            }

            // Two subsections share the Id "RepDg": the first carries the title and the balance
            // message, the second the untitled table with the helium line as its message, and the
            // caller keeps them in this order.
            result.Add(section1);

            result.Add(new ReportSubSection
            {
                Id = "RepDg",
                Style = TableStyle.BoldBoth,
                SimpleHeaders = headers,
                AdditionalHeaders = additionalHeaders,
                Table = lumpDegasTable,
                Messages = new Cells { new Cell(string.Format(Resources.DistillationHelium, double.IsNaN(heliumConc) ? "-" : heliumConc.ToString(roundFormat)))},
            });
            return result;
        }

        /// <summary>
        /// Секция для воспроизводимости расчета компонентного состава ДГ в УВ и сернистых компонентах.
        /// </summary>
        /// <param name="dgHComponents">Компоненты УВ фракции ДГ.</param>
        /// <param name="density">Плотность ДГ.</param>
        /// <param name="config">Конфигурация расчета.</param>
        /// <param name="molarMassDg">Молярная масса ДГ.</param>
        /// <param name="molSumSulfurFraction">Мольная сумма сернистых компонентов ДГ.</param>
        /// <returns>
        /// Секция для воспроизводимости расчета компонентного состава ДГ в УВ и сернистых компонентах.
        /// </returns>
        private ReportSubSection GetHydrocarbonCompositionSubSection(IEnumerable<StoRaldeza56_Component> dgHComponents, double density, double molarMassDg, Welnovel.Chromatogram.Model.DeltaValue molSumSulfurFraction, StoRaldeza56_Config config)
        {
            // Null tells the caller to skip this key.
            if (dgHComponents.Count() < 1)
            {
                return null;
            }

            var groupHydroCarbonTable = new ReportTable();
            // Running totals built with DeltaValue addition; only their Value parts reach the
            // total row.
            var sumMolarFraction = new DeltaValue();
            var sumMassFraction = new DeltaValue();

            // Сортировка компонентов.
            var compFractionSortingComparer = new SortCTFComparer(config.ComponentFractionSortingMode);
            // Components are ordered by CTFData with the configured comparer, and GroupBy below
            // keeps that order.
            var sortedDgHComponents = dgHComponents.OrderBy(c => c.CTFData, compFractionSortingComparer);

            foreach (var componentName in sortedDgHComponents.GroupBy(c => c.Name))
            {
                // Takes the first entry with this name in sort order; later entries with the same
                // name contribute neither to the row nor to the sums.
                var current = sortedDgHComponents.FirstOrDefault(c => c.Name == componentName.Key);
                // Components with insufficient calibration data are left out of both the rows and
                // the totals.
                if (current == null || current.IsNotEnoughCalibrationData)
                {
                    continue;
                }

                // A name accepted by TryParseCnName gets the group label prepended; empty, null or
                // unparsable names are shown as they are, with null becoming an empty string, and
                // the parsed numbers are discarded.
                var name =
                    string.IsNullOrEmpty(componentName.Key) || !DistillationCommonFunctions.TryParseCnName(componentName.Key, out int st, out bool il)
                        ? (componentName.Key ?? "")
                        : Resources.CommonGroup + " " + componentName.Key;

                // Both totals accumulate only the components that produced a row.
                sumMolarFraction += current.ConcMolar2;
                sumMassFraction += current.ConcMass2;

                Cell molarCell;
                Cell massCell;
                // With absolute errors on, each cell reads "value ± delta" through DeltaFormat; in
                // both modes a non-empty range-info string replaces the computed text.
                if (config.ShowAbsoluteErrors)
                {
                    // Информация о возможности наличия шарообразного хроматографического пика для интервальных оценок.
                    var info1 = string.IsNullOrEmpty(current.RangeInfoConcMolar2) ? string.Format(this.DeltaFormat, current.ConcMolar2.Value, current.ConcMolar2.Delta) : current.RangeInfoConcMolar2;
                    // The display text keeps ordinary spaces, while ValueString swaps them for the
                    // HTML non-breaking-space entity so value and error are not split across lines
                    // there.
                    molarCell = new Cell(info1, CellStyle.SmallRight) { ValueString = info1.Replace(" ", "&nbsp;") };
                    var info2 = string.IsNullOrEmpty(current.RangeInfoConcMass2) ? string.Format(this.DeltaFormat, current.ConcMass2.Value, current.ConcMass2.Delta) : current.RangeInfoConcMass2;
                    massCell = new Cell(info2, CellStyle.SmallRight) { ValueString = info2.Replace(" ", "&nbsp;") };
                }
                else
                {
                    molarCell = new Cell(string.IsNullOrEmpty(current.RangeInfoConcMolar2) ? current.ConcMolar2.Value.ToString(this.RoundValueFormat) : current.RangeInfoConcMolar2, CellStyle.SmallRight);
                    massCell = new Cell(string.IsNullOrEmpty(current.RangeInfoConcMass2) ? current.ConcMass2.Value.ToString(this.RoundValueFormat) : current.RangeInfoConcMass2, CellStyle.SmallRight);
                }

                // Row layout: name, molar mass (a NaN prints as 0 in the value format), molar
                // concentration, mass concentration.
                groupHydroCarbonTable.Add(new Cells(new[]
                {
                    new Cell(name) { ValueString = name.Replace(" ", "&nbsp;") },
                    new Cell((double.IsNaN(current.MolarMass2) ? 0 : current.MolarMass2).ToString(this.RoundValueFormat), CellStyle.SmallRight),
                    molarCell,
                    massCell,
                }));
            }

            // If every component was skipped no footer rows are built and null is returned.
            if (!groupHydroCarbonTable.Any())
            {
                return null;
            }

            // Footer rows follow in fixed order: totals, molar mass, mole fraction of total
            // sulfur, density; the totals sit under the composition columns, the other values in
            // the second column.
            groupHydroCarbonTable.Add(new Cells(new object[]
            {
                    new Cell(Resources.CommonTotal, CellStyle.BoldRight),
                    string.Empty,
                    new Cell(sumMolarFraction.Value, CellStyle.SmallRight, this.RoundValueFormat),
                    new Cell(sumMassFraction.Value, CellStyle.SmallRight, this.RoundValueFormat),
            }));

            groupHydroCarbonTable.Add(new Cells(new object[]
            {
                 Resources.Distillation_Composition_MolarMass_gmol,
                 new Cell(molarMassDg, CellStyle.SmallRight, this.RoundValueFormat),
                 string.Empty,
                 string.Empty,
            }));

            // This row decides on "±" display by the builder's own ReportConfig, whereas the
            // component rows above use the config argument; when the same object is passed both
            // agree.
            Cell sumMolarSulfurFraction;
            if(ReportConfig.ShowAbsoluteErrors)
            {
                // The molar sulfur sum arrives ready-made with its delta, so it is formatted
                // directly rather than summed here.
                var info = string.Format(this.DeltaFormat, molSumSulfurFraction.Value, molSumSulfurFraction.Delta);
                sumMolarSulfurFraction = new Cell(info, CellStyle.SmallRight) { ValueString = info.Replace(" ", "&nbsp;") };
            }
            else
            {
                sumMolarSulfurFraction = new Cell(molSumSulfurFraction.Value, CellStyle.SmallRight, this.RoundValueFormat);
            }

            groupHydroCarbonTable.Add(new Cells(new object[]
            {
                 Resources.Distillation_Composition_MoleFractionOfTotalSulfur,
                 sumMolarSulfurFraction,
                 string.Empty,
                 string.Empty,
            }));

            // A NaN or zero density shows a plain "-" formatted with "R" instead of a number.
            var densityc = double.IsNaN(density) || density == 0 ? new Cell("-", CellStyle.SmallRight, "R") : new Cell(density, CellStyle.SmallRight, this.RoundValueFormat);

            groupHydroCarbonTable.Add(new Cells(new object[]
            {
                 Resources.Distillation_Composition_Density,
                 densityc,
                 string.Empty,
                 string.Empty,
            }));

            var groupComponent = Resources.CommonComponent + "\\" + Resources.CommonGroup;
            
            // SimpleHeaders and AdditionalHeaders form two header rows; the two composition
            // columns share the "content of groups" caption in the second row.
            return new ReportSubSection
            {
                Id = "GrCompHydr",
                Name = Resources.DistillationReportSections_DGHydrocarbonComposition,
                Style = TableStyle.BoldBoth,
                SimpleHeaders = new List<string>
                {
                    groupComponent,
                    Resources.Distillation_Composition_MolecularMass,
                    Resources.Distillation_Composition_Molar,
                    Resources.Distillation_Composition_Mass
                },
                AdditionalHeaders = new List<string>
                {
                    groupComponent,
                    Resources.Distillation_Composition_MolecularMass,
                    Resources.Distillation_Composition_ContentOfGroups,
                    Resources.Distillation_Composition_ContentOfGroups
                },
                Table = groupHydroCarbonTable,
                XlsxNumericParseWithCkeck = true,
            };
        }

        /// <summary>
        /// Секция для воспроизводимости расчета компонентного состава ДГ в сернистых соединениях.
        /// </summary>
        /// <param name="dgHComponents">Компоненты УВ фракции ДГ.</param>
        /// <param name="dgSComponents">Компоненты сернистых соединений ДГ.</param>
        /// <param name="density">Плотность ДГ.</param>
        /// <param name="config">Конфигурация расчета.</param>
        /// <param name="molarMassDg">Молярная масса ДГ.</param>
        /// <returns>
        /// Секция для воспроизводимости расчета компонентного состава ДГ в сернистых соединениях.
        /// </returns>
        private ReportSubSection GetDgSulfurCompositionSubSection(IEnumerable<StoRaldeza56_Component> dgHComponents, IEnumerable<StoRaldeza56_Component> dgSComponents, double density, double molarMassDg, StoRaldeza56_Config config)
        {
            // Only sulfur-bearing components of either list take part, and both lists must be
            // non-null.
            var dgComponents = new List<StoRaldeza56_Component>();
            dgComponents.AddRange(dgHComponents.Where(c => c.CTFData.HasSulfur));
            dgComponents.AddRange(dgSComponents.Where(c => c.CTFData.HasSulfur));
            // If no sulfur-bearing component remains, null is returned and the section is omitted.
            if (dgComponents.Count() < 1)
            {
                return null;
            }

            var groupSulfurCompositionTable = new ReportTable();
            // The mass total uses DeltaValue addition, while the sulfur fraction total is a plain
            // double.
            var sumMassFraction = new DeltaValue();
            var sumSulfurFraction = 0.0;

            // sort using RefMolarMass.
            var sorted = dgComponents.OrderBy(c => c.RefMolarMass);
            foreach (var componentName in sorted.GroupBy(c => c.Name))
            {
                // One row per name, taken from the first entry in molar-mass order.
                var component = sorted.FirstOrDefault(c => c.Name == componentName.Key);
                if (component == null)
                {
                    continue;
                }

                Cell massCell;
                // A component lacking calibration data still gets a row, with a "calibration
                // function not found" text in place of a value, and adds nothing to either sum.
                if (component.IsNotEnoughCalibrationData)
                {
                    massCell = new Cell(Resources.StoRaldeza56CalibrationFunctionNotFound, CellStyle.SmallRight);
                }
                else
                {
                    sumMassFraction += component.CorrectedConcMass2;
                    // Priority: a non-empty RangeInfoConcMass2 wins; otherwise the corrected mass
                    // concentration prints as "value ± delta" when ShowAbsoluteErrors is set, else
                    // as a rounded value. The range text is taken from the uncorrected property
                    // while the number is the corrected one.
                    var ms = string.IsNullOrEmpty(component.RangeInfoConcMass2) ? config.ShowAbsoluteErrors ? string.Format(this.DeltaFormat, component.CorrectedConcMass2.Value, component.CorrectedConcMass2.Delta) : component.CorrectedConcMass2.Value.ToString(this.RoundValueFormat) : component.RangeInfoConcMass2;
                    massCell = new Cell(ms, CellStyle.SmallRight) { ValueString = ms.Replace(" ", "&nbsp;") };
                    sumSulfurFraction += component.SulfurFraction;
                }

                // Row layout: reference name, reference molar mass (NaN printed as 0), mass
                // concentration cell.
                groupSulfurCompositionTable.Add(new Cells(new object[]
                {
                    component.RefName,
                    new Cell((double.IsNaN(component.RefMolarMass) ? 0 : component.RefMolarMass).ToString(this.RoundValueFormat), CellStyle.SmallRight),
                    massCell,
                }));
            }

            if (!groupSulfurCompositionTable.Any())
            {
                return null;
            }

            // Totals include only components that had calibration data, even though uncalibrated
            // ones appear as rows.
            groupSulfurCompositionTable.Add(new Cells(new object[]
            {
                new Cell(Resources.CommonTotal, CellStyle.BoldRight),
                string.Empty,
                new Cell(sumMassFraction.Value, CellStyle.SmallRight, this.RoundValueFormat),
            }));

            // The total-sulfur value sits in the second column under the molar-mass caption, with
            // the third cell left empty.
            groupSulfurCompositionTable.Add(new Cells(new object[]
            {
                Resources.Distillation_Composition_MassFractionOfTotalSulfur,
                new Cell(sumSulfurFraction, CellStyle.SmallRight, this.RoundValueFormat),
                string.Empty,
            }));

            // The molar mass is printed only when composition and density calculation is enabled
            // and hydrocarbon components exist; otherwise a dash appears.
            var dgmmCell = config.CalculateCompositionAndDensity && dgHComponents.Count() > 0
                ? new Cell(molarMassDg, CellStyle.SmallRight, this.RoundValueFormat)
                : new Cell("-", CellStyle.SmallRight, "R");

            groupSulfurCompositionTable.Add(new Cells(new object[]
            {
                 Resources.Distillation_Composition_DgMolarMass,
                 dgmmCell,
                 string.Empty,
            }));

            // A NaN or zero density shows a dash rather than a number.
            var densityc = double.IsNaN(density) || density == 0
                ? new Cell("-", CellStyle.SmallRight, "R")
                : new Cell(density, CellStyle.SmallRight, this.RoundValueFormat);

            groupSulfurCompositionTable.Add(new Cells(new object[]
            {
                 Resources.Distillation_Composition_Density,
                 densityc,
                 string.Empty,
            }));

            var groupComponent = Resources.CommonComponent + "\\" + Resources.CommonGroup;
            
            return new ReportSubSection
            {
                Id = "GrCompDg",
                Name = Resources.DistillationReportSections_DGSulfurComposition,
                Style = TableStyle.BoldBoth,
                SimpleHeaders = new List<string>
                {
                    groupComponent,
                    Resources.Distillation_Composition_MolecularMass,
                    Resources.Distillation_Composition_Mass,
                },
                AdditionalHeaders = new List<string>
                {
                    groupComponent,
                    Resources.Distillation_Composition_MolecularMass,
                    Resources.Distillation_Composition_ContentOfGroups,
                },
                Table = groupSulfurCompositionTable,
                XlsxNumericParseWithCkeck = true,
            };
        }

        /// <summary>
        /// Секции для воспроизводимости расчета компонентного состава ДК.
        /// </summary>
        /// <param name="components">Компоненты ДК.</param>
        /// <param name="config">Конфигурация расчета.</param>
        /// <returns>
        /// Секции для воспроизводимости расчета компонентного состава ДК.
        /// </returns>
        public static ReportSubSection GetRepeatabilityDcSubSection(IEnumerable<StoRaldeza56_Component> components, StoRaldeza56_Config config)
        {
            // There is no explicit empty check: an empty input leaves ncList and the table empty,
            // so the method returns null further down.
            var ncList = components.Select(c => c.ChromatogramNumber).Distinct();
            var nCount = ncList.Count();

            var lumpDegasTable = new ReportTable();
            var roundFormat = ReportExt.IsNotRound ? "R" : config.RoundFormat;
            // One running total per chromatogram column, indexed by position in ncList; hAverage
            // sums the average column.
            var hTotals = new double[nCount];
            var hAverage = 0.0;

            var compFractionSortingComparer = new SortCTFComparer(config.ComponentFractionSortingMode);
            // Rows follow the CTF sort order chosen by ComponentFractionSortingMode, one per
            // component name.
            var sortedComponents = components.OrderBy(c => c.CTFData, compFractionSortingComparer);

            foreach (var componentName in sortedComponents.GroupBy(c => c.Name))
            {
                var currentComponents = sortedComponents.Where(c => c.Name == componentName.Key);
                if (currentComponents.Count() < 1)
                {
                    continue;
                }

                var current = currentComponents.FirstOrDefault();
                // Components without enough calibration data get no row and add nothing to any
                // total.
                if (current == null || current.IsNotEnoughCalibrationData)
                {
                    continue;
                }

                var cells = new Cells();
                // Rows are labelled with the RefName of the first entry, not with the group key
                // used for matching.
                cells.AddCell(current.RefName);

                var i = 0;
                foreach (var chromatogramNumber in ncList)
                {
                    var theComponent = currentComponents.FirstOrDefault(c => c.ChromatogramNumber == chromatogramNumber);
                    // Missing entries add 0, so i stays aligned with the header order. Example:
                    // chromatograms 3 and 5, component A at 1.2 and 1.4, component B at 0.8 in 3
                    // only: rows read 1.2/1.4 and 0.8/0, totals 2.0 and 1.4.
                    var conc = theComponent == null ? 0 : theComponent.ConcMass;

                    cells.AddCell(conc, roundFormat);
                    hTotals[i] += conc;
                    ++i;
                }

                // The average column uses the Value of ConcMass2 from the first entry, also added
                // into the footer's average total.
                var conc2 = current.ConcMass2.Value;

                cells.AddCell(conc2, roundFormat);
                hAverage += conc2;

                Cell acceptabityCell;
                Cell repLimitCell;
                string acceptabilityInfo;
                // Same acceptability rule as the degassing-gas table: above the limit is flagged,
                // an equal value passes, and no valid limit gives gray dashes with the "unnormed"
                // rating.
                if (current.IsValidRepeatabilityLimit)
                {
                    if (current.Acceptability > current.RepeatabilityLimit)
                    {
                        acceptabityCell = new Cell(current.Acceptability, CellStyle.ErrorExceededAccuracy, roundFormat);
                        acceptabilityInfo = Resources.Distillation_Repeatability_Unacceptable;
                    }
                    else
                    {
                        acceptabityCell = new Cell(current.Acceptability, CellStyle.Default, roundFormat);
                        acceptabilityInfo = Resources.Distillation_Repeatability_Acceptable;
                    }

                    repLimitCell = new Cell(current.RepeatabilityLimit, roundFormat);
                }
                else
                {
                    acceptabityCell = new Cell("- ", CellStyle.Gray, "R");
                    repLimitCell = new Cell("- ", CellStyle.Gray, "R");
                    acceptabilityInfo = Resources.Distillation_Repeatability_Unnormed;
                }

                cells.AddCell(acceptabityCell);
                cells.AddCell(repLimitCell);
                cells.AddCell(acceptabilityInfo);

                lumpDegasTable.Add(cells);
            }
            
            // Null when every component was skipped, so a total row is never emitted on its own.
            if (!lumpDegasTable.Any())
            {
                return null;
            }

            // Footer: the "total" label, the per-chromatogram totals in ncList order, the summed
            // averages, then three empty cells spanning the acceptability, limit and rating
            // columns.
            var lastRowCells = new Cells();
            lastRowCells.AddCell(Resources.CommonTotal, CellStyle.BoldRight);

            foreach (var total in hTotals)
            {
                lastRowCells.AddCell(total, roundFormat);
            }

            lastRowCells.AddCell(hAverage, roundFormat);
            lastRowCells.AddCell(string.Empty);
            lastRowCells.AddCell(string.Empty);
            lastRowCells.AddCell(string.Empty);

            lumpDegasTable.Add(lastRowCells);

            var headers = new List<string>();
            headers.Add(Resources.CommonComponent + "\\" + Resources.CommonGroup);
            // The "#n" columns follow ncList order, the same order used for every row and for
            // hTotals.
            headers.AddRange(ncList.Select(num => $"#{ num}"));
            headers.Add(Resources.CommonAverage);
            headers.Add(Resources.Distillation_Repeatability_Acceptability);
            headers.Add(Resources.Distillation_Repeatability_RepeatabilityLimit);
            headers.Add(Resources.Distillation_Repeatability_AccepatbleRating);

            var channels = components.Select(c => c.ChannelName).Distinct();
            // Channel names are joined with "/ " here, without the leading space used in the
            // degassing-gas table.
            var additionalHeaders = Enumerable.Repeat(string.Join("/ ", channels), headers.Count).ToList();
            
            return new ReportSubSection
            {
                Id = "RepDc",
                Name = Resources.DistillationReportSections_DegassedCondensateRepeatability,
                Style = TableStyle.BoldBoth,
                SimpleHeaders = headers,
                AdditionalHeaders = additionalHeaders,
                Table = lumpDegasTable,
            };
        }


        /// <summary>
        ///  Секция для воспроизводимости расчета компонентного состава ДК в сернистых компонентах.
        /// </summary>
        /// <param name="dcSComponents">Компоненты сернистых соединений.</param>
        /// <param name="density">Плотность ДК.</param>
        /// <param name="config">Конфигурация расчета.</param>
        /// <returns>
        ///  Секция для воспроизводимости расчета компонентного состава ДК в сернистых компонентах.
        /// </returns>
        private ReportSubSection GetDcSulfurCompositionSubSection(IEnumerable<StoRaldeza56_Component> dcSComponents, double density, StoRaldeza56_Config config)
        {
            var dcComponents = new List<StoRaldeza56_Component>();
            // Only sulfur-bearing condensate components are used; when none remain, null is
            // returned.
            dcComponents.AddRange(dcSComponents.Where(c => c.CTFData.HasSulfur));

            if (dcComponents.Count() < 1)
            {
                return null;
            }

            var groupSulfurCompositionTable = new ReportTable();
            var sumMassFraction = new DeltaValue();
            var sumSulfurFraction = 0.0;

            // sort using RefMolarMass.
            var sorted = dcComponents.OrderBy(c => c.RefMolarMass);

            foreach (var componentName in sorted.GroupBy(c => c.Name))
            {
                var component = sorted.FirstOrDefault(c => c.Name == componentName.Key);
                if (component == null)
                {
                    continue;
                }

                Cell massCell;
                // An uncalibrated component keeps its row with the "calibration function not
                // found" text and is left out of both totals.
                if (component.IsNotEnoughCalibrationData)
                {
                    massCell = new Cell(Resources.StoRaldeza56CalibrationFunctionNotFound, CellStyle.SmallRight);
                }
                else
                {
                    sumMassFraction += component.CorrectedConcMass2;
                    // A non-empty RangeInfoCorrectedConcMass2 text wins; otherwise "value ± delta"
                    // appears with absolute errors on, else the rounded corrected mass
                    // concentration.
                    var ms = string.IsNullOrEmpty(component.RangeInfoCorrectedConcMass2)
                        ? config.ShowAbsoluteErrors
                            ? string.Format(this.DeltaFormat, component.CorrectedConcMass2.Value, component.CorrectedConcMass2.Delta)
                            : component.CorrectedConcMass2.Value.ToString(this.RoundValueFormat) : component.RangeInfoCorrectedConcMass2;
                    massCell = new Cell(ms, CellStyle.SmallRight) { ValueString = ms.Replace(" ", "&nbsp;") };
                    sumSulfurFraction += component.SulfurFraction;
                }

                groupSulfurCompositionTable.Add(new Cells(new object[]
                {
                    component.RefName,
                    new Cell((double.IsNaN(component.RefMolarMass) ? 0 : component.RefMolarMass).ToString(this.RoundValueFormat), CellStyle.SmallRight),
                    massCell,
                }));
            }

            // Null when nothing produced a row, so the footer rows are not built.
            if (!groupSulfurCompositionTable.Any())
            {
                return null;
            }

            // Footer rows: mass total, then total-sulfur fraction and density, each with the value
            // in the second column.
            groupSulfurCompositionTable.Add(new Cells(new object[]
            {
                new Cell(Resources.CommonTotal, CellStyle.BoldRight),
                string.Empty,
                new Cell(sumMassFraction.Value, CellStyle.SmallRight, this.RoundValueFormat),
            }));

            groupSulfurCompositionTable.Add(new Cells(new object[]
            {
                Resources.Distillation_Composition_MassFractionOfTotalSulfur,
                new Cell(sumSulfurFraction, CellStyle.SmallRight, this.RoundValueFormat),
                string.Empty,
            }));

            // NaN or zero condensate density shows a dash.
            var densityc = double.IsNaN(density) || density == 0 ? new Cell("-", CellStyle.SmallRight, "R") : new Cell(density, CellStyle.SmallRight, this.RoundValueFormat);

            groupSulfurCompositionTable.Add(new Cells(new object[]
            {
                 Resources.Distillation_Composition_Density,
                 densityc,
                 string.Empty,
            }));

            var groupComponent = Resources.CommonComponent + "\\" + Resources.CommonGroup;
            
            return new ReportSubSection
            {
                Id = "GrCompDc",
                Name = Resources.DistillationReportSections_DCSulfurComposition,
                Style = TableStyle.BoldBoth,
                SimpleHeaders = new List<string>
                {
                    groupComponent,
                    Resources.Distillation_Composition_MolecularMass,
                    Resources.Distillation_Composition_Mass,
                },
                AdditionalHeaders = new List<string>
                {
                    groupComponent,
                    Resources.Distillation_Composition_MolecularMass,
                    Resources.Distillation_Composition_ContentOfGroups,
                },
                Table = groupSulfurCompositionTable,
                XlsxNumericParseWithCkeck = true,
            };
        }

        /// <summary>
        /// Секция для воспроизводимости расчета компонентного состава НГК в сернистых компонентах.
        /// </summary>
        /// <param name="ugcComponents">Компоненты НГК.</param>
        /// <param name="config">Конфигурация расчета.</param>
        /// <returns>
        /// Секция для воспроизводимости расчета компонентного состава НГК в сернистых компонентах.
        /// </returns>
        private ReportSubSection GetUgcSulfurCompositionSubSection(IEnumerable<StoRaldeza56_UgcComponent> ugcComponents, StoRaldeza56_Config config)
        {
            // Null for an empty list; otherwise every component becomes its own row, with no
            // grouping by name and no calibration check.
            if (ugcComponents.Count() < 1)
            {
                return null;
            }

            // sort using RefMolarMass.
            var sorted = ugcComponents.OrderBy(c => c.RefMolarMass);

            var groupSulfurCompositionTable = new ReportTable();
            var sumMassFraction = new DeltaValue();
            var sumSulfurFraction = 0.0;

            foreach (var component in sorted)
            {
                sumMassFraction += component.UgcConcMass2;
                // A non-empty RangeInfo text replaces the formatted mass concentration; otherwise
                // "±" display follows config.ShowAbsoluteErrors.
                var ms = string.IsNullOrEmpty(component.RangeInfo) ? (config.ShowAbsoluteErrors ? string.Format(this.DeltaFormat, component.UgcConcMass2.Value, component.UgcConcMass2.Delta) : component.UgcConcMass2.Value.ToString(this.RoundValueFormat)) : component.RangeInfo;
                var cell = new Cell(ms, CellStyle.SmallRight) { ValueString = ms.Replace(" ", "&nbsp;") };
                // UgcSulfurFraction accumulates into the total-sulfur row, while UgcConcMass2 goes
                // into the mass total through DeltaValue addition.
                sumSulfurFraction += component.UgcSulfurFraction;

                groupSulfurCompositionTable.Add(new Cells(new object[]
                {
                    component.RefName,
                    new Cell((double.IsNaN(component.RefMolarMass) ? 0 : component.RefMolarMass).ToString(this.RoundValueFormat), CellStyle.SmallRight),
                    cell,
                }));
            }

            if (!groupSulfurCompositionTable.Any())
            {
                return null;
            }

            groupSulfurCompositionTable.Add(new Cells(new object[]
            {
                new Cell(Resources.CommonTotal, CellStyle.BoldRight),
                string.Empty,
                new Cell(sumMassFraction.Value, CellStyle.SmallRight, this.RoundValueFormat),
            }));

            groupSulfurCompositionTable.Add(new Cells(new object[]
            {
                Resources.Distillation_Composition_MassFractionOfTotalSulfur,
                new Cell(sumSulfurFraction, CellStyle.SmallRight, this.RoundValueFormat),
                string.Empty,
            }));

            // The density row always shows "-", because no density is passed in for this phase.
            var densityc = new Cell("-", CellStyle.SmallRight, "R");

            groupSulfurCompositionTable.Add(new Cells(new object[]
            {
                 Resources.Distillation_Composition_Density,
                 densityc,
                 string.Empty,
            }));

            var groupComponent = Resources.CommonComponent + "\\" + Resources.CommonGroup;

            return new ReportSubSection
            {
                Id = "GrCompUgc",
                Name = Resources.DistillationReportSections_UGCSulfurComposition,
                Style = TableStyle.BoldBoth,
                SimpleHeaders = new List<string>
                {
                    groupComponent,
                    Resources.Distillation_Composition_MolecularMass,
                    Resources.Distillation_Composition_Mass,
                },
                AdditionalHeaders = new List<string>
                {
                    groupComponent,
                    Resources.Distillation_Composition_MolecularMass,
                    Resources.Distillation_Composition_ContentOfGroups,
                },
                Table = groupSulfurCompositionTable,
                XlsxNumericParseWithCkeck = true,
            };
        }

        /// <summary>
        /// Секция для воспроизводимости расчета детализированного групповой состав уг-сернистых компонентов.
        /// </summary>
        /// <param name="ugcComponents">Компоненты НГК.</param>
        /// <param name="config">Конфигурация расчета.</param>
        /// <returns>
        /// Секция для воспроизводимости расчета детализированного групповой состав уг-сернистых компонентов.
        /// </returns>
        private ReportSubSection GetDetailedUgcSulfurCompositionSubSection(IEnumerable<StoRaldeza56_UgcComponent> ugcComponents, StoRaldeza56_Config config)
        {
            // Null for an empty list, so the caller omits the detailed section.
            if (ugcComponents.Count() < 1)
            {
                return null;
            }

            var groupSulfurCompositionTable = new ReportTable();

            // Twelve running sums, four per phase (sulfur mass, component mass, sulfur fraction,
            // mass fraction), kept in the same order as the row columns so the total row lines up
            // with them.
            double dgSulfurMassSum = 0.0;
            double dgMassSum = 0.0;
            double dgSulfurFractionSum = 0.0;
            double dgConcMass2Sum = 0.0;

            double dcSulfurMassSum = 0.0;
            double dcMassSum = 0.0;
            double dcSulfurFractionSum = 0.0;
            double dcConcMass2Sum = 0.0;

            double ugcSulfurMassSum = 0.0;
            double ugcMassSum = 0.0;
            double ugcSulfurFractionSum = 0.0;
            double ugcConcMass2Sum = 0.0;

            // Rows follow ascending RefMolarMass, as in the other sulfur tables.
            var sorted = ugcComponents.OrderBy(c => c.RefMolarMass);

            foreach (var component in sorted)
            {
                dgSulfurMassSum += component.DgSulfurMass;
                dgMassSum += component.DgMass;
                dgSulfurFractionSum += component.DgSulfurFraction;
                // Plain double addition: a NaN in any component makes that column's total NaN.
                dgConcMass2Sum += component.DgConcMass2.Value;

                dcSulfurMassSum += component.DcSulfurMass;
                dcMassSum += component.DcMass;
                dcSulfurFractionSum += component.DcSulfurFraction;
                dcConcMass2Sum += component.DcConcMass2.Value;

                ugcSulfurMassSum += component.UgcSulfurMass;
                ugcMassSum += component.UgcMass;
                ugcSulfurFractionSum += component.UgcSulfurFraction;
                ugcConcMass2Sum += component.UgcConcMass2.Value;

                // Thirteen cells: the reference name, then four values each for the degassing gas,
                // degassed condensate and unstable gas condensate, all converted to strings with
                // RoundValueFormat.
                groupSulfurCompositionTable.Add(new Cells(new[]
                {
                    component.RefName,
                    component.DgSulfurMass.ToString(this.RoundValueFormat),
                    component.DgMass.ToString(this.RoundValueFormat),
                    component.DgSulfurFraction.ToString(this.RoundValueFormat),
                    component.DgConcMass2.Value.ToString(this.RoundValueFormat),

                    component.DcSulfurMass.ToString(this.RoundValueFormat),
                    component.DcMass.ToString(this.RoundValueFormat),
                    component.DcSulfurFraction.ToString(this.RoundValueFormat),
                    component.DcConcMass2.Value.ToString(this.RoundValueFormat),

                    component.UgcSulfurMass.ToString(this.RoundValueFormat),
                    component.UgcMass.ToString(this.RoundValueFormat),
                    component.UgcSulfurFraction.ToString(this.RoundValueFormat),
                    component.UgcConcMass2.Value.ToString(this.RoundValueFormat),
                }));
            }

            if (!groupSulfurCompositionTable.Any())
            {
                return null;
            }

            // The total row uses the same thirteen-column layout, with a bold label in place of
            // the name.
            groupSulfurCompositionTable.Add(new Cells(new object[]
            {
                new Cell(Resources.CommonTotal, CellStyle.BoldRight),

                dgSulfurMassSum.ToString(this.RoundValueFormat),
                dgMassSum.ToString(this.RoundValueFormat),
                dgSulfurFractionSum.ToString(this.RoundValueFormat),
                dgConcMass2Sum.ToString(this.RoundValueFormat),

                dcSulfurMassSum.ToString(this.RoundValueFormat),
                dcMassSum.ToString(this.RoundValueFormat),
                dcSulfurFractionSum.ToString(this.RoundValueFormat),
                dcConcMass2Sum.ToString(this.RoundValueFormat),

                ugcSulfurMassSum.ToString(this.RoundValueFormat),
                ugcMassSum.ToString(this.RoundValueFormat),
                ugcSulfurFractionSum.ToString(this.RoundValueFormat),
                ugcConcMass2Sum.ToString(this.RoundValueFormat),
            }));

            // The second header row names the phase above each block of four columns, pairing with
            // the repeated quantity captions in the first row.
            return new ReportSubSection
            {
                Id = "GrCompDetail",
                Name = Resources.DistillationReportSections_UGCDetailedSulfurComposition,
                Table = groupSulfurCompositionTable,
                Style = TableStyle.BoldBoth,
                SimpleHeaders = new List<string>()
                {
                    Resources.CommonComponent,

                    Resources.Distillation_Composition_MassOfSulfur,
                    Resources.Distillation_Composition_MassOfComponent,
                    Resources.Distillation_Composition_MassFractionOfSulfur,
                    Resources.Distillation_Composition_MassFractionOfComponent,

                    Resources.Distillation_Composition_MassOfSulfur,
                    Resources.Distillation_Composition_MassOfComponent,
                    Resources.Distillation_Composition_MassFractionOfSulfur,
                    Resources.Distillation_Composition_MassFractionOfComponent,

                    Resources.Distillation_Composition_MassOfSulfur,
                    Resources.Distillation_Composition_MassOfComponent,
                    Resources.Distillation_Composition_MassFractionOfSulfur,
                    Resources.Distillation_Composition_MassFractionOfComponent,
                },
                AdditionalHeaders = new List<string>()
                {
                    Resources.CommonComponent,

                    Resources.Distillation_Composition_DegassingGas,
                    Resources.Distillation_Composition_DegassingGas,
                    Resources.Distillation_Composition_DegassingGas,
                    Resources.Distillation_Composition_DegassingGas,

                    Resources.Distillation_Composition_DegassedCondensate,
                    Resources.Distillation_Composition_DegassedCondensate,
                    Resources.Distillation_Composition_DegassedCondensate,
                    Resources.Distillation_Composition_DegassedCondensate,

                    Resources.Distillation_Composition_UnstableGasCondensate,
                    Resources.Distillation_Composition_UnstableGasCondensate,
                    Resources.Distillation_Composition_UnstableGasCondensate,
                    Resources.Distillation_Composition_UnstableGasCondensate,
                },
            };
        }

        /// <summary>
        /// Секция для воспроизводимости расчета коэффициент пересчета.
        /// </summary>
        /// <param name="result">Результаты расчета ППФР.</param>
        /// <returns>
        /// Секция для воспроизводимости расчета коэффициент пересчета.
        /// </returns>
        private ReportSubSection GasFactorCalculation(StoRaldeza56_Result result)
        {
            // A two-column label/value table with empty column captions and bold headers.
            var subsection = new ReportSubSection
            {
                Id = "AddCalc",
                Name = Resources.DistillationReportSections_GasFactorCalculation,
                SimpleHeaders = new List<string>
                    {
                        string.Empty,
                        string.Empty,
                    },
                Style = TableStyle.BoldHeaders,
                Table = new ReportTable(),
            };

            var round = this.RoundValueFormat;
            var characteristics = result.GasFactorCharacteristics;
            // Every value comes from result.GasFactorCharacteristics and is formatted with
            // RoundValueFormat.
            var gasFactor = characteristics.GasFactor;

            // Rows come in fixed order: gas factor, condensate mass, gas volume, gas density.
            subsection.Table.Add(new Cells(new[]
            {
                new Cell(Resources.DistillationGasFactor),
                new Cell(gasFactor, round),
            }));

            var dcMass = characteristics.DcMass;
            subsection.Table.Add(new Cells(new[] 
            {
                new Cell(Resources.DistillationMassDc),
                new Cell(dcMass, round),
            }));

            var dgVolume = characteristics.DgVolume;
            subsection.Table.Add(new Cells(new[]
            {
                new Cell(Resources.DistillationVolumeDg),
                new Cell(dgVolume, round),
            }));

            // A NaN density prints as 0 here, whereas the composition tables print a dash for NaN
            // or zero.
            var dgDensity = double.IsNaN(characteristics.DgDensity) ? 0.0 : characteristics.DgDensity;

            subsection.Table.Add(new Cells(new[] 
            {
                new Cell(Resources.DistillationDensityDg),
                new Cell(dgDensity, round),
            }));

            return subsection;
        }
        #endregion
        #endregion
    }
}
