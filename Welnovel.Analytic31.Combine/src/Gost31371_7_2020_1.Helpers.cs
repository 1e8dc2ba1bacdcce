/*
 * Helper routines for a partial calculation class that works on chromatographic peaks. They assign
 * chemical formulas from a reference package and average the C6+ sums across chromatograms. They
 * also check calibration working ranges, drop components with no positive concentration, build
 * result peaks and write a history line. CalcC6SumAverage and IsCompositionWithC6Correсt read the
 * ChemFormula that FillChemFormula assigns to each peak. Shared state is held in data.References,
 * data.Extras and the provider's peak lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.Analytic31.Combine.Base;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Chromatogram.Model;
using Welnovel.Reference;
using Welnovel.Reference.Helpers;

namespace Welnovel.Analytic31.Combine.Calculations
{
    public partial class Gost31371_7_2020_1
    {
        #region "Методы"
        /// <summary>
        /// Sums Area * hexaneK / Volume over peaks with at least six carbon atoms within each
        /// chromatogram id, then averages those sums. For example, sums of 0.2 and 0.4 give 0.3.
        /// The result is NaN only when there are no peaks at all.
        /// </summary>
        private static double CalcC6SumAverage(IEnumerable<PeakWrapper> allPeaks, double hexaneK)
        {
            var groups = allPeaks.GroupBy(p => p.ChromId);
            var data = new List<double>();
            foreach (var group in groups)
            {
                // A chromatogram with no C6+ peak still adds 0 here, which pulls the average down.
                var item = allPeaks
                    .Where(p => p.ChromId == @group.Key)
                    .Where(p => p.ChemFormula.AtomCount("C") >= 6)
                    .Sum(p => p.Area * hexaneK / p.Volume);
                data.Add(item);
            }
            return !data.Any() ? double.NaN : data.Average();
        }

        /// <summary>
        /// Merges the collections, caches the reference components under id, then resolves a
        /// reference component for each distinct peak name within each group and sets every peak's
        /// ChemFormula.
        /// </summary>
        private static void FillChemFormula(CombineData data, IEnumerable<CalculationSettings> calcs, string id, string calcName, params ICollection<PeakWrapper>[] peakCollections)
        {
            if (peakCollections == null || peakCollections.Length == 0)
            {
                return;
            }
            // Null collections are skipped, both in the capacity sum and in the merge.
            var peaks = new List<PeakWrapper>(peakCollections.Sum(c => c != null ? c.Count : 0));
            foreach (var c in peakCollections)
            {
                if (c != null)
                {
                    peaks.AddRange(c);
                }
            }
            if (peaks.Count() < 1)
            {
                return;
            }
            var refPackage = CombineHelper.GetReference(calcs, id, calcName);
            // The reference list is stored once per id; later calls with the same id leave it
            // unchanged.
            if (data.References.FirstOrDefault(r => r.Key == id).Value == null)
            {
                data.References.Add(id, refPackage.Components.ToList());
            }
            const string formula = "Formula";
            foreach (var group in peaks.GroupBy(p => p.Group))
            {
                // The group's own component serves as the fallback for names the reference does
                // not know.
                var refComponent = GetRefComponent(refPackage.Components, @group.Key);
                foreach (var peak in group.GroupBy(p => p.NameOriginal))
                {
                    if (string.IsNullOrEmpty(peak.Key))
                    {
                        continue;
                    }
                    // A peak named like its group reuses the group component; any other name is
                    // looked up by itself, falling back to the group component.
                    var refCmptToSet = @group.Key == peak.Key && refComponent != null
                        ? refComponent
                        : GetRefComponent(refPackage.Components, peak.Key) ?? refComponent;
                    // Copies the group formula into a name-specific reference component that lacks
                    // one, which changes that component object in the package.
                    if (refCmptToSet != null && refComponent != null && refCmptToSet != refComponent && refCmptToSet.Formula == null && refComponent.Formula != null)
                    {
                        refCmptToSet.Formula = refComponent.Formula;
                    }
                    var formulaConfig = "";
                    // A missing component or an empty formula is recorded as an error in
                    // data.Extras, but processing continues.
                    if (refCmptToSet == null)
                    {
                        CombineBase.Add2Messages(data.Extras, calcName + "ErrorReferenceNotData", Properties.Resources.CommonReferenceNoData, Properties.Resources.CommonReferenceComponent, peak.Key, "Errors");
                    }
                    else if (string.IsNullOrEmpty(refCmptToSet.Formula))
                    {
                        CombineBase.Add2Messages(data.Extras, calcName + "ErrorReferenceNotData" + formula, Properties.Resources.CommonReferenceNoData, Properties.Resources.ResourceManager.GetString("CommonReference" + formula)?.ToLower(), peak.Key, "Errors");
                    }
                    else
                    {
                        formulaConfig = refCmptToSet.Formula;
                    }
                    var isSet = !string.IsNullOrEmpty(formulaConfig);
                    // Without a reference formula, the formula info is built from the peak name
                    // itself.
                    var formulaOrName = new ChemFormulaInfo(isSet ? formulaConfig : peak.Key);
                    foreach (var p in peak)
                    {
                        if (isSet)
                        {
                            // The resolved formula is written into each peak's extras under id +
                            // "Formula", only when one was found.
                            CombineHelper.AddOrSet(p.Extras, id + formula, formulaConfig, "");
                        }
                        p.ChemFormula = formulaOrName;
                    }
                }
            }
        }

        /// <summary>
        /// Compares synonyms case-insensitively in the current culture. The first component, in
        /// enumeration order, with any matching name wins, and null is returned when none matches.
        /// </summary>
        private static Component GetRefComponent(IEnumerable<Component> refComponents, string name)
        {
            var synonym = name.ToSynonym();
            foreach (var component in refComponents)
            {
                foreach (var n in component.Names)
                {
                    if (String.Equals(n.ToSynonym(), synonym, StringComparison.CurrentCultureIgnoreCase))
                    {
                        return component;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns false only when the value is a number, it matches an O2/N2/CO2 calibration, and
        /// it falls inside a matching uncertainty range. It must also lie outside every matching
        /// calibration range that has enough data. Every other path counts as in range.
        /// </summary>
        private static bool IsConcInWorkingRange(CombineData data, double value, string name, List<Gost31371CalibrationMethodV> calibrationsMethodV)
        {
            var valueIsNaN = double.IsNaN(value);
            if (valueIsNaN)
            {
                return true;
            }
            var checkMethodV = calibrationsMethodV.Where(c => CombineBase.IsRefSynonim(data, Id, c.Name, name)).ToArray();
            if (checkMethodV.Length < 1)
            {
                return true;
            }
            var isO2N2Co2 = checkMethodV.Any(c => c.IsO2N2Co2);
            if (!isO2N2Co2)
            {
                return true;
            }
            var uncertaintyV = Gost31371_7_2020_1ex.UncertaintyMethodV.Where(u => CombineBase.IsRefSynonim(data, Id, u.Name, name));
            var count = uncertaintyV.Count();
            if (count < 1)
            {
                return true;
            }
            var isInv = uncertaintyV.Any(u => u.Min <= value && value <= u.Max);
            if (!isInv)
            {
                return true;
            }
            var isCalibrated = checkMethodV.Any(c => c.Min <= value && value <= c.Max && !c.NotEnoughData);
            return isCalibrated;
        }
        
        /// <summary>
        /// Picks the first acceptable band with Min &lt;= conc &lt;= Max, bounds inclusive. It
        /// returns MinCalibration or MaxCalibration from that band, or NaN when no band matches,
        /// which includes a NaN conc.
        /// </summary>
        private static double IntervalCoeff(double conc, bool isMin)
        {
            var acceptable = Gost31371_7_2020_1ex.AcceptableCalibrationConc.FirstOrDefault(a => conc >= a.Min && conc <= a.Max);
            if (acceptable == null)
            {
                return double.NaN;
            }
            return isMin ? acceptable.MinCalibration : acceptable.MaxCalibration;
        }

        /// <summary>
        /// Gives the chromatogram's quantitation Basic setting, or an empty string when there is no
        /// chromatogram.
        /// </summary>
        private static string GetMethaneByDifference(CombineData data)
        {
            var chromatogram = data.Package.Chromatogram;
            if (chromatogram == null)
            {
                return "";
            }
            return chromatogram.ProcessQuantitation.Basic;
        }

        /// <summary>
        /// Builds a two-line semicolon-separated record. The header row is Date, Number and the
        /// distinct peak names. The value row holds the analysis date, the number and Conc2 of the
        /// first peak with each name. Unlike GetMethaneByDifference, this expects a non-null
        /// chromatogram.
        /// </summary>
        private static void Export2History(CombineData data, Gost31371DataProvider provider31371, string calcName)
        {
            var number = data.Package.Chromatogram.Number;
            var components = provider31371.AllPeaks.Select(p => p.Name).Distinct().ToArray();
            var headers = new List<string> {"Date", "Number"};
            headers.AddRange(components);

            var values = new List<string> {data.Package.Chromatogram.AnalyseDate.ToString("yyyy-MM-dd HH:mm:ss"), number.ToString()};
            foreach (var header in headers.Skip(2))
            {
                var peaks = provider31371.AllPeaks.FirstOrDefault(p => p.Name == header);
                var concPeak = peaks == null ? 0 : peaks.Conc2.Value;
                // The "R" format keeps the double round-trippable.
                values.Add(concPeak.ToString("R"));
            }

            var lines = new[]
            {
                string.Join(";", headers),
                string.Join(";", values)
            };
            CombineHelper.SaveHistory(data, lines, calcName);
        }

        /// <summary>
        /// Fails only when a C6Plus peak and a separate hydrocarbon peak with six or more carbons
        /// are both present, since that would count C6+ twice.
        /// </summary>
        private static bool IsCompositionWithC6Correсt(List<PeakWrapper> peaks)
        {
            var isCompositionC6 = peaks.Any(p => p.Name.ToLower() == C6Plus);
            if (!isCompositionC6)
            {
                return true;
            }
            var isC6Plus = peaks.Any(p => p.Name.ToLower() != C6Plus && p.ChemFormula != null && p.ChemFormula.IsHydrocarbon && p.ChemFormula.AtomCount("C") >= 6);
            // isCompositionC6 is always true at this point, so the result equals !isC6Plus.
            var isCorrect = !(isCompositionC6 && isC6Plus);
            return isCorrect;
        }

        /// <summary>
        /// Removes every peak of a name when none of them has Conc.Value &gt; 0. NaN, zero and
        /// negative values all count as not positive.
        /// </summary>
        private static void ZeroConcentrationFilter(List<PeakWrapper> peaks)
        {
            // GroupBy buffers the list on first enumeration, so RemoveAll inside the loop does not
            // disturb the iteration.
            var groups = peaks.GroupBy(p => p.Name);
            foreach (var @group in groups)
            {
                if (!peaks.Where(p => p.Name == @group.Key).Any(p => p.Conc.Value > 0))
                {
                    peaks.RemoveAll(p => p.Name == @group.Key);
                }
            }
        }

        /// <summary>
        /// Clones the peak and stamps it with the chromatogram's id, number, date and Analysis
        /// purpose. It stores the same value and uncertainty in all four concentration fields, sets
        /// mass and volume to NaN, and appends the clone to AllPeaksToResult.
        /// </summary>
        private static void AddPeakToResult(Gost31371DataProvider provider31371, PeakWrapper peak, Welnovel.Chromatogram.Model.Chromatogram chromatogram, double conc, double uncert)
        {
            var result = PeakWrapper.Clone(peak);
            result.ChromId = ((IIdItem)chromatogram).Id;
            result.ChromNumber = chromatogram.Number;
            result.ChromDate = chromatogram.AnalyseDate;
            result.ChromPurpose = ChromatogramPurpose.Analysis;
            result.Conc = new DeltaValue { Value = conc, Delta = uncert };
            result.Conc2 = new DeltaValue { Value = conc, Delta = uncert };
            result.ConcMolar = new DeltaValue { Value = conc, Delta = uncert };
            result.ConcMolar2 = new DeltaValue { Value = conc, Delta = uncert };
            result.ConcMass = new DeltaValue { Value = Double.NaN, Delta = Double.NaN };
            result.ConcMass2 = new DeltaValue { Value = Double.NaN, Delta = Double.NaN };
            result.ConcVolume = new DeltaValue { Value = Double.NaN, Delta = Double.NaN };
            result.ConcVolume2 = new DeltaValue { Value = Double.NaN, Delta = Double.NaN };
            provider31371.AllPeaksToResult.Add(result);
        }
        #endregion "Методы"
    }
}
