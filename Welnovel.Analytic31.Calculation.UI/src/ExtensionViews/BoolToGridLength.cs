/*
 * Converts a bool into a grid row or column size for WPF bindings: true collapses it to zero, and
 * false gives it one star of the remaining space.
 */
using System;
using System.Globalization;
using System.Windows;
using Welnovel.Controls.Common;

namespace Welnovel.Analytic31.Calculation.UI.ExtensionViews
{
    public class BoolToGridLength : ValueConverter
    {
        private readonly GridLength _star = new GridLength(1, GridUnitType.Star);
        private readonly GridLength _zero = new GridLength(0);

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (bool)value ? _zero : _star;
        }
    }
}
