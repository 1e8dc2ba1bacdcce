/*
 * Decides whether a peak's calibration coefficient Rk lies within a concentration-dependent limit,
 * and writes RkNormative and IsCalibrationAcceptable.
 */
using Welnovel.ReportHelper;

namespace Welnovel.Analytic31.Combine.Calculations
{
    internal static class RelativeCoeffAcceptability
    {
        public static void CalcAccepted(PeakWrapper1 peakWrapper)
        {
            // Defaults to accepted with an infinite limit, which is what stays set when there are
            // no calibration peaks.
            peakWrapper.IsCalibrationAcceptable = true;
            peakWrapper.RkNormative = double.PositiveInfinity;

            if (peakWrapper.CalibrationPeaks.Count == 0) return;

            peakWrapper.RkNormative = CalcNormative(peakWrapper.AverageConcentration);
            // Both sides are rounded before a strict comparison, so values equal after rounding
            // fail.
            peakWrapper.IsCalibrationAcceptable = peakWrapper.RkNormative.Round(2)
                > peakWrapper.Rk.Round(2);
        }

        /// <summary>
        /// A piecewise-linear band times 3.31: concentration 5 gives (2.6 − 0.15·5)·3.31 = 6.1235.
        /// A NaN concentration matches no band and returns 0.
        /// </summary>
        private static double CalcNormative(double concentration)
        {
            if (concentration < 0.001)
            {
                return double.PositiveInfinity;
            }

            if (concentration > 99.8)
            {
                return double.PositiveInfinity;
            }

            double result=0;
            if (concentration >= 0.001 && concentration<= 0.1)
            {
              result = 7.5 - 25 * concentration;
            }

            if (concentration >0.1 && concentration<= 1 )
            {
                result = 5.2 - 2.7 * concentration;
            }

            if (concentration > 1 && concentration <= 10)
            {
                result = 2.6 - 0.15 * concentration;
            }

            if (concentration > 10 && concentration <= 50)
            {
                result = 1 - 0.01 * concentration;
            }

            if (concentration > 50 && concentration <= 99.8)
            {
                result = 0.9 - 0.008 * concentration;
            }

            result *= 3.31;
            return result;
        }
    }
}
