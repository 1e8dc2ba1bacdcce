/*
 * Builds a report section of component concentrations, group sums, marking checks and octane
 * numbers from chromatogram peaks. GetReportSection drives a fixed pipeline: gather peaks and
 * reference data, fill concentrations, merge peaks into components by name, normalise each
 * concentration column to 100, compute octane numbers from the individual components, append sum
 * and group rows, evaluate the five marking checks, round, then build the report subsections.
 * Shared state sits in static fields and in MessagesErrors, which each call resets. Later report
 * builders read the messages that earlier steps collect there.
 */
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.Combine.Base;
using Welnovel.ReportHelper;
using Welnovel.Analytic31.Combine.Properties;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Welnovel.Analytic31.Combine.Calculations
{
    /// <summary>
    /// Everything is static, so the fields below hold the state of the most recent GetReportSection
    /// call and are overwritten by the next one.
    /// </summary>
    public class Gost34858_2022
    {
        #region Constants

        /// <summary>
        /// Besides naming the section, Id is the prefix of the extras keys read in GetComponents,
        /// for example Id + "OctNumMass".
        /// </summary>
        public const String Id = "Gost34858_2022";
        public const int Version = 1;
        /// <summary>
        /// Name of the parameter that holds the chosen input-data source, read in GetReportSection
        /// and GetSettings.
        /// </summary>
        private const string InputUnitsMol = "Gost34858InputData";

        /// <summary>
        /// Appended to Id to form the extras key whose value "1" marks a component as unsaturated.
        /// </summary>
        private const String Unsaturated = "Unsaturated";
        /// <summary>
        /// Ids given to the report subsections built by ReportComposition, ReportOctaneNumber and
        /// ReportSug.
        /// </summary>
        private const String IndCompConst = "IndComp";
        private const String OctaneNumberConst = "Oct";
        private const String SugConst = "AddCalc";


        #endregion        

        /// <summary>
        /// Both names are set at the start of GetReportSection; _document becomes the section's
        /// display name.
        /// </summary>
        private static string _calcName;
        private static string _document;

        /// <summary>
        /// Peaks for the current report, taken from the selected input data or, when that yields
        /// none, from all chromatogram peaks.
        /// </summary>
        private static List<PeakWrapper> _allPeaks;        

        /// <summary>
        /// Supplies the parameter set used when the calculation is first added: the common
        /// reference, the input-data source with its five allowed choices, molar concentration
        /// type, "F5" rounding and a new PDF page.
        /// </summary>
        public static CalculationSettings DefaultSettings()
        {
            return new CalculationSettings
            {
                Id = Id,
                Version = 4,
                IsActive = true,
                IsEnabled = true,
                Parameters = new System.Collections.ObjectModel.ObservableCollection<Parameter>()
                {
                    new Parameter()
                    {
                        Name= "CommonReference", IsLock= true,
                        Action= ActionId.Load, Value= Resources.CommonEmbedded,
                    },
                    new Parameter()
                    {
                        Name=InputUnitsMol, Value=Resources.Gost10679_2019,
                        Values= new List<string> { Resources.MenuChromatograms, Resources.Astm2421_2021,
                            Resources.Gost10679_2019, Resources.En27941Gost, Resources.Gost33012_2014b },
                        Action = ActionId.RecalcPermanent, IsLock = true
                    },                    
                    new Parameter() { Name="CommonConcType", Value=Gost34858ConcType.Molar},
                    new Parameter() { Name="CommonRounding", Value="F5",
                        Action=ActionId.Rounding, IsLock=true },
                    new Parameter(){ Name="CommonNewPdfPage", Value=true }
                }
            };
        }

        /// <summary>
        /// Orchestrates the whole calculation; the order of steps matters, as the comments below
        /// explain.
        /// </summary>
        public static ReportSection GetReportSection(CombineData data, CombineSettings settings, String calcName)
        {
            _calcName = calcName;
            _document = CombineHelper.GetName(_calcName);

            var section = new ReportSection
            {
                Id = Id,
                Name = _document,
                IsNewPdfPage = CombineBase.IsNewPage(settings.Calculations, _calcName),
                SubSections = new List<ReportSubSection>()
            };

            // These are static and gather messages across the whole calculation. They are reset
            // on each call so messages from an earlier report do not carry over.
            MessagesErrors.OctaneNumberErrors = new List<string>();
            // The unsaturated-group error is set only by AdditionSums, so clearing it here keeps a
            // stale message off the composition table.
            MessagesErrors.InputDataError = null;

            if (data.Package.Chromatogram.Number == 0)
            {
                // With no chromatogram selected the section carries only the not-selected message
                // and no tables.
                return section.ReturnEmptySection(Resources.NotSelectedChromatograms);
            }            

            var inputData = CombineBase.GetValue(settings.Calculations, _calcName, InputUnitsMol, "");

            bool filterError;

            _allPeaks = CombineHelper.GetInputData(data, inputData, out filterError);

            if (_allPeaks == null || _allPeaks.Count < 1)
            {
                // Falls back to every peak of the chromatogram when the chosen input source
                // produced nothing.
                _allPeaks = DataPreparation.GetAllPeaks(data, settings, ChromFilter.All);
            }

            // Reference properties loaded onto the peaks; GetComponents later reads molar mass,
            // formula and the three octane-number extras from them.
            var resData = new[] { "MolarMass", "Extras", "Formula", "OctNumMass", "OctNumMolar", "OctNumVolLiq" };
            CombineHelper.GetReferenceData(data, settings.Calculations, Id, _calcName, resData, _allPeaks, true);

            var gostSettings = GetSettings(settings, calcName);

            if (gostSettings.InputData.Contains(Resources.MenuChromatograms))
                CalcConcentrations(_allPeaks, gostSettings);

            var peakComponents = GetComponents(_allPeaks, Id);            

            // Each concentration column is scaled to sum to 100, which CalcOctaneNumbers relies on
            // when it multiplies by 0.01.
            peakComponents = Normalization(peakComponents, 100);

            // Octane numbers are computed before AdditionSums appends the sum and group rows, so
            // only individual components enter the weighted sums.
            var octaneNumbers = CalcOctaneNumbers(peakComponents);

            var octaneNumbersUncertainty = CalcoctaneNumbersUncertainty(octaneNumbers);
           
            // Adds the group rows that SugCheck looks up by name, so SugCheck must run after this.
            peakComponents = AdditionSums(peakComponents, gostSettings);

            var sugs = SugCheck(peakComponents);

            // Rounding runs after the groups are built, so group rows keep unrounded totals while
            // individual rows are adjusted to total exactly 100.
            SumProcess(peakComponents, gostSettings, 100);

            section.SubSections.Add(CombineHelper.GetCalculationSettingsForReport(settings, _calcName));

            section.SubSections.Add(ReportComposition(peakComponents, gostSettings));

            foreach (var sug in ReportSug(sugs))
            {
                section.SubSections.Add(sug);
            }

            section.SubSections.Add(ReportOctaneNumber(octaneNumbers, octaneNumbersUncertainty, gostSettings));

            return section;
        }        

        /// <summary>
        /// Returns five "+"/"-" flags in the column order of ReportSug's table, judged on group
        /// mass concentrations rounded to one decimal. Flag 0: propane between 75 and 95. Flag 1:
        /// propane between 40 and 60; both of these need the unsaturated group present and at most
        /// 6. Flag 2: propane plus propylene at least 75. Flag 3: butanes plus butylenes at most
        /// 60. Flag 4: the same sum at least 60, so exactly 60.0 sets both 3 and 4.
        /// </summary>
        static List<string> SugCheck(List<Gost34858Component> peakComponents)
        {
            var result = new List<string> { "-", "-", "-", "-", "-" };

            var groupComponents = peakComponents.Where(g => g.IsGroup).ToList();

            var pp = groupComponents.Where(n => n.Name == Resources.Gost34858GroupPropanePropylene).FirstOrDefault();
            var p = groupComponents.Where(n => n.Name == Resources.Gost34858GroupPropane).FirstOrDefault();
            var bb = groupComponents.Where(n => n.Name == Resources.Gost34858GroupButaneButylene).FirstOrDefault();
            // This group is absent when AdditionSums skipped it, which is why it alone is tested
            // for null before use.
            var y = groupComponents.Where(n => n.Name == Resources.Gost34858groupUnsaturatedHydr).FirstOrDefault();

            if (y != null && f1Round(y.MassConc) <= 6)
            {
                if (f1Round(p.MassConc) >= 75 && f1Round(p.MassConc) <= 95 && f1Round(y.MassConc) <= 6)
                {
                    result[0] = "+";
                }

                if (f1Round(p.MassConc) >= 40 && f1Round(p.MassConc) <= 60 && f1Round(y.MassConc) <= 6)
                {
                    result[1] = "+";
                }
            }

            if (f1Round(pp.MassConc) >= 75)
            {
                result[2] = "+";
            }

            if (f1Round(bb.MassConc) <= 60)
            {
                result[3] = "+";
            }

            if (f1Round(bb.MassConc) >= 60)
            {
                result[4] = "+";
            }

            return result;
        }

        /// <summary>
        /// Rounds to one decimal with midpoints away from zero, e.g. 2.25 becomes 2.3; thresholds
        /// in SugCheck and CalcoctaneNumbersUncertainty compare these rounded values.
        /// </summary>
        static double f1Round(double value)
        {
            return Math.Round(value, 1, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// Copies each peak's generic Conc2 into the molar, mass, liquid-volume or gas-volume slot
        /// that matches the configured type; the other slots are left as they were, and
        /// GetComponents reads all four.
        /// </summary>
        public static void CalcConcentrations(List<PeakWrapper> allPeaks, Gost34858SettingsGost settings)
        {
            foreach (var peak in allPeaks)
            {
                if (settings.Conc == Gost34858ConcType.Molar)
                {
                    peak.ConcMolar2.Value = peak.Conc2.Value;
                }
                else if (settings.Conc == Gost34858ConcType.Mass)
                {
                    peak.ConcMass2.Value = peak.Conc2.Value;
                }
                else if (settings.Conc == Gost34858ConcType.Liq)
                {
                    // Liquid and gas volume concentrations have no dedicated property and are
                    // stored as extras under the keys GetComponents reads back.
                    peak.AddExtra("ConcVolumeLiq", peak.Conc2.Value, "");
                }
                else if (settings.Conc == Gost34858ConcType.Gas)
                {
                    peak.AddExtra("ConcVolumeGas", peak.Conc2.Value, "");
                }
            }
        }

        /// <summary>
        /// Appends one total row and five group rows, each summing all four concentration columns
        /// over matching components. Membership comes from the formula flags set in GetComponents,
        /// so a component without a two-element formula falls only into the total, or into the
        /// unsaturated group if flagged. A NaN concentration in any member makes that group's
        /// column NaN.
        /// </summary>
        static List<Gost34858Component> AdditionSums(List<Gost34858Component> peakComponents, Gost34858SettingsGost settings)
        {
            var SumComponent = CreateAdditionalComponent(Resources.CommonSum);
            var SigmaMetanEtanEthylene = CreateAdditionalComponent(Resources.Gost34858GroupMetanEtanEthylene);
            var SigmaPropanePropylene = CreateAdditionalComponent(Resources.Gost34858GroupPropanePropylene);
            var SigmaPropane = CreateAdditionalComponent(Resources.Gost34858GroupPropane);
            var SigmaButaneButylene = CreateAdditionalComponent(Resources.Gost34858GroupButaneButylene);
            var SigmaUnsaturatedHydrocarbons = CreateAdditionalComponent(Resources.Gost34858groupUnsaturatedHydr);

            foreach (var comp in peakComponents)
            {
                SumComponent.MolarConc += comp.MolarConc;
                SumComponent.MassConc += comp.MassConc;
                SumComponent.LiqConc += comp.LiqConc;
                SumComponent.GasConc += comp.GasConc;

                // The non-short-circuit | on booleans gives the same result as || here, since the
                // operands are plain flags.
                if ((comp.Methane | comp.Ethane | comp.Ethylene))
                {
                    SigmaMetanEtanEthylene.MolarConc += comp.MolarConc;
                    SigmaMetanEtanEthylene.MassConc += comp.MassConc;
                    SigmaMetanEtanEthylene.LiqConc += comp.LiqConc;
                    SigmaMetanEtanEthylene.GasConc += comp.GasConc;
                }

                if ((comp.Propane | comp.Propylene))
                {
                    SigmaPropanePropylene.MolarConc += comp.MolarConc;
                    SigmaPropanePropylene.MassConc += comp.MassConc;
                    SigmaPropanePropylene.LiqConc += comp.LiqConc;
                    SigmaPropanePropylene.GasConc += comp.GasConc;
                }

                if (comp.Propane)
                {
                    SigmaPropane.MolarConc += comp.MolarConc;
                    SigmaPropane.MassConc += comp.MassConc;
                    SigmaPropane.LiqConc += comp.LiqConc;
                    SigmaPropane.GasConc += comp.GasConc;
                }

                if ((comp.Butanes | comp.Butylenes))
                {
                    SigmaButaneButylene.MolarConc += comp.MolarConc;
                    SigmaButaneButylene.MassConc += comp.MassConc;
                    SigmaButaneButylene.LiqConc += comp.LiqConc;
                    SigmaButaneButylene.GasConc += comp.GasConc;
                }

                if (comp.Unsaturated)
                {
                    SigmaUnsaturatedHydrocarbons.MolarConc += comp.MolarConc;
                    SigmaUnsaturatedHydrocarbons.MassConc += comp.MassConc;
                    SigmaUnsaturatedHydrocarbons.LiqConc += comp.LiqConc;
                    SigmaUnsaturatedHydrocarbons.GasConc += comp.GasConc;
                }
            }

            peakComponents.Add(SumComponent);
            peakComponents.Add(SigmaMetanEtanEthylene);
            peakComponents.Add(SigmaPropanePropylene);
            peakComponents.Add(SigmaPropane);
            peakComponents.Add(SigmaButaneButylene);
            // The unsaturated group is listed when its mass sum is a number, or when mass
            // concentrations came straight from chromatograms; otherwise its absence is reported
            // beneath the composition table.
            if ((settings.InputData == Resources.MenuChromatograms &&
                settings.Conc == Gost34858ConcType.Mass) | !double.IsNaN(SigmaUnsaturatedHydrocarbons.MassConc))
            {
                peakComponents.Add(SigmaUnsaturatedHydrocarbons);
            }
            else
            {
                MessagesErrors.InputDataError = Resources.Gost34858ErrorNoMassGroup;
            }

            return peakComponents;
        }

        /// <summary>
        /// Group rows start at zero in all four columns and are marked IsGroup, which keeps them
        /// out of SumProcess rounding and switches ReportComposition to warning style.
        /// </summary>
        public static Gost34858Component CreateAdditionalComponent(string name)
        {
            return new Gost34858Component { Name = name, MolarConc = 0, MassConc = 0, LiqConc = 0, GasConc = 0, IsGroup = true };
        }

        /// <summary>
        /// Rounds each individual component's four concentrations to the report format, then nudges
        /// the largest value per column so the column totals rightSum. Format "R" means rounding is
        /// off and nothing changes. Rounding goes through a string with the format and back to a
        /// double, so the stored values match what is displayed.
        /// </summary>
        public static void SumProcess(List<Gost34858Component> components, Gost34858SettingsGost settings, int rightSum)
        {
            if (settings.Round == "R")
                return;
            try
            {
                var molList = new List<double>();
                var massList = new List<double>();
                var liqList = new List<double>();
                var gasList = new List<double>();
                for (var index = 0; index < components.Count; index++)
                {
                    if (!components[index].IsGroup)
                    {
                        molList.Add(Convert.ToDouble(components[index].MolarConc.ToString(settings.Round)));
                        massList.Add(Convert.ToDouble(components[index].MassConc.ToString(settings.Round)));
                        liqList.Add(Convert.ToDouble(components[index].LiqConc.ToString(settings.Round)));
                        gasList.Add(Convert.ToDouble(components[index].GasConc.ToString(settings.Round)));
                    }
                }

                molList = SumCheck(molList, rightSum);
                massList = SumCheck(massList, rightSum);
                liqList = SumCheck(liqList, rightSum);
                gasList = SumCheck(gasList, rightSum);

                // Writing molList[index] back by component index works because GetReportSection
                // appends group rows after all individual rows, so the first entries of each list
                // line up with the first components.
                for (var index = 0; index < components.Count; index++)
                {
                    if (!components[index].IsGroup)
                    {
                        components[index].MolarConc = molList[index];
                        components[index].MassConc = massList[index];
                        components[index].LiqConc = liqList[index];
                        components[index].GasConc = gasList[index];
                    }
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// If the non-NaN values do not total rightSum, the whole difference goes to the largest
        /// entry. Example: 50.0, 30.0 and 19.9 total 99.9, so the difference 0.1 is added to 50.0,
        /// giving 50.1, 30.0 and 19.9. The list is changed in place and also returned.
        /// </summary>
        public static List<double> SumCheck(List<double> concs, int rightSum)
        {
            var sum = concs.Where(c => !double.IsNaN(c)).Sum();
            if (sum != rightSum)
            {
                var max = concs.Max();
                var diff = rightSum - sum;
                var id = concs.IndexOf(max);
                max += diff;
                concs[id] = max;
            }
            return concs;
        }

        /// <summary>
        /// For each of the three octane numbers, in the order molar, mass, liquid volume, the
        /// uncertainty is 0.7 % of the value when the value rounded to one decimal lies between 89
        /// and 98; otherwise it stays NaN. Example: 94 gives 0.658, and 88.9 gives NaN.
        /// </summary>
        private static List<double> CalcoctaneNumbersUncertainty(List<double> octaneNumbers)
        {
            var result = new List<double> { double.NaN, double.NaN, double.NaN };
            for (int i = 0; i < octaneNumbers.Count; i++)
            {
                if (f1Round(octaneNumbers[i]) >= 89
                    && f1Round(octaneNumbers[i]) <= 98)
                {
                    result[i] = 0.007 * octaneNumbers[i];
                }
            }
            return result;
        }

        /// <summary>
        /// Returns three concentration-weighted octane numbers in the order molar, mass, liquid
        /// volume: the sum of each component's octane number times its percentage, times 0.01.
        /// Example: octane 90 at 60 % and 100 at 40 % gives (5400 + 4000) × 0.01 = 94. A NaN octane
        /// number or concentration makes that total NaN. The affected component names and column
        /// names are recorded as messages that ReportOctaneNumber prints.
        /// </summary>
        private static List<double> CalcOctaneNumbers(List<Gost34858Component> peakComponents)
        {
            var zeroNumberComponents = new List<string>();
            var zeroConcComponents = new List<string>();
            var octanes = new List<double> { 0.00, 0.00, 0.00 };
            foreach (var comp in peakComponents)
            {
                if (double.IsNaN(comp.OctaneNumberMass) || double.IsNaN(comp.OctaneNumberMolar) || double.IsNaN(comp.OctaneNumberVolLiq))
                {
                    zeroNumberComponents.Add(comp.Name);
                }
                if (double.IsNaN(comp.MolarConc))
                {
                    // Only the three columns used in the sums are checked; the gas-volume column
                    // plays no part in octane numbers.
                    zeroConcComponents.Add(Resources.Gost34858RepColMol.ToLower());
                }
                if (double.IsNaN(comp.MassConc))
                {
                    zeroConcComponents.Add(Resources.Gost34858RepColMass.ToLower());
                }
                if (double.IsNaN(comp.LiqConc))
                {
                    zeroConcComponents.Add(Resources.Gost34858RepColVolLiq.ToLower());
                }
                octanes[0] += comp.OctaneNumberMolar * comp.MolarConc;
                octanes[1] += comp.OctaneNumberMass * comp.MassConc;
                octanes[2] += comp.OctaneNumberVolLiq * comp.LiqConc;
            }
            octanes[0] = 0.01 * octanes[0];
            octanes[1] = 0.01 * octanes[1];
            octanes[2] = 0.01 * octanes[2];

            if (zeroNumberComponents.Count > 0)
            {
                MessagesErrors.OctaneNumberErrors.Add(string.Format(Resources.Gost34858ErrorOctaneNumberCalc, (string.Join(", ", zeroNumberComponents.Distinct()))));
            }

            if (zeroConcComponents.Count > 0)
            {
                MessagesErrors.OctaneNumberErrors.Add(string.Format(Resources.Gost34858ErrorOctaneNumberVol, (string.Join(", ", zeroConcComponents.Distinct()))));
            }

            return octanes;
        }

        /// <summary>
        /// Scales each concentration column so its non-NaN values total mult. Example with mult
        /// 100: molar values 10 and 30 total 40 and become 25 and 75. NaN entries are skipped in
        /// the total and stay NaN after scaling.
        /// </summary>
        public static List<Gost34858Component> Normalization(List<Gost34858Component> peakComponents, int mult)
        {
            var concs = new List<double>();
            concs.Add(peakComponents.Where(c => !double.IsNaN(c.MolarConc)).Sum(c => c.MolarConc));
            concs.Add(peakComponents.Where(c => !double.IsNaN(c.MassConc)).Sum(c => c.MassConc));
            concs.Add(peakComponents.Where(c => !double.IsNaN(c.LiqConc)).Sum(c => c.LiqConc));
            concs.Add(peakComponents.Where(c => !double.IsNaN(c.GasConc)).Sum(c => c.GasConc));

            foreach (var comp in peakComponents)
            {
                comp.MolarConc = comp.MolarConc / concs[0] * mult;
                comp.MassConc = comp.MassConc / concs[1] * mult;
                comp.LiqConc = comp.LiqConc / concs[2] * mult;
                comp.GasConc = comp.GasConc / concs[3] * mult;
            }

            return peakComponents;
        }

        /// <summary>
        /// Merges peaks that share a name into one component, keeping all of them in Peaks. The
        /// concentrations and properties are overwritten by each matching peak in turn, so the last
        /// peak in allPeaks wins. Hydrocarbon flags are set only when the formula's Atoms
        /// collection has exactly two entries; e.g. C3 H8 sets Propane and C4 H8 sets Butylenes.
        /// </summary>
        public static List<Gost34858Component> GetComponents(List<PeakWrapper> allPeaks, string Id)
        {
            var selectedNames = allPeaks
                .Select(n => n.Name)
                .Distinct()
                .ToList();

            var peakComponents = selectedNames.Select(n => new Gost34858Component
            {
                Name = n,
                Peaks = new List<PeakWrapper>()

            })
            .ToList();

            foreach (var peakComponent in peakComponents)
            {
                foreach (var peak in allPeaks)
                {
                    if (peakComponent.Name == peak.Name)
                    {
                        peakComponent.Peaks.Add(peak);
                        peakComponent.Conc = peak.Conc2.Value;
                        peakComponent.MassConc = peak.ConcMass2.Value;
                        peakComponent.MolarConc = peak.ConcMolar2.Value;
                        peakComponent.LiqConc = peak.Extras.GetExtraValue("ConcVolumeLiq", double.NaN);
                        peakComponent.GasConc = peak.Extras.GetExtraValue("ConcVolumeGas", double.NaN);
                        // Octane numbers are stored as strings in extras with "-" as the fallback;
                        // CalcOctaneNumbers treats NaN here as a missing value and reports it.
                        peakComponent.OctaneNumberMass = peak.Extras.GetExtraValue(Id + "OctNumMass", "-").ToDouble();
                        peakComponent.OctaneNumberMolar = peak.Extras.GetExtraValue(Id + "OctNumMolar", "-").ToDouble();
                        peakComponent.OctaneNumberVolLiq = peak.Extras.GetExtraValue(Id + "OctNumVolLiq", "-").ToDouble();
                        peakComponent.Unsaturated = peak.Extras.GetExtraValue(Id + Unsaturated, "") == "1";
                        peakComponent.L = double.NaN;
                        peakComponent.MolarMass = peak.MolarMass(Id, double.NaN);
                        peakComponent.RelDens = peak.Extras.GetExtraValue(Id + "Density156", "-").ToDouble();
                        if (peak.ChemFormula != null && peak.ChemFormula.Atoms.Count == 2)
                        {
                            peakComponent.C = peak.ChemFormula.AtomCount("C");
                            peakComponent.H = peak.ChemFormula.AtomCount("H");
                            peakComponent.Methane = peakComponent.C == 1 && peakComponent.H == 4;
                            peakComponent.Ethane = peakComponent.C == 2 && peakComponent.H == 6;
                            peakComponent.Ethylene = peakComponent.C == 2 && peakComponent.H == 4;
                            peakComponent.Propane = peakComponent.C == 3 && peakComponent.H == 8;
                            peakComponent.Propylene = peakComponent.C == 3 && peakComponent.H == 6;
                            peakComponent.Butanes = peakComponent.C == 4 && peakComponent.H == 10;
                            peakComponent.Butylenes = peakComponent.C == 4 && peakComponent.H == 8;
                        }
                        peakComponent.IsGroup = false;
                    }
                }
            }

            return peakComponents;
        }

        /// <summary>
        /// Reads input source, concentration type, units and rounding format from the calculation
        /// settings, with fallbacks when a value is absent. The global IsNotRound switch overrides
        /// the format with "R", which SumProcess treats as "skip rounding" and which
        /// ReportOctaneNumber passes through unchanged.
        /// </summary>
        public static Gost34858SettingsGost GetSettings(CombineSettings settings, string calcName)
        {
            var gost34858Settings = new Gost34858SettingsGost()
            {
                InputData = CombineBase.GetValue(settings.Calculations, calcName, InputUnitsMol, Resources.MenuChromatograms),
                Conc = CombineBase.GetValue(settings.Calculations, calcName, "CommonConcType", Gost34858ConcType.Molar),                
                Units = CombineBase.GetValue(settings.Calculations, calcName, "CommonConcUnit", ConcUnit.Percent),
                Round = CombineBase.GetValue(settings.Calculations, calcName, "CommonRounding", "F4")
            };

            if (settings.IsNotRound == true)
            {
                gost34858Settings.Round = "R";
            }

            return gost34858Settings;
        }

        /// <summary>
        /// Produces two subsections sharing one Id: a header with the explanatory note, then a
        /// one-row table whose five cells take the SugCheck flags in index order under the matching
        /// headers.
        /// </summary>
        private static List<ReportSubSection> ReportSug(List<string> sugs)
        {
            var sug = new ReportSubSection
            {
                Id = SugConst,
                Name = Resources.Gost34858SugMarkHeader,
                IsNumerableMessages = false,
                Messages = new Cells
                {
                    new Cell(Resources.Gost34858SugMarkPlus, CellStyle.WarningText, "R")
                }
            };

            var tbl = new ReportSubSection
            {
                Id = SugConst,
                Name = "",
                Style = TableStyle.Table,
                SimpleHeaders = new List<string>
                {
                    Resources.Gost34858Pa,
                    Resources.Gost34858Pba,
                    Resources.Gost34858Pt,
                    Resources.Gost34858Pbt,
                    Resources.Gost34858Bt
                },
                Table = new ReportTable
                {
                    new Cells{
                        new Cell(sugs[0], "R"),
                        new Cell(sugs[1], "R"),
                        new Cell(sugs[2], "R"),
                        new Cell(sugs[3], "R"),
                        new Cell(sugs[4], "R")}
                }
            };

            return new List<ReportSubSection> { sug, tbl };
        }

        /// <summary>
        /// Shows each octane number with its uncertainty, formatted to one decimal unless rounding
        /// is off, followed by a fixed 89.0 reference row and any collected octane-number messages.
        /// </summary>
        private static ReportSubSection ReportOctaneNumber(List<double> octNumbers, List<double> octUns, Gost34858SettingsGost settings)
        {
            var roundMethod = settings.Round;
            if (roundMethod != "R")
                roundMethod = "F1";
            var section = new ReportSubSection
            {
                Id = OctaneNumberConst,
                Name = Resources.Gost34858RepHeadersOct,
                IsNumerableMessages = false,
                Style = TableStyle.Empty
            };

            var molCellStyle = CellStyle.OpaqueCell;
            var massCellStyle = CellStyle.OpaqueCell;
            var volCellStyle = CellStyle.OpaqueCell;

            if (!double.IsNaN(octNumbers[0]))
            {
                // The comparison uses the displayed value, so 88.96 shown as 89.0 under "F1" is
                // not flagged as below 89, while 88.94 shown as 88.9 is.
                if (Convert.ToDouble(octNumbers[0].ToString(roundMethod)) < 89)
                {
                    molCellStyle = CellStyle.WarningCell;
                }
            }

            if (!double.IsNaN(octNumbers[1]))
            {
                if (Convert.ToDouble(octNumbers[1].ToString(roundMethod)) < 89)
                {
                    massCellStyle = CellStyle.WarningCell;
                }
            }

            if (!double.IsNaN(octNumbers[2]))
            {
                if (Convert.ToDouble(octNumbers[2].ToString(roundMethod)) < 89)
                {
                    volCellStyle = CellStyle.WarningCell;
                }
            }

            var table = new ReportTable
            {
                new Cells
                {
                    new Cell(Resources.Gost34858RepMessagesMol, "R"),
                    new Cell(octNumbers[0], molCellStyle, roundMethod),
                    new Cell("±", "R"),
                    new Cell(octUns[0], molCellStyle, roundMethod)
                },
                new Cells
                {
                    new Cell(Resources.Gost34858RepMessagesMass, "R"),
                    new Cell(octNumbers[1], massCellStyle, roundMethod),
                    new Cell("±", "R"),
                    new Cell(octUns[1], massCellStyle, roundMethod)
                },
                new Cells
                {
                    new Cell(Resources.Gost34858RepMessagesVol, "R"),
                    new Cell(octNumbers[2], volCellStyle, roundMethod),
                    new Cell("±", "R"),
                    new Cell(octUns[2], volCellStyle, roundMethod)
                },
                new Cells{
                    new Cell(Resources.Gost34858RepMessagesNormative, "R"),
                    new Cell("89.0", "R")
                }
            };

            section.Table = table;

            if (MessagesErrors.OctaneNumberErrors.Count > 0)
            {
                foreach (var message in MessagesErrors.OctaneNumberErrors)
                {
                    section.Messages.AddCell(message, "R");
                }
            }

            return section;
        }

        /// <summary>
        /// Writes one row per component in list order, formatted with the configured rounding. The
        /// style variables are switched to warning text at the first group row and never switched
        /// back; because groups are appended after all individual components, every row from the
        /// total onward is highlighted.
        /// </summary>
        private static ReportSubSection ReportComposition(List<Gost34858Component> peakComponents, Gost34858SettingsGost settings)
        {
            var section = new ReportSubSection
            {
                Id = IndCompConst,
                Name = Resources.Gost34858RepHeadersIndComp,
                Style = TableStyle.Table,
                IsNumerableMessages = false,
                SimpleHeaders = new List<string>() {
                    Resources.CommonComponent,
                    Resources.Gost34858RepColMol,
                    Resources.Gost34858RepColMass,
                    Resources.Gost34858RepColVolLiq,
                    Resources.Gost34858RepColVolGas
                },
                Table = new ReportTable()
            };

            CellStyle firstCellStyle = CellStyle.Content;
            CellStyle style = CellStyle.OpaqueText;
            foreach (var comp in peakComponents)
            {                

                if(comp.IsGroup == true)
                {
                    firstCellStyle = CellStyle.WarningText;
                    style = CellStyle.WarningText;
                }    

                var rowData = new Cells{
                new Cell (comp.Name,firstCellStyle,"R"),
                new Cell (comp.MolarConc,style,settings.Round),
                new Cell ( comp.MassConc,style,settings.Round),
                new Cell ( comp.LiqConc,style,settings.Round),
                new Cell ( comp.GasConc,style,settings.Round)
                };
                section.Table.Add(rowData);
            }

            if (MessagesErrors.InputDataError != null)
            {
                // Set by AdditionSums when the unsaturated group could not be formed.
                section.Messages.AddCell(MessagesErrors.InputDataError, "R");
            }

            return section;
        }
    }
}
