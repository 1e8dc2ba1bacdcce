/*
 * Converts between a bool and a WPF Visibility in both directions. Any non-null converter
 * parameter inverts the mapping, and a false result maps to Collapsed rather than Hidden.
 */
using System;
using System.Globalization;
using System.Windows;
using Welnovel.Panel.UI.Common.Helpers;

namespace Welnovel.Panel.UI.Pages
{
    internal class BoolToVisibilityConverter : ConverterBase<BoolToVisibilityConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var negate = parameter != null;
            // XOR with negate flips the test when a parameter is given: value true with a
            // parameter gives false, so Collapsed.
            return (bool) value ^ negate ? Visibility.Visible : Visibility.Collapsed;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var negate = parameter != null;
            // Only Visible counts as true, so both Hidden and Collapsed map back to false, or to
            // true when negated.
            return (Visibility) value == Visibility.Visible ^ negate;
        }
    }
}
