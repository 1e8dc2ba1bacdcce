/*
 * Turns tree items into display text for a binding. An EnumerableItemWrapper<double> or a
 * PropertyWrapper yields its VisualName. Anything else yields Binding.DoNothing, so the target
 * keeps its current text.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Welnovel.Analytic.ModBus.ModBusParams.PropertyParam.Wrappers;

namespace Welnovel.Analytic.ModBus.UI.UserControls
{
    internal class PropertyConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var itemWrapper = value as EnumerableItemWrapper<double>;
            if (itemWrapper != null)
            {
                return itemWrapper.VisualName;
            }

            var propertyWrapper = value as PropertyWrapper;
            if (propertyWrapper == null)
            {
                return Binding.DoNothing;
            }

            return string.Format("{0}", propertyWrapper.VisualName, propertyWrapper.VisualValue);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Edits in the target are never written back to the source.
            return Binding.DoNothing;
        }
    }
}
