/*
 * Turns XAML text into a Brush. It returns null for empty input, for text that fails to parse, and
 * for XAML whose root is not a Brush.
 */
using System.Windows.Markup;
using System.Windows.Media;

namespace Welnovel.Panel.Scheduler.UI.Helpers
{
    static class StringToBrushConverter
    {
        public static Brush Convert(string source)
        {
            if (string.IsNullOrEmpty(source))
            {
                return null;
            }

            try
            {
                return XamlReader.Parse(source) as Brush;
            }
            catch
            {
                return null;
            }
        }
    }
}
