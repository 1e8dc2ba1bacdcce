/*
 * Converts between vial lists and their text form, where entries are separated by semicolons and
 * each entry is a single number or a start-end range. ConstructFromString parses the text into
 * ConcreteVial and DiapasonVial items, and ToVialsString writes them back in the same form.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace LiquidAutosampler
{
    public static class VialItemsHelper
    {
        private const string Separator = ";";

        public static IList<VialItem> ConstructFromString(string source)
        {
            var items = new List<VialItem>();
            // Null or empty text yields an empty list, while non-empty text with no digits yields
            // null.
            if (string.IsNullOrEmpty(source))
            {
                return items;
            }

            // Group 2 holds the first number, and group 3 holds the optional second number after
            // any dashes.
            var rx = new Regex(@"(([0-9]+)[-]*([0-9]*))[;]*");

            var coll = rx.Matches(source);
            if (coll.Count == 0)
            {
                return null;
            }
            foreach (Match m in coll)
            {
                if (m == null || !m.Success)
                {
                    return items;
                }
                // Skipping groups 0 and 1 leaves the two numbers, and empty ones are dropped, so
                // "4" gives one value and "4-6" gives two. Digits beyond the int range make
                // Convert.ToInt32 throw.
                var captures = m.Groups.OfType<Group>().ToArray().Skip(2).Where(gr => !string.IsNullOrEmpty(gr.Value)).Select(g => Convert.ToInt32(g.Value)).ToArray();

                if (captures.Length == 1)
                {
                    items.Add(new ConcreteVial {Number = captures[0]});
                }

                if (captures.Length == 2)
                {
                    items.Add(new DiapasonVial { StartVial = captures[0], EndVial = captures[1] });
                }


            }

            return items.ToArray();
        }

        public static string ToVialsString(this IList<VialItem> vials)
        {
            var result = "";
            foreach (var vialItem in vials)
            {
                var cv = vialItem as ConcreteVial;
                if (cv != null)
                {
                    result += cv.Number + Separator;
                }
                else
                {
                    // Items of any other VialItem type are left out of the string.
                    var dv = vialItem as DiapasonVial;
                    if (dv != null)
                    {
                        result += dv.StartVial + "-" + dv.EndVial + Separator;
                    }
                }
            }
            // Removes the trailing separator: a vial 2 followed by a range 4-6 gives "2;4-6".
            return result.EndsWith(Separator) ? result.Substring(0, result.Length - 1) : result;
        }
    }
}
