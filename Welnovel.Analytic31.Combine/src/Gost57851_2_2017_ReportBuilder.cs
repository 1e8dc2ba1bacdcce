/*
 * Builds the report subsections for a GOST 57851 distillation calculation: common settings and
 * chromatograms, a gas-factor block, repeatability, composition and peak tables for the degassing
 * gas (Dg) and the degassed condensate (Dc), gas physical characteristics, and two composition
 * tables for the unstable gas condensate (Ugc). The constructor fixes the number formats once.
 * MakeReportSubSections passes straight to GetReportSubsections, which tests each section key
 * against the newline-separated CommonReportSections list, builds only the selected tables into a
 * dictionary keyed by section name, and then emits them in configuration order or, with the
 * show-all key, all together. Repeatability exception messages replace the regular sections of
 * their phase and lead the returned list. Composition tables read C+ grouping settings from the
 * shared ReportConfig, so DefineCPlusGroup is called on it for the matching gas type before each
 * one is built.
 */
using Welnovel.Analytic31.Combine.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.Chromatogram.Model;
using Welnovel.Analytic31.Combine.Base;
using Welnovel.ReportHelper;

namespace Welnovel.Analytic31.Combine.Calculations
{
    /// <summary>
    /// One builder keeps its number formats and extended-mode flag for its whole life, so repeated
    /// calls format alike; only the C+ settings read from ReportConfig depend on the latest
    /// DefineCPlusGroup call.
    /// </summary>
    public class Gost57851_2_2017_ReportBuilder
    {
        #region Конструкторы
        /// <summary>
        /// When ReportExt.IsNotRound is set, both formats become "R", the round-trip double format,
        /// so values print at full precision instead of config.RoundFormat. isExtendedMode adds a
        /// peak table after each phase's sections.
        /// </summary>
        public Gost57851_2_2017_ReportBuilder(Gost57851_2_2017_Config config, bool isExtendedMode)
        {
            ReportConfig = config;
            RoundMolarMass = ReportExt.IsNotRound ? "R" : config.RoundFormat;
            RoundValueFormat = ReportExt.IsNotRound ? "R" : config.RoundFormat;
            // Composite pattern for a value with its absolute error; with a round format of F3 it
            // becomes {0:F3} ± {1:F3}, so 12.3456 and 0.05 print as 12.346 ± 0.050 under a
            // dot-decimal culture.
            DeltaFormat = "{0:" + RoundValueFormat + "} ± {1:" + RoundValueFormat + "}";
            DistillationBaseReportBuilder = new DistillationBaseReportBuilder(config);
            IsExtendedMode = isExtendedMode;
        }
        #endregion

        #region Поля и свойства

        /// <summary>
        /// Used only for the molar-mass column of the detailed Ugc table; it is set the same way as
        /// RoundValueFormat.
        /// </summary>
        private readonly string RoundMolarMass;
        private readonly string RoundValueFormat;
        private readonly string DeltaFormat;
        /// <summary>
        /// Shared helper that builds the chromatogram overview and the extended-mode peak tables
        /// from the same config.
        /// </summary>
        private readonly DistillationBaseReportBuilder DistillationBaseReportBuilder;

        private Gost57851_2_2017_Config ReportConfig { get; }

        private readonly bool IsExtendedMode;

        #endregion

        #region Методы работы с отчетами

        /// <summary>
        /// Public entry point; the result is a materialised list, so callers can enumerate it more
        /// than once without rebuilding the sections.
        /// </summary>
        public IEnumerable<ReportSubSection> MakeReportSubSections(string calcName, CombineData data, CombineSettings commonSettings, Gost57851_2_2017_Result distillationResult, ICompositionCalculatorConfig config)
        {
            return GetReportSubsections(calcName, data, commonSettings, distillationResult, config);
        }

