using System;
using System.Collections.ObjectModel;
using Welnovel.Analytic31.Combine.Base;
using Welnovel.Analytic31.Combine.Properties;
using Welnovel.Chromatogram.Manager;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;
using Welnovel.Reference;
using Welnovel.ReportHelper;
using System.Collections.Generic;
using System.Linq;

namespace Welnovel.Analytic31.Combine.Calculations
{
    /// <summary>
    /// Holds only static members. Apart from _calcName, state moves between steps through
    /// parameters: the settings object, the component matrix and the messagers.
    /// </summary>
    public class Gost54484_2011
    {
        /// <summary>
        /// Serves as the settings Id in DefaultSettings, as the key for the component reference
        /// lookup, as the tag passed to FillCalPoints and as the test-data tag in OutputTestData.
        /// </summary>
        public const string Id = "Gost54484_2011";
        public const int Version = 1;

        /// <summary>
        /// Each of these constants is a parameter name used as a key. DefaultSettings writes it and
        /// CorrectSettings or SettingsHelper reads it back, so renaming only one side makes the
        /// read fall back to its default value.
        /// </summary>
        private const string Gost54484CalcConcUnc = "Gost54484CalcConcUnc"; 
        private const string Gost54484FindDetectLimit = "Gost54484FindDetectLimit";
        private const string Gost54484FindSignalNoise = "Gost54484FindSignalNoise";
        private const string Gost54484CheckCorrectness = "Gost54484CheckCorrectness";

        /// <summary>
        /// Each of the four environment settings holds "0" or the sensor option from its Values
        /// list. SettingsHelper returns NaN for text that does not convert to a double, and
        /// GetReportSection then sets the matching FromSource flag.
        /// </summary>
        private const string Gost54484AtmospherePressureCallibration = "Gost54484AtmospherePressureCallibration"; 
        private const string Gost54484EnvironmentTemperatureCallibration = "Gost54484EnvironmentTemperatureCallibration"; 
        private const string Gost54484AtmospherePressureAnalyzes = "Gost54484AtmospherePressureAnalyzes"; 
        private const string Gost54484EnvironmentTemperatureAnalyzes = "Gost54484EnvironmentTemperatureAnalyzes"; 

        /// <summary>
        /// The stored key for each rounding setting is the string value, which ends in "Sign", not
        /// the constant's name. Settings are found by that string.
        /// </summary>
        private const string Gost54484RoundParameters = "Gost54484RoundParametersSign"; 
        private const string Gost54484RoundDetectLimit = "Gost54484RoundDetectLimitSign";
        private const string Gost54484RoundSignalNoise = "Gost54484RoundSignalNoiseSign"; 
        private const string Gost54484RoundPeaksResolution = "Gost54484RoundPeaksResolutionSign"; 
        private const string Gost54484RoundGradCoeff = "Gost54484RoundGradCoeffSign";
        private const string Gost54484RoundRelativeRangeGradCoeffs = "Gost54484RoundRelativeRangeGradCoeffsSign"; 
        private const string Gost54484RoundConcsIndividMeasures = "Gost54484RoundConcsIndividMeasuresSign";
        private const string Gost54484RoundRelativeGsoDeviation = "Gost54484RoundRelativeGsoDeviationSign";
        private const string Gost54484RoundRelativeUncertaintyofAverageConc = "Gost54484RoundRelativeUncertaintyofAverageConcSign";
        private const string Gost54484RoundAverageConcAndAbsoluteUnc = "Gost54484RoundAverageConcAndAbsoluteUncSign";

        /// <summary>
        /// When this is false, components named Метанол are left out of the normalisation in
        /// section 4.10 and keep their unnormalised concentration.
        /// </summary>
        private const string Gost54484NormalizeMethanol = "Gost54484NormalizeMethanol";

        /// <summary>
        /// Overwritten at the start of every GetReportSection call and then read by every helper,
        /// both for settings lookups and to prefix note keys such as "CommonErr3". Helpers
        /// therefore see the name set by the most recent call.
        /// </summary>
        private static string _calcName;

        /// <summary>
        /// Returns a fresh settings object each call. It holds the attachment parameters for
        /// reference, calibration and blank chromatograms, the unit and uncertainty choice, the
        /// check switches, the environment values, the rounding lengths and the methanol switch.
        /// </summary>
        public static CalculationSettings DefaultSettings()
        {
            // The rounding lengths are stored as doubles (2d, 6d, and so on). CorrectSettings
            // turns each one into an int with Convert.ToInt32, which rounds half to even, so a
            // stored 2.5 becomes 2.
            return new CalculationSettings
            {
                Id = Id,
                Version = 4,
                IsActive = true,
                IsEnabled = true,
                Parameters = new ObservableCollection<Parameter>
                {
                    new Parameter {Name = "CommonReference", IsLock = true, Action = ActionId.AttachReference, Value = Resources.CommonEmbedded},
                    new Parameter {Name = "CommonCalibrationChromatograms", Value = "", Action = ActionId.AttachChromatograms, IsLock = true},
                    new Parameter {Name = "CommonChromatogramBlank", Value = "", Action = ActionId.AttachChromatograms, IsLock = true},
                    new Parameter {Name = "CommonConcUnit", Value = (ConcUnit.Percent)}, 
                    new Parameter {Name = Gost54484CalcConcUnc, Value = Gost54484UncertaintlyMolars.Main},
                    new Parameter {Name = Gost54484FindDetectLimit, Value = false},
                    new Parameter {Name = Gost54484FindSignalNoise, Value = false},
                    new Parameter {Name = Gost54484CheckCorrectness, Value = true},
                    new Parameter {Name = Gost54484AtmospherePressureCallibration, Value = "0", Values = new List<string>{"0", Resources.FromSensor}, Action = ActionId.FillValuesWithIsPressureAvailable, IsLock = true},
                    new Parameter {Name = Gost54484EnvironmentTemperatureCallibration, Value = "0", Values = new List<string>{"0", Resources.FromSensor}, Action = ActionId.FillValuesWithIsPressureAvailable, IsLock = true},
                    new Parameter {Name = Gost54484AtmospherePressureAnalyzes, Value = "0", Values = new List<string>{"0", Resources.FromSensor}, Action = ActionId.FillValuesWithIsPressureAvailable, IsLock = true},
                    new Parameter {Name = Gost54484EnvironmentTemperatureAnalyzes, Value = "0", Values = new List<string>{"0", Resources.FromSensor}, Action = ActionId.FillValuesWithIsPressureAvailable, IsLock = true},
                    new Parameter {Name = Gost54484RoundParameters, Value = "F3", Action = ActionId.SetRoundConstraint, IsLock = true},
                    new Parameter {Name = Gost54484RoundDetectLimit, Value = 2d},
                    new Parameter {Name = Gost54484RoundSignalNoise, Value = 2d},
                    new Parameter {Name = Gost54484RoundPeaksResolution, Value = 2d},
                    new Parameter {Name = Gost54484RoundGradCoeff, Value = 6d},
                    new Parameter {Name = Gost54484RoundRelativeRangeGradCoeffs, Value = 2d},
                    new Parameter {Name = Gost54484RoundConcsIndividMeasures, Value = 3d},
                    new Parameter {Name = Gost54484RoundRelativeGsoDeviation, Value = 2d},
                    new Parameter {Name = Gost54484RoundRelativeUncertaintyofAverageConc, Value = 2d},
                    new Parameter {Name = Gost54484RoundAverageConcAndAbsoluteUnc, Value = 1d},
                    new Parameter {Name = Gost54484NormalizeMethanol, Value = true},
                    new Parameter {Name = "CommonNewPdfPage", Value = true}
                }
            };
        }

