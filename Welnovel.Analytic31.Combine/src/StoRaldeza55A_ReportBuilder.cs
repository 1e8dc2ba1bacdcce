/*
 * Builds the report sub-sections for a distillation result that has up to three phases: degassing
 * gas, degassed condensate and unstable gas condensate. The constructor fixes the number formats
 * from the config. MakeReportSubSections then hands off to GetReportSubsections, which reads a
 * newline-separated list of section keys from the config, builds each enabled section with the
 * private helpers and stores it in a dictionary by key. A phase whose repeatability has exception
 * messages gets an error section in place of its normal sections, and error sections come first in
 * the output. The remaining sections follow the config's line order, or the dictionary's order
 * when the show-all key is present.
 */
using Welnovel.ReportHelper;
using Welnovel.Chromatogram.Model;
using Welnovel.Analytic31.Combine.Properties;
using Welnovel.Analytic31.Combine.Base;
using System.Collections.Generic;
using System.Linq;
using System;

namespace Welnovel.Analytic31.Combine.Calculations
{
    /// <summary>
    /// Every helper reads one config for the life of the builder. The formats below are fixed at
    /// construction, while the mass-sum messages, the helium message and the repeatability tables
    /// read config.RoundFormat each time they are built.
    /// </summary>
    public class StoRaldeza55A_ReportBuilder
    {
        #region Fields

        /// <summary>
        /// Format for the molar-mass column of the detailed unstable-condensate table; the
        /// constructor gives it the same value as RoundValueFormat.
        /// </summary>
        private readonly string RoundMolarMass;
        /// <summary>
        /// Format for the composition, gas-factor, physical-characteristics and detailed tables,
        /// and for the sulfur and density cells.
        /// </summary>
        private readonly string RoundValueFormat;
        /// <summary>
        /// Composite format for a value followed by its absolute error. With RoundFormat "F4" it
        /// becomes "{0:F4} ± {1:F4}", so 0.0123 and 0.0004 print as "0.0123 ± 0.0004" under a
        /// culture with a dot decimal separator.
        /// </summary>
        private readonly string DeltaFormat;

        #endregion Fields

        #region Ctors

        /// <summary>
        /// ReportConfig is assigned first. When ReportExt.IsNotRound is set, both formats become
        /// "R", the .NET round-trip format, so numbers print at full precision; otherwise both take
        /// config.RoundFormat.
        /// </summary>
        public StoRaldeza55A_ReportBuilder(StoRaldeza55A_Config config)
        {
            ReportConfig = config;
            RoundMolarMass = ReportExt.IsNotRound ? "R" : config.RoundFormat;
            RoundValueFormat = ReportExt.IsNotRound ? "R" : config.RoundFormat;
            DeltaFormat = "{0:" + RoundValueFormat + "} ± {1:" + RoundValueFormat + "}";
        }

        #endregion Ctors    

        #region Properties

        /// <summary>
        /// Shared by every helper. Before each composition table, GetReportSubsections calls
        /// DefineCPlusGroup on it for that phase, and GetCompositionSubSection then reads
        /// NeedCPlusGroup and GroupIntoCPlusStartFrom from it, so those calls stay just before each
        /// table is built.
        /// </summary>
        private StoRaldeza55A_Config ReportConfig { get; }       

        #endregion Properties

        #region Public methods

        /// <summary>
        /// distillationResult is dereferenced without a null check, so it must be non-null. Each of
        /// its three phase parts may be null and then adds no sections. config is used only by the
        /// gas-factor table.
        /// </summary>
        public IEnumerable<ReportSubSection> MakeReportSubSections(string calcName, CombineData data, CombineSettings commonSettings, StoRaldeza55A_Result distillationResult, ICompositionCalculatorConfig config)
            => GetReportSubsections(calcName, data, commonSettings, distillationResult, config);

        #endregion Public methods

        #region Private Methods

