/*
 * Extension and helper methods shared by the controls. They cover inserting into a list ordered by
 * an integer key and looking up resource strings through a per-type cache of ResourceManagers.
 * Further helpers clamp or test values against a range in which min >= max means no range, and
 * convert doubles, double arrays and integers to and from text via DoubleValidationConverter and
 * NullDoubleValidationConverter. The rest are small string helpers (ordinal replace, contains,
 * lower-case compare, capitalisation) with set rules for null and empty input.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Text;

namespace Welnovel.Controls.Common
{
    public static class Utils
    {
        public static string LastText
        {
            get;
            private set;
        }

        /// <summary>
        /// Caches the manager found for each provider type, including the fallback, so reflection
        /// runs only once per type.
        /// </summary>
        static Dictionary<Type, ResourceManager> _dictionary = new Dictionary<Type, ResourceManager>();

        static ResourceManager _defaultResourceManager = new ResourceManager("default", System.Reflection.Assembly.GetCallingAssembly());

        /// <summary>
        /// Добавляет новый элемент в отсортированную по критерию коллекцию (Критерий должен возвращать значение типа int)
        /// 
        /// </summary>
        /// <typeparam name="T">Тип элемента списка</typeparam>
        /// <param name="collection">Коллекция</param>
        /// <param name="newElement">новый элемент, который необходимо добавить</param>
        /// <param name="orderNumber">критерий сортировки</param>
        public static void AddToOrderedCollection<T>(this IList<T> collection, T newElement, Func<T, int> orderNumber)
        {
            // Inserts before the first element with a strictly greater key, so the new item goes
            // after any equal keys: keys [1, 3, 3, 5] with a new 3 give index 3. With no greater
            // key the item is appended.
            int newOrderNumber = orderNumber(newElement);
            for (int i = 0; i < collection.Count; i++)
            {
                T element = collection[i];
                if (orderNumber(element) > newOrderNumber)
                {
                    collection.Insert(i, newElement);
                    return;
                }
            }

            collection.Add(newElement);
        }

        /// <summary>
        /// Метод для получения строки из ресурсов по данному ключу из ресурсов, у данного типа
        /// </summary>
        /// <param name="resourceManagerProvider"></param>
        /// <param name="resourceKey"></param>
        /// <returns></returns>
        public static string LookupResource(Type resourceManagerProvider, string resourceKey)
        {
            // Takes the first public property of type ResourceManager and reads it with a null
            // target, which suits a static property such as the one on generated resource classes.
            // The found manager, or the default one when none exists, is cached for later calls.
            if (!_dictionary.ContainsKey(resourceManagerProvider))
            {
                bool find = false;
                PropertyInfo[] properties = resourceManagerProvider.GetProperties();
                foreach (PropertyInfo property in properties)
                {
                    if (property.PropertyType == typeof(ResourceManager))
                    {
                        ResourceManager resourceManager = (ResourceManager)property.GetValue(null, null);
                        _dictionary.Add(resourceManagerProvider, resourceManager);
                        find = true;
                        break;
                    }
                }

                if (!find)
                {
                    _dictionary.Add(resourceManagerProvider, _defaultResourceManager);
                }
            }

            return GetString(_dictionary[resourceManagerProvider], resourceKey);
        }

        public static string GetString(ResourceManager resourceManager, string resourceKey)
        {
            // A missing key returns the key itself, so callers always get non-null text for a
            // non-null key.
            return resourceManager.GetString(resourceKey) ?? resourceKey; 
        }

        /// <summary>
        /// Passes each text alias with its double value to proc, e.g. to fill a parse table. The
        /// literal aliases are given in lower case only, so any case-insensitive matching is up to
        /// proc.
        /// </summary>
        public static void FillDefaultBoxValues(Action<string, double> proc)
        {
            if (proc == null)
                return;

            proc(StringConst.Nan, double.NaN);
            proc("nan", double.NaN);
            proc("infinity", double.PositiveInfinity);
            proc("+infinity", double.PositiveInfinity);
            proc("-infinity", double.NegativeInfinity);
            proc("бесконечность", double.PositiveInfinity);
            proc("+бесконечность", double.PositiveInfinity);
            proc("-бесконечность", double.NegativeInfinity);
            proc("++8", double.PositiveInfinity);
            proc("--8", double.NegativeInfinity);

            proc(StringConst.Infinity, double.PositiveInfinity);
            proc(StringConst.PositiveInfinity, double.PositiveInfinity);
            proc(StringConst.NegativeInfinity, double.NegativeInfinity);
        }

        /// <summary>
        /// Format value that ToStringEx(double, string, IFormatProvider) treats as a request for
        /// full fixed-point text; its text equals its name.
        /// </summary>
        public const string FullWrite = nameof(FullWrite);

        /// <summary>
        /// When min &gt;= max the range counts as unset and value comes back unchanged. With min 0
        /// and max 10: -1 gives 0, 12 gives 10, 5 gives 5; with min 0 and max 0, 5 stays 5.
        /// </summary>
        public static T MakeInRange<T>(this T value, T min, T max) where T : IComparable
        {
            if (min.CompareTo(max) >= 0)
                return value;
            
            if (value.CompareTo(min) < 0)
                return min;
            
            if (value.CompareTo(max) > 0)
                return max;

            return value;
        }

        /// <summary>
        /// Uses the same rule as MakeInRange: an empty or inverted range accepts every value.
        /// </summary>
        public static bool InRange<T>(this T value, T min, T max) where T : IComparable
        {
            if (min.CompareTo(max) >= 0)
                return true;

            if (value.CompareTo(min) < 0)
                return false;

            if (value.CompareTo(max) > 0)
                return false;

            return true;
        }

        /// <summary>
        /// Null value stays null, and a null bound leaves that side open: (12, null, 10) gives 10.
        /// A NaN value fails every comparison and is returned as NaN.
        /// </summary>
        public static double? MakeInRange(this double? value, double? min, double? max)
        {
            if (value == null)
                return value;

            if (!min.IsNull() && !max.IsNull() && min >= max)
                return value;

            if (!min.IsNull() && value < min)
                return min;

            if (!max.IsNull() && value > max)
                return max;

            return value;
        }

        public static string ToStringEx(this double value)
        {
            return DoubleValidationConverter.ToString(value, null);
        }

        public static string ToStringEx(this double value, string format, IFormatProvider provider)
        {
            try
            {
                string str;
                // Values that DoubleValidationConverter counts as special return its text,
                // whatever the format.
                if (DoubleValidationConverter.IsSpecialValue(value, out str))
                    return str;

                if (format == FullWrite)
                {
                    // F20 in invariant culture, then trailing zeros and a bare point are trimmed:
                    // 1.5 gives "1.50000000000000000000" and then "1.5"; 2 stops at the point,
                    // steps back once and gives "2".
                    str = value.ToString("F20", CultureInfo.InvariantCulture);

                    int n = str.Length - 1;
                    for (; n > 0; n--)
                    {
                        if (str[n] == '.')
                        {
                            n--;
                            break;
                        }

                        if (str[n] != '0')
                            break;
                    }

                    return str.Substring(0, n + 1);
                }

                return value.ToString(format, provider);
            }
            catch (Exception)
            {
                // Any exception during formatting, such as an invalid format string, falls back to
                // the default conversion.
                return DoubleValidationConverter.ToString(value, null);
            }
        }

        public static string ToStringEx(this double value, int decimalPlaces, IFormatProvider provider, bool useENotation)
        {
            string str;
            if (DoubleValidationConverter.IsSpecialValue(value, out str))
                return str;
            return value.ToString(decimalPlaces, provider, useENotation);
        }

        /// <summary>
        /// Joins the elements with ", " and then removes the last separator, so two elements a and
        /// b give "a, b". A null or empty array gives an empty string, and stringFormat is used
        /// only when format is not null.
        /// </summary>
        public static string ToStringEx(this double[] value, DigitFormat format, string stringFormat)
        {
            if (value == null)
                return String.Empty;

            if (value.Length == 0)
                return String.Empty;

            StringBuilder builder = new StringBuilder();
            foreach (double d in value)
            {
                if (format == null)
                    builder.AppendFormat("{0}, ", DoubleValidationConverter.ToString(d, null));
                else
                    builder.AppendFormat("{0}, ", format.ToString(d, stringFormat));
            }

            return builder.ToString(0, builder.Length - 2);
        }

        public static string ToStringEx(this double[] value)
        {
            return ToStringEx(value, null, null);
        }

        public static string ToStringEx(this double? value, string defValue = null)
        {
            string str = DoubleValidationConverter.ToString(value, null);
            // Null or empty converter text gives defValue, which is itself null by default.
            if (String.IsNullOrEmpty(str))
                return defValue;
            return str;
        }

        public static string ToStringEx(this int value, string format)
        {
            if (!String.IsNullOrEmpty(format))
                return value.ToString(format, CultureInfo.InvariantCulture);
            return value.ToString(CultureInfo.InvariantCulture);
        }

        public static double ToDouble(this string value, double defValue = 0d)
        {
            return DoubleValidationConverter.FromStringEx(value, defValue);
        }

        public static double ToDouble(this string value, double defValue, out bool succes)
        {
            return DoubleValidationConverter.FromStringEx(value, defValue, out succes);
        }

        public static double? ToDoubleQ(this string value, double? defValue = null)
        {
            return NullDoubleValidationConverter.FromStringEx(value, defValue);
        }

        /// <summary>
        /// Parsed as a nullable double and rounded half away from zero: "2.5" gives 3 and "-2.5"
        /// gives -3. A null parse result gives defValue.
        /// </summary>
        public static int ToInt(this string value, int defValue = 0)
        {
            double? result = NullDoubleValidationConverter.FromStringEx(value, null);
            if (result == null)
                return defValue;

            return (int) Math.Round(result.Value, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// Ordinal replace that never rescans inserted text: ("aaa", "a", "aa") gives "aaaaaa".
        /// With an empty search the replacement goes between characters: ("ab", "", "-") gives
        /// "-a-b". A null replace acts as empty.
        /// </summary>
        public static string ReplaceEx(this string source, string search, string replace)
        {
            string str = source;

            int n = str.IndexOf(search, 0, StringComparison.Ordinal);
            while (n > -1)
            {
                str = str.Substring(0, n) + replace + str.Substring(n + search.Length);

                // The next search starts right after the inserted text, measured in the current
                // string; once that reaches its length the loop stops.
                int n2 = n + (replace ?? String.Empty).Length + (search.Length == 0 ? 1 : 0);
                if (n2 < str.Length)
                    n = str.IndexOf(search, n2, StringComparison.Ordinal);
                else
                    n = -1;
            }
            return str;
        }

        public static bool ContainsEx(this string source, string serach, StringComparison comparison = StringComparison.InvariantCultureIgnoreCase)
        {
            // Either argument null or empty gives false, so an empty search string matches
            // nothing; the default comparison ignores case.
            if (String.IsNullOrEmpty(source) || String.IsNullOrEmpty(serach))
                return false;

            return source.IndexOf(serach, comparison) > -1;
        }

        public static bool IsNull(this object value)
        {
            return (value == null);
        }

        [System.ComponentModel.Localizable(false)]
        public static bool IsEq(this object source, params string[] args)
        {
            // Null source compares as an empty string, so it matches any null or empty arg. Both
            // sides are lower-cased with the current culture.
            string val = source.IsNull() ? String.Empty : source.ToString().ToLowerEx();

            return args.Any(s => s.ToLowerEx() == val);
        }


        public static string ToLowerEx(this string value)
        {
            if (String.IsNullOrEmpty(value))
                return String.Empty;
            return value.ToLower();
        }

        public static string CapitalizeFirstLetter(this string s)
        {
            if (String.IsNullOrEmpty(s))
                return s;

            // A one-character string is upper-cased whole; otherwise only the first character
            // changes.
            if (s.Length == 1)
                return s.ToUpper();
            return s.Remove(1).ToUpper() + s.Substring(1);
        }

        public const string SmartReportID = "Welnovel.Chromatogram.SmartReport.Process";
    }
}
