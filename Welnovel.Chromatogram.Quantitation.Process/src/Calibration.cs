/*
 * Builds calibration curves for each peak of the integrable channels from the matching peaks in
 * the package's calibration chromatograms. Run first calls Update to copy response, function and
 * standard settings from each channel peak to its parallel peaks. CalcFunc then fits polynomial,
 * piecewise or average functions from points that CollectPoints draws from the Levels grouping,
 * and a second Update passes the results on. Points may go through internal-standard ratios,
 * averaging by quantity, log10 and axis swapping, in that order. The effective-volume type repeats
 * the sequence with volumes derived from the internal standard.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;
using Welnovel.Chromatogram.Quantitation.Process.Properties;
using Welnovel.Reference;

namespace Welnovel.Chromatogram.Quantitation.Process {
    public static class Calibration {
        /// <summary>
        /// Groups the usable calibration peaks into levels. Rejected peaks and peaks without a
        /// positive response and calibration quantity are dropped. The key is the calibration
        /// concentration, multiplied by the sample volume when the owning chromatogram's settings
        /// ask for it. Example: concentration 2 in a volume-5 sample gives key 10 with UseVolume
        /// and 2 without. A peak with no owning chromatogram is grouped without volume.
        /// </summary>
        static IEnumerable<IGrouping<Double, PeakTuple>> Levels(Peak peak, Channel channel, ChromatogramPackage package) {
            var chrom = peak.FindOwner<Model.Chromatogram>();
            var useVolume = chrom != null && chrom.ProcessCalibration.UseVolume;
            return from tuple in PeakTuple.ParallelPeaks(peak, channel, package, ChromatogramPurpose.Calibration)
                                  where !tuple.IsReject && tuple.Response > 0.0 && tuple.CalibrationQuantity.Value > 0.0
                                  group tuple by tuple.CalibrationConcentration.Value * (useVolume ? tuple.Chromatogram.Sample.Volume.Value : 1.0) into g
                                  select g;
        }

        /// <summary>
        /// Fits each peak's calibration function in place. A null package still computes
        /// statistics, but then overwrites the fitted function with an identity.
        /// </summary>
        static void CalcFunc(IEnumerable<Channel> channels, ChromatogramPackage package, SignificanceCheck significanceCheck, Boolean average) {
            foreach (var channel in channels) {
                foreach (var peak in channel.Peaks) {
                    if (peak.CalibrationFunc is PolynomialCalibrationFunction entry) {
                        var points = new List<CalPoint>(CollectPoints(peak, channel, package, average));
                        var zeroPoints = new CalPoint[0];
                        var levels = Levels(peak, channel, package).Count();
                        int degree;
                        bool isK0Zero;
                        degree = entry.Degree;
                        isK0Zero = entry.IsK0Zero;
                        // The level count caps the degree. One level or none forces a line through
                        // the origin. Otherwise the degree drops to levels minus one when the fit
                        // would have more unknowns than levels. Example: three levels with degree
                        // 3 and an intercept give degree 2, while degree 3 through the origin
                        // stays 3.
                        if (levels <= 1) {
                            degree = 1;
                            isK0Zero = true;
                        } else if (degree > levels || degree == levels && !isK0Zero) {
                            degree = levels - 1;
                        }
                        // With exactly one level, a (0,0) point is added for every real point, so
                        // the origin weighs as much as the measured data. These copies are removed
                        // again once the determination is computed.
                        if (isK0Zero && degree == 1 && levels == 1) {
                            zeroPoints = Enumerable.Repeat(new CalPoint(0.0, 0.0, new DeltaValue()), points.Count).ToArray();
                            points.AddRange(zeroPoints);
                        }
                        var kValues = Polynomial.CalcCoeffs(points, peak.Weight, degree, isK0Zero, significanceCheck);
                        var delta = Polynomial.CalcDeltas(points, peak.Weight, degree, isK0Zero, significanceCheck);
                        // A line through the origin with a non-positive slope is discarded. K,
                        // Delta and Statistics are cleared, and the rest of the loop body is
                        // skipped for this peak.
                        if (kValues.Length == 2 && kValues[0].IsZero() && kValues[1] <= 0.0) {
                            entry.K = null;
                            entry.Delta = null;
                            entry.Statistics = null;
                            continue;
                        }
                        entry.K = new Doubles(kValues);
                        entry.Delta = new Doubles(delta);
                        var st = entry.Statistics;
                        // The determination includes the added origin points; every later
                        // statistic uses only the measured points.
                        st.Determination = Polynomial.Determination(points, entry.K);
                        points.RemoveAll(point => zeroPoints.Contains(point));
                        st.Freedom = Polynomial.Freedom(points, entry.K);
                        st.StandardDeviation = Polynomial.StandardDeviation(points, entry.K);
                        st.ResidualStandardDeviation = Polynomial.ResidualStandardDeviation(points, entry.K);
                        st.RelativeStandardDeviation = Polynomial.RelativeStandardDeviation(points, entry.K);
                        // The average quantity uses every point without averaging, taken after the
                        // log and swap transforms.
                        var allYs = from p in CollectPoints(peak, channel, package, false)
                                    select p.Y;
                        st.AverageQuantity = allYs.Any() ? allYs.Average() : 0.0;
                        st.Correlation = Polynomial.Correlation(points, levels);
                        st.Degree = Polynomial.Degree(points, peak.Weight, levels);
                        st.IsAveraged = average;
                        var relativeDeltas = (from point in points
                                              select point.Y / point.X).ToArray();
                        // Set only for a straight line through the origin: the spread of the Y/X
                        // ratios as a percentage of their mean. Example: ratios 1.9, 2.0 and 2.1
                        // give 0.2 / 2.0 * 100 = 10.
                        st.RelativeDeltaK1 = relativeDeltas.Any() && entry.K.Count == 2 && entry.K[0].IsZero() ? (relativeDeltas.Max() - relativeDeltas.Min()) / relativeDeltas.Average() * 100.0 : Double.NaN;
                        // For standard addition the intercept is zeroed after the statistics, so
                        // those statistics reflect the fitted intercept.
                        if (entry.IsAddition && entry.K.Count > 0) {
                            entry.K[0] = 0.0;
                        }
                        if (package == null) {
                            entry.K = new Doubles(new[] { 0.0, 1.0 });
                            entry.Delta = new Doubles(new Double[2]);
                        }
                    }
                    var piecewise = peak.CalibrationFunc as PiecewiseCalibrationFunction;
                    if (piecewise != null) {
                        // Piecewise points always come from averaged levels, whatever the
                        // averaging setting.
                        piecewise.Points = (from p in CollectPoints(peak, channel, package, true)
                                            select new CalibrationPoint { Response = p.X, Quantity = p.Y }).ToArray();
                        if (package == null) {
                            piecewise.Points = new[] { new CalibrationPoint { Response = 1.0, Quantity = 1.0 } };
                        }
                    }
                    var average1 = peak.CalibrationFunc as AverageCalibrationFunction;
                    if (average1 != null) {
                        var points = new List<CalPoint>(CollectPoints(peak, channel, package, average));
                        var ratios = (from p in points
                                      select p.Y / p.X).ToArray();
                        // The factor is the mean of the per-point Y/X ratios, or 0 when no point
                        // is left. The statistics then treat it as the line k0 = 0, k1 = K, with
                        // the same origin-point mirroring as the polynomial case.
                        average1.K = ratios.Any() ? ratios.Average() : 0.0;
                        var st = average1.Statistics;
                        var kValues = new[] { 0.0, average1.K };
                        var zeroPoints = Enumerable.Repeat(new CalPoint(0.0, 0.0, new DeltaValue()), points.Count).ToArray();
                        points.AddRange(zeroPoints);
                        st.Determination = Polynomial.Determination(points, kValues);
                        points.RemoveAll(point => zeroPoints.Contains(point));
                        st.Freedom = Polynomial.Freedom(points, kValues);
                        st.StandardDeviation = Polynomial.StandardDeviation(points, kValues);
                        st.ResidualStandardDeviation = Polynomial.ResidualStandardDeviation(points, kValues);
                        st.RelativeStandardDeviation = Polynomial.RelativeStandardDeviation(points, kValues);
                        var allYs = from p in CollectPoints(peak, channel, package, false)
                                    select p.Y;
                        st.AverageQuantity = allYs.Any() ? allYs.Average() : 0.0;
                        st.Correlation = Polynomial.Correlation(points, 1);
                        st.Degree = 1;
                        st.IsAveraged = average;
                        // Here the spread is divided by K, which is the mean ratio.
                        st.RelativeDeltaK1 = ratios.Any() ? (ratios.Max() - ratios.Min()) / average1.K * 100.0 : Double.NaN;
                        if (package == null) {
                            average1.K = 1.0;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Turns the levels into points with response as X and quantity as Y, ordered by analysis
        /// date and then by number. The result is lazy, so each enumeration queries the parallel
        /// peaks again.
        /// </summary>
        static IEnumerable<CalPoint> CollectPoints(Peak peak, Channel channel, ChromatogramPackage package, Boolean isAverage) {
            var q = from level in Levels(peak, channel, package)
                    from tuple in level
                    orderby tuple.Chromatogram.AnalyseDate, tuple.Chromatogram.Number
                    select tuple;
            IEnumerable<CalPoint> ret = peak.UseRelativeInternalStandard() ? containsInternaryStandard(q) : (from tuple in q
                                                 select new CalPoint(tuple.Response, tuple.CalibrationQuantity.Value, tuple.CalibrationConcentration));

            // Averaging groups by quantity, not by level key. Replicates with equal quantity
            // become one point holding the mean X, mean Y and mean concentration.
            if (isAverage) {
                ret = from g in (from point in ret
                                 group point by point.Y)
                      let concentrations = from point in g
                                           select point.Concentration
                      select new CalPoint((from point in g
                                           select point.X).Average(), (from point in g
                                                                       select point.Y).Average(), DeltaValue.Sum(concentrations) / (DeltaValue)(Double)concentrations.Count());
            }
            var p = peak.CalibrationFunc as PolynomialCalibrationFunction;
            // Logarithmic fits take log10 on both axes, and the concentration delta is propagated
            // as delta / (value * ln 10). Example: 100 ± 5 becomes 2 ± 0.0217. Averaging runs
            // before this, so the averages are arithmetic.
            if (p != null && p.IsLogarithmic) {
                ret = from point in ret
                      select new CalPoint(Math.Log10(point.X), Math.Log10(point.Y), new DeltaValue { Value = Math.Log10(point.Concentration.Value), Delta = point.Concentration.Delta / (point.Concentration.Value * Math.Log(10.0)) });
            }
            // The inverse relation swaps the axes last, after any log transform, and keeps the
            // concentration unchanged.
            if (peak.UseInverseRelation()) {
                ret = from point in ret
                      select new CalPoint(point.Y, point.X, point.Concentration);
            }
            return ret;
        }

        /// <summary>
        /// Replaces each point with its ratios to the peak's internal standard. Tuples whose
        /// standard is missing, or has a non-positive response, quantity or concentration, are
        /// dropped.
        /// </summary>
        private static IEnumerable<CalPoint> containsInternaryStandard(IEnumerable<PeakTuple> q) {
            return from g in (from tuple in q
                              select new { tuple, standard = tuple.Peak.Standard(true) })
                   where g.standard != null
                   let stdResponse = g.standard.Response()
                   let stdQuantity = g.standard.CalibrationQuantity(g.tuple.Chromatogram.Sample).Value
                   let stdConcentration = g.standard.CalibrationConcentration()
                   where stdResponse > 0.0 && stdQuantity > 0.0 && stdConcentration.Value > 0.0
                   select new CalPoint(g.tuple.Response / stdResponse, g.tuple.CalibrationQuantity.Value / stdQuantity, g.tuple.CalibrationConcentration / stdConcentration);
        }

        /// <summary>
        /// Effective volume is the standard's calculated quantity divided by its concentration, or
        /// a copy of the sample volume when the peak names no standard. A named standard that
        /// cannot be resolved throws an exception citing the chromatogram number and analysis date,
        /// or an empty text when there is no owning chromatogram.
        /// </summary>
        static DeltaValue CalcVolume(Peak peak, ChromatogramSample sample) {
            var std = peak.Standard(true);
            if (std == null && !String.IsNullOrEmpty(peak.Standard)) {
                var chrom = peak.FindOwner<Model.Chromatogram>();
                throw new ProcessException(String.Format(Resources.Msg_StandardNotFound, peak.Standard, chrom == null ? String.Empty : chrom.Number + " " + chrom.AnalyseDate), null);
            }
            return std == null ? sample.Volume.Clone() : std.CalculationQuantity(null) / (DeltaValue)std.Concentration;
        }

        /// <summary>
        /// Copies response, calibration function and standard from each channel peak to its
        /// matching calibration peaks, and sets the calculation volume of every matching peak. The
        /// volume is either derived from the standard or copied from the sample.
        /// </summary>
        static void Update(IEnumerable<Channel> channels, ChromatogramPackage package, Boolean recalcVolume) {
            foreach (var channel in channels) {
                foreach (var peak in channel.Peaks) {
                    foreach (var tuple in PeakTuple.ParallelPeaks(peak, channel, package, ChromatogramPurpose.Calibration).Where(tuple => tuple.Peak != null)) {
                        if (tuple.Peak != peak) {
                            tuple.Peak.Response = peak.Response;
                            tuple.Peak.CalibrationFunc = peak.CalibrationFunc;
                            tuple.Peak.Standard = peak.Standard;
                        }
                        tuple.Peak.Calculation.Volume = recalcVolume ? CalcVolume(tuple.Peak, tuple.Chromatogram.Sample) : tuple.Chromatogram.Sample.Volume.Clone();
                    }
                }
            }
        }

        public static void Run(ChromatogramPackage package, ProcessCalibration settings, Action checkCancel) {
            // Only integrable channels take part in calibration.
            var channels = (from channel in package.Chromatogram.Channels
                            where channel.IsIntegrable
                            select channel).ToArray();
            // This Update gives the parallel peaks the channel peaks' settings before fitting; the
            // Update after the fit passes on the new functions.
            Update(channels, package, false);
            // A None-type calibration passes a null package, which makes CalcFunc store
            // identity functions.
            CalcFunc(channels, settings.Type == CalibrationType.None ? null : package, settings.SignificanceCheck, settings.IsAverage);
            Update(channels, package, false);
            // Cancellation is checked only after a full pass, never inside a fit.
            checkCancel();
            // Only InternalStandardWithEffectiveVolume continues. It repeats the pass with volumes derived from the internal
            // standard, because the curves depend on those volumes.
            if (settings.Type != CalibrationType.InternalStandardWithEffectiveVolume) {
                return;
            }
            Update(channels, package, true);
            CalcFunc(channels, package, settings.SignificanceCheck, settings.IsAverage);
            Update(channels, package, true);
            checkCancel();
        }
    }
}
