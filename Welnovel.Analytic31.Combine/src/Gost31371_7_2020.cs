/*
 * Builds one report section for the ГОСТ 31371.7-2020 gas composition calculation and provides its
 * default parameter set. DefaultSettings declares the parameters, and GetReportSection reads them
 * back by the same names. GetReportSection collects peaks from four sources: the analysed sample,
 * calibration chromatograms, control chromatograms and linearity-check chromatograms. It attaches
 * reference data to them, packs them into a Gost31371DataProvider and runs the Gost31371_7_2020ex
 * calculation steps in a fixed order. Afterwards it appends report subsections according to the
 * mode and the chosen report sections, and stores the results in data. The static _result and
 * _calcName are reset at the start of every GetReportSection call and read throughout it.
 */
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.Combine.Base;
using Welnovel.Analytic31.Combine.Properties;
using Welnovel.Chromatogram.Model;
using Welnovel.Reference;
using Welnovel.Reference.Dialog;
using Welnovel.Reference.Helpers;
using Welnovel.ReportHelper;
using Welnovel.TemperatureFractions.Processor;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Welnovel.Analytic31.Combine.Calculations
{
    /// <summary>
    /// ГОСТ 31371_7-2020
    /// </summary>
    public partial class Gost31371_7_2020
    {
        /// <summary>
        /// Идентификатор отчета
        /// </summary>
        public const string Id = "Gost31371_7_2020";

        /// <summary>
        /// Ожидаемый хэш-код для данного файла
        /// </summary>
        public const string HashSigned = "785f319ac4379775d37162131f6bc771";

        /// <summary>
        /// Имя файла библиотеки отчета
        /// </summary>
        public const string DllName = "Welnovel.Analytic31.Gost31371_7_2020.dll";

        /// <summary>
        /// Name of the parameter that holds the chosen uncertainty handling. DefaultSettings uses
        /// it, and GetReportSection reads it back and passes it to Gost31371_7_2020ex as the enum's
        /// name string.
        /// </summary>
        public const string UncertOutOfRange = "Gost31371UncertOutOfRange";

        public const string MsgExistUnacceptable = "Gost31371_7_2020MsgExistUnacceptable";
        public const string MsgIncorrectNormalization = "Gost31371_7_2020MsgIncorrectNormalization";
        public const string MsgUncertNotCalc = "Gost31371_7_2020MsgUncertNotCalc";
        public const string MsgMainPeakUncertNotCalc = "Gost31371_7_2020MsgMainPeakUncertNotCalc";
        public const string MsgMeasuredConcOutOfRange = "Gost31371_7_2020MsgMeasuredConcOutOfRange";
        public const string MsgNotEnoughCalibrationLevels = "Gost31371_7_2020MsgNotEnoughCalibrationLevels";
        public const string MsgCalcMethodAForce = "Gost31371_7_2020MsgCalcMethodAForce";
        public const string MsgMainConcentrationError = "Gost31371_7_2020MsgMainConcentrationError";

        public const string Uk = "Gost31371_7_2020Uk";
        public const string Ub = "Gost31371_7_2020Ub";
        public const string UkRef = "Gost31371_7_2020UkRef";
        public const string UbRef = "Gost31371_7_2020UbRef";
        public const string MaxRef = "Gost31371_7_2020MaxRef";
        public const string MinRef = "Gost31371_7_2020MinRef";

        public const string RangeNormRef = "Gost31371_7_2020RangeNormRef";

        public const string MainComponent = "Gost31371_7_2020MainComponent";


        /// <summary>
        /// Private parameter names. GetValue looks up settings by these string values, not by the
        /// constant identifiers, so changing a value makes the lookup fall back to its default.
        /// </summary>
        private const string Gost31371C6Group = "Gost31371C6Group";
        private const string CalibrationFactor = "CalibrationFactor";
        private const string RangeNorm = "RangeNorm";
        private const string CalibrationControlIncorrect = "CalibrationControlIncorrect";
        /// <summary>
        /// The identifier and its value differ. The stored parameter name is the value
        /// "Gost31371CheckLinearity".
        /// </summary>
        private const string Gost31371CheckLinearityChromatograms = "Gost31371CheckLinearity";
        private const string Gost31371ControlChromatograms = "Gost31371ControlChromatograms";
        private const string Gost31371Round = "Gost31371Round";
        private const string C6Plus = "c6+";
        private const string SumConcOutOfRange = "SumConcOutOfRange";

        private const string AnalysisMethod = "Gost31371AnalysisMethod";

        private const string Gost31371CompositionInCustomFormatKey = "Gost31371CompositionInCustomFormat";

        /// <summary>
        /// Created anew in each GetReportSection call. It is filled with graduation data and handed
        /// to data.AddResult only when the call reaches its end.
        /// </summary>
        private static Gost31371Result _result;
        /// <summary>
        /// Set from the calcName argument at the start of each GetReportSection call. It selects
        /// which calculation entry in settings.Calculations all parameter reads use.
        /// </summary>
        private static string _calcName;

        /// <summary>
        /// Получить настройки по умолчанию
        /// </summary>
        /// <returns></returns>
        public static CalculationSettings DefaultSettings()
        {
            // Version 13 and the parameter order define the default entry. Every Name here must
            // match the name GetReportSection passes to GetValue. "CommonRounding" uses the .NET
            // format string "F4", which means fixed-point with four decimals.
            CalculationSettings settings = new CalculationSettings
                {
                    Id = Id,
                    Version = 13,
                    IsActive = true,
                    IsEnabled = true,
                    Parameters = new System.Collections.ObjectModel.ObservableCollection<Parameter>
                                     {
                                            new Parameter
                                                {
                                                    // The default value Resources.CommonEmbedded is also
                                                    // the value GetReportSection compares against when
                                                    // it decides whether to build a reference file path.
                                                    Name = "CommonReference",
                                                    IsLock = true, Action = ActionId.SelectFile,
                                                    Value = Resources.CommonEmbedded
                                                },
                                            new Parameter
                                                {
                                                    Name = "CompositionOrCalibration",
                                                    Value = CompositionOrCalibration.Composition
                                                },
                                            new Parameter
                                                {
                                                    Name = AnalysisMethod,
                                                    Value = Gost31371AnalysisMethod.Auto
                                                },
                                            new Parameter
                                                {
                                                    Name = "CommonCalibrationChromatograms",
                                                    Value = "",
                                                    Action = ActionId.SelectChroms,
                                                    IsLock = true
                                                },
                                            new Parameter
                                                {
                                                    Name = Gost31371ControlChromatograms,
                                                    Value = "",
                                                    Action = ActionId.SelectChroms,
                                                    IsLock = true
                                                },

                                            new Parameter
                                                {
                                                    Name = Gost31371CheckLinearityChromatograms,
                                                    Value = "",
                                                    Action = ActionId.SelectChroms,
                                                    IsLock = true
                                                },
                                            new Parameter
                                                {
                                                    Name = Gost31371C6Group,
                                                    Value = false
                                                },
                                            new Parameter
                                                {
                                                    Name = "CommonRounding", Value = "F4",
                                                    Action = ActionId.SelectNumberFormat,
                                                    IsLock = true
                                                },
                                            new Parameter
                                                {
                                                    Name = Gost31371CompositionInCustomFormatKey,
                                                    Value = Gost31371CompositionInCustomFormat.None
                                                },
                                            new Parameter
                                                {
                                                    Name = UncertOutOfRange,
                                                    Value = Gost31371UncertOutOfRange.AnnexA
                                                },
                                            new Parameter
                                                {
                                                    Name = "CommonReportSections",
                                                    Value = Resources.CommonReportShowAll,
                                                    Values = new List<string>
                                                                {
                                                                    Resources.Gost31371InputData,
                                                                    Resources.CommonCalibrationChromatograms,
                                                                    Resources.Gost31371StandardSampleInfo,
                                                                    Resources.Gost31371CalibrationFunctions,
                                                                    Resources.Gost31371CalibrationFactorsAcceptability,
                                                                    Resources.Gost31371CalibrationDependenciesAcceptability,
                                                                    Resources.Gost31371R2Acceptability,
                                                                    Resources.Gost31371StandardAndSampleСompliance,
                                                                    Resources.Gost31371CalibrationControl,
                                                                    Resources.Gost31371AccuracyControl
                                                                },
                                                    Action = ActionId.SelectListItemsIgnoreIsActive
                                                },
                                            new Parameter
                                                {
                                                    Name = "CommonNewPdfPage",
                                                    Value = true
                                                }

                                    }
                };
            return settings;
        }


        /// <summary>
        /// Получить отчет по компоненту
        /// </summary>
        /// <param name="data"></param>
        /// <param name="settings"></param>
        /// <param name="calcName"></param>
        /// <returns></returns>
        public static ReportSection GetReportSection(CombineData data, CombineSettings settings, string calcName)
        {
            // Both static fields are overwritten here, so any state from a previous call is
            // discarded before any work starts.
            _calcName = calcName;
            _result = new Gost31371Result();
            // The Key of the returned pair decides whether the calculation proceeds at all. Its
            // Value cell carries the text shown when it does not.
            KeyValuePair<bool, Cell> hashResult = CombineHelper.Md5Hash(Gost31371_7_2020.DllName, Gost31371_7_2020.HashSigned);
            // The section starts with one subsection that has an empty Messages collection, so
            // that an early failure has a place to put its error.
            var section = new ReportSection
            {
                Id = Gost31371_7_2020.Id,
                Name = CombineHelper.GetName(_calcName),
                IsNewPdfPage = Base.CombineBase.IsNewPage(settings.Calculations, _calcName),
                SubSections = new List<ReportSubSection>
                                {
                                    new ReportSubSection
                                        {
                                            Messages = new Cells()
                                        }
                                },
                Messages = new Cells()
            };
            // On failure the section is returned with only that message. No result is stored in
            // data and no history is exported.
            if (!hashResult.Key)
            {
                var subSections = section.SubSections;
                // The null-conditional chain adds nothing when SubSections is null or empty.
                subSections?.FirstOrDefault()?.Messages.AddCellError(hashResult.Value.Value?.ToString());
                return section;
            }

            // In Calibration mode no sample peaks are gathered (an empty list is used instead),
            // and all composition-only report subsections are skipped.
            CompositionOrCalibration convertOperation = Base.CombineBase.GetValue(settings.Calculations, _calcName, "CompositionOrCalibration", CompositionOrCalibration.Composition);
            bool isComposition = convertOperation == CompositionOrCalibration.Composition;

            // The Auto flag goes to the data provider as is, and to
            // Gost31371IndividualParametersInGroups negated.
            var calcMethodValue = Base.CombineBase.GetValue(settings.Calculations, _calcName, AnalysisMethod, Gost31371AnalysisMethod.Auto);
            var isCalcMethodAuto = calcMethodValue == Gost31371AnalysisMethod.Auto;

            var isNeedSaveHistory = CombineHelper.IsNeedSaveHistory(settings.Calculations);

            // These are the chromatograms chosen in "CommonCalibrationChromatograms".
            // isCalibrationExist is true when at least one of them has a concentration standard.
            var additionalChromatograms = Base.CombineBase.GetAdditionalChromatograms(settings.Calculations, data, _calcName, "CommonCalibrationChromatograms");
            bool isCalibrationExist = additionalChromatograms.Any(c => CombineHelper.IsConcStandardExist(c));
            // Graduation needs all three conditions: history saving is on, the current
            // chromatogram's Number is among the calibration chromatograms, and there are at least
            // three of them. For example, two calibration chromatograms that include the current
            // one give false.
            _result.IsGraduation = isNeedSaveHistory && additionalChromatograms.Any(ch => ch.Number == data.Package.Chromatogram.Number) && additionalChromatograms.Count() >= 3;

            if (_result.IsGraduation)
            {
                // This is the file name of the current chromatogram's provider after UnPrefix. The
                // loop below compares each calibration chromatogram's name against it to mark the
                // main one.
                _result.ChromatogramId = Path.GetFileName(Utils.UnPrefix(data.Package.Chromatogram.Provider));
                foreach (var chrom in additionalChromatograms)
                {
                    // Each history entry gets fixed values: Number2 = 0, InjectionType = 1 and
                    // ErrorType = 0. A null sample name or sampling place becomes "".
                    var chromatogram = new Gost31371ChromatogramForNatGasHistory()
                    {
                        ChromatogramId = Path.GetFileName(Utils.UnPrefix(chrom.Provider)),
                        Project = data.Project,
                        InjectionDate = chrom.AnalyseDate,
                        Number1 = chrom.Number,
                        Number2 = 0,
                        Sample = chrom.Sample.Name ?? "",
                        SamplingPlace = chrom.Sample.SamplingPlace ?? "",
                        InjectionType = 1,
                        Warnings = new StringBuilder(),
                        ErrorType = 0,
                        IsMainInPackage = false
                    };
                    // Only the calibration chromatogram whose file name equals the current one is
                    // flagged as main in the package.
                    if (_result.ChromatogramId == chromatogram.ChromatogramId)
                    {
                        chromatogram.IsMainInPackage = true;
                    }

                    // The value is read again on each iteration with the same arguments, so every
                    // entry gets the same reference choice.
                    var refData = Base.CombineBase.GetValue(settings.Calculations, calcName, "CommonReference", Resources.CommonEmbedded);
                    if (refData != Resources.CommonEmbedded)
                    {
                        // A non-embedded reference is recorded as a path built from the References
                        // folder, a fixed subfolder and the selected name. With the embedded
                        // reference, RefData is not set.
                        chromatogram.RefData = Path.Combine(Analytic3DataPath.References, "Gost31369_2021", refData);
                    }
                    _result.Chromatograms.Add(chromatogram);
                }
            }


            // Linearity checking counts as selected when its parameter string is non-empty.
            var checkLinearity = Base.CombineBase.GetValue(settings.Calculations, _calcName, Gost31371CheckLinearityChromatograms, "") != "";
            // The non-short-circuit & evaluates both operands, which gives the same result here.
            // The calculation stops only when there is no calibration standard and no linearity
            // selection.
            if (!isCalibrationExist & !checkLinearity)
            {
                section.Messages.AddCellError(Resources.CommonCalibrationChromatogramsNotSelect);
                return section;
            }

            // The same alternative name list is passed to every GetReferenceData call below.
            string[] altStandardNames = new[] { "Formula" };

            // All four peak sets follow the same sequence: gather peaks, apply
            // ZeroConcentrationFilter when null components are not to be output, then attach
            // reference data. The filter is applied before reference data is attached.
            var allPeaks = DataPreparation.GetAllPeaks(additionalChromatograms, settings);
            if (!DataPreparation.IsOutputNullComponents)
            {
                ZeroConcentrationFilter(allPeaks);
            }
            CombineHelper.GetReferenceData(data, settings.Calculations, Gost31371_7_2020.Id, _calcName, altStandardNames, allPeaks, true);

            // The variable names are swapped here. checkLinearityChromatograms holds the control
            // chromatograms, and allCheckLinearityChromatograms holds the linearity-check ones.
            var checkLinearityChromatograms = Base.CombineBase.GetAdditionalChromatograms(settings.Calculations, data, _calcName, Gost31371ControlChromatograms);
            var allCheckLinearityChromatograms = Base.CombineBase.GetAdditionalChromatograms(settings.Calculations, data, _calcName, Gost31371CheckLinearityChromatograms);
            // Sample peaks come from the analysed data filtered by ChromFilter.Index, and only in
            // Composition mode.
            var allSamplePeaks = isComposition ? DataPreparation.GetAllPeaks(data, settings, ChromFilter.Index) : new List<PeakWrapper>();
            if (!DataPreparation.IsOutputNullComponents)
            {
                ZeroConcentrationFilter(allSamplePeaks);
            }
            CombineHelper.GetReferenceData(data, settings.Calculations, Gost31371_7_2020.Id, _calcName, altStandardNames, allSamplePeaks, true);

            var allCheckLinearityPeaks = DataPreparation.GetAllPeaks(checkLinearityChromatograms, settings);
            if (!DataPreparation.IsOutputNullComponents)
            {
                ZeroConcentrationFilter(allCheckLinearityPeaks);
            }
            CombineHelper.GetReferenceData(data, settings.Calculations, Gost31371_7_2020.Id, _calcName, altStandardNames, allCheckLinearityPeaks, true);

            var allCheckMethod2Peaks = DataPreparation.GetAllPeaks(allCheckLinearityChromatograms, settings);
            if (!DataPreparation.IsOutputNullComponents)
            {
                ZeroConcentrationFilter(allCheckMethod2Peaks);
            }
            CombineHelper.GetReferenceData(data, settings.Calculations, Gost31371_7_2020.Id, _calcName, altStandardNames, allCheckMethod2Peaks, true);

            // Formulas are assigned by name across all four sets at once, after reference data is
            // attached and before the C6 composition check.
            ChemFormulaInfo.SetFormulaByName(allSamplePeaks, allPeaks, allCheckLinearityPeaks, allCheckMethod2Peaks);
            // A failed C6 composition check stops the calculation before any calculation step
            // runs.
            if (!IsCompositionWithC6Correсt(allSamplePeaks))
            {
                section.Messages.AddCellError(Resources.Gost31371CompositionWithC6UnCorreсt);
                return section;
            }

            // проверка пройдена
            var uncertOutOfRange = Base.CombineBase.GetValue(settings.Calculations, _calcName, UncertOutOfRange, Gost31371UncertOutOfRange.AnnexA);
            // This static property is set before any of the calculation calls below run.
            Gost31371_7_2020ex.UncertOutOfRange = uncertOutOfRange.ToString();

            // A non-empty name turns on IsMethaneByDifference and becomes MainPeakName.
            var mainPeakName = GetMethaneByDifference(data);
            // The provider carries the four peak sets and the empty lists that the calculation
            // steps fill. MethaneName is the first sample peak that is a reference synonym of
            // "метан", or "" if there is none.
            var dataProvider = new Gost31371DataProvider
                               {
                                   AllPeaks = allSamplePeaks,
                                   AllCalibratedPeaks = allPeaks,
                                   AllControlPeaks = allCheckLinearityPeaks,
                                   AllCheckLinearityPeaks = allCheckMethod2Peaks,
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
                                   IsCalcMethodAuto = isCalcMethodAuto,
                                   IsMethaneByDifference = !string.IsNullOrEmpty(mainPeakName),
                                   MainPeakName = mainPeakName,
                                   MethaneName = allSamplePeaks.FirstOrDefault(p => Base.CombineBase.IsRefSynonim(data, Id, "метан", p.Name))?.Name ?? "",
                                   Round = Base.CombineBase.GetRoundFormat(settings.Calculations, _calcName),

                                   AnalysedPeakIndividualParameters = new Gost31371IndividualParametersInGroups(data, Gost31371_7_2020.Id, allSamplePeaks, allPeaks, !isCalcMethodAuto)
                               };

            // The order matters: methods per peak, then calibrated peaks for A/B, then A/B
            // concentrations twice (flag false, then true), then the V calibrated set.
            // Concentrations are computed for the calibration, sample and control peaks. The
            // sample call also passes the AnalysedToCalibration mapping.
            Gost31371_7_2020ex.GetPeakMethods(data, dataProvider);
            Gost31371_7_2020ex.GetCalibratedPeaksMethodAorB(data, settings, additionalChromatograms, dataProvider.AllCalibratedPeaks);
            Gost31371_7_2020ex.CalcConcentrationMethodAorB(data, settings, dataProvider, false);
            Gost31371_7_2020ex.CalcConcentrationMethodAorB(data, settings, dataProvider, true);
            // расчет V
            var allCalibratedPeaks1 = Gost31371_7_2020ex.GetCalibratedPeaksMethodV(data, dataProvider.AllCalibratedPeaks);
            Gost31371_7_2020ex.CalcConcentrationMethodV(data, dataProvider.AllCalibratedPeaks, allCalibratedPeaks1, false, null);
            Gost31371_7_2020ex.CalcConcentrationMethodV(data, dataProvider.AllPeaks, allCalibratedPeaks1, false, dataProvider.AnalysedPeakIndividualParameters.AnalysedToCalibration);
            Gost31371_7_2020ex.CalcConcentrationMethodV(data, dataProvider.AllControlPeaks, allCalibratedPeaks1, true, null);
            // Concentrations are checked and corrected on the ungrouped sample peaks before
            // grouping. The grouping that follows therefore works on corrected values.
            Gost31371_7_2020ex.ConcCheckAndCorrection(data, _calcName, dataProvider.AllPeaks, true);
            // Sample and control peaks are replaced by their grouped lists, while
            // AllCalibratedPeaks stays ungrouped. Both uncertainty calls run on the grouped lists.
            dataProvider.AllPeaks = DataPreparation.GetAllGruppedPeaks(dataProvider.AllPeaks, DataPreparation.IsAverageWithoutZero);
            dataProvider.AllControlPeaks = DataPreparation.GetAllGruppedPeaks(dataProvider.AllControlPeaks, DataPreparation.IsAverageWithoutZero);
            Gost31371_7_2020ex.CalcUncertainty(data, dataProvider, true);
            Gost31371_7_2020ex.CalcUncertainty(data, dataProvider, false);

            // The reference-component check and the settings summary always come first, ahead of
            // any conditional subsection.
            section.AddSubSection(CombineHelper.CheckRefComponents(settings, Id, _calcName, dataProvider.AllPeaks, dataProvider.AllCalibratedPeaks, dataProvider.AllControlPeaks));
            section.AddSubSection(CombineHelper.GetCalculationSettingsForReport(settings, _calcName, "CommonCalibrationChromatograms", Gost31371ControlChromatograms, Gost31371CheckLinearityChromatograms));

            var messages = InputChromatograms(data, settings);
            section.AddSubSection(messages);

            if (isComposition & isCalibrationExist)
            {
                CombineHelper.AddSubSection(section, CalcAllConcentrations(data, settings, dataProvider, allCalibratedPeaks1), settings, _calcName, Resources.Gost31371InputData);
            }

            // The calibration chromatogram list is added regardless of mode.
            // CombineHelper.AddSubSection receives the section name, which is used to decide its
            // visibility.
            CombineHelper.AddSubSection(section, ChromatogramList(additionalChromatograms, Resources.CommonCalibrationChromatograms, "GradChr"), settings, _calcName, Resources.CommonCalibrationChromatograms);

            string parameterReportSections = Base.CombineBase.GetValue(settings.Calculations, _calcName, "CommonReportSections", Resources.CommonReportShowAll);
            // Show-all is recognised both by the localized resource text and by the raw key
            // "CommonReportShowAll".
            bool isShowAllReportItems = parameterReportSections == Resources.CommonReportShowAll || parameterReportSections == "CommonReportShowAll";
            // A section is collapsed when show-all is off and its name does not appear in the
            // parameter string. Contains is a plain substring test on that string.
            var hideIfExpandable = !isShowAllReportItems && !parameterReportSections.Contains(Resources.Gost31371StandardSampleInfo);
            // StandardSampleInfo returns either null or a list of subsections, which are added in
            // order.
            var allSubSections = StandardSampleInfo(data, additionalChromatograms, dataProvider, hideIfExpandable);
            if (allSubSections != null)
            {
                foreach (var subSection in allSubSections)
                {
                    section.AddSubSection(subSection);
                }
            }

            // Расчет по B
            if (isCalibrationExist)
            {
                CombineHelper.AddSubSection(section, CalcFunctionsMethodAorB(data, dataProvider, settings), settings, _calcName, Resources.Gost31371CalibrationFunctions);

                hideIfExpandable = !isShowAllReportItems && !parameterReportSections.Contains(Resources.Gost31371CalibrationFactorsAcceptability);
                section.AddSubSection(CalibrationFactorsAcceptabilityMethodAorB(settings, additionalChromatograms, dataProvider, hideIfExpandable));

                // Расчет по V
                CombineHelper.AddSubSection(section, CalcFunctionsMethodV(data, dataProvider, settings, allCalibratedPeaks1), settings, _calcName, Resources.Gost31371CalibrationFunctions);

                // Расчет по V
                hideIfExpandable = !isShowAllReportItems && !parameterReportSections.Contains(Resources.Gost31371CalibrationDependenciesAcceptability);
                section.AddSubSection(CalibrationFactorsAcceptabilityMethodV(dataProvider, settings, hideIfExpandable));
            }

            // The linearity chromatogram list is added when linearity is selected. The R2 section
            // additionally needs its report item to be enabled.
            if (checkLinearity)
            {
                CombineHelper.AddSubSection(section, ChromatogramList(allCheckLinearityChromatograms, Resources.Gost31371R2Acceptability, "LinearChr"), settings, _calcName, Resources.Gost31371R2Acceptability);
                if (CombineHelper.IsShowReportItem(settings, _calcName, Resources.Gost31371R2Acceptability))
                {
                    section.AddSubSection(R2Acceptability(data, dataProvider));
                }
            }

            // Composition subsections need Composition mode and at least one sample peak. The &
            // evaluates both operands.
            if (isComposition & allSamplePeaks.Count > 0)
            {
                // контрольная хроматограмма при выборе расчета состава
                hideIfExpandable = !isShowAllReportItems && !parameterReportSections.Contains(Resources.Gost31371CalibrationControl);
                // A null result means there is no control chromatogram. In that case neither the
                // control list nor the control section is added.
                var calibrationControl = CalibrationControl(data, dataProvider, hideIfExpandable, allCalibratedPeaks1);
                if (calibrationControl != null)
                {
                    // контрольная хроматограмма есть
                    section.AddSubSection(ChromatogramList(checkLinearityChromatograms, Resources.Gost31371CalibrationControl, "CtrlChr"));
                    section.AddSubSection(calibrationControl);
                }

                if (isCalibrationExist)
                {
                    // проверка на соответсвия содержания каждого компонента в пробе и всех калибратоках - расчет по B
                    CombineHelper.AddSubSection(section, StandardAndSampleСompliance(data, settings, dataProvider), settings, _calcName, Resources.Gost31371StandardAndSampleСompliance);

                    // газовый состав - Расчет по B
                    var isMethodBAndExistC7Higher = dataProvider.AnalysedPeakIndividualParameters.IsMethodBAndExistC7Higher;
                    section.AddSubSection(GasComposition(data, settings, dataProvider, isMethodBAndExistC7Higher, allCalibratedPeaks1));

                    // custom formatting
                    if (Base.CombineBase.GetValue(settings.Calculations, _calcName, Gost31371CompositionInCustomFormatKey, Gost31371CompositionInCustomFormat.None) != Gost31371CompositionInCustomFormat.None)
                    {
                        section.AddSubSection(new ReportSubSection
                                              {
                                                  Html = "<hr class=\"end\" align=\"left\"/>"
                                              });
                        var subSection = GasCompositionCustom(data, settings, dataProvider, isMethodBAndExistC7Higher, allCalibratedPeaks1);
                        if (subSection != null)
                        {
                            foreach (var subSection1 in subSection)
                            {
                                section.AddSubSection(subSection1);
                            }
                        }
                    }
                    // Accuracy control may return null, in which case nothing is added.
                    var accucaryControl = AccuracyControl(data, dataProvider, allCalibratedPeaks1);
                    if (accucaryControl != null)
                    {
                        CombineHelper.AddSubSection(section, accucaryControl, settings, _calcName, Resources.Gost31371AccuracyControl);
                    }
                }
            }

            // Errors collected during the calculation are appended after all subsections.
            CombineHelper.AddErrors2ReportSection(data, _calcName, section, true);

            // вывод тестовых данных
            Base.CombineBase.OutputTestData(data, settings.IsTestMode, dataProvider.AllPeaks, Gost31371_7_2020.Id);
            Base.CombineBase.OutputTestData(data, settings.IsTestMode, dataProvider.AllCalibratedPeaks, Gost31371_7_2020.Id, "Calibration");
            Base.CombineBase.OutputTestData(data, settings.IsTestMode, dataProvider.AllControlPeaks, Gost31371_7_2020.Id, "Control");

            // AllPeaksToResult started empty in the provider and holds whatever the calculation
            // steps added to it.
            data.AddResult(_calcName, _result);
            data.AddAllPeaksResult(_calcName, dataProvider.AllPeaksToResult);
            if (isNeedSaveHistory)
            {
                // History export runs last, after the results are stored. It uses the calcName
                // argument, which equals _calcName.
                Export2History(data, dataProvider, calcName);
            }
            return section;
        }

        /// <summary>
        /// Returns null, so no chromatogram list is shown, when the "InputData" calculation entry
        /// is missing or active, or when the current chromatogram's Number is 0.
        /// </summary>
        private static ReportSubSection InputChromatograms(CombineData data, CombineSettings settings)
        {
            // хроматограммы 
            var setting = settings.Calculations.FirstOrDefault(c => c.Id == "InputData");
            if (setting == null || setting.IsActive)
            {
                return null;
            }

            if (data.Package.Chromatogram.Number == 0)
            {
                return null;
            }

            var subSection = new ReportSubSection
            {
                Id = "CalcChr",
                Name = Resources.Gost31371InputChromatograms,
                Messages = new Cells(),
                IsNumerableMessages = false
            };

            // Lists the file name of every chromatogram in the package, each as a cell with the
            // "R" argument, unnumbered.
            foreach (var name in data.Package.AllChromatograms.Select(c => Path.GetFileName(Utils.UnPrefix(c.Provider))))
            {
                subSection.Messages.AddCell(name, "R");
            }

            return subSection;
        }
    }
}
