/*
 * Joins a sequence into one delimited string, optionally converting each item, skipping repeated
 * values and trimming the trailing separator. The pattern overload goes through the three-argument
 * Format, which turns off both twin removal and separator keeping, and writes a line only when the
 * result is non-empty. PairFormat alternates two separators, so consecutive items read as pairs.
 */
using System; using System.Reflection;
using System.Collections.Generic;
using System.Linq;
using System.Text;
namespace Welnovel.Analytic31.Combine.Calculations
{
    public static class Formatter
    {
        public static void Format<TItem>(IEnumerable<TItem> enumerable, string separator, Converter<TItem, object> converter, string pattern, StringBuilder receiver)
        {
            string result = Format(enumerable, separator, converter);
            // An empty sequence yields an empty string, so nothing is written, not even a blank
            // line.
            if (result.Length > 0)
            {
                receiver.AppendFormat(pattern, result);
                receiver.AppendLine();
            }
        }

        public static string Format<TItem>(IEnumerable<TItem> enumerable, string separator, Converter<TItem, object> converter)
        {
            return Format(enumerable, separator, converter, false, false);
        }

        public static string Format<TItem>(IEnumerable<TItem> enumerable, string separator, Converter<TItem, object> converter, bool removetwins, bool keepLast)
        {
            // Twin detection keys a SortedList by the converted values, so with removetwins those
            // values must be non-null and comparable under the default comparer; the first
            // occurrence is kept.
            SortedList<object, object> twinFilter = removetwins ? new SortedList<object, object>() : null;
            StringBuilder builder = new StringBuilder();
            foreach (TItem item in enumerable)
            {
                object itemData = converter == null ? item : converter(item);
                if (removetwins)
                {
                    if (twinFilter.ContainsKey(itemData)) continue;
                    twinFilter.Add(itemData, itemData);
                }
                builder.Append(itemData);
                builder.Append(separator);
            }
            if (!keepLast && builder.Length > 0)
            {
                // Each appended item is followed by a separator, so only the final one is removed:
                // items 1, 2, 3 with ", " build "1, 2, 3, " and return "1, 2, 3".
                builder.Remove(builder.Length - separator.Length, separator.Length);
            }
            return builder.ToString();
        }

        public static string PairFormat<TItem>(IEnumerable<TItem> enumerable, string separator1, string separator2, Converter<TItem, object> converter, bool removetwins, bool keepLast)
        {
            SortedList<object, object> twinFilter = removetwins ? new SortedList<object, object>() : null;
            StringBuilder builder = new StringBuilder();
            bool sparatorOne = true;            
            var separator = separator1;
            var lastAppended = separator1;
            foreach (TItem item in enumerable)
            {
                object itemData = converter == null ? item : converter(item);
                // The separator is toggled before the null and twin checks, so skipped items still
                // use up a turn: A, B, C, D with " - " and ", " give "A - B, C - D".
                separator = sparatorOne ? separator1 : separator2;
                sparatorOne = !sparatorOne;
                if (removetwins && itemData != null)
                {
                    if (twinFilter.ContainsKey(itemData)) continue;
                    twinFilter.Add(itemData, itemData);
                }
                if (itemData != null)
                {
                    builder.Append(itemData);
                    builder.Append(separator);
                    lastAppended = separator;
                }
            }
            if (!keepLast && builder.Length > 0)
            {
                // Removes the separator that was actually appended last, which depends on how many
                // items were kept.
                builder.Remove(builder.Length - lastAppended.Length, lastAppended.Length);
            }
            return builder.ToString();
        }
    }
}
