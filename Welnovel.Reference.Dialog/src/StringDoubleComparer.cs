/*
 * Orders two items by a value read through a supplied getter. The order is numeric when both
 * values parse as numbers and by ordinal string comparison otherwise, and a descending sort
 * reverses either order.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;

namespace Welnovel.Reference.Dialog
{
    public class StringDoubleComparer : IComparer
    {
        readonly ListSortDirection _direction;
        readonly Func<Object, Object> _valuegetter;

        public StringDoubleComparer(ListSortDirection direction, Func<object, object> valuegetter)
        {
            _direction = direction;
            _valuegetter = valuegetter;
        }

        public int Compare(Object x, Object y)
        {
            double xVal;
            double yVal;
            string xs = _valuegetter(x) as string;
            string ys = _valuegetter(y) as string;
            // Commas become dots before invariant parsing, so 1,5 reads as 1.5; a null or
            // unparsable value on either side, such as n/a against 9, makes the pair compare as
            // strings.
            if (!double.TryParse((xs ?? string.Empty).Replace(",", "."), NumberStyles.Any, CultureInfo.InvariantCulture, out xVal) || !double.TryParse((ys ?? string.Empty).Replace(",", "."), NumberStyles.Any, CultureInfo.InvariantCulture, out yVal))
            {
                if (_direction == ListSortDirection.Descending)
                    return string.Compare(ys, xs, StringComparison.Ordinal);
                return string.Compare(xs, ys, StringComparison.Ordinal);
            }

            if (_direction == ListSortDirection.Descending)
                return yVal.CompareTo(xVal);
            return xVal.CompareTo(yVal);
        }
    }
}