        private List<ReportSubSection> GetReportSubsections(string calcName, CombineData data, CombineSettings commonSettings, Gost57851_2_2017_Result result, ICompositionCalculatorConfig config)
        {
            // Each line of CommonReportSections is one section key, matched by exact string
            // equality, so a line must hold the key text and nothing else to select its section.
            var clientReportSections = ReportConfig.CommonReportSections.Split('\n');
            // With the show-all key, every section that can be built is emitted and the order of
            // the other listed keys no longer matters.
            var showAll = clientReportSections.Contains("CommonReportShowAll");

            // Dictionary.Add throws on a duplicate key, so each section key can be stored only
            // once per call.
            var subsections = new Dictionary<string, List<ReportSubSection>>();
            // This list holds the exception subsections and later receives every regular section,
            // so error blocks always come before the tables in the returned result.
            var errorMessageSubSections = new List<ReportSubSection>();

            if (showAll || clientReportSections.Contains("CommonSettings"))
                subsections.Add("CommonSettings", new List<ReportSubSection> { CombineHelper.GetCalculationSettingsForReport(commonSettings, calcName, new[] { "Gost57851Keys" }) });

            if (showAll || clientReportSections.Contains("CommonChromatograms"))
            {
                subsections.Add("CommonChromatograms", new List<ReportSubSection> { DistillationBaseReportBuilder.GetCommonChromatogramInfo(data, result.WarningMessages) });
            }

            if (showAll || clientReportSections.Contains("DistillationReportSections_GasFactorCalculation"))
            {
                // Built when either phase exists; any value missing from an absent phase is filled
                // in as GasFactorCalculation shows.
                if (result.DegassingGas != null || result.DegassedCondensate != null)
                {
                    var calc = GasFactorCalculation(result, config);
                    subsections.Add("DistillationReportSections_GasFactorCalculation", new List<ReportSubSection> { calc });
                }
            }

            if (result.DegassingGas != null)
            {
                // Exception messages for a phase stop every regular Dg section, its physical
                // characteristics and its peak table; only the error block is reported for it.
                var exceptions = GetExceptions(result.DegassingGas.Repeatability);
                if (exceptions != null)
                {
                    // The error block is titled with the degassing gas short name so the reader
                    // can tell which phase failed.
                    exceptions.Name = result.DegassingGas.ShortName;
                    errorMessageSubSections.Add(exceptions);
                }
                else
                {
                    if (showAll ||
                        clientReportSections.Contains("DistillationReportSections_DegassingGasRepeatability"))
                    {
                        // The sum of unnormalised concentrations is checked against 95..105: 94.7
                        // or 105.2 gets the error style, while 95, 100.2 and 105 keep the default
                        // style.
                        var repPartSum = result.DegassingGas.Repeatability.SumUnnormConcentrations;
                        // Printed with ReportConfig.RoundFormat directly, so the sum is rounded
                        // even when IsNotRound sets the other formats to "R". The unit word is
                        // always molar for the degassing gas, and the literal 5 is passed as the
                        // third format argument.
                        var sumMessage = string.Format(Resources.Distillation_Repeatability_AverageMassSumCheckMessage,
                            repPartSum.ToString(ReportConfig.RoundFormat),
                            Resources.Distillation_Repeatability_Molar, 5);
                        var sumStyle = repPartSum < 95 || repPartSum > 105 ? CellStyle.Error : CellStyle.Default;
                        var addCells = new Cells { new Cell(sumMessage, sumStyle, "R") };
                        // A NaN helium value prints as "-" instead of the text NaN.
                        var helium = result.DegassingGas.Repeatability.Helium;
                        var heliumMessage = string.Format(Resources.DistillationHelium,
                            double.IsNaN(helium) ? "-" : helium.ToString(ReportConfig.RoundFormat));
                        var additionalCells = new Cells { new Cell(heliumMessage, "R") };
                        // The sum-check cells and the helium cells are passed to ToReport as two
                        // separate groups; the report config copies only calculation type, sorting
                        // mode and round format.
                        var report = result.DegassingGas.Repeatability.ToReport("Dg",
                                    result.DegassingGas.ShortName,
                                    new RepeatabilityReportConfig
                                    {
                                        CalculationType = ReportConfig.CalculationType,
                                        ComponentFractionSortingMode = ReportConfig.ComponentFractionSortingMode,
                                        RoundFormat = ReportConfig.RoundFormat
                                    },
                                    addCells, additionalCells)
                                .ToList();
                        subsections.Add("DistillationReportSections_DegassingGasRepeatability", report);
                    }

                    if (showAll ||
                        clientReportSections.Contains("DistillationReportSections_DegassingGasComposition"))
                    {
                        // The composition table reads NeedCPlusGroup and GroupIntoCPlusStartFrom
                        // from ReportConfig, so this call for the Dg gas type must stay before
                        // GetCompositionSubSection.
                        ReportConfig.DefineCPlusGroup(Gost57851GasType.Dg);
                        var section = GetCompositionSubSection(result.DegassingGas.Composition, "Dg",
                            result.DegassingGas.ShortName, result.DegassingGas.Sulfur);
                        var report = new List<ReportSubSection> { section };
                        subsections.Add("DistillationReportSections_DegassingGasComposition", report);
                    }

                    // Physical characteristics need both the ideal and the real results, because
                    // GetPhysicalCharacteristics reads values from both without null checks; if
                    // either is missing the section is skipped.
                    if ((showAll ||
                         clientReportSections.Contains("DistillationReportSections_PhysicalCharacteristicsShort")) &&
                        result.PhysicalCharacteristicsIdeal != null && result.PhysicalCharacteristicsReal != null)
                    {
                        var physicalCharacteristics = GetPhysicalCharacteristics(result);
                        subsections.Add("DistillationReportSections_PhysicalCharacteristicsShort",
                            new List<ReportSubSection> { physicalCharacteristics });
                    }

                    // DegassingGas is already known to be non-null here; the null-conditionals
                    // guard the repeatability and its common result.
                    var commonResult = result.DegassingGas?.Repeatability?.DistillationCommonResult;

                    if (IsExtendedMode && commonResult != null)
                    {
                        var TableSection = DistillationBaseReportBuilder.GetTableSectionOfPeaksInfo(commonResult, false);

                        // The peaks key is built from localized resource text, so it cannot be
                        // chosen in the configuration.
                        var peaksKey = Resources.Distillation_Composition_DG + ". " + Resources.DistillationPeaks;
                        subsections.Add(peaksKey, TableSection.ToList());
                        // Appending the key lets the GroupJoin below find the peak table; without
                        // it the table would be built but dropped when show-all is off.
                        clientReportSections = clientReportSections.Concat(new[] { peaksKey }).ToArray();
                    }
                }
            }

            if (result.DegassedCondensate != null)
            {
                // Unlike the degassing gas, the condensate error block keeps whatever name
                // GetExceptions gives it, which sets no name.
                var exceptions = GetExceptions(result.DegassedCondensate.Repeatability);
                if (exceptions != null)
                {
                    errorMessageSubSections.Add(exceptions);
                }
                else
                {
                    if (showAll ||
                        clientReportSections.Contains("DistillationReportSections_DegassedCondensateRepeatability"))
                    {
                        // Stays empty when the response factor is not absolute, so the
                        // repeatability table then has no sum-check row.
                        var addCells = new Cells();
                        // The sum check applies only to absolute response factors. Its unit word
                        // follows the condensate calibration units: mass for Mass, molar
                        // otherwise.
                        if (ReportConfig.DcResponseFactor == DistillationResponseFactor.Absolute)
                        {
                            var repPartSum = result.DegassedCondensate.Repeatability.SumUnnormConcentrations;
                            var sumMessage = string.Format(Resources.Distillation_Repeatability_AverageMassSumCheckMessage,
                                repPartSum.ToString(ReportConfig.RoundFormat),
                                ReportConfig.DcCalibrationUnits == DistillationCalibrationUnits.Mass
                                    ? Resources.CommonMass.ToLower()
                                    : Resources.Distillation_Repeatability_Molar, 5);
                            var sumStyle = repPartSum < 95 || repPartSum > 105 ? CellStyle.Error : CellStyle.Default;
                            addCells.Add(new Cell(sumMessage, sumStyle, "R"));
                        }

                        // The condensate repeatability gets no helium cells, only the optional sum
                        // check.
                        var report = result.DegassedCondensate.Repeatability.ToReport("Dc",
                                result.DegassedCondensate.ShortName,
                                new RepeatabilityReportConfig
                                {
                                    CalculationType = ReportConfig.CalculationType,
                                    ComponentFractionSortingMode = ReportConfig.ComponentFractionSortingMode,
                                    RoundFormat = ReportConfig.RoundFormat
                                },
                                addCells)
                            .ToList();
                        subsections.Add("DistillationReportSections_DegassedCondensateRepeatability", report);
                    }

                    if (showAll ||
                        clientReportSections.Contains("DistillationReportSections_DegassedCondensateComposition"))
                    {
                        // Same ordering rule as for the degassing gas: the C+ settings for the Dc
                        // gas type must be set before the table is built.
                        ReportConfig.DefineCPlusGroup(Gost57851GasType.Dc);
                        var section = GetCompositionSubSection(result.DegassedCondensate.Composition, "Dc",
                            result.DegassedCondensate.ShortName, result.DegassedCondensate.Sulfur);
                        var report = new List<ReportSubSection> { section };
                        subsections.Add("DistillationReportSections_DegassedCondensateComposition", report);
                    }

                    // The peak table is again added to the configured keys so it survives the
                    // ordered output.
                    var commonResult = result.DegassedCondensate?.Repeatability?.DistillationCommonResult;

                    if (IsExtendedMode && commonResult != null)
                    {
                        var TableSection = DistillationBaseReportBuilder.GetTableSectionOfPeaksInfo(commonResult, false);

                        var peaksKey = Resources.Distillation_Composition_DC + ". " + Resources.DistillationPeaks;
                        subsections.Add(peaksKey, TableSection.ToList());
                        clientReportSections = clientReportSections.Concat(new[] { peaksKey }).ToArray();
                    }
                }
            }

            // The unstable condensate has no repeatability, so it has no exception check and its
            // sections depend only on the configuration.
            if (result.UnstableGasCondensate != null)
            {
                if (showAll || clientReportSections.Contains("DistillationReportSections_UnstableGasCondensateComposition"))
                {
                    ReportConfig.DefineCPlusGroup(Gost57851GasType.Ugc);
                    // Sulfur is passed as null, so the Ugc composition table never gets a sulfur
                    // row; its title uses the Ugc resource name rather than a short name.
                    var section = GetCompositionSubSection(result.UnstableGasCondensate, "Ugc", Resources.Distillation_Composition_UGC, null);
                    var report = new List<ReportSubSection> { section };
                    subsections.Add("DistillationReportSections_UnstableGasCondensateComposition", report);
                }

                if (showAll ||
                    clientReportSections.Contains(
                        "DistillationReportSections_UnstableGasCondensateDetailedComposition"))
                {
                    // The detailed table combines Dg, Dc and Ugc per-fraction values and reads the
                    // C+ settings through the Ugc-specific config fields, so it needs no
                    // DefineCPlusGroup call.
                    var report = new List<ReportSubSection> { GetCommonReportTable(result) };
                    subsections.Add("DistillationReportSections_UnstableGasCondensateDetailedComposition", report);
                }
            }

            // Without "CommonReportShowAll", GroupJoin walks the configured keys in their own
            // order, so sections come out in the order the configuration lists them. Keys with no
            // built section are dropped by the null filter. A key listed twice emits its section
            // twice. The extended-mode peak tables are stored under localized resource text, which
            // is added to the configured keys, so they follow the chosen sections.
            if (!showAll)
                errorMessageSubSections.AddRange(
                    clientReportSections.GroupJoin(subsections,
                            DistillationCommonFunctions.IdentityFunction,
                            kvp => kvp.Key,
                            (sectionKey, kvps) => kvps.FirstOrDefault().Value)
                        .Where(v => v != null)
                        .SelectMany(
                            DistillationCommonFunctions
                                .IdentityFunction));
            else
                errorMessageSubSections.AddRange(subsections.Values.SelectMany(DistillationCommonFunctions.IdentityFunction));

            // Empty when nothing is selected and no phase reported exceptions.
            return errorMessageSubSections;
        }