        /// <summary>
        /// Builds each enabled section once, keyed by its section name, then orders the keyed
        /// sections after any exception sections. A key that is listed but whose data is missing
        /// simply produces nothing.
        /// </summary>
        private List<ReportSubSection> GetReportSubsections(string calcName, CombineData data, CombineSettings commonSettings, StoRaldeza55A_Result result, ICompositionCalculatorConfig config)
        {
            // One key per line. The split is on '\n' only, and each line is compared verbatim with
            // the dictionary keys, so a section is enabled only when a line equals its key
            // exactly.
            string[] commonReportShowSections = ReportConfig.CommonReportSections.Split(new[] { '\n' });

            // The show-all key enables every section. It also makes the final ordering follow the
            // dictionary instead of the line order.
            bool showAll = commonReportShowSections.Contains("CommonReportShowAll");
            // dictionary collects the keyed sections for ordering at the end. reportSubSections
            // first receives the exception sections, so these precede everything else and do not
            // depend on the key list.
            Dictionary<string, List<ReportSubSection>> dictionary = new Dictionary<string, List<ReportSubSection>>();
            List<ReportSubSection> reportSubSections = new List<ReportSubSection>();
            if (showAll || commonReportShowSections.Contains("CommonSettings"))
                dictionary.Add("CommonSettings",
                    new List<ReportSubSection>
                    {
                        CombineHelper.GetCalculationSettingsForReport(commonSettings, calcName,
                            new[] { nameof(CombineConstants.Gost57851Keys) })
                    });
            if (showAll || commonReportShowSections.Contains("CommonChromatograms"))
                dictionary.Add("CommonChromatograms", new List<ReportSubSection> { DistillationBaseReportBuilder.GetCommonChromatogramInfo(data, result.WarningMessages) });
            // The gas-factor table is built when at least one measured phase exists. Values that
            // are missing inside it fall back to defaults in GasFactorCalculation.
            if (showAll || commonReportShowSections.Contains("DistillationReportSections_GasFactorCalculation"))
            {
                if (result.DegassingGas != null || result.DegassedCondensate != null)
                {
                    ReportSubSection addCalcSection = GasFactorCalculation(result, config);
                    dictionary.Add("DistillationReportSections_GasFactorCalculation", new List<ReportSubSection> { addCalcSection });
                }
            }
            // For a degassing gas whose repeatability has exception messages, only the error
            // section is produced; its repeatability, composition and physical-characteristics
            // sections are all skipped.
            if (result.DegassingGas != null)
            {
                ReportSubSection exceptionSubSection = GetExceptions(result.DegassingGas.Repeatability);
                if (exceptionSubSection != null)
                {
                    // The gas error section is named after the phase's short name, while the
                    // condensate error section below is left without a name.
                    exceptionSubSection.Name = result.DegassingGas.ShortName;
                    reportSubSections.Add(exceptionSubSection);
                }
                else
                {
                    if (showAll || commonReportShowSections.Contains("DistillationReportSections_DegassingGasRepeatability"))
                    {
                        // Sum of unnormalized concentrations, which is expected to lie near 100.
                        double massSumBy100 = result.DegassingGas.Repeatability.SumUnnormConcentrations;
                        // The format receives the sum rounded with config.RoundFormat, the molar
                        // label and the literal 5, the same margin around 100 that the bounds
                        // below use.
                        string repeatabilityMessage = string.Format(
                            Resources.Distillation_Repeatability_AverageMassSumCheckMessage,
                            massSumBy100.ToString(ReportConfig.RoundFormat),
                            Resources.Distillation_Repeatability_Molar,
                            5);
                        // A sum outside 95..105 is shown in error font. For example, 94.8 and
                        // 105.2 are flagged, while 95 and 105 themselves are not.
                        CellStyle repeatabilityStyle = massSumBy100 < 95 || massSumBy100 > 105
                            ? CellStyle.ErrorFontCell
                            : CellStyle.None;
                        // The gas mass-sum row goes to the repeatability helper in the same
                        // argument position that the condensate branch uses for its own mass-sum
                        // row.
                        Cells DcRows = new Cells
                        {
                            new Cell(repeatabilityMessage, repeatabilityStyle, "R")
                        };
                        // A NaN helium content prints as "-" instead of a number.
                        double heliumContent = result.DegassingGas.Repeatability.Helium;
                        string dgHeliumMessage = string.Format(Resources.DistillationHelium,
                            double.IsNaN(heliumContent) ? "-" :
                                    heliumContent.ToString(ReportConfig.RoundFormat));
                        Cells DgRows = new Cells
                        {
                            new Cell(dgHeliumMessage, "R")
                        };
                        // "Dg" is the id suffix for gas sections. ToList materializes the result
                        // because the dictionary stores lists.
                        var dgRepeatabilityReports = RepeatabilityReportHelper.ToReport(
                            result.DegassingGas.Repeatability,
                            "Dg",
                            result.DegassingGas.ShortName,
                            new RepeatabilityReportConfig
                            {
                                CalculationType = ReportConfig.CalculationType,
                                ComponentFractionSortingMode = ReportConfig.ComponentFractionSortingMode,
                                RoundFormat = ReportConfig.RoundFormat
                            },
                            DcRows, DgRows)
                            .ToList();
                        dictionary.Add("DistillationReportSections_DegassingGasRepeatability", dgRepeatabilityReports);
                    }
                    if (showAll || commonReportShowSections.Contains("DistillationReportSections_DegassingGasComposition"))
                    {
                        // Called on the shared config for the gas type right before the
                        // composition table reads its C+ settings.
                        ReportConfig.DefineCPlusGroup(StoRaldeza55AGasType.Dg);
                        ReportSubSection compositionSection = GetCompositionSubSection(
                            result.DegassingGas.Composition, "Dg", result.DegassingGas.ShortName, result.DegassingGas.Sulfur);
                        List<ReportSubSection> compositionSections = new List<ReportSubSection>
                        {
                            compositionSection,
                        };                      
                        dictionary.Add("DistillationReportSections_DegassingGasComposition", compositionSections);
                    }
                    // The short physical-characteristics section needs both the ideal and the real
                    // result. If either is missing, the section is left out even when its key is
                    // listed.
                    if ((showAll || commonReportShowSections.Contains("DistillationReportSections_PhysicalCharacteristicsShort"))
                        && result.PhysicalCharacteristicsIdeal != null && result.PhysicalCharacteristicsReal != null)
                    {
                        ReportSubSection physicalCharacteristicsSection = GetPhysicalCharacteristics(result);
                        dictionary.Add("DistillationReportSections_PhysicalCharacteristicsShort", new List<ReportSubSection> { physicalCharacteristicsSection });
                    }
                }             
            }
            if (result.DegassedCondensate != null)
            {
                // Same exception rule as for the gas: an error section replaces the condensate's
                // repeatability and composition sections.
                ReportSubSection exceptionSubSection = GetExceptions(result.DegassedCondensate.Repeatability);
                if (exceptionSubSection != null)
                {
                    reportSubSections.Add(exceptionSubSection);
                }
                else
                {
                    if (showAll || commonReportShowSections.Contains("DistillationReportSections_DegassedCondensateRepeatability"))
                    {
                        // Condensate rows may stay empty. The mass-sum check applies only when the
                        // response factors are absolute (unnormalized concentrations).
                        Cells DcRows = new Cells();
                        if (ReportConfig.DcResponseFactor == DistillationResponseFactor.Absolute)
                        {
                            double massSumBy100 = result.DegassedCondensate.Repeatability.SumUnnormConcentrations;
                            // With mass calibration units, the message names mass (lower-cased)
                            // instead of molar. The range check is the same 95..105 as for the
                            // gas.
                            string repeatabilityMessage = string.Format(
                                Resources.Distillation_Repeatability_AverageMassSumCheckMessage,
                                massSumBy100.ToString(ReportConfig.RoundFormat),
                                ReportConfig.DcCalibrationUnits == DistillationCalibrationUnits.Mass ?
                                    Resources.CommonMass.ToLower() :
                                    Resources.Distillation_Repeatability_Molar,
                                5);
                            CellStyle repeatabilityStyle = massSumBy100 < 95 || massSumBy100 > 105
                                ? CellStyle.ErrorFontCell
                                : CellStyle.None;
                            DcRows.Add(new Cell(repeatabilityMessage, repeatabilityStyle, "R"));
                        }
                        // Unlike the gas call, no second row set is passed here: the last argument
                        // is null where the gas passes its helium row.
                        var dcRepeatabilityReports = RepeatabilityReportHelper.ToReport(
                            result.DegassedCondensate.Repeatability,
                            "Dc",
                            result.DegassedCondensate.ShortName,
                            new RepeatabilityReportConfig
                            {
                                CalculationType = ReportConfig.CalculationType,
                                ComponentFractionSortingMode = ReportConfig.ComponentFractionSortingMode,
                                RoundFormat = ReportConfig.RoundFormat
                            },
                            DcRows, null)
                            .ToList();
                        dictionary.Add("DistillationReportSections_DegassedCondensateRepeatability", dcRepeatabilityReports);
                    }
                    if (showAll || commonReportShowSections.Contains("DistillationReportSections_DegassedCondensateComposition"))
                    {
                        // Called on the shared config for the condensate type, so the C+ settings
                        // applied to the gas table do not carry over to this table.
                        ReportConfig.DefineCPlusGroup(StoRaldeza55AGasType.Dc);
                        ReportSubSection compositionSection = GetCompositionSubSection(
                            result.DegassedCondensate.Composition, "Dc", result.DegassedCondensate.ShortName, result.DegassedCondensate.Sulfur);
                        List<ReportSubSection> compositionSections = new List<ReportSubSection>
                        {
                            compositionSection,
                        };
                        dictionary.Add("DistillationReportSections_DegassedCondensateComposition", compositionSections);
                    }
                }
            }
            if(result.UnstableGasCondensate != null)
            {
                if (showAll || commonReportShowSections.Contains("DistillationReportSections_UnstableGasCondensateComposition"))
                {
                    // Called on the shared config for the unstable-condensate type before its
                    // composition table.
                    ReportConfig.DefineCPlusGroup(StoRaldeza55AGasType.Ugc);

                    // No sulfur value is passed, so this table never gets a sulfur row; only the
                    // density row can follow the fractions.
                    ReportSubSection unstableGasCondensate = GetCompositionSubSection(
                        result.UnstableGasCondensate, "Ugc", Resources.Distillation_Composition_UGC, null);
                    List<ReportSubSection> compositionSections = new List<ReportSubSection>
                    {
                        unstableGasCondensate,
                    };
                    dictionary.Add("DistillationReportSections_UnstableGasCondensateComposition", compositionSections);
                }
                // The detailed table is built from the unstable-condensate fractions, each of
                // which carries its gas and condensate parts. It does not call DefineCPlusGroup
                // because it reads its own Ugc C+ settings.
                if (showAll || commonReportShowSections.Contains("DistillationReportSections_UnstableGasCondensateDetailedComposition"))
                {
                    List<ReportSubSection> compositionSections = new List<ReportSubSection>
                    {
                        GetCommonReportTable(result),
                    };
                    dictionary.Add("DistillationReportSections_UnstableGasCondensateDetailedComposition", compositionSections);
                }
            }            
            // Without show-all, GroupJoin yields one entry per key line, in line order. A line
            // with no built section yields a default pair whose Value is null, and that entry is
            // dropped. A key listed twice emits its sections twice. For example, the lines
            // "CommonChromatograms" then "CommonSettings" put the chromatograms first. With
            // show-all, every built section is appended in the dictionary's enumeration order.
            if (!showAll)
                reportSubSections.AddRange(
                    commonReportShowSections
                        .GroupJoin(dictionary,
                            DistillationCommonFunctions.IdentityFunction,
                            kvp => kvp.Key,
                            (sectionKey, kvps) => kvps.FirstOrDefault().Value)
                        .Where(v => v != null)
                        .SelectMany(DistillationCommonFunctions.IdentityFunction));
            else
                reportSubSections.AddRange(
                    dictionary.Values
                        .SelectMany(DistillationCommonFunctions.IdentityFunction));           
            return reportSubSections;
        }

