/*
 * Compares the values two parameters expose through the same getter. IsValueEquals uses Equals,
 * then element-by-element Equals when both values are sequences. IsValueEqualsEx is tolerant:
 * doubles and floats match within epsilon, and integral types, bools and enums match by their int
 * value. Sequences of equal length are compared element by element in the same way.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Welnovel.Panel.Common.Helpers
{
    public static class ParamComareHelper
    {
        public static bool IsValueEquals(this Param sourceParam, Param otherParam, Func<Param, object> valueGetter)
        {
            var sourceValue = valueGetter(sourceParam);
            var otherValue = valueGetter(otherParam);

            if (Equals(sourceValue, otherValue))
            {
                return true;
            }

            var sourceSequence = sourceValue as IEnumerable;
            var otherSequence = otherValue as IEnumerable;

            if (sourceSequence == null || otherSequence == null)
            {
                return false;
            }

            return sourceSequence.OfType<object>().ToArray().SequenceEqual(otherSequence.OfType<object>());
        }

        /// <summary>
        /// The default double.Epsilon is the smallest positive double, so a difference below it
        /// means zero and only exact values match.
        /// </summary>
        public static bool IsValueEqualsEx(this Param sourceParam, Param otherParam, Func<Param, object> valueGetter, double epsilon = double.Epsilon)
        {
            var sourceValue = valueGetter(sourceParam);
            var otherValue = valueGetter(otherParam);

            if (IsEquals(sourceValue, otherValue, epsilon))
            {
                return true;
            }

            var sourceSequence = sourceValue as IEnumerable;
            var otherSequence = otherValue as IEnumerable;

            if (sourceSequence == null || otherSequence == null)
            {
                return false;
            }

            return IsSequenceEquals(sourceSequence.OfType<object>(), otherSequence.OfType<object>(), epsilon);
        }

        private static bool IsDoublesEquals(double value, double otherValue, double epsilon)
        {
            // NaN never equals NaN under ==, so two NaNs are matched here explicitly.
            if (double.IsNaN(value) && double.IsNaN(otherValue))
            {
                return true;
            }
            return Math.Abs(value - otherValue) < epsilon;
        }

        private static bool IsSequenceEquals(IEnumerable<object> sequence, IEnumerable<object> otherSequence, double epsilon)
        {
            var seq = sequence.ToArray();
            var otherSeq = otherSequence.ToArray();

            if (seq.Length != otherSeq.Length) return false;

            return !seq.Where((t, i) => !IsEquals(t, otherSeq[i], epsilon)).Any();
        }

        private static bool IsEquals(object sourceValue, object otherValue, double epsilon)
        {
            // Both sides must be double or float. 1.0 against 1 falls through both checks to
            // Equals, which returns false for different boxed types.
            var doubles = IsDouble(sourceValue, otherValue);
            if (doubles != null)
            {
                return IsDoublesEquals(doubles[0], doubles[1], epsilon);
            }

            var integers = IsInteger(sourceValue, otherValue);
            if (integers != null)
            {
                // Mixed types match by value here: true equals 1, and an enum member with value 2
                // equals 2.
                return integers[0].Equals(integers[1]);
            }

            if (sourceValue is Enum) sourceValue = (int) sourceValue;
            if (otherValue is Enum) otherValue = (int) otherValue;

            return Equals(sourceValue, otherValue);
        }

        private static int[] IsInteger(params object[] vals)
        {
            if (!vals.All(v => v is int || v is short || v is ushort || v is uint || v is byte || v is bool || v is Enum))
            {
                return null;
            }
            // A uint above int.MaxValue makes Convert.ToInt32 throw OverflowException out of the
            // comparison.
            return vals.Select(v => Convert.ToInt32(v)).ToArray();
        }

        private static double[] IsDouble(params object[] vals)
        {
            if (!vals.All(v => v is double || v is float))
            {
                return null;
            }
            // A float widens exactly, so 0.1f becomes about 0.10000000149 and differs from double
            // 0.1 by roughly 1.5e-9; epsilon must exceed that for them to match.
            return vals.Select(v => Convert.ToDouble(v)).ToArray();
        }
    }
}