        /// <summary>
        /// Returns null for a null or empty message list, which callers use as the signal that the
        /// phase's regular sections may be built. Otherwise every message becomes one error cell in
        /// a subsection with Id "Ctrl".
        /// </summary>
        private static ReportSubSection GetExceptions(IRepeatabilityResult result)
        {
            if (result.ExceptionMessages == null || !result.ExceptionMessages.Any())
                return null;

            var subsection = new ReportSubSection() { Id = "Ctrl" };
            foreach (var item in result.ExceptionMessages)
                subsection.Messages.AddCellError(item);

            return subsection;
        }

        /// <summary>
        /// Builds the two-header composition table for one phase. Headers and title follow the
        /// calculation type: ByGroups uses group wording, and every other type uses fraction
        /// wording. Optional sulfur and density rows are appended after the composition rows.
        /// </summary>
        private ReportSubSection GetCompositionSubSection(ICompositionResult composition, string addId, string name, DeltaValue sulfur)
        {
            string grTableName;
            // The first header reads component, a backslash, then group or fraction, for example
            // Component\Group.
            string compName = Resources.CommonComponent + "\\";
            if (ReportConfig.CalculationType == CompositionCalculationType.ByGroups)
            {
                grTableName = Resources.Distillation_Composition_ComponentGroupComposition;
                compName += Resources.CommonGroup;
            }
            else
            {
                grTableName = Resources.Distillation_Composition_ComponentFractionComposition;
                compName += Resources.CommonFraction;
            }
            // The phase name is appended to the title, so Dg, Dc and Ugc tables stay apart in one
            // report.
            grTableName += " " + name;

            // The Id is GrComp plus the phase suffix, such as GrCompDg. The second header row
            // spans the molar and mass columns with one content label, and the table rows come
            // from CompositionReportHelper using the current C+ settings and RoundValueFormat.
            var subsection = new ReportSubSection
            {
                Id = "GrComp" + addId,
                Name = grTableName,
                Style = TableStyle.DefaultWithSecondHeaderRow,
                SimpleHeaders = new List<string>
                {
                    compName,
                    Resources.Distillation_Composition_MolecularMass,
                    Resources.Distillation_Composition_Molar,
                    Resources.Distillation_Composition_Mass
                },
                AdditionalHeaders = new List<string>
                {
                    compName,
                    Resources.Distillation_Composition_MolecularMass,
                    Resources.Distillation_Composition_ContentOfFractions,
                    Resources.Distillation_Composition_ContentOfFractions
                },
                Table = CompositionReportHelper.ToReportTable(composition, new CompositionReportConfig
                {
                    ComponentFractionSortingMode = ReportConfig.ComponentFractionSortingMode,
                    NeedCPlusGroup = ReportConfig.NeedCPlusGroup,
                    GroupIntoCPlusStartFrom = ReportConfig.GroupIntoCPlusStartFrom,
                    ShowAbsoluteErrors = ReportConfig.ShowAbsoluteErrors,
                    RoundFormat = RoundValueFormat
                }),

                XlsxNumericParseWithCkeck = true
            };

            // The sulfur row is added only when a sulfur value exists, after all composition rows.
            if (sulfur != null)
            {
                Cell cell;
                if (ReportConfig.ShowAbsoluteErrors)
                {
                    // With absolute errors on, the value and its delta are combined through
                    // DeltaFormat into one text cell.
                    string message = string.Format(DeltaFormat, sulfur.Value, sulfur.Delta);

                    // ValueString swaps spaces for non-breaking spaces so the value ± delta text
                    // is not wrapped in HTML output, while the cell text keeps normal spaces.
                    cell = new Cell(message, CellStyle.Special, "R") { ValueString = message.Replace(" ", "&nbsp;") };
                }
                else
                {
                    cell = new Cell(sulfur.Value, CellStyle.Special, RoundValueFormat);
                }

                // The row has four cells to match the four headers; the two mass-related columns
                // are left empty.
                subsection.Table.Add(new Cells(Resources.Distillation_Composition_MoleFractionOfTotalSulfur, cell, string.Empty, string.Empty));
            }


            var density = composition.Density;
            // Density is shown only when it is a real non-zero number; NaN and 0 both mean no
            // density row.
            if (!double.IsNaN(density) && density != 0)
            {
                var cell = new Cell(density, CellStyle.Special, RoundValueFormat);
                subsection.Table.Add(new Cells(Resources.Distillation_Composition_Density, cell, string.Empty, string.Empty));
            }
            return subsection;
        }