        /// <summary>
        /// Returns null when there are no messages (null or empty list), which callers treat as the
        /// signal to build the normal sections. Otherwise it returns one error cell per message in
        /// a section with Id "Ctrl".
        /// </summary>
        private static ReportSubSection GetExceptions(IRepeatabilityResult result)
        {
            if (result.ExceptionMessages == null || !result.ExceptionMessages.Any())
            {
                return null;
            }
            ReportSubSection exceptionSubSection = new ReportSubSection
            {
                Id = "Ctrl"
            };
            foreach (string excMessage in result.ExceptionMessages)
            {
                exceptionSubSection.Messages.AddCellError(excMessage);
            }
            return exceptionSubSection;
        }

        /// <summary>
        /// Builds one phase's composition table. addId keeps the Ids distinct: "Dg" gives
        /// "GrCompDg". A null sulfur skips the sulfur row.
        /// </summary>
        private ReportSubSection GetCompositionSubSection(ICompositionResult composition, string addId, string name, DeltaValue sulfur)
        {
            string compositionLabel;
            // The first column header is the component word, a backslash, and then either the
            // group or the fraction word, chosen by the calculation type.
            string firstComponentColumnName = Resources.CommonComponent + "\\";
            if (ReportConfig.CalculationType == CompositionCalculationType.ByGroups)
            {
                compositionLabel = Resources.Distillation_Composition_ComponentGroupComposition;
                firstComponentColumnName += Resources.CommonGroup;
            }
            else
            {
                compositionLabel = Resources.Distillation_Composition_ComponentFractionComposition;
                firstComponentColumnName += Resources.CommonFraction;
            }
            // The phase name is appended to the label, so a gas table reads as the composition
            // label followed by the gas short name.
            compositionLabel += " " + name;
            // AdditionalHeaders lines up with SimpleHeaders column by column and repeats the
            // content-of-fractions caption over the molar and mass columns. The C+ grouping
            // settings come from the shared config as set by the last DefineCPlusGroup call.
            var response = new ReportSubSection
            {
                Id = "GrComp" + addId,
                Name = compositionLabel,
                Style = TableStyle.Double,
                SimpleHeaders = new List<string>
                                {
                                    firstComponentColumnName,
                                    Resources.Distillation_Composition_MolecularMass,
                                    Resources.Distillation_Composition_Molar,
                                    Resources.Distillation_Composition_Mass,
                                },
                AdditionalHeaders = new List<string>
                                {
                                    firstComponentColumnName,
                                    Resources.Distillation_Composition_MolecularMass,
                                    Resources.Distillation_Composition_ContentOfFractions,
                                    Resources.Distillation_Composition_ContentOfFractions,
                                },
                Table = CompositionReportHelper.ToReportTable(composition, new CompositionReportConfig
                {
                    ComponentFractionSortingMode = ReportConfig.ComponentFractionSortingMode,
                    NeedCPlusGroup = ReportConfig.NeedCPlusGroup,
                    GroupIntoCPlusStartFrom = ReportConfig.GroupIntoCPlusStartFrom,
                    ShowAbsoluteErrors = ReportConfig.ShowAbsoluteErrors,
                    RoundFormat = RoundValueFormat,
                }),
                XlsxNumericParseWithCkeck = true
            };
            // The sulfur row is added after the rows from CompositionReportHelper.ToReportTable,
            // so it follows the fraction rows.
            if (sulfur != null)
            {
                Cell sulfurCell;
                if (ReportConfig.ShowAbsoluteErrors)
                {
                    // With absolute errors shown, the value and its delta become one text cell.
                    // The HTML value string replaces every space with &nbsp;, so the number, the ±
                    // sign and the delta stay on one line.
                    var sulfurText = string.Format(DeltaFormat, sulfur.Value, sulfur.Delta);
                    // Spaces are replaced with &nbsp; in the HTML value so the value and its delta
                    // do not wrap apart.
                    sulfurCell = new Cell(sulfurText, CellStyle.ColumnSpanToEnd, "R") { ValueString = sulfurText.Replace(" ", "&nbsp;"), };
                }
                else
                {
                    // Without errors, the cell holds the raw number and is formatted with
                    // RoundValueFormat.
                    sulfurCell = new Cell(sulfur.Value, CellStyle.ColumnSpanToEnd, RoundValueFormat);
                }
                // Four cells match the four header columns; the value cell carries ColumnSpanToEnd
                // and is followed by two empty strings.
                response.Table.Add(new Cells(new object[]
                {
                    Resources.Distillation_Composition_MoleFractionOfTotalSulfur,
                    sulfurCell,
                    string.Empty,
                    string.Empty
                }));
            }
            double density = composition.Density;
            // The density row is added only for a usable value; both NaN and 0 count as not
            // available, so a zero density never prints.
            if (!double.IsNaN(density) && density != 0)
            {
                var densityCell = new Cell(density, CellStyle.ColumnSpanToEnd, RoundValueFormat);
                response.Table.Add(new Cells(new object[]
                {
                    Resources.Distillation_Composition_Density,
                    densityCell,
                    string.Empty,
                    string.Empty
                }));
            }
            return response;
        }

