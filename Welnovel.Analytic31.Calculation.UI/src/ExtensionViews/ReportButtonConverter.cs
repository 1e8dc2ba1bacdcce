/*
 * Controls a report button's visibility from two bound values. The button is shown only when the
 * first value is true and the second is not true.
 */
using System;
using System.Globalization;
using System.Windows;
using Welnovel.Controls.Common;

namespace Welnovel.Analytic31.Calculation.UI.ExtensionViews
{
    public class ReportButtonConverter : MultiValueConverter
    {
        private static ReportButtonConverter _instance;
        public static ReportButtonConverter Instance
        {
            get
            {
                return _instance ?? (_instance = new ReportButtonConverter());
            }
        }

        public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // A missing or non-bool first value hides the button, the same as false.
            if (!(values[0] is bool))
                return Visibility.Collapsed;
            if (!(bool)values[0])
                return Visibility.Collapsed;

            // A non-bool second value, such as null, does not hide the button.
            if (!(values[1] is bool))
                return Visibility.Visible;

            return (bool)values[1] ? Visibility.Collapsed : Visibility.Visible;
        }
    }
}
