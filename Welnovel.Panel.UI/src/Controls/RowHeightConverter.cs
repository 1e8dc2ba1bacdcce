/*
 * Converts an int to 1.6 times its value for use as a row height, e.g. 5 gives 8.0, and converts
 * null to 10.
 */
using System;
using System.Globalization;
using Welnovel.Panel.UI.Common.Helpers;

namespace Welnovel.Panel.UI.Controls
{
    class RowHeightConverter : ConverterBase<RowHeightConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (value == null ? 10 : ((int)value * 1.6));
        }
    }
}
