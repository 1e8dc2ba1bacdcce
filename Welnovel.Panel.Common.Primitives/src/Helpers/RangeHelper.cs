/*
 * Checks that a value lies between min and max, inclusive at both ends; NaN never does.
 */
namespace Welnovel.Panel.Common.Primitives.Helpers
{
    public static class RangeHelper
    {
        public static bool IsInRange(this double value, double min, double max)
        {
            return value >= min && value <= max;

        }
    }

}
