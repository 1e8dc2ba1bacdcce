using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace EvrelioAutosampler
{
    /// <summary>
    /// Vial diapason
    /// </summary>
    [Serializable]
    public class DiapasonVial : VialItem
    {
        /// <summary>
        /// Gets or sets start vial
        /// </summary>
        public int StartVial { get; set; }

        /// <summary>
        /// Gets or sets end vial
        /// </summary>
        public int EndVial { get; set; }

        /// <summary>
        /// Gets vials
        /// </summary>
        public override IEnumerable<int> Vials
        {
            get
            {
                // A start above the end counts downwards, so 5-3 yields 5, 4, 3 rather than
                // nothing.
                bool reverse = StartVial > EndVial;
                // Both ends are inclusive; equal ends yield the single vial once.
                for (var i = StartVial; reverse ? i >= EndVial : i <= EndVial; i += reverse ? -1 : 1)
                {
                    yield return i;
                }
            }
        }

        /// <summary>
        /// Makes string representation of vial
        /// </summary>
        /// <returns></returns>
        protected override string ToString()
        {
            // Same "start-end" form ToVialsString writes, so the text parses back into a range.
            return string.Format("{0}-{1}", StartVial, EndVial);
        }
    }

    /// <summary>
    /// Class that helps patsing source string that contains vial definitions
    /// </summary>
    /// <see cref="VialItem"/>
    /// <see cref="DiapasonVial"/>
    /// <see cref="ConcreteVial"/>
    public static class VialItemsHelper
    {
        /// <summary>
        /// Joins items in ToVialsString; the parser tolerates any number of these between items.
        /// </summary>
        private const string Separator= ";"; 

        /// <summary>
        /// Parses source string that contains vial definition
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public static IList<VialItem> ConstructFromString(string source)
        {
            var result = new List<VialItem>();
            // Null or empty text gives an empty list, not null.
            if (string.IsNullOrEmpty(source))
                return result;

            // Group 2 is the first number and group 3 the optional second one; several dashes
            // between them are accepted.
            var regex = new Regex(@"(([0-9]+)[-]*([0-9]*))[;]*");
            MatchCollection results = regex.Matches(source);
            // Non-empty text with no digits at all returns null, unlike empty text, so callers
            // must handle both.
            if (results.Count == 0)
                return null;

            foreach (Match match in results)
            {
                if (match == null || !match.Success)
                    return result;

                // Skipping the whole match and group 1 leaves only the numbers; an empty second
                // group is dropped, so one value means a single vial and two mean a range.
                var numbers = match.Groups.OfType<Group>().ToArray().Skip(2).Where(gr=>!string.IsNullOrEmpty(gr.Value)).Select(g => Convert.ToInt32(g.Value)).ToArray();
                if (numbers.Length == 1)
                {
                    result.Add(new ConcreteVial {Number = numbers[0]});    
                }
                if (numbers.Length == 2)
                {
                    result.Add(new DiapasonVial{StartVial = numbers[0], EndVial = numbers[1]});    
                }
            }
            // Returned as an array, so the list cannot be added to.
            return result.ToArray();
        }

        /// <summary>
        /// Makes string representation of vials. Builds source string from collection of vials keeping format
        /// </summary>
        /// <param name="vials"></param>
        public static string ToVialsString(this IList<VialItem> vials)
        {
            // Items other than ConcreteVial or DiapasonVial are silently left out.
            var result = "";
            foreach (var vial in vials)
            {
                var concrete = vial as ConcreteVial;
                if (concrete != null)
                    result += concrete.Number + Separator;
                else
                {
                    var diapason = vial as DiapasonVial;
                    if (diapason != null)
                        result += diapason.StartVial + "-" + diapason.EndVial + Separator;
                }
            }
            // Drops the trailing separator; an empty list gives an empty string.
            return result.EndsWith(Separator) ? result.Substring(0, result.Length-1) : result;

        }
    }

}
