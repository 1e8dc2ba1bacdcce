/*
 * Gathers checks and lookups over the chromatogram model for the calculations. One group decides
 * whether a calibration function still lacks usable coefficients, and whether two functions match
 * in shape and, after rounding, in coefficients. Another flattens peaks across channels, keeping
 * those whose concentration magnitude exceeds 1e-9, or finds a peak by name, by top time or
 * between two peaks. The LINQ results are deferred, so they reflect the chromatogram as it is when
 * enumerated.
 */
using System;
using Welnovel.Chromatogram.Model;
using System.Collections.Generic;
using System.Linq;
using Welnovel.Chromatogram.Manager;
using Welnovel.Reference;
namespace Welnovel.Analytic31.Combine.Calculations
{
    internal static class ModelOperationsHelper
    {
        public static bool NeedProcessCalibration(CalibrationFunction func)
        {
            var polyFunc = func as PolynomialCalibrationFunction;
            // True only for a first-degree polynomial whose coefficient list is empty; any other
            // type, null included, gives false.
            return polyFunc != null && polyFunc.Degree == 1 && polyFunc.K.Count == 0;
        }

        public static bool NeedProcessCalibrationForAnyType(this CalibrationFunction func)
        {
            var polyFunc = func as PolynomialCalibrationFunction;
            if (polyFunc != null)
            {
                // A polynomial needs processing when it has no coefficients, a count other than
                // Degree + 1, or only near-zero values: degree 2 with two coefficients gives true.
                if (polyFunc.K == null || polyFunc.Degree != polyFunc.K.Count - 1 || polyFunc.K.All(d => Math.Abs(d) < 1.0e-09)) return true;
            }
            else
            {
                var averageFunc = func as AverageCalibrationFunction;
                if (averageFunc != null)
                {
                    if (Math.Abs(averageFunc.K) < 1.0e-09) return true;
                }
                else
                {
                    var piecewiseFunc = func as PiecewiseCalibrationFunction;
                    // Reached for any other type: anything that is not a piecewise function with
                    // at least one point, null included, needs processing.
                    if (piecewiseFunc == null || piecewiseFunc.Points.Length == 0) return true;
                }
            }
            return false;
        }

        public static IEnumerable<PeakEx> GetIdentifiedPeakExs(Chromatogram.Model.Chromatogram chromatogram)
        {
            // Pairs each peak with its channel so that PeakEx can carry both; peaks with zero
            // concentration count as unidentified and are left out.
            return from pair in chromatogram.Channels.SelectMany(channel => channel.Peaks, (channel, peak) => new { channel, peak })
                   where Math.Abs(pair.peak.Calculation.Concentration.Value) > 1.0e-09
                   select new PeakEx(pair.peak, pair.channel, chromatogram);
        }

        public static IEnumerable<Chromatogram.Model.Peak> GetIdentifiedPeaks(Chromatogram.Model.Chromatogram chromatogram)
        {
            return from pair in chromatogram.Channels.SelectMany(channel => channel.Peaks, (channel, peak) => new { channel, peak })
                   where Math.Abs(pair.peak.Calculation.Concentration.Value) > 1.0e-09
                   select pair.peak;
        }

        public static IEnumerable<string> GetFullPeakStandards(Chromatogram.Model.Chromatogram chromatogram)
        {
            // No filtering: every peak's Standard is returned, repeats and nulls included, in
            // channel order and then peak order.
            return chromatogram.Channels.SelectMany(channel => channel.Peaks, (channel, peak) => peak.Standard);
        }

        public static bool CalibrationFunctionTypesEquals(CalibrationFunction func1, CalibrationFunction func2)
        {
            if (func1 is PolynomialCalibrationFunction)
            {
                // Polynomials match only when Degree, IsAddition, IsK0Zero, IsLogarithmic and the
                // coefficient count all agree.
                return func2 is PolynomialCalibrationFunction && PolynomialFunctionTypesEquals((PolynomialCalibrationFunction)func1, (PolynomialCalibrationFunction)func2);
            }
            if (func1 is PiecewiseCalibrationFunction)
            {
                return func2 is PiecewiseCalibrationFunction;
            }
            // Piecewise and average functions match by type alone; a null func1, or one of any
            // other type, gives false.
            return func1 is AverageCalibrationFunction && func2 is AverageCalibrationFunction;
        }

        public static bool CalibrationFunctionFactorsEquals(CalibrationFunction func1, CalibrationFunction func2, RoundRules roundRules)
        {
            if (func1 is PolynomialCalibrationFunction)
            {
                // Pass functions whose types already match under CalibrationFunctionTypesEquals,
                // because the polynomial loop indexes func2.K by func1's coefficient count.
                return func2 is PolynomialCalibrationFunction && PolynomialFunctionFactorsEquals((PolynomialCalibrationFunction)func1, (PolynomialCalibrationFunction)func2, roundRules);
            }
            if (func1 is PiecewiseCalibrationFunction)
            {
                // Piecewise points are compared raw within 1e-9, without the rounding rules.
                return func2 is PiecewiseCalibrationFunction && PiecewiseFunctionFactorsEquals((PiecewiseCalibrationFunction)func1, (PiecewiseCalibrationFunction)func2);
            }
            return func1 is AverageCalibrationFunction && func2 is AverageCalibrationFunction && AverageFunctionFactorsEquals((AverageCalibrationFunction)func1, (AverageCalibrationFunction)func2, roundRules);
        }