        /// <summary>
        /// Builds a two-column table with four rows: gas factor, condensate mass, gas volume and
        /// gas density. A value whose source is missing prints as 0 and keeps its row.
        /// </summary>
        private ReportSubSection GasFactorCalculation(StoRaldeza55A_Result result, ICompositionCalculatorConfig config)
        {
            var response = new ReportSubSection
            {
                Id = "AddCalc",
                Name = Resources.DistillationReportSections_GasFactorCalculation,
                SimpleHeaders = new List<string>() { string.Empty, string.Empty },
                Style = TableStyle.VerticalTable,
                Table = new ReportTable()
            };
            string dr = RoundValueFormat;
            double defaultGasFactor = config.GasFactor;
            // The gas factor is taken from the gas composition when that chain is present.
            // Otherwise it is 0 if CalculateGdGasFactor is set, or config.GasFactor if not. For
            // example, with no degassing gas, CalculateGdGasFactor false and config.GasFactor 120,
            // the cell shows 120.
            double gasFactor = result?.DegassingGas?.Composition?.GasFactor ?? (config.CalculateGdGasFactor ? 0 : defaultGasFactor);
            response.Table.Add(new Cells
            {
                new Cell(Resources.DistillationGasFactor, "R"),
                new Cell(gasFactor, dr)
            });
            // Condensate mass is 0 when there is no condensate composition.
            double massDc = result?.DegassedCondensate?.Composition?.Mass ?? 0;
            response.Table.Add(new Cells
            {
                new Cell(Resources.DistillationMassDc, "R"),
                new Cell(massDc, dr)
            });
            // Gas volume and gas density below are 0 when there is no gas composition, as happens
            // when only the condensate was measured.
            double volumeDg = result?.DegassingGas?.Composition?.DgVolume ?? 0;
            response.Table.Add(new Cells
            {
                new Cell(Resources.DistillationVolumeDg, "R"),
                new Cell(volumeDg, dr)
            });
            double densityDg =  result?.DegassingGas?.Composition?.Density ?? 0;
            response.Table.Add(new Cells
            {
                new Cell(Resources.DistillationDensityDg, "R"),
                new Cell(densityDg, dr)
            });
            return response;
        }

