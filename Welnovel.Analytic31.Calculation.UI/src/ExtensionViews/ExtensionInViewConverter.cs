/*
 * Hides an element when Extensions.IsCalcInView reports that the bound calculation is in the view,
 * and shows it otherwise. Values that are not ICalculation are passed on as null.
 */
using System;
using System.Globalization;
using System.Windows;
using Welnovel.Analytic31.Calculation.Classes;
using Welnovel.Controls.Common;

namespace Welnovel.Analytic31.Calculation.UI.ExtensionViews
{
    public class ExtensionInViewConverter : ValueConverter
    {
        private static ExtensionInViewConverter _instance;
        public static ExtensionInViewConverter Instance
        {
            get
            {
                return _instance ?? (_instance = new ExtensionInViewConverter());
            }
        }

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Extensions.IsCalcInView(value as ICalculation) ? Visibility.Collapsed : Visibility.Visible;
        }
    }
}
