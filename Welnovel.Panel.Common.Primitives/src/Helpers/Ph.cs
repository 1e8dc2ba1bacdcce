/*
 * Turns arbitrary values into a string array for use as LocalizableString parameters; null
 * elements become "", and a null array stays null.
 */
using System.Linq;

namespace Welnovel.Panel.Common.Primitives.Helpers
{
    public static class Ph
    {
        public static string[] P(params object[] @params)
        {
            return @params?.Select(p => p?.ToString() ?? "").ToArray();
        }
    }
}
