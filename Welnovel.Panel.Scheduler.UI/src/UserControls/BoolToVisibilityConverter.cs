/*
 * Maps a bool to Visible or Collapsed, and any non-null converter parameter inverts the result.
 */
using System;
using System.Globalization;
using System.Windows;
using Welnovel.Panel.UI.Common.Helpers;

namespace Welnovel.Panel.Scheduler.UI.UserControls
{
    class BoolToVisibilityConverter : ConverterBase<BoolToVisibilityConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var invert = parameter != null;
            // A value that is not a bool counts as false. For example, true with a parameter gives
            // Collapsed, and null with a parameter gives Visible.
            return (value is bool && (bool)value) ^ invert ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
