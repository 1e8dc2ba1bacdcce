using System;

namespace Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.Helpers
{
    public static class ValidationHelper
    {
        /// <summary>
        /// Bounds are inclusive; value must be non-null since CompareTo is called on it.
        /// </summary>
        public static bool InRange<T>(this T value, T min, T max) where T : IComparable
        {
            // Compare unknown type to min
            if (value.CompareTo(min) < 0) return false;
            // Compare unknown type to max
            if (value.CompareTo(max) > 0) return false;

            return true;

        }
    }
}
