/*
 * Builds one report section for a calibration-and-control calculation on chromatograms. It reads
 * plugin settings, gathers the calibration and control chromatograms, fits a response coefficient
 * per component, judges each concentration level against fixed per-component limits, and turns the
 * results into report tables. GetReportSection drives everything in a fixed order: CalcK groups
 * peaks by component, ProcessingPeaks fills per-level statistics with limits from CalcTable2, the
 * CheckAcceptability overloads blank out out-of-range levels, and the table builders format what
 * is left. Component names are matched through IsRefSynonim2 against the reference package. The
 * static _calcName and one shared Mvi263Settings instance, whose Round a builder may switch to
 * "R", carry state between these steps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.Analytic31.Calculation;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.DataProcess;
using Welnovel.Chromatogram.Model;
using Welnovel.Reference;
using Welnovel.Analytic31.Combine.Base;
using Welnovel.Chromatogram.Model.Helpers;
using System.IO;
using System.Collections.ObjectModel;
using System.Windows;
using Welnovel.Reference.Dialog;
using Welnovel.Analytic31.Combine.Properties;
using Welnovel.ReportHelper;
using System.Text.RegularExpressions;
using Point = System.Windows.Point;

namespace Welnovel.Analytic31.Combine.Calculations
{
    public class Mvi263_12
    {
        /// <summary>
        /// Used both as the section Id and as the key for finding this calculation's reference
        /// package in settings.Calculations.
        /// </summary>
        public const string Id = "Mvi263_12";
        public const string DllName = "Welnovel.Analytic31.Mvi263_12.dll";
        public const string UncertOutOfRange = "Gost31371UncertOutOfRange";
        /// <summary>
        /// Settings key read by CreateSettingsObject for the signal-noise flag. DefaultSettings
        /// adds no parameter with this name, and CreateSettingsObject passes true as the default.
        /// </summary>
        private const string Gost54484FindSignalNoise = "Gost54484FindSignalNoise";
        /// <summary>
        /// Parameter name for the control chromatograms chosen in the plugin. DefaultSettings
        /// declares it, and GetReportSection passes the same string when it fetches those
        /// chromatograms, so both places must change together.
        /// </summary>
        private const string Mvi263ControlChroms = "Mvi263ControlChroms";
        /// <summary>
        /// Group names used for the two extras written by SetFunctionDataToPeakXh.
        /// </summary>
        private const string FunctionXh = "FunctionXh";
        private const string FunctionYh = "FunctionYh";
        /// <summary>
        /// Extra keys written onto each matching calibration peak by the PeakWrapper overload of
        /// CheckAcceptability. StandardSampleInfo reads Table1Acceptability back to fill its
        /// verdict column.
        /// </summary>
        private const string Table1Min = "Table1Min";
        private const string Table1Max = "Table1Max";
        private const string Table1Acceptability = "Table1Acceptability";
        private const string Table1Ux = "Table1Ux";
        /// <summary>
        /// Static list that GetReportSection fills with the peaks of the last extra calibration
        /// chromatogram. Being static, it keeps the value from the previous call until the next
        /// assignment.
        /// </summary>
        private static List<PeakWrapper> _usedPeaks;
        /// <summary>
        /// Calculation instance name. It is the key for every CombineBase settings lookup in this
        /// class, including the ones in CreateSettingsObject.
        /// </summary>
        private static string _calcName;



        /// <summary>
        /// Builds the parameter set this calculation starts with: reference, mode, two chromatogram
        /// selections, rounding format and page break. The parameter names are the keys that
        /// GetReportSection and CreateSettingsObject read back, so renaming one here requires
        /// renaming its reads too.
        /// </summary>
        public static CalculationSettings DefaultSettings()
        {
            return new CalculationSettings
            {
                Id = Id,
                Version = 12,
                IsActive = true,
                IsEnabled = true,
                Parameters = new ObservableCollection<Parameter>
                {
                    new Parameter
                    {
                        // Each Name below is a lookup key. "CompositionOrCalibration" decides
                        // whether sample peaks are required and composition is computed, the two
                        // chromatogram parameters supply the extra calibration and control
                        // chromatograms, and "CommonRounding" gives the format string, F4 here.
                        Name = "CommonReference",
                        IsLock = true,
                        Action = ActionId.ReferenceSubstance,
                        Value = Resources.CommonEmbedded
                    },

                     new Parameter
                    {
                        Name = "CompositionOrCalibration",
                        Value = CompositionOrCalibration.Composition
                    },

                      new Parameter
                    {
                        Name = "CommonCalibrationChromatograms",
                        Value = "",
                        Action = ActionId.SelectCalibrationChromatograms,
                      IsLock = true
                    },

                       new Parameter
                    {
                        Name = Mvi263ControlChroms,
                        Value = "",
                        Action = ActionId.SelectCalibrationChromatograms,
                      IsLock = true
                    },

                       new Parameter
                    {
                        Name = "CommonRounding",
                        Value = "F4",
                        Action = ActionId.RoundSelection,
                        IsLock=true
                    },


                       new Parameter
                    {
                        Name = "CommonNewPdfPage",
                        Value = true
                    }
                }
            };
        }


        /// <summary>
        /// Builds the whole section in a fixed order: settings and reference are read, chromatogram
        /// purposes are rewritten, K is fitted on the calibration peaks and copied to the control
        /// set, range checks overwrite normatives, and then the tables are added. It returns early
        /// with an empty section when composition mode finds no sample peaks, and with only a
        /// notice when no extra calibration chromatogram remains. As side effects it changes Group
        /// and Purpose on shared peaks and chromatograms and, unless the mode is calibration
        /// acceptability, writes averaged concentrations into data.
        /// </summary>
        public static ReportSection GetReportSection(CombineData data, CombineSettings settings, string calcName)
        {
            // This is static state set on every call. The private helpers read _calcName, so this
            // must run first, and concurrent calls would overwrite each other.
            _calcName = calcName;
            // The section exists before any check because the early exits return it, either
            // through ReturnEmptySection or directly with a notice.
            var sec = new ReportSection
            {
                Id = Id,
                Name = CombineHelper.GetName(_calcName),
                IsNewPdfPage = CombineBase.IsNewPage(settings.Calculations, _calcName),
                SubSections = new List<ReportSubSection>
                {
                    new ReportSubSection
                    {
                        Messages = new Cells(),
                    }
                },
                Messages = new Cells()
            };

            // Reference package for this calculation. Every IsRefSynonim2 call below matches
            // component names against its Components.
            var reference = CombineHelper.GetReference(settings.Calculations, Id);
            // True when the stored mode is Composition, and Composition is also the default passed
            // to GetValue. In that mode the calibration-filtered peaks of data become the sample
            // peaks whose composition is computed at the end; otherwise the list stays empty.
            var compositionCheck = CombineBase.GetValue<CompositionOrCalibration>(settings.Calculations,
               _calcName, "CompositionOrCalibration", CompositionOrCalibration.Composition) == CompositionOrCalibration.Composition;
            var allCalcPeaks = compositionCheck ? DataPreparation.GetAllPeaks(data, settings, ChromFilter.Calibration) : new List<PeakWrapper>();
            // In composition mode the calculation cannot run without sample peaks, so the section
            // returns with the not-selected message.
            if (compositionCheck && allCalcPeaks.Count < 1)
            {
                return sec.ReturnEmptySection(Resources.NotSelectedChromatograms);
            }

            // This single settings instance is passed to every table builder. A builder given
            // isTest sets Round to "R" on it, so the change carries into all later builders.
            var gostSettings = CreateSettingsObject(settings);
            // "R" is the marker the builders test to print unrounded values. It is also the
            // round-trip format string for double, which is used where areas are formatted
            // directly.
            if (settings.IsNotRound)
            {
                gostSettings.Round = "R";
            }

            // Group is set to "" so that the regex in IsRefSynonim2 never receives null.
            foreach (var peak in data.AllPeaks)
            {
                if (peak.Group == null)
                {
                    peak.Group = "";
                }
            }

            // The sample peak list is wrapped in an array of peak lists, the form
            // CheckRefComponents takes. The resulting subsection is added whatever the outcome.
            sec.AddSubSection(CombineHelper.CheckRefComponents(settings, Id,_calcName, new List<PeakWrapper>[]
                {
                    allCalcPeaks,
                }
              ));
            sec.AddSubSection(CombineHelper.GetCalculationSettingsForReport(settings, 
                _calcName, null));

            var dragsControl = false;
            // The Purpose filter runs before the Purpose reset below, so it sees the Purpose each
            // chromatogram carries on entry.
            var allCalibrationChromatograms = CombineBase.GetAdditionalChromatograms(settings.Calculations, 
                data, _calcName, "CommonCalibrationChromatograms").Where(p => p.Purpose == ChromatogramPurpose.Calibration).ToList(); // Градуировочные хроматограммы (выбранные в плагине)

            // Removes chromatograms that the configuration already holds, matched by number and
            // analysis date. Only the extra ones chosen in the plugin are left, and only those
            // switch on the calibration path.
            foreach (var allChrs in data.Package.AllChromatograms) // проходим все хромы, убираем все выбранные пользователем из хромов конфигурации
            {
                // Number and AnalyseDate must both match. A chromatogram with the same number but
                // another analysis date stays in the list.
                allCalibrationChromatograms.RemoveAll(o => o.Number == allChrs.Number && o.AnalyseDate == allChrs.AnalyseDate);
            }

            // dragsControl becomes true exactly when extra chromatograms remain. The early return
            // below handles the opposite case, so the dragsControl branch further down is taken
            // whenever execution reaches it.
            if (allCalibrationChromatograms.Count > 0) // добавляем оставшиеся хромы из вспомогательных хромов в хромы конфигурации
            {
                dragsControl = true;
                foreach (var chrom in allCalibrationChromatograms)
                {
                    // Keeps the remaining extra chromatograms marked as Calibration. The reset
                    // loop below only walks the configuration list.
                    chrom.Purpose = ChromatogramPurpose.Calibration;
                }
            }

            // This clears Purpose on every configuration chromatogram. It must happen after the
            // calibration filter above, which reads Purpose.
            foreach (var allChrs in data.Package.AllChromatograms) // сброс purpose всех указанных хромов
            {
                allChrs.Purpose = default(ChromatogramPurpose);
            }

            // Контрольный поверочный хроматограмм (выбранные в плагине)
            var allControlChromatogram = CombineBase.GetAdditionalChromatograms(settings.Calculations, data, _calcName, Mvi263ControlChroms); // получаем выбранные хромам

            // Without extra calibration chromatograms, the section stops here with only the
            // notice.
            if (allCalibrationChromatograms.Count < 1)
            {
                var note = NeedChooseOghChroms();
                if (note != null)
                {
                    sec.AddSubSection(note);
                }
                return sec;
            }

            // The earlier loop covered data.AllPeaks. This one gives the same null-to-empty
            // treatment to peaks in the integrable channels of the extra calibration
            // chromatograms.
            foreach (var chrom in allCalibrationChromatograms)
            {
                foreach (var channel in chrom.Channels.Where(i => i.IsIntegrable))
                {
                    foreach (var peak in channel.Peaks)
                    {
                        if (peak.Group == null)
                        {
                            peak.Group = "";
                        }
                    }
                }
            }

            if (dragsControl)
            {
                // Peaks of all extra calibration chromatograms. They feed the K fit, the
                // standard-sample table and the Table 1 extras.
                var allCalibratedPeaks = DataPreparation.GetAllPeaks(allCalibrationChromatograms, settings);
                // With no control chromatogram chosen, this list is empty, and CalcK then returns
                // a control set with no components, which yields empty control tables.
                var allOghPeaks = DataPreparation.GetAllPeaks(allControlChromatogram, settings); // пики контрольного хрома

                #region ChromatogramsList
                // One extra header requested for the reference data. The same array contents are
                // passed on every GetReferenceData call below.
                var additionalHeaders = new List<string> {"Formula"};
                // The return value is not kept, so these calls matter only for what they do to
                // data and the peaks. They run on the calibration peaks and then on the sample
                // peaks, before any coefficient is computed.
                CombineHelper.GetReferenceData(data, settings.Calculations, Id, _calcName,
                    additionalHeaders.ToArray(), allCalibratedPeaks, true);
                CombineHelper.GetReferenceData(data, settings.Calculations, Id, _calcName, 
                    additionalHeaders.ToArray(), allCalcPeaks, true);


                // Контрольный хром с которым мы будет работать
                var oghChromLast = allCalibrationChromatograms.Last();

                // Пики из контрольного поверочного хрома выбранных в плагине
                _usedPeaks = DataPreparation.GetAllPeaks(allCalibrationChromatograms, settings).ToList();
                // Keeps only the peaks whose chromatogram number and date equal those of the last
                // calibration chromatogram. The filtered list is stored in the static field.
                _usedPeaks = _usedPeaks.Where(nChr => nChr.ChromNumber == oghChromLast.Number &&
                nChr.ChromDate == oghChromLast.AnalyseDate).ToList();

                // Order matters: K is computed on the calibration set, then processed, then copied
                // into the control set before the control is processed, because the control
                // formulas divide by K.
                var calcKDAC = CalcK(allCalibratedPeaks, true); //коэффициенты ДС
                // The note is empty when every component has at least five calibration peaks.
                // Otherwise it lists the short components and is shown under the standard-sample
                // table.
                var answ = CheckConc5Error(calcKDAC); // Примечания действия 5 п6.7
                CheckConc2Error(calcKDAC, reference);
                // Calibration pass: isontrol is false, so the range and 2.8-times checks are
                // skipped, and Acceptability3 and Acceptability4 stay false in this set.
                calcKDAC = ProcessingPeaks(calcKDAC, reference, false, false);
                // The control set is grouped but not fitted, so each K is 0 at this point.
                var calcForControl = CalcK(allOghPeaks, false);

                // Must run before ProcessingPeaks on the control set.
                GetK(calcForControl, calcKDAC);
                // The control pass adds the range check against 3.3 times Table 2 and the accuracy
                // check against 2.8 times. Both are read by the control tables.
                calcForControl = ProcessingPeaks(calcForControl, reference, true, false);


                // A fresh peak list is built from the same chromatograms and passed to
                // GetReferenceData again after the coefficients have been computed.
                var usedPeaks3 = DataPreparation.GetAllPeaks(allCalibrationChromatograms, settings).ToList(); 
                CombineHelper.GetReferenceData(data, settings.Calculations, Id, _calcName,
                    additionalHeaders.ToArray(), usedPeaks3, true);
                // Writes the Table 1 extras onto each calibration peak. StandardSampleInfo reads
                // Table1Acceptability from the same peaks, so this call must come before it.
                CheckAcceptability(allCalibratedPeaks, reference);

                // Градуировочные хроматограммы (выбранные в плагине)
                sec.AddSubSection(ChromatogramsList(allCalibrationChromatograms, 
                    Resources.CommonCalibrationChromatograms, "GradChr"));
                

                // Информация об СО
                foreach (var soInfo in StandardSampleInfo(allCalibratedPeaks, allCalibrationChromatograms, answ))
                {
                    // Each of the two subsections, the sample-name header and the concentration
                    // table, is added through CombineHelper under the same caption.
                    CombineHelper.AddSubSection(sec, soInfo, settings, _calcName,
                        Resources.Gost31371StandardSampleInfo);
                }
                #endregion

                #region Градуировочная часть

                // Runs after ProcessingPeaks, so range failures overwrite the normatives just
                // computed with NaN.
                CheckAcceptability(calcKDAC, reference);
                // The control tables read these NaN limits and "*" markers, so this must come
                // before they are built.
                CheckAcceptability(calcForControl, reference);
                // Таблица зависимостей (Тип градуировочной функции)
                var dependenciesTable = TypeCalibrationDependenciesTable(calcKDAC, gostSettings, settings.IsNotRound);
                if (dependenciesTable != null)
                {
                    sec.AddSubSection(dependenciesTable);
                }

                // Таблица градуировочной характеристики по площадям (table3.4)
                var calibrationRespAccept = CalibrationRespAcceptability(calcKDAC, gostSettings, settings.IsNotRound);
                if (calibrationRespAccept != null)
                {
                    sec.AddSubSection(calibrationRespAccept);
                }
                

                // Таблица градуировочной характеристики по коэффициентам (table3.2)
                var calibrationCoef = CalibrationKAcceptability(calcKDAC, gostSettings, settings.IsNotRound, 
                    Resources.Gost31371CalibrationFactorsAcceptability, "GradCoef", true, false);
                if (calibrationCoef != null)
                {
                    sec.AddSubSection(calibrationCoef);
                }
                #endregion

                #region Контрольная про
                // Control tables appear only when a control chromatogram was chosen.
                // calcForControl has been computed either way, with no components when the list is
                // empty.
                if (allControlChromatogram.Count > 0)
                {
                    // Основной контрольный хром
                    sec.AddSubSection(ChromatogramsList(allControlChromatogram,
                        Resources.Mvi263ControlGH, "CtrlChr"));

                    // Контрольная процедура. Окончательная таблица (table3.3)
                    var possibilityAcceptabilityControl = CalibrationKCPAcceptabilityControlTable(calcForControl, gostSettings, settings.IsNotRound);
                    // The table is added only when it has rows. A control set without components
                    // yields a table with none.
                    if ((possibilityAcceptabilityControl != null) && (possibilityAcceptabilityControl.Table.Count > 0))
                    {
                        sec.AddSubSection(possibilityAcceptabilityControl);
                    }

                    // Проверка приемлемости по градуировочным хар-кам (без Table2)
                    var acceptabilityControl = CalibrationKAcceptability(calcForControl, gostSettings, settings.IsNotRound,
                       Resources.Mvi263GradControlAccHeader, "GradCtrlAcc", false, false);
                    if ((acceptabilityControl != null) && (acceptabilityControl.Table.Count > 0))
                    {
                        sec.AddSubSection(acceptabilityControl);
                    }
                }
                #endregion

                #region Расчет компонентного состава
                // 6.8
                if (gostSettings.CurrentCalcString != CompositionOrCalibration.CalibrationAcceptability.ToString() )
                {
                    // Averages the sample peaks per component. CheckAcceptability then blanks the
                    // range figures of averages outside the GostTable1 range.
                    var usedPeaksCM = CalcSampleComposition(allCalcPeaks, reference);
                    CheckAcceptability(usedPeaksCM, reference);
                    var compositionTable = SampleComposition(usedPeaksCM, gostSettings, settings.IsNotRound);
                    if (compositionTable != null)
                    {
                        sec.AddSubSection(compositionTable);
                    }

                    // MakeSamplesControl treats the sample peaks as a set without a fitted K.
                    // isSampleControl makes the table show the F11 difference and its limit and
                    // judge by Acceptability5.
                    var sampleControlAccuracy =
                        CalibrationKAcceptability(MakeSamplesControl(allCalcPeaks, reference), gostSettings,
                            settings.IsNotRound, Resources.CommonAccuracyСontrol, "SampleControlAccuracy", false, true);
                    if ((sampleControlAccuracy != null) && (sampleControlAccuracy.Table.Count > 0))
                    {
                        sec.AddSubSection(sampleControlAccuracy);
                    }


                    // The package's current chromatogram. Only its peaks receive the averaged
                    // result.
                    var chromatogram = data.Package.Chromatogram;
                    // Only peaks of the current chromatogram get the averaged result, matched by
                    // name. Components missing from it are skipped.
                    allCalcPeaks = allCalcPeaks.Where(p => p.ChromId == chromatogram.Id).ToList();
                    var resultPeaks = new List<PeakWrapper>();
                    foreach (var peakCalcSample in usedPeaksCM)
                    {
                        // Takes the first peak in the current chromatogram with that exact name.
                        // Further peaks with the same name are left unchanged.
                        var peakWrapper = allCalcPeaks.Where(n => n.Name == peakCalcSample.Name).FirstOrDefault();
                        if (peakWrapper == null)
                        {
                            continue;
                        }
                        // Both molar fields get the unrounded average over all sample peaks of the
                        // component, not the peak's own concentration.
                        peakWrapper.ConcMolar.Value = peakCalcSample.AverageConc;
                        peakWrapper.ConcMolar2.Value = peakCalcSample.AverageConc;
                        resultPeaks.Add(peakWrapper);
                    }

                    // Results are registered under _calcName. Components absent from the current
                    // chromatogram do not appear among them.
                    data.AddAllPeaksResult(_calcName, resultPeaks);
                }
                #endregion
            }

            return sec;
        }
        
        /// <summary>
        /// With isTest, the shared settings object is set to "R" (raw values). This changes later
        /// tables too, because the same instance is passed on.
        /// </summary>
        private static ReportSubSection SampleComposition(List<PeakCalcSample> usedPeaks, Mvi263Settings settingsGost, bool isTest)
        {
            if (isTest)
            {
                settingsGost.Round = "R";
            }
            // Read after the isTest override, so "R" from either source prints unrounded values in
            // every column.
            var currentFormat = settingsGost.Round;


            var sec = new ReportSubSection
            {
                Id = "IndComp",
                Name = Resources.Gost31371Composition,
                SimpleHeaders = new List<string>(),
                AdditionalHeaders = new List<string>(),
                Style = TableStyle.TableSimple2,
                Table = new ReportTable
                {

                }
            };
            // Seven additional headers for the seven columns. The uncertainty header appears
            // twice, once above the absolute and once above the relative column.
            sec.AdditionalHeaders.Add(Resources.CommonComponent);
            sec.AdditionalHeaders.Add(Resources.Gost31371Molar);
            sec.AdditionalHeaders.Add(Resources.CommonUncertainty);
            sec.AdditionalHeaders.Add(Resources.CommonUncertainty);
            sec.AdditionalHeaders.Add(Resources.Gost33012Range);
            sec.AdditionalHeaders.Add(Resources.Gost31371ResponceRangeNorm);
            sec.AdditionalHeaders.Add(Resources.CommonAcceptability);

            // The key order matches the order of cells added to each row below.
            sec.AddKeyAndSimpleHeader("Component", Resources.CommonComponent);
            sec.AddKeyAndSimpleHeader("Molar", Resources.Gost31371Molar);
            sec.AddKeyAndSimpleHeader("UncertaintyMol", Resources.Mvi263UncertaintyMol);
            sec.AddKeyAndSimpleHeader("UncertaintyRel", Resources.Mvi263UncertaintyRel);
            sec.AddKeyAndSimpleHeader("RangeValue", Resources.Gost33012Range);
            sec.AddKeyAndSimpleHeader("RangeNormative", Resources.Gost31371ResponceRangeNorm);
            sec.AddKeyAndSimpleHeader("Acceptability", Resources.CommonAcceptability);

            var isError = false;
            foreach (var s in usedPeaks)
            {
                var acceptability = Resources.CommonAcceptable;
                // The absolute uncertainty uses DeltaValueRounded's default rounding through
                // Value, while the relative and range figures use two significant digits through
                // Delta.
                var uncertaintyMol = new DeltaValueRounded(s.UncertMol, s.UncertMol).Value;
                var uncertaintyRel = new DeltaValueRounded(s.UncertRel, s.UncertRel, 2).Delta;
                var rangeValue = new DeltaValueRounded(s.RangeValue, s.RangeValue, 2).Delta;
                var rangeNorm = new DeltaValueRounded(s.RangeNorm, s.RangeNorm, 2).Delta;
                // The average is shown with as many decimals as the rounded uncertainty has, so
                // both columns line up.
                var res = double.IsNaN(uncertaintyMol) ? currentFormat : "F" + HowManySymbols(uncertaintyMol).ToString();
                // Rounds by formatting and parsing back in the current culture. Example: an
                // uncertainty of 0.025 has 3 decimals, so the format is F3 and an average of
                // 12.34567 becomes 12.346.
                var average = Convert.ToDouble(s.AverageConc.ToString(res));

                // Acceptability is only ever set to true here, never reset. A NaN on either side
                // keeps it false.
                if (rangeValue <= rangeNorm)
                {
                    s.Acceptability = true;
                }

                if (!s.Acceptability)
                {
                    acceptability = Resources.CommonUnacceptable;
                }
                // Raw mode restores every column to its unrounded value, the average included.
                if ((currentFormat == "R"))
                {
                    uncertaintyMol = s.UncertMol;
                    uncertaintyRel = s.UncertRel;
                    rangeValue = s.RangeValue;
                    rangeNorm = s.RangeNorm;
                    average = s.AverageConc;
                }
                // A component without a Table 2 match keeps RangeNorm NaN. The marker then
                // replaces the verdict and triggers the footnote.
                if (double.IsNaN(s.RangeNorm))
                {
                    s.RangeCheck = Resources.Mvi263NonNormalized + "*";
                }

                if (s.RangeCheck.Contains("*"))
                {
                    acceptability = s.RangeCheck;
                    isError = true;
                }

                sec.Table.Add(new Cells
                {
                    new Cell(s.Name, "R"),
                    new Cell(average, "R"),
                    new Cell(uncertaintyMol, "R"),
                    new Cell(uncertaintyRel, "R"),
                    new Cell(rangeValue, "R"),
                    new Cell(rangeNorm, "R"),
                    new Cell(acceptability, "R")

                });
            }

            // One footnote for the whole table, added when any row carried a "*" marker.
            if (isError)
            {
                sec.Messages = new Cells(new string[]
                {
                  Resources.Mvi263ConcStandardOutOfRangeTable1
                });
            }
            return sec;
        }

        /// <summary>
        /// Lists the file names of the given chromatograms as messages under the caption. Each name
        /// is taken from Provider after UnPrefix and reduced to its file-name part by
        /// Path.GetFileName.
        /// </summary>
        private static ReportSubSection ChromatogramsList(IEnumerable<Chromatogram.Model.Chromatogram> chromatograms, string header, string id)
        {
            var sec = new ReportSubSection
            {
                Id = id,
                Name = header,
                Style = TableStyle.TableSimple2,
                GroupForColumns = new List<int>
                {
                        1
                },
                Messages = new Cells(),
                IsNumerableMessages = false
            };

            var fileNames = chromatograms.Select(c => Path.GetFileName(Welnovel.Analytic31.CommonClasses.Utils.UnPrefix(c.Provider)));
            foreach (var fileName in fileNames)
            {
                sec.Messages.AddCell(fileName);
            }

            return sec;
        }

        /// <summary>
        /// Builds one row per component and concentration level from the ConcW entries. isGrad
        /// selects the calibration verdict (Acceptability2, twice the Table 2 limit) or the control
        /// verdict (Acceptability4, 2.8 times). isSampleControl replaces both with the F11 figures
        /// and Acceptability5. isTest forces "R" on the shared settings, and any row carrying a "*"
        /// marker adds a footnote.
        /// </summary>
        private static ReportSubSection CalibrationKAcceptability(List<PeakCalcK> usedPeaks,
            Mvi263Settings settingsGost, bool isTest, string name, string id, bool isGrad,  bool isSampleControl
            )
        {
            if (isTest)
            {
                settingsGost.Round = "R";
            }
            var currentFormat = settingsGost.Round;

            // The first three columns (component, set and measured concentration) are grouped in
            // the report layout.
            var sec = new ReportSubSection
            {
                Id = id,
                Name = name,
                SimpleHeaders = new List<string>(),
                AdditionalHeaders = new List<string>(),
                Style = TableStyle.TableSimple2,
                GroupForColumns = new List<int>
                {
                   0,1,2
                },
                Table = new ReportTable
                {

                }
            }; 
            // Six additional headers for the six columns. The molar header appears twice, once
            // above the set and once above the measured concentration.
            sec.AdditionalHeaders.Add(Resources.CommonComponent);
            sec.AdditionalHeaders.Add(Resources.Gost31371Molar);
            sec.AdditionalHeaders.Add(Resources.Gost31371Molar);
            sec.AdditionalHeaders.Add(Resources.Gost31371Accuracy);
            sec.AdditionalHeaders.Add(Resources.Gost31371ResponceRangeNorm);
            sec.AdditionalHeaders.Add(Resources.CommonAcceptability);

            sec.AddKeyAndSimpleHeader("Component", Resources.CommonComponent);
            sec.AddKeyAndSimpleHeader("PeakAreaSt", Resources.Gost34723ConcSetted);
            sec.AddKeyAndSimpleHeader("PeakAreaAver", Resources.Gost34723ConcMeasured);
            sec.AddKeyAndSimpleHeader("Osko", Resources.Gost31371Accuracy);
            sec.AddKeyAndSimpleHeader("OskoNorm", Resources.Gost31371ResponceRangeNorm);
            sec.AddKeyAndSimpleHeader("Acceptability", Resources.CommonAcceptability);

            var isError = false;
            foreach (var s in usedPeaks)
            {
                foreach (var concc in s.ConcW)
                {
                    // TABLE 2 (3.2) Градуировочная харак по коэф
                    var acceptability = Resources.CommonAcceptable;        
                    // Despite the variable names, the measured average goes in the third column,
                    // and the values of the accuracy columns are each shifted by one name.
                    var accuracyFormula86 = new DeltaValueRounded(concc.ConcMeasuredAverage, concc.ConcMeasuredAverage, 2).Delta;
                    var osko = new DeltaValueRounded(concc.AccuracyFormula86, concc.AccuracyFormula86, 2).Delta;
                    var oskoNorm = new DeltaValueRounded(concc.NormativeTable2_2raza, concc.NormativeTable2_2raza, 2).Delta;
                    var oskoNormCZ = new DeltaValueRounded(concc.NormativeTable2_2dot8raza, concc.NormativeTable2_2dot8raza, 2).Delta;


                    // This value is shown only on the sample-control path, where it takes the
                    // third column.
                    var average = Convert.ToDouble(concc.AverageConc.ToString(currentFormat));
                    // These hold the F11 difference and its limit, rounded to two significant
                    // digits. They are displayed only for sample control.
                    var peakAreaSt = new DeltaValueRounded(concc.RangeF11, concc.RangeF11, 2).Delta;
                    var peakAreaAver = new DeltaValueRounded(concc.NormativeF11, concc.NormativeF11, 2).Delta;
                    if ((currentFormat == "R") )
                    {
                       
                        osko = concc.AccuracyFormula86;
                        oskoNorm = concc.NormativeTable2_2raza;
                        accuracyFormula86 = concc.ConcMeasuredAverage;
                        average = concc.AverageConc;
                        peakAreaSt = concc.RangeF11;
                        peakAreaAver = concc.NormativeF11;
                    }
                    double oskoNormtoTable = oskoNorm;
                    if (isGrad)
                    {
                        // The precision is one more than the number of decimals HowManySymbols
                        // finds in the set concentration. Example: Conc 0.025 has 3 decimals, so 4
                        // is passed. This runs after the raw-mode block, so it applies in raw mode
                        // too.
                        var res = HowManySymbols(concc.Conc) + 1;
                        accuracyFormula86 = new DeltaValueRounded(concc.ConcMeasuredAverage, concc.ConcMeasuredAverage, res).Delta;
                        // The not-normalized marker is set only when the limit itself is NaN. The
                        // check at the end of the row turns it into the displayed verdict and the
                        // footnote.
                        if (!concc.Acceptability2)
                        {
                            acceptability = Resources.CommonUnacceptable;
                            if (double.IsNaN(concc.NormativeTable2_2raza))
                            {
                                concc.RangeCheck = Resources.Mvi263NonNormalized + "*";
                            }
                        }
                    }
                    else
                    {
                        var res = HowManySymbols(concc.Conc) + 1;
                        accuracyFormula86 = new DeltaValueRounded(concc.ConcMeasuredAverage, concc.ConcMeasuredAverage, res).Delta;
                        if (!concc.Acceptability4)
                        {
                            acceptability = Resources.CommonUnacceptable;
                            if (double.IsNaN(concc.NormativeTable2_2dot8raza))
                            {
                                concc.RangeCheck = Resources.Mvi263NonNormalized + "*";
                            }
                        }
                        // On the control path the limit column shows 2.8 times Table 2 instead of
                        // twice.
                        oskoNormtoTable = oskoNormCZ;
                    }

                    // The sample accuracy control replaces the columns with the F11 values and
                    // judges only on Acceptability5, so earlier verdicts and markers are
                    // discarded.
                    if (isSampleControl)
                    {
                        acceptability = Resources.CommonAcceptable;
                        concc.RangeCheck = "";
                        accuracyFormula86 = average;
                        osko = peakAreaSt;
                        oskoNormtoTable = peakAreaAver;
                        if (!concc.Acceptability5)
                        {
                            acceptability = Resources.CommonUnacceptable;
                            if (double.IsNaN(concc.NormativeF11))
                            {
                                concc.RangeCheck = Resources.Mvi263NonNormalized + "*";
                            }
                        }
                    }

                    // RangeCheck lives on the ConcW, so a "*" set by CheckAcceptability or by an
                    // earlier table over the same entries also replaces the verdict here.
                    if (concc.RangeCheck.Contains("*"))
                    {
                        acceptability = concc.RangeCheck;
                        isError = true;
                    }

                    sec.Table.Add(new Cells
                    {
                        new Cell(s.Name, "R"),
                        new Cell(concc.Conc, "R"),
                        new Cell(accuracyFormula86, "R"),
                        new Cell(osko, "R"),
                        new Cell(oskoNormtoTable, "R"),
                        new Cell(acceptability, "R")
                    });
                    // Values are cleared after each row. Inside this loop each row is still built
                    // fresh, so this has no effect on output.
                    osko = double.NaN;
                    oskoNormtoTable = double.NaN;
                    acceptability = "";

                }
            }
            if (isError)
            {
                sec.Messages = new Cells(new string[]
                {
                  Resources.Mvi263ConcStandardOutOfRange
                });
            }
            return sec;
        }

        /// <summary>
        /// Builds the control range table. For each component and level it adds one row per area,
        /// and only the first row carries range, limit and verdict. The verdict comes from
        /// Acceptability3, set by ProcessingPeaks with isontrol true. A NaN 3.3-times limit stores
        /// the marker on the ConcW, where later tables reading RangeCheck also see it.
        /// </summary>
        private static ReportSubSection CalibrationKCPAcceptabilityControlTable(List<PeakCalcK> usedPeaks, Mvi263Settings settingsGost, bool isTest)
        {
            if (isTest)
            {
                settingsGost.Round = "R";
            }
            var currentFormat = settingsGost.Round;

            // Columns 0 to 3 (component, concentration, each area, mean area) are grouped, so
            // repeated values in the area rows merge in the report.
            var sec = new ReportSubSection
            {
                Id = "GradCtrlRange",
                Name = Resources.Mvi263GradControlHeader,
                SimpleHeaders = new List<string>(),
                AdditionalHeaders = new List<string>(),
                Style = TableStyle.TableSimple2,
                GroupForColumns = new List<int>
                {
                    0,1,2,3
                },
                Table = new ReportTable
                {

                }
            };
            sec.AdditionalHeaders.Add(Resources.CommonComponent);
            sec.AdditionalHeaders.Add(Resources.Gost31371Molar);
            sec.AdditionalHeaders.Add(Resources.Mvi263PeakArea);
            sec.AdditionalHeaders.Add(Resources.Mvi263PeakArea);
            sec.AdditionalHeaders.Add(Resources.Gost33012Range);
            sec.AdditionalHeaders.Add(Resources.Gost31371ResponceRangeNorm);
            sec.AdditionalHeaders.Add(Resources.CommonAcceptability);

            sec.AddKeyAndSimpleHeader("Component", Resources.CommonComponent);
            sec.AddKeyAndSimpleHeader("Molar", Resources.Gost31371Molar);
            sec.AddKeyAndSimpleHeader("PeakAreaSt", Resources.Mvi263PeakAreaSt);
            sec.AddKeyAndSimpleHeader("PeakAreaAver", Resources.Mvi263PeakAreaAver);
            sec.AddKeyAndSimpleHeader("Range", Resources.Gost33012Range);
            sec.AddKeyAndSimpleHeader("Normative", Resources.Gost31371ResponceRangeNorm);
            sec.AddKeyAndSimpleHeader("Acceptability", Resources.CommonAcceptability);

            var isError = false;
            foreach (var s in usedPeaks)
            {
                foreach (var concc in s.ConcW)
                {
                    // TABLE 3 (3.3) Градуировочная харак по Nat(ряд)
                    var acceptability = Resources.CommonAcceptable;
                    // The range and its 3.3-times limit are rounded to two significant digits for
                    // display, matching the rounding used for the verdict in ProcessingPeaks.
                    var range = new DeltaValueRounded(concc.RangeFormula87, concc.RangeFormula87, 2).Delta;
                    var normative = new DeltaValueRounded(concc.NormativeTable2_3dot3raza, concc.NormativeTable2_3dot3raza, 2).Delta;
                    if ((currentFormat == "R") )
                    {
                  
                        range = concc.RangeFormula87;
                        normative = concc.NormativeTable2_3dot3raza;
                    }

                    // A NaN limit also leaves Acceptability3 false, because the comparison in
                    // ProcessingPeaks fails on NaN.
                    if (!concc.Acceptability3)
                    {
                        acceptability = Resources.CommonUnacceptable;
                    }
                    if (double.IsNaN(concc.NormativeTable2_3dot3raza))
                    {
                        concc.RangeCheck = Resources.Mvi263NonNormalized + "*";
                    }

                    if (concc.RangeCheck.Contains("*"))
                    {
                        acceptability = concc.RangeCheck;
                        isError = true;
                    }
                    // A level with no areas adds no rows, so its verdict is not shown, although
                    // isError may already have been set for it.
                    foreach (var area in concc.AV)
                    {
                        sec.Table.Add(new Cells
                        {
                            new Cell(s.Name, "R"),
                            new Cell(concc.Conc, "R"),
                            new Cell(area.Area.ToString(currentFormat), "R"),
                            new Cell(concc.AverageArea.ToString(currentFormat), "R"),
                            new Cell(range, "R"),
                            new Cell(normative, "R"), 
                            new Cell(acceptability, "R")
                        });
                        // Only the first area row of each concentration level shows the range,
                        // limit and verdict; the following rows are blank, for grouped cells.
                        acceptability = "";
                        range = double.NaN;
                        normative = double.NaN;

                    }

                }

            }
            if (isError)
            {
                sec.Messages = new Cells(new string[]
                {
                  Resources.Mvi263ConcStandardOutOfRange
                });
            }
            return sec;
        }

        /// <summary>
        /// Builds the area repeatability table: per level, each area, the mean area, the relative
        /// standard deviation and the Table 2 limit, judged by Acceptability. It uses the same
        /// layout as the control range table, where only the first area row of a level shows the
        /// figures and the verdict.
        /// </summary>
        private static ReportSubSection CalibrationRespAcceptability(List<PeakCalcK> usedPeaks, Mvi263Settings settingsGost, bool isTest)
        {

            if (isTest)
            {
                settingsGost.Round = "R";
            }
            var currentFormat = settingsGost.Round;

            var sec = new ReportSubSection
            {
                Id = "GradCtrlResp",
                Name = Resources.Mvi263AcceptCallAreas,
                SimpleHeaders = new List<string>(),
                AdditionalHeaders = new List<string>(),
                Style = TableStyle.TableSimple2,
                GroupForColumns = new List<int>
                {
                    0,1,2,3
                },
                Table = new ReportTable
                {

                }
            }; 
            sec.AdditionalHeaders.Add(Resources.CommonComponent);
            sec.AdditionalHeaders.Add(Resources.Gost31371Molar);
            sec.AdditionalHeaders.Add(Resources.Mvi263PeakArea);
            sec.AdditionalHeaders.Add(Resources.Mvi263PeakArea);
            sec.AdditionalHeaders.Add(Resources.Sto0377Osko);
            sec.AdditionalHeaders.Add(Resources.Mvi263OskoNorm);
            sec.AdditionalHeaders.Add(Resources.CommonAcceptability);
        
            sec.AddKeyAndSimpleHeader("Component", Resources.CommonComponent);
            sec.AddKeyAndSimpleHeader("Molar", Resources.Gost31371Molar);
            sec.AddKeyAndSimpleHeader("PeakAreaSt", Resources.Mvi263PeakAreaSt);
            sec.AddKeyAndSimpleHeader("PeakAreaAver", Resources.Mvi263PeakAreaAver);
            sec.AddKeyAndSimpleHeader("Osko", Resources.Sto0377Osko);
            sec.AddKeyAndSimpleHeader("OskoNorm", Resources.Mvi263OskoNorm);
            sec.AddKeyAndSimpleHeader("Acceptability", Resources.CommonAcceptability);

            var isError = false;
            foreach (var s in usedPeaks)
            {
                foreach (var concc in s.ConcW)
                {
                    var acceptability = Resources.CommonAcceptable;
                    if (!concc.Acceptability)
                    {
                        acceptability = Resources.CommonUnacceptable;
                    }
                    // The limit is NaN when no Table 2 branch matched the component or when
                    // CheckAcceptability cleared an out-of-range level.
                    if (double.IsNaN(concc.NormativeTable2))
                    {
                        concc.RangeCheck = Resources.Mvi263NonNormalized + "*";
                    }

                    if (concc.RangeCheck.Contains("*"))
                    {
                        acceptability = concc.RangeCheck;
                        isError = true;
                    }
                    // The relative standard deviation and its limit are rounded to two significant
                    // digits, as in the verdict computed by ProcessingPeaks.
                    var osko = new DeltaValueRounded(concc.NormativeFormula81, concc.NormativeFormula81, 2).Delta;
                    var osko2 = new DeltaValueRounded(concc.NormativeTable2, concc.NormativeTable2, 2).Delta;
                    foreach (var area in concc.AV)
                    {
                        #region Расчеты

                      

                        // This raw-mode override sits inside the area loop, so it only affects the
                        // first row; later rows have been cleared to NaN already.
                        if ((currentFormat == "R"))
                        {
                           
                            osko = concc.NormativeFormula81;
                            osko2 = concc.NormativeTable2;
                        }
                        #endregion

                        sec.Table.Add(new Cells
                        {
                            new Cell(s.Name, "R"),
                            new Cell(concc.Conc, "R"),
                            new Cell(area.Area.ToString(currentFormat), "R"),
                            new Cell(concc.AverageArea.ToString(currentFormat), "R"),
                            new Cell(osko, "R"),
                            new Cell(osko2, "R"), new Cell(acceptability, "R")
                            
                        });
                        // Only the first area row of each level shows the statistics and verdict.
                        acceptability = "";
                        osko = double.NaN;
                        osko2 = double.NaN;
                    }
                }

            }
            if (isError)
            {
                sec.Messages = new Cells(new string[]
                {
                  Resources.Mvi263ConcStandardOutOfRange
                });
            }
            return sec;
        }

        /// <summary>
        /// Returns two subsections: a header with the sample name of the first chromatogram, and a
        /// table with one row per component and distinct positive standard concentration. The row
        /// values come from ConcStandard, and the verdict from the Table1Acceptability extra
        /// written earlier on the same peaks. First() throws on an empty list, but GetReportSection
        /// calls this only after confirming at least one chromatogram.
        /// </summary>
        private static IEnumerable<ReportSubSection> StandardSampleInfo(List<PeakWrapper> allCalibratedPeaks, 
            List<Chromatogram.Model.Chromatogram> chromatograms, string note5Conc)
        {
            var sampleName = chromatograms.First().Sample.Name;
            var namesPackInfoMessages = new Cells();
            namesPackInfoMessages.AddCell(sampleName, CellStyle.Header);
            var namesPackInfo = new ReportSubSection
            {
                Id = "GradConc",
                Name = Resources.Gost31371StandardSampleInfo,
                Messages = namesPackInfoMessages,


            };

            var table = new ReportSubSection
            {
                Style = TableStyle.TableSimple2,
                GroupForColumns = new List<int>
                {   
                    0
                },
                Table = new ReportTable
                {

                }
            };
            table.AddKeyAndSimpleHeader("Component", Resources.CommonComponent);
            table.AddKeyAndSimpleHeader("Conc", Resources.Gost31371Molar);
            table.AddKeyAndSimpleHeader("Uncert", Resources.Gost31372UncertaintyMol);
            table.AddKeyAndSimpleHeader("Acceptability", Resources.CommonAcceptability);

            // Grouping uses the exact peak name, so names that differ only in case form separate
            // groups.
            var groupsName = allCalibratedPeaks.GroupBy(p => p.Name);
            bool isError = false;
            foreach (var groupName in groupsName)
            {
                // The peaks are filtered again from the full list instead of being taken from the
                // group, which gives the same set of peaks.
                var groupNamePeaks = allCalibratedPeaks.Where(p => p.Name == groupName.Key);
                // Concentration levels of 0 and below are left out, and each distinct positive
                // level gives one row, taken from its first peak.
                var groupsConc = groupNamePeaks.Where(p => p.ConcStandard.Value > 0).GroupBy(p => p.ConcStandard.Value).OrderBy(g => g.Key);
                foreach (var groupConc in groupsConc)
                {
                    // IsEqual matches the group key back to a peak, and that first peak supplies
                    // concentration, uncertainty and verdict for the row.
                    var firstPeak = groupNamePeaks.Where(p => p.ConcStandard.Value > 0).FirstOrDefault(p => p.ConcStandard.Value.IsEqual(groupConc.Key));
                    var conc = firstPeak.ConcStandard.Value;
                    var uncert = firstPeak.ConcStandard.Delta;
                    // Peaks that no Table 1 row matched have no such extra and show the
                    // unacceptable text.
                    var acceptability = firstPeak.Extras.GetExtraValue(Table1Acceptability, Resources.CommonUnacceptable);
                    if (acceptability.Contains("*"))
                    {
                        isError = true;
                    }

                    var row = new Cells();
                    row.Add(new Cell(groupName.Key, "R"));
                    row.Add(new Cell(conc, "R"));
                    row.Add(new Cell(uncert, "R"));
                    row.Add(new Cell(acceptability, "R"));

                    table.Table.Add(row);
                }
            }

            // One footnote for the table, set when any verdict carried the "*" not-normalized
            // marker.
            if (isError)
            {
                table.Messages = new Cells(new string[]
                {
                  Resources.Mvi263ConcStandardOutOfRange
                });
            }

            // Messages may be null when there is no error, depending on how ReportSubSection
            // initializes it.
            if (note5Conc != "")
            {
                table.Messages.AddCell(note5Conc);
            }

            return new[] { namesPackInfo, table };
        }

        /// <summary>
        /// Lists each calibration component with its function "A = K * X", or "-" when K is NaN.
        /// With isTest, the shared settings are switched to "R" first, and then the coefficient is
        /// printed unrounded.
        /// </summary>
        private static ReportSubSection TypeCalibrationDependenciesTable(List<PeakCalcK> usedPeaks, Mvi263Settings settingsGost, bool isTest)
        {
            var koefEq1 = true;
            if (isTest)
            {
                settingsGost.Round = "R";
            }
            var currentFormat = settingsGost.Round;
            if (currentFormat != "R")
            {
                // Coefficients are shown in exponent notation at the same precision, since K can
                // be very small or very large. Example: F4 becomes E4.
                currentFormat = currentFormat.Replace("F", "E");
                currentFormat = currentFormat.Replace("G", "E");
            }

            var sec = new ReportSubSection
            {
                Id = "GradEq",
                Name = Resources.Gost34723TypeCalibrationDependencies,
                Style = TableStyle.TableSimple2,
                Table = new ReportTable
                {

                }
            };

            sec.AddKeyAndSimpleHeader("Name", Resources.Gost34723Component);
            sec.AddKeyAndSimpleHeader("CalibrationFunction", Resources.Gost34723TypeOfCalibrationFunction);

            foreach (var peak in usedPeaks)
            {
                // NaN is detected through its string form. An infinite K from a zero divisor
                // passes this test and is printed in its own string form.
                var notNull = peak.K.ToString() != "NaN";
                if (notNull & koefEq1)
                {
                    // Example: K = 0.00012345 with format E4 prints "A = 1.2345E-004 * X".
                    sec.Table.Add(new Cells(new[]
                    {
                      peak.Name, "A = " + peak.K.ToString(currentFormat) + " * X"
                    }));
                }
                else
                {
                    sec.Table.Add(new Cells(new[]
                    {
                        peak.Name, "-"
                    }));
                }
            }

            // A fixed note about calibration functions follows the rows.
            sec.Messages.AddCell(Resources.Gost31371CalibrationFunctionsNote);

            return sec;
        }

        /// <summary>
        /// Section holding only the "calibration chromatograms not selected" message.
        /// GetReportSection returns it when no extra calibration chromatogram remains after the
        /// configuration ones are removed.
        /// </summary>
        private static ReportSubSection NeedChooseOghChroms()
        {
            var sec = new ReportSubSection();
            sec.Messages.AddCell(Resources.CommonCalibrationChromatogramsNotSelect);
            return sec;
        }

        /// <summary>
        /// Counts digits after the "." or "," in the default culture string. Example: 0.025 gives
        /// 3. Exponent forms such as 1E-05 give 0.
        /// </summary>
        private static int HowManySymbols(double number)
        {

            // Formatting uses the current culture, so the decimal separator may be either
            // character. A whole number such as 5 has no separator and gives 0.
            var s = number.ToString();

            var fractionIndex = s.IndexOf(".") + 1; // Decimal fraction
            if (fractionIndex == 0) // also for decimal fraction
            {
                fractionIndex = s.IndexOf(",") + 1;
            }

            var length = s.Length; // The length of a string

            var fractionLength = 0;
            if (fractionIndex != 0)
            {
                // Example: "0.025" has length 5 and the separator at index 1, so fractionIndex is
                // 2 and the result is 5 − 2 = 3.
                fractionLength = length - fractionIndex;
            }

            return fractionLength;
        }

        private static string CheckConc2Error(List<PeakCalcK> peaks, ReferencePackage reference)
        {
            return "";
        }
        /// <summary>
        /// Returns a note naming each component with fewer than five peaks, followed by a second
        /// resource line, or an empty string when none is short. Example: components A with 3 peaks
        /// and B with 6 give the prefix text, then "A.", then a line break and the second line.
        /// </summary>
        private static string CheckConc5Error(List<PeakCalcK> peaks)
        {
            string s = "";
            string answ = Resources.Mvi263CallChromsLess5 + " ";
            var check = false; // isEror
            foreach (var concc in peaks)
            {
                // The procedure expects at least five chromatograms per component. Fewer
                // chromatograms produce a note, not a stop.
                if (concc.PeaksWrappers.Count < 5)
                {
                    answ += concc.Name + ", ";
                    check = true;
                }
            }

            if (check == true)
            {
                // DELETE 2 LAST CHAR
                answ = answ.Remove(answ.Length - 1, 1);
                answ = answ.Remove(answ.Length - 1, 1);
                answ += ".";
                s = answ + "\n" + Resources.Mvi263IncorrectCalc;
            }
            return s;
        }

        /// <summary>
        /// Creates one ConcW per concentration level of each component, fills it with the
        /// component's peaks at that level, and computes the figures the tables show. Repeatability
        /// and accuracy are always attempted; isontrol adds the range and 2.8-times accuracy
        /// checks, and isCalcControl adds the F11 difference against per-component limits. The list
        /// is changed in place and returned, and each call appends a new set of ConcW entries to
        /// it.
        /// </summary>
        private static List<PeakCalcK> ProcessingPeaks(List<PeakCalcK> peaks, ReferencePackage reference, bool isontrol, bool isCalcControl)
        {
            foreach (var peak in peaks)
            {
                foreach (var conc in peak.ConcColl)
                {
                    // Each figure starts at 0 or NaN and each verdict at false. A verdict becomes
                    // true only when its check below passes.
                    peak.ConcW.Add(new ConcW
                    {
                        Conc = conc,// Концентрация
                        AverageArea = 0,// Средняя площадь
                        NormativeFormula81 = 0, // Норматив Formulal (8)
                        NormativeTable2 = double.NaN, // Норматив Таблицы 2
                        Acceptability = false, // Приемлемость формула 8.1
                        ConcMeasuredAverage = 0, // ср измеренная концентрация с(ср)
                        Volume = 0, // Объем пробы, приведенный к НУ, см3
                        AccuracyFormula86 = double.NaN,
                        NormativeTable2_2raza = double.NaN,
                        AV = new List<ConcAreasVolumes>(),
                        Acceptability2 = false,
                        RangeFormula87 = double.NaN,
                        NormativeTable2_3dot3raza = double.NaN,
                        Acceptability3 = false,
                        NormativeTable2_2dot8raza = double.NaN,
                        Acceptability4 = false,
                        AverageConc = 0,
                        RangeF11 = double.NaN,
                        NormativeF11 = double.NaN,
                        Acceptability5 = false,
                        RangeCheck = ""
                    });
                }
            }

            foreach (var total in peaks)
            {
                foreach (var concc in total.ConcW)
                {
                    foreach (var peakW in total.PeaksWrappers)
                    {
                        // Areas are grouped by exact double equality against the concentration
                        // level taken from ConcColl. This only matches because both values come
                        // from the same ConcStandard.Value source.
                        if (peakW.ConcStandard.Value == concc.Conc)
                        {
                            // ConcCalc is the peak's calculated concentration, which only the
                            // isCalcControl average reads.
                            concc.AV.Add(new ConcAreasVolumes
                            {
                                ConcCalc = peakW.Conc.Value,
                                Area = peakW.Area,
                                Volume = peakW.Volume
                            });
                        }
                    }

                    // This is the average area at one concentration level. If no peak matched, it
                    // is 0/0 = NaN, and every later ratio for that level becomes NaN too.
                    concc.AverageArea = concc.AV.Sum(a => a.Area) / concc.AV.Count; // Пункт 8.2
                }
            }

            // Table-2 normatives must be filled in before the repeatability check below compares
            // against them. Components with no branch keep the NaN set at creation, which fails
            // every comparison.
            CalcTable2(peaks, null, reference);

            foreach (var total in peaks)
            {
                foreach (var concc in total.ConcW)
                {
                    // Блок норматива повторяемости с известной к-цией Formulal (8)
                    double tempSko = 0;
                    // The sample SD needs at least two areas. With one area or none, the normative
                    // is NaN, and Acceptability stays false.
                    if (concc.AV.Count <= 1) // 8.2 totalPeakCalc.AV
                    {
                        concc.NormativeFormula81 = double.NaN;
                    }
                    else
                    {

                        // Relative standard deviation in percent = (sample SD with n−1) / mean
                        // area × 100. Example: areas 99 and 101 give mean 100 and SD √2 ≈ 1.414,
                        // so 1.41 %.
                        double sqrPower = 1 / concc.AverageArea;
                        var squaresSum = 0.0;
                        foreach (var av in concc.AV)
                        {
                            var square = (av.Area - concc.AverageArea) * (av.Area - concc.AverageArea);
                            squaresSum += square;
                        }

                        // The denominator is n − 1, and the branch guarantees n ≥ 2, so it is at
                        // least 1.
                        tempSko = squaresSum / (concc.AV.Count - 1);
                        tempSko = Math.Sqrt(tempSko);
                        concc.NormativeFormula81 = sqrPower * tempSko * 100;
                        // 6.6
                        var tempNormativeFormula81 = new DeltaValueRounded(concc.NormativeFormula81, concc.NormativeFormula81, 2).Delta;
                        var tempNormativeTable2 = new DeltaValueRounded(concc.NormativeTable2, concc.NormativeTable2, 2).Delta;
                        // Both sides are rounded to two significant digits before comparing, so
                        // the displayed values and the verdict agree. A NaN on either side makes
                        // the comparison false.
                        if (tempNormativeFormula81 <= tempNormativeTable2)
                        {
                            concc.Acceptability = true;
                        }

                        // Блок таблицы2 СКО характ. погр градуировки
                        double ACsum = 0;
                        foreach (var av in concc.AV)
                        {
                            // Each measured concentration is area / (K · volume). This uses the K
                            // of this PeakCalcK, so for the control set GetK must have copied the
                            // calibration K first, or K is still 0 and each term is infinite.
                            ACsum += av.Area / (total.K * av.Volume);
                        }

                        // Example: a single term with area 200, K = 2 and volume 50 gives 200 / (2
                        // · 50) = 2.
                        concc.ConcMeasuredAverage = ACsum / concc.AV.Count;
                        // Relative deviation of the measured mean from the set concentration, in
                        // percent. Example: set 2.0 and measured 1.96 give 2 %. A set
                        // concentration of 0 divides by zero, but CalcK already drops zero levels.
                        concc.AccuracyFormula86 = Math.Abs((concc.Conc - concc.ConcMeasuredAverage) / concc.Conc) * 100;

                        // The accuracy limit for the calibration is twice the Table-2 value. The
                        // control path below uses 2.8 times for accuracy and 3.3 times for range.
                        concc.NormativeTable2_2raza = 2 * concc.NormativeTable2;
                        var tempAccuracyFormula86 = new DeltaValueRounded(concc.AccuracyFormula86, concc.AccuracyFormula86, 2).Delta;
                        var tempNormativeTable2_2raza = new DeltaValueRounded(concc.NormativeTable2_2raza, concc.NormativeTable2_2raza, 2).Delta;

                        if (tempAccuracyFormula86 <= tempNormativeTable2_2raza)
                        {
                            concc.Acceptability2 = true;
                        }
                    }

                    // The control block recomputes ConcMeasuredAverage and AccuracyFormula86
                    // outside the n ≥ 2 branch, so a level with a single area still gets them, and
                    // its range is 0.
                    if (isontrol)
                    {
                        // Range of areas as a percent of their mean. Example: areas 98 and 102
                        // with mean 100 give 4 %. With an empty AV, Max throws, so the control
                        // path needs at least one area at each level.
                        concc.RangeFormula87 = (concc.AV.Max(a => a.Area) - concc.AV.Min(a => a.Area)) / concc.AverageArea * 100;
                        // Example: a Table 2 value of 1.1 gives a range limit of 3.3 · 1.1 = 3.63.
                        concc.NormativeTable2_3dot3raza = 3.3 * concc.NormativeTable2;
                        var tempRangeFormula87 = new DeltaValueRounded(concc.RangeFormula87, concc.RangeFormula87, 2).Delta;
                        var tempNormativeTable2_3dot3raza = new DeltaValueRounded(concc.NormativeTable2_3dot3raza, concc.NormativeTable2_3dot3raza, 2).Delta;

                        if (tempRangeFormula87 <= tempNormativeTable2_3dot3raza)
                        {
                            concc.Acceptability3 = true;
                        }
                        double ACsum = 0;
                        foreach (var av in concc.AV)
                        {
                            ACsum += av.Area / (total.K * av.Volume);
                        }

                        concc.ConcMeasuredAverage = ACsum / concc.AV.Count;
                        concc.AccuracyFormula86 = Math.Abs((concc.Conc - concc.ConcMeasuredAverage) / concc.Conc) * 100;

                        // Example: a Table 2 value of 1.1 gives an accuracy limit of 2.8 · 1.1 =
                        // 3.08.
                        concc.NormativeTable2_2dot8raza = 2.8 * concc.NormativeTable2;
                        var tempAccuracyFormula86 = new DeltaValueRounded(concc.AccuracyFormula86, concc.AccuracyFormula86, 2).Delta;
                        var tempNormativeTable2_2dot8raza = new DeltaValueRounded(concc.NormativeTable2_2dot8raza, concc.NormativeTable2_2dot8raza, 2).Delta;

                        if (tempAccuracyFormula86 <= tempNormativeTable2_2dot8raza)
                        {
                            concc.Acceptability4 = true;
                        }
                    }

                    if (isCalcControl)
                    {
                        // 3.3 таблица малыми хромами
                        concc.AverageConc = concc.AV.Sum(a => a.ConcCalc) / concc.AV.Count;
                        // Absolute difference between the set level and the mean calculated
                        // concentration. Example: 2.00 and 1.98 give 0.02.
                        concc.RangeF11 = Math.Abs(concc.Conc - concc.AverageConc);
                        // The name is lowercased before the match, while CalcTable2 also tries the
                        // original case. Only the components listed here get a NormativeF11; all
                        // others keep NaN and are shown as not normalized.
                        if (IsRefSynonim2(reference, total.Name.ToLower(), "метан"))
                        {
                            // Example for the methane branch: with an average of 90, the limit is
                            // −0.03·90 + 3.2 = 0.5.
                            concc.NormativeF11 = -0.03 * concc.AverageConc + 3.2;
                        }
                        else if (IsRefSynonim2(reference, total.Name.ToLower(), "этан"))
                        {
                            // Ethane and propane share this coefficient. Example: an average of 5
                            // gives a limit of 0.04 · 5 = 0.2.
                            concc.NormativeF11 = 0.04 * concc.AverageConc;
                        }
                        else if (IsRefSynonim2(reference, total.Name.ToLower(), "пропан"))
                        {
                            concc.NormativeF11 = 0.04 * concc.AverageConc;
                        }
                        else if (IsRefSynonim2(reference, total.Name.ToLower(), "изобутан"))
                        {
                            concc.NormativeF11 = 0.17 * concc.AverageConc + 0.003;
                        }
                        else if (IsRefSynonim2(reference, total.Name.ToLower(), "н-бутан"))
                        {
                            concc.NormativeF11 = 0.17 * concc.AverageConc + 0.003;
                        }
                        else if (IsRefSynonim2(reference, total.Name.ToLower(), "изопентан"))
                        {
                            concc.NormativeF11 = 0.16 * concc.AverageConc;
                        }
                        else if (IsRefSynonim2(reference, total.Name.ToLower(), "н-пентан"))
                        {
                            concc.NormativeF11 = 0.16 * concc.AverageConc;
                        }
                        else if (IsRefSynonim2(reference, total.Name.ToLower(), "гексаны"))
                        {
                            concc.NormativeF11 = 0.21 * concc.AverageConc + 0.0003;
                        }
                        else if (IsRefSynonim2(reference, total.Name.ToLower(), "c6+"))
                        {
                            concc.NormativeF11 = 0.21 * concc.AverageConc + 0.0003;
                        }
                        else if (IsRefSynonim2(reference, total.Name.ToLower(), "гептаны"))
                        {
                            concc.NormativeF11 = 0.21 * concc.AverageConc + 0.0003;
                        }
                        else if (IsRefSynonim2(reference, total.Name.ToLower(), "c7+"))
                        {
                            concc.NormativeF11 = 0.21 * concc.AverageConc + 0.0003;
                        }
                        else if (IsRefSynonim2(reference, total.Name.ToLower(), "октаны"))
                        {
                            concc.NormativeF11 = 0.21 * concc.AverageConc + 0.0003;
                        }
                        else if (IsRefSynonim2(reference, total.Name.ToLower(), "c8+"))
                        {
                            concc.NormativeF11 = 0.21 * concc.AverageConc + 0.0003;
                        }
                        else if (IsRefSynonim2(reference, total.Name.ToLower(), "бензол"))
                        {
                            concc.NormativeF11 = 0.28 * concc.AverageConc;
                        }
                        else if (IsRefSynonim2(reference, total.Name.ToLower(), "толуол"))
                        {
                            concc.NormativeF11 = 0.29 * concc.AverageConc;
                        }
                        else if (IsRefSynonim2(reference, total.Name.ToLower(), "диоксид углерода"))
                        {
                            concc.NormativeF11 = 0.05 * concc.AverageConc;
                        }
                        else if (IsRefSynonim2(reference, total.Name.ToLower(), "кислород"))
                        {
                            concc.NormativeF11 = 0.22 * concc.AverageConc + 0.0004;
                        }
                        else if (IsRefSynonim2(reference, total.Name.ToLower(), "азот"))
                        {
                            concc.NormativeF11 = 0.16 * concc.AverageConc + 0.03;
                        }
                        else if (IsRefSynonim2(reference, total.Name.ToLower(), "гелий"))
                        {
                            concc.NormativeF11 = 0.2 * concc.AverageConc;
                        }
                        else if (IsRefSynonim2(reference, total.Name.ToLower(), "водород"))
                        {
                            concc.NormativeF11 = 0.2 * concc.AverageConc;
                        }
                        // Rounded to two significant digits on both sides, as in the other checks.
                        // A NaN limit leaves Acceptability5 false.
                        var tempRangeF11 = new DeltaValueRounded(concc.RangeF11, concc.RangeF11, 2).Delta;
                        var tempNormativeF11 = new DeltaValueRounded(concc.NormativeF11, concc.NormativeF11, 2).Delta;
                        if (tempRangeF11 <= tempNormativeF11)
                        {
                            concc.Acceptability5 = true;
                        }
                    }
                }
            }
            return peaks;
        }

        /// <summary>
        /// Copies each calibration K to the control entry with the same exact name. Control
        /// components without a calibration match keep K = 0.
        /// </summary>
        private static void GetK(List<PeakCalcK> control, List<PeakCalcK> grad)
        {
            // CalcK builds lists with distinct names, so each control entry receives at most one
            // value from this nested loop.
            foreach (var t in grad)
            {
                foreach (var t1 in control)
                {
                    if (t.Name == t1.Name)
                    {
                        t1.K = t.K; // Для контрольной процедуры
                    }
                }
            }
        }

        /// <summary>
        /// Sets the Table 2 normative on each ConcW of the K list from its set concentration, or on
        /// each sample from its average; a null list is skipped. The if/else chain stops at the
        /// first matching component, so its order decides when a name is a synonym of several
        /// entries. There is no methane branch, and a component matching no branch keeps its
        /// previous value, NaN from creation.
        /// </summary>
        private static void CalcTable2(List<PeakCalcK> peaksK, List<PeakCalcSample> peaksS, ReferencePackage reference)
        {
            if (peaksK != null)
            {
                foreach (var peak in peaksK)
                {
                    foreach (var concc in peak.ConcW)
                    {
                        // Each component is tested with both the lowercased and the original name,
                        // so a reference synonym stored in either case still matches. | is used so
                        // both calls always run.
                        if ((IsRefSynonim2(reference, peak.Name.ToLower(), "этан")) | (IsRefSynonim2(reference, peak.Name, "этан")))
                        {
                            concc.NormativeTable2 = 1.1;
                        }
                        else if ((IsRefSynonim2(reference, peak.Name.ToLower(), "пропан")) | (IsRefSynonim2(reference, peak.Name, "пропан")))
                        {
                            concc.NormativeTable2 = 1.1;
                        }
                        else if ((IsRefSynonim2(reference, peak.Name.ToLower(), "изобутан")) | (IsRefSynonim2(reference, peak.Name, "изобутан")))
                        {
                            // Example: at Conc 2, the limit is −0.31 · 2 + 4.3 = 3.68.
                            concc.NormativeTable2 = -0.31 * concc.Conc + 4.3;
                        }
                        else if ((IsRefSynonim2(reference, peak.Name.ToLower(), "н-бутан")) | (IsRefSynonim2(reference, peak.Name, "н-бутан")))
                        {
                            concc.NormativeTable2 = -0.31 * concc.Conc + 4.3;
                        }
                        else if ((IsRefSynonim2(reference, peak.Name.ToLower(), "изопентан")) | (IsRefSynonim2(reference, peak.Name, "изопентан")))
                        {
                            concc.NormativeTable2 = 4.2;
                        }
                        else if ((IsRefSynonim2(reference, peak.Name.ToLower(), "н-пентан")) | (IsRefSynonim2(reference, peak.Name, "н-пентан")))
                        {
                            concc.NormativeTable2 = 4.2;
                        }
                        else if ((IsRefSynonim2(reference, peak.Name.ToLower(), "гексаны")) | (IsRefSynonim2(reference, peak.Name, "гексаны")))
                        {
                            // Example: at Conc 0.5, the limit is −1.9 · 0.5 + 7.1 = 6.15.
                            concc.NormativeTable2 = -1.9 * concc.Conc + 7.1;
                        }
                        else if ((IsRefSynonim2(reference, peak.Name.ToLower(), "c6+")) | (IsRefSynonim2(reference, peak.Name, "c6+")))
                        {
                            concc.NormativeTable2 = -1.9 * concc.Conc + 7.1;
                        }
                        else if ((IsRefSynonim2(reference, peak.Name.ToLower(), "гептаны")) | (IsRefSynonim2(reference, peak.Name, "гептаны")))
                        {
                            concc.NormativeTable2 = -8.3 * concc.Conc + 9.2;
                        }
                        else if ((IsRefSynonim2(reference, peak.Name.ToLower(), "c7+")) | (IsRefSynonim2(reference, peak.Name, "c7+")))
                        {
                            concc.NormativeTable2 = -8.3 * concc.Conc + 9.2;
                        }
                        else if ((IsRefSynonim2(reference, peak.Name.ToLower(), "октаны")) | (IsRefSynonim2(reference, peak.Name, "октаны")))
                        {
                            // Example: at Conc 0.1, the limit is −51 · 0.1 + 9.3 = 4.2.
                            concc.NormativeTable2 = -51 * concc.Conc + 9.3;
                        }
                        else if ((IsRefSynonim2(reference, peak.Name.ToLower(), "c8+")) | (IsRefSynonim2(reference, peak.Name, "c8+")))
                        {
                            concc.NormativeTable2 = -51 * concc.Conc + 9.3;
                        }
                        else if ((IsRefSynonim2(reference, peak.Name.ToLower(), "бензол")) | (IsRefSynonim2(reference, peak.Name, "бензол")))
                        {
                            concc.NormativeTable2 = 8.5;
                        }
                        else if ((IsRefSynonim2(reference, peak.Name.ToLower(), "толуол")) | (IsRefSynonim2(reference, peak.Name, "толуол")))
                        {
                            concc.NormativeTable2 = 8.5;
                        }
                        else if ((IsRefSynonim2(reference, peak.Name.ToLower(), "диоксид углерода")) | (IsRefSynonim2(reference, peak.Name, "диоксид углерода")))
                        {
                            concc.NormativeTable2 = 1.4;
                        }
                        else if ((IsRefSynonim2(reference, peak.Name.ToLower(), "кислород")) | (IsRefSynonim2(reference, peak.Name, "кислород")))
                        {
                            // Example for the oxygen branch: at Conc 0.05, the limit is −78.6·0.05
                            // + 9.6 = 5.67. The linear formulas fall as concentration rises and
                            // can turn negative for large values, which then always fails the ≤
                            // check.
                            concc.NormativeTable2 = -78.6 * concc.Conc + 9.6;
                        }
                        else if ((IsRefSynonim2(reference, peak.Name.ToLower(), "азот")) | (IsRefSynonim2(reference, peak.Name, "азот")))
                        {
                            // Example: at Conc 1, the limit is −0.8 · 1 + 8.7 = 7.9.
                            concc.NormativeTable2 = -0.8 * concc.Conc + 8.7;
                        }
                        else if ((IsRefSynonim2(reference, peak.Name.ToLower(), "гелий")) | (IsRefSynonim2(reference, peak.Name, "гелий")))
                        {
                            concc.NormativeTable2 = 6.4;
                        }
                        else if ((IsRefSynonim2(reference, peak.Name.ToLower(), "водород")) | (IsRefSynonim2(reference, peak.Name, "водород")))
                        {
                            concc.NormativeTable2 = 6.4;
                        }
                    }
                    
                }
            }

            // On the sample path, the same Table-2 values are computed from the sample average
            // instead of the set concentration. The caller then multiplies by 2.8.
            if (peaksS != null)
            {
                foreach (var peak in peaksS)
                {
                    if ((IsRefSynonim2(reference, peak.Name.ToLower(), "этан")) | (IsRefSynonim2(reference, peak.Name, "этан")))
                    {
                        peak.RangeNorm = 1.1;
                    }
                    else if ((IsRefSynonim2(reference, peak.Name.ToLower(), "пропан")) | (IsRefSynonim2(reference, peak.Name, "пропан")))
                    {
                        peak.RangeNorm = 1.1;
                    }
                    else if ((IsRefSynonim2(reference, peak.Name.ToLower(), "изобутан")) | (IsRefSynonim2(reference, peak.Name, "изобутан")))
                    {
                        // Same coefficients as the level branch, applied to the sample average.
                        // Example: an average of 2 gives −0.31 · 2 + 4.3 = 3.68 before the
                        // caller's ×2.8.
                        peak.RangeNorm = -0.31 * peak.AverageConc + 4.3;
                    }
                    else if ((IsRefSynonim2(reference, peak.Name.ToLower(), "н-бутан")) | (IsRefSynonim2(reference, peak.Name, "н-бутан")))
                    {
                        peak.RangeNorm = -0.31 * peak.AverageConc + 4.3;
                    }
                    else if ((IsRefSynonim2(reference, peak.Name.ToLower(), "изопентан")) | (IsRefSynonim2(reference, peak.Name, "изопентан")))
                    {
                        peak.RangeNorm = 4.2;
                    }
                    else if ((IsRefSynonim2(reference, peak.Name.ToLower(), "н-пентан")) | (IsRefSynonim2(reference, peak.Name, "н-пентан")))
                    {
                        peak.RangeNorm = 4.2;
                    }
                    else if ((IsRefSynonim2(reference, peak.Name.ToLower(), "гексаны")) | (IsRefSynonim2(reference, peak.Name, "гексаны")))
                    {
                        peak.RangeNorm = -1.9 * peak.AverageConc + 7.1;
                    }
                    else if ((IsRefSynonim2(reference, peak.Name.ToLower(), "c6+")) | (IsRefSynonim2(reference, peak.Name, "c6+")))
                    {
                        peak.RangeNorm = -1.9 * peak.AverageConc + 7.1;
                    }
                    else if ((IsRefSynonim2(reference, peak.Name.ToLower(), "гептаны")) | (IsRefSynonim2(reference, peak.Name, "гептаны")))
                    {
                        peak.RangeNorm = -8.3 * peak.AverageConc + 9.2;
                    }
                    else if ((IsRefSynonim2(reference, peak.Name.ToLower(), "c7+")) | (IsRefSynonim2(reference, peak.Name, "c7+")))
                    {
                        peak.RangeNorm = -8.3 * peak.AverageConc + 9.2;
                    }
                    else if ((IsRefSynonim2(reference, peak.Name.ToLower(), "октаны")) | (IsRefSynonim2(reference, peak.Name, "октаны")))
                    {
                        peak.RangeNorm = -51 * peak.AverageConc + 9.3;
                    }
                    else if ((IsRefSynonim2(reference, peak.Name.ToLower(), "c8+")) | (IsRefSynonim2(reference, peak.Name, "c8+")))
                    {
                        peak.RangeNorm = -51 * peak.AverageConc + 9.3;
                    }
                    else if ((IsRefSynonim2(reference, peak.Name.ToLower(), "бензол")) | (IsRefSynonim2(reference, peak.Name, "бензол")))
                    {
                        peak.RangeNorm = 8.5;
                    }
                    else if ((IsRefSynonim2(reference, peak.Name.ToLower(), "толуол")) | (IsRefSynonim2(reference, peak.Name, "толуол")))
                    {
                        peak.RangeNorm = 8.5;
                    }
                    else if ((IsRefSynonim2(reference, peak.Name.ToLower(), "диоксид углерода")) | (IsRefSynonim2(reference, peak.Name, "диоксид углерода")))
                    {
                        peak.RangeNorm = 1.4;
                    }
                    else if ((IsRefSynonim2(reference, peak.Name.ToLower(), "кислород")) | (IsRefSynonim2(reference, peak.Name, "кислород")))
                    {
                        peak.RangeNorm = -78.6 * peak.AverageConc + 9.6;
                    }
                    else if ((IsRefSynonim2(reference, peak.Name.ToLower(), "азот")) | (IsRefSynonim2(reference, peak.Name, "азот")))
                    {
                        peak.RangeNorm = -0.8 * peak.AverageConc + 8.7;
                    }
                    else if ((IsRefSynonim2(reference, peak.Name.ToLower(), "гелий")) | (IsRefSynonim2(reference, peak.Name, "гелий")))
                    {
                        peak.RangeNorm = 6.4;
                    }
                    else if ((IsRefSynonim2(reference, peak.Name.ToLower(), "водород")) | (IsRefSynonim2(reference, peak.Name, "водород")))
                    {
                        peak.RangeNorm = 6.4;
                    }
                }
            }
        }

        /// <summary>
        /// Контроль хромов
        /// </summary>
        private static List<PeakCalcK> MakeSamplesControl(List<PeakWrapper> allCalcPeaks, ReferencePackage reference)
        {
            // The sample peaks are grouped without fitting, so K is 0. isCalcControl adds the F11
            // difference, its limit and Acceptability5, which the sample-control table reads.
            return ProcessingPeaks(CalcK(allCalcPeaks, false), reference, false, true);
        }

        /// <summary>
        /// Расчет компонентного состава
        /// </summary>
        private static List<PeakCalcSample> CalcSampleComposition(List<PeakWrapper> allCalcPeaks, ReferencePackage reference)
        {
            // Группировка по компонентам
            var allCompNames = new List<string>();
            // Collects component names in peak order. Distinct below keeps the first occurrence of
            // each exact name.
            foreach (var currentPeak in allCalcPeaks)
            {
                allCompNames.Add(currentPeak.Name);
            }

            allCompNames = allCompNames.Distinct().ToList(); // remove duplicates

            // Пробы, для которых мы будет рассчитывать
            var overallSample = new List<PeakCalcSample>();
            foreach (var compName in allCompNames) // Каждый компонент создает PeakCalcSample
            {
                // Figures start as NaN and the verdict as false. A component matched by no branch
                // below keeps UncertMol NaN.
                overallSample.Add(new PeakCalcSample()
                {
                    Name = compName,
                    CalcConcs = new List<double>(),
                    AverageConc = 0,
                    UncertMol = double.NaN,
                    UncertRel = double.NaN,
                    RangeValue = double.NaN,
                    RangeNorm = double.NaN,
                    Acceptability = false,
                    RangeCheck = ""
                });
            }

            // Заполнение концентрациями
            foreach (var peak in overallSample)
            {
                foreach (var currentPeak in allCalcPeaks)
                {
                    if (peak.Name == currentPeak.Name)
                    {
                        // This uses each peak's calculated concentration Conc, not its standard
                        // concentration.
                        peak.CalcConcs.Add(currentPeak.Conc.Value);
                    }
                }

                // An empty CalcConcs cannot occur, because every name comes from allCalcPeaks and
                // so has at least one concentration.
                peak.AverageConc = peak.CalcConcs.Sum() / peak.CalcConcs.Count;

                // 6.7
                if (IsRefSynonim2(reference, peak.Name.ToLower(), "метан"))
                {
                    // Same coefficients as the NormativeF11 limits in ProcessingPeaks. When no
                    // branch matches, UncertMol stays NaN, and SampleComposition then formats the
                    // average with the settings format.
                    peak.UncertMol = -0.03 * peak.AverageConc + 3.2;
                }
                else if (IsRefSynonim2(reference, peak.Name.ToLower(), "этан"))
                {
                    peak.UncertMol = 0.04 * peak.AverageConc;
                }
                else if (IsRefSynonim2(reference, peak.Name.ToLower(), "пропан"))
                {
                    peak.UncertMol = 0.04 * peak.AverageConc;
                }
                else if (IsRefSynonim2(reference, peak.Name.ToLower(), "изобутан"))
                {
                    peak.UncertMol = 0.17 * peak.AverageConc + 0.003;
                }
                else if (IsRefSynonim2(reference, peak.Name.ToLower(), "н-бутан"))
                {
                    peak.UncertMol = 0.17 * peak.AverageConc + 0.003;
                }
                else if (IsRefSynonim2(reference, peak.Name.ToLower(), "изопентан"))
                {
                    peak.UncertMol = 0.16 * peak.AverageConc;
                }
                else if (IsRefSynonim2(reference, peak.Name.ToLower(), "н-пентан"))
                {
                    peak.UncertMol = 0.16 * peak.AverageConc;
                }
                else if (IsRefSynonim2(reference, peak.Name.ToLower(), "гексаны"))
                {
                    peak.UncertMol = 0.21 * peak.AverageConc + 0.0003;
                }
                else if (IsRefSynonim2(reference, peak.Name.ToLower(), "c6+"))
                {
                    peak.UncertMol = 0.21 * peak.AverageConc + 0.0003;
                }
                else if (IsRefSynonim2(reference, peak.Name.ToLower(), "гептаны"))
                {
                    peak.UncertMol = 0.21 * peak.AverageConc + 0.0003;
                }
                else if (IsRefSynonim2(reference, peak.Name.ToLower(), "c7+"))
                {
                    peak.UncertMol = 0.21 * peak.AverageConc + 0.0003;
                }
                else if (IsRefSynonim2(reference, peak.Name.ToLower(), "октаны"))
                {
                    peak.UncertMol = 0.21 * peak.AverageConc + 0.0003;
                }
                else if (IsRefSynonim2(reference, peak.Name.ToLower(), "c8+"))
                {
                    peak.UncertMol = 0.21 * peak.AverageConc + 0.0003;
                }
                else if (IsRefSynonim2(reference, peak.Name.ToLower(), "бензол"))
                {
                    peak.UncertMol = 0.28 * peak.AverageConc;
                }
                else if (IsRefSynonim2(reference, peak.Name.ToLower(), "толуол"))
                {
                    peak.UncertMol = 0.29 * peak.AverageConc;
                }
                else if (IsRefSynonim2(reference, peak.Name.ToLower(), "диоксид углерода"))
                {
                    peak.UncertMol = 0.05 * peak.AverageConc;
                }
                else if (IsRefSynonim2(reference, peak.Name.ToLower(), "кислород"))
                {
                    peak.UncertMol = 0.22 * peak.AverageConc + 0.0004;
                }
                else if (IsRefSynonim2(reference, peak.Name.ToLower(), "азот"))
                {
                    peak.UncertMol = 0.16 * peak.AverageConc + 0.03;
                }
                else if (IsRefSynonim2(reference, peak.Name.ToLower(), "гелий"))
                {
                    peak.UncertMol = 0.2 * peak.AverageConc;
                }
                else if (IsRefSynonim2(reference, peak.Name.ToLower(), "водород"))
                {
                    peak.UncertMol = 0.2 * peak.AverageConc;
                }

                // Relative uncertainty is a plain ratio, not a percent. An average of 0 gives
                // infinity or NaN.
                peak.UncertRel = peak.UncertMol / peak.AverageConc;

                // Min and Max need a non-empty list, and every sample created above has at least
                // one concentration.
                var Min = peak.CalcConcs.Min();
                var Max = peak.CalcConcs.Max();
                // Spread of repeated results as a percent of their mean. Example: results 1.00 and
                // 1.02 with mean 1.01 give ≈ 1.98 %.
                peak.RangeValue = (Max - Min) / peak.AverageConc * 100;

                // The sample is wrapped in a one-item list so that CalcTable2's sample path sets
                // its RangeNorm.
                CalcTable2(null, new List<PeakCalcSample> { peak }, reference);

                // This must run after CalcTable2 has filled RangeNorm. If no component matched,
                // NaN stays NaN.
                peak.RangeNorm = 2.8 * peak.RangeNorm;
            }

            return overallSample;
        }

        /// <summary>
        /// Groups peaks by exact component name into PeakCalcK entries, each holding its peaks, the
        /// distinct non-zero standard concentrations and an empty ConcW list. With needCalcK it
        /// fits K per component; without it K stays 0 until GetK supplies a value. Grouping uses
        /// ==, so it is case-sensitive, unlike IsRefSynonim2.
        /// </summary>
        private static List<PeakCalcK> CalcK(List<PeakWrapper> allCalibratedPeaks, bool needCalcK)
        {
            // Группировка по компонентам
            var allCompNames = new List<string>();
            foreach (var currentPeak in allCalibratedPeaks)
            {
                allCompNames.Add(currentPeak.Name);
            }

            allCompNames = allCompNames.Distinct().ToList(); // remove duplicates

            // Градуировка, для которой мы будет рассчитывать К
            var overallSampleK = new List<PeakCalcK>();
            foreach (var compName in allCompNames) // Каждый компонент создает PeakCalcSample
            {
                overallSampleK.Add(new PeakCalcK
                {
                    Name = compName,
                    PeaksWrappers = new List<PeakWrapper>(),
                    K = 0,
                    ConcColl = new List<double>(),
                    ConcW = new List<ConcW>()
                });
            }

            // Добавление пиков в соответствии с компонентами
            foreach (var peak in overallSampleK)
            {
                foreach (var currentPeak in allCalibratedPeaks)
                {
                    if (peak.Name == currentPeak.Name)
                    {
                        // Names are distinct after Distinct, so each peak lands in exactly one
                        // entry.
                        peak.PeaksWrappers.Add(currentPeak);
                    }
                }
            }

            // Расчет К
            if (needCalcK)
            {
                foreach (var peak in overallSampleK)
                {
                    double sumAC = 0;
                    double sum_V_Ci_2 = 0; // V * (Ci^2)
                    // Цикл по каждому компоненту
                    foreach (var peakWrapper in peak.PeaksWrappers)
                    {
                        var area = peakWrapper.Area; // Ai
                        var volume = peakWrapper.Volume; // V
                        var conc = peakWrapper.ConcStandard.Value; // Conc- Ci
                        // Comparing with != Double.NaN is always true because NaN is unequal to
                        // everything, so area2 and conc2 are always just area and conc. A NaN
                        // input carries straight into the sums and makes K NaN.
                        var area2 = area != Double.NaN ? area : Double.NaN;
                        var conc2 = conc != Double.NaN ? conc : Double.NaN;
                        sumAC += area2 * conc2 * volume; // Sum^n_1 (Ai * Ci * V)
                        // Adds (C·V)² for each peak, the denominator of the fit.
                        sum_V_Ci_2 += conc2 * volume * (conc2 * volume); // Sum^n_1 (V * (Ci^2))
                    }

                    // K is the least-squares slope of area against concentration through the
                    // origin, scaled by volume: K = Σ(A·C·V) / Σ((C·V)²). Example: points (C=1,
                    // V=1, A=2) and (C=2, V=1, A=4) give (2+8)/(1+4) = 2. If every standard
                    // concentration is 0, the divisor is 0 and K is NaN or infinity, and the
                    // dependencies table then prints "-" for NaN.
                    peak.K = sumAC / sum_V_Ci_2;
                }
            }

            // Заполнение концентраций
            foreach (var peak in overallSampleK) // Компоненты
            {
                foreach (var peakWrapper in peak.PeaksWrappers)
                {
                    var conc = peakWrapper.ConcStandard.Value;
                    // The same always-true NaN comparison as in the fit loop, so conc2 equals conc
                    // here too; the IsNaN test below does the actual filtering.
                    var conc2 = conc != Double.NaN ? conc : Double.NaN;
                    // NaN and zero concentrations are both filtered out of ConcColl.
                    if (!double.IsNaN(conc2) & (conc2 != 0))
                    {
                        peak.ConcColl.Add(conc2);
                    }
                }

                // Distinct uses exact double equality, so two concentrations that differ only in
                // the last bits count as separate levels.
                peak.ConcColl = peak.ConcColl.Distinct().ToList(); // remove duplicates
            }

            return overallSampleK;
        }

        private static void CheckAcceptability(List<PeakCalcSample> peaks, ReferencePackage reference)
        {
            // The sample check uses GostTable1, while the calibration checks use GostTableA.
            // Out-of-range averages blank out the range figures, so the table shows the
            // not-normalized marker instead.
            foreach (var tableA in Mvi263_12ex.GostTable1)
            {
                foreach (var peak in peaks)
                {
                    // Several table rows can match one sample through synonyms, and each of them
                    // can clear its range figures.
                    if (IsRefSynonim2(reference, tableA.Name, peak.Name))
                    {
                        var s = "";
                        // The negated comparisons make a NaN average count as out of range.
                        // Example: with Min 0.1 and Max 5, an average of 6 is marked while 2 is
                        // kept.
                        if (!(peak.AverageConc >= tableA.Min) || !(peak.AverageConc <= tableA.Max))
                        {
                            s = Resources.Mvi263NonNormalized + "*";
                            peak.RangeCheck = s;
                            peak.RangeValue = double.NaN;
                            peak.RangeNorm = double.NaN;
                        }
                    }
                }
            }
        }

        private static void CheckAcceptability(List<PeakCalcK> peaks, ReferencePackage reference)
        {
            // Each GostTableA row is tested against every component. A matching row clears only
            // the levels outside its Min..Max. Verdict flags set earlier are not changed, but the
            // "*" RangeCheck takes over the verdict cell in every table that reads it.
            foreach (var tableA in Mvi263_12ex.GostTableA)
            {
                foreach (var peak in peaks)
                {
                    if (IsRefSynonim2(reference, tableA.Name, peak.Name))
                    {
                        foreach (var concW in peak.ConcW)
                        {
                            var s = "";
                            // The negated comparisons make NaN concentrations count as out of
                            // range too. All derived normatives are cleared, so their
                            // acceptability checks fail and RangeCheck carries the "*" marker.
                            if (!(concW.Conc >= tableA.Min) || !(concW.Conc <= tableA.Max))
                            {
                                s = Resources.Mvi263NonNormalized + "*";
                                concW.RangeCheck = s;
                                concW.NormativeTable2 = double.NaN;
                                concW.NormativeTable2_2dot8raza = double.NaN;
                                concW.NormativeTable2_2raza = double.NaN;
                                concW.NormativeTable2_3dot3raza = double.NaN;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// For each table row and each peak matching it by name or group, computes the allowed
        /// uncertainty Ux from the standard concentration and judges the certified Delta against
        /// it. It stores min, max, verdict and Ux as extras, and a peak matched by several rows
        /// gets its extras written again by each row.
        /// </summary>
        private static void CheckAcceptability(List<PeakWrapper> peaks, ReferencePackage reference)
        {
            foreach (var tableA in Mvi263_12ex.GostTableA)
            {
                foreach (var peak in peaks)
                {
                    // Matches either on the peak name or on its group. This is why Group was set
                    // from null to "" earlier, since Regex.IsMatch throws on null.
                    if (IsRefSynonim2(reference, tableA.Name, peak.Name) | IsRefSynonim2(reference, tableA.Name, peak.Group))
                    {
                        var Ux = double.NaN;

                        // The switch compares tableA.Name exactly and case-sensitively. A table
                        // name with any other spelling leaves Ux as NaN, which is reported as not
                        // normalized.
                        switch (tableA.Name)
                        {
                            // The methane case keeps Ux NaN, so a peak matched through this row is
                            // always reported as not normalized.
                            case "метан":
                                Ux = double.NaN;
                                break;
                            case "этан":
                                // Example for the ethane branch: at ConcStandard 2, Ux = 0.007·2 +
                                // 0.23 = 0.244.
                                Ux = 0.007 * peak.ConcStandard.Value + 0.23;
                                break;
                            case "пропан":
                                Ux = 0.02 * peak.ConcStandard.Value + 0.0005;
                                break;
                            case "изобутан":
                                Ux = 0.03 * peak.ConcStandard.Value + 0.0004;
                                break;
                            case "н-бутан":
                                Ux = 0.03 * peak.ConcStandard.Value + 0.0004;
                                break;
                            case "изопентан":
                                Ux = 0.05 * peak.ConcStandard.Value + 0.0003;
                                break;
                            case "н-пентан":
                                Ux = 0.05 * peak.ConcStandard.Value + 0.0003;
                                break;
                            case "гексаны":
                                Ux = 0.05 * peak.ConcStandard.Value + 0.0003;
                                break;
                            case "c6+":
                                Ux = 0.05 * peak.ConcStandard.Value + 0.0003;
                                break;
                            case "гептаны":
                                Ux = 0.05 * peak.ConcStandard.Value + 0.0003;
                                break;
                            case "c7+":
                                Ux = 0.05 * peak.ConcStandard.Value + 0.0003;
                                break;
                            case "октаны":
                                Ux = 0.05 * peak.ConcStandard.Value + 0.0003;
                                break;
                            case "c8+":
                                Ux = 0.05 * peak.ConcStandard.Value + 0.0003;
                                break;
                            case "бензол":
                                Ux = 0.05 * peak.ConcStandard.Value + 0.0003;
                                break;
                            case "толуол":
                                Ux = 0.05 * peak.ConcStandard.Value + 0.0003;
                                break;
                            case "диоксид углерода":
                                Ux = 0.04 * peak.ConcStandard.Value + 0.0008;
                                break;
                            case "кислород":
                                Ux = 0.03 * peak.ConcStandard.Value + 0.0004;
                                break;
                            case "азот":
                                Ux = 0.025 * peak.ConcStandard.Value + 0.0008;
                                break;
                            case "гелий":
                                Ux = 0.03 * peak.ConcStandard.Value + 0.00008;
                                break;
                            case "водород":
                                Ux = 0.03 * peak.ConcStandard.Value + 0.00008;
                                break;
                        }

                        // No precision is passed here, so DeltaValueRounded applies its default
                        // rounding; its Value is the limit compared below.
                        var uncertOut = new DeltaValueRounded(Ux, Ux);
                        var answ = "";
                        // The certified uncertainty of the standard must not exceed the allowed
                        // Ux. The out-of-range check below overrides this verdict.
                        if (peak.ConcStandard.Delta > uncertOut.Value)
                        {
                            answ = Resources.CommonUnacceptable;
                        }
                        else
                        {
                            answ = Resources.CommonAcceptable;
                        }
                        // Example: an ethane standard at 2 with Delta 0.2 against the limit 0.244
                        // is acceptable, unless 2 lies outside the row's Min..Max, which gives the
                        // marker instead.
                        if (!(peak.ConcStandard.Value >= tableA.Min) || !(peak.ConcStandard.Value <= tableA.Max) || (Double.IsNaN(Ux)))
                        {
                            answ = Resources.Mvi263NonNormalized + "*";
                        }

                        peak.Extras.AddOrSet(new Extra { Key = Table1Min, Value = tableA.Min });
                        peak.Extras.AddOrSet(new Extra { Key = Table1Max, Value = tableA.Max });
                        // These extras are read back by StandardSampleInfo. A peak that matched no
                        // table row has no Table1Acceptability entry, so it defaults to
                        // unacceptable.
                        peak.Extras.AddOrSet(new Extra { Key = Table1Acceptability, Value = answ });
                        peak.Extras.AddOrSet(new Extra { Key = Table1Ux, Value = Ux });
                    }
                }
            }
        }

        /// <summary>
        /// Returns true when the two names are equal ignoring case, or when a reference component
        /// lists name1 among its names and also lists name2. Only the first component listing name1
        /// is checked. A null Components list gives false before any other check.
        /// </summary>
        public static bool IsRefSynonim2(ReferencePackage reference, string name1, string name2)
        {
            var components = reference.Components;
            if (components == null)
            {
                return false;
            }

            // Cyrillic С, Н and О that look like Latin letters are swapped for Latin ones, but
            // only when the string looks like a formula. Ordinary Russian names are left as they
            // are.
            if (Regex.IsMatch(name1, "[СНО][НО0-9]+"))
            {
                name1 = name1.Replace("С", "C").Replace("Н", "H").Replace("О", "O");
            }

            if (Regex.IsMatch(name2, "[СНО][НО0-9]+"))
            {
                name2 = name2.Replace("С", "C").Replace("Н", "H").Replace("О", "O");
            }

            // A direct match is tried first. Otherwise both names must be synonyms within one
            // reference component. The lookup of name1 is invariant-culture, while the comparison
            // of name2 uses the current culture.
            if (string.Equals(name1, name2, StringComparison.CurrentCultureIgnoreCase))
            {
                return true;
            }

            var component = components.FirstOrDefault(c => c.Names.Any(n => string.Equals(n, name1, StringComparison.InvariantCultureIgnoreCase)));
            if (component == null)
            {
                return false;
            }

            return component.Names.Any(n => string.Equals(n, name2, StringComparison.CurrentCultureIgnoreCase));
        }

        /// <summary>
        /// Reads the mode, rounding format and signal-noise flag stored for _calcName into a new
        /// settings object, so it must run after _calcName is set. The rounding default passed here
        /// is "R", while DefaultSettings seeds "F4".
        /// </summary>
        private static Mvi263Settings CreateSettingsObject(CombineSettings settings)
        {
            var compositionCalibration = CombineBase.GetValue<CompositionOrCalibration>(settings.Calculations,
                _calcName, "CompositionOrCalibration", CompositionOrCalibration.Composition).ToString();

            var round = CombineBase.GetValue<string>(settings.Calculations,
                _calcName, "CommonRounding", "R");
            var signalNoise = CombineBase.GetValue(settings.Calculations,
                 _calcName, Gost54484FindSignalNoise, true);

            return new Mvi263Settings
            {
                CurrentCalcString = compositionCalibration,
                Round = round,
                SignalNoise = signalNoise
            };
        }

        /// <summary>
        /// Returns two flags, logarithmic then K0-zero. Both are false when func is not a
        /// PolynomialCalibrationFunction, null included, since the as cast then yields null.
        /// </summary>
        private static List<bool> GetFunctionData(CalibrationFunction func)
        {
            var functionData = new List<bool>();

            var isLogarithmic = false;
            var isK0Zero = false;

            var polynomialFunction = func as PolynomialCalibrationFunction;
            if (polynomialFunction != null)
            {
                if (polynomialFunction.IsLogarithmic)
                {
                    isLogarithmic = true;
                }

                if (polynomialFunction.IsK0Zero)
                {
                    isK0Zero = true;
                }
            }

            functionData.Add(isLogarithmic);
            functionData.Add(isK0Zero);

            return functionData;
        }





        /// <summary>
        /// Stores the point's X and Y as extras on every peak with this exact name, under fixed
        /// keys grouped by FunctionXh and FunctionYh.
        /// </summary>
        private static void SetFunctionDataToPeakXh(List<PeakWrapper> usedPeaks, string name, PointD point)
        {
            foreach (var u in usedPeaks)
            {
                if (u.Name == name)
                {
                    u.Extras.AddOrSet(new Extra { Key = "Mvi263_12FunctionXh", Group = FunctionXh, Value = point.X });
                    u.Extras.AddOrSet(new Extra { Key = "Mvi263_12FunctionYh", Group = FunctionYh, Value = point.Y });
                }
            }
        }
        /// <summary>
        /// Replaces a polynomial function's coefficients with Y followed by X and marks it
        /// logarithmic. Any other function type is returned from unchanged.
        /// </summary>
        private static void SetFunctionData(CalibrationFunction func, PointD point)
        {
            var polynomialFunction = func as PolynomialCalibrationFunction;
            if (polynomialFunction == null)
            {
                return;
            }

            var pf = polynomialFunction;
            pf.K = new Doubles { point.Y, point.X };

            pf.IsLogarithmic = true; // isLog
        }
        /// <summary>
        /// Applies SetFunctionData to the Function of every peak with this exact name.
        /// </summary>
        private static void SetFunctionDataToPeak(List<PeakWrapper> usedPeaks, string name, PointD point)
        {
            foreach (var u in usedPeaks)
            {
                if (u.Name == name)
                {
                    SetFunctionData(u.Function, point);
                }
            }
        }

    }
}
