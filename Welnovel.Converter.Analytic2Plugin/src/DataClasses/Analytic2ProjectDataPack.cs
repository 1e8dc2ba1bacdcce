/*
 * Carries the injection id and database provider between the Analytic 2.x data classes, and
 * converts ids between a 32-character stored form and a 38-character braced GUID form.
 */
using System;
using Welnovel.Converter.CommonTypes;

namespace Welnovel.Converter.Analytic2Plugin.DataClasses
{
    public class Analytic2ProjectDataPack : ProjectDataPack
    {
        public Analytic2ProjectDataPack(string id, IbProvider provider)
        {
            Provider = provider;
            InjectionId = id;
        }
        public string InjectionId { get; private set; }
        public IbProvider Provider { get; private set; }
    }
    public static class GuidPacker
    {
        /// <summary>
        /// Reverses Pack. Characters 24-31, 20-23, 16-19, 12-15 and 0-11 become the five GUID
        /// groups in order, upper-cased. Any other length gives an empty string.
        /// </summary>
        public static string Unpack(string source)
        {
            if (source.Length != 32) return "";
            var part1 = source.Substring(24, 8);
            var part2 = source.Substring(20, 4);
            var part3 = source.Substring(16, 4);
            var part4 = source.Substring(12, 4);
            var part5 = source.Substring(0, 12);
            return string.Format("{{{0}-{1}-{2}-{3}-{4}}}", part1, part2, part3, part4, part5).ToUpper();
        }
        public static string Pack(string source)
        {
            // Drops the braces and hyphens and writes the five groups last-first. Null stays null.
            if (source==null) return null;
            if (source.Length != 38) return "";
            return (source.Substring(25, 12) + source.Substring(20, 4) + source.Substring(15, 4) +
                    source.Substring(10, 4) + source.Substring(1, 8)).ToUpper();
        }
    }
}