        /// <summary>
        /// Entry point. It returns early with an empty section when no chromatogram is selected.
        /// Otherwise it builds the settings, runs the checks and the calculation inside one try
        /// block, and then always builds the report tables and writes peak results from whatever
        /// the component matrix holds at that point.
        /// </summary>
        public static ReportSection GetReportSection(CombineData data, CombineSettings settings, string calcName)
        {
            // Must come first: SettingsHelper, CorrectSettings and every note key built below read
            // this static field.
            _calcName = calcName;
            var reportSection = new ReportSection
            {
                Name = CombineHelper.GetName(_calcName),
                IsNewPdfPage = CombineBase.IsNewPage(settings.Calculations, _calcName),
                SubSections = new List<ReportSubSection>()              
            };
            // With no selected chromatogram, nothing is calculated and no peak results are
            // written.
            if (data.Package.Chromatogram.Number == 0)
                return reportSection.ReturnEmptySection(Resources.NotSelectedChromatograms);

            // Each flag becomes true when its setting does not convert to a number.
            // CorrectSettings stores it as the matching Get...FromSource flag, so that value comes
            // from the source instead of a fixed number.
            var tempGetPressurePaGradIsEmpty = false;
            var tempGetTemperatureKtGradIsEmpty = false;
            var tempGetPressurePaAnIsEmpty = false;
            var tempGetTemperatureKtAnIsEmpty = false;
            var gost54484AtmospherePressureCallibrationDouble = SettingsHelper(settings, Gost54484AtmospherePressureCallibration);
            if (double.IsNaN(gost54484AtmospherePressureCallibrationDouble))
				tempGetPressurePaGradIsEmpty = true;

            var gost54484EnvironmentTemperatureCallibrationDouble = SettingsHelper(settings, Gost54484EnvironmentTemperatureCallibration);
            if (double.IsNaN(gost54484EnvironmentTemperatureCallibrationDouble))
                tempGetTemperatureKtGradIsEmpty = true;

            var gost54484AtmospherePressureAnalyzesDouble = SettingsHelper(settings, Gost54484AtmospherePressureAnalyzes);
            if (double.IsNaN(gost54484AtmospherePressureAnalyzesDouble))
                tempGetPressurePaAnIsEmpty = true;

            var gost54484EnvironmentTemperatureAnalyzesDouble = SettingsHelper(settings, Gost54484EnvironmentTemperatureAnalyzes);
            if (double.IsNaN(gost54484EnvironmentTemperatureAnalyzesDouble))
                tempGetTemperatureKtAnIsEmpty = true;

            // CorrectSettings takes the four doubles in the order calibration pressure, analysis
            // temperature, analysis pressure, calibration temperature, and the flags in a
            // different order. All are plain doubles or bools, so reordering the arguments would
            // silently swap values without a compile error.
            var settingss = new Gost54484Settings(new Extras());
            CorrectSettings(
                settingss,
                settings,
                gost54484AtmospherePressureCallibrationDouble,
                gost54484EnvironmentTemperatureAnalyzesDouble,
                gost54484AtmospherePressureAnalyzesDouble,
                gost54484EnvironmentTemperatureCallibrationDouble,
                tempGetPressurePaGradIsEmpty,
                tempGetTemperatureKtGradIsEmpty,
                tempGetPressurePaAnIsEmpty,
                tempGetTemperatureKtAnIsEmpty
                );

            // One Messagers instance collects text for all five tables. CalculationItself fills
            // its separate messagers, and each table builder reads only its own one.
            var messagers = new Messagers();
            var componentMatrix = new ComponentMatrix();
            // Stays false when Checks fails or an exception is thrown before CalculationItself
            // assigns it. In that case the calibration-coefficient table is still added.
            var unpossibleCalibrationMethods = false;
            try
            {
                // Only non-rejected analysis chromatograms take part. Each one gives one PeakEx
                // per component in the matrix, and that count is later used as peakExsLength.
                var calculationChromatograms = data.Package.GetChromatograms(ChromatogramPurpose.Analysis)
                                                          .Where(chr => !chr.IsReject).ToList();
                // The blank chromatogram may be null. Noise, detection-limit and signal-to-noise
                // steps test for that and then skip or warn.
                var blankChromatogram = CombineBase.GetAdditionalChromatogram(settings.Calculations, data, _calcName, "CommonChromatogramBlank");
                var calibrationChromatograms = CombineBase.GetAdditionalChromatograms(settings.Calculations, data, _calcName, "CommonCalibrationChromatograms")
                    .Where(p => p.Purpose == ChromatogramPurpose.Calibration)
                    .Where(chr => !chr.IsReject)
                    .ToList();
                // Runs before CalculationItself so the GostConstants values used there (D98, D100,
                // D102) are set for the chosen unit. The argument is true when units are not
                // percent.
                GostConstants.Init(!settingss.ConcentrationUnitsInPercent);

                var componentsReference = CombineHelper.GetReference(settings.Calculations, Id);
                var components = componentsReference.Components;

                string peaksOnExceptionString = "";
                var peaksOnException = new List<string>();

                // CalculationItself runs only when Checks returns true. Otherwise the matrix stays
                // as Fill left it and the tables show its default values.
                if (Checks(data, settingss, calculationChromatograms, components, componentMatrix, peaksOnExceptionString, peaksOnException))
                    CalculationItself(data, settingss, ref messagers, calibrationChromatograms, 
                        calculationChromatograms, peaksOnExceptionString, ref componentMatrix, out unpossibleCalibrationMethods, peaksOnException, blankChromatogram);
            }
            catch (Exception ex)
            {
                // The note carries the stack trace text. Processing continues after the catch, so
                // tables and peak results are still produced from the partially filled matrix.
                CombineBase.AddNote(data, NoteType.Warning, _calcName + "CommonErr7",
                    string.Format(Resources.ExceptionInternalError, ex.StackTrace));
            }

            //Формирование таблиц (и подготовка данных для их формирования)
            //данные
            var firstTable = new List<FirstTable>();
            var checkingDcCtable = new List<CheckingDiscrepancyCalibrationCoefficients>();
            var gasCuAtable = new List<GasCompositionUncertaintyAssessment>();
            var calculatingDisTable = new List<CalculatingDiscrepancy>();
            var controlCorTable = new List<ControlCorrectness>();
            // Adds one row per component to each of the five lists, in matrix order. It runs
            // whether or not the calculation finished, and NaN values show as "-".
            FillReportCollections(settingss, componentMatrix, firstTable, checkingDcCtable, gasCuAtable, calculatingDisTable, controlCorTable);

            //сами таблицы
            reportSection.AddSubSection(CombineHelper.GetCalculationSettingsForReport(settings, _calcName));
            //Таблица 1 firstTable
            //Таблица содержит 9 столбцов.
            //Таблица содержит столько строк, сколько компонентов определено в расчетных пиках.

            var reportSubSection1 = FirstTable(firstTable, messagers);
            if(reportSubSection1 != null) 
                reportSection.AddSubSection(reportSubSection1);

            //Таблица 2 checkingDCtable
            //Таблица содержит 7 столбцов.
            //Таблица не выводится, если проверка методов калибровки невозможна.
            if (!unpossibleCalibrationMethods)
            {
                // The coefficient table is left out only when every component failed
                // CheckCalibrationMethod in section 4.4.
                var reportSubSection2 = CheckingDcCtable(checkingDcCtable, messagers);
                if(reportSubSection2 != null)
                    reportSection.AddSubSection(reportSubSection2);
            }

            //Таблица 3 gasCuAtable
            //Таблица содержит 6 столбцов.
            var reportSubSection3 = GasCuAtable(gasCuAtable, messagers);
            if(reportSubSection3 != null)
                reportSection.AddSubSection(reportSubSection3);

            //Таблица 4 calculatingDisTable
            //Таблица содержит 5 столбцов.
            var reportSubSection4 = CalculatingDisTable(calculatingDisTable, messagers);
            if(reportSubSection4 != null) 
                reportSection.AddSubSection(reportSubSection4);

            //Таблица 5 controlCorTable
            //Таблица содержит 5 столбцов.
            var reportSubSection5 = ControlCorTable(controlCorTable, messagers);
            if(reportSubSection5 != null)
                reportSection.AddSubSection(reportSubSection5);

            // Adds the warnings gathered by CombineBase.AddNote under this calculation's name to
            // the end of the section.
            CombineHelper.AddErrors2ReportSection(data, _calcName, reportSection, true);

            //Заполнили нужную таблицу результатов
            var allPeaks = data.AllPeaks;
            var allPeaksResults = new List<PeakWrapper>();
            // Writes each component's results to the peak with the same Name in data.AllPeaks.
            // Components for which no concentration was calculated pass on whatever CalcedConc and
            // uncertainty values they hold.
            foreach (var item in componentMatrix.Values)
            {							
                //Запишем результаты расчета
                var peak = allPeaks.FirstOrDefault(n => n.Name == item.Name);
                // Both the primary and the second concentration slots get the same molar value and
                // uncertainty. The mass lines below do the same.
                peak.ConcMolar.Value = item.CalcedConc;
                peak.ConcMolar2.Value = item.CalcedConc;
                peak.ConcMolar.Delta = item.CalcedAbsUncert;
                peak.ConcMolar2.Delta = item.CalcedAbsUncert;
                peak.ConcMass.Value = Convert.ToDouble(item.MassPart);
                peak.ConcMass2.Value = Convert.ToDouble(item.MassPart);
                peak.ConcMass.Delta = Convert.ToDouble(item.MassAbsUncert);
                peak.ConcMass2.Delta = Convert.ToDouble(item.MassAbsUncert);					
                allPeaksResults.Add(peak);
            }
            // Registers the updated peaks as this calculation's result set under _calcName.
            data.AddAllPeaksResult(_calcName, allPeaksResults);
            CombineBase.OutputTestData(data, settings.IsTestMode, data.AllPeaks, Id);

            return reportSection;
        }

