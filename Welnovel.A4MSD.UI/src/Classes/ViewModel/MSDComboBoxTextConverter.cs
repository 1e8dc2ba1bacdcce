using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace Welnovel.A4MSD.UI.Classes.ViewModel
{
    /// <summary>
    /// Text of the selected value of a combo column: values[0] are the column's MSDComboBoxValue
    /// items, values[1] the selected value; empty when it is not among them.
    /// </summary>
    public class MSDComboBoxTextConverter : IMultiValueConverter
    {
        public static readonly MSDComboBoxTextConverter Instance = new MSDComboBoxTextConverter();

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var items = values.Length > 1 ? values[0] as IEnumerable<MSDComboBoxValue> : null;
            if (items == null || !(values[1] is int))
                return string.Empty;
            var selected = (int)values[1];
            var item = items.FirstOrDefault(a => a.Value == selected);
            return item != null ? item.Text : string.Empty;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
