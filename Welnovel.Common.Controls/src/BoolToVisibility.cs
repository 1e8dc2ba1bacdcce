/*
 * Maps values to Visible or Collapsed. A bool is used as is, and any other value counts as true
 * when it is non-null. The multi-value form is Visible only when every value counts as true.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace Welnovel.Controls.Common
{
    public class BoolToVisibility : MultiValueConverter, IValueConverter
    {
        private static BoolToVisibility _instance;
        public static BoolToVisibility Instance
        {
            get { return _instance ?? (_instance = new BoolToVisibility()); }
        }

        public object Convert(
            object value,
            Type targetType,
            object parameter,
            CultureInfo culture)
        {
            bool rslt;
            if (value is bool)
            {
                rslt = (bool)value;
            }
            else
            {
                rslt = value != null;
            }

            // Any non-null parameter inverts the result, even the text "False".
            if (parameter != null)
            {
                rslt = !rslt;
            }

            return rslt ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(
            object value,
            Type targetType,
            object parameter,
            CultureInfo culture)
        {
            throw new NotImplementedException();
        }
        
        public override object Convert(
            object[] values,
            Type targetType,
            object parameter,
            CultureInfo culture)
        {
            // A null array or any UnsetValue yields Collapsed; an empty array passes the check,
            // and All then gives Visible.
            if (!MakeStandartCheck(values))
            {
                return Visibility.Collapsed;
            }

            return values
                .All(a =>
                {
                    return a is bool ? (bool)a : a != null;
                }
                )
                ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
