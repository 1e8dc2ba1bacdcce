/*
 * Builds one report section from a chromatogram package. It first checks a library hash, then
 * reads the stored calculation parameters into a GostP53367Settings object, gathers sample and
 * calibration peaks and adds sub-sections in a fixed order. When calibration chromatograms are
 * configured, the regression and uncertainty steps in Gost34723_2021ex run first, followed by the
 * passport, calibration-acceptability, equation-type and verdict tables; in sulfur mode it then
 * computes component and total values, adds clone rows for out-of-range components and builds the
 * sulfur, composition, resolution and accuracy-control tables. A signal-to-noise section is built
 * on its own from separate chromatogram lists. GetReportSection sets the static _calcName before
 * anything else because CreateSettingsObject reads every parameter through it, and the table
 * builders share PeakObject lists and rewrite their values in place, so flags and name lists
 * filled by earlier tables feed the later ones.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Dynamic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Welnovel.Analytic31.Calculation;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.Combine.Base;
using Welnovel.Analytic31.Combine.Properties;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;
using Welnovel.Chromatogram.Quantitation.Process;
using Welnovel.ReportHelper;
using Welnovel.Reference;
using System.Drawing.Design;
using Welnovel.Analytic31.DataProcess;

using Welnovel.Reference.Dialog;

#pragma warning disable 693

namespace Welnovel.Analytic31.Combine.Calculations
{
    using Chromatogram = Welnovel.Chromatogram.Model.Chromatogram;

    /// <summary>
    /// Every member is static, so no instance is ever created; DefaultSettings supplies the
    /// parameter set, GetReportSection builds the report, and IsRefSynonim2 is also public for name
    /// matching.
    /// </summary>
    public class Gost34723_2021
    {

        /// <summary>
        /// Serves as the settings Id, the report section Id, and the key for reference lookup,
        /// reference checks and test output, so changing it detaches previously stored settings.
        /// </summary>
        public const string Id = "Gost34723_2021";

        /// <summary>
        /// Setting key whose value is compared with Gost34723ConversionFactor.D in
        /// CreateSettingsObject; only that value turns on RoundD, which cuts the molar ratio in the
        /// composition table to three significant digits.
        /// </summary>
        public const string Gost34723RoundD = "Gost34723ConversionFactor";
        
        /// <summary>
        /// Expected hash handed to CombineHelper.Md5Hash together with DllName; when the check
        /// reports false, GetReportSection returns a section holding only the error message.
        /// </summary>
        public const string HashSigned =
            "c894d5ca5b319ab264133f715a129eb6";

        /// <summary>
        /// Library file name checked against HashSigned at the start of every report.
        /// </summary>
        public const string DllName =
            "Welnovel.Analytic31.Gost34723_2021.dll";

        /// <summary>
        /// Setting key read into NeedLog; when the equations are not linear, it decides whether
        /// TypeCalibrationDependenciesTable lists every equation form or only the first.
        /// </summary>
        public const string Gost34723NeedLogEquationConst = "Gost34723NeedLogEquation";
        /// <summary>
        /// Key of the calculation-type setting; value 0 selects sulfur mode and any other value
        /// selects calibration control, both in CreateSettingsObject and in the signal-to-noise
        /// check at the end of GetReportSection.
        /// </summary>
        private const string CommonCalculationConst = "CommonCalculation";
        /// <summary>
        /// Key of the accuracy-control switch, read only in sulfur mode; DefaultSettings stores
        /// false, but CreateSettingsObject falls back to true when the key is missing.
        /// </summary>
        private const string Gost34723IsNeedCalcTryConst = "Gost34723IsNeedCalcTry";
        /// <summary>
        /// Key of the zero-signal chromatogram file list; the last chromatogram in that list is the
        /// one used for noise.
        /// </summary>
        private const string Gost34723ZeroSignalChrom = "Gost34723ZeroSignalChrom";
        /// <summary>
        /// Key of the chromatogram list used only for the closing signal-to-noise section; that
        /// section is left out when the list is empty.
        /// </summary>
        private const string Gost34723EvaluateOmrChroms = "Gost34723EvaluateOmrChroms";
        /// <summary>
        /// Key of the resolution switch, read only in sulfur mode with a fallback of false.
        /// </summary>
        private const string Gost34723IsNeedCalcResolutionConst = "Gost34723IsNeedCalcResolution";
        /// <summary>
        /// Key of the pressure value, stored with 101.325 as the default and copied into the
        /// settings object unchanged.
        /// </summary>
        private const string Gost34723PressureConst = "Gost34723Pressure";
        /// <summary>
        /// Key of the temperature token, which CreateSettingsObject turns into a display string
        /// such as "20°С".
        /// </summary>
        private const string Gost34723TemperatureConst = "Gost34723Temperature";

        /// <summary>
        /// Values of CurrentCalcString; only the sulfur value is tested in GetReportSection, and
        /// the calibration-control value is also passed to CalcRelativeDiscrepancy.
        /// </summary>
        private const string CurrentCalcSulfur = "SulfurCalc";
        private const string CurrentCalcGradControl = "GradControlCalc";

        private const string NoiseConst = "Noise";
        private const string NoiseIntervalConst = "NoiseIntervalConst";
        /// <summary>
        /// Group name given to the signal-to-noise extra that is copied onto individual peaks.
        /// </summary>
        private const string SignalNoiseCalcConst = "SignalNoiseCalc";
        /// <summary>
        /// Id shared by the signal-to-noise heading, its zero-signal file list and its table.
        /// </summary>
        private const string SignalNoiseConst = "SignNoise";

        /// <summary>
        /// Short Ids of the report sub-sections; each table builder sets one of them as its Id.
        /// </summary>
        private const string TypeCalibrationDependenciesConst = "GradEq";
        private const string CheckingAcceptabilityGraduationAllConst = "GradCtrl";
        private const string CalibrationSampleInfoConst = "GradConc";

        /// <summary>
        /// Used as the Id of the accuracy-control table and also of the chromatogram list in the
        /// signal-to-noise section.
        /// </summary>
        private const string CalcTryConst = "Ctrl";

        private const string CompositionAdditionalConst = "IndCompAdd";

        private const string SulfursConst = "IndComp";

        private const string PeakResolutionConst = "Resol";

        /// <summary>
        /// These static fields are shared by every call and overwritten by each GetReportSection
        /// call. Their values belong to the most recent report.
        /// </summary>
        private static List<PeakWrapper> _usedPeaks;
        /// <summary>
        /// Sample peaks refilled in sulfur mode; they receive the signal-to-noise extra and are
        /// passed to the sulfur, resolution and accuracy-control steps.
        /// </summary>
        private static List<PeakWrapper> _allIndividualPeaks;
        /// <summary>
        /// Peaks of all calibration chromatograms, refilled in sulfur mode.
        /// </summary>
        private static List<PeakWrapper> _allCalibratedPeaks;
        /// <summary>
        /// Calculation name used as the key of every CombineBase.GetValue lookup, so it must be set
        /// before CreateSettingsObject runs.
        /// </summary>
        private static string _calcName;

        /// <summary>
        /// Each call returns a new CalculationSettings object, so callers can edit the result
        /// without changing the defaults seen by later calls.
        /// </summary>
        public static CalculationSettings DefaultSettings()
        {
            // Version marks the layout of this parameter set; the parameter names are the keys
            // read back through CombineBase.GetValue.
            return new CalculationSettings
            {
                Id = Id,
                Version = 14,
                IsActive = true,
                IsEnabled = true,
                Parameters = new ObservableCollection<Parameter>()
                {
                    new Parameter
                    {
                        // The three chromatogram file lists start empty, so a default setup has no
                        // calibration, zero-signal or signal-to-noise chromatograms;
                        // CommonRounding "F3" is a .NET format string that later code rewrites
                        // into "E3", "G3" or "F6", and CommonReportSections starts at the show-all
                        // text.
                        Name = "CommonReference",
                        IsLock = true,
                        Action = ActionId.ShowReferenceEditor,
                        Value = Resources.CommonEmbedded,
                    },
                    new Parameter
                    {
                        Name = CommonCalculationConst,
                        Value = Gost34723CalculateType.SulfurContainingComponents
                        // Значения для выпадающего списка не передаются
                        // потому что они задаются в интерфейсе
                    },
                    new Parameter
                    {
                        Name = "CommonCalibrationChromatograms",
                        Value = "",
                        Action = ActionId.ShowFilesEditor,
                        IsLock = true
                    },
                    new Parameter
                    {
                        Name = Gost34723NeedLogEquationConst,
                        Value = false
                    },
                    new Parameter()
                    {
                        Name = "CommonConcUnit",
                        Value = Resources.Gost34723ConcUnit,
                        IsLock = true
                    },
                    new Parameter()
                    {
                        Name = Gost34723PressureConst,
                        Value = 101.325,
                        IsLock = true
                    },
                    new Parameter()
                    {
                        Name = Gost34723TemperatureConst,
                        Value = Gost34723TemperatureToken.C20,
                        IsLock = true
                    },
                    new Parameter
                    {
                        Name = Gost34723IsNeedCalcTryConst,
                        Value = false
                    },
                    new Parameter
                    {
                        Name = Gost34723EvaluateOmrChroms,
                        Value = "",
                        Action = ActionId.ShowFilesEditor,
                        IsLock = true
                    },
                    new Parameter
                    {
                        Name = Gost34723ZeroSignalChrom,
                        Value = "",
                        Action = ActionId.ShowFilesEditor,
                        IsLock = true
                    },
                    new Parameter
                    {
                        Name = Gost34723IsNeedCalcResolutionConst,
                        Value = false
                    },
                    new Parameter
                    {
                        Name = Gost34723RoundD,
                        Value = Gost34723ConversionFactor.None,
                        IsLock = false
                    },
                    new Parameter
                    {
                        Name = "CommonRounding",
                        Value = "F3",
                        Action = ActionId.ShowComponentValuesEditor,
                        IsLock = true
                    },
                    new Parameter()
                    {
                        Name = "CommonReportSections",
                        Value = Resources.CommonReportShowAll,
                        Values = new List<string>()
                        {
                            Resources.Gost34723PassportGradSample,
                            Resources.Gost34723CheckingTheAcceptabilityOfGraduation,
                            Resources.Gost34723TypeCalibrationDependencies,
                            Resources.Gost34723SulfarsTable,
                            Resources.Gost34723CompositionAdditionalTable
                        },
                        Action = ActionId.ShowOpenDlg
                    },
                    new Parameter()
                    {
                        Name = "CommonNewPdfPage",
                        Value = true
                    },
                }
            };
        }

        /// <summary>
        /// Returns a section whose sub-sections depend on the hash check, the presence of
        /// calibration chromatograms, the calculation mode and the section list in the settings; it
        /// also marks chromatogram purposes and stores peak results on data as side effects.
        /// </summary>
        public static ReportSection GetReportSection(CombineData data, CombineSettings settings, string calcName)
        {
            // Set first because the helpers read the static _calcName rather than taking it as an
            // argument.
            _calcName = calcName;

            // Key is the pass/fail result; Value is the cell whose text becomes the error message
            // on failure.
            KeyValuePair<bool, Cell> md5 = CombineHelper.Md5Hash(DllName, HashSigned);
            // The first sub-section starts with an empty message list so that the hash error has a
            // place to go.
            ReportSection section = new ReportSection
            {
                Id = Gost34723_2021.Id,
                Name = CombineHelper.GetName(_calcName),
                IsNewPdfPage = CombineBase.IsNewPage(settings.Calculations, _calcName),
                SubSections = new List<ReportSubSection>()
                {
                    new ReportSubSection()
                    {
                        Messages = new Cells()
                    }
                },
                Messages = new Cells()
            };
            // If the hash check fails, the section holds only the error message and no calculation
            // runs.
            if (!md5.Key)
            {
                // The error text is the Value of the cell returned by the hash check, added as an
                // error cell to that first sub-section.
                section.SubSections?.FirstOrDefault()?.Messages.AddCellError(md5.Value.Value?.ToString());
                return section;
            }
            // Chromatogram number 0 forces calibration-control mode whatever the calculation
            // setting says.
            var gostP53367Settings = 
                data.Package.Chromatogram.Number == 0 ? 
                CreateSettingsObject(settings, true) : 
                CreateSettingsObject(settings, false);

            // With rounding off, "R" makes every table print raw values.
            if (settings.IsNotRound)
                gostP53367Settings.Round = "R";

            // Null groups are replaced with "" so later code can compare groups without null
            // checks. The same is done for calibration peaks below.
            foreach (var peak in data.AllPeaks)
                if (peak.Group == null)
                    peak.Group = "";

            // These sample peaks receive the reference data and are the list written back through
            // AddAllPeaksResult at the end, whichever tables are built.
            var usedPeaks = DataPreparation.GetAllPeaks(data, settings, ChromFilter.AllX).ToList();
            // Reference fields copied onto peaks by GetReferenceData, both here and later for the
            // calibration peak list.
            string[] extrasSource = { "Formula", "MolarMass", "Extras" };
            // Reference package passed to the uncertainty, composition and synonym checks further
            // down.
            var reference = CombineHelper.GetReference(settings.Calculations, Gost34723_2021.Id);
            CombineHelper.GetReferenceData(data, settings.Calculations, Gost34723_2021.Id, _calcName, extrasSource, usedPeaks);

            // The reference-component check comes first among the content sub-sections, right
            // after the hash message holder.
            section.AddSubSection(CombineHelper.CheckRefComponents(settings, Gost34723_2021.Id, _calcName, usedPeaks));
            
            // The two named chromatogram lists are left out of the settings summary, because they
            // get their own file tables later.
            section.AddSubSection(CombineHelper.GetCalculationSettingsForReport(settings, _calcName, new []{"CommonCalibrationChromatograms", Gost34723EvaluateOmrChroms}));
            
            // Becomes true exactly when calibration chromatograms exist; it mirrors
            // oghChroms.Count > 0.
            bool oghNeed = false;
            // Chromatograms listed in CommonCalibrationChromatograms; all calibration logic below
            // is skipped when there are none.
            var oghChroms = CombineBase.GetAdditionalChromatograms(settings.Calculations, data, _calcName, "CommonCalibrationChromatograms");
            // An empty list skips all calibration and sulfur work; only the prompt message and the
            // signal-to-noise part below can still appear.
            if (oghChroms.Count > 0)
            {
                oghNeed = true;
                foreach (var oghChrom in oghChroms)
                {
                    // Calibration chromatograms are marked Check. Then every package chromatogram
                    // is reset to Unknown; CalcTryReport relies on that to find the sample
                    // chromatogram.
                    oghChrom.Purpose = ChromatogramPurpose.Control;
                }
            }
            // This runs after the calibration loop, so a chromatogram that is both in the package
            // and in the calibration list ends up as Analysis.
            foreach (var chr in data.Package.AllChromatograms)
            {
                chr.Purpose = ChromatogramPurpose.Analysis;
            }
            // Union drops duplicates by the chromatogram type's equality. The regression uses
            // calibration and sample chromatograms together.
            var allChromsWithOgh = data.Package.AllChromatograms.Union(oghChroms).ToList();

            //Список хроматограмм ОМР
            var omrChroms = CombineBase.GetAdditionalChromatograms(settings.Calculations, data, _calcName, Gost34723EvaluateOmrChroms);

            //Список хроматограмм ОНС
            var zeroSignalChromatograms = CombineBase.GetAdditionalChromatograms(settings.Calculations, data, _calcName, Gost34723ZeroSignalChrom);
           
            // Filled by SignalNoiseCalcFunction in the sulfur branch through ref parameters.
            string noCalibrateConc = "";
            string noCalibrateNoise = "";

            // With no calibration chromatograms the only addition here is the message asking for
            // them.
            if (oghChroms.Count < 1)
            {
                var noOghMessage = NeedChooseOghChroms();
                if (noOghMessage != null)
                {
                    section.AddSubSection(noOghMessage);
                }
            }
            else
            {
                // Only peaks in integrable channels have their null groups replaced; other
                // channels keep them as they are.
                foreach (var chrom in oghChroms)
                {
                    foreach (var channel in chrom.Channels.Where(i => i.IsIntegrable))
                    {
                        foreach (var peak in channel.Peaks)
                        {
                            if (peak.Group == null)
                                peak.Group = "";
                        }
                    }
                }
                if (oghNeed)
                {
                    // The last listed calibration chromatogram is taken as the reference run.
                    var oghChromLast = oghChroms.Last();
                    // Peaks of every calibration chromatogram are read first and then narrowed to
                    // the last one below.
                    _usedPeaks = DataPreparation.GetAllPeaks(oghChroms, settings).ToList();
                    // Keeps only peaks of the last calibration chromatogram, matched on both
                    // number and analysis date. The full peak list stays in templist.
                    _usedPeaks = _usedPeaks.Where(nChr => nChr.ChromNumber == oghChromLast.Number & nChr.ChromDate == oghChromLast.AnalyseDate).ToList();
                    // messages is filled by the regression and shown in the passport table.
                    var messages = new List<string>();
                    // The full calibration peak list; coefficients, uncertainties and
                    // discrepancies are all computed on this list.
                    var templist = DataPreparation.GetAllPeaks(oghChroms, settings).ToList();
                    // One coefficient wrapper per component, built from all calibration peaks; its
                    // flags decide the equation form and which components get "-" in the equation
                    // table.
                    var gradKoeffsWrapper = Gost34723_2021ex.GetGradKoeffsWrapper(templist);
                    // The linear form is used only when every component's detectors are all
                    // linear. One non-linear component switches the whole table to the other
                    // equation form.
                    var needLinearCalc = gradKoeffsWrapper.All(l => l.DetectorsAreAllLinear);
                    // This must run before uncertainties and report wrappers are built from
                    // templist, since they read the coefficients it sets.
                    Gost34723_2021ex.CalcRegressionCoefficients(gostP53367Settings, gradKoeffsWrapper, allChromsWithOgh, templist, _usedPeaks, ref messages, needLinearCalc);
                    // Reference data is loaded again for templist. Those peaks are a separate list
                    // from usedPeaks and would lack formula and molar mass.
                    CombineHelper.GetReferenceData(data, settings.Calculations, Gost34723_2021.Id, _calcName, extrasSource, templist);
                    // Uncertainties use the report rounding and the reference package, and are
                    // stored on the templist peaks read by the report wrappers next.
                    Gost34723_2021ex.CalculationUncertainties(templist, gostP53367Settings.Round, data, reference);

                    // Rows for the passport table; entries with NeedShow false are listed as
                    // components without calibration.
                    List<ReportPeaksWrapper> reportPeaksWrapper = Gost34723_2021ex.GetReportWrappers1(reference, templist, messages, gostP53367Settings.Round, settings.IsNotRound);

                    List<PeakGradRelation> gradRelations = new List<PeakGradRelation>();
                    // gradRelations gets each component's calibration concentration range, which
                    // the sulfur table uses for its range notes.
                    var peakWrapper2 = Gost34723_2021ex.CalcRelativeDiscrepancy(templist, CurrentCalcGradControl, data, reference, ref gradRelations);

                    // One flag per table: the first is set by the passport table, the second by
                    // the acceptability table, and the two are combined into the verdict.
                    bool graduationIsAcceptable = true;
                    bool graduationIsAcceptable2 = true;

                    // The calibration chromatogram file table is added before any calibration
                    // result table.
                    CombineHelper.AddSubSection(section, OutputChromatograms(oghChroms, Resources.CommonCalibrationChromatograms, "GradChr"), settings, _calcName, Resources.CommonCalibrationChromatograms);
                    // Collects names of components that fail the passport or acceptability checks;
                    // the sulfur and composition tables later flag rows of these components.
                    List<string> errorComponentsGrad = new List<string>();
                    // Both tables are always built, even when hidden, because building them is
                    // what sets the acceptability flags and errorComponentsGrad.
                    ReportSubSection pasport = CalPasportTable(reportPeaksWrapper, ref graduationIsAcceptable, ref errorComponentsGrad);

                    // A hidden table still counts toward the verdict, since its flags were set
                    // while it was built.
                    if (pasport != null & gostP53367Settings.StandardSampleInfoShow)
                        section.AddSubSection(pasport);

                    string noGradMessage = "";

                    // Comma-separated names of components whose passport rows have NeedShow false.
                    string sb = "";
                    foreach (var rr in reportPeaksWrapper)
                    {
                        if (!rr.NeedShow)
                            sb += rr.Name + ", ";
                    }

                    if (sb != "")
                    {
                        // Removes the trailing ", " after the last name. This runs only when at
                        // least one name was added.
                        sb = sb.Remove(sb.Length - 1, 1);
                        sb = sb.Remove(sb.Length - 1, 1);
                        noGradMessage = String.Format(Resources.Gost34723NoGradComponents, sb);
                    }

                    // Works on peakWrapper2 and sorts each component's values by chromatogram date
                    // in place.
                    var pasportCheck = CheckingAcceptabilityGraduationAll(peakWrapper2, gostP53367Settings.Round, ref graduationIsAcceptable2, ref errorComponentsGrad);
                    if (pasportCheck != null & gostP53367Settings.CheckingTheAcceptabilityOfGraduationShow)
                        section.AddSubSection(pasportCheck);

                    // Both tables must pass for the calibration to be acceptable.
                    bool finalGraduationIsAcceptable = graduationIsAcceptable & graduationIsAcceptable2;

                    // Any component with concentrations listed in ConcLessList makes the
                    // calibration unacceptable, even if both tables passed.
                    foreach (PeakWrapper2 item in peakWrapper2)
                    {
                        if (item.ConcLessList.Count > 0)
                            finalGraduationIsAcceptable = false;
                    }

                    // Built from the same wrappers and linear flag that the regression used.
                    var equationsCalibrate = TypeCalibrationDependenciesTable(gradKoeffsWrapper, needLinearCalc, gostP53367Settings.NeedLog);
                    if(equationsCalibrate != null & gostP53367Settings.TypeCalibrationDependenciesShow)
                        section.AddSubSection(equationsCalibrate);
                    
                    // The verdict sub-section is always added; the visibility flags don't apply to
                    // it.
                    var gradSectionFinals = GradResults(finalGraduationIsAcceptable, noGradMessage);
                    if (gradSectionFinals != null)
                        section.AddSubSection(gradSectionFinals);
                    // Only sulfur mode continues to sample results; calibration-control mode stops
                    // after the verdict.
                    if (gostP53367Settings.CurrentCalcString == CurrentCalcSulfur)
                    {
                        // Peaks are read again from the data, so later in-place changes made to
                        // these lists don't touch usedPeaks.
                        _allIndividualPeaks = DataPreparation.GetAllPeaks(data, settings, ChromFilter.AllX).ToList();
                        _allCalibratedPeaks = DataPreparation.GetAllPeaks(oghChroms, settings).ToList();
                        // The channels returned here are kept for the resolution step further
                        // down.
                        List<Channel> channels = Gost34723_2021ex.PreliminaryWork(data, _allIndividualPeaks);

                        // Extra expressions are evaluated with calibration and sample
                        // chromatograms together.
                        Gost34723_2021ex.GetAdditionalExtrasExpressions(_allIndividualPeaks, allChromsWithOgh);
                        Gost34723_2021ex.CalculationUncertainties(_allIndividualPeaks, gostP53367Settings.Round, data, reference);

                        #region //определяем шумы
                        // The noise step runs only when there are sample chromatograms and at
                        // least one zero-signal chromatogram; the last zero-signal one is used.
                        if ((data.Package.AllChromatograms.ToList() != null && zeroSignalChromatograms != null) &
                            data.Package.AllChromatograms.ToList().Count > 0 && zeroSignalChromatograms.Count > 0)
                        {
                            // When several zero-signal chromatograms are listed, only the last one
                            // is used.
                            Chromatogram zeroSignalChromLast = zeroSignalChromatograms.LastOrDefault();
                            // The true argument marks the sample run; the OMR call at the end
                            // passes false and uses its own message strings.
                            var signalNoiseList = Gost34723_2021ex.SignalNoiseCalcFunction(data.Package.AllChromatograms.ToList(), zeroSignalChromLast, settings, true, ref noCalibrateConc, ref noCalibrateNoise);

                            // Each stored value is matched by component name and chromatogram
                            // number; when several entries match the same peak, the last one
                            // written wins.
                            foreach (var t in signalNoiseList)
                            {
                                foreach (var p in _allIndividualPeaks)
                                {
                                    if (p.Name == t.Name)
                                    {
                                        foreach (var tPeak in t.Peaks)
                                        {
                                            if (p.ChromNumber == tPeak.ChromNumber)
                                            {
                                                // The signal-to-noise value is copied to the
                                                // individual peak with the same name and
                                                // chromatogram number. If no value is stored, NaN is
                                                // copied.
                                                var extra = tPeak.Extras.GetExtraValue<double>("Gost34723_2021SignalNoiseCalc", double.NaN);
                                                p.Extras.AddOrSet(new Extra { Key = "Gost34723_2021SignalNoiseCalc", Group = Gost34723_2021.SignalNoiseCalcConst, Value = extra });
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        #endregion

                        // Filled by SulfurContainingComponents with component names that have
                        // range errors; the sulfur table only checks whether it is empty.
                        List<string> sulfarsMistakes = new List<string>();
                        // Produces one PeakObject per component with its mean, uncertainties and
                        // the mercaptan and sulfur contributions used for the totals below.
                        var sosValuesWrapper = Gost34723_2021ex.SulfurContainingComponents(_allIndividualPeaks, _usedPeaks, allChromsWithOgh, gostP53367Settings, data, reference, gradKoeffsWrapper, needLinearCalc, sulfarsMistakes);
                        // Duplicate range errors are removed; only their presence matters later.
                        sulfarsMistakes = sulfarsMistakes.Distinct().ToList();
                        // The sample chromatogram file table follows the calibration tables.
                        CombineHelper.AddSubSection(section, OutputChromatograms(data.Package.AllChromatograms.ToList(),
                            Resources.Gost34723SampleChroms, "CalcChr"), settings, _calcName, Resources.Gost34723SampleChroms);

                        // Number of sample chromatograms; it goes to the reports as
                        // calcChromCount, where fewer than three flag hydrogen sulfide and
                        // carbonyl sulfide rows with Cmid 0.
                        var allSera = data.Package.AllChromatograms.Count();
                        // mSeraChrom and allSeraChrom only decide whether NaN contributions are
                        // turned into 0; mSeraChrom2 alone blocks the recalculation.
                        var mSeraChrom = false;
                        var allSeraChrom = false;
                        var mSeraChrom2 = false;
                        foreach(var p in sosValuesWrapper)
                        {
                            if(p.CommonSulfar > 1)
                                mSeraChrom = true;
                        }
                        foreach(var p in sosValuesWrapper)
                        {
                            if(p.CmidMerc > 1)
                                allSeraChrom = true;
                        }
                        // If every component's Cmid is zero, all three flags are set. NaN sums
                        // become 0, and the below-1 recalculation of mercaptan and total sulfur is
                        // skipped.
                        if(sosValuesWrapper.All(c => c.Cmid == 0))
                        {
                            mSeraChrom = true;
                            allSeraChrom = true;
                            mSeraChrom2 = true;
                        }
                        // NaN totals are turned into 0 only when some component's total exceeds 1
                        // or all Cmid are zero. Otherwise NaN rows stay out of the sums through
                        // the IsNaN filter below.
                        if(mSeraChrom)
                        {
                            foreach(var p in sosValuesWrapper)
                            {
                                if(double.IsNaN(p.CommonSulfar))
                                    p.CommonSulfar = 0;
                            }
                        }
                        if(allSeraChrom)
                        {
                            foreach(var p in sosValuesWrapper)
                            {
                                if(double.IsNaN(p.CmidMerc))
                                    p.CmidMerc = 0;
                            }
                        }
                        // Total sulfur summed over reference-listed sulfur components; for
                        // example, contributions 0.4 and 0.3 give 0.7, which is below 1 and
                        // triggers the recalculation below.
                        var mSera = sosValuesWrapper.Where(inHa => inHa.InHandBook & inHa.IsSulfur & !double.IsNaN(inHa.CommonSulfar)).Sum(s => (s.CommonSulfar));
                        // Mercaptan sum, built the same way from CmidMerc of reference-listed
                        // mercaptans.
                        var allSera2 = sosValuesWrapper.Where(inHa => inHa.InHandBook & inHa.IsMercaptan & !double.IsNaN(inHa.CmidMerc)).Sum(s => (s.CmidMerc));
                        // Ends up true only when no zero-signal chromatograms were given, and is
                        // passed on as noZeroChrom.
                        var graduationIsAcceptable3 = true;
                        // Set when either total was recalculated, and passed on as needZeroChrom;
                        // with noZeroChrom both totals print "-".
                        var finalIsAcceptable = false;
                        var mercaptanRecalculated = false;
                        var totalSulfurRecalculated = false;
                        if (!mSeraChrom2)
                        {
                            // A mercaptan sum below 1 is replaced by a recalculated value. The
                            // reports then print it as "< value", or "0" when the value is not
                            // positive, and add a parenthesised row with the raw sum.
                            if (allSera2 < 1)
                            {
                                mercaptanRecalculated = true;
                                // The true argument selects the mercaptan recalculation; the
                                // zero-signal chromatograms are passed in for it.
                                allSera2 = Gost34723_2021ex.RecalculationMercAndTotalSulfur(sosValuesWrapper, true, zeroSignalChromatograms);
                                finalIsAcceptable = true;
                            }
                            // The same rule applies to total sulfur: a sum below 1 is recalculated
                            // and marked for "< value" output.
                            if (mSera < 1)
                            {
                                totalSulfurRecalculated = true;
                                // The false argument selects the total-sulfur recalculation.
                                mSera = Gost34723_2021ex.RecalculationMercAndTotalSulfur(sosValuesWrapper, false, zeroSignalChromatograms);
                                finalIsAcceptable = true;
                            }
                        }

                        // Output list in table order: a clone row, when one is made, sits right
                        // before its original row.
                        List<PeakObject> sulfarValues2 = new List<PeakObject>();

                        foreach (var peak in sosValuesWrapper)
                        {
                            // The test reads (ConcLessThan1 | ConcMoreThan50) && Cmid != 0,
                            // because | binds tighter than &&. A component out of the 1–50 range
                            // gets an extra clone row placed before its own row, and the original
                            // is marked needClone so its value is later printed in parentheses.
                            if (peak.ConcLessThan1 | peak.ConcMoreThan50 && peak.Cmid != 0)
                            {
                                // The clone keeps name, concentration, range flags and message
                                // fields but gets NaN uncertainties and an empty acceptability, so
                                // its table row shows only the bound text.
                                PeakObject add = new PeakObject
                                {
                                    PassportOrGradAcceptabilityError = peak.PassportOrGradAcceptabilityError,
                                    noMercSUncert = peak.noMercSUncert,
                                    noTotalSUncert = peak.noTotalSUncert,
                                    noNoiseChromMessage = peak.noNoiseChromMessage,
                                    IsClone = true,
                                    needClone = false,
                                    ConcLessThan1 = peak.ConcLessThan1,
                                    ConcMoreThan50 = peak.ConcMoreThan50,
                                    InTable1 = peak.InTable1,
                                    Name1 = peak.Name1,
                                    Cmid = peak.Cmid,
                                    Uabs = double.NaN,
                                    Urel = double.NaN,
                                    Rc = double.NaN,
                                    Rlim = double.NaN,
                                    PeaksWrappers2 = peak.PeaksWrappers2,
                                    InHandBook = peak.InHandBook,
                                    Acceptability = ""
                                };
                                sulfarValues2.Add(add);
                                // Tells both reports to print the original row's concentration in
                                // parentheses.
                                peak.needClone = true;
                            }
                            sulfarValues2.Add(peak);
                        }
                        // The reports read the mercaptan and total-sulfur summary fields only from
                        // the first list element. That element may now be a clone, so the summary
                        // is copied onto it. Both lists must be non-empty here, or FirstOrDefault
                        // returns null and the assignment throws.
                        sulfarValues2.FirstOrDefault().noNoiseChromMessage = sosValuesWrapper.FirstOrDefault().noNoiseChromMessage;

                        var peak1 = sosValuesWrapper.FirstOrDefault();

                        // Each of the four summary uncertainties of the first component is copied
                        // onto the first output row, with NaN kept as NaN.
                        if(double.IsNaN(peak1.sUabs))
                            sulfarValues2.FirstOrDefault().sUabs = double.NaN;
                        else
                            sulfarValues2.FirstOrDefault().sUabs = peak1.sUabs;

                        if(double.IsNaN(peak1.sUabsM))
                            sulfarValues2.FirstOrDefault().sUabsM = double.NaN;
                        else
                            sulfarValues2.FirstOrDefault().sUabsM = peak1.sUabsM;

                        if(double.IsNaN(peak1.sUrel))
                            sulfarValues2.FirstOrDefault().sUrel = double.NaN;
                        else
                            sulfarValues2.FirstOrDefault().sUrel = peak1.sUrel;

                        if(double.IsNaN(peak1.sUrelM))
                            sulfarValues2.FirstOrDefault().sUrelM = double.NaN;
                        else
                            sulfarValues2.FirstOrDefault().sUrelM = peak1.sUrelM;

                        // The reports read ValueSource of this summary as the mercaptan
                        // uncertainty and DeltaSource as the total-sulfur uncertainty.
                        sulfarValues2.FirstOrDefault().CommonMercaptanSulfur123 = sosValuesWrapper.FirstOrDefault().CommonMercaptanSulfur123;


                        // Repeated names are removed before the list is used to flag rows in the
                        // sulfur and composition tables.
                        errorComponentsGrad = errorComponentsGrad.Distinct().ToList();

                        // Passed on as noZeroChrom. Mercaptan and total are shown as "-" only when
                        // a recalculation happened and no zero-signal chromatograms were given.
                        if (zeroSignalChromatograms != null && zeroSignalChromatograms.Count > 0)
                            graduationIsAcceptable3 = false;

                        // Arguments bind by position, not by name. The local mSera (sum of
                        // CommonSulfar, total sulfur) goes into the parameter named allSera, and
                        // allSera2 (mercaptan sum) into the one named mSera. mercaptanRecalculated
                        // goes into mSeraRoundSettings, graduationIsAcceptable3 into noZeroChrom,
                        // and finalIsAcceptable into needZeroChrom.
                        var sulfarsSection = SulfursReport(sulfarValues2, mSera, allSera2, allSera, reference, gostP53367Settings, mercaptanRecalculated, totalSulfurRecalculated, errorComponentsGrad, gradRelations, graduationIsAcceptable3, finalIsAcceptable, sulfarsMistakes);
                        // The sulfur table is built even when hidden; only adding it depends on
                        // the visibility flag.
                        if (sulfarsSection != null & gostP53367Settings.SulfarsTableShow)
                            section.AddSubSection(sulfarsSection);

                        // Same positional mapping as the sulfur table: total sulfur into allSera,
                        // mercaptan into mSera, recalculation flags into the two round-settings
                        // parameters, zero-signal flags into the last two.
                        var compositionAdditionalSection = CompositionAdditionalReport(sulfarValues2, mSera, allSera2, allSera, reference, gostP53367Settings, mercaptanRecalculated, totalSulfurRecalculated, errorComponentsGrad, graduationIsAcceptable3, finalIsAcceptable);
                        // This runs after SulfursReport on the same rows, and changes the
                        // uncertainties of rows below 1 again.
                        if (compositionAdditionalSection != null & gostP53367Settings.CompositionAdditionalTableShow)
                            section.AddSubSection(compositionAdditionalSection);

                        // Resolution is computed over the sample peaks and the channels from
                        // PreliminaryWork.
                        if (gostP53367Settings.IsNeedCalcResolution)
                        {
                            var resolutionPeaksWrapper = Gost34723_2021ex.CreateWrappersAndFindResolution(_allIndividualPeaks, channels);

                            // Pairs without a resolution are removed from resolutionPeaksWrapper
                            // inside the report.
                            var resolution = PeakResolutionReport(resolutionPeaksWrapper, settings, gostP53367Settings.Round);

                            if (resolution != null)
                                section.AddSubSection(resolution);
                        }
                        // CalcTryReport returns null when no component has a positive reference
                        // concentration, and then nothing is added.
                        if (gostP53367Settings.IsNeedCalcTry)
                        {
                            var controlSection = CalcTryReport(sosValuesWrapper, data, _allIndividualPeaks, gostP53367Settings.Round);
                            if (controlSection != null)
                                section.AddSubSection(controlSection);
                        }
                    }
                }
            }

            // The signal-to-noise section uses the raw calculation setting, so the
            // chromatogram-number override does not apply. It needs at least one OMR chromatogram.
            // Without zero-signal chromatograms it shows only a message.
            if ((int)CombineBase.GetValue(settings.Calculations, _calcName, CommonCalculationConst, Gost34723CalculateType.SulfurContainingComponents) == 0
                && omrChroms != null && omrChroms.Count > 0)
            {
                // Without zero-signal chromatograms, only the heading and a message are added.
                if (zeroSignalChromatograms != null && zeroSignalChromatograms.Count > 0)
                {
                    Chromatogram zeroSignalChromLast = zeroSignalChromatograms.LastOrDefault();
                    string omrNoCalibrateConc = "";
                    string omrNoCalibrateNoise = "";
                    // Uses message strings of its own, so noise problems of the sample run don't
                    // affect this table.
                    List<PeakSignalNoiseWrapper> signalNoiseWrapper = Gost34723_2021ex.SignalNoiseCalcFunction(omrChroms, zeroSignalChromLast, settings, false, ref omrNoCalibrateConc, ref omrNoCalibrateNoise);

                    // A sub-section holding one empty message cell is added ahead of the heading
                    // sub-section.
                    section.AddSubSection(new ReportSubSection()
                    {
                        Messages = new Cells("")
                    });
                    // Heading only; the file list and the table follow as separate sub-sections.
                    section.AddSubSection(new ReportSubSection()
                    {
                        Id = SignalNoiseConst,
                        Name = Resources.Gost34723EvaluateSignalNoiseOperatingMeasurementRange,
                    });
                    // Only the zero-signal chromatogram actually used is listed.
                    List<Chromatogram> lists = new List<Chromatogram>();
                    lists.Add(zeroSignalChromLast);
                    CombineHelper.AddSubSection(section, GetChromsFiles(data.Project, lists, Resources.Gost34723ZeroSignalChrom), settings, _calcName, "");
                    CombineHelper.AddSubSection(section, OutputChromatograms(omrChroms, Resources.Gost34723EvaluateOmrChroms, CalcTryConst), settings, _calcName, Resources.Gost34723EvaluateOmrChroms);
                    // Rounding here comes from the settings built for the current chromatogram;
                    // the report switches to "R" itself when rounding is off.
                    section.AddSubSection(SignalNoiseReport(signalNoiseWrapper, settings, omrNoCalibrateConc, omrNoCalibrateNoise, gostP53367Settings.Round));
                }
                else
                {
                    section.AddSubSection(new ReportSubSection()
                    {
                        Id = SignalNoiseConst,
                        Name = Resources.Gost34723EvaluateSignalNoiseOperatingMeasurementRange,
                    });
                    section.AddSubSection(
                        new ReportSubSection
                        {
                            Messages = new Cells(Resources.Gost34723NoZeroChrom2)
                        });
                }
            }

            // usedPeaks is handed to test output and to the stored results whatever tables were
            // built.
            CombineBase.OutputTestData(data, settings.IsTestMode, usedPeaks, Gost34723_2021.Id);
            data.AddAllPeaksResult(_calcName, usedPeaks);
            return section;
        }

        /// <summary>
        /// Returns NaN for anything that cannot be converted. NaN makes every comparison false, so
        /// an unparseable uncertainty never marks a row unacceptable.
        /// </summary>
        private static double MyConvert(object str)
        {
            // Strings are parsed with the current culture, so "1,5" and "1.5" depend on it; a null
            // argument converts to 0, not NaN.
            double value = double.NaN;
            try
            {
                value = Convert.ToDouble(str);
            }
            catch (Exception)
            { }
            return value;
        }

        /// <summary>
        /// decimal.MinValue is the failure result here, since decimal has no NaN.
        /// </summary>
        private static decimal  MyConvertDecimal(object str)
        {
            // A null argument converts to 0 rather than to the failure value.
            decimal value = decimal.MinValue;
            try
            {
                value = Convert.ToDecimal(str);
            }
            catch (Exception)
            { }
            return value;
        }

        /// <summary>
        /// Reads every parameter under _calcName; doGradControlNecessarily forces
        /// calibration-control mode, which leaves accuracy control and resolution unread, and the
        /// section list switches individual tables on.
        /// </summary>
        private static GostP53367Settings CreateSettingsObject(CombineSettings settings, bool doGradControlNecessarily)
        {
            // The fallback here is GradControl, while DefaultSettings stores
            // SulfurContainingComponents. Only a missing setting gets this fallback.
            var tempCalculationType = CombineBase.GetValue(settings.Calculations, _calcName,
                CommonCalculationConst, Gost34723CalculateType.GradControl);

            // The fallback C20 is used when the key is missing.
            var tempTemperature = CombineBase.GetValue(settings.Calculations, _calcName,
                Gost34723TemperatureConst, Gost34723TemperatureToken.C20);

            // Any token other than C0, C15 or C25 is shown as 20 °C.
            var temperature = "20°С";

            if (tempTemperature == Gost34723TemperatureToken.C00)
            {
                temperature = "0°С";
            }
            else if (tempTemperature == Gost34723TemperatureToken.C15)
            {
                temperature = "15°С";
            }
            else if (tempTemperature == Gost34723TemperatureToken.C25)
            {
                temperature = "25°С";
            }

            // Round is a .NET numeric format string such as "F3"; the reports treat "R" as raw
            // output, and GetReportSection sets "R" when rounding is off.
            var gostP53367Settings = new GostP53367Settings
            {
                ConcentracionUnit = Resources.Gost34723ConcUnit,
                Pressure = CombineBase.GetValue(settings.Calculations, _calcName,
                    Gost34723PressureConst, 101.325),
                Temperature = temperature,
                Round = CombineBase.GetValue(settings.Calculations, _calcName,
                    "CommonRounding", ""),
            };
            
            // The override comes after the type was read, so a forced calibration-control run
            // ignores the stored mode entirely.
            if (doGradControlNecessarily)
            {
                tempCalculationType = Gost34723CalculateType.GradControl;
            }
            
            // Accuracy control and resolution are read only in sulfur mode; in calibration-control
            // mode they keep their defaults.
            if ((int)tempCalculationType == 0)
            {
                gostP53367Settings.CurrentCalcString = CurrentCalcSulfur;
                // The fallback here is true, unlike the false stored by DefaultSettings.
                gostP53367Settings.IsNeedCalcTry = CombineBase.GetValue(settings.Calculations, _calcName,
                    Gost34723IsNeedCalcTryConst, true);
                gostP53367Settings.IsNeedCalcResolution = CombineBase.GetValue(settings.Calculations, _calcName,
                    Gost34723IsNeedCalcResolutionConst, false);
            }
            else
            {
                gostP53367Settings.CurrentCalcString = CurrentCalcGradControl;
            }
            // All show flags start false and are switched on only by the section-list checks
            // below.
            gostP53367Settings.StandardSampleInfoShow = false;
            gostP53367Settings.CheckingTheAcceptabilityOfGraduationShow = false;
            gostP53367Settings.TypeCalibrationDependenciesShow = false;
            gostP53367Settings.SulfarsTableShow = false;
            gostP53367Settings.CompositionAdditionalTableShow = false;

            gostP53367Settings.NeedLog = CombineBase.GetValue(settings.Calculations, _calcName,
                Gost34723NeedLogEquationConst, false);
            // RoundD starts false and becomes true only for the D conversion factor.
            gostP53367Settings.RoundD = false;

            if (CombineBase.GetValue(settings.Calculations, _calcName, Gost34723RoundD, Gost34723ConversionFactor.None) == Gost34723ConversionFactor.D)
                gostP53367Settings.RoundD = true;

            // An empty or missing list leaves every table hidden, though they are still built and
            // still affect the verdict.
            var tempReportSections = CombineBase.GetValue(settings.Calculations, _calcName,
                "CommonReportSections", "");

            // The section list matches either the localized "show all" text or its resource key.
            // Otherwise each section is picked by substring match.
            if (tempReportSections == Resources.CommonReportShowAll || tempReportSections == "CommonReportShowAll")
            {
                gostP53367Settings.StandardSampleInfoShow = true;
                gostP53367Settings.CheckingTheAcceptabilityOfGraduationShow = true;
                gostP53367Settings.TypeCalibrationDependenciesShow = true;
                gostP53367Settings.SulfarsTableShow = true;
                gostP53367Settings.CompositionAdditionalTableShow = true;
            }
            else
            {
                // Contains is a substring test, so a section title that contains another title
                // also turns that one on.
                if (tempReportSections.Contains(Resources.Gost34723PassportGradSample))
                {
                    gostP53367Settings.StandardSampleInfoShow = true;
                }
                if (tempReportSections.Contains(Resources.Gost34723CheckingTheAcceptabilityOfGraduation))
                {
                    gostP53367Settings.CheckingTheAcceptabilityOfGraduationShow = true;
                }
                if (tempReportSections.Contains(Resources.Gost34723TypeCalibrationDependencies))
                {
                    gostP53367Settings.TypeCalibrationDependenciesShow = true;
                }
                if (tempReportSections.Contains(Resources.Gost34723SulfarsTable))
                {
                    gostP53367Settings.SulfarsTableShow = true;
                }
                if (tempReportSections.Contains(Resources.Gost34723CompositionAdditionalTable))
                {
                    gostP53367Settings.CompositionAdditionalTableShow = true;
                }
            }
            // The caller may change Round afterwards, as GetReportSection does for unrounded
            // output.
            return gostP53367Settings;
        }

        /// <summary>
        /// Joins the distinct names with ", " and removes the trailing comma and space. Example:
        /// "Text" plus {A, B} gives "Text A, B. tail". The list must be non-empty, or the two
        /// removals eat the space and last character of prefix.
        /// </summary>
        private static string GetMessage(string prefix, string suffix, List<string> coll, bool needPoint)
        {
            // Repeated names are removed, so a component that failed on several rows is named
            // once.
            coll = coll.Distinct().ToList();
            var message = prefix + " ";
            foreach (var name in coll)
            {
                message += name + ", ";
            }
            // Two single-character removals drop the final ", " after the last name.
            message = message.Remove(message.Length - 1, 1);
            message = message.Remove(message.Length - 1, 1);
            // needPoint false joins with a space instead, for example "Text A, B tail".
            if (needPoint)
            {
                message += ". ";
                message += suffix;
            }
            else
            {
                message += " " + suffix;
            }
            return message;
        }

        /// <summary>
        /// Turns the chromatograms into a three-column table of file names, with no headers; an
        /// empty list yields a table with no rows.
        /// </summary>
        private static ReportSubSection OutputChromatograms(IEnumerable<Chromatogram> chromatograms, string name, string id)
        {
            var subSection = new ReportSubSection
            {
                Id = id,
                Name = name,
                Style = default(TableStyle),
            };

            // File names come from each chromatogram's Provider after Utils.UnPrefix; directories
            // are dropped.
            var roundFiles = chromatograms.Select(c => Path.GetFileName(Utils.UnPrefix(c.Provider))).ToList();
            // Pads the file list to a multiple of three so every row has exactly three cells. For
            // example, 7 files become 9 entries (two blanks), laid out in 3 rows.
            while (roundFiles.Count % 3 != 0)
            {
                roundFiles.Add("");
            }

            var reportTable = new ReportTable();
            for (var i = 0; i < roundFiles.Count / 3; i++)
            {
                var values = new Cells();
                for (var j = 0; j < 3; j++)
                {
                    // Fills column-major: cell (i, j) takes index i + j * rows. With 9 entries and
                    // 3 rows, row 0 shows files 0, 3 and 6, so the list reads down each column.
                    values.AddCell(roundFiles[i + j * (roundFiles.Count / 3)] + "&nbsp;&nbsp;&nbsp;", "R");
                }
                reportTable.Add(values);
            }
            subSection.Table = reportTable;

            return subSection;
        }

        /// <summary>
        /// Returns only a message when either problem string is set, checking noConc first;
        /// otherwise one row per peak with eight columns, where the signal and concentration
        /// columns are not grouped.
        /// </summary>
        private static ReportSubSection SignalNoiseReport(List<PeakSignalNoiseWrapper> signalNoisePeaks, CombineSettings settings, string noConc, string noNoise, string round)
        {
            // Holds the sub-section Id.
            string graduationIsAcceptable = SignalNoiseConst;
            var subSection = new ReportSubSection
            {
                Id = graduationIsAcceptable,
                Name = "",
                Style = TableStyle.ValueLeftNames,
                GroupForColumns = new List<int> { 0, 1, 2, 5, 6, 7 },
                Table = new ReportTable()
            };

            // A concentration problem hides the table entirely.
            if (noConc != "")
            {
                subSection.Messages.AddCell(noConc, "R");
                return subSection;
            }

            if (noNoise != "")
            {
                subSection.Messages.AddCell(noNoise,"R");
                return subSection;
            }

            subSection.AddKeyAndSimpleHeader("Component", Resources.CommonComponent);
            subSection.AddKeyAndSimpleHeader("NoiseMv", Resources.Gost34723NoiseMv);
            subSection.AddKeyAndSimpleHeader("NoiseInterval", Resources.Gost34723Interval);
            subSection.AddKeyAndSimpleHeader("SignalMv", Resources.Gost34723SignalMv);
            subSection.AddKeyAndSimpleHeader("CmgM3", Resources.Gost34723CmgM3);
            subSection.AddKeyAndSimpleHeader("Sn1MgM3", Resources.Gost34723Sn1MgM3);
            subSection.AddKeyAndSimpleHeader("Normative", Resources.Gost34723NormValue);
            subSection.AddKeyAndSimpleHeader("CminRdiMgM", Resources.Gost34723CminRdiMgM);

            // Unrounded output overrides whatever rounding the caller passed.
            if (settings.IsNotRound)
                round = "R";

            string s = "";
            // Rows follow the order of the wrapper list, and within each wrapper the order of its
            // peaks.
            foreach (var signalNoise in signalNoisePeaks)
            {
                // This changes the wrapper in place, doubling SignalNoise. A second report over
                // the same list would double it again, so this must run once per computed list.
                signalNoise.SignalNoise = signalNoise.SignalNoise * 2;
                // s gains one space per component and is appended to grouped cells. Rows of
                // different components then never hold identical text and don't merge in the
                // grouped columns.
                s += " ";
                foreach (var peak in signalNoise.Peaks)
                {
                    // The per-component suffix is added to every grouped text cell of this row.
                    string name = signalNoise.Name + s;
                    // A peak without the noise extra prints "-" in the noise column.
                    var noiseMv1 = Convert.ToDouble(peak.Extras.GetExtraValue<double>("Gost34723_2021Noise", double.NaN));
                    // Noise from a detector whose name contains the DTP resource text is
                    // multiplied by 1000 to match the mV column of the other detectors.
                    if (peak.Detector.ToLower().Contains(Resources.Gost34723DTP.ToLower()))
                    {
                        noiseMv1 *= 1000;
                    }
                    // Noise uses exponent notation with the same digit count; for example "F3"
                    // becomes "E3", and "R" stays raw.
                    string rou = round;
                    if (round != "R")
                    {
                        rou = rou.Substring(1);
                        rou = "E" + rou;
                    }
                    else
                    {
                        rou = round;
                    }
                    // The stored noise is halved for display, after the detector unit scaling
                    // above.
                    noiseMv1 /= 2;
                    // Example: a stored noise of 0.004 on a non-DTP detector is halved to 0.002
                    // and, with "F3", printed as "2.000E-003" plus the suffix.
                    string noiseMv = (double.IsNaN(noiseMv1) ? "-" : noiseMv1.ToString(rou)) + s;
                    // The noise interval is already a string and is shown as stored, or as "-"
                    // when missing.
                    string noiseInterval = peak.Extras.GetExtraValue<string>("Gost34723_2021NoiseIntervalConst", "-") + s;
                    // Signal uses the report rounding directly. The noise switches to exponent
                    // notation, since it is usually far smaller.
                    string signalMv = peak.Height.ToString(round);
                    // The standard concentration is printed unrounded; ConcStandard must have a
                    // value or .Value throws.
                    string cmgM3 = peak.ConcStandard.Value.ToString();
                    string sn1MgM3;
                    // A ratio below 1 prints "<1"; otherwise it is rounded to a whole number, for
                    // example 5.2 gives "5".
                    if (round != "R")
                    {
                        if (signalNoise.SignalNoise < 1)
                        {
                            sn1MgM3 = "<1" + s;
                        }
                        else
                        {
                            sn1MgM3 = signalNoise.SignalNoise.ToString("F0") + s;
                        }
                    }
                    else
                    {
                        sn1MgM3 = signalNoise.SignalNoise.ToString() + s;
                    }
                    // The normative column always shows 5.0.
                    string normative = "5.0" + s;
                    string cminRdiMgM;
                    // A signal-to-noise ratio above 5 prints a fixed "1.0" instead of the computed
                    // CminRDI.
                    if (signalNoise.SignalNoise > 5)
                    {
                        cminRdiMgM = 1.ToString("F1");
                    }
                    else
                    {
                        var temp = signalNoise.CminRDI;
                        if (round != "R")
                        {
                            // ISO 6142-2 пункт 10.4 
                            if (temp >= 0.5)
                            {
                                // Values of 0.5 or more get one decimal; smaller ones are rounded
                                // through DeltaValueRounded and shown as its DeltaString.
                                cminRdiMgM = temp.ToString("F1");
                            }
                            else
                            {
                                var rounded = new DeltaValueRounded(temp, temp, 2);
                                cminRdiMgM = rounded.DeltaString;
                            }
                        }
                        else
                        {
                            // Unrounded mode prints the raw value with the general format.
                            cminRdiMgM = temp.ToString("");
                        }
                    }

                    cminRdiMgM += s;
                    // Every non-grouped and grouped cell uses the same left-names style.
                    subSection.Table.Add(new Cells(
                        new Cell(name, "R"),
                        new Cell(noiseMv, CellStyle.ValueLeftNames, "R"),
                        new Cell(noiseInterval, CellStyle.ValueLeftNames, "R"),
                        new Cell(signalMv, CellStyle.ValueLeftNames, "R"),
                        new Cell(cmgM3, CellStyle.ValueLeftNames, "R"),
                        new Cell(sn1MgM3, CellStyle.ValueLeftNames, "R"),
                        new Cell(normative, CellStyle.ValueLeftNames, "R"),
                        new Cell(cminRdiMgM, CellStyle.ValueLeftNames, "R")));
                }
            }

            return subSection;
        }

       /// <summary>
       /// Always returns a sub-section holding one message.
       /// </summary>
       private static ReportSubSection NeedChooseOghChroms()
        {
            var section = new ReportSubSection();
            section.Messages.AddCell(Resources.Gost34723NoOghChroms, "R");
            return section;
        }

        private static ReportSubSection TypeCalibrationDependenciesTable(List<GradKoeffsWrapper> gradKoeffsWrapper, bool needLinearCalc, bool needLogEquation)
        {
            var subSection = new ReportSubSection
            {
                Id = TypeCalibrationDependenciesConst,
                Name = Resources.Gost34723TypeCalibrationDependencies,
                Style = TableStyle.ValueLeftNames,
                GroupForColumns = new List<int> { 0 },
                Table = new ReportTable()
            };
            // Messages here are not numbered.
            subSection.IsNumerableMessages = false;
            subSection.AddKeyAndSimpleHeader("Name", Resources.Gost34723Component);
            subSection.AddKeyAndSimpleHeader("CalibrationFunction", Resources.Gost34723TypeOfCalibrationFunction);
            // Components whose detectors disagree; they are named in one note after the table.
            var differentKoefs = new List<string>();
            foreach (var gradKoeff in gradKoeffsWrapper)
            {
                // Components whose detectors disagree get "-" and are named in a note instead of
                // an equation.
                if (gradKoeff.DetectorsAreNotEqual)
                {
                    differentKoefs.Add(gradKoeff.Name);
                    subSection.Table.Add(new Cells(gradKoeff.Name, "-"));
                    continue;
                }
                
                // Linear mode shows only the first equation. Otherwise every equation is listed
                // only when the log form is enabled.
                if (needLinearCalc)
                {
                    // Each wrapper must hold at least one equation, since the first is read
                    // without a check.
                    subSection.Table.Add(new Cells(gradKoeff.Name, gradKoeff.Equation[0]));
                }
                else
                {
                    if (needLogEquation)
                    {
                        // One row per equation, all under the same component name, which is
                        // grouped in column 0.
                        foreach (var equation in gradKoeff.Equation)
                        {
                            subSection.Table.Add(new Cells(gradKoeff.Name, equation));
                        }
                    }
                    else
                    {
                        subSection.Table.Add(new Cells(gradKoeff.Name, gradKoeff.Equation[0]));
                    }
                }
            }
            // The axis note is always added, even for an empty table.
            subSection.Messages.AddCell(Resources.Gost34723XY, "R");
            if (differentKoefs.Count > 0)
            {
                // needPoint true puts a full stop between the component list and the second part
                // of the note.
                var message = GetMessage(Resources.Gost34723NotEqualDetectors1, Resources.Gost34723NotEqualDetectors2, differentKoefs, true);
                subSection.Messages.AddCell(message, "R");
            }
            return subSection;
        }

        /// <summary>
        /// Builds the acceptability table grouped by component and printed concentration, sets
        /// graduationIsAcceptable to false on any failing row, and adds failing component names to
        /// errorComponents.
        /// </summary>
        private static ReportSubSection CheckingAcceptabilityGraduationAll(List<PeakWrapper2> wrapper, string round, ref bool graduationIsAcceptable, ref List<string> errorComponents)
        {
            string id = CheckingAcceptabilityGraduationAllConst;
            var subSection = new ReportSubSection
            {
                Id = id,
                Name = Resources.Gost34723CheckingTheAcceptabilityOfGraduation,
                Style = TableStyle.ValueLeftNames,
                SimpleHeaders = new List<string>(),
                AdditionalHeaders = new List<string>(),
                GroupForColumns = new List<int> {0, 1, 5, 6, 7},
                Table = new ReportTable()
            };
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

            // Components whose ConcLessList is non-empty; named in a note after the table.
            List<string> errorMesConc = new List<string>();

            // This reorders the caller's own value lists.
            foreach (var w in wrapper)
            {
                // Values are sorted by chromatogram date so rows appear in analysis order.
                w.Values = w.Values.OrderBy(d => d.ChromDate).ToList();
            }
            // One output wrapper per input wrapper, keyed by name.
            var reportPeaksWrapper = new List<ReportPeaksWrapperR>();
            foreach (var w in wrapper)
            {
                reportPeaksWrapper.Add(new ReportPeaksWrapperR
                {
                    Name = w.Name,
                    Concs = new List<ReportPeaksWrapperConc>(),
                    ConcsStr = new List<string>()
                });
            }
            foreach (var r in reportPeaksWrapper)
            {
                foreach (var w in wrapper)
                {
                    if (w.Name == r.Name)
                    {
                        if (w.ConcLessList.Count > 0)
                            errorMesConc.Add(w.Name);
                        foreach (var values in w.Values)
                        {
                            // Concentrations are grouped by their current-culture text, so two
                            // values that print the same share a group.
                            r.ConcsStr.Add(values.Conc.ToString());
                        }
                        // The distinct concentration strings become the groups; values with the
                        // same printed concentration land in one group.
                        r.ConcsStr = r.ConcsStr.Distinct().ToList();
                        foreach (var val in r.ConcsStr)
                        {
                            r.Concs.Add(new ReportPeaksWrapperConc
                            {
                                Conc = val,
                                Values = new List<ReportPeaksWrapperValues>(),
                                ConcLessList = new List<string>()
                            });
                        }
                        foreach (var conc in r.Concs)
                        {
                            // The whole list is attached only when it contains this group's
                            // concentration; a non-empty list then fails every row of the group.
                            if (w.ConcLessList.Contains(conc.Conc))
                            {
                                conc.ConcLessList = w.ConcLessList;
                            }
                            foreach (var values in w.Values)
                            {
                                if (conc.Conc == values.Conc.ToString())
                                {
                                    // Rows start acceptable; the range test below may change this.
                                    conc.Values.Add(new ReportPeaksWrapperValues
                                    {
                                        Conc = values.Conc.ToString(),
                                        Chrom = values.ChromNum,
                                        Volume = values.Vol,
                                        Area = values.Resp,
                                        Range = values.ValuePairRkj,
                                        Normative = values.ValuePairRkjNorm,
                                        Acceptability = Resources.CommonAcceptable
                                    });
                                }
                            }
                        }
                    }
                }
            }
            // Components with no normative value, named in a note after the table.
            List<string> notNormalized = new List<string>();
            // Counts concentration groups across all components, including groups whose rows were
            // all skipped.
            int calcNumber = 0;

            foreach (var w in reportPeaksWrapper)
            {
                foreach (var conc in w.Concs)
                {
                    foreach (var v in conc.Values)
                    {
                        // Zero or negative concentrations are left out of the table.
                        if (Convert.ToDouble(v.Conc) > 0)
                        {
                            // Acceptability text that the range test and the normative check may
                            // replace.
                            var acc = v.Acceptability;
                            double resultRound = v.Range;
                            // Range and normative are compared after rounding, so the verdict
                            // matches the printed figures. In "R" mode the raw values are restored
                            // below.
                            resultRound = new DeltaValueRounded(resultRound, resultRound, 2).Delta;
                            double normal = v.Normative;
                            normal = new DeltaValueRounded(normal, normal, 2).Delta;
                            string r = round;
                            var c = v.Conc;
                            var chromDate = v.Chrom;

                            string aTemp;
                            // A NaN response or volume prints as a single space.
                            if (!double.IsNaN(v.Area))
                                aTemp = v.Area.ToString(round);
                            else
                                aTemp = " ";
                            var area = aTemp;

                            string vTemp;
                            if (!double.IsNaN(v.Volume))
                                vTemp = v.Volume.ToString(r);
                            else
                                vTemp = " ";
                            var volume = vTemp;
                            if (round != "R")
                            {
                                // Switches the fixed-point format to general format, for example
                                // "F3" to "G3".
                                char[] chars = r.ToCharArray();
                                chars[0] = 'G';
                                r = new string(chars);
                            }
                            else
                            {
                                resultRound = v.Range;
                                normal = v.Normative;
                            }

                            bool err = false;
                            // A NaN normative makes the comparison false. Such rows are relabelled
                            // as not normalized instead of unacceptable.
                            if (resultRound > normal || conc.ConcLessList.Count > 0)
                            {
                                // A failing row makes the whole calibration unacceptable through
                                // the ref flag.
                                err = true;
                                acc = Resources.CommonUnacceptable;
                                graduationIsAcceptable = false;
                            }
                            // This check runs last, so a row with a NaN normative shows the
                            // not-normalized text even when ConcLessList failed it.
                            if (double.IsNaN(normal))
                            {
                                acc = Resources.Gost34723NonNormalized;
                                notNormalized.Add(w.Name);
                            }
                            // Range and normative are printed with the invariant culture, so they
                            // always use a decimal point, while concentrations use the current
                            // culture.
                            var resultString = double.IsNaN(resultRound) ? " " : resultRound.ToString(CultureInfo.InvariantCulture);
                            var normalString = double.IsNaN(normal) ? " " : normal.ToString(CultureInfo.InvariantCulture);
                            
                            // calcNumber goes up once per concentration group. Every other group
                            // gets a leading space, so equal values in neighbouring groups stay
                            // distinct strings and the grouped columns don't merge across groups.
                            c = (calcNumber % 2 == 0 ? " " : string.Empty) + c;
                            resultString = (calcNumber % 2 == 0 ? " " : string.Empty) + resultString;
                            normalString = (calcNumber % 2 == 0 ? " " : string.Empty) + normalString;
                            acc = (calcNumber % 2 == 0 ? " " : string.Empty) + acc;
                            var style = CellStyle.ValueLeftNames;
                            // The name is added once per failing row; GetReportSection removes the
                            // repeats later.
                            if (err)
                            {
                                style = CellStyle.Acceptability;
                                errorComponents.Add(w.Name);
                            }
                            subSection.Table.Add(new Cells(
                                new Cell(w.Name, "R"),
                                new Cell(c, "R"),
                                new Cell(chromDate, "R"),
                                new Cell(volume, "R"),
                                new Cell(area, "R"),
                                new Cell(resultString, style, "R"),
                                new Cell(normalString, "R"),
                                new Cell(acc, style, "R")));
                        }
                    }

                    // Incremented after each group, so alternate groups get the leading space.
                    calcNumber++;
                }
            }
            // Both notes run through GetMessage, which removes repeated names.
            if (notNormalized.Count > 0)
            {
                var message = GetMessage(Resources.Gost34723OutOfTable1Range1, Resources.Gost34723OutOfTable1Range2, notNormalized, true);
                subSection.Messages.AddCell(message, "R");
            }
            if (errorMesConc.Count > 0)
            {
                var message = GetMessage(Resources.Gost34723Less3Conc1, Resources.Gost34723Less3Conc2, errorMesConc, true);
                subSection.Messages.AddCell(message, "R");
            }
            return subSection;
        }

        /// <summary>
        /// Builds the passport table from the report wrappers, grouping rows by concentration text;
        /// a relative uncertainty above its norm fails the component through the ref flag and
        /// errorComponents.
        /// </summary>
        private static ReportSubSection CalPasportTable(List<ReportPeaksWrapper> wrapper, ref bool graduationIsAcceptable, ref List<string> errorComponents)
        {
            string id = CalibrationSampleInfoConst;
            var subSection = new ReportSubSection
            {
                Id = id,
                Name = Resources.Gost31371StandardSampleInfo,
                Style = TableStyle.ValueLeftNames,
                AdditionalHeaders = new List<string>(),
                GroupForColumns = new List<int> {0, 1, 2, 3, 4, 5},
                Table = new ReportTable()
            };

            subSection.AdditionalHeaders.Add(Resources.Gost34723Component);
            subSection.AdditionalHeaders.Add(Resources.Gost34723Concentration);
            subSection.AdditionalHeaders.Add(Resources.Gost34723Uncertainty);
            subSection.AdditionalHeaders.Add(Resources.Gost34723Uncertainty);
            subSection.AdditionalHeaders.Add(Resources.Gost34723Uncertainty);
            // Three uncertainty columns share one top header; the simple headers below tell them
            // apart.
            subSection.AdditionalHeaders.Add(Resources.CommonAcceptability);

            subSection.AddKeyAndSimpleHeader("Component", Resources.Gost34723Component);
            subSection.AddKeyAndSimpleHeader("Concentration", Resources.Gost34723Concentration);
            subSection.AddKeyAndSimpleHeader("UncertaintyAbs", Resources.Gost34723UncertaintyAbs);
            subSection.AddKeyAndSimpleHeader("UncertaintyRel", Resources.Gost34723UncertaintyOtn);
            subSection.AddKeyAndSimpleHeader("UncertaintyNorm", Resources.Gost34723UncertaintyNorm);
            subSection.AddKeyAndSimpleHeader("Acceptability", Resources.CommonAcceptability);

            // Same grouping as the acceptability table, except that concentrations are already
            // strings here.
            List<ReportPeaksWrapperR> reportPeaksWrapper = new List<ReportPeaksWrapperR>();

            foreach (var w in wrapper)
            {
                reportPeaksWrapper.Add(new ReportPeaksWrapperR
                {
                    Name = w.Name,
                    Concs = new List<ReportPeaksWrapperConc>(),
                    ConcsStr = new List<string>()
                });
            }

            foreach (var r in reportPeaksWrapper)
            {
                foreach (var w in wrapper)
                {
                    if (w.Name == r.Name)
                    {
                        foreach (var values in w.Values)
                        {
                            r.ConcsStr.Add(values.Conc);
                        }
                        r.ConcsStr = r.ConcsStr.Distinct().ToList();
                        foreach (var val in r.ConcsStr)
                        {
                            r.Concs.Add(new ReportPeaksWrapperConc
                            {
                                Conc = val,
                                Values = new List<ReportPeaksWrapperValues>()
                            });
                        }

                        foreach (var conc in r.Concs)
                        {
                            foreach (var values in w.Values)
                            {
                                // Only values whose concentration text matches the group are
                                // attached; the fields are copied into new row objects.
                                if (conc.Conc == values.Conc)
                                {
                                    conc.Values.Add(new ReportPeaksWrapperValues
                                    {
                                        Conc = values.Conc,
                                        Uabs = values.Uabs,
                                        Unorm = values.Unorm,
                                        Uotn = values.Uotn,
                                        Acceptability = values.Acceptability,
                                        notInRangeForLinears = values.notInRangeForLinears,
                                        isLinear = values.isLinear
                                    });
                                }
                            }
                        }
                    }
                }
            }
            int calcNumber = 0;
            List<string> notNormalized = new List<string>();
            List<string> errorInRangeForLinear = new List<string>();
            foreach (var r in reportPeaksWrapper)
            {
                foreach (var conc in r.Concs)
                {
                    foreach (var v in conc.Values)
                    {
                        // The comparison uses parsed strings; empty or unparseable text gives NaN,
                        // which never exceeds the norm.
                        var uOtn = MyConvert(v.Uotn);
                        var uNorm = MyConvert(v.Unorm);
                        bool err = false;

                        // Relative uncertainty above its norm fails the component and adds it to
                        // errorComponents. Those later flag its rows in the sulfur tables.
                        if (uOtn > uNorm)
                        {
                            err = true;
                            graduationIsAcceptable = false;
                            // This changes only the copied row object, not the input wrapper.
                            v.Acceptability = Resources.CommonUnacceptable;
                            errorComponents.Add(r.Name);
                        }
                        var acceptability = v.Acceptability;
                        // Only linear calibrations outside their allowed range are collected for
                        // the range message.
                        if (v.isLinear == true && v.notInRangeForLinears == true)
                        {
                            errorInRangeForLinear.Add(r.Name);
                        }
                        // Only rows whose stored acceptability is the not-normalized text are
                        // collected; a row failed above no longer has that text.
                        if (acceptability == Resources.Gost34723NonNormalized)
                        {
                            notNormalized.Add(r.Name);
                        }
                        var style = CellStyle.ValueLeftNames;
                        if (err)
                        {
                            style = CellStyle.Acceptability;
                        }
                        // Strings holding "NaN" in any case are blanked. The same pattern is used
                        // throughout for empty cells.
                        if (v.Uabs.ToLower().Contains("nan"))
                        {
                            v.Uabs = "";
                        }
                        if (v.Unorm.ToLower().Contains("nan"))
                        {
                            v.Unorm = "";
                        }
                        if (v.Uotn.ToLower().Contains("nan"))
                        {
                            v.Uotn = "";
                        }

                        // A leading space on every other concentration group keeps grouped cells
                        // of adjacent groups apart, even when their text is the same.
                        v.Conc = (calcNumber % 2 == 0 ? " " : string.Empty) + v.Conc;
                        v.Uabs = (calcNumber % 2 == 0 ? " " : string.Empty) + v.Uabs;
                        v.Unorm = (calcNumber % 2 == 0 ? " " : string.Empty) + v.Unorm;
                        v.Uotn = (calcNumber % 2 == 0 ? " " : string.Empty) + v.Uotn;
                        acceptability = (calcNumber % 2 == 0 ? " " : string.Empty) + acceptability;
                        subSection.Table.Add(
                            new Cells(
                                new Cell(r.Name, "R"),
                                new Cell(v.Conc, "R"),
                                new Cell(v.Uabs, style, "R"),
                                new Cell(v.Uotn, style, "R"),
                                new Cell(v.Unorm, CellStyle.ValueLeftNames, "R"),
                                new Cell(acceptability, style, "R")
                            ));
                    }
                    // Each concentration group flips the leading-space pattern.
                    calcNumber++;
                }
            }

            if (notNormalized.Count > 0)
            {
                var str = GetMessage(Resources.Gost34723OutOfB1Range1, Resources.Gost34723OutOfB1Range2, notNormalized, true);
                subSection.Messages.AddCell(str, "R");
            }
            // needPoint false joins the list and the second part with a space.
            if (errorInRangeForLinear.Count > 0)
            {
                var str = GetMessage(Resources.Gost34723noInNot4060Range1, Resources.Gost34723noInNot4060Range2, errorInRangeForLinear, false);
                subSection.Messages.AddCell(str, "R");
            }
            return subSection;
        }

        /// <summary>
        /// Always returns a sub-section, holding an optional no-calibration list and the verdict.
        /// </summary>
        private static ReportSubSection GradResults(bool graduationIsAcceptable, string noGradMessage)
        {
            var section = new ReportSubSection();
            // The list of components without calibration, if any, comes before the verdict.
            if (noGradMessage != "")
            {
                section.Messages.AddCell(noGradMessage, "R");
            }
            if (graduationIsAcceptable)
            {
                section.Messages.AddCell(Resources.Gost34723CalibrationAcceptable, "R");
            }
            else
            {
                // An unacceptable calibration is added as an error cell, not a plain message.
                section.Messages.AddCellError(Resources.Gost34723CalibrationUnacceptable);
            }
            return section;
        }

        /// <summary>
        /// Fills each row's Conc from the matching sample peak's ConcStandard, then builds one row
        /// per component with positive Conc, comparing the relative deviation against Urel; it
        /// returns null when no row qualifies.
        /// </summary>
        private static ReportSubSection CalcTryReport(List<PeakObject> sulfarsWrapper, CombineData data, List<PeakWrapper> allIndividualPeaks, string round)
        {
            // The first chromatogram with Unknown or ExternalStandard purpose supplies the
            // reference concentrations. First throws if there is none.
            int calibNumber = data.Package.AllChromatograms.First(c => c.Purpose == ChromatogramPurpose.Analysis | c.Purpose == ChromatogramPurpose.Calibration).Number;

            // Clone rows share Name1 with their originals, so both receive the same Conc.
            foreach (var sulfurWrapper in sulfarsWrapper)
            {
                foreach (var peakWrapper in allIndividualPeaks)
                {
                    if ((peakWrapper.ChromPurpose == ChromatogramPurpose.Analysis | peakWrapper.ChromPurpose == ChromatogramPurpose.Calibration) && peakWrapper.ChromNumber == calibNumber && sulfurWrapper.Name1 == peakWrapper.Name)
                    {
                        // When several peaks match, the last one wins; ConcStandard must have a
                        // value or .Value throws.
                        sulfurWrapper.Conc = peakWrapper.ConcStandard.Value;
                    }
                }
            }
            // The table is attached only after rows are built; without rows the whole sub-section
            // is dropped.
            var subSection = new ReportSubSection
            {
                Id = Gost34723_2021.CalcTryConst,
                Name = Resources.Gost34723AccuracyControl,
                Style = TableStyle.ValueLeftNames,
                AdditionalHeaders = new List<string>()
            };

            // The two concentration columns share one top header; the simple headers tell measured
            // and set values apart.
            subSection.AdditionalHeaders.Add(Resources.CommonComponent);
            subSection.AdditionalHeaders.Add(Resources.Gost34723ControlSampleConc);
            subSection.AdditionalHeaders.Add(Resources.Gost34723ControlSampleConc);
            subSection.AdditionalHeaders.Add(Resources.Gost34723Deviation);
            subSection.AdditionalHeaders.Add(Resources.Gost34723AccuracyNormative);
            subSection.AdditionalHeaders.Add(Resources.CommonAcceptability);

            subSection.AddKeyAndSimpleHeader("Component", Resources.CommonComponent);
            subSection.AddKeyAndSimpleHeader("ConcMeasured", Resources.Gost34723ConcMeasured);
            subSection.AddKeyAndSimpleHeader("ConcSetted", Resources.Gost34723ConcSetted);
            subSection.AddKeyAndSimpleHeader("Deviation", Resources.Gost34723Deviation);
            subSection.AddKeyAndSimpleHeader("Normative", Resources.Gost34723AccuracyNormative);
            subSection.AddKeyAndSimpleHeader("Acceptability", Resources.CommonAcceptability);

            var table = new ReportTable();
            // Starts as the resource text; failing names are appended, and any change marks a
            // failure note to be added.
            var resultStrNeg = Resources.Gost34723BadComponentsCalcTry;
            // Components with no usable Urel, named as not controlled.
            var conc0 = new List<string>();

            foreach (var wrapper in sulfarsWrapper)
            {
                // Only components with a known positive reference concentration get a row. If
                // there are none, the section is null and left out.
                if (wrapper.Conc > 0)
                {
                    // Rounded values are used only for display; the verdict below uses unrounded
                    // ones.
                    double cmid = new DeltaValueRounded(wrapper.Cmid, wrapper.Cmid, 2).Delta;
                    // Relative deviation in percent. Example: Cmid 10.5 against 10 gives 5. It is
                    // computed only for Conc > 0, so there is no division by zero.
                    double diffr = Math.Abs(wrapper.Cmid - wrapper.Conc) / wrapper.Conc * 100;
                    double diffr_ = new DeltaValueRounded(diffr, diffr, 2).Delta;
                    double rlimr = new DeltaValueRounded(wrapper.Urel, wrapper.Urel, 2).Delta;
                    var err = false;
                    var acceptability = Resources.CommonAcceptable;

                    // If either value is zero or NaN, no comparison is made and the row keeps the
                    // acceptable label.
                    if (!(wrapper.Cmid == 0 | double.IsNaN(wrapper.Cmid) | wrapper.Conc == 0 | double.IsNaN(wrapper.Conc)))
                    {
                        if (!double.IsNaN(wrapper.Urel))
                        {
                            // Example: a deviation of 5 against a Urel of 4 fails the row, styles
                            // its deviation and acceptability cells, and appends the name.
                            if (diffr > wrapper.Urel)
                            {
                                acceptability = Resources.CommonUnacceptable;
                                resultStrNeg += wrapper.Name1 + ", ";
                                err = true;
                            }
                        }
                        else
                        {
                            // With no normative (Urel NaN), the component is listed as not
                            // controlled instead of judged.
                            conc0.Add(wrapper.Name1);
                            acceptability = Resources.Gost34723NonControled;
                        }
                    }

                    var style = CellStyle.ValueLeftNames;
                    if (err)
                    {
                        style = CellStyle.Acceptability;
                    }

                    // Rounded doubles are printed with the current culture's general format.
                    var cmidStr = cmid.ToString();
                    var diffr_Str = diffr_.ToString();
                    var rlimrStr = rlimr.ToString();

                    // Raw mode prints the unrounded mean, deviation and Urel.
                    if (round == "R")
                    {
                        cmidStr = wrapper.Cmid.ToString();
                        diffr_Str = diffr.ToString();
                        rlimrStr = wrapper.Urel.ToString();
                    }

                    // The reference concentration is always printed unrounded.
                    var conc = wrapper.Conc.ToString();
                    if (cmidStr.ToLower().Contains("nan"))
                    {
                        cmidStr = "";
                    }
                    if(conc.ToString().ToLower().Contains("nan"))
                    {
                        conc = "";
                    }
                    if(diffr_Str.ToLower().Contains("nan"))
                    {
                        diffr_Str = "";
                    }
                    if(rlimrStr.ToLower().Contains("nan"))
                    {
                        rlimrStr = "";
                    }
                    table.Add(
                        new Cells(
                            new Cell(wrapper.Name1, "R"),
                            new Cell(cmidStr, "R"),
                            new Cell(conc, "R"),
                            new Cell(diffr_Str, style, "R"),
                            new Cell(rlimrStr, "R"),
                            new Cell(acceptability, style, "R")
                        ));
                }
            }

            if (table.Count > 0)
            {
                subSection.Table = table;

                // The not-controlled note is added only when the table has rows.
                if (conc0.Count > 0)
                {
                    var message = GetMessage(Resources.Gost34723OutOfTable1Range1, Resources.Gost34723OutOfTable1Range3, conc0, true);
                    subSection.Messages.AddCell(message, "R");
                }

                if (resultStrNeg != Resources.Gost34723BadComponentsCalcTry)
                {
                    // resultStrNeg differs from the resource only if some name plus ", " was
                    // appended. So both removals drop exactly that separator before the full stop.
                    resultStrNeg = resultStrNeg.Remove(resultStrNeg.Length - 1, 1);
                    resultStrNeg = resultStrNeg.Remove(resultStrNeg.Length - 1, 1);
                    resultStrNeg += ".";
                    subSection.Messages.AddCell(resultStrNeg, "R");
                }
            }
            else
            {
                subSection = null;
            }

            return subSection;
        }

        /// <summary>
        /// Positionally, allSera receives total sulfur and mSera the mercaptan sum; it builds mass
        /// and molar-fraction rows per component, divides all masses by 1000 and appends total
        /// rows, using the same style flags as the sulfur table but judged on this table's own
        /// checks.
        /// </summary>
        private static ReportSubSection CompositionAdditionalReport(List<PeakObject> sulfarsWrapper, double allSera,
            double mSera, int calcChromCount, ReferencePackage reference, GostP53367Settings settings, bool mSeraRoundSettings, bool allSeraRoundSettings, List<string> errorComponents, bool noZeroChrom, bool needZeroChrom)
        {
            // Used only for the parenthesised raw sums; other cells use round2.
            string round = settings.Round;

            var subSection = new ReportSubSection
            {
                Id = Gost34723_2021.CompositionAdditionalConst,
                Name = Resources.Gost34723CompositionAdditionalTable,
                Style = TableStyle.ValueLeftNames,
                GroupForColumns = new List<int> { 0 },
                Table = new ReportTable()
            };
            // Used only as the divisor when turning a molar mass into a molar ratio.
            const double sulfurMoleMassNumber = 0.024055115367530223;

            subSection.AddKeyAndSimpleHeader("Component", Resources.Gost34723Component);
            subSection.AddKeyAndSimpleHeader("Concentration", Resources.Gost34723Concentration2);
            subSection.AddKeyAndSimpleHeader("UncertaintyGm", Resources.Gost34723UncertaintyGm);
            subSection.AddKeyAndSimpleHeader("MolarPerc", Resources.Gost34723MolarPerc);
            subSection.AddKeyAndSimpleHeader("UncertaintyMolPerc", Resources.Gost34723UncertaintyMolPerc);
            var errorComp = new List<string>();
            // Note text naming components without molar mass; names are appended in the loop.
            string text = Resources.Gost34723NoMolarLastTable1 + " ";
            var messageMolar = false;
            // Styles of the total rows: the first two belong to the mercaptan row's value and
            // uncertainty, the last two to the total-sulfur row's.
            var mSeraStyleTable = CellStyle.ValueLeftNames;
            var allSeraStyleTable = CellStyle.ValueLeftNames;
            var totalSulfurTable = CellStyle.ValueLeftNames;
            var totalSulfurTable2 = CellStyle.ValueLeftNames;
            // Starts as the configured format and may be widened by the loop below.
            var round2 = settings.Round;

            // SulfursReport has already run on these rows; this pass sets rows below 1 back to NaN
            // uncertainties, including the zeros SulfursReport gave Cmid 0 rows.
            foreach (var sulfar in sulfarsWrapper)
            {
                // Below 1, uncertainties and range norms are cleared and the row is marked not
                // normalized, as in the sulfur table.
                if (sulfar.Cmid < 1)
                {
                    sulfar.Rlim = double.NaN;
                    sulfar.Urel = double.NaN;
                    sulfar.Uabs = double.NaN;
                    sulfar.Acceptability = Resources.Gost34723NonNormalized;
                }

                // Once any row has no uncertainty and rounding is fixed-point, round2 widens the
                // format by three decimals for all rows and the totals. For example, "F3" becomes
                // "F6". A non-numeric suffix leaves round2 unchanged.
                if (double.IsNaN(sulfar.Uabs) && settings.Round.Contains("F"))
                {
                    try
                    {
                        int r = Convert.ToInt32(settings.Round.Substring(1));
                        r += 3;

                        round2 = "F" + r.ToString();
                    }
                    catch (Exception)
                    { }
                }
            }

            foreach (var s in sulfarsWrapper)
            {
                // sulfarUncert marks a range above its norm; mSeraChrom marks too few
                // measurements.
                bool sulfarUncert = false;
                bool mSeraChrom = false;

                // Fewer than three measurements flag the component. Hydrogen sulfide and carbonyl
                // sulfide with Cmid 0 are exempt here and are checked instead against the sample
                // chromatogram count.
                if (s.PeaksWrappers2.Count < 3 & !(IsRefSynonim2(reference, s.Name1, Resources.Gost34723HydrogenSulfide) & s.Cmid == 0) & !(IsRefSynonim2(reference, s.Name1, Resources.Gost34723CarbonylSulfide) & s.Cmid == 0))
                {
                    mSeraChrom = true;
                    errorComp.Add(s.Name1);
                }

                // Hydrogen sulfide with Cmid 0 is flagged only when fewer than three sample
                // chromatograms were processed.
                if (IsRefSynonim2(reference, s.Name1, Resources.Gost34723HydrogenSulfide) & s.Cmid == 0 & calcChromCount < 3)
                {
                    mSeraChrom = true;
                    errorComp.Add(s.Name1);
                }

                if (IsRefSynonim2(reference, s.Name1, Resources.Gost34723CarbonylSulfide) & s.Cmid == 0 & calcChromCount < 3)
                {
                    mSeraChrom = true;
                    errorComp.Add(s.Name1);
                }

                // Range and norm are rounded before comparison, so the flag follows the printed
                // figures.
                double rc = new DeltaValueRounded(s.Rc, s.Rc, 2).Delta;
                double rlim = new DeltaValueRounded(s.Rlim, s.Rlim, 2).Delta;

                // Mass values are divided by 1000 for this table's unit. The totals further down
                // are scaled the same way.
                var cmidNg = s.Cmid/1000;
                var uAbsNg = s.Uabs/1000;
                // Stays NaN unless the molar mass is usable.
                double molarPerc = double.NaN;
                // Rounded range above rounded norm flags the composition totals. A NaN range never
                // does.
                if (!double.IsNaN(rc) && rc > rlim)
                {
                    sulfarUncert = true;
                }

                // MolarMassSulfar is read from the row, so clone rows use whatever the clone was
                // given.
                var molarMass = s.MolarMassSulfar;
                // A molar mass that is NaN or practically zero gives no molar fraction. Only real,
                // non-clone rows are named in the note.
                if (double.IsNaN(molarMass) | molarMass.IsZero(1e-15))
                {
                    // Artificial and clone rows are left out of the missing-molar-mass list.
                    if (!s.artificial & !s.IsClone)
                    {
                        // Names are appended with ", "; the two removals after the loop trim the
                        // final separator.
                        text += s.Name1 + ", ";
                        messageMolar = true;
                    }
                }
                else
                {
                    // Molar fraction is derived from the component's sulfur mass concentration
                    // through the ratio of its molar mass to this constant. With RoundD the ratio
                    // is cut to three significant digits first.
                    var molarRatio = molarMass / sulfurMoleMassNumber;
                    if (settings.RoundD)
                        molarRatio = Convert.ToDouble(molarRatio.ToString("G3"));
                    // Example: Cmid 20 with molarRatio 2 gives 20 / 10 / 2 = 1.0. If the molar
                    // mass is missing or zero, molarPerc stays NaN and the row shows blanks.
                    molarPerc = s.Cmid / 10 / molarRatio;
                }

                // The molar uncertainty keeps the same relative size as the mass one. If Cmid is
                // 0, this is 0/0 = NaN and is later blanked.
                double uAbs = molarPerc * (s.Uabs / s.Cmid);

                // Rounded uncertainty used as the precision for the concentration string.
                double uAbsNgDelta = new DeltaValueRounded(uAbsNg, uAbsNg, 0).Delta;

                // Rounded molar uncertainty used as the precision for the molar fraction.
                var uAbsForDelta = new DeltaValueRounded(uAbs, uAbs, 0).Value;

                string cmidInKnResultString;
                
                string uAbsNgResultString;
                string molarPercResultString;
                string uAbsResultString;

                // round2 is "R" only when the configured rounding is "R", since it is widened only
                // for F formats.
                if (round2 != "R")
                {
                    // A positive concentration with no uncertainty falls back to the widened fixed
                    // format.
                    cmidInKnResultString = new DeltaValueRounded(cmidNg, uAbsNgDelta, 0).ValueString;
                    if (double.IsNaN(uAbsNg) && cmidNg > 0)
                        cmidInKnResultString = cmidNg.ToString(round2);

                    // The uncertainty is rounded once for its value and again for its string.
                    var absUncertaintyNg = new DeltaValueRounded(uAbsNg, uAbsNg, 0).Value;
                    uAbsNgResultString = new DeltaValueRounded(absUncertaintyNg, absUncertaintyNg, 0).ValueString;

                    // Reads as (NaN | zero) && molarPerc > 0, because | binds tighter than &&.
                    // With no usable uncertainty, a positive molar fraction is printed with the
                    // widened fixed format instead of uncertainty-based rounding.
                    if (double.IsNaN(uAbsForDelta) | uAbsForDelta == 0 && molarPerc > 0)
                        molarPercResultString = molarPerc.ToString(round2);
                    else
                        molarPercResultString = new DeltaValueRounded(molarPerc, uAbsForDelta, 0).ValueString;

                    uAbsResultString = new DeltaValueRounded(uAbs, uAbs, 0).ValueString;
                }
                else
                {
                    // Raw mode prints all four values unformatted.
                    cmidInKnResultString = cmidNg.ToString();
                    uAbsNgResultString = uAbsNg.ToString();
                    molarPercResultString = molarPerc.ToString();
                    uAbsResultString = uAbs.ToString();
                }
                if (cmidInKnResultString.ToLower().Contains("nan"))
                {
                    cmidInKnResultString = "";
                }
                if (uAbsNgResultString.ToLower().Contains("nan"))
                {
                    uAbsNgResultString = "";
                }
                if (molarPercResultString.ToLower().Contains("nan"))
                {
                    molarPercResultString = "";
                }
                if (uAbsResultString.ToLower().Contains("nan"))
                {
                    uAbsResultString = "";
                }
                // isError marks a component that failed calibration; isUserError marks one that is
                // also a mercaptan.
                var isError = false;
                var isUserError = false;

                // Clone rows carry only the bound text in this table, written with a comma
                // decimal.
                if (s.IsClone)
                {
                    // If both flags were set, the upper-bound text would win, because it is
                    // assigned last.
                    if (s.ConcLessThan1)
                        cmidInKnResultString = "< 0,001";
                    if (s.ConcMoreThan50)
                        cmidInKnResultString = "> 0,05";
                    uAbsNgResultString = "";
                    molarPercResultString = "";
                    uAbsResultString = "";
                }
                else
                {
                    // Only components with a positive Cmid are flagged; a zero row of a failing
                    // component stays unmarked.
                    foreach (var errorComponent in errorComponents)
                    {
                        if (s.Name1 == errorComponent && s.Cmid > 0)
                        {
                            isError = true;
                            if (s.IsMercaptan)
                            {
                                isUserError = true;
                            }
                        }
                    }
                    // Original rows next to a clone show their value in parentheses.
                    if (s.needClone)
                    {
                        cmidInKnResultString = "(" + cmidInKnResultString + ")";
                    }
                }

                // Styles of this row's own cells; each starts neutral for every component.
                var mSeraStyleRow = CellStyle.ValueLeftNames;
                var uAbsNgResultStyle = CellStyle.ValueLeftNames;
                var molarPercResultStyle = CellStyle.ValueLeftNames;
                var uAbsResultStyle = CellStyle.ValueLeftNames;
                if (sulfarUncert)
                {
                    // Flags are sticky across rows: once set by any component, the total rows keep
                    // the unacceptable style.
                    allSeraStyleTable = CellStyle.Acceptability;
                    totalSulfurTable2 = CellStyle.Acceptability;
                }
                // Too few measurements mark all four total-row cells.
                if (mSeraChrom)
                {
                    mSeraStyleTable = CellStyle.Acceptability;
                    allSeraStyleTable = CellStyle.Acceptability;
                    totalSulfurTable = CellStyle.Acceptability;
                    totalSulfurTable2 = CellStyle.Acceptability;
                }
                // Whenever mSeraChrom is set, with or without sulfarUncert, this row's two
                // uncertainty cells are marked; sulfarUncert alone marks only the total rows.
                if (sulfarUncert && mSeraChrom)
                {
                    uAbsNgResultStyle = CellStyle.Acceptability;
                    uAbsResultStyle = CellStyle.Acceptability;
                }
                else if (!sulfarUncert && mSeraChrom)
                {
                    uAbsNgResultStyle = CellStyle.Acceptability;
                    uAbsResultStyle = CellStyle.Acceptability;
                }

                // A failed calibration component marks every value cell of its row and the
                // total-sulfur cells; mercaptans also mark the mercaptan total.
                if (isError)
                {
                    mSeraStyleRow = CellStyle.Acceptability;
                    uAbsNgResultStyle = CellStyle.Acceptability;
                    molarPercResultStyle = CellStyle.Acceptability;
                    uAbsResultStyle = CellStyle.Acceptability;
                    totalSulfurTable = CellStyle.Acceptability;
                    allSeraStyleTable = CellStyle.Acceptability;
                    totalSulfurTable2 = CellStyle.Acceptability;
                    if (isUserError)
                    {
                        mSeraStyleTable = CellStyle.Acceptability;
                        allSeraStyleTable = CellStyle.Acceptability;
                    }
                }

                // Five columns: name, mass, mass uncertainty, molar fraction, molar uncertainty.
                subSection.Table.Add(
                    new Cells(
                        new Cell(s.Name1, "R"),
                        new Cell(cmidInKnResultString, mSeraStyleRow, "R"),
                        new Cell(uAbsNgResultString, uAbsNgResultStyle , "R"),
                        new Cell(molarPercResultString, molarPercResultStyle, "R"),
                        new Cell(uAbsResultString, uAbsResultStyle, "R")));
            }

            // Mercaptan total in this table's unit.
            var mSeraTemp = mSera / 1000;
            string mSeraStr = "";

            // Totals are scaled by 1000 like the component rows so both use the same unit.
            var mSeraDelta = Convert.ToDouble(sulfarsWrapper.FirstOrDefault()?.CommonMercaptanSulfur123.ValueSource) / 1000;
            // The mercaptan uncertainty is treated as missing whenever the total-sulfur
            // uncertainty is NaN.
            if (double.IsNaN(Convert.ToDouble(sulfarsWrapper.FirstOrDefault()?.CommonMercaptanSulfur123.DeltaSource)))
            {
                mSeraDelta = double.NaN;
            }
            string mSeraDeltaStr = "";

            // Total sulfur in this table's unit.
            var allSeraTemp = allSera / 1000;
            string allSeraStr = "";

            // Total-sulfur uncertainty from DeltaSource of the same summary.
            var allSeraDelta = Convert.ToDouble(sulfarsWrapper.FirstOrDefault()?.CommonMercaptanSulfur123.DeltaSource) / 1000;
            string allSeraDeltaStr = "";
            
            // Raw mode prints totals and uncertainties unformatted.
            if (settings.Round == "R")
            {
                mSeraStr = mSeraTemp.ToString();
                mSeraDeltaStr = mSeraDelta.ToString();
                allSeraStr = allSeraTemp.ToString();
                allSeraDeltaStr = allSeraDelta.ToString();
            }
            else
            {
                // A zero or NaN uncertainty leaves its cell empty, and the total falls back to the
                // configured format.
                if (double.IsNaN(mSeraDelta) | mSeraDelta == 0)
                {
                    mSeraDeltaStr = "";
                }
                else
                {
                    // The delta string sets the precision the total is rounded to next.
                    mSeraDeltaStr = new DeltaValueRounded(mSeraDelta, mSeraDelta, 0).DeltaString;
                }
                if (mSeraDeltaStr != "")
                {
                    // The total is rounded to match the precision of the already formatted
                    // uncertainty string.
                    mSeraStr = new DeltaValueRounded(mSeraTemp, Convert.ToDouble(mSeraDeltaStr), 0).ValueString;
                }
                else
                {
                    // With no uncertainty the total uses the configured format, not the widened
                    // one.
                    mSeraStr = mSeraTemp.ToString(settings.Round);
                }
                if (double.IsNaN(allSeraDelta) | allSeraDelta == 0)
                {
                    allSeraDeltaStr = "";
                }
                else
                {
                    allSeraDeltaStr = new DeltaValueRounded(allSeraDelta, allSeraDelta, 0).DeltaString;
                }
                if (allSeraDeltaStr != "")
                {
                    allSeraStr = new DeltaValueRounded(allSeraTemp, Convert.ToDouble(allSeraDeltaStr), 0).ValueString;
                }
                else
                {
                    allSeraStr = allSeraTemp.ToString(settings.Round);
                }
            }
            if (mSeraStr.ToLower().Contains("nan"))
            {
                mSeraStr = "";
            }
            // Totals marked as having no uncertainty get an empty uncertainty cell whatever was
            // computed.
            if (mSeraDeltaStr.ToLower().Contains("nan") | sulfarsWrapper.FirstOrDefault().noMercSUncert)
            {
                mSeraDeltaStr = "";
            }
            if (allSeraStr.ToLower().Contains("nan"))
            {
                allSeraStr = "";
            }
            if (allSeraDeltaStr.ToLower().Contains("nan") | sulfarsWrapper.FirstOrDefault().noTotalSUncert)
            {
                allSeraDeltaStr = "";
            }
            // After a recalculation the total is shown as an upper bound "< x", or "0" when not
            // positive.
            if (mSeraRoundSettings)
            {
                // The bound uses round2, so it may carry three more decimals than the configured
                // format.
                if (mSeraTemp > 0)
                    mSeraStr = "< " + mSeraTemp.ToString(round2);
                else
                    mSeraStr = "0";
            }
            if (allSeraRoundSettings)
            {
                if (allSeraTemp > 0)
                    allSeraStr = "< " + allSeraTemp.ToString(round2);
                else
                    allSeraStr = "0";
            }
            // With a recalculation and no zero-signal chromatograms, the totals are shown as "-".
            if (needZeroChrom & noZeroChrom)
            {
                // Example: a recalculated total with no zero-signal chromatograms prints "-" for
                // both totals, even if only one was recalculated.
                mSeraStr = "-";
            }
            if (mSeraStr.ToLower().Contains("nan"))
            {
                mSeraStr = "";
            }
            if (mSeraDeltaStr.ToLower().Contains("nan"))
            {
                mSeraDeltaStr = "";
            }
            // The mercaptan value cell uses mSeraStyleTable and its uncertainty cell
            // allSeraStyleTable; the molar cells stay empty.
            subSection.Table.Add(
                new Cells(
                    new Cell(Resources.Gost34723MercaptaneSulfur, "R"),
                    new Cell(mSeraStr, mSeraStyleTable, "R"),
                    new Cell(mSeraDeltaStr, allSeraStyleTable, "R"),
                    new Cell("", "R"),
                    new Cell("", "R")
                ));
            // A recalculated positive mercaptan total adds a second row with the parenthesised sum
            // of CmidMercAll.
            if (mSeraRoundSettings && mSera > 0)
            {
                // The raw sum is divided by 1000 and printed with the configured format, not
                // round2.
                string mSeraSumStr = (sulfarsWrapper.Where(inHa => inHa.InHandBook & inHa.IsMercaptan).Sum(s => (s.CmidMercAll)) / 1000).ToString(round);
                mSeraSumStr = "(" + mSeraSumStr + ")";
                subSection.Table.Add(
                    new Cells(
                        new Cell(Resources.Gost34723MercaptaneSulfur, "R"),
                        new Cell(mSeraSumStr, mSeraStyleTable, "R"),
                        new Cell(mSeraDeltaStr, allSeraStyleTable, "R"),
                        new Cell("", "R"),
                        new Cell("", "R")
                    ));
            }
            // The same "-" rule applies to total sulfur.
            if (needZeroChrom & noZeroChrom)
            {
                allSeraStr = "-";
            }
            if (allSeraStr.ToLower().Contains("nan"))
            {
                allSeraStr = "";
            }
            if (allSeraDeltaStr.ToLower().Contains("nan"))
            {
                allSeraDeltaStr = "";
            }
            // The total-sulfur row uses totalSulfurTable for the value and totalSulfurTable2 for
            // the uncertainty.
            subSection.Table.Add(
                new Cells(
                    new Cell(Resources.Gost34723TotalSulfur, "R"),
                    new Cell(allSeraStr, totalSulfurTable, "R"),
                    new Cell(allSeraDeltaStr, totalSulfurTable2, "R"),
                    new Cell("", "R"),
                    new Cell("", "R")
                ));
            if (allSeraRoundSettings && allSera > 0)
            {
                // As for mercaptan: the parenthesised sum of CommonSulfarAll is shown under a
                // recalculated total.
                string allSeraSumStr = (sulfarsWrapper.Where(inHa => inHa.InHandBook & inHa.IsSulfur).Sum(s => (s.CommonSulfarAll)) / 1000).ToString(round);
                // Parenthesised so it reads as the raw figure under the bound.
                allSeraSumStr = "(" + allSeraSumStr + ")";
                subSection.Table.Add(
                    new Cells(
                        new Cell(Resources.Gost34723TotalSulfur, "R"),
                        new Cell(allSeraSumStr, totalSulfurTable, "R"),
                        new Cell(allSeraDeltaStr, totalSulfurTable2, "R"),
                        new Cell("", "R"),
                        new Cell("", "R")
                    ));
            }
            if (messageMolar)
            {
                // Removes the trailing ", " of the last component with no molar mass; messageMolar
                // guarantees one was appended.
                text = text.Remove(text.Length - 1, 1);
                text = text.Remove(text.Length - 1, 1);
                // The second part of the note follows after a full stop.
                text += ". ";
                text += Resources.Gost34723NoMolarLastTable2;
                subSection.Messages.AddCell(text, "R");
            }

            // Calibration failures add the general note once, whatever their number.
            if (errorComponents.Count > 0)
            {
                subSection.Messages.AddCell(Resources.Gost34723FewTablesError2, "R");
            }

            return subSection;
        }

        /// <summary>
        /// Positionally, allSera receives total sulfur and mSera the mercaptan sum, unscaled; it
        /// builds one row per component, flags rows by measurement count, range and calibration
        /// failures, appends the two total rows and then adds notes in a fixed order.
        /// </summary>
        private static ReportSubSection SulfursReport(List<PeakObject> sulfarsWrapper, double allSera, double mSera, int calcChromCount, ReferencePackage reference, GostP53367Settings settings, bool mSeraRoundSettings, bool allSeraRoundSettings, List<string> errorComponents, List<PeakGradRelation> gradPeaks, bool noZeroChrom, bool needZeroChrom, List<string> rangeErrors)
        {
            // Messages here are numbered, unlike the calibration tables.
            var subSection = new ReportSubSection
            {
                Id = Gost34723_2021.SulfursConst,
                Name = Resources.Gost34723SulfarsTable,
                Style = TableStyle.ValueLeftNames,
                Table = new ReportTable(),
                IsNumerableMessages = true,
                GroupForColumns = new List<int> { 0 }
            };

            subSection.AddKeyAndSimpleHeader("Component", Resources.Gost34723Component);
            subSection.AddKeyAndSimpleHeader("Concentration", Resources.Gost34723Concentration);
            // The absolute uncertainty header carries the concentration unit.
            subSection.AddKeyAndSimpleHeader("UncertaintyAbs", Resources.Gost34723AbsUncert + ", " + Resources.Gost34723ConcUnit);
            subSection.AddKeyAndSimpleHeader("UncertaintyRel", Resources.Gost34723UnOtn);
            subSection.AddKeyAndSimpleHeader("Range", Resources.Gost34723Range);
            subSection.AddKeyAndSimpleHeader("RangeNorm", Resources.Gost34723ResponceRangeNorm);
            subSection.AddKeyAndSimpleHeader("Acceptability", Resources.CommonAcceptability);

            // Components whose range exceeds its norm; separate from rangeErrors, which holds the
            // names found by SulfurContainingComponents.
            List<string> sulfarsMistakes = new List<string>();
            List<string> fewMeasuresList = new List<string>();
            // Clone rows below 1 and above 50, named in their own notes.
            List<string> lessThan1ConcList = new List<string>();
            List<string> moreThan50ConcList = new List<string>();
            // Text of the note about invalid mercaptan and total sulfur; set by the range or
            // measurement checks.
            string mSeraTableStr = "";
            string mSeraDeltaTableStr = "";
            string totalSulfurTableStr = "";
            var mSeraTable = CellStyle.ValueLeftNames;
            var mSeraDeltaTable = CellStyle.ValueLeftNames;
            var uRelMTable = CellStyle.ValueLeftNames;
            var totalSulfurTable = CellStyle.ValueLeftNames;
            var allSeraTable = CellStyle.ValueLeftNames;
            var allSeraUrelTable = CellStyle.ValueLeftNames;
            // Components outside the calibrated range: above the upper bound and below the lower
            // bound respectively.
            List<string> not4060 = new List<string>();
            List<string> not4060_2 = new List<string>();
            var containErrorTable1 = false;
            // Set when any non-clone row prints a positive value below 1.
            string concLess1 = "";

            foreach (PeakObject sulfarsWrapperValue in sulfarsWrapper)
            {
                // Range failure of this row; it marks the uncertainty cells of the total rows.
                bool mercAndTotalForMercSulfar = false;
                // Too few measurements for this row; it marks the values and uncertainties of the
                // total rows.
                bool mercAndTotalForSulfar = false;
                
                // In the sulfur table the too-few-measurements check also needs InTable1; the
                // composition table does not check that.
                if (sulfarsWrapperValue.PeaksWrappers2.Count < 3 
                    & !(IsRefSynonim2(reference, sulfarsWrapperValue.Name1, Resources.Gost34723HydrogenSulfide) & sulfarsWrapperValue.Cmid == 0) 
                    & !(IsRefSynonim2(reference, sulfarsWrapperValue.Name1, Resources.Gost34723CarbonylSulfide) & sulfarsWrapperValue.Cmid == 0)
                    & sulfarsWrapperValue.InTable1)
                {
                    mercAndTotalForSulfar = true;
                    fewMeasuresList.Add(sulfarsWrapperValue.Name1);
                }

                // As in the composition table, hydrogen sulfide with Cmid 0 depends on the number
                // of sample chromatograms.
                if (IsRefSynonim2(reference, sulfarsWrapperValue.Name1, Resources.Gost34723HydrogenSulfide) & sulfarsWrapperValue.Cmid == 0 & calcChromCount < 3)
                {
                    mercAndTotalForSulfar = true;
                    fewMeasuresList.Add(sulfarsWrapperValue.Name1);
                }

                if (IsRefSynonim2(reference, sulfarsWrapperValue.Name1, Resources.Gost34723CarbonylSulfide) & sulfarsWrapperValue.Cmid == 0 & calcChromCount < 3)
                {
                    mercAndTotalForSulfar = true;
                    fewMeasuresList.Add(sulfarsWrapperValue.Name1);
                }

                // Below 1 the component counts as outside Table 1. Its uncertainty and norm are
                // cleared, and the Table 1 note is added.
                if (sulfarsWrapperValue.Cmid < 1)
                {
                    sulfarsWrapperValue.Rlim = double.NaN;
                    sulfarsWrapperValue.Urel = double.NaN;
                    sulfarsWrapperValue.Uabs = double.NaN;
                    sulfarsWrapperValue.Acceptability = Resources.Gost34723NonNormalized;
                    containErrorTable1 = true;
                    // An exact zero shows 0 in the range and uncertainty columns instead of
                    // blanks.
                    if (sulfarsWrapperValue.Cmid == 0)
                    {
                        sulfarsWrapperValue.Rc = 0;
                        sulfarsWrapperValue.Uabs = 0;
                        sulfarsWrapperValue.Urel = 0;
                    }
                }
                // Rounded absolute uncertainty used as the precision for the concentration string.
                double uAbs = new DeltaValueRounded(sulfarsWrapperValue.Uabs, sulfarsWrapperValue.Uabs, 0).Delta;
                double uRange = new DeltaValueRounded(sulfarsWrapperValue.Rc, sulfarsWrapperValue.Rc, 2).Delta;
                double uRangeNorm = new DeltaValueRounded(sulfarsWrapperValue.Rlim, sulfarsWrapperValue.Rlim, 2).Delta;
                string acceptability = sulfarsWrapperValue.Acceptability;
                var acceptabilityStyle = CellStyle.ValueLeftNames;

                // The uncertainty is rounded once for its value and again for its string.
                double uAbsRoValue = new DeltaValueRounded(sulfarsWrapperValue.Uabs, sulfarsWrapperValue.Uabs, 0).Value;
                string uAbsString = new DeltaValueRounded(uAbsRoValue, uAbsRoValue, 0).ValueString;
                string uRelString = new DeltaValueRounded(sulfarsWrapperValue.Urel, sulfarsWrapperValue.Urel, 2).ValueString;
                // Example: a Cmid of 12.345 with an uncertainty of 0.5 is rounded through
                // DeltaValueRounded to the uncertainty's precision.
                string concString = new DeltaValueRounded(sulfarsWrapperValue.Cmid, uAbs, 0).ValueString;
                // Without an uncertainty to round against, the concentration uses the configured
                // format.
                if (double.IsNaN(sulfarsWrapperValue.Uabs) && sulfarsWrapperValue.Cmid > 0)
                    concString = sulfarsWrapperValue.Cmid.ToString(settings.Round);

                // Range and norm strings use argument 2, like their rounded comparison values.
                string uRangeString = new DeltaValueRounded(sulfarsWrapperValue.Rc, sulfarsWrapperValue.Rc, 2).ValueString;
                string uRangeNormString = new DeltaValueRounded(sulfarsWrapperValue.Rlim, sulfarsWrapperValue.Rlim, 2).ValueString;

                // A range above its norm flags this component and also the mercaptan and
                // total-sulfur rows.
                if (!double.IsNaN(uRange) && (uRange > uRangeNorm))
                {
                    mercAndTotalForMercSulfar = true;
                    sulfarsMistakes.Add(sulfarsWrapperValue.Name1);
                }

                // A missing norm sets the not-normalized text; a range failure below can still
                // replace it.
                if (double.IsNaN(uRangeNorm))
                {
                    acceptability = Resources.Gost34723NonNormalized;
                    acceptabilityStyle = CellStyle.ValueLeftNames;
                }

                // Raw mode replaces all five strings with unformatted values.
                if (settings.Round == "R")
                {
                    uAbsString = sulfarsWrapperValue.Uabs.ToString();
                    uRelString = sulfarsWrapperValue.Urel.ToString();
                    concString = sulfarsWrapperValue.Cmid.ToString();
                    uRangeString = sulfarsWrapperValue.Rc.ToString();
                    uRangeNormString = sulfarsWrapperValue.Rlim.ToString();
                }
                if (uAbsString.ToLower().Contains("nan"))
                {
                    uAbsString = "";
                }
                if (uRelString.ToLower().Contains("nan"))
                {
                    uRelString = "";
                }
                if (concString.ToLower().Contains("nan"))
                {
                    concString = "";
                }
                if (uRangeString.ToLower().Contains("nan"))
                {
                    uRangeString = "";
                }
                if (uRangeNormString.ToLower().Contains("nan"))
                {
                    uRangeNormString = "";
                }
                var isError = false;
                var isUserError = false;
                // Clone rows show only "< 1" or "> 50" and an empty acceptability; the real value
                // is on the following parenthesised row.
                if (sulfarsWrapperValue.IsClone)
                {
                    // Clone rows land in the note lists and show only the bound text.
                    if (sulfarsWrapperValue.ConcLessThan1)
                    {
                        lessThan1ConcList.Add(sulfarsWrapperValue.Name1);
                        concString = "< 1";
                    }
                    if (sulfarsWrapperValue.ConcMoreThan50)
                    {
                        moreThan50ConcList.Add(sulfarsWrapperValue.Name1);
                        concString = "> 50";
                    }
                    acceptability = "";
                }
                else
                {
                    // Only non-clone rows are parsed back; a positive value below 1 adds the
                    // low-concentration note.
                    if (MyConvert(concString) > 0 & MyConvert(concString) < 1)
                    {
                        // Stored as the note text and added once after the table.
                        concLess1 = Resources.Gost34723ConcLess1Error;
                    }
                    // Rows with Cmid 0 are not flagged even when the component failed calibration.
                    foreach (var errorComponent in errorComponents)
                    {
                        if (sulfarsWrapperValue.Name1 == errorComponent && sulfarsWrapperValue.Cmid > 0)
                        {
                            isError = true;
                            if (sulfarsWrapperValue.IsMercaptan)
                            {
                                isUserError = true;
                            }
                        }
                    }

                    // Range checks use calibration concentrations gathered by
                    // CalcRelativeDiscrepancy.
                    foreach (var peakGradRelation in gradPeaks)
                    {
                        if (sulfarsWrapperValue.Name1 == peakGradRelation.Name)
                        {
                            // Upper bound is 1.25 times the largest calibration concentration,
                            // capped at 50. Example: Cmax 30 gives 37.5; Cmax 48 gives 60, cut to
                            // 50. A Cmid above the bound but below 50 is listed as outside the
                            // calibrated range.
                            double maxConcPeak = 1.25 * peakGradRelation.Cmax;
                            if (maxConcPeak > 50)
                                maxConcPeak = 50;
                            if (sulfarsWrapperValue.Cmid > maxConcPeak && sulfarsWrapperValue.Cmid < 50)
                            {
                                not4060.Add(sulfarsWrapperValue.Name1);
                            }

                            // Lower bound is half the smallest calibration concentration, floored
                            // at 1. Example: Cmin 4 gives 2; Cmin 1.5 gives 0.75, raised to 1. A
                            // Cmid below the bound but above 1 is listed.
                            double minConcPeak = 0.5 * peakGradRelation.Cmin;
                            if (minConcPeak < 1)
                                minConcPeak = 1;
                            if (sulfarsWrapperValue.Cmid < minConcPeak && sulfarsWrapperValue.Cmid > 1)
                            {
                                not4060_2.Add(sulfarsWrapperValue.Name1);
                            }
                        }
                    }
                }
                // The original row next to a clone gets its concentration in parentheses.
                if (sulfarsWrapperValue.needClone)
                {
                    concString = "(" + concString + ")";
                }

                // Per-row cell styles, each starting neutral.
                var concStringStyle = CellStyle.ValueLeftNames;
                var uAbsStyleRow = CellStyle.ValueLeftNames;
                var uRelStyleRow = CellStyle.ValueLeftNames;
                var uRangeStyleRow = CellStyle.ValueLeftNames;
                var uRangeNormStyleRow = CellStyle.ValueLeftNames;
                // An out-of-norm range marks the uncertainty cells of both total rows, not their
                // values.
                if (mercAndTotalForMercSulfar)
                {
                    // Either failure overrides the acceptability text of this row.
                    acceptability = Resources.CommonUnacceptable;
                    acceptabilityStyle = CellStyle.Acceptability;
                    mSeraTableStr = Resources.Gost34723MercAndTotalSulfurNotCorrect;
                    uRelMTable = CellStyle.Acceptability;
                    mSeraDeltaTable = CellStyle.Acceptability;
                    allSeraUrelTable = CellStyle.Acceptability;
                    allSeraTable = CellStyle.Acceptability;
                }
                // Too few measurements mark the values and uncertainties of both total rows.
                if (mercAndTotalForSulfar)
                {
                    acceptability = Resources.CommonUnacceptable;
                    acceptabilityStyle = CellStyle.Acceptability;
                    mSeraTableStr = Resources.Gost34723MercAndTotalSulfurNotCorrect;
                    mSeraTable = CellStyle.Acceptability;
                    uRelMTable = CellStyle.Acceptability;
                    mSeraDeltaTable = CellStyle.Acceptability;
                    totalSulfurTable = CellStyle.Acceptability;
                    allSeraUrelTable = CellStyle.Acceptability;
                    allSeraTable = CellStyle.Acceptability;
                }
                // Both failures mark all four value cells of the row; a range failure alone marks
                // only the range cell, and too few measurements alone marks the two uncertainty
                // cells.
                if (mercAndTotalForMercSulfar && mercAndTotalForSulfar)
                {
                    uAbsStyleRow = CellStyle.Acceptability;
                    uRelStyleRow = CellStyle.Acceptability;
                    uRangeStyleRow = CellStyle.Acceptability;
                    uRangeNormStyleRow = CellStyle.Acceptability;
                }
                else if (mercAndTotalForMercSulfar && !mercAndTotalForSulfar)
                {
                    uRangeStyleRow = CellStyle.Acceptability;
                }
                else if (!mercAndTotalForMercSulfar && mercAndTotalForSulfar)
                {
                    uAbsStyleRow = CellStyle.Acceptability;
                    uRelStyleRow = CellStyle.Acceptability;
                }
                // A component that failed the calibration check taints the total-sulfur row.
                // Mercaptans also taint the mercaptan row.
                if (isError)
                {
                    // A calibration failure also marks the concentration and writes the
                    // unacceptable text into the total-sulfur row.
                    concStringStyle = CellStyle.Acceptability;
                    uAbsStyleRow = CellStyle.Acceptability;
                    uRelStyleRow = CellStyle.Acceptability;
                    acceptabilityStyle = CellStyle.Acceptability;
                    acceptability = Resources.CommonUnacceptable;
                    totalSulfurTable = CellStyle.Acceptability;
                    allSeraTable = CellStyle.Acceptability;
                    allSeraUrelTable = CellStyle.Acceptability;
                    totalSulfurTableStr = Resources.CommonUnacceptable;
                    if (isUserError)
                    {
                        mSeraTable = CellStyle.Acceptability;
                        mSeraDeltaTable = CellStyle.Acceptability;
                        uRelMTable = CellStyle.Acceptability;
                        mSeraDeltaTableStr = Resources.CommonUnacceptable;
                    }
                }

                subSection.Table.Add(
                    new Cells(
                        new Cell(sulfarsWrapperValue.Name1, "R"),
                        new Cell(concString, concStringStyle, "R"),
                        new Cell(uAbsString, uAbsStyleRow, "R"),
                        new Cell(uRelString, uRelStyleRow, "R"),
                        new Cell(uRangeString, uRangeStyleRow, "R"),
                        new Cell(uRangeNormString, uRangeNormStyleRow, "R"),
                        new Cell(acceptability, acceptabilityStyle, "R"))
                );
            }

            // A missing summary is replaced with zeros so the total rows can be built. With fewer
            // than three sample chromatograms, the mercaptan row is named in the few-measurements
            // note.
            if ((sulfarsWrapper.FirstOrDefault()?.CommonMercaptanSulfur123 == null))
            {
                sulfarsWrapper.FirstOrDefault().CommonMercaptanSulfur123 = new DeltaValueRounded(0, 0, 0);
                if (calcChromCount < 3)
                    fewMeasuresList.Add(Resources.Gost34723MercaptaneSulfur);
            }
            // Mercaptan total, unscaled in this table.
            var mSeraTemp = mSera;
            string mSeraStr = "";

            // The mercaptan delta comes from ValueSource and total sulfur from DeltaSource of the
            // same summary. The mercaptan delta becomes NaN whenever DeltaSource is NaN.
            var mSeraDelta = Convert.ToDouble(sulfarsWrapper.FirstOrDefault()?.CommonMercaptanSulfur123.ValueSource);
            if (double.IsNaN(Convert.ToDouble(sulfarsWrapper.FirstOrDefault()?.CommonMercaptanSulfur123.DeltaSource)))
            {
                mSeraDelta = double.NaN;
            }
            string mSeraDeltaStr = "";

            // Relative uncertainties are read from the first row, where GetReportSection copied
            // them.
            var uRelM = sulfarsWrapper.FirstOrDefault().sUrelM;
            var uRelMString = "";

            // Total sulfur, unscaled in this table.
            var allSeraTemp = allSera;
            string allSeraStr = "";

            var allSeraDelta = Convert.ToDouble(sulfarsWrapper.FirstOrDefault()?.CommonMercaptanSulfur123.DeltaSource);
            string allSeraDeltaStr = "";

            var allSeraUrel = sulfarsWrapper.FirstOrDefault().sUrel;
            string allSeraUrelStr = "";

            // Raw mode prints totals and uncertainties unformatted.
            if (settings.Round == "R")
            {
                mSeraStr = mSeraTemp.ToString();
                mSeraDeltaStr = mSeraDelta.ToString();
                uRelMString = uRelM.ToString();
                allSeraStr = allSeraTemp.ToString();
                allSeraDeltaStr = allSeraDelta.ToString();
                allSeraUrelStr = allSeraUrel.ToString();
            }
            else
            {
                if (double.IsNaN(mSeraDelta) | mSeraDelta == 0)
                {
                    mSeraDeltaStr = "";
                }
                else
                {
                    // The delta string sets the precision the total is rounded to next.
                    mSeraDeltaStr = new DeltaValueRounded(mSeraDelta, mSeraDelta, 0).DeltaString;
                }
                if (double.IsNaN(uRelM) | uRelM == 0)
                {
                    uRelMString = "";
                }
                else
                {
                    uRelMString = new DeltaValueRounded(uRelM, uRelM, 0).DeltaString;
                }
                if (mSeraDeltaStr != "")
                {
                    mSeraStr = new DeltaValueRounded(mSeraTemp, Convert.ToDouble(mSeraDeltaStr), 0).ValueString;
                }
                else
                {
                    // With no uncertainty the total uses the configured format.
                    mSeraStr = mSeraTemp.ToString(settings.Round);
                }

                if (double.IsNaN(allSeraDelta) | allSeraDelta == 0)
                {
                    allSeraDeltaStr = "";
                }
                else
                {
                    allSeraDeltaStr = new DeltaValueRounded(allSeraDelta, allSeraDelta, 0).DeltaString;
                }
                if (double.IsNaN(allSeraUrel) | allSeraUrel == 0)
                {
                    allSeraUrelStr = "";
                }
                else
                {
                    allSeraUrelStr = new DeltaValueRounded(allSeraUrel, allSeraUrel, 0).DeltaString;
                }
                if (allSeraDeltaStr != "")
                {
                    allSeraStr = new DeltaValueRounded(allSeraTemp, Convert.ToDouble(allSeraDeltaStr), 0).ValueString;
                }
                else
                {
                    allSeraStr = allSeraTemp.ToString(settings.Round);
                }
            }
            // The bound here uses the configured format, not a widened one.
            if (mSeraRoundSettings)
            {
                if (mSera > 0)
                    mSeraStr = "< " + mSera.ToString(settings.Round);
                else
                    mSeraStr = "0";
            }
            if (needZeroChrom & noZeroChrom)
            {
                mSeraStr = "-";
            }
            if (mSeraStr.ToLower().Contains("nan"))
            {
                mSeraStr = "";
            }
            if (mSeraDeltaStr.ToLower().Contains("nan"))
            {
                mSeraDeltaStr = "";
            }
            if (uRelMString.ToLower().Contains("nan"))
            {
                uRelMString = "";
            }
            // The last cell carries the unacceptable text of a failing mercaptan, styled like the
            // value cell.
            subSection.Table.Add(
                new Cells(
                    new Cell(Resources.Gost34723MercaptaneSulfur, "R"),
                    new Cell(mSeraStr, mSeraTable, "R"),
                    new Cell(mSeraDeltaStr, mSeraDeltaTable, "R"),
                    new Cell(uRelMString, uRelMTable, "R"),
                    new Cell("", "R"),
                    new Cell("", "R"),
                    new Cell(mSeraDeltaTableStr, mSeraTable, "R")
                ));
            if (mSeraRoundSettings && mSera > 0)
            {
                // Parenthesised raw sum under a recalculated mercaptan total, using the configured
                // format without scaling.
                string mSeraSumStr = sulfarsWrapper.Where(inHa => inHa.InHandBook & inHa.IsMercaptan).Sum(s => (s.CmidMercAll)).ToString(settings.Round);
                mSeraSumStr = "(" + mSeraSumStr + ")";
                subSection.Table.Add(
                    new Cells(
                        new Cell(Resources.Gost34723MercaptaneSulfur, "R"),
                        new Cell(mSeraSumStr, mSeraTable, "R"),
                        new Cell(mSeraDeltaStr, mSeraDeltaTable, "R"),
                        new Cell(uRelMString, uRelMTable, "R"),
                        new Cell("", "R"),
                        new Cell("", "R"),
                        new Cell(mSeraDeltaTableStr, mSeraTable, "R")
                    ));
            }
            // The same bound rule applies to total sulfur.
            if (allSeraRoundSettings)
            {
                if (allSera > 0)
                    allSeraStr = "< " + allSera.ToString(settings.Round);
                else
                    allSeraStr = "0";
            }
            if (needZeroChrom & noZeroChrom)
            {
                allSeraStr = "-";
            }
            if (allSeraStr.ToLower().Contains("nan"))
            {
                allSeraStr = "";
            }
            if (allSeraDeltaStr.ToLower().Contains("nan"))
            {
                allSeraDeltaStr = "";
            }
            if (allSeraUrelStr.ToLower().Contains("nan"))
            {
                allSeraUrelStr = "";
            }
            // The last cell carries the unacceptable text set by any failing component.
            subSection.Table.Add(
                new Cells(
                    new Cell(Resources.Gost34723TotalSulfur, "R"),
                    new Cell(allSeraStr, totalSulfurTable, "R"),
                    new Cell(allSeraDeltaStr, allSeraTable, "R"),
                    new Cell(allSeraUrelStr, allSeraUrelTable, "R"),
                    new Cell("", "R"),
                    new Cell("", "R"),
                    new Cell(totalSulfurTableStr, totalSulfurTable, "R")
                ));
            if (allSeraRoundSettings && allSera > 0)
            {
                // The same for total sulfur, from CommonSulfarAll.
                string allSeraSumStr = sulfarsWrapper.Where(inHa => inHa.InHandBook & inHa.IsSulfur).Sum(s => (s.CommonSulfarAll)).ToString(settings.Round);
                allSeraSumStr = "(" + allSeraSumStr + ")";
                subSection.Table.Add(
                    new Cells(
                        new Cell(Resources.Gost34723TotalSulfur, "R"),
                        new Cell(allSeraSumStr, totalSulfurTable, "R"),
                        new Cell(allSeraDeltaStr, allSeraTable, "R"),
                        new Cell(allSeraUrelStr, allSeraUrelTable, "R"),
                        new Cell("", "R"),
                        new Cell("", "R"),
                        new Cell(totalSulfurTableStr, totalSulfurTable, "R")
                    ));
            }


            // Notes come after the table in a fixed order; GetMessage removes repeated names.
            if (lessThan1ConcList.Count > 0)
            {
                // Each bound list runs through GetMessage, so repeated names appear once.
                var str = GetMessage(Resources.Gost34723LessThan1ConcMessage1, Resources.Gost34723LessThan1ConcMessage2, lessThan1ConcList, true);
                subSection.Messages.AddCell(str, "R");
            }
            if (moreThan50ConcList.Count > 0)
            {
                var str = GetMessage(Resources.Gost34723MoreThan50ConcMessage1, Resources.Gost34723MoreThan50ConcMessage2, moreThan50ConcList, true);
                subSection.Messages.AddCell(str, "R");
            }
            if (fewMeasuresList.Count > 0)
            {
                // The list is passed as is to AddCellStringWithList.
                subSection.Messages.AddCellStringWithList(Resources.Gost34723NotEqual3Measures, fewMeasuresList, default(CellStyle));
            }
            if (concLess1 != "")
            {
                subSection.Messages.AddCell(concLess1, "R");
            }
            // Only the presence of range errors matters; the names aren't printed.
            if (rangeErrors.Count > 0)
            {
                subSection.Messages.AddCell(Resources.Gost34723ConcLessRange, "R");
            }
            if (sulfarsMistakes.Count > 0)
            {
                subSection.Messages.AddCellStringWithList(Resources.Gost34723BadAnalysisResults, sulfarsMistakes, default(CellStyle));
            }
            if (mSeraTableStr != "")
            {
                subSection.Messages.AddCell(mSeraTableStr, "R");
            }
            // A message is shown only when the text is neither empty nor null. It is carried on
            // the first element.
            if (sulfarsWrapper.FirstOrDefault().noNoiseChromMessage != "" & sulfarsWrapper.FirstOrDefault().noNoiseChromMessage != null)
            {
                subSection.Messages.AddCell(sulfarsWrapper.FirstOrDefault().noNoiseChromMessage, "R");
            }
            // Any calibration failure adds the general note once.
            if (errorComponents.Count > 0)
            {
                subSection.Messages.AddCell(Resources.Gost34723FewTablesError1, "R");
            }
            if (not4060.Count > 0)
            {
                // needPoint false joins the list and the note text with a space.
                var str = GetMessage(Resources.Gost34723noInNot4060Range1, Resources.Gost34723SulfursConcsMoreRDIRangeNote, not4060, false);
                subSection.Messages.AddCell(str, "R");
            }
            if (not4060_2.Count > 0)
            {
                var str = GetMessage(Resources.Gost34723noInNot4060Range1, Resources.Gost34723SulfursConcsLessRDIRangeNote, not4060_2, false);
                subSection.Messages.AddCell(str, "R");
            }
            // Added when any row had Cmid below 1, whether or not it was a clone.
            if (containErrorTable1)
            {
                subSection.Messages.AddCell(Resources.Gost34723ErrorTable1, "R");
            }

            return subSection;
        }

        /// <summary>
        /// Builds a two-column table of peak pairs and their resolution; it removes pairs with NaN
        /// resolution from the caller's list.
        /// </summary>
        private static ReportSubSection PeakResolutionReport(List<PeakObject> peakResolutionWrapper, CombineSettings settings, string round)
        {
            if (settings.IsNotRound)
                round = "R";

            var subSection = new ReportSubSection
            {
                Id = Gost34723_2021.PeakResolutionConst,
                Name = Resources.Gost34723Resolution,
                Style = TableStyle.ValueLeftNames,
                Table = new ReportTable()
            };

            // Only two columns: the pair name and its resolution.
            subSection.AddKeyAndSimpleHeader("Component", Resources.Gost34723Components);
            subSection.AddKeyAndSimpleHeader("Resolution", Resources.CommonResolution);
            // The list is copied before removal so it is not changed while being enumerated. Pairs
            // with no resolution are dropped.
            foreach (var w in peakResolutionWrapper.Where(x => double.IsNaN(x.Resolution)).ToList())
            {
                peakResolutionWrapper.Remove(w);
            }
            // The pair name joins both component names with " - ".
            foreach (var p in peakResolutionWrapper)
            {
                subSection.Table.Add(
                    new Cells(
                        new Cell(p.Name1 + " - " + p.Name2, "R"),
                        new Cell(p.Resolution, round)
                    ));
            }
            return subSection;
        }

        /// <summary>
        /// Lists the chromatogram file names as unnumbered messages rather than table rows.
        /// </summary>
        private static ReportSubSection GetChromsFiles(string project, IEnumerable<Chromatogram> chromatograms, string header)
        {
            var subSection = new ReportSubSection
            {
                Id = Gost34723_2021.SignalNoiseConst,
                Name = header,
                Style = TableStyle.ValueLeftNames,
                GroupForColumns = new List<int> { 1 },
                Messages = new Cells(),
                IsNumerableMessages = false
            };
            // Each item is a file name taken from Provider after Utils.UnPrefix.
            foreach (var peak in chromatograms.Select(c => Path.GetFileName(Utils.UnPrefix(c.Provider))))
            {
                subSection.Messages.AddCell(peak, "R");
            }
            return subSection;
        }

        /// <summary>
        /// Returns true when both names match ignoring case after the Cyrillic-to-Latin swap, or
        /// when the first reference component named name1 also lists name2; reference itself must
        /// not be null.
        /// </summary>
        public static bool IsRefSynonim2(ReferencePackage reference, string name1, string name2)
        {
            var referenceComponents = reference.Components;
            if (referenceComponents == null)
            {
                return false;
            }
            // Cyrillic С, Н and О in formula-like names are swapped for the Latin letters that
            // look the same, so both spellings match.
            if (Regex.IsMatch(name1, @"[СНО][НО0-9]+"))
            {
                // Example: "Н2S" written with a Cyrillic Н matches the pattern and becomes "H2S";
                // a Cyrillic letter followed by a Latin letter doesn't match, and the name is left
                // unchanged.
                name1 = name1.Replace("С", "C").Replace("Н", "H").Replace("О", "O");
            }
            if (Regex.IsMatch(name2, @"[СНО][НО0-9]+"))
            {
                name2 = name2.Replace("С", "C").Replace("Н", "H").Replace("О", "O");
            }
            // The direct match and the final lookup use current-culture case rules; finding the
            // reference entry uses invariant culture.
            if ((string.Equals(name1, name2, StringComparison.CurrentCultureIgnoreCase))) return true;
            // Only the first component carrying name1 is checked, even if others share that name.
            var referenceComponent = referenceComponents
                .FirstOrDefault(c => c.Names.Any(n => string.Equals(n, name1, StringComparison.InvariantCultureIgnoreCase)));
            // Unknown names are never synonyms. This includes a missing component list, which
            // returns false above.
            if (referenceComponent == null) return false;
            // The direct comparison above already covers equal names, so this decides synonyms
            // that differ in text.
            return referenceComponent.Names.Any(n => string.Equals(n, name2, StringComparison.CurrentCultureIgnoreCase));
        }

    }
}
