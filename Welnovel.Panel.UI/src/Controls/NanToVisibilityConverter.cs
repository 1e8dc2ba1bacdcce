/*
 * Maps a bound value to Collapsed only when it is a double holding NaN, which hides the target;
 * null, non-double values and any other double give Visible.
 */
using System;
using System.Globalization;
using System.Windows;
using Welnovel.Panel.UI.Common.Helpers;

namespace Welnovel.Panel.UI.Controls
{
    internal class NanToVisibilityConverter : ConverterBase<NanToVisibilityConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value is double) || !double.IsNaN((double) value)
                       ? Visibility.Visible
                       : Visibility.Collapsed;
        }
    }
}
