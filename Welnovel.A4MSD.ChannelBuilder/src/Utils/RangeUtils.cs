/*
 * Helpers for mass ranges: joining them into text, merging intersecting ranges, and union or
 * subtraction of range sets. Zip is the normalising step: it merges intersecting ranges until none
 * are left, then sorts by Start. GetResult builds both of its operations on Zip and uses Sub for
 * subtraction. Whether two ranges intersect is decided by Validation.IsIntersect. ToString, Zip
 * and GetResult treat a null sequence as empty.
 */
using Welnovel.A4MSD.ChannelBuilder.RangeClasses;
using Welnovel.A4MSD.Model.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Welnovel.A4MSD.ChannelBuilder.Utils
{
    public static class RangeUtils
    {
        /// <summary>
        /// Uses each Range's own text form, separated by single spaces; a null sequence is handled
        /// like an empty one.
        /// </summary>
        public static string ToString(this IEnumerable<Range> ranges)
        {
            return string.Join(" ", Valid(ranges));
        }

        /// <summary>
        /// Each pass finds the first intersecting pair, merges the later range into the earlier
        /// one, removes the later one and starts over, until a pass finds no pair. E.g.
        /// [1,3],[5,7],[2,6]: [2,6] merges into [1,3] giving [1,6], then [5,7] merges into that,
        /// leaving [1,7].
        /// </summary>
        public static IList<Range> Zip(IEnumerable<Range> ranges)
        {
            List<Range> rangesList = Valid(ranges).ToList();

            // The non-null start value only makes the loop run at least once; each pass resets it.
            Range removeRange = new Range();

            while (removeRange != null)
            {
                removeRange = null;
                for (int i = 0; i < rangesList.Count - 1; i++)
                {
                    // Stops scanning after one merge, because the list is about to change.
                    if (removeRange != null) break;
                    for (int j = i + 1; j < rangesList.Count; j++)
                    {
                        if (IsIntersect(rangesList[i], rangesList[j]))
                        {
                            removeRange = rangesList[j];
                            rangesList[i] = Merge(rangesList[i], removeRange);
                            break;
                        }
                    }
                }

                if (removeRange != null)
                    rangesList.Remove(removeRange);
            }

            return rangesList.OrderBy(a => a.Start).ToArray();
        }

        /// <summary>
        /// rangeOperation 1 gives the union of both sets, and 2 subtracts every addition range from
        /// the first set. Any other value just normalises the first set. E.g. with 2, [0,10] minus
        /// [3,5] yields [0,3] and [5,10].
        /// </summary>
        public static IList<Range> GetResult(IEnumerable<Range> range, 
            IEnumerable<Range> additionRange, int rangeOperation)
        {
            range = Valid(range);
            additionRange = Valid(additionRange);

            switch (rangeOperation)
            {
                case 1:
                    return Zip(range.Concat(additionRange));
                case 2:
                    IList<Range> rangeResult = Zip(range);
                    IList<Range> additions = Zip(additionRange);
                    List<Range> cache = new List<Range>();

                    // Each addition is cut from the result left by the previous one, so the cuts
                    // accumulate.
                    foreach (Range addition in additions)
                    {
                        foreach (Range reg in rangeResult)
                            cache.AddRange(Sub(reg, addition));

                        rangeResult = cache.ToArray();
                        cache.Clear();
                    }

                    return Zip(rangeResult);
                default:
                    return Zip(range);
            }
        }

        private static IEnumerable<Range> Valid(IEnumerable<Range> range)
        {
            return range ?? new Range[0];
        }

        /// <summary>
        /// Yields one merged range when the two intersect, otherwise both unchanged.
        /// </summary>
        public static IEnumerable<Range> Sum(Range range1, Range range2)
        {
            if (RangeUtils.IsIntersect(range1, range2))
                yield return RangeUtils.Merge(range1, range2);
            else
            {
                yield return range1;
                yield return range2;
            }
        }

        /// <summary>
        /// Returns what is left of range1 after cutting out range2: up to two pieces, each keeping
        /// the shared boundary. It yields none if range2 covers range1, and range1 unchanged if
        /// they do not intersect.
        /// </summary>
        public static IEnumerable<Range> Sub(Range range1, Range range2)
        {
            if (RangeUtils.IsIntersect(range1, range2))
            {
                Range range = RangeUtils.Collapse(range1, range2);

                if (range.Start > range1.Start)
                    yield return new Range(range1.Start, range.Start);

                if (range.End < range1.End)
                    yield return new Range(range.End, range1.End);
            }
            else yield return range1;
        }

        /// <summary>
        /// The overlap of the two ranges; only meaningful when they intersect.
        /// </summary>
        public static Range Collapse(Range range1, Range range2)
        {
            return new Range(Math.Max(range1.Start, range2.Start), Math.Min(range1.End, range2.End));
        }

        public static bool IsIntersect(Range range1, Range range2)
        {
            return Validation.IsIntersect(range1.Start, range1.End, range2.Start, range2.End);
        }

        public static bool InRange(this double value, Range range)
        {
            return Validation.InRange(value, range.Start, range.End);
        }

        public static bool IsIntersect(Range range, double min, double max)
        {
            return Validation.IsIntersect(range.Start, range.End, min, max);
        }

        /// <summary>
        /// The smallest range covering both, which also spans any gap between them.
        /// </summary>
        public static Range Merge(Range range1, Range range2)
        {
            return new Range(Math.Min(range1.Start, range2.Start), Math.Max(range1.End, range2.End));
        }

        /// <summary>
        /// A one-element array holding a newly constructed MassRange.
        /// </summary>
        public static Range[] Tik()
        {
            return new Range[] {new MassRange()};
        }
    }
}