        /// <summary>
        /// Runs the numbered steps in order: noise, calibration matrices, detection limit,
        /// signal-to-noise, resolution, calibration acceptability, concentrations, normalisation,
        /// averages, standard-sample check, mass fractions and correctness. It returns early after
        /// section 4.9 when the calibration types can't be used together. The shared lists
        /// peaksOnException and peaksOnException2 are filled by one check and handed to a flush
        /// call before the next check adds to them.
        /// </summary>
        private static void CalculationItself(CombineData data, Gost54484Settings settingss, 
            ref Messagers messagers, List<Chromatogram.Model.Chromatogram> calibrationChromatograms, List<Chromatogram.Model.Chromatogram> calculationChromatograms, 
            string peaksOnExceptionString, ref ComponentMatrix componentMatrix, out bool unpossibleCalibrationMethods, List<string> peaksOnException, 
            Welnovel.Chromatogram.Model.Chromatogram blankChromatogram)
        {
            // True when the concentration unit is not percent. It is passed to CheckSeveralAnalyze
            // and CalcMassPart.
            var ToConvert24ChInMg = !settingss.ConcentrationUnitsInPercent;

            var calcConcForAbsolute = false;
            var peaksOnException2 = new List<string>();

            //Пункт 4.3 documentation_431p_320_v1_020 //Поиск шума на пустых хроматограммах
            #region блок поиска шума на пустой хроматограмме
            if (settingss.ToCalcSignalNoise || settingss.ToDetectLimit)
            {
                // Noise search runs only when a blank exists and at least one of the
                // signal-to-noise or detection-limit options is on.
                if (blankChromatogram != null)
                {
                    peaksOnExceptionString = "";
                    foreach (var item in componentMatrix.Values)
                    {
                        List<Chromatogram.Model.Chromatogram> noiseIntervalNotFoundPeaks;
                        item.FindNoiseOnBlankChromatogram(blankChromatogram, out noiseIntervalNotFoundPeaks);
                        if (noiseIntervalNotFoundPeaks.Count > 0)
                        {
                            // Builds text such as "A (d1; d2)" per component, using the analysis
                            // dates of the chromatograms where no noise interval was found. The
                            // text goes into one warning note.
                            peaksOnExceptionString += item.OriginalName + " (" + Formatter.Format(noiseIntervalNotFoundPeaks, "; ", x => x.AnalyseDate) +")";
                        }
                    }
                    if (peaksOnExceptionString != "")
                    {
                        CombineBase.AddNote(data, NoteType.Warning, _calcName + "CommonErr6", string.Format(Resources.Gost54484NoiseIntervalNotFound, peaksOnExceptionString));
                    }
                }
            }
            #endregion
            //Конец Пункта 4.3

            //Пункт 4.4 documentation_431p_320_v1_020 //Формирование матриц калибровок 
            #region 4.4 Формирование матриц калибровок 

            //b) поверку на соответствие концентраций компонентов ГС данным, приведенным в описании типа.
            var peaksOnException21 = new List<string>();
            // Names whose calibration points could not be filled are kept in peaksOnException21
            // and reported in section 4.9 with the standard-concentration mismatch message.
            foreach (var component in componentMatrix.Values)
            {
                if (!component.FillCalPoints(calibrationChromatograms, Id))
                    peaksOnException21.Add(component.OriginalName);
            }

            var peaksOnException22 = new List<string>();
            foreach (var component in componentMatrix.Values)
            {
                // Names failing CheckCalibrationMethod are reported in section 4.9. If every
                // component fails, the calibration-coefficient table is hidden.
                if(!component.CheckCalibrationMethod())
                    peaksOnException22.Add(component.OriginalName);
            }
            // calcConcForAbsolute starts true. It is cleared when every component uses absolute
            // calibration, or when exactly one absolute component is its own standard and every
            // other component has the same LastMethodStandard. Example: A absolute and its own
            // standard, and B, C, D all with LastMethodStandard "A", gives false. With no absolute
            // components and a non-empty matrix it stays true, and the calculation stops after
            // section 4.9.
            var absolutes = (from cc in componentMatrix.Values where cc.IsAbsoluteCalibration select cc).ToList();
            calcConcForAbsolute = true;
            if (absolutes.Count == componentMatrix.Count)
            {
                calcConcForAbsolute = false;
            }
            else if (absolutes.Count == 1 && absolutes[0].IsStandardItself && componentMatrix.Count > 1)
            {
                // Takes LastMethodStandard from the first non-absolute component. The All check
                // below then requires every other component to match it.
                var last = componentMatrix.Values.First(cc => cc != absolutes[0]).LastMethodStandard;
                if (componentMatrix.Values.All(cc => cc == absolutes[0] || cc.LastMethodStandard == last))
                {
                    calcConcForAbsolute = false;
                }
            }

            // With an empty matrix both counts are 0, so this is true.
            unpossibleCalibrationMethods = (peaksOnException22.Count == componentMatrix.Count);
            #endregion
            //Конец пункта 4.4			

            //Пункт 4.5 и 4.6 documentation_431p_320_v1_020 //Определение предела обнаружения компонента
            #region расчет пиков (пп 4.5 и 4.6)
            if(settingss.ToDetectLimit)
            {
                // Without a blank, the detection limit isn't computed and a warning note with key
                // suffix "MeterErr1" is added.
                if (blankChromatogram == null)
                {
                    CombineBase.AddNote(data, NoteType.Warning, _calcName + "MeterErr1", Resources.Gost54484NoBlankForMdl);
                }
                else
                {
                    // Only the first PeakEx of each component is tested. One component needing
                    // height calibration is enough to run the calibration process for all of them.
                    var needToCalc = false;
                    foreach (var component in componentMatrix.Values)
                    {
                        if (component.PeakExs[0].NeedProcessHeightCalibration)
                        {
                            needToCalc = true;
                            break;
                        }
                    }
                    if (needToCalc)
                    {
                        // When no matching plugin is registered, neither branch sets height
                        // functions, but CheckDetectLimit still runs for each component.
                        var koltyp = GetCalibrationPlugin();
                        if (koltyp != null)
                        {
                            List<Peak> cantBuildFuncPeaks;
                            ILog gos = null;
                            // This call changes data.Package: it may replace the current
                            // chromatogram, switches peak responses to height, adds the blank and
                            // calibration chromatograms, and sets the calibration type. The
                            // returned chromatogram is the package's current one.
                            var reflectedCalibrationChromatogram = RunHeightCalibrationProcess(data, koltyp, componentMatrix, out cantBuildFuncPeaks, gos, blankChromatogram, calibrationChromatograms);
                            foreach (var component in componentMatrix.Values)
                            {
                                // Each component is matched to its peak in the returned
                                // chromatogram. Peaks whose function could not be built from
                                // calibration data are marked to use their own linear function.
                                var calibrationPeak = ModelOperationsHelper.FindPeak(reflectedCalibrationChromatogram, component.PeakExs[0].Peak);
                                if (calibrationPeak != null)
                                {
                                    component.HeightCalibrationFunction = calibrationPeak.CalibrationFunc;
                                    if (cantBuildFuncPeaks.Contains(calibrationPeak))
                                        component.UseOwnLinearFunction = true;
                                }
                            }
                        }
                    }
                    else
                    {
                        foreach (var component in componentMatrix.Values)
                        {
                            // Used when no component's first peak needs height calibration.
                            component.SetHeightCalibrationFunctionFromFirst();
                        }
                    }

                    foreach (var component in componentMatrix.Values)
                        component.CheckDetectLimit(settingss);
                }
            }
            #endregion
            //Конец 4.5 и 4.6

            //Пункт 4.7 documentation_431p_320_v1_020 //Проверка отношения сигнала к шуму
            #region Пункт 4.7
            if (settingss.ToCalcSignalNoise)
            {
                if (blankChromatogram == null)
                {
                    CombineBase.AddNote(data, NoteType.Warning, _calcName + "MeterErr2", 
                        Resources.Gost54484NoBlankForSignalNoise);
                }
                else
                {
                    // Components whose signal-to-noise check is not normal are collected and
                    // reported to the meter messager, which feeds the first table.
                    foreach (var component in componentMatrix.Values)
                    {
                        component.CheckSignalNoise(settingss);
                        if (!component.SignalNoiseCheck.IsNormal)
                        {
                            peaksOnException.Add(component.OriginalName);
                        }
                    }
                    messagers.MeterMessager.FlushStringList(peaksOnException, Resources.Gost54484SignalNoiseOutOfNorm);
                }                
            }
            #endregion
            //Конец Пункта 4.7

            //Пункт 4.8 documentation_431p_320_v1_020 //Определение разрешения соседних пиков в хроматограмме
            //Все пики разделяются по каналу:
            #region Пункт 4.8
            foreach (var channelGroup in componentMatrix.Values.GroupBy(component => component.PeakExs[0].Channel))
            {
                // Components without peak points sort last because their key is double.MaxValue.
                // Only neighbours in this order are compared, so each component's check refers to
                // the next peak on its channel.
                var componentsOrderedByTop = (from component in channelGroup
                    orderby component.PeakExs[0].Peak.Points == null ? double.MaxValue : component.PeakExs[0].Peak.Points.Top.Time
                    select component).ToArray();
                if (componentsOrderedByTop.Length == 0)
                    continue;

                var channel = channelGroup.Key;
                // Deferred query over the group's own channel. It is used below to find peaks
                // lying between a pair on the first chromatogram.
                var allChannelPeaks =
                    from peak in channel.Peaks
                    where peak.Points != null
                    orderby peak.Points.Top.Time
                    select peak;

                // Loops over adjacent pairs. For each pair it averages the resolution over every
                // analysis chromatogram, using the j-th PeakEx of both components.
                for (var i = 0; i < componentsOrderedByTop.Length-1; i++)
                {
                    var nextStepper = false;
                    var ComponentA = componentsOrderedByTop[i];
                    var ComponentB = componentsOrderedByTop[i + 1];

                    var resolutionSum = 0.0;
                    var peakExsCount = ComponentA.PeakExs.Length;
                    for (var j = 0; j < peakExsCount; j++)
                    {
                        var ExA = ComponentA.PeakExs[j];
                        var ExB = ComponentB.PeakExs[j];                                
                        var peakA = ExA.Peak;
                        var peakB = ExB.Peak;

                        // From the second chromatogram on, the pair is skipped when its peaks sit
                        // on different channels or elute in reverse order.
                        if (j > 0)
                        {
                            //работать только в одном определённом канале
                            if (ExA.Channel != ExB.Channel)
                            {
                                nextStepper = true;
                                break;
                            }
                            //проверка на порядок выхода пиков
                            if (peakA.Points.Top.Time > peakB.Points.Top.Time)
                            {
                                nextStepper = true;
                                break;                                        
                            }
                        }
                        // A BadTail peak on A skips only this pair. A BadTail peak on B also
                        // increments i, so the next pair (B with its successor) is skipped as
                        // well.
                        if (peakA.Identification == PeakIdentification.BadTail)
                        {
                            nextStepper = true;
                            break;
                        }
                        if (peakB.Identification == PeakIdentification.BadTail)
                        {
                            nextStepper = true;
                            i++;
                            break;
                        }
                        //проверка пиков, находящихся между пиками пары
                        var peaksChannel = ExA.Channel;
                        // On the group's channel the precomputed ordered list is searched. On
                        // channels of other chromatograms, that channel is searched directly. Any
                        // peak in between skips the pair.
                        if ((peaksChannel == channel ? ModelOperationsHelper.FindPeaksBetween(allChannelPeaks, peakA, peakB)
                                                    : ModelOperationsHelper.FindPeaksBetween(peaksChannel, peakA, peakB)).Any())
                        {
                            nextStepper = true;
                            break;
                        }

                        var localResolution = FindResolution(ExA, ExB);
                        resolutionSum += localResolution;
                    }

                    // A skipped pair leaves this check's value and status as they were. Only the
                    // normative 0.4 is set for it.
                    var resolution = ComponentA.ResolutionCheckNext;
                    if (!nextStepper)
                    {
                        // Example: resolutions 0.38 and 0.46 over two chromatograms average to
                        // 0.42. That is at least 0.4 under the resolution rounding rule, so the
                        // pair is normal and neither name is reported.
                        resolutionSum /= peakExsCount;
                        var isResolutionMore0 = double.IsNaN(0.4) || RoundComparer.MoreOrEqual(settingss.RoundRules.PeakResolutionRule, resolutionSum, 0.4);
                        resolution.CalcedValue = resolutionSum;
                        resolution.RoundedCalcedValue = settingss.RoundRules.PeakResolutionRule.Round(resolutionSum);
                        resolution.IsNormal = isResolutionMore0;
                        resolution.NextPeakName = ComponentB.OriginalName;
                        if (!isResolutionMore0)
                        {
                            peaksOnException.Add(ComponentA.OriginalName);
                            peaksOnException.Add(ComponentB.OriginalName);
                        }
                    }
                    resolution.NormativHighValue = 0.4;
                }
                // The last component on a channel has no next peak. It gets only the normative
                // value, so its value and neighbour columns show "-" if nothing else set them.
                componentsOrderedByTop[componentsOrderedByTop.Length - 1].ResolutionCheckNext.NormativHighValue = 0.4;
            }
            // Names were added in A/B pairs, and the pair flush reports them as such.
            messagers.MeterMessager.FlushStringPairList(peaksOnException, Resources.Gost54484ResolutionOutOfNorm);
            #endregion
            //Конец 4.8

            //Пункт 4.9 documentation_431p_320_v1_020 //Проверка корректности 
            #region Пункт 4.9 проверка корректности

            var tellsStandardConcNotMatch = Resources.Gost54484ConcStandardOutOfNorm;
            // isImproperCalibration becomes true once any of the flush results OR-ed into it is
            // true. The single acceptable or unacceptable message at the end of the section
            // depends on it.
            var isImproperCalibration = false;
            isImproperCalibration |= messagers.FactorMessager.FlushStringList(peaksOnException21,
                Resources.Gost54484StandardConcNotMatch);

            foreach (var component in componentMatrix.Values)
            {
                var peakExA = component.PeakExs[0];
                // Only components whose first peak's calibration function does not need processing
                // are examined here. Those with a positive concentration at some calibration point
                // are marked IsCalibrated.
                if (!ModelOperationsHelper.NeedProcessCalibration(peakExA.Peak.CalibrationFunc))
                {
                    if (component.CalPoints.Any(pt => pt.Peak.Concentration.Value > 0))
                    {
                        foreach (var calPoint in component.CalPoints)
                        {
                            var peak = calPoint.Peak;
                            // The negated comparison also catches a NaN Delta, so a missing
                            // uncertainty counts as not set.
                            if (peak.Concentration.Value > 0 && !(peak.Concentration.Delta >= 0))
                            {
                                peaksOnException.Add(component.OriginalName);
                                break;
                            }
                        }
                        // A function of any type other than AverageCalibrationFunction is reported
                        // with the incorrect-function message.
                        if (!(peakExA.Peak.CalibrationFunc is AverageCalibrationFunction))
                            peaksOnException2.Add(component.OriginalName);

                        // IsCalibrated decides in section 4.10 whether the concentration is
                        // computed from the coefficient or copied from the peak's own calculation.
                        component.IsCalibrated = true;
                    }
                }
            }
            isImproperCalibration |= messagers.FactorMessager.FlushStringList(peaksOnException, Resources.Gost54484NotSettedUncertainty);            
            isImproperCalibration |= messagers.FactorMessager.FlushStringList(peaksOnException2, Resources.Gost54484IncorrectCalibrationFunc, Resources.Gost54484CorrectCalibrationFunc);
            
            foreach (var component in componentMatrix.Values)
            {
                // CheckCalPoints sets GsoPredefUncertCheck. Components where it is not normal are
                // reported with the incorrect-uncertainty message.
                component.CheckCalPoints();
                if (!component.GsoPredefUncertCheck.IsNormal)
                {
                    peaksOnException.Add(component.OriginalName);
                }
            }

            isImproperCalibration |= messagers.FactorMessager.FlushStringList(peaksOnException, Resources.Gost54484IncorrectSettedUncerntainty);            
            // Reports the components that failed CheckCalibrationMethod in section 4.4.
            isImproperCalibration |= messagers.FactorMessager.FlushStringList(peaksOnException22, Resources.Gost54484DifferentCalibrationCoeffs, Resources.Gost54484CalibrationAcceptalilityCheckImpossible);

            var absCoeffOutOfNorm = new List<string>();
            var tooLittleCalPointsRel = new List<string>();
            var tooLittleCalPointsAbs = new List<string>();
            var calcIsImpossible2 = new List<string>();
            var notEnoughPoints = new List<string>();

            // Sorting a bool descending puts absolute-calibration components first.
            // CheckPeakCalibration receives the whole matrix, so this order decides which
            // components have already been checked when each one runs.
            foreach (var component in componentMatrix.Values.OrderByDescending(cc => cc.IsAbsoluteCalibration))
            {
                var componentName = component.OriginalName;

                // Besides the return value, CheckPeakCalibration sets the GradCheck,
                // TooLittleCalPoints and BeyondTableConcBound values read just below.
                if (!component.CheckPeakCalibration(settingss.ToSaveForControlCards, componentMatrix, settingss.RoundRules))
                {
                    calcIsImpossible2.Add(componentName);
                }

                if (!component.GradCheck.IsGradCoefsEqual)
                {
                    peaksOnException.Add(componentName);
                }

                // An out-of-norm coefficient range goes to a separate list for absolute and for
                // relative calibration, so each gets its own message.
                if (!component.GradCheck.IsNormal)
                {
                    if (component.IsAbsoluteCalibration)
                        absCoeffOutOfNorm.Add(componentName);
                    else
                        peaksOnException2.Add(componentName);
                }

                if (component.TooLittleCalPoints)
                {
                    if (component.IsAbsoluteCalibration)
                        tooLittleCalPointsAbs.Add(componentName);
                    else
                        tooLittleCalPointsRel.Add(componentName);
                }

                if (component.BeyondTableConcBound)
                    notEnoughPoints.Add(componentName);
            }            
            
            // Unlike the flushes around it, this result is not OR-ed in: coefficients that differ
            // from the analysis ones produce a message but do not make the calibration
            // unacceptable.
            messagers.FactorMessager.FlushStringList(peaksOnException, Resources.Gost54484CalibrationCoeffNotMatchWithAnalytic);//калибровки неидентичны
            isImproperCalibration |= messagers.FactorMessager.FlushStringList(peaksOnException2, Resources.Gost54484RelativeCoeffsOutOfNorm);
            isImproperCalibration |= messagers.FactorMessager.FlushStringList(absCoeffOutOfNorm, Resources.Gost54484AbsoluteCoeffsOutOfNorm);
                        
            // Components beyond the table's concentration bounds get one combined message. This
            // list is reported again in the relative-coefficient block.
            if (notEnoughPoints.Count > 0)
            {
                messagers.FactorMessager.AddMessage(
                    tellsStandardConcNotMatch, Resources.Gost54484CalibrationCoeffsNormImpossible, notEnoughPoints);
            }

            isImproperCalibration |= messagers.FactorMessager.FlushStringList(calcIsImpossible2, Resources.Gost54484CannotCalcRangeNorm);
            isImproperCalibration |= messagers.FactorMessager.FlushStringList(tooLittleCalPointsRel, Resources.Gost54484StandardAnalysedLess5,
                Resources.Gost54484RangeRelCoeffsCheckIncorrect);
            isImproperCalibration |= messagers.FactorMessager.FlushStringList(tooLittleCalPointsAbs, Resources.Gost54484StandardAnalysedLess3,
                Resources.Gost54484RangeAbsCoeffsCheckIncorrect);

            // Exactly one verdict message is added, based on every flush OR-ed into
            // isImproperCalibration above.
            messagers.FactorMessager.AddMessage(
                isImproperCalibration ? Resources.Gost54484CalibrationUnacceptable : Resources.Gost54484CalibrationAcceptable);

            //Проверка относительных коэффициентов
            if (calculationChromatograms.All(cc => cc.Purpose == ChromatogramPurpose.Analysis))
            {
                // The relative-coefficient check runs only when every calculation chromatogram has
                // the Analysis purpose.
                var relativeChecked = false;
                foreach (var component in componentMatrix.Values)
                {
                    if (component.IsAbsoluteCalibration)
                        continue;

                    var checkResult = component.CheckCalculationRelativeKoef(settingss.RoundRules);
                    // A result of 1 means too little data. One message is added and the loop stops
                    // for all remaining components. A result of 0 means the check ran, and other
                    // results are ignored.
                    if (checkResult == 1)
                    {
                        messagers.RelFactorMessager.AddMessage(Resources.Gost54484InsufficientDataForCheckAcceptabilityRelCoeff);
                        break;
                    }
                    if (checkResult == 0)
                    {
                        relativeChecked = true;
                        if (!component.RelativeKoefCheck.IsNormal)
                            peaksOnException.Add(component.OriginalName);
                    }
                }
                if (relativeChecked)
                {
                    messagers.RelFactorMessager.FlushStringList(peaksOnException, Resources.Gost54484RelCoeffsRelRangeOutOfNorm);
                    // With more than three calculation chromatograms, an extra message is added to
                    // the relative-coefficient messager.
                    if (calculationChromatograms.Count > 3)
                        messagers.RelFactorMessager.AddMessage(Resources.Gost54484IncorrectRelCoeffsCheckAcceptability);
                    messagers.RelFactorMessager.FlushStringList(notEnoughPoints, tellsStandardConcNotMatch, Resources.Gost54484CoeffsRangeNormCalcImpossible);
                }
            }

            // CorrectSettings always sets ToSaveForControlCards to true, so this block runs on
            // every calculation that reaches it. It sorts components by the GradCheck limit flags
            // into the reused lists.
            if (settingss.ToSaveForControlCards)
            {
                foreach (var component in componentMatrix.Values)
                {
                    var gradCheck = component.GradCheck;
                    var componentName = component.OriginalName;
                    if (double.IsNaN(gradCheck.ActionLimitHigh))
                    {
                        if (gradCheck.NotPossibleCalcLimits)
                        {
                            peaksOnException.Add(componentName);
                        }
                        else if (gradCheck.TooLessAnalysesForCalcLimits)
                        {
                            if (component.IsAbsoluteCalibration)
                                tooLittleCalPointsRel.Add(componentName);
                            else
                                absCoeffOutOfNorm.Add(componentName);
                        }
                    }
                    else if (!gradCheck.NotPossibleCalcLimits && gradCheck.TooMuchAnalysesForCalcLimits)
                    {
                        peaksOnException2.Add(componentName);
                    }
                }
            }

            // Stops with a warning when the calibration types are not usable together (see section
            // 4.4). Nothing from section 4.10 on runs, so concentrations, averages and mass
            // fractions stay uncomputed.
            if (calcConcForAbsolute)
            {
                CombineBase.AddNote(data, NoteType.Warning, _calcName + "CommonErr3", Resources.Gost54484DifferentCalibration);
                return;
            }
            #endregion
            //Конец п.4.9

            //Пункт 4.10-4.14 documentation_431p_320_v1_020 Вычисление рассчитываемых характеристик пробы / Нормирование результатов анализа
            #region 4.10-4.14
            //Пункт 4.10 documentation_431p_320_v1_020 //Вычисление рассчитываемых характеристик пробы 
            #region Пункт 4.10 Вычисление рассчитываемых характеристик пробы 

            var peakExsLength = componentMatrix.Values.First().PeakExs.Length;
            // First() throws on an empty matrix. The exception reaches the catch in
            // GetReportSection and is reported as an internal-error note.
            var relativeComponentsCount = 0;
            var responseSums = new double[peakExsLength];
            for (var i = 0; i < peakExsLength; i++)
            {
                responseSums[i] = 0;
                // Relative components are those not calibrated absolutely, plus the absolute one
                // that is its own standard. The list is the same on every pass, so
                // relativeComponentsCount ends up as its size.
                var relativeComponents = componentMatrix.Values
                    .Where(calibrPeak => !calibrPeak.IsAbsoluteCalibration || calibrPeak.IsStandardItself)
                    .ToList();
                relativeComponentsCount = relativeComponents.Count;
                foreach (var component in relativeComponents)
                {
                    var peakEx = component.PeakExs[i];
                    peakEx.Peak.Response = PeakResponse.Area;
                    // responseSums[i] is the sum of coefficient × area over the relative
                    // components of chromatogram i. It is the denominator for their concentrations
                    // below.
                    responseSums[i] += component.GradCheck.CalcedKoef * PeakExtension.Response(peakEx.Peak);
                }
            }

            //Не нормированные концентрации компонентов
            for (var i = 0; i < peakExsLength; i++)
            {
                foreach (var component in componentMatrix.Values)
                {
                    var peakEx = component.PeakExs[i];
                    var koef = component.GradCheck.CalcedKoef;
                    // After this line, Response(peak) reads area rather than amplitude. The
                    // earlier responseSums were computed with the same area response.
                    peakEx.Peak.Response = PeakResponse.Area;
                    // Three cases. An uncalibrated component keeps the peak's own calculated
                    // concentration. An absolute non-standard component gives koef × area ÷ sample
                    // volume. Every other component gives koef × area ÷ responseSums[i]. Example:
                    // two relative components with koef 1 and areas 30 and 70 give 0.3 and 0.7.
                    peakEx.CalcedNotNormConc = !component.IsCalibrated
                        ? peakEx.Peak.Calculation.Concentration.Value
                        : component.IsAbsoluteCalibration && !component.IsStandardItself
                            ? koef * PeakExtension.Response(peakEx.Peak) / peakEx.Chromatogram.Sample.Volume.Value
                            : koef * PeakExtension.Response(peakEx.Peak) / responseSums[i];
                }
            }

            //По формуле 37 для каждого расчетного пика каждой хроматограммы вычисляют нормированную концентрацию i-го компонента
            var badTailConcSums = new double[peakExsLength];
            // Sums per chromatogram are split three ways: BadTail peaks, methanol when it is
            // excluded from normalisation, and everything else. Only the last group is scaled.
            var normalizedConcSums = new double[peakExsLength];
            var methanolConcSums = new double[peakExsLength];
            for (var i = 0; i < peakExsLength; i++)
            {
                badTailConcSums[i] = 0;
                normalizedConcSums[i] = 0;
                methanolConcSums[i] = 0;
                foreach (var componentState in componentMatrix.Values)
                {
                    var peakEx = componentState.PeakExs[i];   
                    if (peakEx.Peak.Identification == PeakIdentification.BadTail)
                    {
                        badTailConcSums[i] += peakEx.CalcedNotNormConc;
                    }
                    else if (NameComparer.NullableEquals(peakEx.Name, "Метанол",true) && !settingss.NormalizeMethanol)
                    {
                        methanolConcSums[i] += peakEx.CalcedNotNormConc;
                    }
                    else
                    {
                        normalizedConcSums[i] += peakEx.CalcedNotNormConc;
                    }
                }
            }

            // The 98–102 sum check runs only when there are no relative components, because only
            // then are the unnormalised concentrations absolute values that can be tested against
            // GostConstants.D98 and D102.
            if (relativeComponentsCount == 0)
            {  
                for (var i = 0; i < peakExsLength; i++)
                {
                    var concSum = badTailConcSums[i] + normalizedConcSums[i] + methanolConcSums[i];
                    if (concSum > GostConstants.D102 || concSum < GostConstants.D98)
                    {
                        // The date is taken from the analysis chromatogram of index i.
                        var chromatogram = componentMatrix.Values.First().PeakExs[i].Chromatogram;
                        messagers.ConcentrationAndUncertaintyMessager.AddMessage(Resources.Gost54484NormalizedConcSumNot100 + chromatogram.AnalyseDate + ".");
                    }
                }
            }
            for (var i = 0; i < peakExsLength; i++)
            {
                foreach (var componentCalibrationMatrix in componentMatrix.Values)
                {
                    var peakEx = componentCalibrationMatrix.PeakExs[i];
                    if (peakEx.Peak.Identification == PeakIdentification.BadTail ||
                        NameComparer.NullableEquals(peakEx.Name, "Метанол",true) && !settingss.NormalizeMethanol)
                    {
                        peakEx.CalcedNormConc = peakEx.CalcedNotNormConc;
                    }
                    else
                    {
                        // Scales normalised components so they fill what BadTail and excluded
                        // methanol leave. Example: excluded sum 2 and normalised sum 95 give a
                        // component at 47.5 the value 47.5/95 × (D100 − 2), which is half the
                        // remainder. A zero normalised sum gives infinity or NaN under double
                        // division.
                        peakEx.CalcedNormConc = peakEx.CalcedNotNormConc / normalizedConcSums[i] * (GostConstants.D100 - badTailConcSums[i] - methanolConcSums[i]);
                    } 
                }
            }

            #endregion
            //Конец Пункт 4.10 - Вычисление рассчитываемых характеристик пробы 

            #region Пункт 4.11-4.14 - Нормирование результатов анализа

            #region 4.11
            if (peakExsLength > 1)
            {
                // Runs only when there is more than one analysis chromatogram. CheckSeveralAnalyze
                // failures and out-of-bounds components are reported to the several-analyses
                // messager, which feeds the fourth table.
                foreach (var component in componentMatrix.Values)
                {
                    var componentName = component.OriginalName;

                    if (!component.CheckSeveralAnalyze(ToConvert24ChInMg, settingss.RoundRules))
                    {
                        peaksOnException.Add(componentName);
                    }
                    if (component.BeyondTableConcBound)
                    {
                        peaksOnException2.Add(componentName);
                    }
                }
                
                messagers.SeveralAnalysisMessager.FlushStringList(peaksOnException, Resources.Gost54484CannotCalcRange);
                messagers.SeveralAnalysisMessager.FlushStringList(peaksOnException2, tellsStandardConcNotMatch, Resources.Gost54484CannotCalcRangeNorm2);
            }
            #endregion

            #region 4.12 
            //Для каждого расчетного пика рассчитывают среднее значение концентрации и его неопределенность.
            #endregion

            var needToCalcMessage = Resources.Gost54484NotEnoughAnalysesForUncertCalc;
            foreach (var component in componentMatrix.Values)
            {
                bool lowMatch;
                bool less5;
                bool less3;
                // CalcAverage sets the component's average concentration and uncertainty. Its
                // three flags are collected into the reused lists and reported below with this
                // section's messages.
                component.CalcAverage(settingss, out lowMatch, out less5, out less3);
                var componentName = component.OriginalName;
                if (lowMatch)
                {
                    absCoeffOutOfNorm.Add(componentName);
                }

                if (less5)
                {
                    tooLittleCalPointsRel.Add(componentName);
                }

                if (less3)
                {
                    tooLittleCalPointsAbs.Add(componentName);
                }
            }
            
            // All three lists go to the concentration-and-uncertainty messager, which feeds the
            // third table.
            messagers.ConcentrationAndUncertaintyMessager.FlushStringList(absCoeffOutOfNorm, needToCalcMessage);
            messagers.ConcentrationAndUncertaintyMessager.FlushStringList(tooLittleCalPointsRel, Resources.Gost54484AnalysesLess5);
            messagers.ConcentrationAndUncertaintyMessager.FlushStringList(tooLittleCalPointsAbs, Resources.Gost54484NotEnoughCalibration);
            
            #region 4.13
            //Пункт 4.13 Проверка расчетных методов по ГСО
            foreach (var component in componentMatrix.Values)
            {
                // Besides the check, this sets the working range bounds that the fourth table
                // shows as MinConcBound and MaxConcBound.
                component.CheckGsoCorrForAverageAndSetWorkDiap(settingss.RoundRules);
                if (!component.GsoCorrIsCorrect)
                {
                    // A null name becomes an empty entry so the message list can still be built.
                    peaksOnException.Add(component.OriginalName ?? "");
                }
            }

            messagers.ConcentrationAndUncertaintyMessager.FlushStringList(peaksOnException, Resources.Gost54484StandardNotСorrespondSample);
            #endregion

            // Расчёт Массовой доли
            var anyComponentReferenceNull = componentMatrix.Values.Any(cc => cc.Reference == null);
            // Mass fractions are computed only when every component has a reference. Otherwise
            // MassPart and MassAbsUncert stay unset and the third table shows whatever they hold.
            if (!anyComponentReferenceNull)
            {
                // The sum over all components must be complete before any CalcMassPart call,
                // because each one receives the total.
                double? massSum = 0;
                foreach (var component in componentMatrix.Values)
                {
                    var mass = component.CalcedConc * component.Reference.MolarMass;
                    massSum = massSum + mass;
                    component.Mass = mass;
                }
                foreach (var component in componentMatrix.Values)
                {
                    component.CalcMassPart(massSum, ToConvert24ChInMg);
                }
            }
            #endregion
            #endregion
            //Конец 4.14

            #region 4.15 Проверка корректности
            if (settingss.ToCheckConcentrationCalcResult)
            {
                // Controlled by the correctness setting (default true). CheckConc failures and
                // components whose coefficient was computed but lie beyond the table bounds are
                // reported to the mismatch messager, which feeds the fifth table.
                foreach (var component in componentMatrix.Values)
                {
                    var componentName = component.OriginalName;
                    if (!component.CheckConc())
                    {
                        peaksOnException.Add(componentName);
                    }
                    if (!double.IsNaN(component.ConcCheck.CalcedKoef) && component.BeyondTableConcBound)
                    {
                        peaksOnException2.Add(componentName);
                    }
                }
                messagers.ConcentrationMismatchMessager.FlushStringList(peaksOnException, Resources.Gost54484NotEqualStandardConc);
                messagers.ConcentrationMismatchMessager.FlushStringList(peaksOnException2,
                    Resources.Gost54484ConcOutOfInterval, Resources.Gost54484AccuracyControlImpossible);
            }

            #endregion

        }

