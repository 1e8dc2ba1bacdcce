/*
 * Builds the report section and stored results for one configured instance of a gas-composition
 * calculation identified by Id, and supplies its default settings. GetReportSection first checks
 * the calculation library's checksum, then reads the instance's settings and collects the
 * calibration, control and linearity chromatograms and their peaks. It runs the
 * Gost31371_7_2020_1ex steps in a fixed order: methods A and B, the optional linearity check,
 * method V, methane by difference, group sums and uncertainty. It then appends report subsections
 * according to the settings and the data found. The static fields _result and _calcName are
 * reassigned at the start of every GetReportSection call and are read by the rest of that call.
 */
using Welnovel.Analytic31.Calculation;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.Combine.Base;
using Welnovel.Analytic31.Combine.Properties;
using Welnovel.Analytic31.DataProcess;
using Welnovel.Chromatogram.Model;
using Welnovel.Reference;
using Welnovel.Reference.Helpers;
using Welnovel.ReportHelper;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;




namespace Welnovel.Analytic31.Combine.Calculations
{
    public partial class Gost31371_7_2020_1
    {
        /// <summary>
        /// Идентификатор расчёта
        /// </summary>
        public const string Id = "Gost31371_7_2020_1";
        /// <summary>
        /// Контрольная сумма сборки
        /// </summary>
        public const string HashSigned = "4e9f9a883f1ce22359ba208191e31721";
        /// <summary>
        /// Имя библиотеки расчета
        /// </summary>
        public const string DllName = "Welnovel.Analytic31.Gost31371_7_2020_e1.dll";

        /// <summary>
        /// Public string keys. Of these, this method reads only UncertOutOfRange, as the name of
        /// the settings parameter that is copied into Gost31371_7_2020_1ex before the calculation
        /// steps run.
        /// </summary>
        public const string UncertOutOfRange = "Gost31371UncertOutOfRange";
        public const string MsgExistUnacceptable = "Gost31371_7_2020_1MsgExistUnacceptable";
        public const string MsgIncorrectNormalization = "Gost31371_7_2020_1MsgIncorrectNormalization";
        public const string MsgUncertNotCalc = "Gost31371_7_2020_1MsgUncertNotCalc";
        public const string MsgMainPeakUncertNotCalc = "Gost31371_7_2020_1MsgMainPeakUncertNotCalc";
        public const string MsgMeasuredConcOutOfRange = "Gost31371_7_2020_1MsgMeasuredConcOutOfRange";
        public const string MsgNotEnoughCalibrationLevels = "Gost31371_7_2020_1MsgNotEnoughCalibrationLevels";
        public const string MsgCalcMethodAForce = "Gost31371_7_2020_1MsgCalcMethodAForce";
        public const string MsgMainConcentrationError = "Gost31371_7_2020_1MsgMainConcentrationError";

        /// <summary>
        /// Parameter names shared by DefaultSettings, which creates parameters under them, and
        /// GetReportSection, which reads them back through CombineBase.GetValue. A name changed in
        /// one place and not the other makes the lookup fall back to its default value.
        /// </summary>
        private const string AnalysisMethod = "Gost31371Amend1AnalysisMethod";
        private const string Gost31371ControlChromatograms = "Gost31371ControlChromatograms";
        private const string Gost31371CheckLinearityChromatograms = "Gost31371CheckLinearity";
        private const string Gost31371ExistExternalLinearityProtocol = "Gost31371ExistExternalLinearityProtocol";

        /// <summary>
        /// Linearity flags that all default to false. GetReportSection only passes them to the
        /// settings listing in the report.
        /// </summary>
        private const string Gost31371O2Linearity = "Gost31371O2Linearity";
        private const string Gost31371N2Linearity = "Gost31371N2Linearity";
        private const string Gost31371CO2Linearity = "Gost31371CO2Linearity";
        private const string Gost31371OtherLinearity = "Gost31371OtherLinearity";

        private const string Gost31371C6Group = "Gost31371C6Group";
        private const string Gost31371CompositionInCustomFormatKey = "Gost31371CompositionInCustomFormat";
        private const string SettingsNoteKey = "Gost31371SettingsNote";
        private const string CalibrationFactor = "CalibrationFactor";
        private const string RangeNorm = "RangeNorm";
        private const string C6Plus = "c6+";

