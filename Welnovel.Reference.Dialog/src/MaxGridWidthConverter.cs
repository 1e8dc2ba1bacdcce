/*
 * Binding converter that narrows a double width by 100 units, so 600 becomes 500. It converts in
 * one direction only.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Welnovel.Reference.Dialog
{
    class MaxGridWidthConverter : ConverterBase<MaxGridWidthConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A value that is not a double leaves the binding target unchanged.
            if (!(value is double width))
                return Binding.DoNothing;

            return width - 100;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => Binding.DoNothing;
    }
}