        /// <summary>
        /// Builds a headerless two-column table of gas factor, condensate mass, degassing-gas
        /// volume and degassing-gas density. Each value falls back to a default when its phase or
        /// composition is missing, so the table always has four rows.
        /// </summary>
        private ReportSubSection GasFactorCalculation(Gost57851_2_2017_Result result, ICompositionCalculatorConfig config)
        {
            var subsection = new ReportSubSection
            {
                Id = "AddCalc",
                Name = Resources.DistillationReportSections_GasFactorCalculation,
                SimpleHeaders = new List<string> { string.Empty, string.Empty },
                Style = TableStyle.DefaultWithoutHeaderRow,
                Table = new ReportTable()
            };

            var format = RoundValueFormat;
            var predefinedGasFactor = config.GasFactor;
            // The measured gas factor wins when present. Otherwise it is 0 if the gas factor was
            // to be calculated from Dg, or the predefined config.GasFactor if not: with no Dg
            // composition, CalculateGdGasFactor false and GasFactor 250, the row shows 250.
            var realGasFactor = result?.DegassingGas?.Composition?.GasFactor ??
                                (config.CalculateGdGasFactor ? 0 : predefinedGasFactor);
            subsection.Table.Add(new Cells(new[]
            {
                new Cell(Resources.DistillationGasFactor, "R"),
                new Cell(realGasFactor, format)
            }));
            // Missing condensate, volume or density values print as 0, not as an empty cell.
            var massDc = result?.DegassedCondensate?.Composition?.Mass ?? 0;
            subsection.Table.Add(new Cells(new[]
            {
                new Cell(Resources.DistillationMassDc, "R"),
                new Cell(massDc, format)
            }));
            var dgVolume = result?.DegassingGas?.Composition?.DgVolume ?? 0;
            subsection.Table.Add(new Cells(new[]
            {
                new Cell(Resources.DistillationVolumeDg, "R"),
                new Cell(dgVolume, format)
            }));
            var dgDensity = result?.DegassingGas?.Composition?.Density ?? 0;
            subsection.Table.Add(new Cells(new[]
            {
                new Cell(Resources.DistillationDensityDg, "R"),
                new Cell(dgDensity, format)
            }));
            return subsection;
        }

