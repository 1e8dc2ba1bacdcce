/*
 * One-way binding converter that turns a tree node into its label text. Item wrappers of doubles
 * and property wrappers give their visual name. Any other value returns Binding.DoNothing, so the
 * target keeps its current value.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Welnovel.AnalogTransmitter.DataProvider.ChromatogramProperties.Wrappers;

namespace Welnovel.AnalogTransmitter.DataProvider.ChromatogramProperties.DataPanelControl
{
    class PropertyConverter:IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var wrapper = value as EnumerableItemWrapper<double> ;
            if (wrapper!= null)
            {
                return wrapper.VisualName;
            }
            var pw = value as PropertyWrapper;
            if (pw == null) return Binding.DoNothing;
            // The format string uses only the first argument, so the label is the visual name
            // alone.
            return string.Format("{0}",pw.VisualName, pw.VisualValue);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
