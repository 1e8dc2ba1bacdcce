/*
 * Returns true for any non-null value and false for null.
 */
using System;
using System.Globalization;

namespace Welnovel.Panel.UI.Converters
{
    internal class NotNullToBoolConverter : Common.Helpers.ConverterBase<NotNullToBoolConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !Equals(value, null);
        }
    }
}
