/*
 * Produces one calculation's report section for a chromatographic composition analysis.
 * Calibration runs yield a per-component coefficient K, analysed runs yield molar percentages
 * normalised to 100 per run, and each result is checked against uncertainty and repeatability
 * limits that depend on concentration. GetReportSection drives the flow in a fixed order:
 * GetInputGrad, then CalcK, then GetInputCalc, NextProcessingInputData and Calc, because the later
 * steps look up each component's K by name in the list CalcK returns. Peak data reach the
 * calculation through Extras entries keyed by Id, which the two input methods write and then read
 * back. The Get...Table methods turn the filled Mi131Result into string rows, the
 * Get...ReportTable methods turn those rows into report subsections, and the averaged percentages
 * end up on the main chromatogram's peaks.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Chromatogram.Model;
using Welnovel.Controls.Common;

using Welnovel.Analytic31.Combine.Base;

using Welnovel.Analytic31.Combine.Properties;
using Welnovel.TemperatureFractions.Processor;

using Welnovel.ReportHelper;

using SParameters = System.Collections.Generic.IEnumerable<Welnovel.Analytic31.Combine.Base.CalculationSettings>;

namespace Welnovel.Analytic31.Combine.Calculations
{
    /// <summary>
    /// Every member is static, and the one mutable field, _calcName, is reassigned by each
    /// GetReportSection call.
    /// </summary>
    public class Mi131_2014_18560
    {
        /// <summary>
        /// Идентификатор
        /// </summary>
        public const string Id = "Mi131_2014_18560";

        /// <summary>
        /// Версия
        /// </summary>
        public const int Version = 1;

        /// <summary>
        /// Expected hash, checked together with DllName by CombineHelper.Md5Hash at the start of
        /// GetReportSection; a failed check ends the section with only an error message.
        /// </summary>
        public const string HashSigned = "f680b1cc018d4c280fe6cb159382a9f6";

        public const string DllName = "Calculation.MI_G001.dll";

        /// <summary>
        /// The parameter names set here are the keys GetReportSection reads back through
        /// CombineBase.GetValue, and the fallbacks used there ("F5", false, Approximation) equal
        /// the values set here.
        /// </summary>
        public static CalculationSettings DefaultSettings()
        {
            var result = new CalculationSettings
                {
                    Id = Id,
                    Version = 3,
                    IsActive = true,
                    IsEnabled = true,
                    Parameters = new ObservableCollection<Parameter>
                        {

                            new Parameter
                                {
                                    Name = "CommonReference",
                                    IsLock = true,
                                    Action = ActionId.Reference,
                                    Value = Resources.CommonEmbedded,
                                },

                            new Parameter
                                {
                                    Name = "CommonCalibrationChromatograms",
                                    Value = "",
                                    Action = ActionId.InputChromatograms,
                                    IsLock = true,
                                },

                            new Parameter
                                {
                                    Name = "CommonRounding",
                                    Value = "F5",
                                    Action = ActionId.Rounding,
                                    IsLock = true,
                                },

                            new Parameter
                                {
                                    Name = Mi131RoundByRule3, // "Использовать правило округления 3-х цифр",
                                    Value = false,
                                },

                            new Parameter
                                {
                                    Name = Mi131UndefinesVariants, // "Случаи неопределённости доверительных ошибок",
                                    Value = Gost31369UncertaintyOutOfRange.Approximation,
                                },

                            new Parameter
                                {
                                    Name = "CommonNewPdfPage", // Начинать раздел с новой страницы PDF
                                    Value = true,
                                },

                        },
                };







            return result;
        }

        public static List<Parameter> GetAlternateParams(string key)
        {
            return new List<Parameter>()
                {
                    new Parameter()
                        {
                            Name = "Test",
                            Value = "Test 1"
                        }
                };
        }

        /// <summary>
        /// Параметры
        /// </summary>
        #region Locale Parameters
        public const string Mi131UndefinesVariants = "Mi131UndefinesVariants";
        /// <summary>
        /// Key of the switch that makes results and uncertainties print through Round12 and
        /// RoundConcentration instead of the fixed RoundFormat.
        /// </summary>
        private const string Mi131RoundByRule3 = "Mi131RoundByRule3";
        /// <summary>
        /// Appended to Id to form the Extras key under which each peak wrapper keeps its Peak, or a
        /// new Peak with zero concentration when the wrapper has no passport value.
        /// </summary>
        private const string PeakComponent = "PeakComponent";

        #endregion

        #region Methods

        /// <summary>
        /// Calculation name for the current GetReportSection call, used to find this calculation's
        /// parameters and to label its output.
        /// </summary>
        private static string _calcName;
        public const string Mi131ReportSyvetia = "Mi131ReportSyvetia";

        /// <summary>
        /// Builds this calculation's report section. As side effects it stores molar results on the
        /// main chromatogram's peaks through data.AddAllPeaksResult and passes data to
        /// CombineBase.OutputTestData. It returns early with a message-only section in three cases:
        /// when the hash check fails, when the main chromatogram has number 0, or when the analysed
        /// runs yield no input rows.
        /// </summary>
        public static ReportSection GetReportSection(CombineData data, CombineSettings settings, string calcName)
        {
            var md5Hash = CombineHelper.Md5Hash(DllName, HashSigned);
            // Set first because the parameter lookups and the section name below all use it.
            _calcName = calcName;
            ReportSection rs = new ReportSection()
            {
                Name = CombineHelper.GetName(_calcName),
                IsNewPdfPage = CombineBase.IsNewPage(settings.Calculations, _calcName),
                SubSections = new List<ReportSubSection> { new ReportSubSection { Messages = new Cells() } },
                Messages = new Cells(),
            };

            if (!md5Hash.Key)
            {
                // The hash check's message goes into the first subsection, and that message is the
                // only content of the returned section.
                rs.SubSections?.FirstOrDefault()?.Messages.AddCellError(md5Hash.Value.Value?.ToString());
                return rs;
            }

            // A main chromatogram numbered 0 is taken as no chromatogram selected.
            if (data.Package.Chromatogram.Number == 0)
            {
                return rs.ReturnEmptySection(Resources.NotSelectedChromatograms);
            }

            // Calibration runs are the chromatograms listed under this calculation's
            // CommonCalibrationChromatograms parameter.
            List<Welnovel.Chromatogram.Model.Chromatogram> gradChroms = CombineBase.GetAdditionalChromatograms(settings.Calculations, data, _calcName, "CommonCalibrationChromatograms").ToList();
            string[] measureMore = { "MolarMass", "Extras" };
            CombineHelper.GetReferenceData(data, settings.Calculations, Id, _calcName, measureMore);
            Mi131Settings settingss = new Mi131Settings
            {
                RoundFormat = CombineBase.GetValue(settings.Calculations, _calcName, "CommonRounding", "F5"),
                RoundByRule3 = CombineBase.GetValue(settings.Calculations, _calcName, Mi131RoundByRule3, false),
                UndefinesVariants = CombineBase.GetValue(settings.Calculations, _calcName, Mi131UndefinesVariants, Gost31369UncertaintyOutOfRange.Approximation),
            };

            Mi131Result mi131Result = new Mi131Result();

            // Calibration comes first because NextProcessingInputData and Calc look up each
            // component's K by name in the list CalcK returns. An empty calibration list is
            // accepted; every K lookup then returns null and the input concentrations are kept.
            List<DataInput> gradInputSingleConcResults = GetInputGrad(gradChroms, settings);
            mi131Result.KResults = CalcK(gradInputSingleConcResults, settingss, settings);
            
            List<DataInput> inputSingleConcResults = GetInputCalc(data, settings);
            // Only a lack of analysed data ends the section here. A lack of calibration runs is
            // reported later, inside the section, by NeedChooseOghChroms.
            if (inputSingleConcResults.Count == 0)
            {
                return rs.ReturnEmptySection(Resources.Gost28656NoCalcPeaks);
            }

            mi131Result.InputConcResults = NextProcessingInputData(inputSingleConcResults, mi131Result.KResults);

            // Calc fills mi131Result.ConcResults and returns that same instance, so calcResult and
            // mi131Result are one object.
            Mi131Result calcResult = Calc(mi131Result, settingss, settings);

            // The table-building methods read ConcResults and KResults, so they can only run after
            // Calc.
            ReportCalibrationControl reportCalibrationControl =
                new ReportCalibrationControl(
                    Resources.Gost31371CalibrationControl,
                    GetGradChromsData(gradChroms), 
                    ReportCalibrationControl.GetReportCalibrationCoefsTable(calcResult, settings),
                    GetReportAcceptabilityTable(calcResult, settings));

            ReportCalcComposition reportCalcComposition =
                new ReportCalcComposition(Resources.Mi131CalcComposition,
                    GetCalcChromsData(data),
                    GetReportCalcCompositionOperativeControlTable(calcResult, settingss, settings),
                    GetReportCalcResultsTable(calcResult, settingss, settings),
                    GetReportPeriodControlTable(calcResult, settingss, settings));


            // The section is passed by ref and only gains subsections; its name and messages stay
            // as set above.
            GetReportSubSections(reportCalibrationControl, reportCalcComposition, ref rs);

            CombineHelper.AddErrors2ReportSection(data, _calcName, rs);
            // Limited to the main chromatogram so that results are written only onto its peaks,
            // not onto those of other package runs.
            var allPeaks = DataPreparation.GetAllPeaks(data.Package.AllChromatograms.ToList(), settings);
            Welnovel.Chromatogram.Model.Chromatogram mainChrom = data.Package.Chromatogram;
            allPeaks = allPeaks.Where(
                    p => p.ChromId == mainChrom.Id).ToList();
            
            List<PeakWrapper> resultPeaks = new List<PeakWrapper>();
            // Each results row updates the first main-chromatogram peak with the same name, and
            // names without such a peak are skipped. Both concentration fields get the unrounded
            // mean percentage, not the formatted text.
            foreach (var calcResults in reportCalcComposition.ReportCalcResultsTable)
            {
                var peakWrapper = allPeaks.Where(
                    n => n.Name == calcResults.PeakName).FirstOrDefault();
                if (peakWrapper == null)
                {
                    continue;
                }
                peakWrapper.ConcMolar.Value = calcResults.MolConcDouble;
                peakWrapper.ConcMolar2.Value = calcResults.MolConcDouble;
                resultPeaks.Add(peakWrapper);
            }

            data.AddAllPeaksResult(_calcName, resultPeaks);
            CombineBase.OutputTestData(data, settings.IsTestMode, data.AllPeaks, Id);

            return rs;
        }

        /// <summary>
        /// The calibration subsections are added only when at least one calibration chromatogram
        /// was chosen; otherwise a single error subsection takes their place. The composition
        /// subsections follow in either case, and the AddSubSection order is the order in which
        /// they appear in the report.
        /// </summary>
        private static void GetReportSubSections(ReportCalibrationControl reportCalibrationControl,
            ReportCalcComposition reportCalcComposition, ref ReportSection reportSection)
        {
            if (reportCalibrationControl.ReportInputChroms.Count > 0)
            {
                ReportSubSection reportHeader = GetReportHeader(reportCalibrationControl);
                ReportSubSection reportChroms = GetReportChroms(reportCalibrationControl);

                ReportSubSection calibrationCoefsReportTable = GetCalibrationCoefsReportTable(reportCalibrationControl);
                ReportSubSection calibrationAcceptabilityReportTable = GetCalibrationAcceptabilityReportTable(
                    reportCalibrationControl);

                reportSection.AddSubSection(reportHeader);
                reportSection.AddSubSection(reportChroms);
                reportSection.AddSubSection(calibrationCoefsReportTable);
                reportSection.AddSubSection(calibrationAcceptabilityReportTable);
            }
            else
            {
                var errMess = NeedChooseOghChroms();
                reportSection.AddSubSection(errMess);
            }


            ReportSubSection reportHeaderC = GetReportHeader(reportCalcComposition);
            ReportSubSection reportChromsC = GetReportChroms(reportCalcComposition);

            ReportSubSection operativeControlReportTable = GetOperativeControlReportTable(reportCalcComposition);
            ReportSubSection calcResultsReportTable = GetCalcResultsReportTable(reportCalcComposition);
            ReportSubSection periodControlReportTable = GetperiodControlReportTable(reportCalcComposition);

            reportSection.AddSubSection(reportHeaderC);
            reportSection.AddSubSection(reportChromsC);

            reportSection.AddSubSection(operativeControlReportTable);
            reportSection.AddSubSection(calcResultsReportTable);
            reportSection.AddSubSection(periodControlReportTable);
        }

        /// <summary>
        /// A subsection holding only the error that no calibration chromatograms were selected; it
        /// replaces the whole calibration block.
        /// </summary>
        private static ReportSubSection NeedChooseOghChroms()
        {
            var errMess = new ReportSubSection();
            errMess.Messages.AddCellError(Resources.CommonCalibrationChromatogramsNotSelect); // Не выбраны хроматограммы для калибровки и контроля
            return errMess;
        }

        /// <summary>
        /// A subsection with a title only, which heads the calibration block; the overload taking
        /// ReportCalcComposition heads the composition block.
        /// </summary>
        private static ReportSubSection GetReportHeader(ReportCalibrationControl reportCalibrationControl)
        {

            ReportSubSection reportSubSection = new ReportSubSection()
            {
                Name = reportCalibrationControl.ReportListName,
            };

            return reportSubSection;
        }

        private static ReportSubSection GetReportChroms(ReportCalibrationControl reportCalibrationControl)
        {
            ReportSubSection reportSubSection = new ReportSubSection()
            {
                Name = Resources.CommonCalibrationChromatograms,
            };
            // The messages are not numbered, so each line reads just as the run's date and number.
            reportSubSection.IsNumerableMessages = false;
            foreach (var reportInputChroms in reportCalibrationControl.ReportInputChroms)
            {
                reportSubSection.Messages.AddCell($"{reportInputChroms.ChromDate} {reportInputChroms.ChromNumber}", "R");
            }
            return reportSubSection;
        }

        private const string CalibrationCoefsConst = "GradCoef";

        /// <summary>
        /// A table with two header rows. The AdditionalHeaders row repeats "K" once per calibration
        /// run, and the keyed SimpleHeaders row names each run by "#" plus its number. Each data
        /// row has 4 + N cells for N runs: with 3 runs these are Component, Molar, three K cells,
        /// Kavg and Kcalibr, 7 in all.
        /// </summary>
        private static ReportSubSection GetCalibrationCoefsReportTable(ReportCalibrationControl reportCalibrationControl)
        {
            ReportSubSection reportSubSection = new ReportSubSection
            {
                Id = CalibrationCoefsConst,
                Name = Resources.CommonCalicrationFactors, // Коэффициенты калибровки
                Style = TableStyle.Header2,
                SimpleHeaders = new List<string>(),
                AdditionalHeaders = new List<string>(),
                GroupForColumns = new List<int> { 0 },
                Table = new ReportTable(),
            };

            reportSubSection.AdditionalHeaders.Add(Resources.CommonComponent); // Компонент
            reportSubSection.AdditionalHeaders.Add(Resources.Gost31371Molar); // Содержание, % (мол.)
            reportSubSection.AdditionalHeaders.AddRange(Enumerable.Repeat("K", reportCalibrationControl.ReportInputChroms.Count));
            reportSubSection.AdditionalHeaders.Add(Resources.Mi131Kavg); // Kср
            reportSubSection.AdditionalHeaders.Add(Resources.Mi131Kcalibr); // Kград.

            reportSubSection.AddKeyAndSimpleHeader("Component", Resources.CommonComponent); // Компонент
            reportSubSection.AddKeyAndSimpleHeader("Molar", Resources.Gost31371Molar); // Содержание, % (мол.)

            for (int i = 0; i < reportCalibrationControl.ReportInputChroms.Count; i++)
            {
                reportSubSection.AddKeyAndSimpleHeader("InputChrom" + i, "#" + reportCalibrationControl.ReportInputChroms[i].ChromNumber);
            }
            reportSubSection.AddKeyAndSimpleHeader("Kavg", Resources.Mi131Kavg); // Kср
            reportSubSection.AddKeyAndSimpleHeader("Kcalibr", Resources.Mi131Kcalibr); // Kград.

            foreach (var reportCalibrationCoefs in reportCalibrationControl.ReportCalibrationCoefsTable)
            {
                Cells cells = new Cells(
                    new Cell(reportCalibrationCoefs.PeakName, "R"),
                    new Cell(reportCalibrationCoefs.MolConc, "R"));
                // Input order of the calibration runs fixes the column order, so it matches the
                // "InputChrom" headers.
                foreach (var chromNum in reportCalibrationControl.ReportInputChroms.Select(r => r.ChromNumber))
                {
                    // A run missing from this component's ChromResults passes null, which still
                    // takes a cell and keeps the remaining values under their headers.
                    ReportPeakInChrom chromResultByChrom = reportCalibrationCoefs.ChromResults.FirstOrDefault(c => c.ChromNum == chromNum);
                    cells.AddCell(chromResultByChrom?.KInChrom, "R");
                }
                cells.AddCell(reportCalibrationCoefs.Kaver, "R");
                cells.AddCell(reportCalibrationCoefs.Kgr, "R");
                reportSubSection.Table.Add(cells);
            }

            return reportSubSection;
        }

        private const string CalibrationAcceptabilityConst = "GradCtrl";

        /// <summary>
        /// A five-column table with one row per ReportAcceptabilityTable entry;
        /// GetReportAcceptabilityTable fills that list with one row per calibrated component.
        /// </summary>
        private static ReportSubSection GetCalibrationAcceptabilityReportTable(ReportCalibrationControl reportCalibrationControl)
        {
            ReportSubSection reportSubSection = new ReportSubSection
            {
                Id = CalibrationAcceptabilityConst,
                Name = Resources.Gost57975CalibrationAcceptability, // Приемлемость калибровочных данных
                Style = TableStyle.Header2,
                Table = new ReportTable(),
            };

            reportSubSection.AddKeyAndSimpleHeader("Component", Resources.CommonComponent); // Компонент
            reportSubSection.AddKeyAndSimpleHeader("Molar", Resources.Gost31371Molar); // Содержание, % (мол.)
            reportSubSection.AddKeyAndSimpleHeader("CalibrationFactorRange", Resources.Gost57975CalibrationFactorRange); // Вариация коэффициентов калибровки, %
            reportSubSection.AddKeyAndSimpleHeader("ResponceRangeNorm", Resources.Gost31371ResponceRangeNorm); // Вариация коэффициентов калибровки (норматив), %
            reportSubSection.AddKeyAndSimpleHeader("Acceptability", Resources.CommonAcceptability); // Приемлемость

            foreach (var reportCalcCompositionOperativeControl in reportCalibrationControl.ReportAcceptabilityTable)
            {
                reportSubSection.Table.Add(new Cells(
                    new Cell(reportCalcCompositionOperativeControl.PeakName, "R"),
                    new Cell(reportCalcCompositionOperativeControl.MolConc, "R"),
                    new Cell(reportCalcCompositionOperativeControl.Range, "R"),
                    new Cell(reportCalcCompositionOperativeControl.Normative, "R"),
                    new Cell(reportCalcCompositionOperativeControl.Acceptability, "R")
                    ));
            }

            return reportSubSection;
        }

        private static ReportSubSection GetReportHeader(ReportCalcComposition reportReportCalcComposition)
        {

            ReportSubSection reportSubSection = new ReportSubSection()
            {
                Name = reportReportCalcComposition.ReportListName,
            };

            return reportSubSection;
        }

        private static ReportSubSection GetReportChroms(ReportCalcComposition reportCalcComposition)
        {
            ReportSubSection reportSubSection = new ReportSubSection()
            {
                Name = Resources.Mi131ChromatorramsForQualityControls,
            };
            // Unnumbered like the calibration list; it lists every package chromatogram, as
            // collected by GetCalcChromsData.
            reportSubSection.IsNumerableMessages = false;
            foreach (var reportInputChroms in reportCalcComposition.ReportInputChroms)
            {
                reportSubSection.Messages.AddCell($"{reportInputChroms.ChromDate} {reportInputChroms.ChromNumber}", "R");
            }
            return reportSubSection;
        }

        private const string OperativeControlConst = "CtrlAcc";

        /// <summary>
        /// Uses the same two-row header layout as the calibration coefficient table. One
        /// concentration column per analysed run sits between the component column and the range,
        /// norm and acceptability columns.
        /// </summary>
        private static ReportSubSection GetOperativeControlReportTable(ReportCalcComposition reportCalcComposition)
        {
            ReportSubSection reportSubSection = new ReportSubSection
            {
                Id = OperativeControlConst,
                Name = Resources.Mi131OperativeAccuracyControl,
                Style = TableStyle.Header2,
                Table = new ReportTable(),
                SimpleHeaders = new List<string>(),
                AdditionalHeaders = new List<string>(),
            };

            reportSubSection.AdditionalHeaders.Add(Resources.CommonComponent);
            reportSubSection.AdditionalHeaders.AddRange(Enumerable.Repeat(Resources.CommonMolar + "%", reportCalcComposition.ReportInputChroms.Count));
            reportSubSection.AdditionalHeaders.Add(Resources.CommonRange);
            reportSubSection.AdditionalHeaders.Add(Resources.CommonRangeNorm);
            reportSubSection.AdditionalHeaders.Add(Resources.CommonAcceptability);

            reportSubSection.AddKeyAndSimpleHeader("Component", Resources.CommonComponent);
            if (reportCalcComposition.ReportInputChroms.Count > 0)
            {
                for (int i = 0; i < reportCalcComposition.ReportInputChroms.Count; i++)
                {
                    reportSubSection.AddKeyAndSimpleHeader("InputChrom" + i, "#" + reportCalcComposition.ReportInputChroms[i].ChromNumber);
                }
            }
            reportSubSection.AddKeyAndSimpleHeader("Range", Resources.CommonRange); // Размах, % отн.
            reportSubSection.AddKeyAndSimpleHeader("RangeNorm", Resources.CommonRangeNorm); // r'ru, % отн.
            reportSubSection.AddKeyAndSimpleHeader("Acceptability", Resources.CommonAcceptability); // Приемлемость

            foreach (var reportCalcCompositionOperativeControl in reportCalcComposition.ReportCalcCompositionOperativeControlTable)
            {
                Cells cells = new Cells(
                    new string[] { reportCalcCompositionOperativeControl.PeakName }
                    );
                var peakInChromList = reportCalcCompositionOperativeControl.PeakInChrom;
                // Input order of the runs fixes the column order, so it matches the "InputChrom"
                // headers; a run the component lacks gets "-".
                foreach (var chromNum in reportCalcComposition.ReportInputChroms.Select(r => r.ChromNumber))
                {
                    // The padding entries added by GetReportCalcCompositionOperativeControlTable
                    // have ChromNum "-", so they match no run number and add no cells of their
                    // own.
                    cells.AddCell(peakInChromList.FirstOrDefault(p => p.ChromNum == chromNum)?.PeakConc ?? "-", "R");
                }
                cells.AddCell(reportCalcCompositionOperativeControl.Delta, "R");
                cells.AddCell(reportCalcCompositionOperativeControl.DeltaNorm, "R");
                cells.AddCell(reportCalcCompositionOperativeControl.Acceptability, "R");
                reportSubSection.Table.Add(cells);
            }

            return reportSubSection;
        }

        private const string CalcResultsConst = "IndComp";

        /// <summary>
        /// Three columns: component, molar percentage and uncertainty, already formatted as strings
        /// by GetReportCalcResultsTable.
        /// </summary>
        private static ReportSubSection GetCalcResultsReportTable(ReportCalcComposition reportCalcComposition)
        {
            ReportSubSection reportSubSection = new ReportSubSection
            {
                Id = CalcResultsConst,
                Name = Resources.CommonCalculationResults,
                Style = TableStyle.Header2,
                Table = new ReportTable(),
            };

            reportSubSection.AddKeyAndSimpleHeader("Component", Resources.CommonComponent);
            reportSubSection.AddKeyAndSimpleHeader("Molar", Resources.Gost31371Molar); // Содержание, % (мол.)
            reportSubSection.AddKeyAndSimpleHeader("Fallibility", Resources.CommonFallibility); // Погрешность, отн. %

            foreach (var reportCalcResults in reportCalcComposition.ReportCalcResultsTable)
            {
                reportSubSection.Table.Add(new Cells(
                    new string[]
                        {
                            reportCalcResults.PeakName,
                            reportCalcResults.MolConc,
                            reportCalcResults.U
                        }));
            }

            return reportSubSection;
        }

        private const string PeriodControlConst = "CtrlErr";
        /// <summary>
        /// Six columns: measured and passport percentages, their absolute difference, the
        /// uncertainty used as the limit, and the verdict.
        /// </summary>
        private static ReportSubSection GetperiodControlReportTable(ReportCalcComposition reportCalcComposition)
        {
            ReportSubSection reportSubSection = new ReportSubSection
            {
                Id = PeriodControlConst,
                Name = Resources.Mi131ErrorsPeriodicMonitoring,
                Style = TableStyle.Header2,
                Table = new ReportTable(),
            };

            reportSubSection.AddKeyAndSimpleHeader("Component", Resources.CommonComponent);
            reportSubSection.AddKeyAndSimpleHeader("MeasuredMolarPercent", Resources.Gost31371MeasuredMolarPercent); // Измеренное содержание, % (мол.)
            reportSubSection.AddKeyAndSimpleHeader("StandardMolarPercent", Resources.Gost31371StandardMolarPercent); // Паспортное(аттестованное) содержание, % (мол.)
            reportSubSection.AddKeyAndSimpleHeader("CommonRangeMolar", Resources.CommonRange + ", " + Resources.CommonMolar.ToLower() + "%"); // Размах, % (мол.)
            reportSubSection.AddKeyAndSimpleHeader("ResponceRangeNorm", Resources.Gost31371ResponceRangeNorm); // Вариация коэффициентов калибровки (норматив), %
            reportSubSection.AddKeyAndSimpleHeader("Acceptability", Resources.CommonAcceptability); // Приемлемость

            foreach (var reportPeriodControl in reportCalcComposition.ReportPeriodControlTable)
            {
                reportSubSection.Table.Add(new Cells(
                    new string[]
                        {
                            reportPeriodControl.PeakName,
                            reportPeriodControl.MeasuredMol,
                            reportPeriodControl.PassportMol,
                            reportPeriodControl.Delta,
                            reportPeriodControl.DeltaNorm,
                            reportPeriodControl.Acceptability
                        }));
            }

            return reportSubSection;
        }

        #region supportive methods

        /// <summary>
        /// метод получения числа из строки
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static double ToDouble(string value, double defValue = 0)
        {
            // defValue is handed to FromStringEx as its fallback. Calc uses this method to read
            // back numbers it has just formatted, so its comparisons work at display precision.
            var result = Controls.Common.DoubleValidationConverter.FromStringEx(value, defValue);
            return result;
        }

        /// <summary>
        /// Метод получения внешнего стандарта
        /// </summary>
        /// <param name="component"></param>
        /// <returns></returns>
        public static string GetExtStandart(Peak component)
        {

            // The null-conditional access lets a missing component give null, which makes Calc
            // skip the external-standard fallback.
            return component?.Standard;
        }

        /// <summary>
        /// Matches names case-insensitively with the invariant culture and returns the first K
        /// entry, or null when there is none. The external-standard lookup in Calc compares names
        /// exactly instead.
        /// </summary>
        public static SingleComponentKResult GetKResultByComponent(List<SingleComponentKResult> kResults, DataInput icResult)
        {
            SingleComponentKResult result = kResults.Where(x => string.Equals(x.ComponentName, icResult.ComponentName, StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault();
            return result;
        }

        /// <summary>
        /// The same lookup, used for rows already processed by NextProcessingInputData.
        /// </summary>
        public static SingleComponentKResult GetKResultByComponent(List<SingleComponentKResult> kResults, Mi131InputSingleConcResult icResult)
        {
            SingleComponentKResult result = kResults.Where(x => string.Equals(x.ComponentName, icResult.ComponentName, StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault();
            return result;
        }

        #endregion

        #region Datapreparation methods

        /// <summary>
        /// Turns the package's peak wrappers into one DataInput per distinct peak name, with a
        /// SingleChromResult for each wrapper. First, each wrapper that matches an integrable
        /// channel peak is tagged with its run's sample volume and with the Peak. Then the wrappers
        /// are grouped by Name and their values are summed and averaged.
        /// </summary>
        public static List<DataInput> GetInputCalc(CombineData data, CombineSettings settings)
        {
            #region Методика для занесения входных данных

            // Divisor for Conc. At 1.0 the analysed concentrations pass through unchanged, unlike
            // the 100 that GetInputGrad uses for calibration runs.
            double vFinal = 1.0;

            List<PeakWrapper> allPeaks = data.AllPeaks;
            // Sorting by chromatogram number fixes the order of the components and of each
            // component's ChromResults. OrderBy is stable, so wrappers with equal numbers keep
            // their input order.
            allPeaks = allPeaks.OrderBy(c => c.ChromNumber).ToList();

            foreach (var chrom in data.Package.AllChromatograms)
            {
                foreach (var channel in chrom.Channels)
                {
                    if (!channel.IsIntegrable) continue;

                    foreach (var peak in channel.Peaks)
                    {
                        foreach (var allPk in allPeaks)
                        {
                            // A wrapper matches when its date and number equal this
                            // chromatogram's, and either the channel peak's name or its group
                            // equals the wrapper's Name.
                            if (allPk.ChromDate != chrom.AnalyseDate || allPk.ChromNumber != chrom.Number || (peak.Name != allPk.Name && peak.Group != allPk.Name))
                                continue;

                            allPk.Extras.AddOrSet(
                                new Extra
                                {
                                    Key = $"{Id}V",
                                    Group = "",
                                    Value = chrom.Sample.Volume.Value
                                });
                            
                            // This test is the same as ConcStandard.Value != 0, and a NaN value
                            // also takes this branch because NaN == 0 is false. Wrappers with a
                            // passport value keep the real Peak. The others get a new Peak with
                            // only the name and zero concentration, which GetPreConc reads as NaN
                            // and Calc then stores as 0.
                            if ((int)(allPk.ConcStandard.Value == 0 ? 0 : 1) != 0)
                            {
                                allPk.Extras.AddOrSet(
                                    new Extra
                                    {
                                        Key = $"{Id}{PeakComponent}",
                                        Group = "",
                                        Value = peak
                                    });
                            }
                            else
                            {
                                Peak component = new Peak();
                                component.Name = peak.Name;
                                component.Concentration = new PeakConcentration();
                                component.Concentration.Value = 0;
                                allPk.Extras.AddOrSet(
                                    new Extra
                                    {
                                        Key = $"{Id}{PeakComponent}",
                                        Group = "",
                                        Value = component
                                    });
                            }

                        }
                    }
                }
            }

            var allPks = allPeaks.Select(peakWrapper => peakWrapper.Name).ToList();

            // Distinct keeps first-seen order, so components follow the earliest run that contains
            // them. Null names are dropped below.
            List<string> peakNames = allPks.Distinct().ToList();

            List<DataInput> inputConcTable = new List<DataInput>();

            foreach (var peakName in peakNames)
            {
                if (peakName != null)
                {
                    inputConcTable.Add(new DataInput
                    {
                        ComponentName = peakName,
                        AmountOfMeasurements = 0,
                        ConcAvg = 0,
                        PreConcAvg = 0,
                        ChromResults = new List<SingleChromResult>(),
                    });
                }
            }

            // Each wrapper with a matching Name adds one measurement, and NaN concentrations and
            // areas count as 0. Component and Group end up taken from the last matching wrapper. A
            // wrapper that matched no channel peak gets V 0 and a new empty Peak from the
            // GetExtraValue fallbacks.
            foreach (var concResult in inputConcTable)
            {
                foreach (var allPk in allPeaks)
                {
                    if (concResult.ComponentName == allPk.Name)
                    {
                        concResult.AmountOfMeasurements++;
                        concResult.ConcAvg += ((double.IsNaN(allPk.Conc.Value) ? 0 : allPk.Conc.Value) / vFinal);
                        concResult.PreConcAvg += double.IsNaN(allPk.ConcStandard.Value) ? 0 : allPk.ConcStandard.Value;
                        concResult.Component = allPk.Extras.GetExtraValue($"{Id}{PeakComponent}", new Peak());
                        concResult.Group = allPk.Group??"";

                        concResult.ChromResults.Add(new SingleChromResult
                        {
                            AnalyseDate = allPk.ChromDate,
                            ChromName = allPk.ChromNumber.ToString(),
                            Component = allPk.Extras.GetExtraValue($"{Id}{PeakComponent}", new Peak()),
                            Conc = ((double.IsNaN(allPk.Conc.Value) ? 0 : allPk.Conc.Value) / vFinal),
                            PreConc = double.IsNaN(allPk.ConcStandard.Value) ? 0 : allPk.ConcStandard.Value,
                            S = double.IsNaN(allPk.Area) ? 0 : allPk.Area,
                            V = allPk.Extras.GetExtraValue($"{Id}V", 0.0),
                        });
                    }
                }
            }

            // Sums become means only when there is more than one measurement; with one, the sum
            // already is the mean. No row has zero measurements, because every name came from a
            // wrapper. Example: Conc values 2.0 and 2.2 give ConcAvg 2.1.
            for (int i = 0; i < inputConcTable.Count; i++)
            {
                if (inputConcTable[i].AmountOfMeasurements > 1)
                {
                    inputConcTable[i].ConcAvg = inputConcTable[i].ConcAvg / inputConcTable[i].AmountOfMeasurements;
                    inputConcTable[i].PreConcAvg = inputConcTable[i].PreConcAvg / inputConcTable[i].AmountOfMeasurements;
                }
            }

            #endregion

            return inputConcTable;
        }

        #endregion

        #region Calculations

        /// <summary>
        /// Fills result.ConcResults and returns the same object. For each component and run it
        /// first picks a concentration. It then normalises each run to 100 across components and
        /// averages the runs. From that mean it derives the uncertainty, the repeatability check
        /// and the periodic check.
        /// </summary>
        public static Mi131Result Calc(Mi131Result result, Mi131Settings settingss, CombineSettings settings)
        {
            List<SingleConcResult> concResults = new List<SingleConcResult>();

            foreach (var icResult in result.InputConcResults.ConcResults)
            {
                SingleConcResult concResult = new SingleConcResult();
                concResult.ComponentName = icResult.ComponentName;

                concResult.Component = icResult.Component;
                concResult.OperativeCalcResult.ConcResult = icResult;
                concResult.PreConcentration = icResult.PreConcAvg;

                foreach (var chRes in icResult.ChromResults)
                {
                    double vBase = chRes.V;
                    // A zero volume or area is replaced by 1, so the K·S/V formula below cannot
                    // divide by zero.
                    vBase = vBase.IsEqual(0) ? 1.0 : vBase;

                    double sBase = chRes.S;
                    sBase = sBase.IsEqual(0) ? 1.0 : sBase;

                    // Starts from the run's input Conc. It is replaced only when that value is
                    // nonzero and not NaN and a K entry exists for the component.
                    concResult.MolConcentration = chRes.Conc;
                    string extSt = GetExtStandart(chRes.Component);
                    SingleComponentKResult kresByComp = GetKResultByComponent(result.KResults, icResult);
                
                    if (!vBase.IsEqual(0) && !sBase.IsEqual(0)&&!concResult.MolConcentration.IsEqual(0)&&!Double.IsNaN(concResult.MolConcentration)&& kresByComp!= null)
                    {
                        double kGr = kresByComp.K;
                        if (!kGr.IsEqual(0))
                        {
                            // kGr / vBase * sBase is K·S/V. Example: K 0.5, S 200 and V 1 give
                            // 100, which the normalisation below turns into a share of the run
                            // total.
                            concResult.MolConcentration = kGr / vBase * sBase;
                        }
                        else if (!string.IsNullOrEmpty(extSt))
                        {
                            // Reached when K is 0, which CalcK stores when no calibration run
                            // qualified. The component's external standard, if one is named, lends
                            // its K; if both are missing, the input Conc stays.
                            SingleComponentKResult extCoef =
                                result.KResults
                                .Where(x => x.ComponentName == extSt).FirstOrDefault();
                            if (extCoef != null)
                            {
                                double kGrExt = extCoef.K;
                                if (!kGrExt.IsEqual(0))
                                {
                                    concResult.MolConcentration = kGrExt / vBase * sBase;
                                }
                            }
                        }
                    }

                    // One entry per run. These per-run values are the ones the normalisation
                    // rewrites in place.
                    concResult.ChromsResults.Add(new SingleChromConcResult { ChromName = chRes.ChromName, Conc = concResult.MolConcentration });
                }

                concResults.Add(concResult);
            }

            // Normalisation. The run names come from the first component, and for each run every
            // component's value becomes value / run total * (100 - nitrogen). nitrogen stays 0, so
            // the shares of a run add up to 100. Example: 30 and 10 become 75 and 25. A run whose
            // values are all 0 gives 0/0, i.e. NaN, and runs the first component lacks are left
            // unnormalised.
            SingleConcResult concResult0 = concResults.FirstOrDefault();
            if (concResult0 != null)
            {
                foreach (var chrName in concResults.Any() ? concResults.FirstOrDefault().ChromsResults.Select(x => x.ChromName) : new List<string>())
                {
                    // ReSharper disable once RedundantDefaultMemberInitializer
                    double allComp = 0;
                    double nitrogen = 0;
                    foreach (var concRes in concResults)
                    {
                        var concComp =
                            concRes.ChromsResults.Where(x => x.ChromName == chrName);

                        // A component that has no value for this run adds 0 to the run total.
                        double concCompK = concComp.Any() ? concComp.FirstOrDefault().Conc : 0;

                        allComp += concCompK ;
                    }

                    foreach (var concRes in concResults)
                    {
                        var concComp =
                            concRes.ChromsResults.Where(
                                x => x.ChromName == chrName);

                        double concCompK = concComp.Any() ? concComp.FirstOrDefault().Conc : 0;
                        var concChromRes =
                            concRes.ChromsResults.FirstOrDefault(
                                x => x.ChromName == chrName);
                        if (concChromRes != null)
                        {
                            concChromRes.Conc = concCompK / allComp * (100 - nitrogen);
                        }
                    }
                }
            }

            foreach (var concResult in concResults)
            {
                var peak = concResult.Component;

                // The mean of the normalised per-run percentages becomes the reported
                // concentration and the input for both limit functions.
                double molConc = concResult.ChromsResults.Select(x => x.Conc).Average();
                concResult.MolConcentration = molConc;
                concResult.U = (GetUbyConc(concResult.MolConcentration, settingss));

                concResult.OperativeCalcResult.RRepeat = GetRRepeatByConc(concResult.MolConcentration);

                int digit = 0;
                // Operative check. The repeatability limit, as rounded by DeltaValueRounded, fixes
                // the number of decimals. The max−min spread of the runs' input Conc values is
                // rounded to those decimals and must not exceed the limit. That spread is
                // ConcDelta from NextProcessingInputData, taken before normalisation.
                double maxDelta = new DeltaValueRounded(concResult.OperativeCalcResult.RRepeat, concResult.OperativeCalcResult.RRepeat, 2).Delta;
                digit = HowManySymbols(maxDelta);
                double currentDeltaRounded = Round(concResult.OperativeCalcResult.ConcResult.ConcDelta, digit);
                concResult.OperativeCalcResult.Acceptability = currentDeltaRounded <= maxDelta;

                // Replaces the PreConcAvg set above with the stored Peak's own concentration. A
                // zero or missing value gives NaN, which is stored as 0.
                double preConc = GetPreConc(peak);
                concResult.PreConcentration = double.IsNaN(preConc) ? 0 : preConc;
                // The periodic check uses the uncertainty of the measured mean as its limit.
                concResult.PeriodicCalcResult.UPreConc = concResult.U;

                digit = 0;
                double roundedMolConc, roundedUMol;
                // Called only to get digit, the decimal count used by the three-digit rule; the
                // returned string and the rounded values are discarded.
                GetMolConcStringView(concResult.MolConcentration,
                    concResult.PeriodicCalcResult.UPreConc,
                    settingss.RoundByRule3,
                    settingss.RoundFormat,
                    out roundedMolConc,
                    out roundedUMol,
                    out digit);
                // Formats the mean exactly as GetReportCalcResultsTable shows it, so the
                // difference below is taken against the displayed value.
                string molConcRounded = settingss.RoundByRule3 ? concResult.MolConcentration.ToString("f" + digit) : concResult.MolConcentration.ToString(RoundFormatToValidStringValue(settingss.RoundFormat));

                double diff = concResult.PreConcentration - ToDouble(molConcRounded);
                // Formatting to 12 decimals and parsing back strips binary noise from the
                // subtraction; for example, 0.020000000000000018 becomes 0.02.
                diff = ToDouble(diff.ToString("f" + 12));
                concResult.PeriodicCalcResult.Range = Math.Abs(diff);

                // The range and the limit are both formatted with RoundFormat (the default
                // ToString in test mode) and parsed back before comparing, so a range equal to the
                // limit at display precision passes.
                concResult.PeriodicCalcResult.Acceptability = ToDouble(concResult.PeriodicCalcResult.Range.ToString(settings.IsTestMode ? "" : settingss.RoundFormat)) <=
                                                              ToDouble(concResult.PeriodicCalcResult.UPreConc.
                                                              ToString(settings.IsTestMode ? "" : settingss.RoundFormat));
            }


            result.ConcResults = concResults;

            return result;
        }

        /// <summary>
        /// Counts the digits after the first '.' or ',' in the default, culture-dependent ToString.
        /// Examples: 0.025 gives 3 and 12 gives 0. An exponent form such as 1E-05 also gives 0,
        /// because it has no separator.
        /// </summary>
        private static int HowManySymbols(double number)
        {
            string str = number.ToString();
            int index = str.IndexOf(".") + 1;
            if (index == 0)
            {
                index = str.IndexOf(",") + 1;
            }
            int strLength = str.Length;
            int result = 0;
            if (index != 0)
            {
                result = strLength - index;
            }
            return result;
        }

        /// <summary>
        /// Copies each DataInput into a Mi131InputSingleConcResult and adds statistics over its
        /// runs. UnnormConcByAreaAndVolumeAndGradK is K·S/V when the component has a nonzero K, and
        /// otherwise the run's Conc.
        /// </summary>
        public static Mi131InputConcResult NextProcessingInputData(List<DataInput> inputConcTable, List<SingleComponentKResult> kResults)
        {
            Mi131InputConcResult calcResult = new Mi131InputConcResult();

            foreach (var dataInput in inputConcTable)
            {
                var chromResults = dataInput.ChromResults;
                Mi131InputSingleConcResult concResult = new Mi131InputSingleConcResult
                {
                    Component = dataInput.Component,
                    ComponentName = dataInput.ComponentName
                };

                var kResult =
                   GetKResultByComponent(kResults, dataInput);

                List<Mi131SingleChromResult> listRes = new List<Mi131SingleChromResult>();

                foreach (var chromResult in chromResults)
                {
                    double unnormConcByAreaAndVolumeAndGradK1 = chromResult.Conc;

                    if (kResult != null && !kResult.K.IsEqual(0))
                    {
                        unnormConcByAreaAndVolumeAndGradK1 =
                            kResult.K * chromResult.S / chromResult.V;

                    }

                    listRes.Add(new Mi131SingleChromResult
                    {
                        ChromName = chromResult.ChromName,
                        Component = chromResult.Component,
                        Conc = chromResult.Conc,
                        PreConc = chromResult.PreConc,
                        S = chromResult.S,
                        V = chromResult.V,
                        UnnormConcByAreaAndVolumeAndGradK = unnormConcByAreaAndVolumeAndGradK1,
                    });
                }

                concResult.ChromResults = listRes;

                concResult.AmountOfMeasurements = dataInput.AmountOfMeasurements;

                // ConcDelta is max−min of the input concentrations, and ConcDeltaRel is that
                // spread divided by the mean. Example: 2.0 and 2.2 give mean 2.1, delta 0.2 and a
                // relative value of about 0.095. A mean of 0 makes the relative value NaN or
                // infinite.
                var concAll = dataInput.ChromResults.Select(x => x.Conc);
                double maxConc = concAll.Any() ? concAll.Max() : 0;
                double minConc = concAll.Any() ? concAll.Min() : 0;
                double avgConc = concAll.Any() ? concAll.Average() : 0;

                concResult.ConcAvg = avgConc;
                concResult.ConcDelta = maxConc - minConc;
                concResult.ConcDeltaRel = (maxConc - minConc) / avgConc;

                calcResult.ConcResults.Add(concResult);

            }

            return calcResult;
        }

        /// <summary>
        /// Applies the same tagging and grouping as GetInputCalc to the calibration runs, with
        /// three differences. Names are matched and grouped by NameOriginal, Conc is divided by
        /// 100, and components measured only once are dropped.
        /// </summary>
        public static List<DataInput> GetInputGrad(List<Welnovel.Chromatogram.Model.Chromatogram> gradChroms, CombineSettings settings)
        {
            #region Методика для занесения входных данных

            // Calibration Conc values are scaled by 1/100; CalcK itself reads only PreConc, S and
            // V from these rows.
            double vFinal = 100.0;

            var gradPeaks = DataPreparation.GetAllPeaks(gradChroms, settings).ToList();

            List<PeakWrapper> allPeaks = gradPeaks;
            allPeaks = allPeaks.OrderBy(c => c.ChromNumber).ToList();

            foreach (var chrom in gradChroms)
            {
                foreach (var channel in chrom.Channels)
                {
                    if (!channel.IsIntegrable) continue;

                    foreach (var peak in channel.Peaks)
                    {
                        foreach (var allPk in allPeaks)
                        {
                            // Compares the channel peak's Name with the wrapper's NameOriginal,
                            // but its Group with the wrapper's Name.
                            if (allPk.ChromDate != chrom.AnalyseDate || allPk.ChromNumber != chrom.Number || (peak.Name != allPk.NameOriginal && peak.Group != allPk.Name))
                                continue;

                            allPk.Extras.AddOrSet(
                                new Extra
                                {
                                    Key = $"{Id}V",
                                    Group = "",
                                    Value = chrom.Sample.Volume.Value
                                });

                            if ((int)(allPk.ConcStandard.Value == 0 ? 0 : 1) != 0)
                            {
                                allPk.Extras.AddOrSet(
                                    new Extra
                                    {
                                        Key = $"{Id}{PeakComponent}",
                                        Group = "",
                                        Value = peak
                                    });
                            }
                            else
                            {
                                Peak component = new Peak();
                                component.Name = peak.Name;
                                component.Concentration = new PeakConcentration();
                                component.Concentration.Value = 0;
                                allPk.Extras.AddOrSet(
                                    new Extra
                                    {
                                        Key = $"{Id}{PeakComponent}",
                                        Group = "",
                                        Value = component
                                    });
                            }
                        }
                    }
                }
            }

            var allPks = allPeaks.Select(allPk => allPk.NameOriginal).ToList();

            List<string> peakNames = allPks.Distinct().ToList();

            List<DataInput> inputConcTable = new List<DataInput>();

            foreach (var peakName in peakNames)
            {
                if (peakName != null)
                {
                    inputConcTable.Add(new DataInput
                    {
                        ComponentName = peakName,
                        AmountOfMeasurements = 0,
                        ConcAvg = 0,
                        PreConcAvg = 0,
                        ChromResults = new List<SingleChromResult>(),
                    });
                }
            }

            foreach (var concResult in inputConcTable)
            {
                foreach (var allPk in allPeaks)
                {
                    if (concResult.ComponentName == allPk.NameOriginal)
                    {
                        concResult.AmountOfMeasurements++;
                        concResult.ConcAvg += ((double.IsNaN(allPk.Conc.Value) ? 0 : allPk.Conc.Value) / vFinal);
                        concResult.PreConcAvg += double.IsNaN(allPk.ConcStandard.Value) ? 0 : allPk.ConcStandard.Value;
                        concResult.Component = allPk.Extras.GetExtraValue($"{Id}{PeakComponent}", new Peak());
                        concResult.Group = allPk.Group ?? "";

                        concResult.ChromResults.Add(new SingleChromResult
                        {
                            AnalyseDate = allPk.ChromDate,
                            ChromName = allPk.ChromNumber.ToString(),
                            Component = allPk.Extras.GetExtraValue($"{Id}{PeakComponent}", new Peak()),
                            Conc = ((double.IsNaN(allPk.Conc.Value) ? 0 : allPk.Conc.Value) / vFinal),
                            PreConc = double.IsNaN(allPk.ConcStandard.Value) ? 0 : allPk.ConcStandard.Value,
                            S = double.IsNaN(allPk.Area) ? 0 : allPk.Area,
                            V = allPk.Extras.GetExtraValue($"{Id}V", 0.0),
                        });
                    }
                }
            }

            // Components with one measurement are removed, and i-- re-examines the index that the
            // next row moved into. Example: with counts A 3, B 1, C 2, B is removed at index 1,
            // and C, now at index 1, is still checked.
            for (int i = 0; i < inputConcTable.Count; i++)
            {
                if (inputConcTable[i].AmountOfMeasurements > 1)
                {
                    inputConcTable[i].ConcAvg = inputConcTable[i].ConcAvg / inputConcTable[i].AmountOfMeasurements;
                    inputConcTable[i].PreConcAvg = inputConcTable[i].PreConcAvg / inputConcTable[i].AmountOfMeasurements;
                }
                else
                {
                    inputConcTable.Remove(inputConcTable[i]);
                    i--;
                }
            }

            #endregion

            return inputConcTable;
        }

        /// <summary>
        /// Returns one SingleComponentKResult per calibration component. K is the least-squares
        /// slope through the origin of c·V against S over the qualifying runs, where c is the mean
        /// passport concentration: K = Σ(V·S·c) / Σ S². Calc and NextProcessingInputData apply it
        /// as K·S/V.
        /// </summary>
        public static List<SingleComponentKResult> CalcK(List<DataInput> gradInputConcResults, Mi131Settings settingss, CombineSettings settings)
        {
            List<SingleComponentKResult> gResult = new List<SingleComponentKResult>();

            foreach (var gradInputConcResult in gradInputConcResults)
            {
                SingleComponentKResult kResult = new SingleComponentKResult();
                kResult.ComponentName = gradInputConcResult.ComponentName;

                var preConcentrations =
                    gradInputConcResult.ChromResults.Select(x => x.PreConc)
                        .Where(x => !x.IsEqual(0) && !Double.IsNaN(x));
                // The mean of the nonzero, non-NaN passport values, or 0 when there are none. It
                // feeds ks, the least-squares sums and the component-level limit R.
                double preConcentration = preConcentrations.Any() ? preConcentrations.Average() : 0;
                double uofCalib = GetUbyConc(preConcentration, settingss);

                double numerator = 0;
                double denominator = 0;
                List<double> ks = new List<double>();

                List<SingleConcKResult> kResults = new List<SingleConcKResult>();

                foreach (var chromResult in gradInputConcResult.ChromResults)
                {
                    double preConc = chromResult.PreConc;
                    double s = chromResult.S;
                    // A run qualifies when its area is not NaN and its passport value is nonzero
                    // and not NaN.
                    if (!Double.IsNaN(s) && !chromResult.PreConc.IsEqual(0) && !Double.IsNaN(chromResult.PreConc))
                    {
                        double v = chromResult.V;
                        List<SingleChromKResult> singleChromKResults = new List<SingleChromKResult>();
                        // Per-run check: this run's passport value and volume are combined with
                        // every run's area, K_j = c·V/S_j. A run that does not qualify gets NaN,
                        // and the filter below drops it.
                        foreach (var chr in gradInputConcResult.ChromResults)
                        {
                            double sbase = chr.S;
                            string chName = chr.ChromName;
                            if (!Double.IsNaN(sbase) && !chr.PreConc.IsEqual(0) && !Double.IsNaN(chr.PreConc))
                            {
                                SingleChromKResult kResultByChrom = new SingleChromKResult
                                {
                                    ChromName = chName,
                                    K = preConc * v / sbase
                                };
                                singleChromKResults.Add(kResultByChrom);
                            }
                            else
                            {
                                singleChromKResults.Add(new SingleChromKResult { ChromName = chName, K = Double.NaN });
                            }
                        }

                        var singleChromKResultsFiltered =
                            singleChromKResults.Where(x => !x.K.IsEqual(0) && !Double.IsNaN(x.K)).Select(x => x.K);
                        double kCSaver = singleChromKResultsFiltered.Any() ? singleChromKResultsFiltered.Average() : 0;

                        double kCMax =
                            singleChromKResultsFiltered.Any() ? singleChromKResultsFiltered.Max() : 0;


                        double kCMin =
                            singleChromKResultsFiltered.Any() ? singleChromKResultsFiltered.Min() : 0;

                        // The spread of those K values, in percent of their mean, is tested
                        // against a limit of a quarter of the relative uncertainty. Example: c 2
                        // gives U 0.065·2 + 0.273 = 0.403 and a limit of 0.25·0.403/2·100 ≈ 5.04%.
                        // Areas 100 and 102 with V 1 give K 0.02 and 0.0196, a spread of about 2%,
                        // so the run passes.
                        double kRange = (kCMax - kCMin) / kCSaver * 100;
                        double rLimit =
                            0.25 * (GetUbyConc(preConc, settingss) / preConc) * 100;
                        // Compared at display precision, as in Calc's periodic check.
                        bool kIsOk = kRange.ToString(settings.IsTestMode ? "" : settingss.RoundFormat).ToDouble() <= rLimit.ToString(settings.IsTestMode ? "" : settingss.RoundFormat).ToDouble();

                        // Only the first qualifying run for each passport value (matched by exact
                        // double equality) adds a row, so runs that share a standard share one
                        // entry.
                        if (!kResults.Select(x => x.MolConc).Contains(preConc))
                        {
                            kResults.Add(new SingleConcKResult
                            {
                                MolConc = preConc,
                                KResultsByConc = singleChromKResults,
                                KAvgByConc = kCSaver,
                                KRangeByConc = kRange,
                                KRangeNormByConc = rLimit,
                                KAcceptabilityByConc = kIsOk,
                            });
                        }

                        // ks uses the mean passport value rather than this run's value; it feeds
                        // the component-level Kmin, Kmax and Kavg.
                        ks.Add(preConcentration * v / s);

                        numerator += v * s * preConcentration;
                        denominator += s * s;
                    }
                }
                // With no qualifying run this is 0/0. The NaN is stored as 0, which makes the
                // later steps keep the input Conc or try the external standard.
                var tempK = numerator / denominator;
                kResult.K = double.IsNaN(tempK) ? 0.0 : tempK;
                kResult.KResults = kResults;
                kResult.Kmax = ks.Any() ? ks.Max() : 0;
                kResult.Kmin = ks.Any() ? ks.Min() : 0;
                kResult.Kavg = ks.Any() ? ks.Average() : 0;
                // KRange and R repeat the per-run test at component level, using the ks values and
                // the mean passport value.
                kResult.KRange = (kResult.Kmax - kResult.Kmin) / kResult.Kavg * 100;
                kResult.R = 0.25 * (uofCalib / preConcentration) * 100;
                kResult.IsKInLimit = kResult.KRange.ToString(settings.IsTestMode ? "" : settingss.RoundFormat).ToDouble() <= kResult.R.ToString(settings.IsTestMode ? "" : settingss.RoundFormat).ToDouble();
                kResult.Concentration = preConcentration;
                gResult.Add(kResult);
            }
            return gResult;
        }

        /// <summary>
        /// Метод обновлённого расчета по методики
        /// </summary>
        /// <param name="conc"></param>
        /// <param name="settings"></param>
        /// <returns></returns>
        public static double GetUbyConc(double conc, Mi131Settings settings)
        {
            // Uncertainty as a piecewise linear function of the molar percentage, over seven bands
            // from 0.001 to 95; each band's lower bound is exclusive except the first. Example: 10
            // falls in (5, 20] and gives 0.031·10 + 0.371 = 0.681. Outside the bands, ClosestLimit
            // extends the lowest or highest formula (0.0005 gives 0.00125, 98 gives 4.122), and
            // any other setting yields 0.
            if (conc >= 0.001 && conc <= 0.01)
            {
                return 0.5 * conc + 0.001;
            }
            else if (conc > 0.01 && conc <= 0.1)
            {
                return 0.275 * conc + 0.011;
            }
            else if (conc > 0.1 && conc <= 1)
            {
                return 0.323 * conc + 0.003;
            }
            else if (conc > 1 && conc <= 5)
            {
                return 0.065 * conc + 0.273;
            }
            else if (conc > 5 && conc <= 20)
            {
                return 0.031 * conc + 0.371;
            }
            else if (conc > 20 && conc <= 50)
            {
                return 0.048 * conc + 0.071;
            }
            else if (conc > 50 && conc <= 95)
            {
                return 0.030 * conc + 1.182;
            }
            if (settings.UndefinesVariants == Gost31369UncertaintyOutOfRange.ClosestLimit)
            {
                if (conc < 0.001)
                {
                    return 0.5 * conc + 0.001;
                }
                else
                {
                    return 0.030 * conc + 1.182;
                }

            }
            return 0;
        }

        /// <summary>
        /// Метод обновлённого расчета по методики
        /// </summary>
        /// <param name="conc"></param>
        /// <returns></returns>
        public static double GetRRepeatByConc(double conc)
        {
            // Repeatability limit over the same seven bands. Outside them it returns 0, and no
            // setting extends it. Example: 2 gives 0.073·2 + 0.020 = 0.166.
            if (conc >= 0.001 && conc <= 0.01)
            {
                return 0.2 * conc + 0.0006;
            }
            else if (conc > 0.01 && conc <= 0.1)
            {
                return 0.2 * conc + 0.004;
            }
            else if (conc > 0.1 && conc <= 1)
            {
                return 0.094 * conc + 0.008;
            }
            else if (conc > 1 && conc <= 5)
            {
                return 0.073 * conc + 0.020;
            }
            else if (conc > 5 && conc <= 20)
            {
                return 0.015 * conc + 0.21;
            }
            else if (conc > 20 && conc <= 50)
            {
                return 0.016 * conc + 0.11;
            }
            else if (conc > 50 && conc <= 95)
            {
                return 0.008 * conc + 1.15;
            }

            return 0;
        }

        /// <summary>
        /// Метод получения паспортной концентрации
        /// </summary>
        /// <param name="component"></param>
        /// <returns></returns>
        public static double GetPreConc(Peak component)
        {
            // Passport concentration of the stored Peak. It is NaN for null, for a Peak whose
            // name, formula and group are all empty, and for a zero or missing Concentration. The
            // Formula test runs only when Name is empty, because && stops at the first false test.
            if (component == null)
            {
                return double.NaN;
            }
            else if (string.IsNullOrEmpty(component.Name) && string.IsNullOrEmpty(component.Formula.ToString()) && string.IsNullOrEmpty(component.Group))
            {
                return double.NaN;
            }
            else if (component.Concentration != null && !component.Concentration.Value.IsEqual(0))
            {
                return component.Concentration.Value;
            }
            return double.NaN;
        }

        /// <summary>
        /// Splits value into a mantissa and a power of ten: mult is 10^GetNormCoeff(value), and the
        /// return is the mantissa. Small values are scaled up by repeated ×10 and rounded to 10
        /// significant digits to remove floating-point noise. Examples: 350 gives 3.5 with mult
        /// 100, and 0.0256 gives 2.56 with mult 0.01.
        /// </summary>
        public static double Norm(double value, out double mult)
        {
            int multInDegree = GetNormCoeff(value);
            mult = Math.Pow(10, multInDegree);
            if (multInDegree < 0)
            {
                for (int i = 0; i < -multInDegree; i++)
                {
                    value *= 10;
                }
                return RoundMd(value, 10);
            }

            return value / mult;
        }

        /// <summary>
        /// выполняет форматирование строки вывода, выполняет округление в зависимости от переключателя isRoundBy3
        /// возвращает строку отображения
        /// </summary>
        /// <param name="molConc"></param>
        /// <param name="u"></param>
        /// <param name="isRoundBy3"></param>
        /// <param name="roundFormat"></param>
        /// <param name="roundedMolConc"></param>
        /// <param name="roundedUMol"></param>
        /// <param name="digits"></param>
        /// <returns></returns>
        public static string GetMolConcStringView(double molConc, double u, bool isRoundBy3, string roundFormat, out double roundedMolConc,
            out double roundedUMol, out int digits)
        {
            // Builds the "value±u" text and reports the rounded numbers and the decimal count.
            // Under the three-digit rule, u is rounded by Round12, which also sets digits, and the
            // concentration is rounded at u's last decimal. If u rounds to 0, the concentration is
            // rounded by Round12 on its own. Otherwise the raw values are formatted with
            // roundFormat and joined by " ± " with spaces, and digits stays 0.
            roundedMolConc = 0;
            roundedUMol = 0;
            digits = 0;

            string molConcRoundedString;

            if (isRoundBy3)
            {
                if (!double.IsNaN(u))
                {
                    roundedUMol = Round12(u, out digits);
                    roundedMolConc = roundedUMol.IsEqual(0)
                        ? Round12(molConc, out digits)
                        : RoundConcentration(molConc, roundedUMol, digits);
                    molConcRoundedString = roundedMolConc.ToString("f" + digits) + "±" + roundedUMol;
                }
                else
                {
                    // A NaN uncertainty leaves only the concentration in the text and leaves
                    // roundedUMol at 0.
                    molConcRoundedString = Round12(molConc, out digits).ToString("f" + digits);
                }
            }
            else
            {
                roundedUMol = u;
                roundedMolConc = molConc;
                molConcRoundedString = molConc.ToString(RoundFormatToValidStringValue(roundFormat)) + " ± " + u.ToString(RoundFormatToValidStringValue(roundFormat));
            }

            return molConcRoundedString;
        }

        /// <summary>
        /// A format of "0" becomes the empty format, so values print with the default ToString
        /// instead of being cut to a whole number by the custom "0" pattern.
        /// </summary>
        public static string RoundFormatToValidStringValue(string roundFormat)
        {
            if (roundFormat == "0")
                return "";
            else
                return roundFormat;
        }

        /// <summary>
        /// выполняет округление концентрации в зависимости от округленной неопределенности
        /// </summary>
        /// <param name="concentration">исходная концентрация</param>
        /// <param name="uncertainty">округленная неопределённость в количественном выражении</param>
        /// <param name="roundDigit">требуемое количество значащих знаков после запятой</param>
        /// <returns></returns>
        public static double RoundConcentration(double concentration, double uncertainty, int roundDigit)
        {
            // A NaN concentration or a negative digit count gives NaN, and a NaN uncertainty
            // returns the concentration unrounded. Otherwise RoundMd finds the decimal position of
            // the uncertainty's roundDigit-th significant digit, and the concentration is rounded
            // there. Example: u 0.12 with roundDigit 2 gives position 2, so 4.9876 becomes 4.99.
            // With roundDigit 0, uDigit stays 0 and the result is a whole number.
            if (double.IsNaN(concentration))
            {
                return double.NaN;
            }

            if (roundDigit < 0)
            {
                return double.NaN;
            }

            if (double.IsNaN(uncertainty))
            {
                return concentration;
            }

            int uDigit;
            var roundedU = RoundMd(uncertainty, roundDigit, out uDigit);

            return Round(concentration, uDigit);
        }

        /// <summary>
        /// Rounds d through DeltaValueRounded and returns it together with its decimal count.
        /// countDigit starts at minus the exponent of the rounded value. When the leading digit is
        /// 1 or 2, the two-digit rounding is kept and one more decimal is counted. Otherwise d is
        /// rounded again with DeltaValueRounded at 1 and the count stays. Example: 0.12 has
        /// exponent -1 and leading digit 1, so countDigit is 2; for 0.34 the leading digit 3 keeps
        /// it at 1.
        /// </summary>
        public static double Round12(double d, out int countDigit)
        {
            var tmpUMol = new DeltaValueRounded(d, d, 2)
                .Delta;

            if (tmpUMol.IsEqual(0))
            {
                countDigit = -2;
                return tmpUMol;
            }

            countDigit = -GetNormCoeff(tmpUMol);
            double mult;
            if ((int)Math.Truncate(Norm(Math.Abs(tmpUMol), out mult)) > 2)
            {
                tmpUMol = new DeltaValueRounded(d, d, 1).Delta;
            }
            else
            {
                countDigit++;
            }

            return tmpUMol;
        }

        /// <summary>
        /// Overload for callers that need only the rounded value.
        /// </summary>
        public static double Round12(double d)
        {
            int notUsed;
            return Round12(d, out notUsed);
        }

        /// <summary>
        /// Rounds d to i significant digits by computing digits = -exponent + i - 1 and passing it
        /// to Round. Examples: 0.012345 with i 3 has exponent -2, so 4 decimals give 0.0123; 12345
        /// with i 2 has exponent 4, so -3 decimals give 12000. Infinite, NaN or zero d, or i ≤ 0,
        /// come back unchanged with digits 0.
        /// </summary>
        public static double RoundMd(double d, int i, out int digits)
        {
            double dAbs = Math.Abs(d);

            digits = 0;
            if (double.IsInfinity(dAbs) || double.IsNaN(d) || d.IsEqual(0) || i <= 0)
            {
                return d;
            }

            int div = GetNormCoeff(d);
            digits = -div + i - 1;
            return Round(d, digits);
        }

        public static double RoundMd(double d, int i)
        {
            int notUsed;
            return RoundMd(d, i, out notUsed);
        }

        /// <summary>
        /// Rounds half away from zero at a decimal position that may be negative, so 2.5 at 0
        /// becomes 3. Positions above 15 are clamped because Math.Round accepts at most 15
        /// decimals. A negative position rounds d / 10^-digits to a whole number and scales back:
        /// 12345 at -3 becomes 12 × 1000 = 12000.
        /// </summary>
        public static double Round(double d, int digits)
        {
            if (digits > 15)
            {
                return Math.Round(d, 15, MidpointRounding.AwayFromZero); //15 - max value for Math
            }

            if (digits >= 0)
            {
                return Math.Round(d, digits, MidpointRounding.AwayFromZero);
            }

            double div = Math.Pow(10, -digits);

            return Math.Round(d / div, 0, MidpointRounding.AwayFromZero) * div;
        }

        /// <summary>
        /// Returns the exponent of the leading decimal digit, and 0 for zero. Below 1 in magnitude,
        /// truncation goes toward zero, so 1 is subtracted: 0.0256 has log10 ≈ -1.59, which
        /// truncates to -1, giving -2. When log10 comes out whole, as -2 for 0.01, the ratio test
        /// returns it as it is rather than -3.
        /// </summary>
        public static int GetNormCoeff(double value)
        {
            if (value.IsEqual(0))
            {
                return 0;
            }

            int correctionCoef = Math.Abs(value) < 1 ? -1 : 0;

            double log10 = Math.Log10(Math.Abs(value));
            if (correctionCoef < 0)
            {
                if ((log10 / (int)log10).IsEqual(1))
                {
                    return (int)log10;
                }
            }

            return (int)Math.Truncate(log10) + correctionCoef;
        }

        #endregion

        /// <summary>
        /// One entry per package chromatogram. ChromNumber is Number.ToString(), the same text the
        /// input methods put into ChromName, so the table builders can match runs by string.
        /// </summary>
        public static List<ReportInputChroms> GetCalcChromsData(CombineData data)
        {
            List<ReportInputChroms> result = new List<ReportInputChroms>();
            result.AddRange(data.Package.AllChromatograms.Select(chr => new ReportInputChroms
            {
                ChromDate = chr.AnalyseDate.ToString("yyyy-MM-dd HH:mm:ss"),
                ChromNumber = chr.Number.ToString(),
            }));
            return result;
        }

        /// <summary>
        /// The calibration run list for the report, in the order gradChroms arrives; that order
        /// fixes the K columns of the coefficient table.
        /// </summary>
        public static List<ReportInputChroms> GetGradChromsData(List<Welnovel.Chromatogram.Model.Chromatogram> gradChroms)
        {
            List<ReportInputChroms> result = new List<ReportInputChroms>();
            result.AddRange(gradChroms.Select(chr => new ReportInputChroms
            {
                ChromDate = chr.AnalyseDate.ToString("yyyy-MM-dd HH:mm:ss"),
                ChromNumber = chr.Number.ToString(),
            }));
            return result;
        }

        

        #region Отчетные таблицы

        /// <summary>
        /// One row per calibrated component. The inner loop overwrites the strings on each pass, so
        /// a row shows the last SingleConcKResult of its component, and a component with none shows
        /// empty cells. A NaN spread, for example when no K was valid, prints "-". Outside test
        /// mode, the spread and the limit pass through DeltaValueRounded before G3 formatting.
        /// </summary>
        public static List<ReportAcceptability> GetReportAcceptabilityTable(Mi131Result result, CombineSettings settings)
        {
            List<ReportAcceptability> reportAcceptabilityList = new List<ReportAcceptability>();
            foreach (var kRes in result.KResults)
            {
                string concRes = "";
                string rel = "";
                string norm = "";
                string acceptability = "";
               
                foreach (var concKRes in kRes.KResults)
                {
                    concRes = double.IsNaN(concKRes.KRangeByConc) ? "-" : (concKRes.MolConc).Round("G3");
                    rel = double.IsNaN(concKRes.KRangeByConc) ? "-" : (settings.IsTestMode ? concKRes.KRangeByConc.Round("G3") : new DeltaValueRounded(concKRes.KRangeByConc, concKRes.KRangeByConc, 2).Delta.Round("G3"));
                    norm = (settings.IsTestMode ? concKRes.KRangeNormByConc.Round("G3") : new DeltaValueRounded(concKRes.KRangeNormByConc, concKRes.KRangeNormByConc, 2).Delta.Round("G3"));
                    acceptability = concKRes.KAcceptabilityByConc.GetAcceptability();
                }
                reportAcceptabilityList.Add(new ReportAcceptability
                {
                    PeakName = kRes.ComponentName,
                    MolConc = concRes,
                    Range = rel,
                    Normative = norm,
                    Acceptability = acceptability,

                });
            }
            return reportAcceptabilityList;
        }

        /// <summary>
        /// One row per result, with the run concentrations taken from the input values before
        /// normalisation; a 0 is shown as "-". Delta is formatted to the decimals of the rounded
        /// repeatability limit, the same decimals Calc used for its check, so the printed spread
        /// agrees with the verdict.
        /// </summary>
        public static List<ReportCalcCompositionOperativeControl> GetReportCalcCompositionOperativeControlTable(Mi131Result mi131Result, Mi131Settings settingss, CombineSettings settings)
        {
            List<ReportCalcCompositionOperativeControl> reportCalcCompositionOperativeControlList = new List<ReportCalcCompositionOperativeControl>();
            foreach (var concRes in mi131Result.ConcResults)
            {
                List<ReportPeakInChrom> chromsTable = new List<ReportPeakInChrom>();
                foreach (var icRes in concRes.OperativeCalcResult.ConcResult.ChromResults)
                {
                    chromsTable.Add(new 
                        ReportPeakInChrom
                    {
                        ChromDate = icRes.AnalyseDate.ToString("yyyy-MM-dd HH:mm:ss"),
                        ChromNum = icRes.ChromName,
                        PeakConc = icRes.Conc.IsEqual(0) ? "-" : icRes.Conc.ToString(RoundFormatToValidStringValue(settingss.RoundFormat)),
                    });
                }

                int digit = 0;
                double maxDelta = new DeltaValueRounded(concRes.OperativeCalcResult.RRepeat, concRes.OperativeCalcResult.RRepeat, 2).Delta;
                digit = HowManySymbols(maxDelta);
                string deltaMaxRounded = maxDelta.Round("G3");
                string currentDeltaRounded = concRes.OperativeCalcResult.ConcResult.ConcDelta.ToString("f" + digit);

                reportCalcCompositionOperativeControlList.Add(new ReportCalcCompositionOperativeControl
                {
                    PeakName = concRes.ComponentName,
                    PeakInChrom = chromsTable,
                    Delta = settings.IsTestMode ? concRes.OperativeCalcResult.ConcResult.ConcDelta.Round("G3") : currentDeltaRounded,
                    DeltaNorm = settings.IsTestMode ? concRes.OperativeCalcResult.RRepeat.Round("G3") : deltaMaxRounded,
                    Acceptability = concRes.OperativeCalcResult.Acceptability.GetAcceptability(),
                });
            }

            foreach (var item in reportCalcCompositionOperativeControlList)
            {

                // Run numbers are sorted as strings, so 10 comes before 9.
                // GetOperativeControlReportTable places values by run number, so this order does
                // not move values between columns.
                item.PeakInChrom = item.PeakInChrom.OrderBy(r => r.ChromNum).ToList();
            }
            // Rows are padded with "-" entries up to the longest run list, so every row ends up
            // with the same number of entries.
            int max = reportCalcCompositionOperativeControlList.Max(r => r.PeakInChrom.Count);
            foreach (var item in reportCalcCompositionOperativeControlList)
            {
                if (item.PeakInChrom.Count < max)
                {
                    for (int i = item.PeakInChrom.Count; i < max; i++)
                    {
                        item.PeakInChrom.Add(new ReportPeakInChrom
                        {
                            ChromDate = "-",
                            ChromNum = "-",
                            PeakConc = "-",
                        });
                    }
                }
            }

            return reportCalcCompositionOperativeControlList;
        }

        /// <summary>
        /// Text for the results table. The mean is formatted with the three-digit rule's decimals
        /// or with RoundFormat, and U is shown as rounded by GetMolConcStringView. Test mode
        /// replaces both with Round(""). MolConcDouble keeps the unrounded mean, which
        /// GetReportSection writes onto the peaks.
        /// </summary>
        public static List<ReportCalcResults> GetReportCalcResultsTable(Mi131Result mi131Result, Mi131Settings settingss, CombineSettings settings)
        {
            List<ReportCalcResults> reportCalcResultsList = new List<ReportCalcResults>();
            foreach (var concRes in mi131Result.ConcResults)
            {
                double roundedMolConc;
                double roundedU;
                int digit;
                GetMolConcStringView(concRes.MolConcentration, concRes.U,
                    settingss.RoundByRule3, settingss.RoundFormat,
                    out roundedMolConc, out roundedU, out digit);
                string molConcRounded = settingss.RoundByRule3 ? concRes.MolConcentration.ToString("f" + digit) : concRes.MolConcentration.ToString(RoundFormatToValidStringValue(settingss.RoundFormat));
                string uMolRounded = settingss.RoundByRule3 ? roundedU.ToString("f" + digit) : roundedU.ToString(RoundFormatToValidStringValue(settingss.RoundFormat));

                if (settings.IsTestMode)
                {
                    molConcRounded = concRes.MolConcentration.Round("");
                    uMolRounded = concRes.U.Round("");
                }
                reportCalcResultsList.Add(new ReportCalcResults
                {
                    PeakName = concRes.ComponentName,
                    MolConc = molConcRounded,
                    MolConcDouble = concRes.MolConcentration,
                    U = uMolRounded,
                });
            }
            return reportCalcResultsList;
        }

        /// <summary>
        /// Periodic-control rows reuse the results-table formatting for the measured value and for
        /// U, which serves as the limit. The passport value and the range are printed with
        /// Round(""), regardless of the rounding settings.
        /// </summary>
        public static List<ReportPeriodControl> GetReportPeriodControlTable(Mi131Result mi131Result, Mi131Settings settingss, CombineSettings settings)
        {
            List<ReportPeriodControl> reportAnalysisValidityControlList = new List<ReportPeriodControl>();

            foreach (var concRes in mi131Result.ConcResults)
            {
                double roundedMolConc;
                double roundedU;
                int digit;
                GetMolConcStringView(concRes.MolConcentration, concRes.U,
                    settingss.RoundByRule3, settingss.RoundFormat,
                    out roundedMolConc, out roundedU, out digit);
                string molConcRounded = settingss.RoundByRule3 ? concRes.MolConcentration.ToString("f" + digit) : concRes.MolConcentration.ToString(RoundFormatToValidStringValue(settingss.RoundFormat));
                string uMolRounded = settingss.RoundByRule3 ? roundedU.ToString("f" + digit) : roundedU.ToString(RoundFormatToValidStringValue(settingss.RoundFormat));

                if (settings.IsTestMode)
                {
                    molConcRounded = concRes.MolConcentration.Round("");
                    uMolRounded = concRes.U.Round("");
                }

                reportAnalysisValidityControlList.Add(new ReportPeriodControl
                {
                    PeakName = concRes.ComponentName,
                    MeasuredMol = molConcRounded,
                    PassportMol = concRes.PreConcentration.Round(""),
                    Delta = concRes.PeriodicCalcResult.Range.Round(""),
                    DeltaNorm = uMolRounded,
                    Acceptability = concRes.PeriodicCalcResult.Acceptability.GetAcceptability(),
                });
            }
            return reportAnalysisValidityControlList;
        }

        #endregion

        #endregion
    }
}
