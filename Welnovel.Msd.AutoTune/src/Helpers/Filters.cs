using System;
using System.Collections.Generic;
using System.Linq;

namespace Welnovel.Msd.AutoTune.Helpers
{
    /// <summary>
    /// Smoothing of measured series: each point from the points within halfWidth on both sides
    /// (fewer at the ends).
    /// </summary>
    public static class Filters
    {
        public static double[] Median(this IList<double> values, int halfWidth, Action checkCancellation)
        {
            var result = new double[values.Count];
            for (var i = 0; i < values.Count; i++)
            {
                checkCancellation();
                var from = Math.Max(0, i - halfWidth);
                var to = Math.Min(values.Count - 1, i + halfWidth);
                var window = values.Skip(from).Take(to - from + 1).OrderBy(value => value).ToArray();
                result[i] = window.Length % 2 != 0
                    ? window[window.Length / 2]
                    : (window[window.Length / 2 - 1] + window[window.Length / 2]) * 0.5;
            }
            return result;
        }

        /// <summary>
        /// Weighted mean with Gaussian weights, sigma being half of halfWidth.
        /// </summary>
        public static double[] Gauss(this IList<double> values, int halfWidth, Action checkCancellation)
        {
            var sigma = Math.Max(halfWidth * 0.5, 0.5);
            var result = new double[values.Count];
            for (var i = 0; i < values.Count; i++)
            {
                checkCancellation();
                double sum = 0, weights = 0;
                for (var k = Math.Max(0, i - halfWidth); k <= Math.Min(values.Count - 1, i + halfWidth); k++)
                {
                    var weight = Math.Exp(-(k - i) * (k - i) / (2 * sigma * sigma));
                    sum += values[k] * weight;
                    weights += weight;
                }
                result[i] = sum / weights;
            }
            return result;
        }
    }

    /// <summary>
    /// Values from Max down to Min (a negative Step) or from Min up to Max; the first value is
    /// given ExtSteps more times first, unmeasured (Key false), to let the instrument settle. Step
    /// may be changed while enumerating.
    /// </summary>
    public class Range : IEnumerable<KeyValuePair<bool, double>>
    {
        public double Min { get; set; }

        public double Max { get; set; }

        public double Step { get; set; }

        public int ExtSteps { get; set; }

        public IEnumerator<KeyValuePair<bool, double>> GetEnumerator()
        {
            var value = Step < 0 ? Max : Min;
            for (var i = 0; i < ExtSteps; i++)
                yield return new KeyValuePair<bool, double>(false, value);
            for (; Min <= value && value <= Max; value += Step)
                yield return new KeyValuePair<bool, double>(true, value);
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
