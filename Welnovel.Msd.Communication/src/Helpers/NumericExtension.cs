/*
 * Floating-point comparisons with a relative tolerance, plus clamping and range tests.
 */
using System;

namespace Welnovel.Msd.Communication.Helpers
{
    public static class NumericExtension
    {	
		private const double Precision = 0.000000000000001;
		
        /// <summary>
        /// The tolerance scales with the larger magnitude. Example: 1e6 and 1e6 + 1e-10 differ by
        /// about 1e-10, which is under 1e6 * 1e-15 = 1e-9, so they count as equal. NaN never
        /// compares equal here.
        /// </summary>
        public static bool IsEqual(this double thisValue, double value, double precision = Precision)
        {
            return Math.Abs(thisValue - value) <= Math.Max(Math.Abs(thisValue), Math.Abs(value)) * precision;
        }

        /// <summary>
        /// Against 0 the bound becomes |x| * precision, which for any precision below 1 holds only
        /// when x is exactly zero.
        /// </summary>
        public static bool IsZero(this double thisValue, double precision = Precision)
        {
            return thisValue.IsEqual(0, precision);
        }

        /// <summary>
        /// Strict comparisons exclude values within tolerance, while the OrEqual forms include
        /// them.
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
            return !Double.IsNaN(thisValue) && !Double.IsInfinity(thisValue);
        }

        /// <summary>
        /// Clamps into [min, max], checking min first.
        /// </summary>
        public static double ToRange(this double value, double min, double max)
        {
            return value < min ? min : (value > max ? max : value);            
        }

        /// <summary>
        /// Half-open range: min is inside, max is not.
        /// </summary>
        public static bool IsInRange(this double value, double min, double max)
        {
            return min <= value && value < max;
        }
    }
}
