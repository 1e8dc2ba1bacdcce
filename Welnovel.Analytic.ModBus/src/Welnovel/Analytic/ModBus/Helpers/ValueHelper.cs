/*
 * Walks a dotted property path such as Sample.SamplingPlace by reflection, reading one public
 * property per segment and recursing on the rest. A segment like Peaks[2] picks an element from an
 * enumerable value. A missing property, a null value or an unmatched index yields null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Welnovel.Analytic.ModBus.Helpers
{
    internal static class ValueHelper
    {
        public static object GetValue(this object source, IEnumerable<string> pathArray)
        {
            if (source == null || pathArray == null) return null;
            var n = pathArray.Count();
            if (n == 0) return null;

            var type = source.GetType();
            var nextPath = pathArray.First();

            var arr = nextPath.Split('[');

            var index = -1;

            if (arr.Count() > 1)
            {
                nextPath = arr[0];
                // Stores the zero-based index plus one so the loop below can count down. For
                // Peaks[2], index is 3 and the loop returns the third element, at position 2. A
                // segment without brackets keeps -1.
                index = int.Parse(arr[1].Split(']').First()) + 1;
            }

            var prop = type.GetProperty(nextPath);
            if (prop == null) return null;
            var nextValue = prop.GetValue(source, null);
            if (n == 1 && index < 0) return nextValue;

            var arrValue = nextValue as IEnumerable;
            if (arrValue == null)
            {
                if (nextValue != null)
                    return GetValue(nextValue, pathArray.Skip(1));
                return null;
            }
            else
            {
                // An enumerable reached without a bracket index gives null, unless it is the final
                // segment. Strings count as enumerable here.
                if (index < 0) return null;

                foreach (var one in arrValue)
                {
                    index--;
                    if (index <= 0)
                    {
                        return n == 1 ? one : GetValue(one, pathArray.Skip(1));
                    }
                }
            }




            return null;
        }

        public static object GetValue(this object source, string path)
        {
            if (string.IsNullOrEmpty(path)) return null;
            return GetValue(source, path.Split('.'));
        }
    }
}
