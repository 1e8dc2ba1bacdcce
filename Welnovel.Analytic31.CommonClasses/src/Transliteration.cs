using System.Collections.Generic;
using System.Text;

namespace Welnovel.Analytic31.CommonClasses
{
    /// <summary>
    /// Writes Russian text in Latin letters (GOST 16876-71), for programs that take ASCII only.
    /// </summary>
    public static class Transliteration
    {
        private static readonly Dictionary<char, string> Table = new Dictionary<char, string>
        {
            {'а', "a"}, {'б', "b"}, {'в', "v"}, {'г', "g"}, {'д', "d"}, {'е', "e"}, {'ё', "jo"},
            {'ж', "zh"}, {'з', "z"}, {'и', "i"}, {'й', "jj"}, {'к', "k"}, {'л', "l"}, {'м', "m"},
            {'н', "n"}, {'о', "o"}, {'п', "p"}, {'р', "r"}, {'с', "s"}, {'т', "t"}, {'у', "u"},
            {'ф', "f"}, {'х', "kh"}, {'ц', "c"}, {'ч', "ch"}, {'ш', "sh"}, {'щ', "shh"}, {'ъ', "\""},
            {'ы', "y"}, {'ь', "'"}, {'э', "eh"}, {'ю', "ju"}, {'я', "ja"}
        };

        /// <summary>
        /// Letters outside the Russian alphabet are kept as they are; null gives an empty string.
        /// </summary>
        public static string Front(string text)
        {
            var builder = new StringBuilder();
            foreach (var c in text ?? string.Empty)
            {
                string latin;
                if (Table.TryGetValue(char.ToLowerInvariant(c), out latin))
                {
                    builder.Append(char.IsUpper(c) && latin.Length > 0 ? char.ToUpperInvariant(latin[0]) + latin.Substring(1) : latin);
                }
                else
                {
                    builder.Append(c);
                }
            }
            return builder.ToString();
        }
    }
}
