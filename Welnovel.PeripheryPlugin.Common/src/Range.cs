/*
 * Checks and clamps untyped values against Min and Max through IComparable, with BaseRange letting
 * callers use a range without knowing T. InRange treats equal bounds, or Min above Max, as no
 * limit and accepts non-comparable input. MakeInRange relies on InRange and clamps only what it
 * rejects.
 */
using System;

namespace Welnovel.PeripheryPlugin.Common
{
    public abstract class BaseRange
    {
        public abstract bool InRange(object value);
        public abstract object MakeInRange(object value);
    }


    public class Range<T> : BaseRange where T : IComparable
    {
        public Range()
        {
        }

        public Range(T min, T max)
        {
            Min = min;
            Max = max;
        }

        public T Min
        {
            get;
            set;
        }

        public T Max
        {
            get;
            set;
        }

        public override bool InRange(object value)
        {
            var realValue = value as IComparable;
            if (realValue == null)
                return true;

            if (Min.Equals(Max))
            {
                return true;
            }
            if (Min.CompareTo(Max) > 0)
            {
                return true;
            }
            // Both bounds are inclusive: with Min 1 and Max 10, 0 and 11 are rejected, while 1, 5
            // and 10 pass.
            if (realValue.CompareTo(Min) < 0 || realValue.CompareTo(Max) > 0)
            {
                return false;
            }
            return true;
        }

        public override object MakeInRange(object value)
        {
            var realValue = value as IComparable;
            // Non-comparable values, null included, and values InRange accepts (any value when
            // the bounds are equal or Min exceeds Max) pass through unchanged.
            if (realValue == null || InRange(value))
                return value;

            // With Min 1 and Max 10, 0 becomes 1 and 12 becomes 10; the bound is returned as the
            // boxed T.
            if (realValue.CompareTo(Min) < 0)
            {
                return Min;
            }
            if (realValue.CompareTo(Max) > 0)
            {
                return Max;
            }
            return value;
        }
    }
}
