/*
 * Converts between vial text such as 1;3-5 and VialItem lists, where a single number becomes a
 * ConcreteVial and a hyphenated pair a DiapasonVial; ToVialsString writes a list back in the same
 * semicolon-separated form.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace AS2MOld
{
    public static class VialItemsHelper
    {
        private const String Separator = ";";

        public static IList<VialItem> ConstructFromString(String source)
        {
            var result = new List<VialItem>();

            // Null or empty text gives an empty list, but text with no digits gives null, so
            // callers must handle both.
            if (String.IsNullOrEmpty(source))
            {
                return result;
            }

            var regular = new Regex(@"(([0-9]+)[-]*([0-9]*))[;]*");
            var matches = regular.Matches(source);

            if (matches.Count == 0)
            {
                return null;
            }

            foreach (Match match in matches)
            {
                if (match == null || match.Success == false)
                {
                    return result;
                }

                // Groups 0 and 1 are the whole and inner match, so Skip(2) keeps the two numbers
                // and the empty second group is dropped: 7 gives one value, 3-5 gives two. Numbers
                // beyond Int32 make Convert.ToInt32 throw OverflowException.
                var values =
                    match.Groups
                        .OfType<Group>()
                        .ToArray()
                        .Skip(2)
                        .Where(gr => (String.IsNullOrEmpty(gr.Value) == false))
                        .Select(g => Convert.ToInt32(g.Value))
                        .ToArray();

                if (values.Length == 1)
                {
                    result.Add(new ConcreteVial {Number = values[0]});
                }

                if (values.Length == 2)
                {
                    result.Add(new DiapasonVial {StartVial = values[0], EndVial = values[1]});
                }
            }

            // Returned as an array, so the list is fixed-size.
            return result.ToArray();
        }

        public static String ToVialsString(this IList<VialItem> vials)
        {
            String result = "";

            foreach (VialItem item in vials)
            {
                var concreteItem = item as ConcreteVial;

                if (concreteItem != null)
                {
                    result += (concreteItem.Number + Separator);
                    continue;
                }

                var diapasonItem = item as DiapasonVial;

                if (diapasonItem != null)
                {
                    result += (diapasonItem.StartVial + "-" + diapasonItem.EndVial + Separator);
                }
            }

            // Trims the trailing separator; items of other VialItem types are skipped and an empty
            // list gives an empty string.
            if (result.EndsWith(Separator))
            {
                return result.Substring(0, result.Length - 1);
            }

            return result;
        }
    }
}
