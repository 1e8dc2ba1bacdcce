/*
 * Builds one report section for a calculation on gas chromatograms. It reads the calculation's
 * settings and gathers peaks from the analysed chromatogram and from the selected calibration
 * chromatograms. It then attaches reference data to those peaks, derives concentrations and
 * appends result subsections. GetReportSection drives the whole sequence and stores the
 * calculation name in the static _calcName, which CalcNoise reads afterwards, so GetReportSection
 * must run first. Error notes are collected in data.Extras and written into the section before
 * each return. CalcNoise compares calibration data against a blank chromatogram to score
 * signal-to-noise and a lower concentration limit per component.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.Analytic31.Combine.Base;
using Welnovel.Analytic31.Combine.Properties;
using Welnovel.Analytic31.DataProcess;
using Welnovel.Chromatogram.Model;
using Welnovel.ReportHelper;

namespace Welnovel.Analytic31.Combine.Calculations
{
    /// <summary>
    /// Хроматограммы ГСО (градуировка через молекулярные массы)
    /// </summary>
    public partial class Gost57975_1_2017
    {
        /// <summary>
        /// Serves as the report section id, as the key for reference-data lookups and synonym
        /// checks, and as the key under which the final peak results are stored.
        /// </summary>
        public const string Id = "Gost57975_1_2017";
        /// <summary>
        /// These strings are keys, not display text; the error ones are appended to _calcName to
        /// form note keys in data.Extras.
        /// </summary>
        const string ErrorNoCalibration = "ErrorNoCalibration";
        const string CalibrationFactorAverage = "CalibrationFactorAverage";
        const string CalibrationFactorRange = "CalibrationFactorRange";
        const string CalibrationFactorRangeNorm = "CalibrationFactorRangeNorm";
        const string ErrorNoCalibrationChromatograms = "ErrorNoCalibrationChromatograms";
        const string SumConcOutOfRange = "SumConcOutOfRange";
        const string RangeOutOfTable3 = "RangeOutOfTable3";
        const string OutOfTable3 = "OutOfTable3";
        const string AvgConcMolarByMolarMass = "AvgConcMolarByMolarMass";
        const string PeakWithoutMolarMass = "PeakWithoutMolarMass";
        /// <summary>
        /// Parameter names registered in DefaultSettings, where their defaults and Min/Max bounds
        /// are set.
        /// </summary>
        const string FirstFractionBegin = "Gost57975FirstFractionBegin";
        const string FirstFractionEnd = "Gost57975FirstFractionEnd";
        const string TemperatureStep = "Gost57975TemperatureStep";
        const string TailChannel = "Gost57975TailChannel";
        const double Vm = 0.0240551; // значение молярного объема при нормальных условиях

        const string NotSetUncert = "NotSetUncert";
        /// <summary>
        /// Set on every GetReportSection call and used by CalcNoise to find this calculation's
        /// parameters; being static, it holds the name from the most recent call.
        /// </summary>
        static string _calcName;

        public static CalculationSettings DefaultSettings()
        {
            // The three numeric fraction parameters are bounded: begin and end both lie in 37..60
            // (defaults 45 and 60), and the temperature step lies in 1..10 (default 10).
            var calcSettings = new CalculationSettings
            {
                Id = Id,
                Version = 6,
                IsActive = true,
                IsEnabled = true,
                Parameters = new System.Collections.ObjectModel.ObservableCollection<Parameter>
                { 
                    new Parameter { Name = "CommonReference", IsLock = true, Action = ActionId.SelectReference, Value = Resources.CommonEmbedded },
                    new Parameter { Name = "CompositionOrCalibration", Value = CompositionOrCalibration.Composition },
                    new Parameter { Name = "CommonCalibrationChromatograms", Value="", Action = ActionId.SelectChromatograms, IsLock = true},
                    new Parameter { Name = "CommonChromatogramBlank", Value="", Action = ActionId.SelectChromatograms, IsLock=true},
                    new Parameter { Name = "CommonRounding", Value = "F5", Action = ActionId.SelectRounding, IsLock=true},
                    new Parameter { Name = FirstFractionBegin, Value = 45.0, Min = 37.0, Max = 60.0, IsLock = false },
                    new Parameter { Name = FirstFractionEnd, Value = 60.0, Min = 37.0, Max = 60.0, IsLock = false },
                    new Parameter { Name = TemperatureStep, Value = 10.0, Min = 1.0, Max = 10.0, IsLock = false },
                    new Parameter { Name = TailChannel, Value = Resources.DistillationNormDetectorDefault, IsLock = false },
                    new Parameter { Name = "CommonNewPdfPage", Value = true } 
                }
            };
            return calcSettings;
        }

        /// <summary>
        /// Assembles the full report section; the order of the steps below is also the order of the
        /// subsections in the report.
        /// </summary>
        public static ReportSection GetReportSection(CombineData data, CombineSettings settings, string calcName)
        {
            _calcName = calcName;
            var s = new ReportSection
                {
                    Id = Id,
                    Name = CombineHelper.GetName(_calcName),
                    IsNewPdfPage = CombineBase.IsNewPage(settings.Calculations, _calcName),
                    SubSections = new List<ReportSubSection>()
                };

            // Any value other than Composition switches to calibration-only output, which skips
            // every composition block below.
            var isComposition = CombineBase.GetValue(settings.Calculations, _calcName, "CompositionOrCalibration", CompositionOrCalibration.Composition) == CompositionOrCalibration.Composition;

            var calibrationChromatograms = CombineBase.GetAdditionalChromatograms(settings.Calculations, data, _calcName, "CommonCalibrationChromatograms");
            // Without calibration chromatograms nothing can be calibrated, so an error note is
            // stored and the section is returned holding only the errors.
            if (calibrationChromatograms.Count < 1)
            {
                data.Extras.AddOrSet(new Extra { Group = NoteType.Error.ToString(), Key = _calcName + ErrorNoCalibrationChromatograms, Value = Resources.CommonCalibrationChromatogramsNotSelect });
                CombineHelper.AddErrors2ReportSection(data, _calcName, s, true);
                return s;
            }
            // A chromatogram numbered 0 forces calibration-only mode even when Composition was
            // selected.
            if (data.Package.Chromatogram.Number == 0) isComposition = false;

            // Reference fields requested by GetReferenceData for every peak list below.
            var names = new[] { "MolarMass", "Formula", "BoilingTemperature", "Temperatures2SumFactors" };
            List<PeakWrapper> allIndividualPeaks = new List<PeakWrapper>();
            List<PeakWrapper> allCalibratedPeaks = new List<PeakWrapper>();
            bool isNotCalcFraction;
            // Fills both lists from the analysed data; isNotCalcFraction is later passed to both
            // fraction composition tables.
            GetAllAnalysisPeaks(data, isComposition, out allIndividualPeaks, out allCalibratedPeaks, out isNotCalcFraction);

            // Peaks whose concentration is not positive are dropped when zero components are not
            // to be output; NaN concentrations also fail the > 0 test and are dropped.
            if (!DataPreparation.IsOutputNullComponents)
            {
                allIndividualPeaks = allIndividualPeaks.Where(p => p.Conc.Value > 0).ToList();
                allCalibratedPeaks = allCalibratedPeaks.Where(p => p.Conc.Value > 0).ToList();
            }

            // Sorting by ordinal number, then retention time, fixes the row order of every table
            // built from these lists.
            allIndividualPeaks = allIndividualPeaks.OrderBy(p => p.OrdinalNumber).ThenBy(p => p.Time).ToList();
            allCalibratedPeaks = allCalibratedPeaks.OrderBy(p => p.OrdinalNumber).ThenBy(p => p.Time).ToList();

            CombineHelper.GetReferenceData(data, settings.Calculations, Id, _calcName, names, allIndividualPeaks, false);
            CombineHelper.GetReferenceData(data, settings.Calculations, Id, _calcName, names, allCalibratedPeaks, false);

            //считать данные по ГСО
            List<PeakWrapper> allGsoPeaks = DataPreparation.GetAllPeaks(calibrationChromatograms, settings);
            // The final argument is true here, unlike the two analysis lists, marking these peaks
            // as calibration data.
            CombineHelper.GetReferenceData(data, settings.Calculations, Id, _calcName, names, allGsoPeaks, true);

            s.AddSubSection(CombineHelper.CheckRefComponents(settings, Id, _calcName, allIndividualPeaks, allGsoPeaks, allCalibratedPeaks));

            //Информация по настройкам расчета
            s.AddSubSection(CombineHelper.GetCalculationSettingsForReport(settings, _calcName, new[] { "CommonCalibrationChromatograms" }));

            // Calibration chromatograms were selected but produced no peaks; the same message is
            // stored under a separate key, and the section returns with only the errors.
            if (allGsoPeaks.Count < 1)
            {
                data.Extras.AddOrSet(new Extra { Group = NoteType.Error.ToString(), Key = _calcName + ErrorNoCalibration, Value = Resources.CommonCalibrationChromatogramsNotSelect });
                CombineHelper.AddErrors2ReportSection(data, _calcName, s, true);
                return s;
            }

            //Хроматограммы для градуировки
            CombineHelper.AddSubSection(s, CalibrationChromatograms(calibrationChromatograms), settings, _calcName, Resources.CommonCalibrationChromatograms);

            //Информация о стандартных образцах состава
            foreach (var info in CalibrationSampleComposition(data, allGsoPeaks, calibrationChromatograms))
                CombineHelper.AddSubSection(s, info, settings, _calcName, Resources.Gost31371StandardSampleInfo);

            //Контроль градуировки ПГС
            var calibrationControl = CalibrationControl(data, settings, calibrationChromatograms, allGsoPeaks);
            // These builders return null when they have nothing to report, so each result is
            // checked before it is added.
            if (calibrationControl != null) s.AddSubSection(calibrationControl);

            //Нескалиброванные компоненты
            var nonCalibratedComponents = NonCalibratedComponents(data, calibrationChromatograms, allGsoPeaks);
            if (nonCalibratedComponents != null) s.AddSubSection(nonCalibratedComponents);

            // Concentrations of both analysis lists are derived from the calibration peaks in both
            // modes, before any composition step.
            CalcConcentration(data, allGsoPeaks, allIndividualPeaks);
            CalcConcentration(data, allGsoPeaks, allCalibratedPeaks);
            if (isComposition)
            {
                // IsSumByGroups is a shared static flag; it is forced on only for grouping the
                // individual peaks and restored immediately, so later code sees its earlier value.
                var IsSumByGroupsOld = DataPreparation.IsSumByGroups;
                DataPreparation.IsSumByGroups = true;
                allIndividualPeaks = DataPreparation.GetAllGruppedPeaks(allIndividualPeaks, false);
                DataPreparation.IsSumByGroups = IsSumByGroupsOld;
                // Order matters: CalcConc2, then normalisation, then mass concentration; the
                // individual-peak mass step also receives the calibrated list.
                CalcConc2(allIndividualPeaks, false);
                CalcConc2(allCalibratedPeaks, false);
                // The third argument is true only for the grouped individual peaks.
                NormalizationInputConc(data, allIndividualPeaks, true, false);
                NormalizationInputConc(data, allCalibratedPeaks, false, false);
                GetMassConc(allIndividualPeaks, false, allCalibratedPeaks);
                GetMassConc(allCalibratedPeaks, false);
            }

            if (isComposition)
            {
                //Информация о вводимой хроматограмме
                s.AddSubSection(InputChromatograms(data));

                //Состав по ненормированной вводной
                s.AddSubSection(UnnormedGasComposition(data, settings, allIndividualPeaks, allGsoPeaks, allCalibratedPeaks));

                //Результаты проверки выполнения условия приемлемости
                var compliance = ComplianceCalibrationAndAnalysis(data, settings, allIndividualPeaks, allCalibratedPeaks, allGsoPeaks);
                if (compliance != null) s.AddSubSection(compliance);

                //Состав
                s.AddSubSection(GasComposition(data, settings, allIndividualPeaks, allCalibratedPeaks, allGsoPeaks));

                //Контроль погрешности ХМ
                ReportSubSection accuracyControl = AccuracyControl(data, settings, allIndividualPeaks, allCalibratedPeaks);
                if (accuracyControl != null) s.AddSubSection(accuracyControl);
            }

            //Оценка шума детектора
            ReportSubSection noise = CalcNoise(data, settings, allCalibratedPeaks, allGsoPeaks);
            if (noise != null) s.AddSubSection(noise);

            if (isComposition)
            {
                // One compress-factor object built from the calibrated peaks feeds both fraction
                // composition tables.
                var temp = new Gost57975CompressFactor(allCalibratedPeaks, Id);

                //Состав по молярной доле по Гост-57975, Приложение А
                s.AddSubSection(ComponentFractionComposition(data, settings, allCalibratedPeaks, temp, isNotCalcFraction));

                var peakFractions = GetPeaksFractions(data, settings, allGsoPeaks);

                //Состав по молярной доле по Гост-57975, Приложение А
                s.AddSubSection(ComponentFractionCompositionByTemp(settings, peakFractions, temp, isNotCalcFraction));
            }

            // Errors are written last so that notes added by any earlier step reach the report;
            // the results are then stored under Id.
            CombineHelper.AddErrors2ReportSection(data, _calcName, s, true);
            CombineBase.OutputTestData(data, settings.IsTestMode, allIndividualPeaks, Id, "");
            data.AddAllPeaksResult(Id, allIndividualPeaks);
            return s;
        }

        /// <summary>
        /// Returns null when the first list is empty or no blank chromatogram is chosen; otherwise
        /// each table row is a peak of the analysed chromatogram that matches a
        /// ConcentrationMolarRange entry and has usable calibration data.
        /// </summary>
        static ReportSubSection CalcNoise(CombineData data, CombineSettings settings, List<PeakWrapper> allIndividualPeaks, List<PeakWrapper> allCalibratedPeaks)
        {
            if (!allIndividualPeaks.Any()) return null;

            var blank = CombineBase.GetAdditionalChromatogram(settings.Calculations, data, _calcName, "CommonChromatogramBlank");
            if (blank == null) return null;

            var s = new ReportSubSection
            {
                Id = "SignNoise",
                Name = Resources.Gost57975SignalNoiseResult,
                Style = TableStyle.Unformatted,
                SimpleHeaders = new List<string> 
                { 
                    Resources.CommonComponent, 
                    "h/∆", 
                    Resources.CommonNormative + ", " + Resources.CommonAtLeast,
                    Resources.CommonAcceptability, 
                    "Cmin, " + CombineHelper.GetConcHeader(ConcType.Molar, ConcUnit.Percent).ToLower(), 
                    Resources.CommonNormative + ", " + Resources.CommonAtMost,
                    Resources.CommonAcceptability, 
                },
                Messages = new Cells(new[] { string.Format("{0}: #{1} {2:yyyy-MM-dd HH:mm:ss}", Resources.Gost57975BlankChrom, blank.Number, blank.AnalyseDate) }),
                Table = new ReportTable()
            };

            foreach (var peak in allIndividualPeaks)
            {
                // Only peaks from the analysed chromatogram itself are evaluated.
                if (peak.ChromId != data.Package.Chromatogram.Id) continue;
                var groupName = GetGroupSynonym(peak);

                // The match is tried by peak name, then group, then group synonym; when nothing
                // matches, the default pair has a null Key and the peak is skipped.
                KeyValuePair<string, List<double>> refPair = ConcentrationMolarRange.FirstOrDefault(r => data.IsRefSynonim(Id, peak.Name, r.Key) || data.IsRefSynonim(Id, peak.Group, r.Key) || data.IsRefSynonim(Id, groupName, r.Key));
                if (refPair.Key == null) continue;

                // Calibration peaks are matched by exact name; NaN concentrations or heights are
                // excluded so the averages stay numeric.
                var calibratedPeaks = allCalibratedPeaks.Where(p => p.Name == peak.Name && !double.IsNaN(p.ConcStandard.Value) && !double.IsNaN(p.Height));
                if (calibratedPeaks.Count() < 1) continue;
                var stdAverageConc = calibratedPeaks.Average(p => p.ConcStandard.Value);
                var stdAverageHeight = calibratedPeaks.Average(p => p.Height);

                // Both averages are divisors below, so near-zero values skip the peak.
                if (Math.Abs(stdAverageHeight) < 0.000000001 || Math.Abs(stdAverageConc) < 0.000000001) continue;
                double detectorNoise = GetDetectorNoise(data, peak, blank);
                // The first value of the matched range is used as minConc.
                var minConc = refPair.Value[0];
                // Example: minConc 0.01, average concentration 1.0, average height 5000 and noise
                // 2 give (0.01/1)·(5000/2) = 25, which passes the threshold of 10.
                var hDivN = ReportExt.Round((minConc / stdAverageConc) * (stdAverageHeight / detectorNoise), 0); //Отношение сигнала к шуму
                // Twice the noise converted to concentration through the average response; with
                // the numbers above, 2·2·1/5000 = 0.0008.
                var noiseLimAvgC =  2 * detectorNoise * stdAverageConc / stdAverageHeight;

                var hDivNAcceptability = CombineHelper.GetAcceptability(hDivN >= 10); //Оценка приемлемости по сигнал/шум
                var noiseConcAcceptability = ""; //Оценка приемлемости нижнего предела измерений хроматографического канала
                var formula = peak.Formula(Id);
                Welnovel.Analytic31.Combine.Base.ChemFormulaInfo parser = new Welnovel.Analytic31.Combine.Base.ChemFormulaInfo(formula);
                var isHC = parser.IsHydrocarbon;
                // Only the detector name before the first '-' is compared, and both English and
                // Russian labels are accepted.
                var detector = peak.Detector.Split('-')[0];
                // Stays 0 when no formula/detector rule matches, so the limit then passes only if
                // noiseLimAvgC is at most 0; for example, H2 on TCD gets 0.0005.
                double noiseConcMax = 0;
                if ((formula == "O2" || formula == "N2" || formula == "CO2" || formula == "H2S")
                    && (detector == "TCD" || detector == "ДТП")) noiseConcMax = 0.001;
                if ((formula == "He" || formula == "H2") && (detector == "TCD" || detector == "ДТП")) noiseConcMax = 0.0005;
                if ((formula == "CH3OH" || isHC) && (detector == "TCD" || detector == "ДТП")) noiseConcMax = 0.0005;
                if ((formula == "CH3OH" || isHC) && (detector == "FID" || detector == "ПИД")) noiseConcMax = 0.0001;

                // The lower-limit verdict is given only for a positive minConc; otherwise the cell
                // stays empty with normal style.
                if (minConc > 0) noiseConcAcceptability = CombineHelper.GetAcceptability(noiseLimAvgC <= noiseConcMax);

                // Red marks a failed check, detected by comparing against the localized
                // "unacceptable" text.
                Welnovel.ReportHelper.CellStyle hDivNAcceptabilityStyle = hDivNAcceptability == Resources.CommonUnacceptable ? Welnovel.ReportHelper.CellStyle.Red : Welnovel.ReportHelper.CellStyle.Normal;
                Welnovel.ReportHelper.CellStyle noiseConcAcceptabilityStyle = noiseConcAcceptability == Resources.CommonUnacceptable ? Welnovel.ReportHelper.CellStyle.Red : Welnovel.ReportHelper.CellStyle.Normal;

                // Cell order follows SimpleHeaders; the fixed "10" is the signal-to-noise
                // threshold used above.
                s.Table.Add(new Cells
                {
                        new Cell(peak.Name, "R"),
                        new Cell(hDivN, hDivNAcceptabilityStyle, "F0"),
                        new Cell("10", "R"),
                        new Cell(hDivNAcceptability, "R"),
                        new Cell(noiseLimAvgC, noiseConcAcceptabilityStyle, "E1"),
                        new Cell(noiseConcMax, "E1"),
                        new Cell(noiseConcAcceptability, "R")
                    });
            }
            return s;
        }
    }
}
