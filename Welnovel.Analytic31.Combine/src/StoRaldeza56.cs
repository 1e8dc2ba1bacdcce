/*
 * Builds one report section for a combined gas-and-liquid calculation from chromatogram groups
 * chosen in the calculation settings. GetReportSection checks the DG and DC calibration and
 * control-sample groups, builds calibration packages and adds settings, stability-control and
 * calibration subsections. When composition calculation is on, it passes its per-peak calibration
 * lines to CalculateAction through DistillationHandleError. CalculateAction sorts chromatograms
 * into packages by calc type, works out DG hydrocarbon and sulfur composition and DC sulfur
 * composition, averages them per component with uncertainty figures, and merges DG and DC sulfur
 * into Ugc components. The static _calcName is written by GetReportSection and read by
 * CalculateAction, so GetReportSection must run first.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Welnovel.Analytic31.Calculation;
using Welnovel.Analytic31.Combine.Base;
using Welnovel.Analytic31.Combine.Properties;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.DataProcess;
using Welnovel.Chromatogram.Checkup.Process;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;
using Welnovel.Chromatogram.Quantitation.Process;
using Welnovel.Reference.Helpers;
using Welnovel.ReportHelper;
using NumericExtension = Welnovel.Chromatogram.Model.Helpers.NumericExtension;

namespace Welnovel.Analytic31.Combine.Calculations
{
    /// <summary>
    /// Stateless apart from _calcName; every member is static, and the public constants are the
    /// settings keys the report and calculation read.
    /// </summary>
    public class StoRaldeza56
    {
        /// <summary>
        /// Used as the report section id, as the calculation id for reference data and packages,
        /// and as the prefix of the ignored settings key Id + "Keys".
        /// </summary>
        public const string Id = "StoRaldeza56";

        /// <summary>
        /// Калибровочный хроматограммы ГГ - группа хроматограмм после градуировки ГГ (для всех типов хроматограмм)
        /// </summary>
        public const string DgCalibrationChromatograms = "StoRaldeza56DGCalibrationChromatograms";

        /// <summary>
        /// Калибровочный хроматограммы ДГ - группа хроматограмм после градуировки ДГ (для всех типов хроматограмм)
        /// </summary>
        public const string DcCalibrationChromatograms = "StoRaldeza56DCCalibrationChromatograms";

        /// <summary>
        /// Пробы ГГ - группа хроматограмм, которые хотим рассчитать в ходе контроля (для всех типов хроматограмм)
        /// </summary>
        public const string DgControlSample = "StoRaldeza56DGControlSample";

        /// <summary>
        /// Парбы ДГ - группа хроматограмм, которые хотим рассчитать в ходе контроля (для всех типов хроматограмм)
        /// </summary>
        public const string DcControlSample = "StoRaldeza56DCControlSample";
        /// <summary>
        /// Reference-data setting requested together with "MolarMass" for each of the four peak
        /// sets.
        /// </summary>
        private const string CompressFactor = "CompressFactor";
        /// <summary>
        /// This key and the three below are matched with string.Contains against the
        /// CommonReportSections setting, so a show-mode string that contains the key turns on that
        /// subsection.
        /// </summary>
        private const string DgCalibration = "StoRaldeza56DGCalibration";
        private const string DcCalibration = "StoRaldeza56DCCalibration";
        private const string DgStabilityControl = "StoRaldeza56DGStabilityControl";
        private const string DcStabilityControl = "StoRaldeza56DCStabilityControl";

        /// <summary>
        /// Written into DefaultSettings as the settings version.
        /// </summary>
        public const int Version = 11;

        /// <summary>
        /// Set on each GetReportSection call and read later by CalculateAction and its helpers, so
        /// concurrent report builds with different names would overwrite one another.
        /// </summary>
        private static string _calcName;

        /// <summary>
        /// Default settings are active and enabled, and take their parameter list from
        /// StoRaldeza56_Config.DefaultParameters.
        /// </summary>
        public static CalculationSettings DefaultSettings()
        {
            return new CalculationSettings
                       {
                           Id = Id,
                           Version = Version,
                           IsActive = true,
                           IsEnabled = true,
                           Parameters = new ObservableCollection<Parameter>(StoRaldeza56_Config.DefaultParameters())
                       };
        }

        /// <summary>
        /// Checks run in a fixed order, and each failure returns the section at once with only its
        /// error messages: empty package, calibration peaks without concentration, neither
        /// calibration group chosen, control groups without a usable standard. The subsections are
        /// then added, and the main calculation runs only when config.IsCalcComposition is set.
        /// </summary>
        public static ReportSection GetReportSection(CombineData data, CombineSettings settings, string calcName)
        {
            // Must be assigned before CalculateAction runs, because that method reads the name
            // from this field and not from its arguments.
            _calcName = calcName;
            var section = new ReportSection
                              {
                                  Id = Id,
                                  Name = CombineHelper.GetName(_calcName),
                                  IsNewPdfPage = CombineBase.IsNewPage(settings.Calculations, _calcName),
                                  SubSections = new List<ReportSubSection>(),
                                  Messages = new Cells()
                              };

            // The config is built from the same settings and name and also drives the report
            // builder and the main calculation.
            var config = new StoRaldeza56_Config(settings, Id, _calcName);

            // Returns the empty-section message only when composition calculation is on; with it
            // off, an empty package can still produce calibration subsections.
            if (config.IsCalcComposition && data.Package.Chromatogram.Number == 0)
                return section.ReturnEmptySection(Resources.Gost32918NoChromatogramsToCalculation);

            // Materialised as a List because CalculateAction casts args[0] to List<Chromatogram>
            // and would throw on any other sequence.
            var allChromatograms = data.Package.AllChromatograms.ToList();
            // группы хроматограмм
            // хроматограммы ГГ после градуировки
            //берутся из программы "Обработка данных анализаторов"
            //служебной процедурой
            var dgCalChromatograms = CombineBase.GetAdditionalChromatograms(settings.Calculations, data, _calcName, DgCalibrationChromatograms);
            // An empty group is not an error by itself; it only turns off the DG calibration
            // branch and leaves dgPackageC null below.
            var isDgCalibration = dgCalChromatograms.Count() > 0;
            // CheckCalibrationChromatograms yields names of calibration peaks that lack a
            // concentration; any such name lists them all as errors and stops the report.
            IEnumerable<string> dgEmptyPeaks = isDgCalibration ? Gost32918_2014.CheckCalibrationChromatograms(dgCalChromatograms) : new List<string>();
            if (dgEmptyPeaks.Any())
            {
                section.Messages.AddCellStringWithList(Resources.Gost32918ErrorNoPeakConc, dgEmptyPeaks, CellStyle.Error);
                return section;
            }

            // хроматограммы ДГ после градуировки
            //берутся из программы "Обработка данных анализаторов"
            //служебной процедурой
            var dcCalChromatograms = CombineBase.GetAdditionalChromatograms(settings.Calculations, data, _calcName, DcCalibrationChromatograms);
            // Same rule as the DG group: an empty DC group only turns off the DC calibration
            // branch.
            var isDcCalibration = dcCalChromatograms.Count() > 0;
            IEnumerable<string> dcEmptyPeaks = isDcCalibration ? Gost32918_2014.CheckCalibrationChromatograms(dcCalChromatograms) : new List<string>();
            if (dcEmptyPeaks.Any())
            {
                section.Messages.AddCellStringWithList(Resources.Gost32918ErrorNoPeakConc, dcEmptyPeaks, CellStyle.Error);
                return section;
            }
            // At least one calibration group is required; when both are missing, both error
            // messages are added before returning.
            if (!isDgCalibration && !isDcCalibration)
            {
                section.Messages.AddCellError(Resources.DistillationErrorNotSelectedDgCalibrationChromatograms);
                section.Messages.AddCellError(Resources.DistillationErrorNotSelectedDcCalibrationChromatograms);
                return section;
            }

            //Пробы ГГ
            //берутся из программы "Обработка данных анализаторов"
            //служебной процедурой
            var dgControlSamples = CombineBase.GetAdditionalChromatograms(settings.Calculations, data, _calcName, DgControlSample);
            // The control-group check runs only when the matching calibration group is also
            // present; otherwise an unusable control group is ignored.
            var isDgControl = dgControlSamples.Count() > 0;
            //если отмечены группы хроматограмм
            if (isDgCalibration && isDgControl)
            {
                //если внутри группы Пробы ГГ нет хроматограмм со всеми побочными
                if (dgControlSamples.Count(CombineHelper.IsConcStandardExist) < 1)
                {
                    section.Messages.AddCellError(Resources.Gost32918ControlChromatogramsNotSelect);
                    return section;
                }
            }
            //Пробы ДГ
            //берутся из программы "Обработка данных анализаторов"
            //служебной процедурой
            var dcControlSamples = CombineBase.GetAdditionalChromatograms(settings.Calculations, data, _calcName, DcControlSample);
            var isDcControl = dcControlSamples.Count() > 0;

            //если отмечены группы хроматограмм
            if (isDcCalibration && isDcControl)
            {
                //если внутри группы Пробы ДГ нет хроматограмм со всеми побочными
                if (dcControlSamples.Count(CombineHelper.IsConcStandardExist) < 1)
                {
                    section.Messages.AddCellError(Resources.Gost32918ControlChromatogramsNotSelect);
                    return section;
                }
            }


            // Peaks are gathered for every group, including empty ones, so the later steps receive
            // empty sets rather than null.
            var dgCalPeaks = DataPreparation.GetAllPeaks(dgCalChromatograms, settings);
            var dcCalPeaks = DataPreparation.GetAllPeaks(dcCalChromatograms, settings);
            var dgControlPeaks = DataPreparation.GetAllPeaks(dgControlSamples, settings);
            var dcControlPeaks = DataPreparation.GetAllPeaks(dcControlSamples, settings);

            // Names of the reference values requested for each peak set, in the order given.
            var settingsNames = new[]
                {
                    "MolarMass",
                    CompressFactor,
                };

            //получение справочных данных из настроек калькулятора
            CombineHelper.GetReferenceData(data, settings.Calculations, Id, _calcName, settingsNames, dgCalPeaks, true);
            // Called once per peak set with identical arguments, so all four sets draw on the same
            // reference settings.
            CombineHelper.GetReferenceData(data, settings.Calculations, Id, _calcName, settingsNames, dcCalPeaks, true);
            CombineHelper.GetReferenceData(data, settings.Calculations, Id, _calcName, settingsNames, dgControlPeaks, true);
            CombineHelper.GetReferenceData(data, settings.Calculations, Id, _calcName, settingsNames, dcControlPeaks, true);

            // Unit of measure and diluent gas fall back to Mgm3 and Nitrogen when the setting is
            // absent; the DC values below use the same defaults.
            var dgInUnitOfMeasure = CombineBase.GetValue(settings.Calculations, _calcName, "StoRaldeza56DGSampleConcType",
                                                    Gost32918Conc.Mgm3);
            var dgDiluentGas = CombineBase.GetValue(settings.Calculations, _calcName, "StoRaldeza56DGDiluentGas",
                                                    Gost32918DiluentGas.Nitrogen);
            // The calibration package exists only when the DG calibration group is non-empty; the
            // null case still reaches CalibrationResult further down.
            var dgPackageC = isDgCalibration ? Gost32918_2014.CreatePackage(data, Id, dgCalChromatograms, dgCalPeaks, dgInUnitOfMeasure, dgDiluentGas, null) : null;
            var dgCalibrationData = new List<StoRaldeza56_CalibrationData>();
            // For each distinct peak name on integrable channels, only the first peak found is
            // used; a peak whose calibration function is not polynomial, or has fewer than two
            // coefficients, is skipped. A component with no entry here is later marked
            // IsNotEnoughCalibrationData.
            if (dgPackageC != null && config.IsCalcComposition)
            {
                // A lazy query, enumerated again for every name by FirstOrDefault below.
                var sPeaks = dgPackageC.Chromatogram.Channels.Where(c => c.IsIntegrable).SelectMany(c => c.Peaks);

                foreach (var name in sPeaks.Select(p => p.Name).Distinct())
                {
                    var peak = sPeaks.FirstOrDefault(p => p.Name == name);
                    if (peak == null) continue;
                    var func = peak.CalibrationFunc as PolynomialCalibrationFunction;
                    if (func == null) continue;
                    if (func.K.Count < 2) continue;
                    // K[0] and K[1] of this function become the intercept and slope of the log-log
                    // line in GetDgSulfurComposition.
                    dgCalibrationData.Add(new StoRaldeza56_CalibrationData(name, func));
                }
            }

            var dcInUnitOfMeasure = CombineBase.GetValue(settings.Calculations, _calcName, "StoRaldeza56DCSampleConcType", Gost32918Conc.Mgm3);
            var dcDiluentGas = CombineBase.GetValue(settings.Calculations, _calcName, "StoRaldeza56DCDiluentGas", Gost32918DiluentGas.Nitrogen);
            // The DC package follows the same rule: null unless the DC calibration group is
            // non-empty.
            var dcPackageC = isDcCalibration ? Gost32918_2014.CreatePackage(data, Id, dcCalChromatograms, dcCalPeaks, dcInUnitOfMeasure, dcDiluentGas, null) : null;

            string showMode = CombineBase.GetValue(settings.Calculations, _calcName, "CommonReportSections", Resources.CommonReportShowAll);
            // showOnly is true when the setting equals the localised "show all" text or its raw
            // resource key; otherwise each subsection needs its key inside showMode.
            bool showOnly = (showMode == Resources.CommonReportShowAll || showMode == "CommonReportShowAll");
            const string viewCommonSettings = "CommonSettings";
            var repBuilder = new StoRaldeza56_ReportBuilder(config);
            if (showOnly || showMode.Contains(viewCommonSettings))
            {
                // The four group selections and the Keys entry are left out of the printed
                // settings table.
                var ignoredSettingsIds = new[] { DgCalibrationChromatograms, DcCalibrationChromatograms, DgControlSample, DcControlSample, Id + "Keys" };
                section.AddSubSection(CombineHelper.GetCalculationSettingsForReport(settings, _calcName, ignoredSettingsIds));
            }
            // The same repeatability norm is passed to every control-sample and quantitation call
            // for both DG and DC.
            var sulfurRepeatability = Gost32918_2014.Norm50802;
            // Runs before the DG stability subsections are built, with the first control sample or
            // null when the group is empty.
            if (dgPackageC != null)
                Gost32918_2014.CalcControlSample(Id, data, settings, dgPackageC.Chromatogram,
                                                 dgControlSamples.FirstOrDefault(),
                                                 dgControlPeaks, sulfurRepeatability, dgInUnitOfMeasure, dgDiluentGas);

            if (showOnly || showMode.Contains(DgStabilityControl))
            {
                // The calibration-information subsection is added even when there is no DG
                // package, as long as this part of the report is shown.
                section.AddSubSection(StoRaldeza56_ReportBuilder.GetCalibrationInformationSubSection(data, "GradChrDg", Resources.StoRaldeza56DGStabilityControl, dgCalChromatograms, dgControlSamples));
                // Quantitation and calibration-control subsections need both a calibration package
                // and control peaks.
                if (dgPackageC != null && dgControlPeaks.Count() > 0)
                {
                    section.AddSubSection(Gost32918_2014.QuanCalc(data, settings, Id, _calcName, dgControlPeaks, dgPackageC, "CtrlDg", sulfurRepeatability));
                    section.AddSubSection(Gost32918_2014.CalibrationControl(data, settings, Id, _calcName, dgControlPeaks, "GradCtrlDg", dgInUnitOfMeasure, settings.IsTestMode));
                }
            }

            // CalibrationResult receives dgPackageC even when it is null.
            if (showOnly || showMode.Contains(DgCalibration))
                section.AddSubSection(Gost32918_2014.CalibrationResult(dgPackageC, "GradDg", Resources.StoRaldeza56DGCalibration, null));

            // Filled only when a DC package exists and composition calculation is on; otherwise
            // the main calculation gets an empty list and every DC sulfur peak read by area is
            // marked IsNotEnoughCalibrationData.
            var dcCalibrationData = new List<StoRaldeza56_CalibrationData>();
            if (dcPackageC != null)
            {
                //если параметры разделения компонентов ДГ (определения мгновенной концентрации ДГ)  будем производить после градуировки ДГ
                if (config.IsCalcComposition)
                {
                    var sPeaks = dcPackageC.Chromatogram.Channels.Where(c => c.IsIntegrable).SelectMany(c => c.Peaks);
                    foreach (var name in sPeaks.Select(p => p.Name).Distinct())
                    {
                        var peak = sPeaks.FirstOrDefault(p => p.Name == name);
                        if (peak == null) continue;
                        var func = peak.CalibrationFunc as PolynomialCalibrationFunction;
                        if (func == null) continue;
                        if (func.K.Count < 2) continue;
                        dcCalibrationData.Add(new StoRaldeza56_CalibrationData(name, func));
                    }
                }
                // For DC, the control-sample calculation runs inside the package check, after the
                // DG subsections and before the DC stability subsections.
                Gost32918_2014.CalcControlSample(Id, data, settings, dcPackageC.Chromatogram,
                                                 dcControlSamples.FirstOrDefault(),
                                                 dcControlPeaks, sulfurRepeatability, dcInUnitOfMeasure, dcDiluentGas);
            }

            if (showOnly || showMode.Contains(DcStabilityControl))
            {
                section.AddSubSection(StoRaldeza56_ReportBuilder.GetCalibrationInformationSubSection(data, "GradChrDc", Resources.StoRaldeza56DCStabilityControl, dcCalChromatograms, dcControlSamples));
                // Same condition as for DG: a package and at least one control peak.
                if (dcPackageC != null && dcControlPeaks.Count() > 0)
                {
                    section.AddSubSection(Gost32918_2014.QuanCalc(data, settings, Id, _calcName, dcControlPeaks, dcPackageC, "CtrlDc", sulfurRepeatability));
                    section.AddSubSection(Gost32918_2014.CalibrationControl(data, settings, Id, _calcName, dcControlPeaks, "GradCtrlDc", dcInUnitOfMeasure, settings.IsTestMode));
                }
            }

            // CalibrationResult receives dcPackageC even when it is null.
            if (showOnly || showMode.Contains(DcCalibration))
                section.AddSubSection(Gost32918_2014.CalibrationResult(dcPackageC, "GradDc", Resources.StoRaldeza56DCCalibration, null));

            // не требуется для расчета параметров разделения
            if (!config.IsCalcComposition) return section;

            // основная процедура
            var results = section.DistillationHandleError(
                CalculateAction,
                allChromatograms,
                config,
                settings,
                dgCalibrationData,
                dcCalibrationData);
            // A null result leaves the section with whatever it already holds, without the
            // composition subsections.
            if (results == null)
                return section;

            // Result subsections are appended after the calibration subsections, in the order the
            // builder returns them.
            var subSections = repBuilder.MakeReportSubSections(data, results, config);
            foreach (var subSection in subSections)
            {
                section.AddSubSection(subSection);
            }

            return section;
        }
        /// <summary>
        /// The args order must match the DistillationHandleError call: chromatogram list, config,
        /// settings, DG calibration data, DC calibration data. Each later step uses results of the
        /// earlier ones, so the order of calls here must be kept.
        /// </summary>
        private static StoRaldeza56_Result CalculateAction(object[] args)
        {
            var allChromatograms = (List<Chromatogram.Model.Chromatogram>)args[0];
            var config = (StoRaldeza56_Config)args[1];
            var settings = (CombineSettings)args[2];
            var dgCalibrationData = (List<StoRaldeza56_CalibrationData>)args[3];
            var dcCalibrationData = (List<StoRaldeza56_CalibrationData>)args[4];

            // Each property of this object is filled by one step below; every helper returns an
            // empty list on missing packages, so no property is left null.
            var results = new StoRaldeza56_Result();

            // получение одной или двух пакетов для совместного хранения хроматограмм с одинаковыми номерами
            results.WarningMessages = MakePackages(allChromatograms, config,
                                                   out var dgHPackage, out var dgSPackage, out var dcPackage,
                                                   out var dcMass);


            // определение параметров разделения, загазованностей и попыток для ДГ
            var dgComponents = DistillationCommonFunctions.GetDistillationComponents(settings, Id, _calcName, config.MeteringTemperature, config.CombustionTemperature);
            // Marks every DG component for the AbsDG absolute check before any peaks are read.
            dgComponents.ForEach(c => c.ChangeIsAbsoluteToCheck(AbsoluteType.AbsDG));

            //молярная масса газа
            double dgMassGas = 0;
            // Counts the hydrocarbon packages that produced groups; it stays 0 when
            // CalculateCompositionAndDensity is off, and then the first CalculateDgConcentrations
            // call returns at once, leaving DgMolarMass 0 and DgMolSulfur empty.
            int dgCount = 0;

            // хроматограммы для расчета состава ДГ
            var hydrocarbonComposition = new List<StoRaldeza56_Component>();
            // With composition on, the gas molar mass comes from the peaks; otherwise it is read
            // from the sulfur package passports, or 0 when there is no DG package.
            if (config.CalculateCompositionAndDensity)
            {
                hydrocarbonComposition.AddRange(
                    GetDgHydrocarbonComposition(dgHPackage, config, dgComponents, out dgMassGas, out dgCount));
            }
            else
                dgMassGas = dgSPackage?.GetDensityFromPassports(true, true) ?? 0;

            results.DgHComponents = hydrocarbonComposition;
            var sulfurList = new List<StoRaldeza56_Component>();
            // dgMassGas acts as the density in the sulfur standard; gasFactorSh is the mean
            // per-package sum of sulfur mass concentrations.
            sulfurList.AddRange(GetDgSulfurComposition(dgSPackage, config, dgComponents, dgCalibrationData,
                                                       dgMassGas, out var gasFactorSh, out var gasFactorShCount));
            results.DgSComponents = sulfurList;

            // Example: gasFactorSh 2 gives 1 - 2/100 = 0.98, so a sulfur-bearing hydrocarbon
            // component with CorrectedConcMass 40 becomes 39.2. This must happen before
            // CalculateDgConcentrations averages CorrectedConcMass.
            var gasFactorFirst = 1 - gasFactorSh / 100;
            foreach (var component in hydrocarbonComposition.Where(c => c.CTFData.HasSulfur))
                component.CorrectedConcMass *= gasFactorFirst;


            // Built from config, the DG sulfur package, the gas molar mass and the DC mass
            // averaged in MakePackages; its GasFactor scales DG masses and the Ugc denominators.
            var gasFactorCharacteristics = new StoRaldeza56_GasFactorCharacteristics(config, dgSPackage, dgMassGas, dcMass);
            results.GasFactorCharacteristics = gasFactorCharacteristics;
            var gasFactor = gasFactorCharacteristics.GasFactor;

            // Расширенная неопределённость массовых концентраций компонентов ДГ
            var dgExpandedUncertaintyCalculator = new StoRaldeza56_DgExpandedUncertaintyCalculator(dgComponents);

            //подсчет молярных масс, концентраций, М% и РП всех компонентов ДГ, общ.S и молярная масса ДГ
            CalculateDgConcentrations(hydrocarbonComposition, dgCount, dgExpandedUncertaintyCalculator, gasFactor,
                                      out var molarMassDg, out var molSulfur);
            // molSulfur sums only sulfur-bearing hydrocarbon components; the second
            // CalculateDgConcentrations call for the sulfur list discards its molar outputs.
            results.DgMolarMass = molarMassDg;
            results.DgMolSulfur = molSulfur;

            //подсчет молярных масс, концентраций, М% и РП всех компонентов ДГ, общ.S и молярная масса ДГ
            CalculateDgConcentrations(sulfurList, gasFactorShCount, dgExpandedUncertaintyCalculator, gasFactor, out _, out _);

            //параметры разделения для ДC
            var dcComponents = DistillationCommonFunctions.GetDistillationComponents(settings, Id, _calcName, 20, 25);
            // Marks every DC component for the AbsDC absolute check.
            dcComponents.ForEach(c => c.ChangeIsAbsoluteToCheck(AbsoluteType.AbsDC));
            // Read from the DC package passports with a second flag of false, where the DG call
            // passes true; 0 when there is no DC package.
            var dcDensity = dcPackage?.GetDensityFromPassports(true, false) ?? 0;
            results.DcDensity = dcDensity;

            // Хроматограммы для расчета содержания серы ДC
            var dcSulfurList = new List<StoRaldeza56_Component>();
            // The DC density sets the DC sulfur standard in the same way as the gas molar mass
            // does for DG.
            dcSulfurList.AddRange(
                GetDcSulfurComposition(dcPackage, config, dcComponents, dcCalibrationData, dcDensity,
                                       out var dcCount));

            results.DcSComponents = dcSulfurList;

            // Расширенная неопределённость массовых концентраций компонентов ДC
            var dcExpandedUncertaintyCalculator = new StoRaldeza56_DcExpandedUncertaintyCalculator(dcComponents);

            //Подсчет молярных масс, концентраций, М% и РП всех компонентов ДC
            CalculateDcConcentrations(dcSulfurList, dcCount, dcExpandedUncertaintyCalculator);

            // Must run after both concentration steps, because GetUgcSulfurComposition reads Mass,
            // SulfurMass and the averaged ConcMass2 values they set.
            var ugcExpandedUncertaintyCalculator = new StoRaldeza56_UgcExpandedUncertaintyCalculator();
            results.UgcComponents = GetUgcSulfurComposition(hydrocarbonComposition, sulfurList, dcSulfurList,
                                                            gasFactor, ugcExpandedUncertaintyCalculator);

            return results;
        }

        //основная процедура ГГ2 для рассчета компонентов
        private static List<StoRaldeza56_Component> GetDgHydrocarbonComposition(RepeatabilityCompositionDistillationPackage dgHPackage, StoRaldeza56_Config config, ICollection<DistComponent> components, out double density, out int count)
        {
            // Both outputs start at 0, so an absent or empty package leaves density 0 and count 0,
            // and the caller's averaging then does nothing.
            density = 0;
            count = 0;
            var list = new List<StoRaldeza56_Component>();
            //если нет файлов под серу - расчета не будет
            if (dgHPackage == null || dgHPackage.Packages.Count() < 1) return list;

            // Collects the per-package sum of percent times molar mass; it is divided once at the
            // end.
            double sumDensity = 0;
            var dgBaseCalculator = new DistillationBaseCalculator(components, config);
            foreach (var package in dgHPackage.Packages)
            {
                List<string> warnings;
                LinearChange ammount;
                //поиск пиков расчета компонентного состава
                var peaks = dgBaseCalculator.GetPeaks(package, true, out warnings, out ammount);
                if (peaks.Count() < 1) continue;
                // расчет плотности ДГ
                var res = dgBaseCalculator.CalculateConcentrations(peaks, package.Uid, package.PackageId, ammount, false, config.NormPercent, package.Residue, package.Undetected, package.ChromatogramVolume);
                // count includes only packages that yielded both distillation peaks and groups.
                if (!res.DistillationPeaks.Any() || !res.Groups.Any()) continue;
                count++;
                //рассчитывается молярная масса пакета
                double sum = res.Groups.Sum(g => g.CommonConcentration);
                double absoluteSum = res.Groups.Sum(g => g.AbsoluteConcentration);
                double sumDensityOne = res.Groups.Sum(g => (g.CommonConcentration / sum) * 100 * g.Mr);
                sumDensity += sumDensityOne;
                string packageId = res.PackageId;
                //составляется список компонентов ДГ
                foreach (var group in res.Groups)
                {
                    //определение мольной и массовой концентрации
                    var common = group.CommonConcentration;
                    var commonAbsolute = group.AbsoluteConcentration;
                    // Normalises to 100 percent over the package; with the example, the first
                    // group gets 3*100/4 = 75.
                    var concMolar = common * 100 / sum;
                    double molarMass = group.Mr;
                    // For the example, 75 * 16 = 1200, a weighted molar-mass term, not yet a mass
                    // share.
                    double concMass = concMolar * molarMass;
                    //найдем компонент в списке компонентов ДГ. групповые названия нужно привести к общему типу
                    string refName;
                    // Names in Cn format are rebuilt with MakeNameByCn(cn, false) so that group
                    // names find the same reference entry; other names are looked up as they are.
                    if (DistillationCommonFunctions.TryParseCnName(group.Name, out var cn, out var discnFormat) &&
                        discnFormat)
                        refName = DistillationCommonFunctions.MakeNameByCn(cn, false);
                    else refName = group.Name;
                    var refComponent = dgBaseCalculator.GetComponentBySynonym(refName);
                    // Without a reference match, the sort data is built from the group's own name
                    // and temperature, and RefName and RefMolarMass fall back to the group values.
                    var ctfData = refComponent == null ?
                        new SortCTFData(group.Name, group.Temperature) :
                        new SortCTFData(refComponent);
                    // Mass share in percent within the package: 1200*100/1950 ≈ 61.54 for the
                    // example. CorrectedConcMass starts equal and may be scaled later by the
                    // sulfur gas factor.
                    var sumMassDg = concMass * 100 / sumDensityOne;
                    var component = new StoRaldeza56_Component(group.Name, package.ChromatogramNumber, packageId, true, common)
                                        {
                                            RefName = refComponent?.Name ?? group.Name,
                                            MolarMass = molarMass,
                                            RefMolarMass = refComponent?.Mr ?? molarMass,
                                            ConcMolar = concMolar,
                                            ConcMass = sumMassDg,
                                            CorrectedConcMass = sumMassDg,
                                            CTFData = ctfData,
                                            IsNotEnoughCalibrationData = false
                                        };

                    //добавим компонент в списко сортировочных
                    list.Add(component);
                }
            }
            // Example: one counted package with 1950 gives 1950 / (2404 * 1) ≈ 0.811; this is the
            // value the caller passes on as the gas density.
            if (count > 0)
                density = sumDensity / (2404 * count);
            return list;
        }

        //Для ДГ
        //Расчет общ. серы и ее концентраций
        //расчет должен производиться после расчета ДГ
        private static List<StoRaldeza56_Component> GetDgSulfurComposition(RepeatabilityCompositionDistillationPackage dgSPackage, StoRaldeza56_Config config, ICollection<DistComponent> components, List<StoRaldeza56_CalibrationData> dgCalibrationData, double density, out double correctedSum, out int count)
        {
            // correctedSum ends as the average, over counted packages, of each package's summed
            // sulfur concentrations.
            correctedSum = 0;
            count = 0;
            var list = new List<StoRaldeza56_Component>();
            //если нет файлов под серу - расчета не будет
            if (dgSPackage == null || dgSPackage.Packages.Count() < 1) return list;

            double sumDensity = 0;
            var baseCalculator = new DistillationBaseCalculator(components, config);
            foreach (var package in dgSPackage.Packages)
            {
                // Channels whose names are contained in ChannelsForHydrocarbonComposition are left
                // to the hydrocarbon step; a package with no remaining channel is skipped.
                var channels = package.Channels.Where(ch => !config.ChannelsForHydrocarbonComposition.Contains(ch.Channel.Name));
                if (channels.Count() < 1) continue;
                bool continueBySulfur = false;
                var volume = package.ChromatogramVolume;
                // Example: density 0.8 and volume 0.5 give a standard of 4000. A standard of 0 or
                // less makes every area-based concentration 0, and those peaks are then skipped.
                var standard = 10000 * density * volume;
                bool stdDefined = standard > 0;
                foreach (var channel in channels)
                {
                    var chromatogramName = channel.Channel.Name;
                    foreach (var peak in channel.Channel.Peaks)
                    {
                        // Only permanent peaks whose reference entry has a positive FormulaSn and
                        // IsAbsolute set become components.
                        if (!peak.IsPermanent) continue;
                        //найдем компонент из справочника для пика
                        var refComponent = baseCalculator.GetComponentBySynonym(peak.Name);
                        //проверим, что компонент не пустой и он учитывается
                        if (refComponent == null || refComponent.FormulaSn <= 0 || !refComponent.IsAbsolute) continue;
                        double concMass = peak.Calculation.Concentration.Value;
                        bool isNotEnoughCalibrationData = false;
                        // Peaks not identified by concentration are converted from area; without a
                        // calibration line they are still added with 0 and the flag set, but they
                        // do not mark the package as counted.
                        if (peak.Identification != PeakIdentification.ByConcentration)
                        {
                            //найдем калибровочную прямую ГГ и рассчитаем ВОС
                            var calibrationData = dgCalibrationData.FirstOrDefault(d => baseCalculator.IsComponentContainsSynonym(refComponent, d.Name));
                            isNotEnoughCalibrationData = calibrationData == null || calibrationData.CalibrationFunction == null;
                            if (isNotEnoughCalibrationData)
                            {
                                concMass = 0;
                            }
                            else
                            {
                                var area = peak.Calculation.Area;
                                // Skipped because Log10 of a zero or negative area is not finite.
                                if (area <= 0) continue;
                                var slope = calibrationData.CalibrationFunction.K[1];
                                var intercept = calibrationData.CalibrationFunction.K[0];
                                // Inverts log10(area) = K0 + K1*log10(conc). Example: area 1000,
                                // K0 1, K1 2 gives (3 - 1)/2 = 1, so conc is 10, and 10 / 4000 =
                                // 0.0025.
                                var logConc = (Math.Log10(area) - intercept) / slope;
                                concMass = NumericExtension.IsZero(volume) ? 0 : Math.Pow(10, logConc);
                                concMass = stdDefined ? concMass / standard : 0;
                                // Zero or NaN results are dropped; any kept peak marks the package
                                // as contributing to count.
                                if (NumericExtension.IsZero(concMass) || double.IsNaN(concMass)) continue;
                                continueBySulfur = true;
                            }
                        }
                        else
                        {
                            // байпасный пик
                            //бэкграунд/раб стандарт
                            if (NumericExtension.IsZero(concMass) || double.IsNaN(concMass)) continue;
                            // The zero/NaN test uses the calculated concentration read above,
                            // while the stored value is then taken from peak.Concentration.
                            concMass = peak.Concentration.Value;
                            continueBySulfur = true;
                        }

                        var ctfData = new SortCTFData(refComponent);
                        var component = new StoRaldeza56_Component(peak.Name, package.ChromatogramNumber, chromatogramName, false, concMass)
                                            {
                                                RefName = refComponent.Name,
                                                MolarMass = refComponent.Mr,
                                                RefMolarMass = refComponent.Mr,
                                                ConcMass = concMass,
                                                CorrectedConcMass = concMass,
                                                CTFData = ctfData,
                                                IsNotEnoughCalibrationData = isNotEnoughCalibrationData
                                            };
                        list.Add(component);
                        // Flagged components add 0, so they do not change the sum.
                        sumDensity += concMass;
                    }
                }
                // A package counts once if at least one of its peaks gave a usable value.
                if (continueBySulfur)
                    count++;
            }
            // Example: two counted packages whose peaks sum to 0.3 and 0.5 give (0.3 + 0.5) / 2 =
            // 0.4.
            if (count != 0)
                correctedSum = sumDensity / count;
            return list;
        }
        // Расчет молярных масс, концентраций, М% и РП всех компонентов ДГ, общ.S и молярная масса ДГ
        private static void CalculateDgConcentrations(List<StoRaldeza56_Component> dgComponents, int count, StoRaldeza56_DgExpandedUncertaintyCalculator dgExpandedUncertaintyCalculator, double gasFactor, out double molarMassDg, out DeltaValue molSulfur)
        {
            // Outputs are reset first, so an empty list or a zero count returns 0 and an empty
            // DeltaValue.
            molarMassDg = 0;
            molSulfur = new DeltaValue();
            if (dgComponents.Count() < 1 || count == 0) return;
            //составляется список компонентов ДГ
            var molarMassDgSumm = 0d;
            double sigma;
            // Sums for each name are divided by count, the number of counted packages, not by the
            // number of entries. A component seen in 2 of 3 packages with ConcMass 60 and 62
            // averages (60 + 62) / 3 ≈ 40.67.
            foreach (var dgComponentName in dgComponents.GroupBy(c => c.Name))
            {
                //подсчет общего детектора
                var sortDgComponents = dgComponents.Where(c => c.Name == dgComponentName.Key).ToList();
                if (sortDgComponents.Count() < 1) continue;
                var sortDgComponent = sortDgComponents.FirstOrDefault();
                if (sortDgComponent == null) continue;
                // Decided by the first entry only; a flagged component gets no averages, no error
                // figures and no share in the DG molar mass.
                if (sortDgComponent.IsNotEnoughCalibrationData) continue;
                var conc = sortDgComponents.Sum(c => c.Conc);
                var conc2 = conc / count;
                var concMolar = sortDgComponents.Sum(c => c.ConcMolar) / count;
                var concMass = sortDgComponents.Sum(c => c.ConcMass) / count;
                var correctedConcMass = sortDgComponents.Sum(c => c.CorrectedConcMass) / count;
                // Conc-weighted mean molar mass; Conc 2 and 3 with molar masses 16 and 18 give (32
                // + 54) / 5 = 17.2, and a zero total Conc gives 0.
                var molarMass = NumericExtension.IsZero(conc) ? 0 : sortDgComponents.Sum(c => c.MolarMass * c.Conc) / conc;
                // Every entry of the group receives the same averaged values, so any one entry can
                // stand for the component later.
                sortDgComponents.ForEach(c =>
                {
                    c.Conc2 = conc2;
                    c.ConcMolar2.Value = concMolar;
                    c.ConcMass2.Value = concMass;
                    c.MolarMass2 = molarMass;
                    c.CorrectedConcMass2 = (DeltaValue)correctedConcMass;
                });

                //расчет повторяемости
                double acceptability = dgExpandedUncertaintyCalculator.CalcAcceptability(dgComponentName.Key, sortDgComponents, count);
                var repeatabilityLimit = dgExpandedUncertaintyCalculator.CalcRepeatabilityLimit(sortDgComponent, count, out _);

                //Оценка абсолютной погрешности результата измерений расчетным путем
                var wAbsoluteError = dgExpandedUncertaintyCalculator.CalcWAbsoluteError(dgComponentName.Key, concMass, out var rangeInfoConcMass2);
                var correctedWAbsoluteError = dgExpandedUncertaintyCalculator.CalcWAbsoluteError(dgComponentName.Key, correctedConcMass, out var rangeInfoCorrectedConcMass2);
                var xAbsoluteError = dgExpandedUncertaintyCalculator.CalcXAbsoluteError(dgComponentName.Key, concMolar, out var rangeInfoConcMolar2);

                // Example: correctedConcMass 2, Sn 1 and RefMolarMass 64.14 give 2 * 1 * 32.07 /
                // 64.14 = 1.0.
                var sulfurFraction = correctedConcMass * sortDgComponent.CTFData.Sn * 32.07 / sortDgComponent.RefMolarMass;
                // Only components flagged HasSulfur add to the molar sulfur total, using the
                // averaged molar percent and the weighted molar mass.
                if (sortDgComponent.CTFData.HasSulfur) molSulfur.Value += concMolar * 32.07 / molarMass;

                // Divided by 100 after the loop because concMolar is a percent; 75*16 + 25*30 =
                // 1950 gives a molar mass of 19.5.
                molarMassDgSumm += concMolar * molarMass;

                sortDgComponents.ForEach(c =>
                {
                    c.ConcMolar2.Delta = xAbsoluteError;
                    c.RangeInfoConcMolar2 = rangeInfoConcMolar2;
                    c.ConcMass2.Delta = wAbsoluteError;
                    c.RangeInfoConcMass2 = rangeInfoConcMass2;
                    c.CorrectedConcMass2.Delta = correctedWAbsoluteError;
                    c.RangeInfoCorrectedConcMass2 = rangeInfoCorrectedConcMass2;
                    c.Acceptability = acceptability;
                    c.RepeatabilityLimit = repeatabilityLimit;
                    c.SulfurFraction = sulfurFraction;
                    // Both masses scale by gasFactor times 10; correctedConcMass 40 and gasFactor
                    // 0.5 give 200.
                    c.Mass = correctedConcMass * gasFactor * 10;
                    c.SulfurMass = sulfurFraction * gasFactor * 10;
                });
            }
            //расчет молярной массы ДГ
            molarMassDg = molarMassDgSumm / 100;
            // A NaN sigma becomes 0; the Delta is sigma percent of the value, so 2 with sigma 5
            // gives 0.1.
            sigma = StoRaldeza56_DgExpandedUncertaintyCalculator.GetSigma(molSulfur.Value, false, false, out _);
            if (double.IsNaN(sigma)) sigma = 0;
            molSulfur.Delta = 0.01 * sigma * molSulfur.Value;
        }

        /// <summary>
        /// Same peak rules as GetDgSulfurComposition, but every channel is read, the DC calibration
        /// lines and DC density are used, and no concentration total is returned.
        /// </summary>
        private static List<StoRaldeza56_Component> GetDcSulfurComposition(RepeatabilityCompositionDistillationPackage dcPackage, StoRaldeza56_Config config, ICollection<DistComponent> components, List<StoRaldeza56_CalibrationData> dcCalibrationData, double density, out int count)
        {
            count = 0;
            var list = new List<StoRaldeza56_Component>();
            //если нет файлов под серу - расчета не будет
            if (dcPackage == null || dcPackage.Packages.Count() < 1) return list;

            var baseCalculator = new DistillationBaseCalculator(components, config);
            foreach (var package in dcPackage.Packages)
            {
                bool continueBySulfur = false;
                var volume = package.ChromatogramVolume;
                // Like the DG case: a non-positive DC density or volume makes every area-based
                // concentration 0, and those peaks are skipped.
                var standard = 10000 * density * volume;
                bool stdDefined = standard > 0;
                foreach (var channel in package.Channels)
                {
                    var chromatogramName = channel.Channel.Name;
                    foreach (var peak in channel.Channel.Peaks)
                    {
                        if (!peak.IsPermanent) continue;

                        //найдем компонент из справочника для пика
                        var refComponent = baseCalculator.GetComponentBySynonym(peak.Name);

                        //проверим, что компонент не пустой и он учитывается
                        if (refComponent == null || refComponent.FormulaSn <= 0 || !refComponent.IsAbsolute) continue;

                        double concMass = peak.Calculation.Concentration.Value;
                        bool isNotEnoughCalibrationData = false;
                        // Peaks without a DC calibration line are kept with 0 and
                        // IsNotEnoughCalibrationData set, so the averaging and Ugc steps can pass
                        // over them.
                        if (peak.Identification != PeakIdentification.ByConcentration)
                        {
                            //найдем калибровочную прямую ГГ и рассчитаем ВОС
                            var calibrationData = dcCalibrationData.FirstOrDefault(d => baseCalculator.IsComponentContainsSynonym(refComponent, d.Name));
                            isNotEnoughCalibrationData = calibrationData == null || calibrationData.CalibrationFunction == null;
                            if (isNotEnoughCalibrationData)
                            {
                                concMass = 0;
                            }
                            else
                            {
                                var area = peak.Calculation.Area;
                                if (area <= 0) continue;
                                var slope = calibrationData.CalibrationFunction.K[1];
                                var intercept = calibrationData.CalibrationFunction.K[0];
                                // Same log-log inversion as for DG: log10(conc) = (log10(area) -
                                // K0) / K1.
                                var logConc = (Math.Log10(area) - intercept) / slope;
                                concMass = NumericExtension.IsZero(volume) ? 0 : Math.Pow(10, logConc);
                                concMass = stdDefined ? concMass / standard : 0;
                                if (NumericExtension.IsZero(concMass) || double.IsNaN(concMass)) continue;
                                continueBySulfur = true;
                            }
                        }
                        else
                        {
                            // байпасный пик
                            //бэкграунд/раб стандарт
                            if (NumericExtension.IsZero(concMass) || double.IsNaN(concMass)) continue;
                            // As in the DG case, the zero/NaN test is on the calculated
                            // concentration, while the stored value comes from peak.Concentration.
                            concMass = peak.Concentration.Value;
                            continueBySulfur = true;
                        }

                        var ctfData = new SortCTFData(refComponent);
                        var component =
                            new StoRaldeza56_Component(peak.Name, package.ChromatogramNumber, chromatogramName,
                                                       false, concMass)

                                {
                                    RefName = refComponent.Name,
                                    MolarMass = refComponent.Mr,
                                    RefMolarMass = refComponent.Mr,
                                    ConcMass = concMass,
                                    CorrectedConcMass = concMass,
                                    CTFData = ctfData,
                                    IsNotEnoughCalibrationData = isNotEnoughCalibrationData
                                };
                        list.Add(component);
                    }
                }
                // count includes only packages that contributed at least one usable sulfur peak.
                if (continueBySulfur)
                    count++;
            }
            return list;
        }
        /// <summary>
        /// Simpler than the DG version: the single average conc2 serves as molar, mass and
        /// corrected value, the molar Delta is 0, and Mass has no gas-factor term.
        /// </summary>
        private static void CalculateDcConcentrations(List<StoRaldeza56_Component> dcComponents, int count, StoRaldeza56_DcExpandedUncertaintyCalculator dcExpandedUncertaintyCalculator)
        {
            if (dcComponents.Count() < 1 || count == 0) return;

            foreach (var dcComponentName in dcComponents.GroupBy(c=>c.Name))
            {
                //подсчет общего детектора
                var sortDcComponents = dcComponents.Where(c =>c.Name == dcComponentName.Key).ToList();
                if (sortDcComponents.Count() < 1) continue;
                var sortDcComponent = sortDcComponents.FirstOrDefault();
                if (sortDcComponent == null) continue;
                // As for DG, a component whose first entry lacks calibration data gets no averaged
                // values at all.
                if (sortDcComponent.IsNotEnoughCalibrationData) continue;
                var conc = sortDcComponents.Sum(c=>c.Conc);
                // Example: Conc 0.2 and 0.4 over count 2 give 0.3, so Mass is 0.3 * 10 = 3.
                var conc2 = conc / count;
                var molarMass = sortDcComponent.MolarMass;
                sortDcComponents.ForEach(c =>
                {
                    c.Conc2 = conc2;
                    c.ConcMolar2.Value = conc2;
                    c.ConcMass2.Value = conc2;
                    c.MolarMass2 = molarMass;
                    c.CorrectedConcMass2 = (DeltaValue)conc2;
                });

                //расчет повторяемости
                double acceptability = dcExpandedUncertaintyCalculator.CalcAcceptability(dcComponentName.Key, sortDcComponents, count);
                // Unlike the DG calculator, the limit is computed from the name and the averaged
                // value, not from a representative component.
                var repeatabilityLimit = dcExpandedUncertaintyCalculator.CalcRepeatabilityLimit(dcComponentName.Key, conc2, count, out _);

                var wAbsoluteError = dcExpandedUncertaintyCalculator.CalcWAbsoluteError(dcComponentName.Key, conc2, out var rangeInfoConcMass2);
                // Same sulfur-fraction formula as for DG, applied to the plain average since DC
                // has no corrected value.
                var sulfurFraction = conc2 * sortDcComponent.CTFData.Sn * 32.07 / sortDcComponent.RefMolarMass;

                sortDcComponents.ForEach(c =>
                {
                    c.ConcMolar2.Delta = 0;
                    c.ConcMass2.Delta = wAbsoluteError;
                    c.RangeInfoConcMass2 = rangeInfoConcMass2;
                    c.CorrectedConcMass2.Delta = wAbsoluteError;
                    c.RangeInfoCorrectedConcMass2 = rangeInfoConcMass2;
                    c.Acceptability = acceptability;
                    c.RepeatabilityLimit = repeatabilityLimit;
                    c.SulfurFraction = sulfurFraction;
                    c.Mass = conc2 * 10d;
                    c.SulfurMass = sulfurFraction * 10;
                });
            }
        }

        /// <summary>
        /// Collects every sulfur-bearing name from the three lists and sums DG and DC masses per
        /// name, then expresses the totals as percent of gasFactor * 1000 + 1000.
        /// </summary>
        private static List<StoRaldeza56_UgcComponent> GetUgcSulfurComposition(List<StoRaldeza56_Component> dgHComponents, List<StoRaldeza56_Component> dgSComponents, List<StoRaldeza56_Component> dcSComponents, double gasFactor, StoRaldeza56_UgcExpandedUncertaintyCalculator ugcExpandedUncertaintyCalculator)
        {
            var listUgc = new List<StoRaldeza56_UgcComponent>();
            var sulfurComponents = new List<string>();
            // Candidates are hydrocarbon components flagged HasSulfur and every DG and DC sulfur
            // component, keyed by RefName and made distinct below.
            sulfurComponents.AddRange(dgHComponents.Where(dgh => dgh.CTFData.HasSulfur).Select(dgh => dgh.RefName));
            sulfurComponents.AddRange(dgSComponents.Select(dgs => dgs.RefName));
            sulfurComponents.AddRange(dcSComponents.Select(dcs => dcs.RefName));
            if (sulfurComponents.Count() < 1) return listUgc;
            sulfurComponents = sulfurComponents.Distinct().ToList();
            foreach (var sulfurComponentName in sulfurComponents)
            {
                var ugcComponent = new StoRaldeza56_UgcComponent(sulfurComponentName);
                // A hydrocarbon entry wins over a sulfur-channel entry with the same RefName, so a
                // component present in both takes its DG values from the hydrocarbon step.
                var dgComponent = dgHComponents.FirstOrDefault(dgh => dgh.RefName == sulfurComponentName) ?? dgSComponents.FirstOrDefault(dgs => dgs.RefName == sulfurComponentName);
                // Flagged entries contribute nothing; a name with neither a usable DG nor a usable
                // DC entry is not added.
                var isDg = dgComponent != null && !dgComponent.IsNotEnoughCalibrationData;
                if (isDg)
                {
                    ugcComponent.RefMolarMass = dgComponent.RefMolarMass;
                    ugcComponent.DgSulfurMass = dgComponent.SulfurMass;
                    ugcComponent.DgMass = dgComponent.Mass;
                    ugcComponent.DgSulfurFraction = dgComponent.SulfurFraction;
                    ugcComponent.DgConcMass2 = dgComponent.CorrectedConcMass2;
                    ugcComponent.UgcSulfurMass += dgComponent.SulfurMass;
                    ugcComponent.UgcMass += dgComponent.Mass;
                }
                var dcComponent = dcSComponents.FirstOrDefault(dcs => dcs.RefName == sulfurComponentName);
                var isDc = dcComponent != null && !dcComponent.IsNotEnoughCalibrationData;
                if (isDc)
                {
                    // When both sides are usable, the DC RefMolarMass replaces the DG one, while
                    // the masses from both sides are summed.
                    ugcComponent.RefMolarMass = dcComponent.RefMolarMass;
                    ugcComponent.DcSulfurMass = dcComponent.SulfurMass;
                    ugcComponent.DcMass = dcComponent.Mass;
                    ugcComponent.DcSulfurFraction = dcComponent.SulfurFraction;
                    ugcComponent.DcConcMass2 = dcComponent.ConcMass2;
                    ugcComponent.UgcSulfurMass += dcComponent.SulfurMass;
                    ugcComponent.UgcMass += dcComponent.Mass;
                }
                if (isDg || isDc) listUgc.Add(ugcComponent);
            }
            //Оценка абсолютной погрешности результата измерений расчетным путем
            foreach (var component in listUgc)
            {
                // Example: UgcSulfurMass 5 and gasFactor 0.5 give 100 * 5 / 1500 ≈ 0.333.
                component.UgcSulfurFraction = 100 * (component.UgcSulfurMass / (gasFactor * 1000 + 1000));
                var massConc = 100 * (component.UgcMass / (gasFactor * 1000 + 1000)) ;
                component.UgcConcMass2.Value = massConc;
                // The error bound depends only on the mass concentration, not on the component
                // name.
                component.UgcConcMass2.Delta = ugcExpandedUncertaintyCalculator.CalcWAbsoluteError(massConc, out var rangeInfo);
                component.RangeInfo = rangeInfo;
            }
            return listUgc;
        }

        /// <summary>
        /// Sorts chromatograms by calc type into DG and DC groups, builds the packages and averages
        /// the DC mass; unsorted chromatograms come back only as warning strings.
        /// </summary>
        private static List<string> MakePackages(IEnumerable<Chromatogram.Model.Chromatogram> chromatograms, StoRaldeza56_Config config,
            out RepeatabilityCompositionDistillationPackage dgHPackage, out RepeatabilityCompositionDistillationPackage dgSPackage, out RepeatabilityCompositionDistillationPackage dcPackage, out double dcMass)
        {
            var dgSeparatedChromatograms = new List<Chromatogram.Model.Chromatogram>();
            var dcSeparatedChromatograms = new List<Chromatogram.Model.Chromatogram>();
            var warnings = new List<string>();
            var warnings2 = new List<string>();
            foreach (var chr in chromatograms)
            {
                // A missing or "None" calc type goes to its own warning list; any other type that
                // is neither of the two handled ids gets a mismatch warning.
                if (chr.CalcType.Id == null || chr.CalcType.Id == "None")
                {
                    string mes = string.Format(Resources.DistillationWarningNotSetExtType, chr.Number);
                    warnings2.Add(mes);
                    continue;
                }
                if (chr.CalcType.Id == "SimDisSeparatedGas")
                {
                    dgSeparatedChromatograms.Add(chr);
                    continue;
                }
                if (chr.CalcType.Id == "SimDisStabilizedLiquid")
                {
                    dcSeparatedChromatograms.Add(chr);
                    continue;
                }

                string mes2 = string.Format(Resources.DistillationNotMatchExtendedType, chr.Number);
                warnings.Add(mes2);
            }

            // Both DG packages use the same chromatograms; the hydrocarbon one exists only when
            // config.IsNeedHydrocarbonComposition is set and differs in its last flag.
            dgHPackage = dgSeparatedChromatograms.Count > 0 && config.IsNeedHydrocarbonComposition ?
                new RepeatabilityCompositionDistillationPackage("", dgSeparatedChromatograms, true, config.ChannelsForHydrocarbonComposition, false) : null;
            dgSPackage = dgSeparatedChromatograms.Count > 0 ?
                new RepeatabilityCompositionDistillationPackage("", dgSeparatedChromatograms, true, config.ChannelsForHydrocarbonComposition, true) : null;
            // The DC package is given an empty channel list where the DG packages get
            // ChannelsForHydrocarbonComposition.
            dcPackage = dcSeparatedChromatograms.Count > 0 ?
                new RepeatabilityCompositionDistillationPackage("", dcSeparatedChromatograms, true, "", false) : null;
            dcMass = 0;
            if (dcPackage != null)
            {
                // The averaged DC mass is both returned and stored on the package, where the
                // gas-factor characteristics read it.
                dcMass = dcPackage.Packages.AverageBySettings(true, p => p.DcMass);
                dcPackage.DcMass = dcMass;
            }
            // Resulting order: the missing-type warnings, then the info line, then the mismatch
            // warnings.
            if (warnings2.Count > 0)
            {
                warnings.Insert(0, Resources.DistillationSetExtTypeInfo);
                warnings.InsertRange(0, warnings2);
            }
            return warnings;
        }

    }
}
