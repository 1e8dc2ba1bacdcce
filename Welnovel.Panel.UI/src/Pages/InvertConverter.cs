using System;
using System.Globalization;
using Welnovel.Panel.UI.Common.Helpers;

namespace Welnovel.Panel.UI.Pages
{
    /// <summary>
    /// Negates a bool in both directions. Any non-bool value, including null, yields false rather
    /// than throwing.
    /// </summary>
    internal class InvertConverter : ConverterBase<InvertConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The type test runs first, so a null or string value returns false before the cast.
            return value is bool && !(bool)value;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool && !(bool)value;
        }
    }
}
