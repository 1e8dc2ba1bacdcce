using System;
using System.Globalization;
using System.Windows.Data;

namespace Welnovel.Controls.Common
{
    /// <summary>
    /// A numeric on/off value (0 is off) shown as a check state; a check state is written back as 1 or 0.
    /// </summary>
    public class IntToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value != null && System.Convert.ToInt32(value, CultureInfo.InvariantCulture) != 0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool && (bool)value ? 1 : 0;
        }
    }
}