        /// <summary>
        /// Builds the physical-characteristics table for the degassing gas. The first six rows come
        /// from the real-gas result. Highlighted headings then open an ideal-gas block and a
        /// real-gas block, each with volumetric combustion heats, relative and absolute density and
        /// the two Wobbe indices.
        /// </summary>
        private ReportSubSection GetPhysicalCharacteristics(Gost57851_2_2017_Result result)
        {
            var subsection = new ReportSubSection
            {
                Id = "AddCalcDg",
                Name = Resources.DistillationReportSections_PhysicalCharacteristics,
                Style = TableStyle.DefaultWithSecondHeaderRow,
                SimpleHeaders = new List<string> { Resources.Gost31369Parameter, Resources.CommonValue },
                Table = new ReportTable()
            };

            var format = RoundValueFormat;
            // Molar mass, compressibility and the molar and mass combustion heats are taken only
            // from the real-gas result and shown once, before the ideal and real blocks.
            subsection.Table.Add(new Cells(new[]
            {
                new Cell(Resources.Distillation_Composition_MolarMass_gmol, "R"),
                new Cell(result.PhysicalCharacteristicsReal.MolarMass.Value, format)
            }));
            subsection.Table.Add(new Cells(new[]
            {
                new Cell(Resources.Gost31369CompressFactor, "R"),
                new Cell(result.PhysicalCharacteristicsReal.CompressFactor.Value, format)
            }));
            subsection.Table.Add(new Cells(new[]
            {
                new Cell(string.Format(Resources.Gost31369HighCombustionHeatMolar21,
                    Resources.Gost31369CombustionHeatMolarSi), "R"),
                new Cell(result.PhysicalCharacteristicsReal.HighCombustionHeatMolar.Value, format)
            }));
            subsection.Table.Add(new Cells(new[]
            {
                new Cell(string.Format(Resources.Gost31369LowCombustionHeatMolar21,
                    Resources.Gost31369CombustionHeatMolarSi), "R"),
                new Cell(result.PhysicalCharacteristicsReal.LowCombustionHeatMolar.Value, format)
            }));
            subsection.Table.Add(new Cells(new[]
            {
                new Cell(string.Format(Resources.Gost31369HighCombustionHeatMass21,
                    Resources.Gost31369CombustionHeatMassSi),
                    "R"),
                new Cell(result.PhysicalCharacteristicsReal.HighCombustionHeatMass.Value, format)
            }));
            subsection.Table.Add(new Cells(new[]
            {
                new Cell(string.Format(Resources.Gost31369LowCombustionHeatMass21,
                    Resources.Gost31369CombustionHeatMassSi),
                    "R"),
                new Cell(result.PhysicalCharacteristicsReal.LowCombustionHeatMass.Value, format)
            }));
            // A highlighted heading row with an empty value cell marks the start of the ideal-gas
            // block.
            subsection.Table.Add(new Cells(new[]
            {
                new Cell(Resources.CommonIdealGas, CellStyle.Highlight, "R"),
                new Cell(string.Empty, "R")
            }));
            // The same six volumetric quantities are listed here from the ideal-gas result and
            // again below from the real-gas result, in the same order.
            subsection.Table.Add(new Cells(new[]
            {
                new Cell(string.Format(Resources.Gost31369HighCombustionHeatVolume21,
                    Resources.Gost31369CombustionHeatVolumeSi),
                    "R"),
                new Cell(result.PhysicalCharacteristicsIdeal.HighCombustionHeatVolume.Value, format)
            }));
            subsection.Table.Add(new Cells(new[]
            {
                new Cell(string.Format(Resources.Gost31369LowCombustionHeatVolume21,
                    Resources.Gost31369CombustionHeatVolumeSi),
                    "R"),
                new Cell(result.PhysicalCharacteristicsIdeal.LowCombustionHeatVolume.Value, format)
            }));
            subsection.Table.Add(new Cells(new[]
            {
                new Cell(Resources.Gost31369DensityRel, "R"),
                new Cell(result.PhysicalCharacteristicsIdeal.DensityRel.Value, format)
            }));
            subsection.Table.Add(new Cells(new[]
            {
                new Cell(Resources.Gost31369DensityAbs, "R"),
                new Cell(result.PhysicalCharacteristicsIdeal.DensityAbs.Value, format)
            }));
            subsection.Table.Add(new Cells(new[]
            {
                new Cell(
                    string.Format(Resources.Gost31369HighWobbe21,
                        Resources.Gost31369CombustionHeatVolumeSi),
                    "R"),
                new Cell(result.PhysicalCharacteristicsIdeal.HighWobbe.Value, format)
            }));
            subsection.Table.Add(new Cells(new[]
            {
                new Cell(string.Format(Resources.Gost31369LowWobbe21,
                    Resources.Gost31369CombustionHeatVolumeSi),
                    "R"),
                new Cell(result.PhysicalCharacteristicsIdeal.LowWobbe.Value, format)
            }));
            // Heading for the real-gas block, built like the ideal-gas heading above.
            subsection.Table.Add(new Cells(new[]
            {
                new Cell(Resources.CommonRealGas, CellStyle.Highlight, "R"),
                new Cell(string.Empty, "R")
            }));
            subsection.Table.Add(new Cells(new[]
            {
                new Cell(string.Format(Resources.Gost31369HighCombustionHeatVolume21,
                    Resources.Gost31369CombustionHeatVolumeSi),
                    "R"),
                new Cell(result.PhysicalCharacteristicsReal.HighCombustionHeatVolume.Value, format)
            }));
            subsection.Table.Add(new Cells(new[]
            {
                new Cell(string.Format(Resources.Gost31369LowCombustionHeatVolume21,
                    Resources.Gost31369CombustionHeatVolumeSi),
                    "R"),
                new Cell(result.PhysicalCharacteristicsReal.LowCombustionHeatVolume.Value, format)
            }));
            subsection.Table.Add(new Cells(new[]
            {
                new Cell(Resources.Gost31369DensityRel, "R"),
                new Cell(result.PhysicalCharacteristicsReal.DensityRel.Value, format)
            }));
            subsection.Table.Add(new Cells(new[]
            {
                new Cell(Resources.Gost31369DensityAbs, "R"),
                new Cell(result.PhysicalCharacteristicsReal.DensityAbs.Value, format)
            }));
            subsection.Table.Add(new Cells(new[]
            {
                new Cell(string.Format(Resources.Gost31369HighWobbe21,
                    Resources.Gost31369CombustionHeatVolumeSi),
                    "R"),
                new Cell(result.PhysicalCharacteristicsReal.HighWobbe.Value, format)
            }));
            subsection.Table.Add(new Cells(new[]
            {
                new Cell(string.Format(Resources.Gost31369LowWobbe21,
                    Resources.Gost31369CombustionHeatVolumeSi),
                    "R"),
                new Cell(result.PhysicalCharacteristicsReal.LowWobbe.Value, format)
            }));
            return subsection;
        }

