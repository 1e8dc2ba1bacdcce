/*
 * Finds the smallest and largest values of a sequence in one pass; an empty sequence gives NaN for
 * both.
 */
using System.Collections.Generic;
using System.Linq;

namespace Welnovel.Chromatogram.Checkup.Process.Helpers
{
    public static class DoubleIEnumerableExtension
    {
        public static void MinMax(this IEnumerable<double> source, out double min, out double max)
        {
            // Arrays are used as they are; any other sequence is copied once so it is not
            // enumerated twice.
            var list = source as double[] ?? source.ToArray();
            if (!list.Any())
            {
                min = double.NaN;
                max = double.NaN;
                return;
            }

            // The loop starts from the opposite extremes, so {3, -1, 2} ends with min -1 and max
            // 3.
            min = double.MaxValue;
            max = double.MinValue;

            foreach (var d in list)
            {
                if (min > d)
                {
                    min = d;
                }
                if (max < d)
                {
                    max = d;
                }
            }
        }
    }
}
