/*
 * Converts a binding value to its boolean inverse: only a boxed true gives false, and anything
 * else, null included, gives true.
 */
using Welnovel.Panel.UI.Common.Helpers;
using System;

namespace Welnovel.Periphery.TDS2.UI.Controls
{
    class InverseConverter : ConverterBase<InverseConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return !true.Equals(value);
        }
    }
}
