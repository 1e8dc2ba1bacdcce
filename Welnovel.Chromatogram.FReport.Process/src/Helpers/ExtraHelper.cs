/*
 * Reads a typed value from Extras, falling back to the given default when the entry is null or
 * when the lookup or cast throws.
 */
using System;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Chromatogram.FReport.Process.Helpers
{
    static class ExtraHelper
    {
        public static T GetValue<T>(this Extras extras, string key, T defValue)
        {
            try
            {
                var extra = extras[key];
                if (extra == null) return defValue;

                // This is an unboxing cast, so a boxed int read as long throws and the caller gets
                // defValue.
                return (T) extra.Value;
            }
            catch (Exception)
            {
                return defValue;
            }
        }
    }
}
