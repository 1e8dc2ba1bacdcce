/*
 * Builds the report section for one combined calculation from gas chromatography data: it collects
 * the sample, calibration and control-mixture chromatograms, turns their peaks into per-component
 * peak shapes, and adds the settings, coefficient, stability, resolution, composition and
 * quality-control tables that the settings enable. GetReportSection drives everything.
 * CalcFirstPart derives calibration coefficients for the sample shapes and again for the control
 * shapes. In composition mode, CalcSecondPart then computes molar fractions, averages and
 * uncertainty. The final molar concentrations are written back onto the sample peaks. The static
 * _calcName is set at the start of GetReportSection and is read by the helper calls that follow
 * it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Welnovel.Analytic31.Calculation;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.Combine.Base;
using Welnovel.Analytic31.Combine.Properties;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Quantitation.Process;
using Welnovel.Reference;
using Welnovel.Reference.Dialog;
using Welnovel.ReportHelper;
using Welnovel.UI.Chart;

namespace Welnovel.Analytic31.Combine.Calculations
{
    /// <summary>
    /// МИ_313939-31-665-2023
    /// </summary>
    public partial class MI_313939_31_665_2023
    {
        #region Константы

        /// <summary>
        /// Идентификатор расчета
        /// </summary>
        public const string Id = "MI_313939_31_665_2023";

        /// <summary>
        /// Keys of the calculation parameters stored in the combined settings. Lookups such as
        /// CombineBase.GetValue match on the string value, not on the constant's name.
        /// </summary>
        private const string CommonCalculationConst = "CommonCalculation";
        private const string Samples = "Samples";
        private const string Mi2024ControlGradChromsConst = "Mi2024ControlGradChroms";
        private const string Mi2024DeleteOxygenConst = "Mi2024DeleteOxygen";
        /// <summary>
        /// The stored key is the string below, so any saved setting must use this exact text for
        /// the resolution switch to be found.
        /// </summary>
        private const string Mi2024IsNeedCalcResolutionConst = "Gost34723IsNeedCalcResolution";
        private const string Mi2024ConcSSSConst = "Mi2024ConcSSS";
        private const string Mi2024NeedGradStabilityControlConst = "Mi2024NeedGradStabilityControl";
        private const string Mi2024QualityControlConst = "Mi2024QualityControl";
        private const string Mi2024UncertaintyOMRConst = "Mi2024UncertaintyOMR";
        private const string PasportGradConst = "GradConc";
        private const string CalibrationCoefsConst = "GradCoef";
        private const string TableGradDependenciesConst = "GradEq";
        /// <summary>
        /// Public tags for report parts. ControlStableGradConst is passed to OutputChromatograms as
        /// the tag of the control-mixture chromatogram table.
        /// </summary>
        public const string ControlStableGradConst = "GradCtrl"; //Стабильность градуировки 
        public const string PeakResolutionConst = "Resol"; //Характеристики разделения пиков
        public const string CompositionConst = "IndComp"; //Индивидуальный состав образца

        private const string OperativeControlConst = "Ctrl"; //Оперативный контроль 

        private const string ComponentsConst = "Components";
        private const string ResolutionConst = "Resolution";
        private const string ResolutionNormativeConst = "ResolutionNormative";
        private const string ComponentConst = "Component";
        private const string UnitsConst = "Units";
        private const string EquationConst = "Equation";
        private const string MolarConst = "Molar";
        private const string ChromatogramConst = "Chromatogram";
        private const string ExternalStandardConst = "ExternalStandard";
        private const string KaverageConst = "Kaverage";
        private const string CalibrationFactorRangeConst = "CalibrationFactorRange";
        private const string AcceptabilityConst = "Acceptability";
        private const string RangeConst = "Range";
        private const string NormativeConst = "Normative";
        private const string UncertaintyConst = "Uncertainty";
        private const string ConcUnitsConst = "ConcUnits";
        private const string NonNormMolFrConst = "NonNormMolFr";
        private const string MinConst = "Min";
        private const string MaxConst = "Max";
        private const string PassportMolConst = "PassportMol";
        private const string AccuracyConst = "Accuracy";
        private const string ConcGradConst = "ConcGrad";
        #endregion

        #region Таблицы (заполняются в MI_313939_31_665_2023Calculations.cs)
        #endregion

        /// <summary>
        /// Name of the calculation instance currently being reported. It is static, so it holds
        /// whichever value the latest GetReportSection call assigned.
        /// </summary>
        private static string _calcName;

        /// <summary>
        /// Расчет по умолчанию
        /// </summary>
        /// <returns></returns>
        public static CalculationSettings DefaultSettings()
        {
            // Builds a new settings object on each call. The default calculation mode here is
            // Composition, while GetReportSection falls back to GradControl only when the
            // parameter cannot be read. The chromatogram-selection, unit, rounding and reference
            // parameters are locked.
            return new CalculationSettings
            {
                Id = Id,
                Version = 11,
                IsActive = true,
                IsEnabled = true,
                Parameters = new ObservableCollection<Base.Parameter>
                {
                    new Base.Parameter
                    {
                        // The embedded reference package is opened through a table dialog.
                        // GetReportSection later reads it as generalReference.
                        Name = "CommonReference",
                        IsLock = true,
                        Action = ActionId.ActionTableDialog,
                        Value = Resources.CommonEmbedded
                    },
                    new Base.Parameter
                    {
                        Name = CommonCalculationConst, //Режим расчета
                        Value = Mi2024CalculateType.Composition
                    },
                    new Base.Parameter
                    {
                        Name = "CommonCalibrationChromatograms",
                        Value = "",
                        Action = ActionId.ActionSelectChromatograms,
                        IsLock = true
                    },
                    new Base.Parameter
                    {
                        Name = Mi2024ControlGradChromsConst,  //Хроматограммы контр. смеси градуировки
                        Value = "",
                        Action = ActionId.ActionSelectChromatograms,
                        IsLock = true
                    },
                    new Base.Parameter
                    {
                        Name = Mi2024ConcSSSConst, //Единица измерения в ПГС
                        Value = Resources.Mi2024ConcUnit,
                        IsLock = true
                    },
                    new Base.Parameter
                    {
                        Name = Mi2024NeedGradStabilityControlConst, //Стабильность градуировки
                        Value = true
                    },
                    new Base.Parameter
                    {
                        Name = Mi2024QualityControlConst, //Контроль качества градуировки
                        Value = Mi2024QualityControl.Accuracy
                    },
                    new Base.Parameter
                    {
                        Name = Mi2024UncertaintyOMRConst, //Норма расширенной неопределенности       
                        Value = Mi2024UncertaintyOMR.NoCalc         
                    },
                    new Base.Parameter
                    {
                        Name = Mi2024IsNeedCalcResolutionConst, //Рассчитывать разделение пиков
                        Value = true
                    },
                    new Base.Parameter
                    {
                        Name = Mi2024DeleteOxygenConst, //Исключение кислорода
                        Value = false
                    },
                    new Base.Parameter
                    {
                        Name = "CommonRounding",
                        Value = "F5",
                        Action = ActionId.ActionRound,
                        IsLock = true
                    },
                    new Base.Parameter
                    {
                        Name = "CommonReportSections",
                        Value = Resources.CommonReportShowAll,
                        Values = new List<string>
                        {
                            Resources.Mi2024TablePassportGrad,
                            Resources.Mi2024TableAcceptGradCoeffs,
                            Resources.Mi2024TableGradDependencies,
                            Resources.Mi2024TableGSOSampleCheck,
                            Resources.Mi2024TableNormSampleComp,
                            Resources.Mi2024TableQualityControl
                        },
                        Action = ActionId.ActionSelectValues
                    },
                    new Base.Parameter
                    {
                        Name = "CommonNewPdfPage",
                        Value = true
                    }
                }
            };
        }

        /// <summary>
        /// Создание отчетной секции
        /// </summary>
        public static ReportSection GetReportSection(CombineData data, CombineSettings settings, string calcName)
        {
            // Assigned before anything else, because CombineHelper and CombineBase lookups below
            // are keyed by this name.
            _calcName = calcName;
            var section = new ReportSection
            {
                Name = CombineHelper.GetName(_calcName),
                IsNewPdfPage = CombineBase.IsNewPage(settings.Calculations, _calcName),
                SubSections = new List<ReportSubSection> {new ReportSubSection {Messages = new Cells()}},
                Messages = new Cells()
            };

            // Sample chromatograms come from the package itself. Calibration and control
            // chromatograms are picked separately through parameters.
            var targetChromatograms = data.Package.AllChromatograms.ToList();

            // A current chromatogram with Number 0 counts as "no sample", even if the list is
            // non-empty.
            var isTargetChromExist = targetChromatograms.Count > 0 && data.Package.Chromatogram.Number != 0; 
            
            // хроматограммы для градуировки 
            var curvesChroms = CombineBase.GetAdditionalChromatograms(settings.Calculations, data, _calcName,
                "CommonCalibrationChromatograms");
            //хроматограммы ГСО
            var controlChroms = CombineBase.GetAdditionalChromatograms(settings.Calculations, data, _calcName,
                Mi2024ControlGradChromsConst);

            //Все хроматограммы со всех расчетов для таблицы Стабильности градуировки
            var allChroms = new List<Chromatogram.Model.Chromatogram>();
            // The three sets are merged without removing duplicates, so a chromatogram chosen in
            // more than one role appears more than once.
            allChroms.AddRange(targetChromatograms);
            allChroms.AddRange(curvesChroms);
            allChroms.AddRange(controlChroms);
            // Sorting by AnalyseDate makes allChroms.Last() the most recent chromatogram. The
            // lastChromPeaks query below depends on that.
            allChroms = allChroms.OrderBy(d => d.AnalyseDate).ToList();

            // Falls back to GradControl when the mode parameter is absent.
            var calc = CombineBase.GetValue(settings.Calculations, _calcName, CommonCalculationConst,
                Mi2024CalculateType.GradControl);

            // Without a real sample chromatogram the mode is forced to GradControl, so the
            // composition block below is skipped and only calibration tables are produced.
            if (data.Package.Chromatogram.Number == 0)
                calc = Mi2024CalculateType.GradControl;
            
            // Every table needs calibration chromatograms. Without them the section carries only
            // an error message (see the else branch).
            if (curvesChroms.Count > 0)
            {
                // Reference columns attached to each peak set by GetReferenceData below.
                var calcReference = new[] { "Formula", "MolarMass", "Extras" };
                var generalReference = CombineHelper.GetReference(settings.Calculations, Id, "");
                var settingsGost = CreateSettings(settings);
                // In test mode the rounding format is replaced with "R", so the tables show
                // unrounded round-trip values.
                if (settings.IsTestMode)
                    settingsGost.Round = "R";
                var round = settingsGost.Round;
                
                // Echoes only the listed parameters into the report settings subsection.
                section.AddSubSection(CombineHelper.GetCalculationSettingsForReport(settings, _calcName,
                    new[] {"CommonCalibrationChromatograms",
                        Mi2024NeedGradStabilityControlConst,
                        Mi2024QualityControlConst,
                        Mi2024IsNeedCalcResolutionConst
                    }));
                
                //Вывод таблицы хроматограмм расчета
                if (settingsGost.CalculateType == Mi2024CalculateType.Composition & isTargetChromExist)
                    CombineHelper.AddSubSection(section,
                        OutputChromatograms(targetChromatograms, Resources.Mi2024DataAnalysisChroms,
                            "CalcChr"), settings, _calcName, Resources.Mi2024DataAnalysisChroms);
                
                // Sample peaks come from data.AllPeaks, while calibration and control peaks are
                // built from their chromatograms with the same settings.
                var calcPeaks = data.AllPeaks;
                var gradPeaks = DataPreparation.GetAllPeaks(curvesChroms, settings).ToList();
                var controlGradPeaks = DataPreparation.GetAllPeaks(controlChroms, settings).ToList();
                
                // Sample and control peaks restart from PreConc before any correction. Calibration
                // peaks keep their current Conc.
                foreach (var w in calcPeaks) 
                    w.Conc = w.PreConc;
                foreach (var w in controlGradPeaks)
                    w.Conc = w.PreConc;
                
                // The correction changes O2/N2 areas and concentrations in place and returns the
                // same list.
                if (settingsGost.DeleteOxygen) 
                    calcPeaks = Mi2024AirCorrectionNew(data, calcPeaks, generalReference);
                
                // All three peak sets get the same reference columns, so the shapes built from
                // them can be matched by component name.
                CombineHelper.GetReferenceData(data, settings.Calculations, Id, _calcName, calcReference, calcPeaks, true);
                CombineHelper.GetReferenceData(data, settings.Calculations, Id, _calcName, calcReference, controlGradPeaks, true);
                CombineHelper.GetReferenceData(data, settings.Calculations, Id, _calcName, calcReference, gradPeaks, true);
                
                // One NoteCheck is shared by every table below, so their notes are collected
                // together.
                var noteCheck = new NoteCheck();

                // allChroms is non-empty here because curvesChroms is. The filter keeps peaks of
                // every chromatogram whose date equals the newest AnalyseDate, which can be more
                // than one chromatogram when dates tie.
                var lastChromPeaks = DataPreparation.GetAllPeaks(allChroms, settings).Where(d => d.ChromDate == allChroms.Last().AnalyseDate).ToList();

                // Shapes for the sample peaks. They feed the coefficient, dependency, composition
                // and quality tables.
                var peakShapes = CalcFirstPart(calcPeaks, // пики хроматограмм пробы
                    gradPeaks, // пики хроматограмм градуировки
                    calc, // способ расчета
                    generalReference,
                    curvesChroms, // хроматограммы для градуировки 
                    lastChromPeaks
                );
                
                // Same first pass over the control-mixture peaks against the same calibration
                // peaks. These shapes feed only the stability-control wrappers.
                var peakShapesForStabControl = CalcFirstPart(controlGradPeaks, //пики хроматограмм контроля
                    gradPeaks, // пики хроматограмм градуировки
                    calc, // способ расчета
                    generalReference,
                    curvesChroms, // хроматограммы для градуировки 
                    lastChromPeaks
                );

                CombineHelper.AddSubSection(section,
                    OutputChromatograms(curvesChroms, Resources.CommonCalibrationChromatograms, "GradChr"), settings, _calcName,
                    Resources.CommonCalibrationChromatograms);

                //Паспортные концентрации
                if (settingsGost.PassportGradTableShow)
                {
                    // Passport concentrations are gathered from the calibration peaks. Shapes
                    // receive them only when this table is enabled and is actually built.
                    var pasportWrappers = CreatePasportWrappers(gradPeaks, curvesChroms);
                    if (pasportWrappers.Count > 0)
                    {
                        var tablePasport = GetPasportReportTable(pasportWrappers, curvesChroms, round);
                        if (tablePasport != null)
                        {
                            section.AddSubSection(GetPasportHeader(curvesChroms));
                            section.AddSubSection(tablePasport);
                            // Copies the passport concentrations by component name onto both shape
                            // lists. Names with no matching shape are ignored.
                            foreach (var pWP in pasportWrappers)
                            {
                                foreach (var pW in peakShapes)
                                {
                                    if (pWP.Name == pW.Name)
                                    {
                                        pW.PassportGradConcs = pWP.PassportGradConcs;
                                    }
                                }
                                foreach (var pW in peakShapesForStabControl)
                                {
                                    if (pWP.Name == pW.Name)
                                    {
                                        pW.PassportGradConcs = pWP.PassportGradConcs;
                                    }
                                }
                            }
                        }
                    }
                }

                // These flags are set only inside enabled table branches. If either table is
                // switched off, the "no control components" message cannot appear.
                var gradCoefFirstNoControlForDependenciesComp = false;
                var gradCoefSecondNoControlForDependenciesComp = false;

                //Градуировочные коэффициенты, принятые в расчетах
                if (settingsGost.AcceptGradCoeffsTableShow)
                {
                    var tableCalAcceptCoeffs = GetCalibrationCoefsReportTable(peakShapes, curvesChroms, round, noteCheck);
                    section.AddSubSection(tableCalAcceptCoeffs);
                    // An empty coefficient table means no component was selected for control.
                    if (tableCalAcceptCoeffs.Table.Count == 0)
                        gradCoefFirstNoControlForDependenciesComp = true;
                }
                
                //Таблица зависимости градуировочных коэффициентов от выбранной хроматограммы градуировки
                if (settingsGost.GradDependenciesTableShow)
                {
                    // Returns whether the per-chromatogram (dynamic) dependency table is worth
                    // printing. The mode check below can still turn it off.
                    var needPrintDynamicTable = PrepareForTableGradDependencies(peakShapes, round);
                    
                    var needPrintExt = false;
                    // The extended layout is used only when more than one shape is controlled for
                    // the sulfur coefficient.
                    if (peakShapes.Where(n => n.ControlToCalcSulfurK).ToList().Count > 1)
                        needPrintExt = true;
                    
                    var is2024 = false;
                    if (calc == Mi2024CalculateType.GradControl)
                    {
                        // In GradControl mode, if every controlled shape has exactly one equation,
                        // the dynamic table is suppressed. All() on an empty set is true, so
                        // having no controlled shapes also suppresses it.
                        if (peakShapes.Where(c => c.ControlToCalcK | c.ControlToCalcSulfurK).All(c => c.Equations.Count == 1))
                            needPrintDynamicTable = false;
                        is2024 = true;
                    }

                    var tableGradDependencies = GetTableGradDependenciesReportTable(
                        peakShapes, needPrintDynamicTable, is2024, needPrintExt);
                    
                    // A null table counts as "nothing controlled" for the message check below.
                    if (tableGradDependencies != null) section.AddSubSection(tableGradDependencies);
                    else gradCoefSecondNoControlForDependenciesComp = true;
                    
                }

                // Both tables were shown and both came out empty.
                if (gradCoefFirstNoControlForDependenciesComp && gradCoefSecondNoControlForDependenciesComp)
                {
                    section.Messages.AddCell(Resources.Mi2024NoControlComponents, "R");
                }

                // Composition mode only, which needs a real sample chromatogram (see the forcing
                // to GradControl above).
                if (calc == Mi2024CalculateType.Composition)
                {
                    var less32Components = new List<string>();
                    var noRange10PerComponents = new List<string>();
                    var uncertCalcSettings = new List<string>();
                    var controlStabilityWrappers = new List<GradStabilityControlWrMainn>();
                    // The three string lists are filled here and used later by the
                    // normalized-composition table. needControlStability is false, so
                    // controlStabilityWrappers is not replaced by this call.
                    peakShapes = CalcSecondPart(peakShapes, generalReference, settingsGost, less32Components,
                        noRange10PerComponents, uncertCalcSettings, targetChromatograms, data,
                        ref controlStabilityWrappers, false);
                    // Control shapes get throw-away warning lists. With needControlStability true,
                    // this call is the one that fills controlStabilityWrappers through the ref
                    // parameter.
                    peakShapesForStabControl = CalcSecondPart(peakShapesForStabControl, generalReference,
                        settingsGost, new List<string>(), new List<string>(),
                        new List<string>(), controlChroms, data,
                        ref controlStabilityWrappers, true);

                    // With control chromatograms, the stability table is built from the wrappers.
                    // Without them but with the control enabled, the else branch emits the
                    // chromatogram subsection and an empty table form.
                    if (settingsGost.StableGradControl & controlChroms.Count > 0)
                    {
                       CombineHelper.AddSubSection(section,
                            OutputChromatograms(controlChroms, Resources.Mi2024TableGSOSampleCheck, ControlStableGradConst),
                            settings, _calcName,
                            Resources.Mi2024TableGSOSampleCheck);

                        var tableControlStableGrad = GetTableControlStableGradReportTable(controlStabilityWrappers,
                            round, noteCheck);
                        section.AddSubSection(tableControlStableGrad);
                    }
                    else if (settingsGost.StableGradControl)
                    {
                        //для таблицы G47
                        CombineHelper.AddSubSection(section,
                            OutputChromatograms(controlChroms, Resources.Mi2024TableGSOSampleCheck, ControlStableGradConst),
                            settings, _calcName,
                            Resources.Mi2024TableGSOSampleCheck);
                        section.AddSubSection(GetTableControlStableGradReportTable());
                    }
                    
                    // Read from the settings again with a default of true, under the key that is
                    // shared with the resolution constant.
                    if (CombineBase.GetValue(settings.Calculations, _calcName, Mi2024IsNeedCalcResolutionConst, true))
                    {
                        // Any exception in the resolution part is discarded, so the report
                        // continues without the resolution table.
                        try
                        {
                            // начало хроматограммы
                            var data_Chromatogram = MiPreliminaryWork(data, calcPeaks);
                            
                            // для создания Таблицы G48
                            var chromNums = targetChromatograms.OrderBy(d => d.AnalyseDate).ToList();
                            
                            //все пики хроматограммы ХТ разделение
                            var peakShapesMi = MiCreateWrappersAndFindResolution(calcPeaks, data_Chromatogram, chromNums[0].Number);
                            
                            // Carries each sample shape's sulfur-control flag onto the resolution
                            // wrapper with the same name, for use by the resolution table.
                            foreach (var pS in peakShapes)
                            {
                                foreach (var pSM in peakShapesMi)
                                {
                                    if (pS.Name == pSM.Name)
                                    {
                                        pSM.ControlToCalcSulfurK = pS.ControlToCalcSulfurK;
                                    }
                                }
                            }
                            
                            // таблица G48
                            var tableMiPeakResolution = MiPeakResolutionReport(peakShapesMi, round, noteCheck);

                            // A null result means there is nothing to show, and no subsection is
                            // added.
                            if (tableMiPeakResolution != null)
                            {
                                section.AddSubSection(tableMiPeakResolution);
                            }
                        }
                        catch (Exception)
                        {

                        }
                    }
                    
                    //Индивидуальный состав образца
                    if (settingsGost.NormSampleCompTableShow)
                    {
                        // Uses the warning lists filled by the first CalcSecondPart call.
                        var tableNormSampleSum = GetTableNormSampleReportTable(peakShapes, round, less32Components,
                            noRange10PerComponents, uncertCalcSettings, targetChromatograms, noteCheck);
                        section.AddSubSection(tableNormSampleSum);
                    }
                    
                    //Таблица в Оперативном контроле
                    if (settingsGost.QualityControlTableShow)
                    {
                        // Each shape is loaded from Table2 with index 2 before the quality-control
                        // table reads them.
                        foreach (var pS in peakShapes)
                        {
                            GetDataFromTable(pS, Table2, 2, generalReference);
                        }
                        var TableQualityControl = QualityControlReportTable(peakShapes, round, settingsGost.QualityControl, noteCheck);
                        section.AddSubSection(TableQualityControl);
                    }
                }

                // Сбор результатов (каждая строчка результат на каждый пик)
				var finalResults = new List<PeakWrapper>();
				// For each shape, only the first sample peak with the same name receives the
				// result. Shapes with no matching sample peak are skipped, for example shapes
				// built from calibration peaks in GradControl mode.
				foreach (var pS in peakShapes) 
                {
					var finalResult = calcPeaks
                        .Where(n => n.Name == pS.Name).FirstOrDefault();
                    if (finalResult == null)
                        continue;
                    
                    // Both molar concentration fields get the same value and the same
                    // expanded-uncertainty delta.
                    finalResult.ConcMolar.Value = pS.MolarConc;
                    finalResult.ConcMolar2.Value = pS.MolarConc;
                    finalResult.ConcMolar.Delta = pS.ExtendedUncertDelta;
                    finalResult.ConcMolar2.Delta = pS.ExtendedUncertDelta; 
                    finalResults.Add(finalResult);
				}
				
				// Results are stored under this calculation's name. In test mode the peaks are
				// also dumped for checking.
				data.AddAllPeaksResult(_calcName, finalResults);
				CombineBase.OutputTestData(data, settings.IsTestMode, data.AllPeaks, Id, "");
            }
            else
            {
                // The section keeps its header and this error, but no tables.
                section.Messages.AddCellError(Resources.Mi2024NoGradChroms);
                return section;
            }
            
            return section;
        }

        /// <summary>
        /// Первая часть расчета
        /// </summary>
        public static List<PeakShape> CalcFirstPart(
            List<PeakWrapper> allPeaks, //пики хроматограмм пробы
            List<PeakWrapper> gradPeaks, //пики хроматограмм градуировки 
            Mi2024CalculateType calc, // способ расчета
            ReferencePackage reference,
            List<Chromatogram.Model.Chromatogram> gradChroms, //хроматограммы для градуировки 
            List<PeakWrapper> lastChromPeaks
        )
        {
            // Shapes are built from the given peaks. In GradControl mode with no such peaks, the
            // calibration peaks supply the component list instead.
            var peaksShapes = CreatePeaksShapes(allPeaks);

            if (calc == Mi2024CalculateType.GradControl & peaksShapes.Count == 0)
                peaksShapes = CreatePeaksShapes(gradPeaks);

            // The order matters. Reference flags are set first, then calibration peaks are
            // attached, then the sulfur-control flags, and only then are the coefficients computed
            // from the attached data.
            peaksShapes = CheckTables(peaksShapes, reference); //добавления таблиц и проставления флажков согласно основного решения
            peaksShapes = AddGradPeaksToShapes(peaksShapes, gradPeaks); // добавить хроматограммы градуировки к пикам пробы

            peaksShapes = IsSulfurControlCheck(peaksShapes, reference);

            peaksShapes = CalcK(peaksShapes);

            // Placeholder with an empty name, used when no n-butane synonym is found. If several
            // shapes match, the last one wins.
            var hydrocarbonPeakShape = new PeakShape();
            hydrocarbonPeakShape.Name = "";
            
            foreach (var pS in peaksShapes)
            {
                if (CombineBase.IsRefSynonim (reference, "н-бутан", pS.Name))
                {
                    hydrocarbonPeakShape = pS;
                }
            }
            
            // Hydrocarbon coefficients are derived using the n-butane shape's coefficient.
            peaksShapes = CalcKHydrocarbon(peaksShapes, hydrocarbonPeakShape);

            // Collected by CalcKSulfurs but not returned, so these warnings stay local to this
            // call.
            var noControl = new List<string>(); // для предупреждения, если серовос. нет на ГСО
            peaksShapes = CalcKSulfurs(peaksShapes, noControl);
            
            return peaksShapes;
        }

        /// <summary>
        /// Вторая часть расчета
        /// </summary>
        public static List<PeakShape> CalcSecondPart(List<PeakShape> peaksShapes, 
            ReferencePackage reference, Mi2024Settings settingsGost,
            List<string> less32Components, //Недостоверно определённые объемные доли компонентов
            List<string> noRange10PerComponents, //Для компонентов с МОлярной массой 32 и более, где не указан диапазон 10±10
            List<string> uncertCalcSettings, //Параметры расчёта неопр.
            List<Chromatogram.Model.Chromatogram> calcChroms, //хроматограммы пробы
            CombineData data,
            ref List<GradStabilityControlWrMainn> controlStabilityWrappers,
            bool needControlStability
        )
        {
            //Перезадаение полей пиков для расчета и выбор уравнения
            peaksShapes = PrepareToCalc(peaksShapes, reference);
            // Filled by NonNormalizedMolarsCalc and dropped when this method returns.
            var chosenCalibrationFactorRangeComp = new List<string>();
            //Расчет мольных долей
            peaksShapes = NonNormalizedMolarsCalc(peaksShapes, chosenCalibrationFactorRangeComp);
            
            // Per-chromatogram sums keyed by a double chromatogram key, filled by
            // GetPPFDAndUndetectedSum215 from the shapes and calcChroms.
            var sumPPFD_perChrom = new Dictionary<double, double>();
            var undetectedSum215_per_Chrom = new Dictionary<double, double>();
            GetPPFDAndUndetectedSum215(peaksShapes, sumPPFD_perChrom, undetectedSum215_per_Chrom, calcChroms);
            
            //Расчет нормированных концентраций и занижения расчетного количества вещества с iC5 до Не
            peaksShapes = NormalizedMolarsCalc(peaksShapes, sumPPFD_perChrom, undetectedSum215_per_Chrom);
            var isAverageWithoutZero = DataPreparation.IsAverageWithoutZero;
            // With IsAverageWithoutZero, only positive sums are averaged. Example: {2, 0, 4} gives
            // 6/2 = 3 instead of 6/3 = 2. If nothing is positive or the dictionary is empty, the
            // result is 0/0 = NaN.
            var avgPPFDChoromsSumm = isAverageWithoutZero
                ? sumPPFD_perChrom.Values.Where(n => n > 0).Sum() / sumPPFD_perChrom.Values.Where(n => n > 0).ToList().Count
                : sumPPFD_perChrom.Values.Sum() / sumPPFD_perChrom.Values.Count();
            var avg_undetectedSum215_per_Chrom = isAverageWithoutZero
                ? undetectedSum215_per_Chrom.Values.Where(n => n > 0).Sum() / undetectedSum215_per_Chrom.Values.Where(n => n > 0).ToList().Count
                : undetectedSum215_per_Chrom.Values.Sum() / undetectedSum215_per_Chrom.Values.Count();
	        // A NaN undetected-sum average is replaced by 0 before it enters the weighted
	        // averages.
	        if (double.IsNaN(avg_undetectedSum215_per_Chrom))
	        {
	            avg_undetectedSum215_per_Chrom = 0;
	        }
            //Расчет средневзвешенных значений
            peaksShapes = NormalizedAveragesMolarsCalc(peaksShapes, isAverageWithoutZero, avgPPFDChoromsSumm, avg_undetectedSum215_per_Chrom);
            
            // Only the control-mixture pass attaches calibration data and rebuilds the stability
            // wrappers, with the rounding from settingsGost.
            if (needControlStability)//для контроля качества
            {
                peaksShapes = AddGraduationData(peaksShapes, data);
                controlStabilityWrappers = MakeGradStabControlWrapper(peaksShapes, reference, settingsGost.Round);
            }
            
            // Определяем пороговые значение достоверности определения мольных долей компонентов
            peaksShapes = CheckTablesTZ(peaksShapes, reference);
            
            //Расчет неопределенности
            peaksShapes = CalcUncert(peaksShapes, uncertCalcSettings, settingsGost.UncertaintyOMR);

            //Расчет нормированяых результатов Сумм
            peaksShapes = CalcNormSample(peaksShapes, isAverageWithoutZero,
                 less32Components, noRange10PerComponents);

            // Shapes now carry averages, uncertainty and normalized sums. GetReportSection uses
            // MolarConc and ExtendedUncertDelta for the final results.
            return peaksShapes;
        }
        
        /// <summary>
        /// Корректировка на долю воздуха
        /// </summary>
        private static List<PeakWrapper> Mi2024AirCorrectionNew(
            CombineData data,
            List<PeakWrapper> calcPeaks,
            ReferencePackage reference
        )
        {
            // One record per package chromatogram, all areas starting at 0. A chromatogram without
            // an O2 peak keeps O2 at 0, so its N2 area is left unchanged.
            var correction = new List<CorrectionCalc>();
            foreach (var chrom in data.Package.AllChromatograms.ToList())
            {
                correction.Add(new CorrectionCalc
                {
                    ChromId = chrom.GetId(),
                    O2CurrentArea = 0,
                    O2ChangedArea = 0,
                    N2CurrentArea = 0,
                    N2ChangedArea = 0,
                });
            }
            // Finds the O2 and N2 areas by reference synonym within each chromatogram. If several
            // peaks match, the last one wins.
            foreach (var c in correction)
            {
                foreach (var peak in calcPeaks)
                {
                    if (c.ChromId == peak.ChromId)
                    {
                        if (CombineBase.IsRefSynonim(reference, "O2", peak.Name))
                        {
                            c.O2CurrentArea = peak.Area;
                        }
                        if (CombineBase.IsRefSynonim(reference, "N2", peak.Name))
                        {
                            c.N2CurrentArea = peak.Area;
                        }
                    }
                }
                // N2 area minus 3.73 times the O2 area, while O2ChangedArea stays 0. Example: N2
                // 100, O2 10 gives 62.7, and the O2 area becomes 0.
                c.N2ChangedArea = c.N2CurrentArea - c.O2CurrentArea * 3.73;
                // If the subtraction goes negative (N2 30, O2 10 gives -7.3), both areas keep
                // their original values and no correction is made.
                if (c.N2ChangedArea < 0)
                {
                    c.N2ChangedArea = c.N2CurrentArea;
                    c.O2ChangedArea = c.O2CurrentArea;
                }
            }
            // Applies the changed areas to the matching peaks in place.
            foreach (var peak in calcPeaks)
            {
                foreach (var c in correction)
                {
                    if (peak.ChromId == c.ChromId)
                    {
                        if (CombineBase.IsRefSynonim(reference, "O2", peak.Name))
                        {
                            peak.Area = c.O2ChangedArea;
                            
                            // O2 concentration is zeroed even when its area was restored in the
                            // fallback case.
                            peak.Conc.Value = 0;
                        }

                        if (CombineBase.IsRefSynonim(reference, "N2", peak.Name))
                        {
                            peak.Area = c.N2ChangedArea;
                            
                            // N2 concentration is recomputed from the new area through the peak's
                            // response function, divided by the peak volume.
                            peak.Conc.Value = peak.Function.ResponseToQuantity(peak.Area).Value / peak.Volume;
                        }
                    }
                }
            }

            // Returns the same list that was passed in, now modified.
            return calcPeaks;
        }
    }
}
