/*
 * Turns component concentrations into gas properties with uncertainties (molar mass, compression
 * factor, heats of combustion, densities and Wobbe indices) and lays them out as a report section.
 * GetReportSection drives the run. It gathers peaks from chromatogram areas, an imported workbook
 * or another calculation, rescales units and coverage factors, and converts mass or volume input
 * to molar proportions. It then renormalizes and hands the peaks to the Gost31369_2021ex helpers
 * for correlation matrices, components and parameters. The static _calcName is set at the start of
 * that run and read by the settings helpers, so they must run after it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Welnovel.Analytic31.Combine.Base;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;
using Welnovel.Reference;
using Process = System.Diagnostics.Process;
using TabRow = Welnovel.Reference.Helpers.TabRow;
using OfficeOpenXml;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.ReportHelper;
namespace Welnovel.Analytic31.Combine.Calculations
{
    /// <summary>
    /// All members are static, so one instance of the calculation's state (the current calculation
    /// name) is shared by every caller.
    /// </summary>
    public class Gost31369_2021
    {
        /// <summary>
        /// Serves as the report section id and as the key for reference lookups. DefaultSettings
        /// also lists Iso6976 in Ids next to it.
        /// </summary>
        public const string Id = "Gost31369_2021";
        /// <summary>
        /// Expected hash that is checked together with DllName in GetReportSection. A mismatch ends
        /// the run with only the error message.
        /// </summary>
        public const string HashSigned =  "8fc9f1b0984c50c24f510c8bf9b87f1b";
        public const string DllName = "Welnovel.Analytic31.Gost31369_2021.dll";
        public const string ComponentToken = "Gost31371ComponentToken";
        public const string Iso6976 = "Iso6976_2016";
        /// <summary>
        /// Used here only as the row label for the air molar mass in the test workbook's Settings
        /// sheet.
        /// </summary>
        public const string Mair = "Mair";

        /// <summary>
        /// Parameter names that are read back by name through CombineBase.GetValue under the
        /// current _calcName, each with a fallback value given at the read.
        /// </summary>
        private const string ConcUnitKey = "Gost31369TypeOfConcentrationUnit";
        private const string UseRoundedData = "Gost31369UseRoundedData";
        private const string InputDataRounding = "Gost31369InputDataRounding";
        private const string MeteringTemperatureKey = "Gost31369MeasurementTemperature";
        private const string StandardPressure = "Gost31369StandardPressure";
        private const string ShowIdealGasParams = "Gost31369ShowIdealGasParams";
        private const string ParamsRounding = "Gost31369ParamsRounding";
        /// <summary>
        /// The confidence probability chosen under this key becomes the coverage factor k in
        /// GetCoefficientProbability, which is then used to scale every uncertainty in the run.
        /// </summary>
        private const string ConfidenceProbability = "CommonConfidenceProbability";
        private const string Gost31369CorrelationMatrixKey = "Gost31369CorrelationMatrix";
        private const string AdditionalCalcs = "Gost31369AdditionalCalcs";

        /// <summary>
        /// Appended to _calcName to form the key of the warning note raised when the input data is
        /// not homogeneous.
        /// </summary>
        private const string HomogeneityError = "HomogeneityError";
        private const string MainConcentrationError = "MainConcentrationError";

        /// <summary>
        /// Names of reference tables. Atoms and Enthalpy rows are read as name or temperature, then
        /// value, then uncertainty. Constants rows are searched for a cell holding the constant's
        /// name.
        /// </summary>
        private const string Atoms = "Atoms";
        private const string Constants = "Constants";
        private const string Enthalpy = "Enthalpy";

        /// <summary>
        /// Compared with Gost31369Settings.ExtCalc in PhysicalParameters2Report. Any value other
        /// than None adds the extra heat and Wobbe rows, and only English also adds the extra molar
        /// mass and density rows.
        /// </summary>
        private const string None = "None";
        private const string English = "English";

        /// <summary>
        /// OtherCalcUExt is the peak extra that carries an expanded uncertainty supplied by the
        /// source calculation. Errors is the property name looked up by reflection on that
        /// calculation's result.
        /// </summary>
        private const string OtherCalcUExtConst = "OtherCalcUExt";
        private const string ErrorsFromOtherCalc = "Errors";

        /// <summary>
        /// Appended to _calcName to form the key of the error note added when the source
        /// calculation reports errors.
        /// </summary>
        private const string IncorrectInputData = "IncorrectInputData";

        private static Extras _results = new Extras();
        /// <summary>
        /// Set at the top of GetReportSection and read by GetSettings, GetCoefficientProbability,
        /// NormalizedConc and the temperature helpers. Calling any of them earlier reads whatever
        /// name was left from the previous run.
        /// </summary>
        private static string _calcName;

        public static CalculationSettings DefaultSettings()
        {
            // Builds the parameter set at version 6. It has a locked reference and input source,
            // molar concentrations in percent, F4 input rounding, 25 °C combustion and 20 °C
            // metering temperatures, and a standard pressure of 101.325 kPa limited to 90..110. It
            // also sets the ideal-gas table on, the confidence level P9545 (k = 2), no additional
            // calculations and a single correlation matrix.
            var settings = new CalculationSettings
                {
                    Id = Id,
                    Ids = new[] {Id, Iso6976},
                    Version = 6,
                    IsActive = true,
                    IsEnabled = true,
                    Parameters = new ObservableCollection<Parameter>
                        {
                            new Parameter
                                {
                                    // The input-source default is the chromatogram menu entry, and
                                    // GetReportSection compares against that same resource string
                                    // to decide between chromatogram or import data and another
                                    // calculation's output.
                                    Name = "CommonReference",
                                    IsLock = true,
                                    Action = ActionId.Reference,
                                    Value = Properties.Resources.CommonEmbedded
                                },
                            new Parameter
                                {
                                    Name = "CommonInputDataFromCalc",
                                    Value = Properties.Resources.MenuChromatograms,
                                    Action = ActionId.AnyPrpcessingResult,
                                    IsLock = true
                                },
                            new Parameter {Name = "CommonConcType", Value = ConcType.Molar},
                            new Parameter {Name = ConcUnitKey, Value = Gost31369ConcUnit.Percents},
                            new Parameter
                                {
                                    Name = InputDataRounding,
                                    Value = "F4",
                                    Action = ActionId.Rounding,
                                    IsLock = true
                                },
                            new Parameter
                                {
                                    Name = "CommonCombustionTemperature",
                                    Value = Gost31369CombustionTemperature.C25
                                },
                            new Parameter
                                {
                                    Name = MeteringTemperatureKey,
                                    Value = Gost31369MeasurementTemperature.C20
                                },
                            new Parameter {Name = StandardPressure, Value = 101.325, Min = 90.0, Max = 110.0},
                            new Parameter {Name = ShowIdealGasParams, Value = true},
                            new Parameter { Name = ParamsRounding, Value = Gost31369ParamsRounding.ByUncertG2},
                            new Parameter {Name = ConfidenceProbability, Value = Probability31369.P9545},
                            new Parameter {Name = AdditionalCalcs, Value = Gost31369AdditionalCalcs.None},
                            new Parameter { Name = Gost31369CorrelationMatrixKey, Value = Gost31369CorrelationMatrix.Single},
                            new Parameter
                                {
                                    Name = "CommonNewPdfPage",
                                    Value = true
                                },
                        }
                };
            return settings;
        }

        /// <summary>
        /// Runs the whole calculation once and returns its report section. On the way it adds a
        /// result object and the percent-scaled peaks to data, and it may rewrite the stored
        /// correlation-matrix parameter and save a history line.
        /// </summary>
        public static ReportSection GetReportSection(CombineData data, CombineSettings settings, string calcName)
        {
            // A failed hash check stops the run before any input is read, and only the error
            // message is returned.
            var md5Hash = CombineHelper.Md5Hash(DllName, HashSigned);
            // Must be assigned before any helper that reads settings by calculation name is called
            // below.
            _calcName = calcName;
            // The skeleton already holds one subsection with an empty message list, so a hash
            // error can be written into it without further setup.
            var section = new ReportSection
            {
                Id = Id,
                Name = CombineHelper.GetName(_calcName),
                IsNewPdfPage = CombineBase.IsNewPage(settings.Calculations, _calcName),
                SubSections = new List<ReportSubSection>
                    {
                        new ReportSubSection
                            {
                                Messages = new Cells()
                            }
                    },
                Messages = new Cells()
            };
            if (!md5Hash.Key)
            {
                // The null-conditional chain means that, without a first subsection, the error is
                // dropped instead of throwing.
                section.SubSections?.FirstOrDefault()?.Messages.AddCellError(md5Hash.Value.Value?.ToString());
                return section;
            }

            // With no stored value the name is empty, which does not equal the chromatogram menu
            // entry, so the run is then treated as reading another calculation's output.
            var inputDataName = CombineBase.GetValue(settings.Calculations, _calcName, "CommonInputDataFromCalc", "");
            var isDataFromChromauarefyArea = inputDataName == Properties.Resources.MenuChromatograms;
            // Both import flags count only when the input source is the chromatogram menu entry.
            // An import marker left behind for a different source is ignored.
            var isXlsxImported =
                data.Extras.Any(e => e.Key == "DataPreparationXlsxImported") && isDataFromChromauarefyArea;
            var isXlsxOpenInAnotherApp =
                data.Extras.Any(e => e.Key == "DataPreparationXlsxOpenInAnotherApp") && isDataFromChromauarefyArea;
            // Nothing is computed unless a chromatogram is selected or an import is present, and
            // an import that is open in another application counts as absent.
            if ((data.Package.Chromatogram.Number == 0 && !isXlsxImported) || isXlsxOpenInAnotherApp)
            {
                return section.ReturnEmptySection(Properties.Resources.NotSelectedChromatograms);
            }
            // The reference package chosen in this calculation's settings supplies enthalpy, atom
            // masses, unit conversion and the per-component factors used later.
            var reference = CombineHelper.GetReference(settings.Calculations, Id, _calcName);
            var gost31369Settings = GetSettings(data, settings, reference, inputDataName);
            // The result object is created before the peaks are prepared so that warnings about
            // the input can be appended to it on the way.
            var result = new Gost31369Result21(data, settings, _calcName, gost31369Settings);
            // Renormalization is on by default when the extra is absent. The branches below may
            // force it on or off.
            var isNeedRecalc = data.Extras.GetExtraValue("recalc_conc_Norm", true);
            var allPeaks = new List<PeakWrapper>();
            var concType = CombineBase.GetValue(settings.Calculations, _calcName, "CommonConcType", ConcType.Molar);
            var concUnit =
                CombineBase.GetValue(settings.Calculations, _calcName, ConcUnitKey, Gost31369ConcUnit.Percents);
            var isChangeQGases100 = false;
            // Computed once here for the rescaling steps. NormalizedConc and PreparationResult ask
            // for it again from the same setting.
            var coefficientProbability = GetCoefficientProbability(settings);
            if (isXlsxImported)
            {
                allPeaks = data.AllPeaks;
                isChangeQGases100 = true;
                // Imported values are scaled to fractions only when no renormalization follows.
                // With recalculation, NormalizationInputConc works on the values as they are.
                var unitConvertTo = concUnit == Gost31369ConcUnit.Percents && !isNeedRecalc ? 0.01 : 1;
                // Each imported peak's concentration fields are replaced from its normalized
                // extras, and only the field family that matches the chosen concentration type is
                // replaced.
                foreach (var peakWrapper in allPeaks)
                {
                    // A missing conc_Norm or uncert_Norm extra gives NaN, and that NaN carries
                    // through every sum computed later.
                    var con = peakWrapper.Extras.GetExtraValue("conc_Norm", double.NaN) * unitConvertTo;
                    var unc = peakWrapper.Extras.GetExtraValue("uncert_Norm", double.NaN) * unitConvertTo;
                    // Two separate objects are built even though they hold the same numbers. The
                    // later in-place divisions of ConcMolar.Delta and ConcMolar2.Delta would
                    // otherwise hit one object twice and divide it by k squared.
                    var concDelta = new DeltaValue {Value = con, Delta = unc};
                    var conc2Delta = new DeltaValue {Value = con, Delta = unc};
                    // The three checks are independent, so a concentration type outside these
                    // three leaves all fields of the peak as they were.
                    if (concType == ConcType.Mass)
                    {
                        peakWrapper.ConcMass = concDelta;
                        peakWrapper.ConcMass2 = conc2Delta;
                    }
                    if (concType == ConcType.Molar)
                    {
                        peakWrapper.ConcMolar = concDelta;
                        peakWrapper.ConcMolar2 = conc2Delta;
                    }
                    if (concType == ConcType.Volume)
                    {
                        peakWrapper.ConcVolume = concDelta;
                        peakWrapper.ConcVolume2 = conc2Delta;
                    }
                }
            }
            else
            {
                bool isXlsxImportedFlag;
                // Reads the output of the calculation named by the input source. The out flag is
                // filled but not used here.
                allPeaks = CombineHelper.GetInputData(data, inputDataName, out isXlsxImportedFlag);
                if (allPeaks == null || allPeaks.Count < 1)
                {
                    // When the named calculation produces no data, the chromatogram results are
                    // used instead, and they are always renormalized.
                    allPeaks = DataPreparation.GetAllPeaks(data, settings, ChromFilter.Result);
                    // The message is shown only when the user chose another calculation as the
                    // source. Falling back from the chromatogram source itself is silent.
                    if (!isDataFromChromauarefyArea)
                    {
                        section.Messages.AddCell(string.Format(Properties.Resources.MessageErrorGetInputData,
                            inputDataName));
                    }
                    isChangeQGases100 = true;
                    isNeedRecalc = true;
                }
                else
                {
                    // The display name is turned into the resource key under which the source
                    // calculation stored its result.
                    var sourceCalcName = CombineHelper.GetResourceKey(inputDataName);
                    var dictElem =
                        data.Results.FirstOrDefault(r => r.Key == sourceCalcName);
                    // When no result matches, FirstOrDefault yields a default pair whose Value is
                    // null, and the error check below is skipped.
                    var resultSourceCalc = dictElem.Value;
                    // The Errors property is first looked up by reflection, so a result type
                    // without it never reaches the GetValue call.
                    if (resultSourceCalc != null &&
                        resultSourceCalc.GetType().GetProperty(ErrorsFromOtherCalc) != null)
                    {
                        var errors = resultSourceCalc.GetValue(ErrorsFromOtherCalc) as Extras;
                        if (errors != null && errors.Count > 0)
                        {
                            // The note is keyed by this calculation's name, so each run adds the
                            // same key. The warning text also goes into the result object.
                            data.Extras.Add(new Extra
                                {
                                    Group = NoteType.Error.ToString(),
                                    Key = _calcName + IncorrectInputData,
                                    Value =
                                        new Cell(
                                            Properties.Resources.Gost31369IncorrectInputData,
                                            CellStyle.BoldRed)
                                });
                            result.Warnings.AppendLine(
                                Properties.Resources.Gost31369IncorrectInputData);
                        }
                    }
                    // Data from another calculation is taken as already normalized and already
                    // rescaled. It skips both the renormalization and the later division by k.
                    isChangeQGases100 = false;
                    isNeedRecalc = false;
                    // Percents are converted to fractions here, but the loop further down also
                    // divides Conc and Conc2 by 100 for percents. Those two steps act on different
                    // fields: this one on the ConcMolar values, the later one on Conc and Conc2.
                    var unitConvertTo = concUnit == Gost31369ConcUnit.Percents ? 0.01 : 1.0;
                    var isUnc = allPeaks.Any(p => CombineHelper.IsExtraExist(p.Extras, OtherCalcUExtConst));
                    // When any peak carries an extended uncertainty from the source calculation,
                    // the deltas are left on their own scale. Otherwise they are divided by the
                    // coverage factor, so that an expanded uncertainty becomes a standard one.
                    double coeff = isUnc ? 1.0 : 1.0 / coefficientProbability;
                    foreach (var p in allPeaks)
                    {
                        // Conc.Delta is multiplied by 2*coeff while Conc2.Delta is multiplied by
                        // coeff only, so the two uncertainties differ by a factor of 2 from this
                        // point on.
                        p.Conc.Delta *= 2 * coeff;
                        p.Conc2.Delta *= coeff;
                        // The new value is always built from ConcMolar, even when the stored type
                        // is mass or volume. Example: ConcMolar 95 with delta 0.2 in percent, k =
                        // 2 and no supplied uncertainty gives value 0.95 and delta 0.2·0.01·0.5·2
                        // = 0.002.
                        var concDelta = new DeltaValue
                        {
                            Value = p.ConcMolar.Value * unitConvertTo,
                            Delta = p.ConcMolar.Delta * unitConvertTo * coeff * 2d
                        };
                        // The second set keeps the single factor coeff. With the numbers above its
                        // delta is 0.001, half the delta of the first set.
                        var conc2Delta = new DeltaValue
                        {
                            Value = p.ConcMolar2.Value * unitConvertTo,
                            Delta = p.ConcMolar2.Delta * unitConvertTo * coeff
                        };
                        if (concType == ConcType.Mass)
                        {
                            p.ConcMass = concDelta;
                            p.ConcMass2 = conc2Delta;
                        }
                        if (concType == ConcType.Molar)
                        {
                            p.ConcMolar = concDelta;
                            p.ConcMolar2 = conc2Delta;
                        }
                        if (concType == ConcType.Volume)
                        {
                            p.ConcVolume = concDelta;
                            p.ConcVolume2 = conc2Delta;
                        }
                    }
                }
            }
            // Applies to every branch. Example: Conc 95.0 with delta 0.2 becomes 0.95 with delta
            // 0.002, and the same happens to Conc2.
            if (concUnit == Gost31369ConcUnit.Percents)
            {
                foreach (var peakWrapper in allPeaks)
                {
                    peakWrapper.Conc.Value /= 100.0;
                    peakWrapper.Conc.Delta /= 100.0;
                    peakWrapper.Conc2.Value /= 100.0;
                    peakWrapper.Conc2.Delta /= 100.0;
                }
            }
            // Only data that came from chromatogram areas or an import is divided by the coverage
            // factor here. Data taken from another calculation was already rescaled in the branch
            // above.
            if (isChangeQGases100)
            {
                // Example with k = 2: a delta of 0.02 becomes 0.01. Only the concentration fields
                // of the chosen type are touched, and null fields are skipped.
                foreach (var p in allPeaks)
                {
                    if (p.Conc != null)
                    {
                        p.Conc.Delta /= coefficientProbability;
                    }
                    if (p.Conc2 != null)
                    {
                        p.Conc2.Delta /= coefficientProbability;
                    }
                    if (concType == ConcType.Molar)
                    {
                        if (p.ConcMolar != null)
                        {
                            p.ConcMolar.Delta /= coefficientProbability;
                        }
                        if (p.ConcMolar2 != null)
                        {
                            p.ConcMolar2.Delta /= coefficientProbability;
                        }
                    }
                    if (concType == ConcType.Mass)
                    {
                        if (p.ConcMass != null)
                        {
                            p.ConcMass.Delta /= coefficientProbability;
                        }
                        if (p.ConcMass2 != null)
                        {
                            p.ConcMass2.Delta /= coefficientProbability;
                        }
                    }
                    if (concType == ConcType.Volume)
                    {
                        if (p.ConcVolume != null)
                        {
                            p.ConcVolume.Delta /= coefficientProbability;
                        }
                        if (p.ConcVolume2 != null)
                        {
                            p.ConcVolume2.Delta /= coefficientProbability;
                        }
                    }
                }
            }
            // When zero components are to be shown, nothing is removed.
            if (!DataPreparation.IsOutputNullComponents)
            {
                foreach (var group in allPeaks.GroupBy(p => p.Name))
                {
                    // A name is dropped only when every one of its peaks has a value of zero or
                    // less. Removing entries from the list while iterating its groups works
                    // because GroupBy has already buffered the source.
                    if (!allPeaks.Where(p => p.Name == group.Key).Any(p => p.Conc.Value > 0))
                    {
                        allPeaks.RemoveAll(p => p.Name == group.Key);
                    }
                }
            }
            // Records whether the matrix mode was changed automatically, so a notice can be added
            // to the report further down.
            var isChangedCorrelationMatrixType = false;
            // The check is made only when a full matrix was requested and no main component is
            // computed by difference.
            if (!gost31369Settings.IsSingleCorrelationMatrix && !gost31369Settings.IsMethaneByDifference)
            {
                // One Conc2 value is taken per name, from the first peak with that name. Negative
                // values count as zero. Example: 0.9 and 0.1 give exactly 1.0, and the switch
                // follows.
                var sumX_x = 0.0;
                foreach (var group in allPeaks.GroupBy(p => p.Name))
                {
                    var peak = allPeaks.FirstOrDefault(p => p.Name == group.Key);
                    if (peak != null)
                    {
                        sumX_x += peak.Conc2.Value > 0 ? peak.Conc2.Value : 0.0;
                    }
                }
                // When the positive Conc2 values already sum to 1, a full correlation matrix adds
                // nothing. The mode is switched to single and that choice is also written back
                // into the stored parameter, so it persists for later runs.
                if (sumX_x.IsEqual(1.0, 1e-6))
                {
                    gost31369Settings.IsSingleCorrelationMatrix = true;
                    isChangedCorrelationMatrixType = true;
                    // This throws if the calculation or its parameter cannot be found by name.
                    var param = settings.Calculations.FirstOrDefault(c => c.Name == _calcName)
                        .Parameters.FirstOrDefault(p => p.Name == Gost31369CorrelationMatrixKey);
                    param.Value = Gost31369CorrelationMatrix.Single;
                    param.EnumString = "Gost31369CorrelationMatrix_Single";
                }
            }
            // These reference properties are copied onto the peaks. The molar-mass,
            // compression-factor, summation-factor and heat-of-combustion lookups below depend on
            // them being present.
            var arr =
                new[]
                    {
                        nameof(IComponent.Formula), nameof(IComponent.CarbonAtomsNumber),
                        nameof(IComponent.MolarMass),
                        nameof(IComponent.Temperatures2CompressFactors),
                        nameof(IComponent.Temperatures2SumFactors),
                        nameof(IComponent.Temperatures2HighCombustionHeats)
                    };
            CombineHelper.GetReferenceData(data, settings.Calculations, Id, _calcName, arr, allPeaks);
            // When no InputData result exists, the default object supplied here is used. It is
            // built with the flags true and false.
            var inputResults = data.GetResultByCalcName("InputData", new InputDataResult(true, false));
            // A warning note is added for inhomogeneous input, but the calculation goes on.
            if (!inputResults.IsHomogeneity)
            {
                CombineBase.AddNote(data, NoteType.Warning, _calcName + HomogeneityError,
                    Properties.Resources.Gost3369Homogeneity);
            }
            // CalcConc2 has to run before normalization, because the normalization step reads the
            // Conc2 values that CalcConc2 fills.
            if (isNeedRecalc)
            {
                Gost31369_2021ex.CalcConc2(allPeaks);
                Gost31369_2021ex.NormalizationInputConc(allPeaks, gost31369Settings);
            }
            // Runs on every path, after the optional renormalization and before any mass or volume
            // conversion.
            Gost31369_2021ex.GetMassVolumeConc(allPeaks, gost31369Settings, Id);
            // For mass or volume input, each value is divided by the molar mass or by Z to turn it
            // into a molar proportion, and the set is renormalized afterwards. Each group shares
            // one Conc2 value, which is computed from the group's first peak.
            if (concType != ConcType.Molar)
            {
                // The grouping is evaluated lazily, so it sees the peak list as it stands when one
                // of the branches below enumerates it.
                var peakGroups = allPeaks.GroupBy(p => p.Name);
                if (concType == ConcType.Mass)
                {
                    foreach (var group in peakGroups)
                    {
                        var peaks = allPeaks.Where(p => p.Name == group.Key);
                        if (peaks.Count() >= 1)
                        {
                            var peak = peaks.FirstOrDefault();
                            if (peak != null)
                            {
                                // Air gets a molar-mass uncertainty of its own. Every other
                                // component has its uncertainty built from the atom molar masses
                                // in the reference.
                                var massUncertainty = gost31369Settings.Reference.IsRefSynonim(group.Key, "air")
                                    ? MolarMassUncertainty.GetAirMolarMassUncertainty(peak, Id, gost31369Settings)
                                    : new MolarMassUncertainty(peak, Id, gost31369Settings.AtomMolarMass);
                                // uDm is the squared relative uncertainty of M. Example: M =
                                // 16.043 with u = 0.0008 gives (0.0008/16.043)^2 ≈ 2.49e-9.
                                var m = massUncertainty.MolarMass.Value;
                                var uDm = Math.Pow(massUncertainty.MolarMass.Delta / m, 2);
                                var c = peak.Conc2.Value;
                                var uDc = peak.Conc2.Delta;
                                var newConc2 = c / m;
                                // Relative uncertainties combine in quadrature: u(c/m)/(c/m) =
                                // sqrt((u_c/c)^2 + (u_m/m)^2). A concentration of zero gives an
                                // uncertainty of zero instead of NaN.
                                var newDelta = c == 0.0 ? 0.0 : newConc2 * Math.Sqrt(Math.Pow(uDc / c, 2) + uDm);
                                foreach (var p in peaks)
                                {
                                    // The value before division is kept, because the relative
                                    // uncertainty has to be formed from the original concentration
                                    // and delta.
                                    var c2 = p.Conc.Value;
                                    p.Conc.Value /= m;
                                    p.Conc.Delta = c2 == 0.0
                                        ? 0.0
                                        : p.Conc.Value * Math.Sqrt(Math.Pow(p.Conc.Delta / c2, 2) + uDm);
                                    // A new object is assigned for each peak, so the peaks of a
                                    // group hold equal but separate Conc2 values.
                                    p.Conc2 = new DeltaValue {Value = newConc2, Delta = newDelta};
                                }
                            }
                        }
                    }
                }
                if (concType == ConcType.Volume)
                {
                    // Temperature in °C and pressure in kPa, as taken from the settings, feed the
                    // compression factor of each component.
                    var t = gost31369Settings.MeteringTemperature;
                    var pressure = gost31369Settings.Pressure;
                    foreach (var group in peakGroups)
                    {
                        var peaks = allPeaks.Where(p => p.Name == group.Key);
                        if (peaks.Count() >= 1)
                        {
                            var peak = peaks.FirstOrDefault();
                            if (peak != null)
                            {
                                // Z and s come from the first peak of each group, and every peak
                                // of that name is divided by the same Z.
                                var z = Gost31369_2021ex.CalcCompressFactor(peak, pressure, t, Id);
                                var s = peak.SumFactor(Id, t);
                                // The squared relative uncertainty of Z. Air takes u(Z) from its
                                // table entry. Others use u(Z) = 2·(p/101.325)·s·u(s). Example: p
                                // = 101.325, s = 0.0447, u(s) = 0.0005 and Z = 0.998 give
                                // (4.47e-5/0.998)^2 ≈ 2.0e-9.
                                var uDs = Math.Pow(
                                    (gost31369Settings.Reference.IsRefSynonim(group.Key, "air")
                                        ? peak.CompressFactor(Id, t).Delta
                                        : 2 * (pressure / 101.325) * s.Value * s.Delta) / z, 2.0);
                                var v = peak.Conc2.Value;
                                var uDv = peak.Conc2.Delta;
                                var newConc2 = v / z;
                                var newDelta = v == 0.0
                                    ? 0.0
                                    : newConc2 * Math.Sqrt(Math.Pow(uDv / v, 2) + uDs);
                                foreach (var pp in peaks)
                                {
                                    // As in the mass branch, the original value is kept for the
                                    // relative-uncertainty step before Conc is divided by Z.
                                    var c = pp.Conc.Value;
                                    pp.Conc.Value /= z;
                                    pp.Conc.Delta = c == 0.0
                                        ? 0.0
                                        : pp.Conc.Value * Math.Sqrt(Math.Pow(pp.Conc.Delta / c, 2) + uDs);
                                    pp.Conc2 = new DeltaValue {Value = newConc2, Delta = newDelta};
                                }
                            }
                        }
                    }
                }
                // A fresh settings object with unit-fraction units is used so that the
                // renormalization treats the values as fractions, whatever the user's unit setting
                // is.
                var gost31369SettingsClone = new Gost31369Settings
                {
                    ConcUnit = Gost31369ConcUnit.UnitFraction
                };
                Gost31369_2021ex.NormalizationInputConc(allPeaks, gost31369SettingsClone);
            }
            // Fills the composition correlation matrix on the settings before the components and
            // parameters are computed from them.
            Gost31369_2021ex.CalcCorellationMatrixComponents(allPeaks, gost31369Settings);
            var isNeedSaveHistory = CombineHelper.IsNeedSaveHistory(settings.Calculations);
            // The components are built from the normalized peaks, and the history flag is passed
            // along with them.
            var components = Gost31369_2021ex.SetComponents(allPeaks, result.Components, gost31369Settings, isNeedSaveHistory);
            // The returned list holds the ideal-gas parameters at index 0 and the real-gas ones at
            // index 1, as both report tables and the history export expect.
            result.GasParameters = Gost31369_2021ex.CalcPhysicalParameters(components, gost31369Settings);
            // Fills the uncertainties into the parameter objects just computed, in place.
            Gost31369_2021ex.CalcUncertaintyPhysicalParameters(result.GasParameters, components, gost31369Settings);
            // The order of the AddSubSection calls is the order of the report. It runs settings,
            // the optional matrix notice, inputs, reference check, concentrations, ideal gas, real
            // gas, then the main-component error.
            section.AddSubSection(CombineHelper.GetCalculationSettingsForReport(settings, _calcName));
            if (isChangedCorrelationMatrixType)
            {
                section.AddSubSection(new ReportSubSection
                {
                    Id = "CalcSettings",
                    Messages = new Cells(new Cell(Properties.Resources.Gost31369ChangedCorrelationMatrixTypeToSingle,
                        CellStyle.BoldRed))
                });
            }
            if (isDataFromChromauarefyArea)
            {
                // Input file names are listed only for chromatogram or import data. Another
                // calculation as source gets no input list.
                section.AddSubSection(InputChromatograms(data, settings, isXlsxImported));
            }
            // The reference check sees the peak list after zero components were removed and
            // concentrations converted.
            section.AddSubSection(CombineHelper.CheckRefComponents(settings, Id, _calcName, allPeaks));
            bool mainComponentConcentrationError;
            // Runs while the concentrations are still fractions. The table multiplies by 100
            // itself, and the flag it returns decides whether the main-component error is added.
            section.AddSubSection(NormalizedConc(settings, allPeaks, gost31369Settings, out mainComponentConcentrationError));
            // The ideal-gas table is shown unless the stored setting turns it off. It defaults to
            // true when absent.
            if (CombineBase.GetValue(settings.Calculations, _calcName, ShowIdealGasParams, true))
            {
                section.AddSubSection(PhysicalParameters2Report(data, result.GasParameters[0], gost31369Settings,
                    Properties.Resources.Gost31369IdealGasResult, "Ideal"));
            }
            // Index 1 holds the real-gas parameters and index 0 the ideal-gas ones. History always
            // stores the real-gas set.
            section.AddSubSection(PhysicalParameters2Report(data, result.GasParameters[1], gost31369Settings,
                Properties.Resources.Gost31369RealGasResult, "Real"));
            if (mainComponentConcentrationError)
            {
                section.AddSubSection(new ReportSubSection
                {
                    Messages = new Cells(new Cell(
                        string.Format(Properties.Resources.Gost31369MainConcentrationError,
                            gost31369Settings.MainComponent),
                        CellStyle.BoldRed))
                });
            }
            CombineHelper.AddErrors2ReportSection(data, _calcName, section);
            // Writes the workbook only in test mode. It reads the components and the two matrices
            // while they are still in fractions.
            OutputTestData(gost31369Settings, components, settings.IsTestMode);
            data.AddResult(_calcName, result);
            // From this point on all values are in percent. PreparationResult has to run after
            // AddResult and the test output, which both expect fractions.
            PreparationResult(settings, allPeaks);
            foreach (var p in allPeaks)
            {
                // ConcVolume2 is read after it has been scaled to percent.
                p.AddExtra("ConcVolumeLiq", p.ConcVolume2.Value);
            }
            // The peaks stored here are the percent-scaled ones with ConcVolumeLiq attached, so
            // later readers get percent.
            data.AddAllPeaksResult(_calcName, allPeaks);
            if (isNeedSaveHistory)
            {
                // History receives the real-gas parameter set only, and only when some calculation
                // asks for history.
                Export2History(data, result.GasParameters[1], calcName);
            }
            return section;
        }

        /// <summary>
        /// Compression factor of one component at the given pressure in kPa and temperature in °C,
        /// derived from its reference summation factor.
        /// </summary>
        private static double CalcCompressFactor(PeakWrapper peak, double pressure, double temperature)
        {
            var s = peak.SumFactor(Id, temperature).Value;
            if (s < 0)
            {
                return peak.CompressFactor(Id, temperature).Value;
            }
            // Z = 1 - s^2*p/101.325. Example: s=0.0447 at 101.325 kPa gives Z = 1 - 0.002 = 0.998.
            // A negative summation factor marks a component whose Z is taken straight from the
            // reference table.
            return 1.0 - Math.Pow(s, 2) * pressure / 101.325;
        }

        /// <summary>
        /// Lists the input sources of the run. An import shows the one workbook path stored under
        /// the DataPreparation settings. Chromatogram input shows each chromatogram's file name,
        /// with the provider prefix removed and the folder stripped.
        /// </summary>
        private static ReportSubSection InputChromatograms(CombineData data, CombineSettings settings,
            bool isXlsxImported)
        {
            var section = new ReportSubSection
                {
                    Id = "CalcChr",
                    Name = isXlsxImported
                        ? Properties.Resources.Gost31369InputData
                        : Properties.Resources.Gost31369InputChromatograms,
                    Messages = new Cells(),
                    IsNumerableMessages = false
                };
            if (isXlsxImported)
            {
                var xlsxFileName = CombineBase.GetValue(settings.Calculations, "DataPreparation",
                    "DataPreparationXlsxFile", "");
                section.Messages.AddCell(xlsxFileName, "R");
                return section;
            }
            foreach (var fileName in data.Package.AllChromatograms.Select(c =>
                Path.GetFileName(c.Provider.UnPrefix())))
            {
                section.Messages.AddCell(fileName, "R");
            }
            return section;
        }


        /// <summary>
        /// Builds the concentration table from the fraction values: component or group, molar, mass
        /// and volume percent, then standard and expanded uncertainty of the molar value. It also
        /// reports whether the main component was exceeded.
        /// </summary>
        private static ReportSubSection NormalizedConc(CombineSettings settings, List<PeakWrapper> allPeaks,
            Gost31369Settings gost31369Settings, out bool mainComponentConcentrationError)
        {
            mainComponentConcentrationError = false;
            var section = new ReportSubSection
                {
                    Id = "InConc",
                    Name = Properties.Resources.Astm3588InputData,
                    Style = TableStyle.NonBorder,
                    Table = new ReportTable(),
                    Widths = new List<int> {0, 0, 0, 0, 0, 0}
                };
            section.AddKeyAndSimpleHeader(nameof(IComponent.Component), Properties.Resources.CommonComponent);
            section.AddKeyAndSimpleHeader(nameof(IComponent.MolarConc), Properties.Resources.CommonMolar + " %");
            section.AddKeyAndSimpleHeader(nameof(IComponent.MassConc), Properties.Resources.CommonMass + " %");
            section.AddKeyAndSimpleHeader(nameof(IComponent.VolumeConc), Properties.Resources.Gost31369VolumeConc);
            section.AddKeyAndSimpleHeader(nameof(IComponent.MolarConcUncert),
                Properties.Resources.Gost31369UncertStandard);
            section.AddKeyAndSimpleHeader(nameof(IComponent.MolarConcUncertExt),
                Properties.Resources.Gost31369UncertExt);
            // k is needed only to turn standard molar uncertainties into expanded ones when no
            // uncertainty was supplied by the source.
            var probabilityCoefficient = GetCoefficientProbability(settings);
            // Unrounded report mode uses the round-trip format. Otherwise the input rounding
            // setting applies, with F4 by default.
            var round = ReportExt.IsNotRound
                ? "R"
                : CombineBase.GetValue(settings.Calculations, _calcName, InputDataRounding, "F4");
            if (gost31369Settings.IsMethaneByDifference)
            {
                var mainPeakName = gost31369Settings.MainComponent;
                var mainPeak = allPeaks.FirstOrDefault(p => p.Name == mainPeakName);
                if (mainPeak != null)
                {
                    // Both sides are compared after the same rounding. Example with F4: 0.95001
                    // and 0.95004 both round to 0.9500, so that pair does not raise the flag.
                    var mainConc = mainPeak.ConcMolar2.Value.RoundedDouble(round);
                    // When the main component is computed by difference, it has to be the largest
                    // one after rounding. A tie does not raise the flag.
                    if (allPeaks.Any(p => p.ConcMolar2.Value.RoundedDouble(round) > mainConc))
                    {
                        mainComponentConcentrationError = true;
                    }
                }
            }
            var isSumByGroups = DataPreparation.IsSumByGroups;
            // Rows are keyed by peak group when sum-by-groups is on, and by component name
            // otherwise.
            foreach (var group in allPeaks.GroupBy(p => isSumByGroups ? p.Group : p.Name))
            {
                var peaks = allPeaks.Where(p => (isSumByGroups ? p.Group : p.Name) == group.Key);
                if (peaks.Count() >= 1)
                {
                    var concMolarSum = 0.0;
                    var dConcMolarSum = 0.0;
                    var dConcMolarSumExt = 0.0;
                    var concMassSum = 0.0;
                    var concVolumeSum = 0.0;
                    // Within a row each component name counts once, through its first peak.
                    // Repeated peaks of one name from several chromatograms are not added twice.
                    foreach (var name in peaks.Select(p => p.Name).Distinct())
                    {
                        var peak = peaks.FirstOrDefault(p => p.Name == name);
                        if (peak != null)
                        {
                            var uExt = peak.Extras.GetExtraValue(OtherCalcUExtConst, double.NaN);
                            concMolarSum += peak.ConcMolar2.Value;
                            // Standard uncertainties are summed in quadrature. Example: deltas
                            // 0.001 and 0.002 give sqrt(1e-6 + 4e-6) ≈ 0.002236, shown as 0.2236
                            // %.
                            dConcMolarSum += Math.Pow(peak.ConcMolar2.Delta, 2);
                            // Without an extended uncertainty from the source, the expanded value
                            // is built as delta*100*k. A supplied extended uncertainty is assumed
                            // to be in percent already.
                            dConcMolarSumExt += Math.Pow(double.IsNaN(uExt) ? peak.ConcMolar2.Delta * 100.0 * probabilityCoefficient : uExt, 2);
                            concMassSum += peak.ConcMass2.Value;
                            concVolumeSum += peak.ConcVolume2.Value;
                        }
                    }
                    var cells = new Cells();
                    cells.AddCell(group.Key, "R");
                    cells.AddCell(concMolarSum * 100, round);
                    cells.AddCell(concMassSum * 100, round);
                    cells.AddCell(concVolumeSum * 100, round);
                    cells.AddCell(Math.Sqrt(dConcMolarSum) * 100, round);
                    // This column is not multiplied by 100, because each term was already in
                    // percent. Example: delta 0.001 with k = 2 gives 0.2.
                    cells.AddCell(Math.Sqrt(dConcMolarSumExt), round);
                    section.Table.Add(cells);
                }
            }
            return section;
        }

        /// <summary>
        /// Writes one parameter set as rows of name, value and uncertainty. The same parameter
        /// object goes into both number columns, with true in the value column and false in the
        /// uncertainty column. The section id ends with the gas label, so the ideal and real tables
        /// get different ids.
        /// </summary>
        private static ReportSubSection PhysicalParameters2Report(CombineData data, Gost31369Parameters21 result,
            Gost31369Settings settings, string header, string gas)
        {
            var section = new ReportSubSection
            {
                Id = "AddCalc" + gas,
                Name = header,
                Style = TableStyle.NonBorder,
                Table = new ReportTable(),
                Widths = new List<int> { 0, 0, 0 },
            };
            section.AddKeyAndSimpleHeader("Parameters", Properties.Resources.CommonParameters);
            section.AddKeyAndSimpleHeader("PhysicalParameterValue", Properties.Resources.CommonValue);
            section.AddKeyAndSimpleHeader("PhysicalParameterUncert", Properties.Resources.Gost31369ExtUncertaintyAbs);
            var name = "";
            var value = result.MolarMass.GetParam();
            name = string.Format(Properties.Resources.Gost31369MolarMass, result.MolarMass.Unit);
            section.Table.Add(new Cells(new Cell(name), new Cell(value, true), new Cell(value, false)));
            // Each row name is also registered under the parameter's property name as its key.
            section.AddKey(nameof(Gost31369Parameters21.MolarMass), name);
            if (settings.ExtCalc == English)
            {
                var valueExt = result.MolarMassExt.GetParam();
                section.Table.Add(new Cells(new Cell(string.Format(Properties.Resources.Gost31369MolarMass,
                        result.MolarMassExt.Unit)), new Cell(valueExt, true),
                    new Cell(valueExt, false)));
            }
            value = result.CompressFactor.GetParam();
            name = Properties.Resources.Gost31369CompressFactor;
            var isReal = gas == "Real";
            // For the ideal gas, Z is shown as the literal 1 with a dash for its uncertainty,
            // whatever the computed value is.
            var valueCell = isReal ? new Cell(value, true) : new Cell("1", CellStyle.Right);
            var uncertCell = isReal ? new Cell(value, false) : new Cell("-", CellStyle.Right);
            section.Table.Add(new Cells(new Cell(name), valueCell, uncertCell));
            section.AddKey(nameof(Gost31369Parameters21.CompressFactor), name);
            // Z below 0.9 on the real gas is highlighted, and every volume-based row after it
            // takes that style.
            var isWarning = isReal && value.Value < 0.9;
            // The style is decided once here. The molar and mass heat rows above it and below it
            // keep the normal style.
            var style = isWarning ? CellStyle.BoldRedBack : CellStyle.Normal;
            value = result.HighCombustionHeatMolar.GetParam();
            name = string.Format(Properties.Resources.Gost31369HighCombustionHeatMolar21, result.HighCombustionHeatMolar.Unit);
            section.Table.Add(new Cells(new Cell(name), new Cell(value, true), new Cell(value, false)));
            section.AddKey(nameof(Gost31369Parameters21.HighCombustionHeatMolar), name);
            if (settings.ExtCalc != None)
            {
                var valueExt = result.HighCombustionHeatMolarExt.GetParam();
                section.Table.Add(
                    new Cells(new Cell(string.Format(Properties.Resources.Gost31369HighCombustionHeatMolar21,
                            result.HighCombustionHeatMolarExt.Unit)), new Cell(valueExt,
                        true), new Cell(valueExt, false)));
            }
            value = result.LowCombustionHeatMolar.GetParam();
            name = string.Format(
                Properties.Resources.Gost31369LowCombustionHeatMolar21,
                result.LowCombustionHeatMolar.Unit);
            section.Table.Add(new Cells(new Cell(name), new Cell(value, true), new Cell(value, false)));
            section.AddKey(nameof(Gost31369Parameters21.LowCombustionHeatMolar), name);
            if (settings.ExtCalc != None)
            {
                var valueExt = result.LowCombustionHeatMolarExt.GetParam();
                section.Table.Add(
                    new Cells(new Cell(string.Format(
                            Properties.Resources.Gost31369LowCombustionHeatMolar21, result.LowCombustionHeatMolarExt.Unit)),
                        new Cell(valueExt, true), new Cell(valueExt, false)));
            }
            value = result.HighCombustionHeatMass.GetParam();
            name = string.Format(Properties.Resources.Gost31369HighCombustionHeatMass21,
                result.HighCombustionHeatMass.Unit);
            section.Table.Add(new Cells(new Cell(name), new Cell(value, true), new Cell(value, false)));
            section.AddKey(nameof(Gost31369Parameters21.HighCombustionHeatMass), name);
            if (settings.ExtCalc != None)
            {
                var valueExt = result.HighCombustionHeatMassExt.GetParam();
                section.Table.Add(
                    new Cells(new Cell(
                            string.Format(Properties.Resources.Gost31369HighCombustionHeatMass21,
                                result.HighCombustionHeatMassExt.Unit)),
                        new Cell(valueExt, true), new Cell(valueExt, false)));
            }
            value = result.LowCombustionHeatMass.GetParam();
            name = string.Format(Properties.Resources.Gost31369LowCombustionHeatMass21,
                result.LowCombustionHeatMass.Unit);
            section.Table.Add(new Cells(new Cell(name), new Cell(value, true), new Cell(value, false)));
            section.AddKey(nameof(Gost31369Parameters21.LowCombustionHeatMass), name);
            if (settings.ExtCalc != None)
            {
                var valueExt = result.LowCombustionHeatMassExt.GetParam();
                section.Table.Add(
                    new Cells(new Cell(string.Format(
                            Properties.Resources.Gost31369LowCombustionHeatMass21, result.LowCombustionHeatMassExt.Unit)),
                        new Cell(valueExt, true), new Cell(valueExt, false)));
            }
            value = result.HighCombustionHeatVolume.GetParam();
            name = string.Format(
                Properties.Resources.Gost31369HighCombustionHeatVolume21,
                result.HighCombustionHeatVolume.Unit);
            section.Table.Add(new Cells(new Cell(name), new Cell(value, true, style), new Cell(value, false, style)));
            section.AddKey(nameof(Gost31369Parameters21.HighCombustionHeatVolume), name);
            if (settings.ExtCalc != None)
            {
                var valueExt = result.HighCombustionHeatVolumeExt.GetParam();
                section.Table.Add(new Cells(
                    new Cell(string.Format(Properties.Resources.Gost31369HighCombustionHeatVolume21,
                        result.HighCombustionHeatVolumeExt.Unit)),
                    new Cell(valueExt, true, style), new Cell(valueExt, false, style)));
            }
            value = result.LowCombustionHeatVolume.GetParam();
            name = string.Format(
                Properties.Resources.Gost31369LowCombustionHeatVolume21,
                result.HighCombustionHeatVolume.Unit);
            section.Table.Add(new Cells(new Cell(name), new Cell(value, true, style),
                new Cell(value, false, style)));
            section.AddKey(nameof(Gost31369Parameters21.LowCombustionHeatVolume), name);
            if (settings.ExtCalc != None)
            {
                var valueExt = result.LowCombustionHeatVolumeExt.GetParam();
                section.Table.Add(
                    new Cells(new Cell(string.Format(Properties.Resources.Gost31369LowCombustionHeatVolume21,
                            result.LowCombustionHeatVolumeExt.Unit)),
                        new Cell(valueExt, true, style),
                        new Cell(valueExt, false, style)));
            }
            value = result.DensityAbs.GetParam();
            name = string.Format(Properties.Resources.Gost31369DensityAbs21, result.DensityAbs.Unit);
            section.Table.Add(new Cells(new Cell(name), new Cell(value, true, style), new Cell(value, false, style)));
            section.AddKey(nameof(Gost31369Parameters21.DensityAbs), name);
            if (settings.ExtCalc == English)
            {
                var valueExt = result.DensityAbsExt.GetParam();
                section.Table.Add(
                    new Cells(
                        new Cell(string.Format(Properties.Resources.Gost31369DensityAbs21,
                            result.DensityAbsExt.Unit)), new Cell(valueExt, true, style),
                        new Cell(valueExt, false, style)));
            }
            value = result.DensityRel.GetParam();
            name = Properties.Resources.Gost31369DensityRel;
            section.Table.Add(new Cells(new Cell(name), new Cell(value, true, style),
                new Cell(value, false, style)));
            section.AddKey(nameof(Gost31369Parameters21.DensityRel), name);
            value = result.HighWobbe.GetParam();
            name = string.Format(Properties.Resources.Gost31369HighWobbe21, result.HighWobbe.Unit);
            section.Table.Add(new Cells(new Cell(name), new Cell(value, true, style), new Cell(value, false, style)));
            section.AddKey(nameof(Gost31369Parameters21.HighWobbe), name);
            if (settings.ExtCalc != None)
            {
                var valueExt = result.HighWobbeExt.GetParam();
                section.Table.Add(new Cells(
                    new Cell(string.Format(Properties.Resources.Gost31369HighWobbe21, result.HighWobbeExt.Unit)),
                    new Cell(valueExt, true, style), new Cell(valueExt, false, style)));
            }
            value = result.LowWobbe.GetParam();
            name = string.Format(Properties.Resources.Gost31369LowWobbe21, result.LowWobbe.Unit);
            section.Table.Add(new Cells(new Cell(name), new Cell(value, true, style),
                new Cell(value, false, style)));
            section.AddKey(nameof(Gost31369Parameters21.LowWobbe), name);
            if (settings.ExtCalc != None)
            {
                var valueExt = result.LowWobbeExt.GetParam();
                section.Table.Add(new Cells(
                    new Cell(string.Format(Properties.Resources.Gost31369LowWobbe21, result.LowWobbeExt.Unit)),
                    new Cell(valueExt, true, style), new Cell(valueExt, false, style)));
            }
            if (isWarning)
            {
                // The message list is replaced, not appended to, when the warning applies.
                section.Messages = new Cells(new Cell(
                    Properties.Resources.Gost31369CompressFactorIncorrect));
            }
            return section;
        }

        /// <summary>
        /// Collects every user setting and reference value the helpers need into one settings
        /// object. It uses _calcName to find this calculation's parameters and the display name of
        /// the input source to find the source's id.
        /// </summary>
        private static Gost31369Settings GetSettings(CombineData data, CombineSettings settings, ReferencePackage reference,
            string inputDataName)
        {
            var concType = CombineBase.GetValue(settings.Calculations, _calcName, "CommonConcType", ConcType.Molar);
            var concUnit =
                CombineBase.GetValue(settings.Calculations, _calcName, ConcUnitKey, Gost31369ConcUnit.Percents);
            var pressure =
                CombineBase.GetValue(settings.Calculations, _calcName, StandardPressure, 101.325);
            var combustionTemperature =
                GetTemperatureCombustion(settings.Calculations, reference);
            var meteringTemperature =
                GetTemperatureMetering(settings.Calculations, reference);
            // Rows are matched by comparing their first cell with the combustion temperature in
            // round-trip format. For example 25.0 formats as "25", so the table cell has to read
            // exactly "25". With no match, value and uncertainty are NaN.
            var enthalpyRef =
                    reference.GetTable(Enthalpy).FirstOrDefault(
                        e => (e[0] == combustionTemperature.ToString("R")));
            var enthalpy = enthalpyRef == null
                ? new DeltaValue {Value = double.NaN, Delta = double.NaN}
                : new DeltaValue {Value = enthalpyRef[1].ToDoubleSafe(double.NaN), Delta = enthalpyRef[2].ToDoubleSafe(double.NaN)};
            var atomMolarMass = GetAtomMolarMass(reference);
            // The source calculation is found by comparing display names. With no match the id is
            // empty before it is passed to IsUncertAbs.
            var calcSett =
                settings.Calculations.FirstOrDefault(c => CombineHelper.GetName(settings, c.Id) == inputDataName);
            var id = calcSett?.Id ?? "";
            var isSingleCorrelationMatrix = CombineBase.GetValue(settings.Calculations, _calcName,
                                                    Gost31369CorrelationMatrixKey,
                                                    Gost31369CorrelationMatrix.Single) ==
                                            Gost31369CorrelationMatrix.Single;
            // The enum name is stored as text and later compared with the None and English
            // constants.
            var additionalCalc = CombineBase.GetValue(settings.Calculations, _calcName, AdditionalCalcs, Gost31369AdditionalCalcs.None).ToString();
            var coefficientProbability = GetCoefficientProbability(settings);
            var round = CombineBase.GetValue(settings.Calculations, _calcName, ParamsRounding, Gost31369ParamsRounding.ByUncertG2);
            // A main component being set means methane is computed by difference, and it also gets
            // the main-component concentration check in the report.
            var mainPeakName = data.Package.Chromatogram.ProcessQuantitation.Basic;
            return new Gost31369Settings
            {
                ConcType = concType.ToString(),
                ConcUnit = concUnit,
                Pressure = pressure,
                Enthalpy = enthalpy,
                ConfidenceFactor = coefficientProbability,
                Reference = reference,
                ExtCalc = additionalCalc,
                CombustionTemperature = combustionTemperature,
                MeteringTemperature = meteringTemperature,
                AtomMolarMass = atomMolarMass,
                IsUncertAbs = CombineHelper.IsUncertAbs(id),
                Round = round,
                IsSingleCorrelationMatrix = isSingleCorrelationMatrix,
                R = new DeltaValue { Value = 8.3144621, Delta = 0.0000075 },
                Mair = new DeltaValue { Value = 28.96546, Delta = 0.00017 },
                Zair = GetZair(meteringTemperature),
                MainComponent = mainPeakName,
                IsMethaneByDifference = !string.IsNullOrEmpty(mainPeakName)
            };
        }

        /// <summary>
        /// Reads the Atoms table into name, value and uncertainty entries, with NaN for cells that
        /// do not parse. Duplicate names are kept in table order, and every row is cast to TabRow.
        /// </summary>
        private static IEnumerable<KeyValuePair<string, DeltaValue>> GetAtomMolarMass(ReferencePackage reference)
        {
            var result = new List<KeyValuePair<string, DeltaValue>>();
            foreach (var row in reference.GetTable(Atoms))
            {
                var arr = (TabRow)row;
                var name = arr[0];
                var value = arr[1].ToDoubleSafe(double.NaN);
                var delta = arr[2].ToDoubleSafe(double.NaN);
                result.Add(new KeyValuePair<string, DeltaValue>(name, new DeltaValue { Value = value, Delta = delta }));
            }
            // The result is returned as an array behind the enumerable interface.
            return result.ToArray();
        }

        /// <summary>
        /// Only 0, 15 and 15.55 °C have their own entries. Every other metering temperature,
        /// including 20 °C, falls through to the last value.
        /// </summary>
        public static DeltaValue GetZair(double temperature)
        {
            if (temperature.IsEqual(0))
                return new DeltaValue { Value = 0.999419, Delta = 0.000015 };
            if (temperature.IsEqual(15))
                return new DeltaValue { Value = 0.999595, Delta = 0.000015 };
            if (temperature.IsEqual(15.55))
                return new DeltaValue { Value = 0.999601, Delta = 0.000015 };
            return new DeltaValue { Value = 0.999645, Delta = 0.000015 };
        }

        /// <summary>
        /// Turns the stored combustion-temperature choice into °C through its enum name. C25 is the
        /// default.
        /// </summary>
        private static double GetTemperatureCombustion(IEnumerable<CalculationSettings> calcs,
            ReferencePackage reference)
        {
            var now = CombineBase.GetValue(calcs, _calcName,
                "CommonCombustionTemperature", Gost31369CombustionTemperature.C25);
            return GetTemperature(now.ToString(), reference);
        }

        /// <summary>
        /// Same conversion for the metering temperature, with C20 as the default.
        /// </summary>
        private static double GetTemperatureMetering(IEnumerable<CalculationSettings> calcs,
            ReferencePackage reference)
        {
            var metering = CombineBase.GetValue(calcs, _calcName, MeteringTemperatureKey,
                Gost31369MeasurementTemperature.C20);
            return GetTemperature(metering.ToString(), reference);
        }

        private static double GetTemperature(string temperatureId, ReferencePackage reference)
        {
            // Cases are matched on enum member names as text, so one switch serves both
            // temperature enums as long as they share these names.
            switch (temperatureId)
            {
                case "C0":
                    return 0.0;
                case "C15":
                    return 15.0;
                case nameof(Gost31369CombustionTemperature.F60):
                    // 60 °F is converted through the reference unit table. Unknown identifiers
                    // give 0 °C.
                    return 60.0.UnitConvert(reference, "T[F]", "T[C]");
                case "C20":
                    return 20.0;
                case "C25":
                    return 25.0;
            }
            return 0.0;
        }

        /// <summary>
        /// Builds one component per distinct name from that name's first peak. It carries molar
        /// fraction and normalized fraction with their uncertainties, molar mass, summation factor
        /// and heat of combustion. As a side effect it stores the molar-mass correlation matrix on
        /// the settings.
        /// </summary>
        public static List<Gost31369Component> SetComponents(List<PeakWrapper> allPeaks, Gost31369Settings settings)
        {
            var components = new List<Gost31369Component>();
            var massUncertainties = new List<MolarMassUncertainty>();
            foreach (var group in allPeaks.GroupBy(p => p.Name))
            {
                var peak = allPeaks.FirstOrDefault(p => p.Name == group.Key);
                if (peak != null)
                {
                    var massUncertainty = settings.Reference.IsRefSynonim(peak.Name, "air")
                        ? MolarMassUncertainty.GetAirMolarMassUncertainty(peak, Id, settings)
                        : new MolarMassUncertainty(peak, Id, settings.AtomMolarMass);
                    // The molar uncertainty is attached to the mass-uncertainty object before that
                    // object is added to the list used for the matrix.
                    massUncertainty.ConcUncert2 = peak.ConcMolar2.Delta;
                    var molarMass = massUncertainty.MolarMass.Value;
                    massUncertainties.Add(massUncertainty);
                    components.Add(new Gost31369Component
                    {
                        Name = peak.Name,
                        X = peak.ConcMolar2.Value,
                        Ux = peak.ConcMolar2.Delta,
                        Xk = peak.Conc2.Value,
                        Uxk = peak.Conc2.Delta,
                        M = molarMass,
                        Um = massUncertainty.MolarMass.Delta,
                        S = peak.SumFactor(Id, settings.MeteringTemperature).Value,
                        S0 = peak.SumFactor(Id, 0.0).Delta,
                        B = massUncertainty.B,
                        Hcg = peak.HighCombustionHeat(Id, settings.CombustionTemperature).Value,
                        UHcg = peak.HighCombustionHeat(Id, settings.CombustionTemperature).Delta,
                        Us = peak.SumFactor(Id, settings.MeteringTemperature).Delta
                    });
                }
            }
            // The matrix indexes follow the order of the name groups, which is the same order as
            // the returned components.
            settings.Rmm = CalcCorellationMatrix(massUncertainties);
            return components;
        }

        /// <summary>
        /// Finds the first Constants row that contains the name in any cell and returns its second
        /// and third cells as value and uncertainty. A missing row, or one with fewer than three
        /// cells, gives null, and cells that do not parse give NaN.
        /// </summary>
        private static DeltaValue GetConstantRef(ReferencePackage reference, string name)
        {
            var arr = (TabRow)reference.GetTable(Constants).FirstOrDefault(c => ((TabRow)c).Contains(name));
            if (arr == null || arr.Count < 3)
                return null;
            return new DeltaValue { Value = arr[1].ToDoubleSafe(double.NaN), Delta = arr[2].ToDoubleSafe(double.NaN) };
        }

        /// <summary>
        /// Builds the count-by-count correlation matrix of component molar masses from their atom
        /// coefficients and the atom-mass uncertainties. An empty list gives an empty matrix.
        /// </summary>
        private static double[,] CalcCorellationMatrix(List<MolarMassUncertainty> molarMassUncerts)
        {
            var count = molarMassUncerts.Count;
            var result = new double[count, count];
            // This matrix covers every row and column, including the last component.
            // Air components are uncorrelated with everything except themselves.
            for (var i = 0; i < count; i++)
            {
                for (var j = 0; j < count; j++)
                {
                    if (i == j)
                        result[i, j] = 1.0;
                    else if (molarMassUncerts[i].IsAir || molarMassUncerts[j].IsAir)
                        result[i, j] = 0.0;
                    else
                    {
                        var a = molarMassUncerts[i].A;
                        var a1 = molarMassUncerts[j].A;
                        var ua = molarMassUncerts[i].Ua;
                        var b = molarMassUncerts[i].B;
                        var b1 = molarMassUncerts[j].B;
                        var ub = molarMassUncerts[i].Ub;
                        var c = molarMassUncerts[i].C;
                        var c1 = molarMassUncerts[j].C;
                        var uc = molarMassUncerts[i].Uc;
                        var d = molarMassUncerts[i].D;
                        var d1 = molarMassUncerts[j].D;
                        var ud = molarMassUncerts[i].Ud;
                        var e = molarMassUncerts[i].E;
                        var e1 = molarMassUncerts[j].E;
                        var ue = molarMassUncerts[i].Ue;
                        var um = molarMassUncerts[i].MolarMass.Delta;
                        var um1 = molarMassUncerts[j].MolarMass.Delta;
                        // Each entry is the sum over the atom terms A..E of the product of
                        // coefficients times u^2, divided by the product of the two molar-mass
                        // uncertainties. The u values are taken from row i only. A zero
                        // uncertainty in either component gives a division by zero.
                        result[i, j] = (a * a1 * ua * ua + b * b1 * ub * ub + c * c1 * uc * uc + d * d1 * ud * ud + e * e1 * ue * ue) / (um * um1);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Builds the correlation matrix of the normalized fractions and stores it in settings.Rxx.
        /// An empty peak list returns early and leaves the previous Rxx in place.
        /// </summary>
        private static void CalcCorellationMatrixComponents(List<PeakWrapper> allPeaks, Gost31369Settings settings)
        {
            if (allPeaks.Count < 1)
            {
                return;
            }
            var firstChromId = allPeaks[0].ChromId;
            // Only the peaks of the first chromatogram are used, and peaks with a NaN Conc2 are
            // dropped. After that drop, matrix indexes can stop lining up with the component list
            // built by SetComponents.
            var xs = allPeaks.Where(p => p.ChromId == firstChromId && !double.IsNaN(p.Conc2.Value) && !double.IsNaN(p.Conc2.Delta))
                .Select(
                p => new { Xn = p.Conc2, X = p.ConcMolar2 }).ToArray();
            var count = xs.Length;
            var result = new double[count, count];
            var sumPow2dXn = 0.0;
            var sumXn = 0.0;
            // Both sums run over the filtered peaks only: the sum of fractions and the sum of
            // squared uncertainties.
            foreach (var x in xs)
            {
                sumPow2dXn += Math.Pow(x.Xn.Delta, 2);
                sumXn += x.Xn.Value;
            }
            // Percent detection uses a tolerance of 10, so any sum between 90 and 110 is treated
            // as percents and scaled to fractions; a unit-fraction sum near 1 is left unchanged.
            // The scaling writes into the peaks' Conc2 objects, so the change is visible to later
            // code that reads the same peaks.
            if (sumXn.IsEqual(100.0, 10.0))
            {
                sumXn /= 100.0;
                sumPow2dXn /= 100.0 * 100.0;
                foreach (var x in xs)
                {
                    x.Xn.Value /= 100.0;
                    x.Xn.Delta /= 100.0;
                }
            }
            // Both loops cover every row and column, including the last one, which the output
            // workbook writes with the rest of the count x count matrix.
            for (var i = 0; i < count; i++)
            {
                for (var j = 0; j < count; j++)
                {
                    if (i == j)
                        result[i, j] = 1.0;
                    else
                    {
                        var xi = xs[i].X.Value;
                        var uxi = xs[i].Xn.Delta;
                        var xj = xs[j].X.Value;
                        var uxj = xs[j].Xn.Delta;
                        // With a single correlation matrix every off-diagonal entry is zero.
                        // Otherwise the entry is (-xi*u(xj)^2 - xj*u(xi)^2 + xi*xj*sum u^2) / (sum
                        // x)^2. Example: xi=0.9, xj=0.1, u=0.01 for both, sum u^2=0.0002 and sum
                        // x=1 give -0.009-0.001+0.000018 = -0.009982.
                        result[i, j] = settings.IsSingleCorrelationMatrix ? i == j ? 1 : 0 : (-xi * Math.Pow(uxj, 2) - xj * Math.Pow(uxi, 2) + xi * xj * sumPow2dXn) / Math.Pow(sumXn, 2);
                    }
                }
            }
            settings.Rxx = result;
        }

        /// <summary>
        /// Converts every concentration field of each peak from fractions to percent in place. It
        /// must run exactly once per run, since a second call would scale by 100 again.
        /// </summary>
        private static void PreparationResult(CombineSettings settings, List<PeakWrapper> allPeaks)
        {
            var coefficientProbability = GetCoefficientProbability(settings);
            foreach (var p in allPeaks)
            {
                p.Conc.Value *= 100.0;
                p.Conc.Delta *= 100.0;
                p.Conc2.Value *= 100.0;
                p.Conc2.Delta *= 100.0;
                var uExt = p.Extras.GetExtraValue(OtherCalcUExtConst, double.NaN);
                p.ConcMolar.Value *= 100.0;
                // The molar deltas also become expanded uncertainties. Example: 0.001 turns into
                // 0.001·100·2 = 0.2 with k = 2, unless a supplied expanded value replaces it. Mass
                // and volume deltas are only multiplied by 100 and stay standard.
                p.ConcMolar.Delta = double.IsNaN(uExt) ? p.ConcMolar.Delta * 100.0 * coefficientProbability : uExt;
                p.ConcMolar2.Value *= 100.0;
                p.ConcMolar2.Delta = double.IsNaN(uExt) ? p.ConcMolar2.Delta * 100.0 * coefficientProbability : uExt;
                p.ConcMass.Value *= 100.0;
                p.ConcMass.Delta *= 100.0;
                p.ConcMass2.Value *= 100.0;
                p.ConcMass2.Delta *= 100.0;
                p.ConcVolume.Value *= 100.0;
                p.ConcVolume.Delta *= 100.0;
                p.ConcVolume2.Value *= 100.0;
                p.ConcVolume2.Delta *= 100.0;
            }
        }

        /// <summary>
        /// In test mode it writes the settings, the component table and the two correlation
        /// matrices to a workbook under the common application data folder, and then opens it.
        /// </summary>
        public static void OutputTestData(Gost31369Settings settings, List<Gost31369Component> components, bool isTestMode)
        {
            if (!isTestMode)
            {
                return;
            }
            // Any existing workbook is deleted first so that each test run starts from a new file.
            // All errors, including errors from opening the file, are ignored.
            var relFilePath = "Welnovel\\Analytic31\\Gost31369_2021.xlsx";
            var absFilePath = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), relFilePath);
            var folder = Path.GetDirectoryName(absFilePath) ?? "";
            try
            {
                if (!Directory.Exists(folder))
                {
                    Directory.CreateDirectory(folder);
                }
                if (File.Exists(absFilePath))
                {
                    File.Delete(absFilePath);
                }
                var excel = new ExcelPackage(new FileInfo(absFilePath));
                var sheetSettings = excel.Workbook.Worksheets["Settings"] ??
                                    excel.Workbook.Worksheets.Add("Settings");
                // The Settings sheet holds one quantity per row, with the name in column 1, the
                // value in column 2 and, where present, the uncertainty in column 3.
                sheetSettings.Cells[1, 1].Value = nameof(Gost31369Settings.ConcType);
                sheetSettings.Cells[1, 2].Value = settings.ConcType;
                sheetSettings.Cells[2, 1].Value = nameof(Gost31369Settings.ConcUnit);
                sheetSettings.Cells[2, 2].Value = settings.ConcUnit;
                sheetSettings.Cells[3, 1].Value = nameof(Gost31369Settings.Pressure);
                sheetSettings.Cells[3, 2].Value = settings.Pressure;
                sheetSettings.Cells[4, 1].Value = nameof(Gost31369Settings.CombustionTemperature);
                sheetSettings.Cells[4, 2].Value = settings.CombustionTemperature;
                sheetSettings.Cells[5, 1].Value = nameof(Gost31369Settings.MeteringTemperature);
                sheetSettings.Cells[5, 2].Value = settings.MeteringTemperature;
                sheetSettings.Cells[6, 1].Value = Enthalpy;
                sheetSettings.Cells[6, 2].Value = settings.Enthalpy.Value;
                sheetSettings.Cells[6, 3].Value = settings.Enthalpy.Delta;
                sheetSettings.Cells[7, 1].Value = nameof(Gost31369Settings.ConfidenceFactor);
                sheetSettings.Cells[7, 2].Value = settings.ConfidenceFactor;
                sheetSettings.Cells[8, 1].Value = nameof(Gost31369Settings.ExtCalc);
                sheetSettings.Cells[8, 2].Value = settings.ExtCalc;
                sheetSettings.Cells[9, 1].Value = Mair;
                sheetSettings.Cells[9, 2].Value = settings.Mair.Value;
                sheetSettings.Cells[9, 3].Value = settings.Mair.Delta;
                sheetSettings.Cells[10, 1].Value = nameof(Gost31369Settings.Zair);
                sheetSettings.Cells[10, 2].Value = settings.Zair.Value;
                sheetSettings.Cells[10, 3].Value = settings.Zair.Delta;
                var sheetComponents = excel.Workbook.Worksheets["Components"] ??
                                      excel.Workbook.Worksheets.Add("Components");
                sheetComponents.Cells[1, 1].Value = "Component";
                sheetComponents.Cells[1, 2].Value = "x*";
                sheetComponents.Cells[1, 3].Value = "u(x*)";
                sheetComponents.Cells[1, 4].Value = "x";
                sheetComponents.Cells[1, 5].Value = "u(x)";
                sheetComponents.Cells[1, 6].Value = "M";
                sheetComponents.Cells[1, 7].Value = "u(M)";
                sheetComponents.Cells[1, 8].Value = "s";
                sheetComponents.Cells[1, 9].Value = "s(0°C)";
                sheetComponents.Cells[1, 10].Value = "u(s)";
                sheetComponents.Cells[1, 11].Value = "(Hc)g";
                sheetComponents.Cells[1, 12].Value = "u((Hc)g)";
                sheetComponents.Cells[1, 13].Value = "b";
                var rowC = 2;
                // Components are written from row 2 onward, one per row, in the order they were
                // built.
                foreach (var component in components)
                {
                    sheetComponents.Cells[rowC, 1].Value = component.Name;
                    sheetComponents.Cells[rowC, 2].Value = component.Xk;
                    sheetComponents.Cells[rowC, 3].Value = component.Uxk;
                    sheetComponents.Cells[rowC, 4].Value = component.X;
                    sheetComponents.Cells[rowC, 5].Value = component.Ux;
                    sheetComponents.Cells[rowC, 6].Value = component.M;
                    sheetComponents.Cells[rowC, 7].Value = component.Um;
                    sheetComponents.Cells[rowC, 8].Value = component.S;
                    sheetComponents.Cells[rowC, 9].Value = component.S0;
                    sheetComponents.Cells[rowC, 10].Value = component.Us;
                    sheetComponents.Cells[rowC, 11].Value = component.Hcg;
                    sheetComponents.Cells[rowC, 12].Value = component.UHcg;
                    sheetComponents.Cells[rowC, 13].Value = component.B;
                    rowC++;
                }
                var sheetRmm = excel.Workbook.Worksheets["r(Mi, Mj)"] ?? excel.Workbook.Worksheets.Add("r(Mi, Mj)");
                // Both matrices are written at the size of the component list. An index outside
                // either matrix throws before the save, the catch swallows it, and no workbook is
                // written.
                var count = components.Count;
                for (var i = 0; i < count; i++)
                {
                    for (var j = 0; j < count; j++)
                    {
                        sheetRmm.Cells[i + 1, j + 1].Value = settings.Rmm[i, j];
                    }
                }
                var sheetRxx = excel.Workbook.Worksheets["r(xi, xj)"] ?? excel.Workbook.Worksheets.Add("r(xi, xj)");
                for (var i = 0; i < count; i++)
                {
                    for (var j = 0; j < count; j++)
                    {
                        sheetRxx.Cells[i + 1, j + 1].Value = settings.Rxx[i, j];
                    }
                }
                excel.Save();
                // Opens the saved workbook with whichever program the system has associated with
                // the file type.
                Process.Start(absFilePath);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Saves two semicolon-separated lines: a header of column names and one row with the
        /// analysis date, chromatogram number and each parameter value in round-trip format.
        /// </summary>
        private static void Export2History(CombineData data, Gost31369Parameters21 result, string calcName)
        {
            var number = data.Package.Chromatogram.Number;
            var title = new[] { "Date", "Number", nameof(Gost31369Parameters21.MolarMass), nameof(Gost31369Parameters21.CompressFactor),
                nameof(Gost31369Parameters21.HighCombustionHeatMolar),nameof(Gost31369Parameters21.LowCombustionHeatMolar),
                nameof(Gost31369Parameters21.HighCombustionHeatMass),nameof(Gost31369Parameters21.LowCombustionHeatMass),
                nameof(Gost31369Parameters21.HighCombustionHeatVolume),nameof(Gost31369Parameters21.LowCombustionHeatVolume),
                nameof(Gost31369Parameters21.DensityAbs),nameof(Gost31369Parameters21.DensityRel),
                nameof(Gost31369Parameters21.HighWobbe),nameof(Gost31369Parameters21.LowWobbe),
            };
            var lines = new[] {
                data.Package.Chromatogram.AnalyseDate.ToString("yyyy-MM-dd HH:mm:ss"),
                number.ToString(),
                result.MolarMass.Value.ToString("R"),
                result.CompressFactor.Value.ToString("R"),
                result.HighCombustionHeatMolar.Value.ToString("R"),
                result.LowCombustionHeatMolar.Value.ToString("R"),
                result.HighCombustionHeatMass.Value.ToString("R"),
                result.LowCombustionHeatMass.Value.ToString("R"),
                result.HighCombustionHeatVolume.Value.ToString("R"),
                result.LowCombustionHeatVolume.Value.ToString("R"),
                result.DensityAbs.Value.ToString("R"),
                result.DensityRel.Value.ToString("R"),
                result.HighWobbe.Value.ToString("R"),
                result.LowWobbe.Value.ToString("R"),
            };
            var data2Save = new[] { string.Join(";", title), string.Join(";", lines) };
            CombineHelper.SaveHistory(data, data2Save, calcName);
        }

        /// <summary>
        /// Unknown enum values keep the default k = 2.0.
        /// </summary>
        private static double GetCoefficientProbability(CombineSettings settings)
        {
            var probabilityCoefficient = 2.0;
            var probability = CombineBase.GetValue(settings.Calculations, _calcName, ConfidenceProbability,
                Probability31369.P9545);
            // Example: P95 gives k = 1.96, P9545 gives 2.0 and P99 gives 2.576. The value is read
            // under _calcName, so it depends on GetReportSection having set that name.
            switch (probability)
            {
                case Probability31369.P95:
                    probabilityCoefficient = 1.96;
                    break;
                case Probability31369.P9545:
                    probabilityCoefficient = 2.0;
                    break;
                case Probability31369.P99:
                    probabilityCoefficient = 2.576;
                    break;
            }
            return probabilityCoefficient;
        }
    }

}
