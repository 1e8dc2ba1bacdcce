/*
 * Multi-binding converter that returns the arithmetic mean of its bound values, reached through a
 * lazily created shared Instance.
 */
using System;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Controls.Common;

namespace Welnovel.Analytic31.UserControls.Controls.ConnectionControls
{
    public class MiddleFontSizeConverter : MultiValueConverter
    {
        private static MiddleFontSizeConverter _instance;

        public static MiddleFontSizeConverter Instance
        {
            get { return _instance ?? (_instance = new MiddleFontSizeConverter()); }
        }

        public override object Convert(object[] values, Type targetType, object parameter,
                                       System.Globalization.CultureInfo culture)
        {
            // Null, empty or rejected input leaves the binding target unchanged via
            // Binding.DoNothing.
            if (values == null)
            {
                return System.Windows.Data.Binding.DoNothing;
            }
            int length = values.Length;
            if (length == 0)
            {
                return System.Windows.Data.Binding.DoNothing;
            }
            if (!MakeStandartCheck(values, length))
            {
                return System.Windows.Data.Binding.DoNothing;
            }
            try
            {
                // Each value is unboxed as double, so 12.0 and 16.0 give 28 / 2 = 14. A value
                // boxed as another type fails the cast, is logged, and the converter returns
                // Binding.DoNothing.
                double ret = 0;
                foreach (object d in values)
                {
                    ret += (double)d;
                }
                return ret / length;
            }
            catch (Exception e)
            {
                StaticLog.Log(e);
                return System.Windows.Data.Binding.DoNothing;
            }
        }
    }
}
