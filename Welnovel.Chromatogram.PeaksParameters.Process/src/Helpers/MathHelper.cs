/*
 * Extension methods for square roots and squares of double and int values; int inputs are widened
 * to double first.
 */
using System;

namespace Welnovel.Chromatogram.PeaksParameters.Process.Helpers {
    public static class MathHelper {
        public static double Sqrt(this double value) {
            return Math.Sqrt( value );
        }

        public static double Sqrt(this int    value) {
            return Math.Sqrt( value );
        }

        public static double Sqr(this double value) {
            return Math.Pow( value, 2 );
        }

        /// <summary>
        /// Squares in double, so 100000 gives 1e10 without int overflow.
        /// </summary>
        public static double Sqr(this int    value) {
            return Math.Pow( value, 2 );
        }
    }
}
