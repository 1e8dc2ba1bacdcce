/*
 * Formats a parameter value for display from a [Param, value] pair, giving enum names for EnumInfo
 * parameters and applying the info's Format string otherwise.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

using Welnovel.Panel.Common;

namespace Welnovel.Panel.UI.Converters
{
    internal class TextValueconverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values == null || values.Length < 2)
                return "Error";

            // Only a boxed double NaN matches here and shows "-".
            if (Double.NaN.Equals(values[1]))
                return "-";

            var param = values[0] as Param;
            // A list value is reduced to its first element, or to 0 when the list is empty.
            var val = values[1] is IList ? (((IList)values[1]).Count > 0 ? ((IList)values[1])[0] : 0) : values[1];

            if (param == null || val == null || val == DependencyProperty.UnsetValue)
                return null;

            var enumInfo = param.Info as EnumInfo;
            if (enumInfo != null)
            {
                int index;

                try
                {
                    index = System.Convert.ToInt32(val);
                }
                catch (Exception)
                {
                    // An unconvertible value becomes Int32.MaxValue, which is out of range and so
                    // is shown as its number text.
                    index = Int32.MaxValue;
                }

                // For example, index 1 with Names ["Off", "On"] gives "On", while 7 gives "7".
                return index >= 0 && index < enumInfo.Names.Count ? enumInfo.Names[index] : index.ToString();
            }

            if (String.IsNullOrEmpty(param.Info.Format))
                return val.ToString();

            // The format is wrapped into a composite string, so Format "F2" becomes "{0:F2}" and
            // 3.14159 shows as "3.14".
            var format = string.Format("{{0:{0}}}", param.Info.Format);
            return !String.IsNullOrEmpty(param.Info.Format) ? string.Format(format, val) : val;
        }

        public virtual object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // Nothing is written back to the Param; the edited value is passed through to the
            // second binding unchanged.
            return new[] { Binding.DoNothing, value };
        }
    }
}
