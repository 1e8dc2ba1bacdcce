/*
 * Converts between Visibility and bool in both directions for two-way bindings.
 */
using System;
using System.Globalization;
using System.Windows;
using Welnovel.Panel.UI.Common.Helpers;

namespace Welnovel.Panel.Scheduler.UI.UserControls
{
    class VisibilityToBoolConverter : ConverterBase<VisibilityToBoolConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only Visible gives true, so Hidden, Collapsed and non-Visibility values all give
            // false.
            return value is Visibility && (Visibility)value == Visibility.Visible;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only a true bool gives Visible and anything else gives Collapsed, so Hidden
            // round-trips as Collapsed.
            return value is bool && (bool)value ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
