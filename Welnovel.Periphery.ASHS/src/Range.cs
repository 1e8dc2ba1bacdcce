/*
 * Time ranges tied to a vial, plus a line that keeps them sorted by start so that overlaps can be
 * found during scheduling. Range compares bounds inclusively and orders by Min. IsInEx exempts a
 * blowdown from clashing with a vial load or unload. RangeLine keeps its list ordered through
 * AddRange and reports the first overlapping busy/new pair through GetCollision.
 */
using System;
using RangeType = Welnovel.Panel.Periphery.ASHeadSpace.RangeType;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Welnovel.Periphery.ASHS
{
    public class Range<T, N> : IComparable
        where T : IComparable
        where N : IHSVial
    {
        public N Vial { get; private set; }

        public Range()
        {
        }

        public Range(N vial)
        {
            Vial = vial;
        }

        public RangeType RangeType { get; set; }

        public T Min { get; set; }

        public T Max { get; set; }

        public bool IsVialMove
        {
            get { return RangeType == RangeType.Load || RangeType == RangeType.Unload; }
        }

        public bool IsIn(T value)
        {
            // Both ends are inclusive: for Min 10 and Max 20, the values 10 and 20 are inside and
            // 21 is not.
            return Min.CompareTo(value) <= 0 && Max.CompareTo(value) >= 0;
        }

        public bool IsIn(Range<T, N> value)
        {
            // The test checks both directions, so containment counts too. For example, [10,20]
            // overlaps [15,30] through 15 and [5,40] through 10, and even [20,25] because the ends
            // touch.
            return IsIn(value.Min) || IsIn(value.Max) || value.IsIn(Min) || value.IsIn(Max);
        }

        public bool IsInEx(Range<T, N> value)
        {
            // A blowdown never collides with a load or unload, whichever of the two ranges is the
            // blowdown.
            if (value.RangeType == RangeType.BlowDown && IsVialMove ||
                RangeType == RangeType.BlowDown && value.IsVialMove)
                return false;
            return IsIn(value);
        }

        [System.ComponentModel.Localizable(false)]
        public override string ToString()
        {
            return Vial  != null
                       ? string.Format("{0}* {1} - {2} ({3})", Vial.VialNumber, Min, Max, RangeType)
                       : string.Format("{0} - {1} ({2})", Min, Max, RangeType);
        }

        public int CompareTo(object obj)
        {
            // Any object that is not the same Range type throws on this cast. Ranges with equal
            // Min compare as 0.
            Range<T, N> value = (Range<T, N>) obj;
            return Min.CompareTo(value.Min);
        }
    }

    public class RangeLine<T, N>
        where T : IComparable
        where N : IHSVial
    {
        #region Collision class

        public class Collision
        {
            public Range<T, N> BusyRange { get; private set; }

            public Range<T, N> NewRange { get; private set; }

            public Collision(Range<T, N> busyRange, Range<T, N> newRange)
            {
                BusyRange = busyRange;
                NewRange = newRange;
            }
        }

        #endregion

        public List<Range<T, N>> Ranges { get; private set; }

        public RangeLine()
        {
            Ranges = new List<Range<T, N>>();
        }

        public Range<T, N> TryAddRangeToLine(Range<T, N> range)
        {
            // This returns the first existing range that overlaps the given one, or null. Nothing
            // is added, and since it uses IsIn, the blowdown exemption does not apply.
            return Ranges.FirstOrDefault(range.IsIn);
        }

        public Collision GetCollision(IEnumerable<Range<T, N>> newRanges)
        {
            // Busy ranges are checked in sorted order and new ranges in the order given, so the
            // first matching pair is returned.
            foreach (var busyRange in Ranges)
            {
                foreach (var newRange in newRanges)
                {
                    if (busyRange.IsInEx(newRange))
                        return new Collision(busyRange, newRange);
                }
            }
            return null;
        }

        public void Add(IEnumerable<Range<T, N>> newRanges)
        {
            foreach (var range in newRanges)
            {
                AddRange(range);
            }
        }

        public void AddRange(Range<T, N> range)
        {
            // The index counts the leading ranges whose Min is not greater than the new Min, which
            // assumes the list is already sorted. For starts 5, 10, 10, 20 and a new start of 10,
            // the index is 3, so the new range goes after the equal starts.
            var index = Ranges.TakeWhile(rg => range.CompareTo(rg) >= 0).Count();
            if (index >= Ranges.Count)
            {
                Ranges.Add(range);
            }
            else
            {
                Ranges.Insert(index, range);
            }
        }

        [System.ComponentModel.Localizable(false)]
        public override string ToString()
        {
            if (Ranges.Count == 0)
                return "ПУСТО";
            var result = new StringBuilder();
            foreach (var range in Ranges)
            {
                result.Append(range);
                result.Append(" | ");
            }
            // The empty case has already returned, so at least the trailing " | " exists and can
            // be cut off.
            return result.ToString(0, result.Length - 3);
        }
    }
}
