/*
 * Clamps a comparable value into [min, max], testing the lower bound first: 15.ToRange(0, 10)
 * gives 10, -3 gives 0 and 7 gives 7.
 */
using System;

namespace Welnovel.AnalogTransmitter.Helpers
{
    public static class MathHelper
    {
        public static T ToRange<T>(this T source, T min, T max) where T : IComparable
        {
            return source.CompareTo(min) < 0 
                    ? min
                    : (source.CompareTo(max) > 0 
                        ? max
                        : source);
        }
    }
}
