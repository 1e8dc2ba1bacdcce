using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;

using Welnovel.Analytic31.Combine.Base;
using Welnovel.Analytic31.Combine.Properties;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Chromatogram.Model;
using Welnovel.Reference;
using Welnovel.Reference.Helpers;
using Welnovel.ReportHelper;

namespace Welnovel.Analytic31.Combine.Calculations
{
    /// <summary>
    /// Реализует расчет по Р Газпром 5.9-2010
    /// </summary>
    public partial class RRaldeza59_2010
    {
        #region Имена параметров и их значения по умолчанию

        /// <summary>
        /// Constants заданные по умолчанию
        /// </summary>
        public const string Id = "RRaldeza59_2010";

        /// <summary>
        /// Константа const hashSigned 
        /// </summary>
        public const string HashSigned = "a9850079ec6b4f38e7afa24f4bbbc91c";

        public const string DllName = "Calculation.R-GasProm_5_9-2010.dll";

        /// <summary>
        /// Выбор характера расчетов
        /// </summary>
        private const string CommonCalculationConst = "CommonCalculation";

        /// <summary>
        /// Констатна для перерасчета с учетом с учетом того, что в поверочной смеси 
        /// воздуха в виде примеси азота содержится Х объемных долей %.
        /// </summary>
        private const string AirCorrection = "Gost31369AirCorrection";

        /// <summary>
        /// Массив сигналов детекторов
        /// </summary>
        private const string Samples = "Samples";

        /// <summary>
        /// Массовые константа молекулы
        /// </summary>
        private const string MolarMass = "MolarMass";

        /// <summary>
        /// Необходимость расчета разрешения
        /// </summary>
        private const string RRaldeza59IsNeedCalcResolutionConst = "Gost34723IsNeedCalcResolution";

        /// <summary>
        /// ОСТ153
        /// </summary>
        private const string RRaldeza59Ost153 = "RRaldeza59OST153";

        /// <summary>
        /// C3 + С3=С3Н6
        /// </summary>
        private const string RRaldeza59CalcC3Const = "RRaldeza59CalcC3";

        /// <summary>
        /// Расчет С5
        /// </summary>
        private const string RRaldeza59CalcC5Const = "RRaldeza59CalcC5";

        /// <summary>
        /// Давление при проведении измерений
        /// </summary>
        private const string RRaldeza59PressureConst = "RRaldeza59Pressure";

        /// <summary>
        /// Для отчета об компонентах природного газа
        /// </summary>
        private const string IdealGasDensity = "IdealGasDensity";

        /// <summary>
        ///С6+пр – Сумма гексанов и более высококипящих компонентов (в пересчете 
        ///на гексан);
        ///С4и/С4н – Отношение концентраций изобутана к н-бутану.
        /// </summary>
        public const string OtherCalcUExtConst = "OtherCalcUExt";

        #endregion

        #region Локальные структуры Id
        // These tables repeat those of RRaldeza59_2010.Tables.cs in an older layout (formula keys, four
        // bounds per component, three characteristics per row); the calculation reads the layout of
        // RRaldeza59_2010.Tables.cs (two bounds per range, four characteristics per row), so only that copy
        // is built.
#if RRALDEZA59_OLDER_TABLES

        /// <summary>
        /// Each component maps to four concentration bounds in molar percent.
        /// </summary>
        private static readonly Dictionary<string, List<double>> ConcentrationMolarRange = new Dictionary<string, List<double>>
                                                                                               {
                                                                                                   {"CH4", new List<double>{0, 4.5, 98 ,99}},
                                                                                                   {"C2H6", new List<double> {0.035, 0.05, 12.4, 13}},
                                                                                                   {"C3H8", new List<double> {0.05, 0.06, 2.4, 3.3}},
                                                                                                   {"C4H10", new List<double> {0.019, 0.027, 0.95, 2.1}},
                                                                                                   {"C5H12", new List<double> {0.002, 0.007, 0.45, 1.2}},
                                                                                                   {"C6H14", new List<double> {0.006, 0.007, 0.18, 0.35}},
                                                                                                   {"CO2", new List<double> {0, 0.035, 1.05, 2}},
                                                                                                   {"N2", new List<double> {0, 0.025, 2, 4}},
                                                                                               };

