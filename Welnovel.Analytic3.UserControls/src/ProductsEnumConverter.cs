/*
 * Maps product enum names to their localized display names and back. The table is filled once,
 * when the class is first used, so the display texts follow the culture in effect at that moment.
 * Names without an entry pass through unchanged in both directions.
 */
using System.Collections.Generic;
using System.Linq;
using Welnovel.AboutDialogM;
using Welnovel.AboutDialogM.Properties;

namespace Welnovel.Analytic3.UserControls
{
    /// <summary>
    /// Конвертер для перевода продуктов
    /// </summary>
    public static class ProductsEnumConverter
    {
        static readonly Dictionary<string, string> Dictionary = new Dictionary<string, string>
                                                                    {
                                                                        {Products.Analytic3.ToString(), Resources.ProductsEnumConverter_Analytic3},
                                                                        {Products.NaturalGas2.ToString(), Resources.ProductsEnumConverter_NaturalGas},
                                                                        {Products.LiquidGas2.ToString(), Resources.ProductsEnumConverter_LigGas},
                                                                        {Products.Energetic2.ToString(), Resources.ProductsEnumConverter_Energy},
                                                                        {Products.Distilation.ToString(), Resources.ProductsEnumConverter_Distilation},
                                                                    };
        public static IEnumerable<string> GetValues()
        {
            return Dictionary.Select(dicel => dicel.Value);
        }

        public static string ConvertToString(object value)
        {
            if (value == null)
            {
                return string.Empty;
            }
            // Keys are the enum member names, so both an enum value and its name as a string match
            // here.
            if (Dictionary.ContainsKey(value.ToString()))
            {
                return Dictionary[value.ToString()];
            }
            return value.ToString();
        }

        public static string ConvertFromString(object value)
        {
            // Matches either a display name or a key and returns the key. For example, both the
            // localized Analytic3 text and "Analytic3" give "Analytic3". The value must not be
            // null, because ToString is called on it.
            var keyValuePair = Dictionary.FirstOrDefault(a => a.Value == value.ToString() || a.Key == value.ToString());
            // When nothing matches, FirstOrDefault yields a default pair whose Key is null, and
            // that is how a miss is detected.
            return keyValuePair.Key == null ? value.ToString() : keyValuePair.Key;
        }
    }
}
