/*
 * Multi-binding converter that reports whether the first bound string contains the second, for
 * highlighting matching text.
 */
using System;
using System.Globalization;
using Welnovel.Controls.Common;

namespace Welnovel.Analytic31.UserControls.Controls.DownControls.MSDQuality
{
    public class NISTHighLightConverter : MultiValueConverter
    {
        public static NISTHighLightConverter Instance
        {
            get
            {
                return _instance ?? (_instance = new NISTHighLightConverter());
            }

        }
        private static NISTHighLightConverter _instance;

        public override object Convert(object[] values,
                                       Type targetType,
                                       object parameter,
                                       CultureInfo culture)
        {
            if (!MakeStandartCheck(values))
            {
                return false;
            }

            var str = values[0] as string;
            var filter = values[1] as string;

            // A missing or empty text or filter gives false, so an empty filter highlights
            // nothing.
            if (string.IsNullOrEmpty(str) || string.IsNullOrEmpty(filter))
            {
                return false;
            }

            // string.Contains is ordinal and case-sensitive: "Acetone" with filter "ceto" gives
            // true, and with "ace" gives false.
            return str.Contains(filter);
        }

        public NISTHighLightConverter()
        {
        }
    }
}
