/*
 * Computes natural-gas physical properties from chromatographic composition and builds the report
 * section that shows them. GetReportSection is the entry point besides the settings helpers. It
 * picks the input peaks from a spreadsheet import, another calculation's results or the package's
 * chromatograms, rescales their uncertainties and attaches reference data and per-component
 * uncertainty coefficients. It then optionally corrects nitrogen for air and renders the
 * concentrations and physical parameters. The private steps share state through static fields set
 * during GetReportSection, so they must run in the order it calls them, and the fields hold only
 * the latest call's data.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Welnovel.Analytic31.Combine.Base;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Chromatogram.Model;
using Welnovel.Reference;
using Welnovel.ReportHelper;

namespace Welnovel.Analytic31.Combine.Calculations
{
    /// <summary>
    /// Has only static members; its working data lives in the static fields below and is
    /// overwritten on each GetReportSection call.
    /// </summary>
    public class Gost31369_2008
    {
        #region Fields

        /// <summary>
        /// Identifier of this calculation. It is also the key for its reference data in
        /// data.References and the prefix of the per-peak extras written by AddReferenceData. When
        /// the calculation name equals it, the physical-parameter table gains its uncertainty
        /// columns.
        /// </summary>
        public const string Id = "Gost31369_2008";

        /// <summary>
        /// Calculation name that shares this code. When _calcName equals it,
        /// CalcPhysicalParametersIteration returns before any uncertainty work, and
        /// ParametersByName drops the out-of-range uncertainty option.
        /// </summary>
        private const string Iso6976 = "Iso6976_1995";
        public const int Version = 1;

        /// <summary>
        /// Expected checksum that CombineHelper.Md5Hash compares against the file named by DllName;
        /// a mismatch stops GetReportSection with an error message.
        /// </summary>
        public const string HashSigned = "354ac4c672161619b2671f71570860dc";

        public const string DllName = "Calculation.ISO6976_GOST31369.dll";

        /// <summary>
        /// Keys of the settings read through CombineBase.GetValue; each must match a Parameter name
        /// created in DefaultSettings, or the lookup falls back to the supplied default.
        /// </summary>
        private const string ConcUnitKey = "Gost31369TypeOfConcentrationUnit";
        private const string Gost31369UncertaintyOutOfRangeKey = "Gost31369UncertaintyOutOfRange";
        private const string Gost31369AirCorrectionKey = "Gost31369AirCorrection";
        private const string Gost31369CalcMethodKey = "Gost31369CalcMethod";
        private const string MeteringTemperatureKey = "Gost31369MeasurementTemperature";
        private const string Gost31369Energy = "Gost31369Energy";
        private const string Gost31369ConcLessMin = "Gost31369ConcLessMin";
        /// <summary>
        /// Suffixes appended to Id to form the keys of per-peak extras; AddReferenceData writes
        /// them and the uncertainty loop of CalcPhysicalParametersIteration reads them back,
        /// defaulting to 0.0 when absent.
        /// </summary>
        private const string ConcMax = "ConcMax";
        private const string ConcMin = "ConcMin";
        private const string Uk = "Uk";
        private const string Ub = "Ub";
        private const string Uhmol = "Uhmol";
        /// <summary>
        /// If any input peak from another calculation carries this extra key, its uncertainties
        /// keep full scale instead of being halved.
        /// </summary>
        private const string OtherCalcUExtConst = "OtherCalcUExt";
        /// <summary>
        /// Name of the property probed by reflection on another calculation's results, and the
        /// extras group whose messages are listed under the physical-parameter table.
        /// </summary>
        private const string ErrorsFromOtherCalc = "Errors";
        /// <summary>
        /// Suffix of the key for the error extra added when the source calculation reported errors.
        /// </summary>
        private const string IncorrectInputData = "IncorrectInputData";


        /// <summary>
        /// Air compressibility factors keyed by the metering temperature text. Only the keys
        /// offered for that setting exist; any other text gives 0.0, which makes the real relative
        /// density 0.
        /// </summary>
        private static readonly Dictionary<string, double> CompressFactorAirDict = new Dictionary<string, double>
        {
            { "0",      0.99941 },
            { "15",     0.99958 },
            { "20",     0.99963 }
        };

        /// <summary>
        /// Значение универсальной газовой постоянной, Дж/(моль·К)
        /// </summary>
        private const double GasConstant = 8.31451;
        /// <summary>
        /// Атмосферное давление по ГОСТ Р 8.523-2013
        /// </summary>
        private const double Pressure = 101.325;
        /// <summary>
        /// молярная масса воздуха 28,9626 г/моль
        /// </summary>
        private const double MolarMassAir = 28.9626;


        /// <summary>
        /// Working peak list shared by every step. Grouping, filtering, air correction and
        /// normalization each replace it rather than edit it, so later steps must read the field,
        /// not a copy taken earlier.
        /// </summary>
        private static List<PeakWrapper> _allPeaks;
        /// <summary>
        /// True when the averaging method is selected; report values then come from _avgResults
        /// instead of the mean of _allResults.
        /// </summary>
        private static bool _isCalcAverage;
        /// <summary>
        /// Main component name from the chromatogram's quantitation settings. It may be empty,
        /// which changes which methane uncertainty row is used and which reference values the
        /// uncertainty sums measure against.
        /// </summary>
        private static string _mainComponentName;
        /// <summary>
        /// One result per chromatogram id, in _chromatogramIds order; used for averages and
        /// repeatability and stored as the calculation result.
        /// </summary>
        private static List<Gost31369Result> _allResults;
        /// <summary>
        /// Result computed from the second set of molar concentrations for the shown chromatogram;
        /// read only when _isCalcAverage is true.
        /// </summary>
        private static Gost31369Result _avgResults;
        /// <summary>
        /// Set by each CalcPhysicalParametersIteration call from the metering temperature before
        /// the real relative density is computed.
        /// </summary>
        private static double _compressFactorAir;

        /// <summary>
        /// Calculation name passed to GetReportSection, used for every settings lookup and for the
        /// name comparisons that change the output.
        /// </summary>
        private static string _calcName;
        /// <summary>
        /// Chromatogram whose rows are shown: the package's current chromatogram when it
        /// contributes peaks, otherwise the first id found.
        /// </summary>
        private static string _chromatogramId;
        /// <summary>
        /// Distinct chromatogram ids in the order they first occur among the peaks.
        /// </summary>
        private static List<string> _chromatogramIds;

        #endregion

        #region Default Settings
        /// <summary>
        /// Builds a new default settings set on each call. The Ids array lets these settings serve
        /// both calculation names. The temperature lists bound the values the lookups in
        /// CalcPhysicalParametersIteration can receive.
        /// </summary>
        public static CalculationSettings DefaultSettings()
        {
            var calcSettings = new CalculationSettings
            {
                Id = Id,
                Ids = new string[] { Id, Iso6976 },
                Version = 4,
                IsActive = true,
                IsEnabled = true,
                Parameters = new ObservableCollection<Parameter>
                {
                    new Parameter { Name = "CommonReference",
                        IsLock = true, Action = ActionId.Reference,
                        Value = Properties.Resources.CommonEmbedded },

                    new Parameter { Name = "CommonInputDataFromCalc",
                        Value = Properties.Resources.MenuChromatograms,
                        Action = ActionId.Data, IsLock = true},

                    new Parameter { Name="CommonConcType", Value = ConcType.Molar},

                    new Parameter { Name=ConcUnitKey,
                        Value = Gost31369ConcUnit.Percents},

                    new Parameter{ Name = "CommonRounding",
                        Value = "F4",
                        Action = ActionId.Rounding, IsLock = true },

                    new Parameter{ Name = Gost31369AirCorrectionKey,
                        Value = Gost31369AirCorrection.NoCorrection},

                    new Parameter{ Name = Gost31369CalcMethodKey,
                        Value = Gost31369CalcMethod.Average},

                    new Parameter{ Name = Gost31369UncertaintyOutOfRangeKey,
                        Value = Gost31369UncertaintyOutOfRange.Approximation},

                    new Parameter { Name = "CommonCombustionTemperature",
                        Value = "25", Values = new List<string> { "0", "15","20","25"},
                        IsLock = true, Action = ActionId.Temperature},

                    new Parameter { Name = MeteringTemperatureKey,
                        Value = "20", Values = new List<string>{ "0", "15","20"},
                        IsLock = true, Action = ActionId.Temperature},

                    new Parameter { Name = Gost31369Energy,
                        Value = Properties.Resources.Gost31369EnergyJoule,
                        Values = new List<string>
                        {
                           Properties.Resources.Gost31369EnergyJoule,
                           Properties.Resources.Gost31369EnergyCalorie,
                           Properties.Resources.Gost31369EnergyCalorieWattHour
                        },
                        IsLock = true, Action = ActionId.Multiselect },

                    new Parameter{ Name = Gost31369ConcLessMin, Value = true },
                    new Parameter{ Name = "CommonNewPdfPage" , Value = true},
                }
            };
            return calcSettings;
        }

        /// <summary>
        /// Returns a newly built default parameter list, so removing an entry here never alters
        /// later defaults.
        /// </summary>
        public static ObservableCollection<Parameter> ParametersByName(string name)
        {
            var parameters = DefaultSettings()?.Parameters;
            if (parameters == null)
                return null;
            // For the ISO name the out-of-range uncertainty parameter is removed; that calculation
            // returns before GetUncertainty is reached.
            if (name == Iso6976)
            {
                var p = parameters.FirstOrDefault(p1 => p1.Name == Gost31369UncertaintyOutOfRangeKey);
                if (p != null)
                    parameters.Remove(p);
            }
            return parameters;
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Runs the whole calculation and returns its report section. An empty section with a
        /// message comes back when no chromatogram is selected and nothing was imported, or when
        /// the imported spreadsheet is open elsewhere.
        /// </summary>
        public static ReportSection GetReportSection(CombineData data, CombineSettings settings, string calcName)
        {
            //Если dll нет или не совпадает хэш, то добавим сообщение об ошибке и возвращаемся
            var hashResult = CombineHelper.Md5Hash(DllName, HashSigned);
            // Stored statically first, because the section heading here and every later private
            // step read it.
            _calcName = calcName;
            var reportSection = new ReportSection
            {
                Id = Id,
                Name = CombineHelper.GetName(_calcName),
                IsNewPdfPage = CombineBase.IsNewPage(settings.Calculations, _calcName),
                SubSections = new List<ReportSubSection> { new ReportSubSection { Messages = new Cells() } },
                Messages = new Cells()
            };

            // A failed checksum yields a section holding only the error text, before any input is
            // touched.
            if (!hashResult.Key)
            {
                reportSection.SubSections?.FirstOrDefault()?.Messages.AddCellError(hashResult.Value.Value?.ToString());
                return reportSection;
            }

            // Name of the source chosen for input data, compared with the chromatogram menu
            // resource text.
            var inputDataCalcName = CombineBase.GetValue<string>(settings.Calculations,
                _calcName, "CommonInputDataFromCalc");
            // Input comes from chromatograms when the selected source is the chromatogram menu
            // entry; any other value names a calculation whose results are reused.
            var isChroms = inputDataCalcName == Properties.Resources.MenuChromatograms;
            // Imported spreadsheet data counts only when the source is chromatograms; both extras
            // are checked by key presence alone.
            var isXlsx = data.Extras.Any(e => e.Key == "DataPreparationXlsxImported")
                         && isChroms;
            var xlsxOpenInAnotherApp = data.Extras.Any(e => e.Key == "DataPreparationXlsxOpenInAnotherApp")
                                       && isChroms;
            // Example: chromatogram number 0 with no import gives the empty section. An import
            // still open in another program does the same even when a chromatogram is selected.
            if ((data.Package.Chromatogram.Number == 0 && !isXlsx) || xlsxOpenInAnotherApp)
                return reportSection.ReturnEmptySection(Properties.Resources.NotSelectedChromatograms);
            // Normalization after filtering is on unless an extra says otherwise; the branch that
            // reuses another calculation's results turns it off.
            bool recalcConcNorm = data.Extras.GetExtraValue("recalc_conc_Norm", true);
            _allPeaks = new List<PeakWrapper>();
            // Decides whether concentration uncertainties are halved below; it is set for imported
            // data and for the fallback to chromatogram peaks.
            bool withConcUncert = false;
            // Divisor applied to concentration uncertainties, e.g. a delta of 0.4 becomes 0.2.
            double deltaFactor = 2.0;
            // Selects which typed concentration replaces Conc when another calculation's results
            // are reused.
            var concType = CombineBase.GetValue(settings.Calculations, _calcName, "CommonConcType", ConcType.Molar);
            // Imported peaks are used as they are. If any of them carries normalized values, every
            // peak's concentration is replaced by conc_Norm with uncert_Norm as its delta, or NaN
            // where a peak lacks them.
            if (isXlsx)
            {
                _allPeaks = data.AllPeaks;
                withConcUncert = true;
                if (_allPeaks.Any(p => CombineHelper.IsExtraExist(p.Extras, "conc_Norm")))
                {
                    foreach (var peak in _allPeaks)
                    {
                        var concNorm = peak.Extras.GetExtraValue("conc_Norm", double.NaN);
                        var uncertNorm = peak.Extras.GetExtraValue("uncert_Norm", double.NaN);
                        peak.Conc = new DeltaValue {Value = concNorm, Delta = uncertNorm};
                    }
                }
            }
            else
            {
                // Asks for the peaks produced by the selected source calculation.
                _allPeaks = CombineHelper.GetInputData(data, inputDataCalcName, out var success);
                // No usable results from the source: fall back to the quantified chromatogram
                // peaks, and warn only when a calculation other than chromatograms was chosen.
                if (_allPeaks == null || _allPeaks.Count < 1)
                {
                    _allPeaks = DataPreparation.GetAllPeaks(data, settings, ChromFilter.Quant);
                    if (!isChroms)
                        reportSection.Messages.AddCell(
                            string.Format(Properties.Resources.MessageErrorGetInputData, inputDataCalcName),
                            CellStyle.Header, "R");
                    withConcUncert = true;
                }
                else
                {
                    // Looks up the source's stored results. If they expose an Errors property with
                    // any entry, an error extra is added to data so the problem is reported
                    // alongside this calculation's errors.
                    var sourceCalcName = CombineHelper.GetResourceKey(inputDataCalcName);
                    var calcResultsProp = data.Results.FirstOrDefault(r => r.Key == sourceCalcName).Value;
                    if (calcResultsProp != null &&
                        calcResultsProp.GetType().GetProperty(ErrorsFromOtherCalc) != null)
                    {
                        var incorrectResults = CommonClasses.Common.GetValue(calcResultsProp, ErrorsFromOtherCalc) as Extras;
                        if (incorrectResults != null && incorrectResults.Count > 0)
                        {
                            data.Extras.Add(new Extra
                            {
                                Group = NoteType.Error.ToString(),
                                Key = _calcName + IncorrectInputData,
                                Value = new Cell(Properties.Resources.Gost31369IncorrectInputData, CellStyle.Unvisible, "R")
                            });
                        }
                    }

                    // Results from another calculation are neither halved later nor normalized
                    // again.
                    withConcUncert = false;
                    recalcConcNorm = false;

                    // Source uncertainties stay at full scale when any peak carries the
                    // OtherCalcUExt extra; otherwise they are halved before the doubling below.
                    double multFactor = _allPeaks.Any(p => CombineHelper.IsExtraExist(p.Extras, OtherCalcUExtConst)) 
                        ? 1 
                        : 1.0 / deltaFactor;
                    // Delta is first rescaled on Conc; Conc is then overwritten by the selected
                    // concentration type when that value is positive. With no OtherCalcUExt
                    // (factor 0.5) and a source delta of 0.4: molar gives 0.4 × 0.5 × 2 = 0.4,
                    // while mass and volume give 0.2. With the extra present, molar gives 0.8 and
                    // mass 0.4. A non-positive typed value leaves the rescaled Conc in place.
                    foreach (var nPeak in _allPeaks)
                    {
                        nPeak.Conc.Delta = nPeak.Conc.Delta * multFactor  * 2;// * 2 т.к. в других методиках пользуются k=1
                        if (concType == ConcType.Mass && nPeak.ConcMass.Value > 0)
                        {
                            nPeak.Conc.Value = nPeak.ConcMass.Value;
                            nPeak.Conc.Delta = nPeak.ConcMass.Delta * multFactor;
                        }
                        if (concType == ConcType.Molar && nPeak.ConcMolar.Value > 0)
                        {
                            nPeak.Conc.Value = nPeak.ConcMolar.Value;
                            nPeak.Conc.Delta = nPeak.ConcMolar.Delta * multFactor * 2;
                        }
                        if (concType == ConcType.Volume && nPeak.ConcVolume.Value > 0)
                        {
                            nPeak.Conc.Value = nPeak.ConcVolume.Value;
                            nPeak.Conc.Delta = nPeak.ConcVolume.Delta * multFactor;
                        }
                    }
                }
            }
            // Imported or fallback peaks have every non-null concentration delta divided by
            // deltaFactor, so 0.4 becomes 0.2.
            if (withConcUncert)
            {
                foreach (var nPeak in _allPeaks)
                {
                    if (nPeak.Conc != null)
                        nPeak.Conc.Delta /= deltaFactor;
                }
            }

            // Reference tables loaded onto the peaks; the physical-parameter loops read molar
            // mass, sum factors and both combustion heats from them by temperature.
            string[] listRefs = { "MolarMass", "Temperatures2CompressFactors",
                    "Temperatures2SumFactors", "Temperatures2HighCombustionHeats",
                    "Temperatures2LowCombustionHeats"};


            CombineHelper.GetReferenceData(data, settings.Calculations, Id, _calcName,
                listRefs, _allPeaks, true);

            // The main component must be known before AddReferenceData, since it decides which of
            // the two methane uncertainty rows is taken.
            _mainComponentName = data.Package.Chromatogram.ProcessQuantitation.Basic;
            AddReferenceData(data, _allPeaks, _mainComponentName);

            // Peaks are replaced by their grouped form; everything below works on the grouped
            // list.
            _allPeaks = DataPreparation.GetAllGruppedPeaks(_allPeaks, true);

            // With the less-than-minimum option off, peaks below 0.005 are dropped: 0.004 goes and
            // 0.005 stays. The default keeps every peak.
            if (!CombineBase.GetValue(settings.Calculations, _calcName, Gost31369ConcLessMin, true))
                _allPeaks = _allPeaks.Where(p => p.Conc.Value >= 0.005).ToList();

            // Normalization runs after the filter, so it sees only the peaks kept.
            if (recalcConcNorm)
                _allPeaks = CombineHelper.GetAllNormalizedPeaks(_allPeaks);

            //Проверим наличие референсов для всех компонентов иначе выдадим сообшение 
            reportSection.AddSubSection(CombineHelper.CheckRefComponents(settings, Id, _calcName, _allPeaks));

            // The settings summary becomes its own subsection, ahead of the results.
            reportSection.AddSubSection(CombineHelper.GetCalculationSettingsForReport(settings, _calcName));

            // Any method other than Average makes report values the mean of the per-chromatogram
            // results.
            _isCalcAverage = CombineBase.GetValue(settings.Calculations, _calcName,
                Gost31369CalcMethodKey, Gost31369CalcMethod.Average) == Gost31369CalcMethod.Average;
            // Ids are collected after filtering, so a chromatogram whose peaks were all dropped
            // gets no result.
            _chromatogramIds = _allPeaks.Select(p => p.ChromId).Distinct().ToList();
            var chromatogramIdFromData = ((IIdItem)data.Package.Chromatogram).Id;
            // Example: with ids [A, B] and package chromatogram B, B is chosen. With package
            // chromatogram C, A is chosen. With no peaks the id is null.
            _chromatogramId = _chromatogramIds.Contains(chromatogramIdFromData)
                ? chromatogramIdFromData
                : _chromatogramIds.FirstOrDefault();

            bool hasNegativeNitrogenConc;
            // Air correction goes first because it replaces _allPeaks, and its negative-nitrogen
            // flag is shown in the concentration table.
            reportSection.AddSubSection(AirCorrection(data, settings, out hasNegativeNitrogenConc));
            reportSection.AddSubSection(CalcAllConcentrations(data, settings, hasNegativeNitrogenConc));
            // Must follow CalcAllConcentrations, which fills the molar concentrations read here.
            // Must precede PhysicalParameters2Report, which only formats _allResults and
            // _avgResults.
            CalcPhysicalParameters(data, settings);
            reportSection.AddSubSection(PhysicalParameters2Report(data, settings));
            CombineHelper.AddErrors2ReportSection(data, _calcName, reportSection, true);
            CombineBase.OutputTestData(data, settings.IsTestMode, _allPeaks, Id);
            // Stores every per-chromatogram result, not the averaged one.
            data.AddResult(_calcName, _allResults);

            // Each peak gets its second volume concentration as the ConcVolumeLiq extra before the
            // peak list is stored.
            foreach (var p in _allPeaks)
            {
                p.AddExtra("ConcVolumeLiq", p.ConcVolume2.Value, "");
            }
            // Stores the final peak list, after air correction, normalization and the
            // concentration conversions, under this calculation's name.
            data.AddAllPeaksResult(_calcName, _allPeaks);

            return reportSection;
        }
        #endregion

        #region Private help methods

        /// <summary>
        /// Attaches to each peak the concentration range, the linear uncertainty coefficients and
        /// the relative heat uncertainty. These are stored as extras keyed by Id plus a suffix, for
        /// GetUncertainty and the uncertainty sums to read.
        /// </summary>
        private static void AddReferenceData(CombineData data, List<PeakWrapper> allPeaks, string mainComponent)
        {
            // Per-component limits and coefficients; GetUncertainty evaluates Uk × conc + Ub. For
            // example, the ethane row at 2.0 gives 0.04 × 2.0 + 0.00026 = 0.08026. The methane
            // name appears twice with different coefficients.
            var ucList = new List<UncertaintyData>
            {
                new UncertaintyData { Name = "Метан", Min = 40.0, Max = 97.99, Uk = -0.0187, Ub = 1.88},
                new UncertaintyData { Name = "Метан", Min = 40.0, Max = 97.99, Uk = -0.0023, Ub =0.29},
                new UncertaintyData { Name = "Этан", Min = 0.001, Max = 15.0, Uk = 0.04, Ub =0.00026},
                new UncertaintyData { Name = "Пропан", Min = 0.001, Max = 6.0, Uk = 0.06, Ub =0.00024},
                new UncertaintyData { Name = "и-Бутан", Min = 0.001, Max = 4.0, Uk = 0.06, Ub =0.00024},
                new UncertaintyData { Name = "н-Бутан", Min = 0.001, Max = 4.0, Uk = 0.06, Ub =0.00024},
                new UncertaintyData { Name = "и-Пентан", Min = 0.001, Max = 2.0, Uk = 0.06, Ub =0.00024},
                new UncertaintyData { Name = "н-Пентан", Min = 0.001, Max = 2.0, Uk = 0.06, Ub =0.00024},
                new UncertaintyData { Name = "Неопентан", Min = 0.0005, Max = 0.05, Uk = 0.06, Ub =0.00024},
                new UncertaintyData { Name = "Гексаны", Min = 0.001, Max = 1.0, Uk = 0.06, Ub =0.00024},
                new UncertaintyData { Name = "Гептаны", Min = 0.001, Max = 0.25, Uk = 0.06, Ub =0.00024},
                new UncertaintyData { Name = "Октаны", Min = 0.001, Max = 0.05, Uk = 0.08, Ub =0.00022},
                new UncertaintyData { Name = "Бензол", Min = 0.001, Max = 0.05, Uk = 0.08, Ub =0.00022},
                new UncertaintyData { Name = "Толуол", Min = 0.001, Max = 0.05, Uk = 0.08, Ub =0.00005},
                new UncertaintyData { Name = "Диоксид углерода", Min = 0.0005, Max = 10.0, Uk = 0.06, Ub =0.00012},
                new UncertaintyData { Name = "Гелий", Min = 0.001, Max = 0.5, Uk = 0.06, Ub =0.00024},
                new UncertaintyData { Name = "Водород", Min = 0.001, Max = 0.5, Uk = 0.06, Ub =0.00024},
                new UncertaintyData { Name = "Кислород", Min = 0.005, Max = 2.0, Uk = 0.06, Ub =0.00012},
                new UncertaintyData { Name = "Азот", Min = 0.005, Max = 15.0, Uk = 0.04, Ub =0.00013}
            };

            // True when no main component is set; it selects the second methane row.
            var isWithMain = string.IsNullOrEmpty(mainComponent);
            foreach (var peak in allPeaks)
            {
                // A row matches when its name is a reference synonym of the peak's name or of its
                // group.
                var ucl = ucList.Where(d =>
                     CombineBase.IsRefSynonim(data, Id, d.Name, peak.Name)
                     || CombineBase.IsRefSynonim(data, Id, d.Name, peak.Group)
                ).ToList();
                // Unlisted components get a zero-coefficient row spanning 0 to 100, so their Unek
                // is 0.
                if (ucl.Count < 1)
                {
                    ucl.Add(new UncertaintyData { Min = 0.0, Max = 100.0, Uk = 0.0, Ub = 0.0 });
                }

                // A single match is used as is. With two matches (methane), the second row is
                // taken when no main component is set, otherwise the first. Any further matches
                // are ignored.
                var uc = ucl.Count < 2 ? ucl[0] : (isWithMain ? ucl[1] : ucl[0]);
                // Relative heat uncertainty: 0.3 by default, 0.1 for methane and ethane, 0.2 for
                // propane, matched on the peak name only.
                double uhmol = 0.3;
                if (CombineBase.IsRefSynonim(data, Id, "methane", peak.Name)
                    || CombineBase.IsRefSynonim(data, Id, "ethane", peak.Name)
                   )
                {
                    uhmol = 0.1;
                }
                if (CombineBase.IsRefSynonim(data, Id, "propane", peak.Name))
                {
                    uhmol = 0.2;
                }

                peak.Extras.AddOrSet(new Extra { Key = Id + ConcMax, Value = uc.Max});
                peak.Extras.AddOrSet(new Extra { Key = Id + ConcMin, Value = uc.Min});
                peak.Extras.AddOrSet(new Extra { Key = Id + Uk, Value = uc.Uk});
                peak.Extras.AddOrSet(new Extra { Key = Id + Ub, Value = uc.Ub});
                peak.Extras.AddOrSet(new Extra { Key = Id + Uhmol, Value = uhmol});
            }
        }

        /// <summary>
        /// Optionally subtracts air-borne nitrogen, estimated from oxygen, for each chromatogram.
        /// Corrections are applied only when none is negative in either concentration set, and the
        /// peaks are then normalized. The table is returned only in test mode. With correction off,
        /// the method returns null at once and leaves the peaks unnormalized.
        /// </summary>
        private static ReportSubSection AirCorrection(CombineData data, CombineSettings settings, out bool hasNegativeNitrogenConc)
        {
            hasNegativeNitrogenConc = false;
            var airCorrection = CombineBase.GetValue(settings.Calculations, 
                _calcName, Gost31369AirCorrectionKey, Gost31369AirCorrection.NoCorrection);
            if (airCorrection == Gost31369AirCorrection.NoCorrection)
                return null;
            var subSection = new ReportSubSection
            {
                Id = "AddCalc",
                Name = "TEST Air correction",
                Style = TableStyle.Vertical,
                SimpleHeaders = new List<string>
                {
                    "Chromatogram",
                    "Component",
                    "Original concentration",
                    "Corrected concentration"
                },
                Table = new ReportTable()
            };
            var correctedCompositions = new List<Gost31369CorrectedComposition>();
            foreach (var chromatogramId in _chromatogramIds)
            {
                var currentPeaks = _allPeaks.Where(p => p.ChromId == chromatogramId).ToList();
                var o2 = currentPeaks.FirstOrDefault(p => CombineBase.IsRefSynonim(data, Id, "O2", p.Name));
                var n2 = currentPeaks.FirstOrDefault(p => CombineBase.IsRefSynonim(data, Id, "N2", p.Name));
                // A chromatogram lacking O2 or N2 ends the method at once. Later chromatograms are
                // not examined, collected corrections are not applied, peaks are not normalized,
                // and the partial table is returned even outside test mode.
                if (o2 == null || n2 == null)
                    return subSection;

                var o2Concs = new Cells
                {
                    new Cell(o2.ChromNumber, "R"),
                    new Cell(o2.Name, "R"),
                    new Cell(o2.Conc.Value, "R"),
                };
                var n2Concs = new Cells
                {
                    new Cell(n2.ChromNumber, "R"),
                    new Cell(n2.Name, "R"),
                    new Cell(n2.Conc.Value, "R"),
                };
                // The oxygen value that picks the factor comes from the second concentration set
                // in averaging mode, otherwise from the first.
                var o2Conc = _isCalcAverage ? o2.Conc2.Value : o2.Conc.Value;
                // The conditional binds after ||, so the factor is 78 when the mode is the
                // column-divided one or oxygen exceeds 0.02, and 100 otherwise.
                var k = airCorrection == Gost31369AirCorrection.ColumnDivideO2N2 || o2Conc > 0.02 ? 78 : 100;
                // Both concentration sets use the same factor. Example: N2 5.0 and O2 0.5 with
                // factor 78 give 5.0 − 78 × 0.5 / 21 ≈ 3.143; factor 100 gives ≈ 2.619.
                var correctionResult = n2.Conc.Value - k * o2.Conc.Value / 21.0;
                var correctionResult2 = n2.Conc2.Value - k * o2.Conc2.Value / 21.0;
                correctedCompositions.Add(new Gost31369CorrectedComposition(chromatogramId, o2, n2, correctionResult, correctionResult2));
                // One negative value in any chromatogram blocks every correction, and a message
                // appears under the concentration table.
                if (correctionResult < 0.0 || correctionResult2 < 0.0)
                    hasNegativeNitrogenConc = true;

                // The table shows oxygen as 0 beside the corrected nitrogen; these rows are
                // written even when corrections are later withheld.
                o2Concs.AddCell(0.0, "R");
                n2Concs.AddCell(correctionResult, "R");

                subSection.Table.Add(o2Concs);
                subSection.Table.Add(n2Concs);
            }

            // Corrections are all or nothing across chromatograms.
            if (!hasNegativeNitrogenConc)
            {
                foreach (var correctedComposition in correctedCompositions)
                {
                    correctedComposition.ApplyCorrection();
                }
            }

            // Normalization runs whether or not the corrections were applied.
            _allPeaks =  CombineHelper.GetAllNormalizedPeaks(_allPeaks);
            return settings.IsTestMode ? subSection : null;
        }

        /// <summary>
        /// Builds the concentration table for the shown chromatogram after computing molar, volume
        /// and mass concentrations for all peaks.
        /// </summary>
        private static ReportSubSection CalcAllConcentrations(CombineData data, CombineSettings settings, bool hasNegativeNitrogenConc)
        {
            var unit = CombineBase.GetValue(settings.Calculations, _calcName,
                ConcUnitKey, Gost31369ConcUnit.Percents);
            var subSection = new ReportSubSection
            {
                Id = "InConc",
                Name = Properties.Resources.Gost31369CommonConcentrations,
                Style = TableStyle.Vertical,
                SimpleHeaders = new List<string>
                { Properties.Resources.CommonComponent,
                  GetConcHeader(ConcType.Molar, unit),
                  GetConcHeader(ConcType.Volume, unit),
                  GetConcHeader(ConcType.Mass, unit)
                },
                Table = new ReportTable()
            };
            var roundFormat = CombineBase.GetRoundFormat(settings.Calculations, _calcName);
            // Percent display multiplies stored values by 100; unit fraction shows them as stored.
            var multFactor = unit == Gost31369ConcUnit.Percents ? 100 : 1;

            // Replaces the peaks with ones carrying the converted concentrations;
            // CalcPhysicalParameters depends on this having run.
            _allPeaks = CombineHelper.GetMolarMassVolumeConc(_allPeaks, settings.Calculations, Id, _calcName, "20");

            var sum = 0.0;
            var sumMolar = 0.0;
            var sumVolume = 0.0;

            // Only the shown chromatogram is listed; other chromatograms contribute only through
            // the physical-parameter results.
            var currentPeaks = _allPeaks.Where(p => p.ChromId == _chromatogramId).ToList();
            var hasMolarConcLessMin = false;
            foreach (var peak in currentPeaks)
            {
                // The second concentration values are preferred; the first ones are used only when
                // the second is NaN.
                var concMass = !double.IsNaN(peak.ConcMass2.Value) ? peak.ConcMass2 : peak.ConcMass;
                var concMolar = !double.IsNaN(peak.ConcMolar2.Value) ? peak.ConcMolar2 : peak.ConcMolar;
                var concVolume = !double.IsNaN(peak.ConcVolume2.Value) ? peak.ConcVolume2 : peak.ConcVolume;
                sum += concMass.Value;
                sumMolar += concMolar.Value;
                sumVolume += concVolume.Value;
                // The sums are added before the skip below, so hidden rows still count in the sum
                // row.
                var strr = "";
                // Example in percents: a molar value of 0.00004 shows as 0.004, below 0.005, so
                // the row is starred and the footnote added. The flag is set even if the row is
                // then skipped.
                if (concMolar.Value * multFactor < 0.005)
                {
                    strr = "*";
                    hasMolarConcLessMin = true;
                }
                
                // Components with zero or negative concentration are left out, except oxygen and
                // nitrogen, which stay in the table.
                if (peak.Conc.Value <= 0.0 &&
                    !(CombineBase.IsRefSynonim(data, Id, "O2", peak.Name)
                     || CombineBase.IsRefSynonim(data, Id, "N2", peak.Name)))
                    continue;

                var concs = new Cells
                {
                    new Cell(peak.Name + strr, "R"),
                    new Cell(concMolar.Value * multFactor, roundFormat),
                    new Cell(concVolume.Value * multFactor, roundFormat),
                    new Cell(concMass.Value * multFactor, roundFormat),
                };
                subSection.Table.Add(concs);
            }

            // The sum row uses the Unvisible style, and each total is scaled by the same unit
            // factor.
            var sumCells = new Cells
            {
                new Cell(Properties.Resources.CommonSum, CellStyle.Unvisible, "R"),
                new Cell(sumMolar * multFactor , CellStyle.Unvisible, roundFormat),
                new Cell(sumVolume * multFactor , CellStyle.Unvisible, roundFormat ),
                new Cell(sum * multFactor, CellStyle.Unvisible, roundFormat)
            };
            subSection.Table.Add(sumCells);

            if (hasMolarConcLessMin)
                subSection.Messages.AddCell(Properties.Resources.Gost31369ConcLessMinExist, "R");

            if (hasNegativeNitrogenConc)
                subSection.Messages.AddCell(Properties.Resources.Gost31369NegativeNitrogenAfterCorrection, "R");

            return subSection;
        }

        /// <summary>
        /// Header text is the concentration kind followed by the unit. The kind is molar unless
        /// mass or volume is asked for. The unit is percent unless unit fraction is chosen, whose
        /// resource text is lowercased.
        /// </summary>
        private static string GetConcHeader(ConcType type, 
            Gost31369ConcUnit unit = Gost31369ConcUnit.Percents)
        {
            var concName = Properties.Resources.CommonMolar;
            if (type == ConcType.Mass)
                concName = Properties.Resources.CommonMass;
            if (type == ConcType.Volume)
                concName = Properties.Resources.CommonVolume;
            var headerUnit = "%";
            if (unit == Gost31369ConcUnit.UnitFraction)
                headerUnit = Properties.Resources.Gost31369ConcUnit_UnitFraction.ToLower();

            return concName + " " + headerUnit;
        }

        /// <summary>
        /// Fills _avgResults from the shown chromatogram, using the second concentration set when
        /// there are several chromatograms. Then computes one result per chromatogram id from the
        /// first set, in _chromatogramIds order.
        /// </summary>
        private static void CalcPhysicalParameters(CombineData data, CombineSettings settings)
        {
            _avgResults = CalcPhysicalParametersIteration(data, settings, true, _chromatogramId);
            _allResults = new List<Gost31369Result>();
            foreach (var chromatogramId in _chromatogramIds)
            {
                var result = CalcPhysicalParametersIteration(data, settings, false, chromatogramId);
                _allResults.Add(result);
            }
        }
        /// <summary>
        /// Computes one result from a chromatogram's peaks. Composition-weighted sums give molar
        /// mass, compression factor, heats, densities and Wobbe indices. A second pass over the
        /// same peaks gives their uncertainties.
        /// </summary>
        private static Gost31369Result CalcPhysicalParametersIteration(
            CombineData data, CombineSettings settings, bool isCalcAverage, string chromId)
        {
            var result = new Gost31369Result{ChromId = chromId};

            // Reference data must exist under Id; otherwise only ChromId is set on the returned
            // result.
            var refHolder = data.References.FirstOrDefault(r => r.Key == Id);
            if (refHolder.Value == null)
                return result;

            var concUnitRes = CombineBase.GetValue(settings.Calculations,
                _calcName, ConcUnitKey, Gost31369ConcUnit.Percents);
            
            // The display unit setting affects only the report, so the stored concentrations
            // are weighted the same way for every unit choice.
            var unit = 1.0;
            // Combustion temperature picks the heat values. The metering temperature picks sum
            // factors, supplies the kelvin value for volume terms and selects air compressibility.
            var combustionTemperature = CombineBase.GetValue(settings.Calculations, _calcName,
                "CommonCombustionTemperature", "20");
            var temperatureMetering = CombineBase.GetValue(settings.Calculations, _calcName, MeteringTemperatureKey, "20");
            var temperature = CommonClasses.Utils.ToDouble(temperatureMetering);

            // The air factor is looked up by the same text as the setting, e.g. "15" gives
            // 0.99958.
            var altCompressFactorDict = CompressFactorAirDict.FirstOrDefault(d=>d.Key == temperatureMetering);
            _compressFactorAir = altCompressFactorDict.Value;

            var molarMass = 0.0;
            var squaredSumFactor = 0.0;
            var highCombustionHeatMolar = 0.0;
            var lowCombustionHeatMolar = 0.0;

            // Peaks are taken by the given id; the averaged call receives _chromatogramId.
            var currentPeaks = _allPeaks.Where(p => p.ChromId == chromId).ToList();
            int chromatogramCount = _allPeaks.GroupBy(p => p.ChromId).Count();
            // The second concentration set is used only for the averaged result and only when
            // peaks come from more than one chromatogram; with one chromatogram both calls use
            // ConcMolar.
            var useUncertainMethod = isCalcAverage && chromatogramCount > 1;
            foreach (var peakWrapper in currentPeaks)
            {
                var moleFraction = useUncertainMethod
                    ? peakWrapper.ConcMolar2
                    : peakWrapper.ConcMolar;
                var peakWrapperMolarMass = peakWrapper.MolarMass(Id);
                var peakWrapperSumFactor = peakWrapper.SumFactor(Id, temperatureMetering).Value;
                var peakWrapperHighCombustionHeat = peakWrapper.HighCombustionHeat(Id, combustionTemperature).Value;
                var peakWrapperLowCombustionHeat = peakWrapper.LowCombustionHeat(Id, combustionTemperature);
                // The peak matching the main component supplies the reference values for the
                // uncertainty pass.
                if (!string.IsNullOrEmpty(_mainComponentName)
                    && CombineBase.IsRefSynonim(data, Id, peakWrapper.Name, _mainComponentName))
                {
                    result.MolarMassMainComponent = peakWrapperMolarMass;
                    result.SumFactorMainComponent = peakWrapperSumFactor;
                    result.HighCombustionHeatMolarMainComponent = peakWrapperHighCombustionHeat;
                    result.LowCombustionHeatMolarMainComponent = peakWrapperLowCombustionHeat;
                }
                // Example for two components: 0.9 × 16 + 0.1 × 30 = 17.4 as molar mass.
                molarMass += moleFraction.Value * peakWrapperMolarMass * unit;
                squaredSumFactor += moleFraction.Value * peakWrapperSumFactor * unit;
                highCombustionHeatMolar += moleFraction.Value * peakWrapperHighCombustionHeat * unit;
                lowCombustionHeatMolar += moleFraction.Value * peakWrapperLowCombustionHeat * unit;
            }

            result.MolarMass = molarMass;
            // Compression factor from the squared weighted sum: a sum of 0.05 gives 1 − 0.0025 =
            // 0.9975.
            result.CompressFactor = 1 - Math.Pow(squaredSumFactor, 2.0);

            result.HighCombustionHeatMolar = highCombustionHeatMolar;
            // Mass-based heats divide by molar mass; an empty composition gives 0/0 = NaN.
            result.HighCombustionHeatMass = highCombustionHeatMolar / molarMass;
            result.LowCombustionHeatMolar = lowCombustionHeatMolar;
            result.LowCombustionHeatMass = lowCombustionHeatMolar / molarMass;
            // Ideal volume heat at the metering temperature: 890 × 101.325 / (8.31451 × 293.15) ≈
            // 37.0 at 20 degrees.
            result.HighCombustionHeatVolumeIdeal = result.HighCombustionHeatMolar
                * Pressure / (GasConstant * (temperature + 273.15));
            result.LowCombustionHeatVolumeIdeal = result.LowCombustionHeatMolar
                * Pressure / (GasConstant * (temperature + 273.15));
            // Real values divide the ideal ones by the compression factor, so Z = 0.9975 raises
            // 37.0 to about 37.09.
            result.HighCombustionHeatVolumeReal = result.HighCombustionHeatVolumeIdeal
                / result.CompressFactor;
            result.LowCombustionHeatVolumeReal = result.LowCombustionHeatVolumeIdeal
                / result.CompressFactor;
            // Ideal absolute density uses the same P / (R T) factor as the volume heats.
            result.DensityAbsIdeal = molarMass
                * Pressure / (GasConstant * (temperature + 273.15));
            result.DensityAbsReal = result.DensityAbsIdeal / result.CompressFactor;
            // Relative density is taken against air's molar mass; the real form also scales by air
            // compressibility over gas compressibility.
            result.DensityRelIdeal = molarMass / MolarMassAir;
            result.DensityRelReal = result.DensityRelIdeal *
                  _compressFactorAir / result.CompressFactor;
            // The Wobbe index divides volume heat by the square root of relative density, e.g.
            // 37.0 / √0.6 ≈ 47.8.
            result.WobbeIdeal = result.HighCombustionHeatVolumeIdeal
                                / Math.Sqrt(result.DensityRelIdeal);
            result.WobbeReal = result.HighCombustionHeatVolumeReal
                                / Math.Sqrt(result.DensityRelReal);

            // For the ISO calculation name the result ends here, and every Un and Unr value is
            // left at its default.
            if (_calcName == Iso6976)
                return result;

            // True when no main component is set. Molar mass and heat deviations are then measured
            // from the mixture's own values, otherwise from the main component's. The sum-factor
            // reference is the main component's in both cases.
            var isWithMain = string.IsNullOrEmpty(_mainComponentName);
            var molarMass0 = isWithMain ? result.MolarMass : result.MolarMassMainComponent;
            var sumFactor1 = result.SumFactorMainComponent;
            var hhc0 = isWithMain ? result.HighCombustionHeatMolar : result.HighCombustionHeatMolarMainComponent;
            var lhc0 = isWithMain ? result.LowCombustionHeatMolar : result.LowCombustionHeatMolarMainComponent;
            var sumMolar = 0.0;
            var sumUncertMM = 0.0;
            var sumUncertZ = 0.0;
            var sumUncert = 0.0;
            var sumUncertLow = 0.0; 
            // Tells GetUncertainty whether a concentration outside a component's range is
            // extrapolated or clamped to the nearer bound.
            var uncertaintyOutOfRange = CombineBase.GetValue(settings.Calculations, 
                                                             _calcName, Gost31369UncertaintyOutOfRangeKey, 
                                                             Gost31369UncertaintyOutOfRange.Approximation);

            foreach (var peakWrapper in currentPeaks)
            {
                var moleFraction = useUncertainMethod
                    ? peakWrapper.ConcMolar2
                    : peakWrapper.ConcMolar;
                var peakWrapperMolarMass = peakWrapper.MolarMass(Id);
                var peakWrapperSumFactor = peakWrapper.SumFactor(Id, temperatureMetering).Value;
                var peakWrapperHighCombustionHeat = peakWrapper.HighCombustionHeat(Id, combustionTemperature).Value;
                var peakWrapperLowCombustionHeat = peakWrapper.LowCombustionHeat(Id, combustionTemperature);

                // Missing extras read as 0.0, giving that component zero uncertainty.
                var max = peakWrapper.Extras.GetExtraValue(Id+ConcMax, 0.0);
                var min = peakWrapper.Extras.GetExtraValue(Id+ConcMin, 0.0);
                var uk = peakWrapper.Extras.GetExtraValue(Id+Uk, 0.0);
                var ub = peakWrapper.Extras.GetExtraValue(Id+Ub, 0.0);
                var uH = peakWrapper.Extras.GetExtraValue(Id+Uhmol, 0.0);

                // Total of mole fractions divided by 100, used as the divisor of every root below;
                // fractions adding to 100 give 1.
                sumMolar += moleFraction.Value / 100.0;
          
                var ucData = new UncertaintyData{Max = max, Min = min, Uk = uk, Ub = ub};

                var Unek = GetUncertainty(uncertaintyOutOfRange, ucData,
                    moleFraction.Value);

                // Each term weighs the component's distance from the reference value by its
                // concentration uncertainty. The heat sums add a second term: the fraction times
                // the heat's own relative uncertainty uH.
                sumUncertMM += Math.Pow(peakWrapperMolarMass - molarMass0, 2) 
                    * Math.Pow(Unek / 100, 2);
                sumUncert += Math.Pow(peakWrapperSumFactor - sumFactor1, 2)
                    * Math.Pow(Unek / 100, 2);
                // Example heat term: fraction 90, heat 890, uH 0.1, reference 890 and Unek 0.2.
                // The first part is 0; the second is 90² × (0.1 × 890)² = 8100 × 7921 ≈ 64.16
                // million.
                sumUncertZ += Math.Pow(peakWrapperHighCombustionHeat - hhc0, 2)
                    * Math.Pow(Unek * unit, 2)
                              + Math.Pow(moleFraction.Value * unit, 2) 
                              * Math.Pow(uH * peakWrapperHighCombustionHeat * unit, 2);
                sumUncertLow += Math.Pow(peakWrapperLowCombustionHeat - lhc0, 2)
                                * Math.Pow(Unek * unit, 2)
                                + Math.Pow(moleFraction.Value * unit, 2)
                                * Math.Pow(uH * peakWrapperLowCombustionHeat * unit, 2);
            }

            // Absolute uncertainties are square roots of the sums divided by the fraction total.
            result.UnMolarMass = Math.Sqrt(sumUncertMM) / sumMolar;
            // Compression factor uncertainty scales with √(1 − Z): Z = 0.9975 gives 2 × 0.05 ×
            // √sum / total.
            result.UnCompressFactor = 2 * Math.Sqrt(1 - result.CompressFactor)
                * Math.Sqrt(sumUncert) / sumMolar;

            result.UnHighCombustionHeatMolar = Math.Sqrt(sumUncertZ) / sumMolar;
            result.UnLowCombustionHeatMolar = Math.Sqrt(sumUncertLow) / sumMolar;

            // Derived quantities combine relative uncertainties in quadrature: 0.1 % on heat and
            // 0.2 % on molar mass give about 0.224 % on the mass heat.
            result.UnHighCombustionHeatMass = result.HighCombustionHeatMass
                                              * Math.Sqrt(Math.Pow(result.UnHighCombustionHeatMolar
                                                            / result.HighCombustionHeatMolar, 2)
                                                          + Math.Pow(result.UnMolarMass
                                                             / result.MolarMass, 2));
            result.UnLowCombustionHeatMass = result.LowCombustionHeatMass
                                              * Math.Sqrt(Math.Pow(result.UnLowCombustionHeatMolar
                                                                   / result.LowCombustionHeatMolar, 2)
                                                          + Math.Pow(result.UnMolarMass
                                                                     / result.MolarMass, 2));

            // Ideal volume uncertainties use the same pressure-over-RT factor as the values
            // themselves.
            result.UnHighCombustionHeatVolumeIdeal = Pressure * result.UnHighCombustionHeatMolar
                / (GasConstant * (temperature + 273.15));
            result.UnLowCombustionHeatVolumeIdeal = Pressure * result.UnLowCombustionHeatMolar
                                                     / (GasConstant * (temperature + 273.15));
            result.UnHighCombustionHeatVolumeReal = result.HighCombustionHeatVolumeReal
                * Math.Sqrt(Math.Pow(result.UnHighCombustionHeatVolumeIdeal
                                      / result.HighCombustionHeatVolumeIdeal, 2)
                            + Math.Pow(result.UnCompressFactor / result.CompressFactor, 2));
            result.UnLowCombustionHeatVolumeReal = result.LowCombustionHeatVolumeReal
                                                    * Math.Sqrt(Math.Pow(result.UnLowCombustionHeatVolumeIdeal
                                                                         / result.LowCombustionHeatVolumeIdeal, 2)
                                                                + Math.Pow(result.UnCompressFactor 
                                                                           / result.CompressFactor, 2));
            result.UnDensityAbsIdeal = Pressure * result.UnMolarMass
                / (GasConstant * (temperature + 273.15));
            // Relative density uncertainty divides by air's molar mass only, without
            // compressibility.
            result.UnDensityRelIdeal = result.UnMolarMass / MolarMassAir;
            result.UnDensityAbsReal = result.DensityAbsReal
                * Math.Sqrt(Math.Pow(result.UnDensityAbsIdeal / result.DensityAbsIdeal, 2)
                            + Math.Pow(result.UnCompressFactor / result.CompressFactor, 2));
            result.UnDensityRelReal = result.DensityRelReal
                * Math.Sqrt(Math.Pow(result.UnDensityRelIdeal / result.DensityRelIdeal, 2)
                            + Math.Pow(result.UnCompressFactor / result.CompressFactor, 2));
            // For Wobbe the relative-density term is halved because the index uses its square
            // root.
            result.UnWobbeIdeal = result.WobbeIdeal
                * Math.Sqrt(Math.Pow(result.UnHighCombustionHeatVolumeIdeal 
                                      / result.HighCombustionHeatVolumeIdeal, 2)
                            + Math.Pow(result.UnDensityRelIdeal
                                       / (2 * result.DensityRelIdeal), 2));
            result.UnWobbeReal = result.WobbeReal
                                      * Math.Sqrt(Math.Pow(result.UnHighCombustionHeatVolumeReal
                                                            / result.HighCombustionHeatVolumeReal, 2)
                                                  + Math.Pow(result.UnDensityRelReal
                                                             / (2 * result.DensityRelReal), 2));
            // Unr values come from straight lines over fixed ranges; a value outside every range
            // leaves the field unassigned. Example: a molar heat of 900 gives 0.03 × 900 − 25.5 =
            // 1.5, and 850 gives −0.0164 × 850 + 15.9 = 1.96.
            if (result.HighCombustionHeatMolar > 840.0 && result.HighCombustionHeatMolar <= 891.0)
                result.UnrHighCombustionHeatMolar = -0.0164 * result.HighCombustionHeatMolar
                                                     + 15.9;
            if (result.HighCombustionHeatMolar > 891.0 && result.HighCombustionHeatMolar <= 1440.0)
                result.UnrHighCombustionHeatMolar = 0.03 * result.HighCombustionHeatMolar
                                                     - 25.5;
            // Lower heat example: 800 falls in the first range, giving −0.017 × 800 + 14.8 = 1.2.
            if (result.LowCombustionHeatMolar > 765.0 && result.LowCombustionHeatMolar <= 803.0)
                result.UnrLowCombustionHeatMolar = -0.017 * result.LowCombustionHeatMolar
                                                    + 14.8;
            if (result.LowCombustionHeatMolar > 803.0 && result.LowCombustionHeatMolar <= 1260.0)
                result.UnrLowCombustionHeatMolar = 0.0286 * result.LowCombustionHeatMolar
                                                    - 21.8;
            // Volume heats use the same lines for ideal and real values, e.g. 40 gives 0.03 × 40 −
            // 1.06 = 0.14.
            if (result.HighCombustionHeatVolumeIdeal > 35.0
                && result.HighCombustionHeatVolumeIdeal <= 37.1)
                result.UnrHighCombustionHeatVolumeIdeal = -0.0121 * result.HighCombustionHeatVolumeIdeal
                                                           + 0.5;
            if (result.HighCombustionHeatVolumeIdeal > 37.1
                && result.HighCombustionHeatVolumeIdeal <= 57.7)
                result.UnrHighCombustionHeatVolumeIdeal = 0.03 * result.HighCombustionHeatVolumeIdeal
                                                           - 1.06;
            if (result.HighCombustionHeatVolumeReal > 35.0 
                && result.HighCombustionHeatVolumeReal <= 37.1)
                result.UnrHighCombustionHeatVolumeReal = -0.0121 * result.HighCombustionHeatVolumeReal
                                                          + 0.5;
            if (result.HighCombustionHeatVolumeReal > 37.1 
                && result.HighCombustionHeatVolumeReal <= 57.7)
                result.UnrHighCombustionHeatVolumeReal = 0.03 * result.HighCombustionHeatVolumeReal
                                                          - 1.06;
            if (result.LowCombustionHeatVolumeIdeal > 31.8 
                && result.LowCombustionHeatVolumeIdeal <= 33.4)
                result.UnrLowCombustionHeatVolumeIdeal = -0.0124 * result.LowCombustionHeatVolumeIdeal
                                                          + 0.46;
            if (result.LowCombustionHeatVolumeIdeal > 33.4 
                && result.LowCombustionHeatVolumeIdeal <= 52.5)
                result.UnrLowCombustionHeatVolumeIdeal = 0.0285 * result.LowCombustionHeatVolumeIdeal
                                                          - 0.905;
            if (result.LowCombustionHeatVolumeReal > 31.8 
                && result.LowCombustionHeatVolumeReal <= 33.4)
                result.UnrLowCombustionHeatVolumeReal = -0.0124 * result.LowCombustionHeatVolumeReal
                                                         + 0.46;
            if (result.LowCombustionHeatVolumeReal > 33.4 
                && result.LowCombustionHeatVolumeReal <= 52.5)
                result.UnrLowCombustionHeatVolumeReal = 0.0285 * result.LowCombustionHeatVolumeReal
                                                         - 0.905;
            // The two density ranges overlap between 0.669 and 0.692, and there the second
            // assignment wins. At 0.68 the first line gives 0.00112, which is then replaced by
            // 0.0407 × 0.68 − 0.0263 ≈ 0.00138.
            if (result.DensityAbsIdeal > 0.662 && result.DensityAbsIdeal <= 0.692)
                result.UnrDensityAbsIdeal = 0.0165 * result.DensityAbsIdeal
                                             - 0.0101;
            if (result.DensityAbsIdeal > 0.669 && result.DensityAbsIdeal <= 1.21)
                result.UnrDensityAbsIdeal = 0.0407 * result.DensityAbsIdeal
                                             - 0.0263;
            if (result.DensityAbsReal > 0.662 && result.DensityAbsReal <= 0.692)
                result.UnrDensityAbsReal = 0.0165 * result.DensityAbsReal
                                            - 0.0101;
            if (result.DensityAbsReal > 0.669 && result.DensityAbsReal <= 1.21)
                result.UnrDensityAbsReal = 0.0407 * result.DensityAbsReal
                                            - 0.0263;
            return result;
        }




        /// <summary>
        /// Formats the physical parameters as a table of parameter, value and repeatability, with
        /// two uncertainty columns added when the calculation name equals Id. Rows run molar mass,
        /// compression factor, then heats per selected energy unit, then the ideal-gas and real-gas
        /// blocks. Every number comes from GetAverageValue and GetRepeatability over the stored
        /// results.
        /// </summary>
        private static ReportSubSection PhysicalParameters2Report(CombineData data, CombineSettings settings)
        {
            var subSection = new ReportSubSection
            {
                Id = "AddCalcReal",
                Name = Properties.Resources.Gost31369GasResult,
                Style = TableStyle.Vertical,
                SimpleHeaders = new List<string>
                { Properties.Resources.Gost31369Parameter,
                  Properties.Resources.CommonValue,
                  Properties.Resources.Gost31369Repeatability
                },
                Table = new ReportTable()
            };
            // Compares the calculation name with Id. Only then are the uncertainty columns added,
            // and every row then needs exactly two extra cells to stay aligned.
            var isIso = _calcName == Id;
            if (isIso)
            {
                subSection.SimpleHeaders.AddRange(new List<string>
                {
                    Properties.Resources.Gost31369UncertaintyAbs,
                    Properties.Resources.Gost31369UncertaintyRel
                });
            }

            // With no result for the shown chromatogram, the table has headers only.
            var currentResult = _allResults.FirstOrDefault(r=>r.ChromId == _chromatogramId);
            if (currentResult == null)
                return subSection;

            var roundFormat = CombineBase.GetRoundFormat(settings.Calculations, _calcName);

            // The multiselect value holds the chosen energy units separated by spaces; each unit
            // yields its own set of heat rows.
            var energyResources = CombineBase.GetValue(settings.Calculations, _calcName,
                Gost31369Energy, Properties.Resources.Gost31369EnergyJoule).Split(' ');

            var molNumberFraction = new Cells
            {
                new Cell(string.Format(Properties.Resources.Gost31369MolarMass, 
                                       Properties.Resources.Gost31369MolarMassKSi), "R"),
                new Cell(GetAverageValue("MolarMass"), roundFormat),
                new Cell(GetRepeatability("MolarMass"), roundFormat)
            };
            var gostCompressFactor = new Cells
            {
                new Cell(Properties.Resources.Gost31369CompressFactor, "R"),
                new Cell(GetAverageValue("CompressFactor"), roundFormat),
                new Cell(GetRepeatability("CompressFactor"), roundFormat),
            };
            if (isIso)
            {
                molNumberFraction.AddCell(new Cell(GetAverageValue("UnMolarMass"), roundFormat));
                molNumberFraction.AddCell(new Cell("", "R"));
                gostCompressFactor.AddCell(new Cell(GetAverageValue("UnCompressFactor"), roundFormat));
                gostCompressFactor.AddCell(new Cell("", "R"));
            }
            subSection.Table.Add(molNumberFraction);
            subSection.Table.Add(gostCompressFactor);

            // Rows for each energy unit come in the order the units are stored.
            foreach (var energyMeasure in energyResources)
            {
                double factor = 1.0;
                // Molar and mass heat rows prefix the unit with kilo; volume rows below use mega.
                // The factor is chosen by comparing the prefixed text with the calorie and
                // watt-hour resources, and stays 1.0 when neither matches.
                var measure = energyMeasure.Replace("Дж", "кДж").Replace("J", "kJ");
                if (measure == Properties.Resources.Gost31369EnergyCalorie)
                    factor = 0.2388459;
                if (measure == Properties.Resources.Gost31369EnergyCalorieWattHour)
                    factor = 0.27777778;
                var highCombustionHeatMolar = new Cells
                {
                    new Cell(string.Format(Properties.Resources.Gost31369HighCombustionHeatMolar, measure), "R"),
                    new Cell(GetAverageValue("HighCombustionHeatMolar", factor), roundFormat),
                    new Cell(GetRepeatability("HighCombustionHeatMolar", factor), roundFormat)
                };
                var lowCombustionHeatMolar = new Cells
                {
                    new Cell(string.Format(Properties.Resources.Gost31369LowCombustionHeatMolar, measure), "R"),
                    new Cell(GetAverageValue("LowCombustionHeatMolar", factor), roundFormat),
                    new Cell(GetRepeatability("LowCombustionHeatMolar", factor), roundFormat),
                };
                var highCombustionHeatMass = new Cells
                {
                    new Cell(string.Format(Properties.Resources.Gost31369HighCombustionHeatMass, measure), "R"),
                    new Cell(GetAverageValue("HighCombustionHeatMass", factor), roundFormat),
                    new Cell(GetRepeatability("HighCombustionHeatMass", factor), roundFormat),
                };
                var lowCombustionHeatMass = new Cells
                {
                    new Cell(string.Format(Properties.Resources.Gost31369LowCombustionHeatMass, measure), "R"),
                    new Cell(GetAverageValue("LowCombustionHeatMass", factor), roundFormat),
                    new Cell(GetRepeatability("LowCombustionHeatMass", factor), roundFormat),
                };
                // Uncertainty cells are scaled by the same energy factor; mass heats get an empty
                // second cell.
                if (isIso)
                {
                    highCombustionHeatMolar.AddCell(new Cell(GetAverageValue("UnHighCombustionHeatMolar", factor), roundFormat));
                    highCombustionHeatMolar.AddCell(new Cell(GetAverageValue("UnrHighCombustionHeatMolar", factor), roundFormat));
                    lowCombustionHeatMolar.AddCell(new Cell(GetAverageValue("UnLowCombustionHeatMolar", factor), roundFormat));
                    lowCombustionHeatMolar.AddCell(new Cell(GetAverageValue("UnrLowCombustionHeatMolar", factor), roundFormat));

                    highCombustionHeatMass.AddCell(new Cell(GetAverageValue("UnHighCombustionHeatMass", factor), roundFormat));
                    highCombustionHeatMass.AddCell(new Cell("", "R"));
                    lowCombustionHeatMass.AddCell(new Cell(GetAverageValue("UnLowCombustionHeatMass", factor), roundFormat));
                    lowCombustionHeatMass.AddCell(new Cell("", "R"));
                }
                subSection.Table.Add(highCombustionHeatMolar);
                subSection.Table.Add(lowCombustionHeatMolar);
                subSection.Table.Add(highCombustionHeatMass);
                subSection.Table.Add(lowCombustionHeatMass);
            }

            // Heading row for the ideal-gas block, padded with empty cells to the column count.
            var idealSection = new Cells
            {
                new Cell(Properties.Resources.CommonIdealGas, CellStyle.Unvisible, "R"),
                new Cell("", "R"),
                new Cell("", "R"),
            };

            // The heading padding grows by the two uncertainty columns so the row matches the
            // others.
            if (isIso)
            {
                idealSection.AddCell(new Cell("", "R"));
                idealSection.AddCell(new Cell("", "R"));
            }

            subSection.Table.Add(idealSection);
            foreach (var energyMeasure in energyResources)
            {
                double factor = 1.0;
                var measure = energyMeasure.Replace("Дж", "МДж").Replace("J", "MJ");
                if (measure == Properties.Resources.Gost31369EnergyCalorie)
                    factor = 0.2388459;
                if (measure == Properties.Resources.Gost31369EnergyCalorieWattHour)
                    factor = 0.27777778;

                var highCombustionHeatVolume = new Cells
                {
                    new Cell(string.Format(Properties.Resources.Gost31369HighCombustionHeatVolume, measure), "R"),
                    new Cell(GetAverageValue("HighCombustionHeatVolumeIdeal", factor), roundFormat),
                    new Cell(GetRepeatability("HighCombustionHeatVolumeIdeal", factor), roundFormat)
                };
                var lowCombustionHeatVolume = new Cells
                {
                    new Cell(string.Format(Properties.Resources.Gost31369LowCombustionHeatVolume, measure), "R"),
                    new Cell(GetAverageValue("LowCombustionHeatVolumeIdeal", factor), roundFormat),
                    new Cell(GetRepeatability("LowCombustionHeatVolumeIdeal", factor), roundFormat)
                };
                if (isIso)
                {
                    highCombustionHeatVolume.AddCell(new Cell(GetAverageValue("UnHighCombustionHeatVolumeIdeal", factor), roundFormat));
                    highCombustionHeatVolume.AddCell(new Cell(GetAverageValue("UnrHighCombustionHeatVolumeIdeal", factor), roundFormat));
                    lowCombustionHeatVolume.AddCell(new Cell(GetAverageValue("UnLowCombustionHeatVolumeIdeal", factor), roundFormat));
                    lowCombustionHeatVolume.AddCell(new Cell(GetAverageValue("UnrLowCombustionHeatVolumeIdeal", factor), roundFormat));
                }
                subSection.Table.Add(highCombustionHeatVolume);
                subSection.Table.Add(lowCombustionHeatVolume);
            }

            var densityRelIdeal = new Cells
            {
                new Cell(Properties.Resources.Gost31369DensityRel, "R"),
                new Cell(GetAverageValue("DensityRelIdeal"), roundFormat),
                new Cell(GetRepeatability("DensityRelIdeal"), roundFormat)
            };
            var densityAbsIdeal = new Cells
            {
                new Cell(Properties.Resources.Gost31369DensityAbs, "R"),
                new Cell(GetAverageValue("DensityAbsIdeal"), roundFormat),
                new Cell(GetRepeatability("DensityAbsIdeal"), roundFormat)
            };
            var wobbeIdeal = new Cells
            {
                new Cell(Properties.Resources.Gost31369Wobbe, "R"),
                new Cell(GetAverageValue("WobbeIdeal"), roundFormat),
                new Cell(GetRepeatability("WobbeIdeal"), roundFormat)
            };
            if (isIso)
            {
                densityRelIdeal.AddCell(new Cell(GetAverageValue("UnDensityRelIdeal"), roundFormat));
                densityRelIdeal.AddCell(new Cell("", "R"));
                densityAbsIdeal.AddCell(new Cell(GetAverageValue("UnDensityAbsIdeal"), roundFormat));
                densityAbsIdeal.AddCell(new Cell(GetAverageValue("UnrDensityAbsIdeal"), roundFormat));
                wobbeIdeal.AddCell(new Cell(GetAverageValue("UnWobbeIdeal"), roundFormat));
                wobbeIdeal.AddCell(new Cell("", "R"));
            }

            subSection.Table.Add(densityRelIdeal);
            subSection.Table.Add(densityAbsIdeal);
            subSection.Table.Add(wobbeIdeal);

            var realSection = new Cells
            {
                new Cell(Properties.Resources.CommonRealGas, CellStyle.Unvisible, "R"),
                new Cell("", "R"),
                new Cell("", "R"),
            };
            if (isIso)
            {
                realSection.AddCell(new Cell("", "R"));
                realSection.AddCell(new Cell("", "R"));
            }
            subSection.Table.Add(realSection);

            // Real-gas volume heats repeat the ideal loop, using the real values.
            foreach (var energyMeasure in energyResources)
            {
                double factor = 1.0;
                var measure = energyMeasure.Replace("Дж", "МДж").Replace("J", "MJ");
                if (measure == Properties.Resources.Gost31369EnergyCalorie)
                    factor = 0.2388459;
                if (measure == Properties.Resources.Gost31369EnergyCalorieWattHour)
                    factor = 0.27777778;

                var highCombustionHeatVolume = new Cells
                {
                    new Cell(string.Format(Properties.Resources.Gost31369HighCombustionHeatVolume, measure), "R"),
                    new Cell(GetAverageValue("HighCombustionHeatVolumeReal", factor), roundFormat),
                    new Cell(GetRepeatability("HighCombustionHeatVolumeReal", factor), roundFormat)
                };
                var lowCombustionHeatVolume = new Cells
                {
                    new Cell(string.Format(Properties.Resources.Gost31369LowCombustionHeatVolume, measure), "R"),
                    new Cell(GetAverageValue("LowCombustionHeatVolumeReal", factor), roundFormat),
                    new Cell(GetRepeatability("LowCombustionHeatVolumeReal", factor), roundFormat)
                };
                if (isIso)
                {
                    highCombustionHeatVolume.AddCell(new Cell(GetAverageValue("UnHighCombustionHeatVolumeReal", factor), roundFormat));
                    highCombustionHeatVolume.AddCell(new Cell(GetAverageValue("UnrHighCombustionHeatVolumeReal", factor), roundFormat));
                    lowCombustionHeatVolume.AddCell(new Cell(GetAverageValue("UnLowCombustionHeatVolumeReal", factor), roundFormat));
                    lowCombustionHeatVolume.AddCell(new Cell(GetAverageValue("UnrLowCombustionHeatVolumeReal", factor), roundFormat));
                }
                subSection.Table.Add(highCombustionHeatVolume);
                subSection.Table.Add(lowCombustionHeatVolume);
            }

            var densityRelReal = new Cells
            {
                new Cell(Properties.Resources.Gost31369DensityRel, "R"),
                new Cell(GetAverageValue("DensityRelReal"), roundFormat),
                new Cell(GetRepeatability("DensityRelReal"), roundFormat)
            };
            var densityAbsReal = new Cells
            {
                new Cell(Properties.Resources.Gost31369DensityAbs, "R"),
                new Cell(GetAverageValue("DensityAbsReal"), roundFormat),
                new Cell(GetRepeatability("DensityAbsReal"), roundFormat)
            };
            var wobbeReal = new Cells
            {
                new Cell(Properties.Resources.Gost31369Wobbe, "R"),
                new Cell(GetAverageValue("WobbeReal"), roundFormat),
                new Cell(GetRepeatability("WobbeReal"), roundFormat)
            };
            if (isIso)
            {
                densityRelReal.AddCell(new Cell(GetAverageValue("UnDensityRelReal"), roundFormat));
                densityRelReal.AddCell(new Cell("", "R"));
                densityAbsReal.AddCell(new Cell(GetAverageValue("UnDensityAbsReal"), roundFormat));
                densityAbsReal.AddCell(new Cell(GetAverageValue("UnrDensityAbsReal"), roundFormat));
                wobbeReal.AddCell(new Cell(GetAverageValue("UnWobbeReal"), roundFormat));
                wobbeReal.AddCell(new Cell("", "R"));
            }

            subSection.Table.Add(densityRelReal);
            subSection.Table.Add(densityAbsReal);
            subSection.Table.Add(wobbeReal);

            // Error extras whose key contains this calculation's name are listed under the table.
            foreach (var extra in data.Extras.Where(e => e.Group == ErrorsFromOtherCalc && e.Key.Contains(_calcName)))
            {
                subSection.Messages.AddCellError(extra.Value.ToString());
            }

            return subSection;
        }

        /// <summary>
        /// In averaging mode, returns the averaged result's property; otherwise returns the mean
        /// over results whose value is not NaN. Either way the value is multiplied by the unit
        /// factor. Any exception, including an empty sequence after filtering, returns NaN.
        /// </summary>
        private static double GetAverageValue(string key, double unitFactor = 1.0)
        {
            try
            {
                var value = _isCalcAverage
                    ? (double)CommonClasses.Common.GetValue(_avgResults, key)
                    : _allResults.Where(r => !double.IsNaN((double)CommonClasses.Common.GetValue(r, key)))
                      .Average(r => (double)CommonClasses.Common.GetValue(r, key));
                return value * unitFactor;
            }
            catch
            {
                return double.NaN;
            }
            
        }

        /// <summary>
        /// Returns twice the square root of 2 × the sum of squared deviations over n − 1, times the
        /// unit factor. Example: values 10 and 12 give mean 11, sum 2, √(4 / 1) = 2, result 4. n
        /// counts every result, NaN ones included; with one result the division is 0/0 and NaN
        /// comes back.
        /// </summary>
        private static double GetRepeatability(string key, double unitFactor = 1.0)
        {
            try
            {
                var n = _allResults.Count;
                var avgResult = _allResults.Where(r => !double.IsNaN((double)CommonClasses.Common.GetValue(r, key)))
                    .Average(r => (double)CommonClasses.Common.GetValue(r, key));
                var sum = _allResults.Where(r => !double.IsNaN((double)CommonClasses.Common.GetValue(r, key)))
                    .Sum(r => Math.Pow(avgResult - (double)CommonClasses.Common.GetValue(r, key), 2.0));
                return unitFactor * 2.0 * Math.Pow(2.0 * sum / (n - 1), 0.5);
            }
            catch
            {
                return double.NaN;
            }
        }
        /// <summary>
        /// Linear uncertainty Uk × conc + Ub, used inside the open range (Min, Max) and, in
        /// approximation mode, everywhere. Otherwise the nearer bound replaces conc, and a tie
        /// takes Max. Example with the ethane row (Min 0.001, Max 15): 20 clamps to 0.04 × 15 +
        /// 0.00026 = 0.60026.
        /// </summary>
        private static double GetUncertainty(Gost31369UncertaintyOutOfRange uncertaintyOutOfRange, 
            UncertaintyData refData, double conc)
        {
                double retValue;

                if ((conc > refData.Min && conc < refData.Max) 
                    || (uncertaintyOutOfRange == Gost31369UncertaintyOutOfRange.Approximation)
                    )
                {
                    retValue = refData.Uk * conc + refData.Ub;
                }
                else
                {
                    if (Math.Abs(conc - refData.Min) < Math.Abs(conc - refData.Max))
                    {
                        retValue = refData.Uk * refData.Min + refData.Ub;
                    }
                    else
                    {
                        retValue = refData.Uk * refData.Max + refData.Ub;
                    }
                }

                return retValue;
        }

        #endregion
    }
}