        /// <summary>
        /// Per-call state. GetReportSection replaces _result with a new object and overwrites
        /// _calcName on every call, so both always belong to the most recent call.
        /// </summary>
        private static Gost31371Result _result;
        private static string _calcName;

        /// <summary>
        /// Returns a new settings object on each call. The chromatogram-selection parameters start
        /// as empty strings, meaning nothing is selected, and the report-sections parameter starts
        /// at "show all" with its selectable section names in Values.
        /// </summary>
        public static CalculationSettings DefaultSettings()
        {
            return new CalculationSettings
            {
                Id = Id,
                Version = 1,
                IsActive = true,
                IsEnabled = true,
                Parameters = new ObservableCollection<Parameter>
                {
                    new Parameter
                    {
                        // With the embedded reference left in place, GetReportSection sets no
                        // RefData on the history records. Only another reference name produces a
                        // path.
                        Name = "CommonReference", IsLock = true, Action = ActionId.CommonReference,
                        Value = Resources.CommonEmbedded
                    },
                    new Parameter
                    {
                        Name = "CompositionOrCalibration", Value = CompositionOrCalibration.Composition
                    },
                    new Parameter
                    {
                        Name = AnalysisMethod,
                        Value = Gost31371Amend1AnalysisMethod.MethodAOrV
                    },
                    new Parameter
                    {
                        Name = "CommonCalibrationChromatograms", Value = "",
                        Action = ActionId.ChromatogramSelect, IsLock = true
                    },
                    new Parameter
                    {
                        Name = Gost31371ControlChromatograms, Value = "",
                        Action = ActionId.ChromatogramSelect, IsLock = true
                    },
                    new Parameter
                    {
                        Name = Gost31371CheckLinearityChromatograms, Value = "",
                        Action = ActionId.ChromatogramSelect, IsLock = true
                    },
                    new Parameter
                    {
                        Name = Gost31371ExistExternalLinearityProtocol, Value = false
                    },
                    new Parameter
                    {
                        Name = Gost31371O2Linearity, Value = false
                    },
                    new Parameter
                    {
                        Name = Gost31371N2Linearity, Value = false
                    },
                    new Parameter
                    {
                        Name = Gost31371CO2Linearity, Value = false
                    },
                    new Parameter
                    {
                        Name = Gost31371OtherLinearity, Value = false
                    },
                    new Parameter
                    {
                        Name = Gost31371C6Group, Value = false
                    },
                    new Parameter
                    {
                        Name = "CommonRounding", Value = "F4",
                        Action = ActionId.Rounding, IsLock = true
                    },
                    new Parameter
                    {
                        Name = Gost31371CompositionInCustomFormatKey, Value = Gost31371CompositionInCustomFormat.None
                    },
                    new Parameter
                    {
                        Name = UncertOutOfRange, Value = Gost31371UncertOutOfRange.AnnexA
                    },
                    new Parameter
                    {
                        Name = "CommonReportSections", Value = Resources.CommonReportShowAll,
                        Values = new List<string>
                        {
                            Resources.Gost31371InputData,
                            Resources.CommonCalibrationChromatograms,
                            Resources.Gost31371StandardSampleInfo,
                            Resources.Gost31371CalibrationFunctions,
                            Resources.Gost31371CalibrationFactorsAcceptability,
                            Resources.Gost31371CalibrationDependenciesAcceptability,
                            Resources.Gost31371R2Acceptability,
                            Resources.Gost31371StandardAndUnnormSampleCompliance,
                            Resources.Gost31371CalibrationControl,
                            Resources.Gost31371AccuracyControl
                        },
                        Action = ActionId.CommonReportSections
                    },
                    new Parameter
                    {
                        Name = "CommonNewPdfPage", Value = true
                    },
                    new Parameter
                    {
                        Name = SettingsNoteKey, Value = Gost31371SettingsNote.Value
                    }
                }
            };
        }

