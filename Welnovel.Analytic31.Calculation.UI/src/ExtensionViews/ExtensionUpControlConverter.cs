/*
 * Reads the UpControl value from the bound object through Common.GetValue. A null input returns
 * null without that lookup.
 */
using System;
using System.Globalization;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Controls.Common;

namespace Welnovel.Analytic31.Calculation.UI.ExtensionViews
{
    public class ExtensionUpControlConverter : ValueConverter
    {
        private static ExtensionUpControlConverter _instance;
        public static ExtensionUpControlConverter Instance
        {
            get
            {
                return _instance ?? (_instance = new ExtensionUpControlConverter());
            }
        }

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value == null ? null : Common.GetValue(value, "UpControl");
        }
    }
}