        /// <summary>
        /// The caller calls this only when both the ideal and the real results are non-null, since
        /// every row reads .Value from one of them without a check.
        /// </summary>
        private ReportSubSection GetPhysicalCharacteristics(StoRaldeza55A_Result result)
        {
            var response = new ReportSubSection
            {
                Name = Resources.DistillationReportSections_PhysicalCharacteristics,
                Style = TableStyle.Double,
                SimpleHeaders = new List<string>
                {
                    Resources.Gost31369Parameter,
                    Resources.CommonValue
                },
                Table = new ReportTable()
            };

            string dr = RoundValueFormat;
            // The first six rows come from the real-gas result: molar mass, compressibility
            // factor, and the molar and mass combustion heats. Volume-based values follow under
            // the ideal and then the real caption rows.
            response.Table.Add(new Cells
            {
                new Cell(Resources.Distillation_Composition_MolarMass_gmol, "R"),
                new Cell(result.PhysicalCharacteristicsReal.MolarMass.Value, dr),
            });
            response.Table.Add(new Cells
            {
                new Cell(Resources.Gost31369CompressFactor, "R"),
                new Cell(result.PhysicalCharacteristicsReal.CompressFactor.Value, dr),
            });
            response.Table.Add(new Cells
            {
                new Cell(string.Format(Resources.Gost31369HighCombustionHeatMolar21, Resources.Gost31369CombustionHeatMolarSi), "R"),
                new Cell(result.PhysicalCharacteristicsReal.HighCombustionHeatMolar.Value, dr),
            });
            response.Table.Add(new Cells
            {
                new Cell(string.Format(Resources.Gost31369LowCombustionHeatMolar21, Resources.Gost31369CombustionHeatMolarSi), "R"),
                new Cell(result.PhysicalCharacteristicsReal.LowCombustionHeatMolar.Value, dr),
            });
            response.Table.Add(new Cells
            {
                new Cell(string.Format(Resources.Gost31369HighCombustionHeatMass21, Resources.Gost31369CombustionHeatMassSi), "R"),
                new Cell(result.PhysicalCharacteristicsReal.HighCombustionHeatMass.Value, dr),
            });
            response.Table.Add(new Cells
            {
                new Cell(string.Format(Resources.Gost31369LowCombustionHeatMass21, Resources.Gost31369CombustionHeatMassSi), "R"),
                new Cell(result.PhysicalCharacteristicsReal.LowCombustionHeatMass.Value, dr),
            });
            // Caption row for the ideal-gas block. The caption cell spans the columns, and an
            // empty second cell keeps two cells per row.
            response.Table.Add(new Cells
            {
                new Cell(Resources.CommonIdealGas, CellStyle.ColumnSpan, "R"),
                new Cell(string.Empty, "R"),
            });
            // The ideal block holds the volume combustion heats, relative and absolute density,
            // and the high and low Wobbe values.
            response.Table.Add(new Cells
            {
                new Cell(string.Format(Resources.Gost31369HighCombustionHeatVolume21, Resources.Gost31369CombustionHeatVolumeSi), "R"),
                new Cell(result.PhysicalCharacteristicsIdeal.HighCombustionHeatVolume.Value, dr),
            });
            response.Table.Add(new Cells
            {
                new Cell(string.Format(Resources.Gost31369LowCombustionHeatVolume21, Resources.Gost31369CombustionHeatVolumeSi), "R"),
                new Cell(result.PhysicalCharacteristicsIdeal.LowCombustionHeatVolume.Value, dr),
            });
            response.Table.Add(new Cells
            {
                new Cell(Resources.Gost31369DensityRel, "R"),
                new Cell(result.PhysicalCharacteristicsIdeal.DensityRel.Value, dr),
            });
            response.Table.Add(new Cells
            {
                new Cell(Resources.Gost31369DensityAbs, "R"),
                new Cell(result.PhysicalCharacteristicsIdeal.DensityAbs.Value, dr),
            });
            response.Table.Add(new Cells
            {
                new Cell(string.Format(Resources.Gost31369HighWobbe21, Resources.Gost31369CombustionHeatVolumeSi), "R"),
                new Cell(result.PhysicalCharacteristicsIdeal.HighWobbe.Value, dr),
            });
            response.Table.Add(new Cells
            {
                new Cell(string.Format(Resources.Gost31369LowWobbe21, Resources.Gost31369CombustionHeatVolumeSi), "R"),
                new Cell(result.PhysicalCharacteristicsIdeal.LowWobbe.Value, dr),
            });
            // Caption row for the real-gas block, which repeats the same six quantities from the
            // real result.
            response.Table.Add(new Cells
            {
                new Cell(Resources.CommonRealGas, CellStyle.ColumnSpan, "R"),
                new Cell(string.Empty, "R"),
            });
            response.Table.Add(new Cells
            {
                new Cell(string.Format(Resources.Gost31369HighCombustionHeatVolume21, Resources.Gost31369CombustionHeatVolumeSi), "R"),
                new Cell(result.PhysicalCharacteristicsReal.HighCombustionHeatVolume.Value, dr),
            });
            response.Table.Add(new Cells
            {
                new Cell(string.Format(Resources.Gost31369LowCombustionHeatVolume21, Resources.Gost31369CombustionHeatVolumeSi), "R"),
                new Cell(result.PhysicalCharacteristicsReal.LowCombustionHeatVolume.Value, dr),
            });
            response.Table.Add(new Cells
            {
                new Cell(Resources.Gost31369DensityRel, "R"),
                new Cell(result.PhysicalCharacteristicsReal.DensityRel.Value, dr),
            });
            response.Table.Add(new Cells
            {
                new Cell(Resources.Gost31369DensityAbs, "R"),
                new Cell(result.PhysicalCharacteristicsReal.DensityAbs.Value, dr),
            });
            response.Table.Add(new Cells
            {
                new Cell(string.Format(Resources.Gost31369HighWobbe21, Resources.Gost31369CombustionHeatVolumeSi), "R"),
                new Cell(result.PhysicalCharacteristicsReal.HighWobbe.Value, dr),
            });
            response.Table.Add(new Cells
            {
                new Cell(string.Format(Resources.Gost31369LowWobbe21, Resources.Gost31369CombustionHeatVolumeSi), "R"),
                new Cell(result.PhysicalCharacteristicsReal.LowWobbe.Value, dr),
            });
            return response;
        }

