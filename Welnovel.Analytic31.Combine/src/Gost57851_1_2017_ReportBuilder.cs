/*
 * Builds the report subsections for a distillation result: common settings, chromatogram info,
 * repeatability, separation-gas composition, physical characteristics and, in extended mode, a
 * peak table. The constructor fixes the number formats once from the config, or uses "R" when
 * ReportExt.IsNotRound is set. MakeReportSubSections hands off to GetReportSubsections. That
 * method builds each wanted section into a dictionary keyed by section name, then emits them in
 * the config's listed order or, for "show all", in dictionary order. When the degassing gas's
 * repeatability carries exception messages, an error section takes the place of all gas-specific
 * sections.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Welnovel.Analytic31.Combine.Base;
using Welnovel.Analytic31.Combine.Properties;
using Welnovel.Chromatogram.Manager;
using Welnovel.Chromatogram.Model;
using Welnovel.ReportHelper;
using Welnovel.Reference;

namespace Welnovel.Analytic31.Combine.Calculations
{
    public class Gost57851_1_2017_ReportBuilder
    {
        private readonly string RoundMolarMass;
        /// <summary>
        /// .NET numeric format string used for composition, sulfur, density and
        /// physical-characteristic values. "R" is the round-trip format, so unrounded mode prints
        /// full precision.
        /// </summary>
        private readonly string RoundValueFormat;
        /// <summary>
        /// Composite format for "value ± delta". For example, RoundFormat "F3" yields "{0:F3} ±
        /// {1:F3}", so 1.23456 and 0.0012 print as "1.235 ± 0.001".
        /// </summary>
        private readonly string DeltaFormat;
        private readonly DistillationBaseReportBuilder DistillationBaseReportBuilder;
        private readonly bool IsExtendedMode;

        public Gost57851_1_2017_ReportBuilder(Gost57851_1_2017_Config config, bool isExtendedMode)
        {
            ReportConfig = config;
            // ReportExt.IsNotRound overrides the config's RoundFormat for both formats alike.
            RoundMolarMass = ReportExt.IsNotRound ? "R" : config.RoundFormat;
            RoundValueFormat = ReportExt.IsNotRound ? "R" : config.RoundFormat;
            DeltaFormat = "{0:" + RoundValueFormat + "} ± {1:" + RoundValueFormat + "}";

            // Built from the same config; it supplies the chromatogram info section and the
            // extended-mode peak table.
            DistillationBaseReportBuilder = new DistillationBaseReportBuilder(config);
            IsExtendedMode = isExtendedMode;
        }

        /// <summary>
        /// Kept so the section list, sorting mode, calculation type and error display are read from
        /// it on each call.
        /// </summary>
        private Gost57851_1_2017_Config ReportConfig { get; }

        public IEnumerable<ReportSubSection> MakeReportSubSections(string calcName, CombineData data, CombineSettings commonSettings, Gost57851_1_2017_Result distillationResult)
        {
            return GetReportSubsections(calcName, data, commonSettings, distillationResult);
        }

        private List<ReportSubSection> GetReportSubsections(string calcName, CombineData data, CombineSettings commonSettings, Gost57851_1_2017_Result result)
        {
            // The config holds one section name per line. Contains below compares whole strings,
            // so a name must match a key exactly to be selected.
            var commonSections = ReportConfig.CommonReportSections.Split('\n');
            // "CommonReportShowAll" anywhere in the list turns off filtering. Every section that
            // can be built is then emitted, and the list's order is ignored.
            var allSections = commonSections.Contains("CommonReportShowAll");

            // Maps a section name to its built subsections. A name may produce several
            // subsections, as repeatability does.
            var resultDict = new Dictionary<string, List<ReportSubSection>>();
            // Receives the exception section first, if there is one, and then the chosen sections,
            // so errors always lead the output.
            var resultList = new List<ReportSubSection>();

            // Если все или есть такая секция
            if (allSections || commonSections.Contains("CommonSettings"))
            {
                resultDict.Add("CommonSettings"
                    , new List<ReportSubSection>()
                    {
                        CombineHelper.GetCalculationSettingsForReport(commonSettings, calcName, null)
                    });
            }

            // Если все или есть такая секция
            if (allSections || commonSections.Contains("CommonChromatograms"))
            {
                // Секция Хроматограммы
                resultDict.Add("CommonChromatograms"
                    , new List<ReportSubSection>()
                    {
                        DistillationBaseReportBuilder.GetCommonChromatogramInfo(data, result.WarningMessages)
                    });
            }

            // Without degassing gas, only the settings and chromatogram sections can appear.
            if (result.DegassingGas != null) // Газ дегазации есть
            {
                // GetExceptions returns null when there are no messages. A non-null result
                // replaces the repeatability, composition, physical-characteristics and peak
                // sections for this gas.
                Welnovel.ReportHelper.ReportSubSection exceptions = GetExceptions(result.DegassingGas.Repeatability);
                if (exceptions != null)
                {
                    // Titles the error block with the separation-gas composition name, so the
                    // messages appear where that table would have been.
                    exceptions.Name = Resources.Distillation_Composition_SG;
                    // Added straight to resultList rather than the dictionary, so the section
                    // filter never drops it.
                    resultList.Add(exceptions);
                }
                else
                {
                    // Если все или есть такая секция
                    if (allSections || commonSections.Contains("CommonRepeatability"))
                    {
                        // The total of unnormalized concentrations is checked against a window of
                        // 5 either side of 100.
                        double sumUnnormConcentrations = result.DegassingGas.Repeatability.SumUnnormConcentrations;
                        // Formats the sum with ReportConfig.RoundFormat directly, not
                        // RoundValueFormat, so this number stays rounded even when IsNotRound is
                        // set. The literal 5 is passed as the third format argument.
                        var mainMessage = string.Format(Resources.Distillation_Repeatability_AverageMassSumCheckMessage, sumUnnormConcentrations.ToString(ReportConfig.RoundFormat), Resources.Distillation_Repeatability_Molar, 5);
                        // Comparisons are strict. A sum of 94.2 or 105.3 is styled as an error,
                        // while exactly 95, 100.3 or exactly 105 keep the default style.
                        var mainCellStyle = sumUnnormConcentrations < 95 || sumUnnormConcentrations > 105 ? CellStyle.ErrorCell : CellStyle.Default;
                        var warnings = new Cells { new Cell(mainMessage, mainCellStyle, "R") };
                        var warningMethane = new Cells();
                        // The methane note is added only when methane is set to be found by
                        // difference; otherwise warningMethane stays empty.
                        if (ReportConfig.MethaneType == DistillationMethane.ByDifferenсe)
                        {
                            warningMethane.Add(new Cell(Resources.DistillationMethane + " - " + Resources.DistillationMethane_ByDifferenсe + "."
                                        , "R"
                                        ));
                        }
                        // Секция Повторяемость
                        List<ReportSubSection> commonRepeatability = RepeatabilityReportHelper.ToReport(result.DegassingGas.Repeatability, "Sg", "",
                                    new RepeatabilityReportConfig()
                                    {
                                        CalculationType = ReportConfig.CalculationType,
                                        ComponentFractionSortingMode = ReportConfig.ComponentFractionSortingMode,
                                        RoundFormat = ReportConfig.RoundFormat
                                    }, warnings, warningMethane).ToList();
                        // ToList materializes the helper's sequence once, so the later ordering
                        // and flattening do not re-run it.
                        resultDict.Add("CommonRepeatability", commonRepeatability);
                    }

                    // Если все или есть такая секция
                    if (allSections || commonSections.Contains("DistillationComposition"))
                    {
                        // Секция Компонентный состав СГ
                        ReportSubSection dCompositionSg = GetCompositionSubSection(result.DegassingGas.Composition, "Sg", result.DegassingGas.Sulfur);
                        var dCompositionList = new List<ReportSubSection>() { dCompositionSg };
                        resultDict.Add("DistillationComposition", dCompositionList);
                    }

                    // Если все или есть такая секция
                    if ((allSections || commonSections.Contains("DistillationReportSections_GS_PhysicalCharacteristicsShort")) 
                        && result.PhysicalCharacteristicsIdeal != null && result.PhysicalCharacteristicsReal != null)
                    {
                        // Both ideal and real characteristics were checked above because
                        // GetPhysicalCharacteristics reads both without null checks.
                        var dPhysicalCharacteristics = GetPhysicalCharacteristics(result);
                        resultDict.Add("DistillationReportSections_GS_PhysicalCharacteristicsShort", new List<ReportSubSection>() { dPhysicalCharacteristics });
                    }
   
                    var distillationCommonResult = result.DegassingGas?.Repeatability?.DistillationCommonResult;
                    // The peak table needs both extended mode and a common distillation result. If
                    // either is missing, the table is silently left out.
                    if (IsExtendedMode && distillationCommonResult != null)
                    {
                        // Таблица пиков
                        var tableSectionOfPeaksInfo = DistillationBaseReportBuilder.GetTableSectionOfPeaksInfo(distillationCommonResult, false, false);
                        // Dictionary.Add throws on a duplicate key. Every key here is added at
                        // most once per call. The peak table's key is no configured section, so
                        // it joins them and the table follows the chosen ones.
                        var peaksKey = Resources.Distillation_Composition_SG + ". " + Resources.DistillationPeaks;
                        resultDict.Add(peaksKey, tableSectionOfPeaksInfo.ToList());
                        commonSections = commonSections.Concat(new[] { peaksKey }).ToArray();
                    }
                }
            }

            // Если не все, то добавляем нужные результаты
            if (!allSections)
            {
                // Non-"all" mode: sections come out in the order they are listed in the config
                // string, not in the order they were built. GroupJoin keeps the order of
                // commonSections. Names with no built section produce a null value, and the Where
                // drops them. The extended-mode peak table's key was added to commonSections, so
                // it comes last.
                resultList.AddRange(commonSections
                    .GroupJoin(resultDict
                        , DistillationCommonFunctions.IdentityFunction
                        , kvp => kvp.Key
                        , (sectionKey, kvps) => kvps.FirstOrDefault().Value)
                    .Where(v => v != null)
                    .SelectMany(DistillationCommonFunctions.IdentityFunction));
            }
            // Иначе выводим все
             else
            {
                // In "show all" mode each key's list is flattened in the dictionary's enumeration
                // order. The exception section, if any, is already at the front.
                resultList.AddRange(resultDict.Values.SelectMany(DistillationCommonFunctions.IdentityFunction));
            }

            return resultList;
        }

        /// <summary>
        /// A null ExceptionMessages and an empty one both yield null, which the caller reads as
        /// "build the normal sections".
        /// </summary>
        private static ReportSubSection GetExceptions(IRepeatabilityResult result)
        {
            if (result.ExceptionMessages == null || !result.ExceptionMessages.Any()) return null;
            // Each message becomes one error cell in the subsection's message block under the Id
            // "Ctrl".
            var ex = new ReportSubSection { Id = "Ctrl" };
            foreach (var e in result.ExceptionMessages)
            {
                ex.Messages.AddCellError(e);
            }
            return ex;
        }

        /// <summary>
        /// Builds the composition table for one gas. addId is appended to the Id, so "Sg" gives
        /// "GrCompSg".
        /// </summary>
        private ReportSubSection GetCompositionSubSection(ICompositionResult composition, string addId, DeltaValue sulfur)
        {
            // Формирование Групп в Таблице на СГ

            string nameGroupFraction;
            // The first column header joins two resource strings with a backslash, for example
            // component name, "\", then group or fraction.
            string nameComponentFraction = Resources.CommonComponent + "\\";
            // Only ByGroups selects the group wording. Every other calculation type falls through
            // to the fraction wording.
            if (ReportConfig.CalculationType == CompositionCalculationType.ByGroups)
            {
                nameGroupFraction = Resources.Distillation_Composition_ComponentGroupComposition;
                nameComponentFraction += Resources.CommonGroup ;
            }
            else
            {
                nameGroupFraction = Resources.Distillation_Composition_ComponentFractionComposition;
                nameComponentFraction += Resources.CommonFraction;

            }
            nameGroupFraction = nameGroupFraction + " " + Resources.Distillation_Composition_SeparationGas;

            // AdditionalHeaders repeats the content-of-fractions header for both the molar and
            // mass columns, giving a second header row under SimpleHeaders.
            var result = new ReportSubSection
            {
                Id = "GrComp" + addId,
                Name = nameGroupFraction,
                Style = TableStyle.Table,
                SimpleHeaders = new List<string>
                {
                    nameComponentFraction,
                    Resources.Distillation_Composition_MolecularMass,
                    Resources.Distillation_Composition_Molar,
                    Resources.Distillation_Composition_Mass
                },

                AdditionalHeaders = new List<string>
                {
                    nameComponentFraction,
                    Resources.Distillation_Composition_MolecularMass,
                    Resources.Distillation_Composition_ContentOfFractions,
                    Resources.Distillation_Composition_ContentOfFractions
                },

                Table = composition.ToReportTable(new CompositionReportConfig
                {
                    ComponentFractionSortingMode = ReportConfig.ComponentFractionSortingMode,
                    NeedCPlusGroup = ReportConfig.NeedCPlusGroup,
                    GroupIntoCPlusStartFrom = ReportConfig.GroupIntoCPlusStartFrom,
                    ShowAbsoluteErrors = ReportConfig.ShowAbsoluteErrors,
                    RoundFormat = RoundValueFormat
                }),
                XlsxNumericParseWithCkeck = true
            };

            // The sulfur row is appended after the component rows. Its value sits in the second
            // column, and the last two columns are empty strings.
            if (sulfur != null)
            {
                Cell cSulfur;
                if (ReportConfig.ShowAbsoluteErrors)
                {
                    // With absolute errors shown, the cell holds the combined "value ± delta"
                    // text, so it is formatted as-is with "R".
                    var sSulfur = string.Format(DeltaFormat, sulfur.Value, sulfur.Delta);
                    // ValueString swaps spaces for the HTML non-breaking-space entity, which keeps
                    // the value and its delta on one line in HTML output.
                    cSulfur = new Cell(sSulfur, CellStyle.Float, "R")
                    {
                        ValueString = sSulfur.Replace(" ", "&nbsp;")
                    };
                }
                else
                {
                    // Without absolute errors, only the numeric value is written, rounded with
                    // RoundValueFormat.
                    cSulfur = new Cell(sulfur.Value, CellStyle.Float, RoundValueFormat);
                }
                result.Table.Add(new Cells(Resources.Distillation_Composition_MoleFractionOfTotalSulfur, cSulfur, string.Empty, string.Empty));
            }

            var density = composition.Density;
            // The density row is omitted when density is NaN or exactly 0, so a missing density
            // never prints as 0.
            if (!double.IsNaN(density) && density != 0)
            {
                var cDensity = new Cell(density, CellStyle.Float, RoundValueFormat);
                result.Table.Add(new Cells(Resources.Distillation_Composition_Density, cDensity, string.Empty, string.Empty));
            }

            return result;
        }

        /// <summary>
        /// Builds a two-column parameter/value table. Real-gas molar mass, compressibility and
        /// molar and mass heats come first. Then come an ideal-gas block and a real-gas block, each
        /// holding volumetric heats, relative and absolute density, and Wobbe indices.
        /// </summary>
        private ReportSubSection GetPhysicalCharacteristics(Gost57851_1_2017_Result result)
        {
            var physiccalCharacteristics = new ReportSubSection
            {
                Id = "AddCalcSg"
                ,
                Name = Resources.DistillationReportSections_GS_PhysicalCharacteristics
                ,
                Style = TableStyle.Table
                ,
                SimpleHeaders = new List<string>
                {
                    Resources.Gost31369Parameter
                    ,Resources.CommonValue
                }
                ,
                Table = new ReportTable()
            };

            var roundValueFormat = RoundValueFormat;

            #region Real Characteristics
            // Rows are appended in display order, so moving a line moves that row in the report.
            physiccalCharacteristics.Table.Add(new Cells(new Cell(Resources.Distillation_Composition_MolarMass_gmol, "R"), new Cell(result.PhysicalCharacteristicsReal.MolarMass.Value, roundValueFormat)));
            physiccalCharacteristics.Table.Add(new Cells(new Cell(Resources.Gost31369CompressFactor, "R"), new Cell(result.PhysicalCharacteristicsReal.CompressFactor.Value, roundValueFormat)));

            // string.Format inserts the SI unit label into each heat or Wobbe row name. Molar,
            // mass and volumetric rows each use their own unit resource.
            physiccalCharacteristics.Table.Add(new Cells(new Cell(string.Format(Resources.Gost31369HighCombustionHeatMolar21, Resources.Gost31369CombustionHeatMolarSi), "R"), new Cell(result.PhysicalCharacteristicsReal.HighCombustionHeatMolar.Value, roundValueFormat)));
            physiccalCharacteristics.Table.Add(new Cells(new Cell(string.Format(Resources.Gost31369LowCombustionHeatMolar21, Resources.Gost31369CombustionHeatMolarSi), "R"), new Cell(result.PhysicalCharacteristicsReal.LowCombustionHeatMolar.Value, roundValueFormat)));
            physiccalCharacteristics.Table.Add(new Cells(new Cell(string.Format(Resources.Gost31369HighCombustionHeatMass21, Resources.Gost31369CombustionHeatMassSi), "R"), new Cell(result.PhysicalCharacteristicsReal.HighCombustionHeatMass.Value, roundValueFormat)));
            physiccalCharacteristics.Table.Add(new Cells(new Cell(string.Format(Resources.Gost31369LowCombustionHeatMass21, Resources.Gost31369CombustionHeatMassSi), "R"), new Cell(result.PhysicalCharacteristicsReal.LowCombustionHeatMass.Value, roundValueFormat)));

            // Sub-header row that opens the ideal-gas block. The empty second cell keeps the table
            // two columns wide.
            physiccalCharacteristics.Table.Add(new Cells(new Cell(Resources.CommonIdealGas, CellStyle.Table | CellStyle.TableSubHeader, "R"), new Cell("", "R")));
            physiccalCharacteristics.Table.Add(new Cells(new Cell(string.Format(Resources.Gost31369HighCombustionHeatVolume21, Resources.Gost31369CombustionHeatVolumeSi), "R"), new Cell(result.PhysicalCharacteristicsIdeal.HighCombustionHeatVolume.Value, roundValueFormat)));
            physiccalCharacteristics.Table.Add(new Cells(new Cell(string.Format(Resources.Gost31369LowCombustionHeatVolume21, Resources.Gost31369CombustionHeatVolumeSi), "R"), new Cell(result.PhysicalCharacteristicsIdeal.LowCombustionHeatVolume.Value, roundValueFormat)));
            physiccalCharacteristics.Table.Add(new Cells(new Cell(Resources.Gost31369DensityRel, "R"), new Cell(result.PhysicalCharacteristicsIdeal.DensityRel.Value, roundValueFormat)));
            physiccalCharacteristics.Table.Add(new Cells(new Cell(Resources.Gost31369DensityAbs, "R"), new Cell(result.PhysicalCharacteristicsIdeal.DensityAbs.Value, roundValueFormat)));

            physiccalCharacteristics.Table.Add(new Cells(new Cell(string.Format(Resources.Gost31369HighWobbe21, Resources.Gost31369CombustionHeatVolumeSi), "R"), new Cell(result.PhysicalCharacteristicsIdeal.HighWobbe.Value, roundValueFormat)));
            physiccalCharacteristics.Table.Add(new Cells(new Cell(string.Format(Resources.Gost31369LowWobbe21, Resources.Gost31369CombustionHeatVolumeSi), "R"), new Cell(result.PhysicalCharacteristicsIdeal.LowWobbe.Value, roundValueFormat)));

            // Sub-header row for the real-gas block. The rows below repeat the ideal block's
            // parameters but take their values from PhysicalCharacteristicsReal.
            physiccalCharacteristics.Table.Add(new Cells(new Cell(Resources.CommonRealGas, CellStyle.Table | CellStyle.TableSubHeader, "R"), new Cell("", "R")));
            physiccalCharacteristics.Table.Add(new Cells(new Cell(string.Format(Resources.Gost31369HighCombustionHeatVolume21, Resources.Gost31369CombustionHeatVolumeSi), "R"), new Cell(result.PhysicalCharacteristicsReal.HighCombustionHeatVolume.Value, roundValueFormat)));
            physiccalCharacteristics.Table.Add(new Cells(new Cell(string.Format(Resources.Gost31369LowCombustionHeatVolume21, Resources.Gost31369CombustionHeatVolumeSi), "R"), new Cell(result.PhysicalCharacteristicsReal.LowCombustionHeatVolume.Value, roundValueFormat)));
            physiccalCharacteristics.Table.Add(new Cells(new Cell(Resources.Gost31369DensityRel, "R"), new Cell(result.PhysicalCharacteristicsReal.DensityRel.Value, roundValueFormat)));
            physiccalCharacteristics.Table.Add(new Cells(new Cell(Resources.Gost31369DensityAbs, "R"), new Cell(result.PhysicalCharacteristicsReal.DensityAbs.Value, roundValueFormat)));

            physiccalCharacteristics.Table.Add(new Cells(new Cell(string.Format(Resources.Gost31369HighWobbe21, Resources.Gost31369CombustionHeatVolumeSi), "R"), new Cell(result.PhysicalCharacteristicsReal.HighWobbe.Value, roundValueFormat)));
            physiccalCharacteristics.Table.Add(new Cells(new Cell(string.Format(Resources.Gost31369LowWobbe21, Resources.Gost31369CombustionHeatVolumeSi), "R"), new Cell(result.PhysicalCharacteristicsReal.LowWobbe.Value, roundValueFormat)));
            #endregion
            return physiccalCharacteristics;
        }
    }
}
