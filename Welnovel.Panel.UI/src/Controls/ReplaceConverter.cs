using System;
using System.Globalization;
using System.Windows.Data;

namespace Welnovel.Panel.UI.Controls
{
    /// <summary>
    /// Shows text with its double quotes replaced by ReplaceString.
    /// </summary>
    public class ReplaceConverter : IValueConverter
    {
        public string ReplaceString { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null gives null. Without a ReplaceString the quotes are removed; with "'" as
            // ReplaceString, the text a "b" becomes a 'b'.
            return value?.ToString().Replace("\"", ReplaceString ?? string.Empty);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Text goes back unchanged, and replaced quotes are not restored.
            return value;
        }
    }
}
