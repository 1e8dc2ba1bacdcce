/*
 * Parses loosely written text into a bool, accepting English and Russian yes and no words in any
 * case; null or empty gives false.
 */
using Welnovel.Analytic31.CommonClasses;

namespace Welnovel.Analytic31.ViewModel
{
    public static class StringExtension
    {
        public static bool ToBool(this string value)
        {
            if (string.IsNullOrEmpty(value)) return false;
            var val = value.ToLowerInvariant();
            if (val == "true" || val == "да") return true;
            if (val == "false" || val == "нет") return false;
            // Any other text is read as a number, and only a positive value counts as true, e.g.
            // "2" gives true, "0" gives false.
            return Utils.ToDouble(val) > 0;
        }
    }
}
