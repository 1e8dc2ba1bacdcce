/*
 * Sets a peak's convergence limit and verdict. The limit depends on the number of analysis runs:
 * fewer than three use a piecewise-linear limit in the average concentration, more use a
 * repeatability indicator times a factor that grows with the count. Concentrations outside 0.001
 * to 99.8 give an infinite limit and always count as normal. Rx must already be set, since only
 * RxNormative and IsRxNormal are written here.
 */
using System;
using System.Linq;

namespace Welnovel.Analytic31.Combine.Calculations
{
    public static class RangeTable
    {
        public static void CalcRange(PeakWrapper1 peak)
        {
            // Computed from the average concentration, like the limit for fewer than three runs.
            var repeatabilityIndicator = CalcRepeatabilityIndicator(peak.AverageConcentration);

            // With concentration 5 and two runs the limit is 7.2 − 0.4·5 = 5.2; with four runs the
            // indicator is 10 − 0.6·5 = 7 and the limit is 3.6·7 = 25.2.
            peak.RxNormative = peak.CalculationPeaks.Count < 3
                ? CalcRangeNormative2(peak.AverageConcentration)
                : CalcNormativeOver3(repeatabilityIndicator, peak.CalculationPeaks.Count);

            // Passes when the limit is strictly above Rx. With no calculation peaks the average is
            // NaN, every band test is false, the limit becomes positive infinity, and the peak
            // passes unless Rx is NaN or infinite.
            peak.IsRxNormal = (peak.AverageConcentration <0.001 
                || peak.AverageConcentration > 99.8)
                || peak.RxNormative > peak.Rx;
        }

        /// <summary>
        /// Upper bounds are inclusive, so 0.1 gives 21 − 69·0.1 = 14.1 and values just above 0.1
        /// use the next band. Only NaN input reaches the closing return.
        /// </summary>
        private static double CalcRangeNormative2(double concentration)
        {
            if (concentration < 0.001 || concentration > 99.8)
            {
                return double.PositiveInfinity;
            }

            if (concentration >= 0.001 && concentration <= 0.1)
            {
                return 21 - 69 * concentration;
            }

            if (concentration > 0.1 && concentration <= 1)
            {
                return 12.4 - 7.5 * concentration;
            }

            if (concentration > 1 && concentration <= 10)
            {
                return 7.2 - 0.4 * concentration;
            }

            if (concentration > 10 && concentration <= 50)
            {
                return 2.8 - 0.03 * concentration;
            }

            if (concentration > 50 && concentration <= 99.8)
            {
                return 2.5 - 0.022 * concentration;
            }

            return double.PositiveInfinity;
        }

        /// <summary>
        /// Factor table indexed by run count; some counts share a factor, counts from 25 on are
        /// grouped in ranges, and anything above 99 uses 6.1. For example, 10 runs give 4.5 times
        /// the indicator. CalcRange calls it only with three or more runs.
        /// </summary>
        private static double CalcNormativeOver3(double repeatabilityIndicator,int n)
        {
            if (n == 3)
            {
                return 3.3 * repeatabilityIndicator;
            }

            if (n == 4)
            {
                return 3.6 * repeatabilityIndicator;
            }

            if (n == 5)
            {
                return 3.9 * repeatabilityIndicator;
            }

            if (n == 6)
            {
                return 4 * repeatabilityIndicator;
            }

            if (n == 7)
            {
                return 4.2 * repeatabilityIndicator;
            }

            if (n == 8)
            {
                return 4.3 * repeatabilityIndicator;
            }

            if (n == 9)
            {
                return 4.4 * repeatabilityIndicator;
            }

            if (n == 10)
            {
                return 4.5 * repeatabilityIndicator;
            }

            if (n == 11)
            {
                return 4.6 * repeatabilityIndicator;
            }

            if (n == 12)
            {
                return 4.6 * repeatabilityIndicator;
            }

            if (n == 13)
            {
                return 4.7 * repeatabilityIndicator;
            }

            if (n == 14)
            {
                return 4.7 * repeatabilityIndicator;
            }

            if (n == 15)
            {
                return 4.8 * repeatabilityIndicator;
            }

            if (n == 16)
            {
                return 4.8 * repeatabilityIndicator;
            }

            if (n == 17)
            {
                return 4.9 * repeatabilityIndicator;
            }

            if (n == 18)
            {
                return 4.9 * repeatabilityIndicator;
            }

            if (n == 19)
            {
                return 5 * repeatabilityIndicator;
            }

            if (n == 20)
            {
                return 5 * repeatabilityIndicator;
            }

            if (n == 21)
            {
                return 5 * repeatabilityIndicator;
            }

            if (n == 22)
            {
                return 5.1 * repeatabilityIndicator;
            }

            if (n == 23)
            {
                return 5.1 * repeatabilityIndicator;
            }

            if (n == 24)
            {
                return 5.1 * repeatabilityIndicator;
            }

            if (n >= 25 & n <= 27)
            {
                return 5.2 * repeatabilityIndicator;
            }

            if (n >= 28 & n <= 32)
            {
                return 5.3 * repeatabilityIndicator;
            }

            if (n >= 33 & n <= 37)
            {
                return 5.4 * repeatabilityIndicator;
            }

            if (n >= 38 & n <= 44)
            {
                return 5.5 * repeatabilityIndicator;
            }

            if (n >= 45 & n <= 59)
            {
                return 5.6 * repeatabilityIndicator;
            }

            if (n >= 60 & n <= 69)
            {
                return 5.8 * repeatabilityIndicator;
            }

            if (n >= 70 & n <= 89)
            {
                return 5.9 * repeatabilityIndicator;
            }

            if (n >= 90 & n <= 99)
            {
                return 6 * repeatabilityIndicator;
            }

            return 6.1 * repeatabilityIndicator;
        }


        /// <summary>
        /// Same bands and formulas as UncertaintyTable.RelativeErrorMargin, but out-of-range input
        /// gives positive infinity instead of NaN, which makes the limit infinite too. Example: 0.5
        /// gives 21 − 11·0.5 = 15.5.
        /// </summary>
        private static double CalcRepeatabilityIndicator(double concentration)
        {
            if (concentration < 0.001 || concentration > 99.8)
            {
                return double.PositiveInfinity;
            }

            if (concentration >= 0.001 && concentration <= 0.1)
            {
                return 30 - 100 * concentration;
            }

            if (concentration > 0.1 && concentration <= 1)
            {
                return 21 - 11 * concentration;
            }

            if (concentration > 1 && concentration <= 10)
            {
                return 10 - 0.6 * concentration;
            }

            if (concentration > 10 && concentration <= 50)
            {
                return 4.5 - 0.05 * concentration;
            }

            if (concentration > 50 && concentration <= 99.8)
            {
                return 3.6 - 0.032 * concentration;
            }

            return double.PositiveInfinity;
        }
    }
}