        /// <summary>
        /// Builds the 14-column detailed table. After the name and molecular-mass columns come
        /// three blocks of four numeric columns, for gas, condensate and unstable condensate,
        /// followed by a totals row and a molar-mass row.
        /// </summary>
        private ReportSubSection GetCommonReportTable(StoRaldeza55A_Result result)
        {
            #region Header            
            string compositionLabel;
            string firstComponentColumnName = Resources.CommonComponent + "\\";
            // The header text is chosen by calculation type the same way as in
            // GetCompositionSubSection.
            if (ReportConfig.CalculationType == CompositionCalculationType.ByGroups)
            {
                compositionLabel = Resources.Distillation_Composition_ComponentGroupComposition;
                firstComponentColumnName += Resources.CommonGroup;
            }
            else
            {
                compositionLabel = Resources.Distillation_Composition_ComponentFractionComposition;
                firstComponentColumnName += Resources.CommonFraction;
            }
            // For example, the label reads as the detailed word, then the lower-cased group- or
            // fraction-composition label, then the unstable-condensate caption.
            compositionLabel = Resources.Distillation_Composition_Detailed + " " + compositionLabel.ToLower() + " " + Resources.Distillation_Composition_UGC;
            // The gas and condensate blocks list molar, mass, mol count and component mass, while
            // the unstable-condensate block lists mol count and component mass first; the row
            // cells below follow the same order.
            var response = new ReportSubSection
            {
                Id = "GrCompDetail",
                Name = compositionLabel,
                Table = new ReportTable(),
                Style = TableStyle.Double,
                SimpleHeaders = new List<string>
                {
                    firstComponentColumnName,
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
                    Resources.Distillation_Composition_Mass,
                },
                AdditionalHeaders = new List<string>
                {
                    firstComponentColumnName,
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
            #endregion Header

            #region Table
            // Twelve running totals, one per numeric column except molecular mass, summed over
            // exactly the rows that are shown.
            var rt = response.Table;
            double xmolDg = 0;
            double wmassDg = 0;
            double molCountDg = 0;
            double massDg = 0;
            double xmolDc = 0;
            double wmassDc = 0;
            double molCountDc = 0;
            double massDc = 0;
            double xmol = 0;
            double wmass = 0;
            double molCount = 0;
            double mass = 0;
            IEnumerable<AverageCompositionFraction> fractions = result.UnstableGasCondensate.Fractions;
            // With C+ grouping on, every fraction that falls into the group from
            // UgcCPlusGroupStartingFrom is removed and the single CPlus aggregate is appended. The
            // grouped fractions are therefore neither listed nor added to the totals separately.
            if (ReportConfig.UgcNeedCPlusGroup)
            {
                fractions = fractions
                    .Where(f => !f.IsEnterToCPlusFraction(ReportConfig.UgcCPlusGroupStartingFrom))
                    .Concat(new[] { result.UnstableGasCondensate.CPlus });
            }
            var fractionSortingComparer = new SortCTFComparer(ReportConfig.ComponentFractionSortingMode);
            // Sorting uses SortData with a comparer built from the sorting mode. It is applied
            // after the C+ step, so the CPlus row is sorted together with the rest.
            fractions = fractions.OrderBy(f => f.SortData, fractionSortingComparer);
            foreach (AverageCompositionFraction fr in fractions)
            {
                // The query is enumerated only once, by this loop, so filtering and sorting happen
                // here.
                xmolDg += fr.DgFraction.Xmol;
                wmassDg += fr.DgFraction.Wmass;
                molCountDg += fr.DgFraction.MolCount;
                massDg += fr.DgFraction.Mass;
                xmolDc += fr.DcFraction.Xmol;
                wmassDc += fr.DcFraction.Wmass;
                molCountDc += fr.DcFraction.MolCount;
                massDc += fr.DcFraction.Mass;
                xmol += fr.Xmol;
                wmass += fr.Wmass;
                molCount += fr.MolCount;
                mass += fr.Mass;
                // Name prefix rule: by groups, an entry whose SortData marks it as a fraction gets
                // the fraction word prefixed. Otherwise, a name that TryParseCnName accepts gets
                // the group word prefixed. Every other name is shown as is.
                string fractionName = ReportConfig.CalculationType == CompositionCalculationType.ByGroups ?
                    fr.SortData.IsFraction ? Resources.CommonFraction + " " + fr.Name : fr.Name :
                    DistillationCommonFunctions.TryParseCnName(fr.Name, out int n, out bool isN) ?
                        Resources.CommonGroup + " " + fr.Name : fr.Name;
                // A NaN molar mass prints as 0 using RoundMolarMass. All other cells are
                // pre-formatted strings in header order.
                Cells Row = new Cells(new[]
                {
                    fractionName,
                    (double.IsNaN(fr.MolarMass) ? 0d : fr.MolarMass).ToString(RoundMolarMass),
                    fr.DgFraction.Xmol.ToString(RoundValueFormat),
                    fr.DgFraction.Wmass.ToString(RoundValueFormat),
                    fr.DgFraction.MolCount.ToString(RoundValueFormat),
                    fr.DgFraction.Mass.ToString(RoundValueFormat),
                    fr.DcFraction.Xmol.ToString(RoundValueFormat),
                    fr.DcFraction.Wmass.ToString(RoundValueFormat),
                    fr.DcFraction.MolCount.ToString(RoundValueFormat),
                    fr.DcFraction.Mass.ToString(RoundValueFormat),
                    fr.MolCount.ToString(RoundValueFormat),
                    fr.Mass.ToString(RoundValueFormat),
                    fr.Xmol.ToString(RoundValueFormat),
                    fr.Wmass.ToString(RoundValueFormat)    
                });
                rt.Add(Row);
            }
            // итого
            rt.Add(new Cells(new object[]
            {
                new Cell(Resources.CommonTotal, CellStyle.ColumnSpan, "R"),
                string.Empty,
                xmolDg.ToString(RoundValueFormat),
                wmassDg.ToString(RoundValueFormat),
                molCountDg.ToString(RoundValueFormat),
                massDg.ToString(RoundValueFormat),
                xmolDc.ToString(RoundValueFormat),
                wmassDc.ToString(RoundValueFormat),
                molCountDc.ToString(RoundValueFormat),
                massDc.ToString(RoundValueFormat),
                molCount.ToString(RoundValueFormat),
                mass.ToString(RoundValueFormat),
                xmol.ToString(RoundValueFormat),
                wmass.ToString(RoundValueFormat),
            }));
            // Молярная масса
            rt.Add(new Cells(new object[]
            {
                Resources.Distillation_Composition_MolarMass_gmol,
                string.Empty,
                string.Empty,
                string.Empty,
                string.Empty,
                result.DegassingGas?.Composition?.MolarMass == null ? new Cell(string.Empty, "R") : new Cell(result.DegassingGas.Composition.MolarMass, RoundValueFormat),
                string.Empty,
                string.Empty,
                string.Empty,
                result.DegassedCondensate?.Composition?.MolarMass == null ? new Cell(string.Empty, "R") : new Cell(result.DegassedCondensate.Composition.MolarMass, RoundValueFormat),
                string.Empty,
                string.Empty,
                string.Empty,
                new Cell(result.UnstableGasCondensate.MolarMass, RoundValueFormat),
            }));
            #endregion Table
            // Before returning, the table gets a totals row whose caption spans into the empty
            // molecular-mass column, and a molar-mass row. The molar-mass row puts each phase's
            // value in the last column of that phase's block. The gas and condensate cells stay
            // empty when that composition is missing, while the unstable-condensate molar mass is
            // always written.
            return response;
        }
        #endregion Private Methods
    }
}
