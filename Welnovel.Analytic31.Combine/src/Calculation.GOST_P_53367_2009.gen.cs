/*
 * Builds one report section for a sulfur-compound chromatography calculation. GetReportSection
 * reads the settings and checks CombineHelper.Md5Hash for the library file. It then fits a
 * calibration per component from the calibration chromatograms: one mean factor when every
 * component sits on a single non-flame-photometric detector, otherwise a log-log line. It judges
 * calibration acceptability and, in sulfur mode, turns sample peak areas into concentrations,
 * mercaptan sulfur and total sulfur with combined uncertainties. Optional steps add accuracy
 * control, peak resolution, detection limits from a blank chromatogram and a control-sample
 * comparison. Intermediate values pass between helpers mostly as PeakWrapper extras keyed by
 * strings and through static peak lists filled by GetReportSection, so the detection-limit helper
 * needs those lists set first.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.Combine.Base;
using Welnovel.Analytic31.Combine.Properties;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Quantitation.Process;
using Welnovel.Reference;
using Welnovel.Reference.Helpers;
using Welnovel.ReportHelper;
using Path = System.IO.Path;

namespace Welnovel.Analytic31.Combine.Calculations
{
    using Chromatogram = Welnovel.Chromatogram.Model.Chromatogram;

    /// <summary>
    /// All members except the protected ToString are static. GetReportSection is the entry point,
    /// and the other methods are its steps, called in the order it lays out.
    /// </summary>
    public class Gost53367_2009
    {
        /// <summary>
        /// Id names the calculation in settings lookups and report sections. It is also the prefix
        /// of the uncertainty and normalization extras keys, for example Id + UncertaintyRel.
        /// </summary>
        public const string Id = "Gost53367_2009";
        /// <summary>
        /// Passed with DllName to CombineHelper.Md5Hash in GetReportSection. When that check's Key
        /// is false, the report section is returned with no calculation content.
        /// </summary>
        public const string HashSigned = "22f68ada7e8ef7ba0a1b63a7b31ecd7b";
        public const string DllName = "Calculation.GOST_P_53367_2009.dll";

        /// <summary>
        /// Public key of the flag that decides whether the log-mode calibration table prints both
        /// equation forms or only the power form.
        /// </summary>
        public const string Gost53367NeedLogEquationConst = "Gost53367NeedLogEquation";

        /// <summary>
        /// Parameter names looked up through CombineBase.GetValue. Lookups compare the string
        /// values, so these values, not the constant names, must match the names stored in the
        /// calculation settings.
        /// </summary>
        private const string CommonCalculationConst = "CommonCalculation";
        private const string Gost53367IsNeedCalcAccuracyConst = "Gost53367IsNeedCalcAccuracy";
        private const string Gost53367IsNeedCalcTryConst = "Gost53367IsNeedCalcTry";
        private const string Gost53367IsNeedCalcLimitConst = "Gost34723IsNeedCalcLimit";
        private const string Gost53367IsNeedCalcResolutionConst = "Gost34723IsNeedCalcResolution";
        private const string Gost53367PressureConst = "Gost34723Pressure";
        private const string Gost53367TemperatureConst = "Gost34723Temperature";
        /// <summary>
        /// Group names given to the Extra entries written onto peaks. The keys themselves are
        /// spelled inline with a Gost53367_2009 prefix.
        /// </summary>
        private const string ConcFind = "ConcFind";
        private const string Samples = "Samples";
        private const string FunctionXh = "FunctionXh";
        private const string FunctionYh = "FunctionYh";
        private const string Volume = "Volume";
        /// <summary>
        /// Used as a whole extras key for the handbook flag, not appended to Id like the
        /// uncertainty keys.
        /// </summary>
        private const string Gost53367InHandbook = "Gost53367_2009InHandBook";
        private const string UncertaintyAbs = "UncertaintyAbs";
        private const string UncertaintyRel = "UncertaintyRel";
        private const string UncertaintyNorm = "UncertaintyNorm";
        /// <summary>
        /// Extras key holding the sample volume q of the peak's chromatogram. It is written first
        /// as a string and later replaced by a double.
        /// </summary>
        private const string Gost53367Vol = "Gost53367_2009Vol";
        private const string UncertaintyRelFull = "UncertaintyRelFull";
        private const string InHandBook = "InHandBook";
        private const string MolarMass = "MolarMass";
        private const string FunctionXForSulfurConc = "FunctionXForSulfurConc";
        private const string FunctionYForSulfurConc = "FunctionYForSulfurConc";

        // Report part
        private const string CalibrationSampleInfoConst = "GradConc";
        /// <summary>
        /// Subsection ids of the report. TypeCalibrationDependenciesConst is shared by the
        /// dependency table and the final calibration verdict.
        /// </summary>
        private const string TypeCalibrationDependenciesConst = "GradEq";
        private const string CheckingAcceptabilityGraduationAllConst = "GradCtrl";
        private const string AccuracyControlConst = "Ctrl";
        private const string SulfurComponentsConst = "IndComp";
        private const string PeakResolutionConst = "Resol";
        private const string NormalizedConst = "Normalized";

        /// <summary>
        /// Concentration range {lower, upper} over which the uncertainty line in
        /// MetrologicalChUoTemp applies. Keys are matched to peaks through IsRefSynonim2 on the
        /// component name or its group, so reference synonyms match too.
        /// </summary>
        private static readonly Dictionary<string, List<double>> MetrologicalChMassConcConst = new Dictionary<string, List<double>>
        {
            { "сероводород", new List<double> { 1, 50 }},
            { "карбонилсульфид", new List<double> { 1, 50 }},
            { "метилмеркаптан", new List<double> { 1, 50 }},
            { "этилмеркаптан", new List<double> { 1, 50 }},
            { "изопропилмеркаптан", new List<double> { 1, 50 }},
            { "трет-бутилмеркаптан", new List<double> { 1, 50 }},
            { "пропилмеркаптан", new List<double> { 1, 50 }},
            { "изобутилмеркаптан", new List<double> { 1, 50 }},
            { "втор-бутилмеркаптан", new List<double> { 1, 50 }},
            { "бутилмеркаптан", new List<double> { 1, 50 }}
        };

        /// <summary>
        /// Coefficients {a, b} of the relative uncertainty Uo = a − b·C, in percent, for each
        /// component. This table is read in parallel with MetrologicalChMassConcConst: range j of
        /// one list goes with coefficients j of the other.
        /// </summary>
        private static readonly Dictionary<string, List<double>> MetrologicalChUoTemp = new Dictionary<string, List<double>>
        {
            { "сероводород", new List<double> { 30, 0.2 }},
            { "карбонилсульфид", new List<double> { 25, 0.1 }},
            { "метилмеркаптан", new List<double> { 25, 0.1 }},
            { "этилмеркаптан", new List<double> { 25, 0.1 }},
            { "изопропилмеркаптан", new List<double> { 25, 0.1 }},
            { "трет-бутилмеркаптан", new List<double> { 25, 0.1 }},
            { "пропилмеркаптан", new List<double> { 25, 0.1 }},
            { "изобутилмеркаптан", new List<double> { 25, 0.1 }},
            { "втор-бутилмеркаптан", new List<double> { 25, 0.1 }},
            { "бутилмеркаптан", new List<double> { 25, 0.1 }}
        };

        /// <summary>
        /// Per component, a list of {lower, upper, normative relative uncertainty %} rows. Finding
        /// a component here is also what marks it as in the handbook, for calibration wrappers,
        /// calibration peaks and sample peak objects alike.
        /// </summary>
        private static readonly Dictionary<string, List<List<double>>> ReqMetrChMassConcNominalConst = new Dictionary
            <string, List<List<double>>>
        {
            {
                "сероводород",
                new List<List<double>>
                {
                    new List<double> { 5, 20, 10 },
                    new List<double> { 20.0000001, 50, 7 }
                }
            },
            {
                "карбонилсульфид",
                new List<List<double>>
                {
                    new List<double> { 5, 20, 10 },
                    new List<double> { 20.0000001, 50, 7 }
                }
            },
            {
                "метилмеркаптан",
                new List<List<double>>
                {
                    new List<double> { 5, 20, 10 },
                    new List<double> { 20.0000001, 50, 7 }
                }
            },
            {
                "этилмеркаптан",
                new List<List<double>>
                {
                    new List<double> { 5, 20, 10 },
                    new List<double> { 20.0000001, 50, 7 }
                }
            },
            {
                "изопропилмеркаптан",
                new List<List<double>>
                {
                    new List<double> { 5, 20, 10 },
                    new List<double> { 20.0000001, 50, 7 }
                }
            },
            {
                "трет-бутилмеркаптан",
                new List<List<double>>
                {
                    new List<double> { 5, 20, 10 },
                    new List<double> { 20.0000001, 50, 7 }
                }
            },
            {
                "пропилмеркаптан",
                new List<List<double>>
                {
                    new List<double> { 5, 20, 10 },
                    new List<double> { 20.0000001, 50, 7 }
                }
            },
            {
                "изобутилмеркаптан",
                new List<List<double>>
                {
                    new List<double> { 5, 20, 10 },
                    new List<double> { 20.0000001, 50, 7 }
                }
            },
            {
                "втор-бутилмеркаптан",
                new List<List<double>>
                {
                    new List<double> { 5, 20, 10 },
                    new List<double> { 20.0000001, 50, 7 }
                }
            },
            {
                "бутилмеркаптан",
                new List<List<double>>
                {
                    new List<double> { 5, 20, 10 },
                    new List<double> { 20.0000001, 50, 7 }
                }
            }
        };

        /// <summary>
        /// Calibration peaks of the last calibration chromatogram only. They supply calibration
        /// functions to sample peaks and the function extras used for detection limits.
        /// </summary>
        private static List<PeakWrapper> _usedPeaks;
        /// <summary>
        /// Calibration peaks of every calibration chromatogram. The regression, the uncertainties
        /// and the acceptability checks all run on these.
        /// </summary>
        private static List<PeakWrapper> _usedPeaksFull;
        /// <summary>
        /// Sample peaks of the analysed chromatograms. They are set only in sulfur mode and read
        /// directly by Gost53367CalcDetectLimit.
        /// </summary>
        private static List<PeakWrapper> _allIndividualPeaks;
        /// <summary>
        /// Calibration peaks again, fetched separately in sulfur mode so that detection-limit
        /// extras can be copied onto them.
        /// </summary>
        private static List<PeakWrapper> _allCalibratedPeaks;

        /// <summary>
        /// Name of the calculation currently being built. Every settings lookup and report-section
        /// name uses it.
        /// </summary>
        private static string _calcName;

        /// <summary>
        /// Calculation settings
        /// </summary>
        public static CalculationSettings DefaultSettings()
        {
            // Stored parameter defaults, version 11. The names here must match those read in
            // GetReportSection. The default calculation type here is sulfur mode, while
            // GetReportSection falls back to calibration control when the parameter is absent.
            return new CalculationSettings
            {
                Id = Id,
                Version = 11,
                IsActive = true,
                IsEnabled = true,
                Parameters = new ObservableCollection<Parameter>
                {
                    new Parameter { Name = "CommonReference", IsLock = true,
                        Action = ActionId.ReferenceEmbedded, Value = Resources.CommonEmbedded },
                    new Parameter { Name = CommonCalculationConst, Value = Gost53367CalculateType.SulfurContainingComponents },
                    new Parameter { Name = "CommonCalibrationChromatograms", Value = "", Action = ActionId.Chromatograms, IsLock = true },
                    new Parameter { Name = Gost53367NeedLogEquationConst, Value = false},
                    new Parameter { Name = "CommonConcUnit", Value = Resources.Gost53367ConcUnit, IsLock = true},
                    new Parameter { Name = Gost53367PressureConst, Value = 101.325, IsLock = true },
                    new Parameter { Name = Gost53367TemperatureConst, Value = Gost53367TemperatureToken.C20, IsLock = true},
                    new Parameter { Name = Gost53367IsNeedCalcAccuracyConst, Value = false},
                    new Parameter { Name = Gost53367IsNeedCalcTryConst, Value = false },
                    new Parameter { Name = Gost53367IsNeedCalcLimitConst, Value = false },
                    new Parameter { Name = "CommonChromatogramBlank", Value = "", Action = ActionId.Chromatograms, IsLock = true },
                    new Parameter { Name = Gost53367IsNeedCalcResolutionConst, Value = false },
                    new Parameter { Name = "CommonRounding", Value = "F3", Action = ActionId.Rounding, IsLock = true },
                    new Parameter { Name = "CommonReportSections", Value = Resources.CommonReportShowAll,
                        Values = new List<string> { Resources.Gost31371StandardSampleInfo, Resources.Gost53367CheckingTheAcceptabilityOfGraduation, Resources.Gost53367TypeCalibrationDependencies, Resources.Gost53367SulfarsTable },
                        Action = ActionId.ReportSections},
                    new Parameter { Name = "CommonNewPdfPage", Value = true }
                }
            };
        }

        #region Calc

        /// <summary>
        /// Builds the whole report section, and the order of steps matters. First chromatogram
        /// purposes are set. Then calibration wrappers and regression coefficients are computed,
        /// reference data and uncertainties are attached to the calibration peaks, and the
        /// acceptability tables are produced. Only in sulfur mode are sample peaks processed,
        /// followed by the optional checks in the order accuracy, resolution, detection limit,
        /// control sample. The peaks collected at the start are written back to data at the end.
        /// </summary>
        public static ReportSection GetReportSection(CombineData data, CombineSettings settings, string calcName)
        {
            // The hash check runs first. Its result only decides whether anything beyond the
            // section header is produced.
            var checkHash = CombineHelper.Md5Hash(DllName, HashSigned);
            _calcName = calcName;
            var section = new ReportSection
            {
                Id = Id,
                Name = CombineHelper.GetName(_calcName),
                IsNewPdfPage = CombineBase.IsNewPage(settings.Calculations, _calcName),
                SubSections = new List<ReportSubSection> { new ReportSubSection() },
                Messages = new Cells()
            };

            // On a failed check the section keeps its id, name and one empty subsection, and no
            // peaks are written back to data.
            if (!checkHash.Key)
            {
                return section;
            }

            // Null groups are replaced by an empty string because groups are later passed to
            // IsRefSynonim2, whose Regex.IsMatch throws on a null input.
            foreach (var peak in data.AllPeaks)
            {
                if (peak.Group == null)
                {
                    peak.Group = "";
                }
            }

           
            // Taken before any calculation, so these same peak objects are written to test output
            // and to the result at the end.
            var allPeaks = DataPreparation.GetAllPeaks(data, settings, ChromFilter.All).ToList(); // Save to report all peaks

            var allExtraNames = new[] { "Formula", MolarMass, "Extras" };

            // The reference package drives every synonym comparison made through IsRefSynonim2 in
            // the steps below.
            var reference = (ReferencePackage)CombineHelper.GetReference(settings.Calculations, Id, "");
            CombineHelper.GetReferenceData(data, settings.Calculations, Id, _calcName, allExtraNames, allPeaks);

            // Calculation settings
            section.AddSubSection(CombineHelper.GetCalculationSettingsForReport(settings, _calcName));

            // With no sample chromatogram (number 0), only calibration control is performed.
            var calcType = CombineBase.GetValue<Gost53367CalculateType>(settings.Calculations, _calcName, CommonCalculationConst, Gost53367CalculateType.GradControl);
            // Forcing calibration control here also means the accuracy, control-sample, limit and
            // resolution flags below are never read, since they are read only in sulfur mode.
            if (data.Package.Chromatogram.Number == 0)
            {
                calcType = Gost53367CalculateType.GradControl;
            }
          
            // Pressure defaults to 101.325 and temperature to C20 when the stored parameters are
            // absent.
            var gost53367Settings = new Gost53367Settings
            {
                Round = CombineBase.GetValue<string>(settings.Calculations, _calcName, "CommonRounding", ""),
                ConcentracionUnit = Resources.Gost53367ConcUnit,
                Pressure = CombineBase.GetValue(settings.Calculations, _calcName, Gost53367PressureConst, 101.325),
                Temperature = CombineBase.GetValue(settings.Calculations, _calcName, Gost53367TemperatureConst, Gost53367TemperatureToken.C20),
            };

            // R is the round-trip format. In this class it also marks that raw, unrounded values
            // are wanted, so several tables skip DeltaValueRounded when Round equals R.
            if (settings.IsNotRound)
            {
                gost53367Settings.Round = "R";
            }

            gost53367Settings.NeedLog = CombineBase.GetValue(settings.Calculations, _calcName, Gost53367NeedLogEquationConst, false);
           // All four table flags start off and are enabled from the report-sections parameter
           // below.
           gost53367Settings.StandardSampleInfoShow = false;
            gost53367Settings.CheckingTheAcceptabilityOfGraduationShow = false;
            gost53367Settings.TypeCalibrationDependenciesShow = false;
            gost53367Settings.SulfarsTableShow = false;
            var listReportSections = CombineBase.GetValue(settings.Calculations, _calcName, "CommonReportSections", "");
            // The show-all value enables every table. Otherwise each table is enabled when its
            // resource title occurs as a substring of the stored selection.
            if (listReportSections == Resources.CommonReportShowAll)
            {
                gost53367Settings.StandardSampleInfoShow = true;
                gost53367Settings.CheckingTheAcceptabilityOfGraduationShow = true;
                gost53367Settings.TypeCalibrationDependenciesShow = true;
                gost53367Settings.SulfarsTableShow = true;
            }
            else
            {
                if (listReportSections.Contains(Resources.Gost53367PassportGradSample))
                {
                    gost53367Settings.StandardSampleInfoShow = true;
                }

                if (listReportSections.Contains(Resources.Gost53367CheckingTheAcceptabilityOfGraduation))
                {
                    gost53367Settings.CheckingTheAcceptabilityOfGraduationShow = true;
                }

                if (listReportSections.Contains(Resources.Gost53367TypeCalibrationDependencies))
                {
                    gost53367Settings.TypeCalibrationDependenciesShow = true;
                }

                if (listReportSections.Contains(Resources.Gost53367SulfarsTable))
                {
                    gost53367Settings.SulfarsTableShow = true;
                }
            }
            // When these parameters are absent, accuracy control and the control-sample check
            // default to on, and limit and resolution default to off.
            if (calcType == Gost53367CalculateType.SulfurContainingComponents)
            {
                gost53367Settings.IsNeedCalcAccuracy =
                    CombineBase.GetValue(settings.Calculations, _calcName, Gost53367IsNeedCalcAccuracyConst, true);
                gost53367Settings.IsNeedCalcTry =
                    CombineBase.GetValue(settings.Calculations, _calcName, Gost53367IsNeedCalcTryConst, true);
                gost53367Settings.IsNeedCalcLimit =
                    CombineBase.GetValue(settings.Calculations, _calcName, Gost53367IsNeedCalcLimitConst, false);
                gost53367Settings.IsNeedCalcResolution =
                    CombineBase.GetValue(settings.Calculations, _calcName, Gost53367IsNeedCalcResolutionConst, false);
            }

            // The blank chromatogram is optional. Without it the detection-limit step reports a
            // message instead of a table.
            var haBlank = false;
            var noiseChrom = CombineBase.GetAdditionalChromatogram(settings.Calculations, data, _calcName, "CommonChromatogramBlank");
            if (noiseChrom != null)
            {
                haBlank = true;
                noiseChrom.Purpose = ChromatogramPurpose.Baseline;
            }

            var haCalibChromatograms = false;
            // Each chosen calibration chromatogram is tagged Calibration so that later code can
            // tell its peaks apart.
            var calibChromatograms = CombineBase.GetAdditionalChromatograms(settings.Calculations, data, _calcName, "CommonCalibrationChromatograms");
            if (calibChromatograms.Count > 0)
            {
                haCalibChromatograms = true;
                foreach (var chrom in calibChromatograms)
                {
                    chrom.Purpose = ChromatogramPurpose.Calibration;
                }
            }

            // This loop runs after the calibration tagging, so a chromatogram present in both sets
            // ends up tagged Analysis.
            foreach (var chrom in data.Package.AllChromatograms)
            {
                chrom.Purpose = ChromatogramPurpose.Analysis;
            }

            // Combined list used to find a peak's chromatogram by number and analysis date when
            // volumes are attached. Union drops repeated entries.
            var allChroms = data.Package.AllChromatograms.Union(calibChromatograms).ToList();

            // Experiment
            if (calibChromatograms.Count < 1)
            {
                // With no calibration chromatograms no calculation runs, and the section carries
                // only the settings and a message asking for them.
                var section2 = Gost53367NeedChooseOghChroms();
                if (section2 != null)
                {
                    section.AddSubSection(section2);
                }
            }
            else
            {
                // Same null-group guard as above, applied to the peaks on integrable channels of
                // the calibration chromatograms.
                foreach (var chrom in calibChromatograms)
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
               
                if (haCalibChromatograms)
                {
                    // The last calibration chromatogram in the chosen order supplies _usedPeaks. A
                    // peak is kept only when both its chromatogram number and its analysis date
                    // agree.
                    var oghChromLast = calibChromatograms.Last();
                    _usedPeaks = DataPreparation.GetAllPeaks(calibChromatograms, settings).ToList();
                    _usedPeaks =
                        _usedPeaks.Where(nChr => nChr.ChromNumber == oghChromLast.Number & nChr.ChromDate == oghChromLast.AnalyseDate)
                            .ToList(); 
                    
                    var usedPeaksFullString = new List<string>();
                    // A fresh list from the same source, left unfiltered, so the regression sees
                    // every calibration replicate.
                    _usedPeaksFull = DataPreparation.GetAllPeaks(calibChromatograms, settings).ToList();
                    // Builds the per-component point table and decides, per component, whether the
                    // linear model qualifies.
                    var gradKoeffsWrapper = Gost53367GetGradKoeffsWrapper(_usedPeaksFull,reference);

                    // The linear model is used only when every component qualifies; otherwise all
                    // components use the log fit.
                    var notLogCalcForAllComponents = gradKoeffsWrapper.All(l => l.DetectorsAreAllLinear);
                    
                    // Fills each wrapper's Koeffs and Equation and stores volumes on
                    // _usedPeaksFull. usedPeaksFullString comes back holding the distinct
                    // component names.
                    Gost53367CalcRegressionCoefficients(gost53367Settings, gradKoeffsWrapper,
                        allChroms, _usedPeaksFull, ref usedPeaksFullString, notLogCalcForAllComponents); // Calculate Regression Coefficients
                    // Runs after the regression. Reference data is attached to the calibration
                    // peaks before uncertainties are computed from them.
                    CombineHelper.GetReferenceData(data, settings.Calculations, Id, _calcName, allExtraNames, _usedPeaksFull);
                    // Writes the relative, absolute and normative uncertainty extras and the
                    // handbook flag onto each calibration peak.
                    Gost53367CalculationUncertainties(_usedPeaksFull, gost53367Settings.Round,reference); // Calculation uncertainties

                    // Rows for the calibration-sample passport table: one list per component and
                    // one entry per calibration peak.
                    var wrapper = Gost53367GetReportWrappers1(_usedPeaksFull, usedPeaksFullString,
                        gost53367Settings.Round, settings.IsNotRound); // Get report wrappers1

                    // In calibration-control mode this groups calibration replicates by
                    // concentration level and computes each level's response range and its
                    // permissible value.
                    var wrapper2 = Gost53367CalcRelativeDiscrepancy(_usedPeaksFull, Gost53367CalculateType.GradControl,data,reference); // Calculate relative discrepancy

                    // One flag for the passport table and one for the replicate-range table. They
                    // are combined below into the final verdict.
                    var graduationIsAcceptable = true;
                    var graduationIsAcceptable1 = true;
                    
                    // The list of calibration chromatogram files is added through CombineHelper,
                    // with the settings and calc name passed along.
                    CombineHelper.AddSubSection(section, OutputChromatograms(calibChromatograms, Resources.CommonCalibrationChromatograms), settings,
                        _calcName, Resources.CommonCalibrationChromatograms);

                    // The passport table is always built, even when hidden, because building it is
                    // what updates graduationIsAcceptable.
                    var section3 = Gost53367CalPasportTable(wrapper, ref graduationIsAcceptable);
                    if (section3 != null & gost53367Settings.StandardSampleInfoShow)
                    {
                        section.AddSubSection(section3);
                    }

                    // Components whose polynomial function is all zeros or all NaN never get
                    // NeedShow, and they are named in a message.
                    var noGradMessage = "";
                    var noShowComponents = "";

                    foreach (var w in wrapper)
                    {
                       
                        if (!w.NeedShow)
                        {
                            noShowComponents += w.Name + ", ";
                        }
                    }
                   
                    if (noShowComponents != "")
                    {
                        // Drops the trailing ", ".
                        noShowComponents = noShowComponents.Remove(noShowComponents.Length - 1, 1);
                        noShowComponents = noShowComponents.Remove(noShowComponents.Length - 1, 1);
                        noGradMessage = string.Format(Resources.Gost53367NoGradComponents, noShowComponents);
                    }

                    // Always added. It carries a message only when some component is missing from
                    // the handbook.
                    var section4 = Gost53367UncontrolledComponents(wrapper2);
                    section.AddSubSection(section4);

                    // Built even when hidden, for the same reason as the passport table: it is
                    // what sets graduationIsAcceptable1.
                    var section5 = Gost53367CheckingAcceptabilityGraduationAll(wrapper2, gost53367Settings.Round, ref graduationIsAcceptable1);
                    if (section5 != null & gost53367Settings.CheckingTheAcceptabilityOfGraduationShow)
                    {
                        section.AddSubSection(section5);
                    }

                    // The overall result must also respect the passport table verdict.
                    graduationIsAcceptable1 = graduationIsAcceptable1 & graduationIsAcceptable;

                    // A level with fewer than three replicates makes the whole calibration
                    // unacceptable.
                    foreach (var peak in wrapper2)
                    {
                        if (peak.ConcLessList.Count > 0)
                        {
                            graduationIsAcceptable1 = false;
                        }
                    }

                    // The equations were formatted during the regression step; this call only lays
                    // them out.
                    var section6 = Gost53367TypeCalibrationDependenciesTable(gradKoeffsWrapper, notLogCalcForAllComponents, gost53367Settings.NeedLog);
                    if (section6 != null & gost53367Settings.TypeCalibrationDependenciesShow)
                    {
                        section.AddSubSection(section6);
                    }

                    // The verdict subsection is always returned, so it is always added.
                    var section7 = Gost53367GradResults(graduationIsAcceptable1, noGradMessage);
                    if (section7 != null)
                    {
                        section.AddSubSection(section7);
                    }

                    // The sample part runs only in sulfur mode, and only when calibration
                    // chromatograms exist, since it needs their calibration functions.
                    if (calcType == Gost53367CalculateType.SulfurContainingComponents)
                    {
                        // Peaks of every sample chromatogram, gathered separately from allPeaks
                        // above. Both lists receive the same reference extras.
                        _allIndividualPeaks = DataPreparation.GetAllPeaks(data, settings, ChromFilter.All); // Find individual peaks
                        _allCalibratedPeaks = DataPreparation.GetAllPeaks(calibChromatograms, settings);
                        CombineHelper.GetReferenceData(data, settings.Calculations, Id, _calcName, allExtraNames, _allIndividualPeaks);
                        CombineHelper.GetReferenceData(data, settings.Calculations, Id, _calcName, allExtraNames, _allCalibratedPeaks);

                        // Attaches signal samples to sample peaks from the first sample
                        // chromatogram and returns its channels for the resolution step.
                        var channelsCol = PreliminaryWork(data, _allIndividualPeaks); // Preliminary work
                        // Sample peaks take their calibration function from the matching
                        // calibration peak.
                        foreach (var uPf in _usedPeaksFull)
                        {
                            foreach (var allPks in _allIndividualPeaks.Where(allPks => uPf.Name == allPks.Name))
                            {
                                allPks.Function = uPf.Function;
                            }
                        }

                        // Volume extras must exist on sample peaks before the uncertainties and
                        // concentrations read them.
                        Gost53367GetAdditionalExtrasExpressions(_allIndividualPeaks, allChroms);
                        
                        // Uncertainties here come from each sample peak's own ConcStandard.
                        Gost53367CalculationUncertainties(_allIndividualPeaks, gost53367Settings.Round, reference); // Uncertainties
                        // Accuracy mode on sample peaks: replicates are grouped by reference
                        // concentration, with tighter multipliers and the fewer-than-six check.
                        var wrapper3 =
                            Gost53367CalcRelativeDiscrepancy(_allIndividualPeaks, Gost53367CalculateType.SulfurContainingComponents, data, reference); // Calculate relative discrepancy

                        var rangeErrors = new List<string>();
                        // The main sample calculation. It returns one object per component, plus
                        // zero rows for absent hydrogen sulfide and carbonyl sulfide, and appends
                        // range messages to rangeErrors.
                        var sulfwrapper = Gost53367SulfurContainingComponents(_allIndividualPeaks, _usedPeaks, allChroms,
                            gost53367Settings, data, reference, gradKoeffsWrapper, notLogCalcForAllComponents, rangeErrors); // Sulphar Containing Components
                        // Each component out of range adds the same message, so duplicates are
                        // removed before reporting.
                        rangeErrors = rangeErrors.Distinct().ToList();
                        foreach (var peak in wrapper2)
                        {
                            if (peak.ConcLessList.Count > 0)
                            {
                                graduationIsAcceptable1 = false;
                            }
                        }

                        CombineHelper.AddSubSection(section, OutputChromatograms(data.Package.AllChromatograms.ToList(), Resources.Gost53367SampleChroms), settings,
                            _calcName, Resources.Gost53367SampleChroms);

                        // Number of sample chromatograms. The report uses it to decide whether
                        // absent hydrogen sulfide and carbonyl sulfide were checked often enough.
                        var chromCount = data.Package.AllChromatograms.Count();

                        var section8 = Gost53367SulfursReport(sulfwrapper, chromCount, reference, gost53367Settings, rangeErrors);
                        if (section8 != null & gost53367Settings.SulfarsTableShow)
                        {
                            section.AddSubSection(section8);
                        }
                        
                        // Accuracy control adds its sections only when at least one sample peak
                        // carries a positive reference concentration.
                        if (gost53367Settings.IsNeedCalcAccuracy)
                        {
                            var ctrlStatus = true;
                            // Accuracy control needs at least one positive reference concentration
                            // in the samples.
                            if (wrapper3.Count > 0 & wrapper3.Any(v => v.Values.Any(c => c.Conc > 0)))
                            {
                                var section9 = Gost53367CalcAccuracyHeader();
                                section.AddSubSection(section9);
                            }
                            else
                            {
                                ctrlStatus = false;
                            }

                            if (ctrlStatus)
                            {
                                // Numbers the per-component tables so their ids read CtrlAcc1,
                                // CtrlAcc2 and so on, distinct from the header's CtrlAcc.
                                var sectionNumber = 1;
                                foreach (var peak in wrapper3)
                                {
                                    // Only handbook components with a positive reference
                                    // concentration get a table.
                                    if (peak.InHandBook & peak.Values.Any(c => c.Conc > 0))
                                    {
                                        var peakGraduationIsAcceptable = true;
                                        // isCalc set to true selects the accuracy-control messages
                                        // inside the table builder.
                                        var section10 =
                                            Gost53367CheckingAcceptabilityGraduation(peak, gost53367Settings.Round, true, ref peakGraduationIsAcceptable, false, sectionNumber);
                                        if (section10 != null)
                                        {
                                            section.AddSubSection(section10);
                                        }

                                        sectionNumber++;
                                    }
                                }

                                // Lists components that have any level with fewer than three
                                // replicates.
                                var section11 = Gost53367CalcAccuracyResults(wrapper3);
                                if (section11 != null)
                                {
                                    section.AddSubSection(section11);
                                }
                            }
                        }

                        if (gost53367Settings.IsNeedCalcResolution)
                        {
                            // Computes the mean resolution of each pair of adjacent component
                            // names.
                            var section12 = Gost53367CreateWrappersAndFindResolution(_allIndividualPeaks, channelsCol);
                            var section13 = Gost53367PeakResolutionReport(section12, settings, gost53367Settings.Round);
                            if (section13 != null)
                            {
                                section.AddSubSection(section13);
                            }
                        }

                        if (gost53367Settings.IsNeedCalcLimit)
                        {
                            // Returns null when no blank was chosen, or when a sample peak's
                            // detector is absent from the blank.
                            var detectLimitPeaksColl = Gost53367CalcDetectLimit(noiseChrom, _allIndividualPeaks,
                                allChroms, haBlank);
                            if (detectLimitPeaksColl != null)
                            {
                                var section14 = Gost53367DetectLimit(detectLimitPeaksColl, noiseChrom, settings, gost53367Settings.Round);
                                if (section14 != null)
                                {
                                    section.AddSubSection(section14);
                                }
                            }
                            else
                            {
                                var section14 = new ReportSubSection { Messages = new Cells() };
                                section14.Messages.AddCell(Resources.Gost53367NoHaChromNoDetectlimit, "R");
                                section.AddSubSection(section14);
                            }
                        }

                        if (gost53367Settings.IsNeedCalcTry)
                        {
                            // Compares each component's mean concentration with the reference
                            // concentration set in the control chromatogram.
                            var section15 = Gost53367CalcTryReport(sulfwrapper, data, _allIndividualPeaks, gost53367Settings.Round);
                            if (section15 != null)
                            {
                                section.AddSubSection(section15);
                            }
                        }
                    }
                }
            }

            // Runs whether or not the sulfur branch ran. The peaks gathered at the start are
            // exported and stored under the calc name.
            CombineBase.OutputTestData(data, settings.IsTestMode, allPeaks, Id, "");
            data.AddAllPeaksResult(_calcName, allPeaks);

            return section;
        }
        #endregion

        #region Prep

        /// <summary>
        /// Tags sample peaks with the signal samples of their own channel in the first sample
        /// chromatogram, matched on analysis date, number and detector, and returns that
        /// chromatogram's channels. Peaks of other chromatograms get no Samples extra. For those,
        /// the resolution helpers fall back to the channel samples passed to them.
        /// </summary>
        public static List<Channel> PreliminaryWork(CombineData data, List<PeakWrapper> allIndividualPeaks)
        {
            var channelsCol = new List<Channel>();

            // Only the first sample chromatogram supplies channels and samples; throws if there is
            // none.
            for (var i = 0; i < 1; i++)
            {
                var chrom = data.Package.AllChromatograms.ToList()[i];
                foreach (var channel in chrom.Channels)
                {
                    foreach (var peak in allIndividualPeaks)
                    {
                        if (peak.ChromDate == chrom.AnalyseDate & peak.ChromNumber == chrom.Number & peak.Detector == channel.Name)
                        {
                            // Stored as an extra so each peak carries its own signal data into the
                            // resolution calculation.
                            peak.Extras.AddOrSet(new Extra { Key = "Gost53367_2009Samples", Group = Samples, Value = channel.Samples });
                        }
                    }
                  
                    channelsCol.Add(channel);
                }

            }

            return channelsCol;
        }
        /// <summary>
        /// Builds one calibration wrapper per distinct component name. Each wrapper holds one point
        /// (detector, certified concentration, area, volume) per distinct calibration chromatogram
        /// id. The method then marks components whose points sit on differing detectors, marks the
        /// linear-model candidates, and marks handbook membership.
        /// </summary>
        public static List<Gost53367GradKoeffsWrapper> Gost53367GetGradKoeffsWrapper(List<PeakWrapper> usedPeaksFull,ReferencePackage reference)
        {
            var gradKoeffsWrapper = new List<Gost53367GradKoeffsWrapper>();

            // Distinct chromatogram ids in first-seen order. Every component gets a point for each
            // of them.
            var usedPeaksFullChrom = new List<string>();
            var usedPeaksFullString = new List<string>();

            foreach (var uPf in usedPeaksFull)
            {
                usedPeaksFullChrom.Add(uPf.ChromId);
                usedPeaksFullString.Add(uPf.Name);
            }

            usedPeaksFullString = usedPeaksFullString.Distinct().ToList();

            usedPeaksFullChrom = usedPeaksFullChrom.Distinct().ToList();

            foreach (var unique in usedPeaksFullString)
            {
                var kfWrap = new Gost53367GradKoeffsWrapper
                {
                    Name = unique, // Fill wrapper
                    DetectorsAreNotEqual = false,
                    DetectorsAreAllLinear = false,
                    Equation = new List<string>(),
                    Koeffs = new List<double>(),
                    InHandbook = false
                };

                var kfInsideWrap = new List<Gost53367GradKoeffsValuesWrapper>();
                foreach (var ch in usedPeaksFullChrom)
                {
                    // These defaults stand when the component has no peak in this chromatogram: an
                    // empty detector and zero concentration, response and volume. Linear mode
                    // skips such zero points when averaging.
                    var detector = "";
                    var conc = 0.0;
                    var resp = 0.0;
                    var vol = 0.0;

                    foreach (var uPn in usedPeaksFull)
                    {
                        // If a component appears twice in one chromatogram, the last peak wins.
                        if (uPn.Name == unique & uPn.ChromId == ch)
                        {
                            detector = uPn.Detector;
                            // A NaN certified concentration becomes 0, which also excludes the
                            // point from the linear average.
                            conc = double.IsNaN(uPn.ConcStandard.Value) ? 0.0 : uPn.ConcStandard.Value;
                            resp = uPn.Area;
                            vol = uPn.Volume;
                        }
                    }

                    kfInsideWrap.Add(new Gost53367GradKoeffsValuesWrapper
                    {
                        Name = kfWrap.Name, // Fill gradient wrapper
                        ChromId = ch,
                        Detector = detector,
                        Conc = conc,
                        Resp = resp,
                        Vol = vol
                    });
                }

                kfWrap.Values = kfInsideWrap;

                gradKoeffsWrapper.Add(kfWrap);
            }

            foreach (var peak in gradKoeffsWrapper)
            {
                // Assumes every component has at least one value, which holds because one value is
                // created per distinct chromatogram.
                var detector = peak.Values.FirstOrDefault().Detector;
                // Any point on another detector sets DetectorsAreNotEqual. A component absent from
                // some calibration chromatogram has an empty detector there, so it is marked too.
                foreach (var wr in peak.Values)
                {
                    if (wr.Detector != detector)
                    {
                        peak.DetectorsAreNotEqual = true;
                    }
                }
            }

            foreach (var peak in gradKoeffsWrapper) // Decide how to proceed
            {
                if (!peak.DetectorsAreNotEqual)
                {
                    // Components flagged with unequal detectors are never linear, and one such
                    // component switches every component to the log fit.
                    var detector = peak.Values.FirstOrDefault().Detector;
                    // PFD/PPFD detectors are excluded from the linear model; only components
                    // measured on one non-flame-photometric detector qualify as linear.
                    if (!(detector.ToLower().Contains(Resources.Gost53367DetectorPFD.ToLower()) ||
                          detector.ToLower().Contains(Resources.Gost53367DetectorPPFD.ToLower())))
                    {
                        peak.DetectorsAreAllLinear = true;
                    }
                }
            }

            // A match through reference synonyms to any key of the normative table puts the
            // component in the handbook.
            foreach (var wr in gradKoeffsWrapper)
            {
                var mass = ReqMetrChMassConcNominalConst.FirstOrDefault(r => IsRefSynonim2(reference, wr.Name, r.Key));
                // FirstOrDefault on a dictionary returns a default pair with a null key when
                // nothing matches, so a null key means "not in the table".
                if (mass.Key != null | mass.Value != null)
                {
                    wr.InHandbook = true;
                }
            }

            return gradKoeffsWrapper;
        }

        /// <summary>
        /// Computes the sample results per component. Sample peaks receive the calibration
        /// functions and are grouped by name, and each group gets its molar mass, calibration
        /// coefficients and normative ranges. Each peak's concentration comes from its area and
        /// volume, followed by the component mean, spread and relative uncertainty. Mercaptan and
        /// total sulfur contributions and their quadrature uncertainties are summed, the combined
        /// totals are stored on the first object, and rows for hydrogen sulfide and carbonyl
        /// sulfide are ensured.
        /// </summary>
        private static List<Gost53367PeakObject> Gost53367SulfurContainingComponents(List<PeakWrapper> allIndividualPeaks, List<PeakWrapper> usedPeaks, List<Chromatogram> allChrs, Gost53367Settings settingsGost, CombineData data,ReferencePackage reference, List<Gost53367GradKoeffsWrapper> gradKoeffsWrapper, bool needLinearCalc, List<string> rangeErrors)
        {
            var wrapper = new List<Gost53367PeakObject>();
            var uniquePeakNames1 = new List<string>();
            // Distinct names in first-seen order give the row order of the sulfur table.
            foreach (var aIp in allIndividualPeaks)
            {
                uniquePeakNames1.Add(aIp.Name);
            }

            uniquePeakNames1 = uniquePeakNames1.Distinct().ToList();

            // Create main wrapper collection
            wrapper = new List<Gost53367PeakObject>();

            if (allIndividualPeaks.Count > 0)
            {
                // Runs after the caller's copy from all calibration peaks. For a name present in
                // the last calibration chromatogram, that chromatogram's function is the one that
                // remains.
                foreach (var uP in usedPeaks)
                {
                    foreach (var allPks in allIndividualPeaks.Where(allPks => allPks.Name == uP.Name))
                    {
                        allPks.Function = uP.Function;
                    }
                }

                // Here is wrappers
                wrapper = uniquePeakNames1.Select(upf => new Gost53367PeakObject()
                {
                    K = 0,
                    Koeffs = new List<double>(),
                    Name1 = upf,
                    Name2 = "",
                    Cmid = 0,
                    Conc = 0,
                    Cmax = 0,
                    Cmin = 0,
                    CmidMerc = 0,
                    CommonSulfar = 0,
                    IsMercaptan = false,
                    IsSulfur = false,
                    Uabs = double.NaN,
                    Urel = double.NaN,
                    Rc = double.NaN,
                    Rlim = double.NaN,
                    Kmid = 0,
                    MolarMassSulfar = 0,
                    PeaksWrappers2 = new List<PeakWrapper>(),
                    InHandBook = false,
                    MetrologicalChUoTemp = new List<List<double>>(),
                    MetrologicalChMassConcTemp = new List<List<double>>(),
                    sUrelM = double.NaN,
                    sUrel = double.NaN,
                    sUabsM = double.NaN,
                    sUabs = double.NaN,
                    Acceptability = Resources.CommonAcceptable
                }).ToList();

                // Searching in referens sulfars data
                foreach (var pO in wrapper)
                {
                    foreach (var peakWrapper in allIndividualPeaks)
                    {
                        if (pO.Name1 == peakWrapper.Name)
                        {
                            // A NaN molar mass keeps the component out of the handbook and leaves
                            // MolarMassSulfar at 0.
                            var molarMass = peakWrapper.Extras.GetExtraValue("Gost53367_2009MolarMass", double.NaN); // Add molar mass
                            var mass = ReqMetrChMassConcNominalConst.FirstOrDefault(r => IsRefSynonim2(reference, pO.Name1, r.Key));
                            if ((mass.Key != null | mass.Value != null) & !double.IsNaN(molarMass))
                            {
                                pO.InHandBook = true;
                                pO.MolarMassSulfar = molarMass;
                            }

                            // Collects the component's peaks from every sample chromatogram; these
                            // are the replicates averaged below.
                            pO.PeaksWrappers2.Add(peakWrapper);
                        }
                    }
                }

                // Duplicates the assignment in the next loop. Both set K from Koeffs[0], which
                // exists only in linear mode.
                if (needLinearCalc)
                {
                    foreach (var pO in wrapper)
                    {
                        foreach (var gradKoeff in gradKoeffsWrapper)
                        {
                            if (pO.Name1 == gradKoeff.Name)
                            {
                                pO.K = gradKoeff.Koeffs[0];
                            }
                        }
                    }
                }

                // In log mode the object shares the wrapper's Koeffs list rather than holding a
                // copy.
                foreach (var pO in wrapper)
                {
                    foreach (var gradKoeff in gradKoeffsWrapper)
                    {
                        if (pO.Name1 == gradKoeff.Name)
                        {
                            if (needLinearCalc)
                            {
                                pO.K = gradKoeff.Koeffs[0];
                            }
                            else
                            {
                                pO.Koeffs = gradKoeff.Koeffs;
                            }
                        }
                    }
                }

                foreach (var pO in wrapper)
                {
                    // Matches the range table by component name or by the group of its first peak,
                    // so a peak named differently can still find its entry through its group.
                    var metrChMassConcNominal = MetrologicalChMassConcConst.FirstOrDefault(r =>
                    {
                        var firstPeak = pO.PeaksWrappers2.FirstOrDefault();
                        return firstPeak != null && (IsRefSynonim2(reference, pO.Name1, r.Key) || IsRefSynonim2(reference, firstPeak.Group, r.Key));
                    });
                    // A component with no reference entry adds a null range. Later loops skip null
                    // entries.
                    pO.MetrologicalChMassConcTemp.Add(metrChMassConcNominal.Value);

                    var metrChUoTemp = MetrologicalChUoTemp.FirstOrDefault(r =>
                    {
                        var firstPeak = pO.PeaksWrappers2.FirstOrDefault();
                        return firstPeak != null && (IsRefSynonim2(reference, pO.Name1, r.Key) || IsRefSynonim2(reference, firstPeak.Group, r.Key));
                    });
                    pO.MetrologicalChUoTemp.Add(metrChUoTemp.Value);
                }

                foreach (var pO in wrapper)
                {
                    // Calculation
                    Gost53367GetAdditionalExtrasExpressions(pO.PeaksWrappers2, allChrs);
                    foreach (var peakWrapper in pO.PeaksWrappers2)
                    {
                        // Kmid is a plain sum of areas at this point.
                        pO.Kmid = pO.Kmid + peakWrapper.Area;
                    }

                    // Kmid becomes the mean peak area. A component with no peaks would give 0/0;
                    // wrappers are built from allIndividualPeaks, so every one has at least one
                    // peak.
                    pO.Kmid = pO.Kmid / pO.PeaksWrappers2.Count;
                }

                foreach (var pO in wrapper)
                {
                    foreach (var peakWrapper in pO.PeaksWrappers2)
                    {
                        // First throws if the peak's chromatogram is not in allChrs, because only
                        // then is the volume extra missing. A value that does not convert gives
                        // NaN.
                        var vol = MyConvert(peakWrapper.Extras
                            .First(e => e.Key == "Gost53367_2009Volume").Value);
                        // In linear mode K is used and Koeffs is empty. In log mode Koeffs holds
                        // the intercept and the slope.
                        var concentration = Concentration(peakWrapper.Area, vol, pO.K, pO.Koeffs, needLinearCalc);
                        // The per-peak concentration is kept as an extra; Cmax, Cmin and the
                        // log-mode mean read it back.
                        peakWrapper.Extras.AddOrSet(new Extra { Key = "Gost53367_2009ConcFind", Group = ConcFind, Value = concentration });
                    }
                }

                foreach (var pO in wrapper)
                {
                    for (var j = 0; j < pO.PeaksWrappers2.Count; j++)
                    {
                        if (needLinearCalc)
                        {
                            // The same k·A/q as Concentration, recomputed from the peak's Volume
                            // property rather than the extra.
                            pO.Cmid = pO.Cmid + (pO.K * pO.PeaksWrappers2[j].Area) / pO.PeaksWrappers2[j].Volume;
                        }
                        else
                        {
                            // The log branch takes the stored ConcFind. 1.0 is used only when the
                            // extra is missing, which the loop above prevents.
                            pO.Cmid = pO.Cmid + pO.PeaksWrappers2[j].Extras.GetExtraValue("Gost53367_2009ConcFind", 1.0);
                        }
                    }
                    // Cmid is the mean of the per-peak concentrations. Example: 9, 10 and 11 give
                    // 10.
                    pO.Cmid = pO.Cmid / pO.PeaksWrappers2.Count;
                }

                // sumL and sumS1 collect the total and mercaptan sulfur concentrations. The square
                // roots of the two variance sums are divided by them to give the relative totals.
                var sumMerc1 = 0.0;
                var sumL = 0.0;
                var sumIpLir1 = 0.0;
                var sumS1 = 0.0;

                foreach (var pO in wrapper)
                {
                    if (pO.PeaksWrappers2.Count > 0)
                    {
                        // Peaks missing the extra count as 0 in the extremes.
                        pO.Cmax = pO.PeaksWrappers2.Max(c => c.Extras.GetExtraValue("Gost53367_2009ConcFind", 0.0));
                        pO.Cmin = pO.PeaksWrappers2.Min(c => c.Extras.GetExtraValue("Gost53367_2009ConcFind", 0.0));
                    }
                    else
                    {
                        pO.Cmax = double.NaN;
                        pO.Cmin = double.NaN;
                    }

                    if (pO.InHandBook)
                    {
                        // quantity1 becomes 1 when the formula text holds sh, which alone marks a
                        // mercaptan.
                        var quantity1 = 0;
                        // Mercaptan detection, in order: "sh" in the formula text, then the name,
                        // then formula CnH(2n+2)S. Example: CH4S has 1 C, 4 H and 1 S, so it
                        // qualifies.
                        if (pO.PeaksWrappers2.FirstOrDefault().Extras.GetExtraValue("Gost53367_2009Formula", "").ToString().ToLower().Contains("sh"))
                        {
                            quantity1++;
                        }

                        if (quantity1 == 1)
                        {
                            pO.IsMercaptan = true;
                        }
                        else
                        {
                            if (pO.Name1.Contains("тиол") | pO.Name1.Contains("меркаптан") | pO.Name1.Contains("mercaptan") |
                                pO.Name1.Contains("thiol"))
                            {
                                pO.IsMercaptan = true;
                            }
                            else
                            {
                                var ff = pO.PeaksWrappers2.FirstOrDefault();
                                if (ff.ChemFormula != null)
                                {
                                    var cAmount = ff.ChemFormula.AtomCount("C");
                                    var hAmount = ff.ChemFormula.AtomCount("H");
                                    var sAmount = ff.ChemFormula.AtomCount("S");
                                    if (hAmount == 2 * cAmount + 2 && sAmount == 1 && cAmount > 0)
                                    {
                                        pO.IsMercaptan = true;
                                    }
                                }
                            }
                        }

                        // Any "s" in the lowercased formula marks the component as sulfur. This
                        // runs only for handbook components.
                        if (pO.PeaksWrappers2.FirstOrDefault().Extras.GetExtraValue("Gost53367_2009Formula", "").ToString().ToLower().Contains("s")) // Is Sulfur
                        {
                            pO.IsSulfur = true;
                        }

                        // Each object holds exactly one range and one coefficient pair, added
                        // above. A null range from an unmatched component is skipped.
                        if (pO.MetrologicalChMassConcTemp.Count > 0 & pO.MetrologicalChUoTemp.Count > 0)
                        {
                            for (var j = 0; j < pO.MetrologicalChMassConcTemp.Count; j++)
                            {
                                if (pO.MetrologicalChMassConcTemp[j] != null)
                                {
                                    if (pO.Cmid >= pO.MetrologicalChMassConcTemp[j][0] &
                                        pO.Cmid <= pO.MetrologicalChMassConcTemp[j][1])
                                    {
                                        // Relative measurement uncertainty from the standard's
                                        // linear formula U = a − b·C. Example: hydrogen sulfide
                                        // (30, 0.2) at C = 10 gives 28%, and the others (25, 0.1)
                                        // at C = 10 give 24%. Only C in [1, 50] is covered.
                                        pO.Urel = (pO.MetrologicalChUoTemp[j][0] -
                                                  pO.MetrologicalChUoTemp[j][1] * pO.Cmid);
                                    }
                                    else if (pO.Cmid < pO.MetrologicalChMassConcTemp[j][0])
                                    {
                                        // Below the lowest normative concentration the uncertainty
                                        // is forced to zero and a range message is queued. Above
                                        // 50, Urel stays NaN.
                                        pO.Urel = 0;
                                        rangeErrors.Add(Resources.Gost53367ConcLessRange);
                                    }
                                }
                            }
                        }
                    }

                    if (pO.IsMercaptan)
                    {
                        // Converts component mass concentration to sulfur concentration by the
                        // sulfur/molar-mass ratio (32.07 = atomic mass of sulfur). Example: methyl
                        // mercaptan M ≈ 48.1 at 10 gives 6.67. A zero molar mass, for components
                        // not found in the reference, gives infinity or NaN.
                        var concMerc = (pO.Cmid * 32.07) / (pO.MolarMassSulfar);
                        sumS1 = sumS1 + concMerc;

                        // Absolute uncertainties are added in quadrature. sumIpLir1 collects the
                        // mercaptan terms and sumMerc1 the total-sulfur terms; their square roots
                        // become the combined uncertainties.
                        var uAbsMerc = (pO.Urel * concMerc) / 100;
                        var meas = uAbsMerc * uAbsMerc;

                        sumIpLir1 = sumIpLir1 + meas;
                    }

                    var sTotalConc = (pO.Cmid * 32.07) / (pO.MolarMassSulfar);

                    sumL = sumL + sTotalConc;

                    // Absolute uncertainty of the component in concentration units. Example: Urel
                    // 24 at Cmid 10 gives 2.4.
                    pO.Uabs = (pO.Urel * pO.Cmid) / 100;
                    // The same relative uncertainty, applied to the sulfur-equivalent
                    // concentration, feeds the total-sulfur variance.
                    var uAbs = (pO.Urel * sTotalConc) / 100;
                    var msr = uAbs * uAbs;

                    sumMerc1 = sumMerc1 + msr;

                    if (pO.IsMercaptan)
                    {
                        // Mercaptan sulfur concentration per component; the report sums it into
                        // the mercaptan sulfur row.
                        pO.CmidMerc = (pO.Cmid * 32.07) / (pO.MolarMassSulfar);
                    }

                    // er is the number of sulfur atoms. It stays 1 unless a handbook sulfur
                    // component has a parsed formula.
                    var er = 1;

                    if (pO.InHandBook & pO.IsSulfur)
                    {
                        if (pO.PeaksWrappers2.FirstOrDefault().ChemFormula != null)
                        {
                            er = pO.PeaksWrappers2.FirstOrDefault().ChemFormula.AtomCount("S");
                        }
                    }

                    // The sulfur contribution is scaled by the number of S atoms when the formula
                    // is known. Example: a disulfide with M = 94.2 at 10 with 2 S gives 6.81.
                    pO.CommonSulfar = (pO.Cmid * 32.07 * er) / (pO.MolarMassSulfar);

                    // Repeatability limit: 14% for 1–20 and 10% above 20 up to 50. Outside these
                    // it stays NaN.
                    if (pO.Cmid >= 1 && pO.Cmid <= 20)
                    {
                        pO.Rlim = 14;
                    }
                    else if (pO.Cmid > 20 && pO.Cmid <= 50)
                    {
                        pO.Rlim = 10;
                    }

                    if (pO.PeaksWrappers2.Count >= 2)
                    {
                        // Relative spread of replicate results in percent. Example: max 11, min 9,
                        // mean 10 gives 20. Needs at least two peaks; otherwise it stays NaN.
                        pO.Rc = ((pO.Cmax - pO.Cmin) / (pO.Cmid)) * 100;
                    }
                }

                // Zero accumulated variance is reported as NaN rather than 0, so a total built
                // only from zero-uncertainty components shows blank.
                var sUabsMerc = double.IsNaN(sumMerc1) | sumMerc1.IsZero(1e-15) ? double.NaN : Math.Sqrt(sumMerc1);
                // Relative total-sulfur uncertainty in percent of the summed sulfur concentration.
                // Example: sqrt(variance) 0.5 over a sum of 10 gives 5.
                var sUm = (sUabsMerc * 100) / sumL;
                // Unlike the total, a zero mercaptan variance gives 0 here rather than NaN.
                var sUabs = double.IsNaN(sumIpLir1) ? double.NaN : Math.Sqrt(sumIpLir1);
                // Relative mercaptan uncertainty in percent of the summed mercaptan sulfur. With
                // no mercaptans this is 0/0 and gives NaN.
                var sUrelM = (sUabs * 100) / sumS1;

                // The combined totals are carried on the first wrapper only;
                // Gost53367SulfursReport reads them back from the same element.
                wrapper.FirstOrDefault().sUrelM = sUrelM;
                wrapper.FirstOrDefault().sUrel = sUm;
                // Value carries the mercaptan uncertainty, Delta the total-sulfur uncertainty.
                // Gost53367SulfursReport reads ValueSource and DeltaSource in that sense.
                wrapper.FirstOrDefault().CommonMercaptanSulfur123 = new DeltaValueRounded(sUabs, sUabsMerc, 0);
            }
            else
            {
                // Without sample peaks the table still lists hydrogen sulfide and carbonyl sulfide
                // as zero rows, since the report expects them.
                var noPeaksCompNames = new List<string> { Resources.Gost53367HydrogenSulfide, Resources.Gost53367CarbonylSulfide };
                // Creates the two rows with zero values and no peaks.
                wrapper = NoPeaksCreateCollection(wrapper, noPeaksCompNames);
            }

            var noH2SChrom = true;
            var noCosChrom = true;

            // Checks by synonym, so a sample component recorded under another reference name still
            // counts as present.
            foreach (var peak in wrapper)
            {
                if (IsRefSynonim2(reference, peak.Name1, Resources.Gost53367HydrogenSulfide))
                {
                    noH2SChrom = false;
                }

                if (IsRefSynonim2(reference, peak.Name1, Resources.Gost53367CarbonylSulfide))
                {
                    noCosChrom = false;
                }
            }

            // Hydrogen sulfide and carbonyl sulfide always appear in the table, as zero rows when
            // absent.
            if (noH2SChrom)
            {
                var noPeaksCompNames = new List<string> { Resources.Gost53367HydrogenSulfide };
                wrapper = NoPeaksCreateCollection(wrapper, noPeaksCompNames);
            }

            if (noCosChrom)
            {
                var noPeaksCompNames = new List<string> { Resources.Gost53367CarbonylSulfide };
                wrapper = NoPeaksCreateCollection(wrapper, noPeaksCompNames);
            }

            return wrapper;
        }

        /// <summary>
        /// Creates table for report from empty compounds
        /// </summary>
        /// <param name="peaksObjects1"> Object of found Gost53367 peaks</param>
        /// <param name="peaksNames"> List of names of peaks</param>
        public static List<Gost53367PeakObject> NoPeaksCreateCollection(List<Gost53367PeakObject> peaksObjects1, List<string> peaksNames)
        {
            foreach (var peaksName in peaksNames)
            {
                // The rows are marked in-handbook and sulfur so the report lists them with zero
                // concentration and uncertainties. The input list itself is extended and returned.
                // CommonMercaptanSulfur123 is not set; the report handles that by creating an
                // empty pair.
                peaksObjects1.Add(new Gost53367PeakObject()
                {
                    Name1 = peaksName,
                    Name2 = "",
                    Cmid = 0,
                    Conc = 0,
                    Cmax = 0,
                    Cmin = 0,
                    CmidMerc = 0,
                    CommonSulfar = 0,
                    IsMercaptan = false,
                    IsSulfur = true,
                    Uabs = 0,
                    Urel = 0,
                    Rc = 0,
                    Rlim = 0,
                    Kmid = 0,
                    MolarMassSulfar = 0,
                    PeaksWrappers2 = new List<PeakWrapper>(),
                    InHandBook = true,
                    MetrologicalChUoTemp = new List<List<double>>(),
                    MetrologicalChMassConcTemp = new List<List<double>>()
                });
            }

            return peaksObjects1;
        }

        private static double Concentration(double responce, double volume, double k, List<double> koefs, bool needLinearCalc)
        {
            // NaN is returned when the log branch throws.
            var result = double.NaN;

            if (!needLinearCalc) // not Linear calc
            {
                try
                {
                    // Inverts the log-log calibration lg(A) = koefs[1]·lg(C·q) + koefs[0], so C =
                    // 10^((lg A − koefs[0]) / koefs[1]) / q. Example: koefs = {1, 2}, A = 10000, q
                    // = 2 gives 10^((4 − 1) / 2) / 2 ≈ 15.81. A zero or negative response yields
                    // NaN or infinity rather than an exception; the catch only absorbs a koefs
                    // list shorter than two.
                    result = (Math.Pow(10, (Math.Log10(responce) - koefs[0]) / koefs[1])) / volume;
                }
                catch (Exception)
                {
                }
            }
            else // Single or Mult Linear
            {
                // Linear model C = k·A/q, where k is the mean of Conc·Vol/Resp over the
                // calibration points. Example: k = 0.002, A = 10000, q = 2 gives 10.
                result =  (k*responce)/ volume;
            }

            return result;
        }

        /// <summary>
        /// Pairs each component with the next distinct component name and computes their mean
        /// resolution over the sample chromatograms. Names are ordered by detector, busiest first,
        /// and within a detector by first appearance after the peaks are sorted by chromatogram
        /// number. For each occurrence of its first name, an object holds a list with that peak and
        /// the second name's peak from the same chromatogram.
        /// </summary>
        private static List<Gost53367PeakObject> Gost53367CreateWrappersAndFindResolution(List<PeakWrapper> allIndividualPeaks, List<Channel> channelsCol)
        {
            // Ordering by chromatogram number makes first appearance, and so the name order,
            // follow the chromatogram sequence. The caller's list is not reordered.
            allIndividualPeaks =
                allIndividualPeaks.OrderBy(n => n.ChromNumber).ToList();

            // To find quantity of individual peaks:
            var uniquePeakNames1 = new List<string>();

            var uniqueDetectors = new List<string>();
            
            foreach (var aIp in allIndividualPeaks)
            {
                uniqueDetectors.Add(aIp.Detector);
            }

            uniqueDetectors = uniqueDetectors.Distinct().ToList();

            var uniqueDetectorsWrapper = new List<Gost53367ChannelsPeaks>();
            foreach (var ud in uniqueDetectors)
            {
                uniqueDetectorsWrapper.Add(new Gost53367ChannelsPeaks
                {
                    Channel = ud,
                    Peaks = new List<string>(),
                    SamplesData = new Samples()
                });
            }

            // For each detector, the distinct names of its peaks in order of first appearance.
            foreach (var ud in uniqueDetectorsWrapper)
            {
                foreach (var aIp in allIndividualPeaks)
                {
                    if (ud.Channel == aIp.Detector)
                    {
                        ud.Peaks.Add(aIp.Name);
                    }
                }

                ud.Peaks = ud.Peaks.Distinct().ToList();
            }

            // Detectors with more distinct peaks come first, so neighbor pairs follow the busiest
            // channel's peak order.
            uniqueDetectorsWrapper = uniqueDetectorsWrapper.OrderByDescending(p => p.Peaks.Count).ToList();

            // Each detector takes the samples of the same-named channel from the first sample
            // chromatogram.
            foreach (var udw in uniqueDetectorsWrapper)
            {
                foreach (var channel in channelsCol)
                {
                    if (udw.Channel == channel.Name)
                    {
                        udw.SamplesData = channel.Samples;
                    }
                }
            }

            foreach (var udw in uniqueDetectorsWrapper)
            {
                foreach (var peaks in udw.Peaks)
                {
                    uniquePeakNames1.Add(peaks);
                }
            }

            uniquePeakNames1 = uniquePeakNames1.Distinct().ToList();

            var peaksResObjects = new List<Gost53367PeakObject>();

            // Example: names A, B, C give the pairs A–B, B–C, and C with an empty partner.
            for (var i = 0; i < uniquePeakNames1.Count; i++)
            {
                if (i < uniquePeakNames1.Count - 1)
                {
                    peaksResObjects.Add(new Gost53367PeakObject()
                    {
                        Name1 = uniquePeakNames1[i],
                        Name2 = uniquePeakNames1[i + 1],
                        PeaksWrappers = new List<List<PeakWrapper>>(),
                        SamplesData = new Samples()
                    });
                }
                else
                {
                    peaksResObjects.Add(new Gost53367PeakObject()
                    {
                        Name1 = uniquePeakNames1[i],
                        Name2 = "",
                        PeaksWrappers = new List<List<PeakWrapper>>(),
                        SamplesData = new Samples()
                    });
                }
            }

            // One inner list per occurrence of the first name, each starting with that peak.
            foreach (var prObj in peaksResObjects)
            {
                foreach (var aIp in allIndividualPeaks)
                {
                    if (prObj.Name1 == aIp.Name)
                    {
                        prObj.PeaksWrappers.Add(new List<PeakWrapper> { aIp });
                    }
                }
            }

            // The second name's peak is appended only to lists from the same chromatogram id. Only
            // the first two entries of a list are used.
            foreach (var prObj in peaksResObjects)
            {
                foreach (var aIp in allIndividualPeaks)
                {
                    if (prObj.Name2 == aIp.Name)
                    {
                        foreach (var peakW in prObj.PeaksWrappers)
                        {
                            if (peakW[0].ChromId == aIp.ChromId)
                            {
                                peakW.Add(aIp);
                            }
                        }
                    }
                }
            }

            // A name seen on several detectors takes the samples of the last matching detector.
            foreach (var prObj in peaksResObjects)
            {
                foreach (var udw in uniqueDetectorsWrapper)
                {
                    foreach (var peak in udw.Peaks)
                    {
                        if (prObj.Name1 == peak)
                        {
                            prObj.SamplesData = udw.SamplesData;
                        }
                    }
                }
            }

            foreach (var prObj in peaksResObjects)
            {
                // When no chromatogram holds both peaks, pairCount stays 0 and the mean below is
                // 0/0, which is NaN.
                var resolution = 0.0;
                var pairCount = 0;
                foreach (var peakW in prObj.PeaksWrappers)
                {
                    if (peakW.Count > 1)
                    {
                        pairCount++;
                        var firstPeak = peakW[0];
                        var secondPeak = peakW[1];
                        
                        if (firstPeak.Detector == null)
                        {
                            firstPeak.Detector = "";
                        }

                        if (secondPeak.Detector == null)
                        {
                            secondPeak.Detector = "";
                        }
                        
                        if (firstPeak.Detector == secondPeak.Detector)
                        {
                            // Per-chromatogram resolutions are summed for the average below.
                            var result = Gost53367FindResolution(firstPeak, secondPeak,prObj.SamplesData);
                            resolution = resolution + result;
                        }
                        else
                        {
                            resolution = double.NaN;
                        }
                    }
                }

                // The averaged resolution over the replicate chromatograms that hold both peaks. One
                // pair on different detectors makes the whole result NaN.
                prObj.Resolution = resolution / pairCount;

                // The last name in order has no neighbor, and fewer than two replicates give no
                // reliable average. Both report NaN, which the resolution report drops.
                if (prObj.PeaksWrappers.Count < 2 | prObj.Name2 == "")
                {
                    prObj.Resolution = double.NaN;
                }
            }
            return peaksResObjects;
        }

        /// <summary>
        /// Computes the resolution of two adjacent peaks from the difference of their apex times
        /// and their widths at a fraction of height. Each peak gets a straight baseline between its
        /// integration boundaries. When the peaks touch, the depth of the valley decides which
        /// height fraction and factor are used.
        /// </summary>
        private static double Gost53367FindResolution(PeakWrapper peakExA, PeakWrapper peakExB, Samples _samples)
        {
            // The names are crossed on purpose: peakPointsA belongs to peakExB, and the top-time
            // difference is B minus A.
            var peakPointsA = peakExB.Points;
            var peakPointsB = peakExA.Points;

            Line line1;
            int beginIndex1, endIndex1;
            line1 = Gost53367GetLine(peakExB, out beginIndex1, out endIndex1,_samples);

            Line line2;
            int beginIndex2, endIndex2;
            line2 = Gost53367GetLine(peakExA, out beginIndex2, out endIndex2,_samples);

            // Defaults: factor 1.177, with widths taken at half height.
            var factor1 = 1.177;
            var factor2 = 1/2.0;

            // The resolution factors change only when the two peaks touch (B's end equals A's
            // begin). The smaller valley height above the two baselines is then compared with the
            // half heights to choose between half-height width, 0.607 height, or the 0.5/0.882 pair.
            if (Math.Abs(peakPointsB.End.Time - peakPointsA.Begin.Time) < 1e-9)
            {
                // The valley samples come from peak A's own extra, falling back to the channel
                // samples passed in.
                var samples = peakExA.Extras.GetExtraValue("Gost53367_2009Samples",_samples);

                // depth1 is A's signal above its baseline at A's end, and depth2 is B's signal
                // above its baseline at B's start. The smaller one is taken as the valley depth.
                var depth1 = Math.Abs(samples.Data[endIndex2] - line2.X2Y(endIndex2));
                var depth2 = Math.Abs(samples.Data[beginIndex1] - line1.X2Y(beginIndex1));
                var depth = depth1 < depth2 ? depth1 : depth2;

                // A valley at or below the baseline keeps the half-height defaults.
                if (depth > 0)
                {
                    var hmax1 = peakExA.Height;
                    var val1 = hmax1 / 2.0;

                    var hmax2 = peakExB.Height;
                    var val2 = hmax2 / 2.0;

                    // Example: heights 100 and 80 give half heights 50 and 40. A valley of 45
                    // exceeds 40, so the 0.607 levels 60.7 and 48.56 are tried next. Since 45 is
                    // below 48.56, the factor becomes 1 with widths at 0.607 of height.
                    if (Math.Min(val1, val2) < depth)
                    {
                        var val3 = hmax1 * 0.607;
                        val2 = hmax2 * 0.607;

                        if (Math.Min(val3, val2) < depth)
                        {
                            factor1 = 0.5;
                            factor2 = 0.882;
                        }
                        else
                        {
                            factor1 = 1;
                            factor2 = 0.607;
                        }
                    }
                }
            }

            // Both widths are measured at the same fraction of each peak's own height.
            var part1 = Gost53367GetPartHeightWidth(peakExB, line1, beginIndex1, endIndex1, factor2,_samples);
            var part2 = Gost53367GetPartHeightWidth(peakExA, line2, beginIndex2, endIndex2, factor2,_samples);

            // Resolution = factor·(retention-time difference)/(sum of widths at the chosen
            // fraction of height). With defaults 1.177 and half height, it is the usual
            // 1.177·Δt/(w½A + w½B). Example: Δt 0.2, widths 0.05 each gives 2.354.
            var nr1 = (factor1 * (peakPointsA.Top.Time - peakPointsB.Top.Time)) / (part1 + part2);

            return nr1;
        }
       
        /// <summary>
        /// Returns the width of a peak, in the time units of the samples, at the given fraction of
        /// its height, measured as signal minus the baseline line.
        /// </summary>
        private static double Gost53367GetPartHeightWidth(PeakWrapper peakEx, Line line, int beginIndex, int endIndex,
            double part, Samples _samples)
        {
            // Target level above the baseline. Example: height 100 at 0.5 gives 50.
            var height = peakEx.Height * part;

            var begIndex = beginIndex;
            var endInd = endIndex;

            // Walks from the baseline-corrected start until the signal first reaches the target
            // height, then until it falls below it. The width is the time between. If the height
            // is never reached, begin and end stay the peak bounds.
            for (var i = beginIndex; i < endIndex; i++)
            {
                var absDiff = Math.Abs(_samples.Data[i] - line.X2Y(i));

                if (begIndex == beginIndex)
                {
                    if (absDiff >= height)
                    {
                        begIndex = i;
                    }
                }
                else
                {
                    if (absDiff < height)
                    {
                        endInd = i - 1;
                        break;
                    }
                }
            }

            // Sample indices are converted back to time. If the level is never left, the end stays
            // at the integration end.
            return _samples.IndexToTime(endInd) - _samples.IndexToTime(begIndex);
        }

        /// <summary>
        /// Builds the peak's baseline as a straight line through its begin and end responses, with
        /// sample indices as the x-axis. It also returns those indices for the width and depth
        /// calculations.
        /// </summary>
        private static Line Gost53367GetLine(PeakWrapper peakEx, out int beginIndex, out int endIndex, Samples _samples)
        {
            // Uses the peak's own samples when present, otherwise the channel samples passed in.
            var samples = peakEx.Extras.GetExtraValue("Gost53367_2009Samples",_samples);
            beginIndex = samples.TimeToIndex(peakEx.Points.Begin.Time);
            endIndex = samples.TimeToIndex(peakEx.Points.End.Time);
            // Boundaries outside the data are clamped to the first and last sample.
            if (beginIndex < 0)
            {
                beginIndex = 0;
            }

            if (endIndex >= samples.Data.Count)
            {
                endIndex = samples.Data.Count - 1;
            }

            return new Line(beginIndex, peakEx.Points.Begin.Response,
                endIndex, peakEx.Points.End.Response);
        }

        /// <summary>
        /// Lists the mean detection limit of each sample component against the fixed normative 0.3
        /// and names those above it. The blank chromatogram's number and analysis date head the
        /// section.
        /// </summary>
        private static ReportSubSection Gost53367DetectLimit(List<DetectLimitPeaks53367> detectLimitPeaksColl, Chromatogram noiseChrom, CombineSettings settings, string round)
        {
            var result = new ReportSubSection
            {
                Id = "DetectLimit", // Section with table
                Name = Resources.CommonMdl,
                Style = TableStyle.Material,
                Table = new ReportTable(),
                Messages = new Cells(string.Format("{0}: #{1} {2:yyyy-MM-dd HH:mm:ss}", Resources.Gost57975BlankChrom, noiseChrom.Number, noiseChrom.AnalyseDate))
            };

            // Create table
            result.AddKeyAndSimpleHeader("Component", Resources.CommonComponent);
            result.AddKeyAndSimpleHeader("CommonMdl", Resources.Gost53367CommonMdl);
            result.AddKeyAndSimpleHeader("MdlNorm", Resources.Gost53367CommonMdlNorm);

            // Raw mode skips the two-digit rounding below.
            if (settings.IsNotRound)
            {
                round = "R";
            }

            var messageMdl = "";

            foreach (var ph in detectLimitPeaksColl)
            {
                // Outside raw mode, the limit is rounded to two significant digits before
                // comparing with 0.3.
                var mdl = round.Equals("R") ? ph.DetectLimitResult : new DeltaValueRounded(ph.DetectLimitResult, ph.DetectLimitResult, 2).Delta;
                // Detection limits above 0.3 fail the normative and are listed by name.
                if (mdl > 0.3)
                {
                    messageMdl = messageMdl + ph.Name + ", ";
                }

                // Each row shows the name, the limit and the normative 0.3.
                result.Table.Add(new Cells(new Cell(ph.Name, "R"), 
                    new Cell(mdl, "R"), new Cell(0.3, "R")));
            }
            
            if (messageMdl != "")
            {
                messageMdl = messageMdl.Remove(messageMdl.Length - 1, 1);
                messageMdl = messageMdl.Remove(messageMdl.Length - 1, 1);

                var mdlEror = string.Format(Resources.Gost53367DetectLimitError, messageMdl);
                result.Messages.AddCell(mdlEror, "R");
            }

            return result;
        }

        /// <summary>
        /// Computes, per sample component, the mean concentration equivalent to twice the blank's
        /// noise over each peak's time window. It first copies the Xh and Yh function extras from
        /// the last calibration chromatogram's peaks onto sample and calibration peaks of the same
        /// name, and attaches volumes. It reads the static peak lists directly and returns null
        /// when no blank was chosen or a detector is missing from the blank.
        /// </summary>
        private static List<DetectLimitPeaks53367> Gost53367CalcDetectLimit(Chromatogram noiseChrom, List<PeakWrapper> allIndividualPeaks, List<Chromatogram> allChroms, bool haCghromsChosen)
        {
            // Reads _usedPeaks, _allIndividualPeaks and _allCalibratedPeaks, so GetReportSection
            // must have set them. A sample component with no calibration peak gets no function
            // extras, and its limit becomes NaN through the catch below.
            foreach (var uPf in _usedPeaks)
            {
                foreach (var allPks in _allIndividualPeaks)
                {
                    if (uPf.Name == allPks.Name)
                    {
                        var functionXh = uPf.Extras.GetExtraValue("Gost53367_2009FunctionXh", double.NaN); // Add function data to all peaks
                        var functionYh = uPf.Extras.GetExtraValue("Gost53367_2009FunctionYh", double.NaN);
                        allPks.Extras.AddOrSet(new Extra { Key = "Gost53367_2009FunctionXh", Group = FunctionXh, Value = functionXh });
                        allPks.Extras.AddOrSet(new Extra { Key = "Gost53367_2009FunctionYh", Group = FunctionYh, Value = functionYh });
                    }
                }

                foreach (var allPks in _allCalibratedPeaks)
                {
                    if (uPf.Name == allPks.Name)
                    {
                        var functionXh = uPf.Extras.GetExtraValue("Gost53367_2009FunctionXh", double.NaN); // Add function data to all peaks
                        var functionYh = uPf.Extras.GetExtraValue("Gost53367_2009FunctionYh", double.NaN);
                        allPks.Extras.AddOrSet(new Extra { Key = "Gost53367_2009FunctionXh", Group = FunctionXh, Value = functionXh });
                        allPks.Extras.AddOrSet(new Extra { Key = "Gost53367_2009FunctionYh", Group = FunctionYh, Value = functionYh });
                    }
                }
            }

            // Volumes are attached before the volume extra is read for each peak.
            Gost53367GetAdditionalExtrasExpressions(_allIndividualPeaks, allChroms);
            Gost53367GetAdditionalExtrasExpressions(_allCalibratedPeaks, allChroms);

            // The extras above are set even when no blank exists.
            if (!haCghromsChosen)
            {
                return null;
            }

            // To find quantity of individual peaks:
            var uniquePeakNames1 = new List<string>();

            foreach (var aIp in allIndividualPeaks)
            {
                uniquePeakNames1.Add(aIp.Name);
            }

            uniquePeakNames1 = uniquePeakNames1.Distinct().ToList();

            var detectLimitWrapperAll = new List<DetectLimitPeaks53367>();

            // One accumulator per distinct component name, with normative 0.3.
            foreach (var pn in uniquePeakNames1)
            {
                detectLimitWrapperAll.Add(new DetectLimitPeaks53367
                {
                    Name = pn,
                    Peaks = new List<PeakWrapper>(),
                    DetectLimitSum = 0,
                    DetectLimitResult = 0,
                    DetectLimitNormative = 0.3
                });
            }

            detectLimitWrapperAll = detectLimitWrapperAll.Distinct().ToList();

            foreach (var ph in detectLimitWrapperAll)
            {
                foreach (var aIp in allIndividualPeaks)
                {
                    if (ph.Name == aIp.Name)
                    {
                        ph.Peaks.Add(aIp);
                    }
                }
            }

            foreach (var ph in detectLimitWrapperAll)
            {
                foreach (var peak1 in ph.Peaks)
                {
                    var peakChannel = noiseChrom.Channels.FirstOrDefault(c => c.Name == peak1.Detector);
                        
                    if (peakChannel == null)
                    {
                        // A peak on a detector missing from the blank aborts the whole
                        // detection-limit calculation, and the caller shows the no-blank message.
                        return null;
                    }

                    var chan1 = noiseChrom.Channels.FirstOrDefault(c => c.Name == peakChannel.Name);
                    if (chan1 == null)
                    {
                        return null;
                    }
                    // Calculations
                    var noise = CalcChannel53367(chan1, peak1);

                    double resp, funcXh = double.NaN, funcYh = double.NaN;

                    // First throws when a function extra is missing; the catch leaves NaN.
                    try
                    {
                        funcXh = peak1.Extras.First(e => e.Key == "Gost53367_2009FunctionXh").Value != null ? (double)peak1.Extras.First(e => e.Key == "Gost53367_2009FunctionXh").Value : 0.0;
                        funcYh = peak1.Extras.First(e => e.Key == "Gost53367_2009FunctionYh").Value != null ? (double)peak1.Extras.First(e => e.Key == "Gost53367_2009FunctionYh").Value : 0.0;
                    }
                    catch (Exception)
                    {
                    }
                    // Throws if the volume extra is absent;
                    // Gost53367GetAdditionalExtrasExpressions above ensures it exists for matched
                    // chromatograms.
                    var vol = peak1.Extras.First(e => e.Key == Gost53367Vol).Value != null ? (double)peak1.Extras.First(e => e.Key == Gost53367Vol).Value : 1;

                    // The detection limit is the concentration whose response equals twice the
                    // baseline noise, through the log calibration: 10^(Xh·lg(2N) + Yh)/q. Example:
                    // Xh 1, Yh 0, N 50, q 1 gives 100.
                    resp = Math.Pow(10, funcXh * Math.Log10(noise * 2) + funcYh) / vol;
                    // Limits are summed over replicate peaks and divided by their count below.
                    ph.DetectLimitSum += resp;
                }
            }

            foreach (var ph in detectLimitWrapperAll)
            {
                // Mean detection limit over the component's peaks.
                ph.DetectLimitResult = ph.DetectLimitSum / ph.Peaks.Count;
            }

            return detectLimitWrapperAll;
        }

        #endregion

        #region Calc
        /// <summary>
        /// Returns the largest peak-to-peak noise of any ten-second window in the given data, after
        /// detrending each window. isDtp is passed through for thermal-conductivity channels.
        /// </summary>
        private static double CalcChannelNoise53367(Channel channel, double[] tempChannelData, bool isDtp = false)
        {
            // The noise window is 10 seconds of samples at the channel frequency. Example: 5 Hz
            // gives 50 points. It is clipped to the data length.
            var realLimit = (int)Math.Round(10 * channel.Samples.Frequency, MidpointRounding.AwayFromZero);

            var results = new List<double>();

            if (realLimit > tempChannelData.Length)
            {
                realLimit = tempChannelData.Length;
            }

            // series is reused for every window; each copy overwrites the values that the previous
            // detrending changed.
            var series = new double[realLimit];

            // Slides the window one point at a time and keeps the largest detrended peak-to-peak
            // noise. Empty data would make results empty and Max throw.
            for (var i = 0; i <= tempChannelData.Length - realLimit; i++)
            {
                Array.Copy(tempChannelData, i, series, 0, realLimit);
                results.Add(CalcWindowNoise53367(series, isDtp));
            }

            return results.Max();
        }

        /// <summary>
        /// Applies an in-place running median of width 2·halfWidth + 1; the first and last
        /// halfWidth samples keep their values. A zero half-width or empty input leaves the data
        /// unchanged.
        /// </summary>
        private static void Median53367(IList<double> samples, int halfWidth)
        {
            if (halfWidth <= 0 || samples.Count <= 0)
            {
                return;
            }

            // Example: halfWidth 1 and {1, 9, 2, 3}. The windows {1, 9, 2} and {9, 2, 3} give
            // medians 2 and 3, so the data become {1, 2, 3, 3}.
            var wndWidth = halfWidth * 2 + 1;
            var wnd = new double[wndWidth];
            // Starts with a dummy 0 followed by the first window minus one sample; the first shift
            // drops the 0.
            var buffer = new double[] { 0 }.Concat(Take53367(samples, wndWidth - 1)).ToArray();

            for (int i = 0; i <= samples.Count - wndWidth; i++)
            {
                // Shifts the window left by one and appends the next sample. Taking the window
                // from the unfiltered buffer keeps already-filtered values from feeding the next
                // median.
                Array.Copy(buffer, 1, buffer, 0, wndWidth - 1);
                buffer[wndWidth - 1] = samples[i + wndWidth - 1];

                Array.Copy(buffer, wnd, wndWidth);
                Array.Sort(wnd);

                samples[i + halfWidth] = wnd[halfWidth];
            }
        }

        /// <summary>
        /// Measures the noise of a blank channel over a peak's begin–end span. Indices outside the
        /// data, or in reversed order, give NaN.
        /// </summary>
        private static double CalcChannel53367(Channel channel, PeakWrapper peak)
        {
            // Peak times are in minutes, hence ·60 to convert to sample index at Frequency per
            // second.
            var beginIndex = (int)Math.Round(channel.Samples.Frequency * 60 * peak.Points.Begin.Time,
                MidpointRounding.AwayFromZero);

            var endIndex = (int)Math.Round(channel.Samples.Frequency * 60 * peak.Points.End.Time,
                MidpointRounding.AwayFromZero);
            if (beginIndex < 0)
            {
                return double.NaN;
            }

            if (endIndex > channel.Samples.Data.Count)
            {
                return double.NaN;
            }

            if (beginIndex > endIndex)
            {
                return double.NaN;
            }

            // Copies the span so the median filter does not alter the channel data.
            var tempChannelData = new double[endIndex - beginIndex];
            Array.Copy(channel.Samples.Data.ToArray(), beginIndex, tempChannelData, 0, endIndex - beginIndex);

            // A 3-point median filter is applied before measuring noise to remove single-sample
            // spikes. It modifies the copied array in place.
            Median53367(tempChannelData, 1);

            var channelNameUpper = channel.Name.ToUpper();

            // The upper-cased name is compared with the thermal-conductivity markers, and matching
            // channels set isDtp for the noise routine.
            var needDivideDataToK = channelNameUpper.Contains(Resources.Gost53367DetectorDTP) |
                channelNameUpper.Contains(Resources.Gost53367DetectorDTX);
            var noise = CalcChannelNoise53367(channel, tempChannelData, needDivideDataToK);

            return noise;
        }

        /// <summary>
        /// Fits a straight line to y against the indices 0, 1, 2 and so on.
        /// </summary>
        private static Gost53367PointD CalcLinear(IList<double> y)
        {
            var nn = y.Count;
            var xdbl = new List<double>(nn);

            for (int i = 0; i < nn; i++)
            {
                xdbl.Add(i);
            }

            var result = Gost53367PointD.CalcLinear(xdbl, y);
            return result;
        }

        /// <summary>
        /// Detrends the window in place and returns max minus min. Example: detrended values {−0.2,
        /// 0.3, −0.1} give 0.5.
        /// </summary>
        private static double CalcWindowNoise53367(IList<double> windowData, bool isDtp = false)
        {
            var crd = CalcLinear(windowData);

            for (int i = 0; i < windowData.Count; i++)
            {
                // Removes the linear trend so drift does not count as noise.
                windowData[i] = windowData[i] - (crd.K * i + crd.B);
            }

            var minn = windowData.Min();
            var result = windowData.Max() - minn;

            if (isDtp)
            {
                // Thermal-conductivity channels are scaled down by 1000 before comparing with the
                // limit.
                result /= 1000.0;
            }

            return result;
        }

        /// <summary>
        /// Copies the first count values; the source must hold at least count values.
        /// </summary>
        private static double[] Take53367(IList<double> source, int count)
        {
            var subSource = new double[count];
            for (int i = 0; i < count; i++)
            {
                subSource[i] = source[i];
            }

            return subSource;
        }

        /// <summary>
        /// Builds the passport-table rows from the calibration peaks. For each component there is
        /// one row per peak with certified concentration, area, volume and the three uncertainties
        /// as strings, plus an acceptability text. As a side effect, NeedShow and InHandBook are
        /// set on each component wrapper from its peaks.
        /// </summary>
        private static List<Gost53367ReportPeaksWrapper> Gost53367GetReportWrappers1(List<PeakWrapper> usedPeaksFull, List<string> usedPeaksFullString,
            string round, bool notRound)
        {
            if (notRound)
            {
                round = "R";
            }

            var reportWrapper = new List<Gost53367ReportPeaksWrapper>();

            foreach (var upf in usedPeaksFullString)
            {
                var reportWrapperInside = new List<Gost53367ReportPeaksWrapperInside>();
                reportWrapper.Add(new Gost53367ReportPeaksWrapper
                {
                    Name = upf,
                    Values = reportWrapperInside
                });
            }
            
            foreach (var rw in reportWrapper)
            {
                foreach (var uPn in usedPeaksFull)
                {
                    if (rw.Name == uPn.Name)
                    {
                        // Only polynomial calibration functions can make a component visible.
                        var polFunction = uPn.Function as PolynomialCalibrationFunction;
                        if (polFunction != null)
                        {
                            // Shows the component only when its polynomial has non-zero, non-NaN
                            // coefficients. Equals(double.NaN) is true for NaN, unlike ==.
                            if (!polFunction.K.All(v => v.Equals(0.0) ) && !polFunction.K.All(v => v.Equals(double.NaN)))
                            {
                                rw.NeedShow = true;
                            }
                        }

                        // A peak without the handbook extra counts as in the handbook; the last
                        // peak of the name decides.
                        rw.InHandBook = uPn.Extras.GetExtraValue(Gost53367InHandbook, true);

                        var normalize = uPn.Extras.GetExtraValue(Id + NormalizedConst, true);
                        var conc = uPn.ConcStandard.Value;
                        var uncertaintyRelFull = uPn.Extras.GetExtraValue(Id + UncertaintyRelFull, double.NaN);
                        // Rounded relative uncertainty, used for both display and comparison.
                        var min2 = new DeltaValueRounded(uncertaintyRelFull, uncertaintyRelFull, 2).Delta;

                        // When the extra is absent, the null-conditional yields null, which
                        // MyConvert turns into 0. A non-numeric text gives NaN.
                        var uncertNorm = MyConvert(uPn.Extras.FirstOrDefault(k => k.Key == Id + UncertaintyNorm)?.Value);
                        var min3 = new DeltaValueRounded(uncertNorm, uncertNorm, 2).Delta;

                        var rndStyle = round;
                        if (round != "R")
                        {
                            var rndChars = rndStyle.ToCharArray();
                            // Fixed formats such as F3 become G3 so volumes print with significant
                            // digits.
                            rndChars[0] = 'G';
                            rndStyle = new string(rndChars);
                        }
                        else
                        {
                            min2 = uncertaintyRelFull;
                            min3 = uncertNorm;
                        }

                        var vol = (uPn.Extras.First(e => e.Key == Gost53367Vol).Value != null) ? ((double)uPn.Extras.First(e => e.Key == Gost53367Vol).Value).ToString(rndStyle) : "-";
                        // The or-ed checks pass almost any value, so a NaN area prints as "NaN"
                        // rather than "-".
                        var ar = (!double.IsNaN(uPn.Area) | uPn.Area.IsNotNull() | !uPn.Area.IsZero(1e-15)) ? uPn.Area.ToString(round) : "-";
                        // First throws if the absolute-uncertainty extra is missing;
                        // Gost53367CalculationUncertainties writes it for every calibration peak.
                        var uncertAbs = uPn.Extras.First(e => e.Key == Id + UncertaintyAbs).Value != null ? MyConvert(uPn.Extras.First(e => e.Key == Id + UncertaintyAbs).Value) : double.NaN;

                        // Unacceptable when the relative uncertainty exceeds the normative one.
                        // Comparisons with NaN are false, so missing norms read as acceptable.
                        var otn = min2 > min3 ? Resources.CommonUnacceptable : Resources.CommonAcceptable;

                        // For handbook components outside every normative range, the acceptability
                        // text is replaced by the not-normalized note.
                        if (rw.InHandBook)
                        {
                            if (!normalize)
                            {
                                otn = Resources.Gost53367NonNormalized;
                            }
                        }

                        var reportWrapperInside = new Gost53367ReportPeaksWrapperInside
                        {
                            Name = rw.Name,
                            Conc = double.IsNaN(conc) ? "-" : conc.ToString(CultureInfo.InvariantCulture),// just as incoming
                            Area = ar, 
                            Uabs = double.IsNaN(uncertAbs) ? "-" : uncertAbs.ToString(CultureInfo.InvariantCulture),
                            Uotn = double.IsNaN(min2) ? "-" : min2.ToString(CultureInfo.InvariantCulture),
                            Unorm = double.IsNaN(min3) ? "-" : min3.ToString(CultureInfo.InvariantCulture),
                            Vol = vol,
                            Acceptability = otn
                        };

                        rw.Values.Add(reportWrapperInside);
                    }
                }
            }

            foreach (var rw in reportWrapper)
            {
                // Conc is a string here, so the ordering is lexicographic ("10" before "5").
                rw.Values = rw.Values.OrderBy(c => c.Conc).ToList();
            }
         
            return reportWrapper;
        }

        /// <summary>
        /// Find and return uncertainty using referens data. Works only for PeakWrappers
        /// </summary>
        private static double Gost53367FindUo(Gost53367PeakWrapper2Values values)
        {
            var Uo = double.NaN;
            if (values.MetrologicalChMassConcTemp.Count > 0 & values.MetrologicalChUoTemp.Count > 0)
            {
                // Having any reference range marks the value as in-handbook, even when Conc falls
                // outside all ranges.
                values.InHandBook = true;
                for (var j = 0; j < values.MetrologicalChMassConcTemp.Count; j++)
                {
                    // When ranges overlap, the last matching range wins. Uo stays NaN when Conc is
                    // outside every range, which makes the permissible range NaN downstream.
                    if (values.Conc >= values.MetrologicalChMassConcTemp[j][0] &
                        values.Conc <= values.MetrologicalChMassConcTemp[j][1])
                    {
                        // Example: carbonyl sulfide at 20 gives Uo = 25 − 0.1·20 = 23.
                        Uo = (values.MetrologicalChUoTemp[j][0] -
                              values.MetrologicalChUoTemp[j][1] * values.Conc);
                    }
                }
            }

            return Uo;
        }

        /// <summary>
        /// Returns the numeric relative uncertainty of the calibration peak with the same name and
        /// chromatogram id. The last match wins, and NaN is returned when none matches.
        /// </summary>
        private static double Gost53367FindUotn(List<PeakWrapper> usedPeaksFull, Gost53367PeakWrapper2Values values)
        {
            var Uotn = double.NaN;
            foreach (var uPf in usedPeaksFull)
            {
                if (values.Name == uPf.Name & uPf.ChromId == values.Chrom)
                {
                    Uotn = uPf.Extras.GetExtraValue(Id + UncertaintyRelFull, double.NaN);
                }
            }

            return Uotn;
        }

        /// <summary>
        /// Calculates RK Discrepancy. Works only for PeakWrapper
        /// </summary>
        private static List<Gost53367PeakWrapper2> Gost53367CalcRelativeDiscrepancy(List<PeakWrapper> usedPeaksFull, Gost53367CalculateType calc, CombineData data, ReferencePackage reference)
        {
            // Builds one object per component with one value per peak and groups the values by
            // concentration level across chromatograms. For each level it computes the relative
            // response range and its permissible value. The mode sets the multipliers and whether
            // the fewer-than-six list is filled. Values end sorted by concentration.
            var wrapper = new List<Gost53367PeakWrapper2>();
            var concs = new List<double>();
            var uniquePeakNames1 = new List<string>();
            foreach (var uPf in usedPeaksFull)
            {
                // Prefers the certified concentration; falls back to the measured one only when
                // the standard value is exactly zero. IsNotNull is or-ed in, so a NaN standard is
                // not excluded here.
                var conc = (!double.IsNaN(uPf.ConcStandard.Value) | uPf.ConcStandard.Value.IsNotNull()) & !uPf.ConcStandard.Value.IsZero(1e-15) ? uPf.ConcStandard.Value : uPf.Conc.Value;
                // Distinct names in first-seen order.
                uniquePeakNames1.Add(uPf.Name);
                concs.Add(conc);
            }
            uniquePeakNames1 = uniquePeakNames1.Distinct().ToList();

            foreach (var pn in uniquePeakNames1)
            {
                wrapper.Add(new Gost53367PeakWrapper2
                {
                    Name = pn,
                    Values = new List<Gost53367PeakWrapper2Values>(),
                    ConcLessList = new List<string>(),
                    ConcLess6List = new List<string>(),
                    ConcLessMessage = "",
                    ConcLess6Message = ""
                });
            }
            foreach (var pW in wrapper)
            {
                foreach (var uPn in usedPeaksFull)
                {
                    if (pW.Name == uPn.Name)
                    {
                        // NeedShow follows the same all-zero and all-NaN test as the passport
                        // rows.
                        var polFunction = uPn.Function as PolynomialCalibrationFunction;
                        if (polFunction != null)
                        {
                            if (!polFunction.K.All(v => v.Equals(0.0)) && !polFunction.K.All(v => v.Equals(double.NaN)))
                            {
                                pW.NeedShow = true;
                            }
                        }

                        // Placeholders; the loop below fills them for the matching chromatogram.
                        pW.Values.Add(new Gost53367PeakWrapper2Values
                        {
                            Name = uPn.Name,
                            Conc = 0,
                            Chrom = uPn.ChromId,
                            ChromDate = uPn.ChromDate,
                            ChromNum = uPn.ChromNumber.ToString(),
                            K = new List<double>(),
                            Kh = new List<double>(),
                            Height = 0,
                            Resp = 0,
                            Vol = 0,
                            ValuePairRkjNorm = 0,
                            InHandBook = uPn.Extras.GetExtraValue(Gost53367InHandbook, false),
                            MetrologicalChMassConcTemp = new List<List<double>>(),
                            MetrologicalChUoTemp = new List<List<double>>()
                        });
                    }
                }
            }

            foreach (var pW in wrapper)
            {
                foreach(var uPf in usedPeaksFull)
                {
                    if (pW.Name == uPf.Name)
                    {
                        // Both branches yield ConcStandard.Value, so calibration grouping always
                        // uses the certified concentration.
                        var conc = (!double.IsNaN(uPf.ConcStandard.Value) | uPf.ConcStandard.Value.IsNotNull()) & !uPf.ConcStandard.Value.IsZero(1e-15) ? uPf.ConcStandard.Value : uPf.ConcStandard.Value;
                        foreach(var value in pW.Values)
                        {
                            if (value.Chrom == uPf.ChromId)
                            {
                                // The range and coefficient tables are matched by name or by the
                                // peak's group, as elsewhere.
                                var massConc = MetrologicalChMassConcConst.FirstOrDefault(r => (IsRefSynonim2(reference, value.Name, r.Key)||IsRefSynonim2(reference,uPf.Group,r.Key)));
                                if (massConc.Key != null & massConc.Value != null)
                                {
                                    value.MetrologicalChMassConcTemp.Add(massConc.Value);
                                }

                                var uO = MetrologicalChUoTemp.FirstOrDefault(r => (IsRefSynonim2(reference, value.Name, r.Key) || IsRefSynonim2(reference, uPf.Group, r.Key)));
                                // The guard checks massConc rather than uO. The two tables share
                                // the same keys, so they match together.
                                if (massConc.Key != null & massConc.Value != null)
                                {
                                    value.MetrologicalChUoTemp.Add(uO.Value);
                                }

                                // Counts the decimal places in conc by scaling until the last
                                // digit is zero. For example 12.5 stops at count 1. Binary
                                // fractions such as 0.1 may never divide exactly, in which case
                                // the loop ends only when the product overflows to infinity and
                                // the infinity check stops it.
                                var count = 0;
                                while (!double.IsNaN(conc) && !double.IsInfinity(conc) &&
                                       ((conc) * Math.Pow(10, 1 + count)) % 10 != 0)
                                {
                                    count++;
                                }
                                // Concentrations with more than three decimals are rounded to
                                // three significant places, so that replicate levels stored with
                                // float noise still group together.
                                if (count > 3)
                                {
                                    conc = new DeltaValueRounded(conc, conc, 3).Value;
                                }

                                value.Conc = conc;
                                // Coefficients of whatever calibration function the peak carries;
                                // the list is empty for other kinds.
                                value.K = Gost53367GetCalibrationCoeffs(uPf.Function);
                                // Kh holds NaN and then the Xh extra, keeping a two-slot layout.
                                value.Kh.Add(double.NaN);
                                value.Kh.Add(uPf.Extras.GetExtraValue("Gost53367_2009FunctionXh", double.NaN));
                                value.Height = uPf.Height;
                                value.Resp = uPf.Area;
                                value.Vol = MyConvert(uPf.Extras.First(e => e.Key == Gost53367Vol).Value);
                                // Accumulators are reset before the grouping below.
                                value.KHmid = 0;
                                value.Kmid = 0;
                                value.RespCol = new List<double>();
                                value.ConcCount = 0;
                            }
                        }
                    }
                }
            }
            

            foreach (var pW in wrapper)
            {
                foreach (var pV in pW.Values)
                {
                    foreach (var pW1 in wrapper)
                    {
                        foreach (var pV1 in pW1.Values)
                        {
                            // Values are grouped across all wrappers by name and an exact
                            // concentration match within 1e-15. Levels therefore merge only when
                            // their stored concentrations coincide after the rounding below.
                            if (pV1.Name == pV.Name & pV1.Conc.IsEqual(pV.Conc, 1e-15))
                            {
                                // Each value also matches itself, so ConcCount is at least 1 and
                                // RespCol holds all responses at that level. Example: three
                                // chromatograms at 10 give ConcCount 3 on each of the three
                                // values.
                                pV.RespCol.Add(pV1.Resp);
                                pV.Kmid = pV.Kmid + pV1.Resp;
                                pV.KHmid = pV.KHmid + pV1.Height;
                                pV.ConcCount++;
                            }
                        }
                    }
                }
            }

            foreach (var pW in wrapper)
            {
                if (calc == Gost53367CalculateType.GradControl)
                {
                    foreach (var pV in pW.Values)
                    {
                        // RespCol holds at least the value's own response whenever its
                        // concentration is a number.
                        pV.Kmax = pV.RespCol.Max();
                        pV.Kmin = pV.RespCol.Min();

                        var multiplier = 0.8;

                        // The multiplier is 0.8 up to 13 and 0.65 above 13 up to 50.
                        // Concentrations at or below 13, and those above 50, keep 0.8.
                        if (13 < pV.Conc & pV.Conc <= 50)
                        {
                            multiplier = 0.65;
                        }

                        // Relative range of the responses, in percent, at this concentration
                        // level, scaled by ConcCount. Example: 3 responses, max 105, min 95, sum
                        // Kmid 300, gives 100·3·10/300 = 10. Kmid holds the sum of responses, not
                        // the mean, which is why the count is multiplied back in.
                        pV.ValuePairRkj = 100 * pV.ConcCount * (pV.Kmax - pV.Kmin) / pV.Kmid;

                        var Uotn = Gost53367FindUotn(usedPeaksFull, pV);
                        var Uo = Gost53367FindUo(pV);

                        // The last value's handbook flag becomes the component's flag.
                        pW.InHandBook = pV.InHandBook;

                        // The permissible replicate range comes from the reference uncertainty Uo
                        // and the calibration-sample relative uncertainty Uotn:
                        // multiplier·sqrt(Uo² − 1.7·Uotn²). Example: Uo = 8, Uotn = 2, multiplier
                        // 0.8 gives 0.8·sqrt(64 − 6.8) ≈ 6.05. If 1.7·Uotn² exceeds Uo², the
                        // square root is NaN and the row is shown as non-normalized.
                        var kk = Uo * Uo - 1.7 * Uotn * Uotn;
                        pV.ValuePairRkjNorm = multiplier * Math.Sqrt(kk);

                        // Fewer than three replicates at a non-zero level flags the level. The
                        // caller treats any entry here as an unacceptable calibration.
                        if (pV.ConcCount < 3 && pV.Conc != 0)
                        {
                            // Example: a level of 10 seen in only two chromatograms adds "10" to
                            // the list.
                            pW.ConcLessList.Add(pV.Conc.ToString(CultureInfo.InvariantCulture));
                        }
                    } 
                }
                else //AccuracyControl
                {
                    foreach (var pV in pW.Values)
                    {
                        pV.Kmax = pV.RespCol.Max();
                        pV.Kmin = pV.RespCol.Min();

                        // Accuracy control applies an extra factor of 0.6 to the calibration
                        // multipliers. Example: conc 10 gives 0.48 and conc 20 gives 0.39. Here
                        // any value above 13 takes 0.65, with no upper bound.
                        var multiplier = 0.6 * (pV.Conc <= 13 ? 0.8 : 0.65);


                        // Same range formula as in calibration control.
                        pV.ValuePairRkj = 100 * pV.ConcCount * (pV.Kmax - pV.Kmin) / pV.Kmid;

                        var Uotn = Gost53367FindUotn(usedPeaksFull, pV);
                        var Uo = Gost53367FindUo(pV);

                        pW.InHandBook = pV.InHandBook;

                        var kk = Uo * Uo - 1.7 * Uotn * Uotn;
                        pV.ValuePairRkjNorm = multiplier * Math.Sqrt(kk);

                        if (pV.ConcCount < 3 && pV.Conc != 0)
                        {
                            pW.ConcLessList.Add(pV.Conc.ToString(CultureInfo.InvariantCulture));
                        }

                        // Accuracy control also lists levels with fewer than six replicates. Only
                        // the message is affected, not the acceptability flag.
                        if (pV.ConcCount < 6 && pV.Conc != 0)
                        {
                            pW.ConcLess6List.Add(pV.Conc.ToString(CultureInfo.InvariantCulture));
                        }
                    }
                }
            }// Calculation ckj

            // Duplicates come from every value at the same level adding its concentration.
            foreach (var pW in wrapper)
            {
                if (pW.ConcLessList.Count > 0)
                {
                    pW.ConcLessList = pW.ConcLessList.Distinct().ToList();
                    pW.ConcLessMessage = Resources.Gost53367ConcLess3 + " " +
                                         (string.Join(", ", pW.ConcLessList.ToArray())) + " " +
                                         Resources.Gost53367DiscrepancyGradCoeffsIncorrect;
                }

                if (calc == Gost53367CalculateType.GradControl)
                {
                    continue;
                }

                if (pW.ConcLess6List.Count > 0)
                {
                    pW.ConcLess6List = pW.ConcLess6List.Distinct().ToList();
                    pW.ConcLess6Message = Resources.Gost53367ConcLess6 + " " +
                                          (string.Join(", ", pW.ConcLess6List.ToArray())) + " " +
                                          Resources.Gost53367AccuracyControlIsIncorrect;
                }
            }

            foreach (var pw in wrapper)
            {
                // Sorted by concentration, so later tables list levels in ascending order.
                pw.Values = pw.Values.OrderBy(c => c.Conc).ToList();
            }

            return wrapper;
        }

        /// <summary>
        /// Calculates Uotn and Unorm. Works only for PeakWrapper
        /// </summary>
        private static void Gost53367CalculationUncertainties(List<PeakWrapper> usedPeaksFull, string round, ReferencePackage reference)
        {
            // Writes, per calibration or sample peak, the handbook flag, relative and absolute
            // uncertainty from the certified delta, the normalized flag and, for handbook
            // components, the normative uncertainty of the matching range.
            foreach (var uPf in usedPeaksFull)
            {
                // Reset first so that components not found in the reference tables stay out of the
                // handbook, even on a repeated call.
                uPf.Extras.AddOrSet(new Extra { Key = Gost53367InHandbook, Group = "IH", Value = false });
                // Certified concentration, or NaN when it is zero. The NaN keeps the relative
                // uncertainty below from becoming infinity, and keeps the value out of every
                // normative range.
                var conc = (!double.IsNaN(uPf.ConcStandard.Value) | uPf.ConcStandard.Value.IsNotNull()) & !uPf.ConcStandard.Value.IsZero(1e-15) ? uPf.ConcStandard.Value : double.NaN;
                if (conc.IsZero(1e-15))
                {
                    conc = double.NaN;
                }

                // Any non-NaN delta is used as is. Because of the or-ed conditions, a NaN delta
                // also passes through unchanged.
                var multDel = !double.IsNaN(uPf.ConcStandard.Delta) | uPf.ConcStandard.Delta.IsNotNull() |
                              !uPf.ConcStandard.Delta.IsZero(1e-15)
                    ? uPf.ConcStandard.Delta
                    : 0;
                // Relative uncertainty in percent. Example: delta 0.5 on conc 10 gives 5. A NaN
                // conc gives NaN, which is reported as "-".
                var uOtn = multDel / conc * 100;

                // UncertaintyRel is stored formatted, and UncertaintyRelFull as the number that
                // comparisons read.
                uPf.Extras.AddOrSet(new Extra { Key = Id + UncertaintyRel, Group = "UO", Value = uOtn.ToString(round) });
                uPf.Extras.AddOrSet(new Extra { Key = Id + UncertaintyRelFull, Group = "UO", Value = uOtn });

                // The absolute uncertainty is the certified delta itself, stored formatted.
                uPf.Extras.AddOrSet(new Extra { Key = Id + UncertaintyAbs, Group = "UA", Value = multDel.ToString(round) });

                // Defaults to normalized. It is overwritten with false below only for reference
                // components whose concentration fits no range.
                uPf.Extras.AddOrSet(new Extra{Key = Id + NormalizedConst, Group ="UC", Value = true});

                var uncertNorm = Id + UncertaintyNorm;

                var uNorm = double.NaN;
                var uLimiterMass = new List<List<double>>();

                // The normative table is matched by name or by group; a component found in it gets
                // the handbook flag.
                var mass = ReqMetrChMassConcNominalConst.FirstOrDefault(r => (IsRefSynonim2(reference, uPf.Name, r.Key) || IsRefSynonim2(reference, uPf.Group, r.Key)));
                if (mass.Key != null | mass.Value != null)
                {
                    uLimiterMass = mass.Value;
                    if (uLimiterMass.Count > 0)
                    {
                        uPf.Extras.AddOrSet(new Extra { Key = Gost53367InHandbook, Group = "IH", Value = true });
                        foreach (var uLm in uLimiterMass)
                        {
                            // The standard sets a normative relative uncertainty per range: 10%
                            // for 5–20 and 7% above 20 up to 50. The lower bound 20.0000001 keeps
                            // 20 inside the first range. Concentrations below 5 or above 50 leave
                            // uNorm NaN and are marked not normalized.
                            if (conc >= uLm[0] & conc <= uLm[1])
                            {
                                // Example: 15 falls in the first row and gets 10; 30 falls in the
                                // second and gets 7.
                                uNorm = uLm[2];
                            }
                        }

                        if (double.IsNaN(uNorm))
                        {
                            uPf.Extras.AddOrSet(new Extra { Key = Id + NormalizedConst, Group = "UC", Value = false });
                        }

                        // Only handbook components receive a normative value here. Others keep the
                        // NaN set by Gost53367GetAdditionalExtrasExpressions.
                        uPf.Extras.AddOrSet(new Extra { Key = uncertNorm, Group = "UN", Value = uNorm.ToString(round) });
                    }
                }
            }
        }

        /// <summary>
        /// Writes each calibration peak's volume, returns the distinct component names through
        /// usedPeaksFullString, fits each component's calibration and formats its equation text.
        /// Linear mode stores one factor, the mean of Conc·Vol/Resp. Log mode stores the intercept
        /// and slope of lg(mean response) against lg(Conc·Vol). The last step rewrites volumes as
        /// numbers and resets the uncertainty extras to NaN, so this method must run before
        /// Gost53367CalculationUncertainties.
        /// </summary>
        private static void Gost53367CalcRegressionCoefficients(Gost53367Settings settingsGost, List<Gost53367GradKoeffsWrapper> gradKoeffsWrapper, List<Chromatogram> allChroms,
            List<PeakWrapper> usedPeaksFull, ref List<string> usedPeaksFullString, bool needLinearCalc)
        {
            foreach (var uPf in usedPeaksFull)
            {
                foreach (var chrom in allChroms)
                {
                    // Matches on both number and date, so only the peak's own chromatogram
                    // writes its volume.
                    if (chrom.Number == uPf.ChromNumber && chrom.AnalyseDate == uPf.ChromDate)
                    {
                        // The volume is stored as a round-trip string here.
                        // Gost53367GetAdditionalExtrasExpressions, called at the end of this
                        // method, overwrites it with the numeric value that later casts rely on.
                        uPf.Extras.AddOrSet(new Extra { Key = Gost53367Vol, Group = "V", Value = chrom.Sample.Volume.Value.ToString("R") });
                    }
                }
            }

            // Names are appended to what the caller passed in and then made distinct; the caller
            // receives the new list through ref.
            usedPeaksFullString.AddRange(usedPeaksFull.Select(uPn => uPn.Name));
            usedPeaksFullString = usedPeaksFullString.Distinct().ToList();

            if (needLinearCalc)
            {
                foreach (var gradKoeff in gradKoeffsWrapper)
                {
                    var factor = double.NaN;
                    var koefs = new List<double>();

                    for (var j = 0; j < gradKoeff.Values.Count; j++)
                    {
                        if (!double.IsNaN(gradKoeff.Values[j].Conc) & gradKoeff.Values[j].Conc != 0 &
                            !double.IsNaN(gradKoeff.Values[j].Resp) & gradKoeff.Values[j].Resp != 0)
                        {
                            // One calibration factor per point, in concentration·volume per
                            // response unit. Example: Conc 10, Vol 2, Resp 5000 gives 0.004.
                            // Points with NaN or zero Conc or Resp are skipped so they cannot
                            // divide by zero or pull down the mean.
                            var concPerResp = (gradKoeff.Values[j].Conc * gradKoeff.Values[j].Vol) / gradKoeff.Values[j].Resp;
                            koefs.Add(concPerResp);
                        }
                    }

                    // If every point was skipped, koefs is empty and 0/0 stores NaN as the factor.
                    // The equation then prints as "-", and later concentrations for this component
                    // become NaN.
                    factor = koefs.Sum() / koefs.Count;
                    gradKoeff.Koeffs.Add(factor);
                }
            }
            else
            {
                // Logarythmic calc
                foreach (var gradKoeff in gradKoeffsWrapper)
                {
                    // Scratch lists for the per-level points; they are cleared after each fit.
                    var xLog = new List<double>();
                    var yLog = new List<double>();
                    var servConcVol = new List<double>();
                    var servResp = new List<double>();
                    var concVolForLog = new List<double>();
                    var respForLog = new List<double>();

                    foreach (var value in gradKoeff.Values)
                    {
                        // Each point's x is concentration times volume, so differing volumes give
                        // distinct levels.
                        servConcVol.Add(value.Conc * value.Vol);
                        servResp.Add(value.Resp);
                    }

                    // Replicates at the same Conc·Vol are averaged into one point before the log
                    // fit, so each level weighs the same whatever its repeat count. Equality is
                    // exact double comparison, so levels must come from identical Conc and Vol
                    // values.
                    foreach (var servConc in servConcVol.Distinct().ToList()) // Calculation Grad Coeffs
                    {
                        var respConc = new List<double>(); // Resp per conc list
                        for (var i = 0; i < servConcVol.Count; i++)
                        {
                            if (servConc == servConcVol[i])
                            {
                                respConc.Add(servResp[i]);
                            }
                        }

                        concVolForLog.Add(servConc);
                        // Example: responses 980, 1000 and 1020 at one level average to 1000,
                        // giving lg 3.
                        var meanAnswer = respConc.Sum() / respConc.Count;
                        respForLog.Add(meanAnswer);

                        // Example: Conc 10 and Vol 1 give lg(Conc·Vol) = 1.
                        xLog.Add(Math.Log10(servConc));
                        yLog.Add(Math.Log10(meanAnswer));
                    }

                    // The fit is done on lg(Conc·Vol) against lg(mean response). B is the
                    // intercept and K the slope; they are stored as Koeffs[0] and Koeffs[1], which
                    // is the order Concentration expects.
                    var linearTemp = PointD.CalcLinear(xLog, yLog);

                    xLog.Clear();
                    yLog.Clear();
                    servConcVol.Clear();
                    servResp.Clear();
                    concVolForLog.Clear();
                    respForLog.Clear();

                    // Order matters: Koeffs[0] = intercept and Koeffs[1] = slope. Concentration
                    // and the equation text both index them this way.
                    gradKoeff.Koeffs.Add(linearTemp.B);
                    gradKoeff.Koeffs.Add(linearTemp.K);
                }
            } // Nonlinear calc

            foreach (var gradKoeff in gradKoeffsWrapper)
            {
                // Example: F3 becomes E3, so 0.00123 prints as 1.230E-003. R contains no F or G
                // and stays R.
                var round1 = settingsGost.Round;
                // The format is switched to exponent notation so that very small or very large
                // coefficients keep significant digits in the equation text.
                round1 = round1.Replace("F", "E");
                round1 = round1.Replace("G", "E");

                string equation1, equation2;

                // Writing down equations
                if (needLinearCalc)
                {
                    var toWrite = "";
                    if (gradKoeff.Koeffs[0] >= 0)
                    {
                        toWrite = gradKoeff.Koeffs[0].ToString(round1);
                    }
                    else
                    {
                        var sign = " - ";
                        toWrite = (sign + gradKoeff.Koeffs[0].ToString(round1));
                    }
                    // A NaN factor, from a component with no usable point, prints as a dash.
                    if (double.IsNaN(gradKoeff.Koeffs[0]))
                    {
                        equation1 = "-";
                    }
                    else
                    {
                        // Linear equation text, C = k ∙ A/q.
                        equation1 = "C =" + toWrite + " ∙ A/q";
                    }

                    gradKoeff.Equation.Add(equation1);
                }
                else
                {
                    string toWrite;
                    // The intercept carries an explicit sign because it trails the log form.
                    if (gradKoeff.Koeffs[0] >= 0)
                    {
                        var sign = "+";
                        toWrite = sign + gradKoeff.Koeffs[0].ToString(round1);

                    }
                    else
                    {
                        toWrite = gradKoeff.Koeffs[0].ToString(round1);
                    }
                   
                    var toWrite2 = "";

                    if (gradKoeff.Koeffs[1] >= 0)
                    {
                        toWrite2 = gradKoeff.Koeffs[1].ToString(round1);
                    }
                    else
                    {
                        var sign = " - ";
                        toWrite2 = (sign + gradKoeff.Koeffs[1].ToString(round1));
                    }

                    // The power-form prefactor 10^intercept turns lg A = b + k·lg(Cq) into A =
                    // 10^b·(Cq)^k. Example: b = 1 gives 10.
                    var toWrite3 = (Math.Pow(10, gradKoeff.Koeffs[0])).ToString(round1);

                    // A NaN coefficient prints both forms as a dash.
                    if (double.IsNaN(gradKoeff.Koeffs[0]) | double.IsNaN(gradKoeff.Koeffs[1]))
                    {
                        equation1 = "-";
                        equation2 = "-";
                    }
                    else
                    {
                        // Example, before formatting: intercept 1 and slope 0.9 give A = 10 ∙
                        // (C∙q)^0.9 and Lg(A) = 0.9∙Lg(C∙q)+1.
                        equation1 = "A =" + toWrite3 + " ∙ (C∙q)^" + toWrite2;
                        equation2 = "Lg(A) =" + toWrite2 + "∙Lg(C∙q)" + toWrite;
                    }

                    gradKoeff.Equation.Add(equation1);
                    gradKoeff.Equation.Add(equation2);
                }
            }

            // Replaces the string volumes written at the top with doubles, which later casts need.
            Gost53367GetAdditionalExtrasExpressions(usedPeaksFull, allChroms);
        }

        #endregion

        #region MethodsUsed

        private static double MyConvert(object str)
        {
            var result = double.NaN;
            try
            {
                result = Convert.ToDouble(str);
            }
            catch (Exception)
            {
            }

            return result;
        }

        /// <summary>
        /// Stores a point's X and Y as the Xh and Yh function extras on every peak with the given
        /// name. Gost53367CalcDetectLimit reads these extras.
        /// </summary>
        private static void Gost53367SetFunctionDataToPeakXh(List<PeakWrapper> usedPeaks, string name,
            Gost53367PointD point)
        {
            foreach (var uP in usedPeaks)
            {
                if (uP.Name == name)
                {
                    uP.Extras.AddOrSet(new Extra { Key = "Gost53367_2009FunctionXh", Group = FunctionXh, Value = point.X });
                    uP.Extras.AddOrSet(new Extra { Key = "Gost53367_2009FunctionYh", Group = FunctionYh, Value = point.Y });
                }
            }
        }

        /// <summary>
        /// For polynomial functions only, sets the coefficients to {Y, X} and marks the function
        /// logarithmic; other function kinds are left untouched.
        /// </summary>
        private static void Gost53367SetFunctionData(CalibrationFunction func, Gost53367PointD point)
        {
            var function = func as PolynomialCalibrationFunction;

            if (function != null)
            {
                function.K = new Doubles { point.Y, point.X };
                function.IsLogarithmic = true;
            }
        }

        /// <summary>
        /// Same as the Xh setter, under the sulfur-concentration keys.
        /// </summary>
        public static void Gost53367SetFunctionDataToPeakForSulfurConc(List<PeakWrapper> usedPeaks, string name,
            Gost53367PointD point)
        {
            foreach (var uP in usedPeaks)
            {
                if (uP.Name == name)
                {
                    uP.Extras.AddOrSet(new Extra { Key = "Gost53367_2009FunctionXForSulfurConc", Group = FunctionXForSulfurConc, Value = point.X });
                    uP.Extras.AddOrSet(new Extra { Key = "Gost53367_2009FunctionYForSulfurConc", Group = FunctionYForSulfurConc, Value = point.Y });
                }
            }
        }

        /// <summary>
        /// Applies the point to the calibration function of every peak with the given name.
        /// </summary>
        private static void Gost53367SetFunctionDataToPeak(List<PeakWrapper> usedPeaks, string name,
            Gost53367PointD point)
        {
            foreach (var uP in usedPeaks)
            {
                if (uP.Name == name)
                {
                    Gost53367SetFunctionData(uP.Function, point); 
                }
            }
        }

        /// <summary>
        /// Tells whether two names denote the same reference component: either they are equal
        /// ignoring case after Cyrillic-to-Latin letter mapping, or both are among the names of the
        /// reference entry that lists name1. Without a component list it returns false, even for
        /// identical names.
        /// </summary>
        public static bool IsRefSynonim2(ReferencePackage reference, string name1, string name2)
        {
            var refComp = reference.Components;
            if (refComp == null)
            {
                return false;
            }

            // Cyrillic С, Н and О typed in formulas are mapped to Latin so they compare equal to
            // reference formulas.
            var rge = new Regex(@"[СНО][НО0-9]+");
            // Example: H2S typed with a Cyrillic Н matches the pattern and becomes H2S with a
            // Latin H.
            if (rge.IsMatch(name1))
            {
                name1 = name1.Replace("С", "C").Replace("Н", "H").Replace("О", "O");
            }

            if (rge.IsMatch(name2))
            {
                name2 = name2.Replace("С", "C").Replace("Н", "H").Replace("О", "O");
            }

            if (String.Equals(name1, name2, StringComparison.CurrentCultureIgnoreCase)) // Both names - equals
            {
                return true;
            }

            // Finds the reference entry for name1, then checks whether name2 is among its
            // synonyms.
            var component = refComp.FirstOrDefault(c => c.Names.Any(n => String.Equals(n, name1, StringComparison.InvariantCultureIgnoreCase)));
            if (component == null)
            {
                return false;
            }

            return component.Names.Any(n => String.Equals(n, name2, StringComparison.CurrentCultureIgnoreCase));
        }

        /// <summary>
        /// Attaches the chromatogram's sample volume, as a double, under two keys to each peak
        /// whose chromatogram number and analysis date match. It also sets UncertaintyNorm and
        /// UncertaintyRel to NaN on every peak. Calling it after Gost53367CalculationUncertainties
        /// therefore replaces those two extras with NaN.
        /// </summary>
        private static void Gost53367GetAdditionalExtrasExpressions(List<PeakWrapper> usedPeaks,
            List<Chromatogram> allChrss)
        {
            foreach (var uP in usedPeaks)
            {
                foreach (var chrom in allChrss)
                {
                    if (chrom.Number == uP.ChromNumber && chrom.AnalyseDate == uP.ChromDate)
                    {
                        uP.Extras.AddOrSet(new Extra { Key = Gost53367Vol, Group = "V", Value = chrom.Sample.Volume.Value });
                        uP.Extras.AddOrSet(new Extra { Key = "Gost53367_2009Volume", Group = "V", Value = chrom.Sample.Volume.Value });

                    }
                }

                // These two resets apply to every peak, matched or not.
                uP.Extras.AddOrSet(new Extra { Key = Id + UncertaintyNorm, Group = "UN", Value = double.NaN });
                uP.Extras.AddOrSet(new Extra { Key = Id + UncertaintyRel, Group = "UO", Value = double.NaN });
            }
        }

        /// <summary>
        /// Returns the polynomial coefficients, or the single coefficient of an average or tabular
        /// function. Other function kinds, and null, give an empty list.
        /// </summary>
        private static List<double> Gost53367GetCalibrationCoeffs(CalibrationFunction func)
        {
            var list = new List<double>();

            var polFunction = func as PolynomialCalibrationFunction;

            if (polFunction != null)
            {
                list.AddRange(polFunction.K);
            }

            var averageFunction = func as AverageCalibrationFunction;

            if (averageFunction != null)
            {
                list.Add(averageFunction.K);
            }

            var tabFunction = func as TabularCalibrationFunction;

            if (tabFunction != null)
            {
                list.Add(tabFunction.K);
            }

            return list;
        }

        #endregion

        #region Report part

        /// <summary>
        /// Lists chromatogram file names in a three-column table that reads down each column.
        /// </summary>
        private static ReportSubSection OutputChromatograms(IEnumerable<Chromatogram> chromatograms, string name)
        {
            var result = new ReportSubSection
            {
                Id = Id,
                Name = name,
                Style = TableStyle.Without
            };

            // Provider is stripped of its prefix and reduced to the file name.
            var fileNames = chromatograms.Select(c => Path.GetFileName(Utils.UnPrefix(c.Provider))).ToList();
            // Pads the file list to a multiple of three and fills column-major, so names read down
            // each of three columns.
            while (fileNames.Count % 3 != 0)
            {
                fileNames.Add("");
            }

            var table = new ReportTable();
            // Example: four names are padded to six, giving two rows, with names 1, 3, 5 in the
            // first and 2, 4, 6 in the second.
            var maxCount = fileNames.Count / 3;
            for (var i = 0; i < maxCount; i++)
            {
                var cells = new Cells();
                for (var j = 0; j < 3; j++)
                {
                    cells.AddCell(fileNames[i + j * maxCount] + "&nbsp;&nbsp;&nbsp;", "R");
                }

                table.Add(cells);
            }

            result.Table = table;
            return result;
        }

        /// <summary>
        /// Builds the calibration-sample passport table from the row strings. Per component, rows
        /// are grouped by concentration string and show absolute, relative and normative
        /// uncertainty and acceptability. Components outside the handbook are marked uncontrolled.
        /// A row whose relative uncertainty exceeds the normative one is marked unacceptable and
        /// clears graduationIsAcceptable.
        /// </summary>
        private static ReportSubSection Gost53367CalPasportTable(List<Gost53367ReportPeaksWrapper> wrapper, ref bool graduationIsAcceptable)
        {
            var section = new ReportSubSection
            {
                Id = CalibrationSampleInfoConst, // Section with table
                Name = Resources.Gost53367PassportGradSample,
                Style = TableStyle.Material,
                AdditionalHeaders = new List<string>(),
                GroupForColumns = new List<int>() { 0, 1, 2, 3, 4, 5 },
                Table = new ReportTable()
            };

            //  headers

            section.AdditionalHeaders.Add(Resources.Gost53367Component);
            section.AdditionalHeaders.Add(Resources.Gost53367Concentration);
            section.AdditionalHeaders.Add(Resources.Gost53367Uncertainty);
            section.AdditionalHeaders.Add(Resources.Gost53367Uncertainty);
            section.AdditionalHeaders.Add(Resources.Gost53367Uncertainty);
            section.AdditionalHeaders.Add(Resources.CommonAcceptability);
            
            section.AddKeyAndSimpleHeader("Component", Resources.Gost53367Component);
            section.AddKeyAndSimpleHeader("Concentration", Resources.Gost53367Concentration);
            section.AddKeyAndSimpleHeader(UncertaintyAbs, Resources.Gost53367UncertaintyAbs);
            section.AddKeyAndSimpleHeader(UncertaintyRel, Resources.Gost53367UncertaintyOtn);
            section.AddKeyAndSimpleHeader(UncertaintyNorm, Resources.Gost53367UncertaintyNorm);
            section.AddKeyAndSimpleHeader("Acceptability", Resources.CommonAcceptability);
                
            // values

            var rrr = new List<Gost53367ReportPeaksWrapperR>();

            foreach (var w in wrapper)
            {
                rrr.Add(new Gost53367ReportPeaksWrapperR
                {
                    Name = w.Name,
                    Concs = new List<Gost53367ReportPeaksWrapperConc>(),
                    ConcsStr = new List<string>(),
                    InHandbook = w.InHandBook,
                    InRange = w.InRange
                });
            }

            foreach (var r in rrr)
            {
                foreach (var w in wrapper)
                {
                    if (w.Name == r.Name)
                    {
                        foreach(var value in w.Values)
                        {
                            // Collects the row concentration strings of this component.
                            r.ConcsStr.Add(value.Conc);
                        }

                        // Concentrations are compared as strings, so only textually identical
                        // values form a group.
                        r.ConcsStr = r.ConcsStr.Distinct().ToList();

                        foreach (var conc in r.ConcsStr)
                        {
                            r.Concs.Add(new Gost53367ReportPeaksWrapperConc
                            {
                                Conc = conc,
                                Values = new List<Gost53367ReportPeaksWrapperValues>()
                            });
                        }

                        foreach(var conc in r.Concs)
                        {
                            foreach(var value in w.Values)
                            {
                                if (conc.Conc == value.Conc)
                                {
                                    conc.Values.Add(new Gost53367ReportPeaksWrapperValues
                                    {
                                        Conc = value.Conc,
                                        Uabs = value.Uabs,
                                        Unorm = value.Unorm,
                                        Uotn=value.Uotn,
                                        Acceptability = value.Acceptability
                                    });
                                }
                            }
                        }
                    }
                }
            }

            var haBadUncert = "";
            var haBadRange = "";

            var stringPoint = 0;
            foreach (var r in rrr)
            {
                foreach (var conc in r.Concs)
                {
                    foreach (var value in conc.Values)
                    {
                        // Components outside the handbook show "uncontrolled" instead of a
                        // verdict, though an excess below still overrides it with "unacceptable".
                        if (!r.InHandbook)
                        {
                            value.Acceptability = Resources.Gost53367UnControlled;
                        }


                        // A leading space on alternate concentration groups makes adjacent groups
                        // differ textually, so cell grouping does not merge neighbouring blocks.
                        value.Conc = ((stringPoint % 2 == 0) ? " " : string.Empty) + value.Conc;
                        value.Uabs = ((stringPoint % 2 == 0) ? " " : string.Empty) + value.Uabs;
                        value.Unorm = ((stringPoint % 2 == 0) ? " " : string.Empty) + value.Unorm;
                        value.Uotn = ((stringPoint % 2 == 0) ? " " : string.Empty) + value.Uotn;
                        value.Acceptability = ((stringPoint % 2 == 0) ? " " : string.Empty) + value.Acceptability;

                        if (value.Uabs == "NaN")
                        {
                            haBadUncert = Resources.Gost53367NoUncertainty;
                        }

                        // Both strings are parsed back to numbers for the comparison. A dash
                        // placeholder does not parse and becomes NaN, so the row is not marked
                        // unacceptable.
                        var otn = MyConvert(value.Uotn);
                        var norm = MyConvert(value.Unorm);

                        var isUnacceptable = false;

                        if (otn > norm)
                        {
                            isUnacceptable = true;
                            graduationIsAcceptable = false;
                            value.Acceptability = Resources.CommonUnacceptable;
                        }

                        // A NaN normative value queues the range note once for the whole table.
                        if (double.IsNaN(norm))
                        {
                            haBadRange = Resources.Gost53367RangeConcA1;
                        }

                        var temp = value.Acceptability;
                        var styling = CellStyle.Ok;
                        if (isUnacceptable)
                        {
                            styling = CellStyle.Error;
                        }

                        section.Table.Add(new Cells(new Cell(r.Name, "R"),
                            new Cell(value.Conc, "R"),
                            new Cell(value.Uabs, CellStyle.Ok, "R"),
                            new Cell(value.Uotn, styling, "R"),
                            new Cell(value.Unorm, CellStyle.Ok, "R"),
                            new Cell(temp, styling, "R")
                        ));
                    }

                    // Advances per concentration group, driving the alternating leading space.
                    stringPoint = stringPoint + 1;
                }
            }

            if (haBadRange != "")
            {
                section.Messages.AddCell(haBadRange, "R");
            }

            if (haBadUncert != "")
            {
                section.Messages.AddCell(haBadUncert, "R");
            }
            
            return section;
        }

        /// <summary>
        /// Returns a subsection with no table that names every component outside the handbook; it
        /// carries no message when there are none.
        /// </summary>
        private static ReportSubSection Gost53367UncontrolledComponents(List<Gost53367PeakWrapper2> pw2)
        {
            var result = new ReportSubSection { Name = "" };

            var uncontrolled = new List<string>();

            foreach (var pw in pw2)
            {
                if (!pw.InHandBook)
                {
                    uncontrolled.Add(pw.Name);
                }
            }

            if (uncontrolled.Count > 0)
            {
                result.Messages.AddCell(
                    string.Format(Resources.Gost53367UncontrolledComponents, string.Join(", ", uncontrolled)), "R");
            }

            return result;
        }

        /// <summary>
        /// Subsection with the single message asking for calibration chromatograms.
        /// </summary>
        private static ReportSubSection Gost53367NeedChooseOghChroms()
        {
            var result = new ReportSubSection();
            result.Messages.AddCell(Resources.Gost53367NoOghChroms, "R");

            return result;
        }

        /// <summary>
        /// Lays out one or two equation rows per handbook component, or a dash for components
        /// measured on differing detectors. Messages name components missing from the reference and
        /// those on differing detectors. In log mode, Equation[0] is the power form and Equation[1]
        /// the log form.
        /// </summary>
        private static ReportSubSection Gost53367TypeCalibrationDependenciesTable(List<Gost53367GradKoeffsWrapper> gradKoeffsWrapper, bool needLinearCalc,
            bool needLogEquation)
        {
            var section = new ReportSubSection
            {
                Id = TypeCalibrationDependenciesConst, // Table and section
                Name = Resources.Gost53367TypeCalibrationDependencies,
                Style = TableStyle.Material,
                GroupForColumns = new List<int> { 0 },
                Table = new ReportTable()
            };

            // Messages are shown without numbering.
            section.IsNumerableMessages = false;

            section.AddKeyAndSimpleHeader("Name", Resources.Gost53367Component);
            section.AddKeyAndSimpleHeader("CalibrationFunction", Resources.Gost53367TypeOfCalibrationFunction);

            var detectorsNotEqual = new List<string>();
            var noCompNames = new List<string>();

            foreach (var gradKoeff in gradKoeffsWrapper)
            {
                if (gradKoeff.InHandbook)
                {
                    if (gradKoeff.DetectorsAreNotEqual)
                    {
                        detectorsNotEqual.Add(gradKoeff.Name);
                        section.Table.Add(new Cells(gradKoeff.Name, "-"));
                    }
                    else
                    {

                        if (needLinearCalc)
                        {
                            section.Table.Add(new Cells(gradKoeff.Name, gradKoeff.Equation[0]));
                        }
                        else
                        {
                            if (needLogEquation)
                            {
                                foreach (var eq in gradKoeff.Equation)
                                {
                                    section.Table.Add(new Cells(gradKoeff.Name, eq));
                                }
                            }
                            else
                            {
                                section.Table.Add(new Cells(gradKoeff.Name, gradKoeff.Equation[0]));
                            }
                        }
                    }
                }
                else
                {
                    noCompNames.Add(gradKoeff.Name);
                }
            }

            if (noCompNames.Count > 0)
            {
                section.Messages.AddCell(
                    string.Format(Resources.Gost53367NoCompsInRef2, string.Join(", ", noCompNames)),
                    "R");
            }

            // The legend explaining the equation symbols is always added.
            section.Messages.AddCell(Resources.Gost53367XY, "R");

            if (detectorsNotEqual.Count > 0)
            {
                // Example: names A and B yield the prefix, A, B, a full stop and the suffix.
                var message = GetMessage(Resources.Gost53367NotEqualDetectors1, Resources.Gost53367NotEqualDetectors2, detectorsNotEqual, true);

                section.Messages.AddCell(message, "R");
            }

            return section;
        }

        /// <summary>
        /// Builds the replicate-range table of calibration control. Per handbook component and
        /// concentration level, there is one row per chromatogram with volume, response, the
        /// level's range and its permissible value. A range above the permissible value marks the
        /// row and clears graduationIsAcceptable. Components outside the handbook are only named in
        /// a message.
        /// </summary>
        private static ReportSubSection Gost53367CheckingAcceptabilityGraduationAll(List<Gost53367PeakWrapper2> wrapper, string round, ref bool graduationIsAcceptable)
        {
            var id = CheckingAcceptabilityGraduationAllConst;

            var section = new ReportSubSection
            {
                Id = id, // Section with table
                Name = Resources.Gost53367CheckingTheAcceptabilityOfGraduation,
                Style = TableStyle.Material,
                SimpleHeaders = new List<string>(),
                AdditionalHeaders = new List<string>(),
                GroupForColumns = new List<int> { 0, 1, 5, 6, 7 },
                Table = new ReportTable()
            };

            section.AdditionalHeaders.Add(Resources.Gost53367Component);
            section.AdditionalHeaders.Add(Resources.Gost53367Concentration);
            section.AdditionalHeaders.Add(Resources.Gost53367Chromatogram);
            section.AdditionalHeaders.Add(Resources.Gost53367Volume);
            section.AdditionalHeaders.Add(Resources.Gost53367Response);
            section.AdditionalHeaders.Add(Resources.Gost53367Range);
            section.AdditionalHeaders.Add(Resources.Gost53367ResponceRangeNorm);
            section.AdditionalHeaders.Add(Resources.CommonAcceptability);

            section.AddKeyAndSimpleHeader("Component", Resources.Gost53367Component);
            section.AddKeyAndSimpleHeader("Concentration", Resources.Gost53367Concentration);
            section.AddKeyAndSimpleHeader("Chromatogram", Resources.Gost53367Chromatogram);
            section.AddKeyAndSimpleHeader(Volume, Resources.Gost53367Volume);
            section.AddKeyAndSimpleHeader("Value", Resources.Gost53367Response);
            section.AddKeyAndSimpleHeader("RealValue", Resources.Gost53367Range);
            section.AddKeyAndSimpleHeader("NormValue", Resources.Gost53367ResponceRangeNorm);
            section.AddKeyAndSimpleHeader("Acceptability", Resources.CommonAcceptability);

                // Values

            foreach (var pW in wrapper)
            {
                // Sorting by analysis date puts each level's chromatograms in run order.
                pW.Values = pW.Values.OrderBy(d => d.ChromDate).ToList(); // Sort by date
            }

            var rrr = new List<Gost53367ReportPeaksWrapperR>();

            foreach (var pW in wrapper)
            {
                rrr.Add(new Gost53367ReportPeaksWrapperR()
                {
                    Name = pW.Name,
                    Concs = new List<Gost53367ReportPeaksWrapperConc>(),
                    ConcsStr = new List<string>(),
                    InHandbook = pW.InHandBook
                });
            }

            foreach (var rN in rrr)
            {
                foreach (var wr in wrapper)
                {
                    if (wr.Name == rN.Name)
                    {
                        foreach(var v in wr.Values)
                        {
                            // Concentrations are grouped as current-culture strings and parsed
                            // back with the same culture below.
                            rN.ConcsStr.Add(v.Conc.ToString());
                        }

                        rN.ConcsStr = rN.ConcsStr.Distinct().ToList();

                        foreach (var conc in rN.ConcsStr)
                        {
                            rN.Concs.Add(new Gost53367ReportPeaksWrapperConc
                            {
                                Conc = conc,
                                Values = new List<Gost53367ReportPeaksWrapperValues>()
                            });
                        }

                        foreach(var r in rN.Concs)
                        {
                            foreach (var v in wr.Values)
                            {
                                if (r.Conc == v.Conc.ToString())
                                {
                                    r.Values.Add(new Gost53367ReportPeaksWrapperValues {
                                        Conc = v.Conc.ToString(),
                                        Chrom = v.ChromNum,
                                        Volume = v.Vol,
                                        Area = v.Resp,
                                        Range = v.ValuePairRkj,
                                        Normative = v.ValuePairRkjNorm,
                                        Acceptability = Resources.CommonAcceptable
                                    });
                                }
                            }
                        }
                    }
                }
            }

            var errorsLess6 = new List<string>();

            var stringPoint = 0;

            foreach (var rP in rrr)
            {
                if (rP.InHandbook)
                {
                    foreach (var conc in rP.Concs)
                    {
                        foreach (var v in conc.Values)
                        {
                            // Zero-concentration levels are not checked.
                            if (Convert.ToDouble(v.Conc) > 0)
                            {
                                var temp = v.Acceptability;

                                var min3 = v.Range;
                                // Range and permissible value are both rounded by
                                // DeltaValueRounded before the comparison, unless raw mode
                                // applies.
                                var min4 = new DeltaValueRounded(min3, min3, 2).Delta;

                                var norm = v.Normative;
                                var normMin = new DeltaValueRounded(norm, norm, 2).Delta;

                                var rndStyle = round;

                                var area = v.Conc;
                                var chrom = v.Chrom;
                                // vol holds the formatted response and ar the formatted volume.
                                // The row below puts ar under the volume header and vol under the
                                // response header, while area holds the concentration text.
                                var vol = (!double.IsNaN(v.Area)) ? v.Area.ToString(round) : "-";
                                var ar = (!double.IsNaN(v.Volume)) ? v.Volume.ToString(rndStyle) : "-";

                                if (round != "R")
                                {
                                    var rndChars = rndStyle.ToCharArray();
                                    rndChars[0] = 'G';
                                    rndStyle = new string(rndChars);
                                }
                                else
                                {
                                    min4 = min3;
                                    normMin = norm;
                                }

                                var isUnacceptable = false;

                                // Comparisons with NaN are false, so a missing value never marks
                                // the row.
                                if (min4 > normMin)
                                {
                                    isUnacceptable = true;
                                    graduationIsAcceptable = false;
                                    temp = Resources.CommonUnacceptable;
                                }

                                // A NaN permissible value, for example when Uo² is smaller than
                                // 1.7·Uotn², shows the not-normalized note instead.
                                if (double.IsNaN(normMin))
                                {
                                    temp = Resources.Gost53367NonNormalized;
                                }

                                var ar2 = double.IsNaN(min4) ? " " : min4.ToString(CultureInfo.InvariantCulture);
                                var ar3 = double.IsNaN(normMin) ? " " : normMin.ToString(CultureInfo.InvariantCulture);

                                ar2 = ((stringPoint % 2 == 0) ? " " : string.Empty) + ar2;
                                ar3 = ((stringPoint % 2 == 0) ? " " : string.Empty) + ar3;
                                temp = ((stringPoint % 2 == 0) ? " " : string.Empty) + temp;

                                var styling = CellStyle.Ok;
                                if (isUnacceptable)
                                {
                                    styling = CellStyle.Error;
                                }

                                section.Table.Add(new Cells(new Cell(rP.Name, "R"),
                                    new Cell(area, "R"),
                                    new Cell(chrom, "R"),
                                    new Cell(ar, "R"),
                                    new Cell(vol, "R"),
                                    new Cell(ar2, styling, "R"),
                                    new Cell(ar3,"R"),
                                    new Cell(temp, styling, "R")));
                            }
                        }

                        // Advances per concentration group, so the alternating leading space marks
                        // group boundaries.
                        stringPoint = stringPoint + 1;
                    }
                }
                else
                {
                    // Components outside the handbook get no rows and are named in the message
                    // below.
                    errorsLess6.Add(rP.Name);
                }
            }

            if (errorsLess6.Count > 0)
            {
                section.Messages.AddCell(
                    string.Format(Resources.Gost53367NoCompsInRef2, string.Join(", ", errorsLess6)),
                    "R");
            }

            return section;
        }

        /// <summary>
        /// Builds the accuracy-control table for one component, with one block per positive
        /// concentration level. Each block lists each chromatogram's volume and response, the
        /// level's mean response, the range and the permissible range. isCalc selects the accuracy
        /// messages; otherwise calibration messages are used, and a fewer-than-three note clears
        /// graduationIsAcceptable.
        /// </summary>
        private static ReportSubSection Gost53367CheckingAcceptabilityGraduation(Gost53367PeakWrapper2 rPm, string round, bool isCalc, ref bool graduationIsAcceptable, bool isGrad, int n)
        {
            var id = "CtrlAcc";
            // n keeps the ids of several component tables distinct.
            id += n.ToString();
            var section = new ReportSubSection
            {
                Id = id, // Section with table
                Name = rPm.Name,
                Style = TableStyle.Material,
                AdditionalHeaders = new List<string>(),
                GroupForColumns = new List<int> { 0, 4,5,6 },
                Table = new ReportTable()
            };

            section.AdditionalHeaders.Add(Resources.Gost53367Concentration);
            section.AdditionalHeaders.Add(Resources.Gost53367Chromatogram);
            section.AdditionalHeaders.Add(Resources.Gost53367Volume);
            section.AdditionalHeaders.Add(Resources.Gost53367Response);
            section.AdditionalHeaders.Add(Resources.Gost53367Response);
            section.AdditionalHeaders.Add(Resources.Gost53367RelativeDiscrepancy);
            section.AdditionalHeaders.Add(Resources.Gost53367RelativeDiscrepancy);

            section.AddKeyAndSimpleHeader("Concentration", Resources.Gost53367Concentration);
            section.AddKeyAndSimpleHeader("Chromatogram", Resources.Gost53367Chromatogram);
            section.AddKeyAndSimpleHeader(Volume, Resources.Gost53367Volume);
            section.AddKeyAndSimpleHeader("Value", Resources.Gost53367Value);
            section.AddKeyAndSimpleHeader("Average", Resources.Gost53367Average);
            section.AddKeyAndSimpleHeader("RealValue", Resources.Gost53367RealValue);
            section.AddKeyAndSimpleHeader("NormValue", Resources.Gost53367NormValue);
           
            var rrr = new List<Gost53367PeakWrapper2ForTable>();

            var conccoll2 = new List<double>();

            foreach (var value in rPm.Values)
            {
                conccoll2.Add(value.Conc);
            }

            conccoll2 = conccoll2.Distinct().ToList();

            // One table block per distinct concentration level.
            foreach (var conc in conccoll2)
            {
                rrr.Add(new Gost53367PeakWrapper2ForTable
                {
                    Conc = conc,
                    AV = new List<Gost53367PeakWrapper2ForTableAV>(),
                    AverArea = 0,
                    ValuePairRkj = double.NaN,
                    ValuePairRkjNorm = double.NaN
                });
            }

            foreach (var r in rrr)
            {
                foreach (var w in rPm.Values)
                {
                    if (r.Conc == w.Conc)
                    {
                        // Mean response over all replicates at this level.
                        r.AverArea = (w.RespCol.Sum() / w.RespCol.Count);
                        r.ValuePairRkj = w.ValuePairRkj;
                        r.ValuePairRkjNorm = w.ValuePairRkjNorm;
                        r.AV.Add(new Gost53367PeakWrapper2ForTableAV
                        {
                            Resp = w.Resp,
                            Vol = w.Vol,
                            ChromNum = w.ChromNum
                        });
                    }
                }
            }

            var errors = new List<string>();
            var errors2 = new List<string>();

            for (var r = 0; r < rrr.Count; r++)
            {
                var q = rrr[r];
                // Zero levels produce no rows.
                if (q.Conc > 0)
                {

                var ar = q.ValuePairRkj;
                var ar2 = new DeltaValueRounded(ar, ar, 2).Delta;

                var ar3 = q.ValuePairRkjNorm;

                var ar3min = new DeltaValueRounded(ar3, ar3, 2).Delta;

                var uncert = round;

                    if (round != "R")
                    {
                        var rndChars = uncert.ToCharArray();
                        rndChars[0] = 'G';
                        uncert = new string(rndChars);
                    }
                    else
                    {
                        ar2 = ar;
                        ar3min = ar3;
                    }

                    var ar31 = q.AverArea.IsNull() | double.IsNaN(q.AverArea) ? "-" : q.AverArea.ToString(round);

                var isUnacceptable = false;

                if (ar2 > ar3min)
                {
                    errors.Add(q.Conc.ToString(CultureInfo.InvariantCulture));
                    isUnacceptable = true;
                    graduationIsAcceptable = false;
                }

                if (double.IsNaN(ar3min))
                {
                    errors2.Add(q.Conc.ToString(CultureInfo.InvariantCulture));
                }

                    foreach (var av in q.AV)
                    {
                        var c = double.IsNaN(q.Conc) ? "-" : q.Conc.ToString(CultureInfo.InvariantCulture);
                        var cc = av.ChromNum;
                        var vo = double.IsNaN(av.Vol) ? "-" : av.Vol.ToString(uncert);
                        var r2 = double.IsNaN(av.Resp) ? "-" : av.Resp.ToString(round);
                        var r22 = ar31;
                        // Alternating leading spaces by level index keep neighbouring levels from
                        // being grouped together.
                        r22 = ((r % 2 == 0) ? " " : string.Empty) + r22;
                        var r4 = double.IsNaN(ar2) ? "-" : ar2.ToString(CultureInfo.InvariantCulture);
                        r4 = ((r % 2 == 0) ? " " : string.Empty) + r4;
                        var r5 = double.IsNaN(ar3min) ? "-" : ar3min.ToString(CultureInfo.InvariantCulture);
                        r5 = ((r % 2 == 0) ? " " : string.Empty) + r5;

                        if (isUnacceptable)
                        {
                            section.Table.Add(new Cells(new Cell(c, "R"),
                                new Cell(cc, "R"),
                                new Cell(vo, "R"),
                                new Cell(r2, "R"),
                                new Cell(r22, "R"),
                                new Cell(r4, CellStyle.Error, "R"),
                                new Cell(r5, "R")));
                        }
                        else
                        {
                            section.Table.Add(new Cells(new Cell(c, "R"),
                                new Cell(cc, "R"),
                                new Cell(vo, "R"),
                                new Cell(r2, "R"),
                                new Cell(r22, "R"),
                                new Cell(r4, "R"),
                                new Cell(r5, "R")));
                        }
                        
                    }
                }
            }

            if (isCalc)
            {
                if (rPm.ConcLess6Message != "")
                {
                    section.Messages.AddCell(rPm.ConcLess6Message, "R");
                }

                if (errors.Count > 0)
                {
                    errors = errors.Distinct().ToList();
                    var errorMsg = Resources.Gost53367RkjNormConcError + " " + (string.Join(", ", errors.ToArray())) + ". " +
                                   Resources.Gost53367AccuracyControlNotPerformed;
                    section.Messages.AddCell(errorMsg, "R");
                }
            }
            else
            {
                if (errors2.Count > 0)
                {
                    errors2 = errors2.Distinct().ToList();
                    var errorMsg = Resources.CommonConcentration + " " + (string.Join(", ", errors2.ToArray())) + " " +
                                   Resources.Gost53367GradControlNormNan;
                    section.Messages.AddCell(errorMsg, "R");
                }

                // In calibration mode a fewer-than-three note also clears the flag passed in.
                if (rPm.ConcLessMessage != "" & rPm.ConcLessMessage != null)
                {
                    graduationIsAcceptable = false;
                    section.Messages.AddCell(rPm.ConcLessMessage, "R");
                }

                if (errors.Count > 0)
                {
                    errors = errors.Distinct().ToList();
                    var tmpSss = Resources.Gost53367RkjNormConcError + " " + (string.Join(", ", errors.ToArray())) + ".";
                    section.Messages.AddCell(tmpSss, "R");
                }
            }
           
            return section;
        }
     
        /// <summary>
        /// Final calibration verdict: the note on components without calibration, if any, then
        /// either an acceptable message or an error message.
        /// </summary>
        private static ReportSubSection Gost53367GradResults(bool graduationIsAcceptable, string noGradMessage)
        {
            var section = new ReportSubSection();

            // Start results
            section.Id = TypeCalibrationDependenciesConst;
            if (noGradMessage != "")
            {
                section.Messages.AddCell(noGradMessage, "R");
            }

            // Results for peaks
            if (graduationIsAcceptable)
            {
                section.Messages.AddCell(Resources.Gost53367CalibrationAcceptable, "R");
            }
            else
            {
                section.Messages.AddCellError(Resources.Gost53367CalibrationUnacceptable);
            }

            return section;
        }

        /// <summary>
        /// Compares each component's measured mean Cmid with the concentration set in the control
        /// chromatogram and flags components whose deviation exceeds Uabs. Returns null when no
        /// component has a positive set concentration.
        /// </summary>
        private static ReportSubSection Gost53367CalcTryReport(List<Gost53367PeakObject> sulfarsWrapper,
            CombineData data, List<PeakWrapper> allIndividualPeaks, string round)
        {
            // Uses the first sample chromatogram as the control run. First throws if none
            // qualifies.
            var lastDrivCh = data.Package.AllChromatograms.First(c => c.Purpose == ChromatogramPurpose.Analysis | c.Purpose == ChromatogramPurpose.Control).Number;

            foreach (var sW in sulfarsWrapper)
            {
                foreach (var execWr in allIndividualPeaks)
                {
                    // && binds tighter than |, so any Analysis-purpose peak with a matching name
                    // also sets Conc regardless of its chromatogram number.
                    if (execWr.ChromPurpose == ChromatogramPurpose.Analysis |
                        execWr.ChromPurpose == ChromatogramPurpose.Control
                        && execWr.ChromNumber == lastDrivCh && sW.Name1 == execWr.Name)
                    {
                        // The reference concentration of the sample peak becomes the set value.
                        sW.Conc = execWr.ConcStandard.Value;
                    }
                }
            }

            var section = new ReportSubSection { Id = AccuracyControlConst,
                Name = Resources.Gost53367AccuracyControl, Style = TableStyle.Material,
                SimpleHeaders = new List<string>(),
                AdditionalHeaders = new List<string>()
            };

            section.AdditionalHeaders.Add(Resources.CommonComponent);
            section.AdditionalHeaders.Add(Resources.Gost53367ControlSampleConc);
            section.AdditionalHeaders.Add(Resources.Gost53367ControlSampleConc);
            section.AdditionalHeaders.Add(Resources.Gost53367Deviation);
            section.AdditionalHeaders.Add(Resources.CommonNormative);

            section.AddKeyAndSimpleHeader("Component", Resources.CommonComponent);
            section.AddKeyAndSimpleHeader("ConcMeasured", Resources.Gost53367ConcMeasured);
            section.AddKeyAndSimpleHeader("ConcSetted", Resources.Gost53367ConcSetted);
            section.AddKeyAndSimpleHeader("Deviation", Resources.Gost53367Deviation);
            section.AddKeyAndSimpleHeader("Normative", Resources.CommonNormative);
            
            var table = new ReportTable();

            var badComponents = Resources.Gost53367BadComponentsCalcTry;

            foreach (var wr in sulfarsWrapper)
            {
                var needChange = false;

                // Flags the component when the measured value differs from the set value by more
                // than its absolute uncertainty, in either direction.
                if (wr.Cmid != 0 & !double.IsNaN(wr.Cmid) & wr.Conc != 0 & !double.IsNaN(wr.Conc))
                {
                    if (Math.Abs(wr.Cmid - wr.Conc) > wr.Uabs)
                    {
                        badComponents = badComponents + wr.Name1 + ", ";
                        needChange = true;
                    }
                }

                if (wr.Conc > 0)
                {
                    var mdl1 = wr.Cmid;
                    // The measured value, deviation and uncertainty are each shown rounded by
                    // DeltaValueRounded.
                    var mdl = new DeltaValueRounded(mdl1, mdl1, 2).Delta;

                    var dlm1 = Math.Abs(wr.Cmid - wr.Conc);
                    var dlm = new DeltaValueRounded(dlm1, dlm1, 2).Delta;

                    var u = wr.Uabs;
                    var uOt = new DeltaValueRounded(u, u, 2).Delta;

                    if (needChange)
                    {
                        table.Add(new Cells(new Cell(wr.Name1, "R"),
                            new Cell(mdl, "R"), new Cell(wr.Conc, "R"),
                            new Cell(dlm, CellStyle.Error, "R"), new Cell(uOt, "R")));
                    }
                    else
                    {
                        table.Add(new Cells(new Cell(wr.Name1, "R"),
                            new Cell(mdl, "R"), new Cell(wr.Conc, "R"),
                            new Cell(dlm, "R"), new Cell(uOt, "R")));
                    }
                }
            }

            // The trailing comma and space are removed and a full stop is added before the message
            // is shown.
            if (table.Count > 0)
            {
                section.Table = table;
                if (badComponents != Resources.Gost53367BadComponentsCalcTry)
                {
                    badComponents = badComponents.Remove(badComponents.Length - 1, 1);
                    badComponents = badComponents.Remove(badComponents.Length - 1, 1);
                    badComponents += ".";
                    section.Messages.AddCell(badComponents, "R");
                }
            }
            else
            {
                section = null;
            }

            return section;
        }

        /// <summary>
        /// Builds the sulfur table: one row per handbook sulfur component with concentration,
        /// relative and absolute uncertainty, replicate spread and its limit. Then come a mercaptan
        /// sulfur row and a total sulfur row from the totals stored on the first object. Messages
        /// report components outside the reference, too few measurements, out-of-range
        /// concentrations, excess spread and not-normalized results.
        /// </summary>
        private static ReportSubSection Gost53367SulfursReport(List<Gost53367PeakObject> sulfarsWrapper, int calcChromCount, ReferencePackage reference, Gost53367Settings settingsGost, List<string> rangeErrors)
        {
            var section = new ReportSubSection { Id = SulfurComponentsConst,
                Name = Resources.Gost53367SulfarsTable, Style = TableStyle.Material,
                Table = new ReportTable()
            };

            section.AddKeyAndSimpleHeader("Component", Resources.Gost53367Component);
            section.AddKeyAndSimpleHeader("Concentration", Resources.Gost53367Concentration);
            section.AddKeyAndSimpleHeader(UncertaintyRel, Resources.Gost53367UnOtn);
            section.AddKeyAndSimpleHeader(UncertaintyAbs, Resources.Gost53367AbsUncert + ", " + Resources.Gost53367ConcUnit);
            section.AddKeyAndSimpleHeader("Range", Resources.Gost53367Range);
            section.AddKeyAndSimpleHeader("RangeNorm", Resources.Gost53367ResponceRangeNorm);
            section.AddKeyAndSimpleHeader("Acceptability", Resources.CommonAcceptability);
           
            var haBadUncert = false;

            // double != NaN is always true; the IsNaN test is what actually filters NaN values out
            // of the sum.
            var sumL =
                sulfarsWrapper.Where(inHa => inHa.InHandBook & inHa.IsSulfur & inHa.CommonSulfar != double.NaN &
                                             !double.IsNaN(inHa.CommonSulfar)).Sum(s => s.CommonSulfar);

            // sumL2 sums mercaptan sulfur concentrations for the mercaptan sulfur row.
            var sumL2 =
                sulfarsWrapper.Where(inHa => inHa.InHandBook & inHa.IsMercaptan & inHa.CmidMerc != double.NaN &
                                             !double.IsNaN(inHa.CmidMerc)).Sum(s => s.CmidMerc);

            // Shared across rows, so one bad component marks every following row.
            var haBadResults = false;
            // Set when a component has fewer than three replicate peaks, or when absent hydrogen
            // sulfide or carbonyl sulfide was checked in fewer than three sample chromatograms.
            var needChromatografTwice = false;

            var badComponentsGroup = new List<string>();
            var badRkjRange = new List<string>();
            var dontHaveComponents = new List<string>();

            foreach (var w2 in sulfarsWrapper)
            {
                if (w2.InHandBook && w2.IsSulfur) // Is in reference and is sulfur
                {
                    // Fewer than three sample peaks require a repeat analysis, except for absent
                    // hydrogen sulfide or carbonyl sulfide. Those instead depend on the number of
                    // sample chromatograms.
                    if (w2.PeaksWrappers2.Count < 3 &
                        !(IsRefSynonim2(reference, w2.Name1, Resources.Gost53367HydrogenSulfide) & w2.Cmid == 0) &
                        !(IsRefSynonim2(reference, w2.Name1, Resources.Gost53367CarbonylSulfide) & w2.Cmid == 0))
                    {
                        needChromatografTwice = true;
                        badComponentsGroup.Add(w2.Name1);
                    }

                    // Example: hydrogen sulfide with zero concentration and two sample
                    // chromatograms is named for repeat measurement.
                    if (IsRefSynonim2(reference, w2.Name1, Resources.Gost53367HydrogenSulfide) & w2.Cmid == 0)
                    {
                        if (calcChromCount < 3)
                        {
                            needChromatografTwice = true;
                            badComponentsGroup.Add(w2.Name1);
                        }
                    }

                    if (IsRefSynonim2(reference, w2.Name1, Resources.Gost53367CarbonylSulfide) & w2.Cmid == 0)
                    {
                        if (calcChromCount < 3)
                        {
                            needChromatografTwice = true;
                            badComponentsGroup.Add(w2.Name1);
                        }
                    }

                    // Results outside 1–50 have no normative uncertainty and are marked not
                    // normalized. A zero result shows zeros instead of blanks.
                    if (w2.Cmid < 1 | w2.Cmid > 50)
                    {
                        w2.Rlim = double.NaN;
                        w2.Urel = double.NaN;
                        w2.Uabs = double.NaN;
                        w2.Acceptability = Resources.Gost53367NonNormalized;
                        haBadUncert = true;
                        if (w2.Cmid == 0)
                        {
                            w2.Rc = 0;
                            w2.Uabs = 0;
                            w2.Urel = 0;
                        }
                    }

                    // Absolute uncertainty rounded by DeltaValueRounded; its number of decimals
                    // sets the concentration format.
                    var ic = new DeltaValueRounded(w2.Uabs, w2.Uabs, 0).Delta;
                    var ic2 = settingsGost.Round;
                    if (!double.IsNaN(ic))
                    {
                        // The concentration gets as many decimals as its rounded absolute
                        // uncertainty. Example: uncertainty 0.3 gives F1.
                        ic2 = "F" + HowManySymbols(ic);
                    }

                    // The concentration is formatted with that precision and parsed back, so the
                    // cell holds a rounded number.
                    var ist = MyConvert(w2.Cmid.ToString(ic2));

                    // Spread and limit are rounded before the comparison.
                    var ist2 = new DeltaValueRounded(w2.Rc, w2.Rc, 2).Delta;
                    var ist3 = new DeltaValueRounded(w2.Rlim, w2.Rlim, 2).Delta;

                    var ticArea = w2.Acceptability;
                    var styling = CellStyle.Ok;

                    // Unacceptable when the replicate spread exceeds the repeatability limit. A
                    // NaN on either side never fails.
                    if (ist2 > ist3)
                    {
                        haBadResults = true;

                        ticArea = Resources.CommonUnacceptable;
                        styling = CellStyle.Error;

                        badRkjRange.Add(w2.Name1);
                    }

                    var area2 = CellStyle.Ok;
                    var area3 = CellStyle.Ok;
                    var area4 = CellStyle.Ok;
                    var area5 = CellStyle.Ok;

                    // haBadResults and needChromatografTwice stay set once raised, so every later
                    // row is also styled as an error.
                    if (haBadResults & needChromatografTwice)
                    {
                        area2 = CellStyle.Error;
                        area3 = CellStyle.Error;
                        area4 = CellStyle.Error;
                        area5 = CellStyle.Error;
                    }
                    else if (haBadResults & !needChromatografTwice)
                    {
                        area4 = CellStyle.Error;
                    }
                    else if (!haBadResults & needChromatografTwice)
                    {
                        area2 = CellStyle.Error;
                        area3 = CellStyle.Error;
                        area5 = CellStyle.Error;
                    }

                    if (settingsGost.Round == "R")
                    {
                        // Raw mode prints unrounded values and blanks any NaN.
                        var ic21 = w2.Cmid.ToString();
                        if (ic21.ToLower().Contains("nan"))
                        {
                            ic21 = "";
                        }

                        var ic2p = w2.Urel.ToString();
                        if (ic2p.ToLower().Contains("nan"))
                        {
                            ic2p = "";
                        }

                        var ic22 = w2.Uabs.ToString();
                        if (ic22.ToLower().Contains("nan"))
                        {
                            ic22 = "";
                        }

                        var ist21 = w2.Rc.ToString();
                        if (ist21.ToLower().Contains("nan"))
                        {
                            ist21 = "";
                        }

                        var ist31 = w2.Rlim.ToString();
                        if (ist31.ToLower().Contains("nan"))
                        {
                            ist31 = "";
                        }

                        section.Table.Add(new Cells(new Cell(w2.Name1, "R"),
                            new Cell(ic21, "R"), new Cell(ic2p, area2, "R"),
                            new Cell(ic22, area3, "R"), new Cell(ist21, area4, "R"),
                            new Cell(ist31, area5, "R"), new Cell(ticArea, styling, "R")));
                    }
                    else
                    {
                        // Rounded mode prints the concentration at the uncertainty's precision and
                        // the uncertainties through DeltaValueRounded.
                        section.Table.Add(new Cells(new Cell(w2.Name1, "R"),
                            new Cell(ist, "R"), new Cell(new DeltaValueRounded(w2.Urel, w2.Urel, 2).DeltaString, area2, "R"),
                            new Cell(new DeltaValueRounded(w2.Uabs, w2.Uabs, 0), false, area3),
                            new Cell(ist2, area4, "R"), new Cell(ist3, area5, "R"), new Cell(ticArea, styling, "R")));

                    }
                }
                else
                {
                    dontHaveComponents.Add(w2.Name1);
                }
            }

            // Zero-peak collections never set the totals, so an empty pair is created to keep the
            // reads below from failing.
            if (sulfarsWrapper.FirstOrDefault()?.CommonMercaptanSulfur123 == null)
            {
                sulfarsWrapper.FirstOrDefault().CommonMercaptanSulfur123 = new DeltaValueRounded(0, 0, 0);

                // A missing total also counts as too few measurements of mercaptan sulfur when
                // fewer than three sample chromatograms were analysed.
                if (calcChromCount < 3)
                {
                    needChromatografTwice = true;
                    badComponentsGroup.Add(Resources.Gost53367MercaptaneSulfur);
                }
            }

            var allS = sumL2;
            var sFReport = "";
            // msrFSah is the mercaptan absolute uncertainty, dropped to NaN whenever the
            // total-sulfur uncertainty is NaN.
            var msrFSah = Convert.ToDouble(sulfarsWrapper.FirstOrDefault()?.CommonMercaptanSulfur123.ValueSource);
            if (double.IsNaN(Convert.ToDouble(sulfarsWrapper.FirstOrDefault()?.CommonMercaptanSulfur123.DeltaSource)))
            {
                msrFSah = double.NaN;
            }

            var uAbsMerDel = "";
            // msrFM is the mercaptan relative uncertainty, msuA the total-sulfur absolute
            // uncertainty and uAbsNDel the total-sulfur relative uncertainty.
            var msrFM = sulfarsWrapper.FirstOrDefault().sUrelM;
            var sAltFLimitsAbs = "";
            var sum1 = sumL;

            var sToDevUabsMer = "";
            var msuA = Convert.ToDouble(sulfarsWrapper.FirstOrDefault()?.CommonMercaptanSulfur123.DeltaSource);
            var altFReport = "";
            var uAbsNDel = sulfarsWrapper.FirstOrDefault().sUrel;
            var uRelReport = "";
            
            if (settingsGost.Round == "R")
            {
                sFReport = allS.ToString();
                uAbsMerDel = msrFSah.ToString();
                sAltFLimitsAbs = msrFM.ToString();
                sToDevUabsMer = sum1.ToString();
                altFReport = msuA.ToString();
                uRelReport = uAbsNDel.ToString();
            }
            else
            {
                // A zero or NaN uncertainty prints as an empty cell.
                if (double.IsNaN(msrFSah) | msrFSah == 0)
                {
                    uAbsMerDel = "";
                }
                else
                {
                    uAbsMerDel = new DeltaValueRounded(msrFSah, msrFSah, 0).DeltaString;
                }

                if (double.IsNaN(msrFM) | msrFM == 0)
                {
                    sAltFLimitsAbs = "";
                }
                else
                {
                    sAltFLimitsAbs = new DeltaValueRounded(msrFM, msrFM, 0).DeltaString;
                }

                if (uAbsMerDel != "")
                {
                    // The total is rounded to the precision of its uncertainty string.
                    sFReport = new DeltaValueRounded(allS, MyConvert(uAbsMerDel), 0).ValueString;
                }
                else
                {
                    sFReport = allS.ToString(settingsGost.Round);
                }

                if (double.IsNaN(msuA) | msuA == 0)
                {
                    altFReport = "";
                }
                else
                {
                    altFReport = new DeltaValueRounded(msuA, msuA, 0).DeltaString;
                }

                if (double.IsNaN(uAbsNDel) | uAbsNDel == 0)
                {
                    uRelReport = "";
                }
                else
                {
                    uRelReport = new DeltaValueRounded(uAbsNDel, uAbsNDel, 0).DeltaString;
                }

                if (altFReport != "")
                {
                    // The total sulfur value is likewise rounded to the precision of its
                    // uncertainty.
                    sToDevUabsMer = new DeltaValueRounded(sum1, MyConvert(altFReport), 0).ValueString;
                }
                else
                {
                    sToDevUabsMer = sum1.ToString(settingsGost.Round);
                }
            }

            if (sFReport.ToLower().Contains("nan"))
            {
                sFReport = "";
            }

            if (uAbsMerDel.ToLower().Contains("nan"))
            {
                uAbsMerDel = "";
            }

            if (sAltFLimitsAbs.ToLower().Contains("nan"))
            {
                sAltFLimitsAbs = "";
            }

            var styling2 = CellStyle.Ok;
            if (needChromatografTwice)
            {
                styling2 = CellStyle.Error;
            }

            // Mercaptan sulfur row: concentration, relative uncertainty and absolute uncertainty.
            // The uncertainty cells are styled as errors when repeat measurements are needed.
            section.Table.Add(new Cells(new Cell(Resources.Gost34723MercaptaneSulfur, "R"),
                new Cell(sFReport, CellStyle.Ok, "R"), new Cell(sAltFLimitsAbs, styling2, "R"),
                new Cell(uAbsMerDel, styling2, "R"), new Cell("", "R"), new Cell("", "R"),
                new Cell("", "R")));

           
            if (sToDevUabsMer.ToLower().Contains("nan"))
            {
                sToDevUabsMer = "";
            }

            if (altFReport.ToLower().Contains("nan"))
            {
                altFReport = "";
            }

            if (uRelReport.ToLower().Contains("nan"))
            {
                uRelReport = "";
            }

            // Total sulfur row: concentration, relative uncertainty and absolute uncertainty.
            section.Table.Add(new Cells(new Cell(Resources.Gost34723TotalSulfur, "R"),
                new Cell(sToDevUabsMer, CellStyle.Ok, "R"), new Cell(uRelReport, CellStyle.Ok, "R"),
                new Cell(altFReport, CellStyle.Ok, "R"), new Cell("", "R"), new Cell("", "R"),
                new Cell("", "R")));

            if (dontHaveComponents.Count > 0)
            {
                section.Messages.AddCell(
                    string.Format(Resources.Gost53367NoCompsInRef, string.Join(", ", dontHaveComponents)), "R");
            }
            
            if (badComponentsGroup.Count > 0)
            {
                section.Messages.AddCellStringWithList(Resources.Gost53367NotEqual3Measures, badComponentsGroup, CellStyle.None);
            }

            // One range message, however many components were below range.
            if (rangeErrors.Count > 0)
            {
                section.Messages.AddCell(Resources.Gost53367ConcLessRange, "R");
            }

            if (badRkjRange.Count > 0)
            {
                section.Messages.AddCellStringWithList(Resources.Gost53367BadAnalysisResults, badRkjRange, CellStyle.None);
            }
            

            if (haBadUncert)
            {
                section.Messages.AddCell(Resources.Gost53367ErrorTable1, "R");
            }

            return section;
        }

        /// <summary>
        /// Shows each adjacent pair with its resolution, after removing pairs with a NaN resolution
        /// from the list passed in.
        /// </summary>
        private static ReportSubSection Gost53367PeakResolutionReport(List<Gost53367PeakObject> peakResolutionWrapper, CombineSettings settings, string round)
        {
            if (settings.IsNotRound)
            {
                round = "R";
            }

            var section = new ReportSubSection
            {
                Id = PeakResolutionConst,
                Name = Resources.Gost53367Resolution,
                Style = TableStyle.Material, // resolution
                Table = new ReportTable()
            };

            section.AddKeyAndSimpleHeader("Component", Resources.Gost53367Components);
            section.AddKeyAndSimpleHeader("Resolution", Resources.CommonResolution);
            // Compound 

            var delCol = peakResolutionWrapper.Where(x => double.IsNaN(x.Resolution)).ToList();

            foreach (var d in delCol)
            {
                peakResolutionWrapper.Remove(d);
            }

            foreach (var dp in peakResolutionWrapper)
            {
                // Rows read first name, dash, second name.
                section.Table.Add(new Cells(new Cell(dp.Name1 + " - " + dp.Name2, "R"), new Cell(dp.Resolution, round)));
            }

            return section;
        }

        /// <summary>
        /// Title subsection for accuracy control. Its id CtrlAcc is the stem of the per-component
        /// table ids.
        /// </summary>
        private static ReportSubSection Gost53367CalcAccuracyHeader()
        {
            return new ReportSubSection
            {
                Id = "CtrlAcc",
                Name = Resources.Gost53367CheckingCorrectness
            };
        }

        /// <summary>
        /// Names every component that has a level with fewer than three replicates, after the
        /// accuracy-control prefix. When there is none it adds an empty message cell.
        /// </summary>
        private static ReportSubSection Gost53367CalcAccuracyResults(List<Gost53367PeakWrapper2> pw)
        {
            var section = new ReportSubSection();

            var errorsPeaks = "";
            var hh = Resources.Gost53367AccuracyControlIncorrectPeaks;

            foreach(var pW in pw)
            {
                if(pW.ConcLessList.Count>0)
                {
                    // Names are joined with a semicolon and a space, and the trailing separator is
                    // kept.
                    errorsPeaks = errorsPeaks + pW.Name + "; ";
                }
            }
           
            if (errorsPeaks == "")
            {
                hh = "";
            }
            else
            {
                hh = hh + " " + errorsPeaks;
            }

            section.Messages.AddCell(hh, "R");

            return section;
        }

        /// <summary>
        /// Joins the distinct names after the prefix and appends the suffix, after a full stop when
        /// needPoint is set. Example: prefix P, names a, a and b, and needPoint true give "P a, b."
        /// followed by the suffix.
        /// </summary>
        private static string GetMessage(string prefix, string suffix, List<string> coll, bool needPoint)
        {
            coll = coll.Distinct().ToList();
            var temp = prefix + " ";

            foreach (var coll1 in coll)
            {
                temp = temp + coll1 + ", ";
            }

            // Drops the trailing ", ". An empty list would cut the last character of prefix and its
            // space.
            temp = temp.Remove(temp.Length - 1, 1);
            temp = temp.Remove(temp.Length - 1, 1);

            if (needPoint)
            {
                temp += ". ";
                temp += suffix;
            }
            else
            {
                temp = temp + " " + suffix;
            }

            return temp;
        }

        /// <summary>
        /// Formats a value to significant digits. NaN gives a dash, a negative digit count gives
        /// the invariant text, and 0 digits means two significant digits. Example: 0.01234 with 2
        /// gives 0.012.
        /// </summary>
        protected string ToString(double value, int roundDigit = -1)
        {
            if (double.IsNaN(value))
            {
                return "-";
            }

            if (roundDigit < 0)
            {
                return value.ToString(CultureInfo.InvariantCulture);
            }

            var coef = roundDigit == 0 ? 2 : roundDigit;
            var valueRounded = RoundMd(value, coef, out var valueRoundingCoeff);

            return DoubleToString(valueRounded, valueRoundingCoeff);
        }

        /// <summary>
        /// Rounds 'd' according to 'i' and sets valueRoundingCoeff = norm coeff - i - 1
        /// </summary>
        /// <param name="d">value</param>
        /// <param name="i">signs</param>
        /// <param name="digits">norm coeff - i - 1</param>
        public static double RoundMd(double d, int i, out int digits)
        {
            var dAbs = Math.Abs(d);
            digits = 0;

            // Such values are returned unchanged, with digits left at 0.
            if (double.IsInfinity(dAbs) || double.IsNaN(d) || d == 0.0 || i <= 0)
            {
                return d;
            }

            // coeff N of normalized value (0<abs(d*10^-N)<1, save d for debug
            var temp = GetNormCoeff(d);

            // digits = i − 1 − N for i significant digits. Example: 0.01234 with i = 2 has N = −2,
            // so digits = 3, giving 0.012.
            digits = -temp + i - 1;
            return Round(d, digits);
        }

        /// <summary>
        /// Norm coeff N of normalized value (0&lt;abs(d*10^-N)&lt;1
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static int GetNormCoeff(double value)
        {
            if (value == 0)
            {
                return 0;
            }

            // Values below 1 get one less, so 0.05 (lg ≈ −1.3) gives −2. Exact powers such as 0.01
            // keep lg = −2.
            var sign = Math.Abs(value) < 1 ? -1 : 0;
            // Example: 1234 has lg ≈ 3.09 and gives 3; 0.5 has lg ≈ −0.30, which truncates to 0
            // and gives −1.
            var temp = Math.Log10(Math.Abs(value));
            // Exact negative powers of ten keep their logarithm. For values between 0.1 and 1 the
            // truncated logarithm is 0, so the division gives infinity and the test is false.
            if (sign < 0 && (temp / (int)temp).IsEqual(1.0, 1e-15))
            {
                return (int)temp;
            }

            return (int)Math.Truncate(temp) + sign;
        }

        /// <summary>
        /// Returns Round(value, countDigits).ToStr with countDigits after '.'
        /// </summary>
        public static string DoubleToString(double value, int countDigits)
        {
            if (double.IsNaN(value))
            {
                return "-";
            }

            var res = Round(value, countDigits).ToString(CultureInfo.InvariantCulture);

            // Pads trailing zeros to exactly countDigits decimals, for example 1.2 at 3 becomes
            // 1.200. Exponent forms are left as is.
            if (countDigits > 0 && res.IndexOf('e') < 0 && res.IndexOf('E') < 0)
            {
                // The separator comes from invariant formatting, so it is always a dot, matching
                // the string above.
                var delSeparator = 0.1.ToString(CultureInfo.InvariantCulture)[1];
                var separatorPos = res.IndexOf(delSeparator);
                // Example: 5 at two digits becomes "5." and then "5.00".
                if (separatorPos < 0)
                {
                    res += delSeparator;
                    separatorPos = 0;
                }
                else
                {
                    // separatorPos becomes the number of digits already after the dot.
                    separatorPos = res.Length - separatorPos - 1;
                }

                for (var i = separatorPos; i < countDigits; i++)
                {
                    res += "0";
                }
            }

            return res;
        }


        /// <summary>
        /// Rounds d to the given number of decimal digits (away from zero);
        /// a negative number of digits rounds to tens, hundreds and so on
        /// </summary>
        public static double Round(double d, int digits)
        {
            // Math.Round accepts at most 15 digits.
            if (digits > 15)
            {
                return Math.Round(d, 15, MidpointRounding.AwayFromZero);
            }

            if (digits >= 0)
            {
                return Math.Round(d, digits, MidpointRounding.AwayFromZero);
            }

            // Negative digits round to powers of ten. Example: 1234 at −2 gives 1200.
            var delta = Math.Pow(10, -digits);
            return Math.Round(d / delta, 0, MidpointRounding.AwayFromZero) * delta;
        }

        /// <summary>
        /// Counts the digits after the decimal separator in the default text of the number.
        /// Example: 0.25 gives 2, 3 gives 0, and 1E-05 gives 0 because its text has no separator.
        /// </summary>
        private static int HowManySymbols(double number)
        {
            // Uses the current culture, so both '.' and ',' separators are checked.
            var toStr = number.ToString();
            var pos = toStr.IndexOf(".") + 1;
            if (pos == 0)
            {
                pos = toStr.IndexOf(",") + 1;
            }

            var fullLenght = toStr.Length;
            var fractLenght = 0;
            if (pos != 0)
            {
                fractLenght = fullLenght - pos;
            }

            return fractLenght;
        }

        #endregion
    }
}
