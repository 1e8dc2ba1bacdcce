/*
 * Maps a concentration to a relative error margin with five linear bands between 0.001 and 99.8,
 * each inclusive at its upper bound.
 */
using System;

namespace Welnovel.Analytic31.Combine.Calculations
{
    public static class UncertaintyTable
    {    
        public static double RelativeErrorMargin(double concentration)
        {
            // Out-of-range input gives NaN, while NaN input fails every test and reaches the final
            // positive infinity. Example: 20 gives 4.5 − 0.05·20 = 3.5.
            if (concentration < 0.001 || concentration > 99.8)
            {
                return Double.NaN;
            }
            if (concentration >= 0.001 && concentration <= 0.1)
            {
                return 30 - 100*concentration;
            }
            if (concentration > 0.1 && concentration <= 1)
            {
                return 21 - 11*concentration;
            }
            if (concentration > 1 && concentration <= 10)
            {
                return 10 - 0.6*concentration;
            }
            if (concentration > 10 && concentration <= 50)
            {
                return 4.5 - 0.05*concentration;
            }
            if (concentration > 50 && concentration <= 99.8)
            {
                return 3.6 - 0.032*concentration;
            }
            return double.PositiveInfinity;
        }
    }
}
