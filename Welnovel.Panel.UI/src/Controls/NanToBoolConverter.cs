/*
 * Converts a bound value to false only when it is a double holding NaN; null, non-double values
 * and every other double give true.
 */
using System;
using System.Globalization;
using Welnovel.Panel.UI.Common.Helpers;

namespace Welnovel.Panel.UI.Controls
{
    internal class NanToBoolConverter : ConverterBase<NanToBoolConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value is double) || !double.IsNaN((double)value);
        }
    }
}
