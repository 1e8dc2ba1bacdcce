/*
 * Builds a report section for a chromatographic composition analysis. It averages peak
 * concentrations over the selected analysis chromatograms, checks the spread of calibration
 * coefficients and the repeatability range for each component, derives uncertainties and molar
 * fractions, and sums components into four groups. GetReportSection stores the calculation name in
 * the static _calcName, which CodeReducingAndgetTempResult and CreateResultGroupTable later read,
 * so GetReportSection must run first. Data then flows through one TempResult:
 * CodeReducingAndgetTempResult fills it, CodeReducingAndGetGroupTable copies averages into its
 * rows and appends a Sum row, and CodeReducingAndGetResTables formats the control tables before
 * the subsection builders render them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Welnovel.Analytic31.Combine.Base;
using Welnovel.Analytic31.Combine.Properties;
using Welnovel.Analytic31.Combine.Calculations;
using Welnovel.Chromatogram.Model;
using Welnovel.ReportHelper;
using Welnovel.Reference;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Chromatogram.Checkup.Process;
using Welnovel.Analytic31.Combine;

namespace Welnovel.Analytic31.Combine.Calculations
{
    public class Gost33012_2014b
    {
        /// <summary>
        /// Key under which this calculation's settings, reference data, test output and synonym
        /// lookups are stored.
        /// </summary>
        public const string Id = "Gost33012_2014b";
        public const int Version = 1;

        /// <summary>
        /// Used both as the calibration subsection title and as the switch value that
        /// GetCallibrationOrConvergenceControl compares against to pick calibration headers, rows
        /// and the null return, so changing the text changes both.
        /// </summary>
        private const string CallibrationControlName = "Контроль градуировки";
        /// <summary>
        /// Title of the repeatability subsection; any table name other than the calibration one is
        /// rendered in this layout.
        /// </summary>
        private const string ConvergenceControlName = "Контроль сходимости и результатов анализа";

        /// <summary>
        /// Rebuilt near the end of every GetReportSection call and then filled with the final mass
        /// and molar values, so it holds the peaks of the most recent report.
        /// </summary>
        static List<PeakWrapper> _allPeaks;

        /// <summary>
        /// Calculation name of the current report, set on entry to GetReportSection; the settings
        /// lookups in CodeReducingAndgetTempResult and CreateResultGroupTable read it, so those
        /// methods depend on GetReportSection having set it first.
        /// </summary>
        private static string _calcName;


        /// <summary>
        /// Default parameter set for this calculation. GetReportSection and its helpers read
        /// CommonNormalization, CommonRounding and CommonCalibrationChromatograms back by these
        /// exact names, so renaming one here breaks its lookup.
        /// </summary>
        public static CalculationSettings DefaultSettings()
        {
            return new CalculationSettings
            {
                Id = Id,
                Version = 3,
                IsActive = true,
                IsEnabled = true,
                Parameters = new System.Collections.ObjectModel.ObservableCollection<Parameter>
                {
                    new Parameter
                    {
                        // The reference chosen here supplies the component tables, such as molar
                        // masses, that GetReportSection loads; the CommonRounding default F4 is
                        // later passed on as the OutData format string.
                        Name = "CommonReference",
                        IsLock = true,
                        Action = ActionId.Reference,
                        Value = Resources.CommonEmbedded
                    },
                    new Parameter
                    {
                        Name = "CommonCalibrationChromatograms",
                        Value = "",
                        Action = ActionId.ChromatogramList,
                        IsLock = true
                    },
                     new Parameter
                    {
                        Name = "CommonRounding",
                        Value = "F4",
                        Action = ActionId.ComboBox,
                        IsLock = true
                    },
                     new Parameter
                    {
                        Name = "CommonNormalization",
                        Value = false
                    },
                     new Parameter
                    {
                        Name = "CommonNewPdfPage",
                        Value = true
                    },
                }
            };
        }

        /// <summary>
        /// Entry point. It reads the settings into a Gost33012Settings, computes everything, then
        /// adds subsections in a fixed order: calibration list, optional calibration control,
        /// repeatability control, individual composition, group composition and errors. Finally it
        /// stores the per-peak mass and molar results under the calculation name.
        /// </summary>
        public static Welnovel.ReportHelper.ReportSection GetReportSection(CombineData data, CombineSettings settings, string calcName)
        {

            // Must be set before any helper runs, because CodeReducingAndgetTempResult and
            // CreateResultGroupTable look up settings by this static name.
            _calcName = calcName;
            var reportSection = new ReportSection
            {
                Name = CombineHelper.GetName(_calcName),
                IsNewPdfPage = CombineBase.IsNewPage(settings.Calculations, _calcName),
                SubSections = new List<ReportSubSection>()
            };
            // A package whose chromatogram number is zero means nothing was selected, so the
            // section is returned empty with that message and no calculation runs.
            if (data.Package.Chromatogram.Number == 0) return reportSection.ReturnEmptySection(Resources.NotSelectedChromatograms);

            // CommonNormalization controls whether DataNormalization adjusts rows toward a total
            // of 100. CommonRounding becomes OutData: "R" means raw invariant numbers in the
            // control and individual tables, and any other value means fixed rounding to two or
            // three digits.
            var settingsGost = new Gost33012Settings
            {
                CorrectMaxConcentration = CombineBase.GetValue<bool>(settings.Calculations, _calcName, "CommonNormalization"),
                OutData = CombineBase.GetValue<string>(settings.Calculations, _calcName, "CommonRounding"),

            };
            // Loads these reference tables into data under this calculation before the wrappers
            // are built; the same tables are loaded again later for the rebuilt peak list.
            string[] tables = { "MolarMass", "Extras", "Formula", "OctaneNumber" };
            CombineHelper.GetReferenceData(data, settings.Calculations, Id, _calcName, tables);
            var reference = CombineHelper.GetReference(settings.Calculations, Id);

            // Order matters here. The group table call below copies values from result and appends
            // the Sum row that GetIndividualCompositionTable treats as its last line, and the
            // control tables are then built from the same result.
            TempResult result = CodeReducingAndgetTempResult(data, settings, settingsGost, false, reference); //основа основ. код,формируюший основы основ

            List<GroupComposition> resultGroupTable2 = CodeReducingAndGetGroupTable(data, settingsGost, settings, result);//код, формирующий таблицу группового состава

            // Index 0 holds the calibration control rows and index 1 the repeatability rows, as
            // built by GetResultTablesCallibrationControlAndConvergenceCollection.
            List<List<CallibrationControlAndConvergenceTable>> resultTablesControlOfCallibrationAndConvergence = CodeReducingAndGetResTables(result, settingsGost, settings);// код, формирующий таблицу контроля и конвергенции

            bool noCallChroms = Common.IsNull(result.CalibrationChromatograms);
            reportSection.AddSubSection(GetCallibrationChromsList(result, noCallChroms));

            // The calibration subsection is null when no component has a standard, so it is added
            // only when present.
            var callibrControlSubsec = GetCallibrationOrConvergenceControl(resultTablesControlOfCallibrationAndConvergence[0], CallibrationControlName, "GradCtrl", settingsGost);
            if (callibrControlSubsec != null)
            {
                reportSection.AddSubSection(callibrControlSubsec);
            }

            var convergControlSubsec = GetCallibrationOrConvergenceControl(resultTablesControlOfCallibrationAndConvergence[1], ConvergenceControlName, "Ctrl", settingsGost);
            if (convergControlSubsec != null)
            {
                reportSection.AddSubSection(convergControlSubsec);
            }

            reportSection.AddSubSection(GetIndividualCompositionTable(result, settingsGost));

            reportSection.AddSubSection(GetGroupComposition(resultGroupTable2));
            // Errors collected in data under this calculation name are appended after all the
            // tables.
            CombineHelper.AddErrors2ReportSection(data, _calcName, reportSection, true);

            CombineBase.OutputTestData(data, settings.IsTestMode, data.AllPeaks, Id);
            // After the report is built, the peak list is rebuilt from data and the reference
            // tables are reloaded for it. Each peak whose name matches a row of the individual
            // composition table then gets that row's mass and molar values with their
            // uncertainties; peaks without a matching row keep whatever ConcMass2 and ConcMolar2
            // they already had.
            _allPeaks = DataPreparation.GetAllPeaks(data, settings);
            CombineHelper.GetReferenceData(data, settings.Calculations, Id, _calcName, tables, _allPeaks);
            // Every row is compared with every peak, so all peaks that share a name receive the
            // same values.
            foreach (var ress in result.PeaksComponentsShowTable2)
            { 
                foreach (var peakWrapper in _allPeaks)
                {
                    if (ress.Name == peakWrapper.Name)
                    {
                        peakWrapper.ConcMass2.Value = ress.MassConcentrationDouble;
                        peakWrapper.ConcMass2.Delta = ress.MassUncertaintyDouble;
                        peakWrapper.ConcMolar2.Value = ress.MolarConcentrationDouble;
                        peakWrapper.ConcMolar2.Delta = ress.MolarUncertaintyDouble;
                    }
                }
            }
            data.AddAllPeaksResult(_calcName, _allPeaks);
            return reportSection;
        }

        /// <summary>
        /// Lists each calibration chromatogram as its date followed by its number. When none are
        /// selected, the subsection gets no messages and its title switches to the not-selected
        /// text.
        /// </summary>
        private static Welnovel.ReportHelper.ReportSubSection GetCallibrationChromsList(TempResult result, bool noCallChroms)
        {
            var subsection = new ReportSubSection() { Id = "GradChr", Name = Resources.CommonCalibrationChromatograms, Style = Welnovel.ReportHelper.TableStyle.Full };
            subsection.IsNumerableMessages = false;
            if (!noCallChroms)
            {
                foreach (var ch in result.CalibrationChromatograms)
                {
                    subsection.Messages.AddCell(ch.Date.ToString() + " " + ch.Number.ToString(), "R");
                }
            }
            else
            {
                subsection.Name = Resources.CommonCalibrationChromatogramsNotSelect;
            }
            return subsection;
        }

        /// <summary>
        /// Renders one of the two control tables with seven columns: component, max, min, average,
        /// range, normative range and acceptability. For calibration it returns null when no row
        /// has GetStandard, and only GetStandard rows are drawn; for repeatability every row is
        /// drawn.
        /// </summary>
        private static ReportSubSection GetCallibrationOrConvergenceControl(ICollection<CallibrationControlAndConvergenceTable> tableData,
            string tableName, string id, Gost33012Settings settingsGost)//Создание подраздела отчета (контроль градуировки или сходимости)
        {
            if (tableName == CallibrationControlName)
            {
                if (tableData.Count(s => s.GetStandard) == 0) return null;
            }
            // AdditionalHeaders forms a second header row with one entry per column: the three
            // value columns share the mass-percent unit and the two range columns share the range
            // label.
            var subsection = new ReportSubSection() { Id = id, Name = tableName, Style = TableStyle.Full, AdditionalHeaders = new List<string>(), Table = new ReportTable() };
            // An empty table yields a subsection with neither headers nor rows.
            if (tableData.Count > 0)
            {
                string topHeaderRkKxMax = "";
                string topHeaderRkKxMin = "";
                string topHeaderRkKxAver = "";

                if (tableName == CallibrationControlName)//"Контроль градуировки"
                {
                    topHeaderRkKxMax = Resources.Gost33012Kmax;
                    topHeaderRkKxMin = Resources.Gost33012Kmin;
                    topHeaderRkKxAver = Resources.Gost33012Kavg;
                }
                else//Контроль сходимости
                {
                    topHeaderRkKxMax = Resources.Gost33012Xmax;
                    topHeaderRkKxMin = Resources.Gost33012Xmin;
                    topHeaderRkKxAver = Resources.Gost33012AverageValue;
                }
                subsection.AdditionalHeaders.Add(Resources.CommonComponent);
                subsection.AdditionalHeaders.Add(Resources.Gost33012MassPerc);
                subsection.AdditionalHeaders.Add(Resources.Gost33012MassPerc);
                subsection.AdditionalHeaders.Add(Resources.Gost33012MassPerc);
                subsection.AdditionalHeaders.Add(Resources.CommonRange);
                subsection.AdditionalHeaders.Add(Resources.CommonRange);
                subsection.AdditionalHeaders.Add(Resources.CommonAcceptability);

                subsection.AddKeyAndSimpleHeader("Component", Resources.CommonComponent);
                subsection.AddKeyAndSimpleHeader("Max", topHeaderRkKxMax);
                subsection.AddKeyAndSimpleHeader("Min", topHeaderRkKxMin);
                subsection.AddKeyAndSimpleHeader("Aver", topHeaderRkKxAver);
                subsection.AddKeyAndSimpleHeader("Range", Resources.Gost33012Range);
                subsection.AddKeyAndSimpleHeader("RangeNormative", Resources.Gost33012RangeNormative);
                subsection.AddKeyAndSimpleHeader("Acceptability", Resources.CommonAcceptability);
                if (tableName == CallibrationControlName)
                {
                    foreach (var resultTable in tableData)
                    {
                        if (resultTable.GetStandard == true)
                        {
                            string resultCallibrationDifferenceVaule = "";
                            string resultCallibrationNormativeValue = "";
                            // With "R" output, the range and its limit are printed in full
                            // invariant form. Otherwise DeltaValueRounded with 2 receives the
                            // value as both value and delta, and GetString maps infinity to ∞, NaN
                            // to "-" and an empty result to zero with two decimals.
                            if (settingsGost.OutData == "R")
                            {
                                resultCallibrationDifferenceVaule = resultTable.RkDifferenceVaule.ToString(CultureInfo.InvariantCulture).ToString();
                                resultCallibrationNormativeValue = resultTable.RkNormativeValue.ToString(CultureInfo.InvariantCulture).ToString();

                            }
                            else
                            {
                                resultCallibrationDifferenceVaule = GetString(new DeltaValueRounded(resultTable.RkDifferenceVaule, resultTable.RkDifferenceVaule, 2));
                                resultCallibrationNormativeValue = GetString(new DeltaValueRounded(resultTable.RkNormativeValue, resultTable.RkNormativeValue, 2));
                            }
                            // The max, min and average columns take the strings prepared by
                            // PreparationTablesForreport, so that method must run before this one.
                            subsection.Table.Add(new Cells(
                                new Cell(resultTable.PeakName, "R"),
                                new Cell(resultTable.RkMaxReport, "R"),
                                new Cell(resultTable.RkMinReport, "R"),
                                new Cell(resultTable.KAverageReport, "R"),
                                new Cell(resultCallibrationDifferenceVaule, CellStyle.Bold, "R"),
                                new Cell(resultCallibrationNormativeValue, CellStyle.Bold, "R"),
                                new Cell(resultTable.CallibrationAcceptability, "R")
                            ));
                        }
                    }
                }
                else
                {
                    foreach (var resultTable in tableData)
                    {
                        string resultDifferenceVaule = "";
                        string resultNormativeValue = "";
                        // Same choice as in the calibration branch: "R" prints raw invariant text,
                        // and any other format rounds through DeltaValueRounded to 2.
                        if (settingsGost.OutData == "R")
                        {
                            resultDifferenceVaule = resultTable.RxDifferenceVaule.ToString(CultureInfo.InvariantCulture).ToString();
                            resultNormativeValue = resultTable.RxNormativeValue.ToString(CultureInfo.InvariantCulture).ToString();

                        }
                        else
                        {
                            resultDifferenceVaule = GetString(new DeltaValueRounded(resultTable.RxDifferenceVaule, resultTable.RxDifferenceVaule, 2));
                            resultNormativeValue = GetString(new DeltaValueRounded(resultTable.RxNormativeValue, resultTable.RxNormativeValue, 2));
                        }
                        // The average column shows the mean concentration over the analysis
                        // chromatograms; a missing value shows "-" as set by
                        // PreparationTablesForreport.
                        subsection.Table.Add(new Cells(
                            new Cell(resultTable.PeakName, "R"),
                            new Cell(resultTable.RxMaxReport, "R"),
                            new Cell(resultTable.RxMinReport, "R"),
                            new Cell(resultTable.AverageConcentrationReport, "R"),
                            new Cell(resultDifferenceVaule, CellStyle.Bold, "R"),
                            new Cell(resultNormativeValue, CellStyle.Bold, "R"),
                            new Cell(resultTable.ConvergenceAcceptability, "R")
                        ));
                    }
                }
            }
            return subsection;
        }

        /// <summary>
        /// Turns an empty string into "-" so that blank cells in the Sum and group rows show a
        /// dash.
        /// </summary>
        private static string GetString(string str)
        {
            if(str == "") { str = "-"; }
            return str;
        }

        /// <summary>
        /// Joins a value and its uncertainty. A "-" value gives "-", and a value with a "-"
        /// uncertainty gives the value alone. Otherwise both are joined, so "12.35" and "0.41" give
        /// "12.35 ± 0.41".
        /// </summary>
        private static string GetString(string value, string uncertainty)
        {
            var result = "-";
            if (value == "-")
                result = "-";

            else if (value != "-" & uncertainty == "-")
                result = value;

            else if (value != "-" & uncertainty != "-")
                result = value + " ± " + uncertainty;

            return result;
        }

        /// <summary>
        /// Positive infinity becomes ∞ and NaN becomes "-", with the NaN check overriding the text
        /// already chosen. An empty rounded text becomes zero formatted with two decimals in the
        /// current culture.
        /// </summary>
        private static string GetString(DeltaValueRounded deltaValueRounded)
        {
            string str;
            if (double.IsPositiveInfinity(deltaValueRounded.Value))
            { str = "∞"; }
            else { str = deltaValueRounded?.ValueString; }

            if (double.IsNaN(deltaValueRounded.Value))
            { str = "-"; }
            if(str == "")
            { str = 0.ToString("f2"); }
            return str;
        }

        /// <summary>
        /// Builds the individual composition table from PeaksComponentsShowTable2 and treats its
        /// last row as the Sum row appended by BigNormalizationPreparing1. That method must
        /// therefore have run first, and an empty list would make Last throw.
        /// </summary>
        private static ReportSubSection GetIndividualCompositionTable(TempResult res, Gost33012Settings settingsGost)
        {
            var subsection = new ReportSubSection
            {
                Id = "IndComp",
                Name = Resources.CommonCompositionIndividual,
                Style = TableStyle.Full,
                Table = new ReportTable()
            };
            subsection.AddKeyAndSimpleHeader("Component", Resources.CommonComponent);
            subsection.AddKeyAndSimpleHeader("MassPerc", Resources.Gost33012MassPerc);
            subsection.AddKeyAndSimpleHeader("MolarPerc", Resources.RRaldeza59MolarFraction);

            var firstPage = res.PeaksComponentsShowTable2;
            // When the Sum row's numeric mass or molar value is zero, both of its texts are
            // replaced by F2 sums over all rows; for example, component rows of 60.5 and 39.4 with
            // a zero Sum row give "99.90".
            if (firstPage.Last().MassConcentrationDouble == 0 | firstPage.Last().MolarConcentrationDouble == 0)
            {
                firstPage.Last().MassConcentration = firstPage.Sum(mas => mas.MassConcentrationDouble).ToString("F2");
                firstPage.Last().MolarConcentration = firstPage.Sum(mas => mas.MolarConcentrationDouble).ToString("F2");
            }

            // Component rows show value ± uncertainty in italics; the last row shows its name in
            // bold italics and only the stored Sum text.
            for (int i = 0; i < firstPage.Count; i++)
            {
                if (i != firstPage.Count - 1)
                {
                    var massConcentration = firstPage[i].MassConcentrationDouble.ToString(CultureInfo.InvariantCulture);
                    var molarConcentration = firstPage[i].MolarConcentrationDouble.ToString(CultureInfo.InvariantCulture);
                    var massUncertainty = firstPage[i].MassUncertaintyDouble.ToString(CultureInfo.InvariantCulture);
                    var molarUncertainty = firstPage[i].MolarUncertaintyDouble.ToString(CultureInfo.InvariantCulture);
                    // Any OutData other than "R" rounds concentrations with DeltaValueRounded at 3
                    // and uncertainties at 2, passing each value as its own delta; "R" keeps the
                    // full invariant text.
                    if (settingsGost.OutData != "R")
                    {
                        massConcentration = GetString(new DeltaValueRounded(firstPage[i].MassConcentrationDouble, firstPage[i].MassConcentrationDouble, 3));
                        molarConcentration = GetString(new DeltaValueRounded(firstPage[i].MolarConcentrationDouble, firstPage[i].MolarConcentrationDouble, 3));
                        massUncertainty = GetString(new DeltaValueRounded(firstPage[i].MassUncertaintyDouble, firstPage[i].MassUncertaintyDouble, 2));
                        molarUncertainty = GetString(new DeltaValueRounded(firstPage[i].MolarUncertaintyDouble, firstPage[i].MolarUncertaintyDouble, 2));
                    }

                    var massStr = GetString(massConcentration, massUncertainty);
                    var molarStr = GetString(molarConcentration, molarUncertainty);

                    subsection.Table.Add(new Cells(
                        new Cell(firstPage[i].Name, "R"),
                        new Cell(massStr, CellStyle.Italics, "R"),
                        new Cell(molarStr, CellStyle.Italics, "R")));

                }
                else
                {
                    // Empty Sum texts, such as those left by a NaN sum, are shown as "-".
                    firstPage[i].MassConcentration = GetString(firstPage[i].MassConcentration);
                    firstPage[i].MolarConcentration = GetString(firstPage[i].MolarConcentration);
                    subsection.Table.Add(new Cells(
                        new Cell(firstPage[i].Name, CellStyle.ItalicsBold, "R"),
                        new Cell(firstPage[i].MassConcentration, CellStyle.Italics, "R"),
                        new Cell(firstPage[i].MolarConcentration, CellStyle.Italics, "R")));
                }
            }
            // Lists the components that lack a molar mass, as reported by CalcMolarConcentration,
            // below the table.
            if (res.ErrorConcentrationsMessage != "")
            {
                subsection.Messages.AddCell(res.ErrorConcentrationsMessage, "R");
            }
            return subsection;
        }

        /// <summary>
        /// Produces one row per group in the fixed order of CreateResultGroupTable; empty outputs
        /// from NaN sums are shown as "-".
        /// </summary>
        private static ReportSubSection GetGroupComposition(List<GroupComposition> resultGroupTable)
        {
            var subsection = new ReportSubSection
            {
                Id = "GrComp",
                Name = Resources.DistillationCompositionGroup,
                Style = TableStyle.Full,
                Table = new ReportTable()
            };
            subsection.AddKeyAndSimpleHeader("Component", Resources.CommonComponent);
            subsection.AddKeyAndSimpleHeader("MassPerc", Resources.Gost33012MassPerc);
            subsection.AddKeyAndSimpleHeader("MolarPerc", Resources.RRaldeza59MolarFraction);
            foreach (var group18 in resultGroupTable)
            {
                group18.MassOutput = GetString(group18.MassOutput);
                group18.MolarOutput = GetString(group18.MolarOutput);
                subsection.Table.Add(new Cells(
                    new Cell(group18.GroupName, "R"),
                    new Cell(group18.MassOutput, CellStyle.Italics, "R"),
                    new Cell(group18.MolarOutput, CellStyle.Italics, "R")));
            }
            return subsection;
        }
        /// <summary>
        /// Builds the shared TempResult. It gathers the analysis and calibration chromatograms,
        /// builds name-merged peak lists for both and wraps them with reference components. It then
        /// runs calibration control, range, uncertainty and molar conversion in that order;
        /// uncertainty must come before molar conversion because molar uncertainty is scaled from
        /// Uncertainty.
        /// </summary>
        public static TempResult CodeReducingAndgetTempResult(CombineData data, CombineSettings settings, Gost33012Settings settingsGost, bool noGradChroms, ReferencePackage reference)//код,формируюший основы основ
        {
            var allAnalisisChroms = data.Package.AllChromatograms.ToList();

            // Calibration chromatograms come from the CommonCalibrationChromatograms parameter of
            // the calculation named in _calcName.
            List<Welnovel.Chromatogram.Model.Chromatogram> callibrationChrs = CombineBase.GetAdditionalChromatograms(settings.Calculations, data, _calcName, "CommonCalibrationChromatograms");

            var resCallibrationChrs = new List<Welnovel.Chromatogram.Model.Chromatogram>();
            resCallibrationChrs = callibrationChrs;

            //первый блок кода-Подготовка данных
            var stringPeaks2 = new List<string>();
            var stringChroms1 = new List<string>();
            var inputCh1 = new List<Chromatogram1>();

            var stringPeaks2Grad = new List<string>();
            var stringChroms1Grad = new List<string>();
            var inputCh1Grad = new List<Chromatogram1>();

            //анализ второго подраздела
            FillInputData(data, true, stringPeaks2, stringChroms1, inputCh1);
            //калибровка первого подраздела
            FillInputData(data, false, stringPeaks2Grad, stringChroms1Grad, inputCh1Grad, callibrationChrs);

            //второй блок кода - подготовка посимвольных коллекций.
            var peaksComponentsShow = new List<PeakComponent2>();
            var peaksComponentsShowTable2 = new List<ResultPeaksMassMolar2>();
            // The analysis and calibration inputs each become one row per distinct peak name. The
            // analysis rows feed the individual table and the repeatability control; the
            // calibration rows feed only the calibration control table.
            CreatePeaksCollections(stringPeaks2, inputCh1, peaksComponentsShow, peaksComponentsShowTable2);

            var peaksComponentsShowGrad = new List<PeakComponent2>();
            var peaksComponentsShowTableGrad2 = new List<ResultPeaksMassMolar2>();
            CreatePeaksCollections(stringPeaks2Grad, inputCh1Grad, peaksComponentsShowGrad, peaksComponentsShowTableGrad2);

            var referenceComponents = reference.Components;
            // Both wrapper arrays pair chromatogram peaks with reference components, and the calls
            // below fill their peaks with averages, coefficients and ranges.
            ChromatogramWrapper1[] chromatograms = WrappersFactory.CreateWrappers(allAnalisisChroms, referenceComponents);
            ChromatogramWrapper1[] chromatograms2 = WrappersFactory.CreateWrappers(resCallibrationChrs, referenceComponents);

            // ErrorConcentrationsMessage starts empty and is replaced by the molar-mass message
            // below.
            var result = new TempResult
            {
                IsHomogenious = CheckHomogeniousHelper.CheckHomogeneous(allAnalisisChroms),
                Gost33012ChromatogramsCalc = chromatograms, //список хроматограмм анализа
                Gost33012ChromatogramsCalibration = chromatograms2, //список хроматограмм градуировки
                CalibrationChromatograms = WrappersFactory.CreateCalibrationWrappers(resCallibrationChrs),
                PeaksComponentsShowTable2 = peaksComponentsShowTable2,
                PeaksComponentsShow = peaksComponentsShow,
                PeaksComponentsShowGrad = peaksComponentsShowGrad,
                InputCh1 = inputCh1,
                ReferenceComponents = referenceComponents,
                ErrorConcentrationsMessage = ""
            };

            // Calibration control runs only when calibration wrappers exist; otherwise no peak is
            // marked GetStandard here, and the calibration subsection is left out of the report.
            if (chromatograms2.Length !=0)
            {
                CalibrationControl(chromatograms2, result);
            }

            CalcRange(chromatograms, result);

            // Must run before CalcMolarConcentration, which divides Uncertainty by the average to
            // scale the molar uncertainty.
            CalcUncertainty(chromatograms);

            string message2 = CalcMolarConcentration(chromatograms);
            result.ErrorConcentrationsMessage = message2;

            return result;
        }


        /// <summary>
        /// Copies each peak's average mass and molar concentration into the table row with the same
        /// name, formats the rows and appends the Sum row, then groups the first chromatogram's
        /// peaks and sums them into four groups. When several wrappers contain the same name, the
        /// last one visited wins.
        /// </summary>
        public static List<GroupComposition> CodeReducingAndGetGroupTable(CombineData data, Gost33012Settings settingsGost, CombineSettings settings, TempResult result)
        {
            foreach (var ch in result.PeaksComponentsShowTable2)
            {
                foreach (var chrs in result.Gost33012ChromatogramsCalc)
                {
                    foreach (var peak in chrs.Peaks)
                    {
                        if (ch.Name == peak.Name)
                        {
                            ch.MassConcentrationDouble = peak.AverageConcentration;
                            ch.MolarConcentrationDouble = peak.MolarConcentration;
                        }

                    }
                }
            }

            // After this call the list ends with the Sum row, which GetIndividualCompositionTable
            // relies on.
            BigNormalizationPreparing1(result.PeaksComponentsShowTable2, result, settingsGost, settings);

            // Grouping uses only the first analysis chromatogram that has peaks, with
            // concentrations taken from the table rows just filled.
            var allGroupPeaks = GroupsPeaksInTheFirstChromatogram(result.InputCh1, result.ReferenceComponents, result.PeaksComponentsShowTable2);
            GetResultGroups(data, allGroupPeaks, result.ReferenceComponents);
            return CreateResultGroupTable(settings, allGroupPeaks);
        }

        /// <summary>
        /// Formats concentrations for output, builds the calibration and repeatability rows and
        /// fills their report strings; the returned list holds calibration at index 0 and
        /// repeatability at index 1.
        /// </summary>
        public static List<List<CallibrationControlAndConvergenceTable>> CodeReducingAndGetResTables(TempResult result, Gost33012Settings settingsGost, CombineSettings settings)
        {
            RoundForOutput(result.PeaksComponentsShow, result.PeaksComponentsShowGrad, result.PeaksComponentsShowTable2, settingsGost.OutData, settings);
            var resultTablesControlOfCallibrationAndConvergence = GetResultTablesCallibrationControlAndConvergenceCollection(result, result.PeaksComponentsShowGrad, result.PeaksComponentsShow);

            PreparationTablesForreport(resultTablesControlOfCallibrationAndConvergence[0], resultTablesControlOfCallibrationAndConvergence[1], settings, settingsGost.OutData);
            return resultTablesControlOfCallibrationAndConvergence;
        }

        /// <summary>
        /// Creates one row per entry of each input list, preset to NaN and empty text, then fills
        /// it from every wrapper peak with the same name, the last wrapper visited winning. Rows
        /// with no matching peak stay NaN and show as empty text or "-" after
        /// PreparationTablesForreport.
        /// </summary>
        public static List<List<CallibrationControlAndConvergenceTable>> GetResultTablesCallibrationControlAndConvergenceCollection(TempResult result, List<PeakComponent2> peaksComponentsShowGrad, List<PeakComponent2> peaksComponentsShow)
        {
            var resultTablesControlOfCallibrationAndConvergence = new List<List<CallibrationControlAndConvergenceTable>>();

            var resultTableControlOfCallibration = new List<CallibrationControlAndConvergenceTable>();
            foreach (var peakTableGrad in peaksComponentsShowGrad)
            {
                // All calibration rows share the min and max chromatogram numbers stored in
                // TempResult by the last peak processed in CalibrationControl.
                resultTableControlOfCallibration.Add(new CallibrationControlAndConvergenceTable
                {
                    PeakName = peakTableGrad.Name,
                    RkMinChromNumber = result.RkminChromatogram,
                    RkMaxChromNumber = result.RkmaxChromatogram,
                    RkMaxValue = double.NaN,
                    RkMaxReport = "",
                    RkMinValue = double.NaN,
                    RkMinReport = "",
                    KAverageValue = double.NaN,
                    KAverageReport = "",
                    RkDifferenceVaule = double.NaN,
                    RkDifferenceReport = "",
                    RkNormativeValue = double.NaN,
                    RkNormativeReport = "",
                    CallibrationAcceptability = "",
                    GetStandard = false
                });
            }
            foreach (var resultTable in resultTableControlOfCallibration)
            {
                foreach (var resWrapper in result.Gost33012ChromatogramsCalibration)
                {
                    foreach (var peakWrapper in resWrapper.Peaks)
                    {
                        if (resultTable.PeakName == peakWrapper.Name)
                        {
                            resultTable.RkMaxValue = peakWrapper.Rkmax;
                            resultTable.RkMinValue = peakWrapper.Rkmin;
                            resultTable.KAverageValue = peakWrapper.Kcp;
                            resultTable.RkDifferenceVaule = peakWrapper.Rk;
                            resultTable.RkNormativeValue = peakWrapper.RkNormative;
                            resultTable.CallibrationAcceptability = CombineHelper.GetAcceptability(peakWrapper.IsCalibrationAcceptable);
                            // GetStandard decides whether the row is rendered at all in the
                            // calibration subsection.
                            resultTable.GetStandard = peakWrapper.GetStandard;
                        }
                    }
                }
            }

            var resultTableConvergenceControl = new List<CallibrationControlAndConvergenceTable>();
            foreach (var peakTable in peaksComponentsShow)
            {
                // Repeatability rows likewise share the chromatogram numbers that CalcRange left
                // in TempResult.
                resultTableConvergenceControl.Add(new CallibrationControlAndConvergenceTable
                {
                    PeakName = peakTable.Name,
                    RkMinChromNumber = result.RxminChromatogram,
                    RkMaxChromNumber = result.RxmaxChromatogram,
                    RxMaxValue = double.NaN,
                    RxMaxReport = "",
                    RxMinValue = double.NaN,
                    RxMinReport = "",
                    AverageConcentration = double.NaN,
                    AverageConcentrationReport = "",
                    RxDifferenceVaule = double.NaN,
                    RxDifferenceReport = "",
                    RxNormativeValue = double.NaN,
                    RxNormativeReport = "",
                    ConvergenceAcceptability = ""
                });
            }
            foreach (var resultTable in resultTableConvergenceControl)
            {
                foreach (var resWrapper in result.Gost33012ChromatogramsCalc)
                {
                    foreach (var peakWrapper in resWrapper.Peaks)
                    {
                        if (resultTable.PeakName == peakWrapper.Name)
                        {
                            resultTable.RxMaxChromNumber = result.RxmaxChromatogram;
                            resultTable.RxMinChromNumber = result.RxminChromatogram;
                            resultTable.RxMaxValue = peakWrapper.Rxmax;
                            resultTable.RxMinValue = peakWrapper.Rxmin;
                            resultTable.AverageConcentration = peakWrapper.AverageConcentration;
                            resultTable.RxDifferenceVaule = peakWrapper.Rx;
                            resultTable.RxNormativeValue = peakWrapper.RxNormative;
                            resultTable.ConvergenceAcceptability = CombineHelper.GetAcceptability(peakWrapper.IsRxNormal);
                        }
                    }
                }
            }

            resultTablesControlOfCallibrationAndConvergence.Add(resultTableControlOfCallibration);
            resultTablesControlOfCallibrationAndConvergence.Add(resultTableConvergenceControl);
            return resultTablesControlOfCallibrationAndConvergence;
        }

        /// <summary>
        /// Formats the table rows using the first analysis wrapper that has peaks, optionally
        /// normalizes them toward 100 and then appends a Sum row. Both sums are taken before
        /// normalization, so the Sum row shows the raw totals. The minimum and maximum rounding
        /// digits over that wrapper's peaks drive the formatting and the normalization rounding.
        /// </summary>
        public static void BigNormalizationPreparing1(List<ResultPeaksMassMolar2> peaksComponentsShowTable2, TempResult result, Gost33012Settings settingsGost, CombineSettings settings)
        {
            bool isNormalizationNecessary = true; //для того, чтобы определить надо нормализовать в данном анализе или нет
            // Stays at 1 in this method, so the Sum row is formatted through Round with "F1".
            int minRoundDigitsForAll = 1;//Количество значащих цифр для всех пиков
            double massSum = 0;
            double molSum = 0;
            massSum = peaksComponentsShowTable2.Sum(s => s.MassConcentrationDouble);
            molSum = peaksComponentsShowTable2.Sum(s => s.MolarConcentrationDouble);
          
            // When no analysis wrapper has peaks, no formatting or normalization happens and only
            // the Sum row is appended.
            var valUN = result.Gost33012ChromatogramsCalc.FirstOrDefault(pc => pc.Peaks.Count > 0);

            if (valUN != null)
            {
                   int minRoundDigitsMass = valUN.Peaks.Min(a => a.MassConcentrationRoundDigits);
                    int minRoundDigitsMolar = valUN.Peaks.Min(a => a.MolarConcentrationRoundDigits);

                    int maxRoundDigitsMass = valUN.Peaks.Max(a => a.MassConcentrationRoundDigits);
                    int maxRoundDigitsMolar = valUN.Peaks.Max(a => a.MolarConcentrationRoundDigits);
               

                BigNormalizationPreparing2(minRoundDigitsMass, minRoundDigitsMolar, minRoundDigitsForAll, peaksComponentsShowTable2, result, isNormalizationNecessary);
                try
                {
                    // Normalization runs only when the CommonNormalization setting is on.
                    if (isNormalizationNecessary & settingsGost.CorrectMaxConcentration)
                    {
                        DataNormalization(peaksComponentsShowTable2, maxRoundDigitsMass, maxRoundDigitsMolar);
                    }
                }
                catch (Exception)
                {

                }
            }

            string massConcentration;
            string molarConcentration;
            // A NaN sum, for example from a single NaN concentration, gives an empty Sum text that
            // later renders as "-".
            if (!double.IsNaN(massSum))
            { massConcentration = massSum.Round("F" + minRoundDigitsForAll); }
            else { massConcentration = ""; }

            if (!double.IsNaN(molSum))
            { molarConcentration = molSum.Round("F" + minRoundDigitsForAll); }
            else { molarConcentration = ""; }
            // The Sum row gets only texts here, so GetIndividualCompositionTable can recompute its
            // text when its numeric fields read zero.
            peaksComponentsShowTable2.Add(new ResultPeaksMassMolar2
            {
                Name = Resources.CommonSum,
                MassConcentration = massConcentration,
                MolarConcentration = molarConcentration
            });


        }

        /// <summary>
        /// Copies each matching peak's average mass, molar value and uncertainties into the row
        /// with the same name, both as numbers and as text. Mass and molar texts are rounded to the
        /// peak's own digit count, or to 1 digit when that count is 0; for example, 12.3456 with 2
        /// digits gives "12.35". Uncertainties get a "±" prefix and Round with F2, and NaN values
        /// give empty text.
        /// </summary>
        public static void BigNormalizationPreparing2(int minRoundDigitsMass, int minRoundDigitsMolar, int minRoundDigitsForAll, List<ResultPeaksMassMolar2> peaksComponentsShowTable2,
            TempResult result, bool isNormalizationNecessary)
        {
            minRoundDigitsForAll = minRoundDigitsMass < minRoundDigitsMolar ? minRoundDigitsMass : minRoundDigitsMolar;
            if (minRoundDigitsForAll == 0)
            {
                minRoundDigitsForAll = 1;
            }

            foreach (var ch in peaksComponentsShowTable2)
            {
                foreach (var chrs in result.Gost33012ChromatogramsCalc)
                {
                    foreach (var peak in chrs.Peaks)
                    {
                        if (ch.Name == peak.Name)
                        {
                            if (!double.IsNaN(peak.AverageConcentration))
                            {
                                ch.MassConcentration = peak.MassConcentrationRoundDigits != 0 ? Math.Round(peak.AverageConcentration, peak.MassConcentrationRoundDigits).ToString("R") :
                                    Math.Round(peak.AverageConcentration, 1).ToString("R");
                            }
                            else
                            {
                                isNormalizationNecessary = false;
                                ch.MassConcentration = "";
                            }

                            if (!double.IsNaN(peak.MolarConcentration))
                            {
                                ch.MolarConcentration = peak.MolarConcentrationRoundDigits != 0 ? Math.Round(peak.MolarConcentration, peak.MolarConcentrationRoundDigits).ToString("R") :
                                     Math.Round(peak.MolarConcentration, 1).ToString("R");
                            }
                            else
                            {
                                isNormalizationNecessary = false;
                                ch.MolarConcentration = "";
                            }

                            if (!double.IsNaN(peak.Uncertainty))
                            {
                                ch.MassUncertainty = "±" + peak.Uncertainty.Round("F2");
                            }
                            else
                            {
                                ch.MassUncertainty = "";
                            }
                            if (!double.IsNaN(peak.MolarUncertainty))
                            {
                                ch.MolarUncertainty = "±" + peak.MolarUncertainty.Round("F2");
                            }
                            else
                            {
                                ch.MolarUncertainty = "";
                            }
                            ch.MassConcentrationDouble = peak.AverageConcentration;
                            ch.MolarConcentrationDouble = peak.MolarConcentration;
                            ch.MassUncertaintyDouble = peak.Uncertainty;
                            ch.MolarUncertaintyDouble = peak.MolarUncertainty;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fills the report strings of both control tables. Values use the configured format, or
        /// "R" in test or no-round mode, while ranges and limits always use two decimals. Missing
        /// calibration values become empty text and missing repeatability values "-"; in test mode
        /// acceptability is blanked.
        /// </summary>
        public static void PreparationTablesForreport(List<CallibrationControlAndConvergenceTable> callibrationControlTableReport,
            List<CallibrationControlAndConvergenceTable> convergenceControlTableReport, CombineSettings settings, string rounding)
        {
            // For example, rounding "F4" outside test mode turns 4.123456 into "4.1235", while in
            // test mode the value is printed with "R".
            string round = !settings.IsTestMode & !settings.IsNotRound ? rounding : "R";
            //округление таблицы контроля градуировки
            foreach (var tableReport in callibrationControlTableReport)
            {

                if (String.IsNullOrEmpty(tableReport.RkMinChromNumber)) { tableReport.RkMinChromNumber = ""; }

                if (String.IsNullOrEmpty(tableReport.RkMaxChromNumber)) { tableReport.RkMaxChromNumber = ""; }

                tableReport.RkMaxReport = !double.IsNaN(tableReport.RkMaxValue) ? tableReport.RkMaxValue.ToString(round) : "";
                tableReport.RkMinReport = !double.IsNaN(tableReport.RkMinValue) ? tableReport.RkMinValue.ToString(round) : "";
                tableReport.KAverageReport = !double.IsNaN(tableReport.KAverageValue) ? tableReport.KAverageValue.ToString(round) : "";
                tableReport.RkDifferenceReport = !double.IsNaN(tableReport.RkDifferenceVaule) ? tableReport.RkDifferenceVaule.Round("F2") : "";
                tableReport.RkNormativeReport = !double.IsNaN(tableReport.RkNormativeValue) ? tableReport.RkNormativeValue.Round("F2") : "";
                if (settings.IsTestMode == true)
                {
                    tableReport.CallibrationAcceptability = "";
                }
            }

            //округление таблицы контроля сходимости и результатов анализа
            foreach (var tableReport in convergenceControlTableReport)
            {
                if (String.IsNullOrEmpty(tableReport.RxMinChromNumber)) { tableReport.RkMinChromNumber = ""; }

                if (String.IsNullOrEmpty(tableReport.RxMaxChromNumber)) { tableReport.RkMaxChromNumber = "-"; }

                tableReport.RxMaxReport = !double.IsNaN(tableReport.RxMaxValue) ? tableReport.RxMaxValue.ToString(round) : "-";
                tableReport.RxMinReport = !double.IsNaN(tableReport.RxMinValue) ? tableReport.RxMinValue.ToString(round) : "-";
                tableReport.AverageConcentrationReport = !double.IsNaN(tableReport.AverageConcentration) ? tableReport.AverageConcentration.ToString(round) : "-";
                // Math.Round followed by "R" prints at most two decimals without trailing zeros:
                // 3.9216 gives "3.92" and 4.0 gives "4".
                tableReport.RxDifferenceReport = !double.IsNaN(tableReport.RxDifferenceVaule) ? Math.Round(tableReport.RxDifferenceVaule, 2).ToString("R") : "-";
                tableReport.RxNormativeReport = !double.IsNaN(tableReport.RxNormativeValue) ? Math.Round(tableReport.RxNormativeValue, 2).ToString("R") : "-";
                if (settings.IsTestMode == true)
                {
                    tableReport.ConvergenceAcceptability = "";
                }
            }
        }

        /// <summary>
        /// In test or no-round mode, non-empty row texts are replaced by full-precision numbers and
        /// res is cleared, so Concentration.ToString("") prints in general format. Otherwise res,
        /// the CommonRounding format, is applied to each component's summed concentration.
        /// </summary>
        public static void RoundForOutput(List<PeakComponent2> peaksComponents, List<PeakComponent2> peaksComponentsGrad, List<ResultPeaksMassMolar2> resPlgmm, string res, CombineSettings settings)
        {

            if (settings.IsTestMode | settings.IsNotRound)
            {
                res = "";
                foreach (var allTable in resPlgmm)
                {
                    if (allTable.MassConcentration != "") { allTable.MassConcentration = allTable.MassConcentrationDouble.ToString("R"); }
                    if (allTable.MolarConcentration != "") { allTable.MolarConcentration = allTable.MolarConcentrationDouble.ToString("R"); }
                    if (allTable.MassUncertainty != "") { allTable.MassUncertainty = "±" + allTable.MassUncertaintyDouble.ToString("R"); }
                    if (allTable.MolarUncertainty != "") { allTable.MolarUncertainty = "±" + allTable.MolarUncertaintyDouble.ToString("R"); }
                    // Rows named Gost52087SumAll get their totals recomputed at F2 over all rows
                    // and their uncertainties cleared; a zero or NaN total gives empty text.
                    if (allTable.Name == Resources.Gost52087SumAll)
                    {
                        if (!double.IsNaN(allTable.MassConcentrationDouble) & Math.Abs(allTable.MassConcentrationDouble) > 1e-9)
                        {
                            allTable.MassConcentration = resPlgmm.Sum(s => s.MassConcentrationDouble).Round("F2");
                        }
                        else { allTable.MassConcentration = ""; }
                        if (!double.IsNaN(allTable.MolarConcentrationDouble) & Math.Abs(allTable.MolarConcentrationDouble) > 1e-9)
                        {
                            allTable.MolarConcentration = resPlgmm.Sum(s => s.MolarConcentrationDouble).Round("F2");
                        }
                        else { allTable.MolarConcentration = ""; }
                        allTable.MassUncertainty = "";
                        allTable.MolarUncertainty = "";
                    }
                }
            }
            // Concentration here is the sum over chromatograms produced by CreatePeaksCollections,
            // not an average.
            foreach (var pks in peaksComponents)
            {
                pks.OutputConcentration = pks.Concentration.ToString(res);
            }

            foreach (var pksGrad in peaksComponentsGrad)
            {
                pksGrad.OutputConcentration = pksGrad.Concentration.ToString(res);
            }
        }

        /// <summary>
        /// Starts four groups at zero in a fixed order and adds each peak's mass and molar
        /// concentration to the group whose name equals its ResultGroup. A NaN concentration makes
        /// its group total NaN, shown as empty text, and peaks whose ResultGroup matches no group
        /// are not counted.
        /// </summary>
        public static List<GroupComposition> CreateResultGroupTable(CombineSettings settings, List<PeakComponent2> allGropPeaks)
        {
            //Создание групповой таблицы
            var resultGroup = new List<GroupComposition>
            {
                new GroupComposition
                {
                    GroupName = Resources.Gost33012MethaneEthaneEthene,
                    MassDouble = 0,
                    MolarDouble = 0,
                    MassOutput = "",
                    MolarOutput = ""
                },
                new GroupComposition
                {
                    GroupName = Resources.Gost33012PropanePropene,
                    MassDouble = 0,
                    MolarDouble = 0,
                    MassOutput = "",
                    MolarOutput = ""
                },
                new GroupComposition
                {
                    GroupName = Resources.Gost33012ButaneButene,
                    MassDouble = 0,
                    MolarDouble = 0,
                    MassOutput = "",
                    MolarOutput = ""
                },
                 new GroupComposition
                {
                    GroupName = Resources.Gost52087GroupOther,
                    MassDouble = 0,
                    MolarDouble = 0,
                    MassOutput = "",
                    MolarOutput = ""
                }
            };

            // Uses the calculation's round format read via _calcName, or "R" when rounding is
            // switched off.
            string normat = CombineBase.GetRoundFormat(settings.Calculations, _calcName);
            if (settings.IsNotRound) normat = "R";

            foreach (var pks in allGropPeaks)
            {
                foreach (var resultGr in resultGroup)
                {
                    if (pks.ResultGroup == resultGr.GroupName)
                    {
                        resultGr.MassDouble += pks.MassConcentration;
                        resultGr.MolarDouble += pks.MolarConcentration;
                    }
                }
            }

            foreach (var grs in resultGroup)
            {
                grs.MassOutput = !double.IsNaN(grs.MassDouble) ? grs.MassDouble.ToString(normat) : "";
                grs.MolarOutput = !double.IsNaN(grs.MolarDouble) ? grs.MolarDouble.ToString(normat) : "";
            }
            return resultGroup;
        }

        /// <summary>
        /// Gives each peak the first matching group, checked in order: methane, ethane or ethylene
        /// synonyms, then propane or propylene, then the butane and butene names, with everything
        /// else going to the other group. The checks use the reference synonyms for this
        /// calculation's Id, so a name that matches two groups lands in the earlier one.
        /// </summary>
        public static void GetResultGroups(CombineData data, List<PeakComponent2> allGropPeaks, Components reference)
        {
            foreach (var allGP in allGropPeaks)
            {
                if (CombineBase.IsRefSynonim(data, Id, allGP.Name, "метан") |
                    CombineBase.IsRefSynonim(data, Id, allGP.Name, "этан") |
                    CombineBase.IsRefSynonim(data, Id, allGP.Name, "этилен"))
                {
                    allGP.ResultGroup = Resources.Gost33012MethaneEthaneEthene;
                }
                else if (CombineBase.IsRefSynonim(data, Id, allGP.Name, "пропан") |
                         CombineBase.IsRefSynonim(data, Id, allGP.Name, "пропилен"))
                {
                    allGP.ResultGroup = Resources.Gost33012PropanePropene;
                }
                else if (CombineBase.IsRefSynonim(data, Id, allGP.Name, "бутан") |
                         CombineBase.IsRefSynonim(data, Id, allGP.Name, "бутилены") |
                         CombineBase.IsRefSynonim(data, Id, allGP.Name, "и-бутан") |
                         CombineBase.IsRefSynonim(data, Id, allGP.Name, "транс-2-бутен") |
                         CombineBase.IsRefSynonim(data, Id, allGP.Name, "и-бутен") |
                         CombineBase.IsRefSynonim(data, Id, allGP.Name, "цис-2-бутен"))

                {
                    allGP.ResultGroup = Resources.Gost33012ButaneButene;
                }
                else
                {
                    allGP.ResultGroup = Resources.Gost52087GroupOther;
                }
            }
        }

        /// <summary>
        /// Takes the first input chromatogram with peaks and keeps its peaks with a positive
        /// concentration. For each peak it collects the synonyms of every reference component whose
        /// name equals the peak name ignoring case; if there are none, it takes the synonyms of a
        /// component that lists the exact peak name, the last such component winning.
        /// Concentrations are then taken from the table rows with the same name.
        /// </summary>
        public static List<PeakComponent2> GroupsPeaksInTheFirstChromatogram(List<Chromatogram1> inputCh, Components reference, List<ResultPeaksMassMolar2> peaksComponentsShowTable2)
        {
            //группировка полученных пиков в первом хроматограмме
            var firstChrom = inputCh.FirstOrDefault(pc => pc.Peaks1.Count > 0);
            // When no chromatogram holds peaks, for example when only the empty placeholder from
            // FillInputData exists, the result is empty and every group sums to zero.
            var groups1 = firstChrom != null ? firstChrom.Peaks1.Where(c => c.Concentration > 0) : Enumerable.Empty<PeakComponent2>();

            var groups2 = new List<PeakComponent2>();

            string name = " ";
            string group = " ";

            foreach (var peakComp11 in groups1)
            {

                List<string> names1 = new List<string>();
                foreach (var refer in reference)
                {
                    // Every synonym of a component whose name matches is added to names1.
                    foreach (var nam in refer.Names)
                    {
                        if (peakComp11.Name.ToLower() == refer.Name.ToLower())
                        {
                            name = peakComp11.Name;
                            group = !string.IsNullOrEmpty(peakComp11.Group) ? peakComp11.Group : "";
                            names1.Add(nam);
                        }
                        else
                        {
                            name = peakComp11.Name;
                            group = !string.IsNullOrEmpty(peakComp11.Group) ? peakComp11.Group : "";
                        }
                    }
                }
                groups2.Add(new PeakComponent2
                {
                    Name = name,
                    Group = group,
                    Names = names1,
                    ResultGroup = ""
                });
            }

            foreach (var gr2 in groups2)
            {
                if (gr2.Names.Count == 0)
                {
                    foreach (var temp in reference)
                    {
                        if (temp.Names.Contains(gr2.Name))
                        {
                            gr2.Names = temp.Names.ToList();
                        }
                    }
                }
            }

            foreach (var peakComp in groups2)
            {
                foreach (var resPeakTable in peaksComponentsShowTable2)
                {
                    if (peakComp.Name == resPeakTable.Name)
                    {
                        peakComp.MassConcentration = resPeakTable.MassConcentrationDouble;
                        peakComp.MolarConcentration = resPeakTable.MolarConcentrationDouble;
                    }
                }
            }
            return groups2;
        }

        /// <summary>
        /// Adjusts one row per total so that the mass and molar text totals move toward 100. For
        /// example, mass texts summing to 100.3 with maxRoundMass 1 give a difference of 0.3, which
        /// is subtracted from the largest text value and written to the row with the largest
        /// numeric mass; a total of 99.8 adds 0.2 to the smallest. All rows must hold numeric text,
        /// and a difference smaller than the rounding step rounds to zero.
        /// </summary>
        public static void DataNormalization(List<ResultPeaksMassMolar2> rplgmmConc, int maxRoundMass, int maxRoundMolar)
        {
            double massConcSum = rplgmmConc.Sum(s => Convert.ToDouble(s.MassConcentration));
            double molarConcSum = rplgmmConc.Sum(s => Convert.ToDouble(s.MolarConcentration));

            if (massConcSum > 100)
            {
                double massDiff = Math.Round(massConcSum - 100, maxRoundMass);
                double massmax = rplgmmConc.Max(m => Convert.ToDouble(m.MassConcentration));
                double maxdouble = rplgmmConc.Max(m => m.MassConcentrationDouble);
                // FindIndex locates the row with a 1e-9 tolerance on the numeric value, and the
                // first such row is the one changed.
                var index1 = rplgmmConc.FindIndex(t => Math.Abs(t.MassConcentrationDouble - maxdouble) < 1e-9);
                massmax -= massDiff;
                rplgmmConc[index1].MassConcentration = massmax.ToString("R");
                rplgmmConc[index1].MassConcentrationDouble = massmax;
            }

            if (massConcSum < 100)
            {
                double massDiff = Math.Round(100 - massConcSum, maxRoundMass);
                double massmin = rplgmmConc.Min(m => Convert.ToDouble(m.MassConcentration));
                double mindouble = rplgmmConc.Min(m => m.MassConcentrationDouble);
                var index2 = rplgmmConc.FindIndex(t => Math.Abs(t.MassConcentrationDouble - mindouble) < 1e-9);
                massmin += massDiff;
                rplgmmConc[index2].MassConcentration = massmin.ToString("R");
                rplgmmConc[index2].MassConcentrationDouble = massmin;
            }

            if (molarConcSum > 100)
            {
                double molDiff = Math.Round(molarConcSum - 100, maxRoundMolar);
                double molmax = rplgmmConc.Max(m => Convert.ToDouble(m.MolarConcentration));
                double maxdouble = rplgmmConc.Max(m => m.MolarConcentrationDouble);
                var index3 = rplgmmConc.FindIndex(t => Math.Abs(t.MolarConcentrationDouble - maxdouble) < 1e-9);
                molmax -= molDiff;
                rplgmmConc[index3].MolarConcentration = molmax.ToString("R");
                rplgmmConc[index3].MolarConcentrationDouble = molmax;
            }

            if (molarConcSum < 100)
            {
                double molDiff = Math.Round(100 - molarConcSum, maxRoundMolar);
                double molmin = rplgmmConc.Min(m => Convert.ToDouble(m.MolarConcentration));
                double mindouble = rplgmmConc.Min(m => m.MolarConcentrationDouble);
                var index4 = rplgmmConc.FindIndex(t => Math.Abs(t.MolarConcentrationDouble - mindouble) < 1e-9);
                molmin += molDiff;
                rplgmmConc[index4].MolarConcentration = molmin.ToString("R");
                rplgmmConc[index4].MolarConcentrationDouble = molmin;
            }
        }

        /// <summary>
        /// Merges peaks by name: each distinct name gets the sum of its concentrations over all
        /// input chromatograms and its occurrence count, then one display entry and one empty table
        /// row. For example, a peak at 10, 11 and 12 in three chromatograms yields a Concentration
        /// of 33.
        /// </summary>
        public static void CreatePeaksCollections(List<string> stringPeaks2, List<Chromatogram1> inputCh, List<PeakComponent2> peaksComponentsShow, List<ResultPeaksMassMolar2> peaksComponentsShowTable2)
        {
            var stringPeaks3 = stringPeaks2.Distinct().Select(strPks => new PeakComponent2
            {
                Name = strPks,
                Concentration = 0
            }).ToList();

            var puax = new List<PeakComponent2>();
            foreach (var ch in inputCh)
            {
                puax.AddRange(ch.Peaks1.Select(temp3 => new PeakComponent2
                {
                    Name = temp3.Name,
                    Concentration = temp3.Concentration,
                    PeakCount = 1
                }));
            }

            foreach (var strPks in stringPeaks3)
            {
                foreach (var pks in puax)
                {
                    if (strPks.Name == pks.Name)
                    {
                        strPks.Concentration += pks.Concentration;
                        strPks.PeakCount += pks.PeakCount;
                    }
                }
            }

            // PeakCount is not carried over; the display entries hold only the name and the summed
            // concentration.
            peaksComponentsShow.AddRange(stringPeaks3.Select(tmpPks => new PeakComponent2
            {
                Name = tmpPks.Name,
                Concentration = tmpPks.Concentration,
                OutputConcentration = ""
            }));

            foreach (var strPks in stringPeaks3)
            {
                peaksComponentsShowTable2.Add(new ResultPeaksMassMolar2
                {
                    Name = strPks.Name,
                    MassConcentration = "",
                    MolarConcentration = ""
                });
            }
        }

        /// <summary>
        /// Reads the analysis chromatograms when isAnalisisOrControl is true and callibrationChrs
        /// otherwise, in which case callibrationChrs must be non-null. Each chromatogram yields one
        /// Chromatogram1 with its sample details and qualifying peaks, and each qualifying peak
        /// name is appended to stringPeaks2, duplicates included.
        /// </summary>
        public static void FillInputData(CombineData data, bool isAnalisisOrControl, List<string> stringPeaks2, List<string> stringChroms1, List<Chromatogram1> inputCh1, List<Welnovel.Chromatogram.Model.Chromatogram> callibrationChrs = null)
        {
            var chromatogramsTOP = isAnalisisOrControl ? data.Package.AllChromatograms : (IEnumerable<Welnovel.Chromatogram.Model.Chromatogram>)callibrationChrs;

            if (chromatogramsTOP.Any())
            {
                foreach (var ch in chromatogramsTOP)
                {
                    var datas = new List<PeakComponent2>();

                    foreach (var rd in ch.Channels)
                    {
                        // Peaks in channels that are not integrable are skipped.
                        if (!rd.IsIntegrable) continue;
                        foreach (var peak in rd.Peaks)
                        {
                            // The !(x > 0) test also drops NaN concentrations, not only zero and
                            // negative ones, and unnamed peaks are dropped as well.
                            if (!(peak.Calculation.Concentration.Value > 0) || peak.Name == null) continue;
                            stringPeaks2.Add(peak.Name);
                            datas.Add(new PeakComponent2
                            {
                                ChromName1 = ch.Number + " (" + ch.AnalyseDate + ")",
                                ChromName2 = ch.Number.ToString(),
                                Name = peak.Name,
                                Concentration = peak.Calculation.Concentration.Value,
                                Group = peak.Group
                            });

                        }
                    }
                    // stringChroms1 receives each chromatogram's number.
                    stringChroms1.Add(ch.Number.ToString());
                    inputCh1.Add(new Chromatogram1
                    {
                        ChromCount = 1,
                        SampleName = ch.Sample.Name,
                        SamplingDate = ch.Sample.SamplingDate.ToString("d"),
                        SamplingPlace = ch.Sample.SamplingPlace,
                        Number1 = ch.Number + " (" + ch.AnalyseDate + ")",
                        User = ch.User,
                        Comment = ch.Comment,
                        Peaks1 = datas,
                        MainNumber = ch.Number.ToString(),
                        Date = ch.AnalyseDate.Date.ToShortDateString(),
                        Time = ch.AnalyseDate.ToLongTimeString(),
                        FullDate = ch.AnalyseDate
                    });
                }
            }
            else
            {
                // With no chromatograms, a single placeholder with empty fields and no peaks is
                // added, so inputCh1 is never empty and later searches for a chromatogram with
                // peaks find none.
                var datas = new List<PeakComponent2>();
                inputCh1.Add(new Chromatogram1
                {
                    ChromCount = 1,
                    SampleName = "",
                    SamplingDate = "",
                    SamplingPlace = "",
                    Number1 = "",
                    User = "",
                    Comment = "",
                    Peaks1 = datas,
                    MainNumber = "",
                    Date = "",
                    Time = ""
                });
            }
        }

        //Контроль градуировки.
        private static double CalcKoeff(PeakCollection tuple)
        {
            // Computes a relative calibration coefficient: the component's quantity and response
            // are each divided by those of its standard peak, and quantity over response is
            // returned. For example, quantity 10 and response 200 with a standard quantity of 5
            // and response of 400 give 2 / 0.5 = 4. A zero standard response makes the result
            // infinite or NaN.
            var calibrationPoint = new CalibrationPoint()
            {
                Response = tuple.Response,
                Quantity = tuple.CalibrationQuantity.Value
            };

            // The standard peak's quantity is taken for the sample of this point's chromatogram.
            var peak33 = tuple.Peak.Standard(true);
            calibrationPoint.Quantity /= peak33.CalibrationQuantity(tuple.Chromatogram.Sample).Value;
            calibrationPoint.Response /= peak33.Response();
            return calibrationPoint.Quantity / calibrationPoint.Response;
        }

        /// <summary>
        /// For each peak that has a standard, marks GetStandard, computes K for every calibration
        /// point with a non-zero response, and stores the average, smallest and largest K and their
        /// relative spread. A peak with a standard but no usable points is still marked but gets no
        /// coefficients.
        /// </summary>
        private static void CalibrationControl(ICollection<ChromatogramWrapper1> chromatograms, TempResult result)
        {
            foreach (var chrom in chromatograms)
            {
                foreach (var peak in chrom.Peaks)
                {
                    if (string.IsNullOrEmpty(peak.Standard)) continue;
                    peak.GetStandard = true;
                    // Zero responses are excluded because CalcKoeff divides by the response.
                    var task = peak.CalibrationPeaks.Where(p => Math.Abs(p.Response) > 0);

                    var result1 = task.ToArray();
                    if (result1.Length == 0) continue;
                    var task1 = result1.Select(p => new
                    {
                        K = CalcKoeff(p),
                        Peak = p
                    });
                    var result2 = task1.ToArray();
                    peak.Kcp = result2.Average(pk => pk.K);
                    // When K values are equal, both aggregates keep the later point.
                    var either = result2.Aggregate((current, next) => current.K < next.K ? current : next);
                    var either1 = result2.Aggregate((current, next) => current.K > next.K ? current : next);
                    peak.Rkmin = either.K;

                    // These TempResult fields are overwritten for every peak, so they end up
                    // holding the chromatogram numbers of the last peak processed.
                    result.RkminChromatogram = either.Peak.Chromatogram.Number.ToString() ?? "";
                    result.RkmaxChromatogram = either1.Peak.Chromatogram.Number.ToString() ?? "";
                    peak.Rkmax = either1.K;
                    // Expresses the spread as a percent of the mean: K values of 3.8, 4.0 and 4.2
                    // give a Kcp of 4.0 and Rk = 0.4 / 4.0 * 100 = 10.
                    peak.Rk = (either1.K - either.K) / peak.Kcp * 100;
                    RelativeCoeffAcceptability.CalcAccepted(peak);

                }
            }
        }

        //Контроль сходимости
        private static void CalcRange(ChromatogramWrapper1[] chromatograms, TempResult result)
        {
            // For each peak that has calculation peaks, stores the largest and smallest
            // concentration and their difference as a percent of the mean. For example, 10.0, 10.4
            // and 10.2 give a mean of 10.2 and Rx = 0.4 / 10.2 * 100 ≈ 3.92.
            foreach (var chrom in chromatograms)
            {
                foreach (var peak in chrom.Peaks)
                {
                    if (peak.CalculationPeaks.Count == 0) continue;

                    var maxPeak = peak.CalculationPeaks.Aggregate((current, next) => current.Peak.Calculation.Concentration.Value > next.Peak.Calculation.Concentration.Value ? current : next);
                    var minPeak = peak.CalculationPeaks.Aggregate((current, next) => current.Peak.Calculation.Concentration.Value < next.Peak.Calculation.Concentration.Value ? current : next);

                    var x = peak.CalculationPeaks.Count > 0 ? peak.CalculationPeaks.Select(p => p.Peak.Calculation.Concentration.Value).Average() : 0;
                    peak.Rxmax = maxPeak.Peak.Calculation.Concentration.Value;
                    peak.Rxmin = minPeak.Peak.Calculation.Concentration.Value;
                    peak.Rx = (peak.Rxmax - peak.Rxmin) / x * 100;

                    // As with the calibration numbers, these are overwritten per peak and keep the
                    // chromatograms of the last peak.
                    result.RxminChromatogram = minPeak.Chromatogram.Number.ToString() ?? "";
                    result.RxmaxChromatogram = maxPeak.Chromatogram.Number.ToString() ?? "";
                    RangeTable.CalcRange(peak);
                }
            }
        }

        //Расчет погрешности результатов анализа
        private static void CalcUncertainty(ChromatogramWrapper1[] chromatograms)
        {
            // The absolute uncertainty is the relative margin in percent from UncertaintyTable
            // times the average: if the table gave 5 for an average of 20, Uncertainty would be
            // 0.01 * 5 * 20 = 1.0.
            foreach (var chrom in chromatograms)
            {
                foreach (var peak in chrom.Peaks)
                {
                    peak.Uncertainty = 0.01 * UncertaintyTable.RelativeErrorMargin(peak.AverageConcentration) * peak.AverageConcentration;
                }
            }
        }

        /// <summary>
        /// Converts mass percentages to mole percentages for each chromatogram: each average is
        /// divided by its molar mass, then by the sum of those quotients, times 100. For example,
        /// 60 at molar mass 30 and 40 at molar mass 40 give quotients 2 and 1, so 66.67 and 33.33
        /// mol%. The molar uncertainty scales the mass uncertainty by the same ratio, so 1.0 / 60 *
        /// 66.67 ≈ 1.11.
        /// </summary>
        private static string CalcMolarConcentration(ChromatogramWrapper1[] chromatograms)
        {
            string message = "";
            var listOfComponentsWithoutMolarMass = new List<string>();
            foreach (var chrom in chromatograms)
            {
                // A peak with a NaN molar mass makes this sum NaN, so every molar concentration in
                // that chromatogram becomes NaN; the names of such peaks are reported in the
                // returned message.
                var sumConcentrationPerMolarConcentrations = chrom.Peaks.Where(p=>!double.IsNaN(p.AverageConcentration)).Sum(p => p.AverageConcentration / p.MolarMass);
                foreach (var peak in chrom.Peaks.Where(m => double.IsNaN(m.MolarMass)))
                {
                    listOfComponentsWithoutMolarMass.Add(peak.Name);
                }
                // Names are deduplicated across chromatograms so that each missing component is
                // listed once.
                listOfComponentsWithoutMolarMass = listOfComponentsWithoutMolarMass.Distinct().ToList();

                foreach (var peak in chrom.Peaks)
                {
                    peak.MolarConcentration = peak.AverageConcentration / peak.MolarMass / sumConcentrationPerMolarConcentrations * 100;
                    // A zero average gives a molar uncertainty of 0 instead of dividing by zero.
                    peak.MolarUncertainty = Math.Abs(peak.AverageConcentration) < double.Epsilon ? 0 : peak.Uncertainty / peak.AverageConcentration * peak.MolarConcentration;
                }
            }
            // An empty message means every component had a molar mass.
            if (listOfComponentsWithoutMolarMass.Count > 0)
            {
                message = string.Format(Resources.Gost33012NoMolarMassComponents, string.Join(", ", listOfComponentsWithoutMolarMass));
            }
            return message;
        }
    }
}
