/*
 * Double helpers for tolerance-based comparison, clamping and rounding to significant digits. Two
 * values are equal when their difference is within a relative tolerance of the larger magnitude,
 * and the strict and inclusive orderings build on that test. Round and both ToString overloads
 * turn a significant-digit count into a number of decimal places with Pow10Helper, then round
 * through RoundHelper.
 */
using System;
using System.Globalization;

namespace Welnovel.Chromatogram.Model.Helpers
{
    public static class NumericExtension
    {
        private const double Precision = 1e-15;

        public static bool IsEqual(this double thisValue, double value, double precision = Precision)
        {
            // The tolerance scales with magnitude: 1000 and 1000 plus 5e-13 pass, since 5e-13 ≤
            // 1e-12. Against zero the bound is |x|·precision, so only exact zero passes and NaN
            // never does.
            return Math.Abs(thisValue - value) <= Math.Max(Math.Abs(thisValue), Math.Abs(value)) * precision;
        }

        public static bool IsZero(this double thisValue, double precision = Precision)
        {
            return IsEqual(thisValue, 0, precision);
        }

        public static bool IsZeroOrNan(this double thisValue, double precision = Precision)
        {
            return Double.IsNaN(thisValue) || IsZero(thisValue, precision);
        }

        /// <summary>
        /// Pairs within tolerance count as neither greater nor less, so the strict comparisons
        /// reject them.
        /// </summary>
        public static bool IsGreaterThan(this double thisValue, double value, double precision = Precision)
        {
            return thisValue > value && !thisValue.IsEqual(value, precision);
        }

        public static bool IsLessThan(this double thisValue, double value, double precision = Precision)
        {
            return thisValue < value && !thisValue.IsEqual(value, precision);
        }

        public static bool IsGreaterThanOrEqual(this double thisValue, double value, double precision = Precision)
        {
            return thisValue > value || thisValue.IsEqual(value, precision);
        }

        public static bool IsLessThanOrEqual(this double thisValue, double value, double precision = Precision)
        {
            return thisValue < value || thisValue.IsEqual(value, precision);
        }

        public static bool IsFinite(this double thisValue)
        {
            return !(Double.IsNaN(thisValue) || Double.IsInfinity(thisValue));
        }

        public static double ToRange(this double value, double min, double max)
        {
            if (value < min)
                return min;
            if (value > max)
                return max;
            return value;
        }

        public static bool IsInRange(this double value, double min, double max)
        {
            return min <= value && value < max;
        }

        private static int Pow10Helper(double value, int significantDigits)
        {
            // For 1234.5 at 3 digits, floor(log10) is 3, giving -1, which means rounding to tens.
            // Exact zero skips the logarithm.
            return !IsZero(value) ? significantDigits - 1 - ((int)Math.Floor(Math.Log10(Math.Abs(value)))) : significantDigits - 1;
        }

        public static double RoundHelper(double value, int pow10)
        {
            if (Double.IsNaN(value) || Double.IsInfinity(value))
                return value;
            double factor = Math.Pow(10, pow10);
            // Rounds first at six extra places to absorb binary noise, then at the target place:
            // 1234.5 with pow10 -1 becomes 123.45, rounds to 123 and returns 1230.
            double factor2 = factor * 1e6;
            value = Math.Round(value * factor2, MidpointRounding.AwayFromZero) / factor2;
            return Math.Round(value * factor, MidpointRounding.AwayFromZero) / factor;
        }

        private static string ToStringHelper(double round, int pow10, IFormatProvider provider)
        {
            if (provider == null)
                provider = NumberFormatInfo.CurrentInfo;
            return pow10 > 0 ? round.ToString("F" + pow10, provider) : round.ToString("F0", provider);
        }

        public static double Round(this double value, int significantDigits)
        {
            return RoundHelper(value, Pow10Helper(value, significantDigits));
        }

        public static String ToString(this double value, int significantDigits, IFormatProvider provider = null)
        {
            var round = Round(value, significantDigits);
            // The number of places is recomputed from the rounded value because rounding can gain
            // a digit: 9.96 at 2 digits rounds to 10 and prints "10", not "10.0".
            return ToStringHelper(round, Pow10Helper(round, significantDigits), provider);
        }

        public static String ToString(this DeltaValue deltaValue, int significantDigits, IFormatProvider provider = null)
        {
            // A nonzero delta sets the decimals for both numbers: 12.3456 ± 0.0123 at 2 digits
            // rounds the delta to 0.012, giving 3 places and "12.346 ± 0.012".
            if (IsZero(deltaValue.Delta))
                return ToString(deltaValue.Value, significantDigits, provider);
            var delta = deltaValue.Delta.Round(significantDigits);
            int pow10 = Pow10Helper(delta, significantDigits);
            var value = RoundHelper(deltaValue.Value, pow10);
            return String.Format("{0} ± {1}", ToStringHelper(value, pow10, provider), ToStringHelper(delta, pow10, provider));
        }
    }
}
