/*
 * Parses a string as XAML markup and returns the result as a Brush; ConvertBack leaves the source
 * unchanged.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;

namespace Welnovel.Panel.UI.Converters
{
    internal class TextToBrushConverter : Common.Helpers.ConverterBase<TextToBrushConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var result = value as string;
            if (String.IsNullOrEmpty(result))
                return 0;
            // Markup that parses to something other than a Brush yields null; malformed markup
            // makes XamlReader.Parse throw.
            return XamlReader.Parse(result) as Brush;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
