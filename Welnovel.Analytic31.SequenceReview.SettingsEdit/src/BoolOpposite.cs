/*
 * WPF value converter that negates a bool for one-way bindings, with null mapping to false instead
 * of true.
 */
using System;
using System.Windows.Data;

namespace Welnovel.Analytic31.SequenceReview.SettingsEdit
{
    public class BoolOpposite : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return ((bool?)value == null) ? false : !((bool)value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // UnsetValue tells the binding engine not to push anything back to the source.
            return System.Windows.DependencyProperty.UnsetValue;
        }

        #endregion
    }
}
