/*
 * Converts between the text a user types for mass ranges and Range arrays, in both directions.
 * Parsing splits the text on spaces, turns hyphenated tokens into MassRange values and other
 * tokens into SingleMass values, then merges them with RangeUtils.Zip. Formatting hands the list
 * to RangeUtils.ToString, except for an empty list and for a single range with both bounds
 * infinite.
 */
using System.Collections.Generic;
using System.Linq;
using Welnovel.A4MSD.ChannelBuilder.RangeClasses;
using Welnovel.A4MSD.ChannelBuilder.UI.Properties;
using Welnovel.A4MSD.ChannelBuilder.Utils;
using Welnovel.A4MSD.UI.Classes;
using System;

namespace Welnovel.A4MSD.ChannelBuilder.UI.Classes
{
    public static class ChannelBuilderUIUtils
    {
        public static Range[] FromString(string value)
        {
            var result = new List<Range>();
            // A null value is read as empty. Splitting on single spaces means repeated spaces give
            // empty tokens, and those go to GetSimMasses.
            foreach (var item in (value ?? string.Empty).Split(' '))
            {
                if (item.Contains("-"))
                {
                    var masses = UIHelper.GetRangeMasses(item);
                    if (masses.Length > 1)
                    {
                        // Min and Max order the bounds, so "120-100" gives the same range as
                        // "100-120". A hyphenated token that yields fewer than two masses adds
                        // nothing.
                        result.Add(new MassRange(Math.Min(masses[0], masses[1]), Math.Max(masses[0], masses[1])));
                    }
                }
                else
                {
                    var masses = UIHelper.GetSimMasses(item);

                    result.AddRange(masses.Select(val => new SingleMass(val)));
                }
            }
            if (result.Count != 0)
            {
                return RangeUtils.Zip(result).ToArray();
            }

            // When nothing was parsed, the RangeUtils.Tik() array is returned instead of an empty
            // one.
            return RangeUtils.Tik();
        }

        public static string ToString(IList<Range> ranges)
        {
            if (ranges == null || ranges.Count == 0)
            {
                return string.Empty;
            }

            if (ranges.Count == 1)
            {
                var range = ranges[0];
                // A lone range with both bounds infinite is shown as a fixed resource text instead
                // of numbers.
                if (double.IsInfinity(range.Start) && double.IsInfinity(range.End))
                {
                    return Resources.ChannelBuilderUIUtils_ToString_Полный_ионный_ток;
                }
            }

            return RangeUtils.ToString(ranges);
        }
    }
}
