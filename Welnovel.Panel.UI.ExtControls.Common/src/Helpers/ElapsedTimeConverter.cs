/*
 * Passes the elapsed time through only while the current stage identifier equals 9 and yields 0
 * otherwise; ConvertBack sends nothing back to the sources.
 */
namespace Welnovel.Panel.UI.ExtControls.Common.Helpers {
    using System;
    using System.Globalization;
    using System.Linq;
    using System.Windows;
    using System.Windows.Data;


    /// <summary>   Преобразует ВРЕМЯ, ИДЕНТИФИКАТОР_ТЕКУЩЕГО_ЭТАПА в возможно минимальное значение ВРЕМЯ.    </summary>
    public class ElapsedTimeConverter : IMultiValueConverter {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture) {
            // Any unset input returns 0.0 before conversion is tried.
            if (values.Any(v => v == DependencyProperty.UnsetValue))
                return 0.0d;

            if (values.Length == 0)
                return 0.0d;

            // System.Convert maps a null value to 0.
            var time         = System.Convert.ToDouble(values[0]);
            var currentStage = System.Convert.ToInt32(values[1]);

            return currentStage == 9 ? time : 0;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) {
            return new object[0];
        }
    }
}