        /// <summary>
        /// Validates the filled matrix before calculation and returns false on the first blocking
        /// problem. It also adds a warning note for each problem it finds.
        /// </summary>
        private static bool Checks(CombineData data, Gost54484Settings settingss, List<Chromatogram.Model.Chromatogram> calculationChromatograms, Components components, ComponentMatrix componentMatrix, string peaksOnExceptionString, List<string> peaksOnException)
        {
            var tempCheck = true;

            // Set before Fill because NameComparer keeps the components statically. Later name
            // comparisons, such as the methanol test, use the same set.
            NameComparer.Components = components;

            var index = componentMatrix.Fill(calculationChromatograms, components, out peaksOnException);
            // A return of 1 is reported with the duplicate-components message and 2 with the
            // unnamed-peaks message. Any other value continues to the next checks.
            if (index == 1)
            {
                CombineBase.AddNote(data, NoteType.Warning, _calcName + "CommonErr1", Resources.Gost54484DoubleComponents);
                return false;
            }
            if (index == 2)
            {
                CombineBase.AddNote(data, NoteType.Warning, _calcName + "CommonErr2", Resources.Gost54484UnnamedPeaks);
                return false;
            }
            if (peaksOnException.Count > 0)
            {
                // Builds text such as "A, B." from the names for the warning note.
                peaksOnExceptionString = string.Join(", ", peaksOnException) + ".";
                CombineBase.AddNote(data, NoteType.Warning, _calcName + "CommonErr3", string.Format(Resources.Gost54484HeterogeneousCompaund, peaksOnExceptionString));
                return false;
            }
            
            peaksOnException = componentMatrix.CheckCalibrationTypeIdentity();
            if (peaksOnException.Count > 0)
            {
                peaksOnExceptionString = string.Join(", ", peaksOnException) + ".";
                CombineBase.AddNote(data, NoteType.Warning, _calcName + "CommonErr4", string.Format(Resources.Gost54484DifferentCalibrationFunc, peaksOnExceptionString));
                return false;
            }

            // A coefficient mismatch only adds a warning with key suffix "CommonErr5". It does not
            // stop the calculation.
            peaksOnException = componentMatrix.CheckCalibrationFactorsIdentity(settingss.RoundRules);
            if (peaksOnException.Count > 0)
            {
                peaksOnExceptionString = string.Join(", ", peaksOnException) + ".";
                CombineBase.AddNote(data, NoteType.Warning, _calcName + "CommonErr5", string.Format(Resources.Gost54484DifferentCoeffs, peaksOnExceptionString));
            }

            // tempCheck never changes, so reaching this point gives true.
            return tempCheck;
        }

