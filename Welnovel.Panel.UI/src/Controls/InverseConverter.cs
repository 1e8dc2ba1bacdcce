/*
 * Negates a bool in both binding directions.
 */
using Welnovel.Panel.UI.Controls;
using Welnovel.Panel.UI.Common.Helpers;

namespace Welnovel.Panel.UI.Controls
{
    class InverseConverter : ConverterBase<InverseConverter>
    {
        public override object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Any non-bool input, null included, gives false rather than true, and ConvertBack
            // follows the same rule.
            return value is bool && !(bool)value;
        }

        public override object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value is bool && !(bool)value;
        }
    }
}
