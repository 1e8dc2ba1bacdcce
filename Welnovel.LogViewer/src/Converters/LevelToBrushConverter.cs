/*
 * Maps a log level name to a fixed text brush for display, with one shared converter instance
 * serving every XAML use.
 */
using System;
using System.Text;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Markup;
using Welnovel.Logger;

namespace Welnovel.LogViewer.Converters
{
    [ValueConversion(typeof(LogLevel), typeof(Brush))]
    public class LevelToBrushConverter : MarkupExtension, IValueConverter
    {
        private static readonly System.Lazy<LevelToBrushConverter> Instance = new System.Lazy<LevelToBrushConverter>();

        object IValueConverter.Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value is matched only as a string, case-sensitively; null, a non-string value or
            // any other name falls to black. Each result is one of the shared predefined Brushes.
            switch (value as string)
            {
                case "Error": return Brushes.Red;
                case "Warn": return Brushes.Goldenrod;
                case "Info": return Brushes.LimeGreen;
                case "Debug": return Brushes.Blue;
                case "Log": return Brushes.Gray;
                default: return Brushes.Black;
            }
        }

        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Instance.Value;
        }
    }
}