        private static bool PolynomialFunctionTypesEquals(PolynomialCalibrationFunction func1, PolynomialCalibrationFunction func2)
        {
            if (func1.Degree != func2.Degree) return false;
            if (func1.IsAddition != func2.IsAddition) return false;
            if (func1.IsK0Zero != func2.IsK0Zero) return false;
            if (func1.IsLogarithmic != func2.IsLogarithmic) return false;
            if (func1.K.Count != func2.K.Count) return false;
            return true;
        }

        private static bool PolynomialFunctionFactorsEquals(PolynomialCalibrationFunction func1, PolynomialCalibrationFunction func2, RoundRules roundRules)
        {
            for (int i = 0; i < func1.K.Count; i++)
            {
                // Two coefficients are equal when both round to the same value under GradKoefRule,
                // so values that differ only beyond the kept digits still match.
                if (!RoundComparer.Equal(roundRules.GradKoefRule, func1.K[i], func2.K[i])) return false;
            }
            return true;
        }

        private static bool PiecewiseFunctionFactorsEquals(PiecewiseCalibrationFunction func1, PiecewiseCalibrationFunction func2)
        {
            if (func1.Points.Length != func2.Points.Length) return false;
            for (int i = 0; i < func1.Points.Length; i++)
            {
                var point1 = func1.Points[i];
                var point2 = func2.Points[i];
                if (Math.Abs(point1.Quantity - point2.Quantity) > 1.0e-09 || Math.Abs(point1.Response - point2.Response) > 1.0e-09) return false;
            }
            return true;
        }

        private static bool AverageFunctionFactorsEquals(AverageCalibrationFunction func1, AverageCalibrationFunction func2, RoundRules roundRules)
        {
            return RoundComparer.Equal(roundRules.GradKoefRule, func1.K, func2.K);
        }

        internal static Chromatogram.Model.Peak FindPeak(Chromatogram.Model.Chromatogram chromatogram, string peakName)
        {
            foreach (Channel channel in chromatogram.Channels)
            {
                // Channels are searched in order, and the first match in the first channel that
                // has one is returned; with the reference flag, different names that map to the
                // same component also match.
                Chromatogram.Model.Peak[] peaks = channel.Peaks.Where(p => NameComparer.NullableEquals(p.Name, peakName, true)).ToArray();
                if (peaks.Length > 0) return peaks[0];
            }
            return null;
        }

        internal static Chromatogram.Model.Peak FindPeak(Chromatogram.Model.Chromatogram chromatogram, Chromatogram.Model.Peak peak)
        {
            foreach (Channel channel in chromatogram.Channels)
            {
                // An unnamed peak is located by top time within 1e-9, and a named one by exact,
                // case-sensitive name, without the component lookup that the string overload uses.
                Chromatogram.Model.Peak[] peaks = peak.Name == null ? channel.Peaks.Where(p => Math.Abs(p.Points.Top.Time - peak.Points.Top.Time) < 1.0e-09).ToArray() : channel.Peaks.Where(p => p.Name == peak.Name).ToArray();
                if (peaks.Length > 0) return peaks[0];
            }
            return null;
        }

        internal static Chromatogram.Model.Peak FindPeak(Channel channel, string peakName)
        {
            Chromatogram.Model.Peak[] peaks = channel.Peaks.Where(p => p.Name == peakName).ToArray();
            if (peaks.Length == 0) return null;
            return peaks[0];
        }

        public static IEnumerable<Chromatogram.Model.Peak> FindPeaksBetween(IOrderedEnumerable<Chromatogram.Model.Peak> peaks, Chromatogram.Model.Peak peak1, Chromatogram.Model.Peak peak2)
        {
            // Both bounds are exclusive and input order is kept; if peak1 lies after peak2, the
            // result is empty.
            return peaks.Where(peak => peak.Points.Top.Time > peak1.Points.Top.Time && peak.Points.Top.Time < peak2.Points.Top.Time);
        }

        public static IEnumerable<Chromatogram.Model.Peak> FindPeaksBetween(Channel channel, Chromatogram.Model.Peak peak1, Chromatogram.Model.Peak peak2)
        {
            // Peaks without points are dropped before sorting, since their top time cannot be
            // read.
            return FindPeaksBetween(channel.Peaks.Where(peak => peak.Points != null).OrderBy(peak => peak.Points.Top.Time), peak1, peak2);
        }

        public static void RenamePeaks(List<PeakEx> peaks)
        {
            foreach (PeakEx peak in peaks)
            {
                // Only unnamed peaks that have neither a retention time nor a retention index are
                // passed to Guidee.
                if (peak.Name == null && (EmptyRetention(peak.Peak.Retention)))
                    peak.Guidee();
            }
        }

        private static bool EmptyRetention(PeakRetention retention)
        {
            return !(retention.Time.Value.HasValue || retention.Index.Value.HasValue);
        }

        public static CalibrationType? GetCalibrationMethod(PeakTuple calPoint, out string standard)
        {
            // The standard comes from the peak, while the calibration type comes from its
            // chromatogram's ProcessCalibration.
            standard = calPoint.Peak.Standard;
            return calPoint.Chromatogram.ProcessCalibration.Type;
        }
    }
}