        /// <summary>
        /// Builds the table with detection limit, signal-to-noise and resolution. Cell order in
        /// each row follows SimpleHeaders: for the detection limit the normative comes before the
        /// value, and for signal-to-noise and resolution the reverse order is used.
        /// </summary>
        private static ReportSubSection FirstTable(List<FirstTable> firstTable, Messagers mes)
        {            
            var reportSubSection1 = new ReportSubSection
                {
                    Id = "SignNoise",
                    Style = TableStyle.FullTableCross,
                    SimpleHeaders = new List<string>(),
                    AdditionalHeaders = new List<string>(),
                    Table = new ReportTable()
                };

            // AdditionalHeaders and SimpleHeaders each have nine entries, one per cell in a row.
            // The repeated group titles sit over the columns of one group.
            reportSubSection1.AdditionalHeaders.Add(Resources.CommonComponent);
            reportSubSection1.AdditionalHeaders.Add(Resources.Gost54484Mdl);
            reportSubSection1.AdditionalHeaders.Add(Resources.Gost54484Mdl);
            reportSubSection1.AdditionalHeaders.Add(Resources.CommonAcceptability);
            reportSubSection1.AdditionalHeaders.Add(Resources.CommonSignalNoise);
            reportSubSection1.AdditionalHeaders.Add(Resources.CommonSignalNoise);
            reportSubSection1.AdditionalHeaders.Add(Resources.CommonResolution);
            reportSubSection1.AdditionalHeaders.Add(Resources.CommonResolution);
            reportSubSection1.AdditionalHeaders.Add(Resources.CommonResolution);

            reportSubSection1.SimpleHeaders.Add(Resources.CommonComponent);
            reportSubSection1.SimpleHeaders.Add(Resources.CommonNormative);
            reportSubSection1.SimpleHeaders.Add(Resources.CommonValue);
            reportSubSection1.SimpleHeaders.Add(Resources.CommonAcceptability);
            reportSubSection1.SimpleHeaders.Add(Resources.CommonValue);
            reportSubSection1.SimpleHeaders.Add(Resources.CommonNormative);
            reportSubSection1.SimpleHeaders.Add(Resources.Gost54484PeakPlus1);
            reportSubSection1.SimpleHeaders.Add(Resources.CommonNormative);
            reportSubSection1.SimpleHeaders.Add(Resources.CommonValue);

            foreach (var item in firstTable)
                reportSubSection1.Table.Add(new Cells(new Cell[]
                                           {
                                               new Cell(item.Peak, "R"),
                                               new Cell(item.DetectLimitNormative, "R"),
                                               new Cell(item.DetectLimitValue, "R"),
                                               new Cell(item.DetectLimitAcceptability, "R"),
                                               new Cell(item.SignalNoiseValue, "R"),
                                               new Cell(item.SignalNoiseNormative, "R"),
                                               new Cell(item.ResolutionNeighboringPeak, "R"),
                                               new Cell(item.ResolutionNormative, "R"),
                                               new Cell(item.ResolutionValue, "R"),
                                           }));
            
            // The meter messager's text is split on CRLF with empty entries removed, and each line
            // becomes one message cell.
            var messages = mes.MeterMessager.CurMessage.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var message in messages)
                reportSubSection1.Messages.AddCell(message, "R");

