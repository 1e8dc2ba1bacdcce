/*
 * Reads a parameter value through a getter and converts it to T with invariant culture. A scalar
 * becomes a one-item sequence, null becomes an empty one, and an item that fails to convert
 * becomes default(T).
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Welnovel.Panel.Common.Helpers
{
    public static class ParamValueHelper
    {
        public static T GetValue<T>(this Param param, Func<Param, object> valueGetter)
        {
            return param.GetValues<T>(valueGetter).FirstOrDefault();
        }

        public static IEnumerable<T> GetValues<T>(this Param param, Func<Param, object> valueGetter)
        {
            var val = valueGetter(param);
            if (val == null)
            {
                return new List<T>();
            }

            // Strings are enumerable as chars, but they are kept whole as one value.
            var enumerable = val is string 
                ? null 
                : val as IEnumerable;
            if (enumerable == null)
            {
                return new List<T> { GetValue<T>(val) };
            }

            return enumerable.OfType<object>().ToArray().Select(GetValue<T>);
        }

        private static T GetValue<T>(object source)
        {
            try
            {
                // "1.5" to double gives 1.5; "abc" to int throws and yields 0.
                return (T) Convert.ChangeType(source, typeof(T), CultureInfo.InvariantCulture);
            }
            catch
            {                
            }

            return default(T);
        }

        public static string GetStringValue(this Param param, Func<Param, object> getter)
        {
            // Only a boxed int yields a name; an index past the end of Names gives null.
            var val = getter(param) as int?;
            var info = param.Info as EnumInfo;
            if (val == null || info == null)
            {
                return null;
            }

            return val.Value >= info.Names.Count ? null : info.Names[val.Value];
        }

        public static string GetLogValue(this Param param, Func<Param, object> valueGetter)
        {
            var values = param.GetValues<object>(valueGetter);
            // Values [1, 2] give "1; 2".
            return string.Join("; ", values);
        }
    }
}
