/*
 * Adds up every bound height and a fixed 50 to give a single height. One shared instance is
 * created on first access and reused by bindings, and only one-way conversion is supported.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Welnovel.Analytic3.UserControls
{
    /// <summary>
    /// Конвертер высоты, определённой как сумма высот, для окна «О программе»
    /// </summary>
    public class HeightConverter:IMultiValueConverter
    {
        private static HeightConverter _instance;
        public static HeightConverter Instance
        {
            get { return _instance ?? (_instance = new HeightConverter()); }
        }
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var d = 0.0;
            foreach (var value in values)
            {
                // Each value must be a boxed double, because any other type, such as an unset
                // binding value, throws here. With no values the result is just 50.
                d += (double) value;
            }
            return d + 50.0;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