        /// <summary>
        /// Entry point for one calculation instance. It verifies the library and reads the
        /// settings, gathers peaks, runs the calculation steps in dependency order, assembles the
        /// subsections, stores _result and the result peaks in data, and optionally exports
        /// history. Some inputs end it early with an error message, and those returns happen before
        /// any results are stored.
        /// </summary>
        public static ReportSection GetReportSection(CombineData data, CombineSettings settings, string calcName)
        {
            // These must be set before anything else, because the calls below read _calcName and
            // fill _result.
            _calcName = calcName;
            _result = new Gost31371Result();
            // The returned pair carries a success flag in Key and an error message in Value.Value.
            var md5 = CombineHelper.Md5Hash(DllName, HashSigned);
            var reportSection = new ReportSection
            {
                Id = Id,
                Name = CombineHelper.GetName(_calcName),
                IsNewPdfPage = CombineBase.IsNewPage(settings.Calculations, _calcName),

                SubSections = new List<ReportSubSection>
                {
                    new ReportSubSection
                    {
                        Messages = new Cells()
                    }
                },
                Messages = new Cells()
            };

            // On a failed check the section holds only the error text, placed in its first
            // subsection. Nothing is calculated or stored in data.
            if (!md5.Key)
            {
                var subSections = reportSection.SubSections;
                if (subSections == null) return reportSection;
                var reportSubSection = subSections.FirstOrDefault();
                reportSubSection?.Messages.AddCellError(md5.Value.Value?.ToString());
                return reportSection;
            }

            // When the mode is calibration rather than composition, allPeaks stays empty. That
            // skips the input-data block and the whole composition block further down.
            bool isComposition =
                CombineBase.GetValue(settings.Calculations, _calcName, "CompositionOrCalibration",
                    CompositionOrCalibration.Composition) == CompositionOrCalibration.Composition;
            // The same flag becomes IsCalcMethodAuto and, negated, the last argument of
            // Gost31371IndividualParametersInGroups.
            bool isMethodAOrV = CombineBase.GetValue<Gost31371Amend1AnalysisMethod>(settings.Calculations, _calcName,
                                    AnalysisMethod, Gost31371Amend1AnalysisMethod.MethodAOrV) ==
                                Gost31371Amend1AnalysisMethod.MethodAOrV;
            bool isNeedHistory = CombineHelper.IsNeedSaveHistory(settings.Calculations);
            var gradChrs = CombineBase.GetAdditionalChromatograms(settings.Calculations, data, _calcName,
                "CommonCalibrationChromatograms");
            // True when at least one selected calibration chromatogram has a concentration
            // standard. It gates the input-data and calibration-function sections.
            bool isConcStandardExist = gradChrs.Any(c => CombineHelper.IsConcStandardExist(c));
            // All three conditions must hold. History saving must be on, the package's main
            // chromatogram must be among the calibration chromatograms, and there must be at least
            // three of them. With only two calibration chromatograms it stays false even if one of
            // them is the main chromatogram.
            _result.IsGraduation = isNeedHistory &&
                                   gradChrs.Any(ch => ch.Number == data.Package.Chromatogram.Number) &&
                                   gradChrs.Count() >= 3;

            if (_result.IsGraduation)
            {
                // The main chromatogram's file name, without prefix, is compared at the flagging
                // step below to mark which history record is the main one in the package.
                _result.ChromatogramId = Path.GetFileName(Utils.UnPrefix(data.Package.Chromatogram.Provider));
                foreach (Chromatogram.Model.Chromatogram gradChrom in gradChrs)
                {
                    // One history record per calibration chromatogram, each marked as a graduation
                    // injection. Null sample names and places become empty strings.
                    var chrom = new Gost31371ChromatogramForNatGasHistory
                    {
                        ChromatogramId = Path.GetFileName(Utils.UnPrefix(gradChrom.Provider)),
                        Project = data.Project,
                        InjectionDate = gradChrom.AnalyseDate,
                        Number1 = gradChrom.Number,
                        Number2 = 0,
                        Sample = gradChrom.Sample.Name ?? "",
                        SamplingPlace = gradChrom.Sample.SamplingPlace ?? "",
                        InjectionType = 1, // градуировочный
                        Warnings = new System.Text.StringBuilder(),
                        ErrorType = 0,
                        IsMainInPackage = false
                    };
                    if (_result.ChromatogramId == chrom.ChromatogramId)
                    {
                        chrom.IsMainInPackage = true;
                    }

                    // Read inside the loop, but the value is the same for every chromatogram. Here
                    // calcName equals _calcName.
                    string refName = CombineBase.GetValue(settings.Calculations, calcName,
                        "CommonReference", Resources.CommonEmbedded);
                    if (refName != Resources.CommonEmbedded)
                    {
                        // Builds References/Gost31369_2021/<reference name> under the data path
                        // for a non-embedded reference.
                        chrom.RefData = Path.Combine(Analytic3DataPath.References, "Gost31369_2021", refName);
                    }
                    _result.Chromatograms.Add(chrom);
                }
            }

            // A linearity chromatogram counts as selected whenever the parameter holds any
            // non-empty string.
            bool existLinearityChromatogram =
                CombineBase.GetValue<string>(settings.Calculations, _calcName, Gost31371CheckLinearityChromatograms,
                    "") != "";
            bool existExternalLinearityProtocol =
                CombineBase.GetValue(settings.Calculations, _calcName, Gost31371ExistExternalLinearityProtocol, false);
            // At least a concentration standard or a linearity chromatogram is required. Without
            // either, the method returns with an error before any peaks are collected and before
            // _result is stored.
            if (!(isConcStandardExist || existLinearityChromatogram))
            {
                reportSection.Messages.AddCellError(Resources.CommonCalibrationChromatogramsNotSelect);
                return reportSection;
            }

            // Each of the four peak lists goes through the same step: zero-concentration peaks are
            // removed unless DataPreparation is set to output null components.
            var allCalibratedPeaks = DataPreparation.GetAllPeaks(gradChrs, settings);
            if (!DataPreparation.IsOutputNullComponents)
            {
                ZeroConcentrationFilter(allCalibratedPeaks);
            }

            var controlChrs = CombineBase.GetAdditionalChromatograms(settings.Calculations, data, _calcName,
                Gost31371ControlChromatograms);
            var linearityChrs = CombineBase.GetAdditionalChromatograms(settings.Calculations, data, _calcName,
                Gost31371CheckLinearityChromatograms);
            // Analysed peaks come only from the package in composition mode. In calibration mode
            // the list is empty.
            var allPeaks = isComposition
                ? DataPreparation.GetAllPeaks(data, settings, ChromFilter.FromAnalysis)
                : new List<PeakWrapper>();
            if (!DataPreparation.IsOutputNullComponents)
            {
                ZeroConcentrationFilter(allPeaks);
            }

            var allControlPeaks = DataPreparation.GetAllPeaks(controlChrs, settings);
            if (!DataPreparation.IsOutputNullComponents)
            {
                ZeroConcentrationFilter(allControlPeaks);
            }

            var allCheckLinearityPeaks = DataPreparation.GetAllPeaks(linearityChrs, settings);
            if (!DataPreparation.IsOutputNullComponents)
            {
                ZeroConcentrationFilter(allCheckLinearityPeaks);
            }


            // Runs over all four lists before the C6 check and every calculation step, so those
            // steps see the formulas.
            FillChemFormula(data, settings.Calculations, Id, _calcName,
                allPeaks, allCalibratedPeaks, allControlPeaks, allCheckLinearityPeaks);
            // An incorrect C6 composition in the analysed peaks stops the method with an error,
            // before any concentration is calculated.
            if (!IsCompositionWithC6Correсt(allPeaks))
            {
                reportSection.Messages.AddCellError(Resources.Gost31371E1CompositionWithC6UnCorreсt);
                return reportSection;
            }
            // Copied as a string into a static field of Gost31371_7_2020_1ex before any
            // calculation step runs.
            var uncertOutOfRange = CombineBase.GetValue(settings.Calculations, _calcName, UncertOutOfRange,
                Gost31371UncertOutOfRange.AnnexA);
            Gost31371_7_2020_1ex.UncertOutOfRange = uncertOutOfRange.ToString();

            // An empty or null name means methane is not calculated by difference.
            // IsMethaneByDifference is derived from this value below.
            string mainPeakName = GetMethaneByDifference(data);

            // Carries the peak lists, the collected unacceptability lists and the per-run options
            // through every calculation step and report builder. MethaneName is the first analysed
            // peak that the reference treats as a synonym of methane, or an empty string if there
            // is none.
            var dataProvider = new Gost31371DataProvider
            {
                AllPeaks = allPeaks,
                AllCalibratedPeaks = allCalibratedPeaks,
                AllControlPeaks = allControlPeaks,
                AllCheckLinearityPeaks = allCheckLinearityPeaks,
                AllPeaksToResult = new List<PeakWrapper>(),
                R2AcceptabilityData = new List<Gost31371R2AcceptabilityData>(),

                PeaksUnacceptable = new List<string>(),
                UnacceptableCalcAllConcentrations = new List<string>(),
                UnacceptableStandardSampleInfo = new List<string>(),
                UnacceptableCalibrationFactorsAorB = new List<string>(),
                UnacceptableCalibrationFactorsV = new List<string>(),
                UnacceptableStandardAndSampleCompliance = new List<string>(),
                PeaksUncertMethodAForce = new List<string>(),
                PeaksLessRangeOfTable1 = new List<string>(),
                IsCalcMethodAuto = isMethodAOrV,
                IsMethaneByDifference = !string.IsNullOrEmpty(mainPeakName),
                MainPeakName = mainPeakName,
                MethaneName = allPeaks.FirstOrDefault(p => CombineBase.IsRefSynonim(data, Id, "метан", p.Name))?.Name ??
                              "",
                Round = CombineBase.GetRoundFormat(settings.Calculations, _calcName),
                AnalysedPeakIndividualParameters = new Gost31371IndividualParametersInGroups(data, Id, allPeaks,
                    allCalibratedPeaks, !isMethodAOrV)
            };

            // Peak methods and the method A/B calibration come first. Concentrations are then
            // calculated with the last flag false (method A) and then true (method B).
            Gost31371_7_2020_1ex.GetPeakMethods(data, dataProvider);
            Gost31371_7_2020_1ex.GetCalibratedPeaksMethodAorB(data, gradChrs, dataProvider);
            // A
            Gost31371_7_2020_1ex.CalcConcentrationMethodAorB(data, dataProvider, false);
            // B
            Gost31371_7_2020_1ex.CalcConcentrationMethodAorB(data, dataProvider, true);

            // The linearity check runs before the method V calibration, which is told whether
            // linearity chromatograms exist.
            if (existLinearityChromatogram)
            {
                Gost31371_7_2020_1ex.CheckLinearity(data, dataProvider);
            }

            // The group calibration returned here is reused by every method V call and by several
            // report builders below.
            var soouGroupCalibration = Gost31371_7_2020_1ex.GetCalibratedPeaksMethodV(data, settings, _calcName,
                dataProvider, existLinearityChromatogram, existExternalLinearityProtocol);

            // V
            Gost31371_7_2020_1ex.CalcConcentrationMethodV(data, dataProvider.IsMethaneByDifference,
                dataProvider.MainPeakName, dataProvider.AllCalibratedPeaks, soouGroupCalibration, false, null);

            // Method V runs three times. The first run covers the calibration peaks. The second
            // covers the analysed peaks, using the AnalysedToCalibration mapping. The third covers
            // the control peaks, with the flag set to true.
            Gost31371_7_2020_1ex.CalcConcentrationMethodV(data, dataProvider.IsMethaneByDifference,
                dataProvider.MainPeakName, dataProvider.AllPeaks, soouGroupCalibration, false,
                dataProvider.AnalysedPeakIndividualParameters.AnalysedToCalibration);

            Gost31371_7_2020_1ex.CalcConcentrationMethodV(data, dataProvider.IsMethaneByDifference,
                dataProvider.MainPeakName, dataProvider.AllControlPeaks, soouGroupCalibration, true, null);
            // Runs only after all method V runs, for both the analysed and the control peaks.
            Gost31371_7_2020_1ex.CalcMethaneByDifferenceIndividualConc(data, dataProvider.AllPeaks,
                dataProvider.IsMethaneByDifference, dataProvider.MainPeakName);
            Gost31371_7_2020_1ex.CalcMethaneByDifferenceIndividualConc(data, dataProvider.AllControlPeaks,
                dataProvider.IsMethaneByDifference, dataProvider.MainPeakName);


            #region Подсчёт концентрации по группам

            // The analysed and control lists are replaced by their grouped versions, and CalcConc2
            // then works on those. The calibration list is not grouped.
            dataProvider.AllPeaks = DataPreparation.GetAllGruppedPeaks(dataProvider.AllPeaks, false);
            dataProvider.AllControlPeaks = DataPreparation.GetAllGruppedPeaks(dataProvider.AllControlPeaks, false);

            Gost31371_7_2020_1ex.CalcConc2(dataProvider.AllControlPeaks);
            Gost31371_7_2020_1ex.CalcConc2(dataProvider.AllPeaks);

            #endregion

            // Uncertainty is calculated for the control peaks first, using the number of control
            // chromatograms. It is then calculated for the analysed peaks, using the number of
            // chromatograms in the package.
            Gost31371_7_2020_1ex.CalcUncertainty(data, dataProvider, true, controlChrs.Count());
            Gost31371_7_2020_1ex.CalcUncertainty(data, dataProvider, false, data.Package.AllChromatograms.Count());

            // Subsections appear in the report in the order they are added here.
            reportSection.AddSubSection(CombineHelper.CheckRefComponents(settings, Id, _calcName,
                dataProvider.AllPeaks, dataProvider.AllCalibratedPeaks, dataProvider.AllControlPeaks));

            reportSection.AddSubSection(CombineHelper.GetCalculationSettingsForReport(settings, _calcName,
                "CommonCalibrationChromatograms", Gost31371ControlChromatograms,
                Gost31371CheckLinearityChromatograms, Gost31371ExistExternalLinearityProtocol,
                Gost31371O2Linearity, Gost31371N2Linearity, Gost31371CO2Linearity, Gost31371OtherLinearity,
                SettingsNoteKey));

            reportSection.AddSubSection(InputChromatograms(data, settings));

            // The input-data section requires both composition mode and a concentration standard.
            if (isComposition && isConcStandardExist)
            {
                CombineHelper.AddSubSection(
                    reportSection,
                    CalcAllConcentrations(data, settings, dataProvider, soouGroupCalibration),
                    settings, _calcName, Resources.Gost31371InputData);
            }

            CombineHelper.AddSubSection(reportSection,
                ChromatogramList(gradChrs, Resources.CommonCalibrationChromatograms, "GradChr"),
                settings, _calcName, Resources.CommonCalibrationChromatograms);

            var items = CombineBase.GetValue<string>(settings.Calculations, _calcName,
                "CommonReportSections", Resources.CommonReportShowAll);

            // "Show all" is recognised either as the localized resource text or as the raw key.
            bool isShowAllItem = items == Resources.CommonReportShowAll ||
                                 items == "CommonReportShowAll";

            // Each section's no-show flag is computed separately. The builder is still called and
            // receives the flag.
            bool isNoShowItem = !isShowAllItem &&
                                !items.Contains(Resources.Gost31371StandardSampleInfo);
            var standardSampleInfo = StandardSampleInfo(data, gradChrs, dataProvider, isNoShowItem);
            if (standardSampleInfo != null)
            {
                foreach (var reportSubSection in standardSampleInfo)
                {
                    reportSection.AddSubSection(reportSubSection);
                }
            }

            // The method A/B and method V calibration sections, with their acceptability checks,
            // appear only when a concentration standard exists.
            if (isConcStandardExist)
            {
                CombineHelper.AddSubSection(
                    reportSection,
                    CalcFunctionsMethodAorB(data, dataProvider, settings),
                    settings, _calcName, Resources.Gost31371CalibrationFunctions);

                isNoShowItem = !isShowAllItem &&
                               !items.Contains(Resources.Gost31371CalibrationFactorsAcceptability);
                reportSection.AddSubSection(CalibrationFactorsAcceptabilityMethodAorB(
                    data, settings, gradChrs, dataProvider, isNoShowItem));

                CombineHelper.AddSubSection(
                    reportSection,
                    CalcFunctionsMethodV(data, dataProvider, settings, soouGroupCalibration),
                    settings, _calcName, Resources.Gost31371CalibrationFunctions);

                isNoShowItem = !isShowAllItem &&
                               !items.Contains(Resources.Gost31371CalibrationDependenciesAcceptability);
                reportSection.AddSubSection(CalibrationFactorsAcceptabilityMethodV(
                    data, dataProvider, settings, isNoShowItem));
            }

            // Internal linearity results take precedence. The external-protocol section is used
            // only when no linearity chromatogram is selected.
            if (existLinearityChromatogram)
            {
                CombineHelper.AddSubSection(
                    reportSection,
                    ChromatogramList(linearityChrs, Resources.Gost31371R2Acceptability, "LinearChr"),
                    settings, _calcName, Resources.Gost31371R2Acceptability);
                if (CombineHelper.IsShowReportItem(settings, _calcName, Resources.Gost31371R2Acceptability))
                {
                    reportSection.AddSubSection(R2AcceptabilityInternal(dataProvider));
                }
            }
            else if (existExternalLinearityProtocol)
            {
                CombineHelper.AddSubSection(
                    reportSection,
                    R2AcceptabilityExternal(settings),
                    settings, _calcName, Resources.Gost31371R2Acceptability);
            }

            // The non-short-circuit & evaluates both operands, but the result is the same as with
            // &&.
            if (isComposition & allPeaks.Count > 0)
            {
                isNoShowItem = !isShowAllItem &&
                               !items.Contains(Resources.Gost31371CalibrationControl);
                // The control chromatogram list is added only when CalibrationControl returns a
                // section, and it goes directly before that section.
                var calibrationControl = CalibrationControl(data, dataProvider, isNoShowItem, soouGroupCalibration);
                if (calibrationControl != null)
                {
                    reportSection.AddSubSection(ChromatogramList(controlChrs, Resources.Gost31371CalibrationControl,
                        "CtrlChr"));
                    reportSection.AddSubSection(calibrationControl);
                }

                if (isConcStandardExist)
                {
                    CombineHelper.AddSubSection(reportSection,
                        StandardAndSampleCompliance(data, settings, dataProvider), settings,
                        _calcName, Resources.Gost31371StandardAndUnnormSampleCompliance);

                    bool isC7Higher = dataProvider.AnalysedPeakIndividualParameters.IsMethodBAndExistC7Higher;
                    // Состав газа
                    reportSection.AddSubSection(GasComposition(data, settings,
                        dataProvider, isC7Higher, soouGroupCalibration));
                    // The custom-format composition is added after a horizontal rule, and only
                    // when that format is not None.
                    if (CombineBase.GetValue<Gost31371CompositionInCustomFormat>(settings.Calculations, _calcName,
                            Gost31371CompositionInCustomFormatKey, Gost31371CompositionInCustomFormat.None) !=
                        Gost31371CompositionInCustomFormat.None)
                    {
                        reportSection.AddSubSection(new ReportSubSection
                        {
                            Html = "<hr class=\"end\" align=\"left\"/>"
                        });
                        var gasCompositionCustom =
                            GasCompositionCustom(data, settings, dataProvider, isC7Higher, soouGroupCalibration);
                        if (gasCompositionCustom != null)
                        {
                            foreach (var reportSubSection in gasCompositionCustom)
                            {
                                reportSection.AddSubSection(reportSubSection);
                            }
                        }
                    }

                    var accuracyControl = AccuracyControl(data, dataProvider, soouGroupCalibration);
                    if (accuracyControl != null)
                    {
                        CombineHelper.AddSubSection(reportSection,
                            accuracyControl,
                            settings, _calcName, Resources.Gost31371AccuracyControl);
                    }
                }
            }

            // Errors gathered for this calculation are appended after all other subsections.
            CombineHelper.AddErrors2ReportSection(data, _calcName, reportSection, true);

            // Test data is written for the analysed, calibration and control peak lists. The
            // grouped lists are what gets written.
            CombineBase.OutputTestData(data, settings.IsTestMode, dataProvider.AllPeaks, Id, "");
            CombineBase.OutputTestData(data, settings.IsTestMode, dataProvider.AllCalibratedPeaks, Id,
                "Calibration");
            CombineBase.OutputTestData(data, settings.IsTestMode, dataProvider.AllControlPeaks, Id,
                "Control");

            // Results are stored under _calcName, and history export runs last so that it sees the
            // final data.
            data.AddResult(_calcName, _result);
            data.AddAllPeaksResult(_calcName, dataProvider.AllPeaksToResult);

            if (isNeedHistory)
            {
                Export2History(data, dataProvider, calcName);
            }

            return reportSection;
        }


        #region Input chromatograms

        /// <summary>
        /// Lists the package's chromatogram file names. It returns null when no InputData
        /// calculation exists, when that calculation is active, or when the main chromatogram
        /// number is 0.
        /// </summary>
        private static ReportSubSection InputChromatograms(CombineData data, CombineSettings settings)
        {
            // Неактивен InputData
            var inputData =
                settings.Calculations.FirstOrDefault(c => c.Id == "InputData");
            if (inputData == null || inputData.IsActive) return null;

            if (data.Package.Chromatogram.Number == 0)
                return null;

            var subSection = new ReportSubSection
            {
                Id = "CalcChr",
                Name = Resources.Gost31371InputChromatograms,
                Messages = new Cells(),
                IsNumerableMessages = false
            };
            // File names are taken after removing the provider prefix, one message per
            // chromatogram.
            foreach (string s in
                data.Package.AllChromatograms.Select(c => Path.GetFileName(Utils.UnPrefix(c.Provider))))
            {
                subSection.Messages.AddCell(s, "R");
            }

            return subSection;
        }

        #endregion
    }

}
