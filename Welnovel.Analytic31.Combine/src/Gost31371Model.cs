/*
 * Defines the result and report records of a natural-gas calibration check, and builds per
 * component group the calibration standards that apply to each analysed component. The grouping
 * constructor walks analysed peaks by group and then by name, matches each one to calibrated peaks
 * through its standard or its own name, and records one standard value per distinct concentration
 * level; when no component in a group finds one, it falls back to calibrated peaks named after the
 * group. The per-group class then answers lookups with a direct or nearest-level standard, or with
 * a group total formed by summing values and combining uncertainties in quadrature.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Welnovel.Analytic31.Combine.Base;
using Welnovel.Chromatogram.Model;
using Welnovel.Reference;
using Welnovel.Reference.Helpers;
using Welnovel.ReportHelper;

namespace Welnovel.Analytic31.Combine.Calculations
{
    public class Gost31371AcceptableCalibrationConc
    {
        public double Min { get; set; }
        public double Max { get; set; }
        public double MinCalibration { get; set; }
        public double MaxCalibration { get; set; }
    }

    public class Gost31371CalibrationMethodV
    {
        public string Name { get; set; }
        public DeltaValue ConcStandard { get; set; }
        public double Factorb { get; set; }
        public double FactorB { get; set; }
        public bool IsAcceptability { get; set; }
        public double Min { get; set; }
        public double Max { get; set; }
        public string Range { get; set; }
        public bool IsO2N2Co2 { get; set; }
        public bool NotEnoughData { get; set; }
    }

    public class Gost31371Result
    {
        public bool IsCalibrationAcceptable { get; set; }
        public Extras Errors { get; set; }
        public Extras Notes { get; set; }
        public List<Gost31371ChromatogramForNatGasHistory> Chromatograms { get; set; }
        public List<Gost31371ComponentForNatGasHistory> Components { get; set; }
        public bool IsGraduation { get; set; }
        public string ChromatogramId { get; set; }
        /// <summary>
        /// Returns null when no chromatogram is flagged as main; with several flagged, the first in
        /// list order wins.
        /// </summary>
        public Gost31371ChromatogramForNatGasHistory MainChromatogram
        {
            get { return Chromatograms.FirstOrDefault(ch => ch.IsMainInPackage); }
        }
        public string CalibrationMixture { get; set; }

        /// <summary>
        /// Starts as acceptable with empty collections, so entries can be added straight away and
        /// the flag only needs clearing when a check fails.
        /// </summary>
        public Gost31371Result()
        {
            IsCalibrationAcceptable = true;
            Errors = new Extras();
            Notes = new Extras();
            Chromatograms = new List<Gost31371ChromatogramForNatGasHistory>();
            Components = new List<Gost31371ComponentForNatGasHistory>();
            IsGraduation = false;
        }
    }

    public class Gost31371ChromatogramForNatGasHistory
    {
        public string ChromatogramId { get; set; }
        public string Project { get; set; }
        public DateTime InjectionDate { get; set; }
        public int Number1 { get; set; }
        public int Number2 { get; set; }
        public string Sample { get; set; }
        public string SamplingPlace { get; set; }
        public StringBuilder Warnings { get; set; }
        public int ErrorType { get; set; }
        public int InjectionType { get; set; }
        public string RefData { get; set; }
        public bool IsMainInPackage { get; set; }
    }

    public class Gost31371ComponentForNatGasHistory
    {
        public string Name { get; set; }
        public List<double> K { get; set; }
        public double KAvg { get; set; }
        public double Divergence { get; set; }
        public double MaxDivergence { get; set; }

        /// <summary>
        /// K starts empty so values can be appended without a null check.
        /// </summary>
        public Gost31371ComponentForNatGasHistory()
        {
            K = new List<double>();
        }
    }

    public class Gost31371Deviation
    {
        public double Min { get; set; }
        public double Max { get; set; }
        public double Deviation { get; set; }
    }

    public class Gost31371R2AcceptabilityValuesAndNormativ
    {
        public double ConcStandard { get; set; }
        public double UncertStandard { get; set; }
        public double ConcMeasured { get; set; }
        public double OskoValue { get; set; }
        public double OskoNormativ { get; set; }
        public bool OskoAcceptability { get; set; }
        public bool isUnnormed { get; set; }
        public double AccuracyValue { get; set; }
        public double AccuracyNormativ { get; set; }
        public bool AccuracyAcceptability { get; set; }
        public bool isLess5 { get; set; }
    }

    public class Gost31371R2AcceptabilityData
    {
        public string Name { get; set; }
        public double R { get; set; }
        public List<Gost31371R2AcceptabilityValuesAndNormativ> ValuesAndNormativ { get; set; }
        public bool R2Acceptability { get; set; }
        public string TotalAcceptability { get; set; }
        public bool IsFunctionWithB { get; set; }
        public bool IsLevelsNotEnoughForSeparate { get; set; }
        public bool IsLevelsLess5 { get; set; }
    }

    public class Gost31371IndividualParametersInGroups
    {
        public Dictionary<string, string> AnalysedToCalibration { get; set; }
        public List<Gost31371IndividualParametersInGroup> IndividualParametersInGroups { get; set; }
        public bool IsMethodBAndExistC7Higher { get; set; }

        /// <summary>
        /// Builds one group entry per distinct Group value of allPeaks, in first-seen order, and
        /// maps each analysed name to the calibration name it uses.
        /// </summary>
        public Gost31371IndividualParametersInGroups(CombineData data, string id, List<PeakWrapper> allPeaks, List<PeakWrapper> allCalibratedPeaks, bool isMethodB)
        {
            AnalysedToCalibration = new Dictionary<string, string>();
            IndividualParametersInGroups = new List<Gost31371IndividualParametersInGroup>();
            // True only when method B is on and at least one analysed peak has a hydrocarbon
            // formula with more than six carbon atoms; peaks without a formula are ignored.
            IsMethodBAndExistC7Higher = isMethodB && allPeaks.Any(p => p.ChemFormula != null && p.ChemFormula.IsHydrocarbon && p.ChemFormula.AtomCount("C") > 6);
            // This flag is reset for each group and is cleared once any component in that group
            // gets a standard. Such a group then does not use the group-name fallback below.
            bool isAllInGroupsEnoughCalibration = true;
            foreach (var group in allPeaks.GroupBy(p => p.Group))
            {
                isAllInGroupsEnoughCalibration = true;
                var analysedPeaksInGroup = allPeaks.Where(p => p.Group == group.Key);
                if (analysedPeaksInGroup.Count() < 1) continue;
                bool isGroupMoreThanOneLevel = false;
                var calibrationLevelInGroup = new List<string>();
                var analysedPeakParams = new List<Gost31371IndividualParameterInGroup>();
                var analysedPeakNameMixtures = analysedPeaksInGroup.GroupBy(p => p.Name); //одинаковые соединения в разных ПГС
                foreach (var individualName in analysedPeakNameMixtures)
                {
                    var analysedPeakParam = new Gost31371IndividualParameterInGroup(individualName.Key);
                    analysedPeakParams.Add(analysedPeakParam);
                    var analysedPeaks = analysedPeaksInGroup.Where(p => p.Name == individualName.Key); //одинаковые соединения в одной группе
                    // Set before the undetected check, so even a component skipped below keeps
                    // this flag; it is true only when no peak of that name has a positive
                    // concentration.
                    if (!analysedPeaks.Any(p => p.Conc.Value > 0)) analysedPeakParam.IsNullConcentration = true;
                    var analysedPeak = analysedPeaks.FirstOrDefault();
                    // Only the first peak of each name is matched; an undetected one stays in the
                    // list but gets no standard name or standards assigned here.
                    if (analysedPeak == null || analysedPeak.Identification == PeakIdentification.Undetected) continue;
                    // A component without its own Standard is calibrated against peaks of its own
                    // name.
                    string calibrationName = string.IsNullOrEmpty(analysedPeak.Standard) ? analysedPeak.Name : analysedPeak.Standard;
                    // A calibrated peak counts when its name is a synonym of the calibration name,
                    // its standard concentration is positive and it does not carry the
                    // CommonFakeConcStandard extra.
                    var calibratedPeaks = allCalibratedPeaks.Where(p => CombineBase.IsRefSynonim(data, id, p.Name, calibrationName) && p.ConcStandard.Value > 0 && !CombineHelper.IsExtraExist(p.Extras, "CommonFakeConcStandard"));
                    //если в каждом уровне для каждого изучаемого компонента есть хотя бы один компонент калибровки с ненулевой концентрацией
                    if (calibratedPeaks.Count() >= 1)
                    {
                        // Dictionary.Add throws on a repeated key, so an analysed name must not
                        // appear in more than one group.
                        AnalysedToCalibration.Add(individualName.Key, calibrationName); //запись для отображения chromatogram3Syntesis
                        if (!calibrationLevelInGroup.Contains(calibrationName))
                        {
                            calibrationLevelInGroup.Add(calibrationName);
                        }
                        analysedPeakParam.StandardName = calibrationName;
                        // Distinct positive standard concentrations are the calibration levels:
                        // peaks at 1.0, 1.0 and 2.5 give levels 1.0 and 2.5, which marks the group
                        // as having more than one level.
                        var noNullConcStandards = calibratedPeaks.GroupBy(p => p.ConcStandard.Value).Select(g => g.Key);
                        if (noNullConcStandards.Count() > 1)
                        {
                            isGroupMoreThanOneLevel = true;
                        }
                        foreach (var concStandard in noNullConcStandards)
                        {
                            // Each level came from these same peaks, so the 1e-15 tolerance finds
                            // the first peak at that level and its full value with uncertainty is
                            // stored.
                            var calibratedPeak = calibratedPeaks.FirstOrDefault(p => p.ConcStandard.Value.IsEqual(concStandard, 1e-15));
                            //всегда будет
                            if(calibratedPeak != null)
                                analysedPeakParam.Standards.Add(calibratedPeak.ConcStandard);
                        }
                        if (analysedPeakParam.Standards.Count() > 0)
                            isAllInGroupsEnoughCalibration = false;
                    }
                }
                // Every component is kept in the group, including undetected and uncalibrated
                // ones, so the lookups below filter on concentration and standards.
                var group1 = new Gost31371IndividualParametersInGroup(group.Key) { IndividualParameters = analysedPeakParams, IsMoreThanOneLevel = isGroupMoreThanOneLevel };
                IndividualParametersInGroups.Add(group1);
                //одинаковы для группы, есть хотя бы одна концентрация
                if (calibrationLevelInGroup.Count() == 1)
                {
                    // Reached when all calibrated components in the group share one calibration
                    // name; the group inherits that name and is null-concentration only if every
                    // component is.
                    group1.GroupParameters.StandardName = calibrationLevelInGroup.FirstOrDefault();
                    // The standards of the first component that found a calibration are used.
                    group1.GroupParameters.Standards = group1.IndividualParameters.FirstOrDefault(p => p.Standards.Any())?.Standards ?? new List<DeltaValue>();
                    group1.GroupParameters.IsNullConcentration = group1.IndividualParameters.All(p => p.IsNullConcentration);
                }
                else if (isAllInGroupsEnoughCalibration) //если хоть в каком-либо уровне каждого изучаемого компонента нет ни одного компонента калибровки с ненулевой концентрацией
                {
                    //соединение изучаемого состава называется так же, как и соединение стандартных образцов в группе
                    var calibratedPeaks = allCalibratedPeaks.Where(p => p.Name == group.Key && p.ConcStandard.Value > 0);
                    // Runs only when no component found a calibration, since any match clears the
                    // flag; with two or more calibration names the group standard is not set at
                    // all. Here peaks must be named exactly as the group, with no synonym lookup
                    // and no CommonFakeConcStandard check.
                    if (calibratedPeaks.Count() >= 1)
                    {
                        foreach (var mixture in analysedPeakNameMixtures)
                        {
                            // Every name in the group, undetected ones included, maps to the group
                            // name; no key from this group was added above, because no component
                            // matched.
                            AnalysedToCalibration.Add(mixture.Key, group.Key);
                        }
                        var noNullConcStandards = calibratedPeaks.GroupBy(p => p.ConcStandard.Value).Select(g => g.Key).ToList();
                        if (noNullConcStandards.Count > 1)
                        {
                            group1.IsMoreThanOneLevel = true;
                        }
                        var calibratedPeaksWithDelta = new List<DeltaValue>();
                        foreach (var concStandard in noNullConcStandards)
                        {
                            var calibratedPeak = calibratedPeaks.FirstOrDefault(p => p.ConcStandard.Value.IsEqual(concStandard, 1e-15));
                            //всегда будет
                            if (calibratedPeak != null)
                                calibratedPeaksWithDelta.Add(calibratedPeak.ConcStandard);
                        }
                        group1.GroupParameters.StandardName = group.Key;
                        group1.GroupParameters.Standards = calibratedPeaksWithDelta;
                        // Null-concentration here means no analysed peak of the group has a
                        // positive concentration.
                        group1.GroupParameters.IsNullConcentration = !analysedPeaksInGroup.Any(p => p.Conc.Value > 0);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Holds one group's combined and per-component calibration parameters; DigitsConc is a running
    /// maximum that GetGroupStandard only raises.
    /// </summary>
    public class Gost31371IndividualParametersInGroup
    {
        public string GroupName { get; set; }
        public Gost31371IndividualParameterInGroup GroupParameters { get; set; }
        public List<Gost31371IndividualParameterInGroup> IndividualParameters { get; set; }
        public bool IsMoreThanOneLevel { get; set; }
        public int DigitsConc { get; set; }

        public Gost31371IndividualParametersInGroup(string name)
        {
            GroupName = name;
            GroupParameters = new Gost31371IndividualParameterInGroup(name);
            IndividualParameters = new List<Gost31371IndividualParameterInGroup>();
            IsMoreThanOneLevel = false;
            DigitsConc = 0;
        }

        /// <summary>
        /// Returns zero value and uncertainty whenever nothing matches. In group mode the group is
        /// found by name; with several levels the standard nearest conc is chosen, otherwise the
        /// group total.
        /// </summary>
        public static DeltaValue GetIndividualOrGroupStandard(List<Gost31371IndividualParametersInGroup> groups, bool isSumByGroups, string name, double conc = Double.NaN)
        {
            var defaultReturn = new DeltaValue { Value = 0, Delta = 0 };
            if (isSumByGroups)
            {
                var group = groups.FirstOrDefault(g => g.GroupName == name);
                if (group == null) return defaultReturn;
                if (group.IsMoreThanOneLevel)
                {
                    // With conc left at its NaN default, Enumerable.Min returns NaN, no difference
                    // equals it and the zero default comes back, so multi-level groups need a real
                    // concentration.
                    return group.GetNearestStandardInGroup(conc);
                }
                bool isMoreThanOneParam;
                // The flag telling whether several standards were summed is not used here.
                return group.GetGroupStandard(false, out isMoreThanOneParam);
            }
            // In component mode the first group that matches by group name, or holds a usable
            // entry for this component, decides the result, even when that result is zero.
            foreach (var group in groups)
            {
                var analysedPeakParam = group.IndividualParameters.FirstOrDefault(i => i.IndividualName == name && !i.IsNullConcentration && i.Standards.Any());
                if (group.GroupName == name || analysedPeakParam != null)
                {
                    // A component entry with standards is preferred; otherwise the group's own
                    // parameters are used only if they hold standards.
                    var parameter = analysedPeakParam != null ? analysedPeakParam : (group.GroupParameters != null && group.GroupParameters.Standards.Any() ? group.GroupParameters : null);
                    if (parameter == null || parameter.IsNullConcentration) return defaultReturn;
                    if (group.IsMoreThanOneLevel)
                    {
                        return parameter.GetNearestStandard(conc);
                    }
                    // A single-level group has at most one standard per component, so the first is
                    // taken.
                    return parameter.Standards.FirstOrDefault() ?? defaultReturn;
                }
            }
            return defaultReturn;
        }

        /// <summary>
        /// Prefers the group's own first standard; otherwise sums one standard per distinct
        /// standard name, and isForInform also admits null-concentration entries. Example:
        /// standards 1.0 ± 0.03 and 2.0 ± 0.04 give 3.0 ± 0.05, the uncertainties added in
        /// quadrature.
        /// </summary>
        public DeltaValue GetGroupStandard(bool isForInform, out bool isMoreThanOneComponent)
        {
            isMoreThanOneComponent = false;
            var defaultReturn = new DeltaValue { Value = 0, Delta = 0 };
            if (GroupParameters != null)
            {
                if (isForInform || !GroupParameters.IsNullConcentration)
                {
                    if (GroupParameters.Standards.Count() > 0)
                    {
                        return GroupParameters.Standards.FirstOrDefault() ?? defaultReturn;
                    }
                }
            }
            if (IndividualParameters == null || IndividualParameters.Count() < 1)
                return defaultReturn;
            double total = 0;
            double variance = 0;
            var params1 = IndividualParameters.Where(p => isForInform || !p.IsNullConcentration);
            var paramsByStandard = params1.GroupBy(p => p.StandardName);
            // Set when the counted components use more than one standard name, that is when the
            // total is a real sum.
            isMoreThanOneComponent = paramsByStandard.Count() > 1;
            foreach (var standardName in paramsByStandard)
            {
                // The entry is searched among all components, not only the filtered ones, and only
                // its first standard counts, so components sharing a standard add it once.
                var param = IndividualParameters.FirstOrDefault(p => p.StandardName == standardName.Key);
                if (param == null) continue;
                var gso = param.Standards.FirstOrDefault();
                if (gso == null) continue;
                double conc = gso.Value;
                double uncert = gso.Delta;
                total += conc;
                variance += Math.Pow(uncert, 2);
                var roundedGso = new Gost31371GSOValueRounded(conc, uncert);
                // DigitsConc keeps the largest digit count seen and is never lowered, across calls
                // too.
                if (roundedGso.DigitsConc > DigitsConc)
                {
                    DigitsConc = roundedGso.DigitsConc;
                }
            }
            return new DeltaValue
            {
                Value = total,
                Delta = Math.Sqrt(variance)
            };
        }

        /// <summary>
        /// Gathers every standard of components with a positive concentration, or, if none, the
        /// group's own standards when the group is not null-concentration, and returns the one
        /// closest to conc.
        /// </summary>
        public DeltaValue GetNearestStandardInGroup(double conc)
        {
            var defaultReturn = new DeltaValue { Value = 0, Delta = 0 };
            var standards = new List<DeltaValue>();
            if (IndividualParameters != null && IndividualParameters.Count() > 0)
            {
                foreach (Gost31371IndividualParameterInGroup ip in IndividualParameters.Where(p => !p.IsNullConcentration))
                {
                    foreach (DeltaValue standard in ip.Standards)
                    {
                        standards.Add(standard);
                    }
                }
            }
            if (standards.Count() < 1 && GroupParameters != null && !GroupParameters.IsNullConcentration && GroupParameters.Standards.Count() > 0)
            {
                foreach (DeltaValue standard in GroupParameters.Standards)
                {
                    standards.Add(standard);
                }
            }
            if (standards.Count() < 1) return defaultReturn;
            var minAbs = standards.Min(s => Math.Abs(conc - s.Value));
            // Ties go to the first standard gathered: for conc 1.5 with standards 1.0 and 2.0 both
            // differ by 0.5, so 1.0 is returned; for 1.4 the differences 0.4 and 0.6 also pick
            // 1.0.
            return standards.FirstOrDefault(s => Math.Abs(conc - s.Value) == minAbs) ?? defaultReturn;
        }
    }
}
