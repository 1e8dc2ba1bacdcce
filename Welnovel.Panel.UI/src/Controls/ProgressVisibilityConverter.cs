/*
 * Shows a progress element only while the bound value is a double above zero; zero, negative
 * values, other types and null all collapse it.
 */
using System;
using System.Windows;
using Welnovel.Panel.UI.Common.Helpers;

namespace Welnovel.Panel.UI.Controls
{
    class ProgressVisibilityConverter : ConverterBase<ProgressVisibilityConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value is double && (double) value > 0 ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