            return reportSubSection1;
        }

        /// <summary>
        /// Builds the calibration-coefficient table from the factor messager. GetReportSection
        /// leaves it out when every component failed the calibration method check.
        /// </summary>
        private static ReportSubSection CheckingDcCtable(List<CheckingDiscrepancyCalibrationCoefficients> checkingDcCtable, Messagers mes)
        {
            var reportSubSection2 = new ReportSubSection
            {
                Id = "GradCoef",
                Name = Resources.Gost54484CoeffsSpreadCheck,
                Style = TableStyle.FullTableCross,
                SimpleHeaders = new List<string>(),
                AdditionalHeaders = new List<string>(),
                Table = new ReportTable()
            };
            reportSubSection2.AdditionalHeaders.Add(Resources.CommonComponent);
            reportSubSection2.AdditionalHeaders.Add(Resources.Gost54484CalibrationCoeffs);
            reportSubSection2.AdditionalHeaders.Add(Resources.Gost54484CalibrationCoeffs);
            reportSubSection2.AdditionalHeaders.Add(Resources.Gost54484CalcCoeffsMethod);
            reportSubSection2.AdditionalHeaders.Add(Resources.Gost54484RelRange);
            reportSubSection2.AdditionalHeaders.Add(Resources.Gost54484RelRange);
            reportSubSection2.AdditionalHeaders.Add(Resources.Gost54484RelRange);
            
            reportSubSection2.SimpleHeaders.Add(Resources.CommonComponent);
            reportSubSection2.SimpleHeaders.Add(Resources.CommonCoeff);
            reportSubSection2.SimpleHeaders.Add(Resources.CommonValue);
            reportSubSection2.SimpleHeaders.Add(Resources.Gost54484CalcCoeffsMethod);
            reportSubSection2.SimpleHeaders.Add(Resources.CommonNormative);
            reportSubSection2.SimpleHeaders.Add(Resources.CommonValue);
            reportSubSection2.SimpleHeaders.Add(Resources.CommonAcceptability);

            foreach (var item in checkingDcCtable)
                reportSubSection2.Table.Add(new Cells(new[]
                                           {
                                               new Cell(item.Peak, "R"),
                                               new Cell(item.CalibrationCoefficients1, "R"),
                                               new Cell(item.CalibrationCoefficients2, "R"),
                                               new Cell(item.MethodOfCalcCoefficient, "R"),
                                               new Cell(item.RelativeScopeNormative, "R"),
                                               new Cell(item.RelativeScopeReal, "R"),
                                               new Cell(item.RelativeScopeAcceptability, "R")
                                           }));
                
            // Only the factor messager is shown here. Text in the relative-coefficient messager
            // appears in none of the five tables.
            var messages = mes.FactorMessager.CurMessage.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var message in messages)
                reportSubSection2.Messages.AddCell(message, "R");