        /// <summary>
        /// Nitrogen has a second bound list, and it has three values instead of four.
        /// </summary>
        private static readonly Dictionary<string, List<List<double>>> MolarConcRangeConst = new Dictionary<string, List<List<double>>>
                                                                                                     {
                                                                                                         {"CH4", new List<List<double>> {new List<double>{0, 4.5, 98 ,99}}},
                                                                                                         {"C2H6", new List<List<double>>{new List<double> {0.035, 0.05, 12.4, 13}}},
                                                                                                         {"C3H8", new List<List<double>>{new List<double> {0.045, 0.06, 2.4, 3.3}}},
                                                                                                         {"C4H10", new List<List<double>>{new List<double> {0.019, 0.027, 0.95, 2.1}}},
                                                                                                         {"C5H12", new List<List<double>>{new List<double> {0.002, 0.007, 0.45, 1.2}}},
                                                                                                         {"C6H14", new List<List<double>>{new List<double> {0.005, 0.007, 0.18, 0.35}}},
                                                                                                         {"CO2", new List<List<double>>{new List<double> {0, 0.035, 1.05, 2}}},
                                                                                                         {"N2", new List<List<double>>{new List<double> {0, 0.025, 2, 4}, new List<double> {5, 14.0, 9.9}}},
                                                                                                     };
        
        /// <summary>
        /// The Butane keys use Cyrillic letters, so they match only names that are spelled the same
        /// way.
        /// </summary>
        private static readonly Dictionary<string, List<double>> MetrologicalCharacteristicsConst = new Dictionary<string, List<double>>
                                                                                                         {
                                                                                                             {"CH4", new List<double>{0.01, 0.98, 0.998}},
                                                                                                             {"C2H6", new List<double>{0.003, 0.124, 0.13}},
                                                                                                             {"C3H8", new List<double>{0.003, 0.024, 0.033}},
                                                                                                             {"C4И10", new List<double>{0.003, 0.0095, 0.021}},
                                                                                                             {"C4Н10", new List<double>{0.003, 0.0095, 0.021}},
                                                                                                             {"C5H12", new List<double>{0.001, 0.0045, 0.012}},
                                                                                                             {"C6H14", new List<double>{0.0001, 0.0018, 0.0035}},
                                                                                                             {"CO2", new List<double>{0.0002, 0.0105, 0.02}},
                                                                                                             {"N2", new List<double>{0.0002, 0.02, 0.040}}
                                                                                                         };

        /// <summary>
        /// Hexane's last entry has one value, and the entry at the same position in
        /// MolarConcSRangeConst is a one-value list too.
        /// </summary>
        private static readonly Dictionary<string, List<List<double>>> MetrologicalSCharacteristicsConst = new Dictionary<string, List<List<double>>>
                                                                                                               {
                                                                                                                   {"C6H14", new List<List<double>>{new List<double> {2, 27}, new List<double> {2, 56}, new List<double> {2, 71}, new List<double> {2, 94}, new List<double> {2, 120}, new List<double> {9}}},
                                                                                                                   {"CO2", new List<List<double>>{new List<double> {1, 9.6}, new List<double> {0.4, 4.7}}},
                                                                                                               };

        private static readonly Dictionary<string, List<List<double>>> MolarConcSRangeConst = new Dictionary<string, List<List<double>>>
                                                                                                  {
                                                                                                      {"C6H14", new List<List<double>> {new List<double>{0.003, 0.0045, 0.009}, new List<double>{0.004, 0.006, 0.012}, new List<double>{0.005, 0.008, 0.016}, new List<double>{0.006, 0.010, 0.019}, new List<double>{0.008, 0.012, 0.023}, new List<double>{0.022}}},
                                                                                                      {"CO2", new List<List<double>>{new List<double>{0.0003, 0.001, 0.002}, new List<double>{0.0002, 0.0005, 0.0009}}}
                                                                                                  };

#endif
        #endregion

        /// <summary>
        /// These static lists hold state between calls and are overwritten on each report
        /// generation.
        /// </summary>
        private static List<PeakWrapper> _usedPeaks;
        private static List<PeakWrapper> _haPeaks;
        private static List<PeakWrapper> _usedPeaksFull;
        private static List<PeakWrapper> _allIndividualPeaks;
        private static List<PeakWrapper> _allCalibratedPeaks;

        /// <summary>
        /// Название  расчета
        /// </summary>
        private static string _calcName;

