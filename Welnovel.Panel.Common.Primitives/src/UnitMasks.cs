/*
 * Defines placeholder tokens for pressure, temperature and vacuum units and detects whether text
 * contains any of them.
 */
using System.Linq;

namespace Welnovel.Panel.Common.Primitives
{
    public static class UnitMasks
    {
        public static string Pressure
        {
            get { return "%Pressure%"; }
        }

        public static string Temperature
        {
            get { return "%Temperature%"; }
        }

        public static string Vacuum
        {
            get { return "%Vacuum%"; }
        }

       
        /// <summary>
        /// Null or empty text gives false. Contains compares ordinally and case-sensitively, so
        /// "%pressure%" does not count.
        /// </summary>
        public static bool IsAnyMask(string source)
        {
            return !string.IsNullOrEmpty(source) &&
                   (source.Contains(UnitMasks.Pressure) ||
                   source.Contains(UnitMasks.Vacuum) ||
                   source.Contains(UnitMasks.Temperature));
        }
    }
}
