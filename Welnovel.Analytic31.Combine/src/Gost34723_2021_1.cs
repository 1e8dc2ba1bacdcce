/*
 * Builds one report section for a chromatographic sulfur-compound calculation. GetReportSection
 * first checks the calculation library's MD5 hash and reads the group's settings into a
 * GostP53367Settings_1 object through CreateSettingsObject. It tags chromatograms by purpose and
 * hands the numeric work (regression, uncertainties, discrepancies, sulfur sums, signal/noise,
 * resolution) to Gost34723_2021ex_1. The private builders then turn those results into report
 * subsections. The static fields _calcName, _usedPeaks and _allIndividualPeaks are written by
 * GetReportSection and read by later steps, so _calcName must be assigned before any settings
 * lookup. Acceptability flags and the error-component list from the calibration tables feed the
 * conclusion and the red highlighting in the sulfur tables.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Welnovel.Analytic31.Combine.Base;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.DataProcess;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;
using Welnovel.Reference;
using Welnovel.ReportHelper;
using Welnovel.Analytic31.Combine.Properties;

namespace Welnovel.Analytic31.Combine.Calculations
{
    /// <summary>
    /// ГОСТ 34723-2021 Газ горючий природный, смеси газов углеводородных сжиженных и смеси этих газов с воздухом. 
    /// Определение содержания сероорганических соединений и сероводорода методом газовой хроматографии
    /// </summary>
    public class Gost34723_2021_1
    {
        /// <summary>
        /// Уникальный идентификатор расчёта
        /// </summary>
        public const string Id = "Gost34723_2021_1";

        /// <summary>
        /// Ключ настройки коэффициента пересчёта
        /// </summary>
        public const string Gost34723RoundD = "Gost34723ConversionFactor";

        /// <summary>
        /// MD5 хэш dll расчета
        /// </summary>
        public const string HashSigned = "6333c1283c66a484132f3868971dd315";

        /// <summary>
        /// Имя файла dll, из которого взят расчет
        /// </summary>
        public const string DllName = "Welnovel.Analytic31.Gost34723_2021_e1.dll";

        /// <summary>
        /// Использовать ли логарифмическое уравнение
        /// </summary>
        public const string Gost34723NeedLogEquationConst = "Gost34723NeedLogEquation";

        /// <summary>
        /// Ключ настройки типа расчета
        /// </summary>
        private const string CommonCalculationConst = "CommonCalculation";

        /// <summary>
        /// Выполнять ли вычисления по контрольному образцу
        /// </summary>
        private const string Gost34723IsNeedCalcTryConst = "Gost34723IsNeedCalcTry";
        
        /// <summary>
        /// Константа для обозначения хроматограмм с нулевым сигналом
        /// </summary>
        private const string Gost34723ZeroSignalChrom = "Gost34723ZeroSignalChrom";

        /// <summary>
        /// Константа для обозначения каналов для оценки шума в интервале рабочих измерений
        /// </summary>
        private const string Gost34723EvaluateOmrChroms = "Gost34723EvaluateOmrChroms";

        /// <summary>
        /// Будет ли вычисляться разрешение пиков
        /// </summary>
        private const string Gost34723IsNeedCalcResolutionConst = "Gost34723IsNeedCalcResolution";

        /// <summary>
        /// Константа с текстом настройки давления
        /// </summary>
        private const string Gost34723PressureConst = "Gost34723Pressure";

        /// <summary>
        /// Константа с текстом настройки температуры
        /// </summary>
        private const string Gost34723TemperatureConst = "Gost34723Temperature";

        /// <summary>
        /// Константа с текстом для проведения расчетов концентрации серосодержащих соединений
        /// </summary>
        private const string CurrentCalcSulfur = "SulfurCalc";

        /// <summary>
        /// Константа с текстом для проведения контроля градуировочных зависимостей
        /// </summary>
        private const string CurrentCalcGradControl = "GradControlCalc";
        
        /// <summary>
        /// Ключ extra-параметра шума
        /// </summary>
        private const string NoiseConst = "Noise";

        /// <summary>
        /// Ключ extra-параметра интервала шума
        /// </summary>
        private const string NoiseIntervalConst = "NoiseIntervalConst";

        /// <summary>
        /// Ключ и группа extra-параметра отношения сигнал/шум
        /// </summary>
        private const string SignalNoiseCalcConst = "SignalNoiseCalc";

        /// <summary>
        /// Идентификатор разделов оценки отношения сигнал/шум
        /// </summary>
        private const string SignalNoiseConst = "SignNoise";

        /// <summary>
        /// Константа для обозначения таблицы зависимости концентации и площади
        /// </summary>
        private const string TypeCalibrationDependenciesConst = "GradEq";

        /// <summary>
        /// Константа для обозначения таблицы проверки приемлемости градуировки
        /// </summary>
        private const string CheckingAcceptabilityGraduationAllConst = "GradCtrl";

        /// <summary>
        /// Константа для обозначения информации о калиброчном образце
        /// </summary>
        private const string CalibrationSampleInfoConst = "GradConc";

        /// <summary>
        /// Константа для обозначения контрольного опыта
        /// </summary>
        private const string CalcTryConst = "Ctrl";

        /// <summary>
        /// Константа для обозначения дополнительного состава
        /// </summary>
        private const string CompositionAdditionalConst = "IndCompAdd";

        /// <summary>
        /// Константа для обозначения таблицы серосодержащих соединений и сероводорода
        /// </summary>
        private const string SulfursConst = "IndComp";

        /// <summary>
        /// Константа для обозначения таблицы значений разрешения
        /// </summary>
        private const string PeakResolutionConst = "Resol";

        /// <summary>
        /// Список компонентов, которые будут далее использоаны для вычислений
        /// </summary>
        private static List<Base.PeakWrapper> _usedPeaks;

        /// <summary>
        /// Коллекция всех пиков, используемых в расчете
        /// </summary>
        private static List<Base.PeakWrapper> _allIndividualPeaks;

        /// <summary>
        /// Полный список "калиброванных" пиков (с содержанием калибровочных и определяемых)
        /// </summary>
        private static List<Base.PeakWrapper> _allCalibratedPeaks;

        /// <summary>
        /// Имя группы пиков, которые выбрал пользователь
        /// </summary>
        private static string _calcName;

        /// <summary>
        /// Получает настройки по умолчанию для расчета
        /// </summary>
        public static CalculationSettings DefaultSettings()
        {
            // The group parameters (calibration, noise and zero-signal chromatograms) start as
            // empty strings and are filled when the user picks groups. Some defaults here differ
            // from the fallbacks used in CreateSettingsObject, for example CommonCalculation falls
            // back to calibration control there.
            return new CalculationSettings
            {
                Id = Id,
                Version = 2,
                IsActive = true,
                IsEnabled = true,
                Parameters = new ObservableCollection<Parameter>
                {
                    new Parameter {Name = "CommonReference", IsLock = true, Action = ActionId.CommonReferenceSimpleNew, Value = Properties.Resources.CommonEmbedded},
                    new Parameter {Name = CommonCalculationConst, Value = Gost34723CalculateType.SulfurContainingComponents},
                    new Parameter {Name = "CommonCalibrationChromatograms", Value = "", Action = ActionId.Group, IsLock = true},
                    new Parameter {Name = Gost34723NeedLogEquationConst, Value = false},
                    new Parameter {Name = "CommonConcUnit", Value = Properties.Resources.Gost34723ConcUnit, IsLock = true},
                    new Parameter {Name = Gost34723PressureConst, Value = 101.325, IsLock = true},
                    new Parameter {Name = Gost34723TemperatureConst, Value = Gost34723TemperatureToken.C20, IsLock = true},
                    new Parameter {Name = Gost34723IsNeedCalcTryConst, Value = false},
                    new Parameter {Name = Gost34723EvaluateOmrChroms, Value = "", Action = ActionId.Group, IsLock = true},
                    new Parameter {Name = Gost34723ZeroSignalChrom, Value = "", Action = ActionId.Group, IsLock = true},
                    new Parameter {Name = Gost34723IsNeedCalcResolutionConst, Value = false},      //  нужно ли выполнять вычисление разрешения
                    new Parameter {Name = Gost34723RoundD, Value = Gost34723ConversionFactor.None, IsLock = false},
                    new Parameter {Name = "CommonRounding", Action = ActionId.Rounding4Digits, IsLock = true, Value = "F3"},
                    new Parameter {Name = "CommonReportSections", Value = Properties.Resources.CommonReportShowAll, Values = new List<string> {Properties.Resources.Gost34723PassportGradSample, Properties.Resources.Gost34723CheckingTheAcceptabilityOfGraduation, Properties.Resources.Gost34723TypeCalibrationDependencies, Properties.Resources.Gost34723SulfarsTable, Properties.Resources.Gost34723CompositionAdditionalTable}, Action = ActionId.AreaUniqueSelect},
                    new Parameter {Name = "CommonNewPdfPage", Value = true}
                }
            };
        }

        /// <summary>
        /// Возвращает фрагмент отчёта для переданных данных
        /// </summary>
        /// <param name="data">Хранит данные, где из них будет браться колекция пиков и различная информация</param>
        /// <param name="settings">Хранит общие настройки, связанные со всеми расчетами</param>
        /// <param name="calcName">Имя группы колонок</param>
        public static ReportSection GetReportSection(CombineData data, CombineSettings settings, string calcName)
        {
            #region Предварительные действия

            // Must come first, because CreateSettingsObject and the chromatogram-group lookups
            // below read the static _calcName.
            _calcName = calcName;

            // Returns a pair: Key tells whether the hash matched, and Value.Value carries the
            // message shown when it did not.
            var dllCheck = CombineHelper.Md5Hash(DllName, HashSigned);

            // The first subsection is created with an empty Messages collection so that the
            // hash-failure branch has a place to write its error.
            var sectionReport = new ReportSection
            {
                Id = Id,
                Name = CombineHelper.GetName(_calcName),
                IsNewPdfPage = CombineBase.IsNewPage(settings.Calculations, _calcName),
                SubSections = new List<ReportSubSection> { new ReportSubSection { Messages = new Cells()} },
                Messages = new Cells()
            };
            // On a hash mismatch nothing else runs: no peaks are prepared and no results are
            // registered in data.
            if (!dllCheck.Key)
            {
                sectionReport.SubSections?.FirstOrDefault()?.Messages.AddCellError(dllCheck.Value.Value?.ToString());
                return sectionReport;
            }

            // A package whose chromatogram number is 0 passes true, which makes
            // CreateSettingsObject ignore the CommonCalculation setting and use calibration
            // control.
            var gostP53367Settings1 = data.Package.Chromatogram.Number == 0 ? CreateSettingsObject(settings, true) : CreateSettingsObject(settings, false);
            // "R" is treated by every formatter in this class as "print the raw ToString() value",
            // so IsNotRound turns off all rounding.
            if (settings.IsNotRound) gostP53367Settings1.Round = "R";

            // Null groups become "" so that later filters and comparisons on Group see a string;
            // the calibration chromatogram peaks get the same treatment further down.
            foreach (var p in data.AllPeaks) 
            {
                if (p.Group == null) p.Group = "";
            }

            //  Формирование коллекции из всех пиков всех хроматограмм (по выставленным фильтрам)
            var allPeaks = DataPreparation.GetAllPeaks(data, settings, ChromFilter.CalibAndIndef).ToList();
            // Reference fields requested for each peak: formula, molar mass and extras.
            string[] extraKeys = {"Formula", "MolarMass", "Extras"};
            var reference = CombineHelper.GetReference(settings.Calculations, Id, "");
            // Writes reference data into allPeaks; the same call is repeated later for
            // allPeaksCalc, which holds the calibration peaks.
            CombineHelper.GetReferenceData(data, settings.Calculations, Id, _calcName, extraKeys, allPeaks, true);

            sectionReport.AddSubSection(CombineHelper.CheckRefComponents(settings, Id, _calcName, allPeaks));
            // The two chromatogram-group settings are excluded from the printed settings table;
            // their chromatograms are listed in their own subsections.
            sectionReport.AddSubSection(CombineHelper.GetCalculationSettingsForReport(settings, _calcName, new[] {"CommonCalibrationChromatograms", Gost34723EvaluateOmrChroms}));

            //  Формирование списка хроматограмм, которые будут участвовать в расчетах
            var hasOghChromatograms = false;
            // Returns the chromatograms chosen in the CommonCalibrationChromatograms group, or an
            // empty list when none were chosen.
            var oghChromatograms = CombineBase.GetAdditionalChromatograms(settings.Calculations, data, _calcName, "CommonCalibrationChromatograms");
            if (oghChromatograms.Count > 0)
            {
                hasOghChromatograms = true;
                foreach (var oghChrom in oghChromatograms)
                {
                    // Calibration chromatograms are tagged Control; the loop after this one tags
                    // every package chromatogram Analysis, so an object that is in both lists ends
                    // up as Analysis.
                    oghChrom.Purpose = ChromatogramPurpose.Control;
                }
            }
            foreach (var chrom in data.Package.AllChromatograms) 
            {
                chrom.Purpose = ChromatogramPurpose.Analysis;
            }
            // Union drops duplicates, so a chromatogram that is both in the package and in the
            // calibration group appears once in the dependence list.
            var chromatogramsInDependence = data.Package.AllChromatograms.Union(oghChromatograms).ToList();

            //  Получение каналов для оценки шума в интервале рабочих измерений
            var noiserChrom = CombineBase.GetAdditionalChromatograms(settings.Calculations, data, _calcName, Gost34723EvaluateOmrChroms);
            //  Получение каналов с нулевым сигналом
            var zeroSignalChrom = CombineBase.GetAdditionalChromatograms(settings.Calculations, data, _calcName, Gost34723ZeroSignalChrom);

            // noConcChrom and noNoiseChrom are filled by reference in SignalNoiseCalcFunction; a
            // non-empty value is a message that makes SignalNoiseReport print only that text
            // instead of the table.
            var noConcChrom = "";
            var noNoiseChrom = "";

            #endregion

            #region Расчет относительных поправочных коэффициентов

            // Without calibration chromatograms only a prompt to choose them is added; the noise
            // block at the end of the method still runs.
            if (oghChromatograms.Count < 1)
            {
                var subSec = NeedChooseOghChroms();
                if (subSec != null) sectionReport.AddSubSection(subSec);
            }
            else
            {
                foreach (var oghChrom in oghChromatograms)
                {
                    // Only integrable channels are normalized, matching the peaks that GetAllPeaks
                    // collects for the calculation.
                    foreach (var channel in oghChrom.Channels.Where(i => i.IsIntegrable))
                    {
                        foreach (var peak in channel.Peaks)
                        {
                            if (peak.Group == null) peak.Group = "";
                        }
                    }
                }

                // Расчёт регрессионных коэффициентов
                if (hasOghChromatograms)
                {
                    // The last calibration chromatogram in the group's order is taken as the one
                    // whose peaks drive the regression.
                    var oghChromLast = oghChromatograms.Last();
                    _usedPeaks = DataPreparation.GetAllPeaks(oghChromatograms, settings).ToList();
                    // Keeps peaks whose chromatogram number and analysis date both match the last
                    // calibration chromatogram; two chromatograms with the same number but
                    // different dates stay apart.
                    _usedPeaks = _usedPeaks.Where(nChr => nChr.ChromNumber == oghChromLast.Number && nChr.ChromDate == oghChromLast.AnalyseDate).ToList();
                    var analisysExpressionsD = new List<string>();
                    // Unlike _usedPeaks, allPeaksCalc keeps the peaks of every calibration
                    // chromatogram; uncertainties, passport and discrepancy checks work on it.
                    var allPeaksCalc = DataPreparation.GetAllPeaks(oghChromatograms, settings).ToList();

                    var gradKoeffsWrapper2 = Gost34723_2021ex_1.GetGradKoeffsWrapper(allPeaksCalc);
                    // True only when every component reports all of its detectors linear; with an
                    // empty wrapper list All returns true.
                    var needLinearCalc = gradKoeffsWrapper2.All(l => l.DetectorsAreAllLinear);

                    // Fills analisysExpressionsD by reference; it is then passed to
                    // GetReportWrappers1 for the passport table.
                    Gost34723_2021ex_1.CalcRegressionCoefficients(gostP53367Settings1, gradKoeffsWrapper2, chromatogramsInDependence, allPeaksCalc, _usedPeaks, ref analisysExpressionsD, needLinearCalc);

                    CombineHelper.GetReferenceData(data, settings.Calculations, Id, _calcName, extraKeys, allPeaksCalc, true);
                    // Reference data is loaded into allPeaksCalc first because the uncertainty
                    // calculation runs on those peaks.
                    Gost34723_2021ex_1.CalculationUncertainties(allPeaksCalc, gostP53367Settings1.Round, data, reference);

                    var reportPeaksWrappers = Gost34723_2021ex_1.GetReportWrappers1(reference, allPeaksCalc, analisysExpressionsD, gostP53367Settings1.Round, settings.IsNotRound);
                    // Filled by CalcRelativeDiscrepancy; SulfursReport later uses each entry's
                    // Cmin and Cmax to flag concentrations outside the calibrated range.
                    var peakGradRelations = new List<PeakGradRelation_1>();
                    var checkingTheAcceptabilityWrappers = Gost34723_2021ex_1.CalcRelativeDiscrepancy(allPeaksCalc, CurrentCalcGradControl, data, reference, ref peakGradRelations);

                    // The first flag comes from the passport table and the second from the
                    // acceptability table; they are combined after both tables are built.
                    var graduationIsAcceptable = true;      // Приемлимость градуировочной характеристики, если тру, то приемлема
                    var graduationIsAcceptable4 = true;
                    // CombineHelper.AddSubSection receives the settings and group name together
                    // with the title; how it decides to add the list is not visible here.
                    CombineHelper.AddSubSection(sectionReport,OutputChromatograms(oghChromatograms, Properties.Resources.CommonCalibrationChromatograms, "GradChr"), settings, _calcName, Properties.Resources.CommonCalibrationChromatograms);

                    // Both calibration tables append the names of unacceptable components here by
                    // reference. The list is later passed as errorComponents to the sulfur tables,
                    // which paint those components red.
                    var analisysExpressionsDStr = new List<string>();
                    // The passport table is always built so its acceptability flag counts, even
                    // when the section is hidden by CommonReportSections.
                    var calGrad = CalPasportTable(reportPeaksWrappers, ref graduationIsAcceptable, ref analisysExpressionsDStr);
                    if (calGrad != null && gostP53367Settings1.StandardSampleInfoShow) sectionReport.AddSubSection(calGrad);

                    var noGradMessage = "";
                    var outOfRangeComponentsString = "";
                    // Components with NeedShow set to false are joined as "A, B, " to be named in
                    // the conclusion as lacking calibration.
                    foreach (var reportPeaksWrapper in reportPeaksWrappers)
                    {
                        if (reportPeaksWrapper.NeedShow == false) outOfRangeComponentsString += reportPeaksWrapper.Name + ", ";
                    }
                    if (outOfRangeComponentsString != "")
                    {
                        // Two single-character removals strip the trailing ", ", so "A, B, "
                        // becomes "A, B" before it is placed into the resource format string.
                        outOfRangeComponentsString = outOfRangeComponentsString.Remove(outOfRangeComponentsString.Length - 1, 1);
                        outOfRangeComponentsString = outOfRangeComponentsString.Remove(outOfRangeComponentsString.Length - 1, 1);
                        noGradMessage = string.Format(Properties.Resources.Gost34723NoGradComponents, outOfRangeComponentsString);
                    }

                    // As with the passport table, the acceptability table is built regardless of
                    // its visibility so that graduationIsAcceptable4 and the error list are always
                    // updated.
                    var checkingTheAcceptabilityGraduationAll1 = CheckingAcceptabilityGraduationAll(checkingTheAcceptabilityWrappers, gostP53367Settings1.Round ,ref graduationIsAcceptable4, ref analisysExpressionsDStr);
                    if (checkingTheAcceptabilityGraduationAll1 != null && gostP53367Settings1.CheckingTheAcceptabilityOfGraduationShow)
                        sectionReport.AddSubSection(checkingTheAcceptabilityGraduationAll1);

                    // After this line graduationIsAcceptable4 is false if either table failed, and
                    // the loop below also makes it false when any component has entries in
                    // ConcLessList.
                    graduationIsAcceptable4 &= graduationIsAcceptable;      //  Итоговая приемлемость градуировочной характеристики с учетом паспорта образца
                    foreach (var w in checkingTheAcceptabilityWrappers)
                    {
                        if (w.ConcLessList.Count > 0) graduationIsAcceptable4 = false;
                    }
                    // The table text depends on needLinearCalc and NeedLog; it is added only when
                    // that section is selected for display.
                    var typeCalDep1 = TypeCalibrationDependenciesTable(gradKoeffsWrapper2, needLinearCalc, gostP53367Settings1.NeedLog);
                    if (typeCalDep1 != null && gostP53367Settings1.TypeCalibrationDependenciesShow) sectionReport.AddSubSection(typeCalDep1);

                    // GradResults never returns null; the sulfur branch below appends an extra
                    // message to this same subsection.
                    var gradControlResults2 = GradResults(graduationIsAcceptable4, noGradMessage);
                    if (gradControlResults2 != null) sectionReport.AddSubSection(gradControlResults2);

                    // Everything from here to the end of the block runs only in sulfur mode, so in
                    // calibration-control mode the report stops after the conclusion.
                    if (gostP53367Settings1.CurrentCalcString == CurrentCalcSulfur)
                    {
                        // _allIndividualPeaks holds the analysis peaks; all sulfur results,
                        // resolution and the control test are computed from it.
                        _allIndividualPeaks= DataPreparation.GetAllPeaks(data, settings, ChromFilter.CalibAndIndef);

                        // An empty string means the check passed; any other text is added to the
                        // calibration conclusion.
                        var checkCalibrationEquality = Gost34723_2021ex_1.EqualCalibrationCheck(data, _allIndividualPeaks);
                        if (checkCalibrationEquality != "")
                            gradControlResults2.Messages.AddCell(checkCalibrationEquality, "R");

                        _allCalibratedPeaks = DataPreparation.GetAllPeaks(oghChromatograms, settings);        // получение всех пиков градуировочных хроматограмм

                        // The returned calibration peaks are kept for the resolution table, which
                        // pairs them with the analysis peaks.
                        var gradChromPeaks = Gost34723_2021ex_1.PreliminaryWork(data, _allIndividualPeaks);       // предварительные расчеты

                        // Must run before CalculationUncertainties, which works on the same peak
                        // list.
                        Gost34723_2021ex_1.GetAdditionalExtrasExpressions(_allIndividualPeaks, chromatogramsInDependence);

                        Gost34723_2021ex_1.CalculationUncertainties(_allIndividualPeaks, gostP53367Settings1.Round, data, reference);       // расчет неопределенностей
                        
                        // The signal/noise ratio for the analysis peaks needs both analysis
                        // chromatograms and at least one zero-signal chromatogram; otherwise no
                        // ratio extra is written.
                        if (data.Package.AllChromatograms.ToList() != null && zeroSignalChrom != null && data.Package.AllChromatograms.ToList().Count > 0 && zeroSignalChrom.Count > 0)
                        {
                            var chrom = zeroSignalChrom.LastOrDefault();
                            // true selects the mode used for analysis chromatograms here; the
                            // noise block later calls the same function with false and the noise
                            // chromatograms.
                            var peakSignalNoiseList = Gost34723_2021ex_1.SignalNoiseCalcFunction(data.Package.AllChromatograms.ToList(), chrom, settings, true, ref noConcChrom, ref noNoiseChrom);
                            foreach (var compPeak in peakSignalNoiseList)       //  перенос отношения сигнал/шум в пики расчета
                            {
                                foreach (var allCheckPeak in _allIndividualPeaks)
                                {
                                    if (allCheckPeak.Name == compPeak.Name)
                                    {
                                        foreach (var wrapper2 in compPeak.Peaks)
                                        {
                                            // A ratio is copied only onto a peak with the same
                                            // component name and the same chromatogram number; a
                                            // missing extra is copied as NaN.
                                            if (allCheckPeak.ChromNumber == wrapper2.ChromNumber)
                                            {
                                                var noiseRelation = ModelExtension.GetExtraValue(wrapper2.Extras, Id + SignalNoiseCalcConst, double.NaN);
                                                allCheckPeak.Extras.AddOrSet(new Extra {Key = Id + SignalNoiseCalcConst, Group = SignalNoiseCalcConst, Value = noiseRelation});
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        #region Расчёт серосодержащих

                        // Filled by SulfurContainingComponents with expressions for concentrations
                        // outside the range; a non-empty list makes SulfursReport add a range
                        // message.
                        var analisysExpressions1 = new List<string>();

                        var peakObjects = Gost34723_2021ex_1.SulfurContainingComponents(_allIndividualPeaks, _usedPeaks, chromatogramsInDependence, gostP53367Settings1, data, reference, gradKoeffsWrapper2, needLinearCalc, analisysExpressions1);
                        // Duplicates are removed because the same expression can be added once per
                        // chromatogram or peak.
                        analisysExpressions1 = analisysExpressions1.Distinct().ToList();

                        // Lists the analysis chromatograms under their own title before the sulfur
                        // tables.
                        CombineHelper.AddSubSection(sectionReport, OutputChromatograms(data.Package.AllChromatograms.ToList(), Resources.Gost34723SampleChroms, "CalcChr"), settings, _calcName, Properties.Resources.Gost34723SampleChroms);

                        // This count matters in the tables: with fewer than 3 analysis
                        // chromatograms, zero results for hydrogen sulfide and carbonyl sulfide
                        // are flagged as not measured enough times.
                        var calcChromCount = data.Package.AllChromatograms.Count();
                        var allCmidMCertified = false;  // есть ли компоненты с общей серой больше 1
                        var allCommonSulfarCertified = false;  // есть ли компоненты с меркаптановой серой больше 1
                        var allCmidIsZero = false;      //  все ли концентрации компонентов равны 0

                        // A single component above 1 is enough to set the flag for the whole list.
                        foreach (var peakObject in peakObjects) if (peakObject.CommonSulfar > 1) allCmidMCertified = true;
                        foreach (var peakObject in peakObjects) if (peakObject.CmidMerc > 1) allCommonSulfarCertified = true;

                        // Проверка, все ли концентрации компонентов = 0.
                        if (peakObjects.All(c=>c.Cmid == 0))
                        {
                            // All on an empty list returns true, so with no peak objects the three
                            // flags are set as well.
                            allCmidMCertified = true;
                            allCommonSulfarCertified = true;
                            allCmidIsZero = true;
                        }

                        // Once a flag is set, NaN sulfur values become 0, so those components
                        // print as zero instead of blank.
                        if (allCmidMCertified) foreach (var pp in peakObjects) if (double.IsNaN(pp.CommonSulfar)) pp.CommonSulfar = 0;
                        if (allCommonSulfarCertified) foreach (var pp in peakObjects) if (double.IsNaN(pp.CmidMerc)) pp.CmidMerc = 0;

                        // Расчет общей серы и меркаптановой серы.
                        var allSera = peakObjects.Where(inHa=>inHa.InHandBook && inHa.IsSulfur && !double.IsNaN(inHa.CommonSulfar)).Sum(s => s.CommonSulfar);
                        // Both sums count only components found in the reference and flagged as
                        // sulfur or mercaptan, and skip NaN values. Example: CommonSulfar values
                        // 3.2, NaN and 0.5 give allSera 3.7.
                        var mSera = peakObjects.Where(inHa => inHa.InHandBook && inHa.IsMercaptan && !double.IsNaN(inHa.CmidMerc)).Sum(s => s.CmidMerc);
                        var noZeroChrom = true;
                        var needZeroChrom = false;
                        var mSeraRoundSettings = false;      // вывод меркаптановой серы в виде "< значение"
                        var allSeraRoundSettings = false;

                        string specialCaseMessage = "";

                        // специальный случай А и В
                        if (!allCmidIsZero)
                        {
                            // Case A: both sums below 1, for example allSera 0.6 and mSera 0.2.
                            // Both are recomputed with the zero-signal chromatograms and printed
                            // as "< value".
                            if (allSera < 1 && mSera < 1)
                            {
                                allSeraRoundSettings = true;
                                allSera = Gost34723_2021ex_1.RecalculationMercAndTotalSulfur(peakObjects, false, zeroSignalChrom);
                                mSeraRoundSettings = true;
                                mSera = Gost34723_2021ex_1.RecalculationMercAndTotalSulfur(peakObjects, true, zeroSignalChrom);
                                needZeroChrom = true;
                                specialCaseMessage = "A";
                            }
                            else if (mSera < 1 && allSera > 1)
                            {
                                // Case B: only the mercaptan sum is below 1, for example mSera 0.4
                                // and allSera 5. Only mercaptan sulfur is printed as "< value". A
                                // sum of exactly 1 matches neither branch.
                                mSeraRoundSettings = true;
                                specialCaseMessage = "B";
                            }
                        }

                        // Set to the out-of-range text when at least one clone is created;
                        // SulfursReport then adds the matching message.
                        var changedName = "";

                        #region ошибки в таблицах из-за протаскиваний фильтров пользователем
                        // Rebuilds the list for the sulfur and composition tables. Each component
                        // with a concentration below 1 or above 50 and a nonzero Cmid gets an
                        // extra clone row inserted before itself.
                        var correctPeakObject = new List<PeakObject_1>();
                        foreach (var p in peakObjects)
                        {
                            if (p.ConcLessThan1 | p.ConcMoreThan50)
                            {
                                if (p.Cmid != 0)
                                {
                                    // The clone keeps names, flags and concentration but has NaN
                                    // uncertainties and ranges, so its row shows only "< 1" or ">
                                    // 50" without uncertainty. Example: Cmid 62 with
                                    // ConcMoreThan50 gives a clone row "> 50" and the original row
                                    // "(62…)".
                                    var obj = new PeakObject_1
                                    {
                                        PassportOrGradAcceptabilityError = p.PassportOrGradAcceptabilityError,
                                        noMercSUncert = p.noMercSUncert,
                                        noTotalSUncert = p.noTotalSUncert,
                                        noNoiseChromMessage = p.noNoiseChromMessage,
                                        IsClone = true,
                                        needClone = false,

                                        ConcLessThan1 = p.ConcLessThan1,
                                        ConcMoreThan50 = p.ConcMoreThan50,
                                        InTable1 = p.InTable1,
                                        Name1 = p.Name1,
                                        Cmid = p.Cmid,
                                        Uabs = double.NaN,
                                        Urel = double.NaN,
                                        Rc = double.NaN,
                                        Rlim = double.NaN,
                                        PeaksWrappers2 = p.PeaksWrappers2,
                                        InHandBook = p.InHandBook,
                                        Acceptability = "",
                                    };
                                    correctPeakObject.Add(obj);
                                    // у существующих
                                    p.needClone = true;
                                    // The original row gets needClone so the tables print its
                                    // concentration in parentheses next to the clone row.
                                    changedName = Properties.Resources.Gost34723ConcentrationsOutRange;
                                }
                            }
                            // Every original object is kept, so the new list holds all original
                            // rows plus one clone per flagged component.
                            correctPeakObject.Add(p);
                        }
                        // The report tables read the total-sulfur aggregates and the noise message
                        // from the first element only. A clone can now be first, so these values
                        // are copied onto the first element of the new list.
                        correctPeakObject.FirstOrDefault().noNoiseChromMessage = peakObjects.FirstOrDefault().noNoiseChromMessage;         //  сообщение хранится у первого компонента
                        // Assumes peakObjects has at least one element, like the copies below.
                        var fPO = peakObjects.FirstOrDefault();
                        if (double.IsNaN(fPO.sUabs)) correctPeakObject.FirstOrDefault().sUabs = double.NaN;
                        else correctPeakObject.FirstOrDefault().sUabs = fPO.sUabs;
                        if (double.IsNaN(fPO.sUabsM)) correctPeakObject.FirstOrDefault().sUabsM = double.NaN;
                        else correctPeakObject.FirstOrDefault().sUabsM = fPO.sUabsM;

                        if (double.IsNaN(fPO.sUrel)) correctPeakObject.FirstOrDefault().sUrel = double.NaN;
                        else correctPeakObject.FirstOrDefault().sUrel = fPO.sUrel;
                        if (double.IsNaN(fPO.sUrelM)) correctPeakObject.FirstOrDefault().sUrelM = double.NaN;
                        else correctPeakObject.FirstOrDefault().sUrelM = fPO.sUrelM;
                        correctPeakObject.FirstOrDefault().CommonMercaptanSulfur123 = peakObjects.FirstOrDefault().CommonMercaptanSulfur123;
                        #endregion
            
                        // Duplicates from the two calibration tables are removed before the list
                        // is used to colour the sulfur tables.
                        analisysExpressionsDStr = analisysExpressionsDStr.Distinct().ToList();
            
                        // noZeroChrom becomes false only when a zero-signal chromatogram was
                        // chosen; otherwise SulfursReport adds a message about it.
                        if ((zeroSignalChrom != null) && (zeroSignalChrom.Count > 0)) noZeroChrom = false;
                        // SulfursReport runs before CompositionAdditionalReport and changes Rc,
                        // Uabs, Urel, Rlim and Acceptability on the shared objects, so the
                        // composition table sees those changed values.
                        var sulfursReport = SulfursReport(correctPeakObject, allSera, mSera, calcChromCount, reference, gostP53367Settings1, mSeraRoundSettings, allSeraRoundSettings, analisysExpressionsDStr, peakGradRelations, noZeroChrom, needZeroChrom, analisysExpressions1, specialCaseMessage, changedName);
                        if (sulfursReport != null && gostP53367Settings1.SulfarsTableShow) sectionReport.AddSubSection(sulfursReport);

                        #region Расчёт дополнительного состава
                        // Receives the same corrected list, sums and special-case mark as the
                        // sulfur table, so both tables show the same total-sulfur figures.
                        var dopSostav = CompositionAdditionalReport(correctPeakObject, allSera, mSera, calcChromCount, reference, gostP53367Settings1, mSeraRoundSettings, allSeraRoundSettings, analisysExpressionsDStr, noZeroChrom, needZeroChrom, specialCaseMessage);
                        if (dopSostav != null && gostP53367Settings1.CompositionAdditionalTableShow) sectionReport.AddSubSection(dopSostav);
                        if (gostP53367Settings1.IsNeedCalcResolution)
                        {
                            // Resolution is computed from both analysis peaks and calibration
                            // peaks; PeakResolutionReport drops pairs with a NaN resolution.
                            var peakResolutionReport = PeakResolutionReport(Gost34723_2021ex_1.CreateWrappersAndFindResolution(_allIndividualPeaks, gradChromPeaks), settings, gostP53367Settings1.Round);
                            if (peakResolutionReport != null) sectionReport.AddSubSection(peakResolutionReport);
                        }

                        if (gostP53367Settings1.IsNeedCalcTry)
                        {
                            // Takes peakObjects, not the corrected list, so the control test never
                            // sees clone rows; it returns null when no component has a positive
                            // reference concentration.
                            var calcTryReport = CalcTryReport(peakObjects, data, _allIndividualPeaks, gostP53367Settings1.Round);
                            if (calcTryReport != null) sectionReport.AddSubSection(calcTryReport);
                        }
                        #endregion
                        #endregion
                    }
                }
            }

            #endregion

            #region Нулевые и шумовые хроматограммы

            // The calculation type is read straight from the settings here, so chromatogram number
            // 0, which forces calibration control above, does not suppress this block. The block
            // also runs when no calibration chromatograms exist.
            if (CombineBase.GetValue(settings.Calculations, _calcName, CommonCalculationConst, Gost34723CalculateType.SulfurContainingComponents) == Gost34723CalculateType.SulfurContainingComponents
                && noiserChrom != null && noiserChrom.Count > 0)     //  не вычислять шум, если выбран контроль градуировочных зависимостей
            {
                if (zeroSignalChrom != null && zeroSignalChrom.Count > 0)
                {
                    // Only the last zero-signal chromatogram is used as the noise reference, the
                    // same choice as in the analysis part.
                    var chrom = zeroSignalChrom.LastOrDefault();
                    noConcChrom = "";
                    noNoiseChrom = "";
                    // The reference strings are cleared first because the analysis-part call may
                    // already have filled them; false selects the noise-chromatogram mode.
                    var peakSignalNoiseList = Gost34723_2021ex_1.SignalNoiseCalcFunction(noiserChrom, chrom, settings, false, ref noConcChrom, ref noNoiseChrom);
                    
                    // An empty subsection used only as a spacer before the noise block.
                    sectionReport.AddSubSection(new ReportSubSection { Messages = new Cells("") });
                    sectionReport.AddSubSection(new ReportSubSection { Id = SignalNoiseConst, Name = Properties.Resources.Gost34723EvaluateSignalNoiseOperatingMeasurementRange});
                    var fChromatogram = new List<Chromatogram.Model.Chromatogram> {chrom};
                    // Lists only the file name of the zero-signal chromatogram used, under its own
                    // header.
                    CombineHelper.AddSubSection(sectionReport,GetChromsFiles(data.Project, fChromatogram, Resources.Gost34723ZeroSignalChrom), settings,_calcName, "");
                    CombineHelper.AddSubSection(sectionReport,OutputChromatograms(noiserChrom, Resources.Gost34723EvaluateOmrChroms, CalcTryConst), settings, _calcName, Properties.Resources.Gost34723EvaluateOmrChroms);
                    // SignalNoiseReport replaces the table with a single message when either
                    // reference string came back non-empty.
                    sectionReport.AddSubSection(SignalNoiseReport(peakSignalNoiseList, settings, noConcChrom, noNoiseChrom, gostP53367Settings1.Round));
                }
                else
                {
                    // When noise chromatograms exist but no zero-signal chromatogram was chosen,
                    // only the heading and an explanatory message are printed.
                    sectionReport.AddSubSection(new ReportSubSection { Id = SignalNoiseConst, Name = Properties.Resources.Gost34723EvaluateSignalNoiseOperatingMeasurementRange});
                    sectionReport.AddSubSection(new ReportSubSection { Messages = new Cells(Properties.Resources.Gost34723NoZeroChrom2) });
                }
            }
            #endregion

            // Test output uses allPeaks, the analysis peaks gathered at the start, regardless of
            // which branch ran.
            CombineBase.OutputTestData(data, settings.IsTestMode, allPeaks, Id, "");

            // Registers this group's analysis peaks in data under _calcName.
            data.AddAllPeaksResult(_calcName, allPeaks);
            return sectionReport;
        }

        /// <summary>
        ///     Конвертация строки в double
        /// </summary>
        /// <param name="str">Строка для конвертации</param>        
        private static double MyConvert(object str)
        {
            // NaN is the failure value, so callers compare results without further checks; any
            // comparison with NaN is false.
            var temp = double.NaN;

            try
            {
                temp = Convert.ToDouble(str);
            }
            catch (Exception)
            {
                // ignored
            }

            return temp;
        }

        /// <summary>
        ///     Конвертация строки в decimal
        /// </summary>
        /// <param name="str">Строка для конвертации</param>        
        private static decimal MyConvertDecimal(object str)
        {
            // decimal.MinValue is returned when the conversion throws.
            var temp = decimal.MinValue;

            try
            {
                temp = Convert.ToDecimal(str);
            }
            catch (Exception)
            {
                // ignored
            }

            return temp;
        }


        /// <summary>
        ///     Создания класса настроек шаблона
        /// </summary>
        private static GostP53367Settings_1 CreateSettingsObject(CombineSettings settings, bool doGradControlNecessarily)
        {
            // When the setting is missing, calibration control is assumed, unlike DefaultSettings,
            // which stores the sulfur calculation.
            var currentCalcString = CombineBase.GetValue(settings.Calculations, _calcName, CommonCalculationConst, Gost34723CalculateType.GradControl);

            // Any token other than C00, C15 or C25, including C20 and unknown ones, keeps the
            // "20°С" text.
            var temperatureToken = CombineBase.GetValue(settings.Calculations, _calcName, Gost34723TemperatureConst, Gost34723TemperatureToken.C20);
            var temperatureValue = "20°С";
            if (temperatureToken == Gost34723TemperatureToken.C00) temperatureValue = "0°С";
            else if (temperatureToken == Gost34723TemperatureToken.C15) temperatureValue = "15°С";
            else if (temperatureToken == Gost34723TemperatureToken.C25) temperatureValue = "25°С";

            // Round comes from CommonRounding with "" as fallback; GetReportSection then overrides
            // it with "R" when IsNotRound is set.
            var gostP53367Settings = new GostP53367Settings_1
            {
                ConcentracionUnit = Properties.Resources.Gost34723ConcUnit,
                Pressure = CombineBase.GetValue(settings.Calculations, _calcName, Gost34723PressureConst, 101.325),
                Temperature = temperatureValue,
                Round = CombineBase.GetValue(settings.Calculations, _calcName, "CommonRounding", ""),
            };

            // The forced calibration-control mode skips the reads below, so IsNeedCalcTry and
            // IsNeedCalcResolution keep their object defaults.
            if (doGradControlNecessarily)
            {
                currentCalcString = Gost34723CalculateType.GradControl;     //  для хроматограммы с номером 0 не использовать расчет серы
            }
            if (currentCalcString == Gost34723CalculateType.SulfurContainingComponents)
            {
                gostP53367Settings.CurrentCalcString = CurrentCalcSulfur;
                // The fallback here is true, so a group without this setting runs the control
                // test.
                gostP53367Settings.IsNeedCalcTry = CombineBase.GetValue(settings.Calculations, _calcName ,Gost34723IsNeedCalcTryConst, true);
                gostP53367Settings.IsNeedCalcResolution = CombineBase.GetValue(settings.Calculations, _calcName, Gost34723IsNeedCalcResolutionConst, false);
            }
            else gostP53367Settings.CurrentCalcString = CurrentCalcGradControl;

            // Every display flag starts false and is switched on only by the CommonReportSections
            // value below.
            gostP53367Settings.StandardSampleInfoShow = false;
            gostP53367Settings.CheckingTheAcceptabilityOfGraduationShow = false;
            gostP53367Settings.TypeCalibrationDependenciesShow = false;
            gostP53367Settings.SulfarsTableShow = false;
            gostP53367Settings.CompositionAdditionalTableShow = false;
            gostP53367Settings.NeedLog = CombineBase.GetValue(settings.Calculations, _calcName, Gost34723NeedLogEquationConst, false);
            gostP53367Settings.RoundD = false;
            // Only the D factor enables RoundD; None or any other value leaves it false.
            if (CombineBase.GetValue(settings.Calculations, _calcName, Gost34723RoundD, Gost34723ConversionFactor.None) == Gost34723ConversionFactor.D) gostP53367Settings.RoundD = true;

            // The value is either the show-all text (localized or as the raw key) or a text that
            // contains the chosen section names.
            string parameter = CombineBase.GetValue(settings.Calculations, _calcName, "CommonReportSections", "");
            if ((parameter == Properties.Resources.CommonReportShowAll) || (parameter == "CommonReportShowAll"))
            {
                gostP53367Settings.StandardSampleInfoShow = true;
                gostP53367Settings.CheckingTheAcceptabilityOfGraduationShow = true;
                gostP53367Settings.TypeCalibrationDependenciesShow = true;
                gostP53367Settings.SulfarsTableShow = true;
                gostP53367Settings.CompositionAdditionalTableShow = true;
            }
            else
            {
                // Substring checks, so a value naming several sections enables each of them; a
                // section name contained in another would also match.
                if (parameter.Contains(Properties.Resources.Gost34723PassportGradSample)) gostP53367Settings.StandardSampleInfoShow = true;
                if (parameter.Contains(Properties.Resources.Gost34723CheckingTheAcceptabilityOfGraduation)) gostP53367Settings.CheckingTheAcceptabilityOfGraduationShow = true;
                if (parameter.Contains(Properties.Resources.Gost34723TypeCalibrationDependencies)) gostP53367Settings.TypeCalibrationDependenciesShow = true;
                if (parameter.Contains(Properties.Resources.Gost34723SulfarsTable)) gostP53367Settings.SulfarsTableShow = true;
                if (parameter.Contains(Properties.Resources.Gost34723CompositionAdditionalTable)) gostP53367Settings.CompositionAdditionalTableShow = true;
            }

            return gostP53367Settings;
        }

        /// <summary>
        ///     сообщение о первом условии
        /// </summary>
        /// <param name="prefix">первая часть строки до перечня</param>
        /// <param name="suffix">вторая часть строки после перечня</param>
        /// <param name="coll">перечень</param>   
        /// <param name="needPoint">использовать "."</param>   
        private static string GetMessage(string prefix, string suffix, List<string> coll, bool needPoint)
        {
            // Duplicates are dropped first. Example: prefix "P", suffix "S", items A, A, B and
            // needPoint true give "P A, B. S"; with needPoint false the result is "P A, B S".
            coll = coll.Distinct().ToList();
            var message = prefix + " ";
            foreach (var str in coll)
            {
                message = message + str + ", ";
            }
            // The two removals strip the trailing ", " left after the last item.
            message = message.Remove(message.Length - 1, 1);
            message = message.Remove(message.Length - 1, 1);
            if (needPoint)
            {
                message += ". ";
                message += suffix;
            }
            else message = message + " " + suffix;
            return message;
        }

        #region Формирование разделов отчета
        /// <summary>Сформировать  таблицу с выводом наименований  хроматограмм
        /// </summary>
        private static ReportSubSection OutputChromatograms(IEnumerable<Chromatogram.Model.Chromatogram> chromatograms, string name, string id)
        {
            var subSection = new ReportSubSection { Id = id, Name = name, Style = TableStyle.Text };   // #7002

            // Only file names are shown; Utils.UnPrefix is applied to the provider string before
            // the path is cut.
            var paths = chromatograms.Select(c => Path.GetFileName(Utils.UnPrefix(c.Provider))).ToList();

            while (paths.Count % 3 != 0) paths.Add("");


            var tableFormula = new ReportTable();

            // Names are laid out column by column: 7 names padded to 9 give 3 rows, and row i
            // holds names i, i+3 and i+6, so each column reads top to bottom.
            int numInTable = paths.Count / 3;
            for (int i = 0; i < numInTable; i++)
            {
                var row = new Cells();
                for (int k = 0; k < 3; k++)
                {
                    // The padding entries are empty strings, so unused cells show only the
                    // appended spaces.
                    row.AddCell(paths[i + k * numInTable] + "&nbsp;&nbsp;&nbsp;", "R");   // #7002                    
                }
                tableFormula.Add(row);
            }

            subSection.Table = tableFormula;

            return subSection;
        }

        /// <summary>
        ///     Формирование отчета для вычисления шумов
        /// </summary>
        private static ReportSubSection SignalNoiseReport(List<PeakSignalNoiseWrapper_1> signalNoisePeaks, CombineSettings settings, string noConc, string noNoise, string round)
        {
            // Columns 0, 1, 2, 5, 6 and 7 are the grouped columns of this Doubling table; they are
            // the ones whose text gets the per-component trailing spaces below.
            var subSection = new ReportSubSection { Id = SignalNoiseConst, Name = "", Style = TableStyle.Doubling,
                GroupForColumns = new List<int> {0, 1, 2, 5, 6, 7}, Table = new ReportTable()};
            // A failure message from the signal/noise calculation replaces the whole table; the
            // concentration message wins when both are set.
            if (noConc != "")
            {
                subSection.Messages.AddCell(noConc, "R");
                return subSection;
            }
            if (noNoise != "")
            {
                subSection.Messages.AddCell(noNoise, "R");
                return subSection;
            }

            subSection.AddKeyAndSimpleHeader("Component", Resources.CommonComponent);
            subSection.AddKeyAndSimpleHeader("NoiseMv", Resources.Gost34723NoiseMv);
            subSection.AddKeyAndSimpleHeader("NoiseInterval", Resources.Gost34723Interval);      // time interval
            subSection.AddKeyAndSimpleHeader("SignalMv", Resources.Gost34723SignalMv);
            subSection.AddKeyAndSimpleHeader("CmgM3", Resources.Gost34723CmgM3);
            subSection.AddKeyAndSimpleHeader("Sn1MgM3", Resources.Gost34723Sn1MgM3);
            subSection.AddKeyAndSimpleHeader("Normative", Resources.Gost34723NormValue);
            subSection.AddKeyAndSimpleHeader("CminRdiMgM", Resources.Gost34723CminRdiMgM);

            // As elsewhere, "R" means unrounded ToString output for every number in the table.
            if (settings.IsNotRound) round = "R";


            // Grows by one space per component and is appended to the grouped cells, so equal
            // texts of different components (such as "5.0") never read as the same cell.
            var space = "";
            foreach (var signPeakM in signalNoisePeaks)
            {
                // Changes the wrapper in place: the table shows twice the stored ratio, and the
                // threshold check below uses the doubled value.
                signPeakM.SignalNoise = signPeakM.SignalNoise * 2; //  в отчет выводится удвоенное отношение

                space += " ";
                foreach (var signPeak in signPeakM.Peaks)
                {
                    var nameWithChromPurpose = signPeakM.Name + space;

                    // Reads the noise extra written by the signal/noise calculation; missing noise
                    // gives NaN, which is printed as "-".
                    var signal = Convert.ToDouble(ModelExtension.GetExtraValue(signPeak.Extras, Id + NoiseConst, double.NaN));       //  реально вычисленный шум

                    // Channels whose detector name contains the Gost34723DTP resource text,
                    // ignoring case, have their noise multiplied by 1000 before display.
                    if (signPeak.Detector.ToLower().Contains(Resources.Gost34723DTP.ToLower())) signal *= 1000;

                    // A fixed-point format such as "F3" becomes exponential "E3" for the noise
                    // column; "R" stays unchanged.
                    var signalText = round;
                    if (round != "R")
                    {
                        signalText = signalText.Substring(1);
                        signalText = "E" + signalText;
                    }
                    else signalText = round;

                    // The displayed noise is half of the value after the detector scaling.
                    signal /= 2;
                    var signalString = (double.IsNaN(signal) ? "-" : signal.ToString(signalText)) + space;
                    var noiseTimeInterval = ModelExtension.GetExtraValue(signPeak.Extras, Id + NoiseIntervalConst, "-") + space;
                    var peakHeight = signPeak.Height.ToString(round);
                    // ConcStandard.Value is printed without rounding in the standard-concentration
                    // column.
                    var normativeValue = signPeak.ConcStandard.Value.ToString();
                    var sigmaNoishe = "";
                    // With rounding on, ratios below 1 print as "<1" and others as whole numbers;
                    // in "R" mode the raw value is printed.
                    if (round != "R")
                    {
                        if (signPeakM.SignalNoise < 1) sigmaNoishe = "<1" + space;
                        else sigmaNoishe = signPeakM.SignalNoise.ToString("F0") + space;
                    }
                    else sigmaNoishe = signPeakM.SignalNoise.ToString() + space;

                    // The normative column always shows "5.0", the same limit used in the check
                    // below.
                    var sigmaNoisheNormativeValue = "5.0" + space;
                    // A missing ratio counts as infinite, so it passes the check below and the
                    // minimum-signal column shows 1.0.
                    if (double.IsNaN(signPeakM.SignalNoise)) signPeakM.SignalNoise = double.PositiveInfinity;
                    var minimumSignal = "";
                    // Above 5 the minimum column shows the fixed 1.0; otherwise it shows the
                    // component's CminRDI.
                    if (signPeakM.SignalNoise > 5)
                    {
                        minimumSignal = 1.ToString("F1");
                    }
                    else
                    {
                        double tm = signPeakM.CminRDI;
                        if (round != "R")
                        {
                            // Values of at least 0.5 are printed with one decimal; smaller ones go
                            // through DeltaValueRounded with 2 as its third argument.
                            if (tm >= 0.5)
                                minimumSignal = tm.ToString("F1");
                            else minimumSignal = new DeltaValueRounded(tm, tm, 2).DeltaString;
                        }
                        else minimumSignal = tm.ToString("");
                    }
                    minimumSignal += space;
                    // Only the name cell has no CellStyle.D; every other column uses the same
                    // style.
                    subSection.Table.Add(new Cells(new Cell(nameWithChromPurpose, "R"), new Cell(signalString, CellStyle.D, "R"), new Cell(noiseTimeInterval, CellStyle.D, "R"), new Cell(peakHeight, CellStyle.D, "R"), new Cell(normativeValue, CellStyle.D, "R"), new Cell(sigmaNoishe, CellStyle.D, "R"), new Cell(sigmaNoisheNormativeValue, CellStyle.D, "R"), new Cell(minimumSignal, CellStyle.D, "R")));
                }
            }
            return subSection;
        }

        /// <summary>
        ///     Формирует раздел отчета о том, что необходимо выбрать градуировочные хроматограммы
        /// </summary>
        private static ReportSubSection NeedChooseOghChroms()
        {
            // Used when the calibration chromatogram group is empty; no calculation runs in that
            // case.
            var sub = new ReportSubSection();
            sub.Messages.AddCell(Resources.Gost34723NoOghChroms, "R");
            return sub;
        }
        /// <summary>
        /// таблица зависимости типа калибровочной функции от компонента
        /// </summary>
        /// <param name="gradKoeffsWrapper">коэффициенты градуировки компонентов</param>
        /// <param name="needLinearCalc">нужно ли выводить только линейную функцию для всех компонентов</param>
        /// <param name="needLogEquation">нужно ли выводить логарифмическую функцию для всех компонентов</param>
        /// <returns>The <see cref="ReportSubSection"/>.</returns>
        private static ReportSubSection TypeCalibrationDependenciesTable(List<GradKoeffsWrapper_1> gradKoeffsWrapper, bool needLinearCalc, bool needLogEquation)
        {
            // One row per component, or one row per equation when logarithmic output is listed;
            // column 0 is grouped so a component's rows merge.
            var subSection = new ReportSubSection
            {
                Id = TypeCalibrationDependenciesConst, Name = Resources.Gost34723TypeCalibrationDependencies, Style = TableStyle.Doubling,
                GroupForColumns = new List<int> {0}, Table = new ReportTable()
            };
            subSection.IsNumerableMessages = false;
            subSection.AddKeyAndSimpleHeader("Name", Resources.Gost34723Component);
            subSection.AddKeyAndSimpleHeader("CalibrationFunction", Resources.Gost34723TypeOfCalibrationFunction);

            List<string> notEqualDetectors = new List<string>();
            foreach (var gradKoeff in gradKoeffsWrapper)
            {
                // Components whose detectors do not agree get "-" instead of an equation and are
                // named together in a message after the table.
                if (gradKoeff.DetectorsAreNotEqual)
                {
                    notEqualDetectors.Add(gradKoeff.Name);
                    subSection.Table.Add(new Cells(gradKoeff.Name, "-"));
                }
                else
                {
                    // When every component is linear, only the first equation is shown, which
                    // assumes each Equation list has at least one entry.
                    if (needLinearCalc)
                    {
                        subSection.Table.Add(new Cells(gradKoeff.Name, gradKoeff.Equation[0]));
                    }
                    else
                    {
                        // With NeedLog on and at least one non-linear component, every equation of
                        // the component becomes its own row.
                        if (needLogEquation)
                        {
                            foreach (var equation in gradKoeff.Equation) subSection.Table.Add(new Cells(gradKoeff.Name, equation));
                        }
                        else
                        {
                            subSection.Table.Add(new Cells(gradKoeff.Name, gradKoeff.Equation[0]));
                        }
                    }
                }
            }
            // This explanatory message is always added, even when the table is empty.
            subSection.Messages.AddCell(Resources.Gost34723XY, "R");
            if (notEqualDetectors.Count > 0)
            {
                var message = GetMessage(Resources.Gost34723NotEqualDetectors1, Resources.Gost34723NotEqualDetectors2, notEqualDetectors, true);
                subSection.Messages.AddCell(message, "R");
            }

            return subSection;
        }

        /// <summary>
        /// таблица проверки приемлемости градуировочной характеристики
        /// </summary>
        /// <param name="wrapper">коллекция оберток, в которых есть номер хроматограммы</param>
        /// <param name="round">функция округления</param>
        /// <param name="graduationIsAcceptable">приемлемость</param>
        /// <param name="errorComponents">список компонентов, которые плохи</param>
        private static ReportSubSection CheckingAcceptabilityGraduationAll(List<PeakWrapper2_1> wrapper, string round ,ref bool graduationIsAcceptable, ref List<string> errorComponents)
        {
            // The table has two header rows, AdditionalHeaders and the keyed simple headers;
            // columns 0, 1, 5, 6 and 7 are grouped.
            var id = CheckingAcceptabilityGraduationAllConst;
            var subSection = new ReportSubSection
            {
                Id = id, Name = Resources.Gost34723CheckingTheAcceptabilityOfGraduation, Style = TableStyle.Doubling,
            SimpleHeaders = new List<string>(), AdditionalHeaders = new List<string>(),GroupForColumns = new List<int> {0, 1, 5, 6, 7}, Table = new ReportTable()};

            subSection.AdditionalHeaders.Add(Resources.Gost34723Component);
            subSection.AdditionalHeaders.Add(Resources.Gost34723Concentration);

            subSection.AdditionalHeaders.Add(Resources.Gost34723Chromatogram);
            subSection.AdditionalHeaders.Add(Resources.Gost34723CorMult);
            subSection.AdditionalHeaders.Add(Resources.Gost34723Response);
            subSection.AdditionalHeaders.Add(Resources.Gost34723Range);
            subSection.AdditionalHeaders.Add(Resources.Gost34723ResponceRangeNorm);
            subSection.AdditionalHeaders.Add(Resources.CommonAcceptability);

            subSection.AddKeyAndSimpleHeader("Component", Resources.Gost34723Component);
            subSection.AddKeyAndSimpleHeader("Concentration", Resources.Gost34723Concentration);

            subSection.AddKeyAndSimpleHeader("Chromatogram", Resources.Gost34723Chromatogram);
            subSection.AddKeyAndSimpleHeader("Volume", Resources.Gost34723CorMult);
            subSection.AddKeyAndSimpleHeader("Value", Resources.Gost34723Response);
            subSection.AddKeyAndSimpleHeader("RealValue", Resources.Gost34723Range);
            subSection.AddKeyAndSimpleHeader("NormValue", Resources.Gost34723ResponceRangeNorm);
            subSection.AddKeyAndSimpleHeader("Acceptability", Resources.CommonAcceptability);

            // Names of components with concentrations in ConcLessList; each such concentration
            // group is marked unacceptable, and a message names them after the table.
            var concLessList = new List<string>();

            // Сортировка данных по хроматограмме
            foreach (var w in wrapper)
            {
                // Changes the caller's wrappers: their Values are left sorted by chromatogram
                // date.
                w.Values = w.Values.OrderBy(d => d.ChromDate).ToList();
            }

            // Сбор всех значений концентраций.
            var reportWrappers = new List<ReportPeaksWrapperR_1>();
            // One report wrapper per input wrapper. Values are then grouped by their concentration
            // text, so each distinct concentration becomes one group.
            foreach (var w in wrapper)
            {
                reportWrappers.Add(new ReportPeaksWrapperR_1 { Name = w.Name, Concs = new List<ReportPeaksWrapperConc_1>(), ConcsStr = new List<string>()});
            }

            foreach (var b in reportWrappers)
            {
                foreach (var inner in wrapper)
                {
                    if (inner.Name == b.Name)
                    {
                        // A component is listed once per matching input wrapper; GetMessage
                        // removes duplicates later.
                        if (inner.ConcLessList.Count > 0) concLessList.Add(inner.Name);
                        foreach (var vim in inner.Values)
                        {
                            b.ConcsStr.Add(vim.Conc.ToString());
                        }
                        // Distinct keeps the first-seen order, which after the sort is
                        // chromatogram-date order.
                        b.ConcsStr = b.ConcsStr.Distinct().ToList();
                        foreach (var concStr in b.ConcsStr) b.Concs.Add(new ReportPeaksWrapperConc_1 { Conc = concStr, Values = new List<ReportPeaksWrapperValues_1>(), ConcLessList = new List<string>() });
                        foreach (var concGroup in b.Concs)
                        {
                            // The whole list is attached to a group only if it contains that
                            // group's concentration text; the check below fails the group on a
                            // non-empty list.
                            if (inner.ConcLessList.Contains(concGroup.Conc)) concGroup.ConcLessList = inner.ConcLessList;
                            foreach (var vim in inner.Values)
                            {
                                if (concGroup.Conc == vim.Conc.ToString())
                                {
                                    // Every row starts as acceptable; the checks below can change
                                    // it.
                                    concGroup.Values.Add(new ReportPeaksWrapperValues_1() { Conc = vim.Conc.ToString(), Chrom = vim.ChromNum, Volume = vim.Vol, Area = vim.Resp, Range = vim.ValuePairRkj, Normative = vim.ValuePairRkjNorm, Acceptability = Resources.CommonAcceptable });
                                }
                            }
                        }
                    }
                }
            }


            // Components without a normative value; they are named in the first message after the
            // table.
            var outofRangeComponentsString = new List<string>();
            // Counts concentration groups across all components, including groups that produce no
            // rows, and drives the alternating leading space below.
            int number = 0;
            foreach (var b in reportWrappers)
            {
                foreach (var b2 in b.Concs)
                {
                    foreach (var rnd in b2.Values)
                    {
                        if (Convert.ToDouble(rnd.Conc) > 0)
                        {
                            var accaptabillity = rnd.Acceptability;
                            var range = rnd.Range;
                            // Range and normative are rounded through DeltaValueRounded before
                            // comparison, except in "R" mode, where the raw values are compared.
                            var range2 = new DeltaValueRounded(range, range, 2).Delta;
                            var normant = rnd.Normative;
                            var normant2 = new DeltaValueRounded(normant, normant, 2).Delta;

                            var conc = rnd.Conc;
                            var chrom = rnd.Chrom;

                            var area = double.IsNaN(rnd.Area) ? " " : rnd.Area.ToString(round);
                            var volume = double.IsNaN(rnd.Volume) ? " " : rnd.Volume.ToString(round);

                            if (round == "R")
                            {
                                range2 = range;
                                normant2 = normant;
                            }
                            var next = false;
                            // The non-short-circuit | evaluates both operands. A row fails when
                            // its range exceeds the normative value or its concentration group has
                            // ConcLessList entries, and any failure clears graduationIsAcceptable
                            // for the caller.
                            if (range2 > normant2 | b2.ConcLessList.Count > 0)
                            {
                                next = true;
                                accaptabillity = Resources.CommonUnacceptable;
                                graduationIsAcceptable = false;
                            }
                            // With a NaN normative the comparison above is false, so the row is
                            // labelled non-normalized rather than unacceptable, unless
                            // ConcLessList already failed it.
                            if (double.IsNaN(normant2))
                            {
                                accaptabillity = Resources.Gost34723NonNormalized;
                                outofRangeComponentsString.Add(b.Name);
                            }
                            // Invariant culture keeps the decimal point the same regardless of
                            // machine locale; NaN prints as a blank.
                            var rndTe = (double.IsNaN(range2)) ? " " : range2.ToString(CultureInfo.InvariantCulture);
                            var notmTe = (double.IsNaN(normant2)) ? " " : normant2.ToString(CultureInfo.InvariantCulture);

                            // Every second concentration group gets a leading space so adjacent
                            // groups with equal texts are not merged by the grouped columns.
                            if (number % 2 == 0)
                            {
                                conc = " " + conc;
                                rndTe = " " + rndTe;
                                notmTe = " " + notmTe;
                                accaptabillity = " " + accaptabillity;
                            }

                            // Failed rows colour the range and acceptability cells red and add the
                            // component to the shared error list.
                            var style = CellStyle.D;
                            if (next)
                            {
                                style = CellStyle.DRed;
                                errorComponents.Add(b.Name);
                            }

                            subSection.Table.Add(new Cells(new Cell(b.Name, "R"), new Cell(conc, "R"), new Cell(chrom, "R"), new Cell(volume, "R"), new Cell(area, "R"), new Cell(rndTe, style, "R"), new Cell(notmTe, "R"), new Cell(accaptabillity, style, "R")));
                        }
                    }
                    // Incremented once per concentration group, even when every row of the group
                    // was skipped.
                    number += 1;


                }
            }

            // Names components without a normative value, with duplicates removed by GetMessage.
            if (outofRangeComponentsString.Count > 0)
            {
                var message = GetMessage(Resources.Gost34723OutOfTable1Range1_1, Resources.Gost34723OutOfTable1Range2_1, outofRangeComponentsString, true);
                subSection.Messages.AddCell(message, "R");
            }
            // Added after the out-of-range message, so the report lists these two messages in that
            // order.
            if (concLessList.Count > 0)
            {
                var message = GetMessage(Resources.Gost34723Less3Conc1, Resources.Gost34723Less3Conc2, concLessList, true);
                subSection.Messages.AddCell(message, "R");
            }
            return subSection;
        }

        /// <summary>
        /// таблица паспорта градуировочного образца
        /// </summary>
        /// <param name="wrapper">коллекция оберток, в которых есть номер хроматограммы</param>
        /// <param name="graduationIsAcceptable">приемлемость</param>
        /// <param name="errorComponents">список компонентов, которые плохи</param>
        private static ReportSubSection CalPasportTable(List<ReportPeaksWrapper_1> wrapper, ref bool graduationIsAcceptable, ref List<string> errorComponents)
        {
            //  формирование коллекции объектов, содержащих в нутреннем перечне объекты, содержащие перечень значений uabs,uotn
            var subSection = new ReportSubSection
            {
                Id = CalibrationSampleInfoConst, Name = Resources.Gost31371StandardSampleInfo, Style = TableStyle.Doubling,
                AdditionalHeaders = new List<string>(), GroupForColumns = new List<int> { 0, 1, 2, 3, 4, 5 },
                Table = new ReportTable()
            };
            // Three identical uncertainty top headers sit above the absolute, relative and
            // normative columns; columns 0 to 5 are all grouped.
            subSection.AdditionalHeaders.Add(Resources.Gost34723Component);
            subSection.AdditionalHeaders.Add(Resources.Gost34723Concentration);


            subSection.AdditionalHeaders.Add(Resources.Gost34723Uncertainty);
            subSection.AdditionalHeaders.Add(Resources.Gost34723Uncertainty);
            subSection.AdditionalHeaders.Add(Resources.Gost34723Uncertainty); 

            subSection.AdditionalHeaders.Add(Resources.CommonAcceptability); 


            // Keys for the six columns; the cells are added in the same order below.
            subSection.AddKeyAndSimpleHeader("Component", Resources.Gost34723Component);
            subSection.AddKeyAndSimpleHeader("Concentration", Resources.Gost34723Concentration);

            subSection.AddKeyAndSimpleHeader("UncertaintyAbs", Resources.Gost34723UncertaintyAbs);
            subSection.AddKeyAndSimpleHeader("UncertaintyRel", Resources.Gost34723UncertaintyOtn);
            subSection.AddKeyAndSimpleHeader("UncertaintyNorm", Resources.Gost34723UncertaintyNorm); 
            subSection.AddKeyAndSimpleHeader("Acceptability", Resources.CommonAcceptability);


            // Сбор всех значений концентраций.
            var reportWrappers = new List<ReportPeaksWrapperR_1>();
            // Grouping works as in CheckingAcceptabilityGraduationAll, except that Conc is already
            // text here.
            foreach (var w in wrapper)
            {
                reportWrappers.Add(new ReportPeaksWrapperR_1 { Name = w.Name, Concs = new List<ReportPeaksWrapperConc_1>(), ConcsStr = new List<string>() });
            }

            foreach (var b in reportWrappers)
            {
                foreach (var inner in wrapper)
                {
                    if (inner.Name == b.Name)
                    {
                        foreach (var vim in inner.Values)
                        {
                            b.ConcsStr.Add(vim.Conc);
                        }
                        b.ConcsStr = b.ConcsStr.Distinct().ToList();
                        foreach (var concStr in b.ConcsStr) b.Concs.Add(new ReportPeaksWrapperConc_1 { Conc = concStr, Values = new List<ReportPeaksWrapperValues_1>() });
                        foreach (var concGroup in b.Concs)
                        {
                            foreach (var vim in inner.Values)
                            {
                                // Groups match by exact string, so "1.0" and "1" form different
                                // groups.
                                if (concGroup.Conc == vim.Conc)
                                {
                                    concGroup.Values.Add(new ReportPeaksWrapperValues_1() { Conc = vim.Conc, Uabs = vim.Uabs, Unorm = vim.Unorm, Uotn = vim.Uotn, Acceptability = vim.Acceptability, notInRangeForLinears = vim.notInRangeForLinears, isLinear = vim.isLinear});
                                }
                            }
                        }
                    }
                }
            }
            
           // Same alternating counter as in the acceptability table: one step per concentration
           // group.
           int number = 0;
           var outofRangeComponentsString = new List<string>();
           var maybeNotInRangeComponentsString = new List<string>();


           foreach (var b in reportWrappers)
            {
                foreach (var b2 in b.Concs)
                {
                    foreach (var rnd in b2.Values)
                    {
                        // Both values are parsed with MyConvert; when either is unparseable it
                        // becomes NaN and the row cannot fail.
                        var doaboutVal = MyConvert(rnd.Uotn);
                        var doaboutVal2 = MyConvert(rnd.Unorm);

                        var next = false;
                        // A relative uncertainty above its normative fails the row: the caller's
                        // acceptability flag is cleared, the component joins the error list and
                        // the wrapper's Acceptability is overwritten.
                        if (doaboutVal > doaboutVal2)
                        {
                            next = true;
                            graduationIsAcceptable = false;
                            rnd.Acceptability = Resources.CommonUnacceptable;
                            errorComponents.Add(b.Name);
                        }
                        var accaptabillity = rnd.Acceptability;
                        // Linear components outside the expected range are only noted in a
                        // message; they do not affect acceptability.
                        if (rnd.isLinear && rnd.notInRangeForLinears)
                        {
                            maybeNotInRangeComponentsString.Add(b.Name);
                        }
                        // Rows already marked non-normalized by the calculation are collected for
                        // the first message after the table.
                        if (accaptabillity == Resources.Gost34723NonNormalized) outofRangeComponentsString.Add(b.Name);
                        var style = CellStyle.D;
                        if (next)
                        {
                            style = CellStyle.DRed;
                        }
                        
                        // Texts containing "nan" in any case are blanked before output.
                        if (rnd.Uabs.ToLower().Contains("nan")) rnd.Uabs = ""; 
                        if (rnd.Unorm.ToLower().Contains("nan")) rnd.Unorm = "";
                        if (rnd.Uotn.ToLower().Contains("nan")) rnd.Uotn = "";

                        // Changes the wrapper's strings in place to add the leading space for even
                        // groups.
                        if (number % 2 == 0)
                        {
                            rnd.Conc = " " + rnd.Conc;
                            rnd.Uabs = " " + rnd.Uabs;
                            rnd.Unorm = " " + rnd.Unorm;
                            rnd.Uotn = " " + rnd.Uotn;
                            accaptabillity = " " + accaptabillity;
                        }

                        // The normative column never turns red; failed rows colour the absolute
                        // and relative uncertainty and the acceptability cells.
                        subSection.Table.Add(new Cells(new Cell(b.Name, "R"), new Cell(rnd.Conc, "R"), new Cell(rnd.Uabs, style, "R"), new Cell(rnd.Uotn, style, "R"), new Cell(rnd.Unorm, CellStyle.D, "R"), new Cell(accaptabillity, style, "R")));
                    }
                    // One step per concentration group, as in the acceptability table.
                    number += 1;
                }
            }

            // GetMessage needs a non-empty list to build a sensible text, which both checks here
            // guarantee.
            if (outofRangeComponentsString.Count > 0)
            {
                var message = GetMessage(Resources.Gost34723OutOfB1Range1_1, Resources.Gost34723OutOfB1Range1_11, outofRangeComponentsString, true);
                subSection.Messages.AddCell(message, "R");
            }
            if (maybeNotInRangeComponentsString.Count > 0)
            {
                var message = GetMessage(Resources.Gost34723noInNot4060Range1, Resources.Gost34723noInNot4060Range2, maybeNotInRangeComponentsString, false);
                subSection.Messages.AddCell(message, "R");
            }
            return subSection;
        }

        /// <summary>
        ///  заключение о приемлемости градуировочной характеристики
        /// </summary>
        /// <param name="graduationIsAcceptable">приемлемость градуировочной характеристики</param>
        /// <param name="noGradMessage">сообщение о компонентах без градуировки</param>
        private static ReportSubSection GradResults(bool graduationIsAcceptable, string noGradMessage)
        {
            // Messages are not numbered; the missing-calibration text, when present, comes before
            // the verdict.
            var acceptableStr = new ReportSubSection {IsNumerableMessages = false };
            if (noGradMessage != "") acceptableStr.Messages.AddCell(noGradMessage, "R");
            // An unacceptable calibration is written as an error cell, which the report renders
            // differently from a plain message.
            if (graduationIsAcceptable) acceptableStr.Messages.AddCell(Resources.Gost34723CalibrationAcceptable, "R");
            else acceptableStr.Messages.AddCellError(Resources.Gost34723CalibrationUnacceptable);
            return acceptableStr;
        }

        /// <summary>
        ///  формирование контрольного опыта
        /// </summary>
        /// <param name="sulfarsWrapper">список расчетных убъектов мсв, мбд, общая серы</param>
        /// <param name="data">объект доступа к данным</param>
        /// <param name="allIndividualPeaks">все компоненты всех каналов</param>
        /// <param name="round">округление</param>
        private static ReportSubSection CalcTryReport(List<PeakObject_1> sulfarsWrapper, CombineData data, List<Base.PeakWrapper> allIndividualPeaks, string round)
        {
            var calcResults = new ReportSubSection
            {
                Id = CalcTryConst, Name = Resources.Gost34723AccuracyControl, Style = TableStyle.Doubling,
                AdditionalHeaders = new List<string>()
            };

            // First throws InvalidOperationException when no chromatogram has the Analysis or
            // Control purpose. Since every package chromatogram was tagged Analysis, this takes
            // the first package chromatogram's number.
            var controlChromatogram = data.Package.AllChromatograms.First(c => (c.Purpose == ChromatogramPurpose.Analysis) || (c.Purpose == ChromatogramPurpose.Control)).Number;
            foreach (var s in sulfarsWrapper)
            {
                foreach (var tt in allIndividualPeaks)
                {
                    // Each result object gets the reference concentration of its component's peak
                    // in that chromatogram; if several peaks match, the last one wins.
                    if (((tt.ChromPurpose == ChromatogramPurpose.Analysis) || (tt.ChromPurpose == ChromatogramPurpose.Control)) && (tt.ChromNumber == controlChromatogram) && (s.Name1 == tt.Name)) s.Conc = tt.ConcStandard.Value;
                }
            }
            
            // Two identical top headers span the measured and the set concentration columns.
            calcResults.AdditionalHeaders.Add(Resources.CommonComponent);

            calcResults.AdditionalHeaders.Add(Resources.Gost34723ControlSampleConc);
            calcResults.AdditionalHeaders.Add(Resources.Gost34723ControlSampleConc);
            calcResults.AdditionalHeaders.Add(Resources.Gost34723Deviation);
            calcResults.AdditionalHeaders.Add(Resources.Gost34723AccuracyNormative);
            calcResults.AdditionalHeaders.Add(Resources.CommonAcceptability); 

            calcResults.AddKeyAndSimpleHeader("Component", Resources.CommonComponent);
            calcResults.AddKeyAndSimpleHeader("ConcMeasured", Resources.Gost34723ConcMeasured);
            calcResults.AddKeyAndSimpleHeader("ConcSetted", Resources.Gost34723ConcSetted);
            calcResults.AddKeyAndSimpleHeader("Deviation", Resources.Gost34723Deviation);
            calcResults.AddKeyAndSimpleHeader("Normative", Resources.Gost34723AccuracyNormative);
            calcResults.AddKeyAndSimpleHeader("Acceptability", Resources.CommonAcceptability);

            var table = new ReportTable();
            // Starts as the resource prefix; failing component names are appended, and the message
            // is printed only when the text has changed.
            var compostr = Resources.Gost34723BadComponentsCalcTry;
            var outofRangeComponentsString = new List<string>();
            foreach (var s in sulfarsWrapper)
            {
                // Only components with a positive reference concentration get a row.
                if (s.Conc > 0)
                {
                    var uc2 = new DeltaValueRounded(s.Cmid, s.Cmid, 2).Delta;

                    // Relative deviation in percent: Cmid 10.5 against Conc 10 gives |10.5 − 10| /
                    // 10 × 100 = 5.
                    var dd = Math.Abs(s.Cmid - s.Conc) / s.Conc * 100;
                    var dd2 = new DeltaValueRounded(dd, dd, 2).Delta;

                    var op = new DeltaValueRounded(s.Urel, s.Urel, 2).Delta;

                    var hasErrR = false;
                    var style = CellStyle.D;
                    var acc = Resources.CommonAcceptable;
                    // No verdict is made when either concentration is zero or NaN; such rows keep
                    // "acceptable".
                    if (!(s.Cmid == 0 || double.IsNaN(s.Cmid) || s.Conc == 0 || double.IsNaN(s.Conc)))
                    {
                        // The deviation is compared with Urel, the relative uncertainty; for
                        // example 5 % against Urel 4 is unacceptable.
                        if (!double.IsNaN(s.Urel))
                        {
                            if (dd > s.Urel)
                            {
                                acc = Resources.CommonUnacceptable;
                                compostr += s.Name1 + ", ";
                                hasErrR = true;
                            }
                        }
                        else
                        {
                            // Without Urel, the component is marked as not controlled and named in
                            // a message instead of being judged.
                            outofRangeComponentsString.Add(s.Name1);
                            acc = Resources.Gost34723NonControled;
                        }
                    }

                    if (hasErrR)
                    {
                        style = CellStyle.DRed;
                    }

                    // Rounded texts are used by default; "R" switches every numeric column to raw
                    // values.
                    var concMs = uc2.ToString();
                    var dda = dd2.ToString();
                    var urell = op.ToString();
                    if (round == "R")
                    {
                        concMs = s.Cmid.ToString();
                        dda = dd.ToString();
                        urell = s.Urel.ToString();
                    }
                    var concs = s.Conc.ToString();

                    // NaN values print as blanks in all four numeric columns.
                    if (concMs.ToLower().Contains("nan")) concMs = "";
                    if (concs.ToString().ToLower().Contains("nan")) concs = "";  
                    if (dda.ToLower().Contains("nan")) dda = "";
                    if (urell.ToLower().Contains("nan")) urell = ""; 

                    table.Add(new Cells(new Cell(s.Name1, "R"), new Cell(concMs, "R"), new Cell(concs, "R"), new Cell(dda, style, "R"), new Cell(urell, "R"), new Cell(acc, style, "R")));
                }
            }

            // A null return tells the caller to skip the section.
            if (table.Count > 0)      //  раздел выводится, только если есть хотя бы одна строка
            {
                calcResults.Table = table;
                if (outofRangeComponentsString.Count > 0)
                {
                    var message = GetMessage(Resources.Gost34723OutOfTable1Range1_1, Resources.Gost34723OutOfTable1Range3_1, outofRangeComponentsString, true);
                    calcResults.Messages.AddCell(message, "R");
                }
                if (compostr != Resources.Gost34723BadComponentsCalcTry)
                {
                    // Removes the trailing ", " after the last name and ends the sentence with a
                    // period.
                    compostr = compostr.Remove(compostr.Length - 1, 1);
                    compostr = compostr.Remove(compostr.Length - 1, 1);
                    compostr += ".";
                    calcResults.Messages.AddCell(compostr, "R");
                }
            }
            else calcResults = null;
            return calcResults;
        }

        /// <summary>
        /// Формирование таблицы дополнительного состава
        /// </summary>
        /// <param name="sulfarsWrapper">список расчетных убъектов мсв, мбд, общая серы</param>
        /// <param name="allSera">общая сера</param>
        /// <param name="mSera">меркаптановая сера</param>
        /// <param name="calcChromCount">количество хроматограмм анализа</param>
        /// <param name="reference">справочник</param>
        /// <param name="settings">настройки проекта</param>
        /// <param name="mSeraRoundSettings">округление меркаптановой</param>
        /// <param name="allSeraRoundSettings">округление общей серы</param>
        /// <param name="errorComponents">ошибочные компоненты</param>
        /// <param name="noZeroChrom">не было ли нуля для шума</param>
        /// <param name="needZeroChrom">необходим ли ноль для шума</param>        
        /// <param name="specialCaseMessage">обозначение специального случая</param>        
        private static ReportSubSection CompositionAdditionalReport(List<PeakObject_1> sulfarsWrapper, double allSera, double mSera, int calcChromCount, ReferencePackage reference, GostP53367Settings_1 settings, bool mSeraRoundSettings, bool allSeraRoundSettings, List<string> errorComponents, bool noZeroChrom, bool needZeroChrom, string specialCaseMessage)
        {
            // Column 0 is grouped; the rows are the per-component concentrations, followed by
            // summary rows for mercaptan and total sulfur.
            var subSection = new ReportSubSection
            {
                Id = CompositionAdditionalConst, Name = Resources.Gost34723CompositionAdditionalTable, Style = TableStyle.Doubling,
                GroupForColumns = new List<int> {0},
                Table = new ReportTable()
            };
            subSection.AddKeyAndSimpleHeader("Component", Resources.Gost34723Component);
            subSection.AddKeyAndSimpleHeader("Concentration", Resources.Gost34723Concentration2);
            subSection.AddKeyAndSimpleHeader("UncertaintyGm", Resources.Gost34723UncertaintyGm);
            subSection.AddKeyAndSimpleHeader("MolarPerc", Resources.Gost34723MolarPerc);
            subSection.AddKeyAndSimpleHeader("UncertaintyMolPerc", Resources.Gost34723UncertaintyMolPerc);

            // Components flagged as measured in too few chromatograms; their cells are coloured
            // red.
            var outofRangeComponentsString = new List<string>();
            // Collects names of components without a molar mass; artificial and clone rows are
            // left out.
            var noMolar = Resources.Gost34723NoMolarLastTable1 + " ";
            var needNoMolarMesssage = false;

            // style1 to style4 are declared outside the row loop, so once a row turns them red
            // they stay red for later rows and for the summary rows.
            var style1 = CellStyle.D;
            var style2 = CellStyle.D;
            var style3 = CellStyle.D;
            var style4 = CellStyle.D;
            // The rounding format may be widened below for the whole table, not just for one row.
            var round = settings.Round;
            foreach (var compound in sulfarsWrapper)
            {
                // Changes the shared objects: any component below 1 loses its uncertainties and is
                // labelled non-normalized, overwriting the zeros SulfursReport set for Cmid equal
                // to 0.
                if (compound.Cmid < 1)
                {
                    compound.Rlim = double.NaN;
                    compound.Urel = double.NaN;
                    compound.Uabs = double.NaN;
                    compound.Acceptability = Resources.Gost34723NonNormalized;
                }
                // When any uncertainty is NaN and the format is "Fn", three more decimals are used
                // because values are divided by 1000: "F3" becomes "F6".
                if (double.IsNaN(compound.Uabs) && settings.Round.Contains("F"))
                {
                    try
                    {
                        // The number after "F" is parsed; a format such as "F" alone throws, is
                        // caught and leaves round unchanged.
                        var bbb = Convert.ToInt32(settings.Round.Substring(1));
                        bbb += 3;
                        round = "F" + bbb;
                    }
                    catch (Exception)
                    {
                        // ignored
                    }
                }
            }
            foreach (var s in sulfarsWrapper)
            {
                var hasErrR = false;
                var hasErrUt = false;
                // Fewer than three measurements flag a component, except hydrogen sulfide or
                // carbonyl sulfide with a zero result; unlike SulfursReport, InTable1 is not
                // checked here.
                if ((s.PeaksWrappers2.Count < 3) && (!(IsRefSynonim2(reference, s.Name1, Resources.Gost34723HydrogenSulfide) && s.Cmid == 0)) && (!(IsRefSynonim2(reference, s.Name1, Resources.Gost34723CarbonylSulfide) && s.Cmid == 0)))
                {
                    hasErrUt = true;
                    outofRangeComponentsString.Add(s.Name1);
                }
                // A zero result for hydrogen sulfide is still flagged when fewer than three
                // analysis chromatograms were calculated; the next check does the same for
                // carbonyl sulfide.
                if (IsRefSynonim2(reference, s.Name1, Resources.Gost34723HydrogenSulfide) && s.Cmid == 0 && calcChromCount < 3)
                {
                    hasErrUt = true;
                    outofRangeComponentsString.Add(s.Name1);
                }
                if (IsRefSynonim2(reference, s.Name1, Resources.Gost34723CarbonylSulfide) && s.Cmid == 0 && calcChromCount < 3)
                {
                    hasErrUt = true;
                    outofRangeComponentsString.Add(s.Name1);
                }
                // A component fails on range when the rounded Rc exceeds the rounded Rlim; with
                // either NaN there is no failure.
                var hasErrUrel = new DeltaValueRounded(s.Rc, s.Rc, 2).Delta;
                var urelLim = new DeltaValueRounded(s.Rlim, s.Rlim, 2).Delta;
                // Concentration and absolute uncertainty are divided by 1000 for this table: Cmid
                // 25 prints as 0.025.
                var conc1 = s.Cmid / 1000;
                var uabs = s.Uabs / 1000;
                var conc2 = double.NaN;
                if (!double.IsNaN(hasErrUrel) && (hasErrUrel > urelLim)) hasErrR = true;
                // Fixed divisor applied to the molar mass of sulfur.
                var tsd = 0.024055115367530223;
                var molarConcSulf = s.MolarMassSulfar;

                // The non-short-circuit | checks both NaN and zero; a missing molar mass leaves
                // conc2 as NaN, so the molar columns print blank.
                if (double.IsNaN(molarConcSulf) | molarConcSulf.IsZero())
                {
                    if (!s.artificial && !s.IsClone)
                    {
                        noMolar = noMolar + s.Name1 + ", ";
                        needNoMolarMesssage = true;
                    }
                }
                else
                {
                    // The coefficient is the molar mass divided by tsd; with RoundD it is reduced
                    // to three significant digits, for example 1.33333 becomes 1.33.
                    var koeffMolarMass = molarConcSulf / tsd;
                    if (settings.RoundD) koeffMolarMass = Convert.ToDouble(koeffMolarMass.ToString("G3"));
                    // Example: Cmid 20 and coefficient 2 give 20 / 10 / 2 = 1.
                    conc2 = s.Cmid / 10.0 / koeffMolarMass;
                    
                }
                var molarConcInaccUncer = double.NaN;
                // The molar uncertainty scales conc2 by Uabs/Cmid; Cmid 0 or NaN values give NaN,
                // which is blanked below.
                molarConcInaccUncer = conc2 * (s.Uabs / s.Cmid);
                // The rounded uncertainty is passed as the second argument when the concentration
                // text is formatted below.
                var uabs2 = new DeltaValueRounded(uabs, uabs, 0).Delta;

                var conc3 = new DeltaValueRounded(molarConcInaccUncer, molarConcInaccUncer, 0).Value;

                var conc1Str = "";
                var uabsStr = "";
                var conc2Str = "";
                var conc3Str = "";
                if (round != "R")
                {
                    conc1Str = new DeltaValueRounded(conc1, uabs2, 0).ValueString;
                    // A positive concentration without uncertainty is printed with the plain
                    // format instead of the uncertainty-based text.
                    if (double.IsNaN(uabs) && conc1 > 0) conc1Str = conc1.ToString(round);

                    var uabs3 = new DeltaValueRounded(uabs, uabs, 0).Value; 
                    uabsStr = new DeltaValueRounded(uabs3, uabs3, 0).ValueString;

                    // When the molar uncertainty is NaN or zero, the molar concentration uses the
                    // plain format; otherwise its text is built with the uncertainty.
                    if ((double.IsNaN(conc3) | conc3 == 0) && conc2 > 0) conc2Str = conc2.ToString(round);
                    else conc2Str = new DeltaValueRounded(conc2, conc3, 0).ValueString;

                    conc3Str = new DeltaValueRounded(molarConcInaccUncer, molarConcInaccUncer, 0).ValueString;
                }
                else
                {
                    // In "R" mode all four values are printed unrounded.
                    conc1Str = conc1.ToString();
                    uabsStr = uabs.ToString();
                    conc2Str = conc2.ToString();
                    conc3Str = molarConcInaccUncer.ToString();
                }
                // NaN texts become blanks in every column.
                if (conc1Str.ToLower().Contains("nan")) conc1Str = "";
                if (uabsStr.ToLower().Contains("nan")) uabsStr = "";
                if (conc2Str.ToLower().Contains("nan")) conc2Str = "";
                if (conc3Str.ToLower().Contains("nan")) conc3Str = "";
                                
                var hasErrR2 = false;
                var hasErrR22 = false;
                // The thresholds 1 and 50 divided by 1000 give "< 0,001" and "> 0,05", matching
                // the unit scaling of this table; clone rows show nothing else.
                if (s.IsClone)      //  если в таблице зависимости были ошибки конц<1 или конц>50, вывести эти пики прочерками и в скобках
                {
                    if (s.ConcLessThan1) conc1Str = "< 0,001";
                    if (s.ConcMoreThan50) conc1Str = "> 0,05";
                    
                    uabsStr = "";
                    conc2Str = "";
                    conc3Str = "";
                }

                else
                {
                    // Only non-clones with a positive concentration count as errors; mercaptans
                    // also mark the mercaptan summary row.
                    foreach (string ec in errorComponents)
                    {
                        if (s.Name1 == ec && s.Cmid > 0)
                        {
                            hasErrR2 = true;
                            if (s.IsMercaptan) hasErrR22 = true;
                        }
                    }
                }

                // The original row of a cloned component shows its concentration in parentheses
                // next to the clone row.
                if (s.needClone) conc1Str = "(" + conc1Str + ")";   //  если выводятся клоны


                // style11 to style14 apply to this row only and are reset for every component.
                var style11 = CellStyle.D;
                var style12 = CellStyle.D;
                var style13 = CellStyle.D;
                var style14 = CellStyle.D;
                // A range failure marks the mercaptan uncertainty (style2) and the total-sulfur
                // uncertainty (style4) for the summary rows.
                if (hasErrR)
                {
                    style2 = CellStyle.DRed;
                    style4 = CellStyle.DRed;
                 }
                // Too few measurements mark all four summary cells red.
                if (hasErrUt)
                {
                    style1 = CellStyle.DRed;
                    style2 = CellStyle.DRed;
                    style3 = CellStyle.DRed;
                    style4 = CellStyle.DRed;
                }
                // Both branches give the same result: whenever hasErrUt is set, this row's
                // uncertainty columns turn red.
                if (hasErrR && hasErrUt)
                {
                    style12 = CellStyle.DRed;
                    style14 = CellStyle.DRed;
                }
                else if (!hasErrR && hasErrUt)
                {
                    style12 = CellStyle.DRed; style14 = CellStyle.DRed;
                }
                // A component from the calibration error list turns its whole row red, along with
                // the total-sulfur cells; mercaptans also turn the mercaptan concentration cell
                // red.
                if (hasErrR2)       //  если концентрация не равна 0
                {
                    style11 = CellStyle.DRed; style12 = CellStyle.DRed; style13 = CellStyle.DRed; style14 = CellStyle.DRed;
                    style3 = CellStyle.DRed; style2 = CellStyle.DRed; style4 = CellStyle.DRed;
                    if (hasErrR22) {style1 = CellStyle.DRed; style2 = CellStyle.DRed; }     //  если проблема в меркаптанах
                }

                subSection.Table.Add(new Cells(new Cell(s.Name1, "R"), new Cell(conc1Str, style11, "R"), new Cell(uabsStr, style12, "R"), new Cell(conc2Str, style13, "R"), new Cell(conc3Str, style14, "R")));
            }

            // Summary values are divided by 1000 like the component rows; mSera and allSera come
            // in unscaled.
            var conc4 = mSera / 1000;
            var conc1stm = "";
            // The mercaptan uncertainty is taken from ValueSource of the aggregate stored on the
            // first element.
            var conc1stmR = Convert.ToDouble(sulfarsWrapper.FirstOrDefault()?.CommonMercaptanSulfur123.ValueSource) / 1000;
            // When DeltaSource is NaN, the mercaptan uncertainty is treated as NaN as well.
            if (double.IsNaN(Convert.ToDouble(sulfarsWrapper.FirstOrDefault()?.CommonMercaptanSulfur123.DeltaSource))) conc1stmR = double.NaN;

            var uabsR = "";
            var conc2tmR = allSera / 1000;
            var conc2R = "";
            // The total-sulfur uncertainty is DeltaSource of the same aggregate.
            var conc2tmR1 = Convert.ToDouble(sulfarsWrapper.FirstOrDefault()?.CommonMercaptanSulfur123.DeltaSource) / 1000;
            var conc2stm = "";

            // Raw output in "R" mode; otherwise each sum is printed with its rounded uncertainty
            // when one exists, and with the plain format when not.
            if (settings.Round == "R")
            {
                conc1stm = conc4.ToString();
                uabsR = conc1stmR.ToString();
                conc2R = conc2tmR.ToString();
                conc2stm = conc2tmR1.ToString();
            }
            else
            {
                // Zero or NaN uncertainty leaves the cell blank, and the concentration falls back
                // to the plain format.
                if (double.IsNaN(conc1stmR) | conc1stmR == 0) uabsR = "";
                else uabsR = new DeltaValueRounded(conc1stmR, conc1stmR, 0).DeltaString;

                if (uabsR != "") conc1stm = new DeltaValueRounded(conc4, Convert.ToDouble(uabsR), 0).ValueString;
                else conc1stm = conc4.ToString(settings.Round);

                if (double.IsNaN(conc2tmR1) | conc2tmR1 == 0) conc2stm = "";
                else conc2stm = new DeltaValueRounded(conc2tmR1, conc2tmR1, 0).DeltaString;

                if (conc2stm != "") conc2R = new DeltaValueRounded(conc2tmR, Convert.ToDouble(conc2stm), 0).ValueString;
                else conc2R = conc2tmR.ToString(settings.Round);
            }

            if (conc1stm.ToLower().Contains("nan")) conc1stm = "";
            // The noMercSUncert flag on the first element blanks the mercaptan uncertainty, and
            // noTotalSUncert does the same for total sulfur below.
            if (uabsR.ToLower().Contains("nan") | (sulfarsWrapper.FirstOrDefault()).noMercSUncert) uabsR = "";
            if (conc2R.ToLower().Contains("nan")) conc2R = "";
            if (conc2stm.ToLower().Contains("nan") | (sulfarsWrapper.FirstOrDefault()).noTotalSUncert) conc2stm = "";

            // In special cases the sum is printed as "< value" with four decimals, or as "0" when
            // it is not positive.
            if (mSeraRoundSettings) if (conc4 > 0) conc1stm = "< " + conc4.ToString("F4"); else conc1stm = "0";
            if (allSeraRoundSettings) if (conc2tmR > 0) conc2R = "< " + conc2tmR.ToString("F4"); else conc2R = "0";

            // The uncertainty texts for the first summary rows are copied so that the special
            // cases can override them while the parenthesised rows keep the computed ones.
            var conc2stm2 = uabsR;
            var conc3tm2_1 = conc2stm;

            // Случай с special-случаями - не менять местами!
            if (specialCaseMessage == "A")
            {
                conc2stm2 = "0";
                conc3tm2_1 = "0";
            }
            else if (specialCaseMessage == "B")
            {
                conc2stm2 = "0";
            }

            // The first mercaptan row; its molar columns are always empty.
            subSection.Table.Add(new Cells(new Cell(Resources.Gost34723MercaptaneSulfur, "R"), new Cell(conc1stm, style1, "R"), new Cell(conc2stm2, style2, "R"), new Cell("", "R"), new Cell("", "R")));

            // In special cases a second row shows, in parentheses, the sum of CmidMercAll over
            // reference mercaptans divided by 1000, with the uncertainty as computed.
            if (mSeraRoundSettings)
            {
                var conc1tm = (sulfarsWrapper.Where(inHa => inHa.InHandBook & inHa.IsMercaptan).Sum(s => s.CmidMercAll) / 1000).ToString("F4");
                conc1tm = "(" + conc1tm + ")";
                subSection.Table.Add(new Cells(new Cell(Resources.Gost34723MercaptaneSulfur, "R"), new Cell(conc1tm, style1, "R"), new Cell(uabsR, style2, "R"), new Cell("", "R"), new Cell("", "R")));
            }

            // Repeated NaN checks, because the special-case formatting can run after the earlier
            // blanking.
            if (conc2R.ToLower().Contains("nan")) conc2R = "";
            if (conc2stm.ToLower().Contains("nan")) conc2stm = "";
            // Total-sulfur row; in special case A its uncertainty shows "0".
            subSection.Table.Add(new Cells(new Cell(Resources.Gost34723TotalSulfur, "R"), new Cell(conc2R, style3, "R"), new Cell(conc3tm2_1, style4, "R"), new Cell("", "R"), new Cell("", "R")));

            // The total-sulfur counterpart of the parenthesised mercaptan row, using
            // CommonSulfarAll.
            if (allSeraRoundSettings)
            {
                var conc2tm = (sulfarsWrapper.Where(inHa => inHa.InHandBook & inHa.IsSulfur).Sum(s => s.CommonSulfarAll) / 1000).ToString("F4");
                conc2tm = "(" + conc2tm + ")";
                subSection.Table.Add(new Cells(new Cell(Resources.Gost34723TotalSulfur, "R"), new Cell(conc2tm, style3, "R"), new Cell(conc2stm, style4, "R"), new Cell("", "R"), new Cell("", "R")));
            }

            // Removes the trailing ", " after the last name before the closing text is added.
            if (needNoMolarMesssage) 
            {
                noMolar = noMolar.Remove(noMolar.Length - 1, 1);
                noMolar = noMolar.Remove(noMolar.Length - 1, 1);
                noMolar = noMolar + ". " + Resources.Gost34723NoMolarLastTable2;
                subSection.Messages.AddCell(noMolar, "R");
            }
            // Only notes that the calibration tables had errors; the affected components were
            // already coloured above.
            if (errorComponents.Count > 0)
            {
                subSection.Messages.AddCell(Resources.Gost34723FewTablesError2, "R");
            }

            return subSection;
        }

        /// <summary>
        /// Формирует таблицу о концентрациях серы, отдельной меркаптановой серы и общей серы
        /// </summary>
        /// <param name="sulfarsWrapper">список расчетных убъектов мсв, мбд, общая серы</param>
        /// <param name="allSera">общая сера</param>
        /// <param name="mSera">меркаптановая сера</param>
        /// <param name="calcChromCount">количество хроматограмм анализа</param>
        /// <param name="reference">справочник</param>
        /// <param name="settings">настройки проекта</param>
        /// <param name="mSeraRoundSettings">округление меркаптановой</param>
        /// <param name="allSeraRoundSettings">округление общей серы</param>
        /// <param name="errorComponents">ошибочные компоненты</param>
        /// <param name="gradPeaks">градуированные компоненты</param>
        /// <param name="noZeroChrom">не было ли нуля для шума</param>
        /// <param name="needZeroChrom">необходим ли ноль для шума</param>        
        private static ReportSubSection SulfursReport(List<PeakObject_1> sulfarsWrapper, double allSera, double mSera, int calcChromCount, ReferencePackage reference, GostP53367Settings_1 settings, bool mSeraRoundSettings, bool allSeraRoundSettings, List<string> errorComponents,List<PeakGradRelation_1> gradPeaks , bool noZeroChrom, bool needZeroChrom, List<string> rangeErrors, string specialCaseMessage, string concsOutRangeMessage)
        {
            // Messages are numbered in this table; their order follows the order of the checks at
            // the end of the method.
            var subSection = new ReportSubSection
            {
                Id = SulfursConst, Name = Resources.Gost34723SulfarsTable, Style = TableStyle.Doubling,
                Table = new ReportTable(), IsNumerableMessages = true,
                GroupForColumns = new List<int> {0}
            };
            // Seven columns; every component row and both summary rows fill all of them.
            subSection.AddKeyAndSimpleHeader("Component", Resources.Gost34723Component);
            subSection.AddKeyAndSimpleHeader("Concentration", Resources.Gost34723Concentration);
            subSection.AddKeyAndSimpleHeader("UncertaintyAbs", Resources.Gost34723AbsUncert + ", " + Resources.Gost34723ConcUnit); 
            subSection.AddKeyAndSimpleHeader("UncertaintyRel", Resources.Gost34723UnOtn);
            subSection.AddKeyAndSimpleHeader("Range", Resources.Gost34723Range);
            subSection.AddKeyAndSimpleHeader("RangeNorm", Resources.Gost34723ResponceRangeNorm);
            subSection.AddKeyAndSimpleHeader("Acceptability", Resources.CommonAcceptability);

            //  собрать все отказанные компоненты в одно сообщение
            var badRangeComponents = new List<string>();
            // Components measured fewer than three times; listed in one message after the table.
            var outofRangeComponentsString = new List<string>();
            var needKomponetsLess1 = new List<string>();
            var needKomponetsLess50 = new List<string>();
            
            var konsEr1 = "";
            var mercAcceptability = "";
            var totalAcceptability = "";

            // style1 to style6 cover the summary rows and keep any red set by earlier component
            // rows.
            var style1 = CellStyle.D;
            var style2 = CellStyle.D;
            var style3 = CellStyle.D;
            var style4 = CellStyle.D;
            var style5 = CellStyle.D;
            var style6 = CellStyle.D;

            var needKomponetsMoreInterval = new List<string>();
            var needKomponetsLessInterval = new List<string>();
            var isShowHack = false;
            var konsEr2 = "";

            // True when every mercaptan is below 1, also when there are no mercaptans; it switches
            // the "<" summary text to one decimal.
            var isMercLess1 = false;
            if (sulfarsWrapper.Where(c => c.IsMercaptan).All(comp => comp.Cmid < 1)) isMercLess1 = (true);

            var isSeraLess1 = false;
            // Hydrogen sulfide is matched through reference synonyms; this flag and the carbonyl
            // sulfide flag below are used only together with isMercLess1.
            if (sulfarsWrapper.Where(c =>  IsRefSynonim2(reference, c.Name1, Resources.Gost34723HydrogenSulfide)).All(comp => comp.Cmid < 1)) isSeraLess1 = (true);

            var isCos = false;
            if (sulfarsWrapper.Where(c => IsRefSynonim2(reference, c.Name1, Resources.Gost34723CarbonylSulfide)).All(comp => comp.Cmid < 1)) isCos = (true);

            // Non-clone sulfur components at or above 1, and below 1, for the mixed-concentration
            // message.
            var ccc2 = sulfarsWrapper.Where(s => !s.IsClone && s.IsSulfur && s.Cmid >= 1).ToList();
            
            var ccc2s = sulfarsWrapper.Where(s => !s.IsClone && s.IsSulfur && s.Cmid < 1).ToList();
            
            // The message needs at least one component at or above 1 and at least two below 1:
            // counts 2 and 2 add it, 1 and 1 do not.
            if ((ccc2.Count >= 1) & (ccc2s.Count > 1)) konsEr2 = Resources.Gost34723ConcLess1Error_1;
            
            foreach (var s in sulfarsWrapper)
            {
                var hasErrR = false;
                var hasErrUt = false;
                // Same too-few-measurements rule as in the composition table, but only for
                // components in table 1.
                if ((s.PeaksWrappers2.Count < 3) && (!(IsRefSynonim2(reference, s.Name1, Resources.Gost34723HydrogenSulfide) && s.Cmid == 0)) && (!(IsRefSynonim2(reference, s.Name1, Resources.Gost34723CarbonylSulfide) && s.Cmid == 0)) && s.InTable1)
                {
                    hasErrUt = true;
                    outofRangeComponentsString.Add(s.Name1);
                }
                // Zero results for hydrogen sulfide and carbonyl sulfide still count when fewer
                // than three analysis chromatograms were used.
                if (IsRefSynonim2(reference, s.Name1, Resources.Gost34723HydrogenSulfide) && s.Cmid == 0 && calcChromCount < 3)
                {
                    hasErrUt = true;
                    outofRangeComponentsString.Add(s.Name1);
                }
                if (IsRefSynonim2(reference, s.Name1, Resources.Gost34723CarbonylSulfide) && s.Cmid == 0 && calcChromCount < 3)
                {
                    hasErrUt = true;
                    outofRangeComponentsString.Add(s.Name1);
                }

                // Changes the shared object: below 1, uncertainties and limits are cleared and the
                // row is labelled non-normalized, and isShowHack adds the matching message.
                if (s.Cmid < 1) 
                {
                    s.Rlim = double.NaN;
                    s.Urel = double.NaN;
                    s.Uabs = double.NaN;
                    s.Acceptability = Resources.Gost34723NonNormalized;
                    isShowHack = true;

                    // An exact zero gets zero uncertainty and zero Rc, so the row prints 0 instead
                    // of blanks; Rlim stays NaN.
                    if (s.Cmid == 0)
                    {
                        s.Rc = 0;
                        s.Uabs = 0;
                        s.Urel = 0;
                    }
                }

                // ВАЖНО !!! Отсюда начинаются округления
                var uabs2 = new DeltaValueRounded(s.Uabs, s.Uabs, 0).Delta;
                
                // Rounded Rc and Rlim are used for the range check below; the raw values are used
                // only in "R" mode.
                var ures2 = new DeltaValueRounded(s.Rc, s.Rc, 2).Delta;
                var ures22 = new DeltaValueRounded(s.Rlim, s.Rlim, 2).Delta;
                var accaptabillity = s.Acceptability;
                
                var boldGreen1 = CellStyle.D;

                // The absolute uncertainty is rounded twice through DeltaValueRounded before it
                // becomes text.
                var s2 = new DeltaValueRounded(s.Uabs, s.Uabs, 0).Value;
                
                var conc2 = new DeltaValueRounded(s2, s2, 0).ValueString;
                var urel = new DeltaValueRounded(s.Urel, s.Urel, 2).ValueString;
                // The concentration text is built with the rounded uncertainty as the second
                // argument.
                var cmid0 = new DeltaValueRounded(s.Cmid, uabs2, 0).ValueString;
                // A positive concentration without uncertainty falls back to the plain rounding
                // format.
                if (double.IsNaN(s.Uabs) && s.Cmid > 0)
                {
                    cmid0 = s.Cmid.ToString(settings.Round);
                }
                // Rc and Rlim texts for the range and norm columns.
                var ures1 = new DeltaValueRounded(s.Rc, s.Rc, 2).ValueString;
                var ures11 = new DeltaValueRounded(s.Rlim, s.Rlim, 2).ValueString;
                // A rounded Rc above the rounded Rlim fails the component; it is named in the
                // unsatisfactory-results message.
                if (!double.IsNaN(ures2) && (ures2 > ures22))
                {
                    hasErrR = true;
                    badRangeComponents.Add(s.Name1);
                }
                // No Rlim makes the row non-normalized, though a later error can still mark it
                // unacceptable.
                if (double.IsNaN(ures22))
                {
                    accaptabillity = Resources.Gost34723NonNormalized;
                    boldGreen1 = CellStyle.D;
                }
                // Вывод значений без округления
                if (settings.Round == "R")
                {
                    conc2 = s.Uabs.ToString();
                    urel = s.Urel.ToString();
                    cmid0 = s.Cmid.ToString();
                    ures1 = s.Rc.ToString();
                    ures11 = s.Rlim.ToString();
                }

                // Any NaN text becomes blank before the row is assembled.
                if (conc2.ToLower().Contains("nan")) conc2 = "";
                if (urel.ToLower().Contains("nan")) urel = "";
                if (cmid0.ToLower().Contains("nan")) cmid0 = "";
                if (ures1.ToLower().Contains("nan")) ures1 = "";
                if (ures11.ToLower().Contains("nan")) ures11 = "";

                var hasErrR2 = false;
                var hasErrR22 = false;
                // Clone rows show only "< 1" or "> 50" and an empty acceptability, and their
                // component is named in the matching message.
                if (s.IsClone)      //  если в таблице зависимости были ошибки конц<1 или конц>50, вывести эти пики прочерками и в скобках
                {
                    if (s.ConcLessThan1)
                    {
                        needKomponetsLess1.Add(s.Name1);
                        cmid0 = "< 1";
                    }
                    if (s.ConcMoreThan50)
                    {
                        needKomponetsLess50.Add(s.Name1);
                        cmid0 = "> 50";
                    }
                    accaptabillity = "";
                }

                else
                {
                    // Only non-clone rows are checked against the calibration error list and the
                    // calibrated range.
                    foreach (string ec in errorComponents)
                    {
                        if (s.Name1 == ec && s.Cmid > 0)
                        {
                            hasErrR2 = true;
                            if (s.IsMercaptan) hasErrR22 = true;
                        }
                    }
                    // Each component is compared with the concentration range of its calibration
                    // relation, matched by name.
                    foreach (var gradPeak in gradPeaks)      //  проверка выхода концентрации за диапазон градуировки
                    {
                        if (s.Name1 == gradPeak.Name)
                        {
                            // Upper limit: 1.25 × Cmax, capped at 50. With Cmax 20 the limit is
                            // 25, so Cmid 30 is flagged; values of 50 or more are not, being
                            // covered by the clone rows.
                            var maxConc = 1.25 * gradPeak.Cmax;
                            if (maxConc > 50) maxConc = 50;
                            if (s.Cmid > maxConc & s.Cmid < 50) needKomponetsMoreInterval.Add(s.Name1);

                            // Lower limit: 0.5 × Cmin, at least 1. With Cmin 4 the limit is 2, so
                            // Cmid 1.5 is flagged; values of 1 or less are not.
                            var minConc = 0.5 * gradPeak.Cmin;
                            if (minConc < 1) minConc = 1;
                            if (s.Cmid < minConc & s.Cmid > 1) needKomponetsLessInterval.Add(s.Name1);
                        }
                    }
                }

                // As in the composition table, the original row of a cloned component shows its
                // concentration in parentheses.
                if (s.needClone) cmid0 = "(" + cmid0 + ")";   //  если выводятся клоны

                // Per-row cell styles, reset for every component; style1 to style6 carry over to
                // the summary rows.
                var styleCmid = CellStyle.D;
                var styleUabs = CellStyle.D;
                var styleUrel = CellStyle.D;
                var styleRange = CellStyle.D;
                var styleRangeNorm = CellStyle.D;

                // A range failure makes the row unacceptable, sets the mercaptan-and-total-sulfur
                // warning and colours the uncertainty summary cells.
                if (hasErrR)
                {
                    accaptabillity = Resources.CommonUnacceptable;
                    boldGreen1 = CellStyle.DRed;
                    konsEr1 = Resources.Gost34723MercAndTotalSulfurNotCorrect;
                    style3 = CellStyle.DRed;
                    style2 = CellStyle.DRed;
                    style6 = CellStyle.DRed;
                    style5 = CellStyle.DRed;
                }

                // Too few measurements make the row unacceptable and colour all summary cells
                // except style4 and style5's counterpart already handled, including the
                // concentration cells.
                if (hasErrUt)
                {
                    accaptabillity = Resources.CommonUnacceptable;
                    boldGreen1 = CellStyle.DRed;
                    konsEr1 = Resources.Gost34723MercAndTotalSulfurNotCorrect;
                    style1 = CellStyle.DRed;
                    style3 = CellStyle.DRed;
                    style2 = CellStyle.DRed;
                    style4 = CellStyle.DRed;
                    style6 = CellStyle.DRed;
                    style5 = CellStyle.DRed;
                }

                // Which of this row's cells turn red depends on the combination: range only marks
                // the range column, too few measurements mark the uncertainty columns, and both
                // mark all four.
                if (hasErrR && hasErrUt)
                {
                    styleUabs = CellStyle.DRed;
                    styleUrel = CellStyle.DRed;
                    styleRange = CellStyle.DRed;
                    styleRangeNorm = CellStyle.DRed;
                }
                else if (hasErrR && !hasErrUt)
                {
                    styleRange = CellStyle.DRed;
                }
                else if (!hasErrR && hasErrUt)
                {
                    styleUabs = CellStyle.DRed;
                    styleUrel = CellStyle.DRed;
                }

                // A calibration error turns the whole row red and makes the total-sulfur summary
                // unacceptable.
                if (hasErrR2)
                {
                    styleCmid = CellStyle.DRed;
                    styleUabs = CellStyle.DRed;
                    styleUrel = CellStyle.DRed;
                    boldGreen1 = CellStyle.DRed;
                    accaptabillity = Resources.CommonUnacceptable;
                    style4 = CellStyle.DRed;
                    style5 = CellStyle.DRed;
                    style6 = CellStyle.DRed;
                    totalAcceptability = Resources.CommonUnacceptable;
                    // For a mercaptan the mercaptan summary row is also marked unacceptable.
                    if (hasErrR22)
                    {
                        style1 = CellStyle.DRed;
                        style2 = CellStyle.DRed;
                        style3 = CellStyle.DRed;
                        mercAcceptability = Resources.CommonUnacceptable;
                    }
                }

                // Cells in column order: name, concentration, absolute and relative uncertainty,
                // range, norm and acceptability.
                subSection.Table.Add(new Cells(new Cell(s.Name1, "R"), new Cell(cmid0, styleCmid, "R"), new Cell(conc2, styleUabs, "R"), new Cell(urel, styleUrel, "R"), new Cell(ures1, styleRange, "R"), new Cell(ures11, styleRangeNorm, "R"), new Cell(accaptabillity, boldGreen1, "R")));
            }



            // Without a computed aggregate on the first element, a zero one is created there; with
            // fewer than three analysis chromatograms, mercaptan sulfur itself is listed as
            // measured too few times.
            if (sulfarsWrapper.FirstOrDefault()?.CommonMercaptanSulfur123 == null)
            {       // если нет рассчитанного значения, записывается 0
                sulfarsWrapper.FirstOrDefault().CommonMercaptanSulfur123 = new DeltaValueRounded(0,0,0);
                if (calcChromCount < 3) outofRangeComponentsString.Add(Resources.Gost34723MercaptaneSulfur);
            }
            
            // Unlike the composition table, this table keeps the sums unscaled.
            var conc4 = mSera;
            var conc1stm = "";
            // ValueSource of the aggregate is the mercaptan sulfur uncertainty; it becomes NaN
            // when DeltaSource is NaN.
            var conc1stmR = Convert.ToDouble(sulfarsWrapper.FirstOrDefault()?.CommonMercaptanSulfur123.ValueSource);     //  меркаптановая сера
            if (double.IsNaN(Convert.ToDouble(sulfarsWrapper.FirstOrDefault()?.CommonMercaptanSulfur123.DeltaSource))) conc1stmR = double.NaN;

            var uabsR = "";
            // The first element's sUrelM and sUrel supply the relative uncertainties of the
            // mercaptan and total-sulfur rows.
            var uabsR2 = sulfarsWrapper.FirstOrDefault().sUrelM;
            var urelR = "";
            var conc2tmR = allSera;
            var conc2R = "";
            // DeltaSource of the aggregate is the total-sulfur uncertainty.
            var conc2tmR1 = Convert.ToDouble(sulfarsWrapper.FirstOrDefault()?.CommonMercaptanSulfur123.DeltaSource);
            var conc2stm = "";
            var conc3tm2 = sulfarsWrapper.FirstOrDefault().sUrel;
            var conc3tm = "";

            // "R" prints every summary value unrounded; otherwise a zero or NaN uncertainty leaves
            // its cell blank.
            if (settings.Round == "R")
            {
                conc1stm = conc4.ToString();
                uabsR = conc1stmR.ToString();
                urelR = uabsR2.ToString();
                conc2R = conc2tmR.ToString();
                conc2stm = conc2tmR1.ToString();
                conc3tm = conc3tm2.ToString();
            }
            else
            {
                // A blank mercaptan uncertainty makes the concentration fall back to the plain
                // rounding format.
                if (double.IsNaN(conc1stmR) | conc1stmR == 0) uabsR = "";
                else uabsR = new DeltaValueRounded(conc1stmR, conc1stmR, 0).DeltaString;

                if (double.IsNaN(uabsR2) | uabsR2 == 0) urelR = "";
                else urelR = new DeltaValueRounded(uabsR2, uabsR2, 0).DeltaString;

                // The rounded uncertainty text is parsed back with the current culture and then
                // used to format the concentration.
                if (uabsR != "") conc1stm = new DeltaValueRounded(conc4, Convert.ToDouble(uabsR), 0).ValueString;
                else conc1stm = conc4.ToString(settings.Round);

                if (double.IsNaN(conc2tmR1) | conc2tmR1 == 0) conc2stm = "";
                else conc2stm = new DeltaValueRounded(conc2tmR1, conc2tmR1, 0).DeltaString;

                if (double.IsNaN(conc3tm2) | conc3tm2 == 0) conc3tm = "";
                else conc3tm = new DeltaValueRounded(conc3tm2, conc3tm2, 0).DeltaString;

                // Same rule for total sulfur: with an uncertainty the concentration follows it,
                // without one the plain format is used.
                if (conc2stm != "") conc2R = new DeltaValueRounded(conc2tmR, Convert.ToDouble(conc2stm), 0).ValueString;
                else conc2R = conc2tmR.ToString(settings.Round);
            }

            // When every mercaptan is below 1, the "<" text uses one decimal: mSera 0.43 prints as
            // "< 0.4".
            string roundMscertificate = settings.Round;
            if (isMercLess1) roundMscertificate = "F1";
            // In special cases a positive mercaptan sum prints as "< value", and zero as "0".
            if (mSeraRoundSettings) if (mSera > 0) conc1stm = "< " + mSera.ToString(roundMscertificate); else conc1stm = "0";
            
            if (conc1stm.ToLower().Contains("nan")) conc1stm = "";
            if (uabsR.ToLower().Contains("nan")) uabsR = "";
            if (urelR.ToLower().Contains("nan")) urelR = "";

            // Copies let the special cases override the first summary rows while the parenthesised
            // rows keep the computed uncertainties.
            var uabsR1 = uabsR;
            var urelR1 = urelR;
            var conc2stm2 = conc2stm;
            var conc3tm2_1 = conc3tm;

            // Случай с special-случаями - не менять местами!
            if (specialCaseMessage == "A")
            {
                uabsR1 = "0";
                urelR1 = "0";
                conc2stm2 = "0";
                conc3tm2_1 = "0";
            }
            else if (specialCaseMessage == "B")
            {
                uabsR1 = "0";
                urelR1 = "0";
            }

            // Mercaptan sulfur row; the range and norm columns are empty, and acceptability is
            // non-empty only after a mercaptan calibration error.
            subSection.Table.Add(new Cells(new Cell(Resources.Gost34723MercaptaneSulfur, "R"), new Cell(conc1stm, style1, "R"), new Cell(uabsR1, style2, "R"), new Cell(urelR1, style3, "R"), new Cell("", "R"), new Cell("", "R"), new Cell(mercAcceptability, style1, "R")));

            // In special cases the parenthesised row shows the sum of CmidMercAll over reference
            // mercaptans.
            if (mSeraRoundSettings)
            {
                // Formatted with the settings' rounding, or with one decimal when every mercaptan
                // is below 1.
                var conc1tm = sulfarsWrapper.Where(inHa => inHa.InHandBook & inHa.IsMercaptan).Sum(s => s.CmidMercAll).ToString(settings.Round);
                if (isMercLess1) conc1tm = sulfarsWrapper.Where(inHa => inHa.InHandBook & inHa.IsMercaptan).Sum(s => s.CmidMercAll).ToString("F1");
                conc1tm = "(" + conc1tm + ")";
                subSection.Table.Add(new Cells(new Cell(Resources.Gost34723MercaptaneSulfur, "R"), new Cell(conc1tm, style1, "R"), new Cell(uabsR, style2, "R"), new Cell(urelR, style3, "R"), new Cell("", "R"), new Cell("", "R"), new Cell(mercAcceptability, style1, "R")));
            }
            // One decimal is used only when mercaptans, hydrogen sulfide and carbonyl sulfide are
            // all below 1.
            var roundkof1 = settings.Round;
            if (isMercLess1 && isSeraLess1 && isCos) roundkof1 = "F1";
            // As with mercaptans: a positive total prints as "< value", zero as "0".
            if (allSeraRoundSettings) if (allSera > 0) conc2R = "< " + allSera.ToString(roundkof1); else conc2R = "0";
            if (conc2R.ToLower().Contains("nan")) conc2R = "";
            if (conc2stm.ToLower().Contains("nan")) conc2stm = "";
            if (conc3tm.ToLower().Contains("nan")) conc3tm = "";
            subSection.Table.Add(new Cells(new Cell(Resources.Gost34723TotalSulfur, "R"), new Cell(conc2R, style4, "R"), new Cell(conc2stm2, style5, "R"), new Cell(conc3tm2_1, style6, "R"), new Cell("", "R"), new Cell("", "R"), new Cell(totalAcceptability, style4, "R")));

            // The parenthesised total-sulfur row sums CommonSulfarAll over reference sulfur
            // components.
            if (allSeraRoundSettings) 
            {
                var conc2tm = sulfarsWrapper.Where(inHa => inHa.InHandBook & inHa.IsSulfur).Sum(s => s.CommonSulfarAll).ToString(settings.Round);
                if (isMercLess1 && isSeraLess1 && isCos) conc2tm = sulfarsWrapper.Where(inHa => inHa.InHandBook & inHa.IsSulfur).Sum(s => s.CommonSulfarAll).ToString("F1");
                conc2tm = "(" + conc2tm + ")";
                subSection.Table.Add(new Cells(new Cell(Resources.Gost34723TotalSulfur, "R"), new Cell(conc2tm, style4, "R"), new Cell(conc2stm, style5, "R"), new Cell(conc3tm, style6, "R"), new Cell("", "R"), new Cell("", "R"), new Cell(totalAcceptability, style4, "R")));
            }
            //  ниже - сообщения раздела
            if (needKomponetsLess1.Count > 0)
            {
                // The section's messages follow in a fixed order: concentrations below 1, then
                // above 50, then too few measurements.
                var hhhz = GetMessage(Resources.Gost34723LessThan1ConcMessage_1, Resources.Gost34723LessThan1ConcMessage2, needKomponetsLess1, true);
                subSection.Messages.AddCell(hhhz, "R");
            }
            if (needKomponetsLess50.Count > 0)
            {
                var hhhz = GetMessage(Resources.Gost34723MoreThan50ConcMessage1_1, Resources.Gost34723MoreThan50ConcMessage2, needKomponetsLess50, true);
                subSection.Messages.AddCell(hhhz, "R");
            }
            // Names are passed as a list and rendered with the left-aligned OoxLeft style.
            if (outofRangeComponentsString.Count > 0)
            {
                subSection.Messages.AddCellStringWithList(Resources.Gost34723NotEqual3Measures, outofRangeComponentsString, CellStyle.OoxLeft);
            }
            // The mixed-concentration message is set earlier, when at least one component is at or
            // above 1 and more than one is below 1.
            if (konsEr2 != "") subSection.Messages.AddCell(konsEr2, "R");                            // >1 компонентов < 1
            // Any range expression from the sulfur calculation adds this message; the expressions
            // themselves are not printed.
            if (rangeErrors.Count > 0) subSection.Messages.AddCell(Resources.Gost34723ConcLessRange, "R");
            // Any non-empty value adds the same resource text; the passed text itself is not
            // printed.
            if (concsOutRangeMessage != "") subSection.Messages.AddCell(Resources.Gost34723ConcentrationsOutRange, "R");
            // Only "A" and "B" are ever set; any other non-empty value would print the B text.
            if (specialCaseMessage != "")
            {
                if (specialCaseMessage == "A")
                    subSection.Messages.AddCell(Resources.Gost34723SpecialCaseA_1, "R");
                else subSection.Messages.AddCell(Resources.Gost34723SpecialCaseB_1, "R");
            }

            //  ниже - неудовлетворительные результаты анализа
            if (badRangeComponents.Count > 0)
            {
                // Components whose rounded Rc exceeded the rounded Rlim.
                subSection.Messages.AddCellStringWithList(Resources.Gost34723BadAnalysisResults, badRangeComponents, CellStyle.OoxLeft);
            }

            if (konsEr1 != "") subSection.Messages.AddCell(konsEr1, "R");
                        
            // The non-short-circuit & evaluates both comparisons; a null or empty message is
            // skipped.
            if (sulfarsWrapper.FirstOrDefault().noNoiseChromMessage != "" & sulfarsWrapper.FirstOrDefault().noNoiseChromMessage != null)
                subSection.Messages.AddCell(sulfarsWrapper.FirstOrDefault().noNoiseChromMessage, "R");

            // Added when no zero-signal chromatogram was chosen for the analysis.
            if (noZeroChrom)
            {
                subSection.Messages.AddCell(Resources.Gost34723NoZeroChrom_1, "R");
            }

            // Notes calibration-table errors; the rows themselves were coloured above.
            if (errorComponents.Count > 0)
            {
                subSection.Messages.AddCell(Resources.Gost34723FewTablesError1, "R");
            }

            // These two messages share the first part and differ in the note about values above or
            // below the calibrated range.
            if (needKomponetsMoreInterval.Count > 0) 
            {
                var hhh = GetMessage(Resources.Gost34723noInNot4060Range1, Resources.Gost34723SulfursConcsMoreRDIRangeNote_1, needKomponetsMoreInterval, false);
                subSection.Messages.AddCell(hhh, "R");
            }
            if (needKomponetsLessInterval.Count > 0)
            {
                var hhh = GetMessage(Resources.Gost34723noInNot4060Range1, Resources.Gost34723SulfursConcsLessRDIRangeNote_1, needKomponetsLessInterval, false);
                subSection.Messages.AddCell(hhh, "R");
            }

            // Set when any component was below 1 and its uncertainties were cleared.
            if (isShowHack)
            { 
                subSection.Messages.AddCell(Resources.Gost34723ErrorTable1_1, "R");
            }
                        
            return subSection;
        }

        /// <summary>
        /// Блок с разрешающей способностью
        /// </summary>
        /// <param name="peakResolutionWrapper">компонент в паре, разрешающая способность для него</param>
        /// <param name="settings">настройки проекта</param>
        /// <param name="round">настройка округления</param>
        private static ReportSubSection PeakResolutionReport(List<PeakObject_1> peakResolutionWrapper, CombineSettings settings, string round)
        {
            // IsNotRound switches the resolution values to unrounded output.
            if (settings.IsNotRound) round = "R";
            var subSection = new ReportSubSection
            {
                Id = PeakResolutionConst, Name = Resources.Gost34723Resolution, Style = TableStyle.Doubling,
                Table = new ReportTable()
            };
            subSection.AddKeyAndSimpleHeader("Component", Resources.Gost34723Components);
            subSection.AddKeyAndSimpleHeader("Resolution", Resources.CommonResolution); 

            // Changes the caller's list: entries with a NaN resolution are removed before the rows
            // are built.
            foreach (var bip in peakResolutionWrapper.Where(x => double.IsNaN(x.Resolution)).ToList()) peakResolutionWrapper.Remove(bip);
             
            foreach (var b in peakResolutionWrapper)
            {
                // Each row names a pair as "first - second"; the resolution is formatted with the
                // passed rounding format.
                subSection.Table.Add(new Cells(new Cell(b.Name1 + " - " + b.Name2, "R"), new Cell(b.Resolution, round)));
            }

            return subSection;
        }

        /// <summary>
        /// Блок с хроматограммами, которые содержатся для вычисления шума
        /// </summary>
        /// <param name="project">проект</param>
        /// <param name="chromatograms">список хроматограмм</param>
        /// <param name="header">заголовок</param>
        private static ReportSubSection GetChromsFiles(string project, IEnumerable<Chromatogram.Model.Chromatogram> chromatograms, string header)
        {
            // Uses the same noise-block Id; file names are listed as unnumbered messages instead
            // of table rows.
            var subSection = new ReportSubSection
            {
                Id = SignalNoiseConst, Name = header, Style = TableStyle.Doubling,
                Messages = new Cells(), IsNumerableMessages = false, GroupForColumns = new List<int> {1}
            };
            // Only the file name of each chromatogram's provider path is shown.
            var paths = chromatograms.Select(c => Path.GetFileName(Utils.UnPrefix(c.Provider))).ToList();
            foreach (var milk in paths)
            {
                subSection.Messages.AddCell(milk, "R");
            }

            return subSection;
        }
        #endregion

        /// <summary>
        ///     Проверка компонентов на равенство с учетом синонимов справочника (без учета регистра)
        /// </summary>
        /// <param name="reference">справочник с компонентами и синонимами</param>
        /// <param name="name1">первый компонент</param>
        /// <param name="name2">второй компонент</param>
        /// <returns>если нашлись одинаковые компоненты - выдаем тру</returns>
        public static bool IsRefSynonim2(ReferencePackage reference, string name1, string name2)
        {
            // Without reference components no synonym lookup is possible, so only the direct match
            // below would apply; here the method returns false at once.
            var components = reference.Components;
            if (components == null) return false;
            // Formula-like names written with characters that look like Latin C, H and O are
            // rewritten with the Latin letters, so two spellings of the same formula compare
            // equal.
            if (Regex.IsMatch(name1, @"[СНО][НО0-9]+")) name1 = name1.Replace("С", "C").Replace("Н", "H").Replace("О", "O");
            if (Regex.IsMatch(name2, @"[СНО][НО0-9]+")) name2 = name2.Replace("С", "C").Replace("Н", "H").Replace("О", "O");
            // A direct match ignoring case returns true without consulting the reference.
            if (string.Equals(name1, name2, StringComparison.CurrentCultureIgnoreCase)) return true;
            // Only the first reference component that lists name1 among its names is checked; a
            // name found under several components uses the first one.
            var component = components.FirstOrDefault(c => c.Names.Any(n => string.Equals(n, name1, StringComparison.InvariantCultureIgnoreCase)));
            if (component == null) return false;
            // True when name2 is another name of the same component, ignoring case.
            return component.Names.Any(n => string.Equals(n, name2, StringComparison.CurrentCultureIgnoreCase));
        }
    }
}
