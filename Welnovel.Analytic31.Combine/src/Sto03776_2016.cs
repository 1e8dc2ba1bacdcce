/*
 * Builds one report section for a helium purity calculation in one of two modes. GetReportSection
 * stores the calculation name in the static _calcName, reads its settings through
 * CombineBase.GetValue and picks calibration mode or passport mode. Calibration mode sends peaks
 * from chosen chromatograms through GetGradTable, which groups them by peak name and standard
 * concentration and scores repeatability with GetFactOsko; GetReportGradTable then renders one
 * table per peak. Passport mode matches peaks to named groups by synonym
 * (CreatePeaksWithSynonymsTable, FindPeakInRef), averages and grades them in GetFinallyTable, and
 * PassportReport renders one table. GetNamesAndMethods reads _calcName, so GetReportSection must
 * run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.Analytic31.Combine.Base;
using Welnovel.Analytic31.Combine.Properties;
using Welnovel.ReportHelper;
using System.Collections.ObjectModel;
using Welnovel.Controls.Common;
using Welnovel.Reference;
using System.Globalization;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Manager;
using Welnovel.Reference.Dialog.Controls;

namespace Welnovel.Analytic31.Combine.Calculations
{
    /// <summary>
    /// Every member is static, and the only mutable state is _calcName, so all calls share that one
    /// field.
    /// </summary>
    public class Sto03776_2016
    {
        /// <summary>
        /// Serves as the settings Id and, in GetReportSection, as the fallback section title when
        /// the header parameter is missing.
        /// </summary>
        public const string Id = "Sto03776_2016";

        /// <summary>
        /// Key of the parameter holding the calibration chromatogram selection. DefaultSettings
        /// gives it an empty, locked value tied to the chromatogram selection action, and
        /// calibration mode reads the chosen list back through GetAdditionalChromatograms.
        /// </summary>
        public const string CommonCalibrationChromatogramsConst = "CommonCalibrationChromatograms";

        /// <summary>
        /// Key for the section heading. DefaultSettings stores a resource text under it, while
        /// GetReportSection falls back to Id when the key is absent, so these two defaults differ.
        /// </summary>
        private const string Sto0377Header = "Sto0377Header";

        /// <summary>
        /// Key for the detail switch, default true. GetReportSection reads it and passes its
        /// negation to GetFinallyTable.
        /// </summary>
        private const string Sto0377DetailPassport = "Sto0377DetailPassport";

        /// <summary>
        /// Key for the choice between passport and calibration mode, default passport.
        /// </summary>
        private const string CommonCalculationConst = "CommonCalculation";

        /// <summary>
        /// Key for the grade. A selects the tighter norms and the A footnote, and any other value
        /// selects the B ones.
        /// </summary>
        public const string MarkConst = "Sto03776Mark";

        /// <summary>
        /// The eight name keys below and the eight method keys after them are read by
        /// GetNamesAndMethods in one fixed order, helium through water, which GetFinallyTable
        /// relies on when it labels its rows by index.
        /// </summary>
        public const string HeliumNameConst = "Sto0377HeliumName";

        public const string HydrogenNameConst = "Sto0377HydrogenName";

        public const string NitrogenNameConst = "Sto0377NitrogenName";

        public const string OxygenArgonNameConst = "Sto0377OxygenArgonName";

        public const string Co2CoNameConst = "Sto0377Co2CoName";

        public const string HydrocarbonsNameConst = "Sto0377HydrocarbonsName";

        public const string NeonNameConst = "Sto0377NeonName";

        public const string WaterNameConst = "Sto0377WaterName";

        /// <summary>
        /// Helium and water each default to their own method text, here and in GetNamesAndMethods.
        /// The other six rows share one default.
        /// </summary>
        public const string HeliumMethodConst = "Sto0377HeliumMethod";

        public const string HydrogenMethodConst = "Sto0377HydrogenMethod";

        public const string NitrogenMethodConst = "Sto0377NitrogenMethod";

        public const string OxygenArgonMethodConst = "Sto0377OxygenArgonMethod";

        public const string Co2CoMethodConst = "Sto0377Co2CoMethod";

        public const string HydrocarbonsMethodConst = "Sto0377HydrocarbonsMethod";

        public const string NeonMethodConst = "Sto0377NeonMethod";

        public const string WaterMethodConst = "Sto0377WaterMethod";

        /// <summary>
        /// Starts null and is overwritten at the top of each GetReportSection call. Every
        /// CombineBase call in the class passes it as the calculation key.
        /// </summary>
        private static string _calcName;

        /// <summary>
        /// Returns a new settings object on each call, so a caller may change it without affecting
        /// later calls. The defaults here are repeated as fallbacks in GetReportSection and
        /// GetNamesAndMethods, so changing one default means changing it there too; only the header
        /// differs, since its fallback is Id. "CommonNewPdfPage" is written as a literal key rather
        /// than through a constant.
        /// </summary>
        public static CalculationSettings DefaultSettings()
        {
            return new CalculationSettings
            {
                Id = Id,
                Version = 4,
                IsActive = true,
                IsEnabled = true,
                Parameters = new ObservableCollection<Parameter>
                {
                    new Parameter {Name = Sto0377Header, Value = Resources.Sto03776_2016},
                    new Parameter {Name = CommonCalculationConst, Value = Sto03776CalculateType.Passport},
                    new Parameter
                    {
                        Name = CommonCalibrationChromatogramsConst,
                        Value = "",
                        Action = ActionId.CommonSelectChromatogramsForCalibration,
                        IsLock = true
                    },
                    new Parameter
                    {
                        Name = Sto0377DetailPassport,
                        Value = true
                    },
                    new Parameter {Name = HeliumNameConst, Value = Resources.Sto03776VolumeFractionHelium},
                    new Parameter {Name = HydrogenNameConst, Value = Resources.Sto0377VolumeFractionHydrogen},
                    new Parameter {Name = NitrogenNameConst, Value = Resources.Sto0377VolumeFractionNitrogen},
                    new Parameter {Name = OxygenArgonNameConst, Value = Resources.Sto0377VolumeFractionSumOxygenAndArgon},
                    new Parameter {Name = Co2CoNameConst, Value = Resources.Sto0377VolumeFractionSumCO2AndCO},
                    new Parameter {Name = HydrocarbonsNameConst, Value = Resources.Sto0377VolumeFractionHydrocarbons},
                    new Parameter {Name = NeonNameConst, Value = Resources.Sto0377VolumeFractionNeon},
                    new Parameter {Name = WaterNameConst, Value = Resources.Sto0377VolumeFractionWaterVapor},
                    new Parameter {Name = HeliumMethodConst, Value = Resources.Sto0377Tu52},
                    new Parameter {Name = HydrogenMethodConst, Value = Resources.Sto0377Sto776},
                    new Parameter {Name = NitrogenMethodConst, Value = Resources.Sto0377Sto776},
                    new Parameter {Name = OxygenArgonMethodConst, Value = Resources.Sto0377Sto776},
                    new Parameter {Name = Co2CoMethodConst, Value = Resources.Sto0377Sto776},
                    new Parameter {Name = HydrocarbonsMethodConst, Value = Resources.Sto0377Sto776},
                    new Parameter {Name = NeonMethodConst, Value = Resources.Sto0377Sto776},
                    new Parameter {Name = WaterMethodConst, Value = Resources.Sto0377Tu54},
                    new Parameter {Name = MarkConst, Value = Sto03776Mark.A},
                    new Parameter {Name = "CommonNewPdfPage", Value = false}
                }
            };
        }

        /// <summary>
        /// Returns the section for one calculation. Passport mode adds one table. Calibration mode
        /// adds one table per qualifying peak and can add none. Error cells are appended last in
        /// both modes.
        /// </summary>
        public static ReportSection GetReportSection(CombineData data, CombineSettings settings, string calcName)
        {
            // The name is kept in a static field that GetNamesAndMethods reads, so concurrent
            // report builds with different names would overwrite each other.
            _calcName = calcName;

            // The header parameter gives the section title. When it is absent the Id string is
            // used.
            var name = CombineBase.GetValue<string>(settings.Calculations, _calcName, Sto0377Header, Id);
            // SubSections starts as an empty list so that both modes can append with
            // AddSubSection.
            var section = new ReportSection()
            {
                Name = name,
                IsNewPdfPage = CombineBase.IsNewPage(settings.Calculations, _calcName),
                SubSections = new List<ReportSubSection>()
            };

            // An unset mode falls back to passport.
            var typeOfCalculate = CombineBase.GetValue(settings.Calculations, _calcName, CommonCalculationConst, Sto03776CalculateType.Passport);
            var chromNumber = data.Package.Chromatogram.Number;

            // A package without a chromatogram number cannot give a passport, so calibration mode
            // is forced whatever the setting says.
            if (chromNumber == 0)
                typeOfCalculate = Sto03776CalculateType.Grad;

            // Everything inside this branch works on the calibration chromatogram list, never on
            // the package's own best chromatograms.
            if (typeOfCalculate == Sto03776CalculateType.Grad)
            {
                try
                {
                    // Clears the "no chromatograms selected" error from the input section, since
                    // calibration mode reads its own chromatogram list. Any missing section or
                    // message throws, and that exception is ignored on purpose.
                    data.ReportSections.FirstOrDefault((ReportSection id) => id.Id == "InputData")
                        .Messages.FirstOrDefault(
                            (Cell s) => s.Style == CellStyle.Error && s.Value.ToString() == Resources.NotSelectedChromatograms).Value = null;
                }
                catch (Exception)
                {
                }
                // Calibration reads the chromatograms stored under the calibration parameter, not
                // the filtered set that passport mode uses.
                var allPeaksCollection = CombineBase.GetAdditionalChromatograms(settings.Calculations, data, _calcName, CommonCalibrationChromatogramsConst);
                var allPeaks = DataPreparation.GetAllPeaks(allPeaksCollection, settings);
                // GetGradTable returns one entry per distinct peak name, in the order the names
                // first appear in allPeaks, and that order becomes the order of the subsections.
                var table1 = GetGradTable(allPeaks);
                foreach (var pdcc in table1)
                {
                    // A peak is tabulated only if every concentration group has data. Water is
                    // always left out of the calibration tables.
                    if (pdcc.PeakDataConc.All(d => d.PeakData.Count != 0) && pdcc.PeakName.ToLower() != Resources.Sto0377Water.ToLower())
                    {
                        // Example: a peak with concentration groups 0.001 and 0.005, where only
                        // the first group has rows, is skipped whole rather than printed with one
                        // group.
                        var subsection = GetReportGradTable(pdcc.PeakName, pdcc.PeakDataConc);
                        if (subsection != null)
                            section.AddSubSection(subsection);
                    }
                }
            }
            else
            {
                // An unset grade falls back to A.
                var mark = CombineBase.GetValue<Sto03776Mark>(settings.Calculations, _calcName, MarkConst, Sto03776Mark.A);
                // Passport mode uses only the best chromatograms.
                var allPeaks = DataPreparation.GetAllPeaks(data, settings, ChromFilter.OnlyBest);
                // A new synonym table is built on every call, so matched peaks never carry over
                // from one report to the next.
                var peaksWithNames = CreatePeaksWithSynonymsTable();
                // A peak can land in several groups: a methane peak goes into both "Углеводороды"
                // and "Метан", and "Метан" has no case in GetFinallyTable.
                foreach (var p1 in allPeaks)
                    FindPeakInRef(p1, peaksWithNames);
                // Groups with no matched peaks are dropped here, which keeps the averaging in
                // GetFinallyTable from dividing by zero.
                var forPassportreport = peaksWithNames.Where(p => p.Peaks.Count > 0).ToList();
                // mark2 is the footnote under the passport table. Like the norm switch in
                // GetFinallyTable, any grade other than A takes the B text.
                var mark2 = "";
                if (mark == Sto03776Mark.A)
                {
                    mark2 = Resources.Sto03776MarkAText2;
                }
                else
                {
                    mark2 = Resources.Sto03776MarkBText2;
                }
                // Called after _calcName was set at the top of this method, which
                // GetNamesAndMethods needs.
                var namesAndMethods = GetNamesAndMethods(settings);
                // The setting is inverted. With detail off, every passing impurity shows the plain
                // "ok" text instead of a number.
                var stringOkTU = !CombineBase.GetValue(settings.Calculations, _calcName, Sto0377DetailPassport, true);
                // Only groups with peaks reach GetFinallyTable. Impurities whose groups were
                // dropped keep a volume of 0 there.
                var passportTable = GetFinallyTable(forPassportreport, mark, namesAndMethods, stringOkTU);
                // The footnote text is passed along so it is printed under the passport rows.
                var subsection = PassportReport(passportTable, mark2);
                if (subsection != null)
                    section.AddSubSection(subsection);
            }

            // Errors are appended after the subsections of whichever mode ran.
            CombineHelper.AddErrors2ReportSection(data, _calcName, section, true);
            return section;
        }

        /// <summary>
        /// Turns the matched groups into the eight passport rows. It averages each group, sets the
        /// grade norms, walks the groups to fill the impurity volumes and the running impurity sum,
        /// derives helium from that sum, and formats one result text per row. Both the loop and the
        /// final checks write result texts, but the checks run last, so they decide what is shown.
        /// </summary>
        private static List<PassportReport> GetFinallyTable(List<PeaksWithSynonyms> peaksWithSynonyms, Sto03776Mark mark, List<List<string>> namesAndMethods, bool stringOkTU)
        {
            // Every volume starts at 0 and every result at "", so an impurity whose group was
            // dropped counts as 0 and passes its norm. The empty string is also the marker that
            // the detail-mode checks test for. Example: with no hydrogen peaks and detail on, the
            // hydrogen row ends with the "less than 0.00001" text.
            var variables = new AllCalcVariables
            {
                HeliumVolumeDrySubstance = 0,
                HydrogenVolume = 0,
                NitrogenVolume = 0,
                OxygenPlusArgonVolume = 0,
                Co2PlusCoVolume = 0,
                HydrocarbonVolume = 0,
                WaterVapourVolume = 0,
                NeonVolume = 0,
                NormArgon = 0,
                NormCo2PlusCo = 0,
                NormHelium = 0,
                NormHydrocarbon = 0,
                NormHydrogen = 0,
                NormNeon = 0,
                NormNitrogen = 0,
                NormOxygen = 0,
                NormOxygenPlusArgon = 0,
                NormWater = 0,
                ResultArgon = "",
                ResultCo2PlusCo = "",
                ResultHelium = "",
                ResultHydrocarbon = "",
                ResultHydrogen = "",
                ResultNeon = "",
                ResultNitrogen = "",
                ResultOxygen = "",
                ResultOxygenPlusArgon = "",
                ResultWater = "",
                ConcUncCo2PlusCo = new DeltaValueRounded(0, 0, 0),
                ConcUncOxygenPlusArgon = new DeltaValueRounded(0, 0, 0),
                ConcUncWater = new DeltaValueRounded(0, 0, 0),
                ConcUncArgon = new DeltaValueRounded(0, 0, 0),
                ConcUncHelium = new DeltaValueRounded(0, 0, 0),
                ConcUncHydrocarbon = new DeltaValueRounded(0, 0, 0),
                ConcUncHydrogen = new DeltaValueRounded(0, 0, 0),
                ConcUncNeon = new DeltaValueRounded(0, 0, 0),
                ConcUncNitrogen = new DeltaValueRounded(0, 0, 0),
                ConcUncOxygen = new DeltaValueRounded(0, 0, 0)
            };
            // Example for hydrocarbons: methane at 0.00002 and 0.00004 in two chromatograms plus
            // ethane at 0.00001 gives 0.00003 + 0.00001 = 0.00004. Peaks are grouped by their own
            // lower-cased name, so "CH4" and "Метан" count as two compounds and are added, not
            // averaged. In the other groups, a peak added twice by FindPeakInRef weighs double in
            // the mean.
            foreach (var pws in peaksWithSynonyms)
            {
                // Mean of the found concentrations; for hydrocarbons, the sum of each compound's
                // mean. Only non-empty groups get here.
                pws.AverConc = pws.TableName == "Углеводороды"
                    ? pws.Peaks.GroupBy(c => c.Name.ToLower()).Sum(g => g.Sum(c => c.Conc.Value) / g.Count())
                    : pws.Peaks.Sum(c => c.Conc.Value) / pws.Peaks.Count;
            }

            // Grade A has the tighter limits. Any other mark falls to the grade B values.
            switch (mark)
            {
                case Sto03776Mark.A:
                    // These values fill the Norm column and drive the pass checks after the loop.
                    // The helium norm appears only in its Norm text.
                    variables.NormHelium = 99.995;
                    variables.NormHydrogen = 0.0001;
                    variables.NormNitrogen = 0.0005;
                    variables.NormOxygenPlusArgon = 0.0001;
                    variables.NormCo2PlusCo = 0.0002;
                    variables.NormHydrocarbon = 0.0001;
                    variables.NormNeon = 0.004;
                    variables.NormWater = 0.0005;
                    break;
                default:
                    variables.NormHelium = 99.99;
                    variables.NormHydrogen = 0.0025;
                    variables.NormNitrogen = 0.002;
                    variables.NormOxygenPlusArgon = 0.0006;
                    variables.NormCo2PlusCo = 0.001;
                    variables.NormHydrocarbon = 0.0005;
                    variables.NormNeon = 0.009;
                    variables.NormWater = 0.002;
                    break;
            }

            // Helium is never measured. It is taken as 100 minus the sum of the impurities counted
            // here.
            var sumWithoutHelium = 0d;
            // Stays true unless a combined O2+Ar group averages below 1e-5.
            var argonIsOk = true;

            foreach (var pws in peaksWithSynonyms)
            {
                // The "Гелий" and "Метан" groups have no case, so a measured helium peak or the
                // separate methane group is averaged and then has no effect on any row.
                switch (pws.TableName)
                {
                    case "Водород":
                        // Below the 1e-5 detection limit the impurity adds nothing to the sum, and
                        // its volume stays 0.
                        if (pws.AverConc < 1e-5)
                        {
                            if (stringOkTU)
                            {
                                variables.ResultHydrogen = Resources.Sto0377ResultOk;
                            }
                            else
                            {
                                // The "less than" text quotes the grade norm to four decimals. For
                                // example, grade B hydrogen gives the norm 0.0025.
                                variables.ResultHydrogen = Resources.Sto0377Less + " " +
                                           variables.NormHydrogen.ToString("F4");
                            }
                        }
                        else
                        {
                            // Only an impurity above its detection limit enters the sum from which
                            // helium is derived.
                            sumWithoutHelium = sumWithoutHelium + pws.AverConc;
                            variables.HydrogenVolume = pws.AverConc;
                            // Every uncertainty is 20 % of the value. Example: 0.0004 gives 0.0004
                            // ± 0.00008.
                            variables.ConcUncHydrogen = new DeltaValueRounded(variables.HydrogenVolume, 0.2 * variables.HydrogenVolume, 0);
                        }
                        break;

                    // Nitrogen follows the same detection rule, limit and 20 % uncertainty as
                    // hydrogen.
                    case "Азот":
                        if (pws.AverConc < 1e-5)
                        {
                            if (stringOkTU)
                            {
                                variables.ResultNitrogen = Resources.Sto0377ResultOk;
                            }
                            else
                            {
                                variables.ResultNitrogen = Resources.Sto0377Less + " " +
                                                   variables.NormNitrogen.ToString("F4");
                            }

                        }
                        else
                        {
                            sumWithoutHelium = sumWithoutHelium + pws.AverConc;
                            variables.NitrogenVolume = pws.AverConc;
                            variables.ConcUncNitrogen = new DeltaValueRounded(variables.NitrogenVolume, 0.2 * variables.NitrogenVolume, 0);
                        }
                        break;
                    case "Кислород":
                        // Separate oxygen and argon peaks add up into one combined value. The
                        // combined value is added to the helium sum only after the loop, through
                        // argonIsOk.
                        variables.OxygenPlusArgonVolume = variables.OxygenPlusArgonVolume + pws.AverConc;
                        break;
                    case "Аргон":
                        variables.OxygenPlusArgonVolume = variables.OxygenPlusArgonVolume + pws.AverConc;
                        break;
                    case "O2+Ar":
                        if (pws.AverConc < 1e-5)
                        {
                            // A combined O2+Ar peak below the limit keeps the separate O2 and Ar
                            // amounts out of the helium sum. The combined volume is still judged
                            // against its norm.
                            argonIsOk = false;
                            if (stringOkTU)
                            {
                                variables.ResultOxygenPlusArgon = Resources.Sto0377ResultOk;
                            }
                            else
                            {
                                variables.ResultOxygenPlusArgon = Resources.Sto0377Less + " " +
                                                          variables.NormOxygenPlusArgon.ToString("F4");
                            }
                        }
                        else
                        {
                            // A combined peak replaces, rather than adds to, any O2 and Ar summed
                            // before it. The order of groups in the synonym table decides which
                            // wins.
                            variables.OxygenPlusArgonVolume = pws.AverConc;
                        }
                        break;
                    // A CO2 group below 1e-5 sets neither a volume nor a text, and the CO2+CO
                    // check after the loop then decides the row. Above the limit it adds to both
                    // the combined volume and the helium sum.
                    case "CO2":
                        if (pws.AverConc < 1e-5)
                        {
                        }
                        else { variables.Co2PlusCoVolume = variables.Co2PlusCoVolume + pws.AverConc; sumWithoutHelium = sumWithoutHelium + pws.AverConc; }
                        break;
                    // CO is handled exactly like CO2 and shares its combined volume.
                    case "CO":
                        if (pws.AverConc < 1e-5)
                        {
                        }
                        else { variables.Co2PlusCoVolume = variables.Co2PlusCoVolume + pws.AverConc; sumWithoutHelium = sumWithoutHelium + pws.AverConc; }
                        break;
                    case "CO2+CO":
                        if (pws.AverConc < 1e-5)
                        {
                            if (stringOkTU)
                            {
                                variables.ResultCo2PlusCo = Resources.Sto0377ResultOk;
                            }
                            else
                            {
                                variables.ResultCo2PlusCo = Resources.Sto0377Less + " " +
                                                    variables.NormCo2PlusCo.ToString("F4");
                            }
                        }
                        else
                        {
                            // This assignment replaces CO2 and CO already summed, yet those
                            // amounts stay in the helium sum. The combined value itself is never
                            // added to it.
                            variables.Co2PlusCoVolume = pws.AverConc;
                        }
                        break;
                    case "Водяные пары":
                        // Water is stored without a detection check and is never added to the
                        // helium sum, so the helium value is on a dry basis.
                        foreach (var p in pws.Peaks)
                        {
                            // Each pass stores the same group mean, so the stored value equals
                            // AverConc for any number of peaks.
                            variables.WaterVapourVolume = pws.AverConc;
                        }
                        // The water uncertainty is built here from whatever volume was stored.
                        variables.ConcUncWater = new DeltaValueRounded(variables.WaterVapourVolume, 0.2 * variables.WaterVapourVolume, 0);
                        break;
                    case "Неон":
                        // Neon has its own detection limit of 0.0005, and hydrocarbons have 2e-5.
                        if (pws.AverConc < 0.0005)
                        {
                            if (stringOkTU)
                            {
                                variables.ResultNeon = Resources.Sto0377ResultOk;
                            }
                            else
                            {
                                variables.ResultNeon = Resources.Sto0377Less + " " +
                                               variables.NormNeon.ToString("F4");
                            }
                        }
                        else
                        {
                            sumWithoutHelium = sumWithoutHelium + pws.AverConc;
                            variables.NeonVolume = pws.AverConc;
                            variables.ConcUncNeon = new DeltaValueRounded(variables.NeonVolume, 0.2 * variables.NeonVolume, 0);
                        }
                        break;
                    case "Углеводороды":
                        // The limit applies to the summed hydrocarbon mean, not to each compound
                        // separately.
                        if (pws.AverConc < 2e-5)
                        {
                            if (stringOkTU)
                            {
                                variables.ResultHydrocarbon = Resources.Sto0377ResultOk;
                            }
                            else
                            {
                                variables.ResultHydrocarbon = Resources.Sto0377Less + " " +
                                                      variables.NormHydrocarbon.ToString("F4");
                            }
                        }
                        else
                        {
                            sumWithoutHelium = sumWithoutHelium + pws.AverConc;
                            variables.HydrocarbonVolume = pws.AverConc;
                            variables.ConcUncHydrocarbon = new DeltaValueRounded(variables.HydrocarbonVolume, 0.2 * variables.HydrocarbonVolume, 0);
                        }
                        break;
                }
            }
            // O2 and Ar, whether separate or combined, join the helium sum here and only here.
            if (argonIsOk)
                sumWithoutHelium = sumWithoutHelium + variables.OxygenPlusArgonVolume;

            // The combined uncertainties are built after the loop because their volumes may come
            // from several cases.
            variables.ConcUncOxygenPlusArgon = new DeltaValueRounded(variables.OxygenPlusArgonVolume, 0.2 * variables.OxygenPlusArgonVolume, 0);
            // Both combined uncertainties are 20 % of their final combined volume, so a combined
            // peak that replaced the separate amounts sets the uncertainty too.
            variables.ConcUncCo2PlusCo = new DeltaValueRounded(variables.Co2PlusCoVolume, 0.2 * variables.Co2PlusCoVolume, 0);


            // Example: hydrogen 0.0004, nitrogen 0.001 and O2+Ar 0.0002 sum to 0.0016, which gives
            // helium 99.9984.
            variables.HeliumVolumeDrySubstance = 100 - sumWithoutHelium;
            // Uncertainty is likewise 20 % of helium. Helium has no pass check: its result is only
            // the number to three decimals.
            variables.ConcUncHelium = new DeltaValueRounded(variables.HeliumVolumeDrySubstance, 0.2 * variables.HeliumVolumeDrySubstance, 0);
            // F3 uses the current culture, so 99.9984 prints as 99.998 with that culture's decimal
            // separator.
            variables.ResultHelium = variables.HeliumVolumeDrySubstance.ToString("F3");
            // Each impurity gets one of three verdicts: below the norm it passes, above the fixed
            // upper cutoff (0.005, or 0.011 for neon) it is reported against that cutoff, and
            // otherwise it is reported against the norm. This step overwrites any text set in the
            // loop, except the "less than" text kept when the result was already filled.
            if (variables.HydrogenVolume < variables.NormHydrogen)
            {
                if (stringOkTU)
                {
                    variables.ResultHydrogen = Resources.Sto0377ResultOk;
                }
                else
                {
                    // In detail mode the number is printed only if the loop left no text. A value
                    // under the detection limit is then replaced by the "less than" limit.
                    if (variables.ResultHydrogen == "")
                        variables.ResultHydrogen = variables.ConcUncHydrogen.Value.ToString() + " ± " +
                                                   variables.ConcUncHydrogen.Delta.ToString();
                    // Under the detection limit the loop leaves the volume at 0, so in detail mode
                    // this line always replaces the loop's "less than norm" text with the "less
                    // than 0.00001" text. The second test alone already catches a volume of
                    // exactly 0.
                    if (variables.HydrogenVolume.IsEqual(0.0, 1e-15) || variables.HydrogenVolume < 1e-5)
                        variables.ResultHydrogen = Resources.Sto0377Less + " 0.00001";
                }
            }
            else if (variables.HydrogenVolume > 0.005)
            {
                // The cutoff prints with F3, so 0.005 appears as 0.005, while the norm in the
                // other branch prints with F4.
                variables.ResultHydrogen = Resources.Sto03776MoreNorm + " " + (0.005).ToString("F3") + " (" + variables.ConcUncHydrogen.Value.ToString() + " ± " +
                                           variables.ConcUncHydrogen.Delta.ToString() + ")";
            }
            else
            {
                //Если не входит в диапазон
                variables.ResultHydrogen = Resources.Sto03776MoreNorm + " " + variables.NormHydrogen.ToString("F4") +
                                           " (" + variables.ConcUncHydrogen.Value.ToString() + " ± " +
                                           variables.ConcUncHydrogen.Delta.ToString() + ")";
            }
            // Nitrogen uses the same three verdicts and the same 0.005 cutoff as hydrogen.
            if (variables.NitrogenVolume < variables.NormNitrogen)
            {
                if (stringOkTU)
                {
                    variables.ResultNitrogen = Resources.Sto0377ResultOk;
                }
                else
                {
                    if (variables.ResultNitrogen == "")
                        variables.ResultNitrogen = variables.ConcUncNitrogen.Value.ToString() + " ± " + variables.ConcUncNitrogen.Delta.ToString();
                    if (variables.NitrogenVolume.IsEqual(0.0, 1e-15) || variables.NitrogenVolume < 1e-5)
                        variables.ResultNitrogen = Resources.Sto0377Less + " 0.00001";

                }
            }
            else if (variables.NitrogenVolume > 0.005)
            {
                variables.ResultNitrogen = Resources.Sto03776MoreNorm + " " + (0.005).ToString("F3") + " (" + variables.ConcUncNitrogen.Value.ToString() + " ± " +
                                           variables.ConcUncNitrogen.Delta.ToString() + ")";
            }
            else
            {
                variables.ResultNitrogen = Resources.Sto03776MoreNorm + " " + variables.NormNitrogen.ToString("F4")
                                           + " (" + variables.ConcUncNitrogen.Value.ToString() + " ± " +
                                           variables.ConcUncNitrogen.Delta.ToString() + ")";
            }
            // When the combined O2+Ar group was under its limit, the volume judged here holds only
            // the separate O2 and Ar amounts, if any were found.
            if (variables.OxygenPlusArgonVolume < variables.NormOxygenPlusArgon)
            {
                if (stringOkTU)
                {
                    variables.ResultOxygenPlusArgon = Resources.Sto0377ResultOk;
                }
                else
                {
                    if (variables.ResultOxygenPlusArgon == "")
                        variables.ResultOxygenPlusArgon = variables.ConcUncOxygenPlusArgon.Value.ToString() + " ± " +
                                                      variables.ConcUncOxygenPlusArgon.Delta.ToString();
                    if (variables.OxygenPlusArgonVolume.IsEqual(0.0, 1e-15) || variables.OxygenPlusArgonVolume < 1e-5)
                        variables.ResultOxygenPlusArgon = Resources.Sto0377Less + " 0.00001";

                }
            }
            else if (variables.OxygenPlusArgonVolume > 0.005)
            {
                variables.ResultOxygenPlusArgon = Resources.Sto03776MoreNorm + " " + (0.005).ToString("F3") + " (" + variables.ConcUncOxygenPlusArgon.Value.ToString() + " ± " +
                                                  variables.ConcUncOxygenPlusArgon.Delta.ToString() + ")";
            }
            else
            {
                variables.ResultOxygenPlusArgon = Resources.Sto03776MoreNorm + " " + variables.NormOxygenPlusArgon.ToString("F4")
                                                  + " (" + variables.ConcUncOxygenPlusArgon.Value.ToString() + " ± " +
                                                  variables.ConcUncOxygenPlusArgon.Delta.ToString() + ")";
            }
            // Example at grade A: separate CO2 at 0.0003 and CO at 0.0001 give 0.0004. That is
            // above the 0.0002 norm and below 0.005, so the row is reported against the norm, and
            // both amounts are already in the helium sum.
            if (variables.Co2PlusCoVolume < variables.NormCo2PlusCo)
            {
                if (stringOkTU)
                {
                    variables.ResultCo2PlusCo = Resources.Sto0377ResultOk;
                }
                else
                {
                    if (variables.ResultCo2PlusCo == "")
                        variables.ResultCo2PlusCo = variables.ConcUncCo2PlusCo.Value.ToString() + " ± " + variables.ConcUncCo2PlusCo.Delta.ToString();
                    if (variables.Co2PlusCoVolume.IsEqual(0.0, 1e-15) || variables.Co2PlusCoVolume < 1e-5)
                        variables.ResultCo2PlusCo = Resources.Sto0377Less + " 0.00001";
                }
            }
            else if (variables.Co2PlusCoVolume > 0.005)
            {
                variables.ResultCo2PlusCo = Resources.Sto03776MoreNorm + " " + (0.005).ToString("F3") + " (" + variables.ConcUncCo2PlusCo.Value.ToString() + " ± " +
                                            variables.ConcUncCo2PlusCo.Delta.ToString() + ")";
            }
            else
            {
                variables.ResultCo2PlusCo = Resources.Sto03776MoreNorm + " " + variables.NormCo2PlusCo.ToString("F4")
                                            + " (" + variables.ConcUncCo2PlusCo.Value.ToString() + " ± " +
                                            variables.ConcUncCo2PlusCo.Delta.ToString() + ")";
            }
            // The detail-mode floor here is 2e-5, which matches the hydrocarbon limit in the loop,
            // instead of 1e-5.
            if (variables.HydrocarbonVolume < variables.NormHydrocarbon)
            {
                if (stringOkTU)
                {
                    variables.ResultHydrocarbon = Resources.Sto0377ResultOk;
                }
                else
                {
                    if (variables.ResultHydrocarbon == "")
                        variables.ResultHydrocarbon = variables.ConcUncHydrocarbon.Value.ToString() + " ± " + variables.ConcUncHydrocarbon.Delta.ToString();
                    if (variables.HydrocarbonVolume.IsEqual(0.0, 1e-15) || variables.HydrocarbonVolume < 2e-5)
                        variables.ResultHydrocarbon = Resources.Sto0377Less + " 0.00002";
                }
            }
            else if (variables.HydrocarbonVolume > 0.005)
            {
                variables.ResultHydrocarbon = Resources.Sto03776MoreNorm + " " + (0.005).ToString("F3") + " (" + variables.ConcUncHydrocarbon.Value.ToString() + " ± " + variables.ConcUncHydrocarbon.Delta.ToString() + ")";
            }
            else
            {
                variables.ResultHydrocarbon = Resources.Sto03776MoreNorm + " " + variables.NormHydrocarbon.ToString("F4")
                                              + " (" + variables.ConcUncHydrocarbon.Value.ToString() + " ± " + variables.ConcUncHydrocarbon.Delta.ToString() + ")";
            }
            // Neon has its own cutoff of 0.011 and its own floor of 0.0005. Example at grade A:
            // 0.006 is above the 0.004 norm and under 0.011, so it is reported against the norm.
            if (variables.NeonVolume < variables.NormNeon)
            {
                if (stringOkTU)
                {
                    variables.ResultNeon = Resources.Sto0377ResultOk;
                }
                else
                {
                    if (variables.ResultNeon == "")
                        variables.ResultNeon = variables.ConcUncNeon.Value.ToString() + " ± " + variables.ConcUncNeon.Delta.ToString();
                    if (variables.NeonVolume.IsEqual(0.0, 1e-15) || variables.NeonVolume < 0.0005)
                        variables.ResultNeon = Resources.Sto0377Less + " 0.0005";
                }
            }
            else if (variables.NeonVolume > 0.011)
            {
                variables.ResultNeon = Resources.Sto03776MoreNorm + " " + (0.011).ToString("F3") + " (" + variables.ConcUncNeon.Value.ToString() + " ± " +
                                       variables.ConcUncNeon.Delta.ToString() + ")";
            }
            else
            {
                variables.ResultNeon = Resources.Sto03776MoreNorm + " " + variables.NormNeon.ToString("F4")
                                       + " (" + variables.ConcUncNeon.Value.ToString() + " ± " +
                                       variables.ConcUncNeon.Delta.ToString() + ")";
            }
            // Water has only two verdicts and no upper cutoff, and the loop never writes its text.
            // So in detail mode a found value always prints as a number, while a zero value shows
            // the pass text instead of a "less than" text.
            if (variables.WaterVapourVolume < variables.NormWater)
            {
                if (stringOkTU)
                {
                    variables.ResultWater = Resources.Sto0377ResultOk;
                }
                else
                {
                    if (variables.ResultWater == "")
                        variables.ResultWater = variables.ConcUncWater.Value.ToString() + " ± " + variables.ConcUncWater.Delta.ToString();
                    //если не найдено
                    if (variables.WaterVapourVolume.IsEqual(0.0, 1e-15))
                        variables.ResultWater = Resources.Sto0377ResultOk;
                }
            }
            else
            {
                variables.ResultWater = Resources.Sto03776MoreNorm + " " + variables.NormWater.ToString("F4")
                                        + " (" + variables.ConcUncWater.Value.ToString() + " ± " +
                                        variables.ConcUncWater.Delta.ToString() + ")";
            }
            // Each row's Norm text joins an at-least or at-most prefix with the norm, helium to
            // three decimals and the impurities to four.
            var lastTable = new List<PassportReport>
            {
                new PassportReport
                {
                    // Row k uses names[k] and methods[k]. The order must match GetNamesAndMethods:
                    // helium, hydrogen, nitrogen, O2+Ar, CO2+CO, hydrocarbons, neon, water.
                    Name = namesAndMethods[0][0],
                    Method= namesAndMethods[1][0],
                    Norm = Resources.CommonAtLeast + " " + variables.NormHelium.ToString("F3"),
                    Results = variables.ResultHelium
                },
                new PassportReport
                {
                    Name = namesAndMethods[0][1],
                    Method= namesAndMethods[1][1],
                    Norm = Resources.CommonAtMost + " " + variables.NormHydrogen.ToString("F4"),
                    Results = variables.ResultHydrogen
                },
                new PassportReport
                {
                    Name = namesAndMethods[0][2],
                    Method= namesAndMethods[1][2],
                    Norm = Resources.CommonAtMost + " " + variables.NormNitrogen.ToString("F4"),
                    Results = variables.ResultNitrogen
                },
                new PassportReport
                {
                    Name = namesAndMethods[0][3],
                    Method= namesAndMethods[1][3],
                    Norm = Resources.CommonAtMost + " " + variables.NormOxygenPlusArgon.ToString("F4"),
                    Results = variables.ResultOxygenPlusArgon
                },
                new PassportReport
                {
                    Name = namesAndMethods[0][4],
                    Method= namesAndMethods[1][4],
                    Norm = Resources.CommonAtMost + " " + variables.NormCo2PlusCo.ToString("F4"),
                    Results = variables.ResultCo2PlusCo
                },
                new PassportReport
                {
                    Name = namesAndMethods[0][5],
                    Method= namesAndMethods[1][5],
                    Norm = Resources.CommonAtMost + " " + variables.NormHydrocarbon.ToString("F4"),
                    Results = variables.ResultHydrocarbon
                },
                new PassportReport
                {
                    Name = namesAndMethods[0][6],
                    Method= namesAndMethods[1][6],
                    Norm = Resources.CommonAtMost + " " + variables.NormNeon.ToString("F4"),
                    Results =variables.ResultNeon
                },
                new PassportReport
                {
                    Name = namesAndMethods[0][7],
                    Method= namesAndMethods[1][7],
                    Norm = Resources.CommonAtMost + " " + variables.NormWater.ToString("F4"),
                    Results = variables.ResultWater
                }
            };
            return lastTable;
        }


        /// <summary>
        /// Returns two parallel lists, names and then methods, in a fixed order of eight rows. It
        /// reads _calcName, so GetReportSection must have set it first.
        /// </summary>
        public static List<List<string>> GetNamesAndMethods(CombineSettings settings)
        {
            var names = new List<string>();
            var methods = new List<string>();
            // Both lists go into the outer list before they are filled, and the outer list holds
            // the same list objects, so the adds below show up in the returned table.
            var table = new List<List<string>>(){names, methods};
            names.Add(CombineBase.GetValue<string>(settings.Calculations, _calcName, HeliumNameConst, Resources.Sto03776VolumeFractionHelium));
            names.Add(CombineBase.GetValue(settings.Calculations, _calcName, HydrogenNameConst, Resources.Sto0377VolumeFractionHydrogen));
            names.Add(CombineBase.GetValue(settings.Calculations, _calcName, NitrogenNameConst, Resources.Sto0377VolumeFractionNitrogen));
            names.Add(CombineBase.GetValue(settings.Calculations, _calcName, OxygenArgonNameConst, Resources.Sto0377VolumeFractionSumOxygenAndArgon));
            names.Add(CombineBase.GetValue(settings.Calculations, _calcName, Co2CoNameConst, Resources.Sto0377VolumeFractionSumCO2AndCO));
            names.Add(CombineBase.GetValue(settings.Calculations, _calcName, HydrocarbonsNameConst, Resources.Sto0377VolumeFractionHydrocarbons));
            names.Add(CombineBase.GetValue(settings.Calculations, _calcName, NeonNameConst, Resources.Sto0377VolumeFractionNeon));
            names.Add(CombineBase.GetValue(settings.Calculations, _calcName, WaterNameConst, Resources.Sto0377VolumeFractionWaterVapor));
            methods.Add(CombineBase.GetValue(settings.Calculations, _calcName, HeliumMethodConst, Resources.Sto0377Tu52));
            methods.Add(CombineBase.GetValue(settings.Calculations, _calcName, HydrogenMethodConst, Resources.Sto0377Sto776));
            methods.Add(CombineBase.GetValue(settings.Calculations, _calcName, NitrogenMethodConst, Resources.Sto0377Sto776));
            methods.Add(CombineBase.GetValue(settings.Calculations, _calcName, OxygenArgonMethodConst, Resources.Sto0377Sto776));
            methods.Add(CombineBase.GetValue(settings.Calculations, _calcName, Co2CoMethodConst, Resources.Sto0377Sto776));
            methods.Add(CombineBase.GetValue(settings.Calculations, _calcName, HydrocarbonsMethodConst, Resources.Sto0377Sto776));
            methods.Add(CombineBase.GetValue(settings.Calculations, _calcName, NeonMethodConst, Resources.Sto0377Sto776));
            methods.Add(CombineBase.GetValue(settings.Calculations, _calcName, WaterMethodConst, Resources.Sto0377Tu54));
            // The result always holds exactly eight entries per list, which the fixed indices in
            // GetFinallyTable depend on.
            return table;
        }

        /// <summary>
        /// Rounds to the given number of significant digits and returns the text. It walks the
        /// fixed-point digits after the point, counts digits from the first nonzero one, collects
        /// one extra guard digit and rounds that decimal away from zero. Digits before the point
        /// are never counted, so 123.456 with 3 digits stays 123.456.
        /// </summary>
        public static string RoundSignificant(double value, int digits)
        {
            // right turns true at the first nonzero fractional digit and stays true, and after
            // that zeros count as significant.
            var right = false;
            // If the parsing below throws, this culture-formatted G value is returned instead.
            var ourString = value.ToString("G" + digits);
            var dec = "";
            try
            {
                // F16 with the invariant culture always gives a '.' separator and a fractional
                // part to walk through.
                var arr = value.ToString("F16", CultureInfo.InvariantCulture).Split('.');
                var dig = 0;
                ourString = arr[0] + ".";
                // Example: 0.012345 with 3 digits collects 0, 1, 2, 3 and 4, so dec becomes
                // "01234". The leading zero is kept but not counted, and rounding to four places
                // gives 0.0123. A fraction that is all zeros never counts a digit, so every
                // fractional digit is collected.
                for (var i = 0; i < arr[1].Length; i++)
                {
                    if (arr[1][i] != '0')
                        right = true;
                    // Stops one digit past the requested count so the extra digit can drive the
                    // rounding. Leading zeros after the point are not counted until the first
                    // nonzero digit appears.
                    if (dig == digits + 1)
                        break;
                    // ourString holds the integer part plus the collected digits for parsing,
                    // while dec holds only the collected digits, whose count sets the rounding
                    // places.
                    ourString += arr[1][i];
                    dec += arr[1][i];
                    if (arr[1][i] != '0' || right)
                        dig++;
                }

                // Rounds to one fewer decimal place than were collected, dropping the guard digit.
                // Example: 0.012345 with 3 digits collects "0123", then rounds to 3 places and
                // gives 0.012. Values of 1 or more round on the fractional digits only.
                var result = Math.Round(decimal.Parse(ourString, CultureInfo.InvariantCulture), dec.Length - 1, MidpointRounding.AwayFromZero);
                // Invariant formatting gives a '.' separator whatever the current culture. The
                // decimal keeps the trailing zeros of its rounding scale, so 0.5 with 3 digits
                // comes back as "0.500".
                ourString = result.ToString(CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                //ignored
            }
            return ourString;
        }

        /// <summary>
        /// Builds the passport table: four headed columns, one row per entry of finalTable in the
        /// given order, and one footer message. Every result cell gets the Good style regardless of
        /// its verdict.
        /// </summary>
        private static ReportSubSection PassportReport(List<PassportReport> finalTable, string mark2)
        {
            var section = new ReportSubSection
            {
                Id = "PassportReport",
                Name = "",
                Style = TableStyle.Bordered,
                Table = new ReportTable()
            };
            section.AddKeyAndSimpleHeader("IndicatorsName", Resources.Sto0377IndicatorsName);
            section.AddKeyAndSimpleHeader("TestMethod", Resources.Sto0377TestMethod);
            section.AddKeyAndSimpleHeader("NdNorm", Resources.Sto0377NdNorm);
            section.AddKeyAndSimpleHeader("TestResults", Resources.Sto0377TestResults);
            foreach (var table in finalTable)
            {
                // Cells follow the order of the four headers: name, method, norm, result.
                section.Table.Add(new Cells(
                    new Cell(table.Name, "R"),
                    new Cell(table.Method, "R"),
                    new Cell(table.Norm, "R"),
                    new Cell(table.Results, CellStyle.Good, "R")));
            }
            // The grade text and the warranty-period text go under the table as one message.
            section.Messages.AddCell(mark2 + "\n \n" + Resources.Sto0377WarrantyPeriod, "R");
            return section;
        }

        /// <summary>
        /// Builds one calibration table for one peak, with one row per chromatogram row inside each
        /// concentration group. Group-level values (average area, Osko, actual Osko, verdict) and
        /// the peak-wide mean factor repeat on every row they apply to.
        /// </summary>
        private static ReportSubSection GetReportGradTable(string peak, List<GradTableChildConc> gtC)
        {
            // With the ten headers added below counted from zero, indices 4, 6, 7, 8 and 9 in
            // GroupForColumns are the average area, mean factor, Osko, actual Osko and verdict
            // columns, the ones whose values repeat across rows.
            var section = new ReportSubSection
            {
                Id = "ReportGradTable",
                Name = peak,
                Style = TableStyle.Bordered,
                SimpleHeaders = new List<string>(),
                GroupForColumns = new List<int> { 4, 6, 7, 8, 9 },
                Table = new ReportTable()
            };
            // The order of these ten headers must match the order of the Cells in the row loop
            // below.
            section.AddKeyAndSimpleHeader("ChromNumber", "#");
            section.AddKeyAndSimpleHeader("CalibrationDate", Resources.MainCalibrationDate);
            section.AddKeyAndSimpleHeader("Concentration", Resources.CommonConcentration);
            section.AddKeyAndSimpleHeader("Area", Resources.PeakParamArea);
            section.AddKeyAndSimpleHeader("AverageArea", Resources.Sto0377AverageArea);
            section.AddKeyAndSimpleHeader("K", Resources.Sto0377GradK);
            section.AddKeyAndSimpleHeader("AverageK", Resources.Sto0377AverageK);
            section.AddKeyAndSimpleHeader("Osko", Resources.Sto0377Osko);
            section.AddKeyAndSimpleHeader("FactOsko", Resources.Sto0377FactOsko);
            section.AddKeyAndSimpleHeader("Result", Resources.Sto0377ResultSatUnsat);

            // The mean factor pools every chromatogram of every concentration for this peak, not
            // an average of per-concentration averages. The caller only passes peaks whose groups
            // are all non-empty, so the count is never zero here.
            var averageAllK = gtC.Sum(p => p.PeakData.Sum(k => k.K)) / gtC.Sum(p => p.PeakData.Count);

            foreach (var concentration in gtC)
            {
                // A missing or NaN average area is printed as "-" rather than a number.
                var averageArea = concentration.AverageArea.IsNull() || double.IsNaN(concentration.AverageArea) ? "-" : RoundSignificant(concentration.AverageArea, 3);
                // Osko prints with one decimal, so the threshold of 1 set in GetGradTable appears
                // the same in every group.
                var osko = concentration.Osko.IsNull() || double.IsNaN(concentration.Osko) ? "-" : concentration.Osko.ToString("F1");
                // NaN here comes from a concentration backed by a single chromatogram.
                var oskoFact = concentration.OskoFact.IsNull() || double.IsNaN(concentration.OskoFact) ? "-" : RoundSignificant(concentration.OskoFact, 2);
                // The verdict text comes from the Result flag that GetGradTable set for the group.
                var result = concentration.Result ? Resources.Sto0377Ud : Resources.Sto0377Neud;
                foreach (var child in concentration.PeakData)
                {
                    // Going through decimal prints the standard concentration without exponent
                    // notation, for example 0.00005 instead of 5E-05.
                    var rec = Convert.ToDecimal(concentration.ResultReportConcentration).ToString();
                    // K and the mean factor print to three significant digits in the current
                    // culture's G format, while areas go through RoundSignificant.
                    var k = child.K.ToString("G3");
                    var aver = averageAllK.ToString("G3");
                    section.Table.Add(new Cells(
                        new Cell(child.ChromNumber, "R"),
                        new Cell(child.DateTime, "R"),
                        new Cell(rec, "R"),
                        new Cell(RoundSignificant(child.Area, 3), "R"),
                        new Cell(averageArea, "R"),
                        new Cell(k, "R"),
                        new Cell(aver, "R"),
                        new Cell(osko, "R"),
                        new Cell(oskoFact, "R"),
                        new Cell(result, "R")));
                }
            }
            return section;
        }

        /// <summary>
        /// Builds the calibration groups for each peak name in three passes. The first creates
        /// candidate concentration groups and keeps one per key, the second fills each group with
        /// the rows whose standard concentration matches, and the third computes each group's
        /// average area, actual Osko and verdict.
        /// </summary>
        public static List<GradTable> GetGradTable(List<PeakWrapper> allPeaks)
        {
            var peaks = new List<string>();
            foreach (var peak in allPeaks)
            {
                // The names are collected before allPeaks is re-sorted, and Distinct keeps first
                // occurrences in order, so the groups follow the input's first-appearance order.
                peaks.Add(peak.Name);
            }
            peaks = peaks.Distinct().ToList();
            // Sorting by name, then chromatogram number, then concentration fixes which row each
            // concentration group takes first and the order in which table rows appear.
            allPeaks = allPeaks.OrderBy(n => n.Name).ThenBy(nch => nch.ChromNumber).ThenBy(ch => ch.Conc.Value).ToList();

            var gradTableConclusion = new List<GradTable>();
            foreach (var str in peaks)
                gradTableConclusion.Add(new GradTable { PeakName = str, PeakDataConc = new List<GradTableChildConc>() });

            foreach (var gT in gradTableConclusion)
            {
                foreach (var peak in allPeaks)
                {
                    if (gT.PeakName == peak.Name)
                    {

                        // Each row of this peak adds a candidate group. Its key is the standard
                        // concentration, or the computed one when the standard is zero or missing,
                        // and duplicate keys are removed just below.
                        gT.PeakDataConc.Add(new GradTableChildConc
                        {
                            ConcentrationCalc = peak.Conc.Value,
                            Concentration = peak.ConcStandard.Value.IsEqual(0, 1e-15) || peak.ConcStandard.Value.IsNull()
                                            ? peak.Conc.Value
                                            : peak.ConcStandard.Value,
                            Osko = 1,
                            OskoFact = 0,
                            Result = false,
                            AverageArea = 0,
                            PeakData = new List<GradTableChild>(),
                            ResultReportConcentration = peak.ConcStandard.Value
                        });
                    }
                }
                // Only the first entry per concentration survives, so all rows sharing a standard
                // concentration share one group and one verdict. Its ResultReportConcentration
                // comes from whichever row sorted first.
                gT.PeakDataConc = gT.PeakDataConc.DistinctBy(item => item.Concentration).ToList();
            }

            foreach (var gT in gradTableConclusion)
            {
                foreach (var peak in allPeaks)
                {
                    if (gT.PeakName == peak.Name)
                        foreach (var pwg in gT.PeakDataConc)
                        {
                            // A row joins a concentration group only when its standard
                            // concentration matches the group key and is positive. Groups keyed by
                            // a computed concentration (standard zero or missing) therefore stay
                            // empty, and the caller then drops that whole peak from the report.
                            if (Math.Abs(pwg.Concentration - peak.ConcStandard.Value) < 1e-21 &&
                                peak.ConcStandard.Value > 0)
                            {
                                // K is the standard concentration over the peak area. Example: a
                                // standard of 0.001 and an area of 500 give K = 2e-6. An area of 0
                                // gives positive infinity, because the concentration here is
                                // always above 0.
                                pwg.PeakData.Add(new GradTableChild
                                {
                                    ChromNumber = peak.ChromNumber.ToString(),
                                    DateTime = peak.ChromDate.ToShortDateString() + " " + peak.ChromDate.ToShortTimeString(),
                                    Area = peak.Area,
                                    K = (pwg.Concentration/peak.Area),
                                });

                            }
                        }
                }
            }
            

            foreach (var ch in gradTableConclusion)
            {
                foreach (var pwg in ch.PeakDataConc)
                {
                    // An empty group divides 0 by 0 and gets a NaN average area.
                    pwg.AverageArea = pwg.PeakData.Sum(a => a.Area) / pwg.PeakData.Count;
                    // Uses only this group's rows, not those of other concentrations of the same
                    // peak.
                    pwg.OskoFact = GetFactOsko(pwg.PeakData);

                    // Every group starts with Osko = 1, so a group passes only when its
                    // repeatability value is strictly below 1. A NaN value, from a single
                    // chromatogram, compares false and fails.
                    if (pwg.Osko > pwg.OskoFact)
                    {
                        pwg.Result = true;
                    }
                    else { pwg.Result = false; }
                }
            }
            // Groups that stayed empty are still in the result. The caller leaves out any peak
            // that has one.
            return gradTableConclusion;
        }

        /// <summary>
        /// Returns the repeatability value of one concentration group, in percent and scaled by
        /// 1/sqrt(n). GetGradTable compares it with the Osko threshold. Fewer than two areas give
        /// NaN.
        /// </summary>
        public static double GetFactOsko(List<GradTableChild> peakData)
        {
            var retVal = double.NaN;
            if (peakData.Count > 0)
            {
                // This is the same mean area that GetGradTable stores for the group.
                var averageArea = peakData.Sum(a => a.Area) / peakData.Count;
                var sum = 0d;
                foreach (var gch in peakData)
                {
                    sum += Math.Pow((gch.Area - averageArea), 2);
                }
                // Relative standard deviation in percent: sample standard deviation (n-1 divisor)
                // over the mean area, divided by sqrt(n). Example: areas 100, 102, 98 give mean
                // 100, sample deviation 2, so 2 / (0.01 * 100) = 2 % and 2 / sqrt(3) ≈ 1.15. A
                // single area gives 0/0, which is NaN.
                retVal = Math.Sqrt(sum / (peakData.Count - 1)) / (0.01 * averageArea);
            }

            // This division runs even when the list is empty, so an empty list still returns NaN.
            // The report prints NaN as "-".
            retVal = retVal / Math.Sqrt(peakData.Count);
            return retVal;
        }

        /// <summary>
        /// Each group's TableName must match a case in GetFinallyTable for it to count.
        /// SynonymsString is split on ';' into the list used for matching.
        /// </summary>
        private static List<PeaksWithSynonyms> CreatePeaksWithSynonymsTable()
        {
            // Group order matters in GetFinallyTable. Кислород and Аргон come before O2+Ar, and
            // CO2 and CO come before CO2+CO, so a combined peak found above its limit replaces the
            // separate amounts in the combined volume.
            var peaksWithNames = new List<PeaksWithSynonyms>();
            peaksWithNames.Add(new PeaksWithSynonyms
            {
                TableName = "Гелий",
                Peaks = new List<PeakWrapper>(),
                SynonymsString = "Гелий;Helium;He;Гелiй",
                Synonyms = new List<string>(),
                AverConc = 0
            });
            peaksWithNames.Add(new PeaksWithSynonyms
            {
                TableName = "Водород",
                Peaks = new List<PeakWrapper>(),
                SynonymsString = "Водород;Водород H2;Hydrogen;H2;Водень",
                Synonyms = new List<string>(),
                AverConc = 0
            });
            peaksWithNames.Add(new PeaksWithSynonyms
            {
                TableName = "Азот",
                Peaks = new List<PeakWrapper>(),
                SynonymsString = "Азот;Азот N2;Nitrogen;N2",
                Synonyms = new List<string>(),
                AverConc = 0
            });
            peaksWithNames.Add(new PeaksWithSynonyms
            {
                TableName = "Кислород",
                Peaks = new List<PeakWrapper>(),
                SynonymsString = "Кислород;Кислород O2;Oxigen;O2;Кисень",
                Synonyms = new List<string>(),
                AverConc = 0
            });
            peaksWithNames.Add(new PeaksWithSynonyms
            {
                TableName = "Аргон",
                Peaks = new List<PeakWrapper>(),
                SynonymsString = "Аргон;Argon;Ar",
                Synonyms = new List<string>(),
                AverConc = 0
            });
            // Synonyms match whole names only, in exactly these spellings apart from case. A
            // spelling listed twice here, such as "Ar+Oxigen", makes FindPeakInRef add a matching
            // peak twice, so that peak weighs double in the group mean.
            peaksWithNames.Add(new PeaksWithSynonyms
            {
                TableName = "O2+Ar",
                Peaks = new List<PeakWrapper>(),
                SynonymsString = "O2+Ar;Ar+O2;Аргон+Кислород;Argon+Кислород;Ar+Кислород;Кислород+Аргон;Кислород+Argon;Кислород+Ar;Аргон+Кислород O2;Argon+Кислород O2;Ar+Кислород O2;Кислород O2+Аргон;Кислород O2+Argon;Кислород O2+Ar;Аргон+Oxigen;Argon+Oxigen;Ar+Oxigen;Oxigen+Аргон;Oxigen+Argon;Oxigen+Ar;Аргон+O2;Argon+O2;Ar+Oxigen;O2+Аргон;O2+Argon;Аргон+Кисень;Argon+Кисень;Ar+Кисень;Кисень+Аргон;Кисень+Argon;Кисень+Ar",
                Synonyms = new List<string>(),
                AverConc = 0
            });
            peaksWithNames.Add(new PeaksWithSynonyms
            {
                TableName = "CO2",
                Peaks = new List<PeakWrapper>(),
                SynonymsString = "Диоксид углерода;Диоксид углерода CO2;Carbone dioxide;Двуокись углерода;Углекислый газ;CO2;Двоокис вуглецю;Дiоксид вуглецю",
                Synonyms = new List<string>(),
                AverConc = 0
            });
            peaksWithNames.Add(new PeaksWithSynonyms
            {
                TableName = "CO",
                Peaks = new List<PeakWrapper>(),
                SynonymsString = "Монооксид углерода;Монооксид углерода CO;Carbone monoxide;Окись углерода;Оксид углерода;Угарный газ;CO;Монооксид вуглецю",
                Synonyms = new List<string>(),
                AverConc = 0
            });
            peaksWithNames.Add(new PeaksWithSynonyms
            {
                TableName = "CO2+CO",
                Peaks = new List<PeakWrapper>(),
                SynonymsString = "CO2+CO;CO2+Монооксид углерода;CO2+Монооксид углерода CO;CO2+Carbone monoxide;CO2+Окись углерода;CO2+Оксид углерода;CO2+Угарный газ;CO2+Монооксид вуглецю;CO+CO2;Монооксид углерода+CO2;Монооксид углерода CO+CO2;Carbone monoxide+CO2;Окись углерода+CO2;Оксид углерода+CO2;Угарный газ+CO2;Монооксид вуглецю+CO2;Диоксид углерода+CO;Диоксид углерода+Монооксид углерода;Диоксид углерода+Монооксид углерода CO;Диоксид углерода+Carbone monoxide;Диоксид углерода+Окись углерода;Диоксид углерода+Оксид углерода;Диоксид углерода+Угарный газ;Диоксид углерода+Монооксид вуглецю;CO+Диоксид углерода;Монооксид углерода+Диоксид углерода;Монооксид углерода CO+Диоксид углерода;Carbone monoxide+Диоксид углерода;Окись углерода+Диоксид углерода;Оксид углерода+Диоксид углерода;Угарный газ+Диоксид углерода;Монооксид вуглецю+Диоксид углерода;Диоксид углерода CO2+CO;Диоксид углерода CO2+Монооксид углерода;Диоксид углерода CO2+Монооксид углерода CO;Диоксид углерода CO2+Carbone monoxide;Диоксид углерода CO2+Окись углерода;Диоксид углерода CO2+Оксид углерода;Диоксид углерода CO2+Угарный газ;Диоксид углерода CO2+Монооксид вуглецю;CO+Диоксид углерода CO2;Монооксид углерода+Диоксид углерода CO2;Монооксид углерода CO+Диоксид углерода CO2;Carbone monoxide+Диоксид углерода CO2;Окись углерода+Диоксид углерода CO2;Оксид углерода+Диоксид углерода CO2;Угарный газ+Диоксид углерода CO2;Монооксид вуглецю+Диоксид углерода CO2;Carbone dioxide+CO;Carbone dioxide+Монооксид углерода;Carbone dioxide+Монооксид углерода CO;Carbone dioxide+Carbone monoxide;Carbone dioxide+Окись углерода;Carbone dioxide+Оксид углерода;Carbone dioxide+Угарный газ;Carbone dioxide+Монооксид вуглецю;CO+Carbone dioxide;Монооксид углерода+Carbone dioxide;Монооксид углерода CO+Carbone dioxide;Carbone monoxide+Carbone dioxide;Окись углерода+Carbone dioxide;Оксид углерода+Carbone dioxide;Угарный газ+Carbone dioxide;Монооксид вуглецю+Carbone dioxide;Двуокись углерода+CO;Двуокись углерода+Монооксид углерода;Двуокись углерода+Монооксид углерода CO;Двуокись углерода+Carbone monoxide;Двуокись углерода+Окись углерода;Двуокись углерода+Оксид углерода;Двуокись углерода+Угарный газ;Двуокись углерода+Монооксид вуглецю;CO+Двуокись углерода;Монооксид углерода+Двуокись углерода;Монооксид углерода CO+Двуокись углерода;Carbone monoxide+Двуокись углерода;Окись углерода+Двуокись углерода;Оксид углерода+Двуокись углерода;Угарный газ+Двуокись углерода;Монооксид вуглецю+Двуокись углерода;Углекислый газ+CO;Углекислый газ+Монооксид углерода;Углекислый газ+Монооксид углерода CO;Углекислый газ+Carbone monoxide;Углекислый газ+Окись углерода;Углекислый газ+Оксид углерода;Углекислый газ+Угарный газ;Углекислый газ+Монооксид вуглецю;CO+Углекислый газ;Монооксид углерода+Углекислый газ;Монооксид углерода CO+Углекислый газ;Carbone monoxide+Углекислый газ;Окись углерода+Углекислый газ;Оксид углерода+Углекислый газ;Угарный газ+Углекислый газ;Монооксид вуглецю+Углекислый газ;Двоокис вуглецю+CO;Двоокис вуглецю+Монооксид углерода;Двоокис вуглецю+Монооксид углерода CO;Двоокис вуглецю+Carbone monoxide;Двоокис вуглецю+Окись углерода;Двоокис вуглецю+Оксид углерода;Двоокис вуглецю+Угарный газ;Двоокис вуглецю+Монооксид вуглецю;CO+Двоокис вуглецю;Монооксид углерода+Двоокис вуглецю;Монооксид углерода CO+Двоокис вуглецю;Carbone monoxide+Двоокис вуглецю;Окись углерода+Двоокис вуглецю;Оксид углерода+Двоокис вуглецю;Угарный газ+Двоокис вуглецю;Монооксид вуглецю+Двоокис вуглецю;Дiоксид вуглецю+CO;Дiоксид вуглецю+Монооксид углерода;Дiоксид вуглецю+Монооксид углерода CO;Дiоксид вуглецю+Carbone monoxide;Дiоксид вуглецю+Окись углерода;Дiоксид вуглецю+Оксид углерода;Дiоксид вуглецю+Угарный газ;Дiоксид вуглецю+Монооксид вуглецю;CO+Дiоксид вуглецю;Монооксид углерода+Дiоксид вуглецю;Монооксид углерода CO+Дiоксид вуглецю;Carbone monoxide+Дiоксид вуглецю;Окись углерода+Дiоксид вуглецю;Оксид углерода+Дiоксид вуглецю;Угарный газ+Дiоксид вуглецю;Монооксид вуглецю+Дiоксид вуглецю",
                Synonyms = new List<string>(),
                AverConc = 0
            });
            // Methane's names appear here as well as in the Метан group, so a methane peak counts
            // toward the hydrocarbon sum. A compound found under two listed names, such as "C6"
            // and "Hexane", is summed as two compounds.
            peaksWithNames.Add(new PeaksWithSynonyms
            {
                TableName = "Углеводороды",
                Peaks = new List<PeakWrapper>(),
                SynonymsString = "Метан;Метан CH4;Methane;CH4;Ethane;C2H6;Етан;Пропан;Propane;C3H8;н-Бутан;Butane;Бутаны;Бутан;C4H10;н-C4H10;n-C4H10;2-Метилпропан;2-Methylpropane;isobutane;iso-butane;i-butane;и-Бутан;изо-Бутан;изобутан;и-C4H10;i-C4H10;изо-C4H10;iзо-Бутан;н-Пентан;Pentane;n-Pentane;Pentanes;Пентаны;Пентан;C5H12;n-C5H12;н-C5H12;2-Метилбутан;2-Methylbutane;isopentane;iso-pentane;i-pentane;и-Пентан;изо-Пентан;изопентан;и-C5H12;i-C5H12;изо-C5H12;iзо-Пентан;н-Гексан;Hexane;n-Hexane;Hexanes;Гексаны;Гексан;C6H14;n-C6H14;н-C6H14;C6;2,2-Диметилбутан;2,2-Dimethylbuthane;neohexane;neo-hexane;нео-Гексан;неогексан;neo-Гексан;neo-C6H14;нео-C6H14;н-Гептан;Heptane;n-Heptane;Heptanes;Гептаны;Гептан;C7H16;n-C7H16;н-C7H16;C7;C7+;н-Октан;Octane;n-Octane;Octanes;Октаны;Октан;C8H18;n-C8H18;н-C8H18;C8;C8+;н-Нонан;Nonane;n-Nonane;Nonanes;Нонаны;Нонан;C9H20;n-C9H20;н-C9H20;н-Декан;Decane;n-Decane;Decanes;Деканы;Декан;C10H22;n-C10H22;н-C10H22;Пропилен;Propylene;Пропен;Propene;C3H6",
                Synonyms = new List<string>(),
                AverConc = 0
            });
            peaksWithNames.Add(new PeaksWithSynonyms
            {
                TableName = "Метан",
                Peaks = new List<PeakWrapper>(),
                SynonymsString = "Метан;Метан CH4;Methane;CH4",
                Synonyms = new List<string>(),
                AverConc = 0
            });
            // A water peak lands here. Calibration mode also skips water, but it checks a resource
            // name rather than these synonyms.
            peaksWithNames.Add(new PeaksWithSynonyms
            {
                TableName = "Водяные пары",
                Peaks = new List<PeakWrapper>(),
                SynonymsString = "Вода;Water;H2O",
                Synonyms = new List<string>(),
                AverConc = 0
            });
            peaksWithNames.Add(new PeaksWithSynonyms
            {
                TableName = "Неон",
                Peaks = new List<PeakWrapper>(),
                SynonymsString = "Неон;Неон Ne;Neon;Ne",
                Synonyms = new List<string>(),
                AverConc = 0
            });
            // Split keeps each entry exactly as written, without trimming, so "Водород H2" matches
            // only a peak named with that single space.
            foreach (var peak in peaksWithNames)
            {
                var arrayString = peak.SynonymsString.Split(';');
                foreach (var str in arrayString)
                    peak.Synonyms.Add(str);
            }
            return peaksWithNames;
        }

        /// <summary>
        /// Adds the peak to every group it matches. The same peak can land in several groups and,
        /// within one group, once for each matching synonym entry.
        /// </summary>
        private static void FindPeakInRef(PeakWrapper peak, List<PeaksWithSynonyms> peaksWithSynonyms)
        {
            foreach (var pksWS in peaksWithSynonyms)
            {
                // Matching ignores case, and a peak joins every group whose name or synonym
                // matches. A group whose name is also in its own synonym list adds the same peak
                // twice, which changes nothing when the average is taken over equal copies.
                if (pksWS.TableName.ToLower() == peak.Name.ToLower())
                    pksWS.Peaks.Add(peak);
                else
                {
                    // The synonym list is searched only when the peak name differs from TableName.
                    // There, each matching entry adds the peak again, so a synonym listed twice
                    // adds it twice.
                    foreach (var syn in pksWS.Synonyms)
                    {
                        if (peak.Name.ToLower() == syn.ToLower())
                            pksWS.Peaks.Add(peak);
                    }
                }
            }
        }
    }
}
