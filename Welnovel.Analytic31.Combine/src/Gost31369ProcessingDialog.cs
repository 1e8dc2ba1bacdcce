/*
 * Defines the settings, per-component working values and result containers for computing gas
 * properties from a chromatographic composition: molar mass, compressibility, combustion heat,
 * density, relative density and Wobbe index. It also provides a helper that turns a formula's atom
 * counts into a molar-mass uncertainty. Gost31369Result21 captures chromatogram metadata and
 * reserves two Gost31369Parameters21 slots. Each Gost31369Parameters21 builds one Gost31369Param
 * per quantity, with units chosen by the settings' ExtCalc. When a caller later reads a param
 * through GetParam, its stored value and uncertainty are converted to that unit and scaled by the
 * confidence factor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Welnovel.Analytic31.Combine.Base;
using Welnovel.Reference;
using Welnovel.Chromatogram.Model;
using System.IO;
using Welnovel.Analytic31.Combine.Properties;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Chromatogram.Model.Helpers;
using Welnovel.ReportHelper;
using Resources = Welnovel.Analytic31.Combine.Properties.Resources;

namespace Welnovel.Analytic31.Combine.Calculations
{
    /// <summary>
    /// Caller-editable calculation options. The constructor gives a complete default set, so a new
    /// instance is usable without further assignment.
    /// </summary>
    public class Gost31369Settings
    {
        public string ConcType { get; set; }

        public Gost31369ConcUnit ConcUnit { get; set; }

        public double Pressure { get; set; }

        public double CombustionTemperature { get; set; }

        public double MeteringTemperature { get; set; }

        public DeltaValue Enthalpy { get; set; }

        public double ConfidenceFactor { get; set; }

        public ReferencePackage Reference { get; set; }

        public string ExtCalc { get; set; }

        /// <summary>
        /// Pairs of atom symbol and atomic molar mass with uncertainty. MolarMassUncertainty reads
        /// only the Delta of the entries keyed C, H, N, O, S, He, Ne and Ar.
        /// </summary>
        public IEnumerable<KeyValuePair<string, DeltaValue>> AtomMolarMass { get; set; }

        public bool IsUncertAbs { get; set; }

        public Gost31369ParamsRounding Round { get; set; }

        public bool  IsSingleCorrelationMatrix { get; set; }

        /// <summary>
        /// Two correlation matrices kept side by side; IsSingleCorrelationMatrix defaults to true.
        /// </summary>
        public double[,] Rmm { get; set; }

        public double[,] Rxx { get; set; }

        public DeltaValue R { get; set; }

        public DeltaValue Mair { get; set; }

        public DeltaValue Zair { get; set; }

        public string MainComponent { get; set; }

        public bool IsMethaneByDifference { get; set; }

        public Gost31369Settings()
        {
            ConcType = Combine.ConcType.Molar.ToString();
            ConcUnit = Gost31369ConcUnit.Percents;
            Pressure = 101.325; //кПа
            CombustionTemperature = 25; //°С
            MeteringTemperature = 20; //°С
            // Value and delta both start as NaN, so any arithmetic on the enthalpy yields NaN
            // until a caller assigns real numbers.
            Enthalpy = new DeltaValue
            {
                Value = double.NaN,
                Delta = double.NaN
            };
            IsSingleCorrelationMatrix = true;
            // Gost31369AdditionalCalcs.None.ToString() gives "None", which matches the _None key
            // in Gost31369Parameters21.GetUnit. With that value, every Ext parameter gets the same
            // unit as its base parameter.
            ExtCalc = Gost31369AdditionalCalcs.None.ToString();
            // Multiplies every Delta in Gost31369Param.GetParam and GetExDelta. For example, a
            // stored Delta of 0.01 is reported as 0.02.
            ConfidenceFactor = 2.0;
            // In GetParam, ByUncertG2 leads to 2 decimals and no per-unit format override.
            Round = Gost31369ParamsRounding.ByUncertG2;
            MainComponent = "";
            IsMethaneByDifference = false;
            // These constants carry their own uncertainties. The air factory in
            // MolarMassUncertainty reads Mair from the reference package through GetConstantRef
            // rather than from this property.
            R = new DeltaValue { Value = 8.3144621, Delta = 0.0000075 };
            Mair = new DeltaValue {  Value = 28.96546, Delta = 0.00017};
            Zair = new DeltaValue { Value = 0.999645, Delta = 0.000015 };
        }
    }

    /// <summary>
    /// Working record for one component, holding its values and their uncertainties.
    /// </summary>
    public class Gost31369Component
    {
        public string Name { get; set; }

        public double X { get; set; }

        public double Ux { get; set; }

        public double Xk { get; set; }

        public double Uxk { get; set; }

        public double M { get; set; }

        public double Um { get; set; }

        public double S { get; set; }

        public double S0 { get; set; }

        public double Us { get; set; }

        public double Hcg { get; set; }

        public double UHcg { get; set; }

        public double B { get; set; }

        /// <summary>
        /// Every numeric field starts as NaN, so a field the calculation never fills shows up as
        /// NaN instead of a misleading zero.
        /// </summary>
        public Gost31369Component()
        {
            Name = "";
            
            X = double.NaN;
            Ux = double.NaN;
            Xk = double.NaN;
            Uxk = double.NaN;
            M = double.NaN;
            Um = double.NaN;
            S = double.NaN;
            S0 = double.NaN;
            Us = double.NaN;
            Hcg = double.NaN;
            UHcg = double.NaN;
            B = double.NaN;
        }
    }

    /// <summary>
    /// Snapshot of one calculation run: chromatogram identity, conditions, flags and warnings. It
    /// holds a two-slot array of parameter sets and the peak list.
    /// </summary>
    [Serializable]
    public class Gost31369Result21
    {
        public string ChromatogramId { get; }

        public string Project { get; }

        public DateTime InjectionDate { get; }

        public int Number1 { get; }

        public int Number2 { get; }

        public string Sample { get; }

        public string SamplingPlace { get; }

        public DateTime CalculationDate { get; }

        public double Pressure { get; }

        public double CombustionTemperature { get; }

        public double MeteringTemperature { get; }

        public StringBuilder Warnings { get; }

        public int InjectionType { get; }

        public int AirCorrectionType { get; }

        public int MethanDetectionType { get; }

        public string RefData { get; }

        public Gost31369Parameters21[] GasParameters { get; set; }

        public List<PeakWrapper> Components { get; set; }

        /// <summary>
        /// Copies conditions from the settings and identity from the chromatogram, then derives the
        /// injection type, methane detection type and reference path.
        /// </summary>
        public Gost31369Result21(CombineData data, CombineSettings settings, string calcName, Gost31369Settings settings31369)
        {
            Pressure = settings31369.Pressure;
            CombustionTemperature = settings31369.CombustionTemperature;
            MeteringTemperature = settings31369.MeteringTemperature;
            Warnings = new StringBuilder();
            Chromatogram.Model.Chromatogram chromatogram = data.Package.Chromatogram;
            // Keeps only the file-name part of the provider string after UnPrefix, dropping any
            // directory.
            ChromatogramId = Path.GetFileName(chromatogram.Provider.UnPrefix());
            Project = data.Project;
            InjectionDate = chromatogram.AnalyseDate;
            Number1 = chromatogram.Number;
            // Always 0 here; only Number1 comes from the chromatogram.
            Number2 = 0;
            Sample = chromatogram.Sample.Name;
            SamplingPlace = chromatogram.Sample.SamplingPlace;
            // Local time at construction, not the injection time.
            CalculationDate = DateTime.Now;
            int injectionType = 0;
            // The null-conditional chain yields "" when the Gost31371_7_2020 calculation is
            // inactive or absent, or when its parameter or value is missing.
            string calibrationsNumbersString = settings.Calculations.FirstOrDefault(c => c.IsActive && c.Id == "Gost31371_7_2020")?.Parameters.FirstOrDefault(p => p.Action == ActionId.CheckUp && p.Name == "CommonCalibrationChromatograms")?.Value?.ToString() ?? "";

            // An empty string splits into a single "" element, which never equals an integer's
            // text, so injectionType stays 0. Entries are compared verbatim, so "3,7,12" matches
            // number 7, but "3, 7" yields " 7" and does not.
            string[] calibrationNumbers = calibrationsNumbersString.Split(',');
            if (calibrationNumbers.Contains(Number1.ToString())) injectionType = 1;
            InjectionType = injectionType;
            AirCorrectionType = 0;
            double methanDetectionType;
            // A non-empty Basic quantitation entry sets the type to 1; an empty or null entry sets
            // it to 0.
            if (!string.IsNullOrEmpty(chromatogram.ProcessQuantitation.Basic)) methanDetectionType = 1;
            else methanDetectionType = 0;
            MethanDetectionType = (int)methanDetectionType;
            string currentReference = settings.Calculations.GetValue<string>(calcName, "CommonReference", Resources.CommonEmbedded);
            // RefData is assigned only for a non-embedded reference and otherwise stays null.
            // Example: reference "X" resolves to References/Gost31369_2021/X.
            if (currentReference != Resources.CommonEmbedded) RefData = Path.Combine(Analytic3DataPath.References, "Gost31369_2021", currentReference);

            // Both slots start as null; callers must fill them before reading.
            GasParameters = new Gost31369Parameters21[2];
            Components = new List<PeakWrapper>();
        }
    }

    /// <summary>
    /// Full parameter set for one result slot. Every quantity has a base form and an Ext form whose
    /// unit depends on ExtCalc.
    /// </summary>
    [Serializable]
    public class Gost31369Parameters21
    {
        /// <summary>
        /// GetUnit concatenates one quantity key with one ExtCalc key, so these strings together
        /// form the switch labels.
        /// </summary>
        private const string _None = "None";

        private const string _Calorie = "Calorie";

        private const string _Kwh = "Kwh";

        private const string _English = "English";

        private const string _MolarMass = "MolarMass";

        private const string _CombustionHeatMolar = "CombustionHeatMolar";

        private const string _CombustionHeatMass = "CombustionHeatMass";

        private const string _CombustionHeatVolume = "CombustionHeatVolume";

        private const string _Wobbe = "Wobbe";

        private const string _DensityAbs = "DensityAbs";

        public Gost31369Param MolarMass { get; set; }

        public Gost31369Param MolarMassExt { get; set; }

        public DeltaValue SumFactor { get; set; }

        public Gost31369Param CompressFactor { get; set; }

        public Gost31369Param HighCombustionHeatMolar { get; set; }

        public Gost31369Param HighCombustionHeatMolarExt { get; set; }
        
        public Gost31369Param LowCombustionHeatMolar { get; set; }

        public Gost31369Param LowCombustionHeatMolarExt { get; set; }

        public Gost31369Param HighCombustionHeatMass { get; set; }

        public Gost31369Param HighCombustionHeatMassExt { get; set; }

        public Gost31369Param LowCombustionHeatMass { get; set; }

        public Gost31369Param LowCombustionHeatMassExt { get; set; }

        public Gost31369Param HighCombustionHeatVolume { get; set; }

        public Gost31369Param HighCombustionHeatVolumeExt { get; set; }

        public Gost31369Param LowCombustionHeatVolume { get; set; }

        public Gost31369Param LowCombustionHeatVolumeExt { get; set; }

        public Gost31369Param DensityAbs { get; set; }
        
        public Gost31369Param DensityAbsExt { get; set; }

        public Gost31369Param DensityRel { get; set; }

        public Gost31369Param HighWobbe { get; set; }

        public Gost31369Param HighWobbeExt { get; set; }

        public Gost31369Param LowWobbe { get; set; }

        public Gost31369Param LowWobbeExt { get; set; }

        public Cells Messages { get; set; }
        
        /// <summary>
        /// Every parameter shares the settings' confidence factor and rounding mode. Each
        /// parameter's unit is fixed here, and its multiplier and format are derived from that
        /// unit.
        /// </summary>
        public Gost31369Parameters21(Gost31369Settings settings)
        {
            Gost31369ParamsRounding round = settings.Round;
            double confFactor = settings.ConfidenceFactor;
            string extCalc = settings.ExtCalc;
            
            MolarMass = new Gost31369Param(GetUnit(_MolarMass, _None), confFactor, round);
            MolarMassExt = new Gost31369Param(GetUnit(_MolarMass, extCalc), confFactor, round);
            // A bare DeltaValue with no unit or conversion, unlike the other members.
            SumFactor = new DeltaValue();
            // Unit "-" gets multiplier 1.0 and, under ByGost, the format F4.
            CompressFactor = new Gost31369Param("-", confFactor, round);
            HighCombustionHeatMolar = new Gost31369Param(GetUnit(_CombustionHeatMolar, _None), confFactor, round);
            HighCombustionHeatMolarExt = new Gost31369Param(GetUnit(_CombustionHeatMolar, extCalc), confFactor, round);
            LowCombustionHeatMolar = new Gost31369Param(GetUnit(_CombustionHeatMolar, _None), confFactor, round);
            LowCombustionHeatMolarExt = new Gost31369Param(GetUnit(_CombustionHeatMolar, extCalc), confFactor, round);
            HighCombustionHeatMass = new Gost31369Param(GetUnit(_CombustionHeatMass, _None), confFactor, round);
            HighCombustionHeatMassExt = new Gost31369Param(GetUnit(_CombustionHeatMass, extCalc), confFactor, round);
            LowCombustionHeatMass = new Gost31369Param(GetUnit(_CombustionHeatMass, _None), confFactor, round);
            LowCombustionHeatMassExt = new Gost31369Param(GetUnit(_CombustionHeatMass, extCalc), confFactor, round);
            HighCombustionHeatVolume = new Gost31369Param(GetUnit(_CombustionHeatVolume, _None), confFactor, round);
            HighCombustionHeatVolumeExt = new Gost31369Param(GetUnit(_CombustionHeatVolume, extCalc), confFactor, round);
            LowCombustionHeatVolume = new Gost31369Param(GetUnit(_CombustionHeatVolume, _None), confFactor, round);
            LowCombustionHeatVolumeExt = new Gost31369Param(GetUnit(_CombustionHeatVolume, extCalc), confFactor, round);
            DensityAbs = new Gost31369Param(GetUnit(_DensityAbs, _None), confFactor, round);
            DensityAbsExt = new Gost31369Param(GetUnit(_DensityAbs, extCalc), confFactor, round);
            // Unit "%" gets multiplier 1.0 and the format F4.
            DensityRel = new Gost31369Param("%", confFactor, round);
            // Wobbe parameters take their units from the CombustionHeatVolume key, so the _Wobbe
            // cases in GetUnit are not reached from this constructor.
            HighWobbe = new Gost31369Param(GetUnit(_CombustionHeatVolume, _None), confFactor, round);
            HighWobbeExt = new Gost31369Param(GetUnit(_CombustionHeatVolume, extCalc), confFactor, round);
            LowWobbe = new Gost31369Param(GetUnit(_CombustionHeatVolume, _None), confFactor, round);
            LowWobbeExt = new Gost31369Param(GetUnit(_CombustionHeatVolume, extCalc), confFactor, round);
            Messages = new Cells();
        }

        /// <summary>
        /// Maps a quantity and an ExtCalc choice to a localized unit label by switching on the
        /// concatenated string. For example, "CombustionHeatMass" + "Kwh" selects
        /// Gost31369CombustionHeatMassKwh.
        /// </summary>
        private static string GetUnit(string key, string extCalc = _None)
        {
            switch (key + extCalc)
            {
                // Molar mass has no calorie or kWh form, so those choices fall back to the base
                // unit.
                case _MolarMass + _None:
                case _MolarMass + _Calorie:
                case _MolarMass + _Kwh:
                    return Resources.Gost31369MolarMassSi;
                case _MolarMass + _English:
                    return Resources.Gost31369MolarMassEng;
                case _CombustionHeatMolar + _None:
                    return Resources.Gost31369CombustionHeatMolarSi;
                case _CombustionHeatMolar + _Calorie:
                    return Resources.Gost31369CombustionHeatMolarCalorie;
                case _CombustionHeatMolar + _Kwh:
                    return Resources.Gost31369CombustionHeatMolarKwh;
                case _CombustionHeatMolar + _English:
                    return Resources.Gost31369CombustionHeatMolarEng;
                case _CombustionHeatMass + _None:
                    return Resources.Gost31369CombustionHeatMassSi;
                case _CombustionHeatMass + _Calorie:
                    return Resources.Gost31369CombustionHeatMassCalorie;
                case _CombustionHeatMass + _Kwh:
                    return Resources.Gost31369CombustionHeatMassKwh;
                case _CombustionHeatMass + _English:
                    return Resources.Gost31369CombustionHeatMassEng;
                case _CombustionHeatVolume + _None:
                    return Resources.Gost31369CombustionHeatVolumeSi;
                case _CombustionHeatVolume + _Calorie:
                    return Resources.Gost31369CombustionHeatVolumeCalorie;
                case _CombustionHeatVolume + _Kwh:
                    return Resources.Gost31369CombustionHeatVolumeKwh;
                case _CombustionHeatVolume + _English:
                    return Resources.Gost31369CombustionHeatVolumeEng;
                case _Wobbe + _None:
                    return Resources.Gost31369CombustionHeatVolumeSi;
                case _Wobbe + _Calorie:
                    return Resources.Gost31369CombustionHeatVolumeCalorie;
                case _Wobbe + _Kwh:
                    return Resources.Gost31369CombustionHeatVolumeKwh;
                case _Wobbe + _English:
                    return Resources.Gost31369CombustionHeatVolumeEng;
                // Absolute density likewise keeps its base unit for Calorie and Kwh.
                case _DensityAbs + _None:
                case _DensityAbs + _Calorie:
                case _DensityAbs + _Kwh:
                    return Resources.Gost31369DensityAbsSi;
                case _DensityAbs + _English:
                    return Resources.Gost31369DensityAbsEng;
                // An unknown combination returns "", which Gost31369Param maps to multiplier 1.0
                // and an empty format.
                default:
                    return "";
            }
        }
    }

    /// <summary>
    /// One reported quantity. Value and Delta are stored before conversion; the unit chosen at
    /// construction decides the output multiplier and fixed-point format.
    /// </summary>
    public class Gost31369Param
    {
        public double Value { get; set; }

        public double Delta { get; set; }

        public string Unit { get; set; }

        private double _ConfidenceFactor { get; set; }

        private double _Multiplier { get; set; }

        private Gost31369ParamsRounding _Round { get; set; }

        private string _RoundByGost { get; set; }

        /// <summary>
        /// Multiplier and ByGost format are computed once from the unit. Assigning Unit afterwards
        /// changes only the label, not the conversion.
        /// </summary>
        public Gost31369Param(string unit, double confidenceFactor, Gost31369ParamsRounding round)
        {
            _ConfidenceFactor = confidenceFactor;
            _Multiplier = GetMultiplier(unit);
            _Round = round;
            _RoundByGost = GetRound(unit);
            Unit = unit;
        }

        /// <summary>
        /// Converts and expands on each call and leaves Value and Delta untouched. Example with
        /// unit "kcal/mol", Value 890, Delta 0.5 and factor 2: the value becomes 890 × 0.2388458966
        /// ≈ 212.5728 and the delta becomes 0.5 × 0.2388458966 × 2 ≈ 0.2389.
        /// </summary>
        public DeltaValueRounded GetParam()
        {
            // ByUncert123 passes 0 decimals; every other mode passes 2.
            int decimals = _Round == Gost31369ParamsRounding.ByUncert123 ? 0 : 2;
            DeltaValueRounded result = new DeltaValueRounded(Value * _Multiplier, Delta * _Multiplier * _ConfidenceFactor, decimals);
            if (_Round == Gost31369ParamsRounding.ByGost)
            {
                // Under ByGost, the value text is replaced using the unit's format from GetRound,
                // for example F3 for kcal/mol. The delta text is left as built.
                result.ValueString = ReportExt.Round(result.ValueSource, _RoundByGost);
            }
            return result;
        }

        /// <summary>
        /// Expanded uncertainty in the stored unit: the confidence factor is applied, but not the
        /// unit multiplier.
        /// </summary>
        public double GetExDelta()
        {
            return Delta * _ConfidenceFactor;
        }

        /// <summary>
        /// Matches both Russian and English labels. Any label not listed, including the base units,
        /// returns 1.0, so Value passes through unchanged.
        /// </summary>
        private static double GetMultiplier(string unit)
        {
            switch (unit)
            {
                case "ккал/моль":
                case "kcal/mol":
                    return 0.2388458966274959;
                case "кВт·ч/моль":
                case "kW·h/mol":
                    return 0.00027777777778;
                case "BTU/lbmol":
                    return 429.9226139294927;
                case "ккал/кг":
                case "kcal/kg":
                    return 238.8458966274959;
                case "кВт·ч/кг":
                case "kW·h/kg":
                    return 0.277777777777778;
                case "BTU/lb":
                    return 429.9226139294927;
                case "ккал/м³":
                case "kcal/m³":
                    return 238.8458966274959;
                case "кВт·ч/м³":
                case "kW·h/m³":
                    return 0.277777777777778;
                case "BTU/ft³":
                    return 26.839224990539176;
                case "lb/ft³":
                    // Division rather than a literal, so this case scales values down.
                    return 1.0 / 16.018463373997246;
                default:
                    return 1.0;
            }
        }

        /// <summary>
        /// Returns a .NET fixed-point format string, where the digit after F is the number of
        /// decimals. It is used only when rounding is ByGost, and an unlisted unit yields "".
        /// </summary>
        private static string GetRound(string unit)
        {
            switch (unit)
            {
                case "-":
                    return "F4";
                case "г/моль":
                    return "F4";
                case "lb/lbmol":
                    return "F4";
                case "кДж/моль":
                case "kJ/mol":
                    return "F2";
                case "ккал/моль":
                case "kcal/mol":
                    return "F3";
                case "кВт·ч/моль":
                case "kW·h/mol":
                    return "F6";
                case "BTU/lbmol":
                    return "F0";
                case "МДж/кг":
                case "MJ/kg":
                    return "F2";
                case "ккал/кг":
                case "kcal/kg":
                    return "F0";
                case "кВт·ч/кг":
                case "kW·h/kg":
                    return "F3";
                case "BTU/lb":
                    return "F0";
                case "МДж/м³":
                case "MJ/m³":
                    return "F2";
                case "ккал/м³":
                case "kcal/m³":
                    return "F0";
                case "кВт·ч/м³":
                case "kW·h/m³":
                    return "F3";
                case "BTU/ft³":
                    return "F1";
                case "кг/м³":
                case "kg/m³":
                    return "F4";
                case "lb/ft³":
                    return "F5";
                case "%":
                    return "F4";
                default:
                    return "";
            }
        }
    }

    /// <summary>
    /// Molar mass with uncertainty for one component. A to H hold atom counts of C, H, N, O, S, He,
    /// Ne and Ar, and Ua to Uh hold the matching atomic molar mass uncertainties.
    /// </summary>
    public class MolarMassUncertainty
    {
        public ChemFormulaInfo Formula { get; set; }

        public DeltaValue MolarMass { get; set; }

        public double ConcUncert2 { get; set; }

        public double A { get; set; }

        public double B { get; set; }

        public double C { get; set; }

        public double D { get; set; }

        public double E { get; set; }

        public double F { get; set; }

        public double G { get; set; }

        public double H { get; set; }

        public double Ua { get; set; }

        public double Ub { get; set; }

        public double Uc { get; set; }

        public double Ud { get; set; }

        public double Ue { get; set; }

        public double Uf { get; set; }

        public double Ug { get; set; }

        public double Uh { get; set; }

        public bool IsAir { get; set; }

        public double R { get; set; }

        //Для воздуха
        private MolarMassUncertainty()
        { }

        /// <summary>
        /// The value comes from the peak when set, otherwise from the parsed formula. The
        /// uncertainty is the root-sum-square of count × atomic uncertainty over the eight
        /// elements.
        /// </summary>
        public MolarMassUncertainty(PeakWrapper peak, string id, IEnumerable<KeyValuePair<string, DeltaValue>> atoms)
        {
            Formula = new ChemFormulaInfo(peak.Formula(id));
            double molarMass = peak.MolarMass(id, double.NaN);
            // NaN is the "not set" signal from peak.MolarMass, so only then is the formula used.
            if (double.IsNaN(molarMass))
            {
                molarMass = Formula.MolarMass;
            }
            // Counts and uncertainties must both be filled before the sum below. Elements outside
            // the eight add to the value but not to the uncertainty.
            CalcCoefficients();
            FillCoefficientUncertainty(atoms);
            // Example for CH4 with A=1, B=4, uC=0.0008 and uH=0.00007: sqrt(0.0008² +
            // (4×0.00007)²) ≈ 0.000848.
            double deltaMolarMass = Math.Sqrt(Math.Pow(A * Ua, 2) + Math.Pow(B * Ub, 2) + Math.Pow(C * Uc, 2) + Math.Pow(D * Ud, 2) + Math.Pow(E * Ue, 2) + Math.Pow(F * Uf, 2) + Math.Pow(G * Ug, 2) + Math.Pow(H * Uh, 2));
            MolarMass = new DeltaValue
            {
                Value = molarMass,
                Delta = deltaMolarMass
            };
            IsAir = false;
        }

        //Для воздуха
        public static MolarMassUncertainty GetAirMolarMassUncertainty(PeakWrapper peak, string id, Gost31369Settings settings)
        {
            double molarMass = peak.MolarMass(id, double.NaN);
            DeltaValue airMolarMass = Gost31369_2021ex.GetConstantRef(settings.Reference, "Mair");
            MolarMassUncertainty result = new MolarMassUncertainty();
            // Fixed formula string assigned for the air entry instead of one taken from the peak.
            result.Formula = new ChemFormulaInfo("N2O2ArCO2NeHeCH4KrH2N2OCOXe");
            result.MolarMass = new DeltaValue
            {
                Value = double.IsNaN(molarMass) ? airMolarMass.Value : molarMass,
                Delta = airMolarMass.Delta,
            };
            result.IsAir = true;
            // Zeroing the counts means the atom uncertainties filled next cannot contribute if any
            // code later recombines them for this instance.
            result.ResetCoefficients();
            result.FillCoefficientUncertainty(settings.AtomMolarMass);
            return result;
        }

        private void CalcCoefficients()
        {
            A = Formula.AtomCount("C");
            B = Formula.AtomCount("H");
            C = Formula.AtomCount("N");
            D = Formula.AtomCount("O");
            E = Formula.AtomCount("S");
            F = Formula.AtomCount("He");
            G = Formula.AtomCount("Ne");
            H = Formula.AtomCount("Ar");
        }

        private void ResetCoefficients()
        {
            A = 0.0;
            B = 0.0;
            C = 0.0;
            D = 0.0;
            E = 0.0;
            F = 0.0;
            G = 0.0;
            H = 0.0;
        }

        /// <summary>
        /// Takes the Delta of the first entry for each of the eight symbols; any other atoms in the
        /// list are ignored.
        /// </summary>
        private void FillCoefficientUncertainty(IEnumerable<KeyValuePair<string, DeltaValue>> atoms)
        {
            Ua = atoms.FirstOrDefault(i => i. Key == "C").Value.Delta;
            Ub = atoms.FirstOrDefault(i => i.Key == "H").Value.Delta;
            Uc = atoms.FirstOrDefault(i => i.Key == "N").Value.Delta;
            Ud = atoms.FirstOrDefault(i => i.Key == "O").Value.Delta;
            Ue = atoms.FirstOrDefault(i => i.Key == "S").Value.Delta;
            Uf = atoms.FirstOrDefault(i => i.Key == "He").Value.Delta;
            Ug = atoms.FirstOrDefault(i => i.Key == "Ne").Value.Delta;
            Uh = atoms.FirstOrDefault(i => i.Key == "Ar").Value.Delta;
        }
    }
}
