/*
 * Represents a spectrum as values with matching x positions and offers dot-product and
 * correlation-based similarity. DMDLibrary.Find calls MatchFactorEx. That first uses VectorPrepare
 * to cut both spectra down to the x range they share, then scores them with MatchFactor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.Chromatogram.Model.Helpers;

namespace Welnovel.Analytic31.CommonClasses.PDA
{
    public class Vector
    {
        /// <summary>
        /// Top of the MatchFactor scale, reached by perfectly correlated spectra.
        /// </summary>
        public const double MaxMatchFactor = 1000;

        private readonly double[] _values;
        private readonly double[] _xValues;

        public double[] Values { get { return _values; } }

        public double[] XValues { get { return _xValues; } }

        public int Length { get; private set; }

        /// <summary>
        /// Any non-NaN norm divides all values by their maximum; the norm value itself is not used.
        /// For example, {2, 4} becomes {0.5, 1}. Module is taken after that division.
        /// </summary>
        public Vector(IEnumerable<double> vals, IEnumerable<double> xVals, double norm = double.NaN)
        {
            _values = vals.ToArray();
            _xValues = xVals.ToArray();

            if (!double.IsNaN(norm))
            {
                var max = _values.Max();
                for (int i = 0; i < _values.Length; i++)
                {
                    _values[i] /= max;
                }
            }

            Length = _values.Length;

            var module = _values.Sum(value => value * value);
            Module = Math.Sqrt(module);
        }

        public double Module { get; private set; }

        /// <summary>
        /// Both bounds are inclusive, and the new vector is not normalized.
        /// </summary>
        public Vector Slice(int minIdx, int maxIdx)
        {
            var len = maxIdx - minIdx + 1;
            var xs = new double[len];
            var ys = new double[len];
            for (int i = 0; i < len; i++)
            {
                xs[i] = _xValues[i + minIdx];
                ys[i] = _values[i + minIdx];
            }

            return new Vector(ys, xs);
        }

        /// <summary>
        /// Dot product of the values; vectors of different lengths throw.
        /// </summary>
        public static double operator *(Vector v1, Vector v2)
        {
            if (v1.Length != v2.Length)
                throw new Exception("Умножать можно векторы одной длины");

            var len = v1.Length;
            var res = 0.0;
            for (var i = 0; i < len; i++)
            {
                res += v1.Values[i] * v2.Values[i];
            }
            return res;
        }


        public static double Cos(Vector v1, Vector v2)
        {
            // Capped at 1 to absorb rounding just above it.
            return Math.Min(1, v1 * v2 / (v1.Module * v2.Module));
        }

        /// <summary>
        /// Null when the two x axes cannot be aligned.
        /// </summary>
        public static double? MatchFactorEx(Vector x, Vector y)
        {
            var vp = VectorPrepare.Create(x, y);
            if (vp != null) return MatchFactor(vp.X, vp.Y);
            return null;
        }

        /// <summary>
        /// Squared correlation of the first l values of each vector, scaled by MaxMatchFactor. For
        /// example, {1, 2, 3} against {2, 4, 6} gives temp = 28 - 72 / 3 = 4 and denominator (14 -
        /// 12) * (56 - 48) = 16, so 1000 * 16 / 16 = 1000. A constant vector makes a denominator
        /// factor zero.
        /// </summary>
        public static double MatchFactor(Vector x, Vector y, double minValue = 0.0)
        {
            var l = Math.Min(x.Length, y.Length);
            var mulSumm = 0.0;
            var xSumm = 0.0;
            var ySumm = 0.0;
            var xDelta = 0.0;
            var yDelta = 0.0;
            for (int i = 0; i < l; i++)
            {
                var xvalue = x.Values[i] - minValue;
                var yvalue = y.Values[i] - minValue;
                xSumm += xvalue;
                ySumm += yvalue;
                xDelta += xvalue * xvalue;
                yDelta += yvalue * yvalue;
                mulSumm += xvalue * yvalue;
            }
            var temp = mulSumm - xSumm * ySumm / l;
            return MaxMatchFactor * temp * temp / ((xDelta - xSumm * xSumm / l) * (yDelta - ySumm * ySumm / l));
        }
    }

    public class VectorPrepare
    {
        /// <summary>
        /// Exact equality: the bounds of the shared range must appear exactly in each x array, or
        /// -1 is returned.
        /// </summary>
        private static int FindIndex(double[] ar, double value)
        {
            for (int i = 0; i < ar.Length; i++)
            {
                if (ar[i].Equals(value))
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// The overlap is taken from the first and last x values, so both x arrays are expected to
        /// be in ascending order.
        /// </summary>
        public static VectorPrepare Create(Vector x, Vector y)
        {
            var l1 = x.XValues;
            var l2 = y.XValues;

            if (l1 == null || l1.Length < 1 ||
                l2 == null || l2.Length < 1)
                return null;

            // Same length and matching ends: both vectors are used whole.
            if (l1.Length == l2.Length && l1[0].IsEqual(l2[0], 1e-15) && l1.Last().IsEqual(l2.Last(), 1e-15))
                return new VectorPrepare { X = x, Y = y };

            var minX = Math.Max(l1[0], l2[0]);
            var maxX = Math.Min(l1.Last(), l2.Last());

            if (minX >= maxX) return null;

            var l1StartIndex = FindIndex(l1, minX);
            var l1EndIndex = FindIndex(l1, maxX);
            var l2StartIndex = FindIndex(l2, minX);
            var l2EndIndex = FindIndex(l2, maxX);

            var l1Len = l1EndIndex - l1StartIndex + 1;

            // Both cut ranges must hold the same number of points. For example, x from 200 to 400
            // and from 210 to 500, both in steps of 2, give indices 5..100 and 0..95, 96 points
            // each.
            if (l2EndIndex - l2StartIndex + 1 != l1Len ||
                l1StartIndex < 0 || l1EndIndex < l1StartIndex ||
                l2StartIndex < 0 || l2EndIndex < l2StartIndex)
                return null;

            return new VectorPrepare
                {
                    X = x.Slice(l1StartIndex, l1EndIndex),
                    Y = y.Slice(l2StartIndex, l2EndIndex),
                };
        }

        /// <summary>
        /// Instances come only from Create.
        /// </summary>
        private VectorPrepare()
        {
        }

        public Vector X { get; private set; }
        public Vector Y { get; private set; }
    }
}