            return reportSubSection2;
        }

        /// <summary>
        /// Builds the molar and mass concentration table with absolute uncertainties. Its messages
        /// come from the concentration-and-uncertainty messager.
        /// </summary>
        private static ReportSubSection GasCuAtable(List<GasCompositionUncertaintyAssessment> gasCuAtable, Messagers mes)
        {
            var reportSubSection3 = new ReportSubSection
            {
                Id = "IndComp",
                Name = Resources.Gost54484GasComposition,
                Style = TableStyle.FullTableCross,
                SimpleHeaders = new List<string>(),
                AdditionalHeaders = new List<string>(),
                Table = new ReportTable()
            };
            reportSubSection3.AdditionalHeaders.Add(Resources.CommonComponent);
            reportSubSection3.AdditionalHeaders.Add(Resources.CommonCalculation);
            reportSubSection3.AdditionalHeaders.Add(Resources.CommonMolar + " %");
            reportSubSection3.AdditionalHeaders.Add(Resources.CommonMolar + " %");
            reportSubSection3.AdditionalHeaders.Add(Resources.CommonMass + " %");
            reportSubSection3.AdditionalHeaders.Add(Resources.CommonMass + " %");
            
            reportSubSection3.SimpleHeaders.Add(Resources.CommonComponent);
            reportSubSection3.SimpleHeaders.Add(Resources.CommonCalculation);
            reportSubSection3.SimpleHeaders.Add(Resources.CommonValue);
            reportSubSection3.SimpleHeaders.Add(Resources.Gost54484AbsUncert);
            reportSubSection3.SimpleHeaders.Add(Resources.CommonValue);
            reportSubSection3.SimpleHeaders.Add(Resources.Gost54484AbsUncert);

            // The row values are already formatted strings from FillReportCollections, so no
            // rounding happens here.
            foreach (var item in gasCuAtable)
                reportSubSection3.Table.Add(new Cells(new[]
                                           {
                                               item.Peak,
                                               item.Calc,
                                               item.MolarValue,
                                               item.MolarUncertainty,
                                               item.MassValue,
                                               item.MassUncertainty
                                           }));
            
            var messages = mes.ConcentrationAndUncertaintyMessager.CurMessage.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var message in messages)
                reportSubSection3.Messages.AddCell(message, "R");

            return reportSubSection3;
        }

        /// <summary>
        /// Builds the working-range and several-analyses range table. Its messages come from the
        /// several-analyses messager.
        /// </summary>
        private static ReportSubSection CalculatingDisTable(List<CalculatingDiscrepancy> calculatingDisTable, Messagers mes)
        {
            var reportSubSection4 = new ReportSubSection
            {
                Id = "AddCalc",
                Name = Resources.Gost54484CalcDiscrepancy,
                Style = TableStyle.FullTableCross,
                SimpleHeaders = new List<string>(),
                AdditionalHeaders = new List<string>(),
                Table = new ReportTable()
            };
            reportSubSection4.AdditionalHeaders.Add(Resources.CommonComponent);
            reportSubSection4.AdditionalHeaders.Add(Resources.Gost54484MolarWorkRange);
            reportSubSection4.AdditionalHeaders.Add(Resources.Gost54484MolarWorkRange);
            reportSubSection4.AdditionalHeaders.Add(Resources.Gost54484Range);
            reportSubSection4.AdditionalHeaders.Add(Resources.Gost54484Range);
            
            reportSubSection4.SimpleHeaders.Add(Resources.CommonComponent);
            reportSubSection4.SimpleHeaders.Add(Resources.CommonMin);
            reportSubSection4.SimpleHeaders.Add(Resources.CommonMax);
            reportSubSection4.SimpleHeaders.Add(Resources.CommonValue);
            reportSubSection4.SimpleHeaders.Add(Resources.CommonNormative);

            foreach (var item in calculatingDisTable)
                reportSubSection4.Table.Add(new Cells(new[]
                                           {
                                               item.Peak,
                                               item.MolarOperatingRangeMin,
                                               item.MolarOperatingRangeMax,
                                               item.ResolutionValue,
                                               item.ResolutionNormative
                                           }));

            var messages = mes.SeveralAnalysisMessager.CurMessage.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var message in messages)
                reportSubSection4.Messages.AddCell(message, "R");

            return reportSubSection4;
        }

        /// <summary>
        /// Builds the correctness table of measured versus set concentration. Its messages come
        /// from the mismatch messager.
        /// </summary>
        private static ReportSubSection ControlCorTable(List<ControlCorrectness> controlCorTable, Messagers mes)
        {
            var reportSubSection5 = new ReportSubSection
            {
                Id = "Ctrl",
                Name = Resources.Gost54484CheckingCorrectness,
                Style = TableStyle.FullTableCross,
                SimpleHeaders = new List<string>(),
                AdditionalHeaders = new List<string>(),
                Table = new ReportTable()
            };
            reportSubSection5.AdditionalHeaders.Add(Resources.CommonComponent);
            reportSubSection5.AdditionalHeaders.Add(Resources.Gost54484MolarConc);
            reportSubSection5.AdditionalHeaders.Add(Resources.Gost54484MolarConc);
            reportSubSection5.AdditionalHeaders.Add(Resources.Gost54484Discrepancy);
            reportSubSection5.AdditionalHeaders.Add(Resources.Gost54484Discrepancy);
            
            reportSubSection5.SimpleHeaders.Add(Resources.CommonComponent);
            reportSubSection5.SimpleHeaders.Add(Resources.CommonMeasuredValue);
            reportSubSection5.SimpleHeaders.Add(Resources.CommonSetted);
            reportSubSection5.SimpleHeaders.Add(Resources.CommonValue);
            reportSubSection5.SimpleHeaders.Add(Resources.CommonNormative);

            foreach (var item in controlCorTable)
                reportSubSection5.Table.Add(new Cells(new[]
                                           {
                                               item.Peak,
                                               item.MolarMeasured,
                                               item.MolarSet,
                                               item.DiscrepancyValue,
                                               item.DiscrepancyNormative
                                           }));
            var messages = mes.ConcentrationMismatchMessager.CurMessage.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var message in messages)
                reportSubSection5.Messages.AddCell(message, "R");

            return reportSubSection5;
        }

        /// <summary>
        /// Turns each component's check results into display strings. NaN or infinite values become
        /// "-", and settings-based rules set the number of digits.
        /// </summary>
        private static void FillReportCollections(Gost54484Settings settings, ComponentMatrix componentMatrix, 
            List<FirstTable> firstTable, List<CheckingDiscrepancyCalibrationCoefficients> checkingDcCtable, 
            List<GasCompositionUncertaintyAssessment> gasCuAtable, List<CalculatingDiscrepancy> calculatingDisTable, 
            List<ControlCorrectness> controlCorTable)
        {
            foreach (var item in componentMatrix.Values)
            {
                // Detection-limit and coefficient values pass through the rounding rules'
                // GetExpString. Signal-to-noise and resolution values were rounded during the
                // checks and are printed with the invariant culture.
                firstTable.Add(new FirstTable
                {
                    Peak = item.Name,                    
                    DetectLimitValue = settings.RoundRules.DetectLimitRule.GetExpString(item.DetectLimitCheck.CalcedValue),
                    DetectLimitNormative = settings.RoundRules.DetectLimitRule.GetExpString(item.DetectLimitCheck.NormativHighValue),
                    DetectLimitAcceptability = CombineHelper.GetAcceptability(item.DetectLimitCheck.IsNormal),
                    SignalNoiseValue = !double.IsNaN(item.SignalNoiseCheck.RoundedCalcedValue) ? item.SignalNoiseCheck.RoundedCalcedValue.ToString(System.Globalization.CultureInfo.InvariantCulture) : "-",
                    SignalNoiseNormative = !double.IsNaN(item.SignalNoiseCheck.NormativHighValue) ?  Welnovel.ReportHelper.ReportExt.Round(item.SignalNoiseCheck.NormativHighValue, "F1") : "-",
                    ResolutionValue = !double.IsNaN(item.ResolutionCheckNext.RoundedCalcedValue) ? item.ResolutionCheckNext.RoundedCalcedValue.ToString(System.Globalization.CultureInfo.InvariantCulture) : "-",
                    ResolutionNormative = !double.IsNaN(item.ResolutionCheckNext.NormativHighValue) ? item.ResolutionCheckNext.NormativHighValue.ToString(System.Globalization.CultureInfo.InvariantCulture) : "-",
                    ResolutionNeighboringPeak = item.ResolutionCheckNext.NextPeakName ?? "-"
                });
                

                //Конец заполнения данными таблицы 1
                //заполнение данными таблицы 2
                checkingDcCtable.Add(new CheckingDiscrepancyCalibrationCoefficients
                {
                    Peak = item.Name,
                    CalibrationCoefficients1 = Resources.CommonAverage,
                    CalibrationCoefficients2 = settings.RoundRules.GradKoefRule.GetExpString(item.GradCheck.CalcedKoef),
                    MethodOfCalcCoefficient = item.IsStandardItself ? Resources.Gost54484Standard: Resources.Gost54484Abs,
                    RelativeScopeNormative = settings.RoundRules.RazmaxGradKoefRule.GetExpString(item.GradCheck.NormativHighValue),

                    RelativeScopeReal = settings.RoundRules.RazmaxGradKoefRule.GetExpString(item.GradCheck.CalcedValue),
                    RelativeScopeAcceptability = CombineHelper.GetAcceptability(item.GradCheck.IsNormal & !double.IsNaN(item.GradCheck.NormativHighValue) & !double.IsNaN(item.GradCheck.CalcedValue)),
                });
                
                //Конец заполнения данными таблицы 2
                //заполнение данными таблицы 3

                int roundStrLen = double.IsNaN(item.CalcedAbsUncert) 
                    ? 15 
                    : RoundComparer.UncertRoundLenFint(item.CalcedAbsUncert);

                // roundStrLen is derived from the absolute uncertainty (15 when it is NaN), and
                // the concentration, its uncertainty and the mass values all use it. If it is 2,
                // for example, 12.3456 becomes "12.35". The concentration therefore shows no more
                // decimals than its uncertainty.
                gasCuAtable.Add(new GasCompositionUncertaintyAssessment
                {
                    Peak = item.Name,
                    Calc = item.UncertByTable ? Resources.Gost54484Table1 : Resources.Gost54484AppA,
                    MolarValue = !double.IsNaN(item.CalcedConc) ? RoundComparer.RoundAwayFromZero(item.CalcedConc, roundStrLen).ToString(string.Format("f{0}", roundStrLen)) : "-",
                    MolarUncertainty = !double.IsNaN(item.CalcedAbsUncert) ? RoundComparer.RoundAwayFromZero(item.CalcedAbsUncert, roundStrLen).ToString(string.Format("f{0}", roundStrLen))  : "-",
                    MassValue = !double.IsNaN(Convert.ToDouble(item.MassPart)) ? RoundComparer.RoundAwayFromZero((double)item.MassPart,roundStrLen).ToString(string.Format("f{0}", roundStrLen))  : "-",
                    MassUncertainty = !double.IsNaN(Convert.ToDouble(item.MassAbsUncert)) ? RoundComparer.RoundAwayFromZero((double)item.MassAbsUncert, roundStrLen).ToString(string.Format("f{0}", roundStrLen))  : "-"
                });
                
                //Конец заполнения данными таблицы 3
                //заполнение данными таблицы 4                            
                calculatingDisTable.Add(new CalculatingDiscrepancy
                {
                    Peak = item.Name,
                    MolarOperatingRangeMin = !double.IsPositiveInfinity(item.MinConcBound) & !double.IsNegativeInfinity(item.MinConcBound) & !double.IsNaN(item.MinConcBound) ? item.MinConcBound.ToString(System.Globalization.CultureInfo.InvariantCulture) : "-",
                    MolarOperatingRangeMax = !double.IsPositiveInfinity(item.MaxConcBound) & !double.IsNegativeInfinity(item.MaxConcBound) & !double.IsNaN(item.MaxConcBound) ? item.MaxConcBound.ToString(System.Globalization.CultureInfo.InvariantCulture) : "-",
                    ResolutionValue = settings.RoundRules.SeparateConcRule.GetExpString(item.SeveralAnalyzeCheck.CalcedValue),
                    ResolutionNormative = settings.RoundRules.SeparateConcRule.GetExpString(item.SeveralAnalyzeCheck.NormativHighValue),
                });
                
                //Конец заполнения данными таблицы 4
                //заполнение данными таблицы 5
                controlCorTable.Add(new ControlCorrectness
                {
                    //вывод расчётных в округлённой значимости
                    Peak = item.Name,
                    MolarMeasured = !double.IsNaN(item.CalcedConc) ? item.CalcedConc.ToString(settings.Round) : "-",
                    MolarSet = item.PeakExs != null && item.PeakExs.Length > 0 ? item.PeakExs[0].Peak.Concentration.Value.ToString(System.Globalization.CultureInfo.InvariantCulture) : "-",
                    DiscrepancyValue = !double.IsNaN(item.ConcCheck.CalcedValue) ? item.ConcCheck.CalcedValue.ToString(System.Globalization.CultureInfo.InvariantCulture) : "-",
                    DiscrepancyNormative = !double.IsNaN(item.ConcCheck.NormativHighValue) ? ReportExt.Round(Math.Round(item.ConcCheck.NormativHighValue, 2), "F2") : "-",
                });
            }
        }

        /// <summary>
        /// Copies stored settings into the settings object and applies fixed values.
        /// ToSaveForControlCards is forced true and ToCorrectCalibrationFunc false. It then derives
        /// the unit and uncertainty-method flags from the chosen enums.
        /// </summary>
        private static void CorrectSettings(Gost54484Settings settingss, CombineSettings settings, double gost54484AtmospherePressureCallibrationDouble,
            double gost54484EnvironmentTemperatureAnalyzesDouble, double gost54484AtmospherePressureAnalyzesDouble, double gost54484EnvironmentTemperatureCallibrationDouble,
            bool tempGetGradPressureDeltaFromSource, bool tempGetGradTemperatureDeltaFromSource, bool tempGetAnPressureDeltaFromSource,
            bool tempGetAnTemperatureDeltaFromSource)
        {
            // The value of Round, "F3" by default, is the format string for measured
            // concentrations in the fifth table.
            settingss.Round = CombineBase.GetValue(settings.Calculations, _calcName, Gost54484RoundParameters, "F3");
            settingss.ConcUnit = CombineBase.GetValue(settings.Calculations, _calcName, "CommonConcUnit", ConcUnit.Percent);
            settingss.UncertaintlyCalc = CombineBase.GetValue(settings.Calculations, _calcName, Gost54484CalcConcUnc, Gost54484UncertaintlyMolars.Main);
            settingss.ToDetectLimit = CombineBase.GetValue(settings.Calculations, _calcName, Gost54484FindDetectLimit, true);
            settingss.ToCalcSignalNoise = CombineBase.GetValue(settings.Calculations, _calcName, Gost54484FindSignalNoise, true);
            settingss.ToSaveForControlCards = true;
            settingss.NormalizeMethanol = CombineBase.GetValue(settings.Calculations, _calcName, Gost54484NormalizeMethanol, true);
            settingss.ToCorrectCalibrationFunc = false;
            settingss.ToCheckConcentrationCalcResult = CombineBase.GetValue(settings.Calculations, _calcName, Gost54484CheckCorrectness, true);

                       
            // The environment values arrive already parsed. A NaN value comes with its FromSource
            // flag set to true.
            settingss.GradPressureDelta = gost54484AtmospherePressureCallibrationDouble;
            settingss.AnTemperatureDelta = gost54484EnvironmentTemperatureAnalyzesDouble;
            settingss.AnPressureDelta = gost54484AtmospherePressureAnalyzesDouble;
            settingss.GradTemperatureDelta = gost54484EnvironmentTemperatureCallibrationDouble;
            settingss.GetGradPressureDeltaFromSource = tempGetGradPressureDeltaFromSource;
            settingss.GetGradTemperatureDeltaFromSource = tempGetGradTemperatureDeltaFromSource;
            settingss.GetAnPressureDeltaFromSource = tempGetAnPressureDeltaFromSource;
            settingss.GetAnTemperatureDeltaFromSource = tempGetAnTemperatureDeltaFromSource;
            // Each rounding length is stored as a double and converted with Convert.ToInt32, which
            // rounds to the nearest even integer on a .5 value.
            settingss.RoundRules.DetectLimitRule.RoundLen = Convert.ToInt32(CombineBase.GetValue(settings.Calculations, _calcName, Gost54484RoundDetectLimit, 2.0));
            settingss.RoundRules.SignalNoiseRule.RoundLen = Convert.ToInt32(CombineBase.GetValue(settings.Calculations, _calcName, Gost54484RoundSignalNoise, 2.0));
            settingss.RoundRules.PeakResolutionRule.RoundLen = Convert.ToInt32(CombineBase.GetValue(settings.Calculations, _calcName, Gost54484RoundPeaksResolution, 2.0));
            settingss.RoundRules.GradKoefRule.RoundLen = Convert.ToInt32(CombineBase.GetValue(settings.Calculations, _calcName, Gost54484RoundGradCoeff, 6.0));
            settingss.RoundRules.RazmaxGradKoefRule.RoundLen = Convert.ToInt32(CombineBase.GetValue(settings.Calculations, _calcName, Gost54484RoundRelativeRangeGradCoeffs, 2.0));
            settingss.RoundRules.SeparateConcRule.RoundLen = Convert.ToInt32(CombineBase.GetValue(settings.Calculations, _calcName, Gost54484RoundConcsIndividMeasures, 3.0));
            settingss.RoundRules.GsoProbeRule.RoundLen = Convert.ToInt32(CombineBase.GetValue(settings.Calculations, _calcName, Gost54484RoundRelativeGsoDeviation, 2.0));
            settingss.RoundRules.AvgOtnUncertRule.RoundLen = Convert.ToInt32(CombineBase.GetValue(settings.Calculations, _calcName, Gost54484RoundRelativeUncertaintyofAverageConc, 2.0));
            settingss.RoundRules.AvgConcAbsUncertRule.RoundLen = Convert.ToInt32(CombineBase.GetValue(settings.Calculations, _calcName, Gost54484RoundAverageConcAndAbsoluteUnc, 1.0));
            // Only ConcUnit.Percent counts as percent. Any other unit makes GostConstants.Init and
            // ToConvert24ChInMg treat units as non-percent.
            if (settingss.ConcUnit == ConcUnit.Percent)
            {
                settingss.ConcentrationUnitsInPercent = true;
            }
            else
            {
                settingss.ConcentrationUnitsInPercent = false;
            }
            // Only Gost54484UncertaintlyMolars.Main selects the common uncertainty calculation.
            if (settingss.UncertaintlyCalc == Gost54484UncertaintlyMolars.Main)
            {
                settingss.ToCalcUncertByCommon = true;
            }
            else
            {
                settingss.ToCalcUncertByCommon = false;
            }
        }

        /// <summary>
        /// Computes the resolution of neighbouring peaks A and B as koff × (B top time − A top
        /// time) ÷ (sum of their widths at part of height). The default koff 1.177 and part 0.5 use
        /// half-height widths. Example: tops at 2.0 and 2.3 with widths 0.15 and 0.2 give 1.177 ×
        /// 0.3 / 0.35 ≈ 1.01.
        /// </summary>
        private static double FindResolution(PeakEx peakExA, PeakEx peakExB)
        {
            var pointsB = peakExB.Peak.Points;
            var pointsA = peakExA.Peak.Points;

            int startIndexB, endIndexB, startIndexA, endIndexA;
            var lineB = GetLine(peakExB, out startIndexB, out endIndexB);
            var lineA = GetLine(peakExA, out startIndexA, out endIndexA);

            var koff = 1.177;
            var part = 0.5;
            
            // The width parameters change only when A ends exactly where B begins (within 1e-9),
            // meaning the two peaks share a border point.
            if (Math.Abs(pointsA.End.Time - pointsB.Begin.Time) < 1e-09)
            {
                var chromatogram = peakExA.Channel.Samples;
                var heightBorderTimeA = Math.Abs(chromatogram.Data[endIndexA] - lineA.X2Y(endIndexA));
                var heightBorderTimeB = Math.Abs(chromatogram.Data[startIndexB] - lineB.X2Y(startIndexB));
                // The smaller of the two border signal heights above each peak's baseline is used
                // as the valley level and is compared with the peak heights.
                var heightBorder = heightBorderTimeA < heightBorderTimeB ? heightBorderTimeA : heightBorderTimeB;
                // If the valley rises above half the smaller peak height, widths are measured
                // higher up. Above 0.607 of the smaller height, koff 0.5 with widths at 0.882 is
                // used. Otherwise koff 1.0 with widths at 0.607 is used.
                if (heightBorder > 0)
                {                    
                    var heightA = peakExA.Peak.Calculation.Height;
                    var half607A = 0.5 * heightA;

                    var heightB = peakExB.Peak.Calculation.Height;
                    var half607B = 0.5 * heightB;
                    if (Math.Min(half607A, half607B) < heightBorder)
                    {
                        var limitA = 0.607 * heightA;
                        var limitB = 0.607 * heightB;
                        if (Math.Min(limitA, limitB) < heightBorder)
                        {
                            koff = 0.5;
                            part = 0.882;
                        }
                        else
                        {
                            koff = 1.0;
                            part = 0.607;
                        }
                    }
                }
            }
            
            // Both widths use the same part, so the coefficient and the height fraction stay
            // paired.
            var heightWidthB = GetPartHeightWidth(peakExB, lineB, startIndexB, endIndexB, part);
            var heightWidthA = GetPartHeightWidth(peakExA, lineA, startIndexA, endIndexA, part);
            return koff * (pointsB.Top.Time - pointsA.Top.Time) / (heightWidthB + heightWidthA);
        }

        /// <summary>
        /// Returns the straight baseline in sample-index coordinates, from the peak's begin
        /// response to its end response, together with the clamped begin and end indices.
        /// </summary>
        private static Line GetLine(PeakEx peakEx, out int beginIndex, out int endIndex)
        {
            var peakB = peakEx.Peak;
            var chromatoB = peakEx.Channel.Samples;
            beginIndex = chromatoB.TimeToIndex(peakB.Points.Begin.Time);
            endIndex = chromatoB.TimeToIndex(peakB.Points.End.Time);
            // The begin index is clamped only at 0 and the end index only at the last sample, so
            // both stay valid indices into Data.
            if (beginIndex < 0)
                beginIndex = 0;
            if (endIndex >= chromatoB.Data.Count)
                endIndex = chromatoB.Data.Count - 1;

            return new Line(beginIndex, peakB.Points.Begin.Response, endIndex, peakB.Points.End.Response);
        }

        /// <summary>
        /// Width at part of the peak height, measured between the first sample whose height above
        /// the baseline reaches the threshold and the last sample before it drops below again.
        /// Example: height 10 and part 0.5 give a threshold of 5.
        /// </summary>
        private static double GetPartHeightWidth(PeakEx peakEx, Line line, int beginIndex, int endIndex, double part)
        {
            var peakB = peakEx.Peak;
            var height = peakB.Calculation.Height * part;
            var chromato = peakEx.Channel.Samples;
            var beginIndexFound = beginIndex;
            var endIndexFound = endIndex;
            // Scans begin to end−1. If the signal never reaches the threshold, both found indices
            // stay at the peak borders, and the full peak width is returned.
            for (var nn = beginIndex; nn < endIndex; nn++)
            {
                var diff = Math.Abs(chromato.Data[nn] - line.X2Y(nn));
                if (beginIndexFound == beginIndex)
                {
                    if (diff >= height)
                        beginIndexFound = nn;
                }
                else if (diff < height)
                {
                    // The end is the last sample still at or above the threshold. If the signal
                    // never drops below it before endIndex, the end stays at endIndex.
                    endIndexFound = nn - 1;
                    break;
                }
            }
            return chromato.IndexToTime(endIndexFound) - chromato.IndexToTime(beginIndexFound);
        }
        
        /// <summary>
        /// Prepares the package for height calibration. It checks which peaks of the current
        /// chromatogram have a non-rejected parallel peak with a positive concentration in the
        /// calibration chromatograms. Peaks without one are returned in cantBuildFuncPeaks.
        /// </summary>
        private static Chromatogram.Model.Chromatogram RunHeightCalibrationProcess(CombineData data,  Chromatogram.Model.IProcessPlugin calibrationPlugin, ComponentMatrix componentMatrix,
            out List<Peak> cantBuildFuncPeaks, ILog log, Welnovel.Chromatogram.Model.Chromatogram blankChromatogram, List<Welnovel.Chromatogram.Model.Chromatogram> calibrationChromatograms)
        {
            var package = data.Package;
            // A rejected current chromatogram is replaced by the first non-rejected analysis
            // chromatogram. First() throws if there is none.
            if (package.Chromatogram.IsReject)
                package.Chromatogram = package.GetChromatograms(ChromatogramPurpose.Analysis).First(a => !a.IsReject);
            //source - текущая хроматограмма
            var source = package.Chromatogram;
            var isParallelPeakFound = false;
            cantBuildFuncPeaks = new List<Peak>();
            foreach (var channel in source.Channels)
            {
                foreach (var peak in channel.Peaks)
                {
                    var peaks1 = peak;
                    // Peaks set to area response (section 4.10 does this) are switched back to
                    // height, so height calibration measures height.
                    if (peaks1.Response == PeakResponse.Area)
                        peaks1.Response = PeakResponse.Height;

                    package.Chromatograms.Add(blankChromatogram);
                    foreach (var chromatogram in calibrationChromatograms)
                    {
                        package.Chromatograms.Add(chromatogram);                        
                    }
                    // Parallel peaks are searched in chromatograms with the Calibration purpose,
                    // which is why the blank and calibration chromatograms are added to the
                    // package first.
                    var parallelPeaks = PeakTuple.ParallelPeaks(peak, channel, package, ChromatogramPurpose.Calibration);
                    // A peak counts as usable only with a non-rejected parallel peak whose
                    // concentration exceeds double.Epsilon.
                    if (!parallelPeaks.Any(peakTuple => !peakTuple.Chromatogram.IsReject && peakTuple.Peak != null &&  peakTuple.Peak.Concentration.Value>double.Epsilon))
                    {
                        cantBuildFuncPeaks.Add(peak);
                        continue;
                    }

                    isParallelPeakFound = true;
                }
            }
            // When no peak has a usable parallel, the calibration type is left unchanged on all
            // chromatograms.
            if (!isParallelPeakFound)
                return package.Chromatogram;
            // The internal standard is chosen when any component has a non-empty LastMethodStandard,
            // and the external standard (absolute) otherwise. This applies to every chromatogram in the package.
            var type = componentMatrix.Any(p => !string.IsNullOrEmpty(p.Value.LastMethodStandard)) ? CalibrationType.InternalStandard : CalibrationType.ExternalStandard;
            
            foreach (var kvped in package.AllChromatograms)
            {
                kvped.ProcessCalibration.Type = type;
            }
            return package.Chromatogram;
        }

        /// <summary>
        /// Returns the first registered process with the fixed Id, or null. The caller then skips
        /// height calibration.
        /// </summary>
        private static Chromatogram.Model.IProcessPlugin GetCalibrationPlugin()
        {
            var koltyp = PluginFactory.Processes.Where(p => p.Id == "Rennodex.Chromatogram.Quantitation.Process").ToArray();
            if (koltyp.Length > 0)
                return koltyp[0];

            return null;
        }

        private static double SettingsHelper(CombineSettings settings, string currentSetting)
        {
            var tempVariable = CombineBase.GetValue(settings.Calculations, _calcName, currentSetting, "0");
            try
            {
                return Convert.ToDouble(tempVariable);
            }
            catch (Exception)
            {
                return Double.NaN;
            }
        }
    }
}
