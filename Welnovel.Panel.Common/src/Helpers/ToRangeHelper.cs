/*
 * Clamp extensions. A value below min returns min, a value above max returns max, and anything
 * else is returned as is. A double NaN passes both checks and comes back as NaN.
 */
namespace Welnovel.Panel.Common.Helpers
{
    public static class ToRangeHelper
    {
        public static double ToRange(this double value, double min, double max)
        {
            if (value < min) return min;
            if (value > max) return max;
            return value;
        }

        public static int ToRange(this int value, int min, int max)
        {
            if (value < min) return min;
            if (value > max) return max;
            return value;
        }
    }
}
