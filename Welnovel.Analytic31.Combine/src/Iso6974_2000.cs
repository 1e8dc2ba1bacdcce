/*
 * Builds one report section for a chromatographic gas-composition calculation and writes the
 * computed concentrations back onto the current chromatogram's peaks. GetReportSection drives
 * everything: after a DLL hash check it reads the settings, turns calibration, control-gas and
 * sample peaks into per-component PeakKNew records with GetPeaksWrappers, flags outlying responses
 * with one of the EjectionCheck variants and fits calibration polynomials in GetKoeffs.
 * PreProcessing then copies each component's fit, working range and control-gas data onto the
 * sample records. CalcComposition turns them into raw and normalized concentrations with
 * uncertainties through CalcFunc, CalcVarianceNew, CalcSmse2 and ContinueCalcMethod. The table
 * builders only format those records, so they must run after the calculations whose fields they
 * print, and the static _calcName is overwritten on every call.
 */
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.Combine.Base;
using Welnovel.Analytic31.Combine.Properties;
using Welnovel.Chromatogram.Model;
using Welnovel.ReportHelper;
using Welnovel.Reference.Helpers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Welnovel.Analytic31.Combine.Calculations
{
    using Chromatogram = Welnovel.Chromatogram.Model.Chromatogram;

    /// <summary>
    /// Every member is static, so the class keeps no per-instance state; PeakKNew records are
    /// created and changed within a single GetReportSection call chain.
    /// </summary>
    public class Iso6974_2000
    {
        /// <summary>
        /// Identifier written into the default settings and passed to OutputTestData as its key.
        /// </summary>
        public const String Id = "Iso6974_2000";
        /// <summary>
        /// Expected hash passed with DllName to CombineHelper.Md5Hash; when the returned Key is
        /// false, GetReportSection stops and reports only the returned message.
        /// </summary>
        public const String HashSigned = "58a759212161cdcc397b3a4adfac85ae";
        public const String DllName = "Calculation.ISO6974_GOST31371P1.dll";
       
        /// <summary>
        /// Parameter names shared by DefaultSettings and the CombineBase.GetValue lookups in
        /// GetReportSection; a name changed in one place but not the other breaks the link between
        /// the stored setting and its lookup.
        /// </summary>
        private const String CommonCalculationConst = "CommonCalculation";
        private const String Iso6974ConfidenceProbabilityConst = "Iso6974ConfidenceProbability";
        private const String Iso6974CheckingOutliersCriteriaConst = "Iso6974CheckingOutliersCriteria";
        private const String Iso6974ChromsGsoConst = "Iso6974ChromsGso";
        private const String Iso6974MeasurementsConst = "Iso6974Measurements";
        private const String Iso6974RegressionChromsConst = "Iso6974RegressionChroms";
        private const String Iso6974UnitsConst = "Iso6974Units";
        private const String Iso6974MeasurementsResultsTableConst = "Iso6974MeasurementsResultsTable";
        /// <summary>
        /// Public key of the Extra that carries each sample component's absolute uncertainty (Uabs)
        /// on the result peaks.
        /// </summary>
        public const String OtherCalcUExtConst = "OtherCalcUExt";

        /// <summary>
        /// Set at the start of every GetReportSection call and used there as the key for settings
        /// lookups, the section name and result storage.
        /// </summary>
        private static String _calcName;

        /// <summary>
        /// Builds the factory settings for this calculation. Some values differ from the defaults
        /// GetReportSection passes to its lookups: rounding there is F3 rather than F4, and the
        /// calculation type is RegressionMnk rather than CompositionGgp.
        /// </summary>
        public static CalculationSettings DefaultSettings ()
        {
            return new CalculationSettings { Id = Id, Version = 9, IsActive = true, IsEnabled = true,
                Parameters = new System.Collections.ObjectModel.ObservableCollection<Parameter> {
                    new Parameter { Name = CommonCalculationConst, Value = Iso6974CalculateType.CompositionGgp },
                    new Parameter { Name = Iso6974RegressionChromsConst, Value = "", Action = ActionId.ChooseChromatogram, IsLock = true },
                    new Parameter { Name = Iso6974ChromsGsoConst, Value = "", Action = ActionId.ChooseChromatogram, IsLock = true },
                    new Parameter { Name = Iso6974CheckingOutliersCriteriaConst, Value = Iso6974CheckingOutliersCriteria.Grubbs1 },
                    new Parameter { Name = Iso6974MeasurementsConst, Value = Iso6974Measurements.Equal },
                    new Parameter { Name = "Gost31369AirCorrection", Value = Gost31369AirCorrection.NoCorrection },
                    new Parameter { Name = Iso6974UnitsConst, Value = ConcUnit.Percent },
                    new Parameter { Name = Iso6974ConfidenceProbabilityConst, Value = Iso6974ConfidenceProbability.Value95 },
                    new Parameter { Name = "CommonRounding", Value = "F4", Action = ActionId.StrID, IsLock = true },
                    new Parameter { Name = Iso6974MeasurementsResultsTableConst, Value = true },
                    new Parameter { Name = "CommonNewPdfPage", Value = true }
                } };
        }

        /// <summary>
        /// Runs the whole calculation and returns the report section. The calibration branch needs
        /// more than one regression chromatogram; the sample branch further needs RegressionMnk, at
        /// least one control-gas chromatogram and a package chromatogram whose Number is not 0.
        /// Each missing prerequisite adds a message subsection instead of results, and the section
        /// is still returned.
        /// </summary>
        public static ReportSection GetReportSection (CombineData data, CombineSettings settings, String calcName)
        {
            _calcName = calcName;

            KeyValuePair<Boolean, Cell> dllHash = CombineHelper.Md5Hash(DllName, HashSigned);

            // The first subsection gets its own Messages so that a hash failure has somewhere to
            // go before any other subsection exists.
            ReportSection result = new ReportSection { Name = CombineHelper.GetName(_calcName),
                IsNewPdfPage = CombineBase.IsNewPage(settings.Calculations, _calcName),
				SubSections = new List<ReportSubSection> {
                    new ReportSubSection { Messages = new Cells () } }, Messages = new Cells () };

            // On a hash mismatch the method returns before the settings table, the error
            // collection and the test-data output.
            if (!dllHash.Key) {
                result.SubSections?.FirstOrDefault ()?.Messages.AddCellError (dllHash.Value.Value?.ToString());
                return result;
            } 

            // The last argument of each lookup sets both the result type and the default value.
            var iso6974ConfidenceProbability = CombineBase.GetValue(settings.Calculations, _calcName, Iso6974ConfidenceProbabilityConst, Iso6974ConfidenceProbability.Value95);
            ConcUnit iso6974Units = CombineBase.GetValue(settings.Calculations, _calcName, Iso6974UnitsConst, ConcUnit.Percent);
            Iso6974CheckingOutliersCriteria iso6974CheckingOutliersCriteria = CombineBase.GetValue(settings.Calculations, _calcName, Iso6974CheckingOutliersCriteriaConst, Iso6974CheckingOutliersCriteria.Grubbs1);
            // A .NET numeric format string applied to numbers in the tables; it becomes "R" when
            // settings.IsNotRound is set.
            String commonRounding = CombineBase.GetValue(settings.Calculations, _calcName, "CommonRounding", "F3");
            Iso6974CalculateType commonCalculation = CombineBase.GetValue(settings.Calculations, _calcName, CommonCalculationConst, Iso6974CalculateType.RegressionMnk);
            var gost31369AirCorrection = CombineBase.GetValue(settings.Calculations, _calcName, "Gost31369AirCorrection", Gost31369AirCorrection.NoCorrection);
            // True when the stored option's numeric value is 0. It becomes equallyPredef in
            // CalcComposition, where true averages the responses of a series and false weights
            // each injection by its own variance.
            bool iso6974Measurements = 0 == (int)CombineBase.GetValue(settings.Calculations, _calcName, Iso6974MeasurementsConst, Iso6974Measurements.Equal);
            Boolean iso6974MeasurementsResultsTable = CombineBase.GetValue(settings.Calculations, _calcName, Iso6974MeasurementsResultsTableConst, true);

            var regressionChromatograms = CombineBase.GetAdditionalChromatograms (settings.Calculations, data, _calcName, Iso6974RegressionChromsConst);
			// Every chromatogram in the package counts as a sample run here; the current
			// chromatogram is singled out later by its Id.
			var chsCalc = data.Package.AllChromatograms.ToList ();
            List<Chromatogram> chsGsos = CombineBase.GetAdditionalChromatograms (settings.Calculations, data, _calcName, Iso6974ChromsGsoConst);
            // At least two regression chromatograms are needed for a calibration; otherwise only a
            // message subsection is added.
            if (regressionChromatograms.Count > 1)
            {

                // The settings table leaves out the two chromatogram-list parameters, which are
                // reported as file-name tables instead.
                result.AddSubSection (CombineHelper.GetCalculationSettingsForReport (settings, _calcName, new[] { Iso6974RegressionChromsConst, Iso6974ChromsGsoConst }));
                // With "R", table builders print unrounded values: some call ToString() directly,
                // others pass "R", the round-trip format of .NET.
                if (settings.IsNotRound) {
                    commonRounding = "R";
                }

                // Peaks of the calibration chromatograms, which feed the polynomial fit.
                List<PeakWrapper> gradPeaks = DataPreparation.GetAllPeaks (regressionChromatograms, settings).ToList ();
                // Despite the names, gsoPeaks holds the peaks of the package's sample
                // chromatograms, and gsoPeaksPeaks holds the control-gas peaks.
                List<PeakWrapper> gsoPeaks = DataPreparation.GetAllPeaks (chsCalc, settings).ToList ();
                List<PeakWrapper> gsoPeaksPeaks = DataPreparation.GetAllPeaks (chsGsos, settings).ToList ();

                // The earliest calibration run by AnalyseDate supplies the chromatogram Number
                // whose peak OrdinalNumber becomes each component's SequenceNumber, which orders
                // the component tables; a count above 1 guarantees the element exists.
                int firstChromNumberForSeqNumber = regressionChromatograms.OrderBy(d => d.AnalyseDate).ToList()[0].Number;

                // The order matters: GetPeaksWrappers groups responses by component and level and
                // sorts each level by area, EjectionCheck relies on that sort, and GetKoeffs then
                // fits the calibration. EjectionCheck only flags levels, and the fit still uses
                // every response.
                List<PeakKNew> peaksGrad = GetPeaksWrappers (gradPeaks, firstChromNumberForSeqNumber);
                peaksGrad = EjectionCheck (iso6974CheckingOutliersCriteria, peaksGrad);
                peaksGrad = GetKoeffs (peaksGrad);
                
                CombineHelper.AddSubSection(result, OutputChromatograms (regressionChromatograms, Resources.Iso6974ChromatogarmsForEquation, "GradChr"), settings, _calcName, Resources.Iso6974ChromatogarmsForEquation);
                // Calibration table with certified concentrations, uncertainties and outlier
                // statistics per level.
                ReportSubSection concsTableGrad = ComponentsConcTable (peaksGrad, commonRounding, Resources.Iso6974EquationCoeffsConc, "GradConc", iso6974CheckingOutliersCriteria, true, iso6974Units);
                if(concsTableGrad != null) {
                    result.AddSubSection (concsTableGrad);
                }
                // Lists the fitted K0..K3 for each component, with '-' for terms the fit dropped.
                ReportSubSection equationTable = EquationTableNew (peaksGrad, commonRounding);
                if(equationTable != null) {
                    result.AddSubSection (equationTable);
                }

                // Other calculation types end after the calibration tables.
                if (commonCalculation == Iso6974CalculateType.RegressionMnk) {
                    if (chsGsos.Count > 0) {

                        // No sequence number is passed, so these records keep SequenceNumber 0,
                        // and the stable OrderBy in the tables leaves them in first-seen order.
                        List<PeakKNew> gsoPeaksWrappers = GetPeaksWrappers (gsoPeaksPeaks);
						gsoPeaksWrappers = EjectionCheck (iso6974CheckingOutliersCriteria, gsoPeaksWrappers);

                        CombineHelper.AddSubSection (result, OutputChromatograms (chsGsos, Resources.Iso6974ChromsGso, "CtrlChr"), settings, _calcName, Resources.Iso6974ChromsGso);

                        ReportSubSection componentsGso = ComponentsConcTable(gsoPeaksWrappers, commonRounding, Resources.Iso6974GsoCompositionHeader, "IndCompCs", iso6974CheckingOutliersCriteria, true, iso6974Units);
                        if(componentsGso != null) {
                            result.AddSubSection(componentsGso);
                        }

                        // A package chromatogram Number of 0 is treated as no sample chosen.
                        if (data.Package.Chromatogram.Number != 0)
                        {
                            List<PeakKNew> calcPeaksWrappers = GetPeaksWrappers (gsoPeaks);
							calcPeaksWrappers = EjectionCheck (iso6974CheckingOutliersCriteria, calcPeaksWrappers);

                            CombineHelper.AddSubSection (result, OutputChromatograms (chsCalc, Resources.Iso6974SampleChroms, "CalcChr"), settings, _calcName, Resources.Iso6974SampleChroms);

                            // needConcUncert false drops the concentration and uncertainty columns
                            // from the sample table.
                            ReportSubSection componentsK = ComponentsConcTable (calcPeaksWrappers, commonRounding, "", "AddCalcInConc", iso6974CheckingOutliersCriteria, false, iso6974Units);
                            if(componentsK != null) {
                                result.AddSubSection (componentsK);
                            }

                            // Must run before GetPeaksWithStandart and CalcComposition: it gives
                            // the sample records their calibration fit, working range, control-gas
                            // data and relative coefficients.
                            calcPeaksWrappers = PreProcessing(calcPeaksWrappers, peaksGrad, gsoPeaksWrappers, gradPeaks, gsoPeaks, chsCalc);

                            // Filled by GetPeaksWithStandart with warnings about inconsistent
                            // standards or coefficients, then printed under that table.
                            List<string> peaksWithStandardMessages = new List<string>();

                            ReportSubSection peaksWithStandardSubsection = PeaksWithStandartTable(GetPeaksWithStandart(calcPeaksWrappers, gsoPeaks, peaksWithStandardMessages), peaksWithStandardMessages);
                            if(peaksWithStandardSubsection != null) {
                                result.AddSubSection(peaksWithStandardSubsection);
                            }

                            // The control-gas record count acts as a switch: with zero records, no
                            // concentrations are computed and every XStar stays 0.
                            calcPeaksWrappers = CalcComposition(calcPeaksWrappers, iso6974Measurements, iso6974Units, gost31369AirCorrection, gsoPeaksWrappers.Count);

                            // The intermediate XStar/SxStar/X/Sx table is optional; the
                            // composition table below is added on this path in any case.
                            if(iso6974MeasurementsResultsTable) {
                                ReportSubSection measurementsResultsTableSubsection = MeasurementsResultsTable(calcPeaksWrappers, commonRounding, iso6974Units);
                                if(measurementsResultsTableSubsection != null) {
                                    result.AddSubSection(measurementsResultsTableSubsection); 
                                }
                            }

                            ReportSubSection gasCompositionTableSubsection = GasCompositionTable (calcPeaksWrappers, commonRounding, iso6974Units);
                            if(gasCompositionTableSubsection != null) {
                                result.AddSubSection(gasCompositionTableSubsection); 
                            }

                            // Peaks are fetched again from the package and filtered to the current
                            // chromatogram by Id; these are the objects that receive the results
                            // and are stored with AddAllPeaksResult.
                            List<PeakWrapper> calcNotGradPeaks = DataPreparation.GetAllPeaks(data.Package.AllChromatograms.ToList(), settings).ToList();
                            List<PeakWrapper> calcOnlyPeaks = new List<PeakWrapper>();
                            calcNotGradPeaks = calcNotGradPeaks.Where(p => p.ChromId == data.Package.Chromatogram.Id).ToList();

                            foreach (var cpk in calcPeaksWrappers) {
                                // Matching is by component name; a component absent from the
                                // current chromatogram gets no result.
                                var calcNotGradPeak = calcNotGradPeaks.Where(n => n.Name == cpk.Name).FirstOrDefault();
                                if (calcNotGradPeak == null) {
                                    continue;
                                }
                                // Conc and Conc2 receive the value before normalization with its
                                // uncertainty SxStar; ConcMolar and ConcMolar2 receive the
                                // normalized X with SX.
                                calcNotGradPeak.Conc.Value = cpk.XStar;
                                calcNotGradPeak.Conc2.Value = cpk.XStar;
                                calcNotGradPeak.Conc.Delta = cpk.SxStar;
                                calcNotGradPeak.Conc2.Delta = cpk.SxStar;
                                calcNotGradPeak.ConcMolar.Value = cpk.X;
                                calcNotGradPeak.ConcMolar2.Value = cpk.X;
                                calcNotGradPeak.ConcMolar.Delta = cpk.SX;
                                calcNotGradPeak.ConcMolar2.Delta = cpk.SX;

                                // Uabs is attached through AddOrSet as an Extra keyed by
                                // OtherCalcUExtConst in the OtherCalc group.
                                calcNotGradPeak.Extras.AddOrSet(new Extra () { Key = OtherCalcUExtConst, Group = "OtherCalc", Value = cpk.Uabs });
                                calcOnlyPeaks.Add(calcNotGradPeak);
                            }

                            // Only peaks that matched a calculated component are stored as this
                            // calculation's results.
                            data.AddAllPeaksResult(_calcName, calcOnlyPeaks);
                        } else
                        {
                            ReportSubSection sampleChroms = new ReportSubSection () { Name = Resources.Iso6974SampleChroms };
                            sampleChroms.Messages.AddCell (Resources.Iso6974SampleChromsNotSelected, "R");
                            result.AddSubSection (sampleChroms);
                        }
                    } else
                    {
                        // Without control-gas chromatograms the sample branch is skipped and only
                        // a message subsection is added.
                        ReportSubSection gsoChroms = GsoCghromsNotChosen ();
                        result.AddSubSection (gsoChroms);
                    }
                }
            } else
            {
                ReportSubSection gradChroms = OghCghromsNotChosen ();
                result.AddSubSection(gradChroms);
            }

            // Reached on every path except the early hash-failure return.
            CombineHelper.AddErrors2ReportSection (data, _calcName, result, true);
            // Test-data output receives data.AllPeaks, not just calcOnlyPeaks.
            CombineBase.OutputTestData(data, settings.IsTestMode, data.AllPeaks, Id, String.Empty);

            return result;
        }

        /// <summary>
        /// Evaluates a calibration polynomial at d, where coeffs[i] multiplies d to the power i.
        /// Types 0 to 5 read fixed slots and so need a four-element list; for example type 3 with
        /// coefficients 1, 2, 0.5 at d = 2 gives 0.5·4 + 2·2 + 1 = 7.
        /// </summary>
        private static double CalcFunc (Int32 funcType, Double d, List<Double> coeffs)
		{
        	double result;
			switch (funcType)
			{
				case 0: //линейная через ноль
					result = coeffs[1] * d; 
					break;
				case 1: //линейная с св.ч.
					result = coeffs[1] * d + coeffs[0]; 
					break;
				case 2: //квадратичная через ноль
					result = coeffs[2] * d * d + coeffs[1] * d; 
					break;
				case 3: //квадратичная с св.ч. 
					result = coeffs[2] * d * d + coeffs[1] * d + coeffs[0]; 
					break;
				case 4: //кубическая через ноль
					result = coeffs[3] * d * d * d + coeffs[2] * d * d + coeffs[1] * d; 
					break;
				case 5: //кубическая с св.ч. 
					result = coeffs[3] * d * d * d + coeffs[2] * d * d + coeffs[1] * d + coeffs[0]; 
					break;
				// Any other type, including the -1 left by GetPeaksWrappers when GetKoeffs
				// recognises no pattern, sums every non-NaN term: coefficients NaN, 0.01, NaN, NaN
				// at d = 300 give 3.
				default:
					result = 0; 
					for (int i = 0; i < coeffs.Count; i++)
						if (!Double.IsNaN(coeffs[i])) 
							result += coeffs[i] * Math.Pow(d, i);
					break;
			}
			return result;
		}

        /// <summary>
        /// Lists, for each sample component that has a Standard, the standard name and relative
        /// coefficient found on each of its peaks in calcPeaks. A warning is appended to
        /// peaksWithStandardMessages when any component shows more than one distinct standard or
        /// coefficient, and each warning is added at most once however many components disagree.
        /// </summary>
        private static List<PeaksWithStandart> GetPeaksWithStandart(List<PeakKNew> peaksCalc, List<PeakWrapper> calcPeaks, List<String> peaksWithStandardMessages)
        {
            List<PeaksWithStandart> peaksWithStandardList = new List<PeaksWithStandart>();

            bool isDifferentStandards = false;
            bool isDifferentCoefficients = false;

            foreach (var peakWrapper in peaksCalc) {
                if(peakWrapper.Standard != "") {
                    peaksWithStandardList.Add(new PeaksWithStandart() { Name = peakWrapper.Name, Values = new List<PeaksWithStandartValues>() });
                }
            }

            // One value entry is added per matching peak, so a component seen in three sample
            // chromatograms gets three rows.
            foreach (var peaksWithStandard in peaksWithStandardList) {
                foreach (var pw in calcPeaks) {
                    if(peaksWithStandard.Name == pw.Name) {
                        String standard = pw.Standard;
                        PeaksWithStandartValues peaksWithStandartValues = new PeaksWithStandartValues();
                        peaksWithStandartValues.Standard = standard;

                        // Only a TabularCalibrationFunction supplies a coefficient; any other
                        // function type is reported as 0.
                        TabularCalibrationFunction tabularFunction = pw.Function as TabularCalibrationFunction;
                        if(tabularFunction != null) {
                            peaksWithStandartValues.Coefficient = tabularFunction.K;
                        } else {
                            peaksWithStandartValues.Coefficient = 0;
                        }

                        peaksWithStandard.Values.Add(peaksWithStandartValues);
                    }
                }
            }

            foreach (var peaksWithStandard in peaksWithStandardList)
            {
                List<String> standarts = new List<String>();
                List<double> coefficients = new List<double>();

                foreach (var pm in peaksWithStandard.Values)
                {
                    standarts.Add(pm.Standard);
                    coefficients.Add(pm.Coefficient);
                }

                // Distinct uses exact equality, so coefficients 1.0 and 1.0000001 count as
                // different and raise the coefficient warning.
                standarts = standarts.Distinct().ToList();
                coefficients = coefficients.Distinct().ToList();

                if (standarts.Count > 1) {
                    isDifferentStandards = true;
                }

                if (coefficients.Count > 1) {
                    isDifferentCoefficients = true;
                }
            }

            if(isDifferentStandards) {
                peaksWithStandardMessages.Add(Resources.Iso6974DifferentStandards);
            }

            if(isDifferentCoefficients) {
                peaksWithStandardMessages.Add(Resources.Iso6974DifferentCoefficients);
            }

            return peaksWithStandardList;
        }

        /// <summary>
        /// Prepares sample records for CalcComposition. It copies the fit of the calibration record
        /// with the same name onto each sample record, derives a working range from calibration
        /// levels and sample limits, shares ranges between components and their standards, attaches
        /// control-gas series to single-level components, and puts the relative calibration
        /// coefficient into Coefficients[1] for components with a standard. A sample component
        /// without a calibration record keeps the NaN coefficients and FunctionType -1 from
        /// GetPeaksWrappers, apart from that Coefficients[1].
        /// </summary>
        private static List<PeakKNew> PreProcessing(List<PeakKNew> peaksCalc, List<PeakKNew> peaksWrK, List<PeakKNew> peaksGso, List<PeakWrapper> gradPeaks, List<PeakWrapper> calcPeaks, List<Chromatogram> chrsCALC)
        {
            foreach (PeakKNew peakCALC in peaksCalc) {
                foreach (PeakKNew peakGRAD in peaksWrK) {
                    if (peakCALC.Name == peakGRAD.Name) {
                       
                        // GradAndCalc marks that the component was found in both calibration and
                        // sample data.
                        peakCALC.GradAndCalc = true;

                        peakCALC.Coefficients = peakGRAD.Coefficients;
                        peakCALC.FunctionType = peakGRAD.FunctionType;
                        peakCALC.Degree = peakGRAD.Degree;

                        // The calibration responses, volumes and concentrations are each sorted
                        // ascending on their own and handed to the sample record as its ES series,
                        // which CalcSmse2 and the design matrix in CalcComposition read.
                        peakGRAD.Resps = peakGRAD.Resps.OrderBy(x => x).ToList();
                        peakCALC.ResponcesES = peakGRAD.Resps;
                        peakGRAD.Volumes = peakGRAD.Volumes.OrderBy(x => x).ToList();
                        peakCALC.VolumesES = peakGRAD.Volumes;
                        peakGRAD.Concs = peakGRAD.Concs.OrderBy(x => x).ToList();
                        peakCALC.ConcentrationsES = peakGRAD.Concs;

                        // The inverse normal matrix and degrees of freedom of the fit travel with
                        // the coefficients; ContinueCalcMethod later takes its Student coefficient
                        // from these degrees of freedom.
                        peakCALC.ftfObr = peakGRAD.ftfObr;
                        peakCALC._stepeneiSvobody = peakGRAD._stepeneiSvobody;

                        peakCALC.IsSingleLevelCalced = peakGRAD.IsSingleLevelCalced;
                    }
                }
            }

            List<PeakKNew> peaksCalcWithStandard = new List<PeakKNew>();
            foreach (PeakKNew peakCALC in peaksCalc) {
                if (peakCALC.Standard != "") {
                    peaksCalcWithStandard.Add(peakCALC);
                }

                // Working range for the component: the lower end is the larger of the smallest
                // calibration concentration and the largest nonzero MinLimit of the sample peaks,
                // and the upper end is the smaller of the largest calibration concentration and
                // the smallest nonzero MaxLimit.
                var concsStandardList   = new List<Double> ();
                var minConcList         = new List<Double> ();
                var maxConcList         = new List<Double> ();

                foreach (PeakWrapper pw in gradPeaks) {
                    if (peakCALC.Name == pw.Name) {
                        concsStandardList.Add(pw.ConcStandard.Value);
                    }
                }

                // Only integrable channels count, and zero limits are skipped.
                foreach (Chromatogram chr in chrsCALC) {
                    foreach (Channel channel in chr.Channels) {
                        if (channel.IsIntegrable) {
                            foreach (Peak peak in channel.Peaks) {
                                if (peakCALC.Name == peak.Name) {
                                    if (!peak.Concentration.MinLimit.IsZero(1e-15)) {
                                        minConcList.Add(peak.Concentration.MinLimit);
                                    }
                                    if (!peak.Concentration.MaxLimit.IsZero(1e-15)) {
                                        maxConcList.Add(peak.Concentration.MaxLimit);
                                    }
                                }
                            }
                        }
                    }
                }

                // Fallback entries keep Min and Max from throwing on empty lists; without sample
                // limits, Double.MinValue and Double.MaxValue let the calibration concentrations
                // decide the range.
                if (concsStandardList.Count == 0) {
                    concsStandardList.Add(Double.NaN);
                }
                if (minConcList.Count == 0) {
                    minConcList.Add(Double.MinValue);
                }
                if (maxConcList.Count == 0) {
                    maxConcList.Add(Double.MaxValue);
                }

                concsStandardList = concsStandardList.Distinct().ToList();
                minConcList = minConcList.Distinct().ToList();
                maxConcList = maxConcList.Distinct().ToList();

                // Example: calibration levels 1.0 and 5.0 with MinLimit 0.5 and MaxLimit 4.0 give
                // min1 1.0 and max1 0.5, so the lower end is 1.0; max2 5.0 and min2 4.0 give an
                // upper end of 4.0. When one side is zero the other is taken alone, and both zero
                // leave 0.
                Double min1 = concsStandardList.Min();
                Double max1 = minConcList.Max();
                Double newMinConc = 0.0;
                if (!min1.IsZero(1e-15) & !max1.IsZero(1e-15)) {
                    newMinConc = (min1 > max1) ? min1 : max1;
                } else if (min1.IsZero(1e-15)) {
                    newMinConc = max1;
                } else if (max1.IsZero(1e-15)) {
                    newMinConc = min1;
                }
                Double max2 = concsStandardList.Max();
                Double min2 = maxConcList.Min();
                Double newMaxConc = 0.0;
                if (!max2.IsZero(1e-15) & !min2.IsZero(1e-15)) {
                    newMaxConc = (max2 < min2) ? max2 : min2;
                } else if (max2.IsZero(1e-15)) {
                    newMaxConc = min2;
                } else if (min2.IsZero(1e-15)) {
                    newMaxConc = max2;
                }

                peakCALC.ExtraMinConc = newMinConc;
                peakCALC.ExtraMaxConc = newMaxConc;
            }

            // A component with a standard takes the range of the sample record named as its
            // standard, so both share one working range.
            foreach (PeakKNew peakCalc in peaksCalcWithStandard) {
                foreach (PeakKNew peak in peaksCalc) {
                    if (peakCalc.Standard == peak.Name) {
                        peakCalc.ExtraMinConc = peak.ExtraMinConc;
                        peakCalc.ExtraMaxConc = peak.ExtraMaxConc;
                    }
                }
            }

            // Writes each standard-linked record's range onto every record in peaksCalc with the
            // same name.
            foreach (PeakKNew peak in peaksCalc) {
                foreach (PeakKNew peakCalc in peaksCalcWithStandard) {
                    if (peak.Name == peakCalc.Name) {
                        peak.ExtraMinConc = peakCalc.ExtraMinConc;
                        peak.ExtraMaxConc = peakCalc.ExtraMaxConc;
                    }
                }
            }

            // Control-gas series are attached only to components whose sample peaks carry a single
            // concentration level (GsoConcsEqual); GsoConc and GSOUncertPredef take the first
            // control-gas value, or 0 for an empty list.
            if (peaksGso.Count > 0) {
                foreach (PeakKNew peaksCalced in peaksCalc) {
                    foreach (PeakKNew peaksBad in peaksGso)
                    {
                        if (peaksCalced.Name == peaksBad.Name && peaksCalced.GsoConcsEqual) {
                            peaksCalced.ConcentrationsGSO = peaksBad.Concs;
                            peaksCalced.ResponcesGSO = peaksBad.Resps;
                            peaksCalced.VolumesGSO = peaksBad.Volumes;
                            peaksCalced.GsoConc = peaksBad.Concs.FirstOrDefault();
                            peaksCalced.GSOUncertPredef = peaksBad.Uncerts.FirstOrDefault();
                        }
                    }
                }
            }

            // Приклеиваем коэффициенты из функции в сл. ов.
            foreach (PeakKNew peaksK in peaksCalc) {
                foreach (PeakWrapper peakWrapper in calcPeaks) {
                    if (peaksK.Standard != "" && peaksK.Name == peakWrapper.Name) {
                        // For components with a standard, Coefficients[1] becomes the relative
                        // coefficient read from the peak's calibration function; CalcComposition
                        // multiplies sample responses by it before applying the standard's
                        // calibration. Index 1 exists because GetPeaksWrappers creates four slots.
                        peaksK.Coefficients[1] = CombineBase.GetCalibrationCoeff(peakWrapper.Function, 0);
                    }
                }
            }

            return peaksCalc;
        }

        /// <summary>
        /// Computes each component's concentration before normalization (XStar) and its standard
        /// uncertainty (SxStar), then normalizes to X and finishes the uncertainty in
        /// ContinueCalcMethod. Components with a Standard use the standard's calibration and
        /// control-gas data; the others use their own. Either way XStar is the sample value from
        /// the calibration times the certified control-gas value divided by the control-gas value
        /// from the same calibration. Components without a single control-gas level, or runs
        /// without control-gas records, keep XStar 0 but still enter the normalization sum.
        /// </summary>
        private static List<PeakKNew> CalcComposition(List<PeakKNew> peaks, Boolean equallyPredef, ConcUnit concUnits, Gost31369AirCorrection airCorrection, Int32 gsoPeaksCount)
        {
            foreach (PeakKNew pks in peaks) {
                if (pks.GsoConcsEqual && gsoPeaksCount > 0) {
                    if (pks.Standard != "") {

                        // Falls back to an empty record when no component in peaks carries the
                        // standard's name.
                        PeakKNew pksStandard = new PeakKNew ();

                        // The component inherits the standard's degrees of freedom, which
                        // ContinueCalcMethod uses for its Student coefficient.
                        foreach (PeakKNew peak in peaks) {
                            if (peak.Name == pks.Standard) {
                                pksStandard = peak;
                                pks._stepeneiSvobody = pksStandard._stepeneiSvobody;
                            }
                        }

                        if (equallyPredef) {

                            // Averaged series: the mean response is scaled by the relative
                            // coefficient in Coefficients[1], evaluated on the standard's
                            // calibration and divided by Volumes[0], the only volume used for the
                            // series.
                            Double averageResponce = pks.Resps.Sum() / pks.Resps.Count;
                            Double averageArea = pks.Coefficients[1] * averageResponce;
                            Double concentrationSample = CalcFunc(pksStandard.FunctionType, averageArea, pksStandard.Coefficients) / pks.Volumes[0];

                            pks._concentrationsGSOByCalFuncAvg = CalcFunc(pksStandard.FunctionType, pksStandard.ResponcesGSO.Sum() / pksStandard.ResponcesGSO.Count, pksStandard.Coefficients) / pksStandard.VolumesGSO[0];
                            // Example: a sample value of 2.0, GsoConc 5.0 and a control-gas value
                            // of 4.0 from the calibration give XStar = 2.0·5.0/4.0 = 2.5.
                            pks.XStar = concentrationSample * (pksStandard.GsoConc / pks._concentrationsGSOByCalFuncAvg);

                            // Smse2 must be set before CalcVarianceNew, which multiplies by it.
                            pksStandard.Smse2 = CalcSmse2(pksStandard);
                           
                            // The sample variance here is taken on the standard's own responses
                            // and first volume, then made relative by dividing by the squared
                            // concentration from the same responses.
                            pks._varianceSample = CalcVarianceNew(pksStandard, pksStandard.Resps.Sum() / pksStandard.Resps.Count, pksStandard.Resps.Count, pksStandard.Volumes[0]);
                            pks._concentrationsSampleByCalFuncAvg = CalcFunc(pksStandard.FunctionType, pksStandard.Resps.Sum() / pksStandard.Resps.Count, pksStandard.Coefficients) / pksStandard.Volumes[0];
                            Double dispConcentrationSample = pks._varianceSample / (pks._concentrationsSampleByCalFuncAvg * pks._concentrationsSampleByCalFuncAvg);

                            pks._varianceGSO = CalcVarianceNew(pksStandard, pksStandard.ResponcesGSO.Sum() / pksStandard.ResponcesGSO.Count, pksStandard.ResponcesGSO.Count, pksStandard.VolumesGSO[0]);
                            pks._concentrationsGSOByCalFuncAvg = CalcFunc(pksStandard.FunctionType, pksStandard.ResponcesGSO.Sum() / pksStandard.ResponcesGSO.Count, pksStandard.Coefficients) / pksStandard.VolumesGSO[0];
                            Double dispConcentrationGso = pks._varianceGSO / (pks._concentrationsGSOByCalFuncAvg * pks._concentrationsGSOByCalFuncAvg);

                            // The first certified uncertainty of the control gas is divided by the
                            // tabulated Student value for 1001 degrees of freedom and then by
                            // GsoConc, giving a relative standard uncertainty.
                            Double studKoef = StudKoef(1001, out int _);
                            Double newUncertPredefStandard = pksStandard.GSOUncertPredef / studKoef;
                            double relativeUncertPredefStandard = newUncertPredefStandard / pksStandard.GsoConc;

                            // Squared coefficients of variation of the component's and the
                            // standard's responses, computed by CalcRAddPart.
                            Double rAddPartStandard = CalcRAddPart(pksStandard);
                            Double rAddPartComponent = CalcRAddPart(pks);

                            // The relative variances of sample and control gas, the response
                            // scatter of the component and of the standard, and the certified term
                            // are added. The certified term is added as its square.
                            pks.SxStar = pks.XStar * Math.Sqrt(dispConcentrationSample + dispConcentrationGso + rAddPartComponent + rAddPartStandard + relativeUncertPredefStandard * relativeUncertPredefStandard);

                        } else {
                            // Per-injection series: each response is scaled by the relative
                            // coefficient, evaluated on the standard's calibration and divided by
                            // its own volume.
                            pksStandard.Smse2 = CalcSmse2 (pksStandard);
                            double[] concentrationsCalculated = new double[pks.Resps.Count];
                            for (int i = 0; i < concentrationsCalculated.Length; i++) {
                            	concentrationsCalculated[i] = CalcFunc(pksStandard.FunctionType, pks.Coefficients[1] * pks.Resps[i], pksStandard.Coefficients) / pks.Volumes[i];
                            }
                            double[] variances = new double[pks.Resps.Count];
                            for (int i = 0; i < variances.Length; i++) {
                                // Each injection's variance uses a series length of 1, so the
                                // 1/length term in CalcVarianceNew is 1.
                                variances[i] = CalcVarianceNew (pksStandard, pks.Coefficients[1] * (pks.Resps[i]), 1, pks.Volumes[i]);
                            }
                            double v1 = 0;
                            double v2 = 0;
                            double v21 = 0;
                            double low = Double.MaxValue;
                            double high = Double.MinValue;
                            // Inverse-variance weighting: v1 sums the weights 1/variance and v2
                            // sums the weighted concentrations.
                            for (int i = 0; i < concentrationsCalculated.Length; i++) {
                                var v = 1 / variances[i];
                                v1 += v;
                                v2 += concentrationsCalculated[i] * v;
                                if (concentrationsCalculated[i] < low) {
                                    low = concentrationsCalculated[i];
                                }
                                if (concentrationsCalculated[i] > high) {
                                    high = concentrationsCalculated[i];
                                }
                                v21 += concentrationsCalculated[i];
                            }
                            // Example: concentrations 2.0 and 2.2 with variances 0.01 and 0.04
                            // give weights 100 and 25, a weighted mean of 255/125 = 2.04 and a
                            // series variance of 2/125 = 0.016.
                            double creatureConcentrationSample = v2 / v1;
                            double dispConcentrationSample = concentrationsCalculated.Length / v1;

                            // The control-gas side stays averaged even here: its mean response and
                            // first volume give one variance and one concentration.
                            pks._varianceGSO = CalcVarianceNew(pksStandard, pksStandard.ResponcesGSO.Sum() / pksStandard.ResponcesGSO.Count, pksStandard.ResponcesGSO.Count, pksStandard.VolumesGSO[0]);
                            pks._concentrationsGSOByCalFuncAvg = CalcFunc(pksStandard.FunctionType, pksStandard.ResponcesGSO.Sum() / pksStandard.ResponcesGSO.Count, pksStandard.Coefficients) / pksStandard.VolumesGSO[0];
                            Double dispConcentrationGso = pks._varianceGSO / (pks._concentrationsGSOByCalFuncAvg * pks._concentrationsGSOByCalFuncAvg);
                            Double gsoStudKoef = StudKoef(1001, out int _);
                            Double newUncertPredefStandart = pksStandard.GSOUncertPredef / gsoStudKoef;
                            double relativeUncertPredefStandart = newUncertPredefStandart / pksStandard.GsoConc;

                            pks.XStar = (pksStandard.GsoConc / (pks._concentrationsGSOByCalFuncAvg)) * creatureConcentrationSample;
                            // здесь нету delta(R), поскольку она равна нулю.
                            pks.SxStar = pks.XStar * Math.Sqrt(dispConcentrationSample / (creatureConcentrationSample * creatureConcentrationSample) + dispConcentrationGso + relativeUncertPredefStandart * relativeUncertPredefStandart);
                        }
                    } else {
                        // Direct branch: the component is calibrated against itself, and the
                        // control-gas value is its own GsoConc.
                        Double gsoConcentration = pks.GsoConc;
                        Double[] AreasAddCurveCalced = null;
                        Double[] AreasCalced = null;
                        Double AreaAddCurveCalcedResult = 0;
                        Double AreaCalcedResult = 0;

                        // Averaged series use mean responses and the first volume on each side;
                        // otherwise every injection becomes its own concentration.
                        if (equallyPredef) {
                            AreaAddCurveCalcedResult = CalcFunc(pks.FunctionType, pks.ResponcesGSO.Sum() / pks.ResponcesGSO.Count, pks.Coefficients) / pks.VolumesGSO[0];
                            AreaCalcedResult = CalcFunc(pks.FunctionType, pks.Resps.Sum() / pks.Resps.Count, pks.Coefficients) / pks.Volumes[0];
                        } else {
                            AreasAddCurveCalced = new Double[pks.ResponcesGSO.Count];
                            for (int i = 0; i < AreasAddCurveCalced.Length; i++) {
                                AreasAddCurveCalced[i] = CalcFunc(pks.FunctionType, pks.ResponcesGSO[i], pks.Coefficients) / pks.VolumesGSO[i];
                            }
                            AreasCalced = new Double[pks.Resps.Count];
                            for (int i = 0; i < AreasCalced.Length; i++) {
                                AreasCalced[i] = CalcFunc(pks.FunctionType, pks.Resps[i], pks.Coefficients) / pks.Volumes[i];
                            }
                        }

                        // Smse2 comes from the ES series that PreProcessing copied from the
                        // calibration.
                        pks.Smse2 = CalcSmse2(pks);

                        // Design matrix of the calibration responses, with one column per power
                        // from 1 to Degree and no constant column; for Degree 2 a response of 3
                        // gives the row 3, 9.
                        double[,] ESarr = new double[pks.ResponcesES.Count, pks.Degree];

                        for (int i = 0; i < pks.ResponcesES.Count; i++) {
                            for (int j = 0; j < pks.Degree; j++) {
                                ESarr[i, j] = Math.Pow(pks.ResponcesES[i],(j + 1));
                            }
                        }

                        // The inverse of XᵀX replaces the matrix copied from the calibration and
                        // feeds every CalcVarianceNew call below.
                        double[,] aT = Transp(ESarr);
                        double[,] ES = Mult(aT, ESarr);
                        double[,] espr = Invert(ES);

                        pks.ftfObr = espr;
                        
                        if(equallyPredef) {
                            //концентрация (с запасом) образца
                            pks.XStar = gsoConcentration / AreaAddCurveCalcedResult * AreaCalcedResult;

                            //дисперсия ответа у дополнительной кривой
                            Double damesGSOResp = pks.ResponcesGSO.Sum() / pks.ResponcesGSO.Count;

                            // The averaged series pass their lengths, so the 1/length term shrinks
                            // as injections are added.
                            pks._varianceGSO = CalcVarianceNew(pks, damesGSOResp, pks.ResponcesGSO.Count, pks.VolumesGSO[0]);
                            pks._varianceSample = CalcVarianceNew(pks, pks.Resps.Sum() / pks.Resps.Count, pks.Resps.Count, pks.Volumes[0]);
                        } else {
                            //дисперсия AREA
                            double[] variancesAddCurve = new double[AreasAddCurveCalced.Length];
                            for (int i = 0; i < variancesAddCurve.Length; i++) {
                                variancesAddCurve[i] = CalcVarianceNew (pks, pks.ResponcesGSO[i], 1, pks.VolumesGSO[i]);
                            }

                            double[] variancesCalc = new double[AreasCalced.Length];
                            for (int i = 0; i < variancesCalc.Length; i++) {
                                variancesCalc[i] = CalcVarianceNew (pks, pks.Resps[i], 1, pks.Volumes[i]);
                            }

                            // Weighted means for the control gas and the sample, as in the
                            // standard branch; each series variance is the count divided by the
                            // sum of weights.
                            double v1 = 0;
                            double v2 = 0;            

                            for (int i = 0; i < AreasAddCurveCalced.Length; i++) {
                                var v = 1 / variancesAddCurve[i];
                                v1 += v;
                                v2 += AreasAddCurveCalced[i] * v;
                            }

                            AreaAddCurveCalcedResult = v2 / v1;

                            pks._varianceGSO = AreasAddCurveCalced.Length / v1;

                            //усреднение с весом для точечных расчетов для исх. кривой
                            v1 = 0;
                            v2 = 0;
                            double v21 = 0;
                            double low = Double.MaxValue;
                            double high = Double.MinValue;

                            for (int i = 0; i < AreasCalced.Length; i++) {
                                var v = 1 / variancesCalc[i];
                                v1 += v;
                                v2 += AreasCalced[i] * v;
                                v21 += AreasCalced[i];
                                if (AreasCalced[i] < low) {
                                    low = AreasCalced[i];
                                }
                                if (AreasCalced[i] > high) {
                                    high = AreasCalced[i];
                                }
                            }
                            AreaCalcedResult = v2 / v1;
                            pks._varianceSample = AreasCalced.Length / v1;

                            // Example: GsoConc 5.0, a control-gas value of 4.0 and a sample value
                            // of 2.0 give XStar 2.5.
                            pks.XStar = gsoConcentration / AreaAddCurveCalcedResult * AreaCalcedResult;
                        }

                        // Combined relative uncertainty: the relative variances of the sample
                        // value, of the control-gas value and of the certified value are summed,
                        // and the root is multiplied back by XStar.
                        Double studKoef = StudKoef(1001, out int _);
                        Double newUncertPredef = pks.GSOUncertPredef / studKoef;
                        double relativeUncertPredef = newUncertPredef / pks.GsoConc;

                        pks.SxStar = pks.XStar * Math.Sqrt(
                            pks._varianceSample / (AreaCalcedResult * AreaCalcedResult) +
                            pks._varianceGSO / (AreaAddCurveCalcedResult * AreaAddCurveCalcedResult) +
                            relativeUncertPredef * relativeUncertPredef);
                    }
                }  else {
                    // Records left out of the calculation get an empty message when their sample
                    // peaks carry more than one level.
                    if (!pks.GsoConcsEqual) {
                        pks.Messages.Add("");
                    }
                }
            }

            //нормализация и округление
            double sumSquareSXStar = 0;
            double concDivider;

            // sumStar is taken over every record, including those that kept XStar 0.
            double sumStar = peaks.Sum(x => x.XStar);
            double LeftLimit;
            double rightLimit;

            // Percent results must sum to 98–102 before normalization, fractions to 0.98–1.02;
            // outside that range only the first record is flagged and given the message, and
            // GasCompositionTable prints the first record's messages.
            if (ConcUnit.Percent == concUnits) {
                LeftLimit = 98;
                rightLimit = 102;

                concDivider = 100;
            } else {
                LeftLimit = 0.98;
                rightLimit = 1.02;
                concDivider = 1;
            }

			if (LeftLimit > sumStar || sumStar > rightLimit) {
				var peak0 = peaks.FirstOrDefault();
				peak0.SumConcNotInRange = true;
            	peak0.Messages.Add(Resources.Iso6974SumConcNotInRange);
            }

            // Example in percent: XStar values 60 and 39 sum to 99, inside the range, and
            // normalize to X = 60/99·100 ≈ 60.61 and 39/99·100 ≈ 39.39.
            foreach (PeakKNew pks in peaks) {
                pks.X = pks.XStar / sumStar * concDivider;
                sumSquareSXStar += pks.SxStar * pks.SxStar;
            }

            // With any air-correction option set, X is normalized a second time against its own
            // sum.
            if (Gost31369AirCorrection.NoCorrection != airCorrection) {
                sumStar = peaks.Sum(x => x.X);
                foreach (PeakKNew pks in peaks) {
                    pks.X = pks.X / sumStar * concDivider;
                }
            }

            // The note "1" marks X outside the working range set in PreProcessing and is explained
            // by the footnote GasCompositionTable adds.
            foreach (PeakKNew pks in peaks) {
                ContinueCalcMethod(sumSquareSXStar, concDivider, pks);
                if (pks.X < pks.ExtraMinConc | pks.X > pks.ExtraMaxConc) {
                    pks.Note = "1";
                }
            }

            return peaks;
        }

        /// <summary>
        /// Returns the squared coefficient of variation of the record's responses: the sample
        /// variance with divisor n − 1 over the squared mean. Responses 9 and 11 give mean 10,
        /// variance 2 and a result of 0.02. A single response and an empty list both end in 0/0,
        /// which is NaN.
        /// </summary>
        private static double CalcRAddPart (PeakKNew pks)
        {
            double averageResp = 0;
            double sumDispDividerResp = 0;

            if (pks.Resps.Count > 0) {
                averageResp = pks.Resps.Sum() / pks.Resps.Count;
                foreach (double resp in pks.Resps) {
                    double varianceResp = resp - averageResp;
                    sumDispDividerResp += varianceResp * varianceResp;
                }
                sumDispDividerResp /= pks.Resps.Count - 1;
            }  
            
            return sumDispDividerResp / (averageResp * averageResp);
        }

        /// <summary>
        /// Finishes the uncertainty of one normalized component. full is the normalization total
        /// (100 or 1) and sumOfSquareSXStar the sum of SxStar² over all components. It sets the
        /// convergence limit DeltaXStar, the standard uncertainty SX of X, the absolute uncertainty
        /// Uabs as Student coefficient times SX, and the relative uncertainty Uotn in percent.
        /// </summary>
        private static void ContinueCalcMethod (Double sumOfSquareSXStar, Double full, PeakKNew pks)
        {
            // Example: SxStar 0.1 gives DeltaXStar = 2·√2·0.1 ≈ 0.283; an infinite result is
            // stored as NaN.
            pks.DeltaXStar = 2 * Math.Sqrt(2) * pks.SxStar;

	        if (Double.IsInfinity(pks.DeltaXStar)) {
		        pks.DeltaXStar = Double.NaN;
	        }

	        // Example: full 100, XStar 50, SxStar 1 and a sum of squares of 2 give a = 0·1 + 2/100
	        // = 0.02; with X 50, sx = 50·√(0.02/100) ≈ 0.707.
	        var a = (full - 2 * pks.XStar) / (pks.XStar * pks.XStar) * (pks.SxStar * pks.SxStar) + sumOfSquareSXStar / full;
	        var sx = pks.X * Math.Sqrt(a / full);
	        var stepeneiSvobody = pks._stepeneiSvobody;
	        double tstudent = 0;

	        // The degrees of freedom come from the calibration fit; StudKoef returns NaN for 0, a
	        // lookup that throws for a negative value leaves Uabs NaN, and an exception at
	        // positive degrees propagates.
	        try {
		        tstudent = StudKoef(stepeneiSvobody, out int _);
	        } catch (Exception e) {
		        if(stepeneiSvobody <= 0) {
			        tstudent = Double.NaN;
		        } else {
			        throw e;
		        }
	        }

	        pks.Uabs = tstudent * sx;
	        if (Double.IsInfinity(pks.Uabs)) {
		        pks.Uabs = Double.NaN;
	        }

	        // Uotn is relative to X in percent, so X = 0 yields an infinite or NaN value.
	        pks.Uotn = pks.Uabs / pks.X * 100;
	        pks.SX = sx;
        }


        /// <summary>
        /// Variance of a concentration predicted from response resp: Smse2·(1/length +
        /// x0ᵀ·F·x0)/volume², where x0 holds resp to the powers 1 to Degree and F is the record's
        /// ftfObr. Example: Smse2 0.04, length 4, a quadratic form of 0.01 and volume 1 give
        /// 0.04·0.26 = 0.0104.
        /// </summary>
        private static double CalcVarianceNew(PeakKNew pks, double resp, int length, double volume)
        {
            double[,] x0 = new double[pks.Degree,1];
            double[,] x0T = new double[1,pks.Degree];
            // x0.Length equals Degree because the array has a single column.
            for (int i = 0; i < x0.Length; i++)
            {
                double e = Math.Pow(resp, (i + 1));
                x0[i, 0] = e;
                x0T[0, i] = e;
            }
            if (pks.ftfObr == null) {
                pks.ftfObr = x0T;
            }
            double sqrt = Mult(Mult(x0T, pks.ftfObr), x0)[0, 0];
            return pks.Smse2 * (1 / ((double)length) + sqrt) /(volume*volume) ;
        }

        /// <summary>
        /// Residual variance of the calibration: the squared differences between
        /// concentration·volume and the calibration value of each ES response are summed and
        /// divided by the points left after the fitted coefficients. Returns NaN without ES data or
        /// when no degree of freedom remains.
        /// </summary>
        private static double CalcSmse2(PeakKNew pks)
        {
            if (pks.ResponcesES == null) {
                return Double.NaN;
            }

            double sum = 0;

            for (int i = 0; i < pks.ResponcesES.Count; i++) {
                double er = pks.ResponcesES[i];
                // ResponcesES, ConcentrationsES and VolumesES must be at least equally long for
                // this loop.
                double eAcurve = pks.ConcentrationsES[i] * pks.VolumesES[i] - CalcFunc(pks.FunctionType, er, pks.Coefficients);
                sum += (eAcurve * eAcurve);
            }

            int countKofInFunction;

            // Coefficient counts per function type; type 5 and any unlisted type are counted from
            // the list itself.
            switch (pks.FunctionType) {
                case 0: countKofInFunction = 1; break;
                case 1: countKofInFunction = 2; break;
                case 2: countKofInFunction = 2; break;
                case 3: countKofInFunction = 3; break;
                case 4: countKofInFunction = 3; break;
                case 8: countKofInFunction = 4; break;
                // Trailing NaN slots are stripped and a NaN constant term is subtracted, so NaN,
                // 2, 0.5, NaN counts as 2.
                default:
                    countKofInFunction = pks.Coefficients.Count;
                    for (; Double.IsNaN (pks.Coefficients[countKofInFunction - 1]); countKofInFunction--) {
                        ;
                    }
                    if (Double.IsNaN (pks.Coefficients[0])) {
                        countKofInFunction -= 1;
                    }
                    break;
            }

            // Example: six ES points and a quadratic through zero (type 2, two coefficients) leave
            // 4 degrees of freedom.
            int stepenSvobody = pks.ResponcesES.Count - countKofInFunction;
            if (stepenSvobody <= 0) {
                return Double.NaN;
            }

			return sum / stepenSvobody;
        }

        /// <summary>
        /// Runs the outlier check chosen in the settings; any other criterion, such as None,
        /// returns the records untouched. The checks only set Fact, Krit, their rounded forms and
        /// Acceptability on each concentration level, and never remove a response.
        /// </summary>
        private static List<PeakKNew> EjectionCheck(Iso6974CheckingOutliersCriteria criteria, List<PeakKNew> peaksK)
        {
            if (criteria == Iso6974CheckingOutliersCriteria.Grubbs1) {
                peaksK = EjectionCheckGrubbs1(peaksK);
            }
            if (criteria == Iso6974CheckingOutliersCriteria.GrubbsNAllHightAndLow) {
                 peaksK = EjectionCheckGrubbsN(peaksK);
            }
            if (criteria == Iso6974CheckingOutliersCriteria.Grubbs2Hight1Low1) {
                peaksK = EjectionCheckGrubbs2Hight1Low1(peaksK);
            }
            if (criteria == Iso6974CheckingOutliersCriteria.NormalDistribution) {
                peaksK = EjectionCheckNormalDistribution(peaksK);
            }
            return peaksK;
        }

        /// <summary>
        /// Tests the most extreme area of each level against the others with a Student criterion.
        /// PeaksW must be sorted by area ascending, as GetPeaksWrappers leaves it, because the
        /// extreme value is dropped by position.
        /// </summary>
        private static List<PeakKNew> EjectionCheckNormalDistribution(List<PeakKNew> peaksK)
        {
            foreach (PeakKNew peaksK1 in peaksK) {
                foreach (ConcPeakKNew concPeak in peaksK1.ConcPeaks) {

                    // Fewer than three areas cannot be tested, so the level is marked
                    // NonNormalized and its statistics set to NaN.
                    if (concPeak.PeaksW.Count < 3) {
                        concPeak.Fact = Double.NaN;
                        concPeak.Krit = Double.NaN;
                        concPeak.NonNormalized = true;
                        continue;
                    }

                    double[] arr1 = new double[concPeak.PeaksW.Count];
                    for (int i = 0; i < concPeak.PeaksW.Count; i++) {
                        arr1[i] = concPeak.PeaksW[i].Area;
                    }

                    int masSize = arr1.Length;
                    double[] arr = new double[masSize - 1];
                    double average = arr1.Sum() / masSize;
                    double dmin = arr1.Min();
                    double dmax = arr1.Max();
                    double cleanedValue;
                    // Drops the maximum (last element) when it lies further from the mean than the
                    // minimum does, otherwise the minimum (first element).
                    if (dmax - average > average - dmin) {
                        cleanedValue = dmax;
                        Array.Copy (arr1,0, arr, 0, masSize - 1);
                    } else {
                        cleanedValue = dmin;
                        Array.Copy (arr1, 1, arr, 0, masSize - 1);
                    }

                    List<double> avgStd = CalcAvgAndStd(arr, false);
                    double newAverage = avgStd[0];
                    double newStd = avgStd[1];

                    double koef = StudKoef(masSize - 2, out int _);
                    // Krit = t(n − 2)·√(n/(n − 1))·s of the remaining values, and Fact is the
                    // distance of the dropped value from their mean. Example: areas 10, 11, 12, 20
                    // drop 20, leave mean 11 and s 1, and give Fact 9.
                    concPeak.Krit = koef * Math.Sqrt(masSize / (masSize - 1.0)) * newStd;
                    concPeak.Fact = Math.Abs(newAverage - cleanedValue);

                    // Fact and Krit are compared after both pass through DeltaValueRounded with 4,
                    // and these rounded values are what the tables print.
                    double factRounded = new DeltaValueRounded(concPeak.Fact, concPeak.Fact, 4).Delta;
                    double critRounded = new DeltaValueRounded(concPeak.Krit, concPeak.Krit, 4).Delta;
                    concPeak.FactRound = factRounded;
                    concPeak.KritRound = critRounded;

                    if (factRounded > critRounded) {
                        concPeak.Acceptability = false;
                    }
                }
            }
            return peaksK;
        }

        /// <summary>
        /// Tests the lowest and highest areas of a level together. Fact is the sum of squared
        /// deviations of all n areas over that of the n − 2 inner areas, since (n − 1)·s² and (n −
        /// 3)·s² are exactly those sums. Needs at least five areas and relies on ascending order to
        /// cut off the ends.
        /// </summary>
        private static List<PeakKNew> EjectionCheckGrubbs2Hight1Low1(List<PeakKNew> peaksK)
        {
            foreach (PeakKNew peaksK1 in peaksK) {
                foreach (ConcPeakKNew concPeak in peaksK1.ConcPeaks) {

                    if (concPeak.PeaksW.Count < 5) {
                        concPeak.Fact = Double.NaN;
                        concPeak.Krit = Double.NaN;
                        concPeak.NonNormalized = true;
                        continue;
                    }

                    double[] arr1 = new double[concPeak.PeaksW.Count];
                    for (int i = 0; i < concPeak.PeaksW.Count; i++) {
                        arr1[i] = concPeak.PeaksW[i].Area;
                    }

                    List<double> avgStd1 = CalcAvgAndStd(arr1, true);
                    
                    double std1 = avgStd1[1];

                    int masSize = arr1.Length;

                    // Skipping the first and last element removes the minimum and maximum because
                    // the areas are sorted.
                    double[] arr = new double[masSize - 2];
                    Array.Copy(arr1, 1, arr, 0, masSize - 2);

                    List<double> avgStd = CalcAvgAndStd(arr, true);
                    double std2 = avgStd[1];

                    concPeak.Fact = (masSize - 1) * std1 / ((masSize - 3) * std2);

                    // Krit comes from the Grubs3Values table for n areas.
                    List<Iso6974_2000ex.SingleMeasureValue> grubs3Values = Iso6974_2000ex.Grubs3Values.ToList();
                    concPeak.Krit = Iso6974_2000ex.GetKrit(grubs3Values, masSize);

                    double factRounded = new DeltaValueRounded(concPeak.Fact, concPeak.Fact, 4).Delta;
                    double critRounded = new DeltaValueRounded(concPeak.Krit, concPeak.Krit, 4).Delta;
                    concPeak.FactRound = factRounded;
                    concPeak.KritRound = critRounded;
                    if (factRounded > critRounded) {
                        concPeak.Acceptability = false;
                    }
                }
            }
            return peaksK;
        }

        /// <summary>
        /// Tests several outliers on one side of a level. It walks inward from the more distant
        /// extreme while each next value stays at least as far from the mean as the opposite
        /// extreme, collecting up to four values, and compares their summed deviation with the
        /// table for that count.
        /// </summary>
        private static List<PeakKNew> EjectionCheckGrubbsN(List<PeakKNew> peaksK)
        {
            foreach (PeakKNew peaksK1 in peaksK)
            {
                foreach (ConcPeakKNew concPeak in peaksK1.ConcPeaks)
                {
                    // If any level has fewer than five areas, the whole list is evaluated again
                    // with the single-outlier check instead.
                    if (concPeak.PeaksW.Count < 5)
                    {
                        return EjectionCheckGrubbs1(peaksK);
                    }

                    double[] arr1 = new double[concPeak.PeaksW.Count];
                    for (int i = 0; i < concPeak.PeaksW.Count; i++)
                    {
                        arr1[i] = concPeak.PeaksW[i].Area;
                    }

                    List<double> avgStd = CalcAvgAndStd(arr1, false);
                    double average = avgStd[0];
                    double std = avgStd[1];

                    int masSize = arr1.Length;
                    double dmin = arr1.Min();
                    double dmax = arr1.Max();

                    List<double> removed = new List<double>();
                    double compareValue;

                    if (dmax - average > average - dmin)
                    {
                        removed.Add(dmax);
                        // Because the areas are sorted ascending, arr1[n − 2] is the second
                        // largest; with five or more areas, indices down to n − 4 exist.
                        compareValue = arr1[masSize - 2];
                        if (compareValue - average > average - dmin)
                        {
                            removed.Add(compareValue);
                            compareValue = arr1[masSize - 3];
                            if (compareValue - average > average - dmin)
                            {
                                removed.Add(compareValue);
                                compareValue = arr1[masSize - 4];
                                if (compareValue - average > average - dmin)
                                {
                                    removed.Add(compareValue);
                                }
                            }
                        }
                    }
                    else
                    {
                        removed.Add(dmin);
                        compareValue = arr1[1];
                        // On the low side, the next value is also collected unless the maximum
                        // lies further above the mean than that value lies below it.
                        if (!(dmax - average > average - compareValue))
                        {
                            removed.Add(compareValue);
                            compareValue = arr1[2];
                            if (!(dmax - average > average - compareValue))
                            {
                                removed.Add(compareValue);
                                compareValue = arr1[3];
                                if (!(dmax - average > average - compareValue))
                                {
                                    removed.Add(compareValue);
                                }
                            }
                        }
                    }

                    int numRemoved = removed.Count;

                    double factRounded = 0;
                    double critRounded = 0;
                    if (numRemoved == 1)
                    {
                        concPeak.Fact = Math.Abs(removed[0] - average) / std;

                        List<Iso6974_2000ex.SingleMeasureValue> grubs1Values = Iso6974_2000ex.Grubs1Values.ToList();
                        concPeak.Krit = Iso6974_2000ex.GetKrit (grubs1Values, masSize);

                        factRounded = new DeltaValueRounded(concPeak.Fact, concPeak.Fact, 4).Delta;
                        critRounded = new DeltaValueRounded(concPeak.Krit, concPeak.Krit, 4).Delta;
                        concPeak.FactRound = factRounded;
                        concPeak.KritRound = critRounded;
                    }
                    else
                    {
                        double sum = 0;
                        foreach (double i in removed)
                            sum += i;            

                        // For k collected values Fact = |Σx − k·mean|/s, the summed deviation over
                        // s. Example: 20 and 19 with mean 14 and s 3 give |39 − 28|/3 ≈ 3.67.
                        concPeak.Fact = Math.Abs(sum - numRemoved * average) / std;

                        List<Iso6974_2000ex.SingleMeasureValue> grubsValues = new List<Iso6974_2000ex.SingleMeasureValue>();
                        
                        // Critical values come from one table per count of 2, 3 or 4 collected
                        // values.
                        switch (numRemoved)
                        {
                            case 2:
                                grubsValues = Iso6974_2000ex.Grubs22Values.ToList();
                                break;
                            case 3:
                                grubsValues = Iso6974_2000ex.Grubs23Values.ToList();
                                break;
                            case 4:
                                grubsValues = Iso6974_2000ex.Grubs24Values.ToList();
                                break;
                        }

                        concPeak.Krit = Iso6974_2000ex.GetKrit (grubsValues, masSize);

                        factRounded = new DeltaValueRounded(concPeak.Fact, concPeak.Fact, 4).Delta;
                        critRounded = new DeltaValueRounded(concPeak.Krit, concPeak.Krit, 4).Delta;
                        concPeak.FactRound = factRounded;
                        concPeak.KritRound = critRounded;
                    }

                    if (factRounded > critRounded)
                    {
                        concPeak.Acceptability = false;
                    }
                }
            }
            return peaksK;
        }

        /// <summary>
        /// Single-outlier check: G = |extreme − mean|/s, with the extreme taken on the side further
        /// from the mean and the critical value from the Grubs1Values table for n areas. Example:
        /// areas 10, 11, 12, 20 give mean 13.25, s ≈ 4.574 and G ≈ 1.476.
        /// </summary>
        private static List<PeakKNew> EjectionCheckGrubbs1(List<PeakKNew> peaksK)
        {
            foreach (PeakKNew peaksK1 in peaksK) {
                foreach (ConcPeakKNew concPeak in peaksK1.ConcPeaks) {
                    // Levels with fewer than three areas are marked NonNormalized with NaN
                    // statistics.
                    if (concPeak.PeaksW.Count < 3) {
                        concPeak.Fact = Double.NaN;
                        concPeak.Krit = Double.NaN;
                        concPeak.NonNormalized = true;
                        continue;
                    }

                    double[] arr1 = new double[concPeak.PeaksW.Count];
                    for (int i = 0; i < concPeak.PeaksW.Count; i++) {
                        arr1[i] = concPeak.PeaksW[i].Area;
                    }

                    List<double> avgStd = CalcAvgAndStd(arr1, false);
                    double average = avgStd[0];
                    double std = avgStd[1];

                    int masSize = arr1.Length;
                    double dmin = arr1.Min();
                    double dmax = arr1.Max();

                    double targetValue;
                    if (dmax - average > (average - dmin)) {
                        targetValue = dmax;
                    } else {
                        targetValue = dmin;
                    }

                    concPeak.Fact = Math.Abs(targetValue - average) / std;
                    List<Iso6974_2000ex.SingleMeasureValue> grubs1Values = Iso6974_2000ex.Grubs1Values.ToList();
                    concPeak.Krit = Iso6974_2000ex.GetKrit (grubs1Values, masSize);

                    double factRounded = new DeltaValueRounded(concPeak.Fact, concPeak.Fact, 4).Delta;
                    double critRounded = new DeltaValueRounded(concPeak.Krit, concPeak.Krit, 4).Delta;
                    concPeak.FactRound = factRounded;
                    concPeak.KritRound = critRounded;

                    // Only a failure changes Acceptability, which GetPeaksWrappers starts as true.
                    if (factRounded > critRounded) {
                        concPeak.Acceptability = false;
                    }
                }
            }
            return peaksK;
        }

        /// <summary>
        /// Расчет среднего значения и стандартного отклонения
        /// </summary>
        private static List<double> CalcAvgAndStd(double[] ar, Boolean square)
        {
            // Returns a two-element list: the mean at index 0, and at index 1 the sample standard
            // deviation, or the sample variance when square is true, both with divisor n − 1. A
            // single value gives 0/0, which is NaN, at index 1.
            List<double> list = new List<double> {0, 0};

	        int n = ar.Length;

	        list[0] = ar.Sum() / n;
	        for (int i = 0; i < ar.Length; i++) {
		        double delta = ar[i] - list[0];
		        list[1] += delta * delta;
	        }

	        list[1] /= n - 1;
	        if (!square) {
		        list[1] = Math.Sqrt(list[1]);
	        }

	        return list;
        }

        /// <summary>
        /// Fits each component's calibration, mapping response to amount (concentration times
        /// volume, or amount over uncertainty when weighted). A single level gives a line through
        /// zero. Several levels fit polynomials with a constant term up to degree 3 by least
        /// squares, keep the highest degree whose newest term passes a Student test, then drop the
        /// constant term if it is not significant and refit. Finally FunctionType and Degree are
        /// derived from which of the four coefficients are NaN.
        /// </summary>
        private static List<PeakKNew> GetKoeffs (List<PeakKNew> peaksK)
		{
			foreach (PeakKNew peaksK_1 in peaksK) {
				var arrayArea = new Double[peaksK_1.QuansU.Count];
				var arrayConc = new Double[peaksK_1.Quans.Count];
				var arrayR = new Double[peaksK_1.Resps.Count];
				var arrayU = new Double[peaksK_1.Uncerts.Count];
				var arrayV = new Double[peaksK_1.Volumes.Count];

				for (var i = 0; i < peaksK_1.QuansU.Count; i++)
				{
					arrayArea[i] = peaksK_1.QuansU[i];
				}
				for (var i = 0; i < peaksK_1.Quans.Count; i++)
				{
					arrayConc[i] = peaksK_1.Quans[i];
				}
				for (var i = 0; i < peaksK_1.Resps.Count; i++)
				{
					arrayR[i] = peaksK_1.Resps[i];
				}
				for (var i = 0; i < peaksK_1.Uncerts.Count; i++)
				{
					arrayU[i] = peaksK_1.Uncerts[i];
				}

				// n caps the polynomial degree at 3.
				const Int32 n = 3;
				// Concs, Resps, Quans and Uncerts are appended together in GetPeaksWrappers, so
				// they share this count.
				var size = peaksK_1.Concs.Count;

				var u0 = arrayU[0];
				var uj = Array.TrueForAll(arrayU, u => u == u0);
				var v0 = arrayV[0];
				var vj = Array.TrueForAll(arrayV, v => v == v0);
				// Weighted fitting is chosen when uncertainties exist, their sum is positive and
				// every one equals the first, with vj as a further condition; weighting divides
				// both responses and amounts by the uncertainty.
				var isW = peaksK_1.Uncerts.Count > 0 && peaksK_1.Uncerts.Sum() > 0 && peaksK_1.Uncerts.Sum() != double.NaN && uj & vj;

				// The number of distinct calibration concentrations picks the model.
				switch (peaksK_1.ConcsC.Count) {
					case 1:  // нисколько уровней - через ноль(I=1)
				{
					Double sobstAttr = 0;
					Double znam = 0;

					// Slope of a line through zero by least squares, K1 = Σr·q/Σr² with r the
					// response and q the amount, both divided by the uncertainty when weighted.
					// Example: responses 100 and 200 with amounts 1 and 2 give (100 + 400)/(10000
					// + 40000) = 0.01.
					if (isW)
					{
						for (var i = 0; i < size; i++)
						{
							var wavesAdd = peaksK_1.Resps[i] / peaksK_1.Uncerts[i];
							sobstAttr += wavesAdd * peaksK_1.QuansU[i];
							znam += wavesAdd * wavesAdd;
						}
					}
					else
					{
						for (var i = 0; i < size; i++)
						{
							sobstAttr += peaksK_1.Resps[i] * peaksK_1.Quans[i];
							znam += peaksK_1.Resps[i] * peaksK_1.Resps[i];
						}
					}

					// K0 stays NaN, so the classification below makes this a type 0 function.
					peaksK_1.Coefficients[1] = sobstAttr / znam;
					peaksK_1.Degree = 1;
					peaksK_1.FreeFactorExists = 0;
				}
					break;
				default:
				{
					Int32 maxDegree;
					// Degree is limited to one less than the number of levels: 3 levels allow
					// degree 2, and 5 or more allow 3.
					if (peaksK_1.ConcsC.Count > n + 1)
					{
						maxDegree = n;
					}
					else
					{
						maxDegree = peaksK_1.ConcsC.Count - 1;
					}

					Int32 freeFactorExists = 1;
					Double sumAreasQrdWithDegree = 0;
					Double disp = 0;
					Double sXY = 0;

					Double[] tst = new Double[maxDegree];
					Double[] tstud = new Double[maxDegree];
					Double[][] arrsK = new Double[maxDegree][];
					Double[] dispersMZ = new Double[maxDegree];
					Double[][,] ftfOarr = new Double[maxDegree][,];

					// Fits degrees 1 to maxDegree in turn, each with a constant term, keeping
					// coefficients, residual variance and inverse matrix per degree for the
					// selection below.
					for (Int32 i = 1; i <= maxDegree; i++)
					{
						// deg counts the fitted coefficients; with 6 points and degree 2 there are
						// 3 coefficients and 3 degrees of freedom.
						Int32 deg = i + freeFactorExists;
						Int32 stepeneiSvobody = size - deg;
						peaksK_1._stepeneiSvobody = stepeneiSvobody;

						Double[] aCurveCalcedWithDegree;
						Double[,] ftfo;

						// The first i + 1 entries of func are taken from the set returned by
						// GetBaseFunction(5), and entry k pairs with Coefficients[k].
						var func = peaksK_1.GetBaseFunction(i + 1);
						var funcAll = peaksK_1.GetBaseFunction(5);

						for (Int32 k = 0; k <= i; k++)
							func[k] = funcAll[k];

						var arr = new Double[size, i + 1];

						if (isW)
						{ 
							for (var j = 0; j < size; j++)
							{
								for (Int32 k = 0; k < func.Length; k++)
									arr[j, k] = func[k](arrayR[j]) / arrayU[j];
							}
						}
						else
						{
							for (var j = 0; j < size; j++)
							{
								for (Int32 k = 0; k < func.Length; k++)
									arr[j, k] = func[k](arrayR[j]);
							}
						}

						// Normal equations: β = (AᵀA)⁻¹·Aᵀy, with y the amounts over uncertainty
						// when weighted and the plain amounts otherwise.
						var aT = Transp(arr);
						var esess = Mult(aT, arr);
						ftfo = Invert(esess);
						ftfOarr[i - 1] = ftfo;

						var sss = MultVector(aT, isW ? arrayArea : arrayConc);
						aCurveCalcedWithDegree = MultVector(ftfo, sss);
						arrsK[i - 1] = aCurveCalcedWithDegree;

						var suAreasCalcQrt = 0D;
						var avAreaCurve = 0D;
						Double dispersM = 0;
						Double[] aCurveCalced = new Double[size];

						// Fitted values from β; freeFactorExists is 1 throughout this loop, so the
						// sum starts at the constant term.
						for (var j = 0; j < size; j++)
						{
							Double areaCurveCalced = 0;
							for (Int32 k = 1 - freeFactorExists; k <= i; k++) {
								areaCurveCalced += aCurveCalcedWithDegree[k] * func[k](arrayR[j]);
							}
							aCurveCalced[j] = areaCurveCalced;
							avAreaCurve += areaCurveCalced;
						}
						avAreaCurve /= size;

						// suAreasCalcQrt is the spread of the fitted values about their mean;
						// dispersM is the residual variance against the plain amounts, divided by
						// the degrees of freedom.
						for (var j = 0; j < size; j++)
						{
							Double raznA = aCurveCalced[j] - avAreaCurve;
							suAreasCalcQrt += raznA * raznA;

							raznA = arrayConc[j] - aCurveCalced[j];
							dispersM += raznA * raznA;
						}
						dispersM /= stepeneiSvobody;

						dispersMZ[i - 1] = dispersM;

						// The gain in explained spread over the previous degree, divided by the
						// residual variance, gives the square of a t statistic for the newest
						// term; for degree 1 the previous spread is 0.
						var toSqrt = (suAreasCalcQrt - sumAreasQrdWithDegree) / dispersM;
						var studLevel = Math.Sqrt(toSqrt);
						tstud[i - 1] = StudKoef(stepeneiSvobody, out Int32 tstudentDigit);
						// StudKoef reports 15 digits, so the statistic is rounded to 15 places,
						// away from zero, before the comparison.
						tst[i - 1] = Math.Round(studLevel, tstudentDigit, MidpointRounding.AwayFromZero);

						sumAreasQrdWithDegree = suAreasCalcQrt;
						peaksK_1.ftfObr = ftfo;
					}

					//определяем степень полинома
					for (Int32 i = maxDegree; i >= 1; i--)
					{
						// Selection walks down from the highest degree and keeps the first whose
						// statistic reaches the tabulated value. Example: statistics 12.1 and 0.8
						// against table values 2.78 and 3.18 reject degree 2 and keep degree 1. If
						// none passes, Degree is 0 and every coefficient stays NaN.
						if (tst[i - 1] < tstud[i - 1])
						{
							if (i == 1)
							{
								peaksK_1.Degree = 0;
								peaksK_1.FreeFactorExists = 0;
							}

							continue;
						}

						for (var k = 1 - freeFactorExists; k <= i; k++) {
							peaksK_1.Coefficients[k] = arrsK[i - 1][k];
						}
						peaksK_1.Degree = i;
						peaksK_1.FreeFactorExists = freeFactorExists;
						disp = dispersMZ[i - 1];
						// sXY is the diagonal element of the inverse paired with Coefficients[0],
						// the constant term in CalcFunc.
						sXY = ftfOarr[i - 1][0, 0];
						break;
					}

					var degFree = peaksK_1.Degree + peaksK_1.FreeFactorExists;
					var professionalTStudent = StudKoef(size - degFree, out Int32 _);
					// Half-width of the constant term's confidence interval, t·√disp·√sXY.
					var productValue = professionalTStudent * Math.Sqrt(disp) * Math.Sqrt(sXY);

					// A constant term no larger than its half-width is set to NaN and the fit is
					// repeated without it. Example: K0 0.02 with t 2.78, disp 0.0004 and sXY 0.5
					// gives 2.78·0.02·0.707 ≈ 0.039, so K0 is dropped.
					if (Math.Abs (peaksK_1.Coefficients[0]) <= productValue) {
						peaksK_1.Coefficients[0] = Double.NaN;

						peaksK_1.FreeFactorExists = 0;

						// пересчет без свободного члена
						degFree = peaksK_1.Degree + peaksK_1.FreeFactorExists;
						var stepeneiSvobody = size - degFree;
						peaksK_1._stepeneiSvobody = stepeneiSvobody;

						// The refit uses base functions 1 to Degree, that is, every one chosen
						// above except the constant.
						var func = peaksK_1.GetBaseFunction(peaksK_1.Degree);
						var funcAll = peaksK_1.GetBaseFunction(5);
						for (Int32 k = 0; k < peaksK_1.Degree; k++)
							func[k] = funcAll[k + 1];

						var arr = new Double[size, func.Length];

						if (isW) {
							for (var j = 0; j < size; j++) {
								for (Int32 k = 0; k < func.Length; k++) {
									// With a single function the column is the response itself,
									// divided by the uncertainty when weighted.
									if (func.Length == 1) {
										arr[j, 0] = arrayR[j] / arrayU[j];
									} else {
										arr[j, k] = func[k](arrayR[j]) / arrayU[j];
									}
								}
							}
						} else {
							for (var j = 0; j < size; j++) {
								for (Int32 k = 0; k < func.Length; k++) {
									if (func.Length == 1) {
										arr[j, 0] = arrayR[j];
									} else {
										arr[j, k] = func[k] (arrayR[j]);
									}
								}
							}
						}
						var aT = Transp(arr);
						var ess = Mult(aT, arr);
						var ftfo = Invert(ess);
						var aCurveCalcedWithDegree = MultVector(aT, isW ? arrayArea : arrayConc);
						var m = MultVector(ftfo, aCurveCalcedWithDegree);

						// The refit coefficient m[k − 1] goes to slot k, leaving slot 0 NaN.
						for (Int32 k = 1; k <= peaksK_1.Degree; k++)
							peaksK_1.Coefficients[k] = m[k - 1];

						Double dispersM = 0;
						Double[] aCurveCalced = new Double[size];
						for (Int32 j = 0; j < size; j++) {
							double areaCurveCalced = 0;
							for (Int32 k = 1 - peaksK_1.FreeFactorExists; k <= peaksK_1.Degree; k++) {
								areaCurveCalced += m[k - 1] * func[k - 1] (arrayR[j]);
							}
							aCurveCalced[j] = areaCurveCalced;
						}
						for (Int32 j = 0; j < size; j++) {
							double raznA = aCurveCalced[j] - arrayConc[j];
							dispersM += raznA * raznA;
						}
						// Residual variance of the refit, divided by size − Degree degrees of
						// freedom.
						dispersM /= stepeneiSvobody;

						// отдаем результат
						disp = dispersM;
						sXY = ftfo[0, 0];
						peaksK_1.ftfObr = ftfo;
					}
				}
					break;
				}

				// A component whose four coefficients are all NaN gets the missing-calibration
				// note.
				if (Double.IsNaN (peaksK_1.Coefficients[0]) && Double.IsNaN (peaksK_1.Coefficients[1]) && Double.IsNaN (peaksK_1.Coefficients[2]) && Double.IsNaN (peaksK_1.Coefficients[3])) {
					peaksK_1.Note = Resources.Iso6974CallibrationIsMissing;
				}
			}

			// FunctionType follows the NaN pattern of K0..K3 and Degree becomes the number of
			// non-NaN coefficients; for example NaN, 0.01, 2e-6, NaN is type 2 with Degree 2.
			// Patterns not listed leave FunctionType at -1, which CalcFunc evaluates term by term.
			foreach (PeakKNew peaksK_1 in peaksK) {
				var koeffs = peaksK_1.Coefficients;
				if (Double.IsNaN(koeffs[0]) && !Double.IsNaN(koeffs[1]) && Double.IsNaN(koeffs[2]) && Double.IsNaN(koeffs[3])) {
					peaksK_1.FunctionType = 0; //линейная через ноль
					peaksK_1.Degree = 1;
				}
				
				if (!Double.IsNaN(koeffs[0]) && !Double.IsNaN(koeffs[1]) && Double.IsNaN(koeffs[2]) && Double.IsNaN(koeffs[3])) {
					peaksK_1.FunctionType = 1; //линейная с св.ч.
					peaksK_1.Degree = 2;
				}
				
				if (Double.IsNaN(koeffs[0]) && !Double.IsNaN(koeffs[1]) && !Double.IsNaN(koeffs[2]) && Double.IsNaN(koeffs[3])) {
					peaksK_1.FunctionType = 2; //квадратичная через ноль
					peaksK_1.Degree = 2;
				}
				
				if (!Double.IsNaN(koeffs[0]) && !Double.IsNaN(koeffs[1]) && !Double.IsNaN(koeffs[2]) && Double.IsNaN(koeffs[3])) {
					peaksK_1.FunctionType = 3; //квадратичная с св.ч.
					peaksK_1.Degree = 3;
				}
				
				if (Double.IsNaN(koeffs[0]) && !Double.IsNaN(koeffs[1]) && !Double.IsNaN(koeffs[2]) && !Double.IsNaN(koeffs[3])) {
					peaksK_1.FunctionType = 4; //кубическая через ноль
					peaksK_1.Degree = 3;
				}
				
				if (!Double.IsNaN(koeffs[0]) && !Double.IsNaN(koeffs[1]) && !Double.IsNaN(koeffs[2]) && !Double.IsNaN(koeffs[3])) {
					peaksK_1.FunctionType = 5; //кубическая с св.ч.
					peaksK_1.Degree = 4;
				}
			}

			return peaksK;
		}

        /// <summary>
        /// Looks up the Student coefficient for the given degrees of freedom in
        /// Iso6974_2000ex.StudValues; 0 degrees give NaN without a lookup. digits is always 15 and
        /// lets GetKoeffs round its test statistic to match.
        /// </summary>
        private static Double StudKoef(Int32 stepeneiSvobody, out Int32 digits)
		{
			digits = 15;

			Double result;
			// если степеней == 0 то и на ноль делим, и=nan
			if (stepeneiSvobody == 0) {
				result = Double.NaN;
			} else {
				var list = Iso6974_2000ex.StudValues.ToList();
				result = Iso6974_2000ex.GetKrit (list, stepeneiSvobody);
			}

			return result;
		}

	    /// <summary>
	    /// Groups a flat peak list into one PeakKNew per distinct name, in order of first
	    /// appearance. Each record collects every occurrence's certified concentration, its
	    /// uncertainty, amount (concentration times volume) and area, then splits them into
	    /// concentration levels whose peaks are sorted by area. numberFirstGRAD, when positive,
	    /// selects the chromatogram whose peak order becomes SequenceNumber.
	    /// </summary>
	    private static List<PeakKNew> GetPeaksWrappers(List<PeakWrapper> gradPeaks, int numberFirstGRAD = 0) {
		    List<PeakKNew> peaksGrad = new List<PeakKNew>();
		    List<String> peaksNamesGrad = new List<String>();
		    foreach (PeakWrapper gradPeak in gradPeaks) {
			    peaksNamesGrad.Add(gradPeak.Name);
		    }

		    peaksNamesGrad = peaksNamesGrad.Distinct().ToList();
            foreach (String peaksName in peaksNamesGrad) {
                peaksGrad.Add(new PeakKNew() {
                    SequenceNumber = 0, Name = peaksName, GsoConcsEqual = false, GradAndCalc = false, GsoConc = 0, GSOUncertPredef = 0,
                    ConcPeaks = new List<ConcPeakKNew>(),
                    Coefficients = new List<Double>(), ConcsC = new List<double>(), Concs = new List<Double>(), Uncerts = new List<Double>(),
                    Quans = new List<Double>(), QuansU = new List<Double>(), Resps = new List<Double>(), Volumes = new List<Double>(),
                    Degree = 0, FunctionType = -1, _varianceGSO = 0, _varianceSample = 0, _stepeneiSvobody = 0, FreeFactorExists = 0,
                    Note = "", Standard = "", ConcentrationsGSO = new List<double>(), ResponcesGSO = new List<double>(), VolumesGSO = new List<double>(), ExtraMinConc = 0, ExtraMaxConc = 0,
                    Messages = new List<String>(), XStar = 0, SxStar = 0, DeltaXStar = 0, Uabs = 0, Uotn = 0, X = 0, SX = 0, Smse2 = 0,
                    ResponcesES = new List<double>(), VolumesES = new List<double>(), ConcentrationsES = new List<double>(), SumConcNotInRange = false, ComponentConcNotInRange = false, IsSingleLevelCalced = false
                });
            }

            // Four NaN slots stand for K0..K3; NaN marks a term as absent for CalcFunc, the tables
            // and the type classification.
            foreach (PeakKNew peakKNew in peaksGrad) {
                peakKNew.Coefficients.Add(Double.NaN);
                peakKNew.Coefficients.Add(Double.NaN);
                peakKNew.Coefficients.Add(Double.NaN);
                peakKNew.Coefficients.Add(Double.NaN);
                foreach (PeakWrapper gradPeak in gradPeaks) {
                    if (peakKNew.Name == gradPeak.Name) {
                        if (numberFirstGRAD > 0 && gradPeak.ChromNumber == numberFirstGRAD) {
                            peakKNew.SequenceNumber = gradPeak.OrdinalNumber;
                        }

                        // ConcsC is reduced to distinct levels below, while Concs keeps one entry
                        // per peak.
                        peakKNew.ConcsC.Add(gradPeak.ConcStandard.Value);

                        peakKNew.Concs.Add(gradPeak.ConcStandard.Value);
                        peakKNew.Uncerts.Add(gradPeak.ConcStandard.Delta);
                        // Quans is the amount used as the fit target; concentration 2 and volume
                        // 0.5 give 1.
                        peakKNew.Quans.Add(gradPeak.ConcStandard.Value * gradPeak.Volume);
                        peakKNew.Resps.Add(gradPeak.Area);
                        // A later non-null Standard overwrites an earlier one, so the last
                        // matching peak in list order decides.
                        if(gradPeak.Standard != null) {
                            peakKNew.Standard = gradPeak.Standard;
                        }
                    }
                }
                // Levels are matched by exact double equality.
                peakKNew.ConcsC = peakKNew.ConcsC.Distinct().ToList();

                // GsoConcsEqual marks a single level; for sample records it gates the control-gas
                // steps in PreProcessing and CalcComposition.
                if (peakKNew.ConcsC.Count == 1) {
                    peakKNew.GsoConcsEqual = true;
                }
 
                // A zero uncertainty makes QuansU infinite or NaN.
                for (int i = 0; i < peakKNew.Quans.Count; i++) {
                    peakKNew.QuansU.Add(peakKNew.Quans[i] / peakKNew.Uncerts[i]);
                }

                foreach (double conc in peakKNew.ConcsC) {
                    ConcPeakKNew concPeak = new ConcPeakKNew();
                    concPeak.Name = peakKNew.Name;
                    concPeak.Conc = conc;
                    concPeak.Fact = 0;
                    concPeak.FactRound = 0;
                    concPeak.Krit = 0;
                    concPeak.KritRound = 0;
                    concPeak.PeaksW = new List<PeakWrapper>();
                    concPeak.Acceptability = true;
                    concPeak.NonNormalized = false;
                    peakKNew.ConcPeaks.Add(concPeak);
                }

                // Volumes is filled here level by level, so its order follows ConcsC rather than
                // the order in which Resps was filled.
                foreach (ConcPeakKNew concPeakKNew in peakKNew.ConcPeaks) {
                    foreach (PeakWrapper gradPeak in gradPeaks) {
                        if (concPeakKNew.Name == gradPeak.Name &&concPeakKNew.Conc == gradPeak.ConcStandard.Value) {
                            concPeakKNew.PeaksW.Add(gradPeak);
                            peakKNew.Volumes.Add(gradPeak.Volume);
                        }
                    }
                }

                // Ascending area order is required by the outlier checks, which find extremes by
                // position.
                foreach (ConcPeakKNew concPeak in peakKNew.ConcPeaks) {
                    concPeak.PeaksW = concPeak.PeaksW.OrderBy(a => a.Area).ToList();
                }

                // A single nonzero level shows as method B in the composition table; anything else
                // shows as A.
                if (peakKNew.ConcsC.Count == 1 && peakKNew.ConcsC[0] != 0) {
                    peakKNew.IsSingleLevelCalced = true;
                }
            }

            return peaksGrad;
        }

        /// <summary>
        /// Multiplies a matrix by a vector; the vector needs at least as many elements as the
        /// matrix has columns.
        /// </summary>
        private static Double[] MultVector (Double[,] matr, Double[] vector)
		{
			var a = matr.GetLength(0);
			var b = matr.GetLength(1);
        	var matr2 = new double[a];

			for (var i = 0; i < a; i++) {
				matr2[i] = 0;
				for (var j = 0; j < b; j++) {
					matr2[i] += matr[i, j] * vector[j];
				}
			}
			return matr2;
		}

		/// <summary>
		/// Gauss–Jordan inversion without row swaps: each row is divided by its diagonal element
		/// and that column is cleared from the other rows, with the same steps applied to an
		/// identity matrix. The input is reduced in place, and each caller passes a product built
		/// for this call alone. A zero on the diagonal during elimination divides by zero and
		/// yields infinities or NaN. Example: rows 4, 2 and 2, 2 invert to 0.5, −0.5 and −0.5, 1.
		/// </summary>
		private static Double[,] Invert (Double[,] matr) 
		{
			var numrows = matr.GetLength(0);
			var matrok = new Double[numrows, numrows];

			for (var i = 0; i < numrows; i++)
				matrok[i, i] = 1;
			for (var k = 0; k < numrows; k++) {
				// The pivot is read before the row loop, so the row elements can be divided in any
				// order.
				var b = matr[k, k];
				for (var i = numrows - 1; i >= 0; i--) {
					matrok[k, i] /= b;
					matr[k, i] /= b;
				}
				for (var j = 0; j < numrows; j++) {
					if (j == k) {
						continue;
					}
					b = matr[j, k];
					for (var i = numrows - 1; i >= 0; i--) {
						matrok[j, i] -= matrok[k, i] * b;
						matr[j, i] -= matr[k, i] * b;
					}
				}
			}
			return matrok;
		}

		/// <summary>
		/// Plain matrix product; the column count of matrA must equal the row count of matrB.
		/// </summary>
		private static Double[,] Mult (Double[,] matrA, Double[,] matrB)
		{
			var rowsA = matrA.GetLength(0);
			var colsB = matrB.GetLength(1);
			var colsA = matrA.GetLength(1);
			var result = new Double[rowsA, colsB];
			for (var i = 0; i < rowsA; i++) {
				for (var j = 0; j < colsB; j++) {
					result[i, j] = 0;
					for (var k = 0; k < colsA; k++)
						result[i, j] = result[i, j] + matrA[i, k] * matrB[k, j];
				}
			}

			return result;
		}

		/// <summary>
		/// Returns the transpose; numCols holds the input's row count, which becomes the output's
		/// column count.
		/// </summary>
		private static Double[,] Transp (Double[,] matr)
		{
			var numCols = matr.GetLength(0);
			var numRows = matr.GetLength(1);
			var matrTransp = new Double[numRows, numCols];
			for (var i = 0; i < numRows; i++)
				for (var j = 0; j < numCols; j++)
					matrTransp[i, j] = matr[j, i];
			return matrTransp;
		}

        /// <summary>
        /// Message-only subsections without a name, added when control-gas or calibration
        /// chromatograms are missing.
        /// </summary>
        private static ReportSubSection GsoCghromsNotChosen ()
        {
            ReportSubSection gsoChroms = new ReportSubSection ();
            gsoChroms.Messages.AddCell (Resources.Iso6974GsoChromsNotSelected, "R");
            return gsoChroms;
        }

        private static ReportSubSection OghCghromsNotChosen ()
        {
            ReportSubSection gradChroms = new ReportSubSection ();
            gradChroms.Messages.AddCell (Resources.Iso6974OghChromsNotSelected, "R");
            return gradChroms;
        }

        /// <summary>
        /// Lists chromatogram file names in a three-column table filled column by column.
        /// </summary>
        private static ReportSubSection OutputChromatograms (IEnumerable<Chromatogram> chromatograms, String name, String id)
        {
            ReportSubSection reportSubSection = new ReportSubSection
            {
                Id = id,
                Name = name,
                Style = TableStyle.Simple
            };

            List<String> cs = chromatograms.Select(c => Path.GetFileName(Utils.UnPrefix(c.Provider))).ToList();
            // Pads with empty names to a multiple of three so every row gets three cells.
            while (cs.Count % 3 != 0) {
                cs.Add("");
            }

            ReportTable reportTable = new ReportTable();

            // m is the row count, and cell (i, j) takes cs[i + j·m]; four names pad to six, giving
            // rows a, c, '' and b, d, ''.
            for (int m = cs.Count / 3, i = 0; i < m; i++)
            {
                Cells rowCells = new Cells();
                for (int j = 0; j < 3; j++) {
                    // Three non-breaking spaces are appended to each name to space the columns.
                    rowCells.AddCell(cs[i + j * m] + "&nbsp;&nbsp;&nbsp;", "R");
                }
                reportTable.Add(rowCells);
            }
            reportSubSection.Table = reportTable;
            return reportSubSection;
        }

	    /// <summary>
	    /// Builds the per-level table of inputs and outlier statistics: one row per peak, grouped
	    /// by component and concentration level, with needConcUncert adding the certified
	    /// concentration and uncertainty columns. It replaces the ConcPeaks lists of the records it
	    /// receives with sorted copies, and with the criterion None it overwrites their Fact and
	    /// Krit with NaN.
	    /// </summary>
	    private static ReportSubSection ComponentsConcTable(List<PeakKNew> peaksK, string round, string header, string id, Iso6974CheckingOutliersCriteria criteria, Boolean needConcUncert, ConcUnit concUnits) {
            ReportSubSection reportSubSection = new ReportSubSection {
                Id = id,
                Name = header,
                Style = TableStyle.BorderedHeader,
                SimpleHeaders = new List<string>(),
                AdditionalHeaders = new List<string>(),
                GroupForColumns = {0, 1, 2, 5},
                Table = new ReportTable()
            };

            string unitsConc = concUnits == ConcUnit.PartOfOne ? Resources.Iso6974UnitsConc : Resources.Iso6974PercentsConc;
            string unitsUncertainty = concUnits == ConcUnit.PartOfOne ? Resources.Iso6974UnitsUncertainty : Resources.Iso6974PercentsUncertainty;

            reportSubSection.AdditionalHeaders.Add(Resources.CommonComponent);
            // The two extra columns also add indices 6 and 7 to GroupForColumns.
            if (needConcUncert) {
                reportSubSection.AdditionalHeaders.Add(unitsConc);
                reportSubSection.AdditionalHeaders.Add(unitsUncertainty);
                reportSubSection.GroupForColumns.Add(6);
                reportSubSection.GroupForColumns.Add(7);
            }
            reportSubSection.AdditionalHeaders.Add(Resources.Iso6974InputData);
                reportSubSection.AdditionalHeaders.Add(Resources.Iso6974InputData);
                reportSubSection.AdditionalHeaders.Add(Resources.Iso6974CheckingForEmissions);
                reportSubSection.AdditionalHeaders.Add(Resources.Iso6974CheckingForEmissions);
                reportSubSection.AdditionalHeaders.Add(Resources.Iso6974CheckingForEmissions);
                // Header keys are added in the same order as the cells of each row below.
                reportSubSection.AddKeyAndSimpleHeader("Component", Resources.CommonComponent);
            if (needConcUncert) {
                reportSubSection.AddKeyAndSimpleHeader("Concentration", unitsConc);
                reportSubSection.AddKeyAndSimpleHeader("Uncertainty", unitsUncertainty);
            }
                reportSubSection.AddKeyAndSimpleHeader("Volume", Resources.Iso6974Volume);
                reportSubSection.AddKeyAndSimpleHeader("Response", Resources.Iso6974Response);
                reportSubSection.AddKeyAndSimpleHeader("RealValueOfStatistics", Resources.Iso6974RealValueOfStatistics);
                reportSubSection.AddKeyAndSimpleHeader("CriticalValue", Resources.Iso6974CriticalValue);
                reportSubSection.AddKeyAndSimpleHeader("Acceptability", Resources.CommonAcceptability);

            // Components appear in SequenceNumber order and levels in ascending concentration.
            peaksK = peaksK.OrderBy(n => n.SequenceNumber).ToList();

            foreach (PeakKNew peakKNew in peaksK) {
                peakKNew.ConcPeaks = peakKNew.ConcPeaks.OrderBy(c => c.Conc).ToList();
            }

            int counter = 0;

            foreach (PeakKNew peaksK1 in peaksK) {
                foreach (ConcPeakKNew concPeak in peaksK1.ConcPeaks) {
                    foreach (PeakWrapper peakWrapper in concPeak.PeaksW) {
                        String name = peaksK1.Name;
                        String conc = concPeak.Conc.ToString();
                        String concUnc = peakWrapper.ConcStandard.Delta.ToString();
                        String volume = String.Empty;
                        String resp = String.Empty;
                        String fact = String.Empty;
                        String krit = String.Empty;
                        // NonNormalized levels, too small to test, show that label instead of
                        // acceptable or unacceptable.
                        String acc = concPeak.Acceptability ? Resources.CommonAcceptable : Resources.CommonUnacceptable;
                        if (concPeak.NonNormalized) {
                            acc = Resources.Mvi263NonNormalized;
                        }
                        // With no criterion chosen, the statistics are cleared so they print as
                        // '-'.
                        if (criteria == Iso6974CheckingOutliersCriteria.None) {
                            concPeak.Fact = Double.NaN;
                            concPeak.FactRound = Double.NaN;
                            concPeak.Krit = Double.NaN;
                            concPeak.KritRound = Double.NaN;
                        }

                        // An unacceptable level highlights its statistic and verdict cells.
                        CellStyle cellStyle = CellStyle.Text;
                        if (!concPeak.Acceptability) {
                            cellStyle = CellStyle.WarningBackground;
                        }

                        // Zero concentrations and uncertainties and NaN volumes print as '-'.
                        conc = !concPeak.Conc.IsZero(1e-15) ? concPeak.Conc.ToString() : "-";
                        concUnc = !peakWrapper.ConcStandard.Delta.IsZero(1e-15) ? peakWrapper.ConcStandard.Delta.ToString() : "-";
                        volume = !Double.IsNaN(peakWrapper.Volume) ? peakWrapper.Volume.ToString() : "-";

                        // With "R" the raw values print; otherwise the area uses the format string
                        // and the statistics print the values already rounded by the outlier
                        // check.
                        if (round == "R") {
                            resp = !Double.IsNaN (peakWrapper.Area) ? peakWrapper.Area.ToString () : "-";
                            fact = !Double.IsNaN (concPeak.Fact) && !concPeak.Fact.IsZero (1e-15) ? concPeak.Fact.ToString () : "-";
                            krit = !Double.IsNaN (concPeak.Krit) && !concPeak.Krit.IsZero (1e-15) ? concPeak.Krit.ToString () : "-";                            
                        } else {
                            resp = !Double.IsNaN(peakWrapper.Area) ? peakWrapper.Area.ToString(round) : "-";
                            fact = !Double.IsNaN(concPeak.Fact) && !concPeak.Fact.IsZero(1e-15) ? concPeak.FactRound.ToString() : "-";
                            krit = !Double.IsNaN(concPeak.Krit) && !concPeak.Krit.IsZero(1e-15) ? concPeak.KritRound.ToString() : "-";
                        }

                        // Rows of even-numbered levels get a leading space, so cells of
                        // neighbouring levels never hold the same text even when their values
                        // match.
                        conc = (counter % 2 == 0 ? " " : string.Empty) + conc;
                        concUnc = (counter % 2 == 0 ? " " : string.Empty) + concUnc;
                        volume = (counter % 2 == 0 ? " " : string.Empty) + volume;
                        fact = (counter % 2 == 0 ? " " : string.Empty) + fact;
                        krit = (counter % 2 == 0 ? " " : string.Empty) + krit;
                        acc = (counter % 2 == 0 ? " " : string.Empty) + acc;

                        if (needConcUncert) {
                            reportSubSection.Table.Add(new Cells {
                                new Cell(name, "R"),
                                new Cell(conc, CellStyle.Text, "R"),
                                new Cell(concUnc, CellStyle.Text, "R"),
                                new Cell(volume, CellStyle.Text, "R"),
                                new Cell(resp, CellStyle.Text, "R"),
                                new Cell(fact, cellStyle, "R"),
                                new Cell(krit, CellStyle.Text, "R"),
                                new Cell(acc, cellStyle, "R")
                            });
                        } else {
                            reportSubSection.Table.Add(new Cells {
                                new Cell(name, "R"),
                                new Cell(volume, CellStyle.Text, "R"),
                                new Cell(resp, CellStyle.Text, "R"),
                                new Cell(fact, cellStyle, "R"),
                                new Cell(krit, CellStyle.Text, "R"),
                                new Cell(acc, cellStyle, "R")
                            });
                        }
                    }
                    // counter advances per level, not per row, so all rows of a level share the
                    // same prefix.
                    counter++;
                }
            }

            return reportSubSection;
        }

        /// <summary>
        /// One row per component with K0..K3, '-' for absent terms, under a header showing the
        /// polynomial form.
        /// </summary>
        private static ReportSubSection EquationTableNew (List<PeakKNew> peaksK, String round)
		{
            ReportSubSection reportSubSection = new ReportSubSection {
                Id = "GradEq",
                Name = Resources.Iso6974EquationCoeffsView + "Y(x) = K₀ + K₁∙x + K₂∙x² + K₃∙x³",
                Style = TableStyle.BorderedHeader,
                SimpleHeaders = new List<string>(),
                AdditionalHeaders = new List<string>(),
                Table = new ReportTable ()
            };

            reportSubSection.AdditionalHeaders.Add (Resources.CommonComponent);
            reportSubSection.AdditionalHeaders.Add (Resources.Iso6974EquationCoeffs);
            reportSubSection.AdditionalHeaders.Add (Resources.Iso6974EquationCoeffs);
            reportSubSection.AdditionalHeaders.Add (Resources.Iso6974EquationCoeffs);
            reportSubSection.AdditionalHeaders.Add (Resources.Iso6974EquationCoeffs);

            reportSubSection.AddKeyAndSimpleHeader ("Component", Resources.Gost34723Component);
            reportSubSection.AddKeyAndSimpleHeader ("K0", "K₀");
            reportSubSection.AddKeyAndSimpleHeader ("K1", "K₁");
            reportSubSection.AddKeyAndSimpleHeader ("K2", "K₂");
            reportSubSection.AddKeyAndSimpleHeader ("K3", "K₃");

            foreach (PeakKNew peakK in peaksK)
            {
                string name = peakK.Name;

                // Fixed and general formats become exponential with the same precision, F4
                // becoming E4; after the first component no F or G is left to replace. "R" passes
                // through as the round-trip format.
                if (round != "R") {
                    round = round.Replace("F", "E");
                    round = round.Replace("G", "E");
                }

                String K0 = Double.IsNaN(peakK.Coefficients[0]) ? "-" : peakK.Coefficients[0].ToString(round);
                String K1 = Double.IsNaN(peakK.Coefficients[1]) ? "-" : peakK.Coefficients[1].ToString(round);
                String K2 = Double.IsNaN(peakK.Coefficients[2]) ? "-" : peakK.Coefficients[2].ToString(round);
                String K3 = Double.IsNaN(peakK.Coefficients[3]) ? "-" : peakK.Coefficients[3].ToString(round);

                reportSubSection.Table.Add(new Cells {
                    new Cell(name, CellStyle.Bold, "R"),
                    new Cell (K0, CellStyle.Text, "R"),
                    new Cell (K1, CellStyle.Text, "R"),
                    new Cell (K2, CellStyle.Text, "R"),
                    new Cell (K3, CellStyle.Text, "R")
                });
            }

            return reportSubSection;
		}

        /// <summary>
        /// Shows for each component the values before normalization (XStar, SxStar) and after it
        /// (X, Sx), all formatted with round, where "R" is the round-trip format.
        /// </summary>
        private static ReportSubSection MeasurementsResultsTable (List<PeakKNew> peaksK, String round, ConcUnit concUnits)
        {
            ReportSubSection reportSubSection = new ReportSubSection {
                Id = "AddCalcTemp",
                Name = Resources.Iso6974MeasurementsResultsTable,
                Style = TableStyle.BorderedHeader,
                SimpleHeaders = new List<string>(),
                AdditionalHeaders = new List<string>(),
                Table = new ReportTable ()
            };

            string unitsNonNormalizedValues = concUnits == ConcUnit.PartOfOne ? Resources.Iso6974UnitsNonNormalizedValues : Resources.Iso6974PercentsNonNormalizedValues;
            string unitsNormalizedValues = concUnits == ConcUnit.PartOfOne ? Resources.Iso6974UnitsNormalizedValues : Resources.Iso6974PercentsNormalizedValues;

            reportSubSection.AdditionalHeaders.Add(Resources.CommonComponent);
            reportSubSection.AdditionalHeaders.Add(unitsNonNormalizedValues);
            reportSubSection.AdditionalHeaders.Add(unitsNonNormalizedValues);
            reportSubSection.AdditionalHeaders.Add(unitsNormalizedValues);
            reportSubSection.AdditionalHeaders.Add(unitsNormalizedValues);

            reportSubSection.AddKeyAndSimpleHeader("Component", Resources.CommonComponent);
            reportSubSection.AddKeyAndSimpleHeader ("Xstar", Resources.Iso6974Xstar);
            reportSubSection.AddKeyAndSimpleHeader ("SxStar", Resources.Iso6974SxStar);
            reportSubSection.AddKeyAndSimpleHeader ("X", Resources.Iso6974X);
            reportSubSection.AddKeyAndSimpleHeader ("Sx", Resources.Iso6974Sx);

            foreach (PeakKNew peakK in peaksK)
            {
                var name = peakK.Name;
                var xstar = peakK.XStar.ToString(round);
                var sxstar = peakK.SxStar.ToString(round);
                var x = peakK.X.ToString(round);
                var sx = peakK.SX.ToString (round);

                reportSubSection.Table.Add(new Cells{
                    new Cell(name, "R"),
                    new Cell(xstar, "R"),
                    new Cell(sxstar, "R"),
                    new Cell(x, "R"),
                    new Cell(sx, "R")
                });
            }

            return reportSubSection;
        }

        /// <summary>
        /// Lists each component that has a standard, one row per peak found for it, followed by the
        /// warnings collected by GetPeaksWithStandart.
        /// </summary>
        private static ReportSubSection PeaksWithStandartTable (List<PeaksWithStandart> peaks, List<String> peaksWithStandardMessages)
        {
            ReportSubSection reportSubSection = new ReportSubSection {
                Id = "AddCalc",
                Name = Resources.Iso6974IndirectMeasurements,
                Style = TableStyle.BorderedHeader,
                SimpleHeaders = new List<string>(),
                AdditionalHeaders = new List<string>(),
                GroupForColumns = {0, 1, 2},
                Table = new ReportTable ()
            };

            reportSubSection.IsNumerableMessages = false;

            reportSubSection.AdditionalHeaders.Add(Resources.CommonComponent);
            reportSubSection.AdditionalHeaders.Add (Resources.Iso6974Standard);
            reportSubSection.AdditionalHeaders.Add (Resources.Iso6974RelCoef);

            reportSubSection.AddKeyAndSimpleHeader ("Component", Resources.CommonComponent);
            reportSubSection.AddKeyAndSimpleHeader ("Standard", Resources.Iso6974Standard);
            reportSubSection.AddKeyAndSimpleHeader ("RelativeCoefficient", Resources.Iso6974RelCoef);

            int counter = 0;

            foreach (PeaksWithStandart value in peaks)
            {
                foreach (PeaksWithStandartValues perfrendPeaksCoefficient in value.Values)
                {
                    var standard = perfrendPeaksCoefficient.Standard;
                    var coefficient = perfrendPeaksCoefficient.Coefficient.ToString();

                    // Alternating leading spaces by component keep neighbouring components' cells
                    // distinct; the name cell carries no prefix.
                    standard = (counter % 2 == 0 ? " " : string.Empty) + standard;
                    coefficient = (counter % 2 == 0 ? " " : string.Empty) + coefficient;

                    reportSubSection.Table.Add(new Cells{
                        new Cell(value.Name, "R"),
                        new Cell(standard, "R"),
                        new Cell(coefficient, "R")
                    });
                }  
                counter++;
            }

            if (peaksWithStandardMessages.Count > 0) {
                foreach (String message in peaksWithStandardMessages) {
                    reportSubSection.Messages.AddCell(message, "R");
                }
            }

            return reportSubSection;
        }

        /// <summary>
        /// Final composition table: normalized X with absolute and relative uncertainty,
        /// convergence limit, working range, method letter and note per component, followed by a
        /// footnote when a note contains "1" and by the first record's messages.
        /// </summary>
        private static ReportSubSection GasCompositionTable (List<PeakKNew> peaksK, String round, ConcUnit concUnits)
		{
            String unitsGas = concUnits == ConcUnit.PartOfOne ? Resources.Iso6974UnitsConc : Resources.Iso6974PercentsConc;
            String unitsExt = Resources.Iso6974WorkRange + ", ";

            String unitsAbs = concUnits == ConcUnit.PartOfOne ? Resources.Iso6974DoliEd : Resources.Iso6974MolPer;
            String unitsAbsFull = unitsExt + unitsAbs;

            String unitsUn = concUnits == ConcUnit.PartOfOne ? Resources.Iso6974DoliEd : Resources.Iso6974MolPer;
            // Footnote text for the note "1" that CalcComposition sets when X falls outside the
            // working range.
            String hasWarning = "1 - " + Resources.Iso6974ConcNotInRange;

            ReportSubSection reportSubSection = new ReportSubSection {
                Id = "IndComp",
                Name = Resources.Gost54484GasComposition,
                Style = TableStyle.BorderedHeader,
                SimpleHeaders = new List<string>(),
                AdditionalHeaders = new List<string>(),
                Table = new ReportTable ()
            };

            reportSubSection.IsNumerableMessages = false;

            reportSubSection.AdditionalHeaders.Add(Resources.CommonComponent);
            reportSubSection.AdditionalHeaders.Add (unitsGas);
            reportSubSection.AdditionalHeaders.Add (Resources.Iso6974ExtUnc);
            reportSubSection.AdditionalHeaders.Add (Resources.Iso6974ExtUnc);
            reportSubSection.AdditionalHeaders.Add (Resources.Iso6974Convergence);
            reportSubSection.AdditionalHeaders.Add (unitsAbsFull);
            reportSubSection.AdditionalHeaders.Add (unitsAbsFull);
            reportSubSection.AdditionalHeaders.Add (Resources.Iso6974Method);
            reportSubSection.AdditionalHeaders.Add (Resources.CommonInfoNotes);

            reportSubSection.AddKeyAndSimpleHeader ("Component", Resources.CommonComponent);
            reportSubSection.AddKeyAndSimpleHeader ("Concentration", unitsGas);
            reportSubSection.AddKeyAndSimpleHeader ("UnAbs", unitsUn);
            reportSubSection.AddKeyAndSimpleHeader ("UnOtn", Resources.Iso6974RelPerc);
            reportSubSection.AddKeyAndSimpleHeader ("Convergence", Resources.Iso6974Convergence);
            reportSubSection.AddKeyAndSimpleHeader ("MinConc", Resources.Iso6974MinConc);
            reportSubSection.AddKeyAndSimpleHeader ("MaxConc", Resources.Iso6974MaxConc);
            reportSubSection.AddKeyAndSimpleHeader ("Method", Resources.Iso6974Method);
            reportSubSection.AddKeyAndSimpleHeader ("InfoNotes", Resources.CommonInfoNotes);

            bool hasNonReal = false;

            foreach (PeakKNew peakFirst in peaksK)
            {
                var name = peakFirst.Name;
                string x, uabs, uotn, deltaxstar;
                if (round == "R") {
                    x = peakFirst.X.ToString();
                    uabs = peakFirst.Uabs.ToString();
                    uotn = peakFirst.Uotn.ToString();
                    deltaxstar = peakFirst.DeltaXStar.ToString();
                } else {
                    // Uncertainties go through DeltaValueRounded with 2, and X with one more than
                    // the number of decimals in the rounded Uabs. Example: a rounded Uabs of 0.012
                    // has three decimals, so X is passed 4.
                    uabs = new DeltaValueRounded(peakFirst.Uabs, peakFirst.Uabs, 2).DeltaString;
                    uotn = new DeltaValueRounded(peakFirst.Uotn, peakFirst.Uotn, 2).DeltaString;
                    deltaxstar = new DeltaValueRounded(peakFirst.DeltaXStar, peakFirst.DeltaXStar, 2).DeltaString;
                    int countSymbols = HowManySymbols(MyConvert(uabs)) + 1;
                    x = new DeltaValueRounded(peakFirst.X, peakFirst.X, countSymbols).DeltaString;
                }
                // The working-range ends print with plain ToString, outside the rounding format.
                var extraMinConc = peakFirst.ExtraMinConc.ToString();
                var extraMaxConc = peakFirst.ExtraMaxConc.ToString();

                CellStyle cellStyle = CellStyle.Text;
                var note = peakFirst.Note;

                // A note containing "1" highlights X and triggers the footnote.
                if (note.Contains("1")) {
                    hasNonReal = true;
                    cellStyle = CellStyle.WarningBackground;
                }

                String mvk;
                if (peakFirst.IsSingleLevelCalced) {
                    mvk = "B";
                } else {
                    mvk = "A";
                }

                reportSubSection.Table.Add(new Cells{
                    new Cell(name, "R"),  
                    new Cell(x, cellStyle, "R"),
                    new Cell(uabs, "R"),
                    new Cell(uotn, "R"),
                    new Cell(deltaxstar, "R"),
                    new Cell(extraMinConc, "R"),
                    new Cell(extraMaxConc, "R"),
                    new Cell(mvk, "R"),
                    new Cell(note, "R")
                });
            }

            if (hasNonReal) {
                reportSubSection.Messages.AddCell(hasWarning, "R");
            }

            // Only the first record's messages are shown; CalcComposition puts the
            // sum-out-of-range warning there.
            foreach (String message in peaksK.FirstOrDefault().Messages) {
                reportSubSection.Messages.AddCell(message, "R");
            }

            return reportSubSection;
        }

        /// <summary>
        /// Counts the digits after the decimal separator in the current culture's text for number,
        /// accepting '.' or ','. Example: 0.012 gives 3. Zero and exponent text such as 1E-05 give
        /// 0.
        /// </summary>
        private static int HowManySymbols(double number)
        {
            int result = 0;

            if (number != 0) {
                string strDouble = number.ToString();
                int numdec = strDouble.IndexOf(".") + 1;
                if (numdec == 0) {
                    numdec = strDouble.IndexOf(",") + 1;
                }
                int numSymbols = strDouble.Length;
                if (numdec != 0) {
                    result = numSymbols - numdec;
                }
            }

            return result;
        }

        private static double MyConvert(object str)
        {
            double res = Double.NaN;
            try {
                res = Convert.ToDouble(str);
            } catch (Exception) { }

            return res;
        }
    }
}
