/*
 * Builds a brush from a XAML string. A placeholder brush showing red warning text is returned when
 * the string is missing or cannot be parsed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;

namespace Welnovel.Panel.UI.Controls
{
    class StringToBrushConverter : Common.Helpers.ConverterBase<StringToBrushConverter>
    {
        /// <summary>
        /// Created once per converter instance and returned for every failing input, so all
        /// failures share one brush object.
        /// </summary>
        private readonly Brush _defaultBrush = new VisualBrush
        {
            Visual = new TextBlock
            {
                Foreground = Brushes.Red,
                TextWrapping = TextWrapping.Wrap,
                Text = "Where is Brush?"
            }
        };

        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var s = value as string;
            if (string.IsNullOrEmpty(s))
            {
                return _defaultBrush;
            }

            try
            {
                // XamlReader.Parse needs complete brush markup with the WPF namespace. A bare
                // color name such as "Red" is not markup and ends in the catch, while markup that
                // parses to something other than a Brush gives null, not the placeholder.
                return XamlReader.Parse(s) as Brush;
            }
            catch
            {
                return _defaultBrush;
            }
        }

        public override object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