        /// <summary>
        /// Builds the detailed Ugc table, with one row per fraction showing its Dg, Dc and combined
        /// Ugc values, then a totals row and a molar-mass row. Title and first header follow the
        /// calculation type as in GetCompositionSubSection.
        /// </summary>
        private ReportSubSection GetCommonReportTable(Gost57851_2_2017_Result result)
        {
            string grTableName;
            var compName = Resources.CommonComponent + "\\";
            if (ReportConfig.CalculationType == CompositionCalculationType.ByGroups)
            {
                grTableName = Resources.Distillation_Composition_ComponentGroupComposition;
                compName += Resources.CommonGroup;
            }
            else
            {
                grTableName = Resources.Distillation_Composition_ComponentFractionComposition;
                compName += Resources.CommonFraction;
            }

            // The title is the detailed label, the lower-cased group or fraction composition
            // label, then the Ugc name.
            grTableName = $"{Resources.Distillation_Composition_Detailed} {grTableName.ToLower()} {Resources.Distillation_Composition_UGC}";

            // There are 14 columns: name, molecular mass, four Dg columns (molar, mass, mol count,
            // component mass), four Dc columns in the same order, then Ugc mol count and component
            // mass before Ugc molar and mass fractions. The row builders below follow this order.
            var subsection = new ReportSubSection
            {
                Id = "GrCompDetail",
                Name = grTableName,
                Table = new ReportTable(),
                Style = TableStyle.DefaultWithSecondHeaderRow,
                SimpleHeaders = new List<string>
                {
                    compName,
                    Resources.Distillation_Composition_MolecularMass,
                    Resources.Distillation_Composition_Molar,
                    Resources.Distillation_Composition_Mass,
                    Resources.Distillation_Composition_MolCount,
                    Resources.Distillation_Composition_ComponentMass,
                    Resources.Distillation_Composition_Molar,
                    Resources.Distillation_Composition_Mass,
                    Resources.Distillation_Composition_MolCount,
                    Resources.Distillation_Composition_ComponentMass,
                    Resources.Distillation_Composition_MolCount,
                    Resources.Distillation_Composition_ComponentMass,
                    Resources.Distillation_Composition_Molar,
                    Resources.Distillation_Composition_Mass
                },
                AdditionalHeaders = new List<string>
                {
                    compName,
                    Resources.Distillation_Composition_MolecularMass,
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
                     Resources.Distillation_Composition_UnstableGasCondensate
                }
            };
            var table = subsection.Table;

            // Running totals per block: d for degassing gas, c for degassed condensate, t for the
            // unstable condensate.
            double dXmol = 0;
            double dWmass = 0;
            double dMolCount = 0;
            double dMass = 0;

            double cXmol = 0;
            double cWmass = 0;
            double cMolCount = 0;
            double cMass = 0;

            double tXmol = 0;
            double tWmass = 0;
            double tMolCount = 0;
            double tMass = 0;

            IEnumerable<AverageCompositionFraction> fractions = result.UnstableGasCondensate.Fractions;
            // With Ugc C+ grouping on, fractions that enter the C+ group are removed and the
            // single CPlus aggregate is added in their place, using the Ugc-specific start setting
            // rather than the one used by the other composition tables.
            if (ReportConfig.UgcNeedCPlusGroup)
                fractions = fractions
                    .Where(f => !f.IsEnterToCPlusFraction(ReportConfig.UgcCPlusGroupStartingFrom))
                    .Concat(new[] { result.UnstableGasCondensate.CPlus });

            var comparer = new SortCTFComparer(ReportConfig.ComponentFractionSortingMode);
            // Rows are sorted by SortData with the configured sorting mode, so the CPlus row takes
            // its sorted place instead of staying last.
            fractions = fractions.OrderBy(f => f.SortData, comparer);

            foreach (var item in fractions)
            {
                // Totals are summed over the rows actually shown, so with C+ grouping the
                // aggregate counts once and the grouped fractions are not counted again.
                dXmol += item.DgFraction.Xmol;
                dWmass += item.DgFraction.Wmass;
                dMolCount += item.DgFraction.MolCount;
                dMass += item.DgFraction.Mass;

                cXmol += item.DcFraction.Xmol;
                cWmass += item.DcFraction.Wmass;
                cMolCount += item.DcFraction.MolCount;
                cMass += item.DcFraction.Mass;

                tXmol += item.Xmol;
                tWmass += item.Wmass;
                tMolCount += item.MolCount;
                tMass += item.Mass;

                string name = null;
                // In component-temperature-fraction mode only entries marked as fractions get the
                // fraction prefix. In other modes a name that parses as a carbon-number name gets
                // the group prefix, and any other name is shown unchanged.
                if (ReportConfig.CalculationType == CompositionCalculationType.ByComponentTemperatureFractions)
                {
                    name = item.SortData.IsFraction ? $"{Resources.CommonFraction} {item.Name}" : item.Name;
                }
                else
                {
                    name = DistillationCommonFunctions.TryParseCnName(item.Name, out int c, out bool plus)
                        ? $"{Resources.CommonGroup} {item.Name}"
                        : item.Name;
                }

                var row = new Cells(
                    name,
                    (double.IsNaN(item.MolarMass) ? 0 : item.MolarMass).ToString(RoundMolarMass),

                    item.DgFraction.Xmol.ToString(RoundValueFormat),
                    item.DgFraction.Wmass.ToString(RoundValueFormat),
                    item.DgFraction.MolCount.ToString(RoundValueFormat),
                    item.DgFraction.Mass.ToString(RoundValueFormat),

                    item.DcFraction.Xmol.ToString(RoundValueFormat),
                    item.DcFraction.Wmass.ToString(RoundValueFormat),
                    item.DcFraction.MolCount.ToString(RoundValueFormat),
                    item.DcFraction.Mass.ToString(RoundValueFormat),

                    item.MolCount.ToString(RoundValueFormat),
                    item.Mass.ToString(RoundValueFormat),

                    item.Xmol.ToString(RoundValueFormat),
                    item.Wmass.ToString(RoundValueFormat)
                );
                table.Add(row);
            }

            // The totals row leaves the molecular-mass column empty, since molar masses are not
            // summed, and keeps the 14-column order of the data rows.
            table.Add(new Cells(
                    new Cell(Resources.CommonTotal, CellStyle.Highlight, "R"), string.Empty,
                     dXmol.ToString(RoundValueFormat),
                    dWmass.ToString(RoundValueFormat),
                    dMolCount.ToString(RoundValueFormat),
                    dMass.ToString(RoundValueFormat),

                    cXmol.ToString(RoundValueFormat),
                    cWmass.ToString(RoundValueFormat),
                    cMolCount.ToString(RoundValueFormat),
                    cMass.ToString(RoundValueFormat),

                    tMolCount.ToString(RoundValueFormat),
                    tMass.ToString(RoundValueFormat),

                    tXmol.ToString(RoundValueFormat),
                    tWmass.ToString(RoundValueFormat)
                ));
            // Molar masses sit in the last column of each block: Dg under Dg component mass, Dc
            // under Dc component mass, and Ugc under the Ugc mass fraction. A missing Dg or Dc
            // molar mass gives an empty cell; the Ugc molar mass is always written.
            table.Add(new Cells(new object[]
            {
                Resources.Distillation_Composition_MolarMass_gmol,
                string.Empty,
                string.Empty,
                string.Empty,
                string.Empty,

                result.DegassingGas?.Composition?.MolarMass is null ? new Cell(string.Empty, "R"): new Cell(result.DegassingGas.Composition.MolarMass, RoundValueFormat),
                string.Empty,
                string.Empty,
                string.Empty,
                result.DegassedCondensate?.Composition?.MolarMass is null ? new Cell(string.Empty, "R"): new Cell(result.DegassedCondensate.Composition.MolarMass, RoundValueFormat),

                string.Empty,
                string.Empty,

                string.Empty,
                new Cell(result.UnstableGasCondensate.MolarMass, RoundValueFormat)
            }));
            return subsection;
        }
        #endregion
    }
}
