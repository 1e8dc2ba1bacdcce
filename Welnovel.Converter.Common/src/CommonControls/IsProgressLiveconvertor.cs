/*
 * Binding converter that yields true when a double value is above zero. Any other value type fails
 * the cast, and converting back throws.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Welnovel.Converter.Common.CommonControls
{
	internal class IsProgressLiveConvertor : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return (double)value > 0;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
