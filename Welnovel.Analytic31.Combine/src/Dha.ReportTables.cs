/*
 * Turns a DHA calculation result into report subsections and adds them to a ReportSection. When
 * the calculation failed, CreateOutputObjectFatalError builds the result object, and
 * ShowAllTablesWithFatalError then shows either the basic percentage tables or only the error
 * messages. ShowCnHydrNumber prepares an optional element-composition block, which ShowTables then
 * places into the section. ShowTables is the main entry point: a Detailed report shows every table
 * in a fixed order when "show all" is selected, and otherwise only the tables named in the
 * newline-separated Tables setting, in the order of its lines. The private Get*Table helpers each
 * turn one collection on ReportObjectDha into a table, formatting numbers with the settings' Round
 * format string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.Combine.Properties;
using Welnovel.Chromatogram.Model;
using Welnovel.ReportHelper;

namespace Welnovel.Analytic31.Combine.Calculations
{
    public static partial class Dha
    {
        /// <summary>
        /// Builds a result object for a run whose calculation could not finish, keeping the
        /// chromatograms, a peak count, the first result chromatogram's comments and the percentage
        /// and oxygenate tables, together with the main error and the per-hexene error list that
        /// the report later shows instead of tables.
        /// </summary>
        private static ReportObjectDha CreateOutputObjectFatalError(List<Chromatogram.Model.Chromatogram> chromatograms, string error, List<string> fatalErrorHexen, MainChrom mainChr, string round)
        {
            var fatalError = error;
            var ph = GetResultChroms(chromatograms);
            var ci = new CommonInformation();

            // Only channels marked integrable count, summed over every chromatogram; for example,
            // two chromatograms with integrable channels holding 120 and 95 peaks give 215.
            double count = 0;
            foreach (var chrom in chromatograms)
            {
                foreach (var chan in chrom.Channels)
                {
                    if (chan.IsIntegrable)
                    {
                        count += chan.Peaks.Count;
                    }
                }
            }
            // The count is a double, so a whole total such as 215 is stored as the text "215".
            ci.CalculatedPeaksCount = count.ToString();

            // Comments are taken only from the first chromatogram returned by GetResultChroms; an
            // empty result or null comments leave an empty string, so the field is never null.
            if (ph.Any() && ph.First().Comments != null)
            {
                ci.Comments = ph.First().Comments;
            }
            else
            {
                ci.Comments = "";
            }

            // These tables come from the calculation's shared state rather than from the
            // parameters, so they hold whatever that state contained when the failure happened.
            var rpt = GetResultPercTables();
            var rot = GetResultOxygenatesTable(round);

            // Both error inputs go into the result object, where ShowAllTablesWithFatalError reads
            // them as FatalErrorMessage and FatalErrorHexenMessages to choose between tables and
            // messages.
            var dha = new ReportObjectDha(ph, chromatograms, ci, rpt, rot, fatalError, fatalErrorHexen, mainChr);
            return dha;
        }

        /// <summary>
        /// Fills a report section for a result that may carry fatal errors: the chromatogram list
        /// comes first if there is one, then either the mass, volume and molar percentage tables
        /// plus oxygenates, or just the error messages.
        /// </summary>
        public static void ShowAllTablesWithFatalError(ReportSection reportSection, ReportObjectDha result, DhaSettings settings)
        {
            // With no calculated chromatograms the list subsection is left out rather than shown
            // empty.
            if (result.CalcChroms.Count > 0)
            {
                var chromatograms = new ReportSubSection
                {
                    Name = Resources.En13132Chroms,
                    Table = DistillationBaseReportBuilder.GetChromatogramsInfo(result.CalcChroms),
                };
                reportSection.AddSubSection(chromatograms);
            }
            // Tables appear only when both error sources are empty; one non-empty hexene message
            // or a non-empty main message is enough to switch to the message-only view.
            if (result.FatalErrorHexenMessages.Count == 0 & string.IsNullOrEmpty(result.FatalErrorMessage))
            {
                var percentsTable = GetPercentsTable(result, Resources.DhaMassPerc, "GrCompMass", 0, settings.Round);
                if (percentsTable != null) reportSection.AddSubSection(percentsTable);
                var percentsTable2 = GetPercentsTable(result, Resources.DhaVolumePerc, "GrCompVol", 1, settings.Round);
                if (percentsTable2 != null) reportSection.AddSubSection(percentsTable2);
                var percentsTable3 = GetPercentsTable(result, Resources.DhaMolarPerc, "GrCompMol", 2, settings.Round);
                if (percentsTable3 != null) reportSection.AddSubSection(percentsTable3);
                var oxygenatesTable = GetOxygenatesTable(result, settings.Round);
                if (oxygenatesTable != null) reportSection.AddSubSection(oxygenatesTable);
            }
            else
            {
                // Assigns a new Cells collection, so any messages the section held before are
                // replaced. The main error comes first, followed by each hexene error in list
                // order, all in the Error style.
                reportSection.Messages = new Cells();
                if (!string.IsNullOrEmpty(result.FatalErrorMessage)) reportSection.Messages.AddCell(result.FatalErrorMessage, CellStyle.Error, "R");
                foreach (var error in result.FatalErrorHexenMessages)
                {
                    reportSection.Messages.AddCell(error, CellStyle.Error, "R");
                }
            }
        }

        /// <summary>
        /// Массив содержит только 3 элемента: Carbon, Hydrogen, Oxygen
        /// </summary>
        public static ReportSubSection ShowCnHydrNumber(List<double> carHydNum, ReportSection reportSectionMain, DhaSettings settings)
        {
            // The placeholder assigned here survives only on the success path; every other path
            // replaces it with null, so callers must check for null before using it.
            var chemicalComposition = new ReportSubSection();
            // "Show all" is recognised either by its localized resource text or by the literal
            // key, so a Tables value saved under another UI language still matches.
            bool isShowAll = settings.Tables.Contains(Resources.CommonReportShowAll);
            if (!isShowAll)
            {
                isShowAll = settings.Tables.Contains("CommonReportShowAll");
            }
            // The block is produced only when show-all is on or the Tables text contains the
            // chemical-composition name; in every other case the method returns null.
            if (isShowAll || settings.Tables.Contains(Resources.DhaChemicalComposition))
            {
                // Any list that does not hold exactly three values yields null rather than a
                // partial block.
                if (carHydNum.Count == 3)
                {
                    chemicalComposition = new ReportSubSection
                    {
                        Name = Resources.DhaChemicalComposition,
                        Style = TableStyle.VerticallyWithNumber,
                        SimpleHeaders = new List<string>(),
                        Table = new ReportTable(),
                    };

                    // Round is a .NET numeric format string, so for example a value of 85.4321
                    // with "F2" becomes "85.43".
                    var carbon = carHydNum[0].ToString(settings.Round);
                    var hydrogen = carHydNum[1].ToString(settings.Round);
                    var oxygen = carHydNum[2].ToString(settings.Round);
                    // All three percentages go into one right-aligned message cell, one per line,
                    // for example "%Carbon = 85.43%\n%Hydrogen = 14.12%\n%Oxygen = 0.45%".
                    var cells = "%Carbon = " + carbon + "%" + "\n" +
                        "%Hydrogen = " + hydrogen + "%" + "\n" + "%Oxygen = " + oxygen + "%";
                    chemicalComposition.Messages.AddCell(cells, "R");
                }
                else
                {
                    chemicalComposition = null;
                }
            }
            else
            {
                chemicalComposition = null;
            }
            return chemicalComposition;
        }

        public static ReportSubSection ReportChroms(ReportObjectDha result)
        {
            // Id "CalcChr" is the key other report code can use to find this subsection.
            var chromatograms = new ReportSubSection
            {
                Id = "CalcChr",
                Name = Resources.En13132Chroms,
                Table = DistillationBaseReportBuilder.GetChromatogramsInfo(result.CalcChroms),
            };
            return chromatograms;
        }

        /// <summary>
        /// Adds the report's subsections in display order. A Detailed report with show-all adds
        /// everything in a fixed order; a Detailed report without it follows the lines of Tables;
        /// any other report type shows only the chromatograms and two short tables. chemComp is the
        /// result of ShowCnHydrNumber and may be null.
        /// </summary>
        public static void ShowTables(ReportSection reportSection, ReportObjectDha result, ReportSubSection chemComp, DhaSettings settings)
        {
            // One chromatogram subsection object is built up front and reused, so a Tables text
            // that names it on several lines adds the same instance more than once.
            var chromatograms = ReportChroms(result);
            // The single '|' evaluates both checks, which is harmless here because neither has
            // side effects; either spelling of show-all turns on the full layout.
            bool isShowAll = settings.Tables.Contains(Resources.CommonReportShowAll) | settings.Tables.Contains("CommonReportShowAll");
            if (settings.ReportType == DhaReportType.Detailed)
            {
                if (isShowAll)
                {
                    // From here on the fixed order sets the report layout: chromatograms, PM
                    // index, chemical composition, mass, volume and molar tables, repeatability,
                    // hydrocarbon groups, oxygenates, averages, boiling temperatures, fractions,
                    // octane numbers, hydrocarbon ratios, then the peak list and the peaks by
                    // group.
                    reportSection.AddSubSection(chromatograms);
                    var pmIndex = new ReportSubSection
                    {
                        Id = "AddCalcPM",
                        Name = Resources.DhaPmIndex,
                    };
                    // The PM index is always printed with three decimals ("F3"), whatever Round is
                    // set to; for example, 1.23456 becomes "PM Index = 1.235".
                    pmIndex.Messages = new Cells(new[] { string.Format("PM Index = {0:F3}", result.PmIndex) });
                    reportSection.AddSubSection(pmIndex);
                    if (chemComp != null)
                    {
                        chemComp.Id = "GrCompChem";
                        reportSection.AddSubSection(chemComp);
                    }
                    // Index 0, 1 and 2 choose the mass, volume and molar variants of the
                    // percentage table; the string ids "GrCompMass", "GrCompVol" and "GrCompMol"
                    // go with them.
                    var massTable = GetPercentsTable(result, Resources.DhaMassPerc, "GrCompMass", 0, settings.Round);
                    // Message numbering is switched off so the internal-standard lines added below
                    // appear without list numbers.
                    massTable.IsNumerableMessages = false;
                    // Internal-standard concentration notes are attached only for these six
                    // calculation ids; all other methods get the mass table without them.
                    if (settings.CalcId == "Astm7900_0_2018" | settings.CalcId == "Astm7900_35_2018"
                        | settings.CalcId == "Astm7900_0_2025" | settings.CalcId == "Astm7900_35_2025"
                        | settings.CalcId == "En15199_4_0_2015" | settings.CalcId == "En15199_4_35_2015")
                    {
                        var concMassInternalStandard315 = new List<string>();
                        // There are three sources in order of preference: the keyed collection
                        // with one line per key, then the flat list as a single line, then a fixed
                        // "not present" message; only the first source that is available is used.
                        if (result.ReportCommonInformation.ConcMassInternalStandard315Col != null
                            && result.ReportCommonInformation.ConcMassInternalStandard315Col.Count > 0)
                        {
                            // Each key becomes the prefix of its own line; for example, a key
                            // "IS1" with values 0.52 and 0.61 gives "IS1 " followed by
                            // DhaConcInternalStandard formatted with "0.52, 0.61".
                            foreach (var pair in result.ReportCommonInformation.ConcMassInternalStandard315Col)
                            {
                                concMassInternalStandard315.Add(pair.Key + " " + string.Format(Resources.DhaConcInternalStandard, string.Join(", ", pair.Value)));
                            }
                        }
                        else if (result.ReportCommonInformation.ConcMassInternalStandard != null)
                        {
                            concMassInternalStandard315.Add(string.Format(Resources.DhaConcInternalStandard,
                                string.Join(", ", result.ReportCommonInformation.ConcMassInternalStandard)));
                        }
                        else
                        {
                            concMassInternalStandard315.Add(Resources.DhaConcInternalStandardNotExist);
                        }
                        // Distinct drops identical lines, so two keys that produce the same text
                        // add only one message.
                        foreach (var t in concMassInternalStandard315.Distinct().ToList())
                        {
                            massTable.Messages.AddCell(t, "R");
                        }
                    }

                    if (massTable != null) reportSection.AddSubSection(massTable);

                    var volTable = GetPercentsTable(result, Resources.DhaVolumePerc, "GrCompVol", 1, settings.Round);
                    if (volTable != null) reportSection.AddSubSection(volTable);
                    var molarTable = GetPercentsTable(result, Resources.DhaMolarPerc, "GrCompMol", 2, settings.Round);
                    if (molarTable != null) reportSection.AddSubSection(molarTable);
                    // The repeatability table is added only when there is at least one row, since
                    // GetRepeatabilityTable reads the first row to build its headers.
                    if (result.ReportRepTable != null && result.ReportRepTable.Count > 0)
                    {
                        var repeatability = GetRepeatabilityTable(result, settings.Round);
                        reportSection.AddSubSection(repeatability);
                    }
                    var hydrContSubSec = GetHydrocarbonContentGroupTable(result, settings.Round);
                    if (hydrContSubSec != null) reportSection.AddSubSection(hydrContSubSec);

                    var oxygTable = GetOxygenatesTable(result, settings.Round);
                    if (oxygTable != null) reportSection.AddSubSection(oxygTable);

                    var averagesTable = GetAverageTable(result, settings.Round);
                    if (averagesTable != null) reportSection.AddSubSection(averagesTable);

                    var temperatureTable = GetTemperatureTable(result, settings.Round);
                    if (temperatureTable != null) reportSection.AddSubSection(temperatureTable);

                    var fractionTable = GetFractionsTable(result, settings.Round);
                    if (fractionTable != null) reportSection.AddSubSection(fractionTable);

                    var octaneNumTable = GetOctaneNumberTable(result, settings.Round);
                    if (octaneNumTable != null) reportSection.AddSubSection(octaneNumTable);

                    var raw = GetReportHydrocarbonRatiosTable(result, settings.Round);
                    if (raw != null) reportSection.AddSubSection(raw);

                    var peaksTable = GetPeaksTable(result, settings.Round);
                    if (peaksTable != null) reportSection.AddSubSection(peaksTable);

                    var peaksByGroupTable = GetPeaksByGroupsTable(result, settings.Round);
                    if (peaksByGroupTable != null) reportSection.AddSubSection(peaksByGroupTable);
                }
                else
                {
                    // Each line is tested against every known table name with a substring match,
                    // so subsections appear in the order of the lines, one line can add several
                    // tables if it contains several names, and a repeated line adds its tables
                    // again.
                    string[] strs = settings.Tables.Split('\n');
                    foreach (string s in strs)
                    {
                        // Because the check is Contains, a line only has to include the resource
                        // text; for example, a line with extra words around the chromatogram title
                        // still matches.
                        if (s.Contains(Resources.En13132Chroms))
                        {
                            reportSection.AddSubSection(chromatograms);
                        }
                        if (s.Contains(Resources.DhaPmIndex))
                        {
                            var pmIndex = new ReportSubSection
                            {
                                Id = "AddCalcPM",
                                Name = Resources.DhaPmIndex,
                            };
                            pmIndex.Messages = new Cells(new[] { string.Format("PM Index = {0:F3}", result.PmIndex) });
                            reportSection.AddSubSection(pmIndex);
                        }
                        if (s.Contains(Resources.DhaChemicalComposition))
                        {
                            if (chemComp != null)
                            {
                                chemComp.Id = "GrCompChem";
                                reportSection.AddSubSection(chemComp);
                            }
                        }
                        if (s.Contains(Resources.CommonRepeatability))
                        {
                            if (result.ReportRepTable != null && result.ReportRepTable.Count > 0)
                            {
                                var repeatability = GetRepeatabilityTable(result, settings.Round);
                                reportSection.AddSubSection(repeatability);
                            }
                        }
                        if (s.Contains(Resources.DhaOxygenates))
                        {
                            var oxygTable = GetOxygenatesTable(result, settings.Round);
                            if (oxygTable != null) reportSection.AddSubSection(oxygTable);
                        }
                        if (s.Contains(Resources.CommonReferenceOctaneNumberMotor))
                        {
                            var octaneNumTable = GetOctaneNumberTable(result, settings.Round);
                            if (octaneNumTable != null) reportSection.AddSubSection(octaneNumTable);
                        }
                        if (s.Contains(Resources.DhaMassTable))
                        {
                            var massTable = GetPercentsTable(result, Resources.DhaMassPerc, "GrCompMass", 0, settings.Round);
                            // This branch builds the same mass table and internal-standard notes
                            // as the show-all path, but only when a line names the mass table.
                            massTable.IsNumerableMessages = false;

                            //массива концентраций внутренних стандартов с указанием количества объекта внутреннего стандарта.
                            if (settings.CalcId == "Astm7900_0_2018" | settings.CalcId == "Astm7900_35_2018"
                                | settings.CalcId == "Astm7900_0_2025" | settings.CalcId == "Astm7900_35_2025"
                                | settings.CalcId == "En15199_4_0_2015" | settings.CalcId == "En15199_4_35_2015")
                            {
                                var concMassInternalStandard315 = new List<string>();
                                if (result.ReportCommonInformation.ConcMassInternalStandard315Col != null
                                    && result.ReportCommonInformation.ConcMassInternalStandard315Col.Count > 0)
                                {
                                    foreach (var pair in result.ReportCommonInformation.ConcMassInternalStandard315Col)
                                    {
                                        concMassInternalStandard315.Add(pair.Key + " " + string.Format(Resources.DhaConcInternalStandard, string.Join(", ", pair.Value)));
                                    }
                                }
                                else if (result.ReportCommonInformation.ConcMassInternalStandard != null)
                                {
                                    concMassInternalStandard315.Add(string.Format(Resources.DhaConcInternalStandard,
                                        string.Join(", ", result.ReportCommonInformation.ConcMassInternalStandard)));
                                }
                                else
                                {
                                    concMassInternalStandard315.Add(Resources.DhaConcInternalStandardNotExist);
                                }
                                // Identical notes are collapsed here as well before they are added
                                // as right-aligned message cells.
                                foreach (var t in concMassInternalStandard315.Distinct().ToList())
                                {
                                    massTable.Messages.AddCell(t, "R");
                                }
                            }

                            if (massTable != null) reportSection.AddSubSection(massTable);
                        }
                        if (s.Contains(Resources.DhaVolumeTable))
                        {
                            var volTable = GetPercentsTable(result, Resources.DhaVolumePerc, "GrCompVol", 1, settings.Round);
                            if (volTable != null) reportSection.AddSubSection(volTable);
                        }
                        if (s.Contains(Resources.DhaMolarTable))
                        {
                            var molarTable = GetPercentsTable(result, Resources.DhaMolarPerc, "GrCompMol", 2, settings.Round);
                            if (molarTable != null) reportSection.AddSubSection(molarTable);
                        }
                        if (s.Contains(Resources.DhaHydrocarbonContentGroup))
                        {
                            var hydrContSubSec = GetHydrocarbonContentGroupTable(result, settings.Round);
                            if (hydrContSubSec != null) reportSection.AddSubSection(hydrContSubSec);
                        }
                        if (s.Contains(Resources.DhaDensityMolarMassPressure))
                        {
                            var averagesTable = GetAverageTable(result, settings.Round);
                            if (averagesTable != null) reportSection.AddSubSection(averagesTable);
                        }
                        if (s.Contains(Resources.DhaBoilingTemperature))
                        {
                            var temperatureTable = GetTemperatureTable(result, settings.Round);
                            if (temperatureTable != null) reportSection.AddSubSection(temperatureTable);
                        }
                        if (s.Contains(Resources.DistillationCompositionFractions))
                        {
                            var fractionTable = GetFractionsTable(result, settings.Round);
                            if (fractionTable != null) reportSection.AddSubSection(fractionTable);
                        }

                        if (s.Contains(Resources.DhaHydrocarbonRatiosString))
                        {
                            var raw = GetReportHydrocarbonRatiosTable(result, settings.Round);

                            if (raw != null)
                            {
                                reportSection.AddSubSection(raw);
                            }
                        }

                        // A line naming peaks gives just one peak table: the grouped version if
                        // the same line also contains the peaks-groups name, and the flat list
                        // otherwise.
                        if (s.Contains(Resources.DistillationPeaks))
                        {
                            // When the peaks-groups text contains the peaks title, a single
                            // grouped-peaks line matches both checks, and the else branch keeps
                            // the flat list out.
                            if (s.Contains(Resources.DhaPeaksGroups))
                            {
                                var peaksByGroupTable = GetPeaksByGroupsTable(result, settings.Round);
                                if (peaksByGroupTable != null) reportSection.AddSubSection(peaksByGroupTable);
                            }
                            else
                            {
                                var peaksTable = GetPeaksTable(result, settings.Round);
                                if (peaksTable != null) reportSection.AddSubSection(peaksTable);
                            }
                        }
                    }
                }
            }
            else
            {
                // Report types other than Detailed ignore the Tables selection entirely.
                reportSection.AddSubSection(chromatograms);
                // Short reports always have the same layout: chromatograms, then the two short
                // tables, each added only when it is not null.
                var shortTable = GetDataTableShort(result, settings.Round);
                if (shortTable != null) reportSection.AddSubSection(shortTable);
                var shortTable2 = GetPercentsTableShort2(result);
                if (shortTable2 != null) reportSection.AddSubSection(shortTable2);
            }
        }

        /// <summary>
        /// Builds the repeatability comparison between two chromatograms, with one row per group.
        /// It has two header rows: the upper AdditionalHeaders row names each column's quantity,
        /// and the lower keyed row shows the chromatogram numbers. ReportRepTable must hold at
        /// least one row.
        /// </summary>
        private static ReportSubSection GetRepeatabilityTable(ReportObjectDha result, string round)
        {
            var repeatability = new ReportSubSection
            {
                Id = "Rep",
                Name = Resources.CommonRepeatability,
                Style = TableStyle.VerticallyWithNumber,
                SimpleHeaders = new List<string>(),

                AdditionalHeaders = new List<string>(),
                Table = new ReportTable()
            };

            // Volume and mass each appear twice, once for each chromatogram, so the upper header
            // has nine entries to match the nine cells of each row.
            repeatability.AdditionalHeaders.Add(Resources.CommonGroup);
            repeatability.AdditionalHeaders.Add(Resources.DhaVolumePerc);
            repeatability.AdditionalHeaders.Add(Resources.DhaVolumePerc);
            repeatability.AdditionalHeaders.Add(Resources.DhaMassPerc);
            repeatability.AdditionalHeaders.Add(Resources.DhaMassPerc);
            repeatability.AdditionalHeaders.Add("Δ");
            repeatability.AdditionalHeaders.Add(Resources.Dhar1MassPerc);
            repeatability.AdditionalHeaders.Add(Resources.DhaR2MassPerc);

            repeatability.AdditionalHeaders.Add(Resources.CommonAcceptability);

            // Each key in the lower row marks a column. The four data columns are labelled "#"
            // plus the chromatogram numbers taken from the first row, for example "#3" and "#5",
            // on the assumption that every row compares the same pair.
            repeatability.AddKeyAndSimpleHeader("Group", Resources.CommonGroup);
            repeatability.AddKeyAndSimpleHeader("Chromatogram1Volume", "#" + result.ReportRepTable.First().Chromatogram1);
            repeatability.AddKeyAndSimpleHeader("Chromatogram2Volume", "#" + result.ReportRepTable.First().Chromatogram2);
            repeatability.AddKeyAndSimpleHeader("Chromatogram1Mass", "#" + result.ReportRepTable.First().Chromatogram1);
            repeatability.AddKeyAndSimpleHeader("Chromatogram2Mass", "#" + result.ReportRepTable.First().Chromatogram2);

            repeatability.AddKeyAndSimpleHeader("Delta", "Δ");
            repeatability.AddKeyAndSimpleHeader("R1MassPerc", Resources.Dhar1MassPerc);
            repeatability.AddKeyAndSimpleHeader("R2MassPerc", Resources.DhaR2MassPerc);
            repeatability.AddKeyAndSimpleHeader("Acceptability", Resources.CommonAcceptability);

            // For each group the difference is compared with the limit from rMass. A larger
            // difference marks the row Unacceptable in the Warning style, "-" in the difference
            // marks it non-normalized, and anything else counts as acceptable.
            foreach (var repUnit in result.ReportRepTable)
            {
                var resultEq = Resources.CommonAcceptable;
                var cellStyle = CellStyle.Normal;
                double d, r;
                d = repUnit.Difference == "-" ? double.NaN : Convert.ToDouble(repUnit.Difference);
                r = repUnit.rMass == "-" ? double.NaN : Convert.ToDouble(repUnit.rMass);
                // Any comparison with NaN is false, so a "-" in either field never counts as
                // exceeding the limit. For example, d = 0.8 and r = 0.5 gives Unacceptable, and d
                // = 0.3 gives Acceptable.
                if (d > r)
                {
                    resultEq = Resources.CommonUnacceptable;
                    cellStyle = CellStyle.Warning;
                }
                else if (repUnit.Difference == "-")
                {
                    // This branch is reached only when the difference is "-" (NaN), because then
                    // the comparison above cannot be true.
                    resultEq = Resources.DhaNonNormalized;
                }

                // Cell order matches the headers: group, volume 1, volume 2, mass 1, mass 2,
                // difference, r, R, verdict. Only the difference and the verdict take the warning
                // style.
                var unitCells = new Cells(new[]
                {
                    new Cell(repUnit.GroupName, "R"),
                    new Cell(Convert.ToDouble(repUnit.VolumePercents1), CellStyle.Normal, round),
                    new Cell(Convert.ToDouble(repUnit.VolumePercents2), CellStyle.Normal, round),
                    new Cell(Convert.ToDouble(repUnit.MassPercents1), CellStyle.Normal, round),
                    new Cell(Convert.ToDouble(repUnit.MassPercents2), CellStyle.Normal, round),
                    new Cell(d, cellStyle, round),
                    new Cell(r, CellStyle.Normal, round),
                    new Cell(repUnit.RMass == "-" ? double.NaN : Convert.ToDouble(repUnit.RMass), CellStyle.Normal, round),
                    new Cell(resultEq, cellStyle, "R"),
                });
                repeatability.Table.Add(unitCells);
            }
            return repeatability;
        }

        /// <summary>
        /// Builds the molar mass, relative density and vapour pressure table, one row per group
        /// from ReportAverageTable. It has two header rows like the repeatability table, and an
        /// optional note about components that were not found in the identification base.
        /// </summary>
        private static ReportSubSection GetAverageTable(ReportObjectDha result, string round)
        {
            var averages = new ReportSubSection
            {
                Id = "Pres",
                Name = Resources.DhaDensityMolarMassPressure,
                Style = TableStyle.VerticallyWithNumber,
                SimpleHeaders = new List<string>(),
                
                AdditionalHeaders = new List<string>(),
                Table = new ReportTable()
            };

            // The relative-density title appears twice in the upper row so that it spans both
            // density columns of the lower row.
            averages.AdditionalHeaders.Add(Resources.CommonGroup);
            averages.AdditionalHeaders.Add(Resources.DhaMolarMassGramMol);
            averages.AdditionalHeaders.Add(Resources.Astm2598RelativeDensity);
            averages.AdditionalHeaders.Add(Resources.Astm2598RelativeDensity);
            averages.AdditionalHeaders.Add(Resources.CommonReferenceTemperatures2Pressures);

            averages.SimpleHeaders.Add(Resources.CommonGroup);
            averages.SimpleHeaders.Add(Resources.DhaMolarMassGramMol);
            // These labels are HTML, with sub and sup tags, and show the temperature pair of each
            // density: 20/4 and 15/15.
            averages.SimpleHeaders.Add("ρ<sub>4</sub><sup>20</sup>");
            averages.SimpleHeaders.Add("ρ<sub>15</sub><sup>15</sup>");
            averages.SimpleHeaders.Add(Resources.CommonReferenceTemperatures2Pressures);

            foreach (var avUnit in result.ReportAverageTable)
            {
                var unitCells = new Cells(new[]
                {
                    new Cell(avUnit.Group, "R"),
                    new Cell(avUnit.MolecularMass, CellStyle.Normal, round),
                    new Cell(avUnit.RelativeDensity420, CellStyle.Normal, round),
                    new Cell(avUnit.RelativeDensity1515, CellStyle.Normal, round),
                    new Cell(avUnit.SaturatedVapourPressure, CellStyle.Normal, round),
                });
                averages.Table.Add(unitCells);
            }
            // The note is added only when it contains more than whitespace, so a blank message
            // adds no empty cell.
            if (result.NoInBaseIdenWelnovelAnalyticMessage.Trim() != "")
            {
                averages.Messages.AddCell(result.NoInBaseIdenWelnovelAnalyticMessage, "R");
            }
            return averages;
        }

        /// <summary>
        /// Builds the boiling temperature table: for each distilled percentage, the temperature by
        /// mass and by volume. The values are held as strings and parsed with the current culture
        /// before formatting.
        /// </summary>
        private static ReportSubSection GetTemperatureTable(ReportObjectDha result, string round)
        {
            var temperature = new ReportSubSection
            {
                Id = "Dist",
                Name = Resources.DhaBoilingTemperature,
                Style = TableStyle.VerticallyWithNumber,
                SimpleHeaders = new List<string>
                {
                    Resources.DistillationOffPercent,
                    Resources.DhaByMassC,
                    Resources.DhaByVolumeC
                },
                
                Table = new ReportTable()
            };
            // Rows keep the order of ReportTemperatureTable; nothing here sorts them by
            // percentage.
            foreach (var temperUnit in result.ReportTemperatureTable)
            {
                // A stored value that the current culture cannot parse throws a FormatException,
                // so this table needs numeric text written in the same culture.
                var unitCells = new Cells(new[]
                {
                    new Cell(Convert.ToDouble(temperUnit.Percents), CellStyle.Normal, round),
                    new Cell(Convert.ToDouble(temperUnit.OutputByMass), CellStyle.Normal, round),
                    new Cell(Convert.ToDouble(temperUnit.OutputByVolume), CellStyle.Normal, round),
                });
                temperature.Table.Add(unitCells);
            }
            return temperature;
        }

        /// <summary>
        /// Builds the fraction composition table, pairing each distilled percentage with its
        /// temperature, one row per entry in ReportFractionCompositionTable, parsed the same way as
        /// the boiling table.
        /// </summary>
        private static ReportSubSection GetFractionsTable(ReportObjectDha result, string round)
        {
            var fractions = new ReportSubSection
            {
                Id = "Fr",
                Name = Resources.DistillationCompositionFractions,
                Style = TableStyle.VerticallyWithNumber,
                SimpleHeaders = new List<string>
                {
                    Resources.DistillationOffPercent,
                    Resources.CommonTemperature,
                },
                
                Table = new ReportTable()
            };
            // Each entry gives exactly two cells, matching the two headers of percentage off and
            // temperature.
            foreach (var temperUnit in result.ReportFractionCompositionTable)
            {
                var unitCells = new Cells(new[]
                {
                    new Cell(Convert.ToDouble(temperUnit.Percents), CellStyle.Normal, round),
                    new Cell(Convert.ToDouble(temperUnit.OutputTemperature), CellStyle.Normal, round),
                });
                fractions.Table.Add(unitCells);
            }
            return fractions;
        }

        /// <summary>
        /// Builds the oxygenates table: component name, oxygen share, mass percentage and oxygen
        /// mass percentage, one row per entry in ReportOxygenatesTable.
        /// </summary>
        private static ReportSubSection GetOxygenatesTable(ReportObjectDha result, string round)
        {
            var oxygenates = new ReportSubSection
            {
                Id = "GrCompOxy",
                Name = Resources.DhaOxygenates,
                Style = TableStyle.VerticallyWithNumber,
                SimpleHeaders = new List<string>
                {
                    Resources.CommonComponent,
                    Resources.En13132OxygenPart,
                    Resources.DhaMassPerc,
                    Resources.DhaOxygenPartMassPerc,
                },
                
                Table = new ReportTable()
            };
            // This loop changes the result's own units: null output strings are replaced with
            // empty strings, and the change stays after the method returns.
            foreach (var unit in result.ReportOxygenatesTable)
            {
                if (unit.OxygenShareOutput == null) unit.OxygenShareOutput = "";
                if (unit.MassPercOutput == null) unit.MassPercOutput = "";
                if (unit.OxygenMassOutput == null) unit.OxygenMassOutput = "";
                // The cells use the numeric OxygenShare, MassPerc and OxygenMass fields formatted
                // with Round, not the *Output strings cleaned above.
                var unitCells = new Cells(new[]
                {
                    new Cell(unit.Name, "R"),
                    new Cell(unit.OxygenShare, CellStyle.Normal, round),
                    new Cell(unit.MassPerc, CellStyle.Normal, round),
                    new Cell(unit.OxygenMass, CellStyle.Normal, round),
                });
                oxygenates.Table.Add(unitCells);
            }
            return oxygenates;
        }
    }
}
