/*
 * Shows an element only when the bound value is a null or empty string. Non-string values also
 * give Visible.
 */
namespace Welnovel.Chromatogram.Checkup.Process.UI
{
    using System;
    using System.Globalization;
    using System.Windows;

    class NoBaseLineVisibilityConverter : ConverterBase<NoBaseLineVisibilityConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return string.IsNullOrEmpty(value as string) ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
