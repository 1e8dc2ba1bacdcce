/*
 * Formats a calculation's Name into a localized extension caption. Any value that is not an
 * ICalculation yields the fixed text "Anomaly", so the binding always receives a string.
 */
using System;
using System.Globalization;
using Welnovel.Analytic31.Calculation.Classes;
using Welnovel.Analytic31.Calculation.UI.Properties;
using Welnovel.Controls.Common;

namespace Welnovel.Analytic31.Calculation.UI.ExtensionViews
{
    public class ExtensionNameConverter : ValueConverter
    {
        private static ExtensionNameConverter _instance;
        public static ExtensionNameConverter Instance
        {
            get
            {
                return _instance ?? (_instance = new ExtensionNameConverter());
            }
        }

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var item = value as ICalculation;
            return item == null ? "Anomaly" : String.Format(Resources.ExtensionNameConverter_Convert_Расширение___0_, item.Name);
        }
    }
}