        /// <summary>
        /// Метод определения значений настроек расчета по умолчанию
        /// </summary>
        /// <returns>Настройки расчета</returns>
        public static CalculationSettings DefaultSettings()
        {
            // The Version number is stored with the settings.
            return new CalculationSettings
                       {
                           Id = Id,
                           Version = 8,
                           IsActive = true,
                           IsEnabled = true,
                           Parameters = new ObservableCollection<Parameter>
                           {
                               new Parameter
                               {
                                   // The reference and rounding parameters are locked.
                                   Name = "CommonReference",
                                   IsLock = true,
                                   Action = ActionId.ChooseFromBase,
                                   Value = Resources.CommonEmbedded
                               },
                               new Parameter
                               {
                                   Name = CommonCalculationConst,
                                   Value = RRaldeza59CalculateType.CompositionDetermination
                               },
                               new Parameter
                               {
                                   Name = "CommonCalibrationChromatograms",
                                   Value = "", 
                                   Action = ActionId.ChooseChromatogram,
                                   IsLock = true,
                               },
                               new Parameter
                               {
                                   Name = AirCorrection,
                                   Value = RRaldeza59AirCorrection.NoCorrection,
                               },
                               new Parameter
                               {
                                   Name = "CommonChromatogramBlank",
                                   Value = "", 
                                   Action = ActionId.ChooseChromatogram,
                                   IsLock = true,
                               },
                               new Parameter
                               {
                                   Name = RRaldeza59IsNeedCalcResolutionConst,
                                   Value = true
                               },
                               new Parameter
                               {
                                   Name = "CommonRounding",
                                   Value = "F3",
                                   Action = ActionId.ChooseRounding, 
                                   IsLock = true,
                               },
                               new Parameter
                               {
                                   Name = RRaldeza59Ost153,
                                   Value = "",
                                   IsLock= true,
                                  
                               },
                               new Parameter
                               {
                                   Name = "CommonMeasurementTemperature",
                                   Value = "20",
                                   Values = new List<string>{"0", "15", "20"},
                                   IsLock = true,
                                   Action = ActionId.Assign,
                               },
                               new Parameter
                               {
                                   Name = RRaldeza59PressureConst,
                                   Value = "101.325",
                                   IsLock = true,
                               },
                               new Parameter
                               {
                                   Name = RRaldeza59CalcC3Const,
                                   Value = true,
                               },
                               new Parameter
                               {
                                   Name = RRaldeza59CalcC5Const,
                                   Value = true,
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
        /// Метод генерации отчета для данного расчета
        /// </summary>
        /// <param name="data">Данные для обработки</param>
        /// <param name="settings">Список расчетов</param>
        /// <param name="calcName">Название расчета</param>
        /// <returns>Секция отчета</returns>
        public static ReportSection GetReportSection(CombineData data, CombineSettings settings, string calcName)
        {
            // md5 hash
            var item = CombineHelper.Md5Hash(DllName, HashSigned);
            // The name is kept in a static field that the helpers read, so concurrent report
            // generation would overwrite it.
            _calcName = calcName;
            // Название расчета
            string name = CombineHelper.GetName(_calcName);
            // Секция отчета
            ReportSection reportSection = new ReportSection
            {
                Name = name,
                IsNewPdfPage = CombineBase.IsNewPage(settings.Calculations, _calcName),
                SubSections = new List<ReportSubSection>{new ReportSubSection{Messages = new Cells()}},
                Messages = new Cells(),
            };

            // Если DLL поддельная, то возвращаем report с сообщением об этом
            if (!item.Key)
            {
                var subSections = reportSection.SubSections;
                if (subSections != null)
                {
                    var t = subSections.FirstOrDefault();
                    if (t != null)
                    {
                        t.Messages.AddCellError(item.Value.Value?.ToString());
                    }
                }
                return reportSection;
            }

            RRaldeza59CalculateType rRaldeza59Calculation = settings.Calculations.GetValue(_calcName, CommonCalculationConst,
                                                                                            RRaldeza59CalculateType.GradControl);

            // A chromatogram number of 0 forces calibration control only, whatever calculation
            // type is set.
            if (data.Package.Chromatogram.Number == 0)
            {
                rRaldeza59Calculation = RRaldeza59CalculateType.GradControl;
            }

            RRaldeza59Settings rSettings = new RRaldeza59Settings
            {
                CalcC3 = settings.Calculations.GetValue(_calcName, RRaldeza59CalcC3Const, false),
                CalcC5 = settings.Calculations.GetValue(_calcName, RRaldeza59CalcC5Const, false),
                Round = settings.Calculations.GetValue(_calcName, "CommonRounding", ""),
                AirCorrection = settings.Calculations.GetValue(_calcName, AirCorrection, RRaldeza59AirCorrection.NoCorrection),
                PeaksResolution = settings.Calculations.GetValue(_calcName, RRaldeza59IsNeedCalcResolutionConst, false),
            };

            // вспомогательные хроматограммы для калибровки
            List<Chromatogram.Model.Chromatogram> calibrationChromatograms = settings.Calculations.GetAdditionalChromatograms(
                data, _calcName, "CommonCalibrationChromatograms");

            // холостой опыт
            settings.Calculations.GetAdditionalChromatogram(
                data, _calcName, "CommonChromatogramBlank");

            // Without calibration chromatograms only a prompt to choose them is reported, and no
            // check or composition calculation runs.
            bool check = calibrationChromatograms.Count > 0;
            ReferencePackage refPac = CombineHelper.GetReference(settings.Calculations, Id, "");

            var tableNames = new[]{"Formula", "Temperatures2SumFactors", MolarMass, "Temperatures2CompressFactors", "Extras"};

            // Если поставлена галочка на ОГХ, но ниразу не нажата
            if (!check)
            {
                var messages = RRaldeza59NeedChooseOghChroms();
                if (messages != null)
                {
                    reportSection.AddSubSection(messages);
                }
            }
            else
            {
                #region Проверка

                Chromatogram.Model.Chromatogram oghChromLast = calibrationChromatograms.Last();

                _usedPeaks = DataPreparation.GetAllPeaks(calibrationChromatograms, settings).ToList();
                // Used peaks are limited to the last calibration chromatogram, matched by both
                // number and analysis date.
                _usedPeaks = _usedPeaks.Where(nChr => nChr.ChromNumber == oghChromLast.Number & nChr.ChromDate == oghChromLast.AnalyseDate).ToList();
                
                bool mp = true;
                var messages = new List<string>();
                
                // The calibration pass runs first, and its result is passed to the composition
                // pass below and also read by the report calls that follow.
                List<R59PeakObject> notAttainableCheck = IntermediateProcessingAndGetWrappers(calibrationChromatograms, data, settings, tableNames, ref messages, true, refPac, ref mp, rSettings, new List<R59PeakObject>());
                var oghReportPart = new[]
                                        {
                                            "CommonCalibrationChromatograms",
                                            "CommonMeasurementTemperature",
                                            RRaldeza59PressureConst,
                                            RRaldeza59CalcC3Const,
                                            RRaldeza59CalcC5Const,
                                        };
                reportSection.AddSubSection(CombineHelper.GetCalculationSettingsForReport(settings, _calcName, oghReportPart));

                // The mp flag is passed by reference through calibration processing and control,
                // and its final value goes into the closing control report.
                GradControl(notAttainableCheck, settings, rSettings.Round, ref mp);
                List<ReportSubSection> notAttainableReport = GradControlTableReport(calibrationChromatograms, notAttainableCheck);
                if (notAttainableReport != null)
                {
                    foreach (ReportSubSection subSections in notAttainableReport)
                    {
                        reportSection.AddSubSection(subSections);
                    }
                }

                var gradControlFinalReport = GradControlFinalReport(NotesGradControl(notAttainableCheck), mp);
                if (gradControlFinalReport != null)
                {
                    reportSection.AddSubSection(gradControlFinalReport);
                }
                #endregion

                #region Расчет

                if (rRaldeza59Calculation == RRaldeza59CalculateType.CompositionDetermination)
                {
                    var messages2Calc = new List<string>();
                    var calcWrappers = IntermediateProcessingAndGetWrappers(data.Package.AllChromatograms.ToList(), data, settings, tableNames, ref messages2Calc, false, refPac, ref mp, rSettings, notAttainableCheck);

                    // Normalization runs before the composition calculation, which works on the
                    // normalized wrappers.
                    Normalization(data, calcWrappers);

                    CalculationRRaldeza59(calcWrappers, refPac);

                    // Only chromatograms whose Value9 string is null go into the composition
                    // report.
                    List<ReportSubSection> calcReport = CalcRRaldeza59Report(data.Package.AllChromatograms.Where(st => st.Strings.Value9 == null).ToList(), calcWrappers, settings, rSettings.Round);
                    if (calcReport != null)
                    {
                        foreach (ReportSubSection subSections in calcReport)
                        {
                            reportSection.AddSubSection(subSections);
                        }
                    }

                    #region разрешение компонентов

                    if(rSettings.PeaksResolution)
                    {
                        // This reads _allIndividualPeaks, a static field, so it depends on state
                        // left by the earlier processing in this call.
                        List<Welnovel.Chromatogram.Model.Channel> channelsCol = RRaldeza59_2010.PreliminaryWork(data, _allIndividualPeaks);
                        var resolutionReport = RRaldeza59PeakResolutionReport(RRaldeza59CreateWrappersAndFindResolution(_allIndividualPeaks, channelsCol), rSettings.Round);
                        if (resolutionReport != null)
                        {
                            reportSection.AddSubSection(resolutionReport);
                        }
                    }

                    #endregion

                    // для воздуха
                    var corrPercent = 0d;
                    var corrName = "";
                    // corrPercent and corrName are filled here and then passed unchanged to both
                    // C3 and C5 calculations.
                    List<PeakWrapper> newPeaks = PreProcessingOst(data, settings, ref corrPercent, ref corrName, _allIndividualPeaks);

                    var ostObjectsorted = new List<OstObject>();
                    if (rSettings.CalcC3)
                    {
                        OstObject oC3 = CalcOst(Resources.RRaldeza59С3TableHeader, 3, corrName, corrPercent, newPeaks);
                        ostObjectsorted.Add(oC3);
                    }
                    if (rSettings.CalcC5)
                    {
                        // for C5 header
                        OstObject oC5 = CalcOst(Resources.RRaldeza59С5TableHeader, 5, corrName, corrPercent, newPeaks);
                        ostObjectsorted.Add(oC5);
                    }

                    if(rSettings.CalcC3 || rSettings.CalcC5)
                    {
                        reportSection.AddSubSection(new ReportSubSection { Messages = new Cells("") });
                        var oghReportPartOst = new[]
                                                   {
                                                       "CommonCalibrationChromatograms", 
                                                       CommonCalculationConst,
                                                       AirCorrection,
                                                       "CommonChromatogramBlank", 
                                                       RRaldeza59IsNeedCalcResolutionConst,
                                                       RRaldeza59CalcC3Const,
                                                       RRaldeza59CalcC5Const
                                                   };
                        var calcSubSection = CombineHelper.GetCalculationSettingsForReport(settings, _calcName, oghReportPartOst);
                        calcSubSection.Id = "AddCalcOst";
                        calcSubSection.Name = Resources.RRaldeza59OstHeader;
                        reportSection.AddSubSection(calcSubSection);

                        var ostReport = OstReport(ostObjectsorted, rSettings.Round);
                        if (ostReport != null)
                        {
                            reportSection.AddSubSection(ostReport);
                        }
                    }

                    // компоненты с указанием их конц, погрешностей, типов величин.
                    // взяты все пики
                    List<PeakWrapper> newAllPeaks = DataPreparation.GetAllPeaks(data.Package.AllChromatograms.ToList(), settings);
                    // берем только в выбранной хр
                    Chromatogram.Model.Chromatogram chromatogram = data.Package.Chromatogram;
                    // Final results are written only to peaks of the currently selected
                    // chromatogram.
                    newAllPeaks = newAllPeaks.Where(p => p.ChromId == ((IIdItem)chromatogram).Id).ToList();
                    var allPeaksFinalCalcR59 = new List<PeakWrapper>();
                    foreach (R59PeakObject pO in calcWrappers)
                    {
                        // Each calculated component is written to the peak with the same name in the
                        // selected chromatogram; components without such a peak are skipped.
                        PeakWrapper peakExm = newAllPeaks.Where(n => n.Name == pO.Name1).FirstOrDefault();
                        if (peakExm == null)
                        {
                            continue;
                        }
                        // Molar and ordinary concentrations, in both slots, get the same value and
                        // the same uncertainty.
                        peakExm.ConcMolar.Value = pO.Conc;
                        peakExm.ConcMolar2.Value = pO.Conc;

                        peakExm.ConcMolar.Delta = pO.Uncertainty;
                        peakExm.ConcMolar2.Delta = pO.Uncertainty;
                        peakExm.Conc.Value = pO.Conc;
                        peakExm.Conc2.Value = pO.Conc;
                        peakExm.Conc.Delta = pO.Uncertainty;
                        peakExm.Conc2.Delta = pO.Uncertainty;
                        allPeaksFinalCalcR59.Add(peakExm);
                    }
                    data.AddAllPeaksResult(_calcName, allPeaksFinalCalcR59);

                }

                #endregion
            }

            CombineHelper.AddErrors2ReportSection(data, _calcName, reportSection, true);

            return reportSection;
        }

        /// <summary>
        /// Предварительная работа
        /// </summary>
        /// <param name="data">Входные данные</param>
        /// <param name="allIndividualPeaks">Пики из хроматограмм хроматографа домера + поверочных</param>
        /// <returns>Сигнал датчика</returns>
        public static List<Channel> PreliminaryWork(CombineData data, List<PeakWrapper> allIndividualPeaks)
        {
            var c2 = new List<Channel>();
            // Only the first chromatogram of the package is processed, and it must exist or the
            // indexer throws.
            for (int i = 0; i < 1; i++)
            {
                Chromatogram.Model.Chromatogram sample = data.Package.AllChromatograms.ToList()[i];

                // цикл по детекторам для одной хр
                foreach (Channel ch in sample.Channels)
                {
                    // пики для детекторов
                    foreach (PeakWrapper item in allIndividualPeaks)
                    {
                        // The detector signal is attached only to peaks that match this
                        // chromatogram's date, number and channel; resolution for the other peaks
                        // reads it through the default passed to GetExtraValue.
                        if (item.ChromDate == sample.AnalyseDate & item.ChromNumber == sample.Number & item.Detector == ch.Name)
                        {
                            item.Extras.AddOrSet(new Extra { Key = "RRaldeza59_2010" + Samples, Group = Samples, Value = ch.Samples }); // Сигнал датчика
                        }
                    }
                    c2.Add(ch); // для HI и расчета разрешения
                }
            }
            return c2;
        }

        #region Поправка на воздух

        private static List<PeakWrapper> RraldezaAirCorrectionNew(CombineData data, List<PeakWrapper> calcPeaks, ReferencePackage reference)
        {
            // One correction record is made per chromatogram with all areas at zero, so a
            // chromatogram lacking an O2 peak subtracts nothing, and one lacking an N2 peak gets a
            // zero changed area.
            var correctionCalcRraldeza59 = new List<CorrectionCalc>();
            foreach (var item in data.Package.AllChromatograms.ToList())
            {
                correctionCalcRraldeza59.Add(new CorrectionCalc
                {
                    ChromId = item.GetId(),
                    O2CurrentArea = 0d,
                    O2ChangedArea = 0d,
                    N2CurrentArea = 0d,
                    N2ChangedArea = 0d
                });
            }
            foreach (CorrectionCalc cr59 in correctionCalcRraldeza59)
            {
                foreach (PeakWrapper p in calcPeaks)
                {
                    if (cr59.ChromId == p.ChromId)
                    {
                        if (IsRefSynonim2(reference, "O2", p.Name))
                            cr59.O2CurrentArea = p.Area;
                        if (IsRefSynonim2(reference, "N2", p.Name))
                            cr59.N2CurrentArea = p.Area;
                    }
                }
                // Nitrogen area is reduced by 3.73 times the oxygen area of the same chromatogram,
                // so with O2 = 10 and N2 = 100 the corrected N2 area is 100 - 37.3 = 62.7.
                cr59.N2ChangedArea = cr59.N2CurrentArea - (cr59.O2CurrentArea * 3.73);
                // When the subtraction would go negative, both N2 and O2 keep their measured areas
                // instead of being corrected.
                if (cr59.N2ChangedArea < 0d)
                {
                    cr59.N2ChangedArea = cr59.N2CurrentArea;
                    cr59.O2ChangedArea = cr59.O2CurrentArea;
                }
            }
            // Areas are written back only after every chromatogram's correction has been computed,
            // because the first pass reads O2 and N2 areas from the same peaks that are
            // overwritten here.
            foreach (PeakWrapper p in calcPeaks)
            {
                foreach (CorrectionCalc cr59 in correctionCalcRraldeza59)
                {
                    if (p.ChromId == cr59.ChromId)
                    {
                        if (IsRefSynonim2(reference, "O2", p.Name))
                            p.Area = cr59.O2ChangedArea;
                        if (IsRefSynonim2(reference, "N2", p.Name))
                            p.Area = cr59.N2ChangedArea;
                    }
                }
            }
            return calcPeaks;
        }

        #endregion

        #region Считаем разрешение

        private static double RRaldeza59GetPartHeightWidth(PeakWrapper peakEx, Line line, int beginIndex, int endIndex, double part, Samples _samples)
        {
            PeakWrapper vo = peakEx;
            Samples singal2 = vo.Extras.GetExtraValue("RRaldeza59_2010" + Samples, _samples); // Сигнал датчика
            double height = vo.Height * part; // Высота на заданной доле на выбранном детекторе

            int beginP = beginIndex;
            int endP = endIndex;

            // The scan measures the signal above the straight baseline between the peak ends; the
            // first point reaching the target height sets the start and the first point below it
            // afterwards sets the end.
            for (int i = beginIndex; i < endIndex; i++)
            {
                double y = System.Math.Abs(singal2.Data[i] - line.X2Y(i));// Высота пиков
                // The start is detected by comparing with beginIndex, so a crossing exactly at
                // beginIndex is not recorded as the start and the search continues.
                if (beginP == beginIndex)
                {
                    if (y >= height)
                    {
                        beginP = i;
                    }
                }
                else
                {
                    if (y < height)
                    {
                        // If the signal never drops back below the height, the end stays at
                        // endIndex and the width runs to the peak's end.
                        endP = i - 1;
                        break;
                    }
                }
            }
            return singal2.IndexToTime(endP, false) - singal2.IndexToTime(beginP, false);
        }

        private static Line RRaldeza59GetLine(PeakWrapper peakEx, out int beginIndex, out int endIndex, Samples _samples)
        {
            Samples singal = peakEx.Extras.GetExtraValue("RRaldeza59_2010" + Samples, _samples);
            beginIndex = singal.TimeToIndex(peakEx.Points.Begin.Time, false);
            endIndex = singal.TimeToIndex(peakEx.Points.End.Time, false);
            // Index clamping keeps the peak boundaries inside the stored signal, so the width scan
            // never reads past either end of the data array.
            if (beginIndex < 0)
            {
                beginIndex = 0;
            }
            if (endIndex >= singal.Data.Count)
            {
                endIndex = singal.Data.Count - 1;
            }
            // The baseline joins the peak's begin and end responses at their sample indexes, and
            // heights are measured from it.
            return new Line(beginIndex, peakEx.Points.Begin.Response, endIndex, peakEx.Points.End.Response);
        }

        private static double RRaldeza59FindResolution(PeakWrapper peakExA, PeakWrapper peakExB, Samples _samples)
        {
            PeakPoints rt1 = peakExB.Points; // Пик B
            PeakPoints rt2 = peakExA.Points; // Пик A

            int beginB;
            int endB;
            Line lineB = RRaldeza59GetLine(peakExB, out beginB, out endB, _samples);
            int beginA;
            int endA;
            Line lineA = RRaldeza59GetLine(peakExA, out beginA, out endA, _samples);

            double d = 1.177;
            double part = 0.5;
            // The coefficient and height share are changed only when the end of A coincides with
            // the start of B, which is the case of peaks that share a valley point; otherwise the
            // half-height formula is used.
            if (System.Math.Abs(rt2.End.Time - rt1.Begin.Time) < 1e-9)
            {
                Samples signalA = peakExA.Extras.GetExtraValue("RRaldeza59_2010" + Samples, _samples); // Сигнал датчика
                double a = System.Math.Abs(signalA.Data[endA] - lineA.X2Y(endA));
                double b = System.Math.Abs(signalA.Data[beginB] - lineB.X2Y(beginB));
                // The smaller of the two valley heights above the baselines is then compared
                // against peak heights as a depth.
                double depth = a < b ? a : b;

                if (depth > 0d)
                {
                    double heightA = peakExA.Height; // Высота пика A
                    double heightA50 = 0.5 * heightA; // Высота пика A на полувысоте

                    double heightB = peakExB.Height; // Высота пика B
                    double heightB50 = 0.5 * heightB; // Высота пика B на полувысоте
                    if (System.Math.Min(heightA50, heightB50) < depth)
                    {
                        double heightA607 = 0.607 * heightA; // Высота пика A на (1-1/е) высоте
                        heightB50 = 0.607 * heightB; // Высота пика B на (1-1/е) высоте
                        // When even the 0.607 share is below that depth, widths are taken at 0.882
                        // of the height with d = 0.5; otherwise they are taken at 0.607 with d =
                        // 1.
                        if (System.Math.Min(heightA607, heightB50) < depth)
                        {
                            d = 0.5;
                            part = 0.882;
                        }
                        else
                        {
                            d = 1;
                            part = 0.607;
                        }
                    }
                }
            }

            double w1 = RRaldeza59GetPartHeightWidth(peakExB, lineB, beginB, endB, part, _samples);
            double w2 = RRaldeza59GetPartHeightWidth(peakExA, lineA, beginA, endA, part, _samples);
            // Resolution is d times the distance between the apexes of B and A, divided by the sum
            // of their widths at the chosen height share; with the default d = 1.177 at half
            // height, apexes 0.2 apart and widths 0.05 each, it gives 1.177 * 0.2 / 0.1 = 2.354.
            return d * (rt1.Top.Time - rt2.Top.Time) / (w1 + w2);
        }
        private static List<R59PeakObject> RRaldeza59CreateWrappersAndFindResolution(List<PeakWrapper> allIndividualPeaks, List<Channel> channelsCol)
        {
            // Peaks are ordered by chromatogram number, so the order of names in a channel follows
            // their first appearance in the lowest-numbered chromatogram.
            allIndividualPeaks = allIndividualPeaks.OrderBy(n => n.ChromNumber).ToList();
            var allNames = new List<string>();
            var channels = new List<string>();
            foreach (PeakWrapper finalWrapper in allIndividualPeaks)
            {
                channels.Add(finalWrapper.Detector);
            }
            channels = channels.Distinct().ToList();
            var channelsPeak = new List<RRaldeza59ChannelsPeaks>();
            foreach (string ch in channels)
            {
                channelsPeak.Add(new RRaldeza59ChannelsPeaks
                {
                    Channel = ch,
                    Peaks = new List<string>(),
                    SamplesData = new Samples(),
                });
            }
            foreach (RRaldeza59ChannelsPeaks ch in channelsPeak)
            {
                foreach (PeakWrapper finalW in allIndividualPeaks)
                {
                    if (ch.Channel == finalW.Detector)
                    {
                        ch.Peaks.Add(finalW.Name);
                    }
                }
                ch.Peaks = ch.Peaks.Distinct().ToList();
            }
            // Channels with more distinct peaks come first, so their peak names lead the list of
            // adjacent pairs.
            channelsPeak = channelsPeak.OrderByDescending(p => p.Peaks.Count).ToList();
            foreach (RRaldeza59ChannelsPeaks ch in channelsPeak)
            {
                foreach (Channel item in channelsCol)
                {
                    if (ch.Channel == item.Name)
                    {
                        ch.SamplesData = item.Samples;
                    }
                }
            }
            foreach (RRaldeza59ChannelsPeaks ch in channelsPeak)
            {
                foreach (string name in ch.Peaks)
                {
                    allNames.Add(name);
                }
            }

            allNames = allNames.Distinct().ToList();

            var r59peakss = new List<R59PeakObject>();
            // Each name is paired with the next name in the list; the last name gets an empty
            // partner and later gets NaN resolution.
            for (int i = 0; i < allNames.Count; i++)
            {
                if (i < allNames.Count - 1)
                {
                    r59peakss.Add(new R59PeakObject
                    {
                        Name1 = allNames[i],
                        Name2 = allNames[i + 1],
                        PeaksWrappers = new List<List<PeakWrapper>>(),
                        SamplesData = new Samples(),
                    });
                }
                else
                {
                    r59peakss.Add(new R59PeakObject
                    {
                        Name1 = allNames[i],
                        Name2 = "",
                        PeaksWrappers = new List<List<PeakWrapper>>(),
                        SamplesData = new Samples(),
                    });
                }
            }
            foreach (R59PeakObject nm in r59peakss)
            {
                foreach (PeakWrapper pk in allIndividualPeaks)
                {
                    if (nm.Name1 == pk.Name)
                    {
                        // Each occurrence of the first peak starts its own group, one per
                        // chromatogram in which that peak was found.
                        nm.PeaksWrappers.Add(new List<PeakWrapper> { pk });
                    }
                }
            }
            foreach (R59PeakObject nm in r59peakss)
            {
                foreach (PeakWrapper pk in allIndividualPeaks)
                {
                    if (nm.Name2 == pk.Name)
                    {
                        foreach (List<PeakWrapper> n in nm.PeaksWrappers)
                        {
                            // A second peak joins a group only when it comes from the same
                            // chromatogram as the first peak.
                            if (n[0].ChromId == pk.ChromId)
                            {
                                n.Add(pk);
                            }
                        }
                    }
                }
            }
            foreach (R59PeakObject rpObj in r59peakss)
            {
                foreach (RRaldeza59ChannelsPeaks pks in channelsPeak)
                {
                    foreach (string numberPeak in pks.Peaks)
                    {
                        if (rpObj.Name1 == numberPeak)
                        {
                            // When a name occurs on several channels, the last matching channel in
                            // the sorted order supplies the signal.
                            rpObj.SamplesData = pks.SamplesData;
                        }
                    }
                }
            }
            foreach (R59PeakObject allPs in r59peakss)
            {
                double summResolution = 0d;
                int pairCount = 0;
                foreach (List<PeakWrapper> pkEx in allPs.PeaksWrappers)
                {
                    if (pkEx.Count > 1)
                    {
                        pairCount++;
                        PeakWrapper p1 = pkEx[0];
                        PeakWrapper p2 = pkEx[1];
                        // Null detectors are replaced with empty strings so that two peaks with no
                        // detector are treated as being on the same channel.
                        if (p1.Detector == null)
                        {
                            p1.Detector = "";
                        }
                        if (p2.Detector == null)
                        {
                            p2.Detector = "";
                        }
                        if (p1.Detector == p2.Detector)
                        {
                            double resol = RRaldeza59FindResolution(p1, p2, allPs.SamplesData);
                            summResolution += resol;
                        }
                        else
                        {
                            // Peaks on different detectors make the sum NaN, and any later
                            // addition keeps it NaN.
                            summResolution = double.NaN;
                        }
                    }
                }
                // The sum is divided by the count of groups that hold both peaks.
                allPs.Resolution = summResolution / pairCount;
                if (allPs.Name2 == "")
                {
                    allPs.Resolution = double.NaN;
                }
            }
            return r59peakss;
        }

        #endregion
    }

   
}
