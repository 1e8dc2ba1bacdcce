/*
 * String helpers for the NetCDF plugin: GetDateTime reads a timestamp embedded in a file name, and
 * Replace swaps a set of characters for one character.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Welnovel.Converter.NetCDFPlugin.DataClasses
{
    internal static class StringExtension
    {
        /// <summary>
        /// Matches the "yyyy-MM-dd HH-mm-ss" part of names that ToNative writes; group 2 holds the
        /// date and group 3 the time.
        /// </summary>
        private static readonly Regex Expression = new Regex(@"(([0-9]{4}-[0-9]{2}-[0-9]{2}) ([0-9]{2}-[0-9]{2}-[0-9]{2}))");

        /// <summary>
        /// Преобразует строку в системное время (DateTime)
        /// </summary>
        public static DateTime GetDateTime(this string source, DateTime defaultDate)
        {
            var result = Expression.Match(source);
            try
            {
                // Dashes become slashes in the date and colons in the time, giving "yyyy/MM/dd
                // HH:mm:ss" for invariant parsing; any text that fails to parse returns
                // defaultDate.
                return result.Groups.Count < 3 
                    ? defaultDate 
                    : DateTime.Parse(string.Format("{0} {1}", result.Groups[2].Value.Replace("-", "/") + " ", result.Groups[3].Value.Replace("-", ":")),
                        System.Globalization.CultureInfo.InvariantCulture);
            }
            catch
            {
                return defaultDate;
            }
        }

        /// <summary>
        /// Медленный, но надежный метод замены символов в строке на другой, заданный символ
        /// </summary>
        public static String Replace(this String str, IEnumerable<Char> oldChars, Char newChar)
        {
            // Replaces one character at a time, so each old character costs a full pass over the
            // string.
            var sb = new StringBuilder(str);

            foreach (var c in oldChars)
            {
                sb.Replace(c, newChar);
            }

            return sb.ToString();
        }
    }
}
