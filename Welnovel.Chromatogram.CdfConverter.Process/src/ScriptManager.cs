/*
 * Turns chromatogram data into file-name text, either for a single NamePartType or from a script
 * whose tokens, such as {SamplingDate}, are replaced by the matching chromatogram values.
 * NamePart, NameParts and ToCdfSettings use it to generate names.
 */
using Welnovel.Chromatogram.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Welnovel.Chromatogram.CdfConverter.Process
{
    public static class ScriptManager
    {
        /// <summary>
        /// The time part uses hyphens so the result stays valid in file names, where ':' is not
        /// allowed.
        /// </summary>
        public const string DatePatetrn = "yyyy-MM-dd HH-mm-ss";
      
        public static IEnumerable<NamePartType> Variants
        {
            get { return Enum.GetValues(typeof (NamePartType)).OfType<NamePartType>(); }
        }

        private const string Prefix="{";
        private const string PostFix="}";

        public static string ToScriptString(this NamePartType partType)
        {
            return string.Format("{0}{1}{2}", Prefix, partType, PostFix);
        }

        /// <summary>
        /// Evaluates to "{SamplingDate} {ChromatogramNumber}".
        /// </summary>
        public static string DefaultScript = string.Format("{0} {1}", NamePartType.SamplingDate.ToScriptString(), NamePartType.ChromatogramNumber.ToScriptString());

        public static string ConvertToFileName(this string script, Model.Chromatogram chromatogram)
        {
            // Matches an opening brace, one or more ASCII letters and a closing brace; all other
            // text stays literal.
            var reg =new Regex(string.Format(@"\{0}([a-zA-Z]+){1}", Prefix, PostFix));
            foreach (Group matche in reg.Matches(script).OfType<Group>())
            {
                // string.Replace swaps every occurrence of the token. A null value removes the
                // token, and unknown names come back unchanged.
                script = script.Replace(matche.Value, GetChromatogramValue(chromatogram, matche.Value));
            }
            return script;
        }

        private static string GetChromatogramValue(Model.Chromatogram chromatogram,string scriptItem)
        {
            NamePartType type;
            // Enum.TryParse is case-sensitive here, so "{samplingdate}" is left as written.
            if (!Enum.TryParse(scriptItem.Replace(Prefix, string.Empty).Replace(PostFix, string.Empty), out type))
                return scriptItem;
            return GetChromatogramValue(chromatogram, type);
        }

        public static string GetChromatogramValue(Model.Chromatogram chromatogram, NamePartType namePartType)
        {
            switch (namePartType)
            {
                case NamePartType.SamplingDate:
                    return chromatogram.Sample.SamplingDate.ToString(DatePatetrn);
                case NamePartType.AnalysisDate:
                    return chromatogram.AnalyseDate.ToString(DatePatetrn);
                case NamePartType.ChromatogramNumber:
                    // Pads to at least four digits: 7 becomes "0007", while 12345 stays "12345".
                    return chromatogram.Number.ToString("0000");
                case NamePartType.SampleName:
                    return chromatogram.Sample.Name;
                case NamePartType.Analyst:
                    return chromatogram.User;
                case NamePartType.SamplingPlace:
                    return chromatogram.Sample.SamplingPlace;
            }
            // Reached for any type the switch does not handle.
            return null;
        }
    }
    
}
