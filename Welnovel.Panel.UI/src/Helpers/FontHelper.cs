/*
 * Turns names like "Bold" or "Italic" into WPF FontWeight and FontStyle values. It reads the
 * matching static property of FontWeights or FontStyles through GetProperty, then caches the
 * result per string so reflection runs only once per name.
 */
using System.Collections.Generic;
using System.Windows;

namespace Welnovel.Panel.UI.Helpers
{
    public static class FontHelper
    {
        private static readonly Dictionary<string, FontWeight> Weights = new Dictionary<string, FontWeight>();
        private static readonly Dictionary<string, FontStyle> Styles = new Dictionary<string, FontStyle>();

        public static FontWeight ToFontWeight(this string source)
        {
            FontWeight result;
            if (Weights.TryGetValue(source, out result)) return result;

            // An unknown name yields default(FontWeight), and that is cached too; a null source
            // makes TryGetValue throw.
            result = typeof(FontWeights).GetProperty<FontWeight>(source);
            Weights[source] = result;

            return result;
        }

        public static FontStyle ToFontStyle(this string source)
        {
            FontStyle result;
            if (Styles.TryGetValue(source, out result)) return result;

            result = typeof(FontStyles).GetProperty<FontStyle>(source);
            Styles[source] = result;

            return result;
        }
    }
}
